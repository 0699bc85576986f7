/*
 * Keeps a community template's header and footer ids and its ordered list of page templates. The
 * header and footer ids are held in memory and pass through Serialize under the FOOTERID,
 * HEADERID, FOOTERCHANGED and HEADERCHANGED keys. Each changed flag records that its matching id
 * was set to a different value. The page template list lives in database rows that the add, remove
 * and reorder methods write directly under the object's synchronize lock. Export and Import carry
 * both parts through a migration element, and Import rebuilds the page template list by calling
 * RemovePageTemplate and AddPageTemplate. Most public methods log a warning and wrap any failure
 * in an XPException.
 */
using System;
using System.Threading;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.jobs;
using com.dalrilia.server.impl.migration;

using XPOID = System.Int32;

namespace com.dalrilia.server.impl.community
{
    /// <summary>
    /// Object class registered as class 54 by PTCommunityTemplateManager. The header and footer
    /// fields below are in-memory values saved through Serialize, while page template membership is
    /// read from and written to the database on each call.
    /// </summary>
    public class PTCommunityTemplate : PTBaseObject, IPTCommunityTemplate
    {
        //for class logging
        private static readonly OpenLogger logger = 
            OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTCommunityTemplate));
        /// <summary>
        /// Header and footer ids chosen for this template. 0 means none is set, and the setters
        /// only run an access check for ids above 0.
        /// </summary>
        int m_nFooterID;
        int m_nHeaderID;
        /// <summary>
        /// Change flags are set to 1 when the matching id is assigned a different value, and are
        /// saved with the ids so the manager's store step can tell whether to propagate the value.
        /// Nothing in this class sets them back to 0.
        /// </summary>
        int m_nFooterIDChanged;
        int m_nHeaderIDChanged;

        public PTCommunityTemplate(IInternalManagedObjectServerContext serverContext, InternalSession session)
            :base(serverContext, session)
        {
            // A new template starts with this name, an empty description, no header or footer and
            // no pending change.
            SetName("New Community Template");
            SetDescription("");
            m_nFooterID = (int)0;
            m_nHeaderID = (int)0;            
            m_nFooterIDChanged = (int)0;
            m_nHeaderIDChanged = (int)0;            
        }
        
        public override void Serialize(IXPPropertyBag spBag, bool bStoring)
        {
            // Base state is handled first, then the four int properties, with 0 passed as the load
            // default for each.
            base.Serialize(spBag, bStoring);
            if (bStoring == true)
            {
                // These are the keys that PTCommunityTemplateManager.OnValidateStore reads back
                // from the bag before OnStore decides whether to propagate a header or footer
                // change.
                PXINT_SAVE(spBag, "FOOTERID", m_nFooterID);
                PXINT_SAVE(spBag, "HEADERID", m_nHeaderID);
                PXINT_SAVE(spBag, "FOOTERCHANGED", m_nFooterIDChanged);
                PXINT_SAVE(spBag, "HEADERCHANGED", m_nHeaderIDChanged);
            }
            else
            {
                m_nFooterID = PXINT_LOAD(spBag, "FOOTERID", 0);
                m_nHeaderID = PXINT_LOAD(spBag, "HEADERID", 0);
                m_nFooterIDChanged = PXINT_LOAD(spBag, "FOOTERCHANGED", 0);
                m_nHeaderIDChanged = PXINT_LOAD(spBag, "HEADERCHANGED", 0);
            }
        }
        /// <summary>
        /// Returns the constant 54, the same class id that the manager schema declares and that
        /// ScheduleImmediateJob passes to the scheduler.
        /// </summary>
        public override int GetClassID()
        {
            try
            {
                return 54;
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.GetClassID");
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }
        /// <summary>
        /// The two database steps run in separate transactions. If the unmark step fails, the
        /// insert has already been committed and stays in place.
        /// </summary>
        public virtual void AddPageTemplate(XPOID nPageTemplateID)
        {
            // 1) Add a community template page for the page template
            // 2) Clear the deletion mark on community pages that use this page template.
            try
            {
                // The object id is read before taking the lock and is used as the community
                // template key in every statement below.
                int nCommTemplID = GetObjectID();
                lock (GetSynchronizeLock())
                {
                    InternalSession internalSession = GetInternalSession();

                    // validate the nPageTemplateID
                    IPTPageTemplate spPageTemplate = (IPTPageTemplate) internalSession.GetSession().GetPageTemplates().Open(nPageTemplateID, false);
                    // A null from Open is rejected before any database write.
                    if (null == spPageTemplate)
                    {
                        ThrowException("Invalid request.  Page Template " + nPageTemplateID + " does not exist in the Dalrilia system.", -2147024809);
                    }
                    int nUserID = internalSession.GetSessionInfo().GetCurrentUserID();
                    bool bAccess;
                    // The caller must also pass the access check with mask 0x0003 on the page
                    // template. Otherwise nothing is inserted.
                    bAccess = internalSession.GetSession().GetPageTemplates().IsObjectAccessible(nPageTemplateID, nUserID, 0x0003);
                    if (false == bAccess)
                    {
                        ThrowException("User does not have select access on page template " + nPageTemplateID, -2147205086);
                    }

                    // Now that we've validated the page template, add it to the community template in a new transaction
                    IOKDBTransaction spTransaction = null;
                    try
                    {
                        spTransaction = internalSession.BeginTrans();

                        // Get the position of the new row we're adding - add it to the end
                        IOKDBCursor spPositionCursor = internalSession.CreateCursor(CommPkgSQL.GetQuery("GET_MAX_POSITION_OF_PAGE_TEMPLATES_IN_COMMUNITY_TEMPLATE"));
                        spPositionCursor.SetInt(0, nCommTemplID);
                        IOKDBResultSet spResult = spPositionCursor.Open(spTransaction, 1);
                        IOKDBRow spRow = spResult.GetRow(0);
                        // If the TOPICPOS column comes back null, nMaxPosition stays -1 and the
                        // new row gets position 0. If it is 2, the new row gets position 3, so
                        // additions always append.
                        int nMaxPosition = -1;
                        Object value_ = spRow.GetColumn("TOPICPOS");
                        if (null != value_)
                        {
                            nMaxPosition = spRow.GetInt("TOPICPOS");
                        }
                        // Starts at 1 so the catch below can tell two failures apart. An exception
                        // thrown by the insert itself leaves the count at 1 and is reported as the
                        // page template already being present; a failed count check leaves a value
                        // other than 1 and the exception is rethrown unchanged.
                        int nRowsAffected = 1;
                        try
                        {
                            int nBindIndex = 0;
                            // Wrap insert in try catch so that we can produce a more specific error
                            // when page template is already in the community template
                            IOKDBCommand spCommandInsert = internalSession.CreateCommand(CommPkgSQL.GetQuery("INSERT_PAGE_TEMPLATE_TO_COMMUNITY_TEMPLATE"));
                            // Bind order is position, then page template id, then community
                            // template id.
                            spCommandInsert.SetInt(nBindIndex++, 1 + nMaxPosition);
                            spCommandInsert.SetInt(nBindIndex++, nPageTemplateID);
                            spCommandInsert.SetInt(nBindIndex++, nCommTemplID);
                            nRowsAffected = spCommandInsert.Execute(spTransaction);

                            // Exactly one row must be inserted. Any other count ends in the outer
                            // catch, which rolls the transaction back.
                            if (1 != nRowsAffected)
                            {
                                ThrowException("Error executing SQL command.", -2147204860);
                            }
                        }

                        catch (XPException vException)
                        {
                            if (1 == nRowsAffected)
                            {
                                // The error names the page template by its localized name rather
                                // than by its id.
                                string sPageTemplName = (spPageTemplate as IPTLocalizable).GetName();
                                ThrowException("Invalid request. Page template " + sPageTemplName + " already in this community template.", -2147199744);
                            }
                            else
                            {
                                throw vException;
                            }
                        }

                        // The insert is committed here, before the unmark step opens its own
                        // transaction.
                        internalSession.CommitTrans(spTransaction);
                    }
                    catch (Exception e)
                    {
                        internalSession.RollbackTrans(spTransaction);
                        throw XPException.GetInstance(e);
                    }

                    // Now that we've added the page template, clear the deletion mark on community pages
                    // on this community template that use this page template
                    spTransaction = null;
                    try
                    {
                        spTransaction = internalSession.BeginTrans();
                        int nBindIndex = 0;
                        IOKDBCommand spCommand = internalSession.CreateCommand(CommPkgSQL.GetQuery("UPDATE_MARKED_FOR_DELETE_ON_COMM_PAGES_USING_THIS_PAGE_TEMPLATE_FROM_THIS_COMM_TEMP"));
                        // A flag value of 0 clears the deletion mark. RemovePageTemplate runs the
                        // same statement with 1 to set it.
                        spCommand.SetInt(nBindIndex++, 0);
                        spCommand.SetInt(nBindIndex++, nPageTemplateID);
                        spCommand.SetInt(nBindIndex++, nCommTemplID);
                        spCommand.Execute(spTransaction);
                        internalSession.CommitTrans(spTransaction);
                    }
                    catch (Exception e)
                    {
                        internalSession.RollbackTrans(spTransaction);
                        throw XPException.GetInstance(e);
                    }
                }
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.AddPageTemplate",
                    "nPageTemplateID", nPageTemplateID);
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }
        /// <summary>
        /// Returns the footer id held in memory, as last set, loaded or imported.
        /// </summary>
        public virtual int GetFooterID()
        {
            try
            {
                return m_nFooterID;
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.GetFooterID");
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }
        /// <summary>
        /// Returns the header id held in memory, as last set, loaded or imported.
        /// </summary>
        public virtual int GetHeaderID()
        {
            try
            {
                return m_nHeaderID;
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.GetHeaderID");
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }
        /// <summary>
        /// Lists the page templates attached to this template and wraps them in a query result.
        /// Export and Import read column 1 of each row as the page template id.
        /// </summary>
        public virtual IPTQueryResult QueryPageTemplates()
        {
            // execute the query
            // create IPTQueryResult
            try
            {
                lock (GetSynchronizeLock())
                {
                    XPOID nCommTemplID = GetObjectID();

                    int nBindIndex = 0;
                    IOKDBCursor spCursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("GET_PAGE_TEMPLATES_ON_COMMUNITY_TEMPLATE"));
                    spCursor.SetInt(nBindIndex++, nCommTemplID);
                    // Binds the template id first and the current user's id second, in the order
                    // the query expects.
                    spCursor.SetInt(nBindIndex++, GetInternalSession().GetSessionInfo().GetCurrentUserID());

                    IOKDBResultSet spResult = spCursor.Open(-1);

                    // Converts the raw result set into the row-and-column array that the
                    // localization call and PTQueryResult both work on.
                    Object[][] vResultArray = Global.InvertToPortalResultSet(spResult);

                    // setup the required columns array
                    int[] dColumns = new int[7];

                    // Column codes passed to PTQueryResult in this order. The value 67108864 is
                    // also passed as its second argument.
                    dColumns[0] = 1;
                    dColumns[1] = 268435456;
                    dColumns[2] = 16;
                    dColumns[3] = 8;
                    dColumns[4] = 65536;
                    dColumns[5] = 67108864;
                    dColumns[6] = 2048;

                    // Localizes one column of the array in place before it is wrapped. 56 is the
                    // same class id that Export uses for page template references.
                    PTLocalizedStrings.LocalizeColumnInArray(vResultArray,
                                                           56,
                                                           0,
                                                           3,
                                                           (short)2,
                                                           GetInternalSession() );
                
                    return new PTQueryResult(dColumns, 67108864, vResultArray, true);
                }
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.QueryPageTemplates");
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }
        /// <summary>
        /// Detaches a page template and marks the community pages that use it for deletion. The
        /// delete runs without a transaction, so rolling back the marking step below does not
        /// restore the removed row. No row count is checked, so removing a page template that is
        /// not attached still runs the marking update.
        /// </summary>
        public virtual void RemovePageTemplate(XPOID nPageTemplateID)
        {
            try
            {
                int nCommTemplID = GetObjectID();
                lock (GetSynchronizeLock())
                {
                    InternalSession internalSession = GetInternalSession();

                    int nBindIndex = 0;
                    IOKDBCommand spCommand = internalSession.CreateCommand(CommPkgSQL.GetQuery("REMOVE_PAGE_TEMPLATE_FROM_COMMUNITY_TEMPLATE"));
                    spCommand.SetInt(nBindIndex++, nPageTemplateID);
                    spCommand.SetInt(nBindIndex++, nCommTemplID);
                    spCommand.Execute();
                    // Now that we've removed the page template, mark all community pages on this community template 
                    // that use this page template for deletion
                    IOKDBTransaction spTransaction = null;
                    try
                    {
                        spTransaction = internalSession.BeginTrans();
                        nBindIndex = 0;
                        spCommand = internalSession.CreateCommand(CommPkgSQL.GetQuery("UPDATE_MARKED_FOR_DELETE_ON_COMM_PAGES_USING_THIS_PAGE_TEMPLATE_FROM_THIS_COMM_TEMP"));
                        spCommand.SetInt(nBindIndex++, (int)1);
                        spCommand.SetInt(nBindIndex++, nPageTemplateID);
                        spCommand.SetInt(nBindIndex++, nCommTemplID);
                        spCommand.Execute(spTransaction);
                        internalSession.CommitTrans(spTransaction);
                    }
                    catch (Exception e)
                    {
                        internalSession.RollbackTrans(spTransaction);
                        // Logs both ids before the exception is wrapped here and wrapped again by
                        // the outer catch.
                        logger.Error("Failed to mark for deletion the commmunity pages using page template id = {0} from community template id = {1}.", nPageTemplateID, nCommTemplID);
                        throw XPException.GetInstance(e); 
                    }
                }
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.RemovePageTemplate",
                    "nPageTemplateID", nPageTemplateID);
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }
        /// <summary>
        /// Ids above 0 must pass the gadget access check with mask 0x0003, while 0 or a negative id
        /// is stored without a check. The changed flag is raised only for a different value:
        /// setting 7 when 7 is already held leaves the flag as it was. The object is marked dirty
        /// either way.
        /// </summary>
        public virtual void SetFooterID(XPOID lFooterID)
        {
            try
            {
                if (lFooterID > 0)
                {
                    InternalSession internalSession = GetInternalSession();
                    int nUserID = internalSession.GetSessionInfo().GetCurrentUserID();
                    bool bAccess =
                        internalSession.GetSession().GetGadgets().IsObjectAccessible(lFooterID, nUserID, 0x0003);
                    if (false == bAccess)
                    {
                        ThrowException("User does not have select access on footer " + lFooterID, -2147205086);
                    }
                }

                if (m_nFooterID != lFooterID)
                {
                    m_nFooterIDChanged = (int)1;
                }
                m_nFooterID = lFooterID;
                SetDirty(true);
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.SetFooterID",
                    "lFooterID", lFooterID);
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }

        /// <summary>
        /// Applies the same rules as SetFooterID, to the header id and its changed flag.
        /// </summary>
        public virtual void SetHeaderID(XPOID lHeaderID)
        {
            try
            {
                if (lHeaderID > 0)		
                {
                    InternalSession internalSession = GetInternalSession();
                    int nUserID = internalSession.GetSessionInfo().GetCurrentUserID();
                    bool bAccess =
                        internalSession.GetSession().GetGadgets().IsObjectAccessible(lHeaderID, nUserID, 0x0003);
                    if (false == bAccess)
                    {
                        ThrowException("User does not have select access on header " + lHeaderID, -2147205086);
                    }
                }

                if (m_nHeaderID != lHeaderID)
                {
                    m_nHeaderIDChanged = (int)1;
                }
                m_nHeaderID = lHeaderID;
                SetDirty(true);
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.SetHeaderID",
                    "lHeaderID", lHeaderID);
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }

        /// <summary>
        /// Rewrites the position of each listed page template to its index in the array. For
        /// example, with [9, 4], page template 9 gets position 0 and page template 4 gets position
        /// 1.
        /// </summary>
        public virtual void UpdatePageTemplateOrder(XPOID[] vPageTemplateIDs)
        {
            try
            {
                int nCommTemplID = GetObjectID();
                lock (GetSynchronizeLock())
                {
                    XPOID[] vnPageTemplateIDs = vPageTemplateIDs;
                    // Duplicates are rejected before any transaction starts, so nothing is written
                    // for such a list.
                    if (Global.HasDuplicates(vnPageTemplateIDs))
                    {
                        ThrowException("Error: list of page templates must be unique. Duplicates were found.", -2147467259);
                    }
                    
                    IOKDBTransaction spTransaction = null;
                    try
                    {
                        // All updates share one transaction, so a failure on any id rolls back
                        // every position change. Ids not attached to this template are not checked
                        // here, and their update statements run like the rest.
                        spTransaction = GetInternalSession().BeginTrans();
                        for (int i = 0; i < vnPageTemplateIDs.Length; i++)
                        {
                            XPOID nPageTemplateID = vnPageTemplateIDs[i];

                            int nBindIndex = 0;
                            IOKDBCommand spCommand = GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("UPDATE_PAGE_TEMPLATE_ORDER"));
                            spCommand.SetInt(nBindIndex++, i);
                            spCommand.SetInt(nBindIndex++, nPageTemplateID);
                            spCommand.SetInt(nBindIndex++, nCommTemplID);
                            spCommand.Execute(spTransaction);
                        }
                        GetInternalSession().CommitTrans(spTransaction); 
                    }
                    catch (Exception e)
                    {
                        GetInternalSession().RollbackTrans(spTransaction);
                        throw XPException.GetInstance(e);
                    }
                }
                // This runs only after the commit succeeds, and after the lock is released.
                logger.Info("PTCommunityTemplate::UpdatePageTemplateOrder. Updated page templates order in community template {0}.", nCommTemplID);
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.UpdatePageTemplateOrder",
                    "vPageTemplateIDs", vPageTemplateIDs);
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }

        /// <summary>
        /// Writes the inherited fields first, then a PTCOMMUNITYTEMPLATE element holding references
        /// to the footer, the header and the attached page templates, in the order
        /// QueryPageTemplates returns them.
        /// </summary>
        public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    IPTMigrationElement vMigrationElement =
                        MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
                    bool bWithErrors = true;

                    // First export any inherited information
                    ExportBasic(vMigrationElement, pMigrationConfigBag);
                    vMigrationElement.BeginComplexElement("PTCOMMUNITYTEMPLATE", bWithErrors);
                    {
                        // The footer and header are written as references with the same 5, 43
                        // pair, even when the id is 0.
                        MigrationReference vFooter = new MigrationReference(5, 43, m_nFooterID);
                        MigrationHelpers.PXOBJECTREFERENCE_SAVE(vMigrationElement, "FOOTERID", vFooter);

                        MigrationReference vHeader = new MigrationReference(5, 43, m_nHeaderID);
                        MigrationHelpers.PXOBJECTREFERENCE_SAVE(vMigrationElement, "HEADERID", vHeader);

                        IPTCommunityTemplate pThis = this;
                        IPTQueryResult pQueryResult = pThis.QueryPageTemplates();
                        int nRowCount = pQueryResult.RowCount();
                        // The PAGETEMPLATES array is written only when there is at least one page
                        // template. For an element without it, Import leaves the existing list
                        // untouched.
                        if (nRowCount > 0)
                        {

                            MigrationReference[] pPageTemplateIDs = new MigrationReference[nRowCount];
                            for (int i = 0; i < nRowCount; i++)
                            {
                                int nPageTemplateID = pQueryResult.ItemAsInt(i, 1);
                                pPageTemplateIDs[i] =
                                    new MigrationReference(5, 56, nPageTemplateID);
                            }
                            MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(vMigrationElement, "PAGETEMPLATES", pPageTemplateIDs);
                        }
                    }
                    vMigrationElement.EndComplexElement("PTCOMMUNITYTEMPLATE");

                    return vMigrationElement;
                }
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.Export",
                    "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }
        /// <summary>
        /// Reads the element written by Export and applies it unless GetLockState returns 2. In
        /// that case the PTCOMMUNITYTEMPLATE element is opened and closed with nothing applied.
        /// </summary>
        public override void Import(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag)
        {
            try
            {
                XPAssert.AssertArgumentNotNull("Invalid migration element object passed in to Import", pMigrationElement);
                XPAssert.AssertArgumentNotNull("Invalid property bag object passed in to Import", pMigrationConfigBag);
                // Lock mutex
                lock (GetSynchronizeLock())
                {
                    IPTMigrationElement vMigrationElement = pMigrationElement;
                    bool bPeekingFirstElement = false;
                    // Import any inherited information
                    ImportBasic(vMigrationElement, pMigrationConfigBag);

                    vMigrationElement.BeginComplexElement("PTCOMMUNITYTEMPLATE", bPeekingFirstElement);
                    if (2 != GetLockState())
                    {
                        // Ids are assigned directly rather than through the setters, so no access
                        // check is made here. The changed flags still follow the same rule and are
                        // raised only when the imported id differs from the current one.
                        int nOrigFooterID = m_nFooterID;
                        int nOrigHeaderID = m_nHeaderID;
                        MigrationReference vFooter = MigrationHelpers.PXOBJECTREFERENCE_LOAD(vMigrationElement, "FOOTERID");
                        m_nFooterID = vFooter.GetObjectID();
                        if (nOrigFooterID != m_nFooterID)
                        {
                            m_nFooterIDChanged = (int)1;
                        }
                        MigrationReference vHeader = MigrationHelpers.PXOBJECTREFERENCE_LOAD(vMigrationElement, "HEADERID");
                        m_nHeaderID = vHeader.GetObjectID();
                        if (nOrigHeaderID != m_nHeaderID)
                        {
                            m_nHeaderIDChanged = (int)1;
                        }

                        // The current list is replaced: every attached page template is removed
                        // first, then each imported id is added in array order. Because
                        // AddPageTemplate appends, positions follow that order. A page template
                        // present in both lists ends with its community pages unmarked, since the
                        // add clears the mark the remove set.
                        if (vMigrationElement.ChildElementExists("PAGETEMPLATES"))
                        {
                            MigrationReference[] vPageTemplateIDs =
                                MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(vMigrationElement, "PAGETEMPLATES");
                            IPTCommunityTemplate pThis = this;
                            IPTQueryResult pQueryResult = pThis.QueryPageTemplates();
                            int nRowCount = pQueryResult.RowCount();
                            for (int i = 0; i < nRowCount; i++)
                            {
                                int nPageTemplateID = pQueryResult.ItemAsInt(i, 1);
                                pThis.RemovePageTemplate(nPageTemplateID);
                            }
                            int nTotal = vPageTemplateIDs.Length;
                            for (int i = 0; i < nTotal; i++)
                            {
                                int nPageTemplateID = vPageTemplateIDs[i].GetObjectID();
                                // References that resolve to id 0 are skipped.
                                if (0 != nPageTemplateID)
                                {
                                    pThis.AddPageTemplate(nPageTemplateID);
                                }
                            }
                        }
                    }
                    vMigrationElement.EndComplexElement("PTCOMMUNITYTEMPLATE");
                }
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.Import",
                    "pMigrationElement", pMigrationElement,
                    "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }


        /// <summary>
        /// Queues an immediate scheduler job for class 54 and this object's server context id. The
        /// job is scheduled through a session impersonating user 1.
        /// </summary>
        public virtual int ScheduleImmediateJob()
        {
            try
            {
                // The caller's id is read before impersonating, so the id passed to the scheduler
                // is the original user's and not user 1's.
                int nUserID = GetInternalSession().GetSessionInfo().GetCurrentUserID();
                // impersonate "admin"
                IPTSession pSession = (IPTSession)GetInternalSession().ImpersonateUser(1);
                InternalSession pInternalSession = ((PTSession)pSession).GetInternalSession();
                return PTScheduler.ScheduleImmediateJob(pInternalSession, 54, GetServerContext().GetObjectID(), nUserID);
            }
            catch (Exception vError)
            {
                string sErrorString = Global.DescribeFuncForError(vError,
                    "PTCommunityTemplate.ScheduleImmediateJob");
                logger.Warn(vError, sErrorString);
                throw XPException.GetInstance(sErrorString, vError);
            }
        }
        public virtual IXPPropertyBag PerformOperationEx(System.String bstrOperationUUID, IPTSession pSession)
        {
            // Always fails with the deprecation error.
            throw ThrowException("PerformOperationEx is deprecated", -2147205084);
        }
    }
}
