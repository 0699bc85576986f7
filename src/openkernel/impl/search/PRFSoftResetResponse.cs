/*
 * Exposes the reply to a soft reset, with the success flag and error message read from the native
 * response on each call. Free does nothing, so the response stays referenced.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFSoftResetResponse = com.dalrilia.openkernel.IRFSoftResetResponse;
	
	/// <summary>
	/// Proxy holding a native soft reset response.
	/// </summary>
	public class PRFSoftResetResponse : PRFProxy, ISearchSoftResetResponse
	{
		private IRFSoftResetResponse _peer;
		
		public PRFSoftResetResponse(IRFSoftResetResponse peer)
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
