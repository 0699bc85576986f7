using System.Collections.Generic;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Documents keyed by id and type, each wrapped in one proxy that lives as long as it stays in the set; adding
	/// the same id and type again replaces the document.
	/// </summary>
	public class PRFDocSet : PRFProxy, ISearchDocSet
	{
		internal IRFDocSet _peer;
		private readonly Dictionary<IRFDoc, PRFDoc> _proxies = new Dictionary<IRFDoc, PRFDoc>();

		public PRFDocSet() : this(new IRFDocSet())
		{
		}

		public PRFDocSet(IRFDocSet peer)
		{
			_peer = peer;
		}

		override public void Free()
		{
			FreeChildren();
		}

		protected override void FreeChildren()
		{
			foreach (PRFDoc d in _proxies.Values)
				d.Free();
			_proxies.Clear();
		}

		/// <summary>The proxy of a document of the set, made on first use.</summary>
		internal PRFDoc Wrap(IRFDoc doc)
		{
			PRFDoc p;
			if (!_proxies.TryGetValue(doc, out p))
			{
				p = doc is IRFMappingDoc ? new PRFMappingDoc((IRFMappingDoc)doc) : new PRFDoc(doc);
				_proxies[doc] = p;
			}
			return p;
		}

		/// <summary>Drops the proxies of documents the set no longer holds.</summary>
		internal void Sweep()
		{
			List<IRFDoc> gone = new List<IRFDoc>();
			foreach (IRFDoc d in _proxies.Keys)
				if (!Holds(d))
					gone.Add(d);
			foreach (IRFDoc d in gone)
				_proxies.Remove(d);
		}

		private bool Holds(IRFDoc d)
		{
			for (int i = 0; i < _peer.Size(); i++)
				if (_peer.Get(i) == d)
					return true;
			return false;
		}

		public virtual ISearchDoc Add(string id, string type)
		{
			IRFDoc d = _peer.Add(id, type);
			Sweep();
			return Wrap(d);
		}

		public virtual bool Remove(string id, string type)
		{
			bool removed = _peer.Remove(id, type);
			Sweep();
			return removed;
		}

		public virtual void Clear()
		{
			_peer.Clear();
			FreeChildren();
		}

		public virtual bool Contains(string id, string type)
		{
			return _peer.IndexOf(id, type) >= 0;
		}

		public virtual IXPEnumerator GetEnumerator()
		{
			return new XPEnumerator(ToList());
		}

		internal List<PRFDoc> ToList()
		{
			List<PRFDoc> l = new List<PRFDoc>();
			for (int i = 0; i < _peer.Size(); i++)
				l.Add(Wrap(_peer.Get(i)));
			return l;
		}

		public virtual int Size()
		{
			return _peer.Size();
		}

		public virtual ISearchDoc Get(string id, string type)
		{
			IRFDoc d = _peer.Get(id, type);
			return d == null ? null : Wrap(d);
		}

		public virtual float GetScore(string id, string type)
		{
			IRFDoc d = _peer.Get(id, type);
			return d == null ? -1 : d.GetScore();
		}

		/// <summary>Frees the proxy held under the key and takes its document out of the set.</summary>
		protected void FreeChild(PRFDocKey key)
		{
			foreach (PRFDoc d in ToList())
				if (d.GetKey().Equals(key))
				{
					d.Free();
					_peer.Remove(d._peer);
					_proxies.Remove(d._peer);
				}
		}
	}
}
