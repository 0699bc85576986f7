using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFPingRequest = com.dalrilia.openkernel.IRFPingRequest;
	
	/// <summary>
	/// Ping request bound to a connection and a native peer.
	/// </summary>
	public class PRFPingRequest : PRFProxy, ISearchPingRequest
	{
		private PRFConnection _con;
		private IRFPingRequest _peer;

		public PRFPingRequest(ISearchConnection con)
		{
			_con = con as PRFConnection;
			_peer = Call(() => new IRFPingRequest(PRFConnection.Peer(con)));
		}

		override public void Free()
		{
		}

		/// <summary>Returns when the server answers; raises the connection or IO failure otherwise.</summary>
		public virtual void Execute()
		{
			Call(() => _peer.Execute());
		}
	}
}
