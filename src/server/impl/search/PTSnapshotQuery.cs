/*
 * Keeps a saved search as plain fields that mirror numbered settings of a search request, and
 * moves them in both directions. The storing paths, Serialize with bStoring true and Export, first
 * call RefreshSettings to copy settings and query content out of the held request and query. The
 * loading paths, Serialize reading and Import, fill the fields and then
 * SetupSearchRequestAfterSerialization pushes them onto a request and builds a basic or advanced
 * query, chosen by m_lFilterID. SearchAsUser and FollowupSearch swap in a request from an
 * impersonated session, search with it, and restore the held request and query. A subscriber list,
 * a result-portlet builder and static upgrade routines for publication rows complete the class.
 */
using System;
using System.Text;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.marshalers;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.search;

public class PTSnapshotQuery : PTBaseObject, IPTSavedSearch
{
    /// <summary>
    /// Equals the max-results value of 10 that the constructor assigns directly.
    /// </summary>
    private const int DEFAULT_SAVEDSEARCH_MAX_ITEMS = 10;

    /// <summary>
    /// Request whose settings the fields mirror. GetSearchRequest, Import and loading Serialize
    /// fetch it from the session when it is null, and storing or exporting stops without it.
    /// </summary>
    private IPTSearchRequest m_spSearchRequest;

    /// <summary>
    /// Query run against m_spSearchRequest. GetSearchQuery returns it only while the request is
    /// also held.
    /// </summary>
    private IPTSearchQuery m_spSearchQuery;

    /// <summary>
    /// Advanced filter content, meaningful only while m_lFilterID is non-zero. RefreshSettings
    /// fills it when the query's content cannot be read as a string.
    /// </summary>
    private IPTFilter m_spFilter;

    private bool m_lbLimitByLocale;

    /// <summary>
    /// Mirrors request setting 10. FollowupSearch overrides that setting for a single call when its
    /// skip argument is zero or more.
    /// </summary>
    private int m_lSkipResults;

    /// <summary>
    /// Mirrors setting 11, the same setting that the upgrade fills with a publication's clamped
    /// card count.
    /// </summary>
    private int m_lMaxResults;

    private int m_lMaxNumGroups;

    private int m_lAbsTypeMask;

    private int m_lAppTypeMask;

    /// <summary>
    /// 0 means the query is the simple string in m_strSimpleStringQuery. Any non-zero value means
    /// m_spFilter holds the query, and the filter is then saved under SEARCHFILTER. RefreshSettings
    /// writes only 0 or 1.
    /// </summary>
    private int m_lFilterID;

    /// <summary>
    /// ID arrays are kept as object arrays. PassArrayToSearchRequest converts each element to int,
    /// so every element must be convertible. Loading and Import put empty arrays, not null, in
    /// place of missing entries.
    /// </summary>
    private object[] m_vsaClassIDs;

    private object[] m_vsaDocFolders;

    /// <summary>
    /// Admin folders go to setting 21. StoreResultPortlet creates its portlet in the folder
    /// returned by GetAdminFolderID, not in these folders.
    /// </summary>
    private object[] m_vsaAdminFolders;

    /// <summary>
    /// Written and read only by Serialize and sent to setting 75. Export and Import do not carry
    /// it.
    /// </summary>
    private object[] m_vsaCollabProjects;

    private object[] m_vsaContentPortlets;

    private object[] m_vsaCommunityIDs;

    /// <summary>
    /// Property IDs of result fields. Unlike the other arrays, RefreshSettings fills this one from
    /// setting 40 only while it is null, so a value from SetReturnProps or from persistence is
    /// kept.
    /// </summary>
    private object[] m_vsaReturnProps;

    private bool m_lbIncludeSubFolders;

    /// <summary>
    /// Defaults to true. The other booleans default to false.
    /// </summary>
    private bool m_lbKWIC;

    private bool m_lbSpellCheck;

    private bool m_lbBestBets;

    /// <summary>
    /// -1 by default. Only values above 0 reach setting 33, so 0 or a negative value leaves the
    /// request's own timeout in place.
    /// </summary>
    private int m_lQueryTimeOut;

    private string m_strQueryType;

    /// <summary>
    /// Applied to setting 1 only when non-empty and not equal to "xx" in any letter case.
    /// </summary>
    private string m_strLanguage;

    /// <summary>
    /// Property ID whose sign carries the sort direction. Export writes -7 as reference ID 7 with
    /// direction -1, and Import multiplies the two back to -7. 0 means no order property.
    /// </summary>
    private int m_lOrderProp;

    /// <summary>
    /// Sent to setting 50 whenever it is non-null, including when it is the empty string.
    /// </summary>
    private string m_strGroupByProp;

    /// <summary>
    /// The basic query text, used when m_lFilterID is 0. It can be empty, and an empty string still
    /// builds a basic query.
    /// </summary>
    private string m_strSimpleStringQuery;

    /// <summary>
    /// Gates SubscribeUser, UnSubscribeUser and RetrieveSubscribedUsers. IsSubscribed reads the
    /// list whatever its value.
    /// </summary>
    private bool m_bSubscribeEnabled;

    /// <summary>
    /// Boxed user IDs, kept free of duplicates by SubscribeUser. Serialize writes it only when it
    /// is non-empty, and reading appends to it.
    /// </summary>
    private XPArrayList m_listSubscribers;

    /// <summary>
    /// Sets the defaults that loading keeps when a bag lacks a key: keyword-in-context on, query
    /// type "savedsearch", 10 results, timeout -1 and null arrays. The subscriber list starts empty
    /// rather than null, so the subscription methods and Serialize can use it at once.
    /// </summary>
    public PTSnapshotQuery(IInternalManagedObjectServerContext serverContext, InternalSession session)
        : base(serverContext, session)
    {
        m_spSearchRequest = null;
        m_spSearchQuery = null;
        m_spFilter = null;
        m_lbLimitByLocale = false;
        m_lSkipResults = 0;
        m_lMaxResults = 10;
        m_lMaxNumGroups = 0;
        m_lAbsTypeMask = 0;
        m_lAppTypeMask = 0;
        m_lFilterID = 0;
        m_vsaClassIDs = null;
        m_vsaDocFolders = null;
        m_vsaAdminFolders = null;
        m_vsaCollabProjects = null;
        m_vsaContentPortlets = null;
        m_vsaCommunityIDs = null;
        m_vsaReturnProps = null;
        m_lbIncludeSubFolders = false;
        m_lbKWIC = true;
        m_lbSpellCheck = false;
        m_lbBestBets = false;
        m_lQueryTimeOut = -1;
        m_strQueryType = "savedsearch";
        m_strLanguage = "";
        m_lOrderProp = 0;
        m_strGroupByProp = "";
        m_strSimpleStringQuery = "";
        m_bSubscribeEnabled = false;
        m_listSubscribers = null;
        m_listSubscribers = new XPArrayList();
    }

    /// <summary>
    /// Returns the held request, fetching one from the session under the lock on first use.
    /// </summary>
    public virtual IPTSearchRequest GetSearchRequest()
    {
        try
        {
            lock (GetSynchronizeLock())
            {
                if (null == m_spSearchRequest)
                {
                    try
                    {
                        m_spSearchRequest = GetInternalSession().GetSession().GetSearchRequest();
                    }
                    catch (Exception ex)
                    {
                        // A failure while fetching is only logged and returns null without caching
                        // anything, so a later call tries again. Only failures outside this inner
                        // try reach the outer catch and are rethrown.
                        logger.Warn("*** Server exception: " + ex.Message);
                        return null;
                    }
                }
                return m_spSearchRequest;
            }
        }
        catch (Exception e)
        {
            // Most public methods end this way: the failure is described with the method name and
            // its arguments, logged as a warning, and rethrown wrapped in XPException.
            string status = Global.DescribeFuncForError(e, new object[1] { "PTSnapshotQuery.GetSearchRequest" });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Replaces the request and tries to capture its settings into the fields. RefreshSettings does
    /// nothing unless a query is already held. Setting the request before the query, as
    /// PerformUpgrade does, therefore defers the capture until Serialize stores the object.
    /// </summary>
    public virtual void SetSearchRequest(IPTSearchRequest ppSearchRequest)
    {
        lock (GetSynchronizeLock())
        {
            m_spSearchRequest = ppSearchRequest;
            RefreshSettings();
            SetDirty(true);
        }
    }

    /// <summary>
    /// Reads without the lock. Throws unless both the request and the query are held, because
    /// queries are created by a search request, not here.
    /// </summary>
    public virtual IPTSearchQuery GetSearchQuery()
    {
        try
        {
            if (null == m_spSearchRequest || null == m_spSearchQuery)
            {
                ThrowException("An existing search query was not found for this object.  New search queries must be created through a Search Request object", -2147205120);
            }
            return m_spSearchQuery;
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[1] { "PTSnapshotQuery.GetSearchQuery" });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Holds the query without refreshing any field. Its content reaches m_strSimpleStringQuery or
    /// m_spFilter only at the next RefreshSettings, which runs during storing or export.
    /// </summary>
    public virtual void SetSearchQuery(IPTSearchQuery ppSearchQuery)
    {
        try
        {
            lock (GetSynchronizeLock())
            {
                m_spSearchQuery = ppSearchQuery;
                SetDirty(true);
            }
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[3]
            {
                "PTSnapshotQuery.SetSearchQuery",
                "ppSearchQuery",
                ppSearchQuery
            });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Returns the held array itself. It may be null before any setter or load has run.
    /// </summary>
    public virtual object[] GetReturnProps()
    {
        try
        {
            return m_vsaReturnProps;
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[1] { "PTSnapshotQuery.GetReturnProps" });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Boxes each int into a new object array. A null argument stores null, which lets
    /// RefreshSettings take return properties from setting 40 again.
    /// </summary>
    public virtual void SetReturnProps(int[] _aReturnProps)
    {
        try
        {
            lock (GetSynchronizeLock())
            {
                m_vsaReturnProps = CopyToObjectArray(_aReturnProps);
                SetDirty(true);
            }
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[3]
            {
                "PTSnapshotQuery.SetReturnProps",
                "_aReturnProps",
                _aReturnProps
            });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Runs the saved search as another user and returns the response. Only a caller whose user is
    /// in group 1, checked hierarchically, passes the first test; every other caller gets an
    /// exception.
    /// </summary>
    public virtual IPTSearchResponse SearchAsUser(int lUserID)
    {
        try
        {
            if (PTUser.IsUserInGroupHierarchical(GetInternalSession(), GetInternalSession().GetSessionInfo()
                .GetCurrentUserID(), 1))
            {
                IPTSearchResponse response = null;
                // Impersonation happens before the lock is taken. The returned session is used
                // only inside the lock.
                IPTSession session = GetInternalSession().DangerousImpersonateUserLight(lUserID);
                lock (GetSynchronizeLock())
                {
                    // The held request and query are saved here, so that the swap below can be
                    // undone.
                    IPTSearchRequest sr = m_spSearchRequest;
                    IPTSearchQuery sq = m_spSearchQuery;
                    try
                    {
                        m_spSearchRequest = session.GetSearchRequest();
                        // Pushes every field onto the impersonated request and rebuilds
                        // m_spSearchQuery from it, so the search runs on that user's request
                        // rather than on the held one.
                        SetupSearchRequestAfterSerialization();
                        // When a filter is held, the advanced query is built from it on the new
                        // request. Otherwise the query built in the setup step is used.
                        if (null != m_spFilter)
                        {
                            m_spSearchQuery = m_spSearchRequest.CreateAdvancedQuery(m_spFilter);
                        }
                        response = m_spSearchRequest.Search(m_spSearchQuery);
                    }
                    finally
                    {
                        // Restoring in finally keeps the held request and query unchanged for
                        // later storing, even when the search throws.
                        m_spSearchRequest = sr;
                        m_spSearchQuery = sq;
                    }
                }
                return response;
            }
            // Reached only by callers outside group 1. The exception is wrapped by the catch below
            // like any other failure.
            ThrowException("IPTSearchResponse:SearchAsUser: Must be an administrator", -2147024891);
            return null;
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[3]
            {
                "PTSnapshotQuery.SearchAsUser",
                "lUserID",
                lUserID
            });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Creates a portlet from gadget template 1 in this object's admin folder, names it after this
    /// saved search, and returns the new portlet's object ID. The portlet gets the title, an empty
    /// PARAMETERICS value, a DISPLAYFLDS list built from the return properties and a copy of this
    /// object's access list. It is stored before its property references are set.
    /// </summary>
    public virtual int StoreResultPortlet(string bstrTitle, int type, bool bSimple)
    {
        try
        {
            IPTSession fSession = GetInternalSession().GetSession();
            IPTGadgetTemplate pTGadgetTemplate = (IPTGadgetTemplate)fSession.GetGadgetTemplates().Open(1, false);
            IPTGadget ptgadget = pTGadgetTemplate.CreateGadgetInstance(fSession, GetAdminFolderID(), 0);
            ((IPTLocalizable)ptgadget).SetName(GetName());
            ((IPTLocalizable)ptgadget).SetDescription("");
            ptgadget.SetGadgetType(type);
            // Alignment is 1 when bSimple is true and 2 otherwise.
            ptgadget.SetAlignment(bSimple ? 1 : 2);
            IPTAdminSettings pTAdminSettings = (IPTAdminSettings)ptgadget;
            pTAdminSettings.AddAdminGadgetSetting("SRCHTITLE", bstrTitle);
            pTAdminSettings.AddAdminGadgetSetting("PARAMETERICS", "");
            XPStringBuilder xPStringBuilder = new XPStringBuilder();
            // Joins the return property IDs, each with a "c" suffix, using commas. Return
            // properties {1, 2, 4} give "1c,2c,4c".
            for (int i = 0; i < m_vsaReturnProps.Length; i++)
            {
                if (i > 0)
                {
                    xPStringBuilder.Append(",");
                }
                object obj = m_vsaReturnProps[i];
                xPStringBuilder.Append(obj).Append("c");
            }
            pTAdminSettings.AddAdminGadgetSetting("DISPLAYFLDS", xPStringBuilder.ToString());
            IPTServerContext iPTServerContext = (IPTServerContext)ptgadget;
            IPTAccessList aCL = iPTServerContext.GetACL();
            // The portlet's own list is cleared before merging, so it ends up with only the
            // entries merged from this object's list.
            aCL.ClearCompletely();
            aCL.AggressiveMerge(((IPTServerContext)GetServerContext()).GetACL());
            // Locks the portlet only when its lock state is 0, then stores it and unlocks it.
            if (0 == iPTServerContext.GetLockState())
            {
                iPTServerContext.LockObject();
            }
            ((IPTStorable)iPTServerContext).Store();
            iPTServerContext.UnlockObject();
            IPTObjectProperties objectProperties = ((IPTObject)ptgadget).GetObjectProperties();
            // Two one-element arrays: the first holds 80 and the second this saved search's object
            // ID. They are written into the new portlet's property references.
            object[][] valuesToSet = new object[2][]
            {
                new object[1] { 80 },
                new object[1]
                {
                    ((IPTServerContext)GetServerContext()).GetObjectID()
                }
            };
            objectProperties.SetPropertyRefData(valuesToSet);
            return iPTServerContext.GetObjectID();
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[7]
            {
                "PTSnapshotQuery.StoreResultPortlet",
                "bstrTitle",
                bstrTitle,
                "type",
                type,
                "bSimple",
                bSimple
            });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Adds a user once; an ID already in the list is left alone. Throws when subscription is
    /// disabled, and marks the object dirty even when nothing changed.
    /// </summary>
    public virtual void SubscribeUser(int lUserID)
    {
        try
        {
            lock (GetSynchronizeLock())
            {
                if (!m_bSubscribeEnabled)
                {
                    ThrowException("Subscription not enabled", -2147024891);
                }
                if (!m_listSubscribers.Contains(lUserID))
                {
                    m_listSubscribers.Add(lUserID);
                }
                SetDirty(true);
            }
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[3]
            {
                "PTSnapshotQuery.SubscribeUser",
                "lUserID",
                lUserID
            });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Removes the first matching entry. An absent ID is a no-op that still marks the object dirty.
    /// A disabled subscription throws.
    /// </summary>
    public virtual void UnSubscribeUser(int lUserID)
    {
        try
        {
            lock (GetSynchronizeLock())
            {
                if (!m_bSubscribeEnabled)
                {
                    throw ThrowException("Subscription not enabled", -2147024891);
                }
                int num = m_listSubscribers.IndexOf(lUserID);
                if (-1 != num)
                {
                    m_listSubscribers.RemoveAt(num);
                }
                SetDirty(true);
            }
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[3]
            {
                "PTSnapshotQuery.UnSubscribeUser",
                "lUserID",
                lUserID
            });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Reads without the lock. Converts each stored element to int into a fresh list before
    /// producing the array. Throws when subscription is disabled.
    /// </summary>
    public virtual int[] RetrieveSubscribedUsers()
    {
        try
        {
            if (!m_bSubscribeEnabled)
            {
                throw ThrowException("Subscription not enabled", -2147024891);
            }
            XPArrayList xPArrayList = new XPArrayList(m_listSubscribers.GetSize());
            for (int i = 0; i < m_listSubscribers.GetSize(); i++)
            {
                int num = XPConvert.ToInteger(m_listSubscribers.GetElement(i));
                xPArrayList.Add(num);
            }
            return Global.ConvertToIntArray(xPArrayList);
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[1] { "PTSnapshotQuery.RetrieveSubscribedUsers" });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Neither checks the enabled flag nor takes the lock.
    /// </summary>
    public virtual bool IsSubscribed(int lUserID)
    {
        try
        {
            return m_listSubscribers.Contains(lUserID);
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[3]
            {
                "PTSnapshotQuery.IsSubscribed",
                "lUserID",
                lUserID
            });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    public virtual bool GetSubscriptionEnabled()
    {
        try
        {
            return m_bSubscribeEnabled;
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[1] { "PTSnapshotQuery.GetSubscriptionEnabled" });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Only sets the flag. Existing subscribers stay in the list, and Serialize saves them whatever
    /// the flag is.
    /// </summary>
    public virtual void SetSubscriptionEnabled(bool bEnabled)
    {
        try
        {
            lock (GetSynchronizeLock())
            {
                m_bSubscribeEnabled = bEnabled;
                SetDirty(true);
            }
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[3]
            {
                "PTSnapshotQuery.SetSubscriptionEnabled",
                "bEnabled",
                bEnabled
            });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Runs a follow-up search as _lUserID. A caller may act for itself; acting for another user
    /// requires membership in group 1. As in SearchAsUser, the held request and query are swapped
    /// for ones built from the impersonated session and restored in finally.
    /// </summary>
    public virtual IPTSearchResponse FollowupSearch(int _lUserID, int _lPropertyID, int _lSkipResults, IPTFilter _ptFollowupFilter)
    {
        try
        {
            IPTSearchResponse pTSearchResponse = null;
            int currentUserID = GetInternalSession().GetSessionInfo().GetCurrentUserID();
            if (_lUserID != currentUserID && !PTUser.IsUserInGroupHierarchical(GetInternalSession(), currentUserID, 1))
            {
                ThrowException("IPTSearchResponse:FollowupSearch: Must be an administrator", -2147024891);
            }
            lock (GetSynchronizeLock())
            {
                IPTSearchRequest sr = m_spSearchRequest;
                IPTSearchQuery sq = m_spSearchQuery;
                IPTSession session = GetInternalSession().DangerousImpersonateUserLight(_lUserID);
                try
                {
                    m_spSearchRequest = session.GetSearchRequest();
                    SetupSearchRequestAfterSerialization();
                    if (null != m_spFilter)
                    {
                        m_spSearchQuery = m_spSearchRequest.CreateAdvancedQuery(m_spFilter);
                    }
                    // The stored query always comes first. A follow-up filter adds a second query,
                    // so the array has two entries only when _ptFollowupFilter is non-null.
                    object[] array = new object[(_ptFollowupFilter != null) ? 2 : 1];
                    array[0] = m_spSearchQuery;
                    if (null != _ptFollowupFilter)
                    {
                        array[1] = m_spSearchRequest.CreateAdvancedQuery(_ptFollowupFilter);
                    }
                    // 0 keeps the order from the stored settings. Any other value overrides
                    // setting 35 on the temporary request, so it lasts for this call only.
                    if (0 != _lPropertyID)
                    {
                        m_spSearchRequest.SetSettings(35, _lPropertyID);
                    }
                    // A negative skip count keeps m_lSkipResults. For example, -1 leaves setting
                    // 10 as the setup step set it, while 20 overrides it.
                    if (0 <= _lSkipResults)
                    {
                        m_spSearchRequest.SetSettings(10, _lSkipResults);
                    }
                    pTSearchResponse = m_spSearchRequest.FollowupSearch(array);
                }
                finally
                {
                    m_spSearchRequest = sr;
                    m_spSearchQuery = sq;
                }
            }
            return pTSearchResponse;
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[9]
            {
                "PTSnapshotQuery.FollowupSearch",
                "_lUserID",
                _lUserID,
                "_lPropertyID",
                _lPropertyID,
                "_lSkipResults",
                _lSkipResults,
                "_ptFollowupFilter",
                _ptFollowupFilter
            });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Class ID 33, the same ID PerformUpgrade passes when loading and storing saved-search
    /// property bags.
    /// </summary>
    public override int GetClassID()
    {
        try
        {
            return 33;
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[1] { "PTSnapshotQuery.GetClassID" });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Lists the rows that QUERY_PROPERTY_REF_LIST returns for this object's ID, wrapped with a
    /// two-column descriptor. Before the query runs, the object must already be stored and have a
    /// session available.
    /// </summary>
    public virtual IPTQueryResult QueryPortletList()
    {
        try
        {
            lock (GetSynchronizeLock())
            {
                CheckForNewlyCreated();
                CheckSessionAvailable();
                int num = GetObjectID();
                string query = SearchPkgSQL.GetQuery("QUERY_PROPERTY_REF_LIST");
                IOKDBCursor iOKDBCursor = GetInternalSession().CreateCursor(query);
                iOKDBCursor.SetInt(0, num);
                IOKDBResultSet resultSet = iOKDBCursor.Open(-1);
                int[] resultSetDescriptor = new int[2] { 2, 1 };
                IPTQueryResult result = new PTQueryResult(resultSetDescriptor, Global.InvertToPortalResultSet(resultSet));
                return result;
            }
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[1] { "PTSnapshotQuery.QueryPorltetList" });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Writes the saved search into a migration element as the master element. The request is
    /// required, and its settings and query content are recaptured first, so the export reflects
    /// the live request rather than the last stored state.
    /// </summary>
    public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
    {
        try
        {
            lock (GetSynchronizeLock())
            {
                IPTMigrationElement iPTMigrationElement = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
                bool isMasterElement = true;
                ExportBasic(iPTMigrationElement, pMigrationConfigBag);
                iPTMigrationElement.BeginComplexElement("PTSAVEDSEARCH", isMasterElement);
                // Without a request RefreshSettings cannot run, so the export stops here.
                if (null == m_spSearchRequest)
                {
                    ThrowException("Cannot prepare a Saved Search without initializing it with a SearchRequest first.", -2147205117);
                }
                // RefreshSettings fails only when no query is held.
                if (isMasterElement && !RefreshSettings())
                {
                    ThrowException("Cannot store a Saved Search without initializing it with a SearchQuery first.", -2147205117);
                }
                // Booleans are written as 1 or 0.
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "LIMITBYLOCALE", m_lbLimitByLocale ? 1 : 0);
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "INCLUDESUBFOLDERS", m_lbIncludeSubFolders ? 1 : 0);
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "SKIPRESULTS", m_lSkipResults);
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "MAXNUMGROUPS", m_lMaxNumGroups);
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "FILTERID", m_lFilterID);
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "MAXRESULTS", m_lMaxResults);
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "SEARCHACROSS", m_lAppTypeMask);
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "ABSTRACTTYPES", m_lAbsTypeMask);
                // Class IDs are written as a plain array. A null array writes no element, and
                // Import then loads an empty array for it.
                if (null != m_vsaClassIDs)
                {
                    string[] elementNames = new string[1] { "ELEMENT" };
                    MigrationHelpers.PXARRAY1D_SAVE(iPTMigrationElement, "CLASSIDS", "CLASSID", elementNames, m_vsaClassIDs);
                }
                if (null != m_vsaCommunityIDs)
                {
                    // ID arrays become object references. Communities use class 512, document
                    // folders 17, admin folders 20 and content portlets 43, all with dependency
                    // type 5. Return properties and the order property use class 36 with
                    // dependency type 1.
                    int num = m_vsaCommunityIDs.Length;
                    MigrationReference[] array = new MigrationReference[num];
                    int dependencyType = 5;
                    for (int i = 0; i < num; i++)
                    {
                        array[i] = new MigrationReference();
                        array[i].SetDependencyType(dependencyType);
                        array[i].SetClassID(512);
                        array[i].SetObjectID(XPConvert.ToInteger(m_vsaCommunityIDs[i]));
                    }
                    MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(iPTMigrationElement, "COMMUNITIES", array);
                }
                if (null != m_vsaDocFolders)
                {
                    int num2 = m_vsaDocFolders.Length;
                    MigrationReference[] array2 = new MigrationReference[num2];
                    int dependencyType2 = 5;
                    for (int j = 0; j < num2; j++)
                    {
                        array2[j] = new MigrationReference();
                        array2[j].SetDependencyType(dependencyType2);
                        array2[j].SetClassID(17);
                        array2[j].SetObjectID(XPConvert.ToInteger(m_vsaDocFolders[j]));
                    }
                    MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(iPTMigrationElement, "DOCFOLDERS", array2);
                }
                if (null != m_vsaAdminFolders)
                {
                    int num3 = m_vsaAdminFolders.Length;
                    MigrationReference[] array3 = new MigrationReference[num3];
                    int dependencyType3 = 5;
                    for (int k = 0; k < num3; k++)
                    {
                        array3[k] = new MigrationReference();
                        array3[k].SetDependencyType(dependencyType3);
                        array3[k].SetClassID(20);
                        array3[k].SetObjectID(XPConvert.ToInteger(m_vsaAdminFolders[k]));
                    }
                    MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(iPTMigrationElement, "ADMINFOLDERS", array3);
                }
                if (null != m_vsaContentPortlets)
                {
                    int num4 = m_vsaContentPortlets.Length;
                    MigrationReference[] array4 = new MigrationReference[num4];
                    int dependencyType4 = 5;
                    for (int l = 0; l < num4; l++)
                    {
                        array4[l] = new MigrationReference();
                        array4[l].SetDependencyType(dependencyType4);
                        array4[l].SetClassID(43);
                        array4[l].SetObjectID(XPConvert.ToInteger(m_vsaContentPortlets[l]));
                    }
                    MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(iPTMigrationElement, "CONTENTPORTLETS", array4);
                }
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "DOKWIC", m_lbKWIC ? 1 : 0);
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "DOSPELLCHECK", m_lbSpellCheck ? 1 : 0);
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "DOBESTBETS", m_lbBestBets ? 1 : 0);
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "ISSUBSCRIBABLE", m_bSubscribeEnabled ? 1 : 0);
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "QUERYTIMEOUT", m_lQueryTimeOut);
                MigrationHelpers.PXSTRING_SAVE(iPTMigrationElement, "QUERYTYPE", m_strQueryType);
                MigrationHelpers.PXSTRING_SAVE(iPTMigrationElement, "SEARCHLANGUAGE", m_strLanguage);
                // With no order property a plain 0 is written. Otherwise the absolute ID is
                // written as a reference and ORDERBYDIR carries the sign: -7 gives ID 7 with
                // direction -1, while 7 or 0 gives direction 1.
                if (m_lOrderProp == 0)
                {
                    MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "ORDERBY", m_lOrderProp);
                }
                else
                {
                    MigrationReference value = new MigrationReference();
                    value.SetDependencyType(1);
                    value.SetClassID(36);
                    value.SetObjectID((0 > m_lOrderProp) ? (-m_lOrderProp) : m_lOrderProp);
                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(iPTMigrationElement, "ORDERBY", value);
                }
                MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "ORDERBYDIR", (0 > m_lOrderProp) ? (-1) : 1);
                if (null != m_vsaReturnProps)
                {
                    int num5 = m_vsaReturnProps.Length;
                    MigrationReference[] array5 = new MigrationReference[num5];
                    int dependencyType5 = 1;
                    for (int m = 0; m < num5; m++)
                    {
                        array5[m] = new MigrationReference();
                        array5[m].SetDependencyType(dependencyType5);
                        array5[m].SetClassID(36);
                        array5[m].SetObjectID(XPConvert.ToInteger(m_vsaReturnProps[m]));
                    }
                    MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(iPTMigrationElement, "RETURNPROPS", array5);
                }
                MigrationHelpers.PXSTRING_SAVE(iPTMigrationElement, "GROUPBYPROP", m_strGroupByProp);
                MigrationHelpers.PXSTRING_SAVE(iPTMigrationElement, "SIMPLESTRINGQUERY", m_strSimpleStringQuery);
                // The filter's operator, setting 1, search string and property filter are written
                // in this order. Import reads them back by name inside the same nesting.
                if (0 != m_lFilterID)
                {
                    iPTMigrationElement.BeginComplexElement("SEARCHFILTER", isMasterElement);
                    int operator_ = m_spFilter.GetOperator();
                    int settings = m_spFilter.GetSettings(1);
                    string searchString = m_spFilter.GetSearchString();
                    string s = searchString;
                    IPTPropertyFilterItem propertyFilter = m_spFilter.GetPropertyFilter();
                    MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "OPERATOR", operator_);
                    MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "SETTINGS", settings);
                    MigrationHelpers.PXSTRING_SAVE(iPTMigrationElement, "SEARCHSTRING", s);
                    propertyFilter.Export(iPTMigrationElement, "PROPFILTER");
                    iPTMigrationElement.EndComplexElement("SEARCHFILTER");
                }
                iPTMigrationElement.EndComplexElement("PTSAVEDSEARCH");
                return iPTMigrationElement;
            }
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[3]
            {
                "PTSnapshotQuery.Export",
                "pMigrationConfigBag",
                pMigrationConfigBag
            });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Reads an element written by Export, as a non-master element. Missing arrays become empty
    /// rather than null, and booleans are true only for exactly 1, so a stored 2 reads as false.
    /// The method ends by pushing all fields onto the request and building the query, so the object
    /// can search right after import.
    /// </summary>
    public override void Import(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
    {
        try
        {
            lock (GetSynchronizeLock())
            {
                bool isMasterElement = false;
                ImportBasic(spME, pMigrationConfigBag);
                spME.BeginComplexElement("PTSAVEDSEARCH", isMasterElement);
                // An existing request is kept; only a missing one is fetched from the session.
                if (null == m_spSearchRequest)
                {
                    m_spSearchRequest = GetInternalSession().GetSession().GetSearchRequest();
                }
                m_lbLimitByLocale = 1 == MigrationHelpers.PXINT_LOAD(spME, "LIMITBYLOCALE", 0);
                m_lbIncludeSubFolders = 1 == MigrationHelpers.PXINT_LOAD(spME, "INCLUDESUBFOLDERS", 0);
                // Each scalar falls back to its current field value, so an absent key keeps the
                // constructor default or whatever value was there before.
                m_lSkipResults = MigrationHelpers.PXINT_LOAD(spME, "SKIPRESULTS", m_lSkipResults);
                m_lMaxNumGroups = MigrationHelpers.PXINT_LOAD(spME, "MAXNUMGROUPS", m_lMaxNumGroups);
                m_lFilterID = MigrationHelpers.PXINT_LOAD(spME, "FILTERID", m_lFilterID);
                m_lMaxResults = MigrationHelpers.PXINT_LOAD(spME, "MAXRESULTS", m_lMaxResults);
                m_lAppTypeMask = MigrationHelpers.PXINT_LOAD(spME, "SEARCHACROSS", m_lAppTypeMask);
                m_lAbsTypeMask = MigrationHelpers.PXINT_LOAD(spME, "ABSTRACTTYPES", m_lAbsTypeMask);
                if (spME.ChildElementExists("CLASSIDS"))
                {
                    string[] elementNames = new string[1] { "ELEMENT" };
                    m_vsaClassIDs = MigrationHelpers.PXARRAY1D_LOAD(spME, "CLASSIDS", "CLASSID", elementNames);
                }
                else
                {
                    m_vsaClassIDs = new object[0];
                }
                if (spME.ChildElementExists("COMMUNITIES"))
                {
                    MigrationReference[] array = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "COMMUNITIES");
                    int num = array.Length;
                    m_vsaCommunityIDs = new object[num];
                    for (int i = 0; i < num; i++)
                    {
                        m_vsaCommunityIDs[i] = array[i].GetObjectID();
                    }
                }
                else
                {
                    m_vsaCommunityIDs = new object[0];
                }
                if (spME.ChildElementExists("DOCFOLDERS"))
                {
                    MigrationReference[] array2 = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "DOCFOLDERS");
                    int num2 = array2.Length;
                    m_vsaDocFolders = new object[num2];
                    for (int j = 0; j < num2; j++)
                    {
                        m_vsaDocFolders[j] = array2[j].GetObjectID();
                    }
                }
                else
                {
                    m_vsaDocFolders = new object[0];
                }
                if (spME.ChildElementExists("ADMINFOLDERS"))
                {
                    MigrationReference[] array3 = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "ADMINFOLDERS");
                    int num3 = array3.Length;
                    m_vsaAdminFolders = new object[num3];
                    for (int k = 0; k < num3; k++)
                    {
                        m_vsaAdminFolders[k] = array3[k].GetObjectID();
                    }
                }
                else
                {
                    m_vsaAdminFolders = new object[0];
                }
                if (spME.ChildElementExists("CONTENTPORTLETS"))
                {
                    MigrationReference[] array4 = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "CONTENTPORTLETS");
                    int num4 = array4.Length;
                    m_vsaContentPortlets = new object[num4];
                    for (int l = 0; l < num4; l++)
                    {
                        m_vsaContentPortlets[l] = array4[l].GetObjectID();
                    }
                }
                else
                {
                    m_vsaContentPortlets = new object[0];
                }
                m_lbKWIC = 1 == MigrationHelpers.PXINT_LOAD(spME, "DOKWIC", 0);
                m_lbSpellCheck = 1 == MigrationHelpers.PXINT_LOAD(spME, "DOSPELLCHECK", 0);
                m_lbBestBets = 1 == MigrationHelpers.PXINT_LOAD(spME, "DOBESTBETS", 0);
                m_bSubscribeEnabled = 1 == MigrationHelpers.PXINT_LOAD(spME, "ISSUBSCRIBABLE", 0);
                m_lQueryTimeOut = MigrationHelpers.PXINT_LOAD(spME, "QUERYTIMEOUT", m_lQueryTimeOut);
                m_strLanguage = MigrationHelpers.PXSTRING_LOAD(spME, "SEARCHLANGUAGE", m_strLanguage);
                m_strQueryType = MigrationHelpers.PXSTRING_LOAD(spME, "QUERYTYPE", m_strQueryType);
                // Without ORDERBY the previous order stays. The direction multiplies the ID: ID 7
                // with direction -1 gives -7, matching how Export split it.
                if (spME.ChildElementExists("ORDERBY"))
                {
                    MigrationReference migrationReference = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "ORDERBY");
                    m_lOrderProp = migrationReference.GetObjectID();
                    if (spME.ChildElementExists("ORDERBYDIR"))
                    {
                        m_lOrderProp *= MigrationHelpers.PXINT_LOAD(spME, "ORDERBYDIR", 1);
                    }
                }
                if (spME.ChildElementExists("RETURNPROPS"))
                {
                    MigrationReference[] array5 = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "RETURNPROPS");
                    int num5 = array5.Length;
                    m_vsaReturnProps = new object[num5];
                    for (int m = 0; m < num5; m++)
                    {
                        m_vsaReturnProps[m] = array5[m].GetObjectID();
                    }
                }
                else
                {
                    m_vsaReturnProps = new object[0];
                }
                m_strGroupByProp = MigrationHelpers.PXSTRING_LOAD(spME, "GROUPBYPROP", m_strGroupByProp);
                m_strSimpleStringQuery = MigrationHelpers.PXSTRING_LOAD(spME, "SIMPLESTRINGQUERY", m_strSimpleStringQuery);
                // The filter is rebuilt only when FILTERID is non-zero and the element exists. A
                // non-zero ID without the element leaves m_spFilter as it was, and the setup step
                // then builds the advanced query from it.
                if (m_lFilterID != 0 && spME.ChildElementExists("SEARCHFILTER"))
                {
                    spME.BeginComplexElement("SEARCHFILTER", isMasterElement);
                    int operator_ = 0;
                    int settings = 0;
                    operator_ = MigrationHelpers.PXINT_LOAD(spME, "OPERATOR", operator_);
                    settings = MigrationHelpers.PXINT_LOAD(spME, "SETTINGS", settings);
                    string searchString = MigrationHelpers.PXSTRING_LOAD(spME, "SEARCHSTRING", "");
                    // The new filter shares this object's server context and session. Serialize
                    // instead gives its filter a NullServerContext.
                    m_spFilter = new PTFilter(GetServerContext(), GetInternalSession());
                    m_spFilter.SetOperator(operator_);
                    ((IPTServerContext)m_spFilter).SetServerContextSettings(1, settings);
                    m_spFilter.SetSearchString(searchString);
                    int iType = 0;
                    // PROPFILTER is entered once just to read TYPE. The filter item has to be
                    // created with that type before it can import itself from the same element.
                    spME.BeginComplexElement("PROPFILTER", isMasterElement);
                    iType = MigrationHelpers.PXINT_LOAD(spME, "TYPE", iType);
                    spME.EndComplexElement("PROPFILTER");
                    IPTPropertyFilterItem pTPropertyFilterItem = m_spFilter.GetNewFilterItem(iType);
                    pTPropertyFilterItem.Import(spME, "PROPFILTER");
                    m_spFilter.SetPropertyFilter(pTPropertyFilterItem);
                    spME.EndComplexElement("SEARCHFILTER");
                }
                spME.EndComplexElement("PTSAVEDSEARCH");
                // Runs after the element is closed, using the fields just loaded.
                SetupSearchRequestAfterSerialization();
            }
        }
        catch (Exception e)
        {
            string status = Global.DescribeFuncForError(e, new object[5]
            {
                "PTSnapshotQuery.Import",
                "spME",
                spME,
                "pMigrationConfigBag",
                pMigrationConfigBag
            });
            logger.Warn(e, status);
            throw XPException.GetInstance(status, e);
        }
    }

    /// <summary>
    /// Stores or loads the saved search through a property bag, after the base class has handled
    /// its own part. Storing requires a request and a query and recaptures settings from them
    /// first. Loading creates a request when none is held and rebuilds the query at the end. Unlike
    /// Export, ORDERBY stays a signed int and COLLABPROJECTS is included.
    /// </summary>
    public override void Serialize(IXPPropertyBag spBag, bool bStoring)
    {
        lock (GetSynchronizeLock())
        {
            base.Serialize(spBag, bStoring);
            if (null == m_spSearchRequest)
            {
                if (bStoring)
                {
                    ThrowException("Cannot prepare a Saved Search without initializing it with a SearchRequest first.", -2147205117);
                }
                else
                {
                    m_spSearchRequest = GetInternalSession().GetSession().GetSearchRequest();
                }
            }
            // RefreshSettings runs before anything is written, so the bag receives the request's
            // current settings rather than stale fields.
            if (bStoring && !RefreshSettings())
            {
                ThrowException("Cannot store a Saved Search without initializing it with a SearchQuery first.", -2147205117);
            }
            if (bStoring)
            {
                PTBasePersist.PXINT_SAVE(spBag, "LIMITBYLOCALE", m_lbLimitByLocale ? 1 : 0);
                PTBasePersist.PXINT_SAVE(spBag, "INCLUDESUBFOLDERS", m_lbIncludeSubFolders ? 1 : 0);
                PTBasePersist.PXINT_SAVE(spBag, "SKIPRESULTS", m_lSkipResults);
                PTBasePersist.PXINT_SAVE(spBag, "MAXNUMGROUPS", m_lMaxNumGroups);
                PTBasePersist.PXINT_SAVE(spBag, "FILTERID", m_lFilterID);
                PTBasePersist.PXINT_SAVE(spBag, "MAXRESULTS", m_lMaxResults);
                PTBasePersist.PXINT_SAVE(spBag, "SEARCHACROSS", m_lAppTypeMask);
                PTBasePersist.PXINT_SAVE(spBag, "ABSTRACTTYPES", m_lAbsTypeMask);
                PTBasePersist.PXARRAY1D_SAVE(spBag, "CLASSIDS", m_vsaClassIDs);
                PTBasePersist.PXARRAY1D_SAVE(spBag, "COMMUNITYIDS", m_vsaCommunityIDs);
                PTBasePersist.PXARRAY1D_SAVE(spBag, "DOCFOLDERS", m_vsaDocFolders);
                PTBasePersist.PXARRAY1D_SAVE(spBag, "ADMINFOLDERS", m_vsaAdminFolders);
                PTBasePersist.PXARRAY1D_SAVE(spBag, "COLLABPROJECTS", m_vsaCollabProjects);
                PTBasePersist.PXARRAY1D_SAVE(spBag, "CONTENTPORTLETS", m_vsaContentPortlets);
                PTBasePersist.PXARRAY1D_SAVE(spBag, "RETURNPROPS", m_vsaReturnProps);
            }
            else
            {
                // Reading treats any non-zero value as true, whereas Import requires exactly 1.
                // Arrays default to empty arrays.
                m_lbLimitByLocale = 0 != PTBasePersist.PXINT_LOAD(spBag, "LIMITBYLOCALE", 0);
                m_lbIncludeSubFolders = 0 != PTBasePersist.PXINT_LOAD(spBag, "INCLUDESUBFOLDERS", 0);
                m_lSkipResults = PTBasePersist.PXINT_LOAD(spBag, "SKIPRESULTS", m_lSkipResults);
                m_lMaxNumGroups = PTBasePersist.PXINT_LOAD(spBag, "MAXNUMGROUPS", m_lMaxNumGroups);
                m_lFilterID = PTBasePersist.PXINT_LOAD(spBag, "FILTERID", m_lFilterID);
                m_lMaxResults = PTBasePersist.PXINT_LOAD(spBag, "MAXRESULTS", m_lMaxResults);
                m_lAppTypeMask = PTBasePersist.PXINT_LOAD(spBag, "SEARCHACROSS", m_lAppTypeMask);
                m_lAbsTypeMask = PTBasePersist.PXINT_LOAD(spBag, "ABSTRACTTYPES", m_lAbsTypeMask);
                m_vsaClassIDs = PTBasePersist.PXARRAY1D_LOAD(spBag, "CLASSIDS", new object[0]);
                m_vsaCommunityIDs = PTBasePersist.PXARRAY1D_LOAD(spBag, "COMMUNITYIDS", new object[0]);
                m_vsaDocFolders = PTBasePersist.PXARRAY1D_LOAD(spBag, "DOCFOLDERS", new object[0]);
                m_vsaAdminFolders = PTBasePersist.PXARRAY1D_LOAD(spBag, "ADMINFOLDERS", new object[0]);
                m_vsaCollabProjects = PTBasePersist.PXARRAY1D_LOAD(spBag, "COLLABPROJECTS", new object[0]);
                m_vsaContentPortlets = PTBasePersist.PXARRAY1D_LOAD(spBag, "CONTENTPORTLETS", new object[0]);
                m_vsaReturnProps = PTBasePersist.PXARRAY1D_LOAD(spBag, "RETURNPROPS", new object[0]);
            }
            // When storing, an empty subscriber list writes no SUBSCRIBERS key. When reading, the
            // key is always tried, and a missing key leaves the list unchanged.
            if (!bStoring || (bStoring && 0 < m_listSubscribers.GetSize()))
            {
                if (bStoring)
                {
                    object[] array = new object[m_listSubscribers.GetSize()];
                    for (int i = 0; i < m_listSubscribers.GetSize(); i++)
                    {
                        array[i] = m_listSubscribers.GetElement(i);
                    }
                    PTBasePersist.PXARRAY1D_SAVE(spBag, "SUBSCRIBERS", array);
                }
                else
                {
                    object[] array2 = PTBasePersist.PXARRAY1D_LOAD(spBag, "SUBSCRIBERS", null);
                    if (null != array2)
                    {
                        for (int j = 0; j < array2.Length; j++)
                        {
                            // Entries are appended to whatever the list already holds; the list is
                            // not cleared first.
                            m_listSubscribers.Add(array2[j]);
                        }
                    }
                }
            }
            if (bStoring)
            {
                PTBasePersist.PXINT_SAVE(spBag, "DOKWIC", m_lbKWIC ? 1 : 0);
                PTBasePersist.PXINT_SAVE(spBag, "DOSPELLCHECK", m_lbSpellCheck ? 1 : 0);
                PTBasePersist.PXINT_SAVE(spBag, "DOBESTBETS", m_lbBestBets ? 1 : 0);
                PTBasePersist.PXINT_SAVE(spBag, "ISSUBSCRIBABLE", m_bSubscribeEnabled ? 1 : 0);
                PTBasePersist.PXINT_SAVE(spBag, "QUERYTIMEOUT", m_lQueryTimeOut);
                PTBasePersist.PXSTRING_SAVE(spBag, "QUERYTYPE", m_strQueryType);
                PTBasePersist.PXSTRING_SAVE(spBag, "SEARCHLANGUAGE", m_strLanguage);
                PTBasePersist.PXINT_SAVE(spBag, "ORDERBY", m_lOrderProp);
                PTBasePersist.PXSTRING_SAVE(spBag, "GROUPBYPROP", m_strGroupByProp);
                PTBasePersist.PXSTRING_SAVE(spBag, "SIMPLESTRINGQUERY", m_strSimpleStringQuery);
            }
            else
            {
                m_lbKWIC = 0 != PTBasePersist.PXINT_LOAD(spBag, "DOKWIC", 0);
                m_lbSpellCheck = 0 != PTBasePersist.PXINT_LOAD(spBag, "DOSPELLCHECK", 0);
                m_lbBestBets = 0 != PTBasePersist.PXINT_LOAD(spBag, "DOBESTBETS", 0);
                m_bSubscribeEnabled = 0 != PTBasePersist.PXINT_LOAD(spBag, "ISSUBSCRIBABLE", 0);
                m_lQueryTimeOut = PTBasePersist.PXINT_LOAD(spBag, "QUERYTIMEOUT", m_lQueryTimeOut);
                m_strQueryType = PTBasePersist.PXSTRING_LOAD(spBag, "QUERYTYPE", m_strQueryType);
                m_strLanguage = PTBasePersist.PXSTRING_LOAD(spBag, "SEARCHLANGUAGE", m_strLanguage);
                m_lOrderProp = PTBasePersist.PXINT_LOAD(spBag, "ORDERBY", m_lOrderProp);
                m_strGroupByProp = PTBasePersist.PXSTRING_LOAD(spBag, "GROUPBYPROP", m_strGroupByProp);
                m_strSimpleStringQuery = PTBasePersist.PXSTRING_LOAD(spBag, "SIMPLESTRINGQUERY", m_strSimpleStringQuery);
            }
            // The filter is written or read only when FILTERID is non-zero.
            if (0 != m_lFilterID)
            {
                if (!bStoring)
                {
                    // Built with a NullServerContext and loaded from the nested SEARCHFILTER bag.
                    m_spFilter = new PTFilter(new NullServerContext(null), GetInternalSession());
                    IXPPropertyBag spBag2 = PTBasePersist.PXPROPERTYBAG_LOAD(spBag, "SEARCHFILTER", null);
                    ((IPTPersist)m_spFilter).Load(spBag2);
                }
                else
                {
                    // The filter is saved to XML, that XML is loaded into a new bag, and the bag
                    // is nested under SEARCHFILTER.
                    IXPPropertyBag iXPPropertyBag = PortalObjectsFactory.CreatePropertyBag();
                    iXPPropertyBag.LoadFromXML(((IPTPersist)m_spFilter).SaveToXML(0));
                    PTBasePersist.PXPROPERTYBAG_SAVE(spBag, "SEARCHFILTER", iXPPropertyBag);
                }
            }
            // Loading ends by applying the loaded fields to the request and building the query.
            if (!bStoring)
            {
                SetupSearchRequestAfterSerialization();
            }
        }
    }

    /// <summary>
    /// Pushes every field onto m_spSearchRequest under its numbered setting, then replaces
    /// m_spSearchQuery with a query built from that request. It needs a non-null request and a
    /// non-null language string. Loading calls it, and so does each impersonated search.
    /// </summary>
    private void SetupSearchRequestAfterSerialization()
    {
        // Each setting number pairs with the same field that RefreshSettings reads it back into,
        // so a value written here is the one recaptured on storing.
        m_spSearchRequest.SetSettings(23, m_lbIncludeSubFolders);
        m_spSearchRequest.SetSettings(2, m_lbLimitByLocale);
        // An empty language or "xx" in any case leaves setting 1 as the request has it. A value
        // such as "en" is set.
        if (m_strLanguage.Length > 0 && 0 != XPStringUtility.CompareIgnoreCase(m_strLanguage, "xx"))
        {
            m_spSearchRequest.SetSettings(1, m_strLanguage);
        }
        m_spSearchRequest.SetSettings(10, m_lSkipResults);
        m_spSearchRequest.SetSettings(11, m_lMaxResults);
        m_spSearchRequest.SetSettings(52, m_lMaxNumGroups);
        m_spSearchRequest.SetSettings(15, m_lAppTypeMask);
        m_spSearchRequest.SetSettings(16, m_lAbsTypeMask);
        // Null arrays are skipped by PassArrayToSearchRequest, so the request keeps its own value
        // for those settings.
        PassArrayToSearchRequest(17, m_vsaClassIDs);
        PassArrayToSearchRequest(25, m_vsaCommunityIDs);
        PassArrayToSearchRequest(20, m_vsaDocFolders);
        PassArrayToSearchRequest(21, m_vsaAdminFolders);
        PassArrayToSearchRequest(75, m_vsaCollabProjects);
        PassArrayToSearchRequest(73, m_vsaContentPortlets);
        // When passing the return properties fails with error code -2147204347, the list is
        // filtered and passed again. Any other error code is rethrown.
        try
        {
            PassArrayToSearchRequest(40, m_vsaReturnProps);
        }
        catch (PTException ptException)
        {
            int errorCode = ptException.GetErrorCode();
            if (errorCode == -2147204347)
            {
                XPArrayList xPArrayList = new XPArrayList(m_vsaReturnProps.Length);
                IPTObjectManager properties = GetInternalSession().GetSession().GetProperties();
                // A property is dropped when the current user cannot access it at level 3, when
                // its characteristic 2 is 0, or when checking or opening it throws a PTException
                // with -2147205120. Any other exception in the loop is ignored and the property is
                // kept. For IDs {1, 5, 9} with 5 inaccessible, {1, 9} is passed.
                for (int i = 0; i < m_vsaReturnProps.Length; i++)
                {
                    try
                    {
                        if (!properties.IsObjectAccessible(XPConvert.ToInteger(m_vsaReturnProps[i]), GetInternalSession().GetSessionInfo().GetCurrentUserID(), 3))
                        {
                            logger.Warn("Property with ID " + m_vsaReturnProps[i] + " is not accessible.  Removing from list of Return Fields.");
                            continue;
                        }
                        IPTProperty iPTProperty = (IPTProperty)properties.Open(XPConvert.ToInteger(m_vsaReturnProps[i]), false);
                        int characteristicsAsInt = iPTProperty.GetCharacteristicsAsInt(2);
                        if (0 == characteristicsAsInt)
                        {
                            logger.Warn("Removing non-searchable Property with ID " + m_vsaReturnProps[i] + " from Return Fields.");
                            continue;
                        }
                    }
                    catch (Exception ex)
                    {
                        if (ex is PTException pTException)
                        {
                            int errorCode2 = pTException.GetErrorCode();
                            if (errorCode2 == -2147205120)
                            {
                                logger.Warn("Property with ID " + m_vsaReturnProps[i] + " is not accessible.  Removing from Return Fields.");
                                continue;
                            }
                        }
                    }
                    xPArrayList.Add(m_vsaReturnProps[i]);
                }
                // Only the request receives the filtered list. m_vsaReturnProps still holds every
                // ID, so the same filtering runs again at the next setup.
                PassArrayToSearchRequest(40, xPArrayList.ToArray());
            }
            else
            {
                throw ptException;
            }
        }
        m_spSearchRequest.SetSettings(30, m_lbKWIC);
        m_spSearchRequest.SetSettings(31, m_lbSpellCheck);
        m_spSearchRequest.SetSettings(32, m_lbBestBets);
        // Only a positive timeout is applied. The default of -1 leaves setting 33 untouched.
        if (m_lQueryTimeOut > 0)
        {
            m_spSearchRequest.SetSettings(33, m_lQueryTimeOut);
        }
        m_spSearchRequest.SetSettings(34, m_strQueryType);
        m_spSearchRequest.SetSettings(35, m_lOrderProp);
        if (null != m_strGroupByProp)
        {
            m_spSearchRequest.SetSettings(50, m_strGroupByProp);
        }
        // A non-zero FILTERID builds an advanced query from m_spFilter. Otherwise the simple
        // string, which may be empty, becomes a basic query.
        if (0 != m_lFilterID)
        {
            logger.Info("Creating advanced query");
            m_spSearchQuery = m_spSearchRequest.CreateAdvancedQuery(m_spFilter);
        }
        else
        {
            logger.Info("Creating simple query");
            m_spSearchQuery = m_spSearchRequest.CreateBasicQuery(m_strSimpleStringQuery, null);
        }
    }

    /// <summary>
    /// Copies the request's settings and the query's content into the fields. It returns false only
    /// when the request or the query is missing, and true otherwise. Each setting is read in its
    /// own try, so a failed read leaves that field at its previous value while the remaining fields
    /// still update.
    /// </summary>
    private bool RefreshSettings()
    {
        if (null == m_spSearchRequest || null == m_spSearchQuery)
        {
            return false;
        }
        bool flag = false;
        Exception ex = null;
        try
        {
            // Reset before the read, so a string query clears any earlier filter. If the read
            // throws, the branch below replaces both values.
            m_lFilterID = 0;
            m_spFilter = null;
            m_strSimpleStringQuery = m_spSearchQuery.GetContentAsString();
            flag = true;
        }
        catch (Exception ex2)
        {
            ex = ex2;
        }
        // Content that cannot be read as a string is taken as a filter and marked with FILTERID 1.
        if (!flag)
        {
            m_spFilter = m_spSearchQuery.GetContentAsIPTFilter();
            m_lFilterID = 1;
        }
        try
        {
            m_lbIncludeSubFolders = 0 != m_spSearchRequest.GetSettingsAsInt(23);
        }
        catch (Exception ex3)
        {
            ex = ex3;
        }
        try
        {
            m_lbLimitByLocale = 0 != m_spSearchRequest.GetSettingsAsInt(2);
        }
        catch (Exception ex4)
        {
            ex = ex4;
        }
        try
        {
            m_lSkipResults = m_spSearchRequest.GetSettingsAsInt(10);
        }
        catch (Exception ex5)
        {
            ex = ex5;
        }
        try
        {
            m_lMaxResults = m_spSearchRequest.GetSettingsAsInt(11);
        }
        catch (Exception ex6)
        {
            ex = ex6;
        }
        try
        {
            m_lMaxNumGroups = m_spSearchRequest.GetSettingsAsInt(52);
        }
        catch (Exception ex7)
        {
            ex = ex7;
        }
        try
        {
            m_lAbsTypeMask = m_spSearchRequest.GetSettingsAsInt(16);
        }
        catch (Exception ex8)
        {
            ex = ex8;
        }
        try
        {
            m_vsaClassIDs = m_spSearchRequest.GetSettingsAsObject1DArray(17);
        }
        catch (Exception ex9)
        {
            ex = ex9;
        }
        try
        {
            m_lAppTypeMask = m_spSearchRequest.GetSettingsAsInt(15);
        }
        catch (Exception ex10)
        {
            ex = ex10;
        }
        try
        {
            m_vsaDocFolders = m_spSearchRequest.GetSettingsAsObject1DArray(20);
        }
        catch (Exception ex11)
        {
            ex = ex11;
        }
        try
        {
            m_vsaAdminFolders = m_spSearchRequest.GetSettingsAsObject1DArray(21);
        }
        catch (Exception ex12)
        {
            ex = ex12;
        }
        try
        {
            m_vsaCollabProjects = m_spSearchRequest.GetSettingsAsObject1DArray(75);
        }
        catch (Exception ex13)
        {
            ex = ex13;
        }
        try
        {
            m_vsaContentPortlets = m_spSearchRequest.GetSettingsAsObject1DArray(73);
        }
        catch (Exception ex14)
        {
            ex = ex14;
        }
        try
        {
            m_vsaCommunityIDs = m_spSearchRequest.GetSettingsAsObject1DArray(25);
        }
        catch (Exception ex15)
        {
            ex = ex15;
        }
        try
        {
            m_lbKWIC = 0 != m_spSearchRequest.GetSettingsAsInt(30);
        }
        catch (Exception ex16)
        {
            ex = ex16;
        }
        try
        {
            m_lbSpellCheck = 0 != m_spSearchRequest.GetSettingsAsInt(31);
        }
        catch (Exception ex17)
        {
            ex = ex17;
        }
        try
        {
            m_lbBestBets = 0 != m_spSearchRequest.GetSettingsAsInt(32);
        }
        catch (Exception ex18)
        {
            ex = ex18;
        }
        try
        {
            m_lQueryTimeOut = m_spSearchRequest.GetSettingsAsInt(33);
        }
        catch (Exception ex19)
        {
            ex = ex19;
        }
        try
        {
            m_strQueryType = m_spSearchRequest.GetSettingsAsString(34);
        }
        catch (Exception ex20)
        {
            ex = ex20;
        }
        try
        {
            m_strLanguage = m_spSearchRequest.GetSettingsAsString(1);
        }
        catch (Exception ex21)
        {
            ex = ex21;
        }
        try
        {
            m_lOrderProp = m_spSearchRequest.GetSettingsAsInt(35);
        }
        catch (Exception ex22)
        {
            ex = ex22;
        }
        try
        {
            // Read only while null, so return properties set through SetReturnProps or loaded from
            // persistence are not overwritten by the request.
            if (null == m_vsaReturnProps)
            {
                m_vsaReturnProps = m_spSearchRequest.GetSettingsAsObject1DArray(40);
            }
        }
        catch (Exception ex23)
        {
            ex = ex23;
        }
        try
        {
            m_strGroupByProp = m_spSearchRequest.GetSettingsAsString(50);
        }
        catch (Exception ex24)
        {
            ex = ex24;
        }
        // Reached whenever both the request and the query are present, however many reads failed.
        return true;
    }

    /// <summary>
    /// Converts each element with XPConvert.ToInteger and sets the resulting int array on the
    /// request. Null skips the setting entirely, while an empty array sets an empty int array. The
    /// value must be an object array, or the cast throws.
    /// </summary>
    private void PassArrayToSearchRequest(int set, object v)
    {
        if (null != v)
        {
            object[] array = (object[])v;
            int num = array.Length;
            int[] array2 = new int[num];
            for (int i = 0; i < num; i++)
            {
                object v2 = array[i];
                int integer = XPConvert.ToInteger(v2);
                array2[i] = integer;
            }
            m_spSearchRequest.SetSettings(set, array2);
        }
    }

    /// <summary>
    /// Boxes each int into a new object array; null stays null.
    /// </summary>
    private object[] CopyToObjectArray(int[] v)
    {
        if (null == v)
        {
            return null;
        }
        int num = v.Length;
        object[] array = new object[num];
        for (int i = 0; i < num; i++)
        {
            array[i] = v[i];
        }
        return array;
    }

    public static void QueryParametersRequiredForUpgrade(PTUpgradeManager um)
    {
    }

    /// <summary>
    /// Runs two steps chosen by the version being upgraded from. For 4.5 or earlier, each
    /// publication row becomes a saved search with its filter, folders, order and access list, the
    /// publication table records the new ID, and publication data is removed afterwards. For any
    /// version below 6.0, saved searches without RETURNPROPS get {1, 2, 4}. An upgrade from 4.5
    /// runs both steps.
    /// </summary>
    public static void PerformUpgrade(PTUpgradeManager um)
    {
        if (um.GetVersionUpgradingFrom() <= 4.5)
        {
            logger.Info("Beginning upgrade of publication objects");
            try
            {
                string query = SearchPkgSQL.GetQuery("SELECT_PUBLICATION_INFO");
                InternalSession internalSession = um.GetInternalSession();
                IOKDBCursor iOKDBCursor = internalSession.CreateCursor(query, 7200);
                IOKDBResultSet resultSet = iOKDBCursor.Open(-1);
                int numRows = resultSet.GetNumRows();
                // Each publication has its own try, so a failure records an error and the next row
                // proceeds.
                for (int i = 0; i < numRows; i++)
                {
                    IOKDBRow row = resultSet.GetRow(i);
                    string sVal = "<Unknown Pub Name>";
                    string value = "";
                    int int2 = 0;
                    int int3 = 0;
                    IPTServerContext iPTServerContext = null;
                    try
                    {
                        sVal = row.GetString("NAME");
                        value = row.GetString("DESCRIPTION");
                        int2 = row.GetInt("OBJECTID");
                        int3 = row.GetInt("FOLDERID");
                        IPTAccessList iPTAccessList = null;
                        // Loads the publication's stored properties under class 33 and searches
                        // their XML text for operator values 11 and 12. A match records an error,
                        // but conversion of this publication continues.
                        IXPPropertyBag iXPPropertyBag = um.LoadObjectProperties(33, int2);
                        string text = iXPPropertyBag.SaveToXML(0);
                        if (-1 != XPStringUtility.IndexOf(text, "<I N=\"OP\">11<") || -1 != XPStringUtility.IndexOf(text, "<I N=\"OP\">12<"))
                        {
                            string message = "Publication with ID " + int2 + ", titled, " + sVal + ", appears to contain a regular expression operator not supported in the 5.0 server.  Please reformat this filter to avoid use of this operator.";
                            um.RecordErrorAndContinue(message);
                        }
                        PTFilter pTFilter;
                        // A publication whose SEARCHFILTER cannot be read is skipped with only an
                        // info log, not recorded as an error.
                        try
                        {
                            pTFilter = (PTFilter)PortalObjectsFactory.CreateSearchFilter();
                            pTFilter.Serialize((IXPPropertyBag)iXPPropertyBag.ReadAsObject("SEARCHFILTER"), false);
                        }
                        catch (Exception)
                        {
                            logger.Info("Skipping publication " + int2 + " due to lack of search filter.");
                            continue;
                        }
                        string searchString = pTFilter.GetSearchString();
                        // An empty search string becomes "*".
                        if (0 == searchString.Length)
                        {
                            pTFilter.SetSearchString("*");
                        }
                        IPTPropertyFilterItem propertyFilter = pTFilter.GetPropertyFilter();
                        // A single statement at the root (type 1) is wrapped in a clauses item
                        // (type 2) that takes the filter's operator, because
                        // ConvertRelativePublication rejects any other root type.
                        if (null != propertyFilter && 1 == propertyFilter.GetType())
                        {
                            int @operator = pTFilter.GetOperator();
                            IPTPropertyFilterClauses iPTPropertyFilterClauses = (IPTPropertyFilterClauses)pTFilter.GetNewFilterItem(2);
                            iPTPropertyFilterClauses.AddItem(propertyFilter, -1);
                            iPTPropertyFilterClauses.SetOperator(@operator);
                            pTFilter.ClearPropertyFilter();
                            pTFilter.SetPropertyFilter(iPTPropertyFilterClauses);
                        }
                        if (!ConvertRelativePublication(pTFilter, iXPPropertyBag))
                        {
                            um.RecordErrorAndContinue("Unable to convert relative datetime settings for publication " + sVal + ".");
                        }
                        // Values at or below 0 or above 10 become 10, so 25 and 0 give 10 while 7
                        // stays 7. The result goes to setting 11.
                        int num = 0;
                        num = PTBasePersist.PXINT_LOAD(iXPPropertyBag, "ISSUEMAXCARDS", 10);
                        if (0 >= num || 10 < num)
                        {
                            num = 10;
                        }
                        object[][] array = PTBasePersist.PXARRAY2D_LOAD(iXPPropertyBag, "FOLDERS", null);
                        logger.Info("Retrieved Publication, " + sVal + ", creating a corresponding saved search");
                        // The request comes from the upgrade manager's session. The query is built
                        // from the converted filter before the settings are applied.
                        IPTSearchRequest searchRequest = internalSession.GetSession().GetSearchRequest();
                        IPTSearchQuery searchQuery = searchRequest.CreateAdvancedQuery(pTFilter);
                        searchRequest.SetSettings(11, num);
                        // The first row of FOLDERS supplies the folder IDs for setting 20, and
                        // setting 17 gets the single class ID 18.
                        int num2 = array[0].Length;
                        int[] newval = new int[num2];
                        for (int j = 0; j < num2; j++)
                        {
                            newval[j] = XPConvert.ToInteger(array[0][j]);
                        }
                        searchRequest.SetSettings(20, newval);
                        int[] newval2 = new int[1] { 18 };
                        searchRequest.SetSettings(17, newval2);
                        object[][] array2 = PTBasePersist.PXARRAY2D_LOAD(iXPPropertyBag, "ORDER", null);
                        // ORDER row 0 holds the property ID and row 1 the direction. The VALUETYPE
                        // of the last looked-up row decides, and a non-searchable row forces 0.
                        // Types 3, 5 and 7 keep the property, negated unless the direction is 1,
                        // so ID 12 with direction 2 gives -12. Any other type, or no ORDER, sets
                        // -3.
                        if (array2 != null && array2.Length > 0 && array2[0].Length > 0)
                        {
                            object obj = array2[0][0];
                            object obj2 = array2[1][0];
                            int num3 = XPConvert.ToInteger(obj);
                            int num4 = 0;
                            query = SearchPkgSQL.GetQuery("SELECT_PUBLICATION_INFO_TYPE");
                            IOKDBCursor iOKDBCursor2 = internalSession.CreateCursor(query, 7200);
                            iOKDBCursor2.SetInt(0, num3);
                            IOKDBResultSet resultSet2 = iOKDBCursor2.Open(-1);
                            int numRows2 = resultSet2.GetNumRows();
                            for (int k = 0; k < numRows2; k++)
                            {
                                IOKDBRow row2 = resultSet2.GetRow(k);
                                num4 = row2.GetInt("VALUETYPE");
                                if (0 == row2.GetInt("SEARCHABLE"))
                                {
                                    um.RecordErrorAndContinue("Order by property for publication " + sVal + " cannot be converted as it is marked as non-searchable. Defaulting to card created descending order.");
                                    num4 = 0;
                                }
                            }
                            if (3 == num4 || 5 == num4 || 7 == num4)
                            {
                                num3 = ((1 == XPConvert.ToInteger(obj2)) ? num3 : (-num3));
                                searchRequest.SetSettings(35, num3);
                            }
                            else
                            {
                                searchRequest.SetSettings(35, -3);
                            }
                        }
                        else
                        {
                            searchRequest.SetSettings(35, -3);
                        }
                        XPArrayList xPArrayList = new XPArrayList();
                        query = SearchPkgSQL.GetQuery("SELECT_PUBLICATION_SECURITY");
                        IOKDBCursor iOKDBCursor3 = internalSession.CreateCursor(query, 7200);
                        iOKDBCursor3.SetInt(0, int2);
                        IOKDBResultSet resultSet3 = iOKDBCursor3.Open(-1);
                        int numRows3 = resultSet3.GetNumRows();
                        for (int l = 0; l < numRows3; l++)
                        {
                            IOKDBRow row3 = resultSet3.GetRow(l);
                            ACLSet aCLSet = new ACLSet();
                            aCLSet.UserGroupID = row3.GetInt("GROUPID");
                            aCLSet.AccessLevel = row3.GetInt("ACCESSLEVEL");
                            xPArrayList.Add(aCLSet);
                        }
                        // Created in the publication's folder. SetSearchRequest and SetSearchQuery
                        // only hold the objects here; their settings are captured when Store
                        // serializes the saved search.
                        IPTSavedSearch pTSavedSearch = (IPTSavedSearch)internalSession.GetSession().GetSavedSearches().Create(int3);
                        pTSavedSearch.SetSearchRequest(searchRequest);
                        pTSavedSearch.SetSearchQuery(searchQuery);
                        ((IPTLocalizable)pTSavedSearch).SetName(sVal);
                        ((IPTLocalizable)pTSavedSearch).SetDescription(value);
                        iPTServerContext = (IPTServerContext)pTSavedSearch;
                        iPTAccessList = iPTServerContext.GetACL();
                        iPTAccessList.ClearCompletely();
                        // Negative group IDs are added as type 1 with the sign dropped, other IDs
                        // as type 2, and 0 is skipped. For example, -5 becomes type 1 with ID 5.
                        for (int m = 0; m < xPArrayList.GetSize(); m++)
                        {
                            int num5 = ((ACLSet)xPArrayList.GetElement(m)).UserGroupID;
                            int num6;
                            if (num5 < 0)
                            {
                                num6 = 1;
                                num5 = -num5;
                            }
                            else
                            {
                                num6 = 2;
                            }
                            if (0 != num5)
                            {
                                iPTAccessList.Add(num6, num5, ((ACLSet)xPArrayList.GetElement(m)).AccessLevel, "", -1, false);
                            }
                        }
                    }
                    catch (PTException ptException)
                    {
                        um.RecordErrorAndContinue(ptException, "Error while storing new saved search information for name: " + sVal + ", ID: " + int2);
                    }
                    // A row that failed before its saved search was created has nothing to store.
                    if (null == iPTServerContext)
                    {
                        continue;
                    }
                    int num7 = 0;
                    logger.Info("Successfully created saved search object, preparing to store");
                    try
                    {
                        ((IPTStorable)iPTServerContext).Store();
                        num7 = iPTServerContext.GetObjectID();
                        query = SearchPkgSQL.GetQuery("STORE_SAVED_SEARCH_ID");
                        // The tokens are the new saved-search ID and the publication ID, in that
                        // order.
                        string sql = Global.ReplaceTokens(query, num7, int2);
                        logger.Info("Successfully stored saved search, updating publication table (pubID " + int2 + " to saved search ID " + num7 + ")");
                        um.PerformSQLCommand(sql);
                    }
                    catch (PTException ptException2)
                    {
                        um.RecordErrorAndContinue(ptException2, "Error while storing new saved search information for name: " + sVal + ", Publication ID: " + int2 + ", Saved Search ID: " + num7);
                    }
                }
                // Cleanup runs once, after all rows, even when some rows recorded errors. A
                // PTException outside the per-row catches skips the cleanup and the remaining
                // rows.
                query = SearchPkgSQL.GetQuery("REMOVE_OBJECT_PROPERTIES");
                um.PerformSQLCommand(query);
                query = SearchPkgSQL.GetQuery("REMOVE_OBJECT_SECURITY");
                um.PerformSQLCommand(query);
                query = SearchPkgSQL.GetQuery("REMOVE_ADMIN_FOLDER_OBJECTS");
                um.PerformSQLCommand(query);
            }
            catch (PTException exception)
            {
                um.RecordErrorAndContinue(exception, "Unrecoverable Error while converting publications, abandoning all remaining publication conversions");
            }
        }
        // Upgrades from 6.0 or later need no snapshot-query change.
        if (um.GetVersionUpgradingFrom() >= 6.0)
        {
            return;
        }
        InternalSession internalSession2 = um.GetInternalSession();
        logger.Info("Beginning upgrade of Snapshot Queries");
        try
        {
            // Written as the return property list of every saved search that has none.
            object[] defaultReturnProps = new object[3] { 1, 2, 4 };
            string query = SearchPkgSQL.GetQuery("SELECT_ALL_SAVED_SEARCHES");
            IOKDBCursor iOKDBCursor4 = internalSession2.CreateCursor(query, 7200);
            IOKDBResultSet resultSet4 = iOKDBCursor4.Open(-1);
            int numRows4 = resultSet4.GetNumRows();
            for (int n = 0; n < numRows4; n++)
            {
                IOKDBRow row4 = resultSet4.GetRow(n);
                int int4 = row4.GetInt("OBJECTID");
                IXPPropertyBag iXPPropertyBag2 = um.LoadObjectProperties(33, int4);
                // Only bags with no RETURNPROPS key are changed. A store failure is recorded and
                // the loop moves on.
                if (null == PTBasePersist.PXARRAY1D_LOAD(iXPPropertyBag2, "RETURNPROPS", null))
                {
                    PTBasePersist.PXARRAY1D_SAVE(iXPPropertyBag2, "RETURNPROPS", defaultReturnProps);
                    try
                    {
                        um.StoreObjectProperties(33, int4, iXPPropertyBag2);
                    }
                    catch (PTException exception2)
                    {
                        um.RecordErrorAndContinue(exception2, "Unable to upgrade snapshot query " + int4 + ".  Skipping to next snapshot query.");
                    }
                }
            }
        }
        catch (PTException exception3)
        {
            um.RecordErrorAndContinue(exception3, "Unrecoverable Error while upgrading snapshot queries, abandoning all remaining snapshot query upgrades");
        }
        // Logged after the loop, even when errors were recorded above.
        logger.Info("Successfully upgraded Snapshot Queries");
    }

    /// <summary>
    /// Adds a relative date clause for publications whose LATESTCARDSFILTERING is 5 or 6, and
    /// returns whether the filter is usable. A non-null root that is not clauses (type 2) returns
    /// false. Operator 2 with a non-empty root, or any other filtering value, returns true with the
    /// filter unchanged.
    /// </summary>
    public static bool ConvertRelativePublication(IPTFilter _ptFilter, IXPPropertyBag _pbag45Publication)
    {
        if (_ptFilter.GetPropertyFilter() != null && 2 != _ptFilter.GetPropertyFilter().GetType())
        {
            logger.Warn("Root Property Filter must be of type PT_FILTER_ITEM_CLAUSES.");
            return false;
        }
        IPTPropertyFilterClauses iPTPropertyFilterClauses = (IPTPropertyFilterClauses)_ptFilter.GetPropertyFilter();
        if (2 == _ptFilter.GetOperator() && null != iPTPropertyFilterClauses && 0 < iPTPropertyFilterClauses.GetCount())
        {
            return true;
        }
        int num = _pbag45Publication.ReadAsInt("LATESTCARDSFILTERING");
        logger.Info("LATESTCARDSFILTERING == " + num);
        if (5 != num && 6 != num)
        {
            logger.Info("Not upgrading LATESTCARDSFILTERING value of " + num);
            return true;
        }
        int num2 = _pbag45Publication.ReadAsInt("FILTERINGXBEFORENOWVALUE");
        logger.Info("FILTERINGXBEFORENOWVALUE == " + num2);
        int num3 = _pbag45Publication.ReadAsInt("FILTERINGXBEFORENOWUNITS");
        logger.Info("FILTERINGXBEFORENOWUNITS == " + num3);
        // The base of 60000 is scaled by unit: 2 keeps it, 3 multiplies it by 60, 4 by 1440 and 5
        // by 10080, and any other unit returns false. For unit 4 and value 2 the result is 60000
        // times 1440 times 2, which is 172800000.
        long num4 = 60000L;
        switch (num3)
        {
            default:
                logger.Warn("unexpected FILTERINGXBEFORENOWUNITS value of " + num3);
                return false;
            case 5:
                num4 *= 1440 * 7;
                break;
            case 4:
                num4 *= 1440;
                break;
            case 3:
                num4 *= 60;
                break;
            case 2:
                break;
        }
        num4 *= num2;
        logger.Info("Relative time value == " + num4);
        // The new statement uses operand 3 for filtering value 5 and 4 for 6, operator 18, and the
        // negated amount. In the example above it stores "-172800000".
        IPTPropertyFilterStatement iPTPropertyFilterStatement = (IPTPropertyFilterStatement)_ptFilter.GetNewFilterItem(1);
        iPTPropertyFilterStatement.SetOperand((5 == num) ? 3 : 4);
        iPTPropertyFilterStatement.SetOperator(18);
        iPTPropertyFilterStatement.SetValue(XPConvert.ToString(-num4));
        // A new root with operator 1 holds the statement first, then the old clauses when they are
        // non-empty. The filter's own operator is also set to 1.
        IPTPropertyFilterClauses iPTPropertyFilterClauses2 = (IPTPropertyFilterClauses)_ptFilter.GetNewFilterItem(2);
        iPTPropertyFilterClauses2.SetOperator(1);
        iPTPropertyFilterClauses2.AddItem(iPTPropertyFilterStatement, -1);
        if (null != iPTPropertyFilterClauses && 0 < iPTPropertyFilterClauses.GetCount())
        {
            iPTPropertyFilterClauses2.AddItem(iPTPropertyFilterClauses, -1);
        }
        _ptFilter.ClearPropertyFilter();
        _ptFilter.SetPropertyFilter(iPTPropertyFilterClauses2);
        _ptFilter.SetOperator(1);
        logger.Info("Updated filter with relative time clause.");
        return true;
    }

    /// <summary>
    /// Shared by the instance methods and the static upgrade routines.
    /// </summary>
    private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PTSnapshotQuery));

    /// <summary>
    /// One access entry read from SELECT_PUBLICATION_SECURITY. When the entry is added to the saved
    /// search's list, a negative UserGroupID selects entry type 1 and any other ID type 2.
    /// </summary>
    public class ACLSet
    {
        public int UserGroupID;

        public int AccessLevel;
    }
}
