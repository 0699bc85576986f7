using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFLogAnalysisRequest = com.dalrilia.openkernel.IRFLogAnalysisRequest;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Log analysis request bound to a connection and wrapping a native request.
	/// </summary>
	public class PRFLogAnalysisRequest : PRFProxy, ISearchLogAnalysisRequest
	{
		private PRFConnection _con;
		unsafe private IRFLogAnalysisRequest * _peer;
	}
}
