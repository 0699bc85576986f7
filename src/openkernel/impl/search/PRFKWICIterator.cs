namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Walks a keyword-in-context list; it owns the list and deletes it in Free.
	/// </summary>
	public class PRFKWICIterator : PRFProxy, System.Collections.IEnumerator, com.dalrilia.openfoundation.util.IXPEnumerator
	{
		private int _iCurrent;
		private PRFKWIC _current;
		
		/// <summary>
		/// List this iterator owns; null once Free has run, which makes a second Free do
		/// nothing.
		/// </summary>
		private com.dalrilia.openkernel.IRFKWICList _peer;
		public PRFKWICIterator(com.dalrilia.openkernel.IRFKWICList kwicList)
		{
			_peer = kwicList;
			Reset();
		}
		
		/// <summary> Releases all peer resources for the object.</summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		override public void  Free()
		{
			unsafe
			{
				// Clears the cached current item first so nothing still points into the
				// list after it is released.
				Reset();
				
				com.dalrilia.openkernel.IRFKWICList peer = _peer;
				if (peer != null)
				{
					//  Free all resources associated with this 
					peer.Clear();
					// Nulling the peer stops a later Free from releasing the same list
					// twice.
					_peer = null;
				}
			}
		}
		
		public virtual bool MoveNext()
		{
			if (_peer == null || _iCurrent + 1 >= _peer.Count)
			{
				_current = null;
				return false;
			}
			_iCurrent++;
			_current = new PRFKWIC(_peer[_iCurrent]);
			return true;
		}
		
		public virtual object GetCurrent()
		{
			return _current;
		}
		
		public virtual object Current
		{
			get { return _current; }
		}
		
		public virtual void  Reset()
		{
			// Minus one puts the position before the first item, so the first MoveNext lands on
			// index 0.
			_iCurrent = - 1;
			_current = null;
		}
	}
}
