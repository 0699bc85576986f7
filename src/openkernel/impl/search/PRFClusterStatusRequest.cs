/*
 * Wraps the client library's cluster status request bound to a connection; Execute sends it and
 * wraps the reply in a PRFClusterStatusResponse.
 */
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>Asks the cluster the connection reaches for its nodes, partitions and states.</summary>
	public class PRFClusterStatusRequest : PRFProxy, ISearchClusterStatusRequest
	{
		private PRFConnection _con;
		private IRFClusterStatusRequest _peer;

		public PRFClusterStatusRequest(ISearchConnection con)
		{
			_con = con as PRFConnection;
			// A connection that is not a PRFConnection hands the peer null.
			_peer = Call(() => new IRFClusterStatusRequest(PRFConnection.Peer(con)));
		}

		override public void Free()
		{
		}

		public virtual ISearchClusterStatusResponse Execute()
		{
			return new PRFClusterStatusResponse(Call(() => _peer.Execute()));
		}
	}
}
