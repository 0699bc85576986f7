using System;

using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.util;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.search.admin;
using com.dalrilia.server.impl.search.spi;

using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.search;

using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openlog;
using com.dalrilia.server.marshalers;
using System.Threading;

namespace com.dalrilia.server.impl.search 
{
    /// <summary>
    /// PTIndexer implements the IPTIndexer module. All public methods here should match the IPTIndexer
    /// module in terms of parameters, return values, and exceptions that can be thrown.
    /// Some essential information about PTIndexer:
    ///      * PTIndexer's methods are run inside the search server. The client should not call them remotely
    ///      * these methods run in a special request mode, called SOAP-RPC. This mode is almost identical to the regular HTTP
    ///        request mode, but is session-managed. This means that between calls to PTIndexer methods, PTIndexer objects
    ///        persist, but also allows a user session object to persist between calls.
    /// </summary>
    public class PTIndexer : com.dalrilia.server.impl.core.PTBase, IPTIndexer
    {
        /// <summary>
        /// The doctype for items that should ever be returned as search results.
        /// </summary>
        public const  string ABSTRACT_TYPE_DOCUMENT ="DOCUMENT";

        /// <summary>
        /// The doctype for items that serve to contain other items (folders and communities).
        /// </summary>
        public const  string ABSTRACT_TYPE_CONTAINER ="CONTAINER";

        /// <summary>
        /// The doctype for items that are not relevant for search.
        /// </summary>
        public const  string ABSTRACT_TYPE_OTHER ="OTHER";

        /// <summary>
        /// Search doesn't support more than (2^23 - 1) distinct ID values.  So we refuse to index any object with a larger ID
        /// </summary>
        public const  int    MAX_OBJECT_ID_TO_INDEX = 8388608;//2^23
        /// <summary>
        /// This is the object used to access the indexing library.
        /// </summary>
        private ISearchService _search;

        /// <summary>
        /// The session in which this PTIndexer instance was created. 
        /// </summary>
        internal InternalSession m_InternalSession;

        /// <summary>
        /// The language that should be used for searchability and query processing requests.
        /// This is the same value as the locale but doesn't contain regional settings.  The locale
        /// string (ex. ja-JP) is mapped to a base language (ex.  ja) prior to setting the m_strLanguage variable.
        /// ex:  ja-JP -> ja
        ///      de-DE -> de
        /// This way search can defer its normalization to lucene's language package.
        /// </summary>
        private string m_strLanguage;


        /// <summary>
        /// The number of tokens to summarize
        /// </summary>
        private  int m_numSummaryTokens;

        /// <summary>
        /// Docset containing items to be inserted (also used for profiling)
        /// </summary>
        private ISearchDocSet m_insertDocSet;

        /// <summary>
        /// Docset containing documents meant to be updated (OC-7283)
        /// </summary>
        private ISearchDocSet m_updateDocSet;

        /// <summary>
        /// Docset containing documents meant to be updated (add if new)
        /// </summary>
        private ISearchDocSet m_updateAddAllDocSet;

        /// <summary>
        /// This is a docset containing items to be deleted from the index.
        /// </summary>
        private ISearchDocSet m_deleteDocSet;

        /// <summary>
        /// The profile query that collects the queries loaded for profiling.
        /// </summary>
        private ISearchProfileQuery m_profileQuery;

        /// <summary>
        /// The results of the last profiling run.
        /// </summary>
        private ISearchProfileResponse m_profileResults;

        /// <summary>
        /// The id handed out to the next query loaded for profiling.
        /// </summary>
        private int m_profileQueryCounter;

        /// <summary>
        /// The last transaction ID that was generated and successfully processed by this index client
        /// </summary>
        protected static ISearchTransactionID lastSearchTransactionID;

        /// <summary>
        /// The portlets that have changed since the last commit; content items in these portlets
        /// may need to be updated.
        /// </summary>
        private IXPDictionary m_modifiedPortlets;

        /// <summary>
        /// This object defines the user's timezone.
        /// </summary>
        internal XPTimeZone m_xpTimeZone;

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PTIndexer));

        /// <summary>
        /// Event dispatcher - responsible for calling the various pre/post-execute hooks
        /// </summary>
        private static readonly PTSEventDispatcher eventDispatcher = PTSEventDispatcher.getInstance();


        /**
       * OC-19171. We must share single transaction id instance between all PTIndexer instances.
       */
        private static object transactionIDLock = new object();
        /// <summary>
        /// Gets a reference to the most recent transaction ID handled by this PTIndexer.  
        /// If this method is called just after completing a submit, then the transaction ID will indicate
        /// when this submit occurred in a global time scale..
        /// </summary>
        /// <returns></returns>
        public static ISearchTransactionID getLastSearchTransactionID()
        {
            // This read takes no lock. It returns null until some instance has finished a submit
            // that returned a transaction ID.
            return lastSearchTransactionID;
        }
        /// <summary>
        /// OC-19171. Set the last transaction id if it is greater than the current. And sync acroos all instances of PtIndexer.
        /// </summary>
        /// <param name="trID"></param>
        private void setLastSearchTransactionID(ISearchTransactionID trID)
        {
            // The lock is static and so is lastSearchTransactionID. Every PTIndexer in the process
            // writes one shared value, so the compare and the assignment must happen under the
            // same lock.
            lock (transactionIDLock)
            {
                // Replaces the shared ID only when the new one is not older: CompareTo(trID) < 1
                // accepts both "older" and "equal". A null trID is ignored, so the stored ID never
                // moves backwards or to null once set.
                if (trID != null && (lastSearchTransactionID == null || lastSearchTransactionID.CompareTo(trID) < 1))
                {
                    lastSearchTransactionID = trID;
                }
            }
        }




        // Start public methods

        /// <summary>
        /// Constructor for PTIndexer.  Performs the following tasks:
        ///    * reads the appropriate connection information from Admin properties
        ///    * creates the connection factory and initializes the profiler.
        /// </summary>
        /// <param name="internalSession">The InternalSession that we're creating this for</param>
        public PTIndexer(InternalSession internalSession)
        {
            logger.Debug("PTIndexer.ctor : Creating a PTIndexer object");


            //Step 1:  Initialize a global searchservice if one doesn't exist
            _search = InternalSession.GetSearchService();
            // The search service is checked before the session argument. A missing service is
            // therefore reported even when internalSession is also null.
            if (_search == null)
            {
                ThrowException("OpenKernelSearch service not initialized.",
                                    PT_RESULTCODES.PT_E_SEARCH_FAIL);
            }


            //we need a Session object in order to retrieve the server config parameters that contain Search Server host/port
            if (null == internalSession)
            {
                throw ThrowException("InternalSession needed to retrieve Search Server configuration info from database is null",
                                        PT_RESULTCODES.PT_E_SEARCH_FAIL);
            }
            // The session must be stored before anything below runs, because JobLogMsg and every
            // later indexing call go through m_InternalSession.
            m_InternalSession = internalSession;

            //Step 2:  Create document sets for inserts, updates and deletes.
            m_insertDocSet = _search.CreateDocSet();
            m_updateDocSet = _search.CreateDocSet();
            m_updateAddAllDocSet = _search.CreateDocSet();
            m_deleteDocSet = _search.CreateDocSet();
            // The keys are the portlet IDs changed since the last successful commit. The values
            // are always null, so a repeated ID just overwrites its own entry.
            m_modifiedPortlets = new XPHashtable();

            //Step 3:  retrieve server config parameter info related to Search Server host and port
            string indexhost = (string)internalSession.GetServerConfigParameter(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_HOST_NAME);
            // A missing or unparsable port comes back as 0. The host and port check further down
            // treats 0 as a configuration failure.
            int indexport = PTSearchHelper.GetServerConfigParameterAsInt(internalSession, PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_PORT_NUMBER, 0);
            m_strLanguage = (string)internalSession.GetServerConfigParameter(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_DEFAULT_LOCALE);

            //Step 3.1:  Create and check the PTIndexer language variable
            //Strip off any regional codings and lookup the correct language from lang master.  If no
            //language is available, the locale will be defined using a reasonable default.
            m_strLanguage = Global.TrimLanguage(m_strLanguage);
            logger.Info("PTIndexer.ctor() : Initially using server default language {0}, this may be overridden later", m_strLanguage);

            //Step 3.2:  Retrieve the number of summary tokens to tell Search to create during indexing
            m_numSummaryTokens = PTSearchHelper.GetServerConfigParameterAsInt(internalSession, PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_DOCUMENT_SUMMARY_SIZE, 0);

            //Step 3.3: Retrieve the number of bytes of text that can be extracted from documents during indexing
            int numExtractBytes = PTSearchHelper.GetServerConfigParameterAsInt(internalSession, PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_ENCODED_DOCUMENT_BYTE_LIMIT, 0);
            string msg;
            // Only a positive configured value is used. Zero or a negative value falls back to the
            // default below and logs a warning to the job.
            if (numExtractBytes > 0)
            {
                msg = "PTIndexer.ctor : Indexing will extract at most " + numExtractBytes + " encoded bytes of text from each document.";
                logger.Info(msg);
                m_InternalSession.JobLogMsg((int)PT_MSGTYPES.PT_LOW_PRIORITY_MSG, msg);
            }
            else
            {
                // When the setting cannot be read, at most 1,000,000 encoded bytes of text are
                // extracted per document.
                numExtractBytes = 1000000; // 10 times the value in the UI
                msg = "PTIndexer.ctor : Unable to access the 'maximum number of bytes in an encoded document' value in the Server Configuration. Using default value of " + numExtractBytes + " bytes.";
                logger.Warn(msg);
                m_InternalSession.JobLogMsg((int)PT_MSGTYPES.PT_MEDIUM_PRIORITY_MSG, msg);
            }
            // This limit is set on the shared search service, not on this instance. It affects
            // extraction for every user of that service.
            _search.SetMaxExternalFieldBytes(numExtractBytes);

            //otherwise, there's probably something wrong with the database.
            //Note that we didn't catch the XPException or PTException from GetServerConfigValue.  it is passed out from that method.
            if (indexport == 0
                || null == indexhost
                || XPStringUtility.Trim(indexhost).Length == 0)
            {
                //I am using session.GetServerConfigParameter() which doesn't throw an XPException.  it returns null
                //if some error occurred while retrieving the parameter.
                //this variable is not null and conversion of the string to an integer succeeded, these settings were retrieved
                //from the database.  Also, these have non-null, non-zero length string values. 
                throw ThrowException("Could not retrieve Search Server host and port information from database",
                                        PT_RESULTCODES.PT_E_SEARCH_FAIL);
            }
            
            //Step 4:  initialize host and port fields from server config parameter info
            logger.Debug("PTIndexer.ctor : indexHost = {0}", indexhost);
            logger.Debug("PTIndexer.ctor : indexPort = {0}", indexport);



            //Step 5:  create the search connection for indexing requests
            try
            {
                connectionFactory = _search.GetClusterFailoverConFactory();
                // The cluster failover factory gets exactly one server here, the configured host
                // and port.
                connectionFactory.AddServer(indexhost, indexport);

                // The profiler is reset here so that a new indexer starts with an empty profile
                // query, a query counter of 0 and no profile results.
                InitializeProfiler();

                logger.Info("PTIndexer.ctor created connection and initialized profiler");
            }
            catch (OpenSearchException e)
            {
                logger.Error("PTIndexer.ctor OpenSearchException while establishing connection {0}", e.GetMessage());
                throw e;
            }
            catch (XPException e)
            {
                logger.Error("PTIndexer.ctor XPException while establishing connection {0}", e.GetMessage());
                throw e;
            }


            //Step 6:  create the TimeZone object for querying dates (a dependency in the query language that
            //needs to be set)
            m_xpTimeZone = new XPTimeZone();

            logger.Debug("PTIndexer.ctor : Successfully created a PTIndexer object.");
        }

        /// <summary>
        /// internal instance of a OpenSearch Connection factory that should be used
        /// for getting connections to the Java search server. We want each PTIndexer
        /// to hang on to a distinct factory object in order to save reserve and idle connections.
        /// </summary>
        internal ISearchPooledConnectionFactory connectionFactory;

        /// <summary>
        /// returns a searchconnection from the pool retrieved from the connection factory created
        /// when the PTIndexer was created.
        /// </summary>
        /// <returns></returns>
        private ISearchConnection getConnection()
        {
            // Every call takes a connection from this instance's own pool. UpdateContentItems and
            // CommitAll call this once per request they build.
            return connectionFactory.GetConnection();
        }
        /// <summary>
        /// This method is used by PTSQueryRequest to retrieve status
        /// </summary>
        /// <param name="lSettingID"></param>
        /// <returns></returns>
        public virtual Object GetSettings(int lSettingID)
        {
            try
            {
                Object retVal = null;

                // Only the locale is readable. Any other setting ID returns null rather than
                // throwing.
                switch (lSettingID)
                {
                    case PT_SEARCHCOLLECTION_SETTINGS.PT_SEARCHCOLLECTION_LANGUAGE:
                        retVal = m_strLanguage;
                        break;
                }

                return retVal;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.GetSettings", "lSettingID", lSettingID });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// This method is used to set search engine settings
        /// </summary>
        /// <param name="lSettingID"></param>
        /// <param name="vValue"></param>
        /// <returns></returns>
        public virtual void SetSettings(int lSettingID, Object vValue)
        {
            try
            {
                object vVal;
                vVal = vValue;

                switch (lSettingID)
                {
                    case PT_SEARCHCOLLECTION_SETTINGS.PT_SEARCHCOLLECTION_LANGUAGE:
                        #region SEARCH_ENGINE_LOCALE
                        //when we set the language, we want to use a value that is a PORTAL:#LANGUAGE# lang code.
                        m_strLanguage = (string)vVal;
                        //strip out any regional codings and lookup the correct language from langmaster
                        m_strLanguage = Global.TrimLanguage(m_strLanguage);
                        // An empty locale is still stored after trimming. It is only logged as a
                        // warning, and language fallbacks elsewhere compare against m_strLanguage.
                        if (m_strLanguage.Length > 0)
                        {
                            logger.Info("PTIndexer Locale Override set: {0}", m_strLanguage);
                        }
                        else
                        {
                            logger.Warn("PTIndexer::put_Settings Empty locale passed in");
                        }
                        break;
                    #endregion

                    case PT_SEARCHCOLLECTION_SETTINGS.PT_SEARCHCOLLECTION_PROPMAP_DIRTY:
                        #region SEARCH_ENGINE_RESET_PROPERTIES
                        // Marks the shared property map dirty, then drops this session's
                        // searchable-property cache so both are rebuilt from fresh extended
                        // property data.
                        PortalCollection.dirtyPropertyMap();
                        //Invalidate the Session's ACL cache whenever we recache eod props.
                        m_InternalSession.GetSession().GetSessionInfo().ClearSearchablePropertyCache();
                        break;
                    #endregion

                    case PT_SEARCHCOLLECTION_SETTINGS.PT_SEARCHCOLLECTION_CONNECT_PARAMS_DIRTY:
                        #region SEARCH_ENGINE_UPDATE_CONNECT_PARMS
                        // Any nonzero value makes query requests re-read the search server
                        // connection settings. Zero is accepted and does nothing.
                        if (XPConvert.ToInteger(vVal) != 0)
                        {
                            logger.Info("PTIndexer::put_Settings Connection parameters will be updated!");
                            SQueryRequest.DirtySearchServerConnectionParameters();
                        }
                        break;
                    #endregion

                    default:
                        logger.Warn("PTIndexer::put_Settings Unknown setting id passed in : " + lSettingID);
                        break;
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.SetSettings", "lSettingID", lSettingID, "vValue", vValue });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Returns a transient down propertybag that indicates whether the search server has a connection or not.
        /// </summary>
        public virtual IXPPropertyBag RetrieveStatus()
        {
            try
            {
                IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
                try
                {
                    // Status is written into the bag even on failure: "OK" on success, otherwise
                    // "Error: " plus the message. So the caller always gets a bag back instead of
                    // an exception.
                    PTSearchHelper.InternalRetrieveStatus(bag, getConnection(),_search);
                    bag.Write("CONNECTSTATUS", "OK");
                }
                catch (XPException e)
                {
                    bag.Write("CONNECTSTATUS", "Error: " + e.GetMessage());
                }
                catch (Exception e)
                {
                    bag.Write("CONNECTSTATUS", "Error: " + PTSearchHelper.MakeExceptionMessage(e));
                }
                return bag;

            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.RetrieveStatus" });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Convenience method that adds a field to a document in the search engine.  Any exceptions from the search engine
        /// are converted to XPException here.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        /// <param name="language"></param>
        protected virtual void addSearchableField(ISearchDoc doc, String fieldName, String fieldValue, String language)
        {
            // A null value adds no field at all. An empty string is still passed on as tokens.
            if (null == fieldValue)
            {
            }
            else
            {
                doc.AddTokens(fieldName, fieldValue, language);
            }
        }
        /// <summary>
        /// Convenience method that adds a field to a document in the search engine as a phrase.  This has two effects
        /// when searching.  First off, this type of field can be queried using a "phrase query."  Second, it extends
        /// the field normalization factor for the document.  This means that matching the fields contents should contribute more
        /// to the relevance than a token tagged field.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        /// <param name="language"></param>
        protected virtual void addSearchablePhrase(ISearchDoc doc, String fieldName, String fieldValue, String language)
        {
            if (fieldValue == null)
            {
            }
            else
            {
                // The first call for a field creates the phrase with its language. Later calls
                // append to it, so several values of one property end up in one phrase field.
                if (!doc.FieldExists(fieldName))
                    doc.AddPhrase(fieldName, fieldValue, language);
                else
                    doc.AppendPhrase(fieldName, fieldValue);
            }
        }

        /// <summary>
        /// This method exists because the token field type cannot have its field normalized according to PTPortal.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fieldName"></param>
        /// <param name="pathName"></param>
        /// <param name="language"></param>
        protected virtual void addSearchableFulltext(ISearchDoc doc, String fieldName, String pathName, String language)
        {
            // The path names a file whose text the search library extracts. The extraction is
            // bounded by SetMaxExternalFieldBytes in the constructor.
            if (pathName == null)
            {
            }
            else
                doc.AddExternalTokens(fieldName, pathName, language);
        }

        /// <summary>
        /// AddField can have an exception and so should be called within a try block.
        /// DocTag cannot have an exception and so does not need to be in a try block.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        protected virtual void addSearchableField(ISearchDoc doc, String fieldName, float fieldValue)
        {
            // Float fields get only a numeric value. The int overload below also adds a token
            // copy.
            doc.SetFloatNumericField(fieldName, fieldValue);
        }

        /// <summary>
        /// Convenience method that adds a field to a document in the search engine
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fieldName"></param>
        /// <param name="fieldValue"></param>
        protected virtual void addSearchableField(ISearchDoc doc, String fieldName, int fieldValue)
        {
            // Every int field is written twice: as a numeric field, and as tokens under the field
            // name plus "t". For example, field "PT5" with value 42 also gets tokens "42" in field
            // "PT5t".
            doc.SetInt32NumericField(fieldName, fieldValue);
            // This is a work around to allow range queries on a token field with numbers.  In the the query language, 
            // a token query with a '*' can be stated.  This value if placed in a token field will be tokenized into
            // the tokens '6589', and 'foo' (for 'foo6589').  Internally the left and right values of the '*' will be 
            // checked.  If the value contains any numbers, it will be treated as a numeric 
            // range [foo6598,foo6598] in the above example. see ptsrchqrylangpimpl for this work around.
            String ival = XPConvert.ToString(fieldValue);
            doc.AddTokens(fieldName + "t", ival);
        }

        /// <summary>
        /// Convenience method that adds a field to a document in the search engine
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="fieldName"></param>
        /// <param name="xpDate"></param>
        /// <param name="timeZone"></param>
        protected virtual void addSearchableField(ISearchDoc doc, String fieldName, XPDateTime xpDate, XPTimeZone timeZone)
        {
            // Dates are stored as float minutes via the helper. Callers pass a null time zone for
            // created and last-modified dates, and m_xpTimeZone for other date properties.
            float fieldValue = PTSearchHelper.XPDateTimeToMilleniumMinutes(xpDate, timeZone);
            doc.SetFloatNumericField(fieldName, fieldValue);
        }

        // End public methods
        // Start IPTIndexer methods

        /// <summary>
        /// This method will index all searchable objects that contain search relevant information about
        /// a particular object.
        /// </summary>
        /// <param name="nClassID">class id of the object being indexed.</param>
        /// <param name="nObjectID">object id of the object being indexed.</param>
        public virtual void IndexAdminObject(int nClassID, int nObjectID)
        {
            try
            {
                logger.Info("PTIndexer.IndexAdminObject ****** ADDING object {0} classid {1} *******", nObjectID, nClassID);

                //
                // Step 0:  Step 0:  Retrieve general object info (subtype, path, community, doctype)
                //

                //retrieve the sub-type of the object (the type that the user sees).  (5.0 internal doc 18)
                //this operation doesn't require any database access.
                string msg;
                // A class without a type string cannot be indexed at all. The object is rejected
                // before anything is queued.
                string subType = PTSearchHelper.TypeStringFromClassID(nClassID);
                if (null == subType || 0 == XPStringUtility.Trim(subType).Length)
                {
                    msg = "PTIndexer.IndexAdminObject : Unsearchable CLASSID " + nClassID + " passed in";
                    throw ThrowException(msg, PT_RESULTCODES.PT_E_SEARCH_FAIL);
                }

                //
                // Step 0.1: declare variables that will hold the folder path and community,
                //          which are set differently for the different classIDs we're handling here...
                //
                IPTObject	 folderObject = null;
                int    folderId = 0;
                IPTAdminFolder 
                             parentFolder = null;
                // Only admin folders change this, to CONTAINER. Every other admin object is
                // indexed as OTHER.
                string abstractType = ABSTRACT_TYPE_OTHER;

                // The UI should not show communities as a result in the new Dalrilia client, 
                // but communities could still be accessed through classic (since the ACL will
                // grant "See" permission)
                XPStringBuilder linkedCommunityIDs = null;

                //
                // Step 0.2: Pull back community and folder info, based on the class we're working with
                //           If we're working with other types of objects that don't support 
                //           MakeSearchable(), we shouldn't be indexing them at all...
                //
                try
                {
                    switch (nClassID)
                    {
                        case PT_CLASSIDS.PT_USER_ID:
                            //add Community index information and MyCommunity index information to the search document
                            linkedCommunityIDs = GetLinkedCommunities(m_InternalSession, nClassID, nObjectID);
                            logger.Debug("PTIndexer.IndexAdminObject: LinkedCommunities for user " + nObjectID + " = <" + linkedCommunityIDs.ToString() + ">");
                            linkedCommunityIDs.Append(GetMyCommunities(m_InternalSession, nObjectID));
                            break;

                        case PT_CLASSIDS.PT_ADMIN_FOLDER_ID:
                            // For folders, the object itself is opened here and becomes its own
                            // parentFolder. The generic open below is then skipped because
                            // folderObject is already set.
                            folderObject = m_InternalSession.GetSession().GetAdminCatalog().OpenAdminFolder(nObjectID, false);
                            if (null == folderObject)
                            {
                                throw ThrowException("PTIndexer.IndexAdminObject : Admin catalog returned null from attempt to open admin folder " + nObjectID
                                    , PT_RESULTCODES.PT_E_SEARCH_FAIL);
                            }
                            parentFolder = (IPTAdminFolder)folderObject;
                            // For a folder, the indexed folder ID is its parent's ID, while
                            // parentFolder stays the folder itself.
                            folderId = parentFolder.GetParentFolderID();
                            abstractType = ABSTRACT_TYPE_CONTAINER;
                            break;

                        case PT_CLASSIDS.PT_GADGET_ID:
                            // A null cache means the community lookup is not cached. Null is
                            // returned when the portlet has no community links, and then no
                            // community field is written.
                            String communities = LookupPortletCommunities(nObjectID, null);
                            if (null != communities)
                            {
                                linkedCommunityIDs = new XPStringBuilder();
                                linkedCommunityIDs.Append(communities);
                            }
                            break;

                        case PT_CLASSIDS.PT_COMMUNITY_ID:
                            //add Community index information
                            linkedCommunityIDs = GetLinkedCommunities(m_InternalSession, nClassID, nObjectID);
                            logger.Info("PTIndexer::IndexAdminObject : Linked Communities for community {0} = <{1}>", nObjectID, linkedCommunityIDs.ToString());
                            break;
                    }
                }
                catch (XPException e)
                {
                    msg = "PTIndexer.IndexAdminObject Exception getting folder and/or community data for object "
                           + nObjectID + " of class " + nClassID + " : " + e.GetStackTrace();
                    logger.Error(msg);
                    ThrowException(msg, PT_RESULTCODES.PT_E_FAIL);
                }
                catch (Exception e)
                {
                    msg = "PTIndexer.IndexAdminObject Exception getting folder and/or community data for object "
                           + nObjectID + " of class " + nClassID + " : " + PTSearchHelper.MakeExceptionMessage(e);
                    logger.Error(msg);
                    ThrowException(msg, PT_RESULTCODES.PT_E_FAIL);
                }

                //
                // If the object is not a folder, open it so we can get its directory and access control info
                //
                if (null == folderObject)
                {
                    IPTObjectManager pMgr = m_InternalSession.GetSession().GetObjectManagers(nClassID);
                    if (null == pMgr)
                    {
                        msg = "PTIndexer.IndexAdminObject Failed to get object manager for class " + nClassID;
                        logger.Error(msg);
                        ThrowException(msg, PT_RESULTCODES.PT_E_FAIL);
                    }
                    folderObject = (IPTObject)pMgr.Open(nObjectID, false);
                    if (null == folderObject)
                    {
                        throw ThrowException("PTIndexer.IndexAdminObject : Object manager returned null from attempt to open object " + nObjectID
                               , PT_RESULTCODES.PT_E_SEARCH_FAIL);
                    }
                    folderId = folderObject.GetAdminFolderID();
                    // A negative admin folder ID on a page class marks a "My" page. Such objects
                    // return without queuing any document.
                    if ((folderId < 0) && (PT_CLASSIDS.PT_PAGE_ID == nClassID))  // "My" objects seem to have the Page class
                    {
                        logger.Debug("PTIndexer.IndexAdminObject : Object appears to be a MyPage (in \"folder\" " + folderId + ").  Refusing to index this object.");
                        return;
                    }
                    parentFolder = m_InternalSession.GetSession().GetAdminCatalog().OpenAdminFolder(folderId, false);
                    if (null == parentFolder)
                    {
                        throw ThrowException("PTIndexer.IndexAdminObject : Object manager returned null from attempt to open folder " + folderId
                               , PT_RESULTCODES.PT_E_SEARCH_FAIL);
                    }
                }

                //
                // Step 1: Retrieve Searchable Fields
                //

                string strLanguage = folderObject.GetPrimaryLang();
                strLanguage = Global.TrimLanguage(strLanguage);
                if (null == strLanguage || 0 == strLanguage.Length)
                {
                    strLanguage = m_strLanguage;
                }
                logger.Debug("PTIndexer.IndexAdminObject() Searchable fields will be added using language {0}", strLanguage);

                // The document ID is "class.object"; for example class 18 and object 205 give
                // "18.205". DeleteGenericObjects and UpdateContentItems build IDs the same way, so
                // the formats must stay identical.
                String FQDocID = nClassID + "." + nObjectID;
                String searchTag = "PTPORTAL";
                // Admin objects go into the update-or-add set. Re-indexing an object that is
                // already in the index replaces its entry instead of failing.
                ISearchDoc submitDoc = m_updateAddAllDocSet.Add(FQDocID, searchTag);

                try
                {
                    // for the following elements, skip if they are null
                    // for the eods, make sure to handle the nulls.
                    //
                    // primary eods
                    //
                    string tmp = folderObject.GetName();
                    addSearchableField(submitDoc, "PT" + PT_INTRINSICS.PT_PROPERTY_OBJECTNAME, tmp, strLanguage);
                    addSearchableField(submitDoc, "PT" + PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY, folderObject.GetDescription(), strLanguage);
                    //
                    // secondary eods
                    //
                    if (folderObject.GetIsLocalized())
                        RetrieveAndAddLocalizedFields(folderObject, submitDoc, strLanguage);
                    XPDateTime created = folderObject.GetCreated();
                    XPDateTime lastMod = folderObject.GetLastModified();
                    // Created and last-modified dates are passed no time zone. The
                    // extended-property path below does the same for these two properties.
                    addSearchableField(submitDoc, "PT" + PT_INTRINSICS.PT_PROPERTY_OBJECTCREATED, created, null);
                    addSearchableField(submitDoc, "PT" + PT_INTRINSICS.PT_PROPERTY_OBJECTLASTMODIFIED, lastMod, null);

                    //
                    // the new Portal fields (not eods)
                    //
                    String searchFieldName = "PT" + (int)PT_INTRINSICS.PT_PROPERTY_CONTENTLANGUAGE;
                    addSearchableField(submitDoc, searchFieldName, strLanguage, strLanguage);
                    addSearchableField(submitDoc, "subtype", subType, strLanguage);
                    // PT56 is the same as the internal server doc type.
                    searchFieldName = "PT" + (int)PT_INTRINSICS.PT_PROPERTY_CLASSID;
                    String strClassId = XPConvert.ToString(nClassID);
                    addSearchableField(submitDoc, searchFieldName, strClassId, strLanguage);
                    //
                    // portal items
                    //
                    searchFieldName = "PT" + (int)PT_INTRINSICS.PT_PROPERTY_OBJECTID;
                    // See notes on MAX_OBJECT_ID_TO_INDEX for why this restriction exists.
                    if (nObjectID < MAX_OBJECT_ID_TO_INDEX)
                    {
                        addSearchableField(submitDoc, searchFieldName, nObjectID);
                    }

                    //
                    //Step 2.4:  now build the ACL's and folder ID strings
                    //
                    //note the ACL is just the document's ACL, not ancestors

                    String strACL = GenerateSearchACL(folderObject, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ);
                    // The ACL strings list one token per user ("u" plus the ID) or group (the
                    // plain ID), each followed by a space, and only for entries at or above the
                    // given access level.
                    addSearchableField(submitDoc, "ptacl", strACL, strLanguage);

                    // Only true for cards and folders
                    String strfACL = GenerateSearchACL(parentFolder, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ);
                    addSearchableField(submitDoc, "ptfacl", strACL, strLanguage);

                    String strfSelectACL = GenerateSearchACL(folderObject, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT);
                    addSearchableField(submitDoc, "ptselectacl", strfSelectACL, strLanguage);

                    String strfEditACL = GenerateSearchACL(folderObject, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT);
                    addSearchableField(submitDoc, "pteditacl", strfEditACL, strLanguage);

                    String strfAdminACL = GenerateSearchACL(folderObject, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN);
                    addSearchableField(submitDoc, "ptadminacl", strfAdminACL, strLanguage);

                    //
                    // for folders and communities, the first number in the ancestors is the same as the folder id
                    //
                    String tmpfld = "od" + XPConvert.ToString(folderId);
                    addSearchableField(submitDoc, "parentids", tmpfld, strLanguage);

                    //
                    // build up a list of directory ancestors
                    //
                    XPStringBuilder ancestorString = new XPStringBuilder();
                    // Ancestor IDs come from parentFolder. For a folder, that is the folder
                    // itself, so its own ID can appear in the list.
                    object[] pAncestors = parentFolder.GetParentIDs();

                    string space = " ";
                    String odprefix = "od";

                    // An admin folder appears in its own parent list. Its ID is dropped so a
                    // folder is never indexed as its own ancestor.
                    bool skipRecursiveParentID = (nClassID == PT_CLASSIDS.PT_ADMIN_FOLDER_ID);
                    for (int i = 0; i < pAncestors.Length; i++)
                    {
                        // We're indexing a folder, so it will appear in its own parents, so we must remove it from the list of ancestor IDs
                        if (skipRecursiveParentID && XPConvert.ToInteger(pAncestors[i]) == nObjectID)
                        {
                            continue;
                        }

                        // Each ancestor becomes "od<id> ". For example, parents 1 and 40 give "od1
                        // od40 ".
                        ancestorString.Append(odprefix);
                        ancestorString.Append(XPConvert.ToString(pAncestors[i]));
                        ancestorString.Append(space);
                    }

                    addSearchableField(submitDoc, "ancestors", ancestorString.ToString(), strLanguage);


                    //
                    //save the folder path as a searchable field
                    //
                    searchFieldName = "PT" + PT_INTRINSICS.PT_PROPERTY_FOLDERPATH;
                    String strPath = parentFolder.GetPath();
                    addSearchableField(submitDoc, searchFieldName, strPath, strLanguage);
                    //
                    // add ancestor names as phrases
                    //
                    addPhraseEncodedAncestorNames(submitDoc, strPath, strLanguage);

                    // Step 3:  Add the community tags, if any, to the index
                    if (null != linkedCommunityIDs)
                    {
                        String communities = linkedCommunityIDs.ToString();
                        // An empty community builder writes no community field.
                        if (0 < communities.Length)
                        {
                            addSearchableField(submitDoc, "community", communities, strLanguage);
                        }
                    }

                    // Step 4:  Add other fields
                    addSearchableField(submitDoc, "abstracttype", abstractType, strLanguage);

                    // If this item was provided by an ISearchableProvider, retrieve provider CLSID and index it.
                    RetrieveAndAddProviderCLSID(folderObject, submitDoc);

                    //add PT Gadget specific information (gadgetType,alignment, etc.).
                    //if the document is actually a gadget, query for some extra fields
                    if (PT_CLASSIDS.PT_GADGET_ID == nClassID)
                    {
                        IPTGadget gadget = (IPTGadget)folderObject;
                        int gadgettype, alignment, portalid;

                        gadgettype = gadget.GetGadgetType();
                        addSearchableField(submitDoc, "gadgettype", XPConvert.ToString(gadgettype), strLanguage);

                        //get the alignment
                        alignment = gadget.GetAlignment();
                        addSearchableField(submitDoc, "gadgetalignment", XPConvert.ToString(alignment), strLanguage);

                        // Alignments 3, 4 and 5 are the only ones not tagged as banners. Every
                        // other alignment value counts as a banner.
                        bool isBannerGadget = (3 != alignment &&
                                    4 != alignment &&
                                    5 != alignment);

                        bool isNotCommunityFolder = (PT_ADMIN_FOLDER_TYPES.PT_ADMIN_FOLDER_TYPE_COMMUNITYFOLDER != parentFolder.GetFolderType());

                        // Banner portlets always get "bannersearch". Both banner and non-banner
                        // portlets get "noncommunityfolder" when their folder is not a community
                        // folder.
                        if (isBannerGadget)
                        {
                            if (isNotCommunityFolder)
                                addSearchableField(submitDoc, "gadgetsearchtype", "bannersearch noncommunityfolder", strLanguage);
                            else
                                addSearchableField(submitDoc, "gadgetsearchtype", "bannersearch", strLanguage);
                        }
                        else
                        {
                            if (isNotCommunityFolder)
                                addSearchableField(submitDoc, "gadgetsearchtype", "noncommunityfolder", strLanguage);
                        }

                        // Set the gadget's web service user interfaces.  (used for getting to an interface given only the webservice type)
                        portalid = gadget.GetWebServiceID();
                        // A web service ID of 0 or less skips the interface lookup entirely. A
                        // missing manager or web service is also skipped silently.
                        if (portalid > 0)
                        {
                            IPTWebService ws = null;
                            Object[] UserInterfaces = null;
                            IPTObjectManager privoMexMgr = m_InternalSession.GetSession().GetWebServices();
                            if (null != privoMexMgr)
                                ws = (IPTWebService)privoMexMgr.Open(portalid, false);
                            if (null != ws)
                                UserInterfaces = ws.GetUserInterfaces();
                            if ((null != UserInterfaces) && (UserInterfaces.Length > 0))
                            {
                                XPStringBuilder allInterfaces = new XPStringBuilder();
                                for (int i = 0; i < UserInterfaces.Length; i++)
                                {
                                    allInterfaces.Append((string)UserInterfaces[i]);
                                    allInterfaces.Append(" ");
                                }
                                addSearchableField(submitDoc, "gadgetuserinterfaces", allInterfaces.ToString(), strLanguage);
                            }
                        }

                        // The portlet is queued so that CommitAll can refresh the ACLs and
                        // communities of content items that name it in their portletid field.
                        m_modifiedPortlets.PutElement(nObjectID, null);     // This portlet has changed; we may need to update some content items
                    }
                    else if (PT_CLASSIDS.PT_USER_ID == nClassID)
                    {
                        IPTUser        user = (IPTUser)folderObject;
                        bool           isGuestUser = user.IsGuestUser();

                        //user properties to index
                        if (isGuestUser)
                            addSearchableField(submitDoc, "usertype", "1", strLanguage);
                        else
                            addSearchableField(submitDoc, "usertype", "0", strLanguage);
                    }

                    //
                    // get the extended object properties for any object type
                    //
                    RetrieveAndAddEODFields(folderObject, submitDoc, strLanguage);
                }
                catch (XPException e)
                {
                    msg = "PTIndexer.IndexAdminObject Exception indexing object "
                           + nObjectID + " of class " + nClassID + " : " + e.GetStackTrace();
                    logger.Error(msg);
                    ThrowException(msg, PT_RESULTCODES.PT_E_FAIL);
                }
                catch (Exception e)
                {
                    msg = "PTIndexer.IndexAdminObject Exception indexing object "
                           + nObjectID + " of class " + nClassID + " : " + PTSearchHelper.MakeExceptionMessage(e);
                    logger.Error(msg);
                    ThrowException(msg, PT_RESULTCODES.PT_E_FAIL);
                }
                logger.Debug("PTIndexer.IndexAdminObject() Added all fields for object {0} of class {1}", nObjectID, nClassID);
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.IndexAdminObject", "nClassID", nClassID, "nObjectID", nObjectID });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// This method populates the search server's index with documents associated with cards.
        /// Note that the address of the array passed back differs here, inline with the old server idea that
        /// even *card-level* security is not passed back.  Therefore all access information is contained at the
        /// highest node level being passed back, and the array is returned in the "special search sort order", aka
        /// as a severely constrained depth first search.  This transforms the search into a depth first search where each siblings
        /// of the first node in the tree are indexed before going into the subfolders.
        /// </summary>
        public virtual void IndexCard(int                        nCardID, 
                                              IPTCardPropertyValues pPropertyValues, 
                                              IPTAccessList         pCardBrowseACL, 
                                              IPTAccessList         pFolderBrowseACL, 
                                              object                vsaAncestors,
                                              string      bstrDocumentPath,
                                              string      bstrProviderCLSID, 
                                              bool                bSummarize)
        {
            try
            {
                logger.Info("PTIndexer.IndexCard ****** ADDING card {0} *******", nCardID);

                // The card's own language property wins when present and non-empty after trimming.
                // Otherwise the server language is used.
                string strLanguage = ChooseCardLanguage(pPropertyValues);

                //create the new data object and populate it with the required fields.
                ISearchDoc submitDoc = MakeCardPropertiesDoc(nCardID, m_insertDocSet, strLanguage,
                                            pPropertyValues, pCardBrowseACL, pFolderBrowseACL, vsaAncestors);

                // index the external file
                String searchFieldName = null;
                if (bstrProviderCLSID != null && bstrProviderCLSID.Length > 0)
                {
                    searchFieldName = "PT" + (int)PT_INTRINSICS.PT_PROPERTY_PROVIDERCLSID;
                    // The provider CLSID is always indexed with language "en", whatever the card's
                    // language.
                    addSearchableField(submitDoc, searchFieldName, bstrProviderCLSID, "en");
                }

                if (bstrDocumentPath != null && bstrDocumentPath.Length > 0)
                {
                    // create the search field to hold the card's body text and index the file
                    searchFieldName = "PT" + XPConvert.ToString((int)PT_INTRINSICS.PT_PROPERTY_TEXTCONTENT);
                    // The body text is read from the file at commit time under the document-body
                    // field. ExecuteRequest later reads a summary from this field.
                    addSearchableFulltext(submitDoc, searchFieldName, bstrDocumentPath, strLanguage);

                }
                else
                {
                    if (bSummarize)
                    {
                        // create a blank search field to hold the body text in case we sumamrize BEFORE our body text
                        // has been indexed.  we know this field exists so we can do a summarize later without an exception
                        searchFieldName = "PT" + XPConvert.ToString((int)PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY);
                        // An empty description field is created so that a summary requested before
                        // any body text exists finds the field and does not throw.
                        submitDoc.AddTokens(searchFieldName, "");
                    }
                    // Without a document path there is no body to summarize, so summarizing is
                    // turned off whatever the caller asked.
                    bSummarize = false; // since the file is empty..
                }
                
                // whatever the provider CLSID, put the value into the  description slot of the value property.

                bool foundDescription = false;
                if (null != pPropertyValues)
                {
                    IPTCardPropertyValue description = pPropertyValues.GetItem((int)PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY);
                    if (null != description)
                    {
                        // The description from the property bag is added even when a summary is
                        // also generated. Both go into the same description field.
                        String descriptionText = description.GetValueAsString();
                        searchFieldName = "PT" + XPConvert.ToString((int)PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY);
                        addSearchableField(submitDoc, searchFieldName, descriptionText, strLanguage);
                        foundDescription = true;
                    }
                }

                if (bSummarize)
                {
                    try
                    {
                        String summaryField = "PT" + XPConvert.ToString((int)PT_INTRINSICS.PT_PROPERTY_TEXTCONTENT);
                        submitDoc.Summarize(searchFieldName, summaryField, m_numSummaryTokens);
                    }
                    catch (OpenSearchTokenizerException e)
                    {
                        // Summary failures never fail the card. They only change which message is
                        // logged, depending on whether the bag supplied a description.
                        if (foundDescription)
                        {
                            logger.Info("PTIndexer.IndexCard() : OpenSearchTokenizerException generating summary, card will receive summary provided in property bag. Message = {0}", e.GetMessage());
                        }
                        else
                        {
                            logger.Info("PTIndexer.IndexCard() : OpenSearchTokenizerException generating summary, card will not receive summary. Message = {0}", e.GetMessage());
                        }
                    }
                    catch (OpenSearchException e)
                    {
                        if (foundDescription)
                        {
                            logger.Info("PTIndexer.IndexCard() : OpenSearchException generating summary, card will receive summary provided in property bag. Message = {0}", e.GetMessage());
                        }
                        else
                        {
                            logger.Info("PTIndexer.IndexCard() : OpenSearchException generating summary, card will not receive summary. Message = {0}", e.GetMessage());
                        }
                    }
                    catch (Exception e)
                    {
                        if (foundDescription)
                        {
                            logger.Info("Non-search-related error occurred attempting to generate a card summary: Card will recieve summary provided in property bag.  " + PTSearchHelper.MakeExceptionMessage(e));
                        }
                        else
                        {
                            logger.Info("Non-search-related error occurred attempting to generate a card summary: Card will not recieve summary.  " + PTSearchHelper.MakeExceptionMessage(e));
                        }
                    }
                }
                logger.Debug("PTIndexer.IndexCard() Added fields for card {0}", nCardID);
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.IndexCard", "nCardID", 
                                                                            nCardID, "pPropertyValues", pPropertyValues, 
                                                                            "pCardBrowseACL", pCardBrowseACL, "pFolderBrowseACL", 
                                                                            pFolderBrowseACL, "vsaAncestors", vsaAncestors,
                                                                            "bstrDocumentPath", bstrDocumentPath,
                                                                            "bstrProviderCLSID", bstrProviderCLSID,
                                                                            "bSummarize", bSummarize });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Constructs a string representing this ACL, which is just a list of ACLEntries. Note that these ACLEntries do not have
        /// any bits which represent permission levels, so for each federated query the appropriate user or usergroup ACLEntry
        /// must be in the ACL to get any search results. For this reason, it is most efficient to keep the ACL as small as possible.
        /// </summary>
        /// <param name="aclList">The ACL to be stringized.</param>
        /// <returns></returns>
        protected virtual string BuildACLString(IPTAccessList aclList)
        {
            // A null or empty ACL does not produce an empty field. Instead it gets the single
            // token "unapproved", which is not a "u"-prefixed or numeric ID token.
            if (null == aclList || aclList.GetCount() < 1)
            {
                // To build a fail-safe "restrict public access" ACL, we need to add at least one authenticated user entry even though this might deny the one peson who should be able to view this item.
                // At the same time, if the object is not found we should log it
                logger.Info("PTIndexer.BuildACLString : Empty ACL. 0 entries found. No one will be able to see this object.");
                // Returning a non-empty token means the ACL field is always present on the
                // document.
                return "unapproved";
            }
            XPStringBuilder aclString = new XPStringBuilder();

            int i;
            int n = aclList.GetCount();
            for (i = 0; i < n; i++)
            {
                IPTAccessListEntry aclEntry = aclList.GetItem(i);

                // We need to encode the token with either a plain ID (non-user) or a u-prefixed ID (user)
                if (aclEntry.GetClassID() == PT_CLASSIDS.PT_USER_ID)  // We're not using a switch case here because we know there are only 2 possibilities
                {
                    // Users are written as "u" plus the ID and everything else as the bare ID,
                    // separated by single spaces with no trailing space. For example, user 12 and
                    // group 7 give "u12 7".
                    aclString.Append("u").Append(XPConvert.ToString(aclEntry.GetObjectID()));
                }
                else
                {
                    aclString.Append(XPConvert.ToString(aclEntry.GetObjectID()));
                }

                // Add a whitespace if it's not the last item...
                if (i != (n - 1))
                {
                    aclString.Append(" ");
                }
            }

            return aclString.ToString();
        }

        /// <summary>
        /// Constructs a string containing the item's non-silent ancestors ("up") or descendants ("down").  The items are tagged to differentiate
        /// between parents and children.
        /// </summary>
        /// <param name="arFolderIDs">A list of ancestors of this folder. The list is just an array of IDs with no ACL or other attributes attached</param>
        /// <param name="bOnlyParents">Controls whether descendants or ancestors are indexed</param>
        /// <returns></returns>
        protected virtual string BuildDirectoryAncestorsString(int[] arFolderIDs, bool bOnlyParents)
        {
            // Unlike the overload below, this version throws on a null or empty array instead of
            // returning "".
            if (null == arFolderIDs || arFolderIDs.Length < 1)
            {
                ThrowException("Invalid folder ancestors list.  Null or 0 items found.",
                               PT_RESULTCODES.PT_E_INVALIDARG);
            }

            // Each entry is " dd" plus the absolute ID, so the result starts with a space.
            // Negative entries are parents and are written first. For example, {-3, 7, -12} gives
            // " dd3 dd12" with bOnlyParents, and " dd3 dd12 dd7" without.
            String prefix = " dd"; // A space; used to separate each ID item
            XPStringBuilder strLimits = new XPStringBuilder();

            int    count = arFolderIDs.Length;
            int i;
            // The Search API distinguishes between upstream and downstream nodes with positive and negative signs
            // we must put the "parents" in first for an efficient container query in the search index
            for (i = 0; i < count; i++)
            {
                // Zero entries are never written in either pass.
                if (arFolderIDs[i] < 0)
                {
                    strLimits.Append(prefix).Append(XPConvert.ToString(-arFolderIDs[i]));
                }
            }
            if (!bOnlyParents)
            {
                for (i = 0; i < count; i++)
                {
                    if (arFolderIDs[i] > 0)
                    {
                        strLimits.Append(prefix).Append(XPConvert.ToString(arFolderIDs[i]));
                    }
                }
            }
            return strLimits.ToString();
        }

        protected virtual string BuildDirectoryAncestorsString(int currentFolderID, int[] arFolderIDs, bool bOnlyParents)
        {
            // A null or empty array yields "" and only a warning, so folders without ancestors are
            // still indexed.
            if (null == arFolderIDs)
            {
                logger.Warn("PTIndexer.BuildDirectoryAncestorsString : Null ancestor id array.");
                return "";
            }
            else if (arFolderIDs.Length < 1)
            {
                logger.Warn("PTIndexer.BuildDirectoryAncestorsString : Empty ancestor id array.");
                return "";
            }

            // Same encoding as the overload above, except that currentFolderID is left out in both
            // passes. For example, current folder 12 with {-3, -12, 7} gives " dd3 dd7".
            String prefix = " dd"; // A space; used to separate each ID item
            XPStringBuilder strLimits = new XPStringBuilder();

            int    count = arFolderIDs.Length;
            int i;
            // The Search API distinguishes between upstream and downstream nodes with positive and negative signs

		    for (i=0; i<count; i++)
                if((arFolderIDs[i] < 0) && (currentFolderID != -arFolderIDs[i]))
                    strLimits.Append(prefix).Append(XPConvert.ToString(-arFolderIDs[i]));
            if(!bOnlyParents)
            {
                for (i=0; i<count; i++)
                    if((arFolderIDs[i] > 0) && (currentFolderID != arFolderIDs[i]))
                        strLimits.Append(prefix).Append(XPConvert.ToString(arFolderIDs[i]));
            }
            return strLimits.ToString();
        }
        /// <summary>
        /// This method populates the search server's index with documents associated with a folder.
        /// </summary>
        public virtual void IndexFolder(int                    nFolderID,
                                                 IXPPropertyBag         pFolderProps, 
                                                 IPTAccessList          pBrowseACL, 
                                                 Object                 vsaAncestors)
        {
            try
            {
                //
                // Step 0: Initialize required parameters
                //
                if (nFolderID <= 0)
                {
                    throw ThrowException("Invalid folder ID passed in, must be greater than zero",
                                        PT_RESULTCODES.PT_E_INVALIDARG);
                }
                if (null == pFolderProps)
                {
                    throw ThrowException("Invalid folder IXPPropertyBag passed in, must not be null",
                                        PT_RESULTCODES.PT_E_INVALIDARG);
                }
                int[] pAncestors = null;
                if (null != vsaAncestors)
                {
                    // The ancestors must arrive as int[]. Any other non-null type is rejected
                    // rather than converted.
                    if (!(vsaAncestors is int[]))
                    {
                        throw ThrowException("Invalid ancestor array passed in, should be int[]",
                                            PT_RESULTCODES.PT_E_INVALIDARG);
                    }
                    pAncestors = (int[])vsaAncestors;
                }

                logger.Info("PTIndexer.IndexFolder ****** ADDING folder {0} *******", nFolderID);

                //
                // Step 1: Set up search doc id fields
                //
                String FQDocID = PT_CLASSIDS.PT_CATALOGFOLDER_ID + "." + nFolderID;
                String searchTag = "PTPORTAL";
                // Folders go into the update-or-add set with ID "CLASS_TYPE_FOLDER.id", so storing a
                // folder already in the index updates its entry. Their deletion through UnindexFolders
                // builds the same ID.
                ISearchDoc submitDoc = m_updateAddAllDocSet.Add(FQDocID, searchTag);

                String searchFieldName;

                //Retrieve general object info (subtype, path, community, doctype).
                //retrieve the sub-type of the object (the type that the user sees).  (5.0 internal doc 18)
                //this operation doesn't require any database access.
                String subType = PTSearchHelper.TypeStringFromClassID((int)PT_CLASSIDS.PT_CATALOGFOLDER_ID);
                // Folders are always indexed in the server language. The property bag's language
                // is never consulted.
                String strLanguage = m_strLanguage;

                logger.Debug("PTIndexer.IndexFolder() Searchable fields will be added using language {0}", strLanguage);
                
                //
                //Step 1.1:  Set retrieveToken fields
                //These are fields containing necessary information for the folder as a whole
                //
                //
                searchFieldName = "PT" + (int)PT_INTRINSICS.PT_PROPERTY_CONTENTLANGUAGE;
                addSearchableField(submitDoc, searchFieldName, strLanguage, strLanguage);
                addSearchableField(submitDoc, "subtype", subType, strLanguage);
                addSearchableField(submitDoc, "abstracttype", ABSTRACT_TYPE_CONTAINER, strLanguage);
                searchFieldName = "PT" + (int)PT_INTRINSICS.PT_PROPERTY_CLASSID;
                String strClassId = XPConvert.ToString((int)PT_CLASSIDS.PT_CATALOGFOLDER_ID);
                addSearchableField(submitDoc, searchFieldName, strClassId, strLanguage);
                searchFieldName = "PT" + (int)PT_INTRINSICS.PT_PROPERTY_OBJECTID;
                // See notes on MAX_OBJECT_ID_TO_INDEX for why this restriction exists.
                if (nFolderID < MAX_OBJECT_ID_TO_INDEX)
                {
                    addSearchableField(submitDoc, searchFieldName, nFolderID);
                }

                // If this folder is located inside a community, index that information
                XPStringBuilder linkedCommunityIDs = GetLinkedCommunities(m_InternalSession, PT_CLASSIDS.PT_CATALOGFOLDER_ID, nFolderID);
                if (null != linkedCommunityIDs)
                {
                    String communities = linkedCommunityIDs.ToString();
                    if (null != communities && 0 < communities.Length)
                    {
                        addSearchableField(submitDoc, "community", communities, strLanguage);
                    }
                }

                //
                // Step 1.2: Index display name and description
                // These are folder properties stored in the "IPTAdminFolder" bag
                //
                searchFieldName = "PT" + XPConvert.ToString((int)PT_INTRINSICS.PT_PROPERTY_OBJECTNAME);
                Object tmp = pFolderProps.ReadAsString(com.dalrilia.server.impl.directory.PTFolder.gx_bstrFolder_Prop_Name);
                // The folder name is added as a phrase, not as tokens, so it can be matched by
                // phrase queries.
                addSearchablePhrase(submitDoc, searchFieldName, (string)tmp, strLanguage);


                searchFieldName = "PT" + XPConvert.ToString((int)PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY);
                tmp = pFolderProps.ReadAsString(com.dalrilia.server.impl.directory.PTFolder.gx_bstrFolder_Prop_Desc);
                addSearchableField(submitDoc, searchFieldName, (string)tmp, strLanguage);

                searchFieldName = "PT" + XPConvert.ToString((int)PT_INTRINSICS.PT_PROPERTY_OBJECTCREATED);
                XPDateTime dt = pFolderProps.ReadAsXPDateTime(com.dalrilia.server.impl.directory.PTFolder.gx_bstrFolder_Prop_Created);
                addSearchableField(submitDoc, searchFieldName, dt, null);

                searchFieldName = "PT" + XPConvert.ToString((int)PT_INTRINSICS.PT_PROPERTY_OBJECTLASTMODIFIED);
                dt = pFolderProps.ReadAsXPDateTime(com.dalrilia.server.impl.directory.PTFolder.gx_bstrFolder_Prop_LastModified);
                addSearchableField(submitDoc, searchFieldName, dt, null);

                if (null != pAncestors)
                {
                    // We provide the depth of this folder, with 1 being the first subfolder of the root
                    searchFieldName = "PT" + XPConvert.ToString(PT_INTRINSICS.PT_PROPERTY_FOLDERLEVEL);
                    // Depth counts the ancestors plus the folder itself. For example, two
                    // ancestors give depth 3. With no ancestor array, no depth field is written.
                    int depth = pAncestors.Length + 1;
                    addSearchableField(submitDoc, searchFieldName, depth);
                }

                // The folder is opened after the bag fields are set. If it cannot be opened, the
                // exception leaves the partly filled document in the update-or-add set.
                IPTFolder folderObject = m_InternalSession.GetSession().GetCatalog().OpenFolder(nFolderID, false);
                if (null == folderObject)
                {
                    throw ThrowException("PTIndexer.IndexFolder : Object manager returned null from attempt to open folder " + nFolderID
                            , PT_RESULTCODES.PT_E_SEARCH_FAIL);
                }
                RetrieveAndAddEODFields(folderObject, submitDoc, strLanguage);

                //add ancestor fields
                searchFieldName = "PT" + (int)PT_INTRINSICS.PT_PROPERTY_FOLDERPATH;
                String strPath = folderObject.GetPath();
                addSearchableField(submitDoc, searchFieldName, strPath, strLanguage);
                addPhraseEncodedAncestorNames(submitDoc, strPath, strLanguage);

                //Retrieve search ancestor string.
                String searchAncestors = BuildDirectoryAncestorsString(nFolderID, pAncestors, false);
                // The ancestor string can be "" here. AddTokens is still called with it.
                submitDoc.AddTokens("ancestors", searchAncestors);

                //add parent field (the last entry of the ancestor list, or the root folder)
                int parentId = 1; //root folder
                if (null != pAncestors)
                {
                    if (pAncestors.Length >= 1)
                    {
                        parentId = pAncestors[pAncestors.Length - 1];
                    }
                }
                submitDoc.AddTokens("parentids", ("dd" + XPConvert.ToString(parentId)));

                //
                // Step 2: Index ACLs
                // Because ACLs can be large, we use the optimized ACL format in conjunction with TokenFields
                //
                String strACL;
                // The browse ACL passed in is used for both ptacl and ptfacl. The select, edit and
                // admin ACLs come from the opened folder object.
                strACL = BuildACLString(pBrowseACL);
                submitDoc.AddTokens("ptacl", strACL);
                submitDoc.AddTokens("ptfacl", strACL);

                String strfSelectACL = GenerateSearchACL(folderObject, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT);
                if (null != strfSelectACL)
                {
                    addSearchableField(submitDoc, "ptselectacl", strfSelectACL, strLanguage);
                }

                String strfEditACL = GenerateSearchACL(folderObject, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT);
                if (null != strfEditACL)
                {
                    addSearchableField(submitDoc, "pteditacl", strfEditACL, strLanguage);
                }

                String strfAdminACL = GenerateSearchACL(folderObject, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN);
                if (null != strfAdminACL)
                {
                    addSearchableField(submitDoc, "ptadminacl", strfAdminACL, strLanguage);
                }

                logger.Debug("PTIndexer.IndexFolder() Added fields for directory folder {0}", nFolderID);
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.IndexFolder", "nFolderID", 
                                                                            nFolderID, "pFolderProps", pFolderProps, 
                                                                            "pBrowseACL", pBrowseACL, "vsaAncestors", 
                                                                            vsaAncestors });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Provides PTIndexer with the appropriate language to use for indexing a card document with the given
        /// CardPropertyValues.
        /// </summary>
        /// <param name="pPropertyValues">the properties whose language definition we wish to check</param>
        /// <returns></returns>
        private string ChooseCardLanguage(IPTCardPropertyValues pPropertyValues)
        {
            string strLanguage = null;
            if (null != pPropertyValues)
            {
                IPTCardPropertyValue langProp = pPropertyValues.GetItem((int)PT_INTRINSICS.PT_PROPERTY_CONTENTLANGUAGE);
                if (null != langProp)
                {
                    //strip out any regional codings and lookup the correct language from langmaster
                    strLanguage = langProp.GetValueAsString();
                    // Regional codes are trimmed, so "de-DE" becomes "de". An empty result falls
                    // back to the server language below.
                    strLanguage = Global.TrimLanguage(strLanguage);
                }
            }

            //if no language marker,
            //use the default server language.
            if (null == strLanguage || 0 == strLanguage.Length)
            {
                strLanguage = m_strLanguage;
            }
            logger.Debug("PTIndexer.ChooseCardLanguage() Searchable fields will be added using language {0}", strLanguage);
            return strLanguage;
        }
        private ISearchDoc MakeCardPropertiesDoc(int nCardID, ISearchDocSet docset, string strLanguage, IPTCardPropertyValues pPropertyValues, IPTAccessList pCardBrowseACL, IPTAccessList pFolderBrowseACL, object vsaAncestors)
        {
            int[]    pAncestors = null;
            if (null != vsaAncestors)
            {
                if (!(vsaAncestors is int[]))  // Validate and convert ancestor array
                {
                    // The message includes the passed object, so its ToString appears in the error
                    // text.
                    throw ThrowException("Invalid ancestor array passed in, should be int[], passed in type: " + vsaAncestors,
                                        PT_RESULTCODES.PT_E_INVALIDARG);
                }
                pAncestors = (int[])vsaAncestors;
            }


            //
            // Step 0: Initialize search doc that will accomodate for the card.
            //

            String FQDocID = PT_CLASSIDS.PT_CATALOGCARD_ID + "." + nCardID;
            String searchTag = "PTPORTAL";
            // The card is added under "CLASS_TYPE_CARD.id". Matched looks profile results up with
            // the same ID.
            ISearchDoc ret = docset.Add(FQDocID, searchTag);
            
            //
            // Step 1:  Index basic search indicators for the card (class type, subtype, abstract type, etc.
            //
            
            //retrieve the sub-type of the object (the type that the user sees).  (5.0 internal doc 18)
            //this operation doesn't require any database access.
            String subType = PTSearchHelper.TypeStringFromClassID((int)PT_CLASSIDS.PT_CATALOGCARD_ID);
            String searchFieldName;



            
            searchFieldName = "PT" + (int)PT_INTRINSICS.PT_PROPERTY_CLASSID;
            String strClassId = XPConvert.ToString((int)PT_CLASSIDS.PT_CATALOGCARD_ID);
            addSearchableField(ret, searchFieldName, strClassId, strLanguage);

            searchFieldName = "PT" + (int)PT_INTRINSICS.PT_PROPERTY_OBJECTID;
            // See notes on MAX_OBJECT_ID_TO_INDEX for why this restriction exists.
            if (nCardID < MAX_OBJECT_ID_TO_INDEX)
            {
                addSearchableField(ret, searchFieldName, nCardID);
            }

            //Step 2.3:  Tag the object with its subtype and abstract type
            addSearchableField(ret, "subtype", subType, strLanguage);
            addSearchableField(ret, "abstracttype", ABSTRACT_TYPE_DOCUMENT, strLanguage);

            // If this card is located inside a community, index that information
            XPStringBuilder linkedCommunityIDs = GetLinkedCommunities(m_InternalSession, PT_CLASSIDS.PT_CATALOGCARD_ID, nCardID);
            if (null != linkedCommunityIDs)
            {
                String communities = linkedCommunityIDs.ToString();
                if (null != communities && 0 < communities.Length)
                {
                    addSearchableField(ret, "community", communities, strLanguage);
                }
            }

            //
            //Step 2.4:  now build the ACL's and folder ID strings
            //
            //note the ACL is just the document's ACL, not ancestors (unless you are indexing
            //           the top folder, then the ACL = ancestors
            //
            if (null != pFolderBrowseACL)
            {
                String strACL = BuildACLString(pFolderBrowseACL);
                ret.AddTokens("ptfacl", strACL);
            }
            if (null != pCardBrowseACL)
            {
                String strACL = BuildACLString(pCardBrowseACL);
                ret.AddTokens("ptacl", strACL);
            }
            if (null != pAncestors && pAncestors.Length > 0)
            {
                //
                // build up a list of directory ancestors using negative numbers
                //
                String strAnc = BuildDirectoryAncestorsString(pAncestors, false);
                // ancestors holds parents and children, while parentids holds only the negative
                // (parent) entries.
                ret.AddTokens("ancestors", strAnc);

                String strParentIDs = BuildDirectoryAncestorsString(pAncestors, true);
                ret.AddTokens("parentids", strParentIDs);

                //
                // we need to add the file path to this object as well
                //
                searchFieldName = "PT" + (int)PT_INTRINSICS.PT_PROPERTY_FOLDERPATH;
                // The first negative entry is taken as the parent folder. If there is none, the
                // card gets no path or ancestor-name fields.
                int parentFolderId = -1;
                for (int i = 0; i < pAncestors.Length; i++)
                {
                    if (pAncestors[i] < 0)
                    {
                        parentFolderId = -pAncestors[i];
                        break;
                    }
                }
                if (parentFolderId > 0)
                {
                    IPTSession pSession = m_InternalSession.GetSession();
                    IPTFolder pFolder = pSession.GetCatalog().OpenFolder(parentFolderId, false);

                    String path = pFolder.GetPath();
                    addSearchableField(ret, searchFieldName, path, strLanguage);
                    //
                    // add ancestor names as phrases
                    //
                    addPhraseEncodedAncestorNames(ret, path, strLanguage);
                }
            }

            //
            //Step 2.5:  now build all of the document's properties
            //
            if (null != pPropertyValues)
            {
                Object[] pPropIDs = pPropertyValues.GetPropertyIDs();
                // An empty property list is only logged. The card is still queued with its ID,
                // type and ACL fields.
                if (0 == pPropIDs.Length)
                {
                    logger.Warn("PTIndexer.MakeCardPropertiesDoc : Empty card properties list. This is not a valid card and should not be indexed.");
                }
                for (int i = 0; i < pPropIDs.Length; i++)
                {
                    int nCardType;
                    int nPropID = XPConvert.ToInteger(pPropIDs[i]);
                    searchFieldName = "PT" + XPConvert.ToString(nPropID);
                    IPTCardPropertyValue pProp = pPropertyValues.GetItem(nPropID);
                    switch (nPropID)
                    {
                        case PT_INTRINSICS.PT_PROPERTY_OBJECTCREATED:
                        case PT_INTRINSICS.PT_PROPERTY_OBJECTLASTMODIFIED:
                        case PT_INTRINSICS.PT_PROPERTY_OBJECTCREATED1:
                            // A bad standard date is dropped silently. These three dates use no
                            // time-zone adjustment.
                            try
                            {
                                XPDateTime date = pProp.GetValueAsXPDateTime();
                                addSearchableField(ret, searchFieldName, date, null);
                            }
                            catch (Exception)
                            {
                            }
                            break;
                        case PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY:
                            // Description is skipped here because IndexCard and UpdateCard add it
                            // themselves.
                            break;
                        case PT_INTRINSICS.PT_PROPERTY_OBJECTNAME:
                            String subject = pProp.GetValueAsString();
                            addSearchableField(ret, searchFieldName, subject, strLanguage);
                            break;
                        default:
                            // for all the other properties (non-standard properties) just switch on data type
                            nCardType = pProp.GetPropertyType();
                            // Non-standard properties are indexed by declared type. INT also gets
                            // the "t" token copy, DATE is shifted to the user's time zone, and
                            // every other type becomes a phrase.
                            switch (nCardType)
                            {
                                case PT_PROPERTY_TYPES.PT_PROPTYPE_LONG:
                                    int num = pProp.GetValueAsInt();
                                    addSearchableField(ret, searchFieldName, num);
                                    break;
                                case PT_PROPERTY_TYPES.PT_PROPTYPE_DOUBLE:
                                    float num2 = XPConvert.ToFloat(pProp.GetValueAsDouble());
                                    addSearchableField(ret, searchFieldName, num2);
                                    break;
                                case PT_PROPERTY_TYPES.PT_PROPTYPE_DATE:
                                    XPDateTime date = pProp.GetValueAsXPDateTime();
                                    addSearchableField(ret, searchFieldName, date, m_xpTimeZone);
                                    break;
                                default:
                                    String value = pProp.GetValueAsString();
                                    addSearchablePhrase(ret, searchFieldName, value, strLanguage);
                                    break;
                            }
                            break;
                    }
                }
            }
            else
            {
                // The provider should always have provided some info about the document
                logger.Warn("PTIndexer.MakeCardPropertiesDoc : Null card properties list. This is not a valid card and should not be indexed.");
            }
            return ret;
        }

        /// <summary>
        /// This method updates the search server's index entries for documents associated with cards.  Note that the
        /// address of the array passed back differs here, inline with the old server idea that even 
        /// *card-level* security is not passed back.  Therefore all access information is contained at the
        /// highest node level being passed back, and the array is returned in the weird bastardized dfs ordering.
        /// </summary>
        public virtual void UpdateCard(int nCardID, 
                                              IPTCardPropertyValues pPropertyValues, 
                                              IPTAccessList pCardBrowseACL, 
                                              IPTAccessList pFolderBrowseACL, 
                                              object vsaAncestors)
        {
            try
            {
                logger.Info("PTIndexer.UpdateCard ****** UPDATING card {0} *******", nCardID);

                string strLanguage = ChooseCardLanguage(pPropertyValues);

                //create the new data object and populate it with the required fields.
                ISearchDoc submitDoc = MakeCardPropertiesDoc(nCardID, m_updateDocSet, strLanguage,
                                            pPropertyValues, pCardBrowseACL, pFolderBrowseACL, vsaAncestors);

                // put the description value into the description field
                if (null != pPropertyValues)
                {
                    IPTCardPropertyValue description = pPropertyValues.GetItem((int)PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY);
                    if (null != description)
                    {
                        String descriptionText = description.GetValueAsString();
                        String searchFieldName = "PT" + XPConvert.ToString((int)PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY);
                        addSearchableField(submitDoc, searchFieldName, descriptionText, strLanguage);
                    }
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.UpdateCard", "nCardID",
                                                                            nCardID, "pPropertyValues", pPropertyValues, 
                                                                            "pCardBrowseACL", pCardBrowseACL, "pFolderBrowseACL", 
                                                                            pFolderBrowseACL, "vsaAncestors", vsaAncestors });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// This method removes cards from the search server's index.
        /// </summary>
        /// <param name="arObjectIdsToDelete"></param>
        public virtual void UnindexCards(Object arObjectIdsToDelete)
        {
            try
            {
                DeleteGenericObjects(PT_CLASSIDS.PT_CATALOGCARD_ID, arObjectIdsToDelete);
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.UnindexCards", "arObjectIdsToDelete", arObjectIdsToDelete });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// This method removes folders from the search server's index.
        /// </summary>
        /// <param name="arObjectIdsToDelete"></param>
        public virtual void UnindexFolders(Object arObjectIdsToDelete)
        {
            try
            {
                DeleteGenericObjects(PT_CLASSIDS.PT_CATALOGFOLDER_ID, arObjectIdsToDelete);
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.UnindexFolders", "arObjectIdsToDelete", arObjectIdsToDelete });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// This method will remove all searchable objects that contain search relevant information about
        /// a particular object, that could potentially have been indexed at one point.
        /// </summary>
        /// <param name="nClassID">class id of the objects being removed.</param>
        /// <param name="arIdsToDelete">object ids of the objects being removed.</param>
        public virtual void RemoveAdminObjects(int nClassID, Object arIdsToDelete)
        {
            try
            {
                DeleteGenericObjects(nClassID, arIdsToDelete);

                // If we just deleted one or more portlets, clear its entry in the modified portlets table
                if (PT_CLASSIDS.PT_GADGET_ID == nClassID)
                {
                    // A non-int[] argument has already been rejected in DeleteGenericObjects,
                    // except for null, which returns there and would fail this cast.
                    int[] items = (int[])arIdsToDelete;
                    for (int i = 0; i < items.Length; i++)
                    {
                        // Deleted portlets are marked as modified so that content items naming
                        // them get re-evaluated, and are unindexed once no live portlet remains.
                        m_modifiedPortlets.PutElement(items[i], null);
                    }
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.RemoveAdminObjects", "nClassID", nClassID, "arIdsToDelete", arIdsToDelete });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Given the class and IDs of soon-to-be-deleted items, adds those items to the current delete queue
        /// </summary>
        /// <param name="nClassID"></param>
        /// <param name="arIdsToDelete"></param>
        protected virtual void DeleteGenericObjects(int nClassID, Object arIdsToDelete)
        {
            // A null or empty ID array queues nothing and is not an error.
            if (null == arIdsToDelete)
            {
                return;
            }
            if (!(arIdsToDelete is int[]))  // Validate and convert doc ID array
            {
                throw ThrowException("Invalid objectid array passed in; should be int[]",
                                    PT_RESULTCODES.PT_E_INVALIDARG);
            }
            int[] pObjectIDs = (int[])arIdsToDelete;
            if (0 == pObjectIDs.Length)
            {
                return;
            }
            try
            {
                //
                //Step 1: create the set of ids to delete.  The ids are fed in directly to
                //        the Search .NET Library.
                //
                for (int i = 0; i < pObjectIDs.Length; i++)
                {
                    string docId = nClassID + "." + XPConvert.ToString(pObjectIDs[i]);
                    logger.Info("PTIndexer.RemoveAdminObjects: Adding {0} to pending delete list", docId);
                    // Deletions are only queued here. They reach the server in CommitAll, before
                    // the inserts and the updates.
                    m_deleteDocSet.Add(docId, "PTPORTAL");
                }
            }
            catch (OpenSearchException e)
            {
                throw ThrowException(e.GetMessage(), PT_RESULTCODES.PT_E_SEARCH_SERVER_CONNECTION);
            }
        }
        private void UpdateContentItems()
        {
            //
            // Check to see if there are any updated portlets
            //
            if (0 == m_modifiedPortlets.GetSize())
            {
                return; // No content items to update
            }

            int updatedDocs = 0;
            int unindexedDocs = 0;
            
            
            //
            // First things first: find content items affected by the modified portlets
            //
            logger.Info("PTIndexer.UpdateContentItems(): Building query");
            //
            // Build up a query for PTCONTENT and PTCONTENTTEMPLATE items that are in one
            // of the modified portlets
            //
            ISearchBooleanQuery contentQuery = _search.CreateAndQuery();
            
            // First clause of query must be a disjunction of PTCONTENT or PTCONTENTTEMPLATE
            ISearchBooleanQuery typeClause = _search.CreateOrQuery();
            contentQuery.AddClause(typeClause);

            ISearchQuery docTypeQuery = _search.CreateTermQuery("@type", "PTCONTENT", "--");
            typeClause.AddClause(docTypeQuery);

            docTypeQuery = _search.CreateTermQuery("@type", "PTCONTENTTEMPLATE", "--");
            typeClause.AddClause(docTypeQuery);

            // Second clause of query must be a disjunction of terms from modified portlets
            ISearchBooleanQuery portletClause = _search.CreateOrQuery();
            contentQuery.AddClause(portletClause);

            // Add a term clause for each modified portlet
            IXPEnumerator iter = m_modifiedPortlets.GetKeys();
            while (iter.MoveNext())
            {
                int portletId = XPConvert.ToInteger(iter.GetCurrent());
                ISearchQuery query = _search.CreateTermQuery("portletid", XPConvert.ToString(portletId), "--");
                portletClause.AddClause(query);
            }
            
            ISearchQueryRequest request = _search.CreateQueryRequest(getConnection(), contentQuery);
            // The server gets up to 300 for this query. The request is freed on both return paths.
            request.SetServerTimeout(300);
            request.AddLogInfo("queryType", "UpdateContentItems");

            // The PTCONTENT query's return fields are just the doc ID (type provided automatically) and portletid field
            request.AddResultField("portletid");

            //
            // Collect up results set
            //
            logger.Info("PTIndexer.UpdateContentItems(): Executing query request.");
            ISearchQueryResponse response = request.Execute();
            ISearchDocSet hits = response.GetDocSet();
            if (0 == hits.Size())
            {
                request.Free();
                return;
            }
            //
            // Build up data structures to hold modified and deleted docs
            ISearchDocSet updateDocSet = _search.CreateDocSet();
            ISearchDocSet deleteDocSet = _search.CreateDocSet();
            XPHashtable modifiedPortletACL = new XPHashtable();         // Used to cache newly computed portlet ACLs across different content items
            XPHashtable portletCommunities = new XPHashtable();         // Used to cache newly computed portlet community links across different content items
            
            iter = hits.GetEnumerator();
            while (iter.MoveNext())
            {
                ISearchDoc doc = (ISearchDoc)iter.GetCurrent();
                String docId = doc.GetId();
                String type = doc.GetType();
                String portletIDs = doc.GetField("portletid");
                
                XPStringBuilder ptaclBuf = new XPStringBuilder();
                XPStringBuilder communityBuf = new XPStringBuilder();

                // portletid may list several portlets, separated by whitespace. The item's new ACL
                // and community fields are the union over all live portlets.
                XPStringTokenizer tok = new XPStringTokenizer(portletIDs);
                while (tok.HasMoreTokens())
                {
                    String portletIDStr = tok.GetNextToken();
                    int portletID = 0;
                    try
                    {
                        portletID = XPConvert.ToInteger(portletIDStr);
                    }
                    catch (Exception)
                    {
                        portletID = 0;
                    }
                    // Tokens that are not numbers, or that are 0, are skipped rather than failing
                    // the item.
                    if (0 == portletID)
                    {
                        continue;
                    }

                    String portletACL = LookupPortletACL(portletID, modifiedPortletACL);
                    // A null ACL means the portlet could not be opened. That portlet then adds
                    // nothing, and community links are only looked up for live portlets.
                    if (null != portletACL)
                    {
                        ptaclBuf.Append(portletACL);
                        ptaclBuf.Append(" ");
                        logger.Info("PTIndexer.UpdateContentItems(): Content item " + docId + " is in portlet " + portletID);

                        String communities = LookupPortletCommunities(portletID, portletCommunities);
                        if (null != communities)
                        {
                            communityBuf.Append(communities);
                            communityBuf.Append(" ");
                            logger.Info("PTIndexer.UpdateContentItems(): Content item " + docId + " is in communities " + communities + " (and possibly others)");
                        }
                    }
                    else
                    {
                        logger.Info("PTIndexer.UpdateContentItems(): Content item " + docId + " is in deleted portlet " + portletID);
                    }
                }
               
                // An empty buffer means every listed portlet is gone or unusable. The item is then
                // deleted so it cannot be reached through stale ACLs.
                if (0 < ptaclBuf.GetLength())
                {
                    //
                    // Content item has visible portlets; add doc to PTACL update doc set
                    //
                    ISearchDoc d = updateDocSet.Add(docId, type);
                    // Only ptacl, ptfacl and community are sent, so this update relies on the
                    // server keeping the item's other fields.
                    d.AddTokens("ptacl", ptaclBuf.ToString(), "--");
                    d.AddTokens("ptfacl", ptaclBuf.ToString(), "--");
                    
                    if (0 < communityBuf.GetLength())
                    {
                        d.AddTokens("community", communityBuf.ToString(), "--");
                    }
                    
                    logger.Info("PTIndexer.UpdateContentItems(): Putting content item " + docId + " into update queue");
                } 
                else
                {
                    //
                    // Content item is orphaned (all its portlets have been deleted)
                    // Remove it from the search index so that it cannot be accessed
                    //
                    deleteDocSet.Add(docId, type);
                    logger.Info("PTIndexer.UpdateContentItems(): Putting content item " + docId + " into delete queue");
                }
                
                // Updates and deletes are flushed in batches of 100 to bound request size. Each
                // flush records its transaction ID for waitForAllIndexRequestsToComplete.
                if (updateDocSet.Size() >= 100)
                {
                    // Flush the update doc set
                    updatedDocs += updateDocSet.Size();
                    logger.Info("PTIndexer.UpdateContentItems(): Updating a batch of "
                                + updateDocSet.Size() + " content items in search index");
                    ISearchIndexRequest indexRequest = _search.CreateIndexRequest(getConnection());

                    eventDispatcher.onBeforeUpdate(new PTSIndexEvent(this, updateDocSet, indexRequest, null));
                    ISearchIndexResponse indexResponse = indexRequest.Update(updateDocSet);
                    eventDispatcher.onAfterUpdate(new PTSIndexEvent(this, updateDocSet, indexRequest, indexResponse));

                    setLastSearchTransactionID(indexResponse.GetTransactionID());

                    // Clearing after each flush lets the same doc set collect the next batch.
                    updateDocSet.Clear();
                }
                if (deleteDocSet.Size() >= 100)
                {
                    // Flush the delete doc set
                    unindexedDocs += deleteDocSet.Size();
                    logger.Info("PTIndexer.UpdateContentItems(): Unindexing a batch of "
                                + deleteDocSet.Size() + " content items");
                    ISearchIndexRequest delRequest = _search.CreateIndexRequest(getConnection());

                    eventDispatcher.onBeforeDelete(new PTSIndexEvent(this, deleteDocSet, delRequest, null));
                    ISearchIndexResponse delResponse = delRequest.Delete(deleteDocSet);
                    eventDispatcher.onAfterDelete(new PTSIndexEvent(this, deleteDocSet, delRequest, delResponse));

                    setLastSearchTransactionID(delResponse.GetTransactionID());
                    deleteDocSet.Clear();
                }
            }
            
            //
            // Cleanup
            //
            if (updateDocSet.Size() > 0)
            {
                // Flush the update doc set
                updatedDocs += updateDocSet.Size();
                logger.Info("PTIndexer.UpdateContentItems(): Updating a batch of "
                            + updateDocSet.Size() + " content items in search index");
                ISearchIndexRequest indexRequest = _search.CreateIndexRequest(getConnection());

                eventDispatcher.onBeforeUpdate(new PTSIndexEvent(this, updateDocSet, indexRequest, null));
                ISearchIndexResponse indexResponse = indexRequest.Update(updateDocSet);
                eventDispatcher.onAfterUpdate(new PTSIndexEvent(this, updateDocSet, indexRequest, indexResponse));

                setLastSearchTransactionID(indexResponse.GetTransactionID());
            }
            if (deleteDocSet.Size() > 0)
            {
                // Flush the delete doc set
                unindexedDocs += deleteDocSet.Size();
                logger.Info("PTIndexer.UpdateContentItems(): Unindexing a batch of "
                            + deleteDocSet.Size() + " content items");
                ISearchIndexRequest delRequest = _search.CreateIndexRequest(getConnection());

                eventDispatcher.onBeforeDelete(new PTSIndexEvent(this, deleteDocSet, delRequest, null));
                ISearchIndexResponse delResponse = delRequest.Delete(deleteDocSet);
                eventDispatcher.onAfterDelete(new PTSIndexEvent(this, deleteDocSet, delRequest, delResponse));

                setLastSearchTransactionID(delResponse.GetTransactionID());
            }
            logger.Info("PTIndexer.UpdateContentItems(): Finished; updated " + updatedDocs + " content items and unindexed " + unindexedDocs);
            request.Free();
        }

        /// <summary>
        /// Retrieves the ACL associated with the given portlet ID
        /// </summary>
        /// <param name="portletID"></param>
        /// <param name="aclCache">Cached collection of prior ACL lookups</param>
        /// <returns></returns>
        private String LookupPortletACL(int portletID, XPHashtable aclCache)
        {
            int key = portletID;
            // A cached null means the portlet is already known to be gone, so it is not opened
            // again.
            if (aclCache.ContainsKey(key))
            {
                Object obj = aclCache.GetElement(key);
                if (null == obj)
                {
                    return null;
                }
                else
                {
                    return (String)obj;
                }
            }
            logger.Info("PTIndexer.LookupPortletACL(): Looking up portlet " + portletID);
            IPTObjectManager portlets = m_InternalSession.GetSession().GetGadgets();
            IPTObject portlet = null;
            try
            {
                // Any failure to open the portlet counts the same as a deleted portlet.
                portlet = (IPTObject)portlets.Open(portletID, false);
            }
            catch (Exception)
            {
                portlet = null;
            }
            if (null == portlet)
            {
                aclCache.PutElement(key, null);
                logger.Info("PTIndexer.LookupPortletACL(): Portlet " + portletID + " appears to have been deleted");
                return null;
            }
            // Only See-level entries go into content-item ACLs, the same level as ptacl on admin
            // objects.
            String acl = GenerateSearchACL(portlet, (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ);
            aclCache.PutElement(key, acl);
            logger.Info("PTIndexer.LookupPortletACL(): ACL for portlet " + portletID + " is \"" + acl + "\"");
            return acl;
        }

        private String LookupPortletCommunities(int portletID, XPHashtable portletCommunityCache)
        {
            int key = portletID;
            // Callers may pass a null cache. The lookup then runs every time and nothing is
            // stored.
            if (null != portletCommunityCache)
            {
                if (portletCommunityCache.ContainsKey(key))
                {
                    Object obj = portletCommunityCache.GetElement(key);
                    if (null == obj)
                    {
                        return null;
                    }
                    else
                    {
                        return (String)obj;
                    }
                }
            }
            logger.Info("PTIndexer.LookupPortletCommunities(): Looking up portlet " + portletID);
            IPTCommunityManager communityManager = (IPTCommunityManager)m_InternalSession.GetSession().GetCommunities();
            IPTQueryResult portletCommunityLinkTable = communityManager.QueryCommunitiesForGadget(portletID);

            String portletCommunities = null;
            int numLinks = portletCommunityLinkTable.RowCount();
            if (0 < numLinks)
            {
                XPStringBuilder sb = new XPStringBuilder();
                for (int i = 0; i < numLinks; i++)
                {
                    int communityID = portletCommunityLinkTable.ItemAsInt(i, 1); // The second ("1/BOTH") column has the objectid of the community
                    // Each ID is followed by a space, so results from several portlets concatenate
                    // cleanly.
                    sb.Append(communityID).Append(" ");
                }
                portletCommunities = sb.ToString();
                logger.Info("PTIndexer.LookupPortletCommunities : Associated Communities for portlet {0} = <{1}>",
                                portletID, portletCommunities);
            }
            if (null != portletCommunityCache)
            {
                // A null result is cached too, so portlets without communities are queried only
                // once.
                portletCommunityCache.PutElement(key, portletCommunities);
            }

            return portletCommunities;
        }

        /// <summary>
        /// Executes the operation in the appropriate mode and updates the results array.
        /// </summary>
        /// <param name="request">Indexing request object with appropriate search engine connection</param>
        /// <param name="requestType">Appropriate request mode: INSERT, DELETE, UPDATE or UPDATE_ADDALL</param>
        /// <param name="docset">Set of indexable CSSearchDocs; all converted and ready for submission to indexer</param>
        /// <param name="results">Array of output job status results for existing search operation (we append to these)</param>
        /// <param name="idxOffset">number of already added results</param>
        protected virtual void ExecuteRequest(ISearchIndexRequest request, int requestType, ISearchDocSet docset, Object[][] results, int idxOffset)
        {
            int ndocs = docset.Size();

            IXPEnumerator iter = docset.GetEnumerator();

            // The first loop only logs the documents. The request itself is sent in the try block
            // below.
            logger.Debug("Indexing {0} searchable items:", ndocs);
            while (iter.MoveNext())
            {
                ISearchDoc doc = (ISearchDoc)iter.GetCurrent();
                String id = doc.GetId();
                if (null == id)
                    id = "";
                String title = doc.GetField("PT" + PT_INTRINSICS.PT_PROPERTY_OBJECTNAME);
                if (null == title)
                    title = "";
                switch(requestType)
                {
                case PT_DOC_ACTION_TYPES.PT_DOC_INSERT_ACTION_ID:
                    logger.Debug("Inserting: " + id + " " + title);
                    break;
                case PT_DOC_ACTION_TYPES.PT_DOC_DELETE_ACTION_ID:
                    logger.Debug("Deleting: "  + id + " " + title);
                    break;
                case PT_DOC_ACTION_TYPES.PT_DOC_UPDATE_ACTION_ID:
                    logger.Debug("Updating: "  + id + " " + title);
                    break;
                case PT_DOC_ACTION_TYPES.PT_DOC_UPDATE_ADD_ALL_ACTION_ID:
                    logger.Debug("Updating or adding, if new: "  + id + " " + title);
                    break;
                }
            }

            ISearchIndexResponse response = null;
            String[] badChildren = null;
            try
            {
                switch(requestType) 
                {
                    case PT_DOC_ACTION_TYPES.PT_DOC_INSERT_ACTION_ID:
                        // Every request type sends before and after events around the server call.
                        // On a conversion failure, only the after event is sent, carrying the
                        // error.
                        eventDispatcher.onBeforeCreate(new PTSIndexEvent(this, docset, request, null));
                        response = request.Add(docset);
                        eventDispatcher.onAfterCreate(new PTSIndexEvent(this, docset, request, response));
                        break;
                    case PT_DOC_ACTION_TYPES.PT_DOC_DELETE_ACTION_ID:
                        eventDispatcher.onBeforeDelete(new PTSIndexEvent(this, docset, request, null));
                        response = request.Delete(docset);
                        eventDispatcher.onAfterDelete(new PTSIndexEvent(this, docset, request, response));
                        break;
                    case PT_DOC_ACTION_TYPES.PT_DOC_UPDATE_ACTION_ID:
                        eventDispatcher.onBeforeUpdate(new PTSIndexEvent(this, docset, request, null));
                        response = request.Update(docset);
                        eventDispatcher.onAfterUpdate(new PTSIndexEvent(this, docset, request, response));
                        break;
                    case PT_DOC_ACTION_TYPES.PT_DOC_UPDATE_ADD_ALL_ACTION_ID:
                        eventDispatcher.onBeforeUpdate(new PTSIndexEvent(this, docset, request, null));
                        response = request.UpdateAddAll(docset);
                        eventDispatcher.onAfterUpdate(new PTSIndexEvent(this, docset, request, response));
                        break;
                }
            }
            catch (OpenSearchConvertException e) //indicating that while the transaction was fine, some items failed Document conversion.
            {
                // A conversion exception still returns a response. The transaction ID is kept from
                // it, and only the failed IDs are flagged in the results.
                response = e.GetIndexResponse();

                //tell the event dispatcher that an error occurred
                switch (requestType)
                {
                    case PT_DOC_ACTION_TYPES.PT_DOC_INSERT_ACTION_ID:
                        PTSIndexEvent insertEvent = new PTSIndexEvent(this, docset, request, response);
                        insertEvent.addError(e);
                        eventDispatcher.onAfterCreate(insertEvent);
                        break;
                    case PT_DOC_ACTION_TYPES.PT_DOC_DELETE_ACTION_ID:
                        PTSIndexEvent deleteEvent = new PTSIndexEvent(this, docset, request, response);
                        deleteEvent.addError(e);
                        eventDispatcher.onAfterDelete(deleteEvent);
                        break;
                    case PT_DOC_ACTION_TYPES.PT_DOC_UPDATE_ACTION_ID:
                        PTSIndexEvent updateEvent = new PTSIndexEvent(this, docset, request, response);
                        updateEvent.addError(e);
                        eventDispatcher.onAfterUpdate(updateEvent);
                        break;
                    case PT_DOC_ACTION_TYPES.PT_DOC_UPDATE_ADD_ALL_ACTION_ID:
                        PTSIndexEvent updateAddAllEvent = new PTSIndexEvent(this, docset, request, response);
                        updateAddAllEvent.addError(e);
                        eventDispatcher.onAfterUpdate(updateAddAllEvent);
                        break;
                }

                ISearchDoc[] failedDocs = e.GetFailedDocs();
                badChildren = new String[failedDocs.Length];
                int count;
                for (count = 0; count < failedDocs.Length; count++)
                {
                    badChildren[count] = failedDocs[count].GetId();
                    logger.Warn("PTIndexer.ExecuteRequest() : Item failed to convert: {0}", failedDocs[count].GetId());
                }
                logger.Warn("PTIndexer.ExecuteRequest() : DOCUMENT FORMAT CONVERSIONS FAILED: {0}", e.GetMessage());
            }
            // Rows are filled in docset order, starting at idxOffset. The caller must size results
            // to hold every document of every set it passes.
            iter = docset.GetEnumerator();
            int curDocID = 0;
            String extField = "PT" + XPConvert.ToString((int)PT_INTRINSICS.PT_PROPERTY_TEXTCONTENT); //we can cache this string later. but it changes depending on the field being indexed.
            int i;

            while(iter.MoveNext())
            {
                ISearchDoc doc = (ISearchDoc)iter.GetCurrent();
                // Each row holds: [0] 0 for success or 1 for a conversion failure, [1] the request
                // type, [2] the document ID, and [3] the body summary or "".
                results[curDocID+ idxOffset][0] = 0;
                if(null != badChildren)
                {
                    String docID = doc.GetId();
                    for(i=0; i<badChildren.Length; i++)
                    {
                        if(badChildren[i].Equals(docID))
                        {
                            results[curDocID+ idxOffset][0] = 1; // Indicates to external callers whether indexing was successful
                            break;
                        }
                    }
                }

                results[curDocID + idxOffset][1] = requestType;

                results[curDocID + idxOffset][2] = doc.GetId();

                if (doc.FieldExists(extField))
                {
                    results[curDocID+ idxOffset][3] = doc.GetSummary(extField);
                }
                else
                {
                    results[curDocID+ idxOffset][3] = "";
                }
                curDocID++;
            }
            // A missing response leaves the shared transaction ID unchanged, so a later wait does
            // not include this request.
            if (null != response)
            {
                setLastSearchTransactionID(response.GetTransactionID());
            }
            else
            {
                logger.Warn("Search response was null");
            }
        }

        /// <summary>
        /// Commits documents added to doc set for submit document requests.  This is called after adding zero or more
        /// items to the indexer container with the intent of submitting indexed items to the indexer
        /// </summary>
        /// <returns>outputTable containing job msgs for regular inserts and deletes. ready to be passed to
        /// IPTPortalJob.LogMessages()</returns>
        public virtual Object CommitAll()
        {
            // A timeout of -1 is passed on to SetTimeToWaitUntilCompleted. Its meaning there is
            // the library's.
            return CommitAll(-1);
        }

        /// <summary>
        /// Commits documents added to doc set for submit document requests.  This is called after adding zero or more
        /// items to the indexer container with the intent of submitting indexed items to the indexer
        /// </summary>
        /// <returns>outputTable containing job msgs for regular inserts and deletes. ready to be passed to
        /// IPTPortalJob.LogMessages()</returns>
        public virtual Object CommitAll(int completeTimeout)
        {
            try
            {
                logger.Info("PTIndexer.CommitAll() using Locale: " + m_strLanguage);

                // In this method, we process four doc sets
                //   * deletes
                //   * inserts
                //   * updates
                //   * updates that add new items
                //
                
                // Count the total number of docs in the docsets; if there are no operations to carry out, return
                int totaldocs = m_deleteDocSet.Size() + m_insertDocSet.Size() + m_updateDocSet.Size() + m_updateAddAllDocSet.Size();
                // With nothing queued, null is returned and UpdateContentItems does not run, even
                // if portlets were marked as modified.
                if (0 == totaldocs)
                {
                    return null;
                }

                // Initialize results table with size of total docs; each result contains:
                //   * Did the operation fail?
                //   * Which operation did the item operation use? (insert/delete)
                //   * What was the target of that operation (docid)?
                object[][] results = new object[totaldocs][];
                int i;
                for (i = 0; i < totaldocs; i++)
                {
                    results[i] = new object[4];
                }
                int offset = 0; // How many results have been added so far?

                try
                {
                    
                    int deletedcount = 0;
                    
                    //
                    //Step 2:  Open the connection for submitting the doc requests
                    
                    ISearchIndexRequest request = _search.CreateIndexRequest(getConnection());

                    // One request object carries all four operations. The completion wait applies
                    // to each of them.
                    request.SetTimeToWaitUntilCompleted(completeTimeout);

                    //
                    //Step 3:  Add Items from the DocSet to the search mode
                    //
                    int added;
                    
                    int n_deleted;
                    if (m_deleteDocSet.Size()  > 0)
                    {
                        n_deleted = m_deleteDocSet.Size();
                        logger.Debug("Deleting {0} searchable items", n_deleted);
                        ExecuteRequest(request, /*SREQUEST_DELETE*/1, m_deleteDocSet, results, offset);
                        deletedcount += n_deleted;
                        offset += n_deleted;
                        m_deleteDocSet.Clear();
                    }
                    if (m_insertDocSet.Size()  > 0)
                    {
                        added = m_insertDocSet.Size();
                        // The literal request type codes 0, 1, 2 and 4 are compared against the
                        // SREQUEST_TYPE cases in ExecuteRequest, so they must keep matching those
                        // constants.
                        ExecuteRequest(request, /*SREQUEST_INSERT*/0, m_insertDocSet, results, offset);
                        deletedcount += added;
                        offset += added;
                        // A set is cleared only after its request returns. If a request throws,
                        // that set and all later sets stay queued.
                        m_insertDocSet.Clear();
                    }
                    if (m_updateDocSet.Size() > 0)
                    {
                        n_deleted = m_updateDocSet.Size();
                        logger.Debug("Updating {0} searchable items", n_deleted);
                        ExecuteRequest(request, /*SREQUEST_UPDATE*/2, m_updateDocSet, results, offset);
                        deletedcount += n_deleted;
                        offset += n_deleted;
                        m_updateDocSet.Clear();
                    }
                    if (m_updateAddAllDocSet.Size() > 0)
                    {
                        n_deleted = m_updateAddAllDocSet.Size();
                        logger.Debug("Updating(adding if new) {0} searchable items", n_deleted);
                        ExecuteRequest(request, /*SREQUEST_UPDATE_ADDALL*/4, m_updateAddAllDocSet, results, offset);
                        deletedcount += n_deleted;
                        offset += n_deleted;
                        m_updateAddAllDocSet.Clear();
                    }
                    logger.Debug( "Processed {0} searchable items (crawl trace)", deletedcount);
                    // Content items are refreshed after the admin objects are sent. The
                    // modified-portlet table is reset only if everything above succeeded.
                    UpdateContentItems();
                    m_modifiedPortlets = new XPHashtable();
                }
                catch (OpenSearchException e)
                {
                    logger.Debug("PTIndexer.CommitAll() threw OpenSearchException {0} (crawl trace)", e.GetMessage());
                    throw ThrowException(e.GetMessage(), PT_RESULTCODES.PT_E_SEARCH_SERVER_CONNECTION);
                }

                return results;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.CommitAll" });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Profiler functions:
        /// The essential platform for the Search query profiler actually takes place between the PTIndexer
        /// and the search server, which would unintuitively adds the entire result set of all queries in the search
        /// server, and then indexes that corpus of information using a temporary index that is destroyed when the session
        /// is finished.  So basically the process follows:
        /// 
        ///     1) A series of search queries are given to the search server for profiling.
        ///     2) A subset of documents appropriate for testing is fed to the temporary session-limited search server index.
        ///     3) Standard queries are submitted to the temporary searcher, and the queries that match are stored.
        /// </summary>
        private void InitializeProfiler()
        {
            m_profileQuery = _search.CreateProfileQuery();
            // Query IDs restart at 0 and earlier profile results are dropped.
            m_profileQueryCounter = 0;
            m_profileResults = null;
        }

        /// <summary>
        /// Nulls out the profiler
        /// </summary>
        public virtual void ClearProfile()
        {
            try
            {
                InitializeProfiler();
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.ClearProfile" });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// This method is given a search query, and then adds the query to the search profiler's set of saved queries.
        /// </summary>
        /// <param name="searchFilter"></param>
        /// <returns></returns>
        public virtual int LoadQuery(Object searchFilter)
        {
            try
            {
                int nQueryID = 0;

                //
                //Step 2:  Perform a search based on the search filter.
                //
                try
                {
                    // This simulates a portal card query
                    // Start by making an AND clause that covers the PTPORTAL and PTCARD aspects of the query
                    ISearchBooleanQuery query = _search.CreateAndQuery();
                    // Each loaded query is restricted to portal cards: type PTPORTAL, and the
                    // class ID field equal to the card class.
                    ISearchQuery portalQuery = _search.CreateTermQuery("@type", "PTPORTAL", m_strLanguage);
                    ISearchQuery cardQuery = _search.CreateTermQuery("PT" + (int)PT_INTRINSICS.PT_PROPERTY_CLASSID, XPConvert.ToString(PT_CLASSIDS.PT_CATALOGCARD_ID), m_strLanguage);
                    query.AddClause(portalQuery);
                    query.AddClause(cardQuery);

                    // We will appkly the user's filter next
                    IPTFilter filter = (IPTFilter)searchFilter;
                    // This changes the caller's filter object: a non-empty search string is folded
                    // into its property filter and then cleared.
                    CreateSubQueryFromBasicFieldEntry(filter);
                    ISearchQuery filterQuery = new PropertyFilterQuery(m_InternalSession, filter).getOKQuery(_search, m_strLanguage, true);

                    query.AddClause(filterQuery);
                    // Post-increment, so the first loaded query gets ID 0. Matched must be called
                    // with these same IDs.
                    nQueryID = m_profileQueryCounter++;
                    logger.Debug("QUERY: {0} being stored as QUERYID {1}", query.GetQueryString(), XPConvert.ToString(nQueryID));

                    //the profile query contains the query to restrict the
                    //searches, and the set of the query/result mapping
                    m_profileQuery.AddClause(query);

                }
                catch (OpenSearchException e)
                {
                    throw ThrowException(e.GetMessage(), PT_RESULTCODES.PT_E_SEARCH_INVALIDSEARCH);
                }

                return nQueryID;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.LoadQuery", "searchFilter", searchFilter });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Semantic alteration of a property filter: takes a search string, and then replaces
        /// the filter with a filter which has the previous filter, but with another second clause
        /// added which uses the entire searchstring.  Allows ad-hoc queries from FQ to
        /// be associated with the portal.  Later the filter get to be FQ's responsibility entirely,
        /// we don't even need the filter to instantiate a property filter query object (which has
        /// been just replaced by a term query with the string pt56:18.
        /// </summary>
        /// <param name="ptFilter">the filter which we wish to alter.</param>
        private void CreateSubQueryFromBasicFieldEntry(IPTFilter ptFilter)
        {
            String searchString = ptFilter.GetSearchString();
            // A null or empty search string leaves the filter untouched.
            if (null != searchString && searchString.Length > 0)
            {
                IPTPropertyFilterItem origPropFilter = ptFilter.GetPropertyFilter();
                IPTPropertyFilterClauses clauses = (IPTPropertyFilterClauses)ptFilter.GetNewFilterItem(PT_FILTER_ITEM_TYPES.PT_FILTER_ITEM_CLAUSES);

                IPTPropertyFilterClauses clauses2 = (IPTPropertyFilterClauses)ptFilter.GetNewFilterItem(PT_FILTER_ITEM_TYPES.PT_FILTER_ITEM_CLAUSES);

                IPTPropertyFilterStatement stmt0 = (IPTPropertyFilterStatement)ptFilter.GetNewFilterItem(PT_FILTER_ITEM_TYPES.PT_FILTER_ITEM_STATEMENT);
                IPTPropertyFilterStatement stmt1 = (IPTPropertyFilterStatement)ptFilter.GetNewFilterItem(PT_FILTER_ITEM_TYPES.PT_FILTER_ITEM_STATEMENT);
                IPTPropertyFilterStatement stmt2 = (IPTPropertyFilterStatement)ptFilter.GetNewFilterItem(PT_FILTER_ITEM_TYPES.PT_FILTER_ITEM_STATEMENT);

                // clauses is an OR statement
                clauses.SetOperator(PT_BOOLOPS.PT_BOOLOP_OR);

                //make a filter that will match all of the search strings
                //fulltext, name, description


                stmt0.SetOperand(PT_INTRINSICS.PT_PROPERTY_TEXTCONTENT);
                stmt0.SetOperator(PT_FILTEROPS.PT_FILTEROP_CONTAINS);
                stmt0.SetValue(searchString);

                stmt1.SetOperand(PT_INTRINSICS.PT_PROPERTY_OBJECTNAME);
                stmt1.SetOperator(PT_FILTEROPS.PT_FILTEROP_CONTAINS);
                stmt1.SetValue(searchString);

                stmt2.SetOperand(PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY);
                stmt2.SetOperator(PT_FILTEROPS.PT_FILTEROP_CONTAINS);
                stmt2.SetValue(searchString);

                clauses.AddItem(stmt0, -1);
                clauses.AddItem(stmt1, -1);
                clauses.AddItem(stmt2, -1);

                // The outer clause keeps the filter's own operator, combining the text match with
                // the original property filter.
                clauses2.SetOperator(ptFilter.GetOperator());
                clauses2.AddItem(clauses, -1);

                if (origPropFilter != null)
                    clauses2.AddItem(origPropFilter, -1);

                // The old filter is already held in clauses2, so clearing it here does not lose
                // it.
                ptFilter.ClearPropertyFilter();

                ptFilter.SetPropertyFilter(clauses2);
                ptFilter.SetSearchString(null);
            }
        }

        /// <summary>
        /// Run a profile according to the function given.  CommitAsProfiled queries the server to see which documents match
        /// which queries.  (by default, the server queries the container to see which documents match which
        /// query and then submits the document's property values to the indexer).
        /// </summary>
        /// <param name="profilerMode"> the standard range of values applies</param>
        public virtual Object CommitAsProfiled(int profilerMode)
        {
            try
            {
                logger.Info("PTIndexer.CommitAsProfiled using Locale: " + m_strLanguage);

                //ok let's take care of this WT_PROFILER_MODE thing real quick
                switch (profilerMode)
                {
                    // All three known modes pass this check, but only PROF_PT_ONLY_ADD_MATCHING is
                    // carried out below. The other two throw there.
                    case PT_PROFILER_MODE.PT_ADD_ALL_DOCS:
                    case PT_PROFILER_MODE.PT_PROFILE_EXISTING_DOCS:
                    case PT_PROFILER_MODE.PT_ONLY_ADD_MATCHING_DOCS:
                        break;
                    default:
                        throw ThrowException("PTIndexer.CommitAsProfiled Invalid profiler mode " + XPConvert.ToString(profilerMode), PT_RESULTCODES.PT_E_SEARCH_FAIL);
                }

                //
                //Step 1:  Make sure that the search server is actively running.
                //
                if (null == m_insertDocSet)
                {
                    // The insert set is created in the constructor, so null is not expected here.
                    return null;
                }
                int numDocs = m_insertDocSet.Size();

                if (numDocs > 0)
                {
                    // Initialize results table with size of total docs; 
                    // each profiler result contains the following fields:
                    //   * Whether the document failed
                    //   * Profiling type
                    //   * Document ID
                    //   * Summary of Document
                    object[][] results = new object[numDocs][];
                    for (int i = 0; i < numDocs; i++)
                    {
                        results[i] = new object[4];
                    }
                    try
                    {
                        ISearchIndexRequest request = _search.CreateIndexRequest(getConnection());
                        //
                        //Step 3:  perform the query.
                        //
                        logger.Info("PTIndexer.CommitAsProfiled ************* PROFILING {0} DOCS *****************", XPConvert.ToString(numDocs));
                        int numMatches = 0;
                        ISearchProfileResponse pResponse = null;
                        String[] badChildren = null;

                        switch (profilerMode)
                        {
                            case PT_PROFILER_MODE.PT_PROFILE_EXISTING_DOCS:
                                // The queued inserts are profiled against the collected queries,
                                // not added to the main index.
                                pResponse = request.ProfileExisting(m_insertDocSet, m_profileQuery);
                                break;
                            case PT_PROFILER_MODE.PT_ADD_ALL_DOCS:
                                logger.Error("PTIndexer.CommitAsProfiled: Using mode ADD_ALL_DOCS, which is no longer supported");
                                throw new XPIllegalArgumentException(" The profiler mode ADD_ALL_DOCS is no longer supported");
                            case PT_PROFILER_MODE.PT_ONLY_ADD_MATCHING_DOCS:
                                logger.Error("PTIndexer.CommitAsProfiled: Using mode PT_ONLY_ADD_MATCHING_DOCS, which is no longer supported");
                                throw new XPIllegalArgumentException(" The profiler mode PT_ONLY_ADD_MATCHING_DOCS is no longer supported");
                        }

                        numMatches = pResponse.GetTotal();

                        //
                        // Get the result set from the profiler, 
                        // and format the response so that the code that expects the original submit doc call will get
                        // results in the expected format.
                        //
                        IXPEnumerator iter = m_insertDocSet.GetEnumerator();
                        int curDocID = 0;
                        String extField = "PT" + XPConvert.ToString((int)PT_INTRINSICS.PT_PROPERTY_TEXTCONTENT); //we can cache this string later. but it changes depending on the field being indexed.
                        while (iter.MoveNext())
                        {
                            ISearchDoc doc = (ISearchDoc)iter.GetCurrent();

                            String resultSummary = "";
                            String id = null;
                            try { 
                                id = doc.GetId();
                                // In the only supported mode, no summary is read and column 3
                                // stays "".
                                if (profilerMode != PT_PROFILER_MODE.PT_PROFILE_EXISTING_DOCS)
                                {
                                    if (doc.FieldExists(extField))
                                    {
                                        resultSummary = doc.GetSummary(extField);
                                    }
                                    else
                                    {
                                        resultSummary = "";
                                    }
                                }
                            } catch(OpenSearchException e){
     		                    throw ThrowException(e.GetMessage(), PT_RESULTCODES.PT_E_SEARCH_FAIL);
                            }
                           
                            results[curDocID][0] = 0;
                            // badChildren is never assigned in this method, so column 0 is always
                            // 0 here.
                            if (null != badChildren)
                            {
                                String docID = doc.GetId();
                                for (int i = 0; i < badChildren.Length; i++)
                                {
                                    if (badChildren[i].Equals(docID))
                                    {
                                        results[curDocID][0] = 1;
                                        break;
                                    }
                                }
                            }
                            // Every row reports PROF_TO_BOTH, whatever the profiler mode.
                            results[curDocID][1] = WT_PROFILER_MODE.PROF_TO_BOTH;
                            results[curDocID][2] = id;
                            results[curDocID][3] = resultSummary;
                            curDocID++;
                        }

                        logger.Info("PTIndexer.CommitAsProfiled : *********** Profiled {0} documents that matched the query *********", numMatches);

                        // Save the results from this portlet...
                        m_profileResults = pResponse;

                        // Flush doc buffers...
                        m_insertDocSet.Clear();

                    }
                    catch (OpenSearchException e)
                    {
                        throw ThrowException(e.GetMessage(), PT_RESULTCODES.PT_E_SEARCH_SERVER_CONNECTION);
                    }

                    return results;
                }
                return null;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.CommitAsProfiled", "profilerMode", profilerMode });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Returns the results after profiling.  The essential workings of the PTIndexer.Matched method is that
        /// the Matched function is to check if the ID of the profiled object was among the matched objects 
        /// of that query.
        /// </summary>
        /// <param name="nCardID">The id used to identify the card that we have queried against.</param>
        /// <param name="nQueryID">The id used to identify associate the nCardID with a query.</param>
        /// <returns>true if any query result contains documents with cardId.  otherwise, it returns false.</returns>
        public virtual bool Matched(int nCardID, int nQueryID)
        {
            try
            {
                if (null == m_profileResults)
                {
                    // Matched needs the results of a prior CommitAsProfiled. ClearProfile also
                    // resets them to null.
                    throw ThrowException("Call to PTIndexer.Matched() apparently did not follow a call to PTIndexer.CommitAsProfiled(), "
                                        + "because m_profileResults is null."
                                        , PT_RESULTCODES.PT_E_SEARCH_FAIL);
                }

                //
                //Step 2:  Did the query result objects contain cardID
                //
                bool foundInResults = m_profileResults.MatchedQuery(XPConvert.ToString(PT_CLASSIDS.PT_CATALOGCARD_ID) + "." + XPConvert.ToString(nCardID), "PTPORTAL", nQueryID);
                string strresult = foundInResults ? "Passed" : "Failed";
                logger.Debug("Checking CardID {0} against Query # {1} result: {2}"
                                                    , XPConvert.ToString(nCardID)
                                                    , XPConvert.ToString(nQueryID)
                                                    , strresult);
                return foundInResults;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.Matched", "nCardID", nCardID, "nQueryID", nQueryID });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// This method uses the search server's automatic summary generation to produce a summary
        /// of the document at the given path.
        /// </summary>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public virtual string SummarizeDocument(string strPath)
        {
            try
            {
                string summary = null;
                try
                {
                    ISearchDocSet dset = _search.CreateDocSet();
                    // This document only hosts the summary and is never added to the index.
                    ISearchDoc doc = dset.Add("dummyDoc", "dummyType");
                    doc.AddExternalTokens("externalField", strPath, m_strLanguage);

                    doc.Summarize("summary", "externalField", m_numSummaryTokens);

                    summary = doc.GetSummary("externalField");
                }
                catch (OpenSearchException se)
                {
                    String msg = se.GetMessage();
                    logger.Info("Error in PTIndexer.SummarizeDocument: " + msg);
                    throw ThrowException(msg, PT_RESULTCODES.PT_E_SEARCH_FAIL);
                }
                return summary;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.SummarizeDocument", "strPath", strPath });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// This method creates a new search object that uses this search object as a clone.
        /// Additionally, this search object contains a copy of the aggregate profiler from
        /// this object.
        /// </summary>
        /// <returns></returns>

        public virtual IPTIndexer Clone()
        {


            try
            {
                // Step 2:  create the search clone
                //because different InternalSession can use the same PTWebSearch object
                //and we need a PTIndexer per thread/internalSession, we'll recreate a new PTIndexer object here.
                PTIndexer pNewIdx = new PTIndexer(m_InternalSession);

                // Step 3:  assign a query profiler to the new search object.
                pNewIdx.AdoptProfileQueryFromParentIndexer(m_profileQuery);

                return pNewIdx;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.Clone" });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// This method is called when cloning in order to copy the query profile into the new PTIndexer object.
        /// </summary>
        /// <param name="pq">The profile query object that has been loaded with the current PTIndexer.</param>

        protected virtual void AdoptProfileQueryFromParentIndexer(ISearchProfileQuery pq)
        {
            m_profileQuery = pq;
        }


        // end public methods
        // begin submethods

        /// <summary>
        /// This method will iteratively retrieve all localized field values from the ISearchableProvider,
        /// add them to the search tokens, and ultimately to the search serve on commit.
        /// </summary>
        /// <param name="ptObject">The object whose properties we should retrieve and add.</param>
        /// <param name="submitDoc">The document to populate with these properties.</param>
        private void RetrieveAndAddLocalizedFields(IPTObject ptObject, ISearchDoc submitDoc, string strLanguage)
        {
            Object[][] o;
            o = ((IPTLocalizable) ptObject).GetLocalizedNames();
            int i;
            // Row 0 holds the locales and row 1 the values, in parallel. Each pair becomes a field
            // like "PT" + P_NAME + "_de", using that language.
            if (o != null && o.Length >= 2)
            {
                for (i=0; i<o[0].Length; i++)
                {
                    System.String locale = (System.String) o[0][i];
                    System.String name = (System.String) o[1][i];
                    locale = Global.TrimLanguage(locale);
                    addSearchableField(submitDoc, "PT" + PT_INTRINSICS.PT_PROPERTY_OBJECTNAME + "_" + locale, name, locale);

                }
            }
            o = ((IPTLocalizable) ptObject).GetLocalizedDescriptions();
            if (o != null && o.Length >= 2)
            {
                for (i=0; i<o[0].Length; i++)
                {
                    System.String locale = (System.String) o[0][i];
                    System.String desc = (System.String) o[1][i];
                    locale = Global.TrimLanguage(locale);
                    addSearchableField(submitDoc, "PT" + PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY + "_" + locale, desc, locale);

                }
            }
        }

        /// <summary>
        /// Constructs a string representing this object's ACL, which is just a list of UserGroups.
        /// Note that these GroupIDs do not have any bits which represent permission levels, so for each
        /// search you must make sure that your own group is in the set of ACL's when running the query at the top level of the filter.
        /// </summary>
        /// <param name="ptObject">The object whose ACL we're indexing</param>
        /// <param name="requiredAccessLevel">The required access for this ACL to be generated</param>
        /// <returns></returns>
        private string GenerateSearchACL(IPTObject ptObject, int requiredAccessLevel)
        {
            // The result has one token per qualifying entry, each followed by a space. It is ""
            // when no entry reaches the required level.
            XPStringBuilder sb = new XPStringBuilder();

            IPTServerContext ptServerContext = (IPTServerContext)ptObject;
            IPTAccessList acl = ptServerContext.GetACL();

            int aclCount = acl.GetCount();
            int i;
            for (i = 0; i < aclCount; i++)
            {
                IPTAccessListEntry aclEntry = acl.GetItem(i);

                if (null == aclEntry)
                {
                    throw ThrowException("PTIndexer.GenerateSearchACL: Got a null IPTAccessListEntry", PT_RESULTCODES.PT_E_FAIL);
                }

                int classType = aclEntry.GetClassID();
                int objectId = aclEntry.GetObjectID();
                int accessLevel = aclEntry.GetAccessLevel();

                // Entries below the required level are skipped, so higher levels produce subsets.
                // For example, the admin ACL is contained in the See ACL.
                if (accessLevel < requiredAccessLevel)
                {
                    // This ACL doesn't make the cut
                    continue;
                }

                if (classType == PT_CLASSIDS.PT_USERGROUP_ID)
                {
                    sb.Append(objectId).Append(" ");
                }
                else if (classType == PT_CLASSIDS.PT_USER_ID)
                {
                    sb.Append("u").Append(objectId).Append(" ");
                }
                else
                {
                    // Any entry that is neither a user nor a group throws. This aborts indexing of
                    // the whole object.
                    throw ThrowException("Error in PTIndexer.GenerateSearchACL: non-user or non-usergroup found in object ACL.", PT_RESULTCODES.PT_E_FAIL);
                }
            }

            return sb.ToString();
        }

        /// <summary>
        /// Add a set of phrase encoded ancestor names to the search document. The "ancestorNames" fields won't be updated
        /// because we're assuming that paths can't be moved, only created or deleted. This means all of the folders
        /// between two nodes that move, up to the common ancestor, would have to be updated as well as all subordinate
        /// nodes. 
        /// </summary>
        /// <param name="submitDoc">The search doc to update with the ancestor names</param>
        /// <param name="path">The path to the search doc</param>
        private void addPhraseEncodedAncestorNames(ISearchDoc submitDoc, String path, String lang)
        {
            try
            {
                bool isFirstElement = true;
                // For example, a path like "A\B\C" becomes one ancestorNames phrase "A B C". The
                // first token sets the language.
                XPStringTokenizer tok = new XPStringTokenizer(path, "\\");
                while (tok.HasMoreTokens())
                {
                    String curAncestorName = tok.GetNextToken();

                    if (isFirstElement)
                    {
                        submitDoc.AddPhrase("ancestorNames", curAncestorName, lang);
                        isFirstElement = false;
                    }
                    else
                    {
                        submitDoc.AppendPhrase("ancestorNames", curAncestorName);
                    }
                }

            }
            catch (OpenSearchException e)
            {
                logger.Warn("PTIndexer.addPhraseEncodedAncestorNames() : non-fatal Search API Exception :" + PTSearchHelper.MakeExceptionMessage(e));
            }
            catch (Exception e)
            {
                logger.Warn("PTIndexer.addPhraseEncodedAncestorNames() : a generic error has while adding fields to the doc (continuing): " + PTSearchHelper.MakeExceptionMessage(e));
            }

        }

        /// <summary>
        /// Returns a string of community object IDs, space-delimited, that the indicated object is linked to.  
        /// Doesn't return anything if the object isn't linked to any communities
        /// </summary>
        /// <param name="internalSession">session in which the indexing operation takes place</param>
        /// <param name="nClassID">nClassID indicates the class of the target object</param>
        /// <param name="nObjectID">nObjectID identifies the target object itself</param>
        /// <returns></returns>
        static private XPStringBuilder GetLinkedCommunities(InternalSession internalSession, int nClassID, int nObjectID)
        {
            // An object with no links returns an empty builder, never null. IDs are
            // space-terminated, such as "4 9 ".
            IOKDBCursor pCursor = internalSession.CreateCursor(SearchPkgSQL.GetQuery("QUERY_LINKED_COMMUNITIES"));
            pCursor.SetInt(0, nClassID);
            pCursor.SetInt(1, nObjectID);
            IOKDBResultSet pResultSet = pCursor.Open(-1);

            XPStringBuilder communityIds = new XPStringBuilder();
            for (int i = 0; i < pResultSet.GetNumRows(); i++)
            {
                IOKDBRow row = pResultSet.GetRow(i);
                int foundObjectId = row.GetInt("objectid");
                communityIds.Append(foundObjectId).Append(" ");
            }

            return communityIds;
        }

        /// <summary>
        /// Returns a string of communities groups object IDs, space-delimited, that the indicated user has for membership
        /// </summary>
        /// <param name="internalSession">session in which the indexing operation takes place</param>
        /// <param name="nUserID">nUserID identifies the target user whose communities the caller wants to retrieve</param>
        /// <returns></returns>
        static private string GetMyCommunities(InternalSession internalSession, int nUserID)
        {
            IOKDBCursor pCursor = internalSession.CreateCursor(SearchPkgSQL.GetQuery("QUERY_COMMUNITIES_FOR_USER"));
            // The user ID is bound to both query parameters.
            pCursor.SetInt(0, nUserID);
            pCursor.SetInt(1, nUserID);
            IOKDBResultSet pResultSet = pCursor.Open(-1);

            XPStringBuilder myCommunityIds = new XPStringBuilder();
            for (int i = 0; i < pResultSet.GetNumRows(); i++)
            {
                IOKDBRow row = pResultSet.GetRow(i);
                int foundObjectId = row.GetInt("OBJECTID");
                myCommunityIds.Append(foundObjectId).Append(" ");
            }

            return myCommunityIds.ToString();
        }

        /// <summary>
        /// This method checks to see if the provided object (cast correctly, if the object has a provider CLSID)
        /// provides a non-null provider CLSID.  If so, the method index the object with its provider CLSID
        /// </summary>
        /// <param name="ptObject">The object to retrieve the provider CLSID from</param>
        /// <param name="submitDoc">The search doc to populate the field on</param>
        private void RetrieveAndAddProviderCLSID(IPTObject ptObject, ISearchDoc submitDoc)
        {
            int objClassID = ptObject.GetClassID();

            string providerCLSID = null;
            try
            {
                // Only these classes have a provider CLSID. A crawler's CLSID is the one from its
                // data source.
                switch (objClassID)
                {
                    case PT_CLASSIDS.PT_WEBSERVICE_ID:
                        IPTWebService webService = (IPTWebService) ptObject;
                        providerCLSID = webService.GetProviderCLSID();
                        break;
                    case PT_CLASSIDS.PT_PROFILESOURCE_ID:
                        IPTProfileSource profSource = (IPTProfileSource)ptObject;
                        providerCLSID = profSource.GetProviderCLSID();
                        break;
                    case PT_CLASSIDS.PT_FEDERATEDPORTAL_ID:
                        IPTFederatedPortal fedPortal = (IPTFederatedPortal)ptObject;
                        providerCLSID = fedPortal.GetSearchProviderCLSID();
                        break;
                    case PT_CLASSIDS.PT_AUTHSOURCE_ID:
                        IPTAuthSource authSource = (IPTAuthSource)ptObject;
                        providerCLSID = authSource.GetProviderCLSID();
                        break;
                    case PT_CLASSIDS.PT_DATASOURCE_ID:
                        IPTDataSource dataSource = (IPTDataSource)ptObject;
                        providerCLSID = dataSource.GetDataSourceProviderCLSID();
                        break;
                    case PT_CLASSIDS.PT_CRAWLER_ID:
                        IPTCrawler crawler = (IPTCrawler)ptObject;
                        int nDataSourceID = crawler.GetDataSourceID();
                        IPTSession pSess = m_InternalSession.GetSession();
                        dataSource = (IPTDataSource) pSess.GetDataSources().Open(nDataSourceID, false);
                        providerCLSID = dataSource.GetDataSourceProviderCLSID();
                        break;
                    default:
                        break;
                }
            }
            catch (Exception e)
            {
                // Failures are logged and the CLSID is skipped. They never fail the object.
                logger.Warn("PTIndexer.RetrieveAndAddProviderCLSID() Unexpected exception trying to access provider CLSID for object " + ptObject.GetName() + " of class " + objClassID + ": " + PTSearchHelper.MakeExceptionMessage(e));  // We don't care too much if it doesn't index
                return;
            }

            if (null != providerCLSID && providerCLSID.Length > 0)
            {
                addSearchableField(submitDoc, "PT" + PT_INTRINSICS.PT_PROPERTY_PROVIDERCLSID, providerCLSID, "en");
            }
        }

        /// <summary>
        /// This method will iteratively retrieve all extended object property values and add them to the
        /// search tokens, then ultimately to the search server.
        /// </summary>
        /// <param name="ptObject">The object whose properties we should retrieve and add.</param>
        /// <param name="submitDoc">The doc on which to store the eod fields.</param>
        private void RetrieveAndAddEODFields(IPTObject ptObject, ISearchDoc submitDoc, string strLanguage)
        {
            try
            {
                //
                //Step 1:  Retrieve extended object properties.
                //
                IPTObjectProperties ptEOD = ptObject.GetObjectProperties();
                // A null result means the object has no extended properties.
                if (null == ptEOD)
                {
                    return;  // This is okay, it just means that the object has no eods
                }

                // Get all the extended object properties as a query result table
                // with the property ID, value type and value columns
                int fields = 1 | 65536 | 67108864;
                IPTQueryResult qTable = ptEOD.GetPropertyData(fields);

                // Add each non-null, non-name and non-description EOD to the search index doc
                int n = qTable.RowCount(); // How many rows in the table?
                int i;
                for (i = 0; i < n; i++)
                {
                    int propId = qTable.ItemAsInt(i, 1); // The second ("1/BOTH") column has the property ID
                    int propType = qTable.ItemAsInt(i, 65536); // The field flags column has the value type
                    // Name and description are skipped here because the callers index them
                    // separately.
                    if (propId == PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY || propId == PT_INTRINSICS.PT_PROPERTY_OBJECTNAME)
                    {
                        // skip description and name because they're indexed this way elsewhere...
                        continue;
                    }

                    String searchFieldName = "PT" + XPConvert.ToString(propId);
                    object value = qTable.ItemAsObject(i, 67108864);
                    // Null values add no field.
                    if (null == value)
                        continue;

                    switch (propType)
                    {
                        case PT_PROPERTY_TYPES.PT_PROPTYPE_LONG:
                            addSearchableField(submitDoc, searchFieldName, qTable.ItemAsInt(i, 67108864));
                            break;
                        case PT_PROPERTY_TYPES.PT_PROPTYPE_DOUBLE:
                            addSearchableField(submitDoc, searchFieldName, XPConvert.ToFloat(qTable.ItemAsDouble(i, 67108864)));
                            break;
                        case PT_PROPERTY_TYPES.PT_PROPTYPE_DATE:
                            // created and last modified are not adjusted for timezone
                            if (propId == PT_INTRINSICS.PT_PROPERTY_OBJECTCREATED || propId == PT_INTRINSICS.PT_PROPERTY_OBJECTLASTMODIFIED)
                            {
                                addSearchableField(submitDoc, searchFieldName, qTable.ItemAsXPDateTime(i, 67108864), null);
                            }
                            else
                            {
                                addSearchableField(submitDoc, searchFieldName, qTable.ItemAsXPDateTime(i, 67108864), m_xpTimeZone);
                            }
                            break;
                        default:
                            addSearchablePhrase(submitDoc, searchFieldName, XPConvert.ToString(value), strLanguage);
                            break;
                    }
                }


                //
                //Step 2:  Retrieve Hierarchial EOD query result for multi-value eods.
                //Step 2.1:  Retrieve Query Results
                //
                ptEOD = ptObject.GetObjectProperties();
                // Multi-value properties come back as one row per value.
                qTable = ptEOD.GetPropertyRefData(fields);

                XPStringBuilder sb = new XPStringBuilder();
                n = qTable.RowCount();
                if (0 < n)
                {
                    Int32 propid = qTable.ItemAsInt(0, 1);
                    // Consecutive rows with the same property ID are joined into one
                    // space-separated field, which is flushed whenever the ID changes. For
                    // example, rows (7,a),(7,b),(9,c) give PT7 "a b " and PT9 "c ". The rows must
                    // arrive grouped by property ID.
                    for (i = 0; i < n; i++)
                    {
                        Int32 currPropId = qTable.ItemAsInt(i, 1);
                        if (currPropId != propid)
                        {
                            String currPropIdStr = "PT" + XPConvert.ToInteger(propid);
                            addSearchableField(submitDoc, currPropIdStr, sb.ToString(), strLanguage);

                            sb = new XPStringBuilder();
                            propid = currPropId;
                        }
                        object o = qTable.ItemAsObject(i, 67108864);
                        if (null != o)
                        {
                            String s = XPConvert.ToString(o);
                            sb.Append(s);
                            sb.Append(" ");
                        }

                    }
                    String searchFieldName2 = "PT" + XPConvert.ToInteger(propid);
                    addSearchableField(submitDoc, searchFieldName2, sb.ToString(), strLanguage);
                }
            }
            catch (Exception e)
            {
                // Errors here are logged, not rethrown. The document is still submitted with
                // whatever fields were added before the failure.
                logger.Error("Caught exception in PTIndexer.RetrieveAndAddEODFields for object " + ptObject.GetObjectID() + ", class " + ptObject.GetClassID() + ": " + PTSearchHelper.MakeExceptionMessage(e));
            }
        }

        /// <summary>
        /// This method waits until all pending index requests created by this PTIndexer have completed. It does this
        /// by using the transaction id sent along with a request to determine the current commit status of the indexeser.
        /// It is a synchronous (blocking) method.
        /// 
        /// The method creates an Admin instance and recreates it's own connection as needed, so multiple connections
        /// will be created while this method is running.
        /// </summary>
        /// <param name="timeout">Timeout in milliseconds</param>
        /// <returns></returns>
        public virtual string waitForAllIndexRequestsToComplete(int timeout)
        {
            int totalWaitTime = 0;
            int sleepInterval = 5000;
            bool indexingInComplete = false;
            IXPPropertyBag propBag = null;
            ISearchTransactionID transactionCompleted = null;
            // This is the process-wide ID shared by all indexers, not only this one's.
            ISearchTransactionID transactionLastSent = getLastSearchTransactionID();
            IPTSAdmin adminService = m_InternalSession.GetSession().GetSearchFactory().createAdmin();
            //
            // See if we've ever even sent any documents..
            //
            if (null == transactionLastSent)
            {
                // With nothing ever sent, the cluster's current completed ID is returned at once,
                // without waiting.
                logger.Info("No sucessful index requests have been made. Nothing to wait for.");
                propBag = adminService.retrieveClusterStatus().ReadAsIXPPropertyBag("CLUSTERSTATUS");
                transactionCompleted = (ISearchTransactionID)propBag.ReadAsObject("CLUSTER_DOCSET_TID");
                return transactionCompleted.ToString();
            }
            //
            // Initial status..
            //
            logger.Info("Wait until all the documents this indexer attempted to index so far have been indexed");
            logger.Info("Last trasaction id that this indexer has made was {0}", getLastSearchTransactionID());


            // The status is polled every 5000 ms until the cluster's completed ID reaches the last
            // sent one. For example, a timeout of 12000 allows checks at 0, 5000 and 10000 ms.
            while (transactionLastSent != null && !indexingInComplete && (totalWaitTime < timeout))
            {

                propBag = adminService.retrieveClusterStatus().ReadAsIXPPropertyBag("CLUSTERSTATUS");
                transactionCompleted = (ISearchTransactionID)propBag.ReadAsObject("CLUSTER_DOCSET_TID");
                if (null != transactionCompleted)
                {
                    // A completed ID greater than or equal to the last sent ID means every request
                    // counted in it has been indexed. A null completed ID keeps waiting.
                    indexingInComplete = transactionCompleted.CompareTo(transactionLastSent) >= 0;
                }
                if (!indexingInComplete)  // Nope, not done, go ahead and wait...
                {
                    logger.Info("Completed request id is {0} ,last submitted request id(TID) {1}. Continue to wait", transactionCompleted, transactionLastSent);
                    XPThread.Sleep(sleepInterval);
                    totalWaitTime += sleepInterval;
                }
            }

            //
            // Return results
            //
            if (indexingInComplete)
            {
                logger.Info("Completed request id is {0} ,last submitted request id(TID) is {1}.. Everything has been indexed",
                       transactionCompleted, transactionLastSent);
            }
            else
            {
                // A timeout is raised as a PTException carrying the timeout and both IDs.
                string msg = Global.ReplaceTokens("Timed out after {0}ms while waiting for all index request to complete {Completed request id is {1} ,last submitted request id(TID) is {2}.", timeout, transactionCompleted, transactionLastSent);
                logger.Warn(msg);
                throw new PTException(msg, PT_RESULTCODES.PT_E_SEARCH_FAIL);
            }
            return transactionCompleted.ToString();
        }

        /// <summary>
        /// This method places a query profiler into the indexer.  It takes a string, which is either the filename of
        /// a file containing queries, or the name of an array containing the entries to pass to the profiler.
        /// 
        /// Arguments are defunct.
        /// </summary>
        /// <param name="parm1"></param>
        ///
        public virtual Object RunProfile(string parm1)
        {

            try
            {
                // This method always throws E_NOTIMPL.
                throw ThrowException("Not implemented", PT_RESULTCODES.PT_E_NOTIMPL);

            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.RunProfile", "parm1", parm1 });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// This method is similar to the RunProfile method, however, it assumes that only a single query is being profiled.
        /// </summary>
        /// <param name="parm1"></param>
        /// <param name="parm2"></param>
        public virtual bool RunSingleQueryProfile(string parm1, string parm2)
        {
            try
            {
                // This method always throws E_NOTIMPL.
                throw ThrowException("Not implemented", PT_RESULTCODES.PT_E_NOTIMPL);
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new Object[] { "PTIndexer.RunSingleQueryProfile", "parm1", parm1, "parm2", parm2 });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }
    }
}
