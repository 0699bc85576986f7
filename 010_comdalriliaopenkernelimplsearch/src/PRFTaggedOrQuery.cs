using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFTaggedOrQuery = com.dalrilia.openkernel.IRFTaggedOrQuery;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	using StrVector = com.dalrilia.openkernel.utils.StrVector;
	
	/// <summary>
	/// Tagged OR query built on the boolean query.
	/// </summary>
	public class PRFTaggedOrQuery : PRFBooleanQuery, ISearchTaggedOrQuery
	{
	}
}
