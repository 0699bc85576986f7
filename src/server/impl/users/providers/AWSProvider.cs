namespace com.dalrilia.server.impl.users.providers
{
	using System;
	using com.dalrilia.server.marshalers;
	using XPException = com.dalrilia.openfoundation.util.XPException;
	using XPStringUtility = com.dalrilia.openfoundation.util.XPStringUtility;
	using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;
	using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
	using IXPEnumerator = com.dalrilia.openfoundation.util.IXPEnumerator;
	using IOKDBRow = com.dalrilia.openkernel.db.IOKDBRow;
	using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;
	using IOKHttpSession = com.dalrilia.openkernel.http.IOKHttpSession;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using Global = com.dalrilia.server.impl.core.Global;
	using InternalSession = com.dalrilia.server.impl.core.InternalSession;
	using PTBase = com.dalrilia.server.impl.core.PTBase;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
	using ISOAPEnvelope = com.dalrilia.server.impl.soap.ISOAPEnvelope;
	using SOAPEnvelope = com.dalrilia.server.impl.soap.SOAPEnvelope;
	using WebServiceConstants = com.dalrilia.server.impl.webservice.WebServiceConstants;
	using PTWebService = com.dalrilia.server.impl.webservice.PTWebService;

	/// <summary>
	/// 
	/// 			Provider for security checks against an external directory service.
	/// 			Expects to receive its settings in the Initialize() method.
	/// 			Thereafter delegates remote calls to Remote Authentication Provider.
	/// </summary>
	public class AWSProvider : PTBase, IAuthProvider, ISyncProvider
	{
		private void  Init()
		{
			lock (this)
			{
				logger.Info("Initializing AWSProvider for synchronization.");
				
				int success = - 1;
				ISOAPEnvelope envelope = new SOAPEnvelope();
				envelope.SetRPCEncoded(m_nEncoding);
				envelope.Clear();
				envelope.SetNamespace(RAP_NAMESPACE);
				envelope.SetMethod(RAP_METHOD_INITIALIZE);
				
				// add parameters
				
				// settings
				envelope.WriteArrayOfStruct(RAP_METHODARG_NAMEVALUEPAIRS, "NamedValue", XUI_NAMESPACE_SCHEMA, WebServiceConstants.PT_SOAP_STRUCT_NAMEDVALUE, m_aSettings);
				
				// invoke
				m_pWebService.Invoke(envelope, m_sSyncURL, RAP_ACTION_INITIALIZE, m_pHttpSession);
				
				// parse result
				success = envelope.ReadIntegerParameter(RAP_METHODVAL_RETURN);
				
				// write results
				if (success == 0)
				{
					throw ThrowException("Call to Initialize() on the remote AWS returned 0, this indicates a failure.  Please check your authentication source settings.", - 2147467259);
				}
			}
		}
		
		virtual public bool Authenticate(IOKDBRow userRow, System.String sPassword, System.Object oSecurityToken, IPTUserInfo ptUserInfo, InternalSession ptIS)
		{
			try
			{
				// parameters
				System.String sResponse = null;
				
				// user properties
				System.String sAuthUserName = userRow.GetString("AuthUserName");
				int nUserID = userRow.GetInt("ObjectID");
				int nAuthSourceID = userRow.GetInt("AuthSourceID");
				int timeout = m_pWebService.GetProviderInfo().ReadAsInt("PTC_HTTPAWS_AUTH_TIMEOUT");
				
				try
				{
					// setup envelope
					ISOAPEnvelope envelope = new SOAPEnvelope();
					envelope.SetRPCEncoded(m_nEncoding);
					envelope.Clear();
					envelope.SetNamespace(RAP_NAMESPACE);
					envelope.SetMethod(RAP_METHOD_AUTHENTICATE);
					
					// parameters
					envelope.WriteStringParameter(RAP_METHODARG_USERNAME, sAuthUserName);
					envelope.WriteStringParameter(RAP_METHODARG_PASSWORD, sPassword);
					envelope.WriteArrayOfStruct(RAP_METHODARG_NAMEVALUEPAIRS, "NamedValue", XUI_NAMESPACE_SCHEMA, WebServiceConstants.PT_SOAP_STRUCT_NAMEDVALUE, m_aSettings);
					
					// invoke
					if (timeout > 0)
						m_pWebService.Invoke(envelope, m_sAuthURL, RAP_ACTION_AUTHENTICATE, m_pHttpSession, timeout);
					else // keeps backward compatibility with WebService code
						m_pWebService.Invoke(envelope, m_sAuthURL, RAP_ACTION_AUTHENTICATE, m_pHttpSession);
					
					// results
					sResponse = envelope.ReadStringParameter(RAP_METHODVAL_RETURN);
				}
				catch (XPException ie)
				{
					if (ie is PTException)
					{
						PTException pe = (PTException) ie;
						if (pe.GetErrorCode() == - 2147201112)
						{
							System.String sMsg = Global.ReplaceTokens("AWSProvider::Authenticate() - there was a network error trying to contact the remote AWS while authenticating user with id '{0}' for Auth Source with id '{1}'", nUserID, nAuthSourceID);
							logger.Error(pe, sMsg);
							throw pe;
						}
					}
					
					System.String msg = Global.ReplaceTokens("AWSProvider::Authenticate() - user with id '{0}' from Auth Source '{1}' cannot be authenticated.  The username or password supplied was incorrect.", nUserID, nAuthSourceID);
					logger.Error(ie, msg);
					return false;
				}
				
				// did we get a fault code?
				if (sResponse == null || XPStringUtility.Trim(sResponse).Length == 0)
				{
					return true;
				}
				
				return CheckRAPFaultCode(sResponse, nUserID, sAuthUserName);
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "AWSProvider.Authenticate", "userRow", userRow, "oSecurityToken", oSecurityToken, "ptUserInfo", ptUserInfo, "ptIS", ptIS);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, (System.Exception) e);
			}
		}
		
		private bool CheckRAPFaultCode(System.String sResponse, int nUserID, System.String sAuthName)
		{
			// fault code
			int code = 0;
			System.String message = null;
			
			// check for a reply error from an Authentication Source
			//error codes taken from RAP spec
			
			// New error codes from 5.0 onwards are:
			// IRAP_ERROR_INVALID_CONFIGURATION,
			// IRAP_ERROR_INVALID_USERNAME_PASSWORD,
			// IRAP_ERROR_PASSWORD_EXPIRED,
			// IRAP_ERROR_PASSWORD_MUST_CHANGE = -104,
			// IRAP_ERROR_REMOTE_SERVER_UNREACHABLE
			// IRAP_ERROR_REMOTE_SERVER_UNAVAILABLE
			// IRAP_ERROR_ACCOUNT_LOCKED
			// IRAP_ERROR_ACCOUNT_EXPIRED
			
			logger.Debug("CheckRAPFaultCode() - parsing Authentication response:\n {0}", sResponse);
			
			int pos = XPStringUtility.IndexOf(sResponse, OPEN_FAULT_TAG);
			if (pos < 0)
				return true;
			int end = XPStringUtility.IndexOf(sResponse, CLOSE_FAULT_TAG, pos + OPEN_FAULT_TAG.Length);
			if (end < 0)
			{
				System.String msg = Global.ReplaceTokens("User ID: {0} with Auth Name: {1} cannot be authenticated.  An invalid or corrupt response was returned:\n {2}", nUserID, sAuthName, sResponse);
				throw ThrowExceptionStatic(msg, - 2147467259);
			}
			message = XPStringUtility.Substring(sResponse, pos + OPEN_FAULT_TAG.Length, end);
			message = XPStringUtility.Trim(message);
			if (message == null || message.Length == 0)
				return true;
			
			try
			{
				code = XPConvert.ToInteger(message);
			}
			catch (XPException)
			{
				System.String msg = Global.ReplaceTokens("User ID: {0} with Auth Name: {1} cannot be authenticated.  A non-integer, non-empty fault code was returned:\n {2}", nUserID, sAuthName, message);
				throw ThrowExceptionStatic(msg, - 2147467259);
			}
			
			// examine code
			System.String s = "";
			int nError = - 2147467259; // RAP_UNKNOWNERROR
			switch (code)
			{
				
				case IRAP_NO_ERROR:
					return true;
				
				case IRAP_ERROR_INVALID_USERNAME_PASSWORD: 
					s = Global.ReplaceTokens("User ID: {0} with Auth Name: {1} cannot be authenticated.  The username or password supplied was incorrect.", nUserID, sAuthName);
					logger.Warn(s);
					return false;
				
				case IRAP_ERROR_INVALID_CONFIGURATION: 
					s = Global.ReplaceTokens("User ID: {0} with Auth Name: {1} cannot be authenticated.  There was a configuration error when trying to authenticate the user.", nUserID, sAuthName);
					nError = - 2147199469; //INVALID_CONFIGURATION
					break;
				
				case IRAP_ERROR_PASSWORD_EXPIRED: 
					s = Global.ReplaceTokens("User ID: {0} with Auth Name: {1} cannot be authenticated.  The user's password has expired and needs to be changed in the user repository.", nUserID, sAuthName);
					nError = - 2147199471;  //IDS_AWS_AUTH_EXPIRED_PASSWORD
					break;
				
				case IRAP_ERROR_PASSWORD_MUST_CHANGE: 
					s = Global.ReplaceTokens("User ID: {0} with Auth Name: {1} cannot be authenticated.  The user's password has to be changed before they can login in the user repository.", nUserID, sAuthName);
					nError = - 2147199474; //IDS_AWS_AUTH_MUST_CHANGE_PASSWORD
					break;
				
				case IRAP_ERROR_REMOTE_SERVER_UNREACHABLE: 
					s = Global.ReplaceTokens("User ID: {0} with Auth Name: {1} cannot be authenticated.  The user repository was unreachable, please ensure the server is online.", nUserID, sAuthName);
					nError = - 2147199468; // IDS_AWS_AUTH_REPOSITORY_UNREACHABLE
					break;
				
				case IRAP_ERROR_REMOTE_SERVER_UNAVAILABLE: 
					s = Global.ReplaceTokens("User ID: {0} with Auth Name: {1} cannot be authenticated.  The user repository was unavailable, please ensure the server is accepting connections.", nUserID, sAuthName);
					nError = - 2147199467; // IDS_AWS_AUTH_REPOSITORY_UNAVAILABLE
					break;
				
				case IRAP_ERROR_ACCOUNT_LOCKED: 
					s = Global.ReplaceTokens("User ID: {0} with Auth Name: {1} cannot be authenticated.  The user's account is locked in the user repository.", nUserID, sAuthName);
					nError = - 2147199472; // IDS_AWS_AUTH_ACCOUNT_LOCKED
					break;
				
				case IRAP_ERROR_ACCOUNT_EXPIRED: 
					s = Global.ReplaceTokens("User ID: {0} with Auth Name: {1} cannot be authenticated.  The user's account is expired in the user repository.", nUserID, sAuthName);
					nError = - 2147199473; // IDS_AWS_AUTH_ACCOUNT_EXPIRED
					break;
				
				default: 
					s = Global.ReplaceTokens("User ID: {0} with Auth Name: {1} cannot be authenticated.  There was a general error in the user repository.", nUserID, sAuthName);
					break;
				
			}
			
			logger.Warn(s);
			throw ThrowExceptionStatic(s, nError);
		}
		
		virtual public void  ChangePassword(int nUserID, System.String sOldPassword, System.String sNewPassword, InternalSession session)
		{
			try
			{
				// changing passwords is not supported, so this method always throws
				throw ThrowException("AWSProvider does not support changing passwords.", - 2147467263);
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "AWSProvider.ChangePassword", "nUserID", nUserID, "session", session);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, (System.Exception) e);
			}
		}
		
		virtual public bool SupportsChangePassword()
		{
			try
			{
				return false;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "AWSProvider.SupportsChangePassword");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, (System.Exception) e);
			}
		}
		/// <summary>added for the AWS Auth/Sync Provider, this shuts down the synchronization service on the remote
		/// machine.
		/// </summary>
		public virtual void  Shutdown()
		{
			try
			{
				if (!m_bSyncUsersInit && !m_bSyncGroupsInit && !m_bSyncMembersInit)
				{
					throw ThrowException("AWSProvider::Shutdown() - The Remote Synchronization Provider is not initialized yet or shutdown has been previously called, the provider must be initialized before Shutdown() can be called.", - 2147205117);
				}
				
				// create the SOAP envelope
				ISOAPEnvelope envelope = new SOAPEnvelope();
				envelope.SetRPCEncoded(m_nEncoding);
				envelope.SetNamespace(RAP_NAMESPACE);
				envelope.SetMethod(RAP_METHOD_SHUTDOWN);
				
				// invoke
				m_pWebService.Invoke(envelope, m_sSyncURL, RAP_ACTION_SHUTDOWN, m_pHttpSession);
				
				// assume that things have shutdown correctly and set the state so that a new call
				// to GetGroups requires a new call to Initialize
				m_bSyncUsersInit = false;
				m_bSyncGroupsInit = false;
				m_bSyncMembersInit = false;
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "AWSProvider.Shutdown");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, (System.Exception) e);
			}
		}
		

		/// <summary>
		/// returns all the groups in the directory
		/// <p>NOTE: The Portal calls Initialze when your first call any of the
		/// synchronization interface methods, thus you can't assume that
		/// the Intialize routine is called before these methods or that it's
		/// called only once! Thus, be sure to first check whether you are
		/// initialized.</p>
		/// </summary>
		virtual public IMemberList GetGroups()
		{
			try
			{
				// make sure that it's been initialized
				if (!m_bSyncGroupsInit)
				{
					Init();
					m_bSyncGroupsInit = true;
				}
				
				// create the result value list
				System.String[] listValues = null;
				
				// create the SOAP envelope
				ISOAPEnvelope envelope = new SOAPEnvelope();
				envelope.SetRPCEncoded(m_nEncoding);
				envelope.Clear();
				envelope.SetNamespace(RAP_NAMESPACE);
				envelope.SetMethod(RAP_METHOD_GETGROUPS);
				
				// make the call
				m_pWebService.Invoke(envelope, m_sSyncURL, RAP_ACTION_GETGROUPS, m_pHttpSession);
				
				//get back the string array from the AWS.
				listValues = envelope.ReadStringArrayParameter(RAP_METHODVAL_RETURN);
				return new AWSMemberList(listValues, AWSMemberList.ListType.GROUP);
			}
			catch (System.Exception ex)
			{
				System.String s = Global.DescribeFuncForError(ex, "AWSProvider.GetGroups");
				logger.Warn(ex, s);
				throw XPException.GetInstance(s, (System.Exception) ex);
			}
		}
		
		/// <summary>
		/// returns all the users in the directory
		/// <p>NOTE: The Portal calls Initialze when your first call any of the
		/// synchronization interface methods, thus you can't assume that
		/// the Intialize routine is called before these methods or that it's
		/// called only once! Thus, be sure to first check whether you are
		/// initialized.</p>
		/// </summary>
		virtual public IMemberList GetUsers()
		{
			try
			{
				if (!m_bSyncUsersInit)
				{
					Init();
					m_bSyncUsersInit = true;
				}
				
				// create the result value list
				System.String[] listValues = null;
				
				// create the SOAP envelope
				ISOAPEnvelope envelope = new SOAPEnvelope();
				envelope.SetRPCEncoded(m_nEncoding);
				envelope.Clear();
				envelope.SetNamespace(RAP_NAMESPACE);
				envelope.SetMethod(RAP_METHOD_GETUSERS);
				
				// make the call
				m_pWebService.Invoke(envelope, m_sSyncURL, RAP_ACTION_GETUSERS, m_pHttpSession);
				
				//get back the string array from the AWS.
				listValues = envelope.ReadStringArrayParameter(RAP_METHODVAL_RETURN);
				
				return new AWSMemberList(listValues, AWSMemberList.ListType.USER);
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "AWSProvider.GetUsers");
				logger.Warn(e, s);
				throw XPException.GetInstance(s, (System.Exception) e);
			}
		}
		
		/// <summary>
		/// Returns a list of members within the specified group
		/// <p>NOTE: The Portal calls Initialze when your first call any of the
		/// synchronization interface methods, thus you can't assume that
		/// the Intialize routine is called before these methods or that it's
		/// called only once! Thus, be sure to first check whether you are
		/// initialized.</p>
		/// </summary>
		/// <param name="sUniqueGroupName"> - the unique name of the group
		/// </param>
		virtual public IMemberList GetMembers(System.String sUniqueGroupName)
		{
			try
			{
				if (!m_bSyncMembersInit)
				{
					Init();
					m_bSyncMembersInit = true;
				}
				
				// create the result value list
				System.String[] listValues = null;
				
				// create the SOAP envelope
				ISOAPEnvelope envelope = new SOAPEnvelope();
				envelope.SetRPCEncoded(m_nEncoding);
				envelope.Clear();
				envelope.SetNamespace(RAP_NAMESPACE);
				envelope.SetMethod(RAP_METHOD_GETMEMBERS);
				
				// write the method parameters in
				envelope.WriteStringParameter(RAP_METHODARG_GROUPID, sUniqueGroupName);
				
				// make the call
				m_pWebService.Invoke(envelope, m_sSyncURL, RAP_ACTION_GETMEMBERS, m_pHttpSession);
				
				// get back the string array from the AWS
				listValues = envelope.ReadStringArrayParameter(RAP_METHODVAL_RETURN);
				
				return new AWSMemberList(listValues, AWSMemberList.ListType.MEMBER);
			}
			catch (System.Exception e)
			{
				System.String s = Global.DescribeFuncForError(e, "AWSProvider.GetMembers", "sUniqueGroupName", sUniqueGroupName);
				logger.Warn(e, s);
				throw XPException.GetInstance(s, (System.Exception) e);
			}
		}
		
		// logging
		private static readonly OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(com.dalrilia.server.impl.core.PortalLogComponents.AuthProvider, typeof(AWSProvider));
		
		// AWS methods and attributes

		//the following sections define the extra constants needed for working
		//with AWSes.

		//defines default namespace, URI prefixes, and URI suffixes
		private const System.String RAP_NAMESPACE = "urn:dalrilia-com:AWService";
		private const System.String XUI_NAMESPACE_SCHEMA = "http://www.dalrilia.com/xmlschemas/xui/";
		
		// actions for SOAP methods
		private const System.String RAP_ACTION_PREFIX = "urn:dalrilia-com:";
		private static readonly System.String RAP_ACTION_AUTHENTICATE = RAP_ACTION_PREFIX + "AWService.Authenticate";
		private static readonly System.String RAP_ACTION_GETGROUPS = RAP_ACTION_PREFIX + "AWService.GetGroups";
		private static readonly System.String RAP_ACTION_GETMEMBERS = RAP_ACTION_PREFIX + "AWService.GetMembers";
		private static readonly System.String RAP_ACTION_GETUSERS = RAP_ACTION_PREFIX + "AWService.GetUsers";
		private static readonly System.String RAP_ACTION_INITIALIZE = RAP_ACTION_PREFIX + "AWService.Initialize";
		private static readonly System.String RAP_ACTION_SHUTDOWN = RAP_ACTION_PREFIX + "AWService.Shutdown";
		
		// Implementations of the provider methods
		private const System.String RAP_METHOD_AUTHENTICATE = "Authenticate";
		// in: string, string, array of property bags
		// out: string or http exception
		
		private const System.String RAP_METHOD_GETGROUPS = "GetGroups";
		// in: all
		// out: array of string
		
		private const System.String RAP_METHOD_GETMEMBERS = "GetMembers";
		// in: GroupID
		// out: array of string
		
		private const System.String RAP_METHOD_GETUSERS = "GetUsers";
		// in: all
		// out: array of string
		
		private const System.String RAP_METHOD_INITIALIZE = "Initialize";
		// in: array of property bag
		// out: integer
		
		private const System.String RAP_METHOD_SHUTDOWN = "Shutdown";
		// in: none
		
		// Input parameter names for methods
		private const System.String RAP_METHODARG_GROUPID = "GroupID";
		private const System.String RAP_METHODARG_USERNAME = "Username";
		private const System.String RAP_METHODARG_PASSWORD = "Password";
		private const System.String RAP_METHODARG_NAMEVALUEPAIRS = "NameValuePairs";
		
		// Output parameter names for methods
		private const System.String RAP_METHODVAL_RETURN = "return";
		
		//fields
		private System.Boolean m_bSyncUsersInit = false;
		private System.Boolean m_bSyncGroupsInit = false;
		private System.Boolean m_bSyncMembersInit = false;
		
		private const System.String OPEN_FAULT_TAG = "<Fault>";
		private const System.String CLOSE_FAULT_TAG = "</Fault>";
		
		// RAP Error Codes
		// Application-specific Authentication Source error code
		private const int IRAP_NO_ERROR = 0;
		private const int IRAP_ERROR_INVALID_CONFIGURATION = - 101;
		private const int IRAP_ERROR_INVALID_USERNAME_PASSWORD = - 102;
		private const int IRAP_ERROR_PASSWORD_EXPIRED = - 103;
		private const int IRAP_ERROR_PASSWORD_MUST_CHANGE = - 104;
		private const int IRAP_ERROR_REMOTE_SERVER_UNREACHABLE = - 106;
		private const int IRAP_ERROR_REMOTE_SERVER_UNAVAILABLE = - 107;
		private const int IRAP_ERROR_ACCOUNT_LOCKED = - 108;
		private const int IRAP_ERROR_ACCOUNT_EXPIRED = - 109;
		
		private const System.String AWS_FLATTEN = "PTC_FLATTEN_GROUPS";
		
		private IOKHttpSession m_pHttpSession;
		private PTWebService m_pWebService;
		
		// encoding (for some reason, some web services work better with the opposite)
		private int m_nEncoding;
		private System.String[][] m_aSettings;
		private System.String m_sSyncURL;
		private System.String m_sAuthURL;
		

		///<summary>
		///Initialize parameters from portal settings
		///
		///</summary>
		public virtual void  Initialize(IXPPropertyBag pbagAuth, IPTWebService pWebService)
		{
			try
			{
				if (pWebService == null)
				{
					ThrowException("AWSProvider.Initialize() - A null or invalid web service was passed to Initialize().", - 2147024809);
				}
				m_pWebService = (PTWebService) pWebService;
				
				int nAuthSourceId = ((IPTServerContext) m_pWebService).GetObjectID();
				
				// verify web service
				IXPPropertyBag pbagProvider = pWebService.GetProviderInfo();
				
				// choose the encoding
				if (0 == pbagProvider.ReadAsInt("PTC_HTTPSOAP_ENCODED"))
				{
					m_nEncoding = 3;
				}
				else
				{
					m_nEncoding = 0;
				}
				try
				{
					m_sAuthURL = m_pWebService.GetAbsoluteURL("PTC_HTTPAWS_AUTHURL");
				}
				catch (PTException e)
				{
					logger.Warn("AWSProvider.Initialize() - no authentication URL provided for this Authentication Web Service.");
					m_sAuthURL = "";
				}
				try
				{
					m_sSyncURL = m_pWebService.GetAbsoluteURL("PTC_HTTPAWS_SYNCURL");
				}
				catch (PTException e)
				{
					logger.Warn("AWSProvider.Initialize() - no synchornization URL provided for Authentication Web Service, id={0}", (long) nAuthSourceId);
					m_sSyncURL = "";
				}
				
				
				// ensure that we flatten out groups when transmitting them to an AWS
				pbagAuth.Write(AWS_FLATTEN, 0);
				
				// create the http session
				this.m_pHttpSession = InternalSession.GetHttpService().CreateHttpSession();
				
				// create settings
				m_aSettings = new System.String[pbagAuth.GetCount()][];
				
				int i;
				for (i = 0; i < pbagAuth.GetCount(); i++)
				{
					m_aSettings[i] = new System.String[2];
				}
				
				int nIndex = 0;
				IXPEnumerator enumer = pbagAuth.GetEnumerator();
				while (enumer.MoveNext())
				{
					System.String sName = (System.String) enumer.GetCurrent();
					System.String sValue = XPConvert.ToString(pbagAuth.ReadAsObject(sName));
					m_aSettings[nIndex][0] = sName;
					m_aSettings[nIndex][1] = sValue;
					nIndex++;
				}
			}
			catch (System.Exception exp)
			{
				System.String s = Global.DescribeFuncForError(exp, "AWSProvider.Initialize", "pbagAuth", pbagAuth, "pWebService", pWebService);
				logger.Warn(exp, s);
				throw XPException.GetInstance(s, (System.Exception) exp);
			}
		}
	}
}
