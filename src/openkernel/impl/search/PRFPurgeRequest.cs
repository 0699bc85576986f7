/*
 * Binds a purge to a connection. The constructor builds the peer from the connection's peer, and
 * Execute runs the peer and wraps its result in a purge response.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFPurgeRequest = com.dalrilia.openkernel.IRFPurgeRequest;
	
	public class PRFPurgeRequest : PRFProxy, ISearchPurgeRequest
	{
		private PRFConnection _con;
		private IRFPurgeRequest _peer;

		public PRFPurgeRequest(ISearchConnection con)
		{
			// Stays null when con is not a PRFConnection.
			_con = con as PRFConnection;
			_peer = Call(() => new IRFPurgeRequest(PRFConnection.Peer(con)));
		}

		override public void Free()
		{
		}

		/// <summary>Clears every document and mapping of the index; it cannot be undone.</summary>
		public virtual ISearchPurgeResponse Execute()
		{
			return new PRFPurgeResponse(Call(() => _peer.Execute()));
		}
	}
}
