using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFConnectionFactory = com.dalrilia.openkernel.IRFConnectionFactory;
	
	/// <summary>
	/// Factory whose connections go to one fixed host, backed by a native factory.
	/// </summary>
	public class PRFSingleHostConFactory : ISearchConnectionFactory
	{
		private IRFConnectionFactory _peer;

		public PRFSingleHostConFactory(System.String host, int port)
		{
			_peer = new IRFConnectionFactory(host, port);
		}

		/// <summary>Opens a connection to the host; a host that does not answer raises OpenSearchConnectException.</summary>
		public virtual ISearchConnection GetConnection()
		{
			return new PRFConnection(PRFProxy.Call(() => _peer.GetConnection()));
		}

		public virtual void SetSoTimeout(int timeout)
		{
			_peer.SetSoTimeout(timeout);
		}
	}
}
