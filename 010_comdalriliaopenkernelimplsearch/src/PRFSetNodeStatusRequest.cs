using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFSetNodeStatusRequest = com.dalrilia.openkernel.IRFSetNodeStatusRequest;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Sets a node's state and durability over a connection.
	/// </summary>
	public class PRFSetNodeStatusRequest : PRFProxy, ISearchSetNodeStatusRequest
	{
		private PRFConnection _con;
		unsafe private IRFSetNodeStatusRequest * _peer;
	}
}
