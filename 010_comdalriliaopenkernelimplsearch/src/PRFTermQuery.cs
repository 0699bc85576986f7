using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Query on a single term in one field.
	/// </summary>
	public class PRFTermQuery : PRFBaseQuery, ISearchQuery
	{
	}
}
