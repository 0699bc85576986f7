/*
 * Exposes the result of a purge, with the success flag and error message read from the native
 * response on each call. Free does nothing, so the native response stays referenced.
 */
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
		private IRFPurgeResponse _peer;
		
		public PRFPurgeResponse(IRFPurgeResponse peer)
		{
			_peer = peer;
		}

		override public void Free()
		{
		}

		public virtual bool WasSuccessful() { return _peer.WasSuccessful(); }
		public virtual System.String ErrorMessage() { return _peer.ErrorMessage(); }
	}
}
