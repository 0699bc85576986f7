/*
 * Stores a configured web service as a portal object and uses it to make SOAP calls. It holds an
 * enabled flag, a disabled message, a provider CLSID, a remote server ID, card-submit and
 * personalization values, a list of supported user interfaces and a provider configuration
 * property bag. Serialize, Export and Import move these fields to and from storage and migration
 * elements, and a store is refused until a provider CLSID has been set, loaded or imported. At
 * call time, Invoke builds a request through CreateHTTPRequest, which adds optional tracing, then
 * through SetupHTTPRequest, which sets the timeout and basic authentication, and posts the SOAP
 * envelope. GetAbsoluteURL resolves configured URLs against a remote server that is opened on
 * first use.
 */
using System;
using System.Collections.Generic;
using com.dalrilia.server.impl.webservice;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.server.impl.soap;
using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.core.common;
using com.dalrilia.server.impl.migration;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.security;
using com.dalrilia.server.impl.portlet.providers;
using com.dalrilia.server.impl.users;

namespace com.dalrilia.server.impl.webservice
{
    public class PTWebService : PTBaseObject, IPTWebService, IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        /// <summary>
        /// Shared by all instances and by the static helpers, so SetupBasicAuth and the database
        /// helpers log without an instance.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.WebService, typeof(PTWebService));
        /// <summary>
        /// Upper bound on the disabled message length, checked in SetDisabledMessage: 255
        /// characters pass and 256 are rejected.
        /// </summary>
        private const int MAX_DISABLEDMSG = 255;
        /// <summary>
        /// Request timeout in milliseconds (30 seconds) used by SetupHTTPRequest when the
        /// configuration bag has no PTC_HTTPSOAP_TIMEOUT value.
        /// </summary>
        private const int c_lDefaultTimeout = 30000;
        /// <summary>
        /// Child element name under which Export writes the lockbox reference and Import looks for
        /// it, so both sides must use the same key.
        /// </summary>
        private static string MIGRATION_LOCKBOXID = "LOCKBOXID";

        private bool m_bEnabled;
        /// <summary>
        /// Values of zero or less mean no remote server: OpenRemoteServer then opens nothing, and
        /// GetAbsoluteURL returns the configured URL unchanged.
        /// </summary>
        private int m_nRemoteServerID;
        private int m_nCardSubmitType;
        private int m_nSupportsPersonalization;
        private string m_strDisabledMsg;
        private string m_strProviderCLSID;
        /// <summary>
        /// Provider configuration bag holding URL settings, timeout, trace flags, basic-auth
        /// settings and an optional lockbox ID; it can also cache a decrypted password under
        /// PTC_HTTPGADGET_BASICAUTHDECODED while in memory.
        /// </summary>
        private IXPPropertyBag m_spConfiguration;
        /// <summary>
        /// Remote server object filled in by OpenRemoteServer on first need and reused afterwards;
        /// it stays null while the remote server ID is not positive.
        /// </summary>
        private IPTGadgetContentServer m_spRemoteServer;
        /// <summary>
        /// Supported user interface names; null and an empty array both mean that none are
        /// supported, and SetUserInterfaces stores a copy instead of the caller's array.
        /// </summary>
        private object[] m_vsaUserInterfaces;
        /// <summary>
        /// Gate for storing: Serialize throws when this is false, and it becomes true only through
        /// SetProviderCLSID, a Serialize load or Import.
        /// </summary>
        private bool m_bInitialized;

        /// <summary>
        /// Starts a new, unsaved service as enabled, with an empty configuration bag and no user
        /// interfaces; it cannot be stored until SetProviderCLSID is called, because m_bInitialized
        /// stays false.
        /// </summary>
        public PTWebService(IInternalManagedObjectServerContext serverContext, InternalSession session) : base(serverContext, session)
        {
            SetName("New Web Service");
            SetDescription("");
            m_spConfiguration = PortalObjectsFactory.CreatePropertyBag();
            m_strDisabledMsg = "";
            m_bEnabled = true;
            m_nRemoteServerID = 0;
            m_nCardSubmitType = 0;
            m_nSupportsPersonalization = 0;
            m_vsaUserInterfaces = null;
            SetReadOnly(false);
            m_bInitialized = false;
            return;
        }

        /// <summary>
        /// One method serves both directions: bStoring true writes the fields into spBag and false
        /// reads them back, with the base object's fields handled first in either case. All of it
        /// runs under the synchronize lock so that a setter cannot change a field halfway through.
        /// </summary>
        public override void Serialize(IXPPropertyBag spBag, bool bStoring)
        {
            lock (GetSynchronizeLock())
            {
                base.Serialize(spBag, bStoring);

                if (bStoring)
                {
                    // A freshly constructed object has no provider CLSID, so storing it before
                    // SetProviderCLSID fails here rather than persisting an empty provider.
                    if (!m_bInitialized)
                        ThrowException("Can not store a Web Service without initializing it with a Provider CLSID first.", unchecked((int)0x80044203));

                    PTBasePersist.PXSTRING_SAVE(spBag, "DISABLEDMSG", m_strDisabledMsg);
                    PTBasePersist.PXINT_SAVE(spBag, "ENABLED", m_bEnabled ? 1 : 0);
                    PTBasePersist.PXINT_SAVE(spBag, "GADGETSERVERID", m_nRemoteServerID);
                    PTBasePersist.PXINT_SAVE(spBag, "CARDSUBMITTYPE", m_nCardSubmitType);
                    PTBasePersist.PXSTRING_SAVE(spBag, "PROVIDERCLSID", m_strProviderCLSID);
                    PTBasePersist.PXINT_SAVE(spBag, "PERSONALIZATION", m_nSupportsPersonalization);

                    // An empty or null interface list writes no USERINTERFACES entry at all, so a
                    // later load sees the key as absent.
                    if (m_vsaUserInterfaces != null && m_vsaUserInterfaces.Length > 0)
                        PTBasePersist.PXARRAY1D_SAVE(spBag, "USERINTERFACES", m_vsaUserInterfaces);

                    if (null == m_spConfiguration)
                        m_spConfiguration = PortalObjectsFactory.CreatePropertyBag();
                    // Drops the cached plaintext password that SetupBasicAuth may have added to
                    // the bag, so only the encrypted PTC_HTTPGADGET_BASICAUTHPASSWORD value is
                    // persisted.
                    m_spConfiguration.Remove("PTC_HTTPGADGET_BASICAUTHDECODED");
                    PTBasePersist.PXPROPERTYBAG_SAVE(spBag, "PROVIDERINFO", m_spConfiguration);
                }
                else
                {
                    // Each load passes the current field as its default, so a key missing from the
                    // bag leaves the value set by the constructor or by an earlier load.
                    m_strDisabledMsg = PTBasePersist.PXSTRING_LOAD(spBag, "DISABLEDMSG", m_strDisabledMsg);
                    m_bEnabled = 0 != PTBasePersist.PXINT_LOAD(spBag, "ENABLED", m_bEnabled ? 1 : 0);
                    m_nRemoteServerID = PTBasePersist.PXINT_LOAD(spBag, "GADGETSERVERID", m_nRemoteServerID);
                    // Read directly from the bag without a default, unlike the other fields, so
                    // the stored array replaces whatever the field held before.
                    m_vsaUserInterfaces = spBag.ReadAsObject1DArray("USERINTERFACES");
                    m_nCardSubmitType = PTBasePersist.PXINT_LOAD(spBag, "CARDSUBMITTYPE", m_nCardSubmitType);
                    m_strProviderCLSID = PTBasePersist.PXSTRING_LOAD(spBag, "PROVIDERCLSID", m_strProviderCLSID);
                    m_nSupportsPersonalization = PTBasePersist.PXINT_LOAD(spBag, "PERSONALIZATION", m_nSupportsPersonalization);
                    // A missing or null PROVIDERINFO bag is replaced with an empty one on the next
                    // line, so the rest of the class can read settings without null checks.
                    m_spConfiguration = PTBasePersist.PXPROPERTYBAG_LOAD(spBag, "PROVIDERINFO", m_spConfiguration);
                    if (null == m_spConfiguration)
                        m_spConfiguration = PortalObjectsFactory.CreatePropertyBag();

                    // A loaded object counts as initialized, so it can be stored again without
                    // calling SetProviderCLSID.
                    m_bInitialized = true;
                }
            }

        }

        /// <summary>
        /// Returns a fixed class identifier. Like every wrapped method here, it turns any exception
        /// into a logged warning and rethrows an XPException whose message is built by
        /// DescribeFuncForError from the method name and its arguments.
        /// </summary>
        public override int GetClassID()
        {
            try
            {
                return 47;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTWebService.GetClassID");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Looks up the URL stored under bstrSettingName in the configuration bag. With a remote
        /// server ID of zero or less, the stored value is returned as is. With a positive ID, the
        /// stored value is joined onto the remote server's base URL by CombineURIs. Each failure
        /// throws: an empty base URL, a missing setting, or a pair that cannot be combined.
        /// </summary>
        public virtual string GetAbsoluteURL(string bstrSettingName)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Must run before reading m_spRemoteServer, because this call both reports
                    // whether an ID is set and opens the server object when it is not yet loaded.
                    bool fHaveValidRemoteServer = OpenRemoteServer();
                    string szRemoteURL = null;

                    if (fHaveValidRemoteServer)
                    {
                        szRemoteURL = m_spRemoteServer.GetURL();
                        if (szRemoteURL == null || szRemoteURL.Length == 0)
                            ThrowException("The configuration information for remote server '" +
                                ((IPTLocalizable)m_spRemoteServer).GetName() + "' is incorrect, the base URL is empty.",
                                unchecked((int)0x80004005));
                    }

                    // The empty-string default turns a missing setting into the error thrown just
                    // below rather than into a null.
                    String szKeyURL = PTBasePersist.PXSTRING_LOAD(m_spConfiguration, bstrSettingName, "");

                    if (szKeyURL.Equals(""))
                        ThrowException("The configuration information for web service '" + GetName() +
                            "' is incorrect, could not find URL '" + bstrSettingName + "' in the property bag.",
                            unchecked((int)0x80004005));

                    // When no remote server is set, the setting must already be a full URL,
                    // because it is returned without being checked or combined.
                    if (!fHaveValidRemoteServer)
                        return szKeyURL;

                    XPStringBuilder sbAbsoluteURL = new XPStringBuilder(100);

                    // CombineURIs writes the result into sbAbsoluteURL and returns false when the
                    // two parts cannot form a standard URL, which is reported as a configuration
                    // error.
                    if (!URIComparator.CombineURIs(szRemoteURL, szKeyURL, sbAbsoluteURL))
                        ThrowException("The configuration information for web service '" + GetName() +
                            "' is incorrect.  The '" + bstrSettingName + "' URL, '" + szKeyURL +
                            "', could not be made into a standard URL.", unchecked((int)0x80004005));

                    return sbAbsoluteURL.ToString();
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.GetAbsoluteURL", "bstrSettingName"
, bstrSettingName });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public virtual int GetCardSubmitType()
        {
            try
            {
                return m_nCardSubmitType;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTWebService.GetCardSubmitType");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public virtual string GetDisabledMessage()
        {
            try
            {
                return m_strDisabledMsg;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTWebService.GetDisabledMessage");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public virtual bool GetEnabled()
        {
            try
            {
                return m_bEnabled;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTWebService.GetEnabled");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public virtual string GetProviderCLSID()
        {
            try
            {
                return m_strProviderCLSID;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTWebService.GetProviderCLSID");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Returns the live configuration bag rather than a copy, and marks the object dirty
        /// because the caller may change the bag directly. A missing bag is first replaced with an
        /// empty one.
        /// </summary>
        public virtual IXPPropertyBag GetProviderInfo()
        {
            try
            {
                if (null == m_spConfiguration)
                {
                    m_spConfiguration = PortalObjectsFactory.CreatePropertyBag();
                }
                SetDirty(true);
                return m_spConfiguration;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTWebService.GetProviderInfo");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public virtual int GetRemoteServerID()
        {
            try
            {
                return m_nRemoteServerID;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTWebService.GetRemoteServerID");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public virtual int GetSupportsPersonalization()
        {
            try
            {
                return m_nSupportsPersonalization;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTWebService.GetSupportsPersonalization");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Searches the stored interface list for an element equal to the given name and returns
        /// true on the first match. A null list is treated as empty, so the result is false.
        /// </summary>
        public virtual bool GetSupportsUserInterface(string lpctstrUserInterface)
        {
            try
            {
                object[] vaUI = m_vsaUserInterfaces != null ? m_vsaUserInterfaces : new String[0];
                int lC, lI;
                for (lC = vaUI.Length, lI = 0; lI < lC; lI++)
                {
                    if (vaUI[lI].Equals(lpctstrUserInterface))
                        return true;
                }
                return false;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.GetSupportsUserInterface", "lpctstrUserInterface"
, lpctstrUserInterface });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Returns a new string array copied from the stored list, so changes to the result do not
        /// affect the object. A null list gives an empty array rather than null.
        /// </summary>
        public virtual object[] GetUserInterfaces()
        {
            try
            {
                if (null == m_vsaUserInterfaces)
                    return new String[0];

                string[] psa = new String[m_vsaUserInterfaces.Length];
                XPArray.Copy(m_vsaUserInterfaces, 0, psa, 0, m_vsaUserInterfaces.Length);

                return psa;
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTWebService.GetUserInterfaces");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Every setter below follows the same order: CheckReadOnly runs first, outside the lock,
        /// and then the field is changed and the object marked dirty under the synchronize lock, so
        /// Serialize never sees a half-done update.
        /// </summary>
        public virtual void SetCardSubmitType(int lCardSubmitType)
        {
            try
            {
                CheckReadOnly();
                lock (GetSynchronizeLock())
                {
                    m_nCardSubmitType = lCardSubmitType;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.SetCardSubmitType", "lCardSubmitType"
, lCardSubmitType });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public virtual void SetDisabledMessage(string bstrDisabledMsg)
        {
            try
            {
                CheckReadOnly();
                // Null, or anything longer than MAX_DISABLEDMSG, is rejected before the lock is
                // taken; an empty string is accepted.
                if (null == bstrDisabledMsg || bstrDisabledMsg.Length > MAX_DISABLEDMSG)
                    ThrowException("Invalid message for disabled portlets.", unchecked((int)0x80070057));

                lock (GetSynchronizeLock())
                {
                    m_strDisabledMsg = bstrDisabledMsg;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.SetDisabledMessage", "bstrDisabledMsg"
, bstrDisabledMsg });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public virtual void SetEnabled(bool bEnabled)
        {
            try
            {
                CheckReadOnly();
                lock (GetSynchronizeLock())
                {
                    m_bEnabled = bEnabled;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.SetEnabled", "bEnabled"
, bEnabled });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Besides storing the CLSID, this sets m_bInitialized, which is the only way a newly
        /// constructed object becomes storable. It is also the value CreateHTTPRequest compares
        /// against the fixed CLSIDs that allow tracing to be limited to one user.
        /// </summary>
        public virtual void SetProviderCLSID(string bstrProviderCLSID)
        {
            try
            {
                CheckReadOnly();
                lock (GetSynchronizeLock())
                {
                    m_strProviderCLSID = bstrProviderCLSID;
                    m_bInitialized = true;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.SetProviderCLSID", "bstrProviderCLSID"
, bstrProviderCLSID });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Replaces the whole configuration bag with the caller's object, keeping that reference
        /// rather than a copy. A null bag is rejected with an invalid-argument error.
        /// </summary>
        public virtual void SetProviderInfo(IXPPropertyBag vGadgetConfigurationBagAsXML)
        {
            try
            {
                CheckReadOnly();
                if (!(null == vGadgetConfigurationBagAsXML))
                {
                    lock (GetSynchronizeLock())
                    {
                        m_spConfiguration = vGadgetConfigurationBagAsXML;
                        SetDirty(true);
                    }
                }
                else
                {
                    ThrowException("Invalid Configuration information.", unchecked((int)0x80070057));
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.SetProviderInfo", "vGadgetConfigurationBagAsXML"
, vGadgetConfigurationBagAsXML });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Parses the XML into a fresh bag and hands it to the bag overload, which does the
        /// read-only check. Because of that order, malformed XML fails before the read-only state
        /// is checked.
        /// </summary>
        public virtual void SetProviderInfo(string vGadgetConfigurationBagAsXML)
        {
            try
            {
                IXPPropertyBag spConfig = PortalObjectsFactory.CreatePropertyBag();
                spConfig.LoadFromXML(vGadgetConfigurationBagAsXML);
                SetProviderInfo(spConfig);
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.SetProviderInfo", "vGadgetConfigurationBagAsXML"
, vGadgetConfigurationBagAsXML });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public virtual void SetRemoteServerID(int lRemoteServerID)
        {
            try
            {
                CheckReadOnly();
                lock (GetSynchronizeLock())
                {
                    m_nRemoteServerID = lRemoteServerID;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.SetRemoteServerID", "lRemoteServerID"
, lRemoteServerID });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public virtual void SetSupportsPersonalization(int lSupportsPersonalization)
        {
            try
            {
                CheckReadOnly();
                lock (GetSynchronizeLock())
                {
                    m_nSupportsPersonalization = lSupportsPersonalization;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.SetSupportsPersonalization", "lSupportsPersonalization"
, lSupportsPersonalization });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// A null argument clears the list, and any other array is copied, so later changes to the
        /// caller's array are not seen. The object is marked dirty in both cases.
        /// </summary>
        public virtual void SetUserInterfaces(string[] vsaUserInterfaces)
        {
            try
            {
                CheckReadOnly();
                lock (GetSynchronizeLock())
                {
                    if (null == vsaUserInterfaces)
                    {
                        m_vsaUserInterfaces = null;
                    }
                    else
                    {
                        m_vsaUserInterfaces = new string[vsaUserInterfaces.Length];
                        XPArray.Copy(vsaUserInterfaces, 0, m_vsaUserInterfaces, 0, vsaUserInterfaces.Length);
                    }
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.SetUserInterfaces", "vsaUserInterfaces"
, vsaUserInterfaces });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Converts the object array to strings with ConvertObjectArrayToStringArray and delegates
        /// to the string overload, which does the read-only check, the copy and the dirty flag.
        /// </summary>
        public virtual void SetUserInterfaces(object[] vsaUserInterfaces)
        {
            try
            {
                SetUserInterfaces(Global.ConvertObjectArrayToStringArray(vsaUserInterfaces));
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.SetUserInterfaces", "vsaUserInterfaces"
, vsaUserInterfaces });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Prepares an outgoing request for this service. A disabled service throws with its
        /// disabled message. The timeout comes from PTC_HTTPSOAP_TIMEOUT, or 30000 ms when that is
        /// absent, and basic authentication is set from the configuration, the remote server and
        /// pSSOInfo. pHttpRequestParallel must be non-null and an IOKHttpRequest.
        /// </summary>
        public virtual void SetupHTTPRequest(Object pHttpRequestParallel, IPTSSOInfo pSSOInfo)
        {
            try
            {
                XPAssert.AssertArgumentNotNull("PTWebService::SetupHTTPRequest, pHttpRequestParallel is null", pHttpRequestParallel);
                IOKHttpRequest pHttpRequest = (IOKHttpRequest)pHttpRequestParallel;

                lock (GetSynchronizeLock())
                {
                    if (!m_bEnabled)
                        ThrowException("This web service is disabled: '" + m_strDisabledMsg + "'.",
                            unchecked((int)0x800442c5));

                    // The configured value is written to the request itself; Invoke's own wait
                    // timeout is a separate limit applied to the waiter.
                    int nTimeoutInMS = PTBasePersist.PXINT_LOAD(m_spConfiguration, "PTC_HTTPSOAP_TIMEOUT", c_lDefaultTimeout);

                    pHttpRequest.SetTimeout(nTimeoutInMS);

                    logger.Debug("PTWebService::SetupHTTPRequest has set a timeout of {0} for SOAP request.", nTimeoutInMS);

                    // Loads m_spRemoteServer when an ID is set, because SetupBasicAuth may read
                    // the server's login, password and user-auth flag.
                    OpenRemoteServer();

                    // A false result means user basic auth was requested but no SSO info was
                    // supplied. Invoke always passes null SSO info, so this warning is logged for
                    // such services and the request goes out without credentials.
                    if (!SetupBasicAuth(pHttpRequest, m_spConfiguration, m_spRemoteServer, pSSOInfo))
                    {
                        logger.Warn("Warning: The configuration information for web service '{0}' specifies user " +
                            "basic authentication.  The portal's config.xml is not configured to capture basic " +
                            "authentication for portlets, so no basic auth headers will be sent. To fix this, " +
                            "set the CaptureBasicAuthenticationForPortlets setting appropriately in portalconfig.xml.",
                            GetName());
                    }
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.SetupHTTPRequest", "pHttpRequestParallel"
, pHttpRequestParallel, "pSSOInfo"
, pSSOInfo });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Convenience overload that passes no session and no lockbox, so a configuration with
        /// authentication type 2 always returns false through it.
        /// </summary>
        public static bool SetupBasicAuth(IOKHttpRequest spHttpRequestParallel, IXPPropertyBag spConfiguration, IPTGadgetContentServer spRemoteServer, IPTSSOInfo pSSOInfo)
        {
            return SetupBasicAuth(spHttpRequestParallel, spConfiguration, spRemoteServer, pSSOInfo, null, null);
        }

        /// <summary>
        /// Chooses a user name and password from the PTC_HTTPGADGET_SENDUSERBASICAUTHENTICATION
        /// setting and, when both are present, sets them on the request. Type 0 uses the admin
        /// credentials in the bag, or else the remote server's settings; type 1 uses pSSOInfo; type
        /// 2 uses the lockbox for the session's user; any other value throws. It returns false only
        /// when the chosen source (SSO info, or the session and lockbox) is null, and true
        /// otherwise, even when no header was sent.
        /// </summary>
        public static bool SetupBasicAuth(IOKHttpRequest spHttpRequestParallel, IXPPropertyBag spConfiguration, IPTGadgetContentServer spRemoteServer, IPTSSOInfo pSSOInfo, IPTSession pSession, LockBox lockBox)
        {
            //The password is only decrypted when it is taken out of the bag to create autorization header.
            string szBasicAuthName = "";
            // Both values start empty so that a type 0 configuration with no bag login and no
            // remote server falls through to sending no header.
            string szBasicAuthPassword = "";
            // A missing setting reads as 0, so configurations without this key use the
            // admin-credential path.
            int lBasicAuthType = PTBasePersist.PXINT_LOAD(spConfiguration, "PTC_HTTPGADGET_SENDUSERBASICAUTHENTICATION", 0);
            if (0 == lBasicAuthType)
            {
                // Basic auth bag configuration.
                szBasicAuthName = PTBasePersist.PXSTRING_LOAD(spConfiguration, "PTC_HTTPGADGET_BASICAUTHNAME", "");

                // A non-empty login in the bag takes priority over anything on the remote server.
                if (szBasicAuthName.Length > 0)
                {
                    logger.Debug("Retrieving admin basic auth from the web-service property bag.");
                    // The bag may already hold the decrypted password from an earlier call; if it
                    // does, decryption is skipped.
                    szBasicAuthPassword = spConfiguration.ReadAsString("PTC_HTTPGADGET_BASICAUTHDECODED");
                    if (null == szBasicAuthPassword)
                    {
                        String szBasicAuthEncrPassword =
                            PTBasePersist.PXSTRING_LOAD(spConfiguration, "PTC_HTTPGADGET_BASICAUTHPASSWORD", "");
                        // The encrypted password is decrypted with the user name as the second
                        // argument, so changing the name without saving a new password stops the
                        // stored value from decrypting to the right one.
                        szBasicAuthPassword = XPCrypto.Decrypt(szBasicAuthEncrPassword, szBasicAuthName);
                        // Caches the plaintext in the shared configuration bag for later requests;
                        // Serialize and Export remove this key before saving.
                        spConfiguration.Write("PTC_HTTPGADGET_BASICAUTHDECODED", szBasicAuthPassword);
                    }
                }
                else if (null != spRemoteServer)
                {
                    // With no login in the bag, the remote server decides: either it forces the
                    // end user's SSO credentials, or it supplies its own admin login.
                    bool bRSForceUserBasicAuth = spRemoteServer.GetSendUserBasicAuthentication();

                    if (bRSForceUserBasicAuth)
                    {
                        logger.Debug("Retrieving user basic auth from the SSOInfo object as specified in the " +
                            "remote server.");
                        // The remote server requires user credentials but none were passed, so the
                        // caller is told to warn; no header is set.
                        if (null == pSSOInfo)
                            return false;

                        IPTSSOInfo spSSOInfo = (IPTSSOInfo)pSSOInfo;
                        szBasicAuthName = spSSOInfo.GetBasicAuthName();
                        szBasicAuthPassword = spSSOInfo.GetBasicAuthPassword();
                    }
                    else
                    {
                        // An empty remote-server login leaves the password empty, and the check at
                        // the end then sends no header.
                        szBasicAuthName = spRemoteServer.GetLogin();
                        if (szBasicAuthName.Length > 0)
                        {
                            logger.Debug("Retrieving admin basic auth from the remote server.");
                            // The cast to the concrete class is needed because DecryptPassword is
                            // called on PTGadgetContentServer, not on the interface.
                            PTGadgetContentServer pGadgetContentServer = (PTGadgetContentServer)spRemoteServer;
                            szBasicAuthPassword = pGadgetContentServer.DecryptPassword();
                        }
                    }
                }
            }
            else if (1 == lBasicAuthType)
            {
                logger.Debug("Retrieving user basic auth from the SSOInfo object as specified in the web service.");
                // Type 1 needs per-user SSO credentials; without them the method returns false
                // before anything is set on the request.
                if (null == pSSOInfo)
                    return false;

                IPTSSOInfo spSSOInfo = (IPTSSOInfo)pSSOInfo;
                szBasicAuthName = spSSOInfo.GetBasicAuthName();
                szBasicAuthPassword = spSSOInfo.GetBasicAuthPassword();
            }
            else if (2 == lBasicAuthType)
            {
                logger.Debug("Retrieving user basic auth from the lockbox object as specified in the web service.");
                // Type 2 needs both the session, to get the current user, and the lockbox that
                // holds that user's credentials; the four-argument overload always has both null.
                if (null == pSession || null == lockBox)
                    return false;

                IPTUserInfo spUserInfo = pSession.GetUserInfo();
                szBasicAuthName = lockBox.GetUserName(spUserInfo);
                szBasicAuthPassword = lockBox.GetPassword(spUserInfo);
            }
            else
            {
                // The message includes the setting name, the bad value and the request URL (or
                // "none" when no URL is set), for example "Value was 5 for request to none".
                string szMessage = Global.ReplaceTokens("Invalid basic authentication type specified in WS setting {0}.  Value was {1} for request to {2}", "PTC_HTTPGADGET_SENDUSERBASICAUTHENTICATION", lBasicAuthType, spHttpRequestParallel.GetRequestUrl() != null ? spHttpRequestParallel.GetRequestUrl().ToString() : "none");
                ThrowExceptionStatic(szMessage, unchecked((int)0x80004005));
            }


            // A header is set only for a non-empty name and a non-null password; an empty password
            // is still sent. For example, name "svc" and password "" sets authentication, while a
            // null name sets nothing.
            if (szBasicAuthName != null && szBasicAuthName.Length > 0 && szBasicAuthPassword != null)
            {
                logger.Debug("Sending basic authentication user name '{0}' and password.", szBasicAuthName);
                spHttpRequestParallel.SetHttpAuthentication(szBasicAuthName, szBasicAuthPassword);
            }
            else
            {
                logger.Debug("Not sending basic authentication headers.  The username or password for this user is null or empty.");
            }
            // Returning true here covers the no-header case too, so callers only warn when a
            // required credential source was missing.
            return true;
        }

        /// <summary>
        /// Creates the HTTP request for a URL in the given session, wrapping it in an
        /// HTTPTraceSelector when request or response tracing is turned on in the configuration.
        /// pHttpSession must be an IOKHttpSession and pURL an IOKUrl.
        /// </summary>
        public virtual Object CreateHTTPRequest(Object pHttpSession, Object pURL)
        {
            // Only the exact value 1 turns tracing on; 0, a missing key, or any other number
            // leaves it off.
            int nTransDbgProp = PTBasePersist.PXINT_LOAD(m_spConfiguration, "PTC_REQUEST_TRACE", 0);
            bool fTraceReqBody = (nTransDbgProp == 1);

            int nBodyTraceResult = PTBasePersist.PXINT_LOAD(m_spConfiguration, "PTC_RESPONSE_TRACE", 0);
            bool fTraceRespBody = (nBodyTraceResult == 1);

            // For the three provider CLSIDs below, a positive PTC_DEBUG_USER_ID limits tracing to
            // that user. Any other provider, or a value of 0, traces every user. For example, a
            // debug ID of 12 with a current user of 40 gives an untraced request.
            if (fTraceReqBody || fTraceRespBody)
            {
                // check if the trace is for the current user
                bool fTraceThisUser = true;

                // Instead of relying on the CLASSID property from the PropertyBag for these client classes
                // we will hardcode the GUID here since these GUIDS are not going to change.
                if ((m_strProviderCLSID == "{E9C41937-42FB-41DC-B6C6-59A118F8E9CA}") ||
                    (m_strProviderCLSID == "{8F2AF072-EB29-42F1-9F81-EA871C95B252}") ||
                    (m_strProviderCLSID == "{4AB4F51D-FF6E-4157-8690-CD6BD2BDCF37}"))
                {
                    int nDebugUserId = PTBasePersist.PXINT_LOAD(m_spConfiguration, "PTC_DEBUG_USER_ID", 0);
                    if (nDebugUserId > 0)
                    {
                        fTraceThisUser = (nDebugUserId == GetInternalSession().GetSessionInfo().GetCurrentUserID());
                    }
                }

                if (fTraceThisUser)
                {
                    // The trace selector wraps the session's default selector and records the
                    // current user ID with the trace, for the request body, the response body or
                    // both.
                    HTTPTraceSelector tracer = new HTTPTraceSelector(((IOKHttpSession)pHttpSession).GetDefaultSelector(), fTraceReqBody, fTraceRespBody,
                    GetInternalSession().GetSessionInfo().GetCurrentUserID(), 0);

                    IOKHttpRequest pHttpRequest = (IOKHttpRequest)((IOKHttpSession)pHttpSession).CreateRequest((IOKUrl)pURL, tracer);
                    return pHttpRequest;
                }
            }
            {
                // Reached when tracing is off or is limited to another user; this builds a request
                // with the session's default handling.
                IOKHttpRequest pHttpRequest = (IOKHttpRequest)((IOKHttpSession)pHttpSession).CreateRequest((IOKUrl)pURL);
                return pHttpRequest;
            }
        }

        /// <summary>
        /// Reports whether a remote server ID is set, meaning greater than 0, and on the first call
        /// with a set ID opens that server and keeps it in m_spRemoteServer. Later calls reuse the
        /// stored object without opening it again.
        /// </summary>
        private bool OpenRemoteServer()
        {
            bool fValidServerID = m_nRemoteServerID > 0;

            if (fValidServerID && (null == m_spRemoteServer))
            {
                // The server is opened through an impersonated session rather than the caller's
                // session, so the lookup does not depend on the current user's access.
                IPTSession iPTSession = GetInternalSession().DangerousImpersonateUserLight(1);
                IPTObjectManager iPTObjectManager = iPTSession.GetGadgetContentServers();
                m_spRemoteServer = (IPTGadgetContentServer)iPTObjectManager.Open(m_nRemoteServerID, false);
            }

            return fValidServerID;
        }

        /// <summary>
        /// Runs a lookup with the remote server ID as its only parameter and returns true, with a
        /// warning, when at least one web service row refers to that server. An empty result
        /// returns false.
        /// </summary>
        public static bool WebServiceUsesRemoteServer(int lRemoteServerID, InternalSession spIS, IOKDBTransaction vTransContext)
        {
            IOKDBCursor spCursor = spIS.CreateCursor(WebServicePkgSQL.GetQuery("SELECT_REMOTESERVER_IS_USED_WEBSERVICE"));

            spCursor.SetInt(0, lRemoteServerID);

            IOKDBResultSet spResultSet = spCursor.Open(1);

            bool fEmpty = spResultSet.IsEmpty();

            if (!fEmpty)
            {
                logger.Warn("PTWebService::WebServiceUsesRemoteServer-remote server {0} can't be deleted. " +
                    "It is used by existing web services." , lRemoteServerID);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Stamps the last-modified time and current user ID on every web service, portlet, network
        /// search object and authentication source that references the remote server. The four
        /// commands run in order within vTransContext, each bound the same way: date at index 0,
        /// user ID at 1, server ID at 2.
        /// </summary>
        public static void UpdateLastModifiedForRemoteServer(int lRemoteServerID, InternalSession spIS, IOKDBTransaction vTransContext)
        {
            // Taken once so that all four updates record exactly the same timestamp.
            XPDateTime sysDate = new XPDateTime();

            // web services that reference the remote server should be update last modified.
            IOKDBCommand spCommand = spIS.CreateCommand(WebServicePkgSQL.
                GetQuery("UPDATE_LASTMODIFIED_FOR_REMOTESERVER"));

            //Map the parameters
            spCommand.SetDate(0, sysDate);
            spCommand.SetInt(1, spIS.GetSessionInfo().GetCurrentUserID());
            spCommand.SetInt(2, lRemoteServerID);

            // The row count is only logged; zero matching rows is not treated as an error.
            int numRowsUpdated = spCommand.Execute(vTransContext);

            logger.Info("PTWebService::UpdateLastModifiedForRemoteServer updated {0} web services that use " +
                "Remote Server {1}.", numRowsUpdated, lRemoteServerID);

            // gadgets that reference the remote server should be update last modified.
            spCommand = spIS.CreateCommand(WebServicePkgSQL.
                GetQuery("UPDATE_LASTMODIFIED_GADGETS_FOR_REMOTESERVER"));

            //Map the parameters
            spCommand.SetDate(0, sysDate);
            spCommand.SetInt(1, spIS.GetSessionInfo().GetCurrentUserID());
            spCommand.SetInt(2, lRemoteServerID);

            numRowsUpdated = spCommand.Execute(vTransContext);

            logger.Info("PTWebService::UpdateLastModifiedForRemoteServer updated {0} portlets that use " +
                "Remote Server {1}.", numRowsUpdated, lRemoteServerID);

            // fed portals (network search object) that reference the remote server should be update last modified.
            spCommand = spIS.CreateCommand(WebServicePkgSQL.
                GetQuery("UPDATE_LASTMODIFIED_FEDPORTALS_FOR_REMOTESERVER"));

            //Map the parameters
            spCommand.SetDate(0, sysDate);
            spCommand.SetInt(1, spIS.GetSessionInfo().GetCurrentUserID());
            spCommand.SetInt(2, lRemoteServerID);

            numRowsUpdated = spCommand.Execute(vTransContext);

            logger.Info("PTWebService::UpdateLastModifiedForRemoteServer updated {0} network search objects " +
                "that use Remote Server {1}.", numRowsUpdated, lRemoteServerID);

            // authentication sources that reference the remote server should be update last modified.
            spCommand = spIS.CreateCommand(WebServicePkgSQL.
                GetQuery("UPDATE_LASTMODIFIED_AUTHSOURCES_FOR_REMOTESERVER"));

            //Map the parameters
            spCommand.SetDate(0, sysDate);
            spCommand.SetInt(1, spIS.GetSessionInfo().GetCurrentUserID());
            spCommand.SetInt(2, lRemoteServerID);

            numRowsUpdated = spCommand.Execute(vTransContext);

            logger.Info("PTWebService::UpdateLastModifiedForRemoteServer updated {0} authentication sources " +
                "that use Remote Server {1}.", numRowsUpdated, lRemoteServerID);
        }

        //IPTMigratable

        public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
        {
            // Writes the base object data through ExportBasic, then a PTWEBSERVICE complex element
            // with the scalar fields, the remote server as an object reference, the user interface
            // list, the configuration bag and, when present, a lockbox reference. Import reads the
            // same keys in the same nesting.
            try
            {
                lock (GetSynchronizeLock())
                {
                    IPTMigrationElement spElement = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
                    bool fExportAsSerialization = true;

                    ExportBasic(spElement, pMigrationConfigBag);

                    // Export passes true here while Import passes false, so the two sides differ
                    // in how BeginComplexElement treats the element.
                    spElement.BeginComplexElement("PTWEBSERVICE", fExportAsSerialization);
                    MigrationHelpers.PXSTRING_SAVE(spElement, "DISABLEDMSG", m_strDisabledMsg);
                    MigrationHelpers.PXINT_SAVE(spElement, "ENABLED", m_bEnabled ? 1 : 0);
                    MigrationHelpers.PXINT_SAVE(spElement, "CARDSUBMITTYPE", m_nCardSubmitType);
                    MigrationHelpers.PXSTRING_SAVE(spElement, "PROVIDERCLSID", m_strProviderCLSID);
                    MigrationHelpers.PXINT_SAVE(spElement, "PERSONALIZATION", m_nSupportsPersonalization);

                    // The remote server is written as a migration reference rather than a plain
                    // number, so Import can take its ID from the reference it reads back.
                    MigrationReference refRemoteServerID = new MigrationReference(1,
                        48, m_nRemoteServerID);
                    MigrationHelpers.PXOBJECTREFERENCE_SAVE(spElement, "GADGETSERVERID", refRemoteServerID);

                    // As in Serialize, an empty list writes no USERINTERFACES child, and Import
                    // then leaves the field unchanged.
                    if (m_vsaUserInterfaces != null && m_vsaUserInterfaces.Length > 0)
                    {
                        String[] vAttributeKeys = { "VALUE" };
                        MigrationHelpers.PXARRAY1D_SAVE(spElement, "USERINTERFACES", "USERINTERFACE", vAttributeKeys, m_vsaUserInterfaces);
                    }

                    if (!(null == m_spConfiguration))
                    {
                        // Removes the cached plaintext password before the bag is exported, so
                        // only the encrypted form leaves with the package.
                        m_spConfiguration.Remove("PTC_HTTPGADGET_BASICAUTHDECODED");
                        MigrationHelpers.PXPROPERTYBAG_SAVE(spElement, "PROVIDERINFO", m_spConfiguration);

                        // A lockbox ID in the configuration is also exported as its own reference;
                        // a value of 0 or a missing key exports none.
                        int nLockBoxId = PTBasePersist.PXINT_LOAD(m_spConfiguration, "PTC_LOCKBOX_ID", 0);
                        if (nLockBoxId != 0)
                        {
                            MigrationReference refLockBoxId = new MigrationReference(1,
                                        60, nLockBoxId);
                            MigrationHelpers.PXOBJECTREFERENCE_SAVE(spElement, MIGRATION_LOCKBOXID, refLockBoxId);
                        }
                    }
                    spElement.EndComplexElement("PTWEBSERVICE");

                    return spElement;
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.Export", "pMigrationConfigBag"
, pMigrationConfigBag });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }

        }

        /// <summary>
        /// Reads an element written by Export, with ImportBasic first and then the PTWEBSERVICE
        /// fields. It marks the object initialized so it can be stored. When the package carries a
        /// lockbox reference, it writes the lockbox ID into the configuration and makes sure that
        /// ID is a child section of a profile page.
        /// </summary>
        public override void Import(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    IPTMigrationElement spElement = pMigrationElement;
                    bool fImportAsSerialization = false;

                    ImportBasic(spElement, pMigrationConfigBag);

                    spElement.BeginComplexElement("PTWEBSERVICE", fImportAsSerialization);
                    // Fields whose keys are missing keep their current values, because each load
                    // passes the field as the default.
                    m_strDisabledMsg = MigrationHelpers.PXSTRING_LOAD(spElement, "DISABLEDMSG", m_strDisabledMsg);
                    m_bEnabled = (0 != MigrationHelpers.PXINT_LOAD(spElement, "ENABLED", m_bEnabled ? 1
                        : 0));
                    m_nCardSubmitType = MigrationHelpers.PXINT_LOAD(spElement, "CARDSUBMITTYPE", m_nCardSubmitType);
                    m_strProviderCLSID = MigrationHelpers.PXSTRING_LOAD(spElement, "PROVIDERCLSID", m_strProviderCLSID);
                    m_nSupportsPersonalization = MigrationHelpers.PXINT_LOAD(spElement, "PERSONALIZATION", m_nSupportsPersonalization);

                    MigrationReference refRemoteServerID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spElement, "GADGETSERVERID");

                    // The remote server ID is taken from the reference read back, not from the
                    // number Export wrote directly.
                    m_nRemoteServerID = refRemoteServerID.GetObjectID();

                    // Without a USERINTERFACES child the existing list, which is null on a new
                    // object, is kept.
                    if (spElement.ChildElementExists("USERINTERFACES"))
                    {
                        String[] vAttributeKeys = { "VALUE" };
                        m_vsaUserInterfaces =
                            Global.ConvertObjectArrayToStringArray(MigrationHelpers.PXARRAY1D_LOAD(spElement, "USERINTERFACES", "USERINTERFACE",
                            vAttributeKeys));
                    }
                    // The lockbox reference is only looked at when PROVIDERINFO is present, since
                    // the ID is written into that bag.
                    if (spElement.ChildElementExists("PROVIDERINFO"))
                    {
                        m_spConfiguration = MigrationHelpers.PXPROPERTYBAG_LOAD(spElement, "PROVIDERINFO", m_spConfiguration);

                        if (spElement.ChildElementExists(MIGRATION_LOCKBOXID))
                        {
                            MigrationReference refLockBoxID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spElement, MIGRATION_LOCKBOXID);
                            if (!(null == refLockBoxID))
                            {
                                int nLockBoxID = refLockBoxID.GetObjectID();

                                // A lockbox reference with ID 0 removes PTC_LOCKBOX_ID from the
                                // imported configuration rather than storing a zero.
                                if (0 == nLockBoxID)
                                {
                                    m_spConfiguration.Remove("PTC_LOCKBOX_ID");
                                }
                                else
                                {
                                    // The imported lockbox ID replaces whatever value came in with
                                    // the bag, so the configuration uses the ID taken from the
                                    // reference.
                                    PTBasePersist.PXINT_SAVE(m_spConfiguration, "PTC_LOCKBOX_ID", nLockBoxID);

                                    //profile page
                                    IPTProfilePage pPProfilePage = (IPTProfilePage)GetInternalSession().GetSession().GetProfilePages().
                                        Open(1, true);


                                    // Child sections are compared as integers; the page is stored
                                    // only when the lockbox ID is missing. For example, sections
                                    // [3, 7] with lockbox 9 become [3, 7, 9], while lockbox 7
                                    // leaves the page untouched.
                                    object[] vSections = pPProfilePage.GetChildSections();

                                    bool fFound = false;
                                    for (int nL = 0; nL < vSections.Length && !fFound; nL++)
                                    {
                                        if (nLockBoxID == XPConvert.ToInteger(vSections[nL]))
                                            fFound = true;
                                    }
                                    if (!fFound)
                                    {
                                        // Builds a new array one slot longer, copies the existing
                                        // sections and appends the lockbox ID at the end.
                                        object[] vSectionsNew = new object[vSections.Length + 1];
                                        XPArray.Copy(vSections, 0, vSectionsNew, 0, vSections.Length);
                                        vSectionsNew[vSections.Length] = nLockBoxID;
                                        pPProfilePage.SetChildSections(vSectionsNew);
                                        ((IPTStorable)pPProfilePage).Store();
                                    }

                                    ((IPTServerContext)pPProfilePage).UnlockObject();
                                }

                            }
                        }
                    }
                    spElement.EndComplexElement("PTWEBSERVICE");
                    m_bInitialized = true;
                }
            }
            catch (Exception e)
            {
                string str = Global.DescribeFuncForError(e, new object[] { "PTWebService.Import", "pMigrationElement"
, pMigrationElement, "pMigrationConfigBag"
, pMigrationConfigBag });
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>
        /// Uses a one-hour wait (3600000 ms) when the caller gives no timeout.
        /// </summary>
        public virtual bool Invoke(ISOAPEnvelope pEnv, String sURL, String sAction, IOKHttpSession pHttpSession)
        {
            return Invoke(pEnv, sURL, sAction, pHttpSession, 3600000);
        }

        /// <summary>
        /// Explicit interface implementation that takes the envelope as an object and casts it to
        /// ISOAPEnvelope; a different type throws InvalidCastException.
        /// </summary>
        bool IPTWebService.Invoke(object pEnv, String sURL, String sAction, IOKHttpSession pHttpSession, int nTimeoutInMS)
        {
            return Invoke((ISOAPEnvelope) pEnv, sURL, sAction, pHttpSession, nTimeoutInMS);
        }

        /// <summary>
        /// Posts the serialized SOAP envelope to sURL with the given SOAPAction and waits up to
        /// nTimeoutInMS for a reply. The reply body is loaded back into the same envelope. A status
        /// of 200-206, or 500 with a text/xml body, returns true; every other outcome throws, so
        /// false is never returned.
        /// </summary>
        public virtual bool Invoke(ISOAPEnvelope pEnv, String sURL, String sAction, IOKHttpSession pHttpSession,
            int nTimeoutInMS)
        {
            IOKRequestWaiter spWaiter = null;
            IOKHttpRequest spHTTPRequest = null;
            IOKHttpResponse spHTTPResponse = null;
            // The URL is built before anything else, so a malformed sURL fails before any request
            // object exists.
            IOKUrl pURLParallel = InternalSession.GetHttpService().CreateUrl(sURL);

            String szDetailedErrorStr = "  Web Service='" + GetName() + "', SOAP Action='" + sAction +
                "', URL='" + sURL + "'";

            logger.Info("Preparing to invoke SOAP method.{0}", szDetailedErrorStr);

            // The request is added to the waiter before it is submitted, so the Wait call below
            // can track it to completion.
            spWaiter = InternalSession.GetHttpService().GetWaiterObject();

            // Goes through CreateHTTPRequest so that the trace settings in the configuration apply
            // to SOAP calls as well.
            spHTTPRequest = (IOKHttpRequest)CreateHTTPRequest(pHttpSession, pURLParallel);

            spWaiter.AddRequest(spHTTPRequest);

            // Caching is turned off both in the headers and in the request object; the content
            // type declares UTF-8 XML as SOAP over HTTP expects.
            spHTTPRequest.GetRequestHeaders().SetHeader("Cache-Control", "no-cache");
            spHTTPRequest.GetRequestHeaders().SetHeader("Pragma", "no-cache");
            spHTTPRequest.GetRequestHeaders().SetHeader("SOAPAction", sAction);
            spHTTPRequest.GetRequestHeaders().SetHeader("Content-Type", "text/xml; charset=\"UTF-8\"");

            // The envelope is serialized into the body before Clear below empties it, which frees
            // the envelope to receive the response through Restore.
            spHTTPRequest.SetBody(pEnv.Serialize());

            spHTTPRequest.SetHttpMethod("POST");

            spHTTPRequest.EnableCaching(false);
            spHTTPRequest.EnableCookieManagement(true);

            // don't send user credentials
            SetupHTTPRequest(spHTTPRequest, null);

            // Clear runs after SetupHTTPRequest, so if the service is disabled and that call
            // throws, the envelope still holds the outgoing message.
            pEnv.Clear();

            spHTTPRequest.Submit();

            // Wait returns after the request finishes or after nTimeoutInMS; the request state
            // read next tells which of the two happened.
            spWaiter.Wait(nTimeoutInMS);

            OKHttpRequestState state = spHTTPRequest.GetRequestState();

            // Any state other than DONE throws. An ERROR state that carries error info reports
            // that error; everything else, including a request still in progress when the wait
            // ends, is reported as a timeout together with the final state.
            if (OKHttpRequestState.DONE != state)
            {
                // Note: The number in the exception object below is a 32-bit COM-style error code, not a genuine .NET 64-bit exception code.
                if (OKHttpRequestState.ERROR == state && null != spHTTPRequest.GetErrorInfo())
                {
                    OKHttpException httpEx = spHTTPRequest.GetErrorInfo();
                    // Note: The number in the exception object below is a 32-bit COM-style error code, not a genuine .NET 64-bit exception code.
                    ThrowExceptionStatic(httpEx, "SOAP call failed due to an error: " + httpEx.GetMessage() +
                        szDetailedErrorStr, com.dalrilia.server.xui.PT_SOAP_CONNECTION_RESULTCODES.PT_E_SOAP_CONNECTION_FAIL);
                }

                // Note: The number in the exception object below is a 32-bit COM-style error code, not a genuine .NET 64-bit exception code.
                ThrowExceptionStatic("SOAP call failed due to a network timeout error. The final state of the " +
                    "request was: " + state.GetStatusDescription() + szDetailedErrorStr,
                    com.dalrilia.server.xui.PT_SOAP_CONNECTION_RESULTCODES.PT_E_SOAP_CONNECTION_FAIL);
            }

            // Reached only when the request is DONE; a missing response object is still reported
            // as a failure.
            spHTTPResponse = spHTTPRequest.GetResponse();
            if (null == spHTTPResponse)
                // Note: The number in the exception object below is a 32-bit COM-style error code, not a genuine .NET 64-bit exception code.
                ThrowException("SOAP call failed, GetResponse returned a null pointer." +
                    szDetailedErrorStr, unchecked((int)0x80440168));

            // Any status in the 200-206 range restores the envelope from the response body and
            // logs success.
            switch (spHTTPResponse.GetResponseCode())
            {
                case 200:
                case 201:
                case 202:
                case 203:
                case 204:
                case 205:
                case 206:
                    {
                        pEnv.Restore(spHTTPResponse.GetBodyAsBinary());
                        logger.Info("SOAP method returned a valid response.{0}", szDetailedErrorStr);
                        break;
                    }

                // A 500 whose MIME type is exactly "text/xml" is treated as a SOAP fault: it is
                // logged and then handled like a success, so the caller receives the fault inside
                // the envelope. Any other MIME type, or none, throws with the body text included.
                case 500:
                    {
                        // SOAP Fault may be returned - attempt to detect this by checking the mime type.
                        String mimeType = spHTTPResponse.GetResponseHeaders().GetMimeType();
                        if (null == mimeType || !mimeType.Equals("text/xml"))
                        {
                            // Note: The number in the exception object below is a 32-bit COM-style error code, not a genuine .NET 64-bit exception code.
                            ThrowException("SOAP call failed, an internal error occured on the remote server." +
                                szDetailedErrorStr + ".  The remote server returned: " +
                                spHTTPResponse.GetBodyAsString(), unchecked((int)0x80440168));
                        }

                        logger.Warn("SOAP call failed, an internal error occured on the remote server.  " +
                            "Attempting to parse the SOAP fault for detailed error info.{0} : {1}", szDetailedErrorStr, spHTTPResponse.GetBodyAsString());

                        // Jumps to the success branch, so the fault body is restored into the
                        // envelope and the "valid response" message is logged as well.
                        goto case 200;
                    }

                // Every other status, including 3xx and 4xx, throws with the numeric response code
                // and the service details.
                default:
                    {
                        // Note: The number in the exception object below is a 32-bit COM-style error code, not a genuine .NET 64-bit exception code.
                        ThrowException("SOAP call failed, the remote server returned HTTP error '" +
                            spHTTPResponse.GetResponseCode() + "'." + szDetailedErrorStr, unchecked((int)0x80440168));
                    }
                    break;
            }

            // Only reached after the envelope was restored from a 2xx or 500 text/xml response;
            // all failures have already thrown.
            return true;
        }
    }
}
