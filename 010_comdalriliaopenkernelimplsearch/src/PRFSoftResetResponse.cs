using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFSoftResetResponse = com.dalrilia.openkernel.IRFSoftResetResponse;
	
	/// <summary>
	/// Proxy holding a native soft reset response.
	/// </summary>
	public class PRFSoftResetResponse : PRFProxy, ISearchSoftResetResponse
	{
		unsafe private IRFSoftResetResponse * _peer;
		
		unsafe public PRFSoftResetResponse(IRFSoftResetResponse* peer)
		{
			_peer = peer;
		}
	}
}
