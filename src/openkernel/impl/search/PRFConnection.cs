using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// A connection to the search server, handed out by the connection factories; every request is bound to one.
	/// </summary>
	public class PRFConnection : PRFProxy, ISearchConnection
	{
		internal IRFConnection _peer;

		public PRFConnection(IRFConnection peer)
		{
			_peer = peer;
		}

		/// <summary>The client library's connection behind a connection given to a request.</summary>
		internal static IRFConnection Peer(ISearchConnection con)
		{
			PRFConnection c = con as PRFConnection;
			return c == null ? null : c._peer;
		}

		override public void Free()
		{
			Close();
		}

		public virtual string GetHostName()
		{
			return _peer.GetHostName();
		}

		public virtual int GetPort()
		{
			return _peer.GetPort();
		}

		public virtual void SetSoTimeout(int timeout)
		{
			_peer.SetSoTimeout(timeout);
		}

		public virtual int GetSoTimeout()
		{
			return _peer.GetSoTimeout();
		}

		public virtual void Close()
		{
			_peer.Close();
		}
	}
}
