/*
 * Manages document type objects in the directory store. The schema maps each property flag to a
 * column of the document type table, and the create, open and clone hooks all attach the global
 * property map to the document type's own property map. Deleting a document type clears its ID
 * from dependent rows inside the caller's transaction, then re-stores the global document type map
 * while the static marker g_lDocumentTypeCurrentlyBeingDeleted holds that ID. IsValidDocumentType
 * checks the marker first, so during that store it reports the deleted ID as invalid without
 * querying the database.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory
{
	public class PTDocumentTypeManager : PTBaseObjectManager
	{
		private static readonly OMDocumentTypeSchema OMSCHEMA = new OMDocumentTypeSchema();
		/// <summary>
		/// Holds the ID of the document type whose deletion is re-storing the map, and 0 otherwise.
		/// It is static, so every manager instance and thread shares it. While no deletion is in
		/// progress, IsValidDocumentType returns false for ID 0 without running a query.
		/// </summary>
		private static int g_lDocumentTypeCurrentlyBeingDeleted = 0;
		private class OMDocumentTypeSchema : OMSchema
		{
	
			/// <summary>
			/// Each property flag is a distinct power of two, from 4 up to 131072, so no two flags
			/// share a bit. The three UUID-style string columns are limited to 38 characters.
			/// </summary>
			public OMDocumentTypeSchema()
			{
                OMCLASS_BEGIN(37, "PTDOCUMENTTYPES", "PTVDOCUMENTTYPES", "PTOBJECTSECURITY");
				OM_SCHEMAPROP_LONG(4, "OWNERID");
				OM_SCHEMAPROP_STRING(16, "NAME");
				OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
				OM_SCHEMAPROP_DATE(64, "CREATED");
				OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
				OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
				OM_SCHEMAPROP_LONG(2048, "FOLDERID");
				OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
				OM_SCHEMAPROP_STRING(512, "LANG");
				OM_SCHEMAPROP_STRING(1024, "UUID", 38);
				OM_SCHEMAPROP_STRING(256, "IMAGEUUID", 38);
				OM_SCHEMAPROP_STRING(65536, "ACCESSORCLSID", 38);
				OM_SCHEMAPROP_LONG(131072, "ACCESSORFORMATID");
				OMCLASS_END();
			}
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTDocumentTypeManager));

		public PTDocumentTypeManager(InternalSession internalSession):base(internalSession)
		{
			SetCreationRight(8);
		}

        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
		{
			return new PTDocumentType(serverContext, session);
		}

        /// <summary>
        /// Create, open and clone all run the same property-map setup. For a clone, the new
        /// object's ID is passed, not the source's.
        /// </summary>
        protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
		{
            IntializeDocumentTypeSubObjects(nObjID, (IPTServerContext)spSC);
		}
        protected override void OnOpen(int nObjID, PTBaseObject spSC)
		{
            IntializeDocumentTypeSubObjects(nObjID, (IPTServerContext)spSC);
		}
        protected override void OnClone(int nObjectID, int nNewObjID, PTBaseObject spObj)
		{
            IntializeDocumentTypeSubObjects(nNewObjID, (IPTServerContext)spObj);
		}

        /// <summary>
        /// Opens global object 2 as the property map and initializes the document type's property
        /// map from it. The session comes from the object's server context.
        /// </summary>
        public virtual void IntializeDocumentTypeSubObjects(int lDocumentTypeID, IPTServerContext spDocumentTypeSC)
        {
            IPTDocumentType spDocumentType = (IPTDocumentType)spDocumentTypeSC;
            IPTSession session = spDocumentTypeSC.GetSession();
            IPTPropertyMap spPropertyMap = (IPTPropertyMap)
                session.OpenGlobalObject(2, false);
            spDocumentType.GetPropertyMap().Initialize(session, spPropertyMap);
        }

        /// <summary>
        /// Does the same setup as the overload above, but takes the session as a parameter. The
        /// cache uses it for its detached copy.
        /// </summary>
        public virtual void IntializeDocumentTypeSubObjects(int lDocumentTypeID, IPTDocumentType spDocumentType, IPTSession session)
        {
            IPTPropertyMap spPropertyMap = (IPTPropertyMap)
                session.OpenGlobalObject(2, false);
            spDocumentType.GetPropertyMap().Initialize(session, spPropertyMap);
        }

		/// <summary>
		/// Both SQL updates run in the caller's transaction vTransContext. The map cleanup below
		/// does not use that transaction and only logs on failure, so a failed cleanup does not
		/// abort the delete.
		/// </summary>
		protected override void OnDelete(int lDocumentTypeID, IOKDBTransaction vTransContext)
		{
            // and remove it from any searchable prop map constraint sets that list it
            String sCommand = DirPkgSQL.GetQuery("DOCTYPE_ONDELETE_CLEAR_DOCTYPEID_INTERNAL");
            IOKDBCommand cmd = GetInternalSession().CreateCommand(sCommand);
            cmd.SetInt(0, lDocumentTypeID);
            cmd.Execute(vTransContext);
            cmd = null;

            // and finally clear the doctypeid from searchable props
            int lFields = 0;
            // lFields is bound as the first parameter of this query, with the deleted ID as the
            // second.
            sCommand = DirPkgSQL.GetQuery("DOCTYPE_ONDELETE_CLEAR_DOCTYPEID");
            cmd = GetInternalSession().CreateCommand(sCommand);
            cmd.SetInt(0, lFields);
            cmd.SetInt(1, lDocumentTypeID);
            cmd.Execute(vTransContext);

            // and remove any searchable props corresponding to this document type from the global What's New
            // document type map
            IPTServerContext spSC = null;
            try
            {
                // Opened with true as the second argument. The finally block calls UnlockObject
                // whenever a server context was obtained, including when storing fails.
                IPTDocumentTypeMap spWhatsNewDTMap = (IPTDocumentTypeMap)
                    GetInternalSession().GetSession().OpenGlobalObject(1, true);
                spSC = (IPTServerContext)spWhatsNewDTMap;

                IPTPersist spDTMPersist = (IPTPersist)spWhatsNewDTMap;
                if (null == spSC || null == spDTMPersist)
                {
                    ThrowException(
                        "Could not obtain a server context for the document type map.",
                        PT_RESULTCODES.PT_E_FAIL);
                }
                // The marker is set before the map is marked dirty and stored, so any
                // IsValidDocumentType call made during Store sees this ID as invalid. It is reset
                // to 0 right after the store.
                g_lDocumentTypeCurrentlyBeingDeleted = lDocumentTypeID;
                spDTMPersist.SetDirty(true);
                ((IPTStorable)spSC).Store();
                g_lDocumentTypeCurrentlyBeingDeleted = 0;
                ((IOKLogger)logger).Info("PTDocumentTypeManager::OnDelete: cleansed the document type map.");
            }
            catch (Exception)
            {
                ((IOKLogger)logger).Info(
                    String.Format(
                    "Unable to cleanse the document type map when deleting document type {0}.  This document type may still exist in the map.  Please open the document type map and re-store it, which will cleanse the map of this document type.",
                    lDocumentTypeID));
            }
            finally
            {
                if (null != spSC)
                {
                    spSC.UnlockObject();
                }
            }
		}

		public override bool EveryoneMustHaveReadAccess()
		{
			return true;
		}

		public override OMSchema GetSchemaInfo()
		{
			return OMSCHEMA;
		}

		/// <summary>
		/// Checks the deletion marker first, then runs the IS_VALID_DOCTYPE query for the ID. The
		/// type counts as valid exactly when that query returns at least one row.
		/// </summary>
		public static bool IsValidDocumentType(InternalSession spInternalSession, int lDocumentTypeID)
		{
			if (lDocumentTypeID == g_lDocumentTypeCurrentlyBeingDeleted)
			{
				return false;
			}

			bool isValid = true;
			String sDocTypeQuery = DirPkgSQL.GetQuery("IS_VALID_DOCTYPE");
			IOKDBCursor spCursor = spInternalSession.CreateCursor(sDocTypeQuery);
			spCursor.SetInt(0, lDocumentTypeID);
			
			IOKDBResultSet resultSet = spCursor.Open(-1);
			
			if (resultSet.IsEmpty())
			{
				isValid = false;
			}
			return isValid;
		}
	}
}
