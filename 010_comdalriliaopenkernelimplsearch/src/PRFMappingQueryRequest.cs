using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFMappingQueryRequest = com.dalrilia.openkernel.IRFMappingQueryRequest;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Mapping query request bound to a connection and a native peer.
	/// </summary>
	public class PRFMappingQueryRequest : PRFProxy, ISearchMappingQueryRequest
	{
		private PRFConnection _con;
		unsafe private IRFMappingQueryRequest * _peer;
	}
}
