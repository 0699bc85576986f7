/*
 * Sends a soft reset over a connection. The native request is created with the connection's peer
 * in the constructor, and Execute runs it and wraps the reply in a PRFSoftResetResponse. Free does
 * nothing.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFSoftResetRequest = com.dalrilia.openkernel.IRFSoftResetRequest;
	
	/// <summary>
	/// Soft reset request bound to a connection and a native peer.
	/// </summary>
	public class PRFSoftResetRequest : PRFProxy, ISearchSoftResetRequest
	{
		private PRFConnection _con;
		private IRFSoftResetRequest _peer;

		public PRFSoftResetRequest(ISearchConnection con)
		{
			_con = con as PRFConnection;
			_peer = Call(() => new IRFSoftResetRequest(PRFConnection.Peer(con)));
		}

		override public void Free()
		{
		}

		public virtual ISearchSoftResetResponse Execute()
		{
			return new PRFSoftResetResponse(Call(() => _peer.Execute()));
		}
	}
}
