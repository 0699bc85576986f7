using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>The id of an index transaction; a later transaction compares as greater.</summary>
	public class PRFTransactionID : ISearchTransactionID
	{
		internal readonly IRFTransactionID _peer;

		public PRFTransactionID(IRFTransactionID peer)
		{
			_peer = peer;
		}

		public override String ToString() { return _peer.ToString(); }
		public virtual bool isValid() { return _peer.IsValid(); }

		public virtual int CompareTo(object obj)
		{
			return _peer.CompareTo(((PRFTransactionID)obj)._peer);
		}
	}
}
