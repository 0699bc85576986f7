using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>What an index request did: its type, how many documents, and its transaction.</summary>
	public class PRFIndexResponse : PRFProxy, ISearchIndexResponse
	{
		private IRFIndexResponse _peer;

		public PRFIndexResponse(IRFIndexResponse peer)
		{
			_peer = peer;
		}

		override public void Free()
		{
		}

		public virtual String GetRequestType() { return _peer.GetRequestType(); }
		public virtual int GetNumDocuments() { return _peer.GetNumDocuments(); }
		public virtual ISearchTransactionID GetTransactionID() { return new PRFTransactionID(_peer.GetTransactionID()); }

		/// <summary>
		/// Asks the cluster whether this transaction can be searched, waiting up to timeoutSeconds for it (a
		/// negative time takes the service's searchable timeout).
		/// </summary>
		public virtual bool isSearchable(ISearchConnection con, int timeoutSeconds)
		{
			if (timeoutSeconds < 0)
				timeoutSeconds = IRFGlobals.SearchableTimeout;
			DateTime until = DateTime.UtcNow.AddSeconds(timeoutSeconds);
			ISearchTransactionID tid = GetTransactionID();
			while (true)
			{
				PRFClusterStatusRequest req = new PRFClusterStatusRequest(con);
				if (req.Execute().IsSearchable(tid))
					return true;
				if (DateTime.UtcNow >= until)
					return false;
				System.Threading.Thread.Sleep(100);
			}
		}
	}
}
