/*
 * Exposes the reply to a set-node-status request: whether it succeeded, the error message and the
 * node's state. Each is read from the native response on every call. Free does nothing, so the
 * native response stays referenced.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFSetNodeStatusResponse = com.dalrilia.openkernel.IRFSetNodeStatusResponse;
	
	/// <summary>
	/// Proxy holding a native set-node-status response.
	/// </summary>
	public class PRFSetNodeStatusResponse : PRFProxy, ISearchSetNodeStatusResponse
	{
		private IRFSetNodeStatusResponse _peer;
		
		public PRFSetNodeStatusResponse(IRFSetNodeStatusResponse peer)
		{
			_peer = peer;
		}

		override public void Free()
		{
		}

		public virtual bool WasSuccessful() { return _peer.WasSuccessful(); }
		public virtual System.String ErrorMessage() { return _peer.ErrorMessage(); }
		public virtual System.String State() { return _peer.State(); }
	}
}
