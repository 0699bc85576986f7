/*
 * Holds a page template: a default page name kept in a localizable helper, a page type, a job
 * type, and gadgets placed at ordered positions in numbered columns. Scalar fields are saved and
 * loaded through Serialize. Gadget placement is written straight to the database by AddGadgetEx,
 * AssignGadgetsEx and RemoveGadget, and each of these first demands edit access to the template.
 * Export writes a PTPAGETEMPLATE migration element and Import reads the same layout back,
 * rebuilding the gadget list by removing every current gadget and adding the exported ones one by
 * one. Instance state is guarded by the object's synchronize lock, and most public methods log a
 * failure and rethrow it wrapped as an XPException.
 */
namespace com.dalrilia.server.impl.community
{
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.openlog;
    using com.dalrilia.server;
    using com.dalrilia.server.impl;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.server.impl.jobs;
    using com.dalrilia.server.impl.migration;
    using com.dalrilia.server.impl.portlet;
    using System;

    public class PTPageTemplate : PTBaseObject, IPTPageTemplate
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTPageTemplate));
        /// <summary>
        /// Job type, saved under JOBTYPE by both Serialize and Export; it changes only through
        /// SetJobType, a Serialize load or Import.
        /// </summary>
        private int m_nJobType;
        /// <summary>
        /// Page type, left at the int default of 0 by the constructor; Export and Import convert it
        /// through PageUtils rather than writing it as a plain integer.
        /// </summary>
        private int m_nPageType;
        /// <summary>
        /// Holds the default page name together with its localization flag, primary language and
        /// per-language names; every default-page accessor below delegates to it.
        /// </summary>
        private PTLocalizable m_LocalizedDefaultPageNameObject;

        public PTPageTemplate(IInternalManagedObjectServerContext serverContext, InternalSession session) : base(serverContext, session)
        {
            this.m_LocalizedDefaultPageNameObject = null;
            // The helper receives the base object's localization-support flag and the column names
            // DEFAULTPAGENAME, DPISLOCALIZED and DPLANG, the same keys Export and Import use for
            // the default page name.
            this.m_LocalizedDefaultPageNameObject = new PTLocalizable(session, 0x39, serverContext, base.GetSupportsLocalization(), "DEFAULTPAGENAME", null, "DPISLOCALIZED", "DPLANG");
            this.SetName("New Page Template");
            this.SetDescription("");
            // Goes through SetDefaultPageName, which runs CheckReadOnly and marks the object
            // dirty, so the helper must already be assigned before this line.
            this.SetDefaultPageName("Default Page Name");
            // Zero is also the fallback Import uses when the element has no JOBTYPE.
            this.m_nJobType = 0;
        }

        /// <summary>
        /// Detaches a page template from everything that refers to it, in two separate
        /// transactions. The first removes it from every community template and deletes the portlet
        /// rows placed on it, then commits. The second finds each page built from the template and
        /// deletes that page's concepts through PTPage.DeleteAllConceptOfPage. Because the first
        /// transaction is already committed, a failure in the second rolls back only the page
        /// cleanup and the earlier removals stay in effect. Either failure is rolled back and
        /// rethrown as an XPException.
        /// </summary>
        public static void InternalDeletePageTemplate(int nPageTemplateID, InternalSession ptIS, IOKDBTransaction objTransContext)
        {
            IOKDBTransaction transaction = null;
            // Next parameter index for the statement being bound; it goes back to 0 before each
            // new query is bound.
            int num = 0;
            try
            {
                transaction = ptIS.BeginTrans();
                logger.Info("About to delete page template id = {0} from all community templates that contain it.", (long) nPageTemplateID);
                IOKDBCommand command = ptIS.CreateCommand(CommPkgSQL.GetQuery("PAGETEMPSQL_REMOVE_PAGE_TEMPLATE_FROM_ALL_COMMUNITY_TEMPLATES"));
                command.SetInt(num, nPageTemplateID);
                num += 1;
                int num2 = command.Execute(transaction);
                logger.Info("Deleted page template id = {0} from {1} community templates.", (long) nPageTemplateID, (long) num2);
                num = 0;
                logger.Info("About to delete all portlets that are included in page template id = {0}", (long) nPageTemplateID);
                command = ptIS.CreateCommand(CommPkgSQL.GetQuery("PAGETEMPSQL_REMOVE_ALL_PAGE_TEMPLATE_GADGETS"));
                command.SetInt(num, nPageTemplateID);
                int num3 = command.Execute(transaction);
                logger.Info("Removed {0} portlets that were on page template id = {1}.", (long) num3, (long) nPageTemplateID);
                ptIS.CommitTrans(transaction);
            }
            catch (Exception exception)
            {
                ptIS.RollbackTrans(transaction);
                throw XPException.GetInstance(exception);
            }
            // Cleared so the rollback in the second catch never refers to the transaction already
            // committed above.
            transaction = null;
            try
            {
                int num5;
                transaction = ptIS.BeginTrans();
                num = 0;
                logger.Info("Query for all pages that use page template id = {0}.", (long) nPageTemplateID);
                IOKDBCursor cursor = ptIS.CreateCursor(CommPkgSQL.GetQuery("PAGETEMPSQL_GET_PAGES_USING_THIS_PAGE_TEMPLATE"));
                cursor.SetInt(num, nPageTemplateID);
                num += 1;
                IOKDBResultSet set2 = cursor.Open(transaction, -1);
                // Each row's first column is a page ID; with no matching pages the loop does
                // nothing and an empty transaction is committed.
                int numRows = set2.GetNumRows();
                for (int j = 0; j < numRows; j++)
                {
                    num5 = set2.GetRow(j).GetInt(0);
                    PTPage.DeleteAllConceptOfPage(num5, ptIS, transaction);
                }
                ptIS.CommitTrans(transaction);
            }
            catch (Exception exception2)
            {
                ptIS.RollbackTrans(transaction);
                throw XPException.GetInstance(exception2);
            }
        }

        /// <summary>
        /// Base fields are handled first, then the helper's default-page-name fields, then PAGETYPE
        /// and JOBTYPE; loading walks the same order and names. On load the current field values
        /// are passed as the default argument to PXINT_LOAD.
        /// </summary>
        public override void Serialize(IXPPropertyBag spBag, bool bStoring)
        {
            base.Serialize(spBag, bStoring);
            this.m_LocalizedDefaultPageNameObject.Serialize(spBag, bStoring);
            if (bStoring)
            {
                PTBasePersist.PXINT_SAVE(spBag, "PAGETYPE", this.m_nPageType);
                PTBasePersist.PXINT_SAVE(spBag, "JOBTYPE", this.m_nJobType);
            }
            else
            {
                this.m_nPageType = PTBasePersist.PXINT_LOAD(spBag, "PAGETYPE", this.m_nPageType);
                this.m_nJobType = PTBasePersist.PXINT_LOAD(spBag, "JOBTYPE", this.m_nJobType);
            }
        }

        /// <summary>
        /// Returns the fixed class ID 56, the same value ScheduleImmediateJob passes to the
        /// scheduler.
        /// </summary>
        public override int GetClassID()
        {
            try
            {
                return 56;
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.GetClassID" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Appends one gadget to the end of a column of this template. It checks edit access,
        /// confirms the gadget opens and that the user's access level to it is at least 3, reads
        /// the highest TOPICPOS already in that column, and inserts the gadget one position past
        /// it. For example, with positions 0, 1 and 2 in column 1 the query yields 2 and the gadget
        /// goes to 3; an empty column yields a null TOPICPOS, so maxPosition stays -1 and the
        /// gadget goes to 0. The insert runs without an explicit transaction.
        /// </summary>
        public virtual void AddGadgetEx(int nGadgetID, int nGadgetColumn)
        {
            try
            {
                int templateID = this.GetObjectID();
                lock (this.GetSynchronizeLock())
                {
                    CheckForEditAccess(this.GetInternalSession(), templateID);
                    // Opening the gadget confirms it exists; the opened object also supplies the
                    // name used in the duplicate-gadget message below.
                    IPTGadget gadget = (IPTGadget) this.GetInternalSession().GetSession().GetGadgets().Open(nGadgetID, false);
                    if (null == gadget)
                    {
                        this.ThrowException("Invalid request.  Gadget " + nGadgetID + " does not exist in the Dalrilia system.", -2147024809);
                    }
                    PTGadgetManager gadgetManager = new PTGadgetManager(this.GetInternalSession());
                    int accessLevel = gadgetManager.CheckUserAccessToSingleObject(this.GetInternalSession(), nGadgetID);
                    // Below 3 the message reports that the user lacks select access to the gadget.
                    if (accessLevel < 3)
                    {
                        this.ThrowException("PTPageTemplate::AddGadgetEx: cannot add gadget " + nGadgetID + " because this user does not have select access to the gadget.", -2147024891);
                    }
                    IOKDBCursor cursor = this.GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("PAGETEMPSQL_GET_MAX_POSITION_OF_GADGETS_IN_PAGE_TEMPLATE"));
                    cursor.SetInt(0, templateID);
                    cursor.SetInt(1, nGadgetColumn);
                    IOKDBResultSet resultSet = cursor.Open(1);
                    // Row 0 is read unconditionally, so this code relies on the aggregate query
                    // returning a row even for an empty column, where TOPICPOS is null.
                    IOKDBRow row = resultSet.GetRow(0);
                    int maxPosition = -1;
                    if (row.GetColumn("TOPICPOS") != null)
                    {
                        maxPosition = row.GetInt("TOPICPOS");
                    }
                    // Starts at 1 so that an XPException thrown by Execute itself, before any
                    // count is stored, is turned into the already-in-template error in the catch
                    // below.
                    int rowsAffected = 1;
                    try
                    {
                        int index = 0;
                        IOKDBCommand command = this.GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("PAGETEMPSQL_INSERT_GADGET_TO_PAGE_TEMPLATE"));
                        // Bind order for this insert is position, column, gadget ID, template ID;
                        // AssignGadgetsEx binds the same query in the same order.
                        command.SetInt(index++, 1 + maxPosition);
                        command.SetInt(index++, nGadgetColumn);
                        command.SetInt(index++, nGadgetID);
                        command.SetInt(index++, templateID);
                        rowsAffected = command.Execute();
                        if (rowsAffected != 1)
                        {
                            this.ThrowException("Error executing SQL command.", -2147204860);
                        }
                    }
                    catch (XPException)
                    {
                        // rowsAffected is still 1 only when Execute did not return, so that case
                        // is reported as a duplicate gadget; if Execute returned a count other
                        // than 1, any XPException raised for it that reaches this catch is
                        // rethrown unchanged.
                        if (rowsAffected == 1)
                        {
                            string gadgetName = ((IPTLocalizable) gadget).GetName();
                            this.ThrowException("Invalid request. Gadget " + gadgetName + " already in this page template.", -2147199743);
                        }
                        else
                        {
                            throw;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.AddGadgetEx", "nGadgetID", nGadgetID, "nGadgetColumn", nGadgetColumn });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Replaces the whole contents of one column with the given gadgets, in array order. After
        /// the edit-access check and a duplicate check, one transaction clears the column and
        /// inserts each gadget at the position equal to its array index, so a failure anywhere,
        /// including in the clear, leaves the column as it was. Gadgets to which the user's access
        /// level is below 3 are skipped with a log entry and their index stays unused: for IDs [10,
        /// 20, 30] with no access to 20, gadget 10 lands at 0 and 30 at 2. An empty array just
        /// empties the column.
        /// </summary>
        public virtual void AssignGadgetsEx(int[] arrGadgetIDs, int nGadgetColumn)
        {
            try
            {
                int templateID = this.GetObjectID();
                // Keeps only the count from the most recent insert, not a running total; it stays
                // 0 when nothing is inserted.
                int rowsAffected = 0;
                lock (this.GetSynchronizeLock())
                {
                    CheckForEditAccess(this.GetInternalSession(), templateID);
                    // Checked before any database work, so a rejected list leaves the column
                    // untouched.
                    if (Global.HasDuplicates(arrGadgetIDs))
                    {
                        this.ThrowException("Error: list of gadgets must be unique. Duplicates were found.", -2147199743);
                    }
                    IOKDBTransaction transaction = null;
                    try
                    {
                        transaction = this.GetInternalSession().BeginTrans();
                        // Clearing inside the same transaction means a rollback restores the
                        // column's previous gadgets along with undoing the inserts.
                        ClearGadgetTopics(templateID, nGadgetColumn, this.GetInternalSession(), transaction);
                        PTGadgetManager gadgetManager = new PTGadgetManager(this.GetInternalSession());
                        for (int position = 0; position < arrGadgetIDs.Length; position++)
                        {
                            int gadgetID = arrGadgetIDs[position];
                            int accessLevel = gadgetManager.CheckUserAccessToSingleObject(this.GetInternalSession(), gadgetID);
                            if (accessLevel >= 3)
                            {
                                int index = 0;
                                IOKDBCommand command = this.GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("PAGETEMPSQL_INSERT_GADGET_TO_PAGE_TEMPLATE"));
                                command.SetInt(index++, position);
                                command.SetInt(index++, nGadgetColumn);
                                command.SetInt(index++, gadgetID);
                                command.SetInt(index++, templateID);
                                rowsAffected = command.Execute(transaction);
                            }
                            else
                            {
                                logger.Info("PTPageTemplate::AssignGadgetsEx: skipping gadget {0} because this user does not have select access to the gadget.", (long) gadgetID);
                            }
                        }
                        this.GetInternalSession().CommitTrans(transaction);
                    }
                    catch (Exception exception)
                    {
                        this.GetInternalSession().RollbackTrans(transaction);
                        throw XPException.GetInstance(exception);
                    }
                }
                logger.Info("PTPageTemplate::AssignGadgetsEx. Added {0} gadget topics for gadget bundle {1} column {2}.", (long) rowsAffected, (long) templateID, (long) nGadgetColumn);
            }
            catch (Exception exception2)
            {
                string message = Global.DescribeFuncForError(exception2, new object[] { "PTPageTemplate.AssignGadgetsEx", "arrGadgetIDs", arrGadgetIDs, "nGadgetColumn", nGadgetColumn });
                logger.Warn(exception2, message);
                throw XPException.GetInstance(message, exception2);
            }
        }

        /// <summary>
        /// Returns the helper field itself, so edits made through it do not go through this class's
        /// setters and do not mark the template dirty here.
        /// </summary>
        public virtual IPTLocalizable GetDefaultPageLocalizable()
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    return this.m_LocalizedDefaultPageNameObject;
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.GetDefaultPageName" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        public virtual string GetDefaultPageName()
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    // Reads the stored name; GetLocalizedDefaultPageName reads the helper's
                    // localized form instead.
                    return this.m_LocalizedDefaultPageNameObject.GetName();
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.GetDefaultPageName" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        public virtual int GetJobType()
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    return this.m_nJobType;
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.GetJobType" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Returns the raw stored value; Export converts it through PageUtils.ExportPageType.
        /// </summary>
        public virtual int GetPageType()
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    return this.m_nPageType;
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.GetPageType" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Lists the gadgets placed on this template. The cursor is bound to the template ID and
        /// the current user ID, the rows are converted with Global.InvertToPortalResultSet, one
        /// column of the data is localized for class 43, the gadget class ID Export also uses, and
        /// the result is wrapped in a PTQueryResult with the column identifiers below.
        /// </summary>
        public virtual IPTQueryResult QueryGadgets()
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    int templateID = this.GetObjectID();
                    int index = 0;
                    IOKDBCursor cursor = this.GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("PAGETEMPSQL_GET_GADGETS_ON_PAGE_TEMPLATE"));
                    cursor.SetInt(index++, templateID);
                    cursor.SetInt(index++, this.GetInternalSession().GetSessionInfo().GetCurrentUserID());
                    IOKDBResultSet resultSet = cursor.Open(-1);
                    object[][] data = Global.InvertToPortalResultSet(resultSet);
                    // Column identifiers for the result; Export and Import call ItemAsInt with 1
                    // for the gadget ID and 16777216 for the column number, so both must stay in
                    // this list.
                    int[] columns = new int[]
                    {
                        1,
                        67108864,
                        16777216,
                        16,
                        32,
                        8,
                        2048,
                        524288,
                        4194304,
                        8388608,
                        1073741824
                    };
                    PTLocalizedStrings.LocalizeColumnInArray(data, 43, 0, 5, 3, 4, this.GetInternalSession());
                    IPTQueryResult result = new PTQueryResult(columns, data);
                    return result;
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.QueryGadgets" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Deletes one gadget from this template after the edit-access check. The affected row
        /// count is ignored, so removing a gadget that is not on the template raises nothing.
        /// </summary>
        public virtual void RemoveGadget(int nGadgetID)
        {
            try
            {
                int templateID = this.GetObjectID();
                lock (this.GetSynchronizeLock())
                {
                    CheckForEditAccess(this.GetInternalSession(), templateID);
                    int index = 0;
                    IOKDBCommand command = this.GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("PAGETEMPSQL_REMOVE_GADGET_FROM_PAGE_TEMPLATE"));
                    // Binds the gadget ID first and the template ID second, the reverse of the
                    // order ClearGadgetTopics uses.
                    command.SetInt(index++, nGadgetID);
                    command.SetInt(index++, templateID);
                    command.Execute();
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.RemoveGadget", "nGadgetID", nGadgetID });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        public virtual void SetDefaultPageName(string strDefaultPageName)
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    // CheckReadOnly runs before the helper changes, so a read-only object is left
                    // as it was; SetPageType follows the same pattern.
                    this.CheckReadOnly();
                    this.m_LocalizedDefaultPageNameObject.SetName(strDefaultPageName);
                    this.SetDirty(true);
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.SetDefaultPageName", "strDefaultPageName", strDefaultPageName });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Export saves this array as DPNAMES items with the fields DPLANG and DPLOCALSTRING, and
        /// Import passes the loaded array back to SetLocalizedDefaultPageNames.
        /// </summary>
        public virtual object[][] GetLocalizedDefaultPageNames()
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    return this.m_LocalizedDefaultPageNameObject.GetLocalizedNames();
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.GetLocalizedNames" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Import may pass null here when DPLOCALIZATION has no DPNAMES child; the object is marked
        /// dirty whenever the helper call returns normally.
        /// </summary>
        public virtual void SetLocalizedDefaultPageNames(object[][] arrLocalizedNames)
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    this.m_LocalizedDefaultPageNameObject.SetLocalizedNames(arrLocalizedNames);
                    this.SetDirty(true);
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.SetLocalizedNames", "arrLocalizedNames", arrLocalizedNames });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        public virtual string GetLocalizedDefaultPageName()
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    return this.m_LocalizedDefaultPageNameObject.GetLocalizedName();
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.GetLocalizedName" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Reads the flag without taking the synchronize lock; Export and Import use it to decide
        /// whether DPLOCALIZATION is written or read.
        /// </summary>
        public virtual bool GetIsDefaultPageLocalized()
        {
            try
            {
                return this.m_LocalizedDefaultPageNameObject.GetIsLocalized();
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.GetIsLocalized" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Import calls this only when DPISLOCALIZED is present, treating any value above 0 as
        /// true.
        /// </summary>
        public virtual void SetIsDefaultPageLocalized(bool bIsLocalized)
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    this.m_LocalizedDefaultPageNameObject.SetIsLocalized(bIsLocalized);
                    this.SetDirty(true);
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.SetIsLocalized", "bIsLocalized", bIsLocalized });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Export writes this value under DPLANG.
        /// </summary>
        public virtual string GetDefaultPagePrimaryLang()
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    return this.m_LocalizedDefaultPageNameObject.GetPrimaryLang();
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.GetPrimaryLang" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        public virtual void SetDefaultPagePrimaryLang(string bstrNewPrimaryLang)
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    this.m_LocalizedDefaultPageNameObject.SetPrimaryLang(bstrNewPrimaryLang);
                    this.SetDirty(true);
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.SetPrimaryLang", "bstrNewPrimaryLang", bstrNewPrimaryLang });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Reports the helper's own flag, which came from the base object when the helper was
        /// built; Export and Import test the object's SupportsLocalization instead.
        /// </summary>
        public virtual bool GetDefaultPageNameSupportsLocalization()
        {
            try
            {
                return this.m_LocalizedDefaultPageNameObject.GetSupportsLocalization();
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTBaseObject.GetSupportsLocalization" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Sets the value Serialize and Export write under JOBTYPE and marks the object dirty.
        /// </summary>
        public virtual void SetJobType(int nJobType)
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    this.m_nJobType = nJobType;
                    this.SetDirty(true);
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.SetJobType", "nJobType", nJobType });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        public virtual void SetPageType(int nPageType)
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    this.CheckReadOnly();
                    this.m_nPageType = nPageType;
                    this.SetDirty(true);
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.SetPageType", "nPageType", nPageType });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Schedules an immediate job for class 56, the value GetClassID returns, through a session
        /// that impersonates user 1. The caller's own user ID and the server context's object ID
        /// are passed along, and the scheduler's return value is returned unchanged.
        /// </summary>
        public virtual int ScheduleImmediateJob()
        {
            try
            {
                // Read from the original session before impersonation, so the scheduler receives
                // the caller's ID rather than the impersonated one.
                int currentUserID = this.GetInternalSession().GetSessionInfo().GetCurrentUserID();
                IPTSession adminSession = this.GetInternalSession().ImpersonateUser(1);
                // The cast assumes ImpersonateUser returns a PTSession; any other implementation
                // fails here and is wrapped by the catch below.
                InternalSession adminInternalSession = ((PTSession) adminSession).GetInternalSession();
                return PTScheduler.ScheduleImmediateJob(adminInternalSession, 56, ((IPTServerContext) this.GetServerContext()).GetObjectID(), currentUserID);
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.ScheduleImmediateJob" });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        public virtual IXPPropertyBag PerformOperationEx(string bstrOperationUUID, IPTSession pSession)
        {
            // Throws on every call; no operation runs.
            throw this.ThrowException("PerformOperationEx is deprecated", -2147205084);
        }

        /// <summary>
        /// Builds a migration element: basic fields through ExportBasic, then a PTPAGETEMPLATE
        /// complex element holding DEFAULTPAGENAME, DPISLOCALIZED as 1 or 0, DPLANG, the page type
        /// through PageUtils, and JOBTYPE. A DPLOCALIZATION block follows only when localization is
        /// supported and the default name is localized, and a GADGETS block only when at least one
        /// gadget is on the template. Every Begin call is paired with a matching End, and Import
        /// walks the same nesting.
        /// </summary>
        public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    IPTMigrationElement element = MigrationHelpers.PTCreateEmptyMigrationElement(this.GetInternalSession());
                    // Export passes true to each BeginComplexElement call; Import passes false.
                    bool createElement = true;
                    this.ExportBasic(element, pMigrationConfigBag);
                    element.BeginComplexElement("PTPAGETEMPLATE", createElement);
                    MigrationHelpers.PXSTRING_SAVE(element, "DEFAULTPAGENAME", this.GetDefaultPageName());
                    MigrationHelpers.PXINT_SAVE(element, "DPISLOCALIZED", this.GetIsDefaultPageLocalized() ? 1 : 0);
                    MigrationHelpers.PXSTRING_SAVE(element, "DPLANG", this.GetDefaultPagePrimaryLang());
                    PageUtils.ExportPageType(element, this.m_nPageType);
                    MigrationHelpers.PXINT_SAVE(element, "JOBTYPE", this.m_nJobType);
                    if (this.SupportsLocalization() && this.GetIsDefaultPageLocalized())
                    {
                        object[][] localizedNames = this.GetLocalizedDefaultPageNames();
                        element.BeginComplexElement("DPLOCALIZATION", createElement);
                        string[] localizationFields = new string[] { "DPLANG", "DPLOCALSTRING" };
                        // A null array leaves DPLOCALIZATION without DPNAMES, which Import reads
                        // back as null names.
                        if (null != localizedNames)
                        {
                            MigrationHelpers.PXARRAY2D_SAVE(element, "DPNAMES", "DPITEM", localizationFields, localizedNames);
                        }
                        element.EndComplexElement("DPLOCALIZATION");
                    }
                    IPTQueryResult gadgets = this.QueryGadgets();
                    int gadgetCount = gadgets.RowCount();
                    if (gadgetCount > 0)
                    {
                        element.BeginComplexElement("GADGETS", createElement);
                        // references and gadgetColumns share indexes: entry i of each describes
                        // row i of the query, and Import pairs them by the same index.
                        MigrationReference[] references = new MigrationReference[gadgetCount];
                        object[] gadgetColumns = new object[gadgetCount];
                        int gadgetClassID = 43;
                        for (int row = 0; row < gadgetCount; row++)
                        {
                            int gadgetID = gadgets.ItemAsInt(row, 1);
                            // The class ID 43 is the same one QueryGadgets passes to the
                            // localization call.
                            references[row] = new MigrationReference(5, gadgetClassID, gadgetID);
                            // Stored boxed as an int; Import turns it back into a number with
                            // XPConvert.ToInteger.
                            gadgetColumns[row] = gadgets.ItemAsInt(row, 16777216);
                        }
                        MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(element, "GADGETIDS", references);
                        string[] propertyFields = new string[] { "COLUMN" };
                        MigrationHelpers.PXARRAY1D_SAVE(element, "GADGETPROPERTIES", "GADGETPROPERTY", propertyFields, gadgetColumns);
                        element.EndComplexElement("GADGETS");
                    }
                    element.EndComplexElement("PTPAGETEMPLATE");
                    return element;
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.Export", "pMigrationConfigBag", pMigrationConfigBag });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Reads the layout Export writes. DEFAULTPAGENAME falls back to the current name, while
        /// DPISLOCALIZED and DPLANG are applied only when present; JOBTYPE falls back to 0, and the
        /// page type always comes from PageUtils.ImportPageType. Gadgets are replaced only when
        /// GetLockState() is not 2 and a GADGETS element exists: every current gadget is removed,
        /// then each reference with a nonzero object ID is added through AddGadgetEx. Since every
        /// column starts empty after the removals, gadgets in one column get positions 0, 1, 2 and
        /// so on in the order they appear in the element.
        /// </summary>
        public override void Import(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
        {
            try
            {
                // QueryGadgets, RemoveGadget and AddGadgetEx take this same lock again; a C# lock
                // is reentrant for the thread that already holds it, so the nested calls do not
                // block.
                lock (this.GetSynchronizeLock())
                {
                    bool createElement = false;
                    this.ImportBasic(spME, pMigrationConfigBag);
                    spME.BeginComplexElement("PTPAGETEMPLATE", createElement);
                    string defaultPageName = MigrationHelpers.PXSTRING_LOAD(spME, "DEFAULTPAGENAME", this.GetDefaultPageName());
                    // Goes through the setter, so on a read-only object the import fails at this
                    // point and is wrapped by the catch below.
                    this.SetDefaultPageName(defaultPageName);
                    if (spME.ChildElementExists("DPISLOCALIZED"))
                    {
                        int isLocalized = MigrationHelpers.PXINT_LOAD(spME, "DPISLOCALIZED", this.GetIsDefaultPageLocalized() ? 1 : 0);
                        this.SetIsDefaultPageLocalized(isLocalized > 0);
                    }
                    if (spME.ChildElementExists("DPLANG"))
                    {
                        string primaryLang = MigrationHelpers.PXSTRING_LOAD(spME, "DPLANG", this.GetDefaultPagePrimaryLang());
                        this.SetDefaultPagePrimaryLang(primaryLang);
                    }
                    // Both fields are assigned directly rather than through SetPageType and
                    // SetJobType, so these two lines neither check read-only state nor set the
                    // dirty flag.
                    this.m_nPageType = PageUtils.ImportPageType(spME);
                    this.m_nJobType = MigrationHelpers.PXINT_LOAD(spME, "JOBTYPE", 0);
                    // The localization test uses the DPISLOCALIZED value just applied above, so an
                    // element that turns localization off skips its DPLOCALIZATION block.
                    if (this.SupportsLocalization() && this.GetIsDefaultPageLocalized() && spME.ChildElementExists("DPLOCALIZATION"))
                    {
                        object[][] localizedNames = null;
                        spME.BeginComplexElement("DPLOCALIZATION", createElement);
                        string[] localizationFields = new string[] { "DPLANG", "DPLOCALSTRING" };
                        if (spME.ChildElementExists("DPNAMES"))
                        {
                            localizedNames = MigrationHelpers.PXARRAY2D_LOAD(spME, "DPNAMES", "DPITEM", localizationFields);
                        }
                        // Called even when DPNAMES is missing, passing null.
                        this.SetLocalizedDefaultPageNames(localizedNames);
                        spME.EndComplexElement("DPLOCALIZATION");
                    }
                    // A lock state of 2 skips gadget replacement entirely; the scalar fields above
                    // are still applied.
                    if (2 != this.GetLockState())
                    {
                        if (spME.ChildElementExists("GADGETS"))
                        {
                            IPTQueryResult gadgets = this.QueryGadgets();
                            // The result was fetched before any removal and RemoveGadget does not
                            // alter it, so every gadget listed at the start is removed.
                            for (int row = 0; row < gadgets.RowCount(); row++)
                            {
                                this.RemoveGadget(gadgets.ItemAsInt(row, 1));
                            }
                            MigrationReference[] references = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "GADGETIDS");
                            string[] propertyFields = new string[] { "COLUMN" };
                            object[] gadgetColumns = MigrationHelpers.PXARRAY1D_LOAD(spME, "GADGETPROPERTIES", "GADGETPROPERTY", propertyFields);
                            int referenceCount = references.Length;
                            for (int index = 0; index < referenceCount; index++)
                            {
                                int gadgetID = references[index].GetObjectID();
                                // References whose object ID is 0 are skipped without adding
                                // anything.
                                if (0 != gadgetID)
                                {
                                    int column = XPConvert.ToInteger(gadgetColumns[index]);
                                    // Each call repeats the edit-access and gadget-access checks
                                    // and runs its own insert outside any shared transaction, so
                                    // an error part-way through keeps the removals above and the
                                    // gadgets already added.
                                    this.AddGadgetEx(gadgetID, column);
                                }
                            }
                        }
                    }
                    spME.EndComplexElement("PTPAGETEMPLATE");
                }
            }
            catch (Exception exception)
            {
                string message = Global.DescribeFuncForError(exception, new object[] { "PTPageTemplate.Import", "spME", spME, "pMigrationConfigBag", pMigrationConfigBag });
                logger.Warn(exception, message);
                throw XPException.GetInstance(message, exception);
            }
        }

        /// <summary>
        /// Throws unless the session's access level to the template is at least 7, and returns true
        /// otherwise. Every gadget-editing method calls it inside its lock before touching the
        /// database.
        /// </summary>
        private static bool CheckForEditAccess(InternalSession ptIS, int nPageTemplateID)
        {
            PTPageTemplateManager manager = new PTPageTemplateManager(ptIS);
            int accessLevel = manager.CheckUserAccessToSingleObject(ptIS, nPageTemplateID);
            if (accessLevel < 7)
            {
                throw PTBase.ThrowExceptionStatic("You do not have permission to edit this PageTemplate.", -2147205086);
            }
            return true;
        }

        /// <summary>
        /// Deletes every gadget in one column of the template within the caller's transaction, so
        /// AssignGadgetsEx can roll the removal back together with its inserts; the removed count
        /// is only logged.
        /// </summary>
        private static void ClearGadgetTopics(int nPageTemplateID, int nGadgetColumn, InternalSession spIS, IOKDBTransaction dbTransContext)
        {
            int index = 0;
            IOKDBCommand command = spIS.CreateCommand(CommPkgSQL.GetQuery("PAGETEMPSQL_REMOVE_GADGETS_FROM_PAGE_TEMPLATE_COLUMN"));
            command.SetInt(index++, nPageTemplateID);
            command.SetInt(index++, nGadgetColumn);
            int removed = command.Execute(dbTransContext);
            logger.Info("PTPageTemplate::ClearGadgetTopics removed {0} gadgets for gadget bundle {1} column {2}.", (long) removed, (long) nPageTemplateID, (long) nGadgetColumn);
        }
    }
}
