using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFDocSet = com.dalrilia.openkernel.IRFDocSet;
	using IRFMappingIndexRequest = com.dalrilia.openkernel.IRFMappingIndexRequest;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Mapping index request; the connection and native peer are public fields.
	/// </summary>
	public class PRFMappingIndexRequest : PRFProxy, ISearchMappingIndexRequest
	{
      public  PRFConnection                        _con;
      unsafe public IRFMappingIndexRequest *       _peer;
	}
}
