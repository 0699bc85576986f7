/*
 * Gets and sets server configuration values by integer setting ID. Typed overloads cover int,
 * string, date, double and object, and bulk reads return one or several settings as jagged object
 * arrays.
 */
using System;
using com.dalrilia.openfoundation.util ;
namespace com.dalrilia.server
{
	public interface IPTServerConfigSettings
	{
		// Server settings retrieval methods
		int GetSettingAsInt(int iSettingID);
		String GetSettingAsString(int iSettingID);
		XPDateTime GetSettingAsXPDateTime(int iSettingID);
		double GetSettingAsDouble(int iSettingID);
		Object GetSettingAsObject(int iSettingID);
			
		// Server settings modification methods
		void SetSetting(int iSettingID, int iValue);
		void SetSetting(int iSettingID, String sValue);
		void SetSetting(int iSettingID, XPDateTime dtValue);
		void SetSetting(int iSettingID, double dblValue);
		void SetSetting(int iSettingID, Object objValue);

		/// <summary>
		/// The single-ID form also returns a jagged array.
		/// </summary>
		object[][] GetSettings(int iSettingID);
		object[][] GetSettings(int[] iaSettingIDs);
	}
}
