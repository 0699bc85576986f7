/*
 * Runs a query over a connection and returns its hits together with any grouping analyses added.
 * Settings go to the native request as they are called. AddAnalysis also keeps each analysis in a
 * managed list that Execute hands to the PRFQueryResponse. The connection and query are held in
 * fields alongside the native request.
 */
using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFQueryRequest = com.dalrilia.openkernel.IRFQueryRequest;
	
	/// <summary>
	/// Query request that keeps its connection, query and analyses alive; the analyses list is null
	/// until first used.
	/// </summary>
	public class PRFQueryRequest : PRFProxy, ISearchQueryRequest
	{
		private PRFConnection _con;
		private PRFBaseQuery _query;
		/// <summary>
		/// Created on the first AddAnalysis. Execute passes it as it is, so a request with no
		/// analyses gives the response null.
		/// </summary>
		private XPArrayList _analyses = null;
		private IRFQueryRequest _peer;

		/// <summary>Default keyword-in-context window, in words.</summary>
		public const int DEFAULT_KWIC_WINDOW = 15;

		public PRFQueryRequest(ISearchConnection con, ISearchQuery q)
		{
			_con = con as PRFConnection;
			// A query that is not a PRFBaseQuery raises InvalidCastException here, before the
			// native request is built.
			_query = (PRFBaseQuery)q;
			_peer = PRFProxy.Call(() => new IRFQueryRequest(PRFConnection.Peer(con), PRFBaseQuery.Peer(q)));
		}

		override public void Free()
		{
			// Only drops the managed analyses list; the native request and the query stay
			// referenced.
			_analyses = null;
		}

		public virtual void AddResultField(System.String fieldName) { _peer.AddResultField(fieldName); }

		/// <summary>Runs the query; bounds are 1-based and inclusive, and by default every hit is returned.</summary>
		public virtual ISearchQueryResponse Execute()
		{
			return new PRFQueryResponse(PRFProxy.Call(() => _peer.Execute()), _analyses);
		}

		public virtual void SetResultLowerBound(int v) { _peer.SetResultLowerBound(v); }
		public virtual void SetResultUpperBound(int v) { _peer.SetResultUpperBound(v); }
		public virtual void SetMaxTermsPerField(int v) { _peer.SetMaxTermsPerField(v); }
		public virtual void ShowKWICs() { ShowKWICs(DEFAULT_KWIC_WINDOW); }
		public virtual void ShowKWICs(int contextWindowSize) { _peer.ShowKWICs(contextWindowSize); }

		public virtual void AddAnalysis(ISearchAnalysis analysis)
		{
			if (_analyses == null)
				_analyses = new XPArrayList();
			_analyses.Add(analysis);
			// The cast accepts only analyses built on PRFGroupingAnalysis, such as the rollup and
			// partition forms.
			_peer.AddAnalysis(((PRFGroupingAnalysis)analysis)._peer);
		}

		public virtual void AddLogInfo(System.String key, System.String value) { _peer.AddLogInfo(key, value); }
		public virtual void ClearLogInfo() { _peer.ClearLogInfo(); }
		public virtual void SetServerTimeout(int seconds) { _peer.SetServerTimeout(seconds); }
		public virtual void SetFieldAlias(System.String aliasName) { _peer.SetFieldAlias(aliasName); }
		public virtual void AddFieldAliasEntry(System.String name, float weight) { _peer.AddFieldAliasEntry(name, weight); }

		public virtual void SetLexicographicalOrderBy(System.String field, System.String locale, int numTokens, bool ascending)
		{
			_peer.SetLexicographicalOrderBy(field, locale, numTokens, ascending);
		}
	}
}
