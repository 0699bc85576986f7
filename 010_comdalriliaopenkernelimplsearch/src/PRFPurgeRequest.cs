using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFPurgeRequest = com.dalrilia.openkernel.IRFPurgeRequest;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Purge request bound to a connection and a native peer.
	/// </summary>
	public class PRFPurgeRequest : PRFProxy, ISearchPurgeRequest
	{
		private PRFConnection _con;
		unsafe private IRFPurgeRequest * _peer;
	}
}
