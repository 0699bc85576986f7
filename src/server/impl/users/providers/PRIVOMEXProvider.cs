/*
 * Acts as a profile provider that forwards each call to a remote SOAP service. Initialize opens
 * the configured web service, chooses the envelope encoding, resolves the sync URL and creates one
 * HTTP session that every later call reuses. It then sends the property list and the profile and
 * auth settings as name/value structs. Each later call builds a fresh envelope with the same
 * encoding and namespace, posts it to the sync URL with action namespace + "." + method, and reads
 * the result from the "return" parameter. Two flags carry the state: initialization gates every
 * call, and a successful AttachToUser gates the user-specific reads, so the order is Initialize,
 * AttachToUser, reads, then Shutdown, which clears both.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.soap;
using com.dalrilia.server.impl.webservice;

using System;

namespace com.dalrilia.server.impl.users.providers {

	/// <summary>
	/// Each instance holds its own web service, HTTP session, settings and flags, so the calls made
	/// on one instance share one remote conversation.
	/// </summary>
	public class PRIVOMEXProvider : PTBase, IProfileProvider {
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PRIVOMEXProvider));

		private const string PRIVOMEX_NAMESPACE = "urn:dalrilia-com:ProfileSourceProvider";
		private const string PRIVOMEX_NAMESPACE_SCHEMA = "http://www.dalrilia.com/xmlschemas/xui/";

		private const string PRIVOMEX_METHOD_INITIALIZE = "Initialize";
		private const string PRIVOMEX_METHODARG_PROPERTYLIST = "PropertyList";
		private const string PRIVOMEX_METHODARG_PROFILEINFO = "ProfileSourceInfo";
		private const string PRIVOMEX_METHODARG_AUTHINFO = "AuthSourceInfo";
		/// <summary>
		/// Actions join the namespace and the method name with a dot, for example
		/// "urn:dalrilia-com:ProfileSourceProvider.Initialize".
		/// </summary>
		private static readonly string PRIVOMEX_ACTION_INITIALIZE = PRIVOMEX_NAMESPACE + "." + PRIVOMEX_METHOD_INITIALIZE;

		private const string PRIVOMEX_METHOD_GETGLOBALSIGNATURE = "GetGlobalSignature";
		private static readonly string PRIVOMEX_ACTION_GETGLOBALSIGNATURE = PRIVOMEX_NAMESPACE + "." + PRIVOMEX_METHOD_GETGLOBALSIGNATURE;

		private const string PRIVOMEX_METHOD_ATTACHTOUSER = "AttachToUser";
		private const string PRIVOMEX_METHODARG_USERID = "UserID";
		private const string PRIVOMEX_METHODARG_LOGINNAME = "LoginName";
		private const string PRIVOMEX_METHODARG_UNIQUENAME = "UniqueName";
		private const string PRIVOMEX_METHODARG_LASTSIGNATURE = "LastSignature";
		private static readonly string PRIVOMEX_ACTION_ATTACHTOUSER = PRIVOMEX_NAMESPACE + "." + PRIVOMEX_METHOD_ATTACHTOUSER;

		private const string PRIVOMEX_METHOD_GETUSERSIGNATURE = "GetUserSignature";
		private static readonly string PRIVOMEX_ACTION_GETUSERSIGNATURE = PRIVOMEX_NAMESPACE + "." + PRIVOMEX_METHOD_GETUSERSIGNATURE;

		private const string PRIVOMEX_METHOD_GETUSERPROPERTIES = "GetUserProperties";
		private static readonly string PRIVOMEX_ACTION_GETUSERPROPERTIES = PRIVOMEX_NAMESPACE + "." + PRIVOMEX_METHOD_GETUSERPROPERTIES;

		private const string PRIVOMEX_METHOD_SHUTDOWN = "Shutdown";
		private static readonly string PRIVOMEX_ACTION_SHUTDOWN = PRIVOMEX_NAMESPACE + "." + PRIVOMEX_METHOD_SHUTDOWN;

		/// <summary>
		/// Every response is read from the parameter with this name; its type depends on the
		/// method: a string for the signatures, an integer for AttachToUser, and an array of
		/// structs for the properties.
		/// </summary>
		private const string PRIVOMEX_RETURN_ARG = "return";

		private const string PRIVOMEX_ACTION = "urn:dalrilia-com:";

		/// <summary>
		/// Created once in Initialize and passed to every Invoke, so all calls of one instance go
		/// through the same HTTP session.
		/// </summary>
		private IOKHttpSession m_pHttpSession = null;
		private PTWebService m_pWebService = null;

		/// <summary>
		/// Set only after the Initialize call to the service has returned, and cleared by Shutdown;
		/// every other public method throws while it is false.
		/// </summary>
		private bool m_bPRIVOMEXInitialized = false;
		/// <summary>
		/// True only after the service reported status 0 from AttachToUser; it is cleared at the
		/// start of every AttachToUser and by Shutdown.
		/// </summary>
		private bool m_bPRIVOMEXAttached = false;

		/// <summary>
		/// Chosen once in Initialize and passed to SetRPCEncoded on every envelope this instance
		/// builds.
		/// </summary>
		int m_nEncoding;
		/// <summary>
		/// Rows of [key, value] taken from the profile source bag and sent as NamedValue structs.
		/// </summary>
		string[][] m_aProviderSettings;
		/// <summary>
		/// Rows of the same shape taken from the auth source bag, or null when no auth bag was
		/// given; in that case the AuthSourceInfo argument is left out of the request.
		/// </summary>
		string[][] m_aAuthSettings;
		string m_sSyncURL;

		/// <summary>
		/// A second call only logs a warning and keeps the first configuration. After Shutdown the
		/// flag is false again, so a new call opens the service again.
		/// </summary>
		public virtual void Initialize(IPTSession pSession, Object[] vsaPropertyList, IXPPropertyBag pbagProfileSourceInfo, IXPPropertyBag pbagAuthSourceInfo, int nWebServiceID) {
			XPAssert.AssertArgumentNotNull("PRIVOMEXProvider was passed a null session", pSession);
			XPAssert.AssertArgumentNotNull("PRIVOMEXProvider was passed a null profile source info property bag", pbagProfileSourceInfo);

			//prevent Initialize from being called more than once
			if (m_bPRIVOMEXInitialized) logger.Warn("*** WARNING *** PRIVOMEXProvider::Initialize - Initialize is called more than once.");
			else {
				IPTSession tmp = (IPTSession)pSession;
				// The cast to the concrete PTWebService throws if Open returns another
				// implementation of the interface.
				m_pWebService = (PTWebService)((IPTWebService)tmp.GetWebServices().Open(nWebServiceID, false));
				IXPPropertyBag pbag = m_pWebService.GetProviderInfo();
				// A stored value of 0 selects encoding 3 and any other value selects 0; the number
				// is only passed on to SetRPCEncoded.
				if (0 == pbag.ReadAsInt("PTC_HTTPSOAP_ENCODED")) {
					m_nEncoding = 3;
				}
				else {
					m_nEncoding = 0;
				}
				m_sSyncURL = m_pWebService.GetAbsoluteURL("PTC_HTTPPWS_SYNCURL");
				m_pHttpSession = InternalSession.GetHttpService().CreateHttpSession();
				// Rows are sized from GetCount and filled in the order the enumerator yields keys.
				// Each value goes through XPConvert.ToString, so the service receives only
				// strings.
				m_aProviderSettings = new string[pbagProfileSourceInfo.GetCount()][];
				for (int z = 0; z < pbagProfileSourceInfo.GetCount(); z++) m_aProviderSettings[z] = new string[2];
				int i = 0;
				IXPEnumerator pEnum = pbagProfileSourceInfo.GetEnumerator();
				while (pEnum.MoveNext()) {
					string key = (string)pEnum.GetCurrent();
					string val = XPConvert.ToString(pbagProfileSourceInfo.ReadAsObject(key));
					m_aProviderSettings[i][0] = key;
					m_aProviderSettings[i][1] = val;
					i++;
				}

				// Unlike the profile bag, the auth bag is not asserted non-null, so leaving it out
				// is allowed.
				if (pbagAuthSourceInfo != null) {
					m_aAuthSettings = new string[pbagAuthSourceInfo.GetCount()][];
					for (int z = 0; z < pbagAuthSourceInfo.GetCount(); z++) m_aAuthSettings[z] = new string[2];
					i = 0;
					pEnum = pbagAuthSourceInfo.GetEnumerator();
					while (pEnum.MoveNext()) {
						string key = (string)pEnum.GetCurrent();
						string val = XPConvert.ToString(pbagAuthSourceInfo.ReadAsObject(key));
						m_aAuthSettings[i][0] = key;
						m_aAuthSettings[i][1] = val;
						i++;
					}
				}
				else m_aAuthSettings = null;
				ISOAPEnvelope pSOAPEnvelope = new SOAPEnvelope();
				pSOAPEnvelope.SetRPCEncoded(m_nEncoding);
				pSOAPEnvelope.SetNamespace(PRIVOMEX_NAMESPACE);
				pSOAPEnvelope.SetMethod(PRIVOMEX_METHOD_INITIALIZE);
				// The list must really be a string array; an array created as object[] fails this
				// cast with InvalidCastException even if it holds only strings.
				pSOAPEnvelope.WriteStringArrayParameter(PRIVOMEX_METHODARG_PROPERTYLIST, (string[])vsaPropertyList);
				pSOAPEnvelope.WriteArrayOfStruct(PRIVOMEX_METHODARG_PROFILEINFO, "NamedValue", PRIVOMEX_NAMESPACE_SCHEMA, WebServiceConstants.PT_SOAP_STRUCT_NAMEDVALUE, m_aProviderSettings);

				if (m_aAuthSettings != null)
					pSOAPEnvelope.WriteArrayOfStruct(PRIVOMEX_METHODARG_AUTHINFO, "NamedValue", PRIVOMEX_NAMESPACE_SCHEMA, WebServiceConstants.PT_SOAP_STRUCT_NAMEDVALUE, m_aAuthSettings);

				// The response to Initialize is not read. If Invoke throws, the flag stays false,
				// so Initialize can be called again.
				m_pWebService.Invoke(pSOAPEnvelope, m_sSyncURL, PRIVOMEX_ACTION_INITIALIZE, m_pHttpSession);
				m_bPRIVOMEXInitialized = true;
			}
		}

		/// <summary>
		/// Needs only initialization, not an attached user; the signature is whatever string the
		/// service returns.
		/// </summary>
		public virtual string GetGlobalSignature() {
			if (!m_bPRIVOMEXInitialized) throw ThrowException("PRIVOMEXProvider::GetGlobalSignature() - The Remote Profile Provider is not initialized yet or shutdown has been called, the provider must be initialized before GetGlobalSignature() can be called.", unchecked((int)0x80044003));
			String retVal = "";
			ISOAPEnvelope pSOAPEnvelope = new SOAPEnvelope();
			pSOAPEnvelope.SetRPCEncoded(m_nEncoding);
			pSOAPEnvelope.SetNamespace(PRIVOMEX_NAMESPACE);
			pSOAPEnvelope.SetMethod(PRIVOMEX_METHOD_GETGLOBALSIGNATURE);

			m_pWebService.Invoke(pSOAPEnvelope, m_sSyncURL, PRIVOMEX_ACTION_GETGLOBALSIGNATURE, m_pHttpSession);

			retVal = pSOAPEnvelope.ReadStringParameter(PRIVOMEX_RETURN_ARG);
			return retVal;
		}

		/// <summary>
		/// Sends the user's ID, both names and the signature the caller last stored, then maps the
		/// integer status in the response. Status 0 attaches and returns a success message, while
		/// 1, 2 and any other value throw, each with its own code and message. For example, status
		/// 7 throws with the default code and a message naming 7 and the unique name.
		/// </summary>
		public virtual string AttachToUser(int nUserID, string bstrLoginName, string bstrUniqueName, string bstrLastSignature) {
			if (!m_bPRIVOMEXInitialized) throw ThrowException("PRIVOMEXProvider::AttachToUser() - The Remote Profile Provider is not initialized yet or shutdown has been called, the provider must be initialized before AttachToUser() can be called.", unchecked((int)0x80044003));
			// Cleared before the call, so a failed or throwing attach leaves no earlier user
			// attached.
			m_bPRIVOMEXAttached = false;

			// Always overwritten by the response before it is used.
			int nReturn = 100;
			ISOAPEnvelope pSOAPEnvelope = new SOAPEnvelope();
			pSOAPEnvelope.SetRPCEncoded(m_nEncoding);
			pSOAPEnvelope.SetNamespace(PRIVOMEX_NAMESPACE);
			pSOAPEnvelope.SetMethod(PRIVOMEX_METHOD_ATTACHTOUSER);
			pSOAPEnvelope.WriteIntegerParameter(PRIVOMEX_METHODARG_USERID, nUserID);
			pSOAPEnvelope.WriteStringParameter(PRIVOMEX_METHODARG_LOGINNAME, bstrLoginName);
			pSOAPEnvelope.WriteStringParameter(PRIVOMEX_METHODARG_UNIQUENAME, bstrUniqueName);
			pSOAPEnvelope.WriteStringParameter(PRIVOMEX_METHODARG_LASTSIGNATURE, bstrLastSignature);

			m_pWebService.Invoke(pSOAPEnvelope, m_sSyncURL, PRIVOMEX_ACTION_ATTACHTOUSER, m_pHttpSession);

			nReturn = pSOAPEnvelope.ReadIntegerParameter(PRIVOMEX_RETURN_ARG);

			String sReturn;
			int nExceptionReason = unchecked((int)0x00000000);
			switch (nReturn) {
				case 0:		//PRIVOMEX_LOADSTATUS_SUCCESS
				{
					m_bPRIVOMEXAttached = true;
					sReturn = Global.ReplaceTokens("PRIVOMEXProvider::AttachToUser, SOAP PRIVOMEX successfully attached to the user with unique name '{0}'.", bstrUniqueName);
					break;
				}
				case 1:		//PRIVOMEX_LOADSTATUS_NOUSERFOUND
				{
					nExceptionReason = unchecked((int)0x80044503);
					sReturn = Global.ReplaceTokens("PRIVOMEXProvider::AttachToUser, SOAP PRIVOMEX could not find the user with unique name '{0}'", bstrUniqueName);
					break;
				}
				case 2:		//PRIVOMEX_LOADSTATUS_ATTACHFAILED
				{
					nExceptionReason = unchecked((int)0x80044504);
					sReturn = Global.ReplaceTokens("PRIVOMEXProvider::AttachToUser, SOAP PRIVOMEX was unable to attach to the user with unique name '{0}'", bstrUniqueName);
					break;
				}
				default:
				{
					nExceptionReason = unchecked((int)0x80004005);
					sReturn = Global.ReplaceTokens("PRIVOMEXProvider::AttachToUser, SOAP PRIVOMEX returned a unknown status code: {0}, process user with unique name '{1}'", nReturn, bstrUniqueName);
					break;
				}
			}
			// A message is built for every status, but it is returned only on success; otherwise
			// it becomes the exception text.
			if (!m_bPRIVOMEXAttached)
				throw ThrowException(sReturn, nExceptionReason);
			return sReturn;
		}

		public virtual string GetUserSignature() {
			if (!m_bPRIVOMEXInitialized) throw ThrowException("PRIVOMEXProvider::GetUserSignature() - The Remote Profile Provider is not initialized yet or shutdown has been called, the provider must be initialized before GetUserSignature() can be called.", unchecked((int)0x80044003));
			// This reports the same code as the not-initialized case, so callers can tell the two
			// apart only by the message.
			if (!m_bPRIVOMEXAttached) throw ThrowException("PRIVOMEXProvider::GetUserSignature() - The Remote Profile Provider is not attached to a user currently.  You must call AttachToUser() before GetUserSignature().", unchecked((int)0x80044003));
			String retVal = "";
			ISOAPEnvelope pSOAPEnvelope = new SOAPEnvelope();
			pSOAPEnvelope.SetRPCEncoded(m_nEncoding);
			pSOAPEnvelope.SetNamespace(PRIVOMEX_NAMESPACE);
			pSOAPEnvelope.SetMethod(PRIVOMEX_METHOD_GETUSERSIGNATURE);

			m_pWebService.Invoke(pSOAPEnvelope, m_sSyncURL, PRIVOMEX_ACTION_GETUSERSIGNATURE, m_pHttpSession);

			retVal = pSOAPEnvelope.ReadStringParameter(PRIVOMEX_RETURN_ARG);
			return retVal;
		}
		/// <summary>
		/// The service returns one NamedValue struct per property, and Invert2DArray turns these
		/// rows into two rows: names, then values.
		/// </summary>
		public virtual Object[][] GetUserProperties() {
			if (!m_bPRIVOMEXInitialized) throw ThrowException("PRIVOMEXProvider::GetUserProperties() - The Remote Profile Provider is not initialized yet or shutdown has been called, the provider must be initialized before GetUserProperties() can be called.", unchecked((int)0x80044003));
			if (!m_bPRIVOMEXAttached) throw ThrowException("PRIVOMEXProvider::GetUserProperties() - The Remote Profile Provider is not attached to a user currently.  You must call AttachToUser() before GetUserProperties().", unchecked((int)0x80044003));
			Object[][] retVal;
			ISOAPEnvelope pSOAPEnvelope = new SOAPEnvelope();
			pSOAPEnvelope.SetRPCEncoded(m_nEncoding);
			pSOAPEnvelope.SetNamespace(PRIVOMEX_NAMESPACE);
			pSOAPEnvelope.SetMethod(PRIVOMEX_METHOD_GETUSERPROPERTIES);

			m_pWebService.Invoke(pSOAPEnvelope, m_sSyncURL, PRIVOMEX_ACTION_GETUSERPROPERTIES, m_pHttpSession);
			Object[][] aData = pSOAPEnvelope.ReadArrayOfStruct(PRIVOMEX_RETURN_ARG, WebServiceConstants.PT_SOAP_STRUCT_NAMEDVALUE);
			// Example: [[Phone, x], [Email, y]] becomes [[Phone, Email], [x, y]].
			retVal = Invert2DArray(aData);
			return retVal;
		}
		/// <summary>
		/// A second call throws because the first one cleared the flag. The flags are cleared only
		/// after Invoke returns, so a shutdown that throws leaves the provider initialized.
		/// </summary>
		public virtual void Shutdown() {
			if (!m_bPRIVOMEXInitialized) throw ThrowException("PRIVOMEXProvider::Shutdown() - The Remote Profile Provider is not initialized yet or shutdown has been previously called, the provider must be initialized before Shutdown() can be called.", unchecked((int)0x80044003));
			ISOAPEnvelope pSOAPEnvelope = new SOAPEnvelope();
			pSOAPEnvelope.SetRPCEncoded(m_nEncoding);
			pSOAPEnvelope.SetNamespace(PRIVOMEX_NAMESPACE);
			pSOAPEnvelope.SetMethod(PRIVOMEX_METHOD_SHUTDOWN);

			m_pWebService.Invoke(pSOAPEnvelope, m_sSyncURL, PRIVOMEX_ACTION_SHUTDOWN, m_pHttpSession);
			m_bPRIVOMEXInitialized = false;
			m_bPRIVOMEXAttached = false;
		}

		/// <summary>
		/// Transposes a rectangular array. The result has one row per column of the input, and the
		/// column count is taken from the first input row. Example: [[a,1],[b,2],[c,3]] becomes
		/// [[a,b,c],[1,2,3]].
		/// </summary>
		private static Object[][] Invert2DArray(Object[][] arIn) {
			if (arIn == null) return null;
			// An empty input still yields two empty rows, which keeps the names-row and values-row
			// shape of the two-field struct; a null input gives null.
			if (arIn.Length == 0) {
				Object[][] zeroArray = new Object[2][];
				for(int z=0; z<2; z++) zeroArray[z] = new Object[0];
				return zeroArray;
			}

			Object[][] ret = new Object[arIn[0].Length][];
			for(int z=0; z<arIn[0].Length; z++) ret[z] = new Object[arIn.Length];
			for(int i=0;i<arIn[0].Length;i++) for(int n=0;n<arIn.Length;n++) ret[i][n] = arIn[n][i];
			return ret;
		}
	}
}
