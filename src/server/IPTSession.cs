/*
 * Represents a connected user session and hands out server objects. A session opens through
 * Connect with a user ID or name, as the current user, or with numeric credentials. It then
 * supplies object managers for each object class, the catalog, scheduler, search request and
 * factory, registries and global objects. It also carries typed session settings, can impersonate
 * another user or clone itself, exchanges reconnect tokens, and reads or writes serialized
 * property bags matched by file name pattern.
 */
using System ;
using com.dalrilia.openfoundation.util ;
using com.dalrilia.openkernel.http;
using com.dalrilia.server.search;


namespace com.dalrilia.server
{
	public interface IPTSession : IPTUnknown
	{
		// NOTE :
		// It is necessary to declare these methods as 'System.Object' types.
		// Otherwise the COM Interop, on which these declarations are based, will
		// not work properly.

		void Connect(int iUserID, String strPassword, Object SecurityProviderInfo);
		/// <summary>
		/// Works like the ID overload but names the user instead of giving a numeric ID.
		/// </summary>
		void Connect(String strUserName, String strPassword, Object SecurityProviderInfo);
		void ConnectAsCurrentUser(Object SecurityProviderInfo);

		IPTUser GetUser();
		IPTCatalog GetCatalog();
		IPTScheduler GetScheduler();
		IPTObjectManager GetDataSources();
		IPTObjectManager GetFilters();
		IPTObjectManager GetProperties();
		IPTObjectManager GetCrawlers();
		IPTObjectManager GetSavedSearches();
		IPTObjectManager GetDocumentTypes();
		IPTObjectManager GetUsers();
		IPTObjectManager GetUserGroups();
		IPTObjectManager GetAuthSources();
		IPTObjectManager GetTaxonomists();
		IPTObjectManager GetGadgets();
		IPTSearchRequest GetSearchRequest();
		IPTSearchFactory GetSearchFactory();
		/// <summary>
		/// Returns Object, so the caller must cast the result to the interface it expects.
		/// </summary>
		Object OpenRegistry(int iRegistryID);
		/// <summary>
		/// bLockInitially chooses whether the global object is locked as it is opened.
		/// </summary>
		Object OpenGlobalObject(int iObjectID, bool bLockInitially);
		/// <summary>
		/// Returns the object manager for the given object class ID.
		/// </summary>
		IPTObjectManager GetObjectManagers(int iObjectClass);

		String GetServerName();
		void SetServerName(String strServerName);

		int GetSettingsAsInt(int iSetting);
		String GetSettingsAsString(int iSetting);
		XPDateTime GetSettingsAsXPDateTime(int iSetting);

		void SetSettings(int iSetting, int iValue);
		void SetSettings(int iSetting, String strValue);
		void SetSettings(int iSetting, XPDateTime ptdtValue);
		
		/// <summary>
		/// Returns a session that acts as another user, chosen by ID here or by name in the next
		/// overload.
		/// </summary>
		IPTSession ImpersonateUser(int iUserID);
		IPTSession ImpersonateUser(String strUserName);

		IPTSessionInfo GetSessionInfo();
		IPTLogAnalysis GetLogAnalysis();

		IXPPropertyBag GetEmptyPropertyBag();
		String GetVersion();
		XPDateTime GetBuildDate();
		/// <summary>
		/// The integer class ID form; the string overload below takes the class ID as text.
		/// </summary>
		Object CreateObject(int iClassID);

		// NOTE :
		// It is necessary to declare these methods as 'Object' types.
		// Otherwise the COM intercop, on which these declarations are based, will
		// not work properly.
		Object CreateObject(String strClassID);
		void ChangePassword(String strOldPassword, String strNewPassword);
		IPTObjectManager GetCommunities();
		IPTObjectManager GetInvitations();
		IPTObjectManager GetGadgetContentServers();
		IPTObjectManager GetFederatedPortals();
		IPTStates GetStates();
		IPTMyPages GetMyPages();
		/// <summary>
		/// Needs the real password and the security provider info, the same shape of credentials
		/// that NumericConnect takes.
		/// </summary>
		void ChangeNumericPassword(String strRealPassword, String strNewNumericPassword, Object SecurityProviderInfo);
		void ChangeNumericUserName(String strNewNumericUserName);
		void NumericConnect(String strNumericUserName, String strNumericPassword, Object SecurityProviderInfo);
		IPTObjectManager GetUserInterfaces();

		IPTUserInfo GetUserInfo();
		IPTAdminCatalog GetAdminCatalog();
		IPTObjectManager GetCommunityTemplates();
		IPTObjectManager GetGadgetBundles();
		IPTObjectManager GetPages();
		IPTObjectManager GetPageTemplates();
		IPTObjectManager GetGadgetTemplates();
		IPTObjectManager GetSiteMapFolders();
		/// <summary>
		/// Takes a token string of the kind GetToken issues, which is requested with a lifetime in
		/// minutes.
		/// </summary>
		void Reconnect(String strToken);
		String GetToken(int iLifetimeMinutes);
		void MonitorSuspendResumeScheduleForJob(int iJobID, bool bOnOff);
		IPTObjectManager GetWebServices();
		IPTObjectManager GetExternalOperations();
		IPTObjectManager GetProfilePages();
		IPTObjectManager GetProfileSections();
		IPTObjectManager GetProfileSources();
		// Subportals
		IPTObjectManager GetSubPortals();
		IPTObjectManager GetGuestLogins();

		/// <summary>
		/// The three serialized bag reads share a file name pattern plus an index, so the count
		/// returned here bounds the index passed to the next two.
		/// </summary>
		int GetNumberOfSerializedPropertyBags(String strFileNamePattern);
		String GetSerializedPropertyBagName(String strFileNamePattern, int nIndex);
		IXPPropertyBag GetSerializedPropertyBag(String strFileNamePattern, int nIndex);	 
		/// <summary>
		/// Writes a bag under an explicit file name, which the pattern-based reads above can then
		/// match.
		/// </summary>
		void CreateSerializedPropertyBag(String FileName, IXPPropertyBag bag);
		IPTObjectManager GetExpressions();
		IPTBulkSubscriber GetBulkSubscriber();

		/// <summary>
		/// Return HttpSession from the current session
		/// </summary>
		IOKHttpSession GetHttpUserSession();

		/// <summary>
		/// Returns another session derived from this one.
		/// </summary>
		IPTSession CloneSession() ;
	}
}
