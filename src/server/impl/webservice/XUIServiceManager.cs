/*
 * Opens XUI services for editors. Initialize loads an XSL file from the portal's transforms
 * directory into a transformer held by the instance. Each later OpenXUIService passes that
 * transformer on; before Initialize runs, the field is null. OpenXUIService accepts exactly one
 * service type URI and opens the web service by ID. If the service's provider info names an XUI
 * URL, it starts the XUIService with that transformer, the user's locale (falling back to en-us),
 * the encoding flag and the timeout; otherwise it returns an empty XUIService. Both public methods
 * log any failure as a warning with their arguments and rethrow it wrapped in XPException.
 */
namespace com.dalrilia.server.impl.webservice
{
    using System;
    using System.Runtime.InteropServices;

    using com.dalrilia.openfoundation.io;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openfoundation.xml.xsl;
    using com.dalrilia.openlog;
    using com.dalrilia.openkernel.log;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.xpshared.config;

    /// <summary>
    /// The fixed GUID gives the class a stable identity for COM interop.
    /// </summary>
    [Guid("0BFF27BF-A7E1-4582-BEFC-33C5D0F7BC38")]
    public class XUIServiceManager : PTBase, com.dalrilia.server.xui.IServiceManager
    {
        #region BCB4J_defaultctor
        public XUIServiceManager()
        {
            // begin __BCB4J_defaultctor__

            // end __BCB4J_defaultctor__
        }
        #endregion

        #region IServiceManager.Initialize
        /// <summary>
        /// Builds the full path from the portal product path: for "edit.xsl" it becomes product
        /// path, separator, "transforms", separator, "edit.xsl".
        /// </summary>
        public virtual void Initialize(string sXSLTFile)
        {
            try
            {
                ;
                // Each call replaces the instance's transformer, so the last Initialize decides
                // which file later services use.
                m_tTransform = new XPXslTransform();
                {
                    XPStringBuilder xpBuf = new XPStringBuilder();
                    ;
                    xpBuf.Append(ConfigPathResolver.GetProductPath("portal"));
                    xpBuf.Append(XPFileSystemObject.GetPathSeparator());
                    xpBuf.Append("transforms");
                    xpBuf.Append(XPFileSystemObject.GetPathSeparator());
                    xpBuf.Append(sXSLTFile);
                    string sXSLTFile2 = xpBuf.ToString();
                    logger.Info("Loading file: {0} into XSL transformer", sXSLTFile2);
                    try
                    {
                        m_tTransform.Load(sXSLTFile2);
                    }
                    catch (Exception exc)
                    {
                        // A load failure is reported with the resolved path, so the message shows
                        // where the file was looked for.
                        ThrowException(exc, "Initializing XUIServiceManager, unable to load file '"
                            + sXSLTFile2
                            + "' into XSL transformer.", unchecked((int)0x80004005));
                    }
                }
            }
            catch (Exception e)
            {
                string msg;
                ;
                msg = Global.DescribeFuncForError(e
                      , ((string[])(new string[] {"XUIServiceManager.Initialize", "sXSLTFile", (sXSLTFile)})));
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }
        #endregion

        #region IServiceManager.Refresh
        public virtual void Refresh(string bstrServiceURI)
        {
            // Always throws; refreshing a service is not supported.
            throw ThrowException("Not implemented", unchecked((int)0x80004001));
        }
        #endregion

        #region IServiceManager.OpenXUIService
        public virtual Object OpenXUIService(IPTSession spSession
            , Object vAppData
            , Object vsaServiceTypeURIs
            , IXPPropertyBag pPBagParent
            , int nWebServiceID
            , int nTimeoutSeconds)
        {
            try
            {
                // A null session is rejected before any other argument is looked at.
                XPAssert.AssertArgumentNotNull("Cannot pass a null session to XUIServiceManager::OpenXUIService", spSession);
                ;
                XPArrayList serviceTypeList = new XPArrayList();
                // A non-null argument must be an object array, or the cast below throws. Null
                // leaves the list empty, which the next check rejects.
                if (vsaServiceTypeURIs != null)
                {
                    Object[] accounts = (Object[])vsaServiceTypeURIs;
                    for (int loopCI0 = 0; loopCI0 < accounts.Length; loopCI0++)
                    {
                        Object nextItem = accounts[loopCI0];
                        serviceTypeList.Add(nextItem);
                    }
                }
                // Exactly one URI is accepted: {"uri"} passes, while null, {} and {"a","b"} each
                // throw. These errors also pass through the catch below and are rewrapped there.
                if (0 == serviceTypeList.GetSize())
                {
                    throw ThrowException("Error in XUIServiceManager::OpenXUIService, must specify a ServiceTypeURI."
                        , unchecked((int)0x80070057));
                }
                if (1 < serviceTypeList.GetSize())
                {
                    throw ThrowException("Error in XUIServiceManager::OpenXUIService, multiple ServiceTypeURIs not supported."
                        , unchecked((int)0x80070057));
                }
                // The single element must be a string, or this cast throws.
                string serviceType = (string)serviceTypeList.GetElement(0);
                IPTObjectManager webServices = spSession.GetWebServices();
                logger.Debug("Opening XUI webservice with id: {0}", (long)nWebServiceID);
                IPTWebService webService = (IPTWebService)webServices.Open((int)nWebServiceID, false);
                XUIService xuiService = new XUIService();
                IXPPropertyBag providerInfoBag = webService.GetProviderInfo();
                string xuiUrl = providerInfoBag.ReadAsString("PTC_HTTPGADGET_XUIURL");
                // A null or empty XUI URL disables XUI for this web service. The caller still gets
                // an XUIService, set up by SMInitEmpty.
                if (null != xuiUrl && !xuiUrl.Equals(""))
                {
                    // The stored integer flag is converted to a boolean for SMInit.
                    bool bEncoded = XPConvert.ToBoolean(providerInfoBag.ReadAsInt("PTC_HTTPSOAP_ENCODED"));
                    // A missing preference comes back as "", which fails IsValidLocale and so
                    // falls back to DEFAULT_LOCALE.
                    string strLocale = GetUserSettingAsString(LOCALE_SETTING_NAME, spSession);
                    if (!IsValidLocale(strLocale))
                    {
                        strLocale = DEFAULT_LOCALE;
                    }
                    // Converts seconds to milliseconds, e.g. 30 becomes 30000, which is passed as
                    // an int.
                    long lTimeoutMillis = nTimeoutSeconds * 1000;
                    xuiService.SMInit(spSession, webService, vAppData, m_tTransform, strLocale, serviceType, pPBagParent, bEncoded, (int)lTimeoutMillis);
                }
                else
                {
                    xuiService.SMInitEmpty();
                    logger.Info("XUIServiceManager::OpenXUIService, web service {0} does not specify an XUI URL, so XUI is disabled for this editor.", (long)nWebServiceID);
                }
                return xuiService;
            }
            catch (Exception e)
            {
                // Every failure above ends here, is logged with all arguments and is thrown again
                // as XPException.
                string msg;
                ;
                msg = Global.DescribeFuncForError(e
                      , ((object[])(new object[] {"XUIServiceManager.OpenXUIService", "spSession",
                                                           spSession, "vAppData", vAppData, "vsaServiceTypeURIs", vsaServiceTypeURIs, "pPBagParent", pPBagParent, "nWebServiceID"
                            , nWebServiceID, "nTimeoutSeconds", nTimeoutSeconds})));
                logger.Warn(e, msg);
                throw XPException.GetInstance(msg, e);
            }
        }
        #endregion

        #region XUIServiceManager.GetUserSettingAsString
        /// <summary>
        /// Accepts the lookup result only when its first row has exactly one entry, then takes the
        /// first entry of the second row. A null result, any other shape or a null or empty value
        /// returns "".
        /// </summary>
        public static string GetUserSettingAsString(string sSettingName
            , IPTSession session)
        {
            ;
            Object[][] results = session.GetSessionInfo().LookupPreference(sSettingName, 0);
            if (null != results && results[0].Length == 1)
            {
                string srh = (string)results[1][0];
                if (null != srh && 0 != srh.Length)
                {
                    return srh;
                }
            }
            return "";
        }
        #endregion

        #region XUIServiceManager.IsValidLocale
        /// <summary>
        /// Accepts two ASCII letters or the form letter-letter-dash-letter-letter. For example "en"
        /// and "en-us" pass, and so does "EN-US" because case is not checked, while "eng", "en_us"
        /// and "e1" fail.
        /// </summary>
        public static bool IsValidLocale(string strLocale)
        {
            if (null == strLocale)
            {
                return false;
            }
            int nLen = strLocale.Length;
            if (2 != nLen && 5 != nLen)
            {
                return false;
            }
            for (int ii = 0; ii < nLen; ii++)
            {
                char c = XPStringUtility.CharAt(strLocale, ii);
                if (2 == ii)
                {
                    if ('-' != c)
                    {
                        return false;
                    }
                }
                else
                {
                    if (!IsAlpha(c))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion

        #region XUIServiceManager.IsAlpha
        /// <summary>
        /// Only ASCII A–Z and a–z count, so accented letters and digits return false.
        /// </summary>
        public static bool IsAlpha(char c)
        {
            if ('A' <= c && c <= 'Z')
            {
                return true;
            }
            if ('a' <= c && c <= 'z')
            {
                return true;
            }
            return false;
        }
        #endregion
        /// <summary>
        /// The user preference that OpenXUIService reads for the locale.
        /// </summary>
        public const string LOCALE_SETTING_NAME = "strLocale";
        /// <summary>
        /// Used when the preference is missing or fails IsValidLocale; it passes IsValidLocale
        /// itself.
        /// </summary>
        public const string DEFAULT_LOCALE = "en-us";
        private static readonly OpenLogger logger = OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.XUI, typeof(XUIServiceManager));
        /// <summary>
        /// Set by Initialize and shared by every service this instance opens afterwards.
        /// </summary>
        private XPXslTransform m_tTransform;
    }
}
