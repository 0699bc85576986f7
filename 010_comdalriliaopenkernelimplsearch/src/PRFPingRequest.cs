using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFPingRequest = com.dalrilia.openkernel.IRFPingRequest;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Ping request bound to a connection and a native peer.
	/// </summary>
	public class PRFPingRequest : PRFProxy, ISearchPingRequest
	{
		private PRFConnection _con;
		unsafe private IRFPingRequest * _peer;
	}
}
