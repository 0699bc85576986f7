using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFProfileQuery = com.dalrilia.openkernel.IRFProfileQuery;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Profile query built on the boolean query.
	/// </summary>
	public class PRFProfileQuery : PRFBooleanQuery, ISearchProfileQuery
	{
	}
}
