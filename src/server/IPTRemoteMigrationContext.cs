using System;
namespace com.dalrilia.server{
	/// <summary>
	/// Contract for moving a portlet's data between installations in two halves. The Begin call
	/// runs on the source and its returned string is handed unchanged to the matching End call on
	/// the destination, so both sides must agree on that string's format. The community pair
	/// follows the same rule with extra community settings.
	/// </summary>
	public interface IPTRemoteMigrationContext
	{
		// Simple way to pass info to the migration task on the source side.  This method should 
		// return a string that can be passed as the strData argument to EndMigrationAtDestination later.  Recommended
		// format is XML (IE: return the XML as a string), however user defined string format is acceptable.  
		// Use the format_type setting to communicate the expected format of the returned string between
		// migration task instances.
		string BeginMigrationAtSource(String strURL, String strPortalUUID, String strPortletUUID, Object[][] arAdminSettings);
		
		// This method constains the actual logic to perform migration of data and obj store export/import
		// 'bstrData' is data returned from BeginMigrationAtSource()
		void EndMigrationAtDestination(String strURL, String strPortalUUID, String strPortletUUID, Object[][] arAdminSettings, String strData);

		// Simple way to pass info to the migration task on the source side.  This method should 
		// return a string that can be passed as the strData argument to EndMigrationAtDestinationForCommunity later.  Recommended
		// format is XML (IE: return the XML as a string), however user defined string format is acceptable.  
		// Use the format_type setting to communicate the expected format of the returned string between
		// migration task instances.
		// This method presumes a specialized migration task that will migrate community-specific data from
		// within a community.
		string BeginMigrationAtSourceForCommunity(String strURL, String strPortalUUID, String strPortletUUID, String strCommunityUUID, Object[][] arAdminSettings, Object[][] arCommunitySettings);
		
		// This method constains the actual logic to perform migration of data and obj store export/import
		// 'bstrData' is data returned from BeginMigrationAtSourceForCommunity()
		// This method presumes a specialized migration task that will migrate community-specific data from
		// within a community.
		void EndMigrationAtDestinationForCommunity(String bstrURL, String bstrPortalUUID, String bstrPortletUUID, String bstrCommunityUUID, Object[][] vsaAdminSettings, Object[][] vsaCommunitySettings, String bstrData);


	}
}
