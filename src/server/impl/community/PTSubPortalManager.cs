/*
 * Manages subportal objects for the generic object-manager base by supplying the instance type,
 * the table schema and the hooks run on create, store and delete. Storing an existing subportal
 * evicts its ID from SubPortalInfoCache and the subportal object cache, so later lookups cannot
 * return stale entries. Deleting one runs a single SQL update keyed by the deleted ID. The nested
 * schema maps each column to a distinct power-of-two property ID.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.admin;
namespace com.dalrilia.server.impl.community
{
	public class PTSubPortalManager : PTBaseObjectManager
	{

        /// <summary>
        /// Special instance of the OpenLogger so that messages are traceable to their class
        /// </summary>
		private static readonly OpenLogger		    logger				= OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTSubPortalManager));
		/// <summary>
		/// One schema instance is shared by all managers. It is built when the class is first used
		/// and returned by GetSchemaInfo.
		/// </summary>
		private static readonly OMSubPortalSchema	OMSCHEMA			= new OMSubPortalSchema();

		public PTSubPortalManager(InternalSession	internalSession)	:
                                    base(internalSession)
		{
			SetCreationRight(21);
		}
		
		/// <summary>
		/// The property bag is ignored. Each managed object starts as a new PTSubPortal bound to
		/// the given context and session.
		/// </summary>
		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return (new PTSubPortal(serverContext, session));
		}

		protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
		{

		}

		protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
		{
            // Only updates of existing objects evict entries. A new object is stored without
            // touching either cache.
            if( !bNewObject) {
				SubPortalInfoCache.CACHE_INSTANCE.RemoveObject(nObjectID);
                ObjectManagedObjectCache.SUBPORTAL_CACHE.RemoveObject(nObjectID);
			}
		}

		protected override void OnDelete(int nObjectID, IOKDBTransaction dbTransContext)
		{
			//reset subportalids of the admin childfolders and those of the knowledgedirectorycardgadeget objects. 
			IOKDBCommand command = GetInternalSession().CreateCommand( CommPkgSQL.GetQuery("SUBPORTALSQL_UPDATE_ADMIN_FOLDERS_ON_SUBPORTAL_DELETE") );
			// Parameter 0 is the constant 100 and parameter 1 is the deleted ID. The command is
			// created from the internal session, not from the dbTransContext passed in.
			command.SetInt( 0, 100);
			command.SetInt( 1, nObjectID );
			command.Execute();
		}

		public override OMSchema GetSchemaInfo()
        {
			return OMSCHEMA;
		}

        /// <summary>
        /// These column names are public constants and are also used as the last two properties of
        /// the schema below.
        /// </summary>
        public const string COL_LAYOUT_MODE = "LAYOUTMODE";
        public const string COL_LAYOUT_OPTIONS = "LAYOUTOPTIONS";

        /// <summary>
        /// Ommap Schmea info for subportals
        /// </summary>
        private class OMSubPortalSchema : OMSchema
        {
            public OMSubPortalSchema()
            {
                // Each OM_SCHEMAPROP call pairs a property value with a column. The values run
                // from 4 to 67108864 and are distinct powers of two.
                OMCLASS_BEGIN(8, "PTSUBPORTALS", "PTVSUBPORTALS", "PTOBJECTSECURITY");
                OM_SCHEMAPROP_LONG(4,                           "OWNERID");
                OM_SCHEMAPROP_STRING(16,                        "NAME");
                OM_SCHEMAPROP_STRING(32,                        "DESCRIPTION");
                OM_SCHEMAPROP_DATE(64,                          "CREATED");
                OM_SCHEMAPROP_DATE(128,                         "LASTMODIFIED");
                OM_SCHEMAPROP_LONG(32768,                       "LASTMODIFIEDBY");
                OM_SCHEMAPROP_LONG(2048,                        "FOLDERID");
                OM_SCHEMAPROP_LONG(8,                           "ISLOCALIZED");
                OM_SCHEMAPROP_STRING(512,                       "LANG");
                OM_SCHEMAPROP_STRING(1024,			"UUID", 38);
                OM_SCHEMAPROP_LONG(65536,                       "HEADERID");
                OM_SCHEMAPROP_LONG(131072,                      "FOOTERID");
                OM_SCHEMAPROP_LONG(262144,                      "ACCESSTYPE");
                OM_SCHEMAPROP_LONG(524288,                      "FIRSTPAGETYPE");
                OM_SCHEMAPROP_LONG(1048576,                     "FIRSTPAGEID");
                OM_SCHEMAPROP_LONG(2097152,                     "NAVIGATIONSCHEME");
                OM_SCHEMAPROP_LONG(4194304,                     "MANDATORYLINKSID");
                OM_SCHEMAPROP_LONG(8388608,                     "RRACCESSTYPE");
                OM_SCHEMAPROP_STRING(16777216,                  "STYLESHEET");
                OM_SCHEMAPROP_LONG(33554432,                    COL_LAYOUT_MODE);
                OM_SCHEMAPROP_STRING(67108864,                  COL_LAYOUT_OPTIONS);
                OMCLASS_END();
            }

        }
    }
}
