/*
 * Queries the stored mappings over a connection. Result bounds, timeout and the custom-only flag
 * are set on the native request. Then ListMappings or ListBestBetMappingsByTarget runs it and
 * wraps the native result in a PRFQueryResponse.
 */
using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFMappingQueryRequest = com.dalrilia.openkernel.IRFMappingQueryRequest;
	
	/// <summary>
	/// Mapping query request bound to a connection and a native peer.
	/// </summary>
	public class PRFMappingQueryRequest : PRFProxy, ISearchMappingQueryRequest
	{
		private PRFConnection _con;
		private IRFMappingQueryRequest _peer;

		public PRFMappingQueryRequest(ISearchConnection con)
		{
			_con = con as PRFConnection;
			_peer = Call(() => new IRFMappingQueryRequest(PRFConnection.Peer(con)));
		}

		override public void Free()
		{
		}

		public virtual void SetResultLowerBound(int v) { _peer.SetResultLowerBound(v); }
		public virtual void SetResultUpperBound(int v) { _peer.SetResultUpperBound(v); }
		public virtual void SetServerTimeout(int seconds) { _peer.SetServerTimeout(seconds); }
		public virtual void SetCustomOnly() { _peer.SetCustomOnly(); }

		/// <summary>The response's document set is an ISearchMappingDocSet of the mappings found.</summary>
		public virtual ISearchQueryResponse ListMappings(System.String mapping) { return ListMappings(mapping, null, null, null); }
		/// <summary>
		/// The shorter overloads fill each missing trailing argument with null and end at the
		/// four-argument form, so ListMappings(m, i) becomes ListMappings(m, i, null, null).
		/// </summary>
		public virtual ISearchQueryResponse ListMappings(System.String mapping, System.String input) { return ListMappings(mapping, input, null, null); }
		public virtual ISearchQueryResponse ListMappings(System.String mapping, System.String input, System.String nameSpace) { return ListMappings(mapping, input, nameSpace, null); }

		public virtual ISearchQueryResponse ListMappings(System.String mapping, System.String input, System.String nameSpace, System.String language)
		{
			// The second argument is the analyses list that PRFQueryRequest fills; it is null here
			// because this request has no way to add analyses.
			return new PRFQueryResponse(Call(() => _peer.ListMappings(mapping, input, nameSpace, language)), null);
		}

		/// <summary>
		/// Same null-filling chain as ListMappings: the two- and three-argument forms both end at
		/// the four-argument form.
		/// </summary>
		public virtual ISearchQueryResponse ListBestBetMappingsByTarget(System.String id, System.String type) { return ListBestBetMappingsByTarget(id, type, null, null); }
		public virtual ISearchQueryResponse ListBestBetMappingsByTarget(System.String id, System.String type, System.String nameSpace) { return ListBestBetMappingsByTarget(id, type, nameSpace, null); }

		public virtual ISearchQueryResponse ListBestBetMappingsByTarget(System.String id, System.String type, System.String nameSpace, System.String language)
		{
			return new PRFQueryResponse(Call(() => _peer.ListBestBetMappingsByTarget(id, type, nameSpace, language)), null);
		}
	}
}
