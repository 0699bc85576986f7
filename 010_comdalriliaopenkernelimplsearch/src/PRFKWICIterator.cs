namespace com.dalrilia.openkernel.impl.search
{
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	/// <summary>
	/// Walks a native keyword-in-context list; it owns the list and deletes it in Free.
	/// </summary>
	public class PRFKWICIterator : PRFProxy, System.Collections.IEnumerator
	{
		private int _iCurrent;
		private PRFKWIC _current;
		
		/// <summary>
		/// Native list this iterator owns; null once Free has run, which makes a second Free do
		/// nothing.
		/// </summary>
		unsafe private std.NativeKwicList * _peer;
		unsafe public PRFKWICIterator(std.NativeKwicList* kwicList)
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
				// Clears the cached current item first so nothing still points into the native
				// list after it is deleted.
				Reset();
				
				std.NativeKwicList* peer = _peer;
				if (peer != null)
				{
					//  Free all resources associated with this 
					int* fields = (int*)peer;
					int os = fields[1];
					if (os != 0)
					{
						Module1.delete((void *)os);
					}
					fields[1] = 0;
					fields[2] = 0;
					fields[3] = 0;
					
					Module1.delete((void *)peer);
					// Nulling the peer stops a later Free from deleting the same native list
					// twice.
					_peer = null;
				}
			}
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
