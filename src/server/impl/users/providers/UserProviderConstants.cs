using System;
namespace com.dalrilia.server.impl.users.providers
{
	
	/// <summary>
	/// Class defining the users internal provider constants, used to read the Property Bag for the Remote Dir service config info
	/// </summary>
    public class UserProviderConstants
    {
		/// <summary> The LDAP property bag to read the ldap sig attributes from, only needed/used on the LDAP Batch Sync's
		/// Full Sync and the LDAP FallebackToIncrSyncEnabled is enabled otherwise, empty string are allowed and is a valid value
		/// </summary>
		public const System.String PT_PROPBAG_LDAP_SIGNATURE_ATTR = "PTC_SIG_ATTR";
		
		/// <summary> The LDAP property bag to read the ldap multi values delimiter attributes from, only needed/used on the LDAP Batch Sync with GroupFiltering enabled as
		/// the user operational attribute, e.g. memberOf is a string of group distinguished names separated by a delimiter
		/// </summary>
		public const System.String PT_PROPBAG_LDAP_DELIMITER = "PTC_DELIMITER";
    }
}
