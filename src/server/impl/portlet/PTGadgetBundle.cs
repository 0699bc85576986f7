/*
 * Manages a gadget bundle's membership: which gadgets belong to it, stored as bundle–gadget rows
 * written through named SQL queries from CommPkgSQL. Each instance method takes the object's
 * synchronize lock. Methods that change membership first check the caller's edit access through
 * CheckForEditAccess. Every instance method logs a failure and rethrows it wrapped in an
 * XPException. AddGadgetEx and AssignGadgetsEx write inside a transaction that is rolled back on
 * error and committed only after their inserts succeed. QueryGadgets builds its SQL from a
 * template by token substitution, optionally limited to gadget types and to the Section 508
 * interface. Export and Import carry the membership as a list of gadget references, and Import
 * rebuilds it through RemoveGadget and AddGadgetEx.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.migration;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.impl.db;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel;

namespace com.dalrilia.server.impl.portlet
{
    public class PTGadgetBundle : PTBaseObject, IPTGadgetBundle, IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        /// <summary>
        /// Shared by all instances; each public method logs a warning through it before rethrowing
        /// a failure.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTGadgetBundle));

        /// <summary>
        /// HRESULT-style codes passed to ThrowException: E_INVALIDARG marks a gadget that cannot be
        /// opened, E_ACCESSDENIED a gadget below the required access level, and E_FAIL a duplicate
        /// ID in AssignGadgetsEx.
        /// </summary>
        private const int E_INVALIDARG = unchecked((int)0x80070057);
        private const int E_ACCESSDENIED = unchecked((int)0x80070005);
        private const int E_FAIL = unchecked((int)0x80004005);

        /// <summary>
        /// A new bundle starts with a fixed default name and an empty description until the caller
        /// sets others.
        /// </summary>
        public PTGadgetBundle(IInternalManagedObjectServerContext sc, InternalSession internalSession)
            : base(sc, internalSession)
        {
            SetName("New Portlet Bundle");
            SetDescription("");
        }

        // Overridden
        public override int GetClassID()
        {
            // Identifies this object to the base class as a gadget bundle.
            return (int)PT_CLASSIDS.PT_GADGETBUNDLE_ID; 
        }

        /// <summary>
        /// Adds one gadget to the bundle after checking, in this order, edit access to the bundle,
        /// that the gadget opens, and that the user's access level on the gadget is at least 3,
        /// which the error message calls select access.
        /// </summary>
        public virtual void AddGadgetEx(int nGadgetID)
        {
            try
            {
                int nObjectID = GetObjectID();

                lock (GetSynchronizeLock())
                {
                    InternalSession piSession = GetInternalSession();
                    CheckForEditAccess(piSession, nObjectID);
                    // A null result means the ID names no gadget, and it is reported as an invalid
                    // argument before any access check on the gadget.
                    IPTGadget ptContentObject = (IPTGadget)piSession.GetSession().GetGadgets().Open(nGadgetID, false);
                    if (null == ptContentObject)
                        ThrowException("Invalid request.  Gadget " + nGadgetID + " does not exist in the Dalrilia system.", E_INVALIDARG);
                    PTGadgetManager ptContentObjectManager = new PTGadgetManager(piSession);
                    int nAccess = ptContentObjectManager.CheckUserAccessToSingleObject(piSession, nGadgetID);
                    if (3 > nAccess)
                        ThrowException("PTGadgetBundle::AddGadgetEx: cannot add gadget " + nGadgetID + " because this user does not have select access to the gadget.", E_ACCESSDENIED);

                    IOKDBTransaction otTransContext = null;
                    // Starts at 1 so that, if Execute throws, the catch below still sees 1 and
                    // reports the exception as a duplicate; a successful insert also leaves it at
                    // 1.
                    int nDupCheck = 1; // Expect failure.
                    try
                    {
                        otTransContext = GetInternalSession().BeginTrans();
                        int nParam = 0;
                        IOKDBCommand cmdA = GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("BUNDLESQL_INSERT_GADGET_TO_GADGET_BUNDLE"));
                        cmdA.SetInt(nParam++, nGadgetID);
                        cmdA.SetInt(nParam++, nObjectID);
                        // Execute returns the affected row count; any value but 1 is raised here
                        // and reaches the catch with nDupCheck not equal to 1, so it is rethrown
                        // as a general failure rather than reported as a duplicate.
                        nDupCheck = cmdA.Execute(otTransContext);
                        if (1 != nDupCheck)
                        {               
                            this.ThrowException("Error executing SQL command.", PT_RESULTCODES.PT_E_FAIL);
                        }
                    }
                    catch (Exception ex)
                    {
                        // The partial insert is undone before deciding which error to raise.
                        GetInternalSession().RollbackTrans(otTransContext);
                        if (1 == nDupCheck)
                        {
                            // The gadget's name, not its ID, goes into the duplicate message.
                            String strName = ptContentObject.GetName();
                            this.ThrowException("Invalid request. Gadget " + strName + " already in this gadget bundle.", PT_RESULTCODES.PT_E_NAMENOTUNIQUE);
                        }
                        else
                        {
                            throw XPException.GetInstance(ex);
                        }
                    }
                    // Reached only when the try finished without throwing, since both catch
                    // branches throw.
                    GetInternalSession().CommitTrans(otTransContext);

                } // end of synchronized block.
            }
            catch (Exception ex)
            {
                // Every failure, including those raised above, is logged once here and rewrapped
                // with the method name and the gadget ID.
                String strErrorMessage = Global.DescribeFuncForError(ex, "PTGadgetBundle.AddGadgetEx", "nGadgetID", nGadgetID);
                logger.Warn(ex, strErrorMessage);
                throw XPException.GetInstance(strErrorMessage, ex);
            }
        }

        /// <summary>
        /// Replaces the bundle's whole membership with the given IDs: existing rows are cleared and
        /// the listed gadgets inserted in one transaction, so a failure part-way leaves the old
        /// membership in place. Gadgets whose access level is below 3 are skipped and logged
        /// instead of failing the call; for example {5, 9, 12}, where the user reaches level 3 only
        /// on 5 and 12, ends with two rows and a logged count of 2.
        /// </summary>
        public virtual void AssignGadgetsEx(int[] arGadgetIDs)
        {
            try
            {
                int nObjectID = GetObjectID();
                int nAssignedCount = 0;
                lock (GetSynchronizeLock())
                {
                    InternalSession piSession = GetInternalSession();
                    CheckForEditAccess(piSession, nObjectID);
                    // Duplicates are rejected before the transaction starts, so nothing has been
                    // cleared yet.
                    if (Global.HasDuplicates(arGadgetIDs))
                        this.ThrowException("Error: list of gadgets must be unique. Duplicates were found.", E_FAIL);
                    // the list of objects must be a unique list of object IDs. no duplicates.

                    IOKDBTransaction otTransContext = null;
                    try
                    {
                        otTransContext = GetInternalSession().BeginTrans();
                        // Clearing runs in the same transaction as the inserts, so the rollback
                        // below restores the old rows too.
                        ClearGadgetTopics(nObjectID, GetInternalSession(), otTransContext);
                        PTGadgetManager ptContentObjectManager = new PTGadgetManager(piSession);
                        for (int nArg = 0; nArg < arGadgetIDs.Length; nArg++)
                        {
                            int nGadgetID = arGadgetIDs[nArg];
                            int nAccess = ptContentObjectManager.CheckUserAccessToSingleObject(piSession, nGadgetID);
                            if (3 <= nAccess)
                            {
                                int nParam = 0;
                                IOKDBCommand cmdA = GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("BUNDLESQL_INSERT_GADGET_TO_GADGET_BUNDLE"));
                                cmdA.SetInt(nParam++, nGadgetID);
                                cmdA.SetInt(nParam++, nObjectID);
                                // Sums the row count of each insert for the log line written after
                                // the commit.
                                nAssignedCount += cmdA.Execute(otTransContext);
                            }
                            else
                            {
                                logger.Info("PTGadgetBundle::AssignGadgetsEx: skipping gadget {0} because this user does not have select access to the gadget.",
                                    nGadgetID);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // Any failure, including one from ClearGadgetTopics, rolls back both the
                        // delete and the inserts.
                        GetInternalSession().RollbackTrans(otTransContext);
                        throw XPException.GetInstance(ex);
                    }
                    GetInternalSession().CommitTrans(otTransContext);
                } // end of synchronized block.

                // Written outside the lock and only after a successful commit.
                logger.Info("PTGadgetBundle::AssignGadgetsEx. Added {0} gadget topics for gadget bundle {1}.", 
                    nAssignedCount, nObjectID);
            }
            catch (Exception ex)
            {
                String strErrorMessage = Global.DescribeFuncForError(ex, "PTGadgetBundle.AssignGadgetsEx", "arGadgetIDs", arGadgetIDs);
                logger.Warn(ex, strErrorMessage);
                throw XPException.GetInstance(strErrorMessage, ex);
            }
        }

        /// <summary>
        /// Returns the gadgets in this bundle, with the current user's ID bound as a query
        /// parameter, optionally filtered by gadget type; a null or empty array means no type
        /// filter. The SQL template has two tokens: token 0 adds to the FROM list and token 1
        /// appends conditions to the WHERE clause. Parameters are bound in the order their
        /// placeholders appear: bundle ID, user ID, then the interface pattern if needed, then one
        /// value per gadget type.
        /// </summary>
        public virtual IPTQueryResult QueryGadgets(object[] arGadgetTypes)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    InternalSession piSession = GetInternalSession();

                    // check if the user has the Section 508 access style set.
                    bool bSection508 = false;
                    // Settings come back as two parallel rows: row 0 holds setting names and row 1
                    // the value at the same index.
                    object[][] arSection508 = piSession.GetSessionInfo().LookupPersonalSettings();

                    for (int i = 0; i < arSection508[0].Length; i++)
                    {
                        // Only a strAccessStyle setting whose value is "1" turns the Section 508
                        // filter on; any other value, or no such setting, leaves it off.
                        if (((String)arSection508[0][i]).Equals("strAccessStyle"))
                        {
                            if (((String)arSection508[1][i]).Equals("1"))
                            {
                                bSection508 = true;
                            }
                        }
                    }

                    // if for some reason, we get an empty result, we will still return Section508 as false

                    // Prepare parameters for query
                    XPStringBuilder where = new XPStringBuilder();
                    // Token 0 is set to an empty string when no table is joined, and token 1 stays
                    // empty when neither filter adds a condition.
                    object[] tokenValues = new object[2];
                    if (bSection508)
                    {
                        // Adds the web services table so the condition can test UserInterfaces
                        // through the gadget's WebServiceID.
                        tokenValues[0] = ", PTWebServices w";
                        where.Append(" AND w.ObjectID=b.WebServiceID AND w.UserInterfaces LIKE ?");
                        where.Append(" {ESCAPE N'~'}");
                    }
                    else
                    {
                        // otherwise, keep substitution parameters as empty strings.
                        tokenValues[0] = "";
                    }

                    int nObjectID = GetObjectID();
                    int nCurrentUserID = piSession.GetSessionInfo().GetCurrentUserID();

                    // For example two types produce " AND (b.GadgetType=? OR b.GadgetType=?)", one
                    // placeholder per entry, bound later in the same order.
                    if (null != arGadgetTypes && (0 != arGadgetTypes.Length))
                    {
                        where.Append(" AND (");
                        int i;
                        for (i = 0; i < arGadgetTypes.Length; i++)
                        {
                            if (0 != i)
                            {
                                where.Append(" OR ");
                            }
                            where.Append("b.GadgetType=?");
                        }
                        where.Append(")");
                    }
                    // Any Section 508 condition is already in the builder ahead of the type list,
                    // which is why its parameter is bound before the type values.
                    tokenValues[1] = ((object)where).ToString();                    

                    String strSql = Global.ReplaceTokens(CommPkgSQL.GetQuery("BUNDLESQL_QUERY_GADGETS_FROM_GADGET_BUNDLE"), tokenValues);

                    int index = 0;
                    // The bundle ID and the current user ID fill the template's own first two
                    // placeholders, ahead of those appended to the WHERE clause.
                    IOKDBCursor curGadgetBundleContent = piSession.CreateCursor(strSql);                    
                    curGadgetBundleContent.SetInt(index++, nObjectID);
                    curGadgetBundleContent.SetInt(index++, nCurrentUserID);

                    // if bSection508, we will add section508 statement at the end
                    if (bSection508)
                    {
                        XPStringBuilder sbConstValue = new XPStringBuilder();
                        // The constant is prepared as a LIKE parameter and then wrapped as
                        // %<value>%, so the pattern matches the tag anywhere inside
                        // UserInterfaces.
                        Global.PrepareLIKEStringParam("http://www.dalrilia.com/uis/section508", false, sbConstValue);

                        XPStringBuilder sb = new XPStringBuilder();
                        sb.Append("%");
                        sb.Append("<");
                        sb.Append(sbConstValue.ToString());
                        sb.Append(">");
                        sb.Append("%");
                        curGadgetBundleContent.SetString(index++, sb.ToString());
                    }

                    // This check differs from the one that built the placeholders, but an empty
                    // array adds no placeholders and binds nothing, so the counts still agree.
                    if (null != arGadgetTypes)
                    {
                        for (int i = 0; i < arGadgetTypes.Length; i++)
                        {
                            // Each type entry is converted to an integer before binding.
                            curGadgetBundleContent.SetInt(index++, XPConvert.ToInteger(arGadgetTypes[i]));
                        }
                    }

                    IOKDBResultSet rsGadgetBundleContent = curGadgetBundleContent.Open(-1);

                    // Converts the result set into the object array that is localized and wrapped
                    // below.
                    object[][] arQueryContentObjects = Global.InvertToPortalResultSet(rsGadgetBundleContent);

                    //We need a list IDs to pass to the PTQueryResult constructor, as well as SchemaIds for the list of schema props.
                    //We'll build the list of IDs from the set of property ids.

                    int[] arPropIDs = new int[] {
		                // Props
		                PT_PROPIDS.PT_PROPID_OBJECTID, // ID
                        PT_PROPIDS.PT_PROPID_NAME, // Name
                        PT_PROPIDS.PT_PROPID_DESCRIPTION, // Description
                        PT_PROPIDS.PT_PROPID_ISLOCALIZED, // IsLocalized
                        PT_PROPIDS.PT_PROPID_FOLDERID, // FolderID
                        PT_PROPIDS.PT_PROPID_GADGET_ALIGNMENT, // Alignment
                        PT_PROPIDS.PT_PROPID_GADGET_GADGETTYPE, // GadgetType
                        8192
	                };

                    // Export and Import read each row's gadget ID through PT_PROPID_OBJECTID, the
                    // first ID in the list above.
                    PTLocalizedStrings.LocalizeColumnInArray(arQueryContentObjects, PT_CLASSIDS.PT_GADGET_ID, 
                        0, 3, 1, 2, GetInternalSession());

                    // Return the result set - we don't detect overflow, so return that we've detected it.
                    return (IPTQueryResult)new PTQueryResult(arPropIDs, (int)PT_PROPIDS.PT_PROPID_GADGET_USERINTERFACES, 
                        arQueryContentObjects, true);
                }
            }
            catch (Exception ex)
            {
                String strErrorMessage = Global.DescribeFuncForError(ex, "PTGadgetBundle.QueryGadgets", "arGadgetTypes", arGadgetTypes);
                logger.Warn(ex, strErrorMessage);
                throw XPException.GetInstance(strErrorMessage, ex);
            }
        }

        /// <summary>
        /// Deletes this gadget's row from the bundle without a transaction; the affected row count
        /// is not checked, so this code raises nothing for a gadget that was not in the bundle.
        /// </summary>
        public virtual void RemoveGadget(int nGadgetID)
        {
            try
            {
                int nObjectID = GetObjectID();
                lock (GetSynchronizeLock())
                {
                    CheckForEditAccess(GetInternalSession(), nObjectID);
                    //Remove any relationship between the topic and this gadget
                    int nPos = 0;
                    IOKDBCommand cmdA = GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("BUNDLESQL_REMOVE_GADGETS_FROM_GADGET_BUNDLE"));
                    cmdA.SetInt(nPos++, nGadgetID);
                    cmdA.SetInt(nPos++, nObjectID);
                    cmdA.Execute();
                }
            }
            catch (Exception ex)
            {
                String strErrorMessage = Global.DescribeFuncForError(ex, "PTGadgetBundle.RemoveGadget", "nGadgetID", nGadgetID);
                logger.Warn(ex, strErrorMessage);
                throw XPException.GetInstance(strErrorMessage, ex);
            }
        }

        /// <summary>
        /// Returns true when the user's access level on the bundle is at least 7 and throws
        /// otherwise, so it never returns false and callers may ignore its result.
        /// </summary>
        public static bool CheckForEditAccess(InternalSession ptInternalSession, int nGadgetBundleID)
        {
            PTGadgetBundleManager ptGadgetBundleManager = new PTGadgetBundleManager(ptInternalSession);
            int result = ptGadgetBundleManager.CheckUserAccessToSingleObject(ptInternalSession, nGadgetBundleID);
            if (7 <= result)
            {
                return true;
            }
            else
            {
                // The throw keyword makes this branch end in an exception as far as the compiler
                // is concerned, whatever ThrowExceptionStatic does itself.
                throw ThrowExceptionStatic("You do not have permission to edit this GadgetBundle.", PT_RESULTCODES.PT_E_ACCESSDENIED);
            }
        }

        /// <summary>
        /// Deletes every gadget row of the bundle inside the caller's transaction and logs how many
        /// rows were removed; it makes no access check of its own, and AssignGadgetsEx checks edit
        /// access before calling it.
        /// </summary>
        public static void ClearGadgetTopics(int nGadgetBundleID, InternalSession ptIS, IOKDBTransaction ptTransContext)
        {
            int nPos = 0;
            IOKDBCommand cmd = ptIS.CreateCommand(CommPkgSQL.GetQuery("BUNDLESQL_REMOVE_ALL_GADGETS_FROM_GADGET_BUNDLE"));
            cmd.SetInt(nPos++, nGadgetBundleID);
            int nResult = cmd.Execute(ptTransContext);

            logger.Info("PTGadgetBundle::ClearGadgetTopics removed {0} gadgets for gadget bundle {1}.", nResult, nGadgetBundleID);
        }

        /// <summary>
        /// Deleting a bundle's internal data here means only clearing its gadget rows within the
        /// given transaction.
        /// </summary>
        public static void InternalDeleteGadgetBundle(int nGadgetBundleID, InternalSession internalSession,
			                                      DBTransaction ptTransaction)
        {
            ClearGadgetTopics(nGadgetBundleID, internalSession, ptTransaction);
        }

        // IPTPortable Overrides
        public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
        {
            // Writes the shared metadata, then a PTPORTLETBUNDLE element holding the bundle's
            // gadgets as references by class and ID; an empty bundle writes the element with no
            // PORTLETIDS entry.
            try
            {
                lock (GetSynchronizeLock())
                {
                    IPTMigrationElement pElement = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
                    bool bForceCompleteExport = true;

                    // Export common metadata
                    ExportBasic(pElement, pMigrationConfigBag);

                    pElement.BeginComplexElement("PTPORTLETBUNDLE", bForceCompleteExport);

                    // Get the gadget IDs
                    IPTGadgetBundle pObject = (IPTGadgetBundle)this;
                    // An empty type array lists the bundle's gadgets without a type filter, but
                    // the current session's Section 508 setting still applies.
                    IPTQueryResult pGadgets = pObject.QueryGadgets(new object[0]);
                    int nCount = pGadgets.RowCount();
                    // GadgetCount
                    if (nCount > 0)
                    {
                        MigrationReference[] arGadgetReferences = new MigrationReference[nCount];
                        int i;
                        for (i = 0; i < arGadgetReferences.Length; i++)
                        {
                            int nGadgetID = pGadgets.ItemAsInt(i, (int)PT_PROPIDS.PT_PROPID_OBJECTID);
                            arGadgetReferences[i] = new MigrationReference(1, (int)PT_CLASSIDS.PT_GADGET_ID,
                                          nGadgetID);
                        }
                        MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(pElement, "PORTLETIDS", arGadgetReferences);
                    }
                    pElement.EndComplexElement("PTPORTLETBUNDLE");

                    // return
                    return pElement;
                }
            }
            catch (Exception ex)
            {
                String strErrorMessage = Global.DescribeFuncForError(ex, "PTGadgetBundle.Export", "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(ex, strErrorMessage);
                throw XPException.GetInstance(strErrorMessage, ex);
            }
        }

        /// <summary>
        /// Restores the shared metadata, then, if the element lists any gadgets, replaces the
        /// bundle's current gadgets with them; an empty list leaves the existing membership
        /// untouched.
        /// </summary>
        public override void Import(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag)
        {
            try
            {
                // QueryGadgets, RemoveGadget and AddGadgetEx take this same lock again; a C# lock
                // is re-entrant for the thread that holds it, so the nested calls do not block.
                lock (GetSynchronizeLock())
                {
                    IPTMigrationElement pElement = pMigrationElement;
                    bool bForceCompleteImport = false;

                    // Import common metadata
                    ImportBasic(pElement, pMigrationConfigBag);

                    pElement.BeginComplexElement("PTPORTLETBUNDLE", bForceCompleteImport);
                    IPTGadgetBundle pObject = (IPTGadgetBundle)this;

                    MigrationReference[] arMigrationReferences = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(pElement, "PORTLETIDS");
                    if (arMigrationReferences.Length > 0)
                    {
                        // We need to remove existing portlets from bundle
                        IPTQueryResult pQueryResult = pObject.QueryGadgets(new object[0]);
                        int i;
                        int nPortletCount = pQueryResult.RowCount();
                        for (i = 0; i < nPortletCount; i++)
                        {
                            int nPortletID = pQueryResult.ItemAsInt(i, (int)PT_PROPIDS.PT_PROPID_OBJECTID);
                            // Each call checks edit access and deletes one row, so the old
                            // membership is removed before any listed gadget is added.
                            pObject.RemoveGadget(nPortletID);
                        }

                        int nArCount = arMigrationReferences.Length;
                        for (i = 0; i < nArCount; i++)
                        {
                            // References whose ID is 0 are skipped; any other ID goes through
                            // AddGadgetEx's existence and access checks, and the first failure
                            // aborts the import.
                            int nGadgetObjectID = arMigrationReferences[i].GetObjectID();
                            // do not refer to gadgets that aren't there (they could have been deleted in the meantime?)
                            if (0 != nGadgetObjectID)
                            {
                                pObject.AddGadgetEx(nGadgetObjectID);
                            }
                        }
                    }

                    pElement.EndComplexElement("PTPORTLETBUNDLE");
                }
            }
            catch (Exception ex)
            {
                String strErrorMessage = Global.DescribeFuncForError(ex, "PTGadgetBundle.Import", "pMigrationElement", pMigrationElement,
                         "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(ex, strErrorMessage);
                throw XPException.GetInstance(strErrorMessage, ex);
            }
        }
    }
}
