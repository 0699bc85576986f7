/*
 * Declares a migratable object that reports its class and a UUID string. It exports itself into an
 * IPTMigrationElement under a configuration bag, imports from one, and stores itself.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
	/// <summary>
	/// Summary description for IPTMigratable.
	/// </summary>
	public interface IPTMigratable : IPTUnknown {

		int GetObjectClass();

		string GetObjectUUID();
		void SetObjectUUID(string Value);

		IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag);
		void Import(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag);
		void StoreObject();
	}
}
