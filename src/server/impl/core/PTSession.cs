using System;
using com.dalrilia.server;
using com.dalrilia.server.marshalers;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.jobs;
using com.dalrilia.openkernel.log;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.portlet;
using com.dalrilia.server.impl.properties;
using com.dalrilia.server.impl.users;
using com.dalrilia.openkernel.http;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.impl.search.legacy;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.core
{
    /// <summary>
    /// Portal session management, along with objects that the admin using the 
    /// Portal needs to manage.
    /// The primary object in this package is PTSession.  Administrator's create
    /// a PTSession, and use Connect to get a connection to the portal.  Then
    /// through this object, Administrators can get a PTCatalog to and a host of other
    /// useful objects.
    /// </summary>
    public class PTSession : PTBase, IInternalPTSession
    {
        private InternalSession m_InternalSession = null;

        private static PTSession GUEST_READONLY_SESSION = null;

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(PTSession));

        // Server configuration parameters
        private const int ESCP_LDAPActiveDirectory = 1;
        private const int ESCP_LDAPDirectory = 2;
        private const int ESCP_LDAPLoginFormat = 3;
        private const int ESCP_MailConfigFileName = 4;
        private const int ESCP_DeletionKeepDays = 43;
        private const int ESCP_DeletionPerformTime = 44;
        private const int ESCP_ConfigDir = 50;

        // Session settings
        private const int SS_LDAP_ACTIVE_DIRECTORY = 20;
        private const int SS_LDAP_DIRECTORY = 21;
        private const int SS_LDAP_LOGIN_FORMAT = 22;
        private const int SS_MAIL_CONFIG_FILE = 23;
        private const int SS_DOC_URL_PREFIX = 31;
        private const int SS_INTL_LOCALE = 40;
        private const int SS_INTL_LANGUAGE = 41;
        private const int SS_CHARSET = 43;
        private const int SS_DELETION_LAST_PERFORM_TIMESTAMP = 50;
        private const int SS_DELETION_KEEP_DAYS = 60;
        private const int SS_DELETION_PERFORM_TIME_HOUR = 61;

        // Registries
        private const int OP_IPTDataSourceProviderRegistry = 2;
        private const int OP_PTSearchableFieldsRegistry = 3;
        private const int OP_PTSearchProviderRegistry = 5;
        private const int OP_PTInstructionRegistry = 6;
        private const int OP_PTFederatedSearchServiceProviderRegistry = 7;

        // Object classes
        private const int PO_USER = 1;
        private const int PO_GROUP = 2;
        private const int PO_AUTH_SOURCE = 3;
        private const int PO_PROFILE_SOURCE = 7;
        private const int PO_SUB_PORTAL = 8;
        private const int PO_FILTER = 32;
        private const int PO_QUERY = 33;
        private const int PO_DATA_SOURCE = 35;
        private const int PO_TYPE_ATTRIBUTE = 36;
        private const int PO_DOCUMENT_TYPE = 37;
        private const int PO_CRAWLER = 38;
        private const int PO_TAXONOMIST = 42;
        private const int PO_GADGET = 43;
        private const int PO_INVITATION = 44;
        private const int PO_FEDERATED_PORTAL = 46;
        private const int PO_WEB_SERVICE = 47;
        private const int PO_GADGET_CONTENT_SERVERS = 48;
        private const int PO_USER_INTERFACE = 53;
        private const int PO_COMMUNITY_TEMPLATE = 54;
        private const int PO_GADGET_BUNDLE = 55;
        private const int PO_PAGE_TEMPLATE = 56;
        private const int PO_EXTERNAL_OPERATION = 58;
        private const int PO_PROFILE_PAGE = 59;
        private const int PO_PROFILE_SECTION = 60;
        private const int PO_GADGET_TEMPLATE = 61;
        private const int PO_INSTRUCTION = 256;
        private const int PO_COMMUNITY = 512;
        private const int PO_PAGE = 514;
        private const int PO_SITE_MAP_FOLDER = 515;
        private const int PO_EXPRESSION = 519;
        private const int PO_GUEST_LOGIN = 520;

        // Users, groups and access levels
        private const int GUEST_USER_ID = 2;
        private const int OPG_PUBLIC_GROUP_SYSTEM = 1;
        private const int ACL_ADMIN = 15;

        // Error codes
        private const int PTES_ERROR_NOT_CONNECTED = -2147205111;
        private const int PTES_ERROR_ALREADY_CONNECTED = -2147205110;
        private const int UNIMPLEMENTED = -2147467263;
        private const int PTES_ERROR_BAD_ARG = -2147024809;
        private const int PTES_ERROR_NO_ADMIN = -2147024891;

        public PTSession()
            : base()
        {
            m_InternalSession = null;
        }

        //
        //IPTSession
        //

        /// <summary>
        /// Create a property bag in the server configuration directory using the specified name,
        /// and the specified propertybag.
        /// </summary>
        public virtual void CreateSerializedPropertyBag(String strFileName, IXPPropertyBag bag)
        {
            try
            {
                if (strFileName != null
                    && (!strFileName.Equals(System.IO.Path.GetFileName(strFileName))
                        || strFileName.Equals(".") || strFileName.Equals("..")))
                {
                    throw ThrowException("PTSession.CreateSerializedPropertyBag(): Invalid file name.", PTES_ERROR_BAD_ARG);
                }
                XPStringBuilder pathof = new XPStringBuilder();
                pathof.Append((String) m_InternalSession.GetServerConfigParameter(ESCP_ConfigDir));
                pathof.Append(XPFileSystemObject.GetPathSeparator());
                pathof.Append(strFileName);
                bag.SaveToFile(pathof.ToString());
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.CreateSerializedPropertyBag", "strFileName", strFileName, "bag",
                        bag);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Retrieve a serialized property bag from the disk specified by the search string and
        /// index.
        /// </summary>
        public virtual IXPPropertyBag GetSerializedPropertyBag(String strFileNamePattern, int nIndex)
        {
            try
            {
                String directName = (String) m_InternalSession.GetServerConfigParameter(ESCP_ConfigDir);
                XPDirectory cfgDir = new XPDirectory(directName);
                int nCurrentIndex = 0 ;
                IXPPropertyBag returnBag = null;
                if (cfgDir.Exists() && cfgDir.IsDirectory())
                {
                    if (strFileNamePattern == null || strFileNamePattern.Length == 0)
                    {
                        strFileNamePattern = "*.xml";
                    }
                    XPFileSystemObject[] children = cfgDir.GetChildren();
                    if (-1 != XPStringUtility.IndexOf(strFileNamePattern, '*'))
                    {
                        strFileNamePattern = XPStringUtility.Substring(strFileNamePattern,
                                XPStringUtility.IndexOf(strFileNamePattern, '*') + 1);
                    }
                    for (int i = 0; i < children.Length; i++)
                    {
                        String name = children[i].GetName();
                        if (XPStringUtility.EndsWith(name, strFileNamePattern))
                        {
                            if (nCurrentIndex == nIndex)
                            {
                                returnBag = PortalObjectsFactory.CreatePropertyBag();
                                returnBag.LoadFromFile(directName + XPFileSystemObject.GetPathSeparator() + name);
                                break; // break out of for.
                            }
                            else
                            {
                                nCurrentIndex++;
                            }
                        }
                    }
                }
                return returnBag;
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetSerializedPropertyBag", "strFileNamePattern",
                        strFileNamePattern, "nIndex", nIndex);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg,ex);
            }
        }

        public virtual String GetSerializedPropertyBagName(String strFileNamePattern, int nIndex)
        {
            try
            {
                String directName = (String) m_InternalSession.GetServerConfigParameter(ESCP_ConfigDir);
                XPDirectory cfgDir = new XPDirectory(directName);
                int nCurrentIndex = 0 ;
                String returnName = null ;
                if (cfgDir.Exists() && cfgDir.IsDirectory())
                {
                    if (strFileNamePattern == null || strFileNamePattern.Equals(""))
                    {
                        strFileNamePattern = "*.xml";
                    }
                    XPFileSystemObject[] children = cfgDir.GetChildren();
                    if (-1 != XPStringUtility.IndexOf(strFileNamePattern, '*'))
                    {
                        strFileNamePattern = XPStringUtility.Substring(strFileNamePattern,
                                XPStringUtility.IndexOf(strFileNamePattern, '*') + 1);
                    }
                    for (int i = 0; i < children.Length; i++)
                    {
                        String name = children[i].GetName();
                        if (XPStringUtility.EndsWith(name, strFileNamePattern))
                        {
                            if (nCurrentIndex == nIndex)
                            {
                                returnName = name;
                                break; // break out of for.
                            }
                            else
                            {
                                nCurrentIndex++;
                            }
                        }
                    }
                }
                return returnName;
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetSerializedPropertyBagName",
                                                         "strFileNamePattern", strFileNamePattern, "nIndex", nIndex);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public virtual int GetNumberOfSerializedPropertyBags(String strFileNamePattern)
        {
            try
            {
                String directName = (String) m_InternalSession.GetServerConfigParameter(ESCP_ConfigDir);
                XPDirectory cfgDir = new XPDirectory(directName);
                int nCurrentIndex = 0 ;
                if (cfgDir.Exists() && cfgDir.IsDirectory())
                {
                    if (strFileNamePattern == null || strFileNamePattern.Equals(""))
                    {
                        strFileNamePattern = "*.xml";
                    }
                    XPFileSystemObject[] children = cfgDir.GetChildren();
                    if (-1 != XPStringUtility.IndexOf(strFileNamePattern, '*'))
                    {
                        strFileNamePattern = XPStringUtility.Substring(strFileNamePattern,
                        XPStringUtility.IndexOf(strFileNamePattern, '*') + 1);
                    }
                    for (int i = 0; i < children.Length; i++)
                    {
                        String name = children[i].GetName();
                        if (XPStringUtility.EndsWith(name, strFileNamePattern))
                        {
                            nCurrentIndex++;
                        }
                    }
                }
                return nCurrentIndex;
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetNumberOfSerializedPropertyBags", "strFileNamePattern",
                        strFileNamePattern);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg,ex);
            }
        }

        public virtual IXPPropertyBag GetEmptyPropertyBag()
        {
            try
            {
                IXPPropertyBag returnBag = PortalObjectsFactory.CreatePropertyBag();
                return returnBag;
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetEmptyPropertyBag");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Returns Portal Log Analysis Object for this session.
        /// </summary>
        /// <returns>LogAnalysis object
        /// </returns>
        public virtual IPTLogAnalysis GetLogAnalysis()
        {
            try
            {
                throw ThrowException("Not implemented", UNIMPLEMENTED);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetLogAnalysis");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Connect to the portal database.
        /// </summary>
        /// <param name="strUserName">Name of the user trying to connect</param>
        /// <param name="strPassword">Password of the user trying to connect.</param>
        /// <param name="SecurityProviderInfo">opaque security provider context block</param>
        public virtual void Connect(String strUserName, String strPassword, Object SecurityProviderInfo)
        {
            try
            {
                /* BEGIN PRECONDITIONS */
                if (IsConnected())
                {
                    throw ThrowException("Session is already connected as "
                                         + m_InternalSession.GetSessionInfo().GetCurrentUserName(),
                            PTES_ERROR_ALREADY_CONNECTED);
                }
                /* END PRECONDITIONS */
                // Attempt to get an internal session from the cache, creating one if
                // it is not available.
                InternalSession spInternalSession = InternalSessionCache.GetInstance().LookupSession(strUserName);
                if (null == spInternalSession)
                {
                    spInternalSession = new InternalSession();
                    try
                    {
                        spInternalSession.Connect(strUserName, strPassword, SecurityProviderInfo, null, true, true);
                    }
                    catch (XPException ex)
                    {
                        if (ex is PTException)
                        {
                            PTException ptEx = (PTException)ex;
                            if (ptEx.GetErrorCode() == -2147204864 /* no connect string */
                                || ptEx.GetErrorCode() == -2147204863 /* bad connect string */)
                            {
                                logger.Fatal("Cannot connect to the database!  Check your DSN settings and configuration files.");
                            }
                        }
                        throw ex;
                    }
                    InternalSessionCache.GetInstance().CacheSessionIfAppropriate(strUserName, spInternalSession);
                }
                InternalInit(spInternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.Connect", "strUserName", strUserName,
                        "SecurityProviderInfo", SecurityProviderInfo);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Connect to the portal database as the user identified by iUserID.
        /// </summary>
        /// <param name="iUserID">User attempting to login as.</param>
        /// <param name="strPassword">Password of the user.</param>
        /// <param name="SecurityProviderInfo">Authentication sterng.</param>
        public virtual void Connect(int iUserID, String strPassword, Object SecurityProviderInfo)
        {
            try
            {
                /* BEGIN PRECONDITIONS */
                if (IsConnected())
                {
                    throw ThrowException(Global.ReplaceTokens("Session is already connected as ",
                                         m_InternalSession.GetSessionInfo().GetCurrentUserName()),
                            PTES_ERROR_ALREADY_CONNECTED);
                }
                /* END PRECONDITIONS */
                // Attempt to get an internal session from the cache, creating one if
                // it is not available.
                InternalSession spInternalSession = InternalSessionCache.GetInstance().LookupSession(iUserID);
                if (null == spInternalSession)
                {
                    spInternalSession = new InternalSession();
                    try
                    {
                        spInternalSession.Connect(iUserID, strPassword, SecurityProviderInfo, null, true, true);
                    }
                    catch (XPException ex)
                    {
                        if (ex is PTException)
                        {
                            PTException ptEx = (PTException)ex;
                            if (ptEx.GetErrorCode() == -2147204864 /* no connect string */
                                || ptEx.GetErrorCode() == -2147204863  /* bad connect string */)
                            {
                                logger.Fatal("Cannot connect to the database!  Check your DSN settings and configuration files.");
                            }
                        }
                        throw ex;
                    }
                    InternalSessionCache.GetInstance().CacheSessionIfAppropriate(iUserID, spInternalSession);
                }
                InternalInit(spInternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.Connect", "iUserID", iUserID, "SecurityProviderInfo",
                        SecurityProviderInfo);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Connect to the portal database as the current user.
        /// </summary>
        /// <param name="SecurityProviderInfo">Security provider context block.</param>
        public virtual void ConnectAsCurrentUser(Object SecurityProviderInfo)
        {
            try
            {
                throw ThrowException("Not implemented", UNIMPLEMENTED);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.ConnectAsCurrentUser", "SecurityProviderInfo", SecurityProviderInfo);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Get user for this Session object. Can be used to get various user properties.
        /// </summary>
        /// <returns>User object</returns>
        public virtual IPTUser GetUser()
        {
            try
            {
                CheckSessionConnected();
                return (IPTUser)GetUsers().Open(
                        m_InternalSession.GetSessionInfo().GetCurrentUserID(), false);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetUser");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Get portal catalog object
        /// </summary>
        /// <returns>PTCatalog object representing the main view of the portal
        /// </returns>
        public virtual IPTCatalog GetCatalog()
        {
            try
            {
                CheckSessionConnected();
                PTCatalog portalCatalog = new PTCatalog(m_InternalSession);
                return portalCatalog;
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetCatalog");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Get scheduler object for this Session. Can be used to schedule distribution
        /// jobs, crawls, etc.
        /// </summary>
        /// <returns>Scheduler object</returns>
        public virtual IPTScheduler GetScheduler()
        {
            try
            {
                CheckSessionConnected();
                return new PTScheduler(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetScheduler");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Obtain the session's data source manager.
        /// </summary>
        /// <returns>
        /// A data source manager based on the current session.
        /// Can be used to manage data sources.
        /// </returns>
        public virtual IPTObjectManager GetDataSources()
        {
            try
            {
                CheckSessionConnected();
                return new PTDataSourceManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetDataSources");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Obtain the session's filter manager.
        /// </summary>
        /// <returns>
        /// A filter manager based on the current session.
        /// Can be used to manage filters.
        /// </returns>
        public virtual IPTObjectManager GetFilters()
        {
            try
            {
                CheckSessionConnected();
                return new PTFilterManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetFilters");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Obtain the session's property manager.
        /// </summary>
        /// <returns>
        /// A property manager based on the current session.
        /// Can be used to manage properties.
        /// </returns>
        public virtual IPTObjectManager GetProperties()
        {
            try
            {
                CheckSessionConnected();
                return new PTPropertyManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetProperties");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Obtain the session's crawler manager.
        /// </summary>
        /// <returns>
        /// A crawler manager based on the current session.
        /// Can be used to manage crawlers.
        /// </returns>
        public virtual IPTObjectManager GetCrawlers()
        {
            try
            {
                CheckSessionConnected();
                return new PTCrawlerManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetCrawlers");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Obtain the session's saved search manager.
        /// </summary>
        /// <returns>
        /// A saved search manager based on the current session.
        /// Can be used to manage saved searches.
        /// </returns>
        public virtual IPTObjectManager GetSavedSearches()
        {
            try
            {
                CheckSessionConnected();
                return new PTSnapshotQueryManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetSavedSearches");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Obtain the session's document type manager.
        /// </summary>
        /// <returns>
        /// A document type manager based on the current session.
        /// Can be used to manage document types.
        /// </returns>
        public virtual IPTObjectManager GetDocumentTypes()
        {
            try
            {
                CheckSessionConnected();
                return new PTDocumentTypeManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetDocumentTypes");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Obtain the session's user manager.
        /// </summary>
        /// <returns>
        /// A user manager based on the current session.
        /// Can be used to manage users.
        /// </returns>
        public virtual IPTObjectManager GetUsers()
        {
            try
            {
                CheckSessionConnected();
                return new PTUserManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetUsers");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Obtain the session's user group manager.
        /// </summary>
        /// <returns>
        /// A user group manager based on the current session.
        /// Can be used to manage user groups.
        /// </returns>
        public virtual IPTObjectManager GetUserGroups()
        {
            try
            {
                CheckSessionConnected();
                return new PTUserGroupManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetUserGroups");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Obtain the session's authsource manager.
        /// </summary>
        /// <returns>
        /// A authsource manager based on the current session.
        /// Can be used to manage authsources.
        /// </returns>
        public virtual IPTObjectManager GetAuthSources()
        {
            try
            {
                CheckSessionConnected();
                return new PTAuthSourceManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetAuthSources");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Obtain the session's taxonomist manager.
        /// </summary>
        /// <returns>
        /// An IPTObjectManager object based on the current session.
        /// Can be used to manage taxonomists.
        /// </returns>
        public virtual IPTObjectManager GetTaxonomists()
        {
            try
            {
                CheckSessionConnected();
                return new PTTaxonomistManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetTaxonomists");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Obtain the session's gadget manager.
        /// </summary>
        public virtual IPTObjectManager GetGadgets()
        {
            try
            {
                CheckSessionConnected();
                return new PTGadgetManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetGadgets");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Returns a new search request object which can be used to search the Portal index.
        /// </summary>
        /// <returns>Instance of a PTSearchRequest.</returns>
        public virtual IPTSearchRequest GetSearchRequest()
        {
            try
            {
                CheckSessionConnected();
                return new LegacySearchRequest(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetSearchRequest");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Returns a new search factory which can be used to search the Portal index.
        /// </summary>
        /// <returns>Instance of a SearchFactory.</returns>
        public virtual IPTSearchFactory GetSearchFactory()
        {
            try
            {
                CheckSessionConnected();
                return new SearchFactory(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetSearchFactory");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Open certain registry objects
        /// </summary>
        /// <param name="iRegistryID">Registry ID selecting the type of registry to open</param>
        public virtual object OpenRegistry(int iRegistryID)
        {
            try
            {
                CheckSessionConnected();
                object spRegistry = null;
                switch (iRegistryID)
                {
                    case OP_IPTDataSourceProviderRegistry:
                        spRegistry = new directory.providers.PTDataSourceProviderRegistry(m_InternalSession);
                        break;

                    case OP_PTSearchableFieldsRegistry:
                        spRegistry = new directory.accessors.PTAccessorRegistry(m_InternalSession);
                        break;

                    case OP_PTSearchProviderRegistry:
                        break;
                    case OP_PTInstructionRegistry:
                        break;
                    case OP_PTFederatedSearchServiceProviderRegistry:
                        spRegistry = new search.providers.PTFederatedSearchProviderRegistry();
                        break;

                    default:
                        ThrowException("PTSession.OpenRegistry(): Invalid registry ID.", PTES_ERROR_BAD_ARG);
                        break;

                }
                return (spRegistry);

            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.OpenRegistry", "iRegistryID", iRegistryID);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Open a global object, this is usually a knowledge directory or a default object
        /// such as a default user, group, workflow, or filter.
        /// </summary>
        public virtual object OpenGlobalObject(int iObjectID, Boolean bLockInitially)
        {
            try
            {
                CheckSessionConnected();
                GlobalObjectManager spGlobalObjectMgr = new GlobalObjectManager(m_InternalSession);
                return spGlobalObjectMgr.OpenGlobalObject(iObjectID, bLockInitially);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.OpenGlobalObject", "iObjectID", iObjectID, "bLockInitially", bLockInitially);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Open the object manager associated with Object Class iObjectClass.
        /// </summary>
        /// <param name="iObjectClass"> the object class."</param>
        /// <returns> the object</returns>
        public virtual IPTObjectManager GetObjectManagers(int iObjectClass)
        {
            try
            {
                CheckSessionConnected();
                switch (iObjectClass)
                {
                    case PO_AUTH_SOURCE:
                        return GetAuthSources();
                    case PO_CRAWLER:
                        return GetCrawlers();
                    case PO_DATA_SOURCE:
                        return GetDataSources();
                    case PO_DOCUMENT_TYPE:
                        return GetDocumentTypes();
                    case PO_FILTER:
                        return GetFilters();
                    case PO_USER:
                        return GetUsers();
                    case PO_INSTRUCTION:
                        return GetScheduler().GetScheduledJobs();
                    case PO_GROUP:
                        return GetUserGroups();
                    case PO_TYPE_ATTRIBUTE:
                        return GetProperties();
                    case PO_QUERY:
                        return GetSavedSearches();
                    case PO_TAXONOMIST:
                        return GetTaxonomists();
                    case PO_GADGET:
                        return GetGadgets();
                    case PO_COMMUNITY:
                        return GetCommunities();
                    case PO_COMMUNITY_TEMPLATE:
                        return GetCommunityTemplates();
                    case PO_PAGE:
                        return GetPages();
                    case PO_PAGE_TEMPLATE:
                        return GetPageTemplates();
                    case PO_GADGET_BUNDLE:
                        return GetGadgetBundles();
                    case PO_INVITATION:
                        return GetInvitations();
                    case PO_FEDERATED_PORTAL:
                        return GetFederatedPortals();
                    case PO_GADGET_CONTENT_SERVERS:
                        return GetGadgetContentServers();
                    case PO_USER_INTERFACE:
                        return GetUserInterfaces();
                    case PO_PROFILE_SOURCE:
                        return GetProfileSources();
                    case PO_PROFILE_PAGE:
                        return GetProfilePages();
                    case PO_PROFILE_SECTION:
                        return GetProfileSections();
                    case PO_SITE_MAP_FOLDER:
                        return GetSiteMapFolders();
                    case PO_WEB_SERVICE:
                        return GetWebServices();
                    case PO_SUB_PORTAL:
                        return GetSubPortals();
                    case PO_GUEST_LOGIN:
                        return GetGuestLogins();
                    case PO_EXTERNAL_OPERATION:
                        return GetExternalOperations();
                    case PO_GADGET_TEMPLATE:
                        return GetGadgetTemplates();
                    case PO_EXPRESSION:
                        return GetExpressions();
                    default:
                        throw ThrowException("PTSession.GetObjectManagers(): No object manager for this class (" + iObjectClass + ").",
                                PTES_ERROR_BAD_ARG);
                }
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetObjectManagers", "iObjectClass", iObjectClass);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Returns the name of the server you are connected to.
        /// </summary>
        /// <returns>The server name.</returns>
        public virtual String GetServerName()
        {
            try
            {
                CheckSessionConnected();
                return GlobalSysInfo.GetMachineName();
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetServerName");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Sets the name of the server you are connected to.
        /// </summary>
        /// <param name="strServerName">Name of the server you are connected to.</param>
        public virtual void SetServerName(String strServerName)
        {
            try
            {
                throw ThrowException("Deprecated method. IPTSession.SetServerName is no longer supported.",
                    UNIMPLEMENTED);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.SetServerName", "strServerName", strServerName);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Returns an integer value associated with the specified setting.
        /// </summary>
        public virtual int GetSettingsAsInt(int iSetting)
        {
            try
            {
                int retVal;
                switch (iSetting)
                {
                    case SS_CHARSET:
                        CheckSessionConnected();
                        retVal = m_InternalSession.GetIntlCharSet();
                        break;

                    case SS_DELETION_KEEP_DAYS:
                        CheckSessionConnected();
                        retVal = XPConvert.ToInteger(m_InternalSession.GetServerConfigParameter(ESCP_DeletionKeepDays));
                        break;

                    case SS_DELETION_PERFORM_TIME_HOUR:
                        CheckSessionConnected();
                        retVal = XPConvert.ToInteger(m_InternalSession.GetServerConfigParameter(ESCP_DeletionPerformTime));
                        break;

                    default:
                        throw ThrowException("PTSession.GetSettingsAsInt(): Unknown session setting '" + XPConvert.ToString(iSetting) + "'.",
                                PTES_ERROR_BAD_ARG);
                }
                return retVal;
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetSettingsAsInt", "iSetting", iSetting);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Returns an XPDateTime value associated with the specified setting.
        /// </summary>
        public virtual XPDateTime GetSettingsAsXPDateTime(int iSetting)
        {
            try
            {
                switch (iSetting)
                {
                    case SS_DELETION_LAST_PERFORM_TIMESTAMP:
                        return new XPDateTime();
                    default:
                        throw ThrowException("PTSession.GetSettingsAsXPDateTime(): Unknown session setting'" + XPConvert.ToString(iSetting) + "'.",
                                PTES_ERROR_BAD_ARG);

                }
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetSettingsAsXPDateTime", "iSetting", iSetting);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Returns a string value associated with the specified setting.
        /// </summary>
        public virtual String GetSettingsAsString(int iSetting)
        {
            try
            {
                switch (iSetting)
                {
                    case SS_DOC_URL_PREFIX:
                        CheckSessionConnected();
                        return m_InternalSession.GetRelativeDocURLPrefix();

                    case SS_MAIL_CONFIG_FILE:
                        CheckSessionConnected();
                        return (String) m_InternalSession.GetServerConfigParameter(ESCP_MailConfigFileName);

                    case SS_INTL_LOCALE:
                        return m_InternalSession.GetIntlLocale();

                    case SS_INTL_LANGUAGE:
                        return m_InternalSession.GetIntlLanguage();

                    case SS_LDAP_DIRECTORY:
                        CheckSessionConnected();
                        return (String) m_InternalSession.GetServerConfigParameter(ESCP_LDAPDirectory);

                    case SS_LDAP_LOGIN_FORMAT:
                        CheckSessionConnected();
                        return (String) m_InternalSession.GetServerConfigParameter(ESCP_LDAPLoginFormat);

                    case SS_LDAP_ACTIVE_DIRECTORY:
                        CheckSessionConnected();
                        return (String) m_InternalSession.GetServerConfigParameter(ESCP_LDAPActiveDirectory);

                    default:
                        throw ThrowException("PTSession.GetSettingsAsString(): Unknown session setting'" + XPConvert.ToString(iSetting) + "'.",
                                PTES_ERROR_BAD_ARG);
                }
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetSettingsAsString", "iSetting", iSetting);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Sets the session state that is identified by iSetting to be the specified value.
        /// </summary>
        public virtual void SetSettings(int iSetting, XPDateTime ptdtalue)
        {
            try
            {
                throw ThrowException("PTSession.SetSettings(): Setting not implemented", UNIMPLEMENTED);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.SetSettings", "iSetting", iSetting, "ptdtalue",
                        "[NOT TRACED]");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Sets the session state that is identified by iSetting to be the specified value.
        /// </summary>
        public virtual void SetSettings(int iSetting, String strValue)
        {
            try
            {
                switch (iSetting)
                {
                    case SS_DOC_URL_PREFIX:
                        CheckSessionConnected();
                        m_InternalSession.SetRelativeDocURLPrefix(strValue);
                        break;

                    case SS_INTL_LOCALE:
                        CheckSessionConnected();
                        logger.Debug("In PTSession::SetSettings, setting locale to {0}", strValue);
                        m_InternalSession.SetIntlLocale(strValue);
                        break;

                    case SS_INTL_LANGUAGE:
                        CheckSessionConnected();
                        logger.Debug("In PTSession::SetSettings, setting lang to {0}", strValue);
                        m_InternalSession.SetIntlLanguage(strValue);
                        break;

                    default:
                        throw ThrowException("PTSession.SetSettings(): Setting not implemented", UNIMPLEMENTED);
                }
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.SetSettings", "iSetting", iSetting, "strValue", "[NOT TRACED]");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Sets the session state that is identified by iSetting to be the specified value.
        /// </summary>
        public virtual void SetSettings(int iSetting, int iValue)
        {
            try
            {
                switch (iSetting)
                {
                    case SS_CHARSET:
                        CheckSessionConnected();
                        m_InternalSession.SetIntlCharSet(iValue);
                        break;

                    case SS_DELETION_KEEP_DAYS:
                        CheckSessionConnected();
                        m_InternalSession.SetServerConfigParameter(ESCP_DeletionKeepDays, iValue);
                        break;

                    case SS_DELETION_PERFORM_TIME_HOUR:
                        CheckSessionConnected();
                        m_InternalSession.SetServerConfigParameter(ESCP_DeletionPerformTime, iValue);
                        break;

                    default:
                        throw ThrowException("PTSession.SetSettings(): Setting not implemented", UNIMPLEMENTED);
                }
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.SetSettings", "iSetting", iSetting, "iValue", "[NOT TRACED]");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public virtual IPTSession ImpersonateUser(String strUsername)
        {
            try
            {
                CheckSessionConnected();
                if (!PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(),
                        OPG_PUBLIC_GROUP_SYSTEM))
                {
                    IPTQueryResult spQueryResult = PTUser.CaseInsensitiveNameQuery(strUsername, this);
                    if (spQueryResult.RowCount() < 1)
                    {
                        ThrowException("PTSession.ImpersonateUser(): Invalid user name.", PTES_ERROR_BAD_ARG);
                    }
                    int iUserID = spQueryResult.ItemAsInt(0, 1); // id
                    PTUserManager spUserManager = new PTUserManager(m_InternalSession);
                    int nAccessLevel = spUserManager.CheckUserAccessToSingleObject(m_InternalSession, iUserID);
                    if (nAccessLevel < ACL_ADMIN)
                    {
                        ThrowException(
                                "PTSession.ImpersonateUser(): Access denied- The current user does not have admin access on the user to impersonate the user.", PTES_ERROR_NO_ADMIN);
                    }
                }
                return m_InternalSession.ImpersonateUser(strUsername);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.ImpersonateUser", "strUsername", strUsername);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public virtual IPTSession ImpersonateUser(int iUserID)
        {
            try
            {
                CheckSessionConnected();
                if (!PTUser.IsUserInGroupHierarchical(m_InternalSession, m_InternalSession.GetSessionInfo().GetCurrentUserID(),
                         OPG_PUBLIC_GROUP_SYSTEM))
                {
                    PTUserManager spUserManager = new PTUserManager(m_InternalSession);
                    int nAccessLevel = spUserManager.CheckUserAccessToSingleObject(m_InternalSession, iUserID);
                    if (nAccessLevel < ACL_ADMIN)
                    {
                        ThrowException("PTSession.ImpersonateUser(): Access denied- The current user does not have admin access on the user to impersonate the user.",
                                PTES_ERROR_NO_ADMIN);
                    }

                }

                return m_InternalSession.ImpersonateUser(iUserID);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.ImpersonateUser", "iUserID", iUserID);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public virtual IPTSessionInfo GetSessionInfo()
        {
            try
            {
                CheckSessionConnected();
                return m_InternalSession.GetSessionInfo();
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetSessionInfo");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        private bool IsConnected()
        {
            return (null != m_InternalSession);
        }

        /// <summary>
        /// Get the version of the Portal. This is version of this session object.
        /// </summary>
        /// <returns> The current version</returns>
        public virtual String GetVersion()
        {
            try
            {
                return "6.50.000";
            }
            catch (Exception ex)
            {
                String msg = Global.DescribeFuncForError(ex, "PTSession.GetVersion");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the build date of the Portal.
        /// </summary>
        /// <returns> the build date in an XPDateTime object
        /// </returns>
        public virtual XPDateTime GetBuildDate()
        {
            try
            {
                XPDateTime dtReturn = GlobalSysInfo.GetBuildDate();
                return (dtReturn);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetBuildDate");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// This method creates a new portal object
        /// </summary>
        /// <param name="strClassID">String containing the classid of the object to be created.</param>
        /// <returns> An instance of the object</returns>
        public virtual Object CreateObject(String strClassID)
        {
            try
            {
                throw ThrowException("Not implemented", UNIMPLEMENTED);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.CreateObject", "strClassID", strClassID);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// This method creates a new portal object
        /// </summary>
        /// <param name="iClassID">Int containing the classid of the object to be created</param>
        /// <returns>An instance of the object</returns>
        public virtual Object CreateObject(int iClassID)
        {
            try
            {
                throw ThrowException("Not implemented", UNIMPLEMENTED);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.CreateObject", "iClassID", iClassID);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Change the user's password to the new specified password.
        /// </summary>
        /// <param name="strOldPassword">The user's current password.</param>
        /// <param name="strNewPassword">The user's new password.</param>
        public virtual void ChangePassword(String strOldPassword, String strNewPassword)
        {
            try
            {
                CheckSessionConnected();
                PTUser.ChangePassword(m_InternalSession, strOldPassword, strNewPassword);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.ChangePassword");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Get community manager for this Session.
        /// </summary>
        /// <returns>Community manager (PTCommunityManager) object</returns>
        public virtual IPTObjectManager GetCommunities()
        {
            try
            {
                CheckSessionConnected();
                return new community.PTCommunityManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetCommunities");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Get invitation manager for this Session.
        /// </summary>
        /// <returns>Invitation manager (PTInvitationManager) object</returns>
        public virtual IPTObjectManager GetInvitations()
        {
            try
            {
                CheckSessionConnected();
                return new community.PTInvitationManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetInvitations");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Get gadget content server manager for this Session.
        /// </summary>
        public virtual IPTObjectManager GetGadgetContentServers()
        {
            try
            {
                CheckSessionConnected();
                return new webservice.PTGadgetContentServerManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetGadgetContentServers");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Get federated portal manager for this Session.
        /// </summary>
        /// <returns>Federated portal manager (PTFederatedPortalManager) object.</returns>        
        public virtual IPTObjectManager GetFederatedPortals()
        {
            try
            {
                CheckSessionConnected();
                return new PTFederatedPortalManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetFederatedPortals");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Get States object for this Session.
        /// </summary>
        /// <returns> PTStates object</returns>        
        public virtual IPTStates GetStates()
        {
            try
            {
                CheckSessionConnected();
                return m_InternalSession.GetStates();
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetStates");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Returns MyPages object of currently connected user to this Session.
        /// </summary>
        /// <returns> MyPages</returns>        
        public virtual IPTMyPages GetMyPages()
        {
            try
            {
                CheckSessionConnected();
                return (IPTMyPages)new community.PTMyPagesManager(m_InternalSession).Open(GetSessionInfo().GetCurrentUserID(), false);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetMyPages");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Changes numeric password of the user that is currently connected to this Session. 
        /// Real text password must be specified together with the new numeric (number string) password in order to change it.
        /// </summary>
        /// <param name="strRealPassword"> users real text password. </param>
        /// <param name="strNewNumericPassword">users new numeric password.</param>
        /// <param name="SecurityProviderInfo">specific authenticator (security credential) for authentication.</param>
        public virtual void ChangeNumericPassword(String strRealPassword, String strNewNumericPassword,
                Object SecurityProviderInfo)
        {
            try
            {
                CheckSessionConnected();
                PTUser.ChangeNumericPassword(m_InternalSession, strRealPassword, strNewNumericPassword, SecurityProviderInfo);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.ChangeNumericPassword", "SecurityProviderInfo",
                        SecurityProviderInfo);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Changes numeric user name of the user that is currently connected to this Session. New numeric user name must not interfere with 
        /// already existing user names, both real and numeric.
        /// </summary>
        /// <param name="strNewNumericUserName">users new numeric user name.</param>
        public virtual void ChangeNumericUserName(String strNewNumericUserName)
        {
            try
            {
                CheckSessionConnected();
                PTUser.ChangeNumericUserName(m_InternalSession, strNewNumericUserName);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.ChangeNumericUserName", "strNewNumericUserName",
                        strNewNumericUserName);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Connects to the portal as the user identified by given numeric string user name and numeric string password.
        /// </summary>
        /// <param name="strNumericUserName"> users numeric string user name.</param>
        /// <param name="strNumericPassword">users numeric string password.</param>
        /// <param name="SecurityProviderInfo">specific authenticator (security credential) for authentication.</param>
        public virtual void NumericConnect(String strNumericUserName, String strNumericPassword,
                Object SecurityProviderInfo)
        {
            try
            {
                if (IsConnected())
                {
                    ThrowException("PTSession.NumericConnect(): Session already connected.",
                            PTES_ERROR_ALREADY_CONNECTED);
                }
                PTUser.ValidateNumericString(strNumericUserName);
                PTUser.ValidateNumericString(strNumericPassword);
                InternalSession spInternalSession = new InternalSession();
                spInternalSession.NumericConnect(strNumericUserName, strNumericPassword, SecurityProviderInfo);
                InternalInit(spInternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.NumericConnect", "strNumericUserName", strNumericUserName,
                        "SecurityProviderInfo", SecurityProviderInfo);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Get user interface manager for this Session.
        /// </summary>
        /// <returns>User interface manager (PTUserInterfaceManager) object.</returns>        
        public virtual IPTObjectManager GetUserInterfaces()
        {
            try
            {
                CheckSessionConnected();
                return new webservice.PTUserInterfaceManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetUserInterfaces");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Get the current users info.
        /// </summary>
        /// <returns> A IPTUserInfo object containing</returns>
        public virtual IPTUserInfo GetUserInfo()
        {
            try
            {
                CheckSessionConnected();
                return (m_InternalSession.GetUserInfo());
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetUserInfo");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets a IPTAdminCatalog object that represent the entire system view
        /// </summary>
        /// <returns>IPTCatalog object for system view.</returns>
        public virtual IPTAdminCatalog GetAdminCatalog()
        {
            try
            {
                CheckSessionConnected();
                return (new admin.PTAdminCatalog(m_InternalSession));
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetAdminCatalog");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the community template manager
        /// </summary>
        /// <returns>IPTObjectManager of community templates</returns>
        public virtual IPTObjectManager GetCommunityTemplates()
        {
            try
            {
                CheckSessionConnected();
                return (new community.PTCommunityTemplateManager(m_InternalSession));
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetCommunityTemplates");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the gadget bundle manager
        /// </summary>
        /// <returns>IPTObjectManager of gadget bundles</returns>
        public virtual IPTObjectManager GetGadgetBundles()
        {
            try
            {
                CheckSessionConnected();
                return (new portlet.PTGadgetBundleManager(m_InternalSession));
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetGadgetBundles");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the community page manager
        /// </summary>
        /// <returns>IPTObjectManager of pages</returns>
        public virtual IPTObjectManager GetPages()
        {
            try
            {
                CheckSessionConnected();
                return (new community.PTPageManager(m_InternalSession));
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetPages");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the community page template manager
        /// </summary>
        /// <returns>IPTObjectManager of page templates</returns>
        public virtual IPTObjectManager GetPageTemplates()
        {
            try
            {
                CheckSessionConnected();
                return (new community.PTPageTemplateManager(m_InternalSession));
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetPageTemplates");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the gadget template manager
        /// </summary>
        /// <returns>IPTObjectManager of gadget templates</returns>
        public virtual IPTObjectManager GetGadgetTemplates()
        {
            try
            {
                CheckSessionConnected();
                return new PTGadgetTemplateManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetGadgetTemplates");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the community site map folder manager
        /// </summary>
        /// <returns>IPTObjectManager of site map folders</returns>
        public virtual IPTObjectManager GetSiteMapFolders()
        {
            try
            {
                CheckSessionConnected();
                return (new community.PTSiteMapFolderManager(m_InternalSession));
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetSiteMapFolders");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Connects to Portal server using user token plus IIS/SSO authentication. Mechanism for generating tokens
        /// is server-specific.
        /// </summary>
        /// <param name="strToken"> user authentication token.</param>
        public virtual void Reconnect(String strToken)
        {
            try
            {
                if (IsConnected())
                {
                    ThrowException("PTSession.Reconnect(): Session already connected.",
                            PTES_ERROR_ALREADY_CONNECTED);
                }
                InternalSession spInternalSession = new InternalSession();
                spInternalSession.Reconnect(strToken);
                InternalInit(spInternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.Reconnect", "strToken", strToken);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// This method will return encrypted user token containing information specific to a single;
        /// user session. Optional parameter is user token life time expressed through minutes.
        /// </summary>
        /// <param name="iLifeTimeMinutes"> life time in minutes (if missing or smaller or equal to 0,
        /// token is life time limited only by server deploy settings).</param>
        /// <returns> encrypted user token.</returns>
        public virtual String GetToken(int iLifeTimeMinutes)
        {
            try
            {
                CheckSessionConnected();
                return m_InternalSession.GetToken(iLifeTimeMinutes);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetToken", "iLifeTimeMinutes", iLifeTimeMinutes);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        ///  This method registers/un-registers client to the periodic job change notification service. 
        ///  The server will only send out notifications to clients who have previously registered themselves by calling this function.
        /// </summary> 
        /// <param name="JobID"> ID of the job to register for job change notification
        /// </param>         
        /// <param name="bStartMonitor">if true then registers/starts monitoring to the job; 
        /// if false then un-registers client from further job change notification service.
        /// </param>
        public virtual void MonitorSuspendResumeScheduleForJob(int JobID, Boolean bStartMonitor)
        {
            try
            {
                throw ThrowException("Not implemented", UNIMPLEMENTED);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.MonitorSuspendResumeScheduleForJob", "JobID", JobID, "bStartMonitor",
                        bStartMonitor);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the web service manager
        /// </summary>
        /// <returns>IPTObjectManager of web services</returns>
        public virtual IPTObjectManager GetWebServices()
        {
            try
            {
                CheckSessionConnected();
                return new webservice.PTWebServiceManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetWebServices");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the external operation manager
        /// </summary>
        /// <returns>IPTObjectManager of external operations</returns>
        public virtual IPTObjectManager GetExternalOperations()
        {
            try
            {
                CheckSessionConnected();
                return new jobs.PTExternalOperationManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetExternalOperations");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the profile page manager
        /// </summary>
        /// <returns>IPTObjectManager of profile pages</returns>
        public virtual IPTObjectManager GetProfilePages()
        {
            try
            {
                CheckSessionConnected();
                return (new users.PTProfilePageManager(m_InternalSession));
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetProfilePages");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the profile section manager
        /// </summary>
        /// <returns>IPTObjectManager of profile sections</returns>
        public virtual IPTObjectManager GetProfileSections()
        {
            try
            {
                CheckSessionConnected();
                return (new users.PTProfileSectionManager(m_InternalSession));
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetProfileSections");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the profile source manager
        /// </summary>
        /// <returns>IPTObjectManager of profile sources</returns>
        public virtual IPTObjectManager GetProfileSources()
        {
            try
            {
                CheckSessionConnected();
                return (new users.PTProfileSourceManager(m_InternalSession));
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetProfileSources");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        /// <summary>
        /// Gets the subportal manager
        /// </summary>
        /// <returns>IPTObjectManager of subportals</returns>
        public virtual IPTObjectManager GetSubPortals()
        {
            try
            {
                CheckSessionConnected();
                return (new community.PTSubPortalManager(m_InternalSession));
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetSubPortals");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public virtual IPTObjectManager GetExpressions()
        {
            try
            {
                CheckSessionConnected();
                return new condition.PTExpressionManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetExpressions");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public virtual IPTBulkSubscriber GetBulkSubscriber()
        {
            try
            {
                CheckSessionConnected();
                return (new community.PTBulkSubscriber(m_InternalSession));
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetBulkSubscriber");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public virtual IOKHttpSession GetHttpUserSession()
        {
            try
            {
                CheckSessionConnected();
                return (m_InternalSession.GetHttpUserSession());
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetHttpUserSession");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public virtual IPTObjectManager GetGuestLogins()
        {
            try
            {
                CheckSessionConnected();
                return new community.PTGuestLoginManager(m_InternalSession);
            }
            catch (Exception ex)
            {
                string msg = Global.DescribeFuncForError(ex, "PTSession.GetGuestLogins");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public static PTSession GetGuestReadOnlySession()
        {
            
            if (null == GUEST_READONLY_SESSION)
            {
                PTSession guestSession = new PTSession();
                guestSession.Connect(GUEST_USER_ID, null, null);
                GUEST_READONLY_SESSION = guestSession;
            }
            return GUEST_READONLY_SESSION;
        }

        public virtual IPTSession CloneSession()
        {
            if (GetInternalSession() != null)
            {
                InternalSession iSession = GetInternalSession().CloneInternalSession();
                return iSession.GetSession();
            }
            else
            {
                return new PTSession();
            }
        }

        private void CheckSessionConnected()
        {
            if (!IsConnected())
            {
                ThrowException("Session not connected.", PTES_ERROR_NOT_CONNECTED);
            }
        }

        public virtual void Init(InternalSession internalSession)
        {
            m_InternalSession = internalSession;
            // Get the localized strings into memory sooner rather than later.
            PTLocalizedStrings.g_cacheLocalizedStrings.LoadIfNeeded(m_InternalSession);
        }

        private void InternalInit(InternalSession spInternalSession)
        {
            Init(spInternalSession);
            logger.Info("Connected as user \"{0}\"", spInternalSession.GetSessionInfo().GetCurrentUserLoginName());
        }

        public virtual InternalSession GetInternalSession()
        {
            return this.m_InternalSession;
        }
    }
}
