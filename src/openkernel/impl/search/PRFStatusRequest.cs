/*
 * Requests the server status over a connection. The native request is created in the constructor
 * with the connection's peer, and Execute runs it and wraps the reply in a PRFStatusResponse. Free
 * does nothing.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFStatusRequest = com.dalrilia.openkernel.IRFStatusRequest;
	
	/// <summary>
	/// Status request bound to a connection and a native peer.
	/// </summary>
	public class PRFStatusRequest : PRFProxy, ISearchStatusRequest
	{
		private PRFConnection _con;
		private IRFStatusRequest _peer;

		public PRFStatusRequest(ISearchConnection con)
		{
			_con = con as PRFConnection;
			_peer = Call(() => new IRFStatusRequest(PRFConnection.Peer(con)));
		}

		override public void Free()
		{
		}

		public virtual ISearchStatusResponse Execute()
		{
			return new PRFStatusResponse(Call(() => _peer.Execute()));
		}
	}
}
