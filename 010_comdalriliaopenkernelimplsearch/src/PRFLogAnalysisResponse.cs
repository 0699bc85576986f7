using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFLogAnalysisResponse = com.dalrilia.openkernel.IRFLogAnalysisResponse;
	
	/// <summary>
	/// Proxy holding the native response of a log analysis.
	/// </summary>
	public class PRFLogAnalysisResponse : PRFProxy, ISearchLogAnalysisResponse
	{
		unsafe private IRFLogAnalysisResponse * _peer;
		
		unsafe public PRFLogAnalysisResponse(IRFLogAnalysisResponse* peer)
		{
			_peer = peer;
		}
	}
}
