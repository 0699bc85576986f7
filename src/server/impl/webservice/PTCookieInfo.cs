using System;
using com.dalrilia.server.impl.core;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.webservice
{
	
	/// <summary> This class encapsulates a cookie to be set on the http response 
	/// for a given WSRP producer, for consumer proxying
	/// 
	/// </summary>
	public class PTCookieInfo:PTBase, IPTCookieInfo
	{
		
		//***************************** Private Members *************************
		private System.String m_strCookieName;
		/// <summary>
		/// Holds the cookie's value; PutCookieInfo rejects a null value, but an empty string is
		/// accepted and kept as is.
		/// </summary>
		private System.String m_strCookieValue;
		private System.String m_strPath;
		private System.String m_strDomain;
		/// <summary>
		/// Stays null until PutCookieInfo is called, and callers may also pass null there, so
		/// readers of GetCookieExpirationDate must handle a null expiry.
		/// </summary>
		private com.dalrilia.openfoundation.util.XPDateTime m_dtExpires;
		private bool m_bSecureCookie;
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.WebService, typeof(PTCookieInfo));
		
		//*************************** Public Interface **************************
		public PTCookieInfo():base()
		{
			// Name, value, path and domain start as empty strings rather than null, so the getters
			// return empty strings for a cookie that was never filled in.
			m_strCookieName = "";
			m_strCookieValue = "";
			m_strPath = "";
			m_strDomain = "";
			m_dtExpires = null;
			m_bSecureCookie = false;
		}
		
		/// <summary> Puts the Cookie Info.
		/// 
		/// </summary>
		/// <param name="bstrCookieName">The cookie name.
		/// </param>
		/// <param name="bstrCookieValue">The cookie value.
		/// </param>
		/// <param name="dtExpires">expiry date.
		/// </param>
		/// <param name="bstrPath">The sub-path (path attribute in cookie header).
		/// </param>
		/// <param name="bstrDomain">The domain (domain attribute in cookie header).
		/// </param>
		/// <param name="bSecure">If true, the cookie will be secure (https only)
		/// </param>
		public virtual void PutCookieInfo(System.String bstrCookieName, System.String bstrCookieValue, com.dalrilia.openfoundation.util.XPDateTime dtExpires, System.String bstrPath, System.String bstrDomain, bool bSecure)
		{
			try
			{
				// Only the name and value are checked for null; path, domain and expiry are stored
				// as given and may be null.
				XPAssert.AssertArgumentNotNull("null cookie name passed in",bstrCookieName);
				XPAssert.AssertArgumentNotNull("null cookie value passed in",bstrCookieValue);
			
				// Fields are assigned only after both checks pass, so a rejected call leaves the
				// previous cookie unchanged.
				m_strCookieName = bstrCookieName;
				m_strCookieValue = bstrCookieValue;
				m_strPath = bstrPath;
				m_strDomain = bstrDomain;
				m_dtExpires = dtExpires;
				m_bSecureCookie = bSecure;
				return ;
			}
			catch (System.Exception error)
			{
				// The cookie value is left out of the error description, so it does not reach the
				// warning log or the thrown exception.
				System.String strMessage = Global.DescribeFuncForError(error, "PTCookieInfo.PutCookieInfo", "bstrCookieName", bstrCookieName, "dtExpires", dtExpires, "bstrPath", bstrPath, "bstrDomain", bstrDomain, "bSecure", (bool) bSecure);
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Gets the Cookie name for this particular cookie.
		/// 
		/// </summary>
		/// <returns> The name of the cookie
		/// </returns>
		public virtual System.String GetCookieName()
		{
			try
			{
				return m_strCookieName;
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTCookieInfo.GetCookieName");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Gets the Cookie Value for this particular cookie.
		/// 
		/// </summary>
		/// <returns> The Value of the Cookie
		/// </returns>
		public virtual System.String GetCookieValue()
		{
			try
			{
				return m_strCookieValue;
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTCookieInfo.GetCookieValue");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Returns the expiration Date of the cookie.
		/// 
		/// </summary>
		/// <returns> The Expiration date of the cookie
		/// </returns>
		public virtual com.dalrilia.openfoundation.util.XPDateTime GetCookieExpirationDate()
		{
			try
			{
				return m_dtExpires;
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTCookieInfo.GetCookieExpirationDate");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Gets the cookie path (specifies sub-paths for cookies.)
		/// 
		/// </summary>
		/// <returns> The cookie path for this cookie
		/// </returns>
		public virtual System.String GetCookiePath()
		{
			try
			{
				return m_strPath;
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTCookieInfo.GetCookiePath");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Gets the cookie domain (specifies domain attribute that  determines allowed hosts for cookies).
		/// 
		/// </summary>
		/// <returns> The cookie domain
		/// </returns>
		public virtual System.String GetCookieDomain()
		{
			try
			{
				return m_strDomain;
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTCookieInfo.GetCookieDomain");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
		
		/// <summary> Determines if this cookie is to be sent over SSL or via HTTP
		/// 
		/// </summary>
		/// <returns> True if the cookie is secure.
		/// </returns>
		public virtual bool IsSecureCookie()
		{
			try
			{
				return m_bSecureCookie;
			}
			catch (System.Exception error)
			{
				System.String strMessage = Global.DescribeFuncForError(error, "PTCookieInfo.IsSecureCookie");
				logger.Warn(error, strMessage);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(strMessage, error);
			}
		}
	}
}
