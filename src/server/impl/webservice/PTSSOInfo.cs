using System;
using com.dalrilia.server;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.core;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.server.impl.webservice
{
	/// <summary>
	/// A container for holding information to facilitate SSO with a 3rd party web application.
	/// </summary>
	public class PTSSOInfo : PTBase, IPTSSOInfo
	{
		//logger for this class
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.WebService, typeof(PTSSOInfo));

		/// <summary>
		/// Both basic-auth fields are never null after construction: the constructor sets them to
		/// "" and the setters map null or empty input to "".
		/// </summary>
		private string		m_strBasicAuthName;			//if basic authentication is being used for the SSO, this would contain the user name
		private string		m_strBasicAuthPassword;		//if basic authentication is being used for the SSO, this would contain the password
		/// <summary>
		/// Cookie entries are only appended, never removed or replaced, so indexes handed out by
		/// GetCookieOfIndex stay valid for the life of the object.
		/// </summary>
		private XPArrayList	m_arCookieInfos;			//if SSO through cookie is being used, this would contain the cookie information
		/// <summary>
		/// Header strings are appended in call order, and duplicates are kept as separate entries.
		/// </summary>
		private XPArrayList m_strArrSSOSecureHeaders;	//if SSO is through HTTP header(s), this would contain the one or more header strings

		//constructor, it initializes a list for holding cookie infos
		public PTSSOInfo()
		{
			m_strBasicAuthName = "";
			m_strBasicAuthPassword = "";
			m_arCookieInfos = new XPArrayList();

			m_strArrSSOSecureHeaders = new XPArrayList();
		}

		//get the user name if basic authentication SSO is being used
		public virtual string GetBasicAuthName()
		{
			try
			{
				return m_strBasicAuthName;
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTSSOInfo.GetBasicAuthName"
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//set the user name if basic authentication SSO is being used
		public virtual void SetBasicAuthName(string authName)
		{
			try
			{
				// Null and empty input both collapse to "", so a caller cannot tell whether a name
				// was ever set.
				if ( authName == null || authName.Length <= 0 )
				{
					m_strBasicAuthName = "";
				}
				else
				{
					m_strBasicAuthName = authName;
				}
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTSSOInfo.SetBasicAuthName",
					"authName", authName
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//get the password if basic authentication SSO is being used
		public virtual string GetBasicAuthPassword()
		{
			try
			{
				return m_strBasicAuthPassword;
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTSSOInfo.GetBasicAuthPassword"
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//set the password if basic authentication SSO is being used
		public virtual void SetBasicAuthPassword(string authPasswd)
		{
			try
			{
				// Same normalisation as the name: null or empty becomes "", so callers only need
				// to test the length.
				if ( authPasswd == null || authPasswd.Length <= 0 )
				{
					m_strBasicAuthPassword = "";
				}
				else
				{
					m_strBasicAuthPassword = authPasswd;
				}
			}
			catch (System.Exception e)
			{
				// Only the function name is passed to the error description; leaving out the
				// argument keeps the password out of the log.
				string strMessage = Global.DescribeFuncForError(e,
					"PTSSOInfo.SetBasicAuthPassword"
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//get the number of cookies contained by this object
		public virtual int GetTotalNumCookies()
		{
			try
			{
				return m_arCookieInfos.GetSize();
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTSSOInfo.GetTotalNumCookies"
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//get the i-th cookie info, index is 0 based
		public virtual IPTCookieInfo GetCookieOfIndex(int lIndex)
		{
			try
			{
				// Valid indexes run from 0 to GetTotalNumCookies() - 1. With 3 cookies, an index
				// of 3 or -1 fails the assert.
				if ( lIndex < 0 || lIndex >= m_arCookieInfos.GetSize() )
					XPAssert.AssertArgumentOutOfRange("cookie index is out of range",0,m_arCookieInfos.GetSize(),lIndex);

				return (IPTCookieInfo)m_arCookieInfos.GetElement(lIndex);
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTSSOInfo.GetCookieOfIndex",
					"lIndex", lIndex
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//add cookie information to the cookie list
		public virtual void AddSecureSessionCookie(
			string bstrCookieName,
			string bstrCookieValue,
			XPDateTime dtExpires,
			string bstrPath,
			string bstrDomain,
			bool bSecure)
		{
			try
			{
				// Name and value must not be null. Expiry, path and domain are passed through
				// unchecked to PutCookieInfo.
				XPAssert.AssertArgumentNotNull("null cookie name passed in",bstrCookieName);
				XPAssert.AssertArgumentNotNull("null cookie value passed in",bstrCookieValue);

				PTCookieInfo cookieInfo;

				cookieInfo = new PTCookieInfo();
				cookieInfo.PutCookieInfo(bstrCookieName,bstrCookieValue,dtExpires,bstrPath,bstrDomain,bSecure);

				// The cookie is appended only if the earlier steps did not throw, so a failed call
				// adds nothing to the list.
				m_arCookieInfos.Add(cookieInfo);
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTSSOInfo.AddSecureSessionCookie",
					"bstrCookieName", bstrCookieName,
					"bstrCookieValue", "(hidden)",
					"dtExpires", dtExpires,
					"bstrPath", bstrPath,
					"bstrDomain", bstrDomain,
					"bSecure", bSecure
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		/// <summary>
		/// Returns the headers to be used for SSO.
		/// </summary>
		/// <returns>All SSO headers.</returns>
		public virtual object[] GetSecureHeaders()
		{
			try
			{
				// Callers get an array built from the list, not the live list, so they can only
				// add headers through AddOneSecureHeader.
				return m_strArrSSOSecureHeaders.ToArray();
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTSSOInfo.GetSecureHeaders"
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}

		//add a secure header string to the header list
		public virtual void AddOneSecureHeader(string bstrSecureHeader)
		{
			try
			{
				XPAssert.AssertArgumentNotNull("null secure header string passed in",bstrSecureHeader);

				m_strArrSSOSecureHeaders.Add(bstrSecureHeader);
			}
			catch (System.Exception e)
			{
				string strMessage = Global.DescribeFuncForError(e,
					"PTSSOInfo.AddOneSecureHeader",
					"bstrSecureHeader", "(hidden)"
					);
				logger.Warn(e,strMessage);
				throw XPException.GetInstance(strMessage,e);
			}
		}
	}
}
