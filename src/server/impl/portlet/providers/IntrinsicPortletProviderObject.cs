/*
 * Acts as the gadget provider for intrinsic gadgets and turns one gadget's configuration into the
 * content entries the portal renders. Initialize must run exactly once before GetHTMLText. Under a
 * lock, it loads the gadget class ID from the web-service property bag and stores the portlet UUID
 * from the cache site. GetHTMLText and GetCollapsedOrErrorContent return two parallel rows: row 0
 * holds a numeric code and row 1 the matching value. The values are the class ID and a script that
 * builds a client-side PTPortlet object. Most public methods catch any exception, log a warning
 * with the traced arguments, and rethrow it wrapped in an XPException.
 */
using System;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.util;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.portlet.providers
{
    public class IntrinsicPortletProviderObject : PTBase,IPTAsyncGadgetProvider
    {
        /// <summary>
        /// Returned unchanged by both GetGadgetProviderCLSID and GetImageUUID.
        /// </summary>
        public const string STR_CLSID = "{6BD5EA2D-544C-464B-8F08-33136FCAFD6E}";
        public const string PT_PROPBAG_I_GADGET_CLASSID = "PTC_I_GADGET_CLASSID";

        public const string IDS_INTRINSIC_PROVIDER_DESC = "The Intrinsic Gadget Provider can be used to create one of the Dalrilia intrinsic gadgets.";
        public const string IDS_INTRINSIC_PROVIDER_NAME = "Intrinsic Gadget Provider";

        /// <summary>
        /// SpecificGadgetDescription fills {0} with the class ID loaded from the property bag it is
        /// given.
        /// </summary>
        public const string IDS_GADGETDESC_CLASSID = "This gadget is an intrinsic gadget and has class identifier: {0}";

        // placeholders: {0} object id {1} object id {2} portlet uuid {3} portlet name {4} content id {5} collapsed
        private const string c_strPTPortletConstructor = "<script type=\"text/javascript\" >\r\n" +
            "pt_{0} = new PTPortlet('{1}', '{2}', '{3}', '{4}', null, null, null, null, '{5}', null);" +
            "</script>\r\n";

        /// <summary>
        /// Joined with the object ID to fill placeholder {4}; object ID 42 gives
        /// "pt-portlet-content-42".
        /// </summary>
        private const string c_strPortletContentIDPrefix = "pt-portlet-content-";

        /// <summary>
        /// Written as JavaScript boolean text into placeholder {5}, so the value stays a quoted
        /// string rather than a bare boolean.
        /// </summary>
        private const string STR_TRUE = "true";
        private const string STR_FALSE = "false";

        /// <summary>
        /// Created on the first Initialize and loaded from the web-service bag; GetHTMLText reads
        /// its m_strGadgetClassID, so it is null until initialization.
        /// </summary>
        private IntrinsicGadgetProviderConfig m_gpcConfigInfo = null;
        	
	    /// <summary>
	    /// Fills placeholder {2} of the script in both GetHTMLText and GetCollapsedOrErrorContent.
	    /// </summary>
	    private string m_strPortletUUID = null; //from call to initialize, copied from cache site

	    /// <summary>
	    /// Set only at the end of a successful Initialize, inside the lock; it makes a second
	    /// Initialize fail and lets GetHTMLText run.
	    /// </summary>
	    private bool m_bInitialized = false;

        /// <summary>
        /// Every catch block writes its diagnostic string here before rethrowing.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.AuthProvider, typeof(IntrinsicPortletProviderObject));

        public IntrinsicPortletProviderObject()
        {
        }



        /// <summary>
        /// Returns 0 and touches none of its arguments, so any call succeeds.
        /// </summary>
        public virtual int BeginProcessing(int lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, object vAppDataStateObject, IPTUserInterface pUserInterface )
        {
            try
            {
                return 0;
            }
            catch (Exception e)
            {
                string __diagnosticstring;
                __diagnosticstring = Global.DescribeFuncForError(e, "IntrinsicPortletProviderObject.BeginProcessing", "lMode", lMode, "pUserSession", pUserSession, "pGadgetInfo", pGadgetInfo, "pStates", pStates, "pAdminSettings", "[NOT TRACED]", "vAppDataStateObject", vAppDataStateObject, "pUserInterface", pUserInterface);
                logger.Warn(e, __diagnosticstring);
                throw XPException.GetInstance(__diagnosticstring, e);
            }
        }

        /// <summary>
        /// Same as the overload without nStateMode: returns 0 and ignores every argument.
        /// </summary>
        public virtual int BeginProcessing(int lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, object vAppDataStateObject, IPTUserInterface pUserInterface, int nStateMode )
        {
            try
            {
                // This operation is legal, but we don't do anything with it. 
                // Nothing is cached, so there's no state to invalidate.
                return 0;
            }
            catch (System.Exception err)
            {
                string strDiagInfo;
                strDiagInfo = Global.DescribeFuncForError(err, "IntrinsicPortletProviderObject.BeginProcessing", "lMode", lMode, "pUserSession", pUserSession, "pGadgetInfo", pGadgetInfo, "pStates", pStates, "pAdminSettings", "[NOT TRACED]", "vAppDataStateObject", vAppDataStateObject, "pUserInterface", pUserInterface);

                logger.Warn(err, strDiagInfo);

                throw XPException.GetInstance(strDiagInfo, err);
            }
        }

        /// <summary>
        /// Maps capability 1 to 3 and capability 2 to 1. Any other value throws with
        /// PT_E_INVALIDARG. That exception is caught by the catch below, logged, and rethrown
        /// inside an XPException; for example, 5 yields a message ending in ": 5".
        /// </summary>
        public virtual int GetCapabilitiesAsInt(int lGadgetCapability)
        {
            try
            {
                switch (lGadgetCapability)
                {
                    case 1:
                        return 3;
                    case 2:
                        return 1;
                    default:
                        {
                            throw ThrowException(Global.ReplaceTokens("Error in IntrinsicPortletProviderObject::GetCapabilitiesAsInt: The Intrinsic Gadget Provider received a request for an unsupported gadget capability: {0}", lGadgetCapability), PT_RESULTCODES.PT_E_INVALIDARG);
                        }
                }
            }
            catch (Exception e)
            {
                string __diagnosticstring;
                __diagnosticstring = Global.DescribeFuncForError(e, "IntrinsicPortletProviderObject.GetCapabilitiesAsInt", "lGadgetCapability", lGadgetCapability);
                logger.Warn(e, __diagnosticstring);
                throw XPException.GetInstance(__diagnosticstring, e);
            }
        }

        /// <summary>
        /// Returns the same values as GetCapabilitiesAsInt, boxed as object, and fails the same way
        /// on other capabilities.
        /// </summary>
        public virtual object GetCapabilitiesAsObject(int lGadgetCapability)
        {
            try
            {
                switch (lGadgetCapability)
                {
                    case 1:
                        int nResult1 = 3;
                        return nResult1;
                    case 2:
                        int nResult2 = 1;
                        return nResult2;
                    default:
                        {
                            throw ThrowException(Global.ReplaceTokens("Error in IntrinsicPortletProviderObject::GetCapabilitiesAsObject: The Intrinsic Gadget Provider received a request for an unsupported gadget capability: {0}", lGadgetCapability), PT_RESULTCODES.PT_E_INVALIDARG);
                        }
                }
            }
            catch (Exception e)
            {
                string __diagnosticstring;
                __diagnosticstring = Global.DescribeFuncForError(e, "IntrinsicPortletProviderObject.GetCapabilitiesAsObject", "lGadgetCapability", lGadgetCapability);
                logger.Warn(e, __diagnosticstring);
                throw XPException.GetInstance(__diagnosticstring, e);
            }
        }

        public virtual string GetDescription()
        {
            try
            {
                return IDS_INTRINSIC_PROVIDER_DESC;
            }
            catch (Exception e)
            {
                string __diagnosticstring;
                __diagnosticstring = Global.DescribeFuncForError(e, "IntrinsicPortletProviderObject.GetDescription");
                logger.Warn(e, __diagnosticstring);
                throw XPException.GetInstance(__diagnosticstring, e);
            }
        }

        /// <summary>
        /// Returns null, so the provider names no gadget browser class.
        /// </summary>
        public virtual string GetGadgetBrowserCLSID()
        {
            try
            {
                return null;
            }
            catch (Exception e)
            {
                string __diagnosticstring;
                __diagnosticstring = Global.DescribeFuncForError(e, "IntrinsicPortletProviderObject.GetGadgetBrowserCLSID");
                logger.Warn(e, __diagnosticstring);
                throw XPException.GetInstance(__diagnosticstring, e);
            }
        }

        public virtual string GetGadgetProviderCLSID()
        {
            try
            {
                return IntrinsicPortletProviderObject.STR_CLSID;
            }
            catch (Exception e)
            {
                string __diagnosticstring;
                __diagnosticstring = Global.DescribeFuncForError(e, "IntrinsicPortletProviderObject.GetGadgetProviderCLSID");
                logger.Warn(e, __diagnosticstring);
                throw XPException.GetInstance(__diagnosticstring, e);
            }
        }
    	
		/// <summary>
		/// Delegates with state mode 3; the other overload ignores nStateMode, so the value does
		/// not change the output.
		/// </summary>
		public virtual object[][] GetHTMLText(int lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, object pAppDataState, IPTUserInterface pUserInterface )
        {
            return GetHTMLText(lMode, pUserSession, pGadgetInfo, pStates, pAdminSettings, pAppDataState, pUserInterface, 3);
        }

        public virtual object[][] GetHTMLText(int lMode, IPTSession pUserSession, IPTGadgetInfo pGadgetInfo, IPTStates pStates, IPTAdminSettings pAdminSettings, object pAppDataState, IPTUserInterface pUserInterface, int nStateMode)
        {
            try
            {
                // Checks session, gadget info and states before the initialization and mode
                // checks.
                OpenCode.Assert(null != pUserSession);
                OpenCode.Assert(null != pGadgetInfo);
                OpenCode.Assert(null != pStates);
                // Without Initialize, both m_gpcConfigInfo and m_strPortletUUID are still null.
                if (!m_bInitialized)
                {
                    throw ThrowException("Error in CIntrinsicGadgetProvider::raw_GetHTMLText: The Intrinsic Gadget was used before it was initialized.", PT_RESULTCODES.PT_E_FAIL);
                }

                // at the moment, GetHTMLText doesn't really do anything 508-specific, but we are anticipating this change as we
                // need this information a lot earlier, in consumer.
                if (lMode < 0 || lMode > 4)
                {
                    // Only modes 0 through 4 are accepted; the mode itself does not change the
                    // output.
                    throw ThrowException("Error in CIntrinsicGadgetProvider::raw_GetHTMLText: Gadget mode is out of range.",
                        PT_RESULTCODES.PT_E_FAIL);
                }

                // One entry for the class ID, plus one for the script unless 508 mode is on; 508
                // mode gives length 1, otherwise 2.
                int nLength = 1;
                // pAppDataState must be an IPTState; if it is another type, the cast throws, and
                // the catch below logs and wraps it.
                AppDataState pAppDataSt = new AppDataState((IPTState)pAppDataState);
                bool bl508Mode = pAppDataSt.GetIs508Mode();
                if (!bl508Mode)
                    nLength++;

                // Both rows share one length, so res[0][i] is the code for value res[1][i].
                object[][] res = new object[2][];
                for (int i = 0; i < 2; i++)
                    res[i] = new object[nLength];

                // Code 3 is paired with the class ID in row 1.
                res[0][0] = 3;
                res[1][0] = m_gpcConfigInfo.m_strGadgetClassID; // what's the class ID

                if (!bl508Mode)
                {
                    // Code 1 is paired with the script, always built in expanded form here.
                    res[0][1] = 1;
                    res[1][1] = GetPTPortletConstructor(pGadgetInfo, m_strPortletUUID, false);
                }
                return res;
            }
            catch (Exception e)
            {
                // pAdminSettings is logged only as the literal "[NOT TRACED]", never by value.
                string strDiagInfo;
                strDiagInfo = Global.DescribeFuncForError(e, "IntrinsicPortletProviderObject.GetHTMLText",
                    "lMode", lMode, "pUserSession", pUserSession, "pGadgetInfo", pGadgetInfo,
                    "pStates", pStates, "pAdminSettings", "[NOT TRACED]", "pAppDataState", pAppDataState,
                    "pUserInterface", pUserInterface);

                logger.Warn(e, strDiagInfo);

                throw XPException.GetInstance(strDiagInfo, e);
            }
        }

        /// <summary>
        /// Builds one column: code 1 with the script, marked collapsed when bCollapsed is true. It
        /// does not check m_bInitialized and catches nothing, so errors from the gadget info reach
        /// the caller unwrapped.
        /// </summary>
        public virtual object[][] GetCollapsedOrErrorContent(object spAppGatewayInfo, IPTGadgetInfo spGadgetInfo, bool bCollapsed)
        {
            object[][] res = new object[2][];
            for (int i = 0; i < 2; i++)
                res[i] = new object[1];

            res[0][0] = 1;
            res[1][0] = GetPTPortletConstructor(spGadgetInfo, m_strPortletUUID, bCollapsed);
            return res;
        }

        /// <summary>
        /// Returns the provider CLSID, so the image UUID equals GetGadgetProviderCLSID.
        /// </summary>
        public virtual string GetImageUUID()
        {
            try
            {
                return STR_CLSID;
            }
            catch (Exception e)
            {
                string __diagnosticstring;
                __diagnosticstring = Global.DescribeFuncForError(e, "IntrinsicPortletProviderObject.GetImageUUID");
                logger.Warn(e, __diagnosticstring);
                throw XPException.GetInstance(__diagnosticstring, e);
            }
        }

        public virtual string GetName()
        {
            try
            {
                return IDS_INTRINSIC_PROVIDER_NAME;
            }
            catch (Exception e)
            {
                string __diagnosticstring;
                __diagnosticstring = Global.DescribeFuncForError(e, "IntrinsicPortletProviderObject.GetName");
                logger.Warn(e, __diagnosticstring);
                throw XPException.GetInstance(__diagnosticstring, e);
            }
        }
        /// <summary>
        /// Only pCacheSite and pbagWebServiceConfigurationInfo are checked for null. The flag is
        /// set last, so if Load or GetGadgetUUID throws, the object stays uninitialized and
        /// Initialize can be called again. Exceptions here are not wrapped.
        /// </summary>
        public virtual void Initialize(IPTGadgetCacheSite pCacheSite, IXPPropertyBag pbagConfigurationInfo, IXPPropertyBag pbagWebServiceConfigurationInfo, IPTGadgetContentServer pGCServer)
        {
            XPAssert.AssertArgumentNotNull("pCacheSite is null", pCacheSite);
            XPAssert.AssertArgumentNotNull("pbagWebServiceConfigurationInfo is null", pbagWebServiceConfigurationInfo);

            lock (GetSynchronizeLock())
            {
                if (m_bInitialized)
                {
                    throw ThrowException("Error in CIntrinsicGadgetProvider::raw_Initialize: already initialized!", PT_RESULTCODES.PT_E_FAIL);
                }

                if (m_gpcConfigInfo == null)
                {
                    m_gpcConfigInfo = new IntrinsicGadgetProviderConfig();
                }
                m_gpcConfigInfo.Load(pbagWebServiceConfigurationInfo);

                // store the new portlet uuid
                m_strPortletUUID = pCacheSite.GetGadgetUUID();

                m_bInitialized = true;
            }
        }

        /// <summary>
        /// Loads a fresh config from arg0 and leaves instance state alone, so it works without
        /// Initialize.
        /// </summary>
        public virtual string SpecificGadgetDescription(IXPPropertyBag arg0)
        {
            try
            {
                IntrinsicGadgetProviderConfig pcfg = new IntrinsicGadgetProviderConfig();

                pcfg.Load(arg0);

                string oResult = XPResourceManager.FormatMessage(IDS_GADGETDESC_CLASSID, pcfg.m_strGadgetClassID);
                return oResult;
            }
            catch (System.Exception err)
            {
                string strDiagInfo;
                strDiagInfo = Global.DescribeFuncForError(err, "IntrinsicPortletProviderObject.SpecificGadgetDescription", "arg0", arg0);

                logger.Warn(err, strDiagInfo);

                throw XPException.GetInstance(strDiagInfo, err);
            }
        }
		
		private static string GetPTPortletConstructor(IPTGadgetInfo spGadgetInfo, string strPortletUUID, bool bCollapsed)
        {
            int nObjectId = spGadgetInfo.GetObjectID();
            string strObjectId = XPConvert.ToString(nObjectId);
            string strPortletName = spGadgetInfo.GetLocalizedPortletName();

            string[] strObjs = {strObjectId, strObjectId, strPortletUUID,
                                    PortletProviderConstants.escapeJS(strPortletName),
                                    c_strPortletContentIDPrefix + strObjectId,
                                    (bCollapsed ? STR_TRUE : STR_FALSE)};

            // The cast passes the six strings as the argument list for placeholders {0} to {5}.
            return XPFormat.Format(c_strPTPortletConstructor, (object[])strObjs);
        }


    }
}
