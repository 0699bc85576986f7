/*
 * Reads and writes search maintenance settings, each reachable by numeric ID or by name, typed as
 * int, XPDateTime or object. It also returns search update status as a property bag for a given
 * status code.
 */
using com.dalrilia.openfoundation.util;


namespace com.dalrilia.server
{
	
	public interface IPTSearchMaintenance : IPTUnknown
	{
		int GetSettingAsInt( int nSettingID );
		int GetSettingAsInt( string strSettingName );
		XPDateTime GetSettingAsXPDateTime( int nSettingID );
		XPDateTime GetSettingAsXPDateTime( string strSettingName );
		object GetSettingAsObject( object vName );
		void SetSetting( int nSettingID, int vValue );
		void SetSetting( string strSettingName, int vValue );
		void SetSetting( int nSettingID, XPDateTime vValue );
		void SetSetting( string strSettingName, XPDateTime vValue );
		void SetSetting( object vName, object vValue );
		IXPPropertyBag GetSearchUpdateStatus( int lStatus );
	}
}
