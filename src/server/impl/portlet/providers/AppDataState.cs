/*
 * Gives typed read access to the values of a portlet request held in an IPTState. Required keys go
 * through GetRequiredValue, which throws with the missing key's name. Optional strings are read
 * directly with GetAsString. A few optional numbers and flags fall back to fixed defaults when
 * their key is absent. The constructor rejects a null state, so each accessor can use it without
 * checking.
 */
namespace com.dalrilia.server.impl.portlet.providers
{
    using com.dalrilia.server.impl.core;
    using com.dalrilia.openfoundation.util;

    public class AppDataState
    {
        private IPTState m_spState;

        /// <summary>
        /// A null state is rejected with the same error code that GetRequiredValue uses for a
        /// missing key.
        /// </summary>
        public AppDataState(IPTState spState)
        {
            if (null == spState)
            {
                PTBase.ThrowExceptionStatic("AppDataState: the AppDataObject is null", -2147024809);
            }
            m_spState = spState;
        }

        public virtual bool GetCanSetPersonal()
        {
            // The key is required, so a missing value throws before XPConvert.ToBoolean runs.
            return XPConvert.ToBoolean(GetRequiredValue("CAN_SET_PERSONAL"));
        }

        public virtual int GetPageTimeout()
        {
            // A missing key gives null, which keeps the default of 3600000. Any other value goes
            // through XPConvert.ToInteger.
            object vtValue = m_spState.GetAsObject("PORTLET_TIMEOUT");
            int lngTime = 3600000;
            if (null != vtValue)
            {
                lngTime = XPConvert.ToInteger(vtValue);
            }
            return lngTime;
        }

        public virtual string GetHeaders()
        {
            return XPConvert.ToString(GetRequiredValue("HEADERS"));
        }

        public virtual string GetStyleSheetURI()
        {
            return XPConvert.ToString(GetRequiredValue("STYLESHEET_URI"));
        }

        public virtual string GetLegacyStyleSheetURI()
        {
            return XPConvert.ToString(GetRequiredValue("LEGACY_STYLESHEET_URI"));
        }

        public virtual string GetHostPageURI()
        {
            return XPConvert.ToString(GetRequiredValue("HOST_PAGE_URI"));
        }

        public virtual string GetGatewayVersion()
        {
            return XPConvert.ToString(GetRequiredValue("GATEWAY_VERSION"));
        }

        public virtual string GetGatewayURI()
        {
            return XPConvert.ToString(GetRequiredValue("GATEWAY_URI"));
        }

        public virtual string GetSecureGatewayURI()
        {
            return XPConvert.ToString(GetRequiredValue("SECURE_GATEWAY_URI"));
        }

        public virtual string GetRefreshURI()
        {
            return XPConvert.ToString(GetRequiredValue("REFRESH_URL"));
        }

        public virtual string GetFriendlyGatewayURI()
        {
            // This key is optional and is not checked, so the result is whatever GetAsString
            // returns for an absent key.
            return m_spState.GetAsString("FRIENDLY_GATEWAY_URI");
        }

        public virtual string GetFriendlySecureGatewayURI()
        {
            return m_spState.GetAsString("SECURE_FRIENDLY_GATEWAY_URI");
        }

        public virtual string GetFriendlyGetRefreshURI()
        {
            return m_spState.GetAsString("FRIENDLYREFRESH_URL");
        }

        public virtual string GetReturnURI()
        {
            return XPConvert.ToString(GetRequiredValue("RETURN_URI"));
        }

        public virtual string GetTimeZone()
        {
            return XPConvert.ToString(GetRequiredValue("TIMEZONE"));
        }

        public virtual string GetImageServerURI()
        {
            return XPConvert.ToString(GetRequiredValue("IMAGESERVER_URI"));
        }

        public virtual string GetCharset()
        {
            return XPConvert.ToString(GetRequiredValue("CHARSET"));
        }

        public virtual string GetViaServerName()
        {
            return m_spState.GetAsString("VIA_SERVER_NAME");
        }

        public virtual string GetLocaleID()
        {
            return XPConvert.ToString(GetRequiredValue("LOCALE_ID"));
        }

        public virtual string GetHttpMethod()
        {
            return m_spState.GetAsString("HTTP_METHOD");
        }

        public virtual byte[] GetBinaryBody()
        {
            // The value is cast directly, so a stored value of another type throws
            // InvalidCastException. An absent key returns null.
            return (byte[])m_spState.GetAsObject("BINARY_BODY");
        }

        public virtual IPTSSOInfo GetSSOInfo()
        {
            return (IPTSSOInfo)m_spState.GetAsObject("DalriliaSSOInfo");
        }

        /// <summary>
        /// A null from GetAsObject counts as missing. For example, an absent CHARSET throws with
        /// the message "AppDataState: missing required value CHARSET".
        /// </summary>
        private object GetRequiredValue(string strItemName)
        {
            object vtValue = m_spState.GetAsObject(strItemName);
            if (null == vtValue)
            {
                PTBase.ThrowExceptionStatic("AppDataState: missing required value " + strItemName, -2147024809);
            }

            return vtValue;
        }

        public virtual int GetRefreshMode()
        {
            // When REFRESH_TYPE is absent the result is 0. Otherwise it is the value after integer
            // conversion.
            int iRefreshMode = 0;
            object refreshMode = m_spState.GetAsObject("REFRESH_TYPE");
            if (null != refreshMode)
            {
                iRefreshMode = XPConvert.ToInteger(refreshMode);
            }
            return iRefreshMode;
        }

        public virtual bool GetIs508Mode()
        {
            bool disable508Mode = false;
            object m_508Mode = m_spState.GetAsObject("508_MODE");
            if (null != m_508Mode)
            {
                // Only a converted value of exactly 1 gives true. An absent key, 0, 2 or any other
                // number all give false.
                int iStatus = XPConvert.ToInteger(m_508Mode);
                if (iStatus == 1)
                {
                    disable508Mode = true;
                }
            }
            return disable508Mode;
        }

        public virtual string GetFriendlyGatewayURLKeyword()
        {
            return m_spState.GetAsString("FRIENDLY_GATEWAY_KEYWORD");
        }

        public virtual int GetAllowExternalGatewayRedirects()
        {
            int	iAllowExternalGWRedirects = 1;		
				
            // This checks Exists and then calls GetAsInt, unlike the null tests above. An absent
            // key returns the default of 1.
            if (m_spState.Exists("ALLOW_EXT_GW_REDIRECTS")) 
            {
                iAllowExternalGWRedirects = m_spState.GetAsInt("ALLOW_EXT_GW_REDIRECTS");
            }
            return iAllowExternalGWRedirects;
        }
    }
}
