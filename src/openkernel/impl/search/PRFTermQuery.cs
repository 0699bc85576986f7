/*
 * Builds a text query on one field; a query language of "--" is passed on as null.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	
	public class PRFTermQuery : PRFBaseQuery, ISearchQuery
	{
		public PRFTermQuery(System.String searchField, System.String value, System.String queryLanguage)
			: base(com.dalrilia.openkernel.IRFQuery.CreateTextQuery(searchField, value, queryLanguage == "--" ? null : queryLanguage))
		{
		}
	}
}
