/*
 * Asks the server over a connection to change a node's state and durability. Both strings are
 * given to the native request when it is created, and Execute wraps the native reply in a
 * PRFSetNodeStatusResponse. Free does nothing.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFSetNodeStatusRequest = com.dalrilia.openkernel.IRFSetNodeStatusRequest;
	
	/// <summary>
	/// Sets a node's state and durability over a connection.
	/// </summary>
	public class PRFSetNodeStatusRequest : PRFProxy, ISearchSetNodeStatusRequest
	{
		private PRFConnection _con;
		private IRFSetNodeStatusRequest _peer;

		public PRFSetNodeStatusRequest(ISearchConnection con, System.String state, System.String durability)
		{
			_con = con as PRFConnection;
			_peer = Call(() => new IRFSetNodeStatusRequest(PRFConnection.Peer(con), state, durability));
		}

		override public void Free()
		{
		}

		public virtual ISearchSetNodeStatusResponse Execute()
		{
			return new PRFSetNodeStatusResponse(Call(() => _peer.Execute()));
		}
	}
}
