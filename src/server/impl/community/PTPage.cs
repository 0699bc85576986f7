/*
 * Keeps a portal page's own settings (position, page type, page template link, inheritance and
 * not-deletable flags) in memory, and manages the page's portlet rows directly in the database
 * through named queries from CommPkgSQL. The in-memory fields are filled by the constructor, by
 * Serialize when loading or by Import, and they are written back through Serialize when storing.
 * Setters mark the object dirty so the base object knows to persist it. Portlet methods such as
 * AddPortlet, AssignPortlets and Import open and commit their own transactions, while the static
 * helpers take a caller's transaction so they can be combined into larger delete or copy
 * operations. Every public instance method wraps any failure by describing the call with its
 * arguments, logging a warning and rethrowing an XPException, so nested calls may wrap an error
 * more than once.
 */
using System;

using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;

using com.dalrilia.openfoundation.util;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.portlet;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.properties;

namespace com.dalrilia.server.impl.community
{
    /// <summary>
    /// Page object built on PTBaseObject; instance state is guarded by the lock from
    /// GetSynchronizeLock(), which every instance method except GetClassID,
    /// SetDefaultsFromPageTemplate and AssignPortlets(int, int) takes before touching fields or the
    /// database.
    /// </summary>
    public class PTPage: PTBaseObject, IPTPage
    {
        /// <summary>
        /// One shared logger for all pages, used for warnings on failure, info on row counts and
        /// the performance timing in QueryPortletContent.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTPage));
        

        /// <summary>
        /// Topic position of the page; -1 is the value set by the constructor and the default when
        /// the property bag has no TOPICPOS entry.
        /// </summary>
        private int m_nTopicPos;
        /// <summary>
        /// Page type code; 1 is both the constructor value and the load default, and
        /// SetDefaultsFromPageTemplate can replace it with the template's type.
        /// </summary>
        private int m_nPageType;
        /// <summary>
        /// ID of the linked page template; 0 means none, and in that case no template portlets are
        /// merged into queries and SetPageTemplateID skips its access check.
        /// </summary>
        private int m_nPageTemplateID;
        /// <summary>
        /// When true and a non-zero template ID is set, the portlet queries also include the
        /// template's portlets alongside the page's own.
        /// </summary>
        private bool m_bInheritPageTemplate;
        /// <summary>
        /// Stored flag that the page may not be deleted; IsPageNotDeletable reads the same setting
        /// from the database rather than from this field.
        /// </summary>
        private bool m_bNotDeletable;

        /// <summary>
        /// Toggled each time SetInheritPageTemplate actually turns inheritance off, and saved by
        /// Serialize under CHANGEDINHERITPAGETEMP.
        /// </summary>
        private bool m_bChangedInheritPageTemplate;
        /**
        * objType should always be PTPAGE
        */
        public PTPage(IInternalManagedObjectServerContext serverContext, InternalSession session) : base(serverContext, session)
        {
            // Set default settings
            SetName("New Page");
            // The description starts as an empty string and the new page is marked dirty at once,
            // so it is treated as needing to be saved even before any setter runs.
            SetDescription("");
            SetDirty(true);

            // These starting values line up with the load defaults in Serialize, except the
            // inheritance flag, which starts true here but loads as false from a bag that lacks
            // INHERITPAGETEMP.
            m_nTopicPos = -1;
            m_nPageType = 1;
            m_nPageTemplateID = 0;
            m_bInheritPageTemplate = true;
            m_bNotDeletable = false;
            m_bChangedInheritPageTemplate = false;
        }

        

        /// <summary>
        /// Stores or loads the page fields after the base class has handled its own; booleans are
        /// written as 1 or 0 and read back as true for any non-zero value.
        /// </summary>
        public override void Serialize(IXPPropertyBag spBag, bool bStoring)
        {
            base.Serialize(spBag, bStoring);

            // The store branch writes six keys; the load branch reads five of them, each with a
            // default that applies when the key is absent.
            if (bStoring)
            {
                PTBasePersist.PXINT_SAVE(spBag, "TOPICPOS", m_nTopicPos);
                PTBasePersist.PXINT_SAVE(spBag, "PAGETYPE", m_nPageType);
                PTBasePersist.PXINT_SAVE(spBag, "PAGETEMPLATEID", m_nPageTemplateID);
                PTBasePersist.PXINT_SAVE(spBag, "INHERITPAGETEMP", m_bInheritPageTemplate ? 1 : 0);
                PTBasePersist.PXINT_SAVE(spBag, "CHANGEDINHERITPAGETEMP", m_bChangedInheritPageTemplate ? 1 : 0);
                PTBasePersist.PXINT_SAVE(spBag, "NOTDELETABLE", m_bNotDeletable ? 1 : 0);
            }
            else
            {
                m_nTopicPos = PTBasePersist.PXINT_LOAD(spBag, "TOPICPOS", -1);
                m_nPageType = PTBasePersist.PXINT_LOAD(spBag, "PAGETYPE", 1);
                m_nPageTemplateID = PTBasePersist.PXINT_LOAD(spBag, "PAGETEMPLATEID", 0);
                // A stored 0 or a missing key both give false; for example a stored 1 gives true.
                m_bInheritPageTemplate = (0 != (PTBasePersist.PXINT_LOAD(spBag, "INHERITPAGETEMP", 0)));
                m_bNotDeletable = (0 != (PTBasePersist.PXINT_LOAD(spBag, "NOTDELETABLE", 0)));
            }
        }

        
        /**
        * Inherited from IPTServerControl.
        * PTPageAndTemplatesServerControl
        */
        public override int GetClassID()
        {
            // Returns a fixed class ID; the try/catch only follows the same error-wrapping pattern
            // as the other members.
            try
            {
                return 514;
            }
            catch (Exception ex)
            {
                string strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.GetClassID");
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTPage.
        * PTPageAndTemplatesServerControl
        */
        public virtual int GetTopicPos()
        {
            string strErrorDescription;
            try
            {
                // Reads under the instance lock so a concurrent setter or Serialize load is not
                // observed halfway through.
                lock (GetSynchronizeLock())
                {
                    return m_nTopicPos;
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.GetTopicPos");
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTPage.
        * Parameter "pbstrPageType" defined as BSTR* in the IDL file, type has been changed to int.
        * PTPageAndTemplatesServerControl
        */
        public virtual void SetPageType(int nPageType)
        {
            string strErrorDescription;
            try
            {
                // The page type is accepted as given with no range check, and the object is marked
                // dirty even when the value does not change.
                lock (GetSynchronizeLock())
                {
                    m_nPageType = nPageType;
                    SetDirty(true);
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.SetPageType", "nPageType", nPageType);
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTPage.
        * Parameter "pnPageType" defined as UINT* in the IDL file, type has been changed to int.
        * PTPageAndTemplatesServerControl
        */
        public virtual int GetPageType()
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_nPageType;
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.GetPageType");
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTPage.
        * PTPageAndTemplatesServerControl
        */
        public virtual void SetPageTemplateID(int nPageTemplateID) 
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // A template ID of 0 unlinks the template and needs no permission check.
                    if (0 != nPageTemplateID)
                    {
                        //
                        // Fail if the user doesn't have access to the new page template.
                        //
                        PTPageTemplateManager objMan = new PTPageTemplateManager(GetInternalSession());
                        int nAccess = objMan.CheckUserAccessToSingleObject(GetInternalSession(), nPageTemplateID);
                        // CheckUserAccessToSingleObject returns an access level; anything below 1
                        // means the current user has no access, so the call fails before the field
                        // is changed and the old template ID is kept.
                        if (nAccess < 1)
                            throw ThrowException("You do not have permission to select the page template.", unchecked((int)0x80044022)); //$NON-NLS-1$
                    }
        
                    // Assigning the ID does not load the template's defaults; callers use
                    // SetDefaultsFromPageTemplate for that.
                    m_nPageTemplateID = nPageTemplateID;
                    SetDirty(true);
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.SetPageTemplateID", "nPageTemplateID", nPageTemplateID);
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTPage.
        * PTPageAndTemplatesServerControl
        */
        public virtual int GetPageTemplateID() 
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_nPageTemplateID;
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.GetPageTemplateID");
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTPage.
        * PTPageAndTemplatesServerControl
        */
        public virtual void SetDefaultsFromPageTemplate(int nPageTemplateID) 
        {
            // Copies the name, primary language, localization flag, localized names and page type
            // from the given template onto this page; with an ID of 0 nothing changes. It has no
            // lock or error wrapping of its own, so failures come from the called setters or the
            // manager's Open.
            if (0 != nPageTemplateID)
            {
                PTPageTemplateManager objMan = new PTPageTemplateManager(GetInternalSession());
                IPTPageTemplate spPageTemplate = (IPTPageTemplate)objMan.Open(nPageTemplateID, false);
                SetName(spPageTemplate.GetDefaultPageName());
                SetPrimaryLang(spPageTemplate.GetDefaultPagePrimaryLang());
                SetIsLocalized(spPageTemplate.GetIsDefaultPageLocalized());
                SetLocalizedNames((object[][])spPageTemplate.GetLocalizedDefaultPageNames());

                SetPageType(spPageTemplate.GetPageType());
            }
        }

        /**
        * Inherited from IPTPage.
        * PTPageAndTemplatesServerControl
        */
        public virtual void SetNotDeletable(bool bIsNotDeletable) 
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Only a real change marks the page dirty, so setting the same value twice
                    // does not force a save.
                    if (m_bNotDeletable != bIsNotDeletable)
                    {
                        m_bNotDeletable = bIsNotDeletable;
                        SetDirty(true);
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.SetNotDeletable", "bIsNotDeletable", bIsNotDeletable);
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTPage.
        * PTPageAndTemplatesServerControl
        */
        public virtual bool GetNotDeletable() 
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_bNotDeletable;
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.GetNotDeletable");
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTPage.
        * PTPageAndTemplatesServerControl
        */
        public virtual void SetInheritPageTemplate(bool bInheritPageTemplate) 
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // The change is applied only when GetLockState() returns 2 and the requested
                    // value differs from the current one; otherwise the call returns quietly.
                    if (2 == GetLockState() && m_bInheritPageTemplate != bInheritPageTemplate)
                    {
                        // Inside that guard only a change from true to false is applied, so once
                        // inheritance is off this method does not turn it back on.
                        if (m_bInheritPageTemplate)
                        {
                            m_bInheritPageTemplate = bInheritPageTemplate;
                            // Flipped rather than set, so it records whether the number of applied
                            // changes is odd.
                            m_bChangedInheritPageTemplate = !m_bChangedInheritPageTemplate;

                            SetDirty(true);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.SetInheritPageTemplate", "bInheritPageTemplate", bInheritPageTemplate);
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTPage.
        * PTPageAndTemplatesServerControl
        */
        public virtual bool GetInheritPageTemplate() 
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    return m_bInheritPageTemplate;
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.GetInheritPageTemplate");
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
         * Returns the correct PageContainer object class ID based on whether
         * it is an admin page (to be used for Admin MyPortal) or an ordinary page (to
         * be used for regular MyPortal).
         *
         * @return 512:PageContainer.  Or, if nAdminFolderID is less than 0, 518:AdminPageContainer.
         *
         * @param	int nAdminFolderID	The value of the ADMINFOLDERID column in the Pages table for the page.
         */
        public static int GetPageContainerClassID(int _nAdminFolderID) 
        {
            // Any negative admin folder ID gives 518 and zero or a positive ID gives 512; for
            // example -5 yields 518 and 0 yields 512.
            if (0 > _nAdminFolderID) 
                return 518;
            else 
                return 512;
        }

        /**
        * Inherited from IPTCommunityPage.
        * PTPageAndTemplatesServerControl
        */
        public virtual void AddPortlet(int nPortletID, int nColumnID) 
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // The portlet is opened first so a missing ID can be reported before any
                    // access check or database write.
                    IPTGadget spGadget = (IPTGadget)(GetInternalSession().GetSession().GetGadgets().Open(nPortletID, false));
                    if (null == spGadget)
                    {
                        ThrowException("Invalid request.  Portlet" + nPortletID + " does not exist in the Dalrilia system.", unchecked((int)0x80070057));
                    }

                    // Access is checked separately from existence; a level below the SELECT level
                    // refuses the add.
                    PTGadgetManager objGadgetManager = new PTGadgetManager(GetInternalSession());
                    int nAccess = objGadgetManager.CheckUserAccessToSingleObject(GetInternalSession(), nPortletID);
                    if (nAccess < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT)
                        ThrowException("PTCommunityPage.AddPortlet: cannot add Portlet " + nPortletID + " because this user does not have select access to the Portlet.", unchecked((int)0x80070005)); //$NON-NLS-1$

                    // The transaction is declared outside the try so the catch can roll it back;
                    // any failure after BeginTrans rolls back and is rewrapped as an XPException.
                    IOKDBTransaction objTransContext = null;
                    try
                    {
                        objTransContext = GetInternalSession().BeginTrans();

                        // Finds the highest topic position already used by this page in the target
                        // column, inside the same transaction that does the insert.
                        IOKDBCursor spCursor = GetInternalSession().CreateCursor((String)CommPkgSQL.GetQuery("PAGESQL_QUERY_MAX_GADGET_TOPIC_POS")); //$NON-NLS-1$
                        spCursor.SetInt(0, GetObjectID());
                        spCursor.SetInt(1, nColumnID);
                        IOKDBResultSet spResultSet = spCursor.Open(objTransContext, 1);
                        // if gadget(s) exist in this column, use the max topic pos + 1; otherwise use 0
                        int nTopicPos = -1;
                        // An empty result or a NULL maximum leaves the position at -1, so the
                        // insert below uses 0; if the column already holds positions 0 to 3, the
                        // maximum is 3 and the new portlet goes to 4.
                        if (!spResultSet.IsEmpty())
                        {
                            Object obj = spResultSet.GetRow(0).GetColumn(0);
                            if (null != obj)
                            {
                                nTopicPos = XPConvert.ToInteger(obj);
                            }
                        }

                        // Starts at 1 so the catch below can tell a failure thrown by Execute
                        // itself (count still 1) from a failure raised after a wrong row count
                        // (count not 1).
                        int nAffectedItemsCount = 1;
                        try
                        {
                            int i = 0;
                            IOKDBCommand spCommand = GetInternalSession().CreateCommand((String)CommPkgSQL.GetQuery("PAGESQL_INSERT_GADGET")); //$NON-NLS-1$
                            // Parameters are bound in the order the insert query expects: topic
                            // position, column, portlet ID, then page ID.
                            spCommand.SetInt(i++, 1 + nTopicPos);
                            spCommand.SetInt(i++, nColumnID);
                            spCommand.SetInt(i++, nPortletID);
                            spCommand.SetInt(i++, GetObjectID());
                            // Exactly one inserted row is the only accepted result.
                            nAffectedItemsCount = spCommand.Execute(objTransContext);
                            if (nAffectedItemsCount != 1)
                            {
                                ThrowException("PTBasePage.AddPortlet: Error executing SQL command.", unchecked((int)0x80044104)); //$NON-NLS-1$
                            }
                        }
                        catch (XPException ex2)
                        {
                            // When Execute throws before returning, the count is still 1 and the
                            // failure is reported as the page already holding this portlet, using
                            // the portlet's display name; a failure that comes with some other
                            // count is rethrown unchanged.
                            if (nAffectedItemsCount == 1)
                            {
                                string strMsg = ((IPTLocalizable)spGadget).GetName();
                                ThrowException("Invalid request.  Already subscribed to Portlet " + strMsg + ".", unchecked((int)0x80044630)); //$NON-NLS-1$ //$NON-NLS-2$
                            }
                            else
                            {
                                throw ex2;
                            }
                        }

                        // Committing here makes the position lookup and the insert take effect
                        // together.
                        GetInternalSession().CommitTrans(objTransContext);
                    }
                    catch (Exception ex)
                    {
                        // Rolls back on any exception, including the already-subscribed case
                        // raised above, so a failed add leaves no partial row.
                        GetInternalSession().RollbackTrans(objTransContext);
                        throw XPException.GetInstance(ex);
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.AddPortlet", "nPortletID", nPortletID, "nColumnID", nColumnID);
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTCommunityPage.
        * PTPageAndTemplatesServerControl
        */
        public virtual void RemovePortlet(int nPortletID) 
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    int i = 0;	// index for params
                    // Deletes the row for this portlet on this page; it runs without a
                    // transaction, so the delete stands on its own.
                    IOKDBCommand spCommand = GetInternalSession().CreateCommand((String)CommPkgSQL.GetQuery("PAGESQL_REMOVE_SINGLE_GADGET")); //$NON-NLS-1$
                    spCommand.SetInt(i++, nPortletID);
                    spCommand.SetInt(i++, GetObjectID());
                    int nAffectedItemsCount = spCommand.Execute();
                    // Exactly one deleted row is expected; zero (the portlet was not on the page)
                    // or more than one is logged as an error and raised as a failure.
                    if (nAffectedItemsCount != 1)
                    {
                        logger.Error("Attempting to remove portlet " + nPortletID + //$NON-NLS-1$
                            " from page " + GetObjectID() + //$NON-NLS-1$
                            ".  Expected 1 affected item, but was " + nAffectedItemsCount); //$NON-NLS-1$
                        throw PTBase.ThrowExceptionStatic("Error executing SQL command.", unchecked((int)0x80044104)); //$NON-NLS-1$
                    }
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.RemovePortlet", "nPortletID", nPortletID);
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTCommunityPage.
        * PTPageAndTemplatesServerControl
        */
        public virtual IPTQueryResult QueryPortlets() 
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    int i = 0; // index for params

                    string stringQuery;
                    // With inheritance on and a template set, the query covers both the page's and
                    // the template's portlets and needs the page and user parameters twice;
                    // otherwise it covers only the page's own portlets and needs them once.
                    if ((true == m_bInheritPageTemplate) && (0 != m_nPageTemplateID))
                    {
                        stringQuery = ((String)CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGETS")); //$NON-NLS-1$
                    }
                    else
                    {
                        stringQuery = ((String)CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_GADGETS")); //$NON-NLS-1$
                    }
                    IOKDBCursor spCursor = GetInternalSession().CreateCursor(stringQuery);
                    spCursor.SetInt(i++, GetObjectID());
                    spCursor.SetInt(i++, GetSession().GetSessionInfo().GetCurrentUserID());
                    // This condition must stay the same as the one that picked the query above, or
                    // the number of bound parameters will not match the SQL.
                    if ((true == m_bInheritPageTemplate) && (0 != m_nPageTemplateID))
                    {
                        spCursor.SetInt(i++, GetObjectID());
                        spCursor.SetInt(i++, GetSession().GetSessionInfo().GetCurrentUserID());
                    }
                    // Opens the cursor with -1 rather than the 1 used for single-row lookups
                    // elsewhere in this class.
                    IOKDBResultSet spResultSet = spCursor.Open(-1);

                    // Reshapes the result set into the array layout that PTLocalizedStrings and
                    // PTQueryResult take.
                    object[][] rgVals = Global.InvertToPortalResultSet(spResultSet);

                    // Property IDs are matched to the result columns by position, so their order
                    // must follow the column order of both page gadget queries.
                    int[] rgPropIDs = {
                        1,
                        67108864,
                        16777216,
                        16,
                        32,
                        8,
                        2048,
                        262144,
                        524288,
                        4194304,
                        8388608,
                        1073741824
                        };


                    PTLocalizedStrings.LocalizeColumnInArray(rgVals, 43, 0, 5, 3, 4, GetInternalSession());	// last two positional argument are the column index for name and description
                    // The second argument repeats one of the property IDs from the list above, and
                    // the value array is passed with the last argument set to true.
                    PTQueryResult objResult = new PTQueryResult(rgPropIDs, 67108864, rgVals, true);
                    return objResult;
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.QueryPortlets");
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTCommunityPage.
        * PTPageAndTemplatesServerControl, PTMPPageAndAccessLayer
        */
        public virtual IPTMyPortalGadgetContent QueryPortletContent(int nPageContainerClassID,
                                                                    int nPageContainerObjectID,
                                                                    Object objAppDataStateObject,
                                                                    string strUserInterfaceID,
                                                                    int nMode,
                                                                    bool bReturnAllPortlets)
        {
            // Performance timing starts before the lock is taken and ends in the finally block, so
            // time spent waiting for the lock and failed calls are both measured.
            long lPerformanceBegin = logger.PerformanceBegin();
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Stays null for the page whose object ID is 51, which skips the standard
                    // portlet query; the content object is still built and returned for that page.
                    IPTQueryResult spGadgetsResult = null;

                    //
                    // Query for the "standard" set of portlets.
                    //
                    if (51 != GetObjectID())
                    {
                        spGadgetsResult = QueryPortletContentHelper(strUserInterfaceID, bReturnAllPortlets);
                    }

                    // The result is built from this page's ID, the caller's container class and
                    // object IDs, the portlet result and the UI ID and mode passed in, with the
                    // fixed false argument in fifth place.
                    PTMyPortalGadgetContent objPortletContent = new PTMyPortalGadgetContent();
                    objPortletContent.Init(GetInternalSession(),
                        GetObjectID(),
                        nPageContainerClassID,
                        nPageContainerObjectID,
                        false,
                        spGadgetsResult,
                        objAppDataStateObject,
                        strUserInterfaceID,
                        nMode);

                    return objPortletContent;
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.QueryPortletContent", "objAppDataStateObject", objAppDataStateObject, "strUserInterfaceID", strUserInterfaceID,
                    "nMode", nMode, "bReturnAllPortlets", bReturnAllPortlets);
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
            finally
            {
                // Runs on success and on failure, pairing with the PerformanceBegin call above.
                logger.PerformanceEnd("QueryPortletContentPerf", lPerformanceBegin); //$NON-NLS-1$
            }
        }

        /**
        * Inherited from IPTCommunityPage.
        * PTPageAndTemplatesServerControl.
        */
        public virtual void AssignPortlets(int[] arrPortletIDs, int nColumn) 
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Duplicate IDs are refused up front because each ID's index in the array
                    // becomes its topic position.
                    if (Global.HasDuplicates(arrPortletIDs))
                    {
                        ThrowException("Error: list of portlets must be unique.  Duplicates were found.", unchecked((int)0x80004005));
                    }

                    IOKDBTransaction  objTransContext = null;
                    try
                    {
                        // All clearing, inserting and repositioning below share this transaction,
                        // so the column is either fully reassigned or left as it was.
                        objTransContext = GetInternalSession().BeginTrans();
                        int i;
                        int j;

                        PTGadgetManager objGadgetManager = new PTGadgetManager(GetInternalSession());
                        // Access levels are remembered by array index so the second loop can
                        // decide, without asking again, whether to insert a portlet or only move
                        // it.
                        int[] rgAccess = new int[arrPortletIDs.Length];

                        XPStringBuilder sbNoAccessPortletIDs = new XPStringBuilder();

                        //
                        // First make note of which portlets we don't have 'SELECT' access to.
                        //
                        for (i = 0; i < arrPortletIDs.Length; i++)
                        {
                            int nPortletID = arrPortletIDs[i];

                            int nAccess = objGadgetManager.CheckUserAccessToSingleObject(GetInternalSession(), nPortletID);
                            rgAccess[i] = nAccess;

                            if (nAccess < PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT)
                            {
                                if (sbNoAccessPortletIDs.GetLength() < 1)
                                    sbNoAccessPortletIDs.Append(nPortletID);
                                else
                                    sbNoAccessPortletIDs.Append(", ").Append(nPortletID);
                            }
                        }

                        //
                        // Next make note of which portlets are already on the page but that we don't
                        // have access on.
                        //
                        j = 0;
                        // Adds portlets already in this column that the current user cannot
                        // access, so the clear step keeps them rather than removing portlets the
                        // user cannot put back.
                        IOKDBCursor spCursor = GetInternalSession().CreateCursor((String)CommPkgSQL.GetQuery("PAGESQL_FIND_PORTLETS_NOACCESS")); //$NON-NLS-1$
                        spCursor.SetInt(j++, GetObjectID());
                        spCursor.SetInt(j++, nColumn);
                        spCursor.SetInt(j++, GetInternalSession().GetSessionInfo().GetCurrentUserID());
                        IOKDBResultSet spResultSet = spCursor.Open(-1);
                        // The IDs are collected as comma-separated text, which ClearPortletTopics
                        // wraps into a NOT IN clause.
                        for (i = 0; i < spResultSet.GetNumRows(); i++)
                        {
                            int nPortletID = spResultSet.GetRow(i).GetInt(0);
                            if (sbNoAccessPortletIDs.GetLength() < 1)
                                sbNoAccessPortletIDs.Append(nPortletID);
                            else
                                sbNoAccessPortletIDs.Append(", ").Append(nPortletID);
                        }

                        //
                        // Clear portlets on the column, but skip the portlets we don't have access to.
                        //
                        ClearPortletTopics(GetObjectID(), nColumn, GetInternalSession(), objTransContext, sbNoAccessPortletIDs);

                        // The column is cleared before this loop except for the inaccessible
                        // portlets, which remain and are only given new positions below.
                        for (i = 0; i < arrPortletIDs.Length; i++)
                        {
                            // Add the portlet if we have a record of SELECT/access for the portlet.
                            int nPortletID = arrPortletIDs[i];

                            // Accessible portlets are inserted fresh; for example with [7, 9, 12]
                            // where 9 is not accessible, 7 is inserted at position 0, 9 keeps its
                            // row and moves to position 1, and 12 is inserted at position 2.
                            if (rgAccess[i] >= PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT)
                            {
                                j = 0;
                                IOKDBCommand spCommand = GetInternalSession().CreateCommand((String)CommPkgSQL.GetQuery("PAGESQL_INSERT_GADGET")); //$NON-NLS-1$
                                // The array index is the topic position, so the caller's order
                                // becomes the display order in the column.
                                spCommand.SetInt(j++, i);
                                spCommand.SetInt(j++, nColumn);
                                spCommand.SetInt(j++, nPortletID);
                                spCommand.SetInt(j++, GetObjectID());
                                spCommand.Execute(objTransContext);
                            }
                            else
                            {
                                if (logger.IsInfoEnabled())
                                    logger.Info("PTBasePage.AssignPortlets: skipping Portlet " + //$NON-NLS-1$
                                        "{0} because this user does not have select access to the Portlet.", nPortletID); //$NON-NLS-1$

                                // Update the topicpos of the portlet to the appropriate #.  Almost as good
                                // as adding the portlet to the topic list like user was expecting :-)
                                j = 0;
                                // Moves an inaccessible portlet's existing row to this position;
                                // if that portlet was not in the column at all, the update may
                                // touch no rows, and its return value is not checked.
                                IOKDBCommand spCommand = GetInternalSession().CreateCommand((String)CommPkgSQL.GetQuery("PAGESQL_UPDATE_GADGET_TOPICPOS")); //$NON-NLS-1$
                                spCommand.SetInt(j++, i);
                                spCommand.SetInt(j++, nColumn);
                                spCommand.SetInt(j++, nPortletID);
                                spCommand.SetInt(j++, GetObjectID());
                                spCommand.Execute(objTransContext);
                            }
                        }
                        // Commit happens only after every insert and update has run; any exception
                        // in the block rolls everything back.
                        GetInternalSession().CommitTrans(objTransContext);
                    }
                    catch (Exception ex)
                    {
                        GetInternalSession().RollbackTrans(objTransContext);
                        throw XPException.GetInstance(ex);
                    }
                    // The count logged is the length of the input array, which includes
                    // inaccessible portlets that were only repositioned.
                    logger.Info("PTBasePage.AddPortlets.  Added {0} portlet topics for page {1} column {2}", arrPortletIDs.Length, GetObjectID(), nColumn);
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.AssignPortlets", "arrPortletIDs", arrPortletIDs, "nColumn", nColumn);
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTCommunityPage.
        * PTPageAndTemplatesServerControl.
        */
        public virtual void AssignPortlets(int nPortletID, int nColumn) 
        {
            try
            {
                // Wraps a single portlet in a one-element array, so assigning one portlet clears
                // the column of all other accessible portlets.
                int[] rgPortletIDs = {nPortletID};
                AssignPortlets(rgPortletIDs, nColumn);
            }
            catch (Exception ex)
            {
                string strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.AssignPortlets", "nPortletID", nPortletID, "nColumn", nColumn);
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTMigratable.
        */
        public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
        {
            string strErrorDescription;
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Writes the base object data first, then a PTPAGE element, in the same order
                    // that Import reads them back.
                    IPTMigrationElement pMigrationElement = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
                    bool isBeginElement = true;

                    ExportBasic(pMigrationElement, pMigrationConfigBag);

                    pMigrationElement.BeginComplexElement("PTPAGE", isBeginElement);

                    // Page type export is handled by PageUtils, paired with
                    // PageUtils.ImportPageType in Import.
                    PageUtils.ExportPageType(pMigrationElement, m_nPageType);

                    // page template reference and inherition info
                    MigrationReference objReference = new MigrationReference(33, 56, m_nPageTemplateID);
                    // The template is written as a typed object reference rather than a bare ID,
                    // so it can be resolved again when imported; Import reads this reference's
                    // object ID back into the template field.
                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(pMigrationElement, "PAGETEMPLATEID", objReference);
                    MigrationHelpers.PXINT_SAVE(pMigrationElement, "INHERITPAGETEMPLATE", m_bInheritPageTemplate ? 1 : 0);
                    MigrationHelpers.PXINT_SAVE(pMigrationElement, "NOTDELETABLE", m_bNotDeletable ? 1 : 0);

                    // Uses the page-only gadget query, so template portlets are not included even
                    // when the page inherits its template.
                    IOKDBCursor spCursor = GetInternalSession().CreateCursor((String)CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_GADGETS")); //$NON-NLS-1$
                    spCursor.SetInt(0, GetObjectID());
                    spCursor.SetInt(1, GetSession().GetSessionInfo().GetCurrentUserID());
                    IOKDBResultSet spResultSet = spCursor.Open(-1);

                    // export porlets under this page
                    if (!spResultSet.IsEmpty())
                    {
                        pMigrationElement.BeginComplexElement("PORTLETS", isBeginElement);
                        int nRowCount = spResultSet.GetNumRows();

                        // Portlet references and column IDs are kept in two parallel arrays
                        // indexed by row, and Import pairs them back by the same index.
                        MigrationReference[] pPageContentsPortletIDs = new MigrationReference[nRowCount];
                        object[] vPageContentsColumnIDs = new object[nRowCount];
                        int i = 0;
                        for (i = 0; i < nRowCount; i++)
                        {
                            int nPortletID = spResultSet.GetRow(i).GetInt("GadgetID");
                            MigrationReference spRef = new MigrationReference(5, 43, nPortletID);
                            pPageContentsPortletIDs[i] = spRef;

                            // Column values are read by column name, so the query must return a
                            // ColumnID column as well as GadgetID.
                            vPageContentsColumnIDs[i] = spResultSet.GetRow(i).GetInt("ColumnID");
                        }

                        // With no rows, the PORTLETS element is left out entirely; Import checks
                        // for its presence before reading these arrays.
                        MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(pMigrationElement, "PORTLETIDS", pPageContentsPortletIDs);
                        String[] rgsPropNames = { "COLUMN" };
                        MigrationHelpers.PXARRAY1D_SAVE(pMigrationElement, "PORTLETPROPERTIES", "PORTLETPROPERTY", rgsPropNames, vPageContentsColumnIDs);

                        pMigrationElement.EndComplexElement("PORTLETS");
                    }

                    // Closes the PTPAGE element opened above; the begin and end calls must stay
                    // balanced.
                    pMigrationElement.EndComplexElement("PTPAGE");

                    return pMigrationElement;
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.Export", "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }

        /**
        * Inherited from IPTMigratable.
        */
        public override void Import(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag)
        {
            string strErrorDescription;
            try
            {
                // Both arguments are checked before the lock is taken or any data is read.
                XPAssert.AssertArgumentNotNull("Invalid migration element object passed in to Import", pMigrationElement); //$NON-NLS-1$
                XPAssert.AssertArgumentNotNull("Invalid property bag object passed in to Import", pMigrationConfigBag); //$NON-NLS-1$

                lock (GetSynchronizeLock())
                {
                    bool isBeginElement = false;
                    ImportBasic(pMigrationElement, pMigrationConfigBag);

                    // Passes false to BeginComplexElement where Export passes true, and then reads
                    // the fields in the order Export wrote them.
                    pMigrationElement.BeginComplexElement("PTPAGE", isBeginElement);

                    // Fields are assigned directly instead of through the setters, so no template
                    // access check runs and the dirty flag is not set here.
                    m_nPageType = PageUtils.ImportPageType(pMigrationElement);

                    MigrationReference spRef = MigrationHelpers.PXOBJECTREFERENCE_LOAD(pMigrationElement, "PAGETEMPLATEID"); //$NON-NLS-1$
                    // A reference that does not resolve to a template gives ID 0, leaving the page
                    // with no template.
                    m_nPageTemplateID = spRef.GetObjectID();

                    // The current field values act as defaults, so an element without these
                    // entries leaves the flags unchanged.
                    m_bInheritPageTemplate = (0 != MigrationHelpers.PXINT_LOAD(pMigrationElement, "INHERITPAGETEMPLATE", m_bInheritPageTemplate ? 1 : 0)); //$NON-NLS-1$
                    m_bNotDeletable = (0 != MigrationHelpers.PXINT_LOAD(pMigrationElement, "NOTDELETABLE", m_bNotDeletable ? 1 : 0));//$NON-NLS-1$

                    // Removes all portlet rows for the page before restoring any, so importing
                    // does not add to an existing set; this delete runs outside any transaction.
                    IOKDBCommand spCommand = GetInternalSession().CreateCommand((String)CommPkgSQL.GetQuery("PAGESQL_DELETE_GADGETS_BY_PAGE")); //$NON-NLS-1$
                    spCommand.SetInt(0, GetObjectID());
                    spCommand.Execute();

                    // Portlets are restored only when GetLockState() is not 2; in that case the
                    // page is left with no portlet rows after the delete above.
                    if (2 != GetLockState())
                    {
                        if (pMigrationElement.ChildElementExists("PORTLETS"))
                        {
                            // The portlet references and column values are read as parallel
                            // arrays; the loop runs over the reference count and reads the column
                            // array at the same index.
                            MigrationReference[] PageContentsPortletIDs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(pMigrationElement, "PORTLETIDS");
                            String[] rgsPropNames = { "COLUMN" };
                            object[] PageContentsColumnIDs = MigrationHelpers.PXARRAY1D_LOAD(pMigrationElement, "PORTLETPROPERTIES", "PORTLETPROPERTY", rgsPropNames);
                            int nRefCount = PageContentsPortletIDs.Length;
                            int i;
                            for (i = 0; i < nRefCount; i++)
                            {
                                int nPortletID = PageContentsPortletIDs[i].GetObjectID();
                                // References that resolved to object ID 0 are skipped, so portlets
                                // that could not be matched are not added.
                                if (0 != nPortletID)
                                {
                                    // Each portlet goes through AddPortlet, which repeats the
                                    // existence and access checks and places it after the column's
                                    // current maximum position, each in its own transaction.
                                    int nColumnID = XPConvert.ToInteger(PageContentsColumnIDs[i]);
                                    AddPortlet(nPortletID, nColumnID);
                                }
                            }
                        }
                    }

                    pMigrationElement.EndComplexElement("PTPAGE");
                }
            }
            catch (Exception ex)
            {
                strErrorDescription = Global.DescribeFuncForError(ex, "PTPage.Import", "pMigrationElement", pMigrationElement, "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(ex, strErrorDescription);
                throw XPException.GetInstance(strErrorDescription, ex);
            }
        }
        

        /// <summary>
        /// Deletes portlet rows from one column of a page inside the caller's transaction, leaving
        /// out any IDs listed in the builder.
        /// </summary>
        private static void ClearPortletTopics(int nPageID, int nPortletColumn,
            InternalSession IS, IOKDBTransaction objTransContext, XPStringBuilder sbIDsNotToBeCleared)
        {
            int i = 0;

            // An empty builder adds no clause, so every portlet in the column is removed; a
            // builder holding 9, 14 becomes AND GADGETID NOT IN (9, 14). The builder passed in is
            // changed in place.
            if (sbIDsNotToBeCleared.GetLength() > 0) 
            {
                sbIDsNotToBeCleared.Insert(0, "AND GADGETID NOT IN (");//$NON-NLS-1$
                sbIDsNotToBeCleared.Append(")");//$NON-NLS-1$
            }                

            // The clause is spliced into the query text as a token replacement rather than bound
            // as a parameter, so the builder must hold only the numeric IDs appended by
            // AssignPortlets.
            string strQuery = Global.ReplaceTokens(CommPkgSQL.GetQuery("PAGESQL_DEL_GADGETS_FROM_COLUMN"), sbIDsNotToBeCleared.ToString());
            IOKDBCommand spCommand = IS.CreateCommand(strQuery);
            spCommand.SetInt(i++, nPageID);
            spCommand.SetInt(i++, nPortletColumn);

            // Page and column are bound in that order; the returned row count is only logged.
            int nNumRows = spCommand.Execute(objTransContext);

            logger.Info("PTBasePage.ClearPortletTopics removed {0} Portlets for page {1} column {2}.", nNumRows, nPageID, nPortletColumn);
        }

        /// <summary>
        /// Builds the portlet ID query used by QueryPortletContent, choosing among four named
        /// queries by two conditions: whether to filter by user interface and whether template
        /// portlets are merged.
        /// </summary>
        private IPTQueryResult QueryPortletContentHelper(string strUserInterfaceID, bool bReturnAllPortlets)
        {
            int i = 0;

            XPStringBuilder sbLIKEParam = new XPStringBuilder();

            string stringQuery;
            // Passing true for bReturnAllPortlets or an empty UI ID turns off filtering; when
            // bReturnAllPortlets is false, Equals is called on strUserInterfaceID, so a null value
            // throws there.
            if (bReturnAllPortlets || strUserInterfaceID.Equals(""))
            {
                if ((true == m_bInheritPageTemplate) && (0 != m_nPageTemplateID))
                {
                    stringQuery = ((String)CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS")); //$NON-NLS-1$
                }
                else
                {
                    stringQuery = ((String)CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_GADGET_IDS")); //$NON-NLS-1$
                }
            }
            else
            {
                if ((true == m_bInheritPageTemplate) && (0 != m_nPageTemplateID))
                {
                    stringQuery = ((String)CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS_OF_USER_INTERFACE")); //$NON-NLS-1$
                }
                else
                {
                    stringQuery = ((String)CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_GADGET_IDS_OF_USER_INTERFACE")); //$NON-NLS-1$
                }

                // The UI ID is prepared for use inside a LIKE pattern before it is wrapped below.
                XPStringBuilder sbUserInterfaceID = new XPStringBuilder();
                Global.PrepareLIKEStringParam(strUserInterfaceID, false, sbUserInterfaceID);

                // The pattern matches the UI ID wrapped in angle brackets anywhere in the stored
                // text; for example a prepared value abc becomes %<abc>%.
                sbLIKEParam.Append("%");//$NON-NLS-1$
                sbLIKEParam.Append("<");//$NON-NLS-1$
                sbLIKEParam.Append(sbUserInterfaceID.ToString());
                sbLIKEParam.Append(">");//$NON-NLS-1$
                sbLIKEParam.Append("%");//$NON-NLS-1$
            }
            // Parameters are bound in groups of page ID, user ID and, when filtering, the LIKE
            // pattern; the template variant repeats the whole group a second time.
            IOKDBCursor spCursor = GetInternalSession().CreateCursor(stringQuery);
            spCursor.SetInt(i++, GetObjectID());
            spCursor.SetInt(i++, GetSession().GetSessionInfo().GetCurrentUserID());
            // This filter test must match the branch above that picked the query, or the bound
            // parameter count will not match the SQL.
            if (!(bReturnAllPortlets || strUserInterfaceID.Equals("")))
            {
                spCursor.SetString(i++, sbLIKEParam.ToString());		
            }

            if ((true == m_bInheritPageTemplate) && (0 != m_nPageTemplateID))
            {
                spCursor.SetInt(i++, GetObjectID());
                spCursor.SetInt(i++, GetSession().GetSessionInfo().GetCurrentUserID());
                if (!(bReturnAllPortlets || strUserInterfaceID.Equals("")))
                {
                    spCursor.SetString(i++,  sbLIKEParam.ToString());
                }
            }
            // Opens the cursor with -1, as QueryPortlets does.
            IOKDBResultSet spResultSet = spCursor.Open(-1);

            object[][] rgVals = Global.InvertToPortalResultSet(spResultSet);

            // This list differs from the one in QueryPortlets in both members and order, matching
            // the columns returned by the gadget ID queries; entries pair with result columns by
            // position.
            int[] rgPropIDs = {
                1,
                67108864,
                16777216,
                128,
                16,
                8,
                524288,
                4194304,
                8388608,
                1073741824
            };

            // Localizes the returned array in place before it is wrapped; this call passes one
            // fewer column index than the one in QueryPortlets.
            PTLocalizedStrings.LocalizeColumnInArray(rgVals, 43, 0, 5, 4, GetInternalSession());

            PTQueryResult objResult = new PTQueryResult(rgPropIDs, 67108864, rgVals, true);

            return objResult;
        }

        /**
         * This method is used in two scenarios
         * 1. copying settings from page template to page.(e.g. createpageforuser)
         * 2. changing inherit page template form true to false(remove page template association).
         * In both cases, the new template can be 0(copy Portlets from this page to myportal default page config)
         * @param nPageID
         * @param nPageTemplateID
         * @param spIS
         * @param vTransContext
         */
        public static void CopySettingsFromPageTemplate(int nPageID, int nPageTemplateID,
            InternalSession spIS, IOKDBTransaction vTransContext) 
        {
            // A single timestamp is bound into both date parameters, so all copied rows get the
            // same time.
            XPDateTime mpCurrentTime = new XPDateTime();

            // Parameters are positional: the target page ID goes to slots 0, 2 and 3, the
            // timestamp to slots 1 and 4, and the source template ID to slot 5.
            IOKDBCommand spCommand = spIS.CreateCommand((String)CommPkgSQL.GetQuery("PAGESQL_COPY_TEMPLATE_GADGETS")); //$NON-NLS-1$
            spCommand.SetInt(0, nPageID);
            spCommand.SetDate(1, mpCurrentTime);
            spCommand.SetInt(2, nPageID );
            spCommand.SetInt(3, nPageID);
            spCommand.SetDate(4, mpCurrentTime);  
            spCommand.SetInt(5, nPageTemplateID);
            // Runs in the caller's transaction; the logged count is the number of rows the copy
            // inserted.
            int nNumRows = spCommand.Execute(vTransContext);

            logger.Info("PTPage::CopySettingsFromPageTemplate copied all portlets from page template {0} to page {1}, which now has {2} portlets.", nPageTemplateID, nPageID, nNumRows);
        }

        /**
        * Detete all data regarding a given portlet on all pages 
        */
        public static void DeleteAllConceptOfPortlet(int nPortletID,
            InternalSession spIS, IOKDBTransaction vTransContext) 
        {
            // Deletes preference rows for the given portlet inside the caller's transaction; only
            // the portlet ID is bound, so it is not limited to one page.
            IOKDBCommand spCommand = spIS.CreateCommand((String)CommPkgSQL.GetQuery("PREFSQL_DELETE_PREFS_BY_GADGET")); //$NON-NLS-1$
            spCommand.SetInt(0, nPortletID);
            int nNumRows = spCommand.Execute(vTransContext);

            logger.Info("PTPage::DeleteAllConceptOfPortlet removed {0} portlet preferences for portlet {1}.", nNumRows, nPortletID);
        }

        /**
        * Delete all port from a page
        */
        public static void DeleteAllPortletsOnPage(int nPageID,
            InternalSession spIS, IOKDBTransaction vTransContext) 
        {
            // Removes every portlet row for the page inside the caller's transaction; Import runs
            // the same named query without a transaction.
            IOKDBCommand spCommand = spIS.CreateCommand((String)CommPkgSQL.GetQuery("PAGESQL_DELETE_GADGETS_BY_PAGE")); //$NON-NLS-1$
            spCommand.SetInt(0, nPageID);
            int nNumRows = spCommand.Execute(vTransContext);

            logger.Info("PTPage::DeleteAllPortletsOnPage removed {0} portlets for page {1}.", nNumRows, nPageID);
        }

        /**
        * Delete the specified page.
        */
        public static void InternalDeletePage(int nPageID,
            InternalSession spIS, IOKDBTransaction vTransContext) 
        {
            //
            // Remove portlets off of the page being deleted.
            //
            DeleteAllPortletsOnPage(nPageID, spIS, vTransContext);

            // Looks up the folder that holds the page so that folder's container cache can be
            // updated after the page's portlets are removed.
            IOKDBCursor spCursor = spIS.CreateCursor((String)CommPkgSQL.GetQuery("PAGESQL_GET_FOLDERID_FROM_PAGE")); //$NON-NLS-1$
            spCursor.SetInt(0, nPageID);
            IOKDBResultSet spResultSet = spCursor.Open(vTransContext, 1);
            // A page with no folder row skips the container cache update but is still removed from
            // the page info cache.
            if (!spResultSet.IsEmpty())
            {
                PTBasePageContainer.InternalUpdateContainerCache(spResultSet.GetRow(0).GetInt("FolderID"), spIS, vTransContext); //$NON-NLS-1$
            }

            // The in-memory cache entry is removed even though the transaction may later roll
            // back.
            PageInfoCache.CACHE_INSTANCE.RemoveObject(nPageID);
        }

        /// <summary>
        /// Removes the page's portlets and cache entries first, then its object data, security,
        /// properties and migration UUID, all in the caller's transaction.
        /// </summary>
        public static void DeleteAllConceptOfPage(int nPageID,
            InternalSession spIS, IOKDBTransaction vTransContext) 
        {
            // Perform those page specific work first;
            InternalDeletePage(nPageID, spIS, vTransContext);

            // The manager supplies the managed class ID used to key the properties, the command
            // built from GetSQL(31) and the migration UUID cleanup.
            PTPageManager pPageMan = new PTPageManager(spIS);

            // Object data is deleted before the security rows, and both use the caller's
            // transaction.
            pPageMan.DeleteObjectData(nPageID, vTransContext);
            pPageMan.DeleteObjectSecurity(nPageID, vTransContext);
            // added because pasition is replicated, and server must clean up obsolete data
            PTObjectProperties.DeleteObjectPropertyData(spIS, nPageID, pPageMan.GetManagedClassID(), vTransContext);

            // Binds the manager's class ID and then the page ID, in that order.
            IOKDBCommand spCommand = spIS.CreateCommand(PTBaseObjectManager.GetSQL(31));
            spCommand.SetInt(0, pPageMan.GetManagedClassID());
            spCommand.SetInt(1, nPageID);
            spCommand.Execute(vTransContext);

            //  migration data clean up
            PTMigrationManager.DeleteObjectUUID(spIS, vTransContext,
                pPageMan.GetManagedClassID(), nPageID);
        }

        /// <summary>
        /// Reads the page's stored not-deletable flag together with MarkedForDelete and combines
        /// them into one answer.
        /// </summary>
        public static bool IsPageNotDeletable(int nPageID,
            InternalSession spIS, IOKDBTransaction vTransContext) 
        {
            bool bNotDeletable = false;

            // Reads the first row of the result with no emptiness check, so the page ID is
            // expected to exist.
            IOKDBCursor spCursor = spIS.CreateCursor((String)CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_NOTDELETABLE")); //$NON-NLS-1$
            spCursor.SetInt(0, nPageID);
            IOKDBResultSet spResultSet = spCursor.Open(vTransContext, 1);

            // If it's not set to deletable, don't check for it being a default page id.
            IOKDBRow spRow = spResultSet.GetRow(0);
            // Truth table: NotDeletable not 1 gives false; NotDeletable 1 with MarkedForDelete
            // NULL gives true; NotDeletable 1 with MarkedForDelete 1 gives false; NotDeletable 1
            // with any other MarkedForDelete gives true.
            int nTmp = spRow.GetInt("NotDeletable");
            // Only the exact value 1 counts as not deletable; any other integer is treated as
            // deletable.
            if (1 == nTmp)
            {
                if (null != spRow.GetColumn("MarkedForDelete"))
                {
                    // At this point we should check that this page is not a default myportal page.
                    if (1 == spRow.GetInt("MarkedForDelete"))
                    {
                        // This is the default myportal page for this person.  Do NOT allow it
                        // to be deleted even though it is flagged as being 'not deleteable'.
                        bNotDeletable = false;
                    }
                    else bNotDeletable = true;
                }
                else bNotDeletable = true;
            }
            else bNotDeletable = false;
            return bNotDeletable;
        }

         /// <summary>
         /// Overwrites page two's name, description, localization settings and translations with
         /// page one's, then copies page one's portlets onto page two. No transaction is passed, so
         /// each of the four commands takes effect on its own.
         /// </summary>
         public static void CopySettingsFromPage1ToPage2(IPTPage page1, int nPage2ID, InternalSession spIS)
        {
            int i = 0;

            // - Now copy the settings from the first page to the second.
            IOKDBCommand spCommand = spIS.CreateCommand((String)CommPkgSQL.GetQuery("PAGESQL_UPDATE_SETTINGS")); //$NON-NLS-1$
            // Parameters are positional: name, description, localized flag as 1 or 0, primary
            // language, a fresh modified time, and finally the target page ID in the WHERE
            // position.
            spCommand.SetString(i++, ((IPTLocalizable)page1).GetName());
            spCommand.SetString(i++, ((IPTLocalizable)page1).GetDescription());
            spCommand.SetInt(i++, ((IPTLocalizable)page1).GetIsLocalized() ? 1 : 0);
            spCommand.SetString(i++, ((IPTLocalizable)page1).GetPrimaryLang());
            spCommand.SetDate(i++, new XPDateTime()); // PTLASTMODIFIED
            spCommand.SetInt(i++, nPage2ID);
            spCommand.Execute();

            // - Overwrite localizations if relevant.
            spCommand = spIS.CreateCommand((String)CommPkgSQL.GetQuery("PAGESQL_DELETE_LOCALIZATIONS")); //$NON-NLS-1$
            // The target's translations are deleted first so the copy below replaces them rather
            // than adding to them.
            spCommand.SetInt(0, nPage2ID);
            spCommand.Execute();
            // The target ID and a new timestamp come first, then the source page ID, the same
            // order used by the portlet copy below.
            spCommand = spIS.CreateCommand((String)CommPkgSQL.GetQuery("PAGESQL_COPY_LOCALIZATIONS_FROM_ONE_PAGE_TO_ANOTHER")); //$NON-NLS-1$
            spCommand.SetInt(0, nPage2ID);
            spCommand.SetDate(1, new XPDateTime());
            spCommand.SetInt(2, ((IPTServerContext)page1).GetObjectID());
            spCommand.Execute();

            // - Copy all portlets from first page to second.
            spCommand = spIS.CreateCommand((String)CommPkgSQL.GetQuery("PAGESQL_COPY_PORTLETS_FROM_ONE_PAGE_TO_ANOTHER")); //$NON-NLS-1$
            // The target's existing portlet rows are not deleted before this copy, so the result
            // depends on what page two already holds.
            spCommand.SetInt(0, nPage2ID);
            spCommand.SetDate(1, new XPDateTime());
            spCommand.SetInt(2, ((IPTServerContext)page1).GetObjectID());
            spCommand.Execute();
        }
    }
}
