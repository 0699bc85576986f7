/*
 * Config names for search: the component type URN and the two setting names read under it.
 */
namespace com.dalrilia.openkernel.search
{
	public class OKSearchConstants
	{

		public const System.String SEARCH_COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/search";
		public const System.String SEARCH_SETTING_INXIGHT_DIR = "search:languages-directory";
		public const System.String SEARCH_SETTING_DOC2TEXT_CMD = "search:document-to-text-command";
		
	}
}
