/*
 * Manages community pages and users' own pages for the object-manager base class: it creates
 * PTPage instances, checks copy rules, applies page-specific side effects when a page is stored,
 * and opens page info. On a store, OnValidateStore reads the template, inheritance, folder and
 * topic-position values from the property bag into instance fields, and OnStore then acts on them,
 * so the two must run in that order on the same manager for one object. On a clone, OnClone sets
 * m_bCloning and OnCloneAfterStore clears it, so the OnStore that runs between them does not copy
 * template settings into the new page. A negative folder id is accepted and is read as the negated
 * id of the user who owns the page, and the security overrides handle that case separately.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.community
{
    public class PTPageManager : PTBaseObjectManager, IPTPageManager
    {
        /// <summary>
        /// One schema instance shared by every manager and returned by GetSchemaInfo.
        /// </summary>
        private static readonly PTPageManager.OMPageSchema OMSCHEMA = new PTPageManager.OMPageSchema();

        /// <summary>
        /// Read from INHERITPAGETEMP in OnValidateStore; when true, OnStore does not copy settings
        /// from the template.
        /// </summary>
        private bool m_bInheritPageTemplate;

        /// <summary>
        /// Captured from CHANGEDINHERITPAGETEMP before that key is removed from the bag.
        /// </summary>
        private bool m_bChangedInheritPageTemplate;

        /// <summary>
        /// Topic position from the bag, where -1 asks OnValidateStore to place the page after the
        /// folder's existing ones.
        /// </summary>
        private int m_nTopicPos;

        /// <summary>
        /// Template id from the bag; 0 means there is no template to copy settings from.
        /// </summary>
        private int m_nPageTemplateID;

        /// <summary>
        /// Folder the page is being stored into; OnStore refreshes its container cache.
        /// </summary>
        private int m_nAdminFolderID;

        /// <summary>
        /// Folder the page sat in before this store, taken from the database; when it differs from
        /// m_nAdminFolderID both folders' caches are refreshed.
        /// </summary>
        private int m_nOldAdminFolderID;

        /// <summary>
        /// True from OnClone until OnCloneAfterStore, spanning the OnStore of the cloned page.
        /// </summary>
        private bool m_bCloning;

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTPageManager));

        public PTPageManager(InternalSession internalSession)
            : base(internalSession)
        {
        }

        /// <summary>
        /// The bag is not used here; the new PTPage is bound to the given context and session.
        /// </summary>
        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
        {
            return new PTPage(serverContext, session);
        }

        protected override void OnCreateObject(int nObjID, PTBaseObject spSC)
        {
            base.OnCreateObject(nObjID, spSC);
        }

        protected override void OnClone(int nObjectID, int nNewObjID, PTBaseObject spObj)
        {
            int nFolderID = spObj.GetAdminFolderID();
            // Set before the checks so the OnStore that follows for this clone skips the template
            // copy.
            this.m_bCloning = true;
            if (0 < nFolderID)
            {
                // A positive target folder must have admin folder type 1, or the copy is rejected.
                if (1 != PTAdminCatalog.GetAdminFolderType(base.GetInternalSession(), nFolderID))
                {
                    base.ThrowException("Cannot copy a community page into a non-community folder.", -2147024891);
                }
                int nParam = 0;
                IOKDBCursor cursor = base.GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("PAGESQL_GET_PAGE_COUNT_IN_FOLDER"));
                cursor.SetInt(nParam++, nFolderID);
                IOKDBResultSet resultSet = cursor.Open(1);
                IPTPage page = (IPTPage)spObj;
                // A not-deletable page keeps that flag only when the first query, keyed by source
                // page and target folder, returns rows and the second, keyed by target folder and
                // page template, returns none; in every other case the copy becomes deletable.
                if (page.GetNotDeletable())
                {
                    nParam = 0;
                    cursor = base.GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("PAGESQL_GET_COMMUNITIES_HAVE_SAME_COMM_TEMP"));
                    cursor.SetInt(nParam++, nObjectID);
                    cursor.SetInt(nParam++, nFolderID);
                    resultSet = cursor.Open(1);
                    if (!resultSet.IsEmpty())
                    {
                        nParam = 0;
                        cursor = base.GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("PAGESQL_GET_COMM_HAS_PAGE_FROM_COMM_TEMP_ALREADY"));
                        cursor.SetInt(nParam++, nFolderID);
                        cursor.SetInt(nParam++, page.GetPageTemplateID());
                        resultSet = cursor.Open(1);
                        if (!resultSet.IsEmpty())
                        {
                            page.SetNotDeletable(false);
                        }
                    }
                    else
                    {
                        page.SetNotDeletable(false);
                    }
                }
            }
            else
            {
                // Target folder id is 0 or negative: the copy is refused once the folder already
                // holds 50 pages, so with 49 it succeeds and with 50 it throws.
                int nParam = 0;
                IOKDBCursor cursor = base.GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("PAGESQL_GET_PAGE_COUNT_IN_FOLDER"));
                cursor.SetInt(nParam++, nFolderID);
                IOKDBResultSet resultSet = cursor.Open(1);
                int nMaxMyPages = 50;
                // Reads the count from the first row, so the count query is expected to return one
                // row.
                IOKDBRow row = resultSet.GetRow(0);
                if (nMaxMyPages <= row.GetInt(0))
                {
                    base.ThrowException("Maximum number of my pages reached.", -2147024891);
                }
            }
            // The base clone runs only after all the checks above have passed.
            base.OnClone(nObjectID, nNewObjID, spObj);
        }

        protected override void OnCloneAfterStore(int nObjectID, int nNewObjID, PTBaseObject spObj)
        {
            // Runs after the new page is stored so its id exists; copies the source page's
            // portlets onto it, with parameters in the order new id, current time, source id.
            IOKDBCommand command = base.GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("PAGESQL_COPY_PORTLETS_FROM_ONE_PAGE_TO_ANOTHER"));
            command.SetInt(0, nNewObjID);
            command.SetDate(1, new XPDateTime());
            command.SetInt(2, nObjectID);
            command.Execute();
            base.OnCloneAfterStore(nObjectID, nNewObjID, spObj);
            // Cleared only after the base call so the flag covers the whole clone store.
            this.m_bCloning = false;
        }

        protected override void OnDelete(int nPageID, IOKDBTransaction ptTransContext)
        {
            // The check uses the same transaction as the delete, so both see the same data.
            if (PTPage.IsPageNotDeletable(nPageID, base.GetInternalSession(), ptTransContext))
            {
                throw base.ThrowException("Page id = " + nPageID + " is not deletable.", -2147199738);
            }
            PTPage.InternalDeletePage(nPageID, base.GetInternalSession(), ptTransContext);
        }

        protected override void OnValidateStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
        {
            // These values are kept in fields because OnStore, not this method, acts on them.
            this.m_nPageTemplateID = spBag.ReadAsInt("PAGETEMPLATEID");
            this.m_bInheritPageTemplate = (spBag.ReadAsInt("INHERITPAGETEMP") != 0);
            this.m_bChangedInheritPageTemplate = (spBag.ReadAsInt("CHANGEDINHERITPAGETEMP") != 0);
            this.m_nAdminFolderID = spBag.ReadAsInt("FOLDERID");
            // This key is not a schema property, so it is removed once read.
            spBag.Remove("CHANGEDINHERITPAGETEMP");
            this.m_nTopicPos = spBag.ReadAsInt("TOPICPOS");
            // The new position is the TopicPos of the first row returned for the target folder
            // plus one: with no rows the page gets 0, with a row holding 4 it gets 5.
            if (-1 == this.m_nTopicPos)
            {
                IOKDBCursor cursor = base.GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("PAGESQL_GET_TOPICPOS_IN_CONTAINER"));
                cursor.SetInt(0, this.m_nAdminFolderID);
                IOKDBResultSet resultSet = cursor.Open(1);
                int nTopicPos = -1;
                if (!resultSet.IsEmpty())
                {
                    nTopicPos = resultSet.GetRow(0).GetInt("TopicPos");
                }
                // Removed before writing so the bag holds a single TOPICPOS value.
                spBag.Remove("TOPICPOS");
                spBag.Write("TOPICPOS", nTopicPos + 1);
            }
            // A new page has no row here, so the old folder equals the new one and OnStore
            // refreshes only one cache.
            IOKDBCursor folderCursor = base.GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("PAGESQL_GET_FOLDERID_FROM_PAGE"));
            folderCursor.SetInt(0, nObjectID);
            IOKDBResultSet folderResultSet = folderCursor.Open(1);
            if (!folderResultSet.IsEmpty())
            {
                IOKDBRow row = folderResultSet.GetRow(0);
                this.m_nOldAdminFolderID = row.GetInt("FolderID");
            }
            else
            {
                this.m_nOldAdminFolderID = this.m_nAdminFolderID;
            }
            base.OnValidateStore(nObjectID, spBag, bNewObject);
        }

        protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
        {
            // Template settings are copied only for a new page that has a template, does not
            // inherit it, and is not a clone.
            if (bNewObject && (!this.m_bInheritPageTemplate && 0 != this.m_nPageTemplateID) && !this.m_bCloning)
            {
                PTPage.CopySettingsFromPageTemplate(nObjectID, this.m_nPageTemplateID, base.GetInternalSession(), vTransContext);
            }
            if (!bNewObject)
            {
                // An existing page's cached info is dropped so later reads do not use the old
                // values.
                PageInfoCache.CACHE_INSTANCE.RemoveObject(nObjectID);
            }
            PTBasePageContainer.InternalUpdateContainerCache(this.m_nAdminFolderID, base.GetInternalSession(), vTransContext);
            if (this.m_nOldAdminFolderID != this.m_nAdminFolderID)
            {
                PTBasePageContainer.InternalUpdateContainerCache(this.m_nOldAdminFolderID, base.GetInternalSession(), vTransContext);
            }
        }

        /// <summary>
        /// Page 51 returns GlobalPageInfo without further checks; otherwise info is built with the
        /// last-modified date from the database, or INVALID_DATE when bCheckLastModified is false,
        /// and when bIsMyPage is set the page must belong to the current user.
        /// </summary>
        public virtual IPTPageInfo CachedOpenPageInfo(int nPageID, bool bIsMyPage, bool bCheckLastModified)
        {
            try
            {
                if (51 == nPageID)
                {
                    return new GlobalPageInfo(base.GetInternalSession());
                }
                XPDateTime modifiedDate = null;
                if (bCheckLastModified)
                {
                    IOKDBCursor cursor = base.GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_LAST_MODIFIED"));
                    cursor.SetInt(0, nPageID);
                    IOKDBResultSet resultSet = cursor.Open(1);
                    if (resultSet.IsEmpty())
                    {
                        // A page with no last-modified row cannot be opened and fails here.
                        base.ThrowException("*** ERROR *** Could not access the page.", -2147467259);
                    }
                    IOKDBRow row = resultSet.GetRow(0);
                    modifiedDate = row.GetDate("LastModified");
                }
                else
                {
                    modifiedDate = Global.INVALID_DATE;
                }
                PTPageInfo pageInfo = new PTPageInfo(nPageID, !bIsMyPage, base.GetInternalSession(), modifiedDate);
                // A user's own page must have container class 518 and a container object id equal
                // to the current user's id.
                if (bIsMyPage && (518 != pageInfo.GetContainerClassID() || base.GetInternalSession().GetSessionInfo().GetCurrentUserID() != pageInfo.GetContainerObjectID()))
                {
                    base.ThrowException("Error in retrieving cached Page Info: the page is not one of this user's my pages.", -2147024891);
                }
                return pageInfo;
            }
            catch (Exception e)
            {
                // Every failure, including the ones thrown above, is logged as a warning and
                // rethrown wrapped with the method name and arguments.
                string msg = Global.DescribeFuncForError(e, new Object[]
				{
					"PTPageManager.CachedOpenPageInfo", 
					"nPageID", 
					nPageID, 
					"bCheckLastModified", 
					bCheckLastModified
				});
                ((IOKLogger)logger).Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }

        public override OMSchema GetSchemaInfo()
        {
            return PTPageManager.OMSCHEMA;
        }

        protected override bool DoNotStoreSecurityInTable(int nAdminFolderID)
        {
            // Negative folder ids mark user-owned pages, whose security is not kept in the table.
            if (0 > nAdminFolderID)
            {
                return true;
            }
            return base.DoNotStoreSecurityInTable(nAdminFolderID);
        }

        protected override bool NeedsMigrationUUIDFromFolderID(int nAdminFolderID)
        {
            // User-owned pages never need a UUID migration from their folder id.
            if (0 > nAdminFolderID)
            {
                return false;
            }
            return base.NeedsMigrationUUIDFromFolderID(nAdminFolderID);
        }

        protected override bool UseSecurityOnObjectOwner(int nAdminFolderID)
        {
            if (0 > nAdminFolderID)
            {
                return true;
            }
            return base.UseSecurityOnObjectOwner(nAdminFolderID);
        }

        protected override void IsObjectOwnerOrVerifyAccessOnOwner(int minAccessLevel, int nAdminFolderID)
        {
            if (0 > nAdminFolderID)
            {
                // Access is granted when the current user is the owner, the negated folder id, or
                // has minAccessLevel on that user object.
                if (base.GetInternalSession().GetSessionInfo().GetCurrentUserID() != -nAdminFolderID && !base.GetSession().GetUsers().IsObjectAccessible(-nAdminFolderID, base.GetInternalSession().GetSessionInfo().GetCurrentUserID(), minAccessLevel))
                {
                    throw base.ThrowException("Current User does not have sufficient permission to the user that owns this object.", -2147024891);
                }
            }
            else
            {
                base.IsObjectOwnerOrVerifyAccessOnOwner(minAccessLevel, nAdminFolderID);
            }
        }

        protected override int GetACLFromFolderID(int nAdminFolderID)
        {
            if (0 > nAdminFolderID)
            {
                // User-owned pages get a fixed ACL value of 15 instead of one looked up from a
                // folder.
                return 15;
            }
            return base.GetACLFromFolderID(nAdminFolderID);
        }

        protected override bool NegativeFolderIDIsOkay()
        {
            // Lets the base manager accept the negative folder ids used for user-owned pages.
            return true;
        }

        private class OMPageSchema : OMSchema
        {
            public OMPageSchema()
            {
                // Class 514 with its table, view and security table; each property below is
                // registered with its own bit value, INHERITPAGETEMP using the sign bit.
                this.OMCLASS_BEGIN(514, "PTPAGES", "PTVPAGES", "PTPAGESECURITY");
                this.OM_SCHEMAPROP_LONG(4, "OWNERID");
                this.OM_SCHEMAPROP_STRING(16, "NAME");
                this.OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
                this.OM_SCHEMAPROP_DATE(64, "CREATED");
                this.OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
                this.OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
                this.OM_SCHEMAPROP_LONG(2048, "FOLDERID");
                this.OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
                this.OM_SCHEMAPROP_STRING(512, "LANG");
                this.OM_SCHEMAPROP_STRING(1024, "UUID", 38);
                this.OM_SCHEMAPROP_LONG(268435456, "TOPICPOS");
                this.OM_SCHEMAPROP_LONG(67108864, "PAGETYPE");
                this.OM_SCHEMAPROP_LONG(134217728, "PAGETEMPLATEID");
                this.OM_SCHEMAPROP_LONG(-2147483648, "INHERITPAGETEMP");
                this.OM_SCHEMAPROP_LONG(536870912, "NOTDELETABLE");
                this.OM_SCHEMAPROP_LONG(1073741824, "MARKEDFORDELETE");
                this.OMCLASS_END();
            }
        }
    }
}
