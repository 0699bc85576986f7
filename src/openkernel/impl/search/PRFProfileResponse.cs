using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>Which documents matched which clause of a profile query.</summary>
	public class PRFProfileResponse : PRFProxy, ISearchProfileResponse
	{
		private IRFProfileResponse _peer;

		public PRFProfileResponse(IRFProfileResponse peer)
		{
			_peer = peer;
		}

		override public void Free()
		{
		}

		/// <summary>The number of document and clause pairs that matched.</summary>
		public virtual int GetTotal() { return _peer.GetTotal(); }

		public virtual bool MatchedQuery(String id, String type, int queryNum)
		{
			return _peer.MatchedQuery(id, type, queryNum);
		}
	}
}
