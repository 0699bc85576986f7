/*
 * Gets and sets localized strings for a list of languages, passed as jagged arrays.
 */
using com.dalrilia.openfoundation.util ;

namespace com.dalrilia.server
{	
	public interface IPTStringLocalizationManager : IPTUnknown
	{
		object[][] GetLocalizedStrings(string[] arrLanguages);
		void SetLocalizedStrings(string[] arrLanguages, object[][] arrStrings); 
	}
}
