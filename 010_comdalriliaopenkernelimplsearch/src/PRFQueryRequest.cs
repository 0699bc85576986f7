using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFQueryRequest = com.dalrilia.openkernel.IRFQueryRequest;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Query request that keeps its connection, query and analyses alive; the analyses list is null
	/// until first used.
	/// </summary>
	public class PRFQueryRequest : PRFProxy, ISearchQueryRequest
	{
		private PRFConnection _con;
		private PRFBaseQuery _query;
		private XPArrayList _analyses = null;
		unsafe private IRFQueryRequest * _peer;
	}
}
