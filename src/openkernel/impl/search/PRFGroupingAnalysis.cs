using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Base of the analyses that group the hits of a query; added to a query request, their groups come back on
	/// its response.
	/// </summary>
	public abstract class PRFGroupingAnalysis : PRFProxy, ISearchGroupingAnalysis
	{
		protected internal IRFAnalysis _peer;

		protected PRFGroupingAnalysis(IRFAnalysis peer)
		{
			_peer = peer;
		}

		protected static String[] One(String field)
		{
			return new String[] { field };
		}

		override public void Free()
		{
		}

		public virtual void SetNumGroups(int numGroups) { _peer.Set("groups", numGroups); }
		public virtual void SetNumSamples(int numSamples) { _peer.Set("samples", numSamples); }
		public virtual void SetUseAllData(bool tf) { _peer.Set("alldata", tf); }
		public virtual void SetFieldName(String fieldName) { _peer.SetFieldName(fieldName); }
		public virtual void SetStopwordList(String stopwordList) { _peer.Set("stopwords", stopwordList); }
		public virtual void SetAllowSearchTokens(bool tf) { _peer.Set("searchtokens", tf); }
		public virtual String GetAnalysisString() { return _peer.GetAnalysisString(); }
	}
}
