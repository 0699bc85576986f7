using System;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.xml.dom;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.server.impl.migration.providers;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.impl.condition;
using com.dalrilia.server.impl.admin;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.migration
{

	public class PTMigrationManager : PTBase, IPTMigrationManager
	{
		private static com.dalrilia.openkernel.log.IOKLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(
				com.dalrilia.server.impl.core.PortalLogComponents.Migration,
				typeof(com.dalrilia.server.impl.migration.PTMigrationManager));

        public static void SetLogger(IOKLogger migrationLogger)
        {
            // A null logger is ignored, so the class always keeps a usable logger.
            if (migrationLogger != null)
            {
                logger = migrationLogger;
            }
        }

		// -------------------------------------------------------------------------
		// Private constants

		private const int PTMIGRATION_NO_MODE = 0;
		private const int PTMIGRATION_EXPORT_MODE = 1;
		private const int PTMIGRATION_IMPORT_MODE = 2;

        /// <summary>
        /// The maximum number of object ids or UUIDs bound in one SQL statement. Larger inputs are
        /// split into batches of this size.
        /// </summary>
        private const int SQL_PARAMETER_MAX = 50;

		// -------------------------------------------------------------------------
		// Private Members
		// -------------------------------------------------------------------------

		// Internal session       
		private InternalSession m_InternalSession;

		// Member variables used during import/export
		private XPDocument m_xDOMDocument;
		// Current XML Document Object Model for import

		private XPOutputStreamWriter m_fMigrationFile;
		// Current XML File for export

		private XPElement m_xDERootElement;
		// The root element of the DOM

		private XPElement m_xDEDependencyArray;

		private XPElement m_xDEObjectArray;

		private XPElement m_xDEUserData;

        private XPElement m_xDEMWSDataArray;

		private int m_nMode;
		// Current mode: PTMIGRATION_EXPORT_MODE or PTMIGRATION_IMPORT_MODE

		private XPArrayList[] m_arObjectArray;
		// Array of XPArrayLists, one for each object type

		private XPHashtable m_mapUserData;
		// Map containing all user data items in package

		private XPArrayList m_arDependencyArray;
		// List containing all dependencies in package

        private XPArrayList m_arMWSData;
        // List containing the MWS data elements in package

		// import specific stuff

		private XPHashtable m_mapUUIDsInPackage;

		private XPHashtable m_mapDependenciesInPackage;
        // dependency uuid-->index within the dependency array

        private XPHashtable m_mapObjectClasses;

        private bool importCancelled = false;

        private XPHashtable mwsRemoteDataMap = new XPHashtable();

		/// <summary>
		/// Constructor for PTMigrationManager.  Sets up datastructures needed for
		/// loading and holding import/export packages.
		/// </summary>
		/// <param name="spIS">This sessions internal session.</param>
		public PTMigrationManager(InternalSession spIS)
		{
			m_InternalSession = spIS;
			m_nMode = PTMIGRATION_NO_MODE;
			// One list per entry of g_MigrationClassInfo, in the same order, so a class index
			// selects its list.
			int nClasses = com.dalrilia.server.impl.migration.PTMigrationManager.g_MigrationClassInfo.Length;
			this.m_arObjectArray = new XPArrayList[nClasses];
			for (int nClass = 0; nClass < nClasses; nClass++)
			{
				this.m_arObjectArray[nClass] = new XPArrayList();
			}
			m_xDOMDocument = null;
			m_fMigrationFile = null;
			m_xDERootElement = null;
			m_xDEDependencyArray = null;
			m_xDEObjectArray = null;
			m_xDEUserData = null;
			m_mapUserData = new XPHashtable();
			m_arDependencyArray = new XPArrayList();
			m_mapUUIDsInPackage = new XPHashtable();
			m_mapDependenciesInPackage = new XPHashtable();
			m_mapObjectClasses = new XPHashtable();
            m_arMWSData = new XPArrayList();
		}

		/// <summary>
		/// Execute a query "Select * From <table> Where Status = <status>"
		/// </summary>
		/// <param name="nClassID">class of object types to query</param>
		/// <param name="nStatus">value to query for</param>
		/// <param name="nSkipRows">skip the first nSkipRows rows</param>
		/// <param name="nMaxRows">number of rows to return. -1 means return all results.</param>
        /// <param name="arQueryFilter">PTQueryFilter based array or packed array</param>
		/// <returns>PTPortal_ResultSet in which the columns are in the following order:
		///		an integer indicating the return type for each column
		///		name, description, OBJECTID, GUID, CLASSID, SHORTNAME
		///	This function currently supports Folders (case 17), Cards (case 18),
		///	Filters (case 32), Saved Searches (case 33), Tagsets (case 34),
		///	Activity Rights (case 6)
		///	The parameter nClassID specifies the object type, which can be one of the
		///	following values: PTACTIVITIES, PTFOLDERS, PTCARDS, PTWEBSERVICES,
		///	PTFILTERS, PTSAVEDSEARCHES, PTTAGSETS, PTMCTABLES.
		///	Note that the caller must set the Status flags appropriately.</returns>
		public virtual IPTQueryResult QueryObjectsByStatus(int nClassID, int nStatus, int nSkipRows, int nMaxRows, object[][] arQueryFilter)
		{
			try
			{
				// nSkipRows must be 0 or more. nMaxRows must be -1 (all rows) or positive, so 0 is
				// rejected. Status NONE cannot be queried.
				if (nSkipRows < 0)
				{
					this.ThrowException(Global.ReplaceTokens("PTMigrationManager.QueryObjectsByStatus(): invalid nSkipRows '{0}'", nSkipRows), -2147024809);
				}
				if ((nMaxRows < -1) || (nMaxRows == 0))
				{
					this.ThrowException(Global.ReplaceTokens("PTMigrationManager.QueryObjectsByStatus(): invalid nMaxRows '{0}'", nMaxRows), -2147024809);
				}
				if (PT_MIGRATION_STATUS_TYPES.PT_MIGRATION_STATUS_NONE == nStatus)
				{
					this.ThrowException("PTMigrationManager.QueryObjectsByStatus(): Cannot query for objects with status NONE.", -2147024809);
				}
                this.CheckAdminAccess();

				string strTables = GetJoinTable(nClassID);

				// if the queryfilter references something outside the standardly joined tables
				// augment the strTables string appropriately
				string strFromTable = "";

				// objectID column name could be ambiguous (i.e <table>.objectid or <table>.folderid)
				// so we store it here as a way to fully qualify it.
				string objIDCol = Global.GetObjectIDColumn(nClassID);

				// any queryfilter parameters are stored in an arraylist and set 
				// on the cursor directly after the first parameter
				XPArrayList arQueryFilterParams = new XPArrayList();
				// ParseQueryFilter returns "" for a null filter, and then no AND and no extra
				// table are added.
				string strWhereClause = PTMigrationManager.ParseQueryFilter(arQueryFilter, arQueryFilterParams, nClassID);
				if (!strWhereClause.Equals(""))
				{
					strWhereClause = "AND " + strWhereClause;
					// For cards, the filter may use the f.FOLDERID column, so PTFOLDERCARDS f is
					// added to the FROM list. The trailing comma is needed because strTables
					// follows it in the query text.
					if (PT_CLASSIDS.PT_CATALOGCARD_ID == nClassID)
					{
						strFromTable = "PTFOLDERCARDS f,";
					}
				}
				// The token order must match the placeholders of
				// QUERY_OBJECTS_BY_MIGRATION_STATUS. The object id column is substituted twice.
				object[] arTokens = new object[]{objIDCol, strTables, strFromTable, objIDCol, strWhereClause};
				string strQuery = MigrationPkgSQL.GetQuery("QUERY_OBJECTS_BY_MIGRATION_STATUS", arTokens);

				IOKDBCursor vCursor = m_InternalSession.CreateCursor(strQuery);

				vCursor.SetInt(0, nClassID);
				vCursor.SetInt(1, nStatus);

				int lenParams = arQueryFilterParams.GetSize();
				for (int iter = 0; iter < lenParams; iter++)
				{
					// Parameters 0 and 1 are the class id and status, so filter values start at
					// index 2.
					com.dalrilia.server.impl.core.Global.AddParameterToCursor(vCursor, arQueryFilterParams.GetElement(iter), iter + 2);
				}

				IOKDBResultSet rs = vCursor.Open(nMaxRows, nSkipRows);

				object[][] arRSData = com.dalrilia.server.impl.core.Global.InvertToPortalResultSet(rs);
				int[] arTypes = new int[]{16, 32, 8, 1, 1024, 2, 1048576, 262144, 131072};
				// Column indexes 3, 2, 0 and 1 are passed to the localizer. They depend on the
				// column order of the query result described above.
				com.dalrilia.server.impl.core.PTLocalizedStrings.LocalizeColumnInArray(arRSData, nClassID, 3, 2, 0, 1, m_InternalSession);
				IPTQueryResult results = new com.dalrilia.server.impl.core.PTQueryResult(arTypes, arRSData);

				return results;
			}
			catch (System.Exception t)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.QueryObjectsByStatus", "nClassID", nClassID, "nStatus", nStatus, "nSkipRows", nSkipRows, "nMaxRows", nMaxRows, "arQueryFilter", arQueryFilter);
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}

		/// <summary>
		/// Returns the number of objects of type nClassID.
		/// </summary>
		/// <param name="nClassID">the classid to check</param>
		/// <returns>returns the number of objects of type nClassID</returns>
		public virtual int GetObjectCount(int nClassID)
		{
			try
			{
                // An unsupported class throws through GetObjectClassIndex instead of returning 0.
                return m_arObjectArray[GetObjectClassIndex(nClassID)].GetSize();
			}
			catch (System.Exception e)
			{
                string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.GetObjectCount", "nClassID", nClassID);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Delete all migrated objects from the migration profile for a particular portal UUID
		/// </summary>
		/// <param name="strSourcePortalUUID">the portal UUID for the target package</param>
		public virtual void PurgeMigrationProfile(string strSourcePortalUUID)
		{
			try
			{
                CheckAdminAccess();
				logger.Info(com.dalrilia.server.impl.core.Global.ReplaceTokens("PTMigrationManager.PurgeMigrationProfile(): Purging migrationprofile for source portal {0}", strSourcePortalUUID));
				
                string strQuery = MigrationPkgSQL.GetQuery("PURGE_MIGRATION_PROFILE");
				IOKDBCommand vCommand = m_InternalSession.CreateCommand(strQuery);
				vCommand.SetString(0, strSourcePortalUUID);
				vCommand.Execute();
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.PurgeMigrationProfile", "strSourcePortalUUID", strSourcePortalUUID);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Check to see if an object already exists in the "live" system.  The
		/// function must use the UUID of the object as well as the portal that
		/// the object is currently in as all portals come with a few common static
		/// objects and we obviously should not import a migration element on top
		/// of one of these portal integral objects.
		/// </summary>
		/// <param name="ptME">a migration element instance</param>
		/// <returns>true if object exists, false otherwise</returns>
		public virtual bool ObjectExistsInSystem(IPTMigrationElement ptME)
		{
			try
			{
				bool bExists = false;
                // Resolving also matches by folder path or alternate name, not just by UUID.
                int nObjectID = ResolveObject(ptME, true);
				if (0 != nObjectID)
				{
					bExists = true;
				}
				return bExists;
			}
			catch (System.Exception t)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.ObjectExistsInSystem", "ptME", ptME);
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}

		/// <summary>
		/// Check to see if an object exists in the export package
		/// </summary>
		/// <param name="strUUID">the uuid to check</param>
		/// <returns>true if strUUID exists package in the export package</returns>
		public virtual bool ObjectExistsInPackage(string strUUID)
		{
			try
			{
                // Only UUIDs added through StoreObjectInExportPackage or loaded from a package are
                // known here.
                object obj = m_mapUUIDsInPackage.GetElement(strUUID);
				if (null != obj)
				{
					return true;
				}
				return false;
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.ObjectExistsInPackage", "strUUID", strUUID);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Create a new, empty INSTALLMIGRATIONELEMENT object.  It has a GUID that
		/// is set to UUID and should be filled appropriately (as dictated by the
		/// CLASSID of the element) afterwards.
		/// </summary>
		/// <returns>an instance of the Portal migration element</returns>
		public virtual IPTMigrationElement CreateEmptyMigrationElement()
		{
			try
			{
                this.CheckAdminAccess();
				return MigrationHelpers.PTCreateEmptyMigrationElement(m_InternalSession);
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.CreateEmptyMigrationElement");
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Retrieve the ClassID and ObjectID of an object based on its UUID.
		/// </summary>
		/// <param name="strUUID"></param>
		/// <returns>null if the object could not be found in the system, otherwise
		/// the first element of the returned array is the classid of the object;
		/// the second is the objectID</returns>
		public virtual object[] UUIDToObjectID(string strUUID)
		{
			try
			{
				object[] retArr = null;
                int[] idsArr = UUIDToObjectIDHelper(m_InternalSession, strUUID);
				if (null != idsArr)
				{
					retArr = new object[]{idsArr[0], idsArr[1]};
				}
				return retArr;
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.UUIDToObjectID", "strUUID", strUUID);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Execute a query "Select count (*) From <table> Where Status = <Tab_CR> <status>"
		/// </summary>
		/// <param name="nStatus">migrationstatus value to query for</param>
		/// <param name="arQueryFilter">queryFilter wth up to 1 parameter (see developer guide).
        ///        Accepted parameter types:
        ///        PT_PROPID_MIGRATION_DOCFOLDERID
        ///        PT_PROPID_FOLDERID
        ///        All comparisons with that property must be PT_FILTEROP_EQ
		/// </param>
		/// <returns>PTPortal_ResultSet in which the columns are a count
		/// of objects with specified access policy:
		///     Count
		/// </returns>
        public virtual IPTQueryResult QueryObjectsByStatusCount(int nStatus, object[][] arQueryFilter)
		{
			try
			{
				this.CheckAdminAccess();
            
				// if the queryfilter references something outside the standardly joined tables
				// augment the strTables string appropriately
				string strFromTable = "";
				string strWhereClause = "";
                int joinRequired = 0;

				// any queryfilter parameters are stored in an arraylist and set 
				// on the cursor directly after the first parameter
				XPArrayList arQueryFilterParams = new XPArrayList();
				if (null != arQueryFilter)
				{
					PTQueryFilter OKQueryFilter = new PTQueryFilter(arQueryFilter);
					// Exactly one clause is allowed. It must use DOCFOLDERID or FOLDERID, an
					// integer value and the EQ operator. Each failed check throws before any SQL
					// is built.
					if (OKQueryFilter.ClausesCount() != 1)
					{
                        this.ThrowException("PTMigrationManager.QueryObjectsByStatusCount(): Queryfilter for this function is required to have exactly 1 clause", -2147024809);
					}
					int nPropID = OKQueryFilter.GetOperand(0);
					int nFilterOp = OKQueryFilter.GetOperator(0);
                    if ((PT_PROPIDS.PT_PROPID_MIGRATION_CATALOGFOLDER_ID != nPropID) && (PT_PROPIDS.PT_PROPID_FOLDERID != nPropID))
                    {
						this.ThrowException("PTMigrationManager.QueryObjectsByStatusCount(): PT_PROPID_MIGRATION_DOCFOLDERID and PT_PROPID_FOLDERID the only valid propids for the queryfilter of this function.", -2147024809);
                    }
					object filterValue = OKQueryFilter.GetValue(0);
					try
					{
                        // The conversion only validates the value. The original object, not the
                        // converted integer, is what gets bound below.
                        XPConvert.ToInteger(filterValue);
					}
					catch (XPException)
					{
                        this.ThrowException(Global.ReplaceTokens("PTMigrationManager.QueryObjectsByStatusCount(): QueryFilter Error: non-integer comparison value in filter statement with property ID {0}.", nPropID), -2147024809);
					}
					if (PT_FILTEROPS.PT_FILTEROP_EQ != nFilterOp)
					{
                        this.ThrowException("PTMigrationManager.QueryObjectsByStatusCount(): PT_FILTEROP_EQ is the only valid operator for queryfilters in this function.", -2147024809);
					}
                    if (PT_PROPIDS.PT_PROPID_MIGRATION_CATALOGFOLDER_ID == nPropID)
                    {
                        joinRequired = PT_CLASSIDS.PT_CATALOGFOLDER_ID;
                        strWhereClause = " AND b.OBJECTID = f.CARDID AND f.FOLDERID=?";
                    }
                    else
                    {
                        joinRequired = PT_CLASSIDS.PT_ADMIN_FOLDER_ID;
                        strWhereClause = " AND b.OBJECTID = f.OBJECTID AND b.CLASSID = f.CLASSID AND f.FOLDERID=?";
                    }
					arQueryFilterParams.Add(filterValue);
				}

				if (!strWhereClause.Equals(""))
				{
					// Which table f names depends on the property: DOCFOLDERID joins
					// PTFOLDERCARDS, FOLDERID joins PTADMINFOLDEROBJECTS.
					if (PT_CLASSIDS.PT_CATALOGFOLDER_ID == joinRequired)
					{
						strFromTable = ", PTFOLDERCARDS f";
					}
					else
					{
						strFromTable = ", PTADMINFOLDEROBJECTS f";
					}
				}
				object[] arTokens = new object[]{strFromTable, strWhereClause};
				string strQuery = MigrationPkgSQL.GetQuery("QUERY_OBJECTS_BY_MIGRATION_STATUS_COUNT", arTokens);
				IOKDBCursor vCursor = m_InternalSession.CreateCursor(strQuery);

				vCursor.SetInt(0, nStatus);

				int lenParams = arQueryFilterParams.GetSize();
				for (int iter = 0; iter < lenParams; iter++)
				{
					// Parameter 0 is the status, so the single filter value goes at index 1.
					com.dalrilia.server.impl.core.Global.AddParameterToCursor(vCursor, arQueryFilterParams.GetElement(iter), iter + 1);
				}

				IOKDBResultSet rs = vCursor.Open( - 1);
				object[][] arRSData = com.dalrilia.server.impl.core.Global.InvertToPortalResultSet(rs);

                int[] arTypes = new int[]{2, 4096};
				IPTQueryResult results = new com.dalrilia.server.impl.core.PTQueryResult(arTypes, arRSData);

				return results;
			}
			catch (System.Exception t)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.QueryObjectsByStatusCount", "nStatus", nStatus, "arQueryFilter", arQueryFilter);
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}

		/// <summary>
		/// Initialize the PTMigrationManager instance for export; must be called
		/// before using the instance.  Note that any existing file at the path
		/// given in "strMigrationPackagePath" will be overwritten.
		/// </summary>
		/// <param name="strMigrationPackagePath">the path on the local filesystem
		///  of the migration package.</param>
		public virtual void InitializeForExport(string strMigrationPackagePath)
		{
			try
			{
                // Opening the stream creates or truncates the file at once, before any object is
                // stored.
                XPFileOutputStream ostFile = new XPFileOutputStream(strMigrationPackagePath);
                m_fMigrationFile = new XPOutputStreamWriter(ostFile.GetUnderlyingObject(), "UTF-8");
				m_nMode = PTMIGRATION_EXPORT_MODE;
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.InitializeForExport", "strMigrationPackagePath", strMigrationPackagePath);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Cache to memory the migration element passed in.
		/// </summary>
		/// <param name="spME">the migration element to cache</param>
		public virtual void StoreObjectInExportPackage(IPTMigrationElement spME)
		{
			try
			{
                this.CheckInExportMode();
				// add the object to the export package
                int nClassID = spME.GetClassID();
                int nOcIndex = this.GetObjectClassIndex(nClassID);
                this.m_arObjectArray[nOcIndex].Add(spME);
				// next, add all the object's dependencies to the package
				object[][] dependencies = spME.GetDependencies();
                // A null array, or one with no columns, means the element keeps no DEPENDENCYARRAY
                // at all.
                if (dependencies != null && dependencies[0].Length != 0)
                {
                    int nNumDependencies = dependencies[0].Length;
                    object[][] arrNewDepenencyArray = new object[3][];
                    for (int arrI = 0; arrI < 3; arrI++)
                    {
                        arrNewDepenencyArray[arrI] = new object[nNumDependencies];
                    }

                    for (int i = 0; i < nNumDependencies; i++)
                    {
                        string strDependencyUUID = (string)dependencies[1][i];
                        int nDependencyClassID = XPConvert.ToInteger(dependencies[3][i]);
                        int nSourceClassID = XPConvert.ToInteger(dependencies[0][i]);
                        string strDependencyName = (string)dependencies[2][i];
                        // escape the dependency name so that the package stays well-formed XML
                        strDependencyName = com.dalrilia.server.impl.core.Global.XMLEncode(strDependencyName, false);
                        string strDependecyAltUUID = (string)dependencies[4][i];
                        PTMigrationDependency dependObj = new PTMigrationDependency(nSourceClassID, strDependencyUUID, strDependencyName, nDependencyClassID, strDependecyAltUUID);

                        // check the dependency map to see if this dependency has already been added to the package
                        // if so, its index already exists in the package so we use that index
                        // otherwise, add it to the dependency array and get its index
                        int nIndex;
                        // The package keeps each dependency UUID only once, and the first
                        // occurrence supplies its name and class. For example, if A depends on X
                        // and Y and B depends on Y and Z, the package list becomes X=0, Y=1, Z=2,
                        // and B's entries point at indexes 1 and 2.
                        object index = m_mapDependenciesInPackage.GetElement(strDependencyUUID);
                        if (null == index)
                        {
                            // store the dependency in a map of all dependencies in this package
                            m_arDependencyArray.Add(dependObj);
                            nIndex = m_arDependencyArray.GetSize() - 1;
                            m_mapDependenciesInPackage.PutElement(strDependencyUUID, nIndex);
                        }
                        else
                        {
                            nIndex = XPConvert.ToInteger(index);
                        }

                        // store the index into the depedency array in the migration element's dependency list
                        int gIndex = i;
                        // Row 0 holds the index into the package-wide dependency list, row 1 the
                        // dependency's position within this element, and row 2 its source class
                        // id. This per-element table replaces the element's own DEPENDENCYARRAY,
                        // so full dependency details are written only once, in GDEPENDENCYARRAY.
                        arrNewDepenencyArray[0][i] = nIndex;
                        arrNewDepenencyArray[1][i] = gIndex;
                        arrNewDepenencyArray[2][i] = nSourceClassID;
                    }
                    //remove the old one

                    spME.SetRootAsActiveElement();
                    spME.RemoveElement("DEPENDENCYARRAY");

                    string[] arrElements = new string[]{"GINDEX", "INDEX", "DEPTYPE"};
                    // creating the dependency array over from the migration dependency array
                    MigrationHelpers.PXARRAY2D_SAVE(spME, "DEPENDENCYARRAY", "GDEPENDENCYREF", arrElements, arrNewDepenencyArray);
                }
                else
                {
                    spME.RemoveElement("DEPENDENCYARRAY");
                }
				// store the uuid of this object in the map of all objects in this package
				string strUUID = spME.GetUUID();
				// The UUID is recorded only after the object and its dependencies have been added.
				// If anything above throws, ObjectExistsInPackage keeps reporting false for it.
				m_mapUUIDsInPackage.PutElement(strUUID, 1);
			}
			catch (System.Exception e)
			{
                string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.StoreObjectInExportPackage", "spME", spME);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Finish writing the in-memory migration XML, serialize it to an XML file,
		/// and end the export process.  The path of the XML file that will
		/// be created is that path that was supplied to InitializeForExport().
		/// </summary>
		public virtual void EndExport()
		{
			try
			{
				this.CheckInExportMode();
				try
				{
					// write the header to the file
                    m_fMigrationFile.Write(XPStringUtility.GetChars("<?xml version=\"1.0\" encoding=\"utf-8\"?>"));
                    m_fMigrationFile.Write(XPStringUtility.GetChars("<MIGRATIONPACKAGE xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:PT=\"http://www.portalvendor.example/schemas/5.0/migration\">"));
                    // write the portal uuid in package (server config parameter 62)
                    string uuidLocal = XPConvert.ToString(m_InternalSession.GetServerConfigParameter(62));
                    string strPortalUUID = Global.ReplaceTokens("<PORTALUUID xsi:type=\"xsd:string\">{0}</PORTALUUID>", uuidLocal);
                    m_fMigrationFile.Write(XPStringUtility.GetChars(strPortalUUID));
                    // write the portal version in the package
                    m_fMigrationFile.Write(XPStringUtility.GetChars(PTMigrationConstants.g_strPortalVersionDirective));
                    // write the user data
                    WriteUserDataToFile();
					// write the dependencies
                    WriteDependenciesToFile();
					// write the object array
                    WriteObjectArrayToFile();
                    // write the MWS data
                    WriteMWSDataToFile();
                    // write the footer to the file
                    m_fMigrationFile.Write(XPStringUtility.GetChars("</MIGRATIONPACKAGE>"));
				}
				finally
				{
                    m_fMigrationFile.Close();
                    m_nMode = PTMIGRATION_NO_MODE;
				}
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.EndExport");
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Export the object with the given classid and objectid.  The resulting
		/// migration element will have added to it all of the dependencies that
		/// the object has.
		/// </summary>
		/// <param name="nClassID">the class id of the object to export</param>
		/// <param name="nObjectID">the object id of the object to export</param>
        /// <param name="spMigrationConfigBag">a PropertyBag of additional export configuration settings</param>
		/// <returns>a migration element with the given object (state at time of export 
		/// contents) and its dependencies</returns>
		public virtual IPTMigrationElement ExportObject(int nClassID, int nObjectID, IXPPropertyBag spMigrationConfigBag)
		{
			try
			{
				// OpenObject opens the object with a lock for most classes. The finally below
				// releases it through IPTServerContext after exporting, even when Export throws.
				IPTMigratable spObj = OpenObject(nClassID, nObjectID);
				if (null == spObj)
				{
					this.ThrowException(Global.ReplaceTokens("PTMigrationManager.ExportObject(): object with classid {0}, objectid {1} not found in system.", nClassID, nObjectID), -2147205120);
				}
				IPTMigrationElement spME = null;

				try
				{
					spME = spObj.Export(spMigrationConfigBag);
					// The stored migration comment goes with the object into the package. It is ""
					// when none exists.
					string strComment = this.GetMigrationComment(nClassID, nObjectID);
                    spME.SetMigrationComment(strComment);
				}
				finally
				{
					if(spObj as IPTServerContext != null)
                    {
                        IPTServerContext srvObj = (IPTServerContext)spObj;
                        srvObj.UnlockObject();
                    }
				}

				return spME;
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.ExportObject", "nClassID", nClassID, "nObjectID", nObjectID, "spMigrationConfigBag", spMigrationConfigBag);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Initializes the PTMigrationManager instance for import; must be called
		/// before using the instance.  Note that the path given in 
		/// strMigrationPackagePath must exist otherwise an error will occur.
		/// </summary>
		/// <param name="strMigrationPackagePath">the path on the local filesystem
		/// of the package to import from.</param>
		public virtual void InitializeForImport(string strMigrationPackagePath)
		{
			try
			{
                // Import mode is set before loading. With a null or empty path the instance is in
                // import mode but has no document, and the methods that read package headers will
                // fail.
                this.m_nMode = PTMIGRATION_IMPORT_MODE;
                if ((strMigrationPackagePath != null) && (!strMigrationPackagePath.Equals("")))
				{
                    // load the whole document
                    try
                    {
                        m_xDOMDocument = XPBuilder.LoadDocument(strMigrationPackagePath);
                    }
                    catch (XPException e)
                    {
                        throw XPException.GetInstance("Failed to load the XML Document Object Model. The XML contents may be malformed. Is the file a valid migration file?", e);
                    }

                    InternalInitializeForImport();
				}
			}
			catch (Exception t)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.InitializeForImport", "strMigrationPackagePath", strMigrationPackagePath);
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}

        /// <summary>
        /// Initializes the PTMigrationManager instance for import; must be called
        /// before using the instance.  Note that the byte array must contain a valid migration package.
        /// </summary>
        /// <param name="_barMigrationPackage">the package to import from as a byte array</param>
        public virtual void InitializeForImport(byte[] _barMigrationPackage)
        {
            try
            {
                this.m_nMode = PTMIGRATION_IMPORT_MODE;
                if (_barMigrationPackage != null)
                {
                    // load the whole document
                    m_xDOMDocument = XPBuilder.LoadDocumentFromByteArray(_barMigrationPackage);

                    InternalInitializeForImport();
                }
            }
            catch (Exception t)
            {
                string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.InitializeForImport", "_barMigrationPackage", _barMigrationPackage);
                logger.Warn(t, strError);
                throw XPException.GetInstance(strError, t);
            }
        }

        /// <summary>
        /// Does the work after a migration package has been loaded either from
        /// a file path or from a byte array. This method sets the root element
        /// and the dependency, object, user data and MWS data elements, and loads
        /// their contents.
        /// After this function, all dependency objects and migration objects 
        /// are available in memory to aid in migration at a later time.
        /// </summary>
        private void InternalInitializeForImport()
        {
            // The sections are read by element name. USERDATA and MWSDATAARRAY may be absent.
            // LoadObjectArray treats a missing class section as empty.
            m_xDERootElement = m_xDOMDocument.GetDocumentElement();
            m_xDEDependencyArray = (XPElement)PTDomHelper.GetChildNodeXPath(m_xDERootElement, "GDEPENDENCYARRAY");
            m_xDEObjectArray = (XPElement)PTDomHelper.GetChildNodeXPath(m_xDERootElement, "OBJECTARRAY");
            m_xDEUserData = (XPElement)PTDomHelper.GetChildNodeXPath(m_xDERootElement, "USERDATA");
            m_xDEMWSDataArray = (XPElement)PTDomHelper.GetChildNodeXPath(m_xDERootElement, "MWSDATAARRAY");

            // load the user data so it can be accessed easily at a later time
            LoadUserData();
            // load the dependency array so that dependencies can be stored
            // at the different index values that have been calculated
            LoadDependencyArray();
            // load the object array so that objects are easily accessed via
            // index
            LoadObjectArray();

            LoadMWSDataArray();
        }

		/// <summary>
        /// Stores the mapping in the profile table. This call should not fail if
        /// the mapping already exists; instead, it should silently return.
		/// </summary>
		/// <param name="strSourcePortalUUID">the source portal UUID</param>
		/// <param name="strSourceUUID">the uuid of the object as expressed in the 
		/// target portal</param>
		/// <param name="strMappedUUID">the uuid of the object as mapped to
		/// the source portal (i.e. if I have two objects with the same UUID
		/// in both portals, but I know that objects with UUID a56 in both
		/// portals are actually different objects, I would call
		/// StoreMappingInProfile(szSourcePortalUUID, "a56", NewUUID);
		/// note that NewUUID must not already exist in the target
		/// portal, otherwise an error will be raised</param>
		public virtual void StoreMappingInProfile(string strSourcePortalUUID, string strSourceUUID, string strMappedUUID)
		{
			try
			{
                this.CheckAdminAccess();
                string strQuery = MigrationPkgSQL.GetQuery("STORE_MAPPING_IN_PROFILE");
				IOKDBCommand vCommand = m_InternalSession.CreateCommand(strQuery);
				vCommand.SetString(0, strSourcePortalUUID);
				vCommand.SetString(1, strSourceUUID);
				vCommand.SetString(2, strMappedUUID);
                try
                {
                    // An insert that conflicts with an existing mapping (or fails for any other
                    // database reason) is logged and ignored, so storing the same mapping twice
                    // does not fail.
                    vCommand.Execute();
                }
                catch (XPException)
                {
                    // unfortunately there's no clean way of checking whether the insert
                    // we're doing has conflicted, so just ignore the error
                    logger.Info(Global.ReplaceTokens("PTMigrationManager.StoreMappingInProfile caught error for sourceportal {0}, sourceuuid {1}, mappeduuid {2}", strSourcePortalUUID, strSourceUUID, strMappedUUID));
                }
			}
			catch (System.Exception e)
			{
                string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.StoreMappingInProfile", "strSourcePortalUUID", strSourcePortalUUID, "strSourceUUID", strSourceUUID, "strMappedUUID", strMappedUUID);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Lookup a UUID mapping (as described in the above function:
        /// StoreMappingInProfile) in the profile table.
		/// </summary>
		/// <param name="strSourcePortalUUID">the source portal uuid</param>
		/// <param name="strSourceUUID">the uuid of the object in the
		/// local portal</param>
		/// <returns>the mapped uuid as described in StoreMappingInProfile</returns>
		public virtual string LookupMappingInProfile(string strSourcePortalUUID, string strSourceUUID)
		{
			try
			{
                string strQuery = MigrationPkgSQL.GetQuery("LOOKUP_MAPPING_IN_PROFILE");
				IOKDBCursor vCursor = m_InternalSession.CreateCursor(strQuery);
				vCursor.SetString(0, strSourcePortalUUID);
				vCursor.SetString(1, strSourceUUID);

				IOKDBResultSet rs = vCursor.Open(1);
				// Having no mapping is an error, not an empty result.
				if (rs.IsEmpty())
				{
                    this.ThrowException(Global.ReplaceTokens("PTMigrationManager.LookupMappingInProfile(): No mapping found for sourceportal {0}, sourceuuid {1}", strSourcePortalUUID, strSourceUUID), -2147205120);
				}
				IOKDBRow row = rs.GetRow(0);
				string mappedUUID = row.GetString("MAPPEDUUID");
				return mappedUUID;
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.LookupMappingInProfile", "strSourcePortalUUID", strSourcePortalUUID, "strSourceUUID", strSourceUUID);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Retrieve an object from the migration package at the specified index.
		/// </summary>
		/// <param name="nIndex">the index to retrieve the object from.</param>
        /// <param name="nClassID">the class id of the object to retrieve</param>
		/// <returns>a concrete migration element representing the object at the
		/// given index, with the given class</returns>
		public virtual IPTMigrationElement RetrieveObjectFromImportPackage(int nIndex, int nClassID)
		{
			try
			{
				this.CheckInImportMode();
                // An index outside the class list throws.
                IPTMigrationElement retPTME = (IPTMigrationElement)this.m_arObjectArray[GetObjectClassIndex(nClassID)].GetElement(nIndex);
				return retPTME;
			}
			catch (System.Exception t)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.RetrieveObjectFromImportPackage", "nIndex", nIndex, "nClassID", nClassID);
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}

		/// <summary>
		/// Finish the import by resetting the mode to PTMIGRATION_NO_MODE. Objects
        /// can no longer be retrieved after this call.
		/// </summary>
		public virtual void EndImport()
		{
			try
			{
				// Only the mode changes. Loaded objects stay in memory, but
				// RetrieveObjectFromImportPackage refuses to return them.
				this.CheckInImportMode();
				m_nMode = PTMIGRATION_NO_MODE;
			}
			catch (System.Exception t)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.EndImport");
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}

        /// <summary>
        /// Imports the data of all Migration Web Services in the package by handing
        /// each stored data item to the provider of its web service.
        /// </summary>
        public virtual void ImportMigrationWebServices()
		{
			try
			{
                this.CheckInImportMode();
                for (int i = 0; i < m_arMWSData.GetSize(); i++)
                {
                    IPTMigrationElement ptME = (IPTMigrationElement)m_arMWSData.GetElement(i);

                    // Only the first dependency is read. WriteMWSDataItemToPackage saves exactly
                    // one reference, the web service.
                    object[][] listDeps = ptME.GetDependencies();

                    // There will only be a single dependency, since they are storing a direct referemce to the MWS object in the dependency array.
                    string uuid = XPConvert.ToString(listDeps[1][0]);
                    try
                    {
                        object[] IDArr = this.UUIDToObjectID(uuid);
                        if (IDArr == null || IDArr.Length < 2)
                        {
                            ThrowExceptionStatic("Failed to lookup Migration Web Service with UUID " + uuid + "   Does this object exist in the portal?", -2147467259);
                        }
                        
                        int _intPortalID = XPConvert.ToInteger(IDArr[0]);
                        int _intWebServiceID = XPConvert.ToInteger(IDArr[1]);

                        string _strRemoteData = ptME.ReadSimpleElementAsString("REMOTEDATA");

                        IPTMigrationProvider wSProvider = this.GetProvider(_intWebServiceID);
                        
                        wSProvider.ImportPackage(PortalObjectsFactory.CreatePropertyBag(), _strRemoteData);
                    }
                    catch (System.Exception e)
                    {
                        logger.Error(e, "PTMigrationManager::ImportMigrationWebServices  Error importing with Migration Web Service with UUID: " + uuid + ".  Make sure the MWS is properly installed.  Skipping...");
                    }
                }
               
            }
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.ImportMigrationWebServices");
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// This function checks the migration package for objects which may 
		/// require creation of new objects, and if needed, verifies that the 
		/// current user has rights to perform such operations.
		/// </summary>
		/// <returns>true if user has rights to create new objects, false if not</returns>
		public virtual bool CheckObjectCreationRights()
		{
			try
			{
                bool bRight = true;
                // Administrators skip the per-class checks. For everyone else, only classes with
                // objects in the package are checked, and the first missing right ends the loop.
                if (PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(), PT_INTRINSICS.PT_USERGROUP_SYSADMINS))
                {
                    return true;
                }
                int sizeObjects = com.dalrilia.server.impl.migration.PTMigrationManager.g_MigrationClassInfo.Length;
                for (int i = 0; i < sizeObjects && bRight; i++)
                {
                   
                    int nCreationRight;
                    int nClassID = com.dalrilia.server.impl.migration.PTMigrationManager.g_MigrationClassInfo[i].nClassID;
                    if (m_arObjectArray[GetObjectClassIndex(nClassID)].GetSize() > 0)
                    {
                        switch (nClassID)
                        {
                            case PT_CLASSIDS.PT_ADMIN_FOLDER_ID:
                                // No unique access policy for these objects
                                nCreationRight = 2;
                                break;
                            case PT_CLASSIDS.PT_CATALOGCARD_ID:
                                // No creation policy
                                nCreationRight = 0;
                                break;
                            case PT_CLASSIDS.PT_CATALOGFOLDER_ID:
                                // No creation policy
                                nCreationRight = 0;
                                break;
                            default:
                                nCreationRight = m_InternalSession.GetSession().GetObjectManagers(nClassID).GetCreationRight();
                                break;
                        }
                        // A right of 0 means the class needs no creation right. Admin folders
                        // always require right 2.
                        if (0 != nCreationRight)
                        {
                            if (!m_InternalSession.GetSessionInfo().CheckForActivityRight(nCreationRight))
                            {
                                bRight = false;
                            }
                        }
                    }
                }
                return bRight;
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.CheckObjectCreationRights");
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Create or load an object from the database with the specified
		/// migration element data.  This function will not store the object into
        /// the database.  If the actual object already exists in the live system,
        /// and if bResolveObject is true, then the value returned by this
        /// function is an instance of IPTMigratable that represents the
        /// actual object in the database.  Otherwise, the value returned is a
        /// newly created object of the type that spME represents with the
        /// data from spME filled into the corresponding IPTMigratable interface.
        /// 
        /// Any objects that are returned via this function (i.e. the object
        /// already exists in the db OR a newly created instance of the corresponding
        /// IPTMigratable interface) is loaded with a call to its Import()
        /// function as supplied with the migration element in this function's
        /// parameters.
		/// </summary>
		/// <param name="spME">the migration element containing the information
		/// for the object to import</param>
        /// <param name="spMigrationConfigBag">a HashTable of additional Import configuration settings</param>
        /// <param name="bResolveObject">flags whether to attempt to resolve the
        /// supplied migration element with an object already in the live system</param>
		/// <returns>if the object already exists in the live system, then
        /// if bResolveObject is true, this function will return an IPTMigratable
        /// as stored in the live system.  Otherwise, the value returned by this
        /// function is a new object instance (under the appropriate IPTMigratable
        /// derived interface) of the type specified by spME that has been loaded
        /// with the Import() function with the parameters specified by spME.
        /// </returns>
		public virtual IPTMigratable InflateObjectForImport(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag, bool bResolveObject)
		{
			try
			{
				//holds the return value, the newly created object or object that already exists in the system
				IPTMigratable spIPTM = null;
				// A non-zero id means an existing object is opened, locked, and has Import applied
				// to it. Otherwise a new object is created.
				int nObjectID = this.ResolveObject(spME, bResolveObject);
				if (0 != nObjectID)
				{
					int nClassID = spME.GetClassID();
					// object already exists in the system.
					spIPTM = this.OpenObject(nClassID, nObjectID);

					try
					{
						spIPTM.Import(spME, spMigrationConfigBag);
					}
					catch (System.Exception)
					{
						try
						{
							IPTServerContext iptLocked = spIPTM as IPTServerContext;
							if (null != iptLocked && 1 == iptLocked.GetLockState())
							{
								iptLocked.UnlockObject();
							}
						}
						catch (System.Exception)
						{
						}
						throw;
					}
				} 
                else
				{
					// new object being created.
					int nFolderID = 0;
					int nClassID = spME.GetClassID();
					// Class id 0 cannot be created, so the element is rejected with a "not found"
					// error.
					if (0 == nClassID)
					{
						this.ThrowException(Global.ReplaceTokens("PTMigrationManager.InflateObjectForImport(): Error: global object with uuid {0} not found!", spME.GetUUID()), -2147205120);
					}
					if (this.ObjectClassHasFolder(nClassID))
					{
						nFolderID = spME.GetFolderID();
					}
					else
					{
						nFolderID = 0;
					}
					// create new folders if necessary
					if (0 == nFolderID)
					{
						if (this.ObjectClassHasFolder(nClassID))
						{
							nFolderID = this.CreateFolderAtPath(spME.GetClassID(), spME.GetFolderPath());
							if (0 == nFolderID)
							{
								this.ThrowException(Global.ReplaceTokens("PTMigrationManager.ImportObject(): Folder {0} not found.", spME.GetFolderPath()), -2147205120);
							}
						}
					}
					spIPTM = this.CreateObject(nClassID, nFolderID);
					spIPTM.Import(spME, spMigrationConfigBag);
				}
				return spIPTM;
			}
			catch (System.Exception t)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.InflateObjectForImport", "spME", spME, "spMigrationConfigBag", spMigrationConfigBag);
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}

		/// <summary>
		/// Retrieve the source portal UUID, to ensure that if different migration
		/// tool instances are using the same profile, they won't step on one
		/// another's toes.
		/// </summary>
		/// <returns>The source portal UUID</returns>
		public virtual string GetPackageSourcePortalUUID()
		{
			try
			{
                CheckInImportMode();
                // This reads the PORTALUUID that EndExport wrote in the package header.
                string strUUID = XPConvert.ToString(PTMigrationElement.ReadSimpleElementInternal(m_xDERootElement, "PORTALUUID"));
                return strUUID;
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.GetPackageSourcePortalUUID");
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

        /// <summary>
        /// GetPackageSourcePortalVersion returns the version string of the portal
        /// from which the package originated.
        /// </summary>
        /// <returns>The source portal version string</returns>
        public virtual string GetPackageSourcePortalVersion()
        {
            try
            {
                CheckInImportMode();
                string strVer = XPConvert.ToString(PTMigrationElement.ReadSimpleElementInternal(m_xDERootElement, "PORTALVERSION"));
                return strVer;
            }
            catch (System.Exception e)
            {
                string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.GetPackageSourcePortalVersion");
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

		/// <summary>
		/// Bulk set migration status on objects.  nMigrationStatus is the status to set.
		/// The possible statuses are listed in the developer guide.
		/// </summary>
        /// <param name="nClassID">the class id of the objects</param>
		/// <param name="iaObjectIDs">an integer array of the object id's to modify the statuses of</param>
		/// <param name="nMigrationStatus">the new migration status (see the developer guide for a list of statuses)</param>
		/// <param name="strMigrationComment">A new migration comment to set on the object.</param>
		public virtual void BulkSetMigrationStatus(int nClassID, int[] iaObjectIDs, int nMigrationStatus, string strMigrationComment)
		{
			try
			{
                int lenTotal = iaObjectIDs.Length;

                // First check permissions:
                // If the current user is an administrator, has full access.
                if (!PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(), PT_INTRINSICS.PT_USERGROUP_SYSADMINS))
                {
                    // Callers outside the Administrators group may only clear their own pending
                    // requests (NONE) or request migration (REQUESTED). Every other status
                    // requires an administrator, and any object that is already ACCEPTED cannot be
                    // changed by them.
                    switch (nMigrationStatus)
                    {
                        case PT_MIGRATION_STATUS_TYPES.PT_MIGRATION_STATUS_NONE:
                            {
                                // All objects must be requested by this user and not yet accepted.
                                object[] arTokens = new object[]{com.dalrilia.server.impl.core.Global.CommaSeparatedParamList(lenTotal)};
                                string strQuery = MigrationPkgSQL.GetQuery("SELECT_MIGRATION_STATUS_AND_REQUESTOR_FOR_OBJECTS", arTokens);
                                IOKDBCursor vCursor = m_InternalSession.CreateCursor(strQuery);
                                int index = 0;
                                vCursor.SetInt(index++, nClassID);
                                // Parameter 0 is the class id, and object ids follow from index 1.
                                // The list is not split into chunks here, so every id is bound in
                                // one query.
                                for (int iter = 0; iter < lenTotal; iter++)
                                {
                                    vCursor.SetInt(index++, iaObjectIDs[iter]);
                                }
                                IOKDBResultSet rs = vCursor.Open( - 1);

                                // Only rows that come back are checked. The check throws on the
                                // first row that belongs to another requestor or is already
                                // accepted, and nothing has been updated at that point.
                                int rsLen = rs.GetNumRows();
                                for (int iter1 = 0; iter1 < rsLen; iter1++)
                                {
                                    IOKDBRow row = rs.GetRow(iter1);
								    int nRequestor = 0;
								    int nMigrationStatus1 = 0;
                                    nRequestor = row.GetInt("MIGRATIONREQUESTOR");
                                    nMigrationStatus1 = row.GetInt("MIGRATIONSTATUS");
                                    if ((nRequestor != m_InternalSession.GetSessionInfo().GetCurrentUserID()) || (nMigrationStatus1 == PT_MIGRATION_STATUS_TYPES.PT_MIGRATION_STATUS_APPROVED))
                                    {
                                        this.ThrowException("Current user does not have access to reset migration status.", -2147024891);
                                    }
                                }
                            }
                            break;
                        case PT_MIGRATION_STATUS_TYPES.PT_MIGRATION_STATUS_APPROVAL_REQUESTED:
                            {
                                // All objects must be editable by the user.
                                // The objects can not have the "accepted" status
                                for (int i = 0; i < lenTotal; i++)
                                {
                                    if (!this.IsObjectAccessible(nClassID, iaObjectIDs[i], 7))
                                    {
                                        this.ThrowException("User does not have edit access on one or more objects.", -2147024891);
                                    }
                                }
                                object[] arTokens = new object[]{com.dalrilia.server.impl.core.Global.CommaSeparatedParamList(lenTotal)};
                                string strQuery = MigrationPkgSQL.GetQuery("SELECT_MIGRATION_STATUS_FOR_OBJECTS", arTokens);
                                IOKDBCursor vCursor = m_InternalSession.CreateCursor(strQuery);
                                int index = 0;
                                vCursor.SetInt(index++, nClassID);
                                for (int iter = 0; iter < lenTotal; iter++)
                                {
                                    vCursor.SetInt(index++, iaObjectIDs[iter]);
                                }
                                IOKDBResultSet rs = vCursor.Open( - 1);

                                int rsLen = rs.GetNumRows();
                                for (int iter1 = 0; iter1 < rsLen; iter1++)
                                {
                                    IOKDBRow row = rs.GetRow(iter1);
								    int nMigrationStatus1 = 0;
                                    nMigrationStatus1 = row.GetInt("MIGRATIONSTATUS");
                                    if (nMigrationStatus1 == PT_MIGRATION_STATUS_TYPES.PT_MIGRATION_STATUS_APPROVED)
                                    {
                                        this.ThrowException("Current user does not have access to reset migration status.", -2147024891);
                                    }
                                }
                            }
                            break;
                        case PT_MIGRATION_STATUS_TYPES.PT_MIGRATION_STATUS_MIGRATED:
                        default:
                            this.ThrowException("Setting migration status to Approved, Denied, or Migrated requires administrative privileges.", -2147024891);
                            break;
                    }
                }

			    // An empty comment is stored as a single space.
			    string strComment = " ";
			    if (strMigrationComment.Length > 0)
			    {
				    strComment = strMigrationComment;
			    }

			    // One timestamp is shared by every chunk, so all objects in the call get the same
			    // status date.
			    XPDateTime dateAccess = new XPDateTime();
                // For NONE the requestor is written as 0, which clears it. For REQUESTED the
                // current user becomes the requestor.
                if ((PT_MIGRATION_STATUS_TYPES.PT_MIGRATION_STATUS_APPROVAL_REQUESTED == nMigrationStatus) || (PT_MIGRATION_STATUS_TYPES.PT_MIGRATION_STATUS_NONE == nMigrationStatus))
			    {
				    int nUserNum = 0;
                    if (PT_MIGRATION_STATUS_TYPES.PT_MIGRATION_STATUS_APPROVAL_REQUESTED == nMigrationStatus)
				    {
					    nUserNum = m_InternalSession.GetSessionInfo().GetCurrentUserID();
				    }
				    // Ids are bound in chunks of SQL_PARAMETER_MAX. For example, 120 ids give
				    // three commands with 50, 50 and 20 ids, each after the 5 leading parameters.
				    // An empty id array runs no command. The chunks are separate commands, so a
				    // failure part-way leaves the earlier chunks applied.
				    for (int iter = 0; iter < iaObjectIDs.Length; iter += SQL_PARAMETER_MAX)
				    {
					    int curLen;
					    if (iter + SQL_PARAMETER_MAX < lenTotal)
					    {
						    curLen = SQL_PARAMETER_MAX;
					    }
					    else
					    {
						    curLen = lenTotal - iter;
					    }
					    // SQL Server only allows 2098 parameters
					    // we use at least 3 in the encompassing Update
					    // statement
					    object[] arTokens = new object[]{com.dalrilia.server.impl.core.Global.CommaSeparatedParamList(curLen)};
					    string strQuery = MigrationPkgSQL.GetQuery("REQUEST_APPROVAL", arTokens);
					    IOKDBCommand vCommand = m_InternalSession.CreateCommand(strQuery);
					    int index = 0;
					    vCommand.SetInt(index++, nUserNum);
					    vCommand.SetInt(index++, nMigrationStatus);
					    vCommand.SetDate(index++, dateAccess);
					    vCommand.SetString(index++, strComment);
					    vCommand.SetInt(index++, nClassID);

					    for (int j = 0; (j < SQL_PARAMETER_MAX) && ((iter + j) < lenTotal); j++)
					    {
						    vCommand.SetInt(index++, iaObjectIDs[iter + j]);
					    }
					    vCommand.Execute();
				    }
			    }
			    else if (PT_MIGRATION_STATUS_TYPES.PT_MIGRATION_STATUS_MIGRATED == nMigrationStatus)
			    {
				    // don't reset the comment
				    for (int iter = 0; iter < iaObjectIDs.Length; iter += SQL_PARAMETER_MAX)
				    {
					    int curLen;
					    if (iter + SQL_PARAMETER_MAX < lenTotal)
					    {
						    curLen = SQL_PARAMETER_MAX;
					    }
					    else
					    {
						    curLen = lenTotal - iter;
					    }
					    object[] arTokens = new object[]{com.dalrilia.server.impl.core.Global.CommaSeparatedParamList(curLen)};
					    string strQuery = MigrationPkgSQL.GetQuery("SET_MIGRATION_STATUS_NO_COMMENT", arTokens);
					    IOKDBCommand vCommand = m_InternalSession.CreateCommand(strQuery);
					    int index = 0;
					    vCommand.SetInt(index++, nMigrationStatus);
					    vCommand.SetDate(index++, dateAccess);
					    vCommand.SetInt(index++, nClassID);
					    for (int j = 0; (j < SQL_PARAMETER_MAX) && ((iter + j) < lenTotal); j++)
					    {
						    vCommand.SetInt(index++, iaObjectIDs[iter + j]);
					    }
					    vCommand.Execute();
				    }
			    }
			    else
			    {
				    for (int iter = 0; iter < iaObjectIDs.Length; iter += SQL_PARAMETER_MAX)
				    {
					    int curLen;
					    if (iter + SQL_PARAMETER_MAX < lenTotal)
					    {
						    curLen = SQL_PARAMETER_MAX;
					    }
					    else
					    {
						    curLen = lenTotal - iter;
					    }
					    object[] arTokens = new object[]{com.dalrilia.server.impl.core.Global.CommaSeparatedParamList(curLen)};
					    string strQuery = MigrationPkgSQL.GetQuery("SET_MIGRATION_STATUS", arTokens);
					    IOKDBCommand vCommand = m_InternalSession.CreateCommand(strQuery);
					    int index = 0;
					    vCommand.SetInt(index++, nMigrationStatus);
					    vCommand.SetDate(index++, dateAccess);
					    vCommand.SetString(index++, strComment);
					    vCommand.SetInt(index++, nClassID);
					    for (int j = 0; (j < SQL_PARAMETER_MAX) && ((iter + j) < lenTotal); j++)
					    {
						    vCommand.SetInt(index++, iaObjectIDs[iter + j]);
					    }
					    vCommand.Execute();
				    }
			    }
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.BulkSetMigrationStatus", "nClassID", nClassID, "iaObjectIDs", iaObjectIDs, "nMigrationStatus", nMigrationStatus, "strMigrationComment", strMigrationComment);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Query migration status on an object.
		/// </summary>
        /// <param name="nClassID">The class id of the object</param>
		/// <param name="nObjectID">The object id of the object</param>
		/// <returns>the column, usually one of the columns in the Migration Status and Comments section of the developer guide.</returns>
		public virtual int QueryMigrationStatus(int nClassID, int nObjectID)
		{
			try
			{
				// Allow migration status query if they have read access to the item.
                if (!this.IsObjectAccessible(nClassID, nObjectID, 1))
				{
					this.ThrowException("Insufficient access level: requires Read access.", -2147024891);
				}

				//get the object's migration status
				string strQuery = MigrationPkgSQL.GetQuery("QUERY_MIGRATION_STATUS");
				IOKDBCursor vCursor = m_InternalSession.CreateCursor(strQuery);
				vCursor.SetInt(0, nClassID);
				vCursor.SetInt(1, nObjectID);

				IOKDBResultSet rs = vCursor.Open(1);

				if (rs.IsEmpty())
				{
					this.ThrowException(Global.ReplaceTokens("PTMigrationManager.QueryMigrationStatus(): Object with classid {0}, objectid {1} does not exist.", nClassID, nObjectID), -2147205120);
				}

				IOKDBRow row = rs.GetRow(0);

				int nMigrationStatus = row.GetInt("MIGRATIONSTATUS");
				return nMigrationStatus;
			}
			catch (System.Exception e)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.QueryMigrationStatus", "nClassID", nClassID, "nObjectID", nObjectID);
				logger.Warn(e, strError);
				throw XPException.GetInstance(strError, e);
			}
		}

		/// <summary>
		/// Query migration history for an object.
		/// </summary>
        /// <param name="nClassID">The class id of the object</param>
		/// <param name="nObjectID">The object id of the object</param>
		/// <returns>One row with the columns listed under "Migration History" in the Developer Guide.</returns>
		public virtual IPTQueryResult QueryMigrationHistory(int nClassID, int nObjectID)
		{
			try
			{
				// History needs access level 3.
				if (!this.IsObjectAccessible(nClassID, nObjectID, 3))
				{
					this.ThrowException("PTMigrationManager.QueryMigrationHistory(): You do not have access to this object", -2147024891);
				}

				// Single call for migration status
                object[] arTokens = new object[]{GetJoinTable(nClassID), Global.GetObjectIDColumn(nClassID)};
				string strQuery = MigrationPkgSQL.GetQuery("QUERY_MIGRATION_HISTORY", arTokens);
				IOKDBCursor vCursor = m_InternalSession.CreateCursor(strQuery);
				vCursor.SetInt(0, nClassID);
				vCursor.SetInt(1, nObjectID);

				IOKDBResultSet rs = vCursor.Open( - 1);
				object[][] arRSData = Global.InvertToPortalResultSet(rs);
				int[] arTypes = new int[]{16, 32, 8, 1, 2, 1024, 65536, 262144, 1048576, 524288};
				PTLocalizedStrings.LocalizeColumnInArray(arRSData, nClassID, 3, 2, 0, 1, m_InternalSession);
				IPTQueryResult results = new PTQueryResult(arTypes, arRSData);
				return results;
			}
			catch (System.Exception t)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.QueryMigrationHistory", "nClassID", nClassID, "nObjectID", nObjectID);
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}

		/// <summary>
		/// Update migration history on an object.  Equivalent to setting the migration status to TRANSFERRED ("Migrated"), setting the source uuid to the
        /// package source, and setting the migration status date access to the package migration date access.
		/// </summary>
		/// <param name="spME">A migration element read from PKG May or may not exist in database.  This must be set after the Import() call returns for the object.</param>
		public virtual void UpdateHistory(IPTMigrationElement spME)
		{
			try
			{
                // Only administrators may write history, and only in import mode.
                this.CheckAdminAccess();
                this.CheckInImportMode();
				string strUUID = spME.GetUUID();
				try
				{
					int nClassID = spME.GetClassID();
					// get the object's id
                    int nObjectID = ResolveObject(spME, true);
					// An object id of 0 is logged, but the update below still runs.
					if (0 == nObjectID)
					{
						logger.Warn(Global.ReplaceTokens("Could not update migration history for object with UUID {0}", strUUID));
					}
					string strComment = spME.GetMigrationComment();
					// get the source portal
					string strPortalUUID = this.GetPackageSourcePortalUUID();
					// get the migration date access
					XPDateTime dateAccess = new XPDateTime();
					// set the migrated status
					// most importantly, set the migration history info
					string strCommentOut = " ";
					if (strComment.Length > 0)
					{
						strCommentOut = strComment;
					}

					string strQuery = MigrationPkgSQL.GetQuery("UPDATE_HISTORY");
					IOKDBCommand vCommand = m_InternalSession.CreateCommand(strQuery);
					vCommand.SetInt(0, nClassID);
					vCommand.SetInt(1, nObjectID);
					vCommand.SetString(2, strPortalUUID);
					vCommand.SetString(3, strCommentOut);
					vCommand.SetDate(4, dateAccess);
					vCommand.Execute();
				}
				catch (XPException)
				{
					logger.Warn(Global.ReplaceTokens("PTMigrationManager.UpdateHistory(): could not update history for object with UUID {0}", strUUID));
				}
			}
			catch (System.Exception t)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.UpdateHistory", "spME", spME);
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}

		/// <summary>
		/// Query list of objects of a certain type for which the current user is the migration requestor.
		/// </summary>
        /// <param name="nClassID">Class ID of the object</param>
		/// <param name="nSkipRows">skip the first nSkipRows rows</param>
		/// <param name="nMaxRows">number of rows to return. -1 means return all
		/// results.</param>
		/// <returns>PTPortal_ResultSet containing POs and the following additional columns: MIGRATIONSTATUS and MIGRATIONSTATUSDATE in that order.</returns>
		public virtual IPTQueryResult QueryStatusForMigrationRequestor(int nClassID, int nSkipRows, int nMaxRows)
		{
			try
			{
				// Same bounds as QueryObjectsByStatus: nSkipRows 0 or more, nMaxRows -1 or
				// positive.
				if (nSkipRows < 0)
				{
					this.ThrowException(Global.ReplaceTokens("PTMigrationManager.QueryStatusForMigrationRequestor(): invalid nSkipRows {0}", nSkipRows), -2147024809);
				}
				if ((nMaxRows < -1) || (nMaxRows == 0))
				{
					this.ThrowException(Global.ReplaceTokens("PTMigrationManager.QueryStatusForMigrationRequestor(): invalid nMaxRows {0}", nMaxRows), -2147024809);
				}

				// Single call for migration status
                string strObjectIDCol = Global.GetObjectIDColumn(nClassID);
                object[] arTokens = new object[]{strObjectIDCol, GetJoinTable(nClassID), strObjectIDCol};
				string strQuery = MigrationPkgSQL.GetQuery("QUERY_STATUS_FOR_MIGRATION_REQUESTOR", arTokens);
				IOKDBCursor vCursor = m_InternalSession.CreateCursor(strQuery);
				vCursor.SetInt(0, nClassID);
				// Only rows whose requestor is the current user are returned, so no admin check is
				// needed.
				vCursor.SetInt(1, m_InternalSession.GetSessionInfo().GetCurrentUserID());
				IOKDBResultSet rs = vCursor.Open(nMaxRows, nSkipRows);

				object[][] arRSData = com.dalrilia.server.impl.core.Global.InvertToPortalResultSet(rs);
				int[] arTypes = new int[]{16, 32, 8, 1, 1024, 2, 1048576, 262144, 65536};
				PTLocalizedStrings.LocalizeColumnInArray(arRSData, nClassID, 3, 2, 0, 1, m_InternalSession);
				IPTQueryResult results = new PTQueryResult(arTypes, arRSData);
				return results;
			}
			catch (System.Exception t)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.QueryStatusForMigrationRequestor", "nClassID", nClassID, "nSkipRows", nSkipRows, "nMaxRows", nMaxRows);
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}

		/// <summary>
		/// Count the objects for which the current user is the migration requestor.
		/// </summary>
		/// <returns>PTPortal_ResultSet holding the count.</returns>
        public virtual IPTQueryResult QueryStatusForMigrationRequestorCount()
		{
			try
			{
				string strQuery = MigrationPkgSQL.GetQuery("QUERY_STATUS_FOR_MIGRATION_REQUESTOR_COUNT");
				IOKDBCursor vCursor = m_InternalSession.CreateCursor(strQuery);
				vCursor.SetInt(0, m_InternalSession.GetSessionInfo().GetCurrentUserID());

				IOKDBResultSet rs = vCursor.Open( - 1);

				object[][] arRSData = com.dalrilia.server.impl.core.Global.InvertToPortalResultSet(rs);

                int[] arTypes = new int[]{2, 4096};
                IPTQueryResult results = new PTQueryResult(arTypes, arRSData);

				return results;
			}
			catch (System.Exception t)
			{
				string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(t, "PTMigrationManager.QueryStatusForMigrationRequestorCount");
				logger.Warn(t, strError);
				throw XPException.GetInstance(strError, t);
			}
		}

        /// <summary>
        /// Read a user data item from the migration element.
        /// </summary>
        /// <param name="strName">the name of the user data item to read from the migration package</param>
        /// <returns>the value of the user data item</returns>
        public virtual string ReadUserDataItemFromPackage(string strName)
        {
            try
            {
                object obj = m_mapUserData.GetElement(strName);
                string strValue;
                // A missing name reads as "", so an absent item and an empty item look the same.
                if (null == obj)
                {
                    strValue = "";
                }
                else
                {
                    strValue = (string)obj;
                }
                return strValue;
            }
            catch (System.Exception e)
            {
                string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.ReadUserDataItemFromPackage", "strName", strName);
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        /// <summary>
        /// Write a user data item .
        /// </summary>
        /// <param name="strName">The name to use for the new data item</param>
        /// <param name="strValue">The value of the new data item</param>
        public virtual void WriteUserDataItemToPackage(string strName, string strValue)
        {
            try
            {
                // Names become element tag names in USERDATA, so they are checked here. Writing an
                // existing name replaces its value.
                PTMigrationElement.CheckForInvalidXMLCharacters(strName);
                m_mapUserData.PutElement(strName, strValue);
            }
            catch (System.Exception e)
            {
                string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.WriteUserDataItemToPackage", "strName", strName, "strValue", strValue);
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        /// <summary>
        /// Retrieve the list of all user data items in the migration package
        /// </summary>
        /// <returns>a string array of user data names, or null if there are no user data items in the package</returns>
        public virtual string[] RetrieveAllUserDataNames()
        {
            try
            {
                XPArrayList arrTemp = new XPArrayList();
                IXPEnumerator pEnum = m_mapUserData.GetKeys();
                string key;
                while (pEnum.MoveNext())
                {
                    key = (string)pEnum.GetCurrent();
                    arrTemp.Add(key);
                }
                // get how many user data items we found
                int nSize = arrTemp.GetSize();
                // dump them into a string array
                string[] arrKeys;
                // An empty map gives null, not an empty array.
                if (nSize > 0)
                {
                    arrKeys = new string[nSize];
                    for (int i = 0; i < nSize; i++)
                    {
                        arrKeys[i] = (string)arrTemp.GetElement(i);
                    }
                }
                else
                {
                    arrKeys = null;
                }
                return arrKeys;
            }
            catch (System.Exception e)
            {
                string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.RetrieveAllUserDataNames");
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        /// <summary>
        /// Generates a new UUID
        /// </summary>
        /// <returns>a string representation of the UUID</returns>
        public virtual string GenerateNewUUID()
        {
            try
            {
                // The UUID comes from the portal's generator, so it has the same format as stored
                // object UUIDs.
                string strUUID = com.dalrilia.server.impl.core.Global.PTGenerateObjectUUID();
                return strUUID;
            }
            catch (System.Exception e)
            {
                string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.GenerateNewUUID");
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        /// <summary>
        /// Write a chunk of data that is usable by an MWS to the export package.
        /// </summary>
        /// <param name="intWSID">The WSID (object id in the database) for the MWS that this data is associated with.</param>
        /// <param name="strValue">Some chunk of bytes (perhaps from the WSPROVIDER XML from within the MIGRATIONLIST) which the
        /// associated MWS knows how to utilize.</param>
        public virtual void WriteMWSDataItemToPackage(int intWSID, string strValue)
        {
            try
            {
                // Null or empty data adds nothing to the package, so no empty MWS item is ever
                // written.
                if (null == strValue || strValue.Equals(""))
                {
                    return; 
                }

                // add remote data, remote id information
                IPTMigrationElement ptME = MigrationHelpers.PTCreateEmptyMigrationElement(m_InternalSession);
                MigrationHelpers.PXSTRING_SAVE(ptME, "REMOTEDATA", strValue);

                // The web service reference saved just below is the element's only reference.
                // ImportMigrationWebServices relies on it being the first dependency.
                int classId = 1;
                int subclassId = 47; // web service object
                MigrationReference wssRef = new MigrationReference(classId, subclassId, intWSID);
                MigrationHelpers.PXOBJECTREFERENCE_SAVE(ptME, "WEBSERVICEID", wssRef);
            
                // next, add all the object's dependencies to the package
                object[][] dependencies = ptME.GetDependencies();
                // This repeats the dependency rewrite done by StoreObjectInExportPackage, so MWS
                // items share the same package-wide dependency indexes as ordinary objects. Unlike
                // that method, the name is not XML-encoded here.
                if (dependencies != null && dependencies[0].Length != 0)
                {
                    int nNumDependencies = dependencies[0].Length;
                    object[][] arrNewDepenencyArray = new object[3][];
                    for (int arrI = 0; arrI < 3; arrI++)
                    {
                        arrNewDepenencyArray[arrI] = new object[nNumDependencies];
                    }

                    for (int i = 0; i < nNumDependencies; i++)
                    {
                        string strDependencyUUID = (string)dependencies[1][i];
                        int nDependencyClassID = XPConvert.ToInteger(dependencies[3][i]);
                        classId = XPConvert.ToInteger(dependencies[0][i]);
                        string strDependencyName = (string)dependencies[2][i];
                        string strDependecyAltUUID = (string)dependencies[4][i];
                        PTMigrationDependency dependObj = new PTMigrationDependency(classId, strDependencyUUID, strDependencyName, nDependencyClassID, strDependecyAltUUID);

                        // check the dependency map to see if this dependency has already been added to the package
                        // if so, its index already exists in the package so we use that index
                        // otherwise, add it to the dependency array and get its index
                        int nIndex;
                        object index = m_mapDependenciesInPackage.GetElement(strDependencyUUID);
                        if (null == index)
                        {
                            // store the dependency in a map of all dependencies in this package
                            m_arDependencyArray.Add(dependObj);
                            nIndex = m_arDependencyArray.GetSize() - 1;
                            m_mapDependenciesInPackage.PutElement(strDependencyUUID, nIndex);
                        }
                        else
                        {
                            nIndex = XPConvert.ToInteger(index);
                        }

                        // store the index into the depedency array in the migration element's dependency list
                        int gIndex = i;
                        arrNewDepenencyArray[0][i] = nIndex;
                        arrNewDepenencyArray[1][i] = gIndex;
                        arrNewDepenencyArray[2][i] = classId;
                    }
                    //remove the old one

                    ptME.SetRootAsActiveElement();
                    ptME.RemoveElement("DEPENDENCYARRAY");

                    string[] arrElements = new string[]{"GINDEX", "INDEX", "DEPTYPE"};
                    // creating the dependency array over from the migration dependency array
                    MigrationHelpers.PXARRAY2D_SAVE(ptME, "DEPENDENCYARRAY", "GDEPENDENCYREF", arrElements, arrNewDepenencyArray);
                }
                else
                {
                    ptME.RemoveElement("DEPENDENCYARRAY");
                }

                // MWS items are held apart from the object arrays. They are written last, in
                // MWSDATAARRAY.
                m_arMWSData.Add(ptME);
            }
            catch (System.Exception e)
            {
                string strError = com.dalrilia.server.impl.core.Global.DescribeFuncForError(e, "PTMigrationManager.WriteMWSDataItemToPackage", "intWSID", intWSID, "strValue", strValue);
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        /// <summary>
        /// Validates that the user (or at least that the users group list contains the
        /// admistrators group.  There are various places we want to restrict descent, so this
        /// is a helper method.  This throws an exception it fails.
        /// </summary>
        private void CheckAdminAccess()
        {
            // this function should only be used from the administrative interface
            if (!PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(), PT_INTRINSICS.PT_USERGROUP_SYSADMINS))
            {
                this.ThrowException("Error: Current user is not a member of the Administrators group.", -2147024891);
            }
        }

        /// <summary>
        /// Throws an exception unless this instance has been initialized for import.
        /// </summary>
        private void CheckInImportMode()
        {
            if (PTMIGRATION_IMPORT_MODE != m_nMode)
            {
                this.ThrowException("PTMigrationManager: not initialized for import.", -2147467259);
            }
        }

        /// <summary>
        /// Throws an exception unless this instance has been initialized for export.
        /// </summary>
        private void CheckInExportMode()
        {
            if (PTMIGRATION_EXPORT_MODE != m_nMode)
            {
                this.ThrowException("PTMigrationManager: not initialized for export.", -2147467259);
            }
        }

		/// <summary>
		/// Retrieve index to migration class info by searching for
		/// equal class id.  An exception is thrown if the object class
		/// does not support migration.
		/// </summary>
		/// <param name="nClassID">the class id of the object to find in the array</param>
		/// <returns>array index of the object class</returns>
		public virtual int GetObjectClassIndex(int nClassID)
		{
            // Results are cached per class id, but only successful lookups. Unsupported classes
            // are searched again and throw on every call.
            int index = -1;

            object o = this.m_mapObjectClasses.GetElement(nClassID);

            if (null == o)
            {
                for (int iter = 0; iter < PT_MIGRATION_CLASSES.SUPPORTED_CLASSES.Length; iter++)
                {
                    if (PT_MIGRATION_CLASSES.SUPPORTED_CLASSES[iter] == nClassID)
                    {
                        this.m_mapObjectClasses.PutElement(nClassID, iter);
                        index = iter;
                        break;
                    }
                }
            }
            else
            {
                index = XPConvert.ToInteger(o);
            }

            if (-1 == index)
            {
                this.ThrowException(Global.ReplaceTokens("PTMigrationManager.GetObjectClassIndex(): Object class {0} does not support migration!", nClassID), -2147024809);
            }
            return index;
		}

		/// <summary>
        /// Convert a PTQueryFilter into an equivalent fragment of safe SQL.
		/// </summary>
        /// <param name="arQueryFilter">PTQueryFilter encoded as an array</param>
		/// <param name="arSQLParams">an output parameter which will receive the
		/// parameters that the function for which the queryfilter has been
		/// intended will use in preparing a statement (i.e. "?, ?")  The parameters
		/// from this array must be added in order.</param>
		/// <returns>A whereclause containing ? where hardcoded parameters would
		/// have went.  These values should be added in the same order as they
        /// appear in arSQLParams.</returns>
		private static string ParseQueryFilter(object[][] arQueryFilter, XPArrayList arSQLParams, int nClassID)
		{
            // Clauses are joined with AND, and each value goes to arSQLParams in clause order. The
            // caller binds them after its own fixed parameters, so the order of the "?" marks and
            // the list must stay aligned.
            XPStringBuilder sbFilter = new XPStringBuilder();
            if (null == arQueryFilter)
            {
                return "";
            }
            com.dalrilia.server.impl.core.PTQueryFilter PTFilter = new com.dalrilia.server.impl.core.PTQueryFilter(arQueryFilter);
			int nClauses = PTFilter.ClausesCount();
			for (int iter = 0; iter < nClauses; iter++)
			{
				int nPropID = PTFilter.GetOperand(iter);
				int nFilterOp = PTFilter.GetOperator(iter);
				// we could use a PTMigrationPropInfo at this point, but
				// we really don't want to hold any extra data in memory
				// that we don't have to... at the moment the queryfilter
				// is the only reuse of this information anyway
				int location = 0;

				// The property id must appear in g_PTMigrationSchema. The column text substituted
				// into the SQL comes only from that table, never from the filter.
				for (; location < PTMigrationManager.g_PTMigrationSchema.Length; location++)
				{
					if (PTMigrationManager.g_PTMigrationSchema[location].nPropID == nPropID)
					{
						break;
					}
				}
				// location + 1 in the message is one past the schema length, not the clause
				// number.
				if (PTMigrationManager.g_PTMigrationSchema.Length == location)
				{
					com.dalrilia.server.impl.core.PTBase.ThrowExceptionStatic(com.dalrilia.server.impl.core.Global.ReplaceTokens("Clause {0} of the query filter contains an invalid column (propid = {1})", location + 1, nPropID), -2147024809);
				}
				
                // DOCFOLDERID refers to the f alias, which QueryObjectsByStatus joins only for
                // cards. FOLDERID refers to a.FOLDERID, which the join tables of cards and both
                // folder kinds do not supply.
                if ((PT_PROPIDS.PT_PROPID_MIGRATION_CATALOGFOLDER_ID == nPropID) && (PT_CLASSIDS.PT_CATALOGCARD_ID != nClassID))
				{
					com.dalrilia.server.impl.core.PTBase.ThrowExceptionStatic("PT_PROPID_MIGRATION_CATALOGFOLDERID is valid queryfilter argument only for Cards.", -2147024809);
				}
                if ((PT_PROPIDS.PT_PROPID_FOLDERID == nPropID) && ((PT_CLASSIDS.PT_CATALOGCARD_ID == nClassID) || (PT_CLASSIDS.PT_CATALOGFOLDER_ID == nClassID) || (PT_CLASSIDS.PT_ADMIN_FOLDER_ID == nClassID)))
                {
                    com.dalrilia.server.impl.core.PTBase.ThrowExceptionStatic("PT_PROPID_FOLDERID is not a valid queryfilter argument for Cards, Folders, or Admin Folders.", -2147024809);
                }
				object objectvalue = null;
                // operators 10 and 9 test for null / not null and carry no value
                if ((10 != nFilterOp) && (9 != nFilterOp))
                {
                    // What we actually do is relatively safe... we compare
                    // it against the filter obtained during PTQueryFilter
                    // parsing (which only supports basic types)...
                    // however, we want to be on the safe side, so we
                    // use the parameter mechanism to re-insert it into the
                    // SQL command, bound as its own type (an integer column
                    // takes no string)
                    objectvalue = PTFilter.GetValue(iter);
                }
                XPStringBuilder sbFilterClause = new XPStringBuilder();
                // Operators 1 to 7 are accepted. Any other operator throws.
                switch (nFilterOp)
                {
                    // comparison operators
                    case 1:
                    case 2:
                    case 3:
                    case 4:
                    case 5:
                    case 6:
                        sbFilterClause.Append(Global.ReplaceTokens("{0} {1} ?", g_PTMigrationSchema[location].strColumn, Global.GetOperatorString(nFilterOp)));
                        arSQLParams.Add(objectvalue);
                        break;
                    // substring match
                    case 7:
                        XPStringBuilder sbwc = new XPStringBuilder();
                        // Substring match wraps the value in % on both sides. For example, "sales"
                        // becomes "%sales%".
                        sbwc.Append("%").Append(XPConvert.ToString(objectvalue)).Append("%");
                        sbFilterClause.Append(Global.ReplaceTokens("{0} {1} ?", g_PTMigrationSchema[location].strColumn, Global.GetOperatorString(nFilterOp)));
                        arSQLParams.Add(sbwc.ToString());
                        break;
                    default:
                        com.dalrilia.server.impl.core.PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTMigrationManager.ParseQueryFilter() error: Filterop ({0}) not supported.", nFilterOp), -2147024809);
                        break;
                }
                if (0 == sbFilter.GetLength())
                {
                    sbFilter.Append(sbFilterClause.ToString());
                }
                else
                {
                    sbFilter.Append(" AND ").Append(sbFilterClause.ToString());
                }
			}
            return sbFilter.ToString();
		}

		/// <summary>
		/// Returns the necessary join tables for the MCTABLES, ACTIVITIES, PTGLOBALOBJECTS tables.
		/// </summary>
		/// <param name="nClassID">the type of class to retrieve the join table for</param>
		/// <returns>A join table string appropriate to be inserted in the from clause of an SQL statement.</returns>
		private static string GetJoinTable(int nClassID)
		{
			switch (nClassID)
			{
				// Activities have no standard join table, so a subquery supplies matching columns,
				// with ISLOCALIZED always 0.
				case PT_CLASSIDS.PT_ACTIVITY_ID:
					return "(SELECT NAME, DESCRIPTION, OBJECTID, 0 AS ISLOCALIZED FROM PTACTIVITIES)";
				case PT_CLASSIDS.PT_GLOBALOBJECT_ID:
					return MigrationPkgSQL.GetQuery("GLOBAL_OBJECTS_SIMULATION");
				default:
					return com.dalrilia.server.impl.core.Global.GetJoinTable(nClassID);
			}
		}

		/// <summary>
		/// This helper function populates the member variables for the
		/// user data HashMap from the package that is currently loaded
		/// for import.  After this function completes, you're guaranteed
		/// that there will be a Map instance in m_mapUserData and that this
		/// Map has keys that correspond to each of the user data names in the
		/// loaded objects xml document (m_xDEUserData).
		/// </summary>
		private void LoadUserData()
		{
			// if there are no user data items, just return
			if (null == (object)m_xDEUserData)
			{
				return;
			}
			XPNodeList xchildren = m_xDEUserData.GetChildNodes();
			int nUserItems = xchildren.GetLength();
			for (int i = 0; i < nUserItems; i++)
			{
                XPNode curChild = xchildren.Item(i);
                if (curChild is XPElement)
                {
                    com.dalrilia.openfoundation.xml.dom.XPElement curElem = (com.dalrilia.openfoundation.xml.dom.XPElement) curChild;
                    string strName = curElem.GetTagName();
                    string strValue = PTDomHelper.GetNodeValue(curElem);
                    m_mapUserData.PutElement(strName, strValue);
                }
			}				
		}

		/// <summary>
		/// This function loads the dependency array for the package
		/// that has been loaded for import.  The dependency array
		/// data structure is used to conveniently store all dependencies
		/// in the package without the redundancy that would be involved
		/// if these dependencies were stored redundantly as they are
		/// associated with each object.
		/// 
		/// This function leaves m_arDependencyArray with a list of
		/// PTMigrationDependency class instances, each one
		/// representing a dependency on another migration element in the
		/// package, in the order in which they appear in the package.
		/// </summary>
		private void LoadDependencyArray()
		{
			// now unpack the dependency array and store
			// all the dependencies as separate PTMigrationDependency objects in the dependency array
			XPNodeList xchildren = m_xDEDependencyArray.GetChildNodes();
			int nDependencies = xchildren.GetLength();
			for (int iter = 0; iter < nDependencies; iter++)
			{
				XPNode curChild = xchildren.Item(iter);
                if (curChild is XPElement)
                {
                    com.dalrilia.openfoundation.xml.dom.XPElement curElem = (com.dalrilia.openfoundation.xml.dom.XPElement) curChild;
                    string strUUID = XPConvert.ToString(PTMigrationElement.ReadSimpleElementInternal(curElem, "UUID"));
                    string strName = XPConvert.ToString(PTMigrationElement.ReadSimpleElementInternal(curElem, "NAME"));
                    int nClassID = XPConvert.ToInteger(PTMigrationElement.ReadSimpleElementInternal(curElem, "CLASSID"));
                    string strAltName = "";
                    // if this is a group or a user, there will be an alternate id
                    if ((PT_CLASSIDS.PT_USERGROUP_ID == nClassID) || (PT_CLASSIDS.PT_USER_ID == nClassID))
                    {
                        try
                        {
                            strAltName = XPConvert.ToString(PTMigrationElement.ReadSimpleElementInternal(curElem, "ALTERNATEID"));
                        }
                        catch (XPException)
                        {
                            logger.Info(Global.ReplaceTokens("User/Group '{0}' has no alternate id.", strName));
                        }
                    }
                    // Class id 0 is used as the source class for every dependency read from a
                    // package.
                    PTMigrationDependency migDepend = new PTMigrationDependency(0, strUUID, strName, nClassID, strAltName);
                    m_arDependencyArray.Add(migDepend);
                }
			}
		}

		/// <summary>
		/// This function loads the object array for the package which has been
		/// loaded for import.  The object array data structure associates
		/// objects with their class and places them in their corresponding
		/// array for easy access (for each class, an array exists so
		/// that all objects of a certain class can be retrieved easily).
		/// </summary>
		private void LoadObjectArray()
		{
			for (int iter = 0; iter < com.dalrilia.server.impl.migration.PTMigrationManager.g_MigrationClassInfo.Length; iter++)
			{
				//load the tag name for the object type
				string valueCurObjType = com.dalrilia.server.impl.migration.PTMigrationManager.g_MigrationClassInfo[iter].strTagName;
				//get the dom element that is the array of objects of type: index:iter
				XPElement curObjs = (XPElement) PTDomHelper.GetChildNodeXPath(m_xDEObjectArray, valueCurObjType);
				int nObjects;
				XPNodeList children = null;
				if (null == (object)curObjs)
				{
					nObjects = 0;
				}
				else
				{
					children = curObjs.GetChildNodes();
					nObjects = children.GetLength();
				}
				//load each object in the object array (of a particular
				//type as designated by iter) into the migration manager
				for (int jter = 0; jter < nObjects; jter++)
				{
                    XPNode curChild = children.Item(jter);
                    if (curChild is XPElement)
                    {
                        com.dalrilia.openfoundation.xml.dom.XPElement curElem = (com.dalrilia.openfoundation.xml.dom.XPElement) curChild;
                        PTMigrationElement objMigElt = new PTMigrationElement();

                        //load the element and depencencies into the object
                        objMigElt.Initialize(m_InternalSession);
                        objMigElt.LoadFromPackage(curElem, m_arDependencyArray);

                        //add the element to the migration manager's collection
                        m_arObjectArray[iter].Add(objMigElt);

                        //store the object in the uuidstoimport map
                        string valueUUID = objMigElt.GetUUID();
                        //mark the uuid of this object as existing in this package
                        m_mapUUIDsInPackage.PutElement(valueUUID, 1);
                    }
				}
			}
		}

        /// <summary>
        /// This function returns the remoteData mapping that will be used by the 
        /// Migration UI.   
        /// </summary>
        /// <returns>
        /// Hash table containing a remote data mapping and allow the Migration UI 
        /// to show the server list and user account ID mapping. 
        /// </returns>
        public virtual XPHashtable GetMWSRemoteData()
        {
            // The map is created at construction and refilled by LoadMWSDataArray. Callers receive
            // the live instance, not a copy.
            if (mwsRemoteDataMap == null)
            {
                logger.Warn("MWS REMOTEDATA map was null. Assigning an empty value.");
                mwsRemoteDataMap = new XPHashtable();
            }
            return mwsRemoteDataMap;
        }

        /// <summary>
        /// This function loads the MWS data elements of the package which has been
        /// loaded for import and records their remote data in the remote data map.
        /// </summary>
        private void LoadMWSDataArray()
        {
            if(m_xDEMWSDataArray != null)
            {
                XPNodeList children = m_xDEMWSDataArray.GetChildNodes();
                int nObjects = children.GetLength();

                for (int jter = 0; jter < nObjects; jter++)
                {
                    XPNode curChild = children.Item(jter);
                    if (curChild is XPElement)
                    {
                        XPElement curElem = (XPElement) curChild;
                        PTMigrationElement objMigElt = new PTMigrationElement();

                        //load the element and depencencies into the object
                        objMigElt.Initialize(m_InternalSession);
                        objMigElt.LoadMWSDataFromPackage(curElem, m_arDependencyArray);

                        m_arMWSData.Add(objMigElt);

                        // MWS REMOTEDATA will be place holder values that will 
                        // be replaced after the Import call. This feature will allow the 
                        // Migration UI to show the server list and user account ID mapping. 
                        if(objMigElt != null)
                        {
                            try
                            {
                                // Each distinct REMOTEDATA string becomes a key with the value
                                // "UNKNOWN". Identical data from two items collapses into one
                                // entry. A read failure is logged and the item is still kept in
                                // m_arMWSData.
                                if(objMigElt.ChildElementExists("REMOTEDATA"))
                                {
                                    String mwsRemoteData = objMigElt.ReadSimpleElementAsString("REMOTEDATA");
                                    // Default CLASSID to UNKNOWN.
                                    String remoteClassName = "UNKNOWN";
                                    this.mwsRemoteDataMap.PutElement(mwsRemoteData, remoteClassName);
                                }
                            }
                            catch (System.Exception)
                            {
                                logger.Error("PTMigrationManager.LoadMWSDataArray failed to load REMOTEDATA element. The migration of Collaboration or Publisher objects may fail.");
                            }
                        }
                    }
                }
            }
        }

		/// <summary>
		/// This function writes all the user data items of the package
		/// to the migration file.
		/// </summary>
		private void WriteUserDataToFile()
		{
            m_fMigrationFile.Write(XPStringUtility.GetChars("<USERDATA>"));
            IXPEnumerator pEnum = m_mapUserData.GetKeys();
            while (pEnum.MoveNext())
            {
                string curName = (string) pEnum.GetCurrent();
                string curVal = (string) m_mapUserData.GetElement(curName);

                // encode the user data values for migration
                string encodedVal = Global.XMLEncode(curVal, false);

                XPStringBuilder elemBuff = new XPStringBuilder();
                // The name is written as the raw tag name. WriteUserDataItemToPackage checks it
                // for invalid XML characters, and only the value is encoded here.
                elemBuff.Append("<").Append(curName).Append(">").Append(encodedVal).Append("</").Append(curName).Append(">");
                string serializedElement = elemBuff.ToString();
                m_fMigrationFile.Write(XPStringUtility.GetChars(serializedElement));
            }
            m_fMigrationFile.Write(XPStringUtility.GetChars("</USERDATA>"));
        }

		/// <summary>
		/// This function writes all the dependency information that has been determined
		/// so far on the migration of the migration elements in the Migration Manager
		/// object with a call to m_fMigrationFile.Write(XPStringUtility).  It should only
		/// be called from within EndExport.
		/// </summary>
		private void WriteDependenciesToFile()
		{
			m_fMigrationFile.Write(XPStringUtility.GetChars("<GDEPENDENCYARRAY>"));
			int dependenciesSize = m_arDependencyArray.GetSize();
			for (int iter = 0; iter < dependenciesSize; iter++)
			{
                PTMigrationDependency curDependency = (PTMigrationDependency) m_arDependencyArray.GetElement(iter);
				int nClassID = curDependency.GetClassID();
				string strAlternateID;

                // if the current object is either a group or a user, store the alternate ID
                if ((PT_CLASSIDS.PT_USERGROUP_ID == nClassID) || (PT_CLASSIDS.PT_USER_ID == nClassID))
                {
                    strAlternateID = Global.ReplaceTokens("<ALTERNATEID xsi:type=\"xsd:string\">{0}</ALTERNATEID>", Global.XMLEncode(curDependency.GetAlternateID(), false));
                }
                else
                {
                    strAlternateID = "";
                }
                // INDEX is the item's position in m_arDependencyArray, the same index that stored
                // objects refer to.
                object[] args = new object[]{XPConvert.ToString(iter), Global.XMLEncode(curDependency.GetUUID(), false), Global.XMLEncode(curDependency.GetName(), false), XPConvert.ToString(nClassID), strAlternateID};
                string curLine = Global.ReplaceTokens("<DEPENDENCY><INDEX xsi:type=\"xsd:int\">{0}</INDEX><UUID xsi:type=\"xsd:string\">{1}</UUID><NAME xsi:type=\"xsd:string\">{2}</NAME><CLASSID xsi:type=\"xsd:int\">{3}</CLASSID>{4}</DEPENDENCY>", args);
				m_fMigrationFile.Write(XPStringUtility.GetChars(curLine));
			}
			m_fMigrationFile.Write(XPStringUtility.GetChars("</GDEPENDENCYARRAY>"));
		}

		/// <summary>
		/// This function writes all of the interesting object data stored in
		/// the package through Export calls with a call to m_fMigrationFile.Write(XPStringUtility).
		/// It should only be called by EndExport.
		/// </summary>
		private void WriteObjectArrayToFile()
		{
            m_fMigrationFile.Write(XPStringUtility.GetChars("<OBJECTARRAY>"));
            
			for (int iter = 0; iter < PTMigrationManager.g_MigrationClassInfo.Length; iter++)
			{
				string beforeObjTag = "<" + PTMigrationManager.g_MigrationClassInfo[iter].strTagName + ">";
				string afterObjTag = "</" + PTMigrationManager.g_MigrationClassInfo[iter].strTagName + ">";
				int curObjs = m_arObjectArray[iter].GetSize();
					
				//proceed only if the array has elements
                if (curObjs > 0)
                {
                    m_fMigrationFile.Write(XPStringUtility.GetChars(beforeObjTag));
                    for (int jter = 0; jter < curObjs; jter++)
                    {
                        IPTMigrationElement curPTME = (IPTMigrationElement) m_arObjectArray[iter].GetElement(jter);
                        string outputString = curPTME.SerializeToXML();
                        m_fMigrationFile.Write(XPStringUtility.GetChars(outputString));
                    }
                    m_fMigrationFile.Write(XPStringUtility.GetChars(afterObjTag));
                }
			}
            m_fMigrationFile.Write(XPStringUtility.GetChars("</OBJECTARRAY>"));
		}

        /// <summary>
        /// This function writes all the MWS data items retrieved with a call
        /// to m_fMigrationFile.Write(XPStringUtility).
        /// </summary>
        private void WriteMWSDataToFile()
        {
            m_fMigrationFile.Write(XPStringUtility.GetChars("<MWSDATAARRAY>"));

            for (int i = 0; i < m_arMWSData.GetSize(); i++)
            {
                IPTMigrationElement curPTME = (IPTMigrationElement) m_arMWSData.GetElement(i);
                string outputString = curPTME.SerializeToXML();
                m_fMigrationFile.Write(XPStringUtility.GetChars(outputString));
            }

            m_fMigrationFile.Write(XPStringUtility.GetChars("</MWSDATAARRAY>"));
        }

		/// <summary>
		/// This function checks if an object class has a folder attribute so
		/// that different semantics apply to how new objects of certain
		/// classes are to be created.
		/// </summary>
		/// <param name="nClassID">the class id of the object to check for a folder</param>
		/// <returns>true if the object has a folder, false otherwise</returns>
		private bool ObjectClassHasFolder(int nClassID)
		{
			int nIndex = GetObjectClassIndex(nClassID);
			return com.dalrilia.server.impl.migration.PTMigrationManager.g_MigrationClassInfo[nIndex].bHasFolder;
		}

		/// <summary>
		/// This function checks whether the current user has at least the given
		/// access level on the object identified by nClassID, nObjectID.
		/// </summary>
		/// <param name="nClassID">the class id of the object to search for</param>
		/// <param name="nObjectID">the object id of the object to search for</param>
		/// <param name="nMinAccessLevel">the minimum access level needed for access.</param>
        /// <returns>true if user has access, false otherwise</returns>
		private bool IsObjectAccessible(int nClassID, int nObjectID, int nMinAccessLevel)
		{
			bool result = false;
			switch (nClassID)
			{
				case PT_CLASSIDS.PT_ACTIVITY_ID:
					// For activities, levels 1 and 3 need only the activity right itself. Higher
					// levels also need activity right 1.
					switch (nMinAccessLevel)
					{
						case 1:
                        case 3:
							// if current user has this specific activity right,
							// return true
							if (m_InternalSession.GetSessionInfo().CheckForActivityRight(nObjectID))
							{
								result = true;
							}
							break;
						default:
							// higher access levels additionally require
							// activity right 1
							if (m_InternalSession.GetSessionInfo().CheckForActivityRight(1) && m_InternalSession.GetSessionInfo().CheckForActivityRight(nObjectID))
							{
								result = true;
							}
							break;
					}
					break;
				case PT_CLASSIDS.PT_ADMIN_FOLDER_ID:
					// if current user has access, return true; otherwise, return false
					IPTAdminCatalog adminCat = m_InternalSession.GetSession().GetAdminCatalog();
					result = adminCat.IsAdminFolderAccessible(nObjectID, nMinAccessLevel);
					break;
				case PT_CLASSIDS.PT_CATALOGCARD_ID:
					// see if the user can load the card; if so, they have access
					IPTCard objCard = null;
					bool fail = false;
					IPTServerContext isc;
					// Cards and catalog folders count as inaccessible when opening them throws.
					try
					{
						objCard = m_InternalSession.GetSession().GetCatalog().OpenCard(nObjectID, false);
					}
					catch (XPException)
					{
						fail = true;
					}
					if (!fail)
					{
						isc = objCard;
						if (isc.GetAccessLevel() >= nMinAccessLevel)
						{
							result = true;
						}
					}
					break;
				case PT_CLASSIDS.PT_CATALOGFOLDER_ID:
					// see if user can load the folder; if so, they have access
					IPTFolder objFolder = null;
					fail = false;
					try
					{
						objFolder = m_InternalSession.GetSession().GetCatalog().OpenFolder(nObjectID, false);
					}
					catch (XPException)
					{
						fail = true;
					}
					if (!fail)
					{
						isc = objFolder;
						if (isc.GetAccessLevel() >= nMinAccessLevel)
						{
							result = true;
						}
					}
					break;
				case PT_CLASSIDS.PT_GLOBALOBJECT_ID:
					switch (nMinAccessLevel)
					{
						// Every user passes levels 1 and 3 on global objects. Higher levels need
						// Administrators membership.
						case 1:
						case 3:
							// every user may view global objects
							result = true;
							break;
						default:
							// return true if current user is an administrator
							if (PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(), PT_INTRINSICS.PT_USERGROUP_SYSADMINS))
							{
								result = true;
							}
							break;
					}
					break;
				default:
				{
					IPTObjectManager objMgr = m_InternalSession.GetSession().GetObjectManagers(nClassID);
					result = objMgr.IsObjectAccessible(nObjectID, m_InternalSession.GetSessionInfo().GetCurrentUserID(), nMinAccessLevel);
				}
					break;
			}
			return result;
		}

		/// <summary>
		/// Creates the folder at the specified path, creating any subfolders
		/// that are lacking.  This function supports the PT_CATALOGFOLDER class
		/// and the PTADMINFOLDER class.
		/// </summary>
		/// <param name="nClassID">the class id of the type of object that must be 
        /// created; must be either a PT_CLASSIDS.PT_ADMIN_FOLDER_ID 
        /// or a PT_CLASSIDS.PT_CATALOGFOLDER_ID.
		/// For the current implementation, this parameter causes the function to decide
        /// whether to create a catalog folder or an admin folder</param>
		/// <param name="strPath">in the format:
		/// <Primary Top-Level Folder>\<Secondary Top-Level Folder>\<First-Level Folder>\<Second-Level Folder>\...
		/// as returned by PTMigrationObject.GetFolderPath() where a Top-Level Folder is a direct child of the
		/// Root Folder, a First-Level Folder is a direct child of a Top-Level Folder, etc.
		/// </param>
		/// <returns>the object id of the deepest folder referenced in the path as returned from this function.</returns>
		private int CreateFolderAtPath(int nClassID, string strPath)
		{
			int lRetID = 0;
			if (PT_CLASSIDS.PT_CATALOGFOLDER_ID == nClassID)
			{
				IPTCatalog vCat = m_InternalSession.GetSession().GetCatalog();
				IPTFolder vFolder = vCat.GetRootFolder();
				// A catalog path must begin with a backslash. The first segment after it names the
				// root folder and is skipped, because the walk starts from the root. For example,
				// "\Root\A\B" leaves "A\B", and A then B are found or created in turn. For a path
				// with no second backslash, IndexOf returns -1 and the whole string is kept as the
				// remaining path.
				int nPair = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strPath, "\\");
				if (0 != nPair)
				{
					this.ThrowException(Global.ReplaceTokens("PTMigrationManager.CreateFolderAtPath(): invalid Path string '{0}' for catalog folder", strPath), -2147467259);
				}
				// skip past the root folder segment of the path
				nPair = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strPath, "\\", nPair + 1);
				strPath = com.dalrilia.openfoundation.util.XPStringUtility.Substring(strPath, nPair + 1);
				while (strPath.Length > 0)
				{
                    string[] arrPaths = ParseFolderPath(strPath);
                    string strFolderName = arrPaths[0];
                    strPath = arrPaths[1];
					com.dalrilia.server.impl.core.PTQueryFilter qfFindMatchingFolder = new com.dalrilia.server.impl.core.PTQueryFilter(1);
					qfFindMatchingFolder.SetOperand(0, PT_PROPIDS.PT_PROPID_NAME);
					qfFindMatchingFolder.SetOperator(0, PT_FILTEROPS.PT_FILTEROP_EQ);
					qfFindMatchingFolder.SetValue(0, strFolderName);
					IPTQueryResult qrFound = vFolder.QuerySubfolders(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, 0, null, 0, -1, qfFindMatchingFolder.ToArray());
					int nRowCount = qrFound.RowCount();
					// More than one subfolder with the same name makes the target ambiguous, so
					// the import fails instead of picking one.
					if (nRowCount > 1)
					{
						this.ThrowException("PTMigrationManager.CreateFolderAtPath(): two folders with same name!", -2147467259);
					}
					else if (1 == nRowCount)
					{
                        int nCardIdx = qrFound.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID);
						vFolder = vCat.OpenFolder(nCardIdx, false);
					}
					else
					{
                        // A missing segment is created under the current folder. It is locked
                        // while its name and description are set and stored, then unlocked.
                        // Folders created before a later failure stay in the portal.
                        IPTServerContext isc1 = (IPTServerContext) vFolder;
                        int nCardIdx2 = isc1.GetObjectID();
						vFolder = vCat.CreateFolder(nCardIdx2);
                        IPTServerContext escoContext = (IPTServerContext)(vFolder);
					    escoContext.LockObject();
						((IPTLocalizable)vFolder).SetName(strFolderName);
						((IPTLocalizable)vFolder).SetDescription("Auto-created by migration tool");
						((IPTStorable)vFolder).Store();
                        escoContext.UnlockObject();
					}
				}
                IPTServerContext isc2 = (IPTServerContext) vFolder;
                lRetID = isc2.GetObjectID();                
			}
			else
			{
				IPTAdminCatalog vCat = m_InternalSession.GetSession().GetAdminCatalog();
				IPTAdminFolder vFolder = vCat.GetRootAdminFolder();
				// Admin folder paths follow the same rules as catalog paths above, starting from
				// the root admin folder.
				int nPair = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strPath, "\\");
				if (0 != nPair)
				{
					this.ThrowException(Global.ReplaceTokens("PTMigrationManager.CreateFolderAtPath(): invalid Path string '{0}' for admin folder", strPath), -2147467259);
				}
				// skip past the root folder segment of the path
				nPair = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strPath, "\\", nPair + 1);
				strPath = com.dalrilia.openfoundation.util.XPStringUtility.Substring(strPath, nPair + 1);
				while (strPath.Length > 0)
				{
                    string[] arrPaths = ParseFolderPath(strPath);
                    string strFolderName = arrPaths[0];
                    strPath = arrPaths[1];
					com.dalrilia.server.impl.core.PTQueryFilter qfFindMatchingFolder = new com.dalrilia.server.impl.core.PTQueryFilter(1);
					qfFindMatchingFolder.SetOperand(0, PT_PROPIDS.PT_PROPID_NAME);
					qfFindMatchingFolder.SetOperator(0, PT_FILTEROPS.PT_FILTEROP_EQ);
					qfFindMatchingFolder.SetValue(0, strFolderName);
					IPTQueryResult qrFound = vFolder.QuerySubfolders(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, 0, null, 0, -1, qfFindMatchingFolder.ToArray());
					int nRowCount = qrFound.RowCount();
					if (nRowCount > 1)
					{
						this.ThrowException("PTMigrationManager.CreateFolderAtPath(): two folders with same name!", -2147467259);
					}
					else if (1 == nRowCount)
					{
                        int nFolderIdx = qrFound.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID);
						vFolder = vCat.OpenAdminFolder(nFolderIdx, false);
					}
					else
					{
                        IPTServerContext isc1 = (IPTServerContext) vFolder;
                        int nFolderIdx2 = isc1.GetObjectID();
						vFolder = vCat.CreateAdminFolder(nFolderIdx2, 0);
                        IPTServerContext escoContext = (IPTServerContext)(vFolder);
                        escoContext.LockObject();
						((IPTLocalizable)vFolder).SetName(strFolderName);
						((IPTLocalizable)vFolder).SetDescription("Auto-created by migration tool");
						((IPTStorable)vFolder).Store();
                        escoContext.UnlockObject();
					}
				}
                IPTServerContext isc2 = (IPTServerContext) vFolder;
                lRetID = isc2.GetObjectID();
			}
			//return the id of the final folder, where all other required
			//folders in the path have been created.
			return lRetID;
		}

		/// <summary>
		/// Creates an object of class nClassID and with the target folder nFolderID.
		/// </summary>
		/// <param name="nClassID">the class id of the object to create</param>
		/// <param name="nFolderID">the object id of the folder to create the object in.</param>
		/// <returns>a concrete migratable object which can be cast to the correct
		/// type (with an interface cast) as implied by the parameter nClassID</returns>
		private IPTMigratable CreateObject(int nClassID, int nFolderID)
		{
			IPTMigratable spRetVal = null;
			switch (nClassID)
			{
				case PT_CLASSIDS.PT_ADMIN_FOLDER_ID:
					spRetVal = (IPTMigratable) m_InternalSession.GetSession().GetAdminCatalog().CreateAdminFolder(nFolderID, 0);
					break;
				case PT_CLASSIDS.PT_CATALOGCARD_ID:
					spRetVal = (IPTMigratable) m_InternalSession.GetSession().GetCatalog().CreateCard();
					break;
				case PT_CLASSIDS.PT_CATALOGFOLDER_ID:
					spRetVal = (IPTMigratable) m_InternalSession.GetSession().GetCatalog().CreateFolder(nFolderID);
					break;
				case PT_CLASSIDS.PT_ACTIVITY_ID:
					PTActivityRight vCreateParamObj = new PTActivityRight(m_InternalSession, "", "", "", 0, true);
                    spRetVal = vCreateParamObj;
					break;
				default:
					spRetVal = (IPTMigratable) m_InternalSession.GetSession().GetObjectManagers(nClassID).Create(nFolderID);
					break;
			}
			return spRetVal;
		}

		/// <summary>
		/// This function returns the object id of an object in the
        /// database if the supplied uuid is already being used.
		/// </summary>
		/// <param name="spME">the migration element to search for.</param>
        /// <param name="bResolveObject">flags whether to attempt to resolve the
        /// migration element with an object already in the live system.</param>
		/// <returns>the nObjectID of the object with the given uuid with
		/// class nClassID</returns>
		public virtual int ResolveObject(IPTMigrationElement spME, bool bResolveObject)
		{
            // first see if we have an object with a corresponding uuid in the package
            int nClassID = spME.GetClassID();
			string szUUID = spME.GetUUID();
			int nObjectID = 0;
            int[] idsArr = PTMigrationManager.UUIDToObjectIDHelper(m_InternalSession, szUUID);
			if (null == idsArr)
			{
				nObjectID = 0;
			}
			else
			{
				nObjectID = idsArr[1];
			}
			// now, resolve the object with an object in the database if any conflicts are found,
            // if conflicts are found and we are not supposed to attempt to resolve, they
            // will be ignored
			if ((0 == nObjectID) && bResolveObject)
			{
				try
				{
					switch (nClassID)
					{
						case PT_CLASSIDS.PT_CATALOGFOLDER_ID:
							IPTCatalog vCat = m_InternalSession.GetSession().GetCatalog();
							// Folders match by their stored PATH. Groups and users match by
							// authentication source plus alternate unique name, and only for
							// sources other than 1. A user or group in source 1 with an unknown
							// UUID therefore always resolves to 0.
							spME.SetRootAsActiveElement();
							spME.BeginComplexElement("PTFOLDER", false);
							string strPath = spME.ReadSimpleElementAsString("PATH");
							IPTFolder iptFolder = vCat.OpenFolderByPath(strPath, false);
							if (null != (object)iptFolder)
							{
                                IPTServerContext iptServerContext = (IPTServerContext) iptFolder;
								nObjectID = iptServerContext.GetObjectID();
							}
							break;
						case PT_CLASSIDS.PT_ADMIN_FOLDER_ID:
							spME.SetRootAsActiveElement();
							spME.BeginComplexElement("PTADMINFOLDER", false);
							strPath = spME.ReadSimpleElementAsString("PATH");
							nObjectID = PTMigrationElement.OpenAdminFolderByPath(strPath, m_InternalSession);
							break;
						case PT_CLASSIDS.PT_USERGROUP_ID:
							spME.SetRootAsActiveElement();
							spME.BeginComplexElement("PTUSERGROUP", false);
							MigrationReference mrefAuthSource = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "AUTHSOURCEID");
							// authentication source 1 needs no lookup
							if (mrefAuthSource.GetObjectID() != 1)
							{
								// Lookup via alternate unique name for groups in other auth sources.
								string strAltUniqueName = MigrationHelpers.PXSTRING_LOAD(spME, "AUTHUNIQUENAME", "");
								com.dalrilia.server.impl.core.PTQueryFilter qfLookupGroup = new com.dalrilia.server.impl.core.PTQueryFilter(2);
								qfLookupGroup.SetOperand(0, PT_PROPIDS.PT_PROPID_USERGROUP_AUTHSOURCE);
								qfLookupGroup.SetOperator(0, PT_FILTEROPS.PT_FILTEROP_EQ);
								qfLookupGroup.SetValue(0, mrefAuthSource.GetObjectID());
								qfLookupGroup.SetOperand(1, PT_PROPIDS.PT_PROPID_USER_UNIQUENAME);
								qfLookupGroup.SetOperator(1, PT_FILTEROPS.PT_FILTEROP_EQ);
								qfLookupGroup.SetValue(1, strAltUniqueName);
								IPTObjectManager mgrUserGroups = m_InternalSession.GetSession().GetUserGroups();
                                IPTQueryResult qrFoundEntity = mgrUserGroups.Query(PT_PROPIDS.PT_PROPID_OBJECTID, -1, PT_PROPIDS.PT_PROPID_NAME, 0, -1, qfLookupGroup.ToArray());
								// Note: The unique name should guarantee referential integrity and
								// this function will return only one object, but we include
								// the following query just to be safe, in lieu of any stronger
								// external verfication.
								if (1 == qrFoundEntity.RowCount())
								{
                                    nObjectID = qrFoundEntity.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID);
								}
							}
							break;
						case PT_CLASSIDS.PT_USER_ID:
							spME.SetRootAsActiveElement();
							spME.BeginComplexElement("PTUSER", false);
							// Use alternate unique name for local and remote authentication.
							mrefAuthSource = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "AUTHSOURCEID");
							if (mrefAuthSource.GetObjectID() != 1)
							{
								string strAltUniqueName = MigrationHelpers.PXSTRING_LOAD(spME, "AUTHUNIQUENAME", "");
								com.dalrilia.server.impl.core.PTQueryFilter qfLookupUser = new com.dalrilia.server.impl.core.PTQueryFilter(2);
								qfLookupUser.SetOperand(0, PT_PROPIDS.PT_PROPID_USER_AUTHSOURCE);
								qfLookupUser.SetOperator(0, PT_FILTEROPS.PT_FILTEROP_EQ);
								qfLookupUser.SetValue(0, mrefAuthSource.GetObjectID());
								qfLookupUser.SetOperand(1, PT_PROPIDS.PT_PROPID_USER_UNIQUENAME);
								qfLookupUser.SetOperator(1, PT_FILTEROPS.PT_FILTEROP_EQ);
								qfLookupUser.SetValue(1, strAltUniqueName);
								IPTObjectManager mgrUsers = m_InternalSession.GetSession().GetUsers();
                                IPTQueryResult qrFoundEntity = mgrUsers.Query(PT_PROPIDS.PT_PROPID_OBJECTID, -1, PT_PROPIDS.PT_PROPID_NAME, 0, -1, qfLookupUser.ToArray());
								if (1 == qrFoundEntity.RowCount())
								{
									nObjectID = qrFoundEntity.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID);
								}
							}
							break;
					}
				}
				catch (XPException)
				{
					nObjectID = 0;
				}
			}
			// make sure to set the root element as active for future calls
			spME.SetRootAsActiveElement();
			return nObjectID;
		}

		/// <summary>
		/// This function searches the Migration profile informtion table
		/// (not part of the Portal Object Model) by nClassID, nObjectID for
		/// the most recent migration comment. If the object has never been
		/// exported via migration, the object has no comment and a blank returns.
		/// </summary>
		/// <param name="nClassID">the object type</param>
		/// <param name="nObjectID">the object </param>
		/// <returns>the migration comment for the specified object</returns>
		private string GetMigrationComment(int nClassID, int nObjectID)
		{
			string migrationComment = null;
			//get the object's migration comment
			try
			{
				string strQuery = MigrationPkgSQL.GetQuery("QUERY_MIGRATION_COMMENT");
				IOKDBCursor vCursor = m_InternalSession.CreateCursor(strQuery);
				vCursor.SetInt(0, nClassID);
				vCursor.SetInt(1, nObjectID);
				IOKDBResultSet rs = vCursor.Open(1);
				// Only the first row is used. A missing row or a PTException gives "".
				if (rs.GetNumRows() > 0)
				{
					IOKDBRow row = rs.GetRow(0);
					migrationComment = row.GetString("MIGRATIONCOMMENT");
				}
			}
			catch (com.dalrilia.server.marshalers.PTException e)
			{
				logger.Warn(Global.ReplaceTokens("PTMigrationManager.GetMigrationComment(): Error 0x{0}: {1}", e.GetErrorCode(), e.GetMessage()));
            }
			if (null == (object)migrationComment)
			{
                migrationComment = "";
            }
			return migrationComment;
		}

		/// <summary>
		/// Open the object with the given class id and object id appropriately
		/// given its type as dictated by nClassID.  Supports all migratable objects.
		/// </summary>
		/// <param name="nClassID">the class of the object to load</param>
		/// <param name="nObjectID">the object id of the object to load</param>
		/// <returns>a concrete IPTMigratable object of the appropriate type (given
		/// in nClassID)</returns>
		private IPTMigratable OpenObject(int nClassID, int nObjectID)
		{
			IPTMigratable spRetVal = null;
			switch (nClassID)
			{
				case PT_CLASSIDS.PT_ADMIN_FOLDER_ID:
					spRetVal = (IPTMigratable) m_InternalSession.GetSession().GetAdminCatalog().OpenAdminFolder(nObjectID, true);
					break;
				case PT_CLASSIDS.PT_CATALOGCARD_ID:
					spRetVal = (IPTMigratable) m_InternalSession.GetSession().GetCatalog().OpenCard(nObjectID, true);
					break;
				case PT_CLASSIDS.PT_CATALOGFOLDER_ID:
					spRetVal = (IPTMigratable) m_InternalSession.GetSession().GetCatalog().OpenFolder(nObjectID, true);
					break;
				case PT_CLASSIDS.PT_GLOBALOBJECT_ID:
					// Global objects that cannot be migrated are unlocked before the error is
					// thrown, because they were opened locked. An unlock failure is only logged.
					object spPTO = m_InternalSession.GetSession().OpenGlobalObject(nObjectID, true);
					if (!(spPTO is IPTMigratable))
					{
						// Even though this call failed, make sure to
						// give up the lock when finished.
						try
						{
							((PTBaseObject)spPTO).UnlockObject();
						}
						catch(System.Exception)
						{
							logger.Error("Failed to unlock object with ID " + XPConvert.ToString(nObjectID));
						}
						this.ThrowException(Global.ReplaceTokens("PTMigrationManager.OpenObject: The requested object type cannot be migrated: {0}", spPTO.GetType().ToString()), -2147467259);
					}
					spRetVal = (IPTMigratable) spPTO;
					break;
				case PT_CLASSIDS.PT_ACTIVITY_ID:
					// global object 55 holds the activity groups
					IPTActivityGroups vParent = (IPTActivityGroups)m_InternalSession.GetSession().OpenGlobalObject(55, false);
					spRetVal = vParent.GetActivityRight(nObjectID);
					break;
				default:
					IPTObjectManager vMgr = m_InternalSession.GetSession().GetObjectManagers(nClassID);
					spRetVal = (IPTMigratable) vMgr.Open(nObjectID, true);
					break;
			}
			return spRetVal;
		}

		/// <summary>
		/// Add the UUID for a particular object to the PTADMINOBJTOUUID system table.
		/// This information is necessary so that the package can determine the migration status of an object.
		/// </summary>
		/// <param name="spIS">the session to operate on</param>
		/// <param name="vTransContext">the db transaction context through which to perform the query</param>
		/// <param name="nClassID">The classid of the object</param>
		/// <param name="nObjectID">The objectid of the object.</param>
		/// <param name="strObjectUUID">The uuid of the current object.</param>
		/// <param name="bNew">true if the object is new, false if any uuid already
		/// exists for the object.</param>
		public static void AddObjectUUID(InternalSession spIS, IOKDBTransaction vTransContext, int nClassID, int nObjectID, string strObjectUUID, bool bNew)
		{
            string strQuery;
			if (bNew)
			{
				strQuery = MigrationPkgSQL.GetQuery("INSERT_OBJECT_UUID");
			}
			else
			{
				strQuery = MigrationPkgSQL.GetQuery("UPDATE_OBJECT_UUID");
			}
            IOKDBCommand vCommand = spIS.CreateCommand(strQuery);
            // The UUID is trimmed before it is stored, so surrounding whitespace never reaches the
            // table.
            strObjectUUID = XPStringUtility.Trim(strObjectUUID);
            vCommand.SetString(0, strObjectUUID);
            vCommand.SetInt(1, nClassID);
            vCommand.SetInt(2, nObjectID);
            // This runs inside the caller's transaction, so it commits or rolls back with the
            // object change.
            vCommand.Execute(vTransContext);
        }

		/// <summary>
		/// Remove this object's UUID from the PT_ADMINOBJTOUUID table.  THIS FUNCTION
		/// SHOULD ONLY BE CALLED WHEN AN OBJECT IS BEING DELETED (i.e. each Delete()
		/// call of any PTObject derived interface should call this function )
		/// </summary>
		/// <param name="spIS">the session to operate on</param>
		/// <param name="vTransContext">the db transaction context through which to perform the query</param>
		/// <param name="nClassID">The classid of the object</param>
		/// <param name="nObjectID">The objectid of the object.</param>
		public static void DeleteObjectUUID(InternalSession spIS, IOKDBTransaction vTransContext, int nClassID, int nObjectID)
		{
            string strQuery = MigrationPkgSQL.GetQuery("DELETE_OBJECT_UUID");
            IOKDBCommand vCommand = spIS.CreateCommand(strQuery);
            vCommand.SetInt(0, nClassID);
		    vCommand.SetInt(1, nObjectID);
            vCommand.Execute(vTransContext);
        }

		/// <summary>
		/// This function returns the uuid of the specified object.  This function
		/// is different from the function UUIDToObjectID in that it takes an 
		/// object class that directly maps to a class of the object to find and
		/// an object id as opposed to using auxillary database tables.
		/// </summary>
		/// <param name="spIS">the session to operate on</param>
		/// <param name="nClassID">The objectclass to use with ObjectID to locate the UUID</param>
		/// <param name="nObjectID">The ObjectClass to use with ObjectClass to locate the UUID</param>
		/// <returns>The uuid of object represented by the objectclass/objectID pair nObjectClass, nObjectID</returns>
		public static string RetrieveObjectUUID(InternalSession spIS, int nClassID, int nObjectID)
		{
            string strQuery = MigrationPkgSQL.GetQuery("RETRIEVE_OBJECT_UUID");
            IOKDBCursor vCursor = spIS.CreateCursor(strQuery);
			vCursor.SetInt(0, nClassID);
            vCursor.SetInt(1, nObjectID);
            IOKDBResultSet rs = vCursor.Open( - 1);
            string strRetUUID = null;
            // Only exactly one row gives a UUID. None, or more than one, gives null.
            if (1 == rs.GetNumRows())
            {
                IOKDBRow row = rs.GetRow(0);
                strRetUUID = row.GetString("UUID");
            }
            else
            {
                logger.Warn(Global.ReplaceTokens("PTMigrationManager::RetrieveObjectUUID(): no UUID found for object with ClassID {0}, ObjectID {1}.", nClassID, nObjectID), -2147205120L);
            }
            return strRetUUID;
		}

		/// <summary>
		/// Function to retrieve the UUID of an object from the database.  Note 
		/// that the UUID returned is the originally generated UUID for the object.
		/// </summary>
		/// <param name="nClassID">Object class for object.</param>
		/// <param name="nObjectID">Object id for object.</param>
		/// <returns>a string that represents the UUID for the specified class, object</returns>
		public virtual string ObjectIDToUUID(int nClassID, int nObjectID)
		{
			return PTMigrationManager.RetrieveObjectUUID(m_InternalSession, nClassID, nObjectID);
		}

		/// <summary>
		/// Retrieve the ClassIDand ObjectID of an object based on its UUID
		/// </summary>
        /// <param name="spIS">the session to operate on</param>
        /// <param name="strUUID">systemwide guid for the object to look for.</param>
		/// <returns>a null pointer if the object could not be found in the system, otherwise the first element of the returned array is the classid of the object; the second is the objectID</returns>
		public static int[] UUIDToObjectIDHelper(InternalSession spIS, string strUUID)
        {
            //holds the return value [0] - containing the classid and [1] containing the corresponding objectid
            int[] retVal = new int[2];

            //formulate the sql query to determine the classid and the objectid of the object
			string strQuery = MigrationPkgSQL.GetQuery("UUID_TO_OBJECT_ID");
			IOKDBCursor vCursor = spIS.CreateCursor(strQuery);
			vCursor.SetString(0, strUUID);
			IOKDBResultSet rs = vCursor.Open(1);
            // An unknown UUID returns null. Callers treat that as object id 0.
            if (rs.GetNumRows() < 1)
            {
                logger.Info(Global.ReplaceTokens("PTMigrationManager.UUIDToObjectIDHelper(): object with UUID {0} not found in system.", strUUID));
                //the uuid is not found
                return null;
            }
            IOKDBRow row = rs.GetRow(0);
            retVal[0] = row.GetInt("CLASSID");
            retVal[1] = row.GetInt("OBJECTID");
            return retVal;
        }

        /// <summary>
        /// Parses strFolderPath into two tokens: the root folder and all folders that are not root folders and puts them into
        /// the returned array such that [0] is the root, [1] is the list of child folders
        /// </summary>
        /// <param name="strFolderPath">the path which is in the form "Folder1\Folder2\Folder3\Folder4\..."</param>
        /// <returns>a two element array containing the root folder and a string containing the rest of the folders as described
        /// above</returns>
        public static string[] ParseFolderPath(string strFolderPath)
		{
			// One leading backslash is dropped, then the path is split at the next one. For
			// example, "\A\B\C" gives "A" and "B\C", and "A" gives "A" and "". Callers loop until
			// the remainder is empty.
			int nPair = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strFolderPath, "\\");
			if (0 == nPair)
			{
				strFolderPath = com.dalrilia.openfoundation.util.XPStringUtility.Substring(strFolderPath, 1);
			}
			nPair = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strFolderPath, "\\");
			string strTopLevelFolder = strFolderPath;
			string strSubfolders = "";
			if (!(nPair < 0))
			{
				strTopLevelFolder = com.dalrilia.openfoundation.util.XPStringUtility.Substring(strFolderPath, 0, nPair);
				strSubfolders = com.dalrilia.openfoundation.util.XPStringUtility.Substring(strFolderPath, nPair + 1);
			}
            string[] arrRetVal;
            string[] arrTemp = new string[]{strTopLevelFolder, strSubfolders};
            arrRetVal = arrTemp;
            return arrRetVal;
		}

		/// <summary>
		/// Bulk-sets the migration status for a group of objects given their UUID.
		/// </summary>
		/// <param name="iaUUIDs">Array of string UUIDs.</param>		
		public virtual void BulkSetMigratedStatusByUUID(object[] iaUUIDs)
		{
			int nMigrationStatus = PT_MIGRATION_STATUS_TYPES.PT_MIGRATION_STATUS_MIGRATED;
			int lenTotal = iaUUIDs.Length;
			XPDateTime dateAccess = new XPDateTime();
			// Same chunking as BulkSetMigrationStatus: two leading parameters, then up to 50 UUIDs
			// per command. There is no access check and no try/catch here, so a failing chunk
			// propagates after earlier chunks have been applied.
			for (int iter = 0; iter < iaUUIDs.Length; iter += SQL_PARAMETER_MAX)
			{
				int curLen;
				if (iter + SQL_PARAMETER_MAX < lenTotal)
				{
					curLen = SQL_PARAMETER_MAX;
				}
				else
				{
					curLen = lenTotal - iter;
				}
				// SQL Server only allows 2098 parameters
				// we use at least 3 in the encompassing Update
				// statement

				object[] arTokens = new object[]{com.dalrilia.server.impl.core.Global.CommaSeparatedParamList(curLen)};
				string strQuery = MigrationPkgSQL.GetQuery("SET_MIGRATION_STATUS_BY_UUID", arTokens);
				IOKDBCommand vCommand = m_InternalSession.CreateCommand(strQuery);
				int index = 0;
				vCommand.SetInt(index++, nMigrationStatus);
				vCommand.SetDate(index++, dateAccess);

				for (int j = 0; (j < SQL_PARAMETER_MAX) && ((iter + j) < lenTotal); j++)
				{
					vCommand.SetString(index++, XPConvert.ToString(iaUUIDs[iter + j]));
				}
				vCommand.Execute();
			}
		}
        /// <summary>
        /// Provide an Migration Provider capable of migrating a Migration Web Service.
        /// </summary>
        /// <param name="_intWebServiceID">The WSID to lookup in the database</param>
        /// <returns>An IPTMigrationProvider which can import and export Web Services</returns>
        public virtual IPTMigrationProvider GetProvider(int _intWebServiceID)
        {
            // A new provider is created and initialized for each call. Nothing is cached.
            MWSProvider prv = new MWSProvider();
            prv.Initialize(m_InternalSession.GetSession(), _intWebServiceID);
            return prv;
        }
        /// <summary>
        /// This function determines if the object is considered global. The uniqueness requirements
        /// of objects are different if the object is in the global PTGLOBALOBJECT scope.
        /// </summary>
        /// <returns>true if the object is global; false if not.</returns>
        private bool isGloballyUniqueObject(IPTMigrationElement ptME)
        {
            // Global objects and activity rights are unique across the portal. New instances are
            // never created for them and their UUIDs are never remapped.
            if (ptME == null)
            {
                return false;
            }
            int classId = ptME.GetClassID();
            if(classId == PT_CLASSIDS.PT_GLOBALOBJECT_ID ||
                    classId == PT_CLASSIDS.PT_ACTIVITY_ID )
            {
                return true;
            }
            return false;
        }


        /// <summary>
        /// Only sets the flag. PerformImport stops at its next check, between objects.
        /// </summary>
        public virtual void CancelImport()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    this.SetImportCancelled(true);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "PTMigrationManager.CancelImport caught an exception.");
            }
        }

        /// <summary>
        /// The flag is read and written under the same lock, because CancelImport may run on
        /// another thread while PerformImport is running.
        /// </summary>
        private void SetImportCancelled(bool cancel)
        {
            lock (GetSynchronizeLock())
            {
                this.importCancelled = cancel;
            }
        }

        private bool IsImportCancelled()
        {
            bool bRetValue = false;
            try
            {
                lock (GetSynchronizeLock())
                {
                    bRetValue = importCancelled;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "PTMigrationManager.IsImportCancelled caught an exception.");
            }
            return bRetValue;
        }

        /// <summary>
        /// Imports the selected elements in two passes over every class list, in the order of the
        /// outer array. The first pass swallows each failure, so an object whose dependencies are
        /// not yet in the portal can succeed in the second pass once they have been stored. The
        /// second pass rethrows the first failure and stops the import there. Only the second pass
        /// updates migration history and counts imported objects. An object that succeeds in both
        /// passes is stored twice. Cancellation is checked before every object and every pass, so a
        /// cancelled import stops between objects, never in the middle of one. Whatever was already
        /// stored stays stored.
        /// </summary>
        public virtual void PerformImport(XPArrayList[] _xparObjsToMigrate, bool _bCreateNewObjectInstances, bool _bImportACLs, bool _bOverwriteRemoteServers, bool _bRememberDependencySettings)
        {
            int nTotalImported = 0;
            this.SetImportCancelled(false);
            // Do this in two passes to solve dependency ordering issues: objects
            // that fail in the first pass because of missing dependencies are
            // imported again in the second pass.
            IPTMigrationElement spME;
            XPHashtable xRemoteServersImported = new XPHashtable();
            XPHashtable xMWsImported = new XPHashtable();
            // These web service UUIDs start out as false, meaning they are not to be overwritten.
            // The first pass sets an entry to true only when the object it inflated has lock state
            // 2. UUIDs that are not in this table are always stored.
            xMWsImported.PutElement("{46610C2A-F085-4D00-9C8C-36897D730DB6}", false);
            xMWsImported.PutElement("{F62F16E2-7FC6-4768-8AC8-7D473ABEDDEE}", false);
            xMWsImported.PutElement("{097F9A06-66F5-434E-B21F-97B9AD843A25}", false);
            xMWsImported.PutElement("{F2B4A5E1-D8DE-426A-9206-DD42CC07B555}", false);
            xMWsImported.PutElement("{088B08EC-E102-4999-BA19-68AAAD2AD035}", false);
            XPHashtable newObjectInstancesDependencyMap = null;
            // New UUIDs are assigned to every element up front, before either pass runs.
            // Dependency references between objects in the package can then be rewritten to the
            // new UUIDs, whichever object is imported first.
            if(_bCreateNewObjectInstances)
            {
                // build the map of new uuids to use when creating new object instances.
                newObjectInstancesDependencyMap = this.GetNewObjectInstancesDependencyMap(_xparObjsToMigrate);
            }

            for (int i = 0; !IsImportCancelled() && (i < 2); i++)
            {
                if (i == 0)
                {
                    logger.Info("Performing first pass...");
                }
                else
                {
                    logger.Info("Performing second pass...");
                }
                for (int nClassLoop = 0; !IsImportCancelled() && (nClassLoop < _xparObjsToMigrate.Length); nClassLoop++)
                {
                    XPArrayList objs = _xparObjsToMigrate[nClassLoop];
                    for (int cardLoop = 0; !IsImportCancelled() && (cardLoop < objs.GetSize()); cardLoop++)
                    {
                        // Don't create new instances of global objects (global objects and Activity Rights).
                        spME = (IPTMigrationElement) objs.GetElement(cardLoop);
                        bool bCurCardCreateNewInstance = _bCreateNewObjectInstances;
                        // Global objects and activity rights are always imported over the existing
                        // object, even when new instances were requested. The map built above has
                        // no entry for them either.
                        if(this.isGloballyUniqueObject(spME))
                        {
                            bCurCardCreateNewInstance = false;
                            logger.Debug(Global.ReplaceTokens("PTMigrationManager disabled create new object instances for global object: {0}", spME.GetName()));
                        }                            
                        // apply the UUID mapping from the map of new uuids
                        // to use when creating new object instances.
                        if(bCurCardCreateNewInstance)
                        {
                            ApplyDependencyMapToObject(spME, newObjectInstancesDependencyMap);
                        }
                        int nClassID = spME.GetClassID();
                        string strUUID = spME.GetUUID();
                        logger.Info("Importing " + spME.GetName() + "...");
                        IPTMigratable objDone = null;
                        try
                        {
                            IXPPropertyBag bagConfigs = PortalObjectsFactory.CreatePropertyBag();
                            bagConfigs.Write("PT_MIGRATEFLAG_IMPORT_ACLS", XPConvert.ToInteger(_bImportACLs));
                            // The resolve flag is the inverse of "create new instance". When new
                            // instances are wanted, the element must not be matched to an existing
                            // object by path or alternate name.
                            objDone = this.InflateObjectForImport(spME, bagConfigs, !bCurCardCreateNewInstance);
                            // Remote servers are overwritten in the first pass only when the
                            // inflated object has lock state 2 or the caller asked for
                            // overwriting. That decision is recorded by UUID so the second pass
                            // repeats it. A remote server that was not stored stays open and is
                            // unlocked further down.
                            if (PT_CLASSIDS.PT_GADGETCONTENTSERVER_ID == nClassID)
                            {
                                // remote servers is a global object.  Mostly, we don't want to overwrite
                                // it, but if a user calls it out, we should overwrite it.
                                if (0 == i)
                                {
                                    IPTServerContext iptServerContext = (IPTServerContext) objDone;
                                    if ((2 == iptServerContext.GetLockState()) || _bOverwriteRemoteServers)
                                    {
                                        xRemoteServersImported.PutElement(strUUID, 1);
                                        objDone.StoreObject();
                                        objDone = null;
                                    }
                                }
                                else
                                {
                                    object objShouldImport = xRemoteServersImported.GetElement(strUUID);
                                    if (null != objShouldImport)
                                    {
                                        objDone.StoreObject();
                                        objDone = null;
                                    }
                                }
                            }
                            else if (PT_CLASSIDS.PT_WEBSERVICE_ID == nClassID)
                            {
                                // web services are global objects.  By default, we shouldn't
                                // overwrite them, but if the user calls it out, we should overwrite 
                                // it.
                                if (0 == i)
                                {
                                    object objShouldImport = xMWsImported.GetElement(strUUID);
                                    if (null != objShouldImport)
                                    {
                                        IPTServerContext iptServerContext = (IPTServerContext) objDone;
                                        if (2 == iptServerContext.GetLockState())
                                        {
                                            xMWsImported.PutElement(strUUID, true);
                                        }
                                    }
                                    if (null == objShouldImport || XPConvert.ToBoolean(objShouldImport))
                                    {
                                        objDone.StoreObject();
                                        objDone = null;
                                    }
                                }
                                else
                                {
                                    object objShouldImport = xMWsImported.GetElement(strUUID);
                                    bool bShouldOverrideDefaultWS = false;
                                    if (null != objShouldImport)
                                    {
                                        bShouldOverrideDefaultWS = XPConvert.ToBoolean(objShouldImport);
                                    }
                                    if (null == objShouldImport || bShouldOverrideDefaultWS)
                                    {
                                        objDone.StoreObject();
                                        objDone = null;
                                    }
                                }
                            }
                            else if (PT_CLASSIDS.PT_EXPRESSION_ID == nClassID)
                            {
                                // make sure to turn migration mode on so that the expression engine updates sub-expressions
                                // correctly
                                ExpressionEngine engine = ExpressionEngine.GetInstance();
                                // Migration mode stays on in the expression engine until the
                                // second pass completes. At that point all expressions are
                                // reloaded and the mode is switched off.
                                engine.SetMigrationOn(true);
                                ((PTExpression) objDone).HandleSubExpressions(i, spME);
                                objDone.StoreObject();
                                objDone = null;
                            }
                            else
                            {
                                objDone.StoreObject();
                                objDone = null;
                            }
                            // Objects that were skipped on purpose (remote servers not
                            // overwritten, listed web services left false) are logged in the
                            // second pass without updating history or the count.
                            if (1 == i)
                            {
                                if (PT_CLASSIDS.PT_GADGETCONTENTSERVER_ID == nClassID && (null == xRemoteServersImported.GetElement(strUUID)))
                                {
                                    logger.Info("Will not overwrite existing remote server '" + spME.GetName() + "'.");
                                }
                                else if (PT_CLASSIDS.PT_WEBSERVICE_ID == nClassID && (null != xMWsImported.GetElement(strUUID)
                                        && !XPConvert.ToBoolean(xMWsImported.GetElement(strUUID))))
                                {
                                    logger.Info("Will not overwrite existing Branding web service '" + spME.GetName() + "'.");
                                }
                                else
                                {
                                    // update the migration output in the profile table
                                    this.UpdateHistory(spME);
                                    logger.Info("Successfully imported '" + spME.GetName() + "'");
                                    nTotalImported++;
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            // don't store multiple times, allow for differences
                            // in behavior in each pass
                            if (1 == i)
                            {
                                logger.Error(e, "Error in importing object with UUID " + spME.GetUUID() + " ('" + spME.GetName() + "')");
                                ThrowException(e, "Error in importing object with UUID " + spME.GetUUID() + " ('" + spME.GetName() + "')", -2147467259);
                            }
                            else
                            {
                                logger.Debug(e, "First pass intentionally ignored error in importing object with UUID " + spME.GetUUID() + " ('" + spME.GetName() + "')");
                            }
                        }
                        // objDone is non-null here only when the object was inflated but not
                        // stored, either because it was skipped or because storing threw. It is
                        // unlocked only when its lock state is 1. Errors while unlocking are
                        // ignored so the loop can go on to the next object.
                        if (null != objDone)
                        {
                            try
                            {
                                IPTServerContext iptScheme = (IPTServerContext) objDone;
                                if (null != iptScheme)
                                {
                                    if (1 == iptScheme.GetLockState())
                                    {
                                        iptScheme.UnlockObject();
                                    }
                                }
                                iptScheme = null;
                            }
                            catch (Exception)
                            {
                            }
                        }
                        objDone = null;
                        spME = null;
                    }
                }
                if (IsImportCancelled())
                {
                    logger.Info("Migration import cancelled.");
                }
                else if (0 == i)
                {
                    logger.Info("Completed first pass.");
                }
                else
                {
                    // resolve all expressions now that both passes are done
                    if (ExpressionEngine.GetInstance().IsMigrationOn())
                    {
                        ExpressionEngine.GetInstance().LoadExpressions();
                        ExpressionEngine.GetInstance().SetMigrationOn(false);
                    }
                    logger.Info("Completed second pass.");
                }
            }                
        }

        /// <summary>
        /// This function generates new UUIDs for the migration elements and creates a dependency map.
        /// The map contains the old UUID as the key and the new UUID as the value.
        /// Each mapped migration element is given its new UUID.
        /// </summary>
        /// <param name="_xparObjsToMigrate">ArrayList of migration elements to migrate.</param>
        /// <returns>Dependency map using the old UUID as the key and the new UUID as the value.</returns>
        private XPHashtable GetNewObjectInstancesDependencyMap(XPArrayList[] _xparObjsToMigrate)
        {
            // build the map of new uuids to use when creating new object instances.
            XPHashtable xphtNewObjectInstancesDependencyMap = new XPHashtable();
            for (int nClassLoop = 0; nClassLoop < _xparObjsToMigrate.Length; nClassLoop++)
            {
                XPArrayList objs = _xparObjsToMigrate[nClassLoop];
                for(int nCardloop=0; nCardloop < objs.GetSize(); nCardloop++)
                {
                    IPTMigrationElement spME = (IPTMigrationElement)objs.GetElement(nCardloop);
                    // filter out global object being created as new instances.
                    if(!isGloballyUniqueObject(spME))
                    {
                        // get the old UUID.
                        string strUUID = spME.GetUUID();
                        // generate a new UUID.
                        string strNewUUID = this.GenerateNewUUID();
                        // make sure we don't over-write the map if there are multiple objects with the same UUID in the package.
                        if(!xphtNewObjectInstancesDependencyMap.ContainsValue(strUUID) && !xphtNewObjectInstancesDependencyMap.ContainsKey(strUUID))
                        {
                            xphtNewObjectInstancesDependencyMap.PutElement(strUUID, strNewUUID);
                            // set the migration element's UUID to the new UUID.
                            spME.SetUUID(strNewUUID);
                        }
                    }
                }
            }
            return xphtNewObjectInstancesDependencyMap;
        }

        /// <summary>
        /// This function loops through a migration element's dependency list and 
        /// replaces uuid's with new uuids mapped from another xphashtable.
        /// </summary>
        /// <param name="ptME">PTMigrationElement to update the dependency list for.</param>
        /// <param name="xphtDependencyMap">Mapping used to replace dependencies.  
        /// Key is the existing UUID with a value of the dependency that should take its place.
        /// </param>
        private void ApplyDependencyMapToObject(IPTMigrationElement ptME, XPHashtable xphtDependencyMap)
        {
            object[][] list = ptME.GetDependencies();
            if(list == null ||list[0] == null)
            {
                logger.Info("PTMigrationManager: No dependencies found for: "+ptME.GetName());
            }
            else
            {
                for (int iter = 0; iter < list[0].Length; iter++)
                {
                    int classId = XPConvert.ToInteger(list[0][iter]);
                    // scope dependencies are not remapped.
                    if(classId != PT_CLASSIDS.PT_SUBPORTAL_ID)
                    {
                        string uuid = XPConvert.ToString(list[1][iter]);
                        // UUIDs that are not in the map, such as objects outside the package or
                        // global objects, are left unchanged.
                        if(xphtDependencyMap.ContainsKey(uuid))  // make sure there is a dependency entry for this uuid
                        {   
                            string newDependencyUUID = (string)xphtDependencyMap.GetElement(uuid);
                            ptME.ApplyDependencyMapping(uuid, newDependencyUUID);
                        }
                    }
                }
            }
        }
		private static readonly com.dalrilia.server.impl.migration.MigrationPropInfo[] g_PTMigrationSchema = new com.dalrilia.server.impl.migration.MigrationPropInfo[]{new com.dalrilia.server.impl.migration.MigrationPropInfo(PT_PROPIDS.PT_PROPID_NAME, "a.NAME"), new com.dalrilia.server.impl.migration.MigrationPropInfo(PT_PROPIDS.PT_PROPID_DESCRIPTION, "a.DESCRIPTION"), new com.dalrilia.server.impl.migration.MigrationPropInfo(PT_PROPIDS.PT_PROPID_OBJECTID, "a.OBJECTID"), new com.dalrilia.server.impl.migration.MigrationPropInfo(PT_PROPIDS.PT_PROPID_MIGRATION_UUID, "b.UUID"), new com.dalrilia.server.impl.migration.MigrationPropInfo(PT_PROPIDS.PT_PROPID_CLASSID, "b.CLASSID"), new com.dalrilia.server.impl.migration.MigrationPropInfo(PT_PROPIDS.PT_PROPID_MIGRATION_DATE, "b.MIGRATIONSTATUSDATE"), new com.dalrilia.server.impl.migration.MigrationPropInfo(PT_PROPIDS.PT_PROPID_MIGRATION_COMMENT, "b.MIGRATIONCOMMENT"), new com.dalrilia.server.impl.migration.MigrationPropInfo(PT_PROPIDS.PT_PROPID_USER_AUTHSOURCE, "c.NAME"), new com.dalrilia.server.impl.migration.MigrationPropInfo(PT_PROPIDS.PT_PROPID_FOLDERID, "a.FOLDERID"), new com.dalrilia.server.impl.migration.MigrationPropInfo(PT_PROPIDS.PT_PROPID_MIGRATION_CATALOGFOLDER_ID, "f.FOLDERID")};

		/// <summary>
		/// The order of this table fixes each class's slot in m_arObjectArray, the order of the
		/// class sections in an exported OBJECTARRAY, and the order in which LoadObjectArray reads
		/// them back. GetObjectClassIndex looks classes up in
		/// PT_MIGRATION_CLASSES.SUPPORTED_CLASSES but uses the found position as a slot in
		/// m_arObjectArray, which has one entry per row here. Keep both lists in the same order,
		/// and add or remove a class in both at once. Each tag name becomes an XML element name in
		/// the package, so renaming one makes older packages load that class as empty. The boolean
		/// tells ObjectClassHasFolder whether new objects of the class are created inside a folder.
		/// </summary>
		private static readonly com.dalrilia.server.impl.migration.MigrationClassInfo[] g_MigrationClassInfo = new com.dalrilia.server.impl.migration.MigrationClassInfo[]{ new MigrationClassInfo(PT_CLASSIDS.PT_ACTIVITY_ID, "PTACTIVITYRIGHTARRAY", false), new MigrationClassInfo(PT_CLASSIDS.PT_ADMIN_FOLDER_ID, "PTADMINFOLDERARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_PROPERTY_ID, "PTPROPERTYARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_AUTHSOURCE_ID, "PTAUTHSOURCEARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_PROFILESECTION_ID, "PTPROFILESECTIONARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_PROFILEPAGE_ID, "PTPROFILEPAGEARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_PAGETEMPLATE_ID, "PTPAGETEMPLATEARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_COMMUNITYTEMPLATE_ID, "PTCOMMUNITYTEMPLATEARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_SITEMAPFOLDER_ID, "PTSITEMAPFOLDERARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_USERGROUP_ID, "PTUSERGROUPARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_USER_ID, "PTUSERARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_GADGETCONTENTSERVER_ID, "PTREMOTESERVERARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_WEBSERVICE_ID, "PTWEBSERVICEARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_GADGETTEMPLATE_ID, "PTPORTLETTEMPLATEARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_GADGET_ID, "PTPORTLETARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_GADGETBUNDLE_ID, "PTPORTLETBUNDLEARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_PAGE_ID, "PTPAGEARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_COMMUNITY_ID, "PTCOMMUNITYARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_CATALOGFOLDER_ID, "PTCATALOGFOLDERARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_FILTER_ID, "PTFILTERARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_DOCUMENTTYPE_ID, "PTDOCUMENTTYPEARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_GLOBALOBJECT_ID, "PTGLOBALOBJECTARRAY", false), new MigrationClassInfo(PT_CLASSIDS.PT_PROFILESOURCE_ID, "PTPROFILESOURCEARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_DATASOURCE_ID, "PTDATASOURCEARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_TAXONOMIST_ID, "PTTAXONOMISTARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_CRAWLER_ID, "PTCRAWLERARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_JOB_ID, "PTJOBARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_EXTOPERATION_ID, "PTEXTERNALOPERATIONARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_CATALOGCARD_ID, "PTCARDARRAY", false), new MigrationClassInfo(PT_CLASSIDS.PT_INVITATION_ID, "PTINVITATIONARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_FEDERATEDPORTAL_ID, "PTFEDERATEDPORTALARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_SAVEDSEARCH_ID, "PTSAVEDSEARCHARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_SUBPORTAL_ID, "PTSUBPORTALARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_GUESTLOGIN_ID, "PTGUESTLOGINARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_EXPRESSION_ID, "PTEXPRESSIONARRAY", true), new MigrationClassInfo(PT_CLASSIDS.PT_USERINTERFACE_ID, "PTUSERINTERFACEARRAY", true)};
	}
}
