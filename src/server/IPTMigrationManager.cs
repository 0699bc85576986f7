using xp = com.dalrilia.openfoundation.util;
using openfoundation = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
	/// <summary>
	/// Summary description for PTMigrationManager.
	/// </summary>
	public interface IPTMigrationManager {
        /// <summary>
        /// Status queries page with nSkipRows and nMaxRows and take a jagged filter; the Count
        /// variant drops the class and paging arguments.
        /// </summary>
        IPTQueryResult QueryObjectsByStatus(int nClassID, 
                                           int nStatus, 
                                           int nSkipRows, 
                                           int nMaxRows, 
                                           object[][] arQueryFilter);
        
        int GetObjectCount(int nClassID);
        
        /// <summary>
        /// Purging takes only the source portal UUID, which is the first key of the stored
        /// mappings.
        /// </summary>
        void PurgeMigrationProfile(string strSourcePortalUUID);
                
        bool ObjectExistsInSystem(IPTMigrationElement ptME);

        bool ObjectExistsInPackage(string strUUID);

        IPTMigrationElement CreateEmptyMigrationElement();

        object[] UUIDToObjectID(string strUUID);

        IPTQueryResult QueryObjectsByStatusCount(int nStatus, 
                                                         object[][] arQueryFilter);

        /// <summary>
        /// Only InitializeForExport takes the package path; the calls that follow it name no path.
        /// </summary>
        void InitializeForExport(string strMigrationPackagePath);
        void StoreObjectInExportPackage(IPTMigrationElement ptME);
        void EndExport();
        
        IPTMigrationElement ExportObject(int nClassID, int nObjectID, 
                                            xp.IXPPropertyBag pMigrationConfigBag);


        /// <summary>
        /// An import can be opened from a package path or from the package bytes.
        /// </summary>
        void InitializeForImport(string strMigrationPackagePath);
        void InitializeForImport(byte[] _barMigrationPackage);
        /// <summary>
        /// Mappings are keyed by source portal UUID plus source UUID, and LookupMappingInProfile
        /// takes the same two keys.
        /// </summary>
        void StoreMappingInProfile(string strSourcePortalUUID, string strSourceUUID,
                                    string strMappedUUID);
        string LookupMappingInProfile(string strSourcePortalUUID, string strSourceUUID);
        
        /// <summary>
        /// Package objects are fetched by index together with a class ID.
        /// </summary>
        IPTMigrationElement RetrieveObjectFromImportPackage(int nIndex, int nClassID);
        void EndImport();

        bool CheckObjectCreationRights();
        IPTMigratable InflateObjectForImport(IPTMigrationElement pMigrationElement, 
                                             xp.IXPPropertyBag pMigrationConfigBag, bool bResolveObject);                                    

        string GetPackageSourcePortalUUID();
        string GetPackageSourcePortalVersion();


        /// <summary>
        /// This bulk call sets a status for object IDs of one class, while
        /// BulkSetMigratedStatusByUUID takes UUIDs and no status value.
        /// </summary>
        void BulkSetMigrationStatus(int nClassID, int[] iaObjectIDs, 
                                    int nMigrationStatus, 
                                    string strMigrationComment);
        int QueryMigrationStatus(int nClassID, int nObjectID);
        IPTQueryResult QueryMigrationHistory(int nClassID, int nObjectID);

        void UpdateHistory(IPTMigrationElement pMigrationElement);

        IPTQueryResult QueryStatusForMigrationRequestor(int nClassID, 
                                                         int nSkipRows, 
                                                         int nMaxRows);
        IPTQueryResult QueryStatusForMigrationRequestorCount();

        string ReadUserDataItemFromPackage(string strName);
        void WriteUserDataItemToPackage(string strName, string strValue);
        string[] RetrieveAllUserDataNames();
        
        string GenerateNewUUID();
        /// <summary>
        /// The reverse conversion, UUIDToObjectID, returns an untyped object array instead of an
        /// int.
        /// </summary>
        string ObjectIDToUUID(int nClassID, int nObjectID);

        void BulkSetMigratedStatusByUUID(object[] iaUUIDs);

        /// <summary>
        /// Provider lookup and MWS package data are both keyed by a web service ID.
        /// </summary>
        IPTMigrationProvider GetProvider(int nWebServiceID);
        void               WriteMWSDataItemToPackage(int intWSID, string strValue);
        void               ImportMigrationWebServices();
        
        /// <param name="_xparObjsToMigrate">list of objects to migrate</param>
        /// <param name="_bCreateNewObjectInstances">flag for creating new instances for all objects, only set this to true if replicating a portal</param>
        /// <param name="_bImportACLs">when creating a new object, should ACLS be imported from the package or not</param>
        /// <param name="_bOverwriteRemoteServers">when migrating remote servers and this is set, existing remote servers that are overwritten will be added to MRS dependency list, otherwise they will not and the user will be asked</param>
        /// <param name="_bRememberDependencySettings">this is set for headless migration, so that user does not have to go through the same resolve dependency operation for each object when migrating multiple objects</param>
        void PerformImport(com.dalrilia.openfoundation.util.XPArrayList[] _xparObjsToMigrate, bool _bCreateNewObjectInstances, bool _bImportACLs, bool _bOverwriteRemoteServers, bool _bRememberDependencySettings);
        /// <summary>
        /// gets the index of the class in _xparObjsToMigrate that corresponds to the nClassID param
        /// </summary>
        /// <param name="nClassID">one of the constants in pt_objecttypes</param>
        /// <returns>the index of the object or -1 if no object with that classID found</returns>
        int GetObjectClassIndex(int nClassID);

        /// <summary>
        /// examines the MPE to see if the object already exists in the server (this is based on matching UUID)
        /// if so, then it inflates corresponding object by setting id's to system id's that the object already had
        /// if it doesn't already exit in the server, then gets a clean instance of object
        /// the inflated object is used in the import routine to determine overwrites and such which is why we need it
        /// </summary>
        int       ResolveObject(IPTMigrationElement spME,bool bResolveObject);
        
        void CancelImport();
        
        com.dalrilia.openfoundation.util.XPHashtable GetMWSRemoteData();
	}
}
