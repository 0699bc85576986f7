using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFSetNodeStatusResponse = com.dalrilia.openkernel.IRFSetNodeStatusResponse;
	
	/// <summary>
	/// Proxy holding a native set-node-status response.
	/// </summary>
	public class PRFSetNodeStatusResponse : PRFProxy, ISearchSetNodeStatusResponse
	{
		unsafe private IRFSetNodeStatusResponse * _peer;
		
		unsafe public PRFSetNodeStatusResponse(IRFSetNodeStatusResponse* peer)
		{
			_peer = peer;
		}
	}
}
