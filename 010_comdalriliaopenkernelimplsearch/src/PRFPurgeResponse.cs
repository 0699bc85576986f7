using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFPurgeResponse = com.dalrilia.openkernel.IRFPurgeResponse;
	
	/// <summary>
	/// Proxy holding a native purge response.
	/// </summary>
	public class PRFPurgeResponse : PRFProxy, ISearchPurgeResponse
	{
		unsafe private IRFPurgeResponse * _peer;
		
		unsafe public PRFPurgeResponse(IRFPurgeResponse* peer)
		{
			_peer = peer;
		}
	}
}
