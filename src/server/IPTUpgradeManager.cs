/*
 * Runs an upgrade after an admin connects: it lists the required parameters, sets a SQL logging
 * file, then performs the upgrade.
 */
using System ;
using com.dalrilia.openfoundation.util ;
 

namespace com.dalrilia.server
{
	public interface IPTUpgradeManager 
	{
		void Connect(String bstrAdminUserName, String bstrAdminPassword);
		Object[][] QueryParametersRequiredForUpgrade();
		void SetSQLLoggingFile(String bstrSQLLoggingFilePath);
		void PerformUpgrade(Object[][] varUpgradeParameters, String bstrErrorLogFile);
	}
}
