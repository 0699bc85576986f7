using System;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.security;
using com.dalrilia.openfoundation.web;
using com.dalrilia.openlog;
using com.dalrilia.openkernel;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.users;

namespace com.dalrilia.server.impl.search
{
	/// <summary>
	/// Serves one federated search per instance. Initialize must be called first, then
	/// DoBasicSearch, and only then the result and URL accessors. The portal and user resolved by
	/// the last search are kept for building document URLs.
	/// </summary>
	public class PTFederatedSearchAgent : PTBase, IPTFederatedSearchAgent, IPTUnknown 
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PTFederatedSearchAgent));
		private InternalSession m_AdminInternalSession;
		private IPTSearchResponse m_SearchResponse;
		private IPTFederatedPortal m_FederatedPortal;
		private int m_lRequestingUserID;
		private bool m_bInitialized;
		private bool m_bSearchPerformed;
		
		public PTFederatedSearchAgent()
		{
			m_bInitialized = false;
			m_bSearchPerformed = false;
		}

		private IPTUser LookupRequestingUser(String strRequestingUser)
		{
			// The name match ignores case. If several rows come back, only the first is opened.
			IPTQueryResult result = PTUser.CaseInsensitiveNameQuery(strRequestingUser, m_AdminInternalSession.GetSession());

			// User name not recognized:
			if (result.RowCount() < 1) {
				return null;
			}

			// Open the user object:
			int objectID = result.ItemAsInt(0, 1);		
			IPTUser requestingUser = (IPTUser)m_AdminInternalSession.GetSession().GetUsers().Open(objectID, false);

			return requestingUser;
		}

		/// <summary>
		/// Returns null unless exactly one federated portal object has this identity. With zero
		/// matches or with duplicates, the caller rejects the request as an unrecognized portal.
		/// </summary>
		private static IPTFederatedPortal LookupFederatedPortal(String strRequestingPortal, InternalSession internalSession)
		{
			// Lookup the federated portal object:
			Object[][] param = new Object[3][];
			for (int i = 0; i < 3; i++) {
				param[i] = new object[1];
			}
			param[0][0] = 0x80000;
			param[1][0] = 1;
			param[2][0] = strRequestingPortal;
			IPTQueryResult result = internalSession.GetSession().GetFederatedPortals().Query(0x81, -1, (int[])null, 0, 2, param );

			// Federated portal rule not recognized
			if (result.RowCount() < 1) {
				logger.Info("Dalrilia received a federated request from portal " + strRequestingPortal + " that does not match any federated portal objects.");
				return null;
			}

			// Multiple federated portal objects - configuration error.  Fail the search to be safe.
			if (result.RowCount() > 1) {
				logger.Error("ERROR: Federated portals are misconfigured.  More than one federated portal has the Federated Portal Identity " + strRequestingPortal + "  The Federated Portal Identity must be unique within the Dalrilia portal.  Dalrilia will not fulfill any federated search requests for these portals.");
				return null;
			}

			// Valid rule:	
			int objectID = result.ItemAsInt(0, 1);
			logger.Info("Dalrilia received a federated request from portal '" + strRequestingPortal + "' that matched federated portal object " + objectID + ".");
			// The portal is fetched through the cache, which checks security and last
			// modification, rather than opened directly.
			FederatedPortalCacheEntry portalEntry = (FederatedPortalCacheEntry)FederatedPortalCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurityCheckLastMod(objectID, internalSession);
			return portalEntry.GetFederatedPortal();
		}
				

		/// <summary>
		/// Returns the local user ID to search as, or 0 to deny. The first exposed authentication
		/// source whose prefixed name resolves to a qualifying account wins, so the order of the
		/// exposed list decides which account is used. When any user groups are exposed, the
		/// account must also belong to one of them.
		/// </summary>
		private int CheckUserIsTrusted(String strRequestingUser, IPTFederatedPortal federatedPortal)
		{	
			// Trust Rule 1:
			//	-) To qualify, an authentication source S must be exposed and a foreign user U must be in one of the following forms:
			//		-) The provided user string, when prefixed with the identity source name, is a valid discoverable user name.
			//		-) Discovering U against authentication source S results in an object that is a regular Dalrilia user account.
			//	-) We permit trust on the authentication source level. 
			
			// Extract all of the exposed auth sources
			object[] arrExposedAuthSourcesAsObjects = federatedPortal.GetExposedAuthSources();
			// Extract all of the exposed user groups
			object[] arrExposedUserGroupsAsObjects = federatedPortal.GetExposedUserGroups();
			// Exposing no authentication sources means no remote user can map to a local account;
			// only guest access, if allowed, remains.
			if (null == arrExposedAuthSourcesAsObjects || 0 == arrExposedAuthSourcesAsObjects.Length) {
				return 0;
			}

			bool bGroupExposureEnabled = false;
			if (null != arrExposedUserGroupsAsObjects && 0 < arrExposedUserGroupsAsObjects.Length) {
				bGroupExposureEnabled = true;
			}
			
			// Track the return value:
			int newoid = -1;

			// Convert the exposed user group array to an int map
			IntMapping exposedGroups = new IntMapping();
			if (bGroupExposureEnabled) {
				int len = arrExposedUserGroupsAsObjects.Length;
				for (int lIndex = 0; lIndex < len; lIndex++) {
					Object groupAsObject = arrExposedUserGroupsAsObjects[lIndex];
					int lExposedGroupID = XPConvert.ToInteger(groupAsObject);
					exposedGroups.PutElementAsInt(lExposedGroupID, 1);
				}
			}

			// Examine each exposed authentication source
			int lNumAuthSources = arrExposedAuthSourcesAsObjects.Length;
			for (int lListIndex = 0; lListIndex < lNumAuthSources; lListIndex++) {
				// Determine the object ID of the authentication source
				Object authSourceAsObject = arrExposedAuthSourcesAsObjects[lListIndex];
				int lAuthSourceID = XPConvert.ToInteger(authSourceAsObject);

				// Attempt to open the authentication source
				IPTAuthSource pAuthSource = null;
				// A source that is missing or cannot be opened is logged and skipped rather than
				// failing the request; the remaining sources are still tried.
				try {
					pAuthSource = (IPTAuthSource)m_AdminInternalSession.GetSession().GetAuthSources().Open(lAuthSourceID, false);
				}
				catch (Exception) {
					logger.Warn("Federated search agent encountered exposed authentication source id " + lAuthSourceID + " in a federated portal object, but this authentication source does not exist or could not be opened.  Dalrilia will ignore this authentication source.");
				}

				// If the requesting user opens against the authentication source successfully, then we have a match:
				if (null != pAuthSource) {
					String authsourceprefix = pAuthSource.GetPrefixString();

					// Construct the authentication string to the stated window server principle name:
					String strWSAuthString = strRequestingUser;
					// A slash in the name is refused outright. The source prefix is joined to the
					// name with a backslash, so a name that already carried a separator could
					// point the lookup at a different source's account.
					if (XPStringUtility.IndexOf(strWSAuthString, "\\") >= 0 ||
						XPStringUtility.IndexOf(strWSAuthString, "/") >= 0) {
						logger.Info("CPTFederatedSearchAgent::CheckUserIsTrusted: Received a requesting user name '" + strWSAuthString + "' that contains a forward or backward slash, which is invalid.  Will deny this federated search request.");
						return 0;
					}
					// An empty prefix leaves the name unprefixed, so the lookup then runs against
					// the bare user name.
					if (null != authsourceprefix && authsourceprefix.Length > 0) {
						strWSAuthString = authsourceprefix + "\\" + strWSAuthString;	
					}

					// Check if the user account for this source/user combination exists in the system
					IPTUser userAccount = LookupRequestingUser(strWSAuthString);
					if (null != userAccount && !bGroupExposureEnabled) {
						// Trusted rule 1 is satisfied with the user account:
						newoid = ((IPTServerContext)userAccount).GetObjectID();
					}
					else if (null != userAccount && bGroupExposureEnabled) {
						// If the user account exists, check group memberships for the account:
						IPTQueryResult groupsTheUserBelongsTo = userAccount.QueryFlattenedGroups();
						int lNumFlattenedGroups = groupsTheUserBelongsTo.RowCount();
						for (int lFlattenedGroupIndex = 0; lFlattenedGroupIndex < lNumFlattenedGroups; lFlattenedGroupIndex++) {
							int lFlattenedGroupToCheck = groupsTheUserBelongsTo.ItemAsInt(lFlattenedGroupIndex, 1);
							if (exposedGroups.ContainsKey(lFlattenedGroupToCheck)) {
								newoid = ((IPTServerContext)userAccount).GetObjectID();
								break;
							}
						}
					}
				} // end if authentication source opens OK

				// Exit the loop if we have set the user to a valid value:
				if (newoid > 0) {
					break;
				}
			} // end loop over the exposed authentication sources


			// Write the resulting decision:
			if (newoid > 0) {
				logger.Info("Dalrilia will grant federated search access to user '" + strRequestingUser + "' from portal '" + federatedPortal.GetFederatedPortalIdentity() + "' as user " + newoid + ".");
				return newoid;
			}
			else {
				return 0;
			}
		}

		private string EncryptToken(String strPlainText, String strPassword)
		{
			IXPCrypto xpCrypt = XPCrypto.GetInstance(XPCryptoType.AES_128);
			return xpCrypt.Encrypt(strPlainText, strPassword);
		}

		private void CheckInitialized()
		{
			if ( !m_bInitialized )
			{
				ThrowException( "The federated search agent has not been initialized.  Please call 'Initialize()' before calling this method.", unchecked((int)0x80044003) );
			}
		}

		private void CheckSearchPerformed()
		{
			if ( !m_bSearchPerformed )
			{
				ThrowException( "Please call 'DoBasicSearch()' before calling this method.", unchecked((int)0x80044003) );
			}	
		}
		
		//////////////////////////////////////////////////////////////////////////////////////
		// IPTFederatedSearchAgent Interface

		virtual public void Initialize(IPTSession pSession)
		{
			try {
				// The flag is set before the impersonation call.
				m_bInitialized = true;
				// Impersonation with ID 1 gives the session used for every portal, user and source
				// lookup below. The caller's own session is not used for those lookups. The search
				// itself later runs in a separate session impersonating the mapped user.
				IPTSession tempsession = ((IInternalPTSession)pSession).GetInternalSession().ImpersonateUser(1);
				m_AdminInternalSession = ((IInternalPTSession)tempsession).GetInternalSession();
			}
			catch ( Exception ex ) {
				String error = Global.DescribeFuncForError(ex, "PTFederatedSearchAgent.Initialize", "pSession", pSession);
				logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		/// <summary>
		/// Runs the whole request in a fixed order: portal identity, then portal password, then
		/// user mapping, then the search. Each step relies on the one before it, so do not reorder
		/// them. Every failure, including these validation ones, reaches the outer catch and is
		/// rethrown wrapped in an XPException. Null strings for the portal, user or search text
		/// fail the Length checks and take the same path.
		/// </summary>
		virtual public bool DoBasicSearch(String strRequestingPortal, String strRequestingPortalPassword, String strRequestingUser, 
			String strSearchString, int lNumToSkip, int lMaxToReturn, object errorMessage)
		{		
			try {
				CheckInitialized();

				// The error message argument is passed as an Object and must be an XPStringBuilder,
				// so that error messages can be appended to it.
				if (!(errorMessage is XPStringBuilder)) {
					ThrowException("last argument to " +
						"IPTFederatedSearchAgent.DoBasicSearch " +
						"should be an instance of XPStringBuilder", PT_RESULTCODES.PT_E_INVALIDARG);
				}

				// Cast the input into the expected type:
				XPStringBuilder sbErrorMessage = (XPStringBuilder)errorMessage;

				// Ensure arguments aren't empty
				if (0 == strRequestingPortal.Length) {
					sbErrorMessage.Append("Received a blank requesting portal name.");
					throw ThrowException(sbErrorMessage.ToString(), unchecked((int)0x80045600) );
				}
				if (0 == strRequestingUser.Length) {
					sbErrorMessage.Append("Received a blank requesting user name.");
					throw ThrowException(sbErrorMessage.ToString(), unchecked((int)0x80045601) );
				}
				if (0 == strSearchString.Length) {
					sbErrorMessage.Append("Received a blank search string.");
					throw ThrowException(sbErrorMessage.ToString(), unchecked((int)0x80045602) );
				}

				// Trust Rule 0: Is this foreign Dalrilia a federated portal?	
				m_FederatedPortal = LookupFederatedPortal(strRequestingPortal, m_AdminInternalSession);
				if (null == m_FederatedPortal)
				{
					sbErrorMessage.Append("The requesting portal was not recognized: ");
					sbErrorMessage.Append(strRequestingPortal);
					throw ThrowException(sbErrorMessage.ToString(), unchecked((int)0x80045603));
				}

				// Trust Rule 0: Is the provided password correct?
				String strRequestingPortalPassword_Trimmed = XPStringUtility.Trim(strRequestingPortalPassword);
				// Both passwords are trimmed, so leading and trailing whitespace is ignored, but
				// the comparison is otherwise exact and case-sensitive.
				String strExpectedPassword_Trimmed = XPStringUtility.Trim(m_FederatedPortal.GetPortalAuthPassword());
				if (!strExpectedPassword_Trimmed.Equals(strRequestingPortalPassword_Trimmed))
				{
					sbErrorMessage.Append("Invalid portal authentication password.");
					throw ThrowException(sbErrorMessage.ToString(), unchecked((int)0x80045605) );
				}

				// At this point, the request is certainly allowed to consult this portal, but is the particular user allowed?
				m_lRequestingUserID = CheckUserIsTrusted(strRequestingUser, m_FederatedPortal);

				// By default, the request is denied unless we find a compatable object in the local portal
				if (0 == m_lRequestingUserID)
				{
					if (m_FederatedPortal.GetAllowGuestAccess())
					{
						logger.Info("Dalrilia will serve the federated search request from portal '" + strRequestingPortal + "' as the guest user.");
						// The guest account is ID 2. It is used only when no account qualified and
						// the portal object allows guest access.
						m_lRequestingUserID = 2;
					}
					else
					{
						sbErrorMessage.Append("The requesting user was not recognized: ");
						sbErrorMessage.Append(strRequestingUser);
						throw ThrowException(sbErrorMessage.ToString(), unchecked((int)0x80045604));
					}
				}

				// Impersonate the requsting user - we are about to execute a search request as them:
				IPTSession queryInternalSession = m_AdminInternalSession.ImpersonateUser(m_lRequestingUserID);

				// Initialize state to failure.  Veracode 10.3/0080
				// We should attempt to call the total hits method only after we perform a search.	
				m_bSearchPerformed = false;

				try {
					logger.Info("Creating IPTSearchRequest");
					IPTSearchRequest sreq = queryInternalSession.GetSearchRequest();
					// Change to scope to be known for federated searches.
					sreq.SetSettings(34, "federated");
					sreq.SetSettings(17, new int[]{ 18 });
					sreq.SetSettings(15, 1);
					sreq.SetSettings(10, lNumToSkip);
					sreq.SetSettings(11, lMaxToReturn);
					sreq.SetSettings(30, true);

					// Execute the search request
					logger.Info("Creating query for " + strSearchString);
					IPTSearchQuery fsq = sreq.CreateBasicQuery(strSearchString, "");
					m_SearchResponse = sreq.Search(fsq);

					// Search succeeded
					logger.Info("Query executed successfully");
					m_bSearchPerformed = true;
					return true;

				}
				catch (com.dalrilia.server.marshalers.PTException ptEx) {
					logger.Warn("Error creating and executing search request : " + ptEx.GetMessage());
					ThrowException("PTFederatedSearchAgent::DoBasicSearch.  Unable to execute the search request", unchecked((int)0x80044328) );
				}
				catch (Exception ex) {
					logger.Warn("Error creating and executing search request : " + ex.Message);
					ThrowException("PTFederatedSearchAgent::DoBasicSearch.  Unable to execute the search request", unchecked((int)0x80044328) );
				}

				// We should never hit this line due to the logic above
				return false;

			}
			catch ( Exception exOuter ) {
				String error = Global.DescribeFuncForError(exOuter, "PTFederatedSearchAgent.DoBasicSearch",
					"strRequestingPortal", strRequestingPortal, "strRequestingUser", strRequestingUser, 
					"strSearchString", strSearchString, "lNumToSkip", lNumToSkip, 
					"lMaxToReturn", lMaxToReturn, "errorMessage", errorMessage);
				logger.Warn(exOuter, error);
				throw XPException.GetInstance(error, exOuter);
			}	
		}

		/// <summary>
		/// A missing response returns 0 rather than throwing, once a search has been performed.
		/// </summary>
		virtual public int GetTotalMatches()
		{
			try {
				CheckSearchPerformed();
				if (null != m_SearchResponse)
				{
					return m_SearchResponse.GetTotalMatches();
				}
				return 0;
			}
			catch ( Exception ex ) {
				String error = Global.DescribeFuncForError(ex, "PTFederatedSearchAgent.GetTotalMatches");
				logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		virtual public int GetMatchesReturned()
		{
			try {
				CheckSearchPerformed();
				if (null != m_SearchResponse)
				{
					return m_SearchResponse.GetResultsReturned();
				}
				return 0;
			}
			catch ( Exception ex ) {
				String error = Global.DescribeFuncForError(ex, "PTFederatedSearchAgent.GetMatchesReturned");
				logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		/// <summary>
		/// The typed accessors all go through GetFieldsAsObject. They inherit its search-performed
		/// check and its special handling of property 2.
		/// </summary>
		virtual public int GetFieldsAsInt(int lRowIndex, int lPropID)
		{
			try {
				return Global.GetAPIMethodValueAsInt(GetFieldsAsObject(lRowIndex, lPropID));
			}
			catch ( Exception ex ) {
				String error = Global.DescribeFuncForError(ex, "PTFederatedSearchAgent.GetFieldsAsInt",
					"lRowIndex", lRowIndex, "lPropID", lPropID);
				logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		virtual public String GetFieldsAsString(int lRowIndex, int lPropID)
		{
			try {
				return Global.GetAPIMethodValueAsString(GetFieldsAsObject(lRowIndex, lPropID));
			}
			catch ( Exception ex ) {
				String error = Global.DescribeFuncForError(ex, "PTFederatedSearchAgent.GetFieldsAsString",
					"lRowIndex", lRowIndex, "lPropID", lPropID);
				logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		virtual public double GetFieldsAsDouble(int lRowIndex, int lPropID)
		{
			try {
				return Global.GetAPIMethodValueAsDouble(GetFieldsAsObject(lRowIndex, lPropID));
			}
			catch ( Exception ex ) {
				String error = Global.DescribeFuncForError(ex, "PTFederatedSearchAgent.GetFieldsAsDouble",
					"lRowIndex", lRowIndex, "lPropID", lPropID);
				logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		virtual public XPDateTime GetFieldsAsXPDateTime(int lRowIndex, int lPropID)
		{
			try {
				return Global.GetAPIMethodValueAsXPDateTime(GetFieldsAsObject(lRowIndex, lPropID));
			}
			catch ( Exception ex ) {
				String error = Global.DescribeFuncForError(ex, "PTFederatedSearchAgent.GetFieldsAsXPDateTime",
					"lRowIndex", lRowIndex, "lPropID", lPropID);
				logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		virtual public Object GetFieldsAsObject(int lRowIndex, int lPropID)
		{
			try {
				CheckSearchPerformed();
				if (null != m_SearchResponse)
				{
					// The KWIC field is returned through its own accessor
					if ( 2 == lPropID ) {
						return m_SearchResponse.GetKWICFieldsAsObject(lRowIndex, lPropID);
					}
						// Otherwise return the field
					else {
						return m_SearchResponse.GetFieldsAsObject(lRowIndex, lPropID);
					}
				}
				return null;
			}
			catch ( Exception ex ) {
				String error = Global.DescribeFuncForError(ex, "PTFederatedSearchAgent.GetFieldsAsObject",
					"lRowIndex", lRowIndex, "lPropID", lPropID);
				logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		virtual public String GetCardImageURL(int lRowIndex, String strImageServerURL)
		{
			try {
				// Produce the URL to the Card Image Server
				String result = null;
				CheckSearchPerformed();
				if (null != m_SearchResponse)
				{
					String strIconData = m_SearchResponse.GetFieldsAsString(lRowIndex, 7);
					String strURL = strImageServerURL;
				
					// icondata blank 							===> return ""
					// icondata specifies CSR ICON ID 1234 		===> <image server URL>sml1234.gif
					if ( strIconData.Length > 0 ) {
						strURL = strURL + "sml" + strIconData + ".gif";
						result = strURL;
					}
					else {
						result = "";
					}
				}
				return result;
			}
			catch ( Exception ex ) {
				String error = Global.DescribeFuncForError(ex, "PTFederatedSearchAgent.GetCardImageURL",
					"lRowIndex", lRowIndex, "strImageServerURL", strImageServerURL);
				logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		virtual public String GetDocumentURL(int lRowIndex)
		{							
			try {
				// We should not have gotten this far if the search failed...
				CheckInitialized();
				CheckSearchPerformed();
				if (null != m_SearchResponse) {
					// <portal URL>?Token=<TOKEN> 
					// where <TOKEN> is  
					// FEDSEARCH_REQUESTINGPORTAL:FEDSEARCH_REQUESTINGUSER:FEDSEARCH_EXPIRES:FEDSEARCH_CARDID encrypted with key FEDSEARCH_KEY, and URL-encoded.

					// Outermost portal URL
					String strBaseServletURL = (String)m_AdminInternalSession.GetServerConfigParameter(4);

					
					// Base URL
					String strURL = strBaseServletURL + "?Token=";

					// Construct the token
					// PTC_PBAGFORMAT =										0x1F42
					// PTC_FEDSEARCH_REQUESTINGPORTAL =						"firstportal"
					IXPPropertyBag pbToken = PortalObjectsFactory.CreatePropertyBag();
					pbToken.Write("PTC_PBAGFORMAT", 0x1F42);
					pbToken.Write("PTC_FEDSEARCH_REQUESTINGPORTAL", m_FederatedPortal.GetFederatedPortalIdentity());
			
					// PTC_FEDSEARCH_INNERBAG_REQUESTINGPORTAL =			"firstportal"		(double internal checking)	
					// PTC_FEDSEARCH_REQUESTINGUSER =					51234				(we need to trust it on this end)	
					// PTC_FEDSEARCH_EXPIRES =							"2004-12-31 05:00:00 GMT"	(should match up to the dockey policy)
					// PTC_FEDSEARCH_CARDID =							"SIR5442"			(we'll need it during doc time)
					IXPPropertyBag pbInnerTokenBag = PortalObjectsFactory.CreatePropertyBag();
					// The portal identity is written both inside the encrypted bag and in the
					// clear outer bag. This lets the receiving side compare the two and reject a
					// token whose outer identity was altered.
					pbInnerTokenBag.Write("PTC_FEDSEARCH_INNERBAG_REQUESTINGPORTAL", m_FederatedPortal.GetFederatedPortalIdentity());
					pbInnerTokenBag.Write("PTC_FEDSEARCH_REQUESTINGUSER", m_lRequestingUserID);
					int lFedSearch_ExpireMinutes = m_FederatedPortal.GetExpirationMinutes();
					// Expiry is the current time plus the portal's minutes times 60000
					// milliseconds. For example, 30 minutes adds 1,800,000 ms. The long literal
					// keeps the multiplication in 64-bit arithmetic.
					XPDateTime dtNow = new XPDateTime(XPSystem.GetCurrentTimeMilliSec() + (60000L*lFedSearch_ExpireMinutes));					
					pbInnerTokenBag.Write("PTC_FEDSEARCH_EXPIRES", dtNow);

					// Extract CardID, since we need it in the next request:
					String strCardID = m_SearchResponse.GetFieldsAsString( lRowIndex, 51);
					pbInnerTokenBag.Write("PTC_FEDSEARCH_CARDID", strCardID);

					// Store the smaller sub-bag in the outer bag
					String strTokenInnerBag = pbInnerTokenBag.SaveToXML(XPBOOL.XPB_FALSE);
					String strKey = m_FederatedPortal.GetOpenDocKey();
					// Only the inner bag is encrypted, using the portal's document key. The outer
					// bag stays readable, so the receiver can tell which portal's key to use for
					// decryption.
					String strEncryptedInnerToken = EncryptToken(strTokenInnerBag, strKey);

					pbToken.Write("PTC_FEDSEARCH_INNERBAG", strEncryptedInnerToken);

					// Serialize the encrypted document token parameter
					String strTokenOuterBag = pbToken.SaveToXML(XPBOOL.XPB_FALSE);

					// Url-encode the token and append it to the document URL
					strTokenOuterBag = XPHttpUtility.UrlEncode(strTokenOuterBag, "utf-8");
					String strTargetURL = strURL + strTokenOuterBag;

					return strTargetURL;
				}
				return null;
			}
			catch ( Exception ex ) {
				String error = Global.DescribeFuncForError(ex, "PTFederatedSearchAgent.GetDocumentURL",
					"lRowIndex", lRowIndex);
				logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}
	}
}
