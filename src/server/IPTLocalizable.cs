/*
 * Declares name and description access as a plain value, as localized values in a jagged object
 * array, or as one localized value. It also declares an is-localized flag, a primary language and
 * a read-only supports-localization flag.
 */
using xp = com.dalrilia.openfoundation.util;
namespace com.dalrilia.server
{
	public interface IPTLocalizable : IPTUnknown
	{
		string GetName();
		void SetName(string Value);
		string GetDescription();
		void SetDescription(string Value);
		object[][] GetLocalizedNames();
		void SetLocalizedNames(object[][] Value);
		string GetLocalizedName();
		object[][] GetLocalizedDescriptions();
		void SetLocalizedDescriptions(object[][] Value);
		string GetLocalizedDescription();
		bool GetIsLocalized();
		void SetIsLocalized(bool Value);
		string GetPrimaryLang();
		void SetPrimaryLang(string Value);
		bool GetSupportsLocalization();
	}
}
