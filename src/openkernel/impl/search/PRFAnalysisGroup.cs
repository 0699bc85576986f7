using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>One group of an analysis: its label, its total and the query that scopes a search to it.</summary>
	public class PRFAnalysisGroup : ISearchAnalysisGroup
	{
		internal readonly IRFAnalysisGroup _peer;

		public PRFAnalysisGroup(IRFAnalysisGroup peer)
		{
			_peer = peer;
		}

		public virtual int GetId() { return _peer.Id; }
		public virtual String GetTotal() { return _peer.Total; }
		public new virtual String GetType() { return _peer.Kind; }
		public virtual String GetLabel() { return _peer.Label; }

		public virtual ISearchQuery GetQuery()
		{
			return new PRFTermQuery(_peer.Field, _peer.Term, "--");
		}
	}
}
