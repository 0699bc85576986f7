using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFSoftResetRequest = com.dalrilia.openkernel.IRFSoftResetRequest;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Soft reset request bound to a connection and a native peer.
	/// </summary>
	public class PRFSoftResetRequest : PRFProxy, ISearchSoftResetRequest
	{
		private PRFConnection _con;
		unsafe private IRFSoftResetRequest * _peer;
	}
}
