/*
 * Field name lists for search structs; PTFederatedSearchResponse passes m_vtBasicSearch when
 * reading SearchResultList.
 */
namespace com.dalrilia.server.impl.search.providers
{
	public class SearchStructsClass
	{
		public readonly string[] m_vtBasicSearch = new string[]
		{
			"title",
			"description",
			"openDocumentURL",
			"imageURL"
		};
		public readonly string[] m_vtNamedValue = new string[]
		{
			"name",
			"val"
		};
	}
}
