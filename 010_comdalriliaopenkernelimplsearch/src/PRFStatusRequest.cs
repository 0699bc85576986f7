using com.dalrilia.openkernel.search;
using com.dalrilia.openkernel.utils;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFStatusRequest = com.dalrilia.openkernel.IRFStatusRequest;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Status request bound to a connection and a native peer.
	/// </summary>
	public class PRFStatusRequest : PRFProxy, ISearchStatusRequest
	{
		private PRFConnection _con;
		unsafe private IRFStatusRequest * _peer;
	}
}
