/*
 * Adapts one underlying connection factory, built without a host, to the pooled search factory
 * interface. Server add, server remove and timeout calls pass straight through to it. Each
 * GetConnection wraps the connection it returns in a new PRFConnection.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFConnectionFactory = com.dalrilia.openkernel.IRFConnectionFactory;
	
	public class PRFClusterFailoverConFactory : ISearchPooledConnectionFactory
	{
		private IRFConnectionFactory _peer;

		public PRFClusterFailoverConFactory()
		{
			// Unlike the single-host factory, no host or port is given here, so servers reach the
			// peer only through AddServer.
			_peer = new IRFConnectionFactory();
		}

		/// <summary>Connects to the first server added that answers; when none does, raises OpenSearchConnectException.</summary>
		public virtual ISearchConnection GetConnection()
		{
			return new PRFConnection(PRFProxy.Call(() => _peer.GetConnection()));
		}

		public virtual void SetSoTimeout(int timeout)
		{
			_peer.SetSoTimeout(timeout);
		}

		public virtual void AddServer(System.String hostname, int port)
		{
			_peer.AddServer(hostname, port);
		}

		public virtual void RemoveServer(System.String hostname, int port)
		{
			_peer.RemoveServer(hostname, port);
		}
	}
}
