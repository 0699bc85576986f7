/*
 * Exports objects named by class ID and object ID arrays to a package string, and imports such a
 * string, returning an int.
 */
using xp = com.dalrilia.openfoundation.util;
namespace com.dalrilia.server
{
	public interface IPTMigrationProvider
	{
		string ExportPackage(xp.IXPPropertyBag pbagMigrationInfo, int[] classIDs, int[] objectIDs);
		int ImportPackage(xp.IXPPropertyBag pbagMigrationInfo, string strPackageData);
	}
}
