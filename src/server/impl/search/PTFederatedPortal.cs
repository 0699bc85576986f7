/*
 * Holds one federated search configuration and persists it three ways: through a property bag in
 * Serialize, through migration elements in Export and Import, and through direct SQL in the static
 * web-service and upgrade helpers. Loading fills the persisted fields, decrypts the stored
 * passwords with a key built from both portal identities, rebuilds the typed user-group map, and
 * then passes the provider CLSID and config bag to the private Initialize. That Initialize creates
 * the search provider and, if the cached web service reports enabled, initializes it. Most setters
 * take the synchronize lock, validate, and mark the object dirty. GetSearchName turns a user and
 * their group IDs into the name sent to the remote search. The two static upgrade methods must run
 * in order: the query step registers per-object parameters whose names the perform step reads
 * back.
 */
using System;
using System.Security.Cryptography;

using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.security;
using com.dalrilia.openfoundation.util;

using com.dalrilia.openkernel;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;

using com.dalrilia.openlog;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.users;

namespace com.dalrilia.server.impl.search
{
	/// <summary>
	/// Most mutators run under the base class's GetSynchronizeLock; the few that do not (passwords,
	/// settings, the open-doc flag, the cached web service) each write a single field.
	/// </summary>
	public class PTFederatedPortal : PTBaseObject, IPTFederatedPortal, IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
	{
		/// <summary>
		/// Provider CLSID that marks an incoming-only portal. Such a portal may be stored without a
		/// web service ID, gets null from GetFederatedSearchProvider, skips provider setup in
		/// Initialize, and uses this value as its image UUID.
		/// </summary>
		public const string PT_FEDERATEDPORTAL_INCOMINGONLY_CLSID = "{16153543-D12F-460F-9331-E7F1595F3A1E}";
		/// <summary>
		/// Parameters are bound by position in UpdateLastModifiedForWebService: date first, then
		/// user ID, then web service ID.
		/// </summary>
		private const string g_szUpdateLastModifiedForWebService = "UPDATE PTFedPortals Set LASTMODIFIED=?, LASTMODIFIEDBY=? WHERE WEBSERVICEID=?";
		/// <summary>
		/// Used only as an existence test by FedPortalUsesWebService.
		/// </summary>
		private const string g_szWebServiceIsUsedFedPortal = "SELECT OBJECTID FROM PTFEDPORTALS WHERE WEBSERVICEID=? ";

		/// <summary>
		/// Shared by all instances; the catch block of each public wrapper method logs a warning
		/// here before rethrowing.
		/// </summary>
		internal static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search,
																					typeof(PTFederatedPortal));

		/// <summary>
		/// Name returned by GetSearchName when the user groups map is on but none of the user's
		/// groups appears in it.
		/// </summary>
		private const string PT_FEDSEARCH_GUESTNAME = "Guest";

		/// <summary>
		/// Default for m_lExpirationMinutes, and also the number of random digits GenerateRandomKey
		/// emits.
		/// </summary>
		private const int PT_FEDSEARCH_DEFAULT_EXPIRATIONMINUTES = 20;
		/// <summary>
		/// Default for m_lTimeoutSeconds, used when a stored bag or migration element has no
		/// TIMEOUTSECONDS entry.
		/// </summary>
		private const int PT_FEDSEARCH_DEFAULT_TIMEOUTSECONDS = 30;

		/// <summary>
		/// Upper-cased by SetSearchProviderCLSID, compared case-insensitively against the
		/// incoming-only CLSID in most places, and passed to ProvidersFactory to build the
		/// provider.
		/// </summary>
		private string m_strSearchProviderCLSID;

		/// <summary>
		/// Opaque integer flags, stored and returned unchanged; defaults to 0 when absent from a
		/// bag or element.
		/// </summary>
		private int m_lSettings;

		/// <summary>
		/// Created on demand by GetFederatedSearchProvider or SetProviderInfo, or up front by the
		/// private Initialize; GetProviderInfo throws while it is null.
		/// </summary>
		private IPTFederatedSearchProvider m_spSearchProvider;
		/// <summary>
		/// Provider configuration bag. SetProviderInfo replaces it with a clone, and Serialize
		/// writes it only when it is non-null.
		/// </summary>
		private IXPPropertyBag m_spbagConfig;

		/// <summary>
		/// Boxed auth source and user group IDs. When set through their setters, each ID has passed
		/// an access check; values loaded from a bag or element are taken as stored.
		/// </summary>
		private object[] m_vsaExposedAuthSources;
		private object[] m_vsaExposedUserGroups;

		/// <summary>
		/// Persisted halves of the user groups map: entry i of the ID array pairs with entry i of
		/// the names array.
		/// </summary>
		private object[] m_vsaUserGroupIDs;
		private object[] m_vsaUserNames;

		/// <summary>
		/// Typed copies of the two map arrays. Only CreateUserGroupsMap rebuilds them, and
		/// GetSearchName reads them; they stay null until that method first runs.
		/// </summary>
		private int[] m_arrUserGroupIDs;
		private String[] m_arrUserNames;

		/// <summary>
		/// Both identities are upper-cased by their setters and form part of the password
		/// encryption key, so stored passwords decrypt only under the identities they were
		/// encrypted with.
		/// </summary>
		private string m_strThisPortalIdentity;
		private string m_strFederatedPortalIdentity;

		/// <summary>
		/// Setters reject negatives, but values loaded from a bag or element are not checked.
		/// </summary>
		private int m_lExpirationMinutes;
		private int m_lTimeoutSeconds;
		/// <summary>
		/// Persisted as the integer 1 or 0 and defaults to true when absent.
		/// </summary>
		private bool m_bAllowGuestAccess;
		/// <summary>
		/// When true, GetSearchName resolves names through the group map and falls back to the
		/// guest name instead of using the user's own name.
		/// </summary>
		private bool m_bUseUserGroupsMap;

		/// <summary>
		/// One-way switch set by AllowOpenDocKeyToBeReturned. Until it is set, the open-doc key and
		/// both passwords read back as asterisks.
		/// </summary>
		private bool m_bAllowOpenDocKeyToBeReturned;
		/// <summary>
		/// Filled by GenerateRandomKey whenever it is empty at store, load, export or import time,
		/// so a persisted key is never empty.
		/// </summary>
		private string m_strOpenDocKey;
		/// <summary>
		/// Held as plaintext in memory; it is encrypted only on the way out, by Serialize and
		/// Export.
		/// </summary>
		private string m_strPortalAuthenticationPassword;
		private string m_strGuestPassword;

		/// <summary>
		/// -1 means no web service. Storing with -1 is rejected unless the portal is incoming-only.
		/// </summary>
		private int m_lWebServiceID;
		/// <summary>
		/// Set only through SetWebServiceFromCache; the private Initialize asks it whether the
		/// service is enabled before initializing the provider.
		/// </summary>
		private IPTWebService m_spWebService;

		/// <summary>
		/// Builds an unsaved portal with defaults: incoming-only image UUID, 20-minute expiration,
		/// 30-second timeout, guest access on, no group map and no web service. The guest password
		/// is left null, which EncryptForDatabase treats as empty.
		/// </summary>
		public PTFederatedPortal(IInternalManagedObjectServerContext sc, InternalSession internalSession):base(sc, internalSession)
		{
			SetName("New Federated Search");
			SetDescription("");
			m_strSearchProviderCLSID = "";

			m_strOpenDocKey = "";
			m_strPortalAuthenticationPassword = "";

			SetImageUUID(PT_FEDERATEDPORTAL_INCOMINGONLY_CLSID);
			m_strThisPortalIdentity = "";
			m_strFederatedPortalIdentity = "";
			m_lExpirationMinutes = PT_FEDSEARCH_DEFAULT_EXPIRATIONMINUTES;
			m_lTimeoutSeconds = PT_FEDSEARCH_DEFAULT_TIMEOUTSECONDS;
			m_bAllowGuestAccess = true;
			m_bUseUserGroupsMap = false;

			m_lSettings = 0;

			m_spSearchProvider = null;
			m_spbagConfig = null;
			SetReadOnly(false);

			m_bAllowOpenDocKeyToBeReturned = false;
			m_lWebServiceID = -1;
			m_vsaExposedAuthSources = new object[0];
			m_vsaExposedUserGroups = new object[0];
			m_vsaUserGroupIDs = new object[0];
			m_vsaUserNames = new object[0];
		}


		/// <summary>
		/// Stores or loads the full state through one bag. Order matters on both sides: the
		/// identities are written or read before the passwords are encrypted or decrypted, because
		/// GetEncryptionKey is built from them. After either branch, CreateUserGroupsMap rebuilds
		/// the typed map and throws if the two map arrays differ in length. The config bag is
		/// handled last; on load it goes to Initialize, which may create and initialize the search
		/// provider.
		/// </summary>
		public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			base.Serialize(spBag, bStoring);
			if(bStoring)
			{
				// Only incoming-only portals may be stored without a web service. This comparison
				// is exact, case included, unlike the case-insensitive CLSID checks elsewhere in
				// the class.
				if(m_lWebServiceID == -1 && !PT_FEDERATEDPORTAL_INCOMINGONLY_CLSID.Equals(m_strSearchProviderCLSID))
				{
					ThrowException("PTFederatedPortal::Serialize: Unable to store Federated Portal without Web Service ID set.",Global.PT_E_INVALIDARG);
				}

				// encrypt the password fields
				string szEncryptedPortalAuthPassword = EncryptForDatabase(m_strPortalAuthenticationPassword,
					GetEncryptionKey());
				string szEncryptedGuestPassword = EncryptForDatabase(m_strGuestPassword,
					GetEncryptionKey());

				// A missing open-doc key is generated before saving, so the stored value is never
				// empty; the new key also stays in memory.
				if(null == m_strOpenDocKey || m_strOpenDocKey.Length == 0)
				{
					m_strOpenDocKey = GenerateRandomKey();
				}

				// These key names must match the ones read in the load branch below. The upgrade
				// code also reads CONFIGPROPERTYBAG under the same name.
				PTBasePersist.PXSTRING_SAVE(spBag, "SEARCHPROVCLSID", m_strSearchProviderCLSID);

				PTBasePersist.PXSTRING_SAVE(spBag, "THISPORTALID", m_strThisPortalIdentity);
				PTBasePersist.PXSTRING_SAVE(spBag, "FEDERATEDPORTALID", m_strFederatedPortalIdentity);
				PTBasePersist.PXSTRING_SAVE(spBag, "OPENDOCKEY", m_strOpenDocKey);
				PTBasePersist.PXSTRING_SAVE(spBag, "PORTALAUTHPASSWORD", szEncryptedPortalAuthPassword);
				PTBasePersist.PXSTRING_SAVE(spBag, "GUESTPASSWORD", szEncryptedGuestPassword);

				PTBasePersist.PXINT_SAVE(spBag, "EXPIRATIONMINUTES", m_lExpirationMinutes);
				PTBasePersist.PXINT_SAVE(spBag, "TIMEOUTSECONDS", m_lTimeoutSeconds);

				PTBasePersist.PXARRAY1D_SAVE(spBag, "EXPOSEDAUTHSOURCES", m_vsaExposedAuthSources);
				PTBasePersist.PXARRAY1D_SAVE(spBag, "EXPOSEDUSERGROUPS", m_vsaExposedUserGroups);

				// Booleans are persisted as 1 or 0, and the load branch treats any non-zero value
				// as true.
				PTBasePersist.PXINT_SAVE(spBag, "ALLOWGUESTACCESS", m_bAllowGuestAccess==true ? 1 : 0);
				PTBasePersist.PXINT_SAVE(spBag, "USEUSERGROUPSMAP", m_bUseUserGroupsMap==true ? 1 : 0);

				PTBasePersist.PXARRAY1D_SAVE(spBag, "MAPUSERGROUPIDS", m_vsaUserGroupIDs);
				PTBasePersist.PXARRAY1D_SAVE(spBag, "MAPUSERNAMES", m_vsaUserNames);

				// Read through GetWebServiceID, which takes the synchronize lock.
				PTBasePersist.PXINT_SAVE(spBag, "WEBSERVICEID", GetWebServiceID());

				PTBasePersist.PXINT_SAVE(spBag, "SETTINGS", m_lSettings);
			}
			else
			{
				// Missing entries fall back to the third argument, so a bag without an entry still
				// loads, with the constructor's defaults.
				m_strSearchProviderCLSID = PTBasePersist.PXSTRING_LOAD(spBag, "SEARCHPROVCLSID", "");

				m_strThisPortalIdentity = PTBasePersist.PXSTRING_LOAD(spBag, "THISPORTALID", "");
				m_strFederatedPortalIdentity = PTBasePersist.PXSTRING_LOAD(spBag, "FEDERATEDPORTALID", "");
				m_strOpenDocKey = PTBasePersist.PXSTRING_LOAD(spBag, "OPENDOCKEY", "");
				string szEncryptedPortalAuthPassword = PTBasePersist.PXSTRING_LOAD(spBag, "PORTALAUTHPASSWORD", "");
				string szEncryptedGuestPassword = PTBasePersist.PXSTRING_LOAD(spBag, "GUESTPASSWORD", "");

				m_lExpirationMinutes = PTBasePersist.PXINT_LOAD(spBag, "EXPIRATIONMINUTES", PT_FEDSEARCH_DEFAULT_EXPIRATIONMINUTES);
				m_lTimeoutSeconds = PTBasePersist.PXINT_LOAD(spBag, "TIMEOUTSECONDS", PT_FEDSEARCH_DEFAULT_TIMEOUTSECONDS);

				// The current array is passed as the fallback, so an absent entry keeps whatever
				// the field already holds.
				m_vsaExposedAuthSources = PTBasePersist.PXARRAY1D_LOAD(spBag, "EXPOSEDAUTHSOURCES", m_vsaExposedAuthSources);
				m_vsaExposedUserGroups = PTBasePersist.PXARRAY1D_LOAD(spBag, "EXPOSEDUSERGROUPS", m_vsaExposedUserGroups);

				// Guest access defaults to on and the group map to off when the bag has no entry.
				m_bAllowGuestAccess = PTBasePersist.PXINT_LOAD(spBag, "ALLOWGUESTACCESS", 1)==0 ? false : true;
				m_bUseUserGroupsMap = PTBasePersist.PXINT_LOAD(spBag, "USEUSERGROUPSMAP", 0)==0 ? false : true;

				m_vsaUserGroupIDs = PTBasePersist.PXARRAY1D_LOAD(spBag, "MAPUSERGROUPIDS", m_vsaUserGroupIDs);
				m_vsaUserNames = PTBasePersist.PXARRAY1D_LOAD(spBag, "MAPUSERNAMES", m_vsaUserNames);

				// -1 is the no-web-service marker, the same value the store branch rejects for
				// portals that are not incoming-only.
				m_lWebServiceID = PTBasePersist.PXINT_LOAD(spBag, "WEBSERVICEID", -1);

				// decrypt the password fields
				m_strPortalAuthenticationPassword = DecryptFromDatabase(szEncryptedPortalAuthPassword,
					GetEncryptionKey());
				m_strGuestPassword = DecryptFromDatabase(szEncryptedGuestPassword,
					GetEncryptionKey());

				// Loading also fills an empty open-doc key. The new key reaches the database only
				// on the next store.
				if(null == m_strOpenDocKey || m_strOpenDocKey.Length == 0)
				{
					m_strOpenDocKey = GenerateRandomKey();
				}

				m_lSettings = PTBasePersist.PXINT_LOAD(spBag, "SETTINGS", 0);
			}

			// create the user groups map
			CreateUserGroupsMap();

			// The config bag is written only if one exists. On load, a fresh bag is passed as the
			// fallback for an absent entry.
			if (bStoring)
			{
				if(null!=m_spbagConfig)
				{
					PTBasePersist.PXPROPERTYBAG_SAVE(spBag, "CONFIGPROPERTYBAG", m_spbagConfig);
				}
				// The image UUID is written directly to the bag; the load branch does not read it
				// back here, but Initialize may set it.
				spBag.Write("IMAGEUUID",GetImageUUID());
			}
			else
			{
				m_spbagConfig=PortalObjectsFactory.CreatePropertyBag();
				m_spbagConfig = PTBasePersist.PXPROPERTYBAG_LOAD(spBag,"CONFIGPROPERTYBAG",m_spbagConfig);
				// Runs only after every field is loaded, the identities included, because
				// Initialize passes m_strThisPortalIdentity to the provider.
				Initialize(m_strSearchProviderCLSID,m_spbagConfig);
			}
		}

		/// <summary>
		/// Class ID 46 is the same value the upgrade code passes to LoadObjectProperties for these
		/// rows. As in every public method here, errors are described with the method name and
		/// arguments, logged as warnings and rethrown wrapped in XPException. An exception raised
		/// by ThrowException inside the try is therefore wrapped a second time.
		/// </summary>
		public override int GetClassID()
		{
			try
			{
				return 46;
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetClassID");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual bool GetAllowGuestAccess()
		{
			try
			{
				return m_bAllowGuestAccess;
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetAllowGuestAccess");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual int GetExpirationMinutes()
		{
			try
			{
				return m_lExpirationMinutes;
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetExpirationMinutes");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Returns the live array under the lock, not a copy, so element changes by a caller alter
		/// the portal's state directly.
		/// </summary>
		public virtual object[] GetExposedAuthSources()
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					return m_vsaExposedAuthSources;
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetExposedAuthSources");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual object[]  GetExposedUserGroups()
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					return m_vsaExposedUserGroups;
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetExposedUserGroups");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual string GetFederatedPortalIdentity()
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					return m_strFederatedPortalIdentity;
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetFederatedPortalIdentity");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Returns null for an incoming-only portal, matched case-insensitively. Otherwise it
		/// creates the provider on the first call and caches it in m_spSearchProvider for later
		/// calls.
		/// </summary>
		public virtual IPTFederatedSearchProvider GetFederatedSearchProvider()
		{
			try
			{
				if(0 == XPStringUtility.CompareIgnoreCase(m_strSearchProviderCLSID, PT_FEDERATEDPORTAL_INCOMINGONLY_CLSID))
				{
					return null;
				}
				if(null==m_spSearchProvider)
				{
					m_spSearchProvider=CreateSearchProvider();
				}
				return m_spSearchProvider;
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetFederatedSearchProvider");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// The open-doc key and both passwords share one gate: they come back in plaintext only
		/// after AllowOpenDocKeyToBeReturned, and as eight asterisks otherwise.
		/// </summary>
		public virtual string GetGuestPassword()
		{
			try
			{
				if(m_bAllowOpenDocKeyToBeReturned)
				{
					return m_strGuestPassword;
				}
				else
				{
					return "********";
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetGuestPassword");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual string GetOpenDocKey()
		{
			try
			{
				if(m_bAllowOpenDocKeyToBeReturned)
				{
					return m_strOpenDocKey;
				}
				else
				{
					return "********";
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetOpenDocKey");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual string GetPortalAuthPassword()
		{
			try
			{
				if(m_bAllowOpenDocKeyToBeReturned)
				{
					return m_strPortalAuthenticationPassword;
				}
				else
				{
					return "********";
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetPortalAuthPassword");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Requires the provider to exist already and creates an empty config bag if there is none.
		/// The live bag is returned, not a copy, so the object is marked dirty up front; changes
		/// the caller makes to the bag are written on the next store.
		/// </summary>
		public virtual IXPPropertyBag GetProviderInfo()
		{
			try
			{
				if (null == m_spSearchProvider)
				{
					ThrowException("FederatedPortal has not yet been initialized.",-2147205117);
				}

				if (null == m_spbagConfig)
				{
					m_spbagConfig=PortalObjectsFactory.CreatePropertyBag();
				}

				SetDirty(true);
				return m_spbagConfig;
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetProviderInfo");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Resolves the user name sent to the remote portal. With the map on, the result is either
		/// a mapped name or the guest name, and the user object is not consulted. With the map off,
		/// the result is the user's name with its auth source prefix removed. vsaUserGroupIDs is
		/// read only when the map is on.
		/// </summary>
		public virtual string GetSearchName(IPTUser pUser, object vsaUserGroupIDs)
		{
			try
			{
				String retVal = null;
				bool bFound = false;

				// First, try to find the user group to which this user actually belongs (in user groups map 'GroupIDs + Names')
				if (m_bUseUserGroupsMap)
				{
					// The caller's group IDs may arrive as boxed objects or plain ints. Both forms
					// are normalized into an object array, null becomes empty, and any other type
					// throws invalid-argument.
					object [] saUserGroupIDsFromSearch = new object[0];

					if (vsaUserGroupIDs != null)
					{
						if (vsaUserGroupIDs is object[])
						{
							saUserGroupIDsFromSearch = (object[]) vsaUserGroupIDs;
						}
						else if (vsaUserGroupIDs is int[])
						{
							int [] arrUserGroupIDsFromSearch = (int[]) vsaUserGroupIDs;
							saUserGroupIDsFromSearch = new object[arrUserGroupIDsFromSearch.Length];
							for (int i=0; i<arrUserGroupIDsFromSearch.Length; i++)
							{
								saUserGroupIDsFromSearch[i] = arrUserGroupIDsFromSearch[i];
							}
						}
						else
						{
							ThrowException("Invalid list of User GroupIDs. Should be a 1D array of group IDs.",
								Global.PT_E_INVALIDARG);
						}
					}

					// The caller's IDs become hashtable keys with placeholder values, so the loop
					// below tests membership with lookups rather than a nested scan. Duplicate IDs
					// simply overwrite the same key.
					XPHashtable htblUserGroupIDs = new XPHashtable();
					for (int i=0; i<saUserGroupIDsFromSearch.Length; i++)
					{
						Object obj = new Object();
						int id = XPConvert.ToInteger(saUserGroupIDsFromSearch[i]);
						htblUserGroupIDs.PutElement(id, obj);
					}

					// Map entries are scanned in stored order, and the first one whose ID the user
					// holds wins. Example: map IDs [5, 9], names ["a", "b"], user groups [9, 5]:
					// index 0 holds ID 5, which is present, so the result is "a".
					for (int i=0; i<m_arrUserGroupIDs.Length; i++)
					{
						int id = m_arrUserGroupIDs[i];
						if (htblUserGroupIDs.GetElement(id) != null)
						{
							// user is a member of a group specified in the user groups map, use that name
							bFound = true;
							retVal = m_arrUserNames[i];
						}
						if (bFound) break;
					}
				}

				// Second, add 'Guest' mapping if guest access is ok and we haven't found the user's group membership in the mapping
				if (!bFound && m_bUseUserGroupsMap)
				{
					// With the map on, any user outside every mapped group gets the guest name.
					// That includes a call with null or empty group IDs.
					retVal = PT_FEDSEARCH_GUESTNAME;
				}

				// Third, if no mapping exists, use user's name without authentication source prefix
				else if (!bFound)
				{
					// The user object must also be a server context, so that its session can open
					// the user's auth source.
					IPTServerContext sc = (IPTServerContext) pUser;
					if (null==sc)
					{
						ThrowException("Invalid user.  Unable to get a valid server context for the user.",Global.PT_E_INVALIDARG);
					}
					int authSourceID = pUser.GetAuthenticationSourceID();

					IPTAuthSource spAuthSource = (IPTAuthSource) sc.GetSession().GetAuthSources().Open(authSourceID,false);
					string strAuthSourcePrefix = spAuthSource.GetPrefixString() + "\\";
					string strUserName = ((IPTLocalizable) pUser).GetName();

					if (0 != XPStringUtility.IndexOf(strUserName,strAuthSourcePrefix))
					{
						retVal = strUserName;
					}
					else
					{
						retVal = XPStringUtility.Substring(strUserName, strAuthSourcePrefix.Length);
					}
				}

				return retVal;
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetSearchName","pUser",pUser,"vsaUserGroupIDs",vsaUserGroupIDs);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual string GetSearchProviderCLSID()
		{
			try
			{
				lock(GetServerContext())
				{
					return m_strSearchProviderCLSID;
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetSearchProviderCLSID");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual int GetSettings()
		{
			try
			{
				return m_lSettings;
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetSettings");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual string GetThisPortalIdentity()
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					return m_strThisPortalIdentity;
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetThisPortalIdentity");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual int GetTimeoutSeconds()
		{
			try
			{
				return m_lTimeoutSeconds;
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetTimeoutSeconds");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual bool GetUseUserGroupsMap()
		{
			try
			{
				return m_bUseUserGroupsMap;
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetUseUserGroupsMap");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Returns the persisted boxed IDs, not the typed array that GetSearchName uses.
		/// </summary>
		public virtual object[]  GetUserGroupsMap_GroupIDs()
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					return m_vsaUserGroupIDs;
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetUserGroupsMap_GroupIDs");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual object[]  GetUserGroupsMap_Names()
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					return m_vsaUserNames;
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetUserGroupsMap_Names");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual int GetWebServiceID()
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					return m_lWebServiceID;
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.GetWebServiceID");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Public overload that only records the web service ID and marks the object dirty. Unlike
		/// the private Initialize(string, bag), it does not touch the provider.
		/// </summary>
		public virtual void Initialize(int lWebServiceID)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					m_lWebServiceID = lWebServiceID;
					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.Initialize", "lWebServiceID",lWebServiceID);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual void SetAllowGuestAccess(bool bAllowGuestAccess)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					m_bAllowGuestAccess = bAllowGuestAccess;
					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetAllowGuestAccess", "bAllowGuestAccess",bAllowGuestAccess);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Zero is accepted and only negatives throw; when one does, the field is left unchanged.
		/// </summary>
		public virtual void SetExpirationMinutes(int lExpirationMinutes)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					if(lExpirationMinutes < 0)
					{
						ThrowException("Invalid value " + lExpirationMinutes + " for expiration minutes.  Expiration minutes must be >= 0.",
							Global.PT_E_INVALIDARG);
					}
					m_lExpirationMinutes = lExpirationMinutes;
					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetExpirationMinutes", "lExpirationMinutes",lExpirationMinutes);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Copies the input into a new array while checking each ID with a fresh
		/// PTAuthSourceManager against the current internal session. Any ID whose check returns
		/// below 7 aborts the whole call, and the field is replaced only after every ID passes.
		/// Null clears the list to empty.
		/// </summary>
		public virtual void SetExposedAuthSources(object[]  vsaExposedAuthSources)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					if(null == vsaExposedAuthSources)
					{
						m_vsaExposedAuthSources = new object[0];
						return;
					}

					object []arrIn = vsaExposedAuthSources;
					object []arrOut = new object[arrIn.Length];

					for(int i=0;i<arrIn.Length;i++)
					{
						object obj = arrIn[i];
						arrOut[i] = obj;

						int iAuthSourceID = XPConvert.ToInteger(obj);
						PTAuthSourceManager pmAuthSources = new PTAuthSourceManager(GetInternalSession());
						int nRetVal = pmAuthSources.CheckUserAccessToSingleObject(GetInternalSession(),iAuthSourceID);

						if(nRetVal < 7)
						{
							ThrowException("Invalid list of auth sources for federated portal.  The current user does not have write access to auth source " + iAuthSourceID,
								Global.PT_E_INVALIDARG);
						}
					}
					m_vsaExposedAuthSources = arrOut;
					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetExposedAuthSources", "vsaExposedAuthSources",vsaExposedAuthSources);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Boxes the ints and delegates, so the access checks and dirty marking happen in the
		/// object[] overload. The lock is entered again there, which C# lock allows on the same
		/// thread.
		/// </summary>
		public virtual void SetExposedAuthSources(int[]  vsaExposedAuthSources)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					object[] arrOut = new object[vsaExposedAuthSources.Length];
					for (int i=0; i<vsaExposedAuthSources.Length; i++)
					{
						arrOut[i] = vsaExposedAuthSources[i];
					}
					this.SetExposedAuthSources(arrOut);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetExposedAuthSources", "vsaExposedAuthSources",vsaExposedAuthSources);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Same shape as SetExposedAuthSources, but each ID is checked as a user group through
		/// PTUserGroupManager, with the same threshold of 7.
		/// </summary>
		public virtual void SetExposedUserGroups(object[]  vsaExposedUserGroups)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					if(null == vsaExposedUserGroups)
					{
						m_vsaExposedUserGroups = new object[0];
						return;
					}

					object []arrIn = vsaExposedUserGroups;
					object []arrOut = new object[arrIn.Length];

					for(int i=0;i<arrIn.Length;i++)
					{
						object obj = arrIn[i];
						arrOut[i] = obj;

						int iUserGroupID = XPConvert.ToInteger(obj);
						PTUserGroupManager pmUserGroups = new PTUserGroupManager(GetInternalSession());
						int nRetVal = pmUserGroups.CheckUserAccessToSingleObject(GetInternalSession(),iUserGroupID);
						if(nRetVal < 7)
						{
							ThrowException("Invalid list of groups for federated portal.  The current user does not have write access to group " + iUserGroupID,
								Global.PT_E_INVALIDARG);
						}
					}
					m_vsaExposedUserGroups = arrOut;
					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetExposedUserGroups", "vsaExposedUserGroups",vsaExposedUserGroups);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual void SetExposedUserGroups(int[]  vsaExposedUserGroups)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					object[] arrOut = new object[vsaExposedUserGroups.Length];
					for (int i=0; i<vsaExposedUserGroups.Length; i++)
					{
						arrOut[i] = vsaExposedUserGroups[i];
					}
					this.SetExposedUserGroups(arrOut);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetExposedUserGroups", "vsaExposedUserGroups",vsaExposedUserGroups);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Portals whose server-context object ID is 99 or below count as built-in and reject
		/// identity changes. The value is stored upper-cased, e.g. "abc" becomes "ABC". Because the
		/// identity is part of the encryption key, the next store encrypts the passwords under the
		/// new key.
		/// </summary>
		public virtual void  SetFederatedPortalIdentity(string bstrFederatedPortalIdentity)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					IPTServerContext pSC = GetServerContext();
					if(null != pSC)
					{
						int nObjectID = pSC.GetObjectID();
						if(nObjectID <= 99)
						{
							ThrowException("Cannot modify built-in federated portal.", -2147024891);
						}
					}
					
					m_strFederatedPortalIdentity = bstrFederatedPortalIdentity;
					m_strFederatedPortalIdentity = XPStringUtility.ToUpperCase(m_strFederatedPortalIdentity);
					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetFederatedPortalIdentity", "bstrFederatedPortalIdentity",bstrFederatedPortalIdentity);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Replaces only the in-memory plaintext; encryption happens when Serialize stores the
		/// object.
		/// </summary>
		public virtual void  SetGuestPassword(string bstrNewPassword)
		{
			try
			{
				m_strGuestPassword = bstrNewPassword;
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetGuestPassword");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual void  SetPortalAuthPassword(string bstrNewPassword)
		{
			try
			{
				m_strPortalAuthenticationPassword = bstrNewPassword;
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetPortalAuthPassword");
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Makes sure a provider exists for the current CLSID, then keeps a clone of the given bag,
		/// so later changes to the caller's bag do not reach this portal. The image UUID is taken
		/// from the provider.
		/// </summary>
		public virtual void  SetProviderInfo(IXPPropertyBag vProviderInfoBagAsXML)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					if (null == m_spSearchProvider)
					{
						m_spSearchProvider=ProvidersFactory.CreateSearchProvider(m_strSearchProviderCLSID);
						if (null == m_spSearchProvider)
						{
							ThrowException("Federated Portal was not able to instantiate the Provider.  Could not set Provider Info.",-2147467259);
						}
					}

					IXPPropertyBag spBag;

					// no longer validate the bag with Provider. We can set the property bag to whatever
					// the user passes in.  That will help us go to different versions of the federated
					// portal object without having to upgrade the DB.
					spBag = vProviderInfoBagAsXML;
					IXPPropertyBag spClonedBag=spBag.Clone();

					m_spbagConfig=spClonedBag;

					SetImageUUID(m_spSearchProvider.GetImageUUID());

					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetProviderInfo", "vProviderInfoBagAsXML",vProviderInfoBagAsXML);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Parses the XML into a new bag and delegates; the bag overload then clones that bag
		/// again.
		/// </summary>
		public virtual void  SetProviderInfo(string xml)
		{
			try
			{
				IXPPropertyBag spBag = PortalObjectsFactory.CreatePropertyBag();
				spBag.LoadFromXML(xml);
				SetProviderInfo(spBag);
			}
			catch (Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetProviderInfo", "xml",xml);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Uses the same built-in guard and upper-casing as the identity setters. The cached
		/// m_spSearchProvider is not cleared here.
		/// </summary>
		public virtual void  SetSearchProviderCLSID(string bstrProviderCLSID)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					IPTServerContext pSC=GetServerContext();
					if(null != pSC)
					{
						int nObjectID = pSC.GetObjectID();
						if(nObjectID <= 99)
						{
							ThrowException("Cannot modify built-in federated portal.", -2147024891);
						}
					}
					
					m_strSearchProviderCLSID = bstrProviderCLSID;
					m_strSearchProviderCLSID = XPStringUtility.ToUpperCase(m_strSearchProviderCLSID);
					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetSearchProviderCLSID", "bstrProviderCLSID",bstrProviderCLSID);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Neither locked nor validated; any int is stored.
		/// </summary>
		public virtual void SetSettings(int lFederatedPortalSettings)
		{
			try
			{
				m_lSettings = lFederatedPortalSettings;
				SetDirty(true);
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetSettings", "lFederatedPortalSettings",lFederatedPortalSettings);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Uses the same guard and upper-casing as SetFederatedPortalIdentity. This identity is
		/// also the one the private Initialize passes to the provider.
		/// </summary>
		public virtual void  SetThisPortalIdentity(string bstrThisPortalIdentity)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					IPTServerContext pSC = GetServerContext();
					if(null != pSC)
					{
						int nObjectID = pSC.GetObjectID();
						if(nObjectID <= 99)
						{
							ThrowException("Cannot modify built-in federated portal.", -2147024891);
						}
					}

					m_strThisPortalIdentity = bstrThisPortalIdentity;
					m_strThisPortalIdentity = XPStringUtility.ToUpperCase(m_strThisPortalIdentity);
					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetThisPortalIdentity", "bstrThisPortalIdentity",bstrThisPortalIdentity);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Zero is allowed; only negative values are rejected.
		/// </summary>
		public virtual void SetTimeoutSeconds(int lTimeoutSeconds)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					if(lTimeoutSeconds < 0)
					{
						ThrowException("Invalid value " + lTimeoutSeconds + " for timeout seconds.  Timeout seconds must be >= 0.",
							Global.PT_E_INVALIDARG);
					}
					m_lTimeoutSeconds = lTimeoutSeconds;
					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetTimeoutSeconds", "lTimeoutSeconds",lTimeoutSeconds);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		public virtual void SetUseUserGroupsMap(bool bUseUserGroupsMap)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					m_bUseUserGroupsMap = bUseUserGroupsMap;
					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetUseUserGroupsMap", "bUseUserGroupsMap",bUseUserGroupsMap);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Replaces both persisted arrays with shallow copies, with null becoming empty, then
		/// rebuilds the typed arrays. CreateUserGroupsMap throws when the lengths differ, and by
		/// then both fields already hold the new arrays. For example, 2 IDs with 3 names leaves the
		/// fields replaced, but the call fails.
		/// </summary>
		public virtual void SetUserGroupsMap(object[]  vsaUserGroupIDs, object[]  vsaUserNames)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					if(null == vsaUserGroupIDs)
					{
						m_vsaUserGroupIDs = new object[0];
					}
					else
					{
						object []arrIn = vsaUserGroupIDs;
						object []arrOut = new object[arrIn.Length];

						for(int i=0;i<arrIn.Length;i++)
						{
							object obj = arrIn[i];
							arrOut[i] = obj;
						}
						m_vsaUserGroupIDs = arrOut;
					}

					if(null == vsaUserNames)
					{
						m_vsaUserNames = new object[0];
					}
					else
					{
						object []arrIn = vsaUserNames;
						object []arrOut = new object[arrIn.Length];

						for(int i=0;i<arrIn.Length;i++)
						{
							object obj = arrIn[i];
							arrOut[i] = obj;
						}
						m_vsaUserNames = arrOut;
					}

					this.CreateUserGroupsMap();
					SetDirty(true);
				}
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetUserGroupsMap", "vsaUserGroupIDs",vsaUserGroupIDs,"vsaUserNames",vsaUserNames);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// The string[] is passed where object[] is expected through array covariance, so the names
		/// go through unconverted. The int IDs are boxed one by one first.
		/// </summary>
		public virtual void SetUserGroupsMap(int[]  vsaUserGroupIDs, string[]  vsaUserNames)
		{
			try
			{
				object[] vsaUserGroupIDsObj = new object[vsaUserGroupIDs.Length];
				for(int i=0; i<vsaUserGroupIDs.Length; i++)
				{
					vsaUserGroupIDsObj[i] = vsaUserGroupIDs[i];
				}
				SetUserGroupsMap(vsaUserGroupIDsObj,vsaUserNames);
			}
			catch(Exception e)
			{
				string strError=Global.DescribeFuncForError(e, "PTFederatedPortal.SetUserGroupsMap", "vsaUserGroupIDs",vsaUserGroupIDs,"vsaUserNames",vsaUserNames);
				logger.Warn(e,strError);
				throw XPException.GetInstance(strError,e);
			}
		}

		/// <summary>
		/// Looks up the provider for the current CLSID through ProvidersFactory and throws if none
		/// comes back, so callers never receive null from it.
		/// </summary>
		private IPTFederatedSearchProvider CreateSearchProvider()
		{
			logger.Info("Entering PTFederatedPortal::CreateSearchProvider, creating Provider whose CLSID is: {0}",m_strSearchProviderCLSID );

			string cszProviderCLSID = m_strSearchProviderCLSID;

			IPTFederatedSearchProvider spSearchProvider = ProvidersFactory.CreateSearchProvider(cszProviderCLSID);
		   
			if (null == spSearchProvider)
			{
				ThrowException("Federated Portal not able to instantiate the Provider.",-2147467259);
			}

			return spSearchProvider;
		}

		/// <summary>
		/// Nothing in this class resets the flag once it is set.
		/// </summary>
		public virtual void AllowOpenDocKeyToBeReturned()
		{
			m_bAllowOpenDocKeyToBeReturned = true;
		}

		/// <summary>
		/// Supplies the web service whose enabled state the private Initialize checks. It has to be
		/// set before Serialize loads or Import runs if the provider is to be initialized there.
		/// </summary>
		public virtual void SetWebServiceFromCache(IPTWebService spWebService)
		{
			m_spWebService = spWebService;
		}

		/// <summary>
		/// Creates the search provider for the given CLSID and, when the cached web service reports
		/// enabled, initializes it with the config bag, the web service, this object's ID and this
		/// portal's identity. It returns early, leaving the provider untouched, for a null bag or a
		/// null CLSID. For an incoming-only portal it only resets the image UUID.
		/// </summary>
		private void Initialize(String strProviderCLSID, IXPPropertyBag pbagConfig)
		{
			if (null == pbagConfig)
			{
				//The config bag may be null the first time a Federated Search is saved.
				return;
			}

			// strProviderCLSID and pbagConfig are not necessarily in synch, if the DB was upgraded and a 
			// different provider with a different config bag was loaded in.  Just ignore any state information
			// in the bag, it will not be used anyway, unless the correct Provider is matched with the bag.

			if (null == strProviderCLSID)
			{
				return;
			}

			if(XPStringUtility.EqualsIgnoreCase(strProviderCLSID, PT_FEDERATEDPORTAL_INCOMINGONLY_CLSID))
			{
				logger.Info("PTFederatedPortal::Initialize: Since this is an incoming-only federated portal, "
					+ "will skip initialization of the search provider since it won't be needed.");
				SetImageUUID(PT_FEDERATEDPORTAL_INCOMINGONLY_CLSID, false);
				return;
			}
			
			//Must create the search provider whether we actually initialize it
			//or not. We need to call it for metadata info important to the 
			//portal objects manager.
			m_spSearchProvider = ProvidersFactory.CreateSearchProvider(strProviderCLSID);

			if(null == m_spSearchProvider)
			{
				ThrowException("Federated Portal was not able to instantiate the Provider.",-2147467259);
			}

			// bEnabled becomes true only when GetEnabled returns true. If the check throws, for
			// example because no web service was cached, the provider is created but not
			// initialized, and the bag is still kept. If the service reports disabled, the method
			// returns before m_spbagConfig is assigned.
			bool bEnabled = false;
			try
			{
				if(!m_spWebService.GetEnabled())
				{
					//Don't bother initializing the provider. This usually results
					//when attempting to initialize a provider where the web service enabled
					//bit isn't available (such as the Aggregator)
					logger.Warn("PTFederatedPortal::Initialize: Unable to initialize provider due to disabled web service.");
					return;
				}
				bEnabled = true; //we know contextually that this is enabled
			}
			catch(Exception)
			{
				logger.Warn("PTFederatedPortal::Initialize: Web service status unknown, could no be checked.  Probably"
					+ " not initialized from cache.");
			}

			if(bEnabled)
			{
				String strFedPortalID = m_strThisPortalIdentity;
				m_spSearchProvider.Initialize(null, pbagConfig, m_spWebService, this.GetObjectID(), strFedPortalID);
			}

			m_spbagConfig = pbagConfig;
		}

		/// <summary>
		/// Concatenates a fixed prefix with both identities, so the key changes whenever either
		/// identity does.
		/// </summary>
		private string GetEncryptionKey()
		{
			string szEncryptionKey = "<ENCRYPTION_KEY_PREFIX>";
			return (szEncryptionKey + m_strThisPortalIdentity + m_strFederatedPortalIdentity);
		}

		/// <summary>
		/// A null or empty ciphertext short-circuits to an empty string, so a bag with no password
		/// entry loads an empty password without calling XPCrypto.
		/// </summary>
		private string DecryptFromDatabase(string strCipherText, string strEncryptionKey)
		{
			// don't try to decrypt empty strings
			if(null == strCipherText || strCipherText.Equals(""))
			{
				return "";
			}

			return XPCrypto.Decrypt(strCipherText, strEncryptionKey);
		}

		/// <summary>
		/// Null plaintext is encrypted as an empty string, using an AES-128 instance from XPCrypto.
		/// </summary>
		private string EncryptForDatabase(string strPlainText, string strEncryptionKey)
		{
			if(null == strPlainText)
			{
				strPlainText = "";
			}

			IXPCrypto spCrypto=XPCrypto.GetInstance(XPCryptoType.AES_128);

			return spCrypto.Encrypt(strPlainText, strEncryptionKey);
		}

		/// <summary>
		/// Builds the open-doc key from 20 decimal digits, followed by the current date and time as
		/// text. Each digit comes from one cryptographic random byte. Bytes 250 to 255 are drawn
		/// again, so 0 to 249 maps evenly onto 0 to 9, with 25 byte values per digit. Example: byte
		/// 137 gives the digit 7.
		/// </summary>
		private string GenerateRandomKey()
		{
			XPStringBuilder sbRandomKey = new XPStringBuilder();
			int iRandomNumber;

			using(RandomNumberGenerator rngRandomNumberGenerator = RandomNumberGenerator.Create())
			{
				byte[] abRandomByte = new byte[1];
				for(int i = 0; i < PT_FEDSEARCH_DEFAULT_EXPIRATIONMINUTES; ++i)
				{
					do
					{
						rngRandomNumberGenerator.GetBytes(abRandomByte);
					}
					while(abRandomByte[0] >= 250);
					iRandomNumber = abRandomByte[0] % 10;
					sbRandomKey.Append(iRandomNumber);
				}
			}

			XPDateTime dtCurrentDateTime = new XPDateTime();
			String szCurrentDateTimeAsString = dtCurrentDateTime.ToString();

			sbRandomKey.Append(szCurrentDateTimeAsString);

			return sbRandomKey.ToString();
		}

		/// <summary>
		/// Converts the persisted map arrays into typed arrays, names through XPConvert.ToString
		/// and IDs through XPConvert.ToInteger, and requires the two to match. Both null passes.
		/// One null, or two arrays of unequal length, throws invalid-argument.
		/// </summary>
		private void CreateUserGroupsMap()
		{
			// create the nice arrays m_arrUserNames and m_arrUserGroupIDs from the SafeArray's that are saved
			if(null != m_vsaUserNames)
			{
				m_arrUserNames = new string[m_vsaUserNames.Length];
				for(int i = 0; i < m_vsaUserNames.Length; ++i)
				{
					m_arrUserNames[i] = XPConvert.ToString(m_vsaUserNames[i]);
				}
			}

			if(null != m_vsaUserGroupIDs)
			{
				m_arrUserGroupIDs = new int[m_vsaUserGroupIDs.Length];
				for(int i = 0; i < m_vsaUserGroupIDs.Length; ++i)
				{
					m_arrUserGroupIDs[i] = XPConvert.ToInteger(m_vsaUserGroupIDs[i]);
				}
			}

			// the two arrays must be of the same length
			if(null == m_arrUserNames && null != m_arrUserGroupIDs)
			{
				ThrowException("Federated Portal's user groups map has been set incorrectly.  The array of user names must be the same length as the array of user group IDs.",
							Global.PT_E_INVALIDARG);
			}
			else if(null != m_arrUserNames && null == m_arrUserGroupIDs)
			{
				ThrowException("Federated Portal's user groups map has been set incorrectly.  The array of user names must be the same length as the array of user group IDs.",
					Global.PT_E_INVALIDARG);
			}
			else if(null != m_arrUserNames && null != m_arrUserGroupIDs && m_arrUserNames.Length != m_arrUserGroupIDs.Length)
			{
				ThrowException("Federated Portal's user groups map has been set incorrectly.  The array of user names must be the same length as the array of user group IDs.",
					Global.PT_E_INVALIDARG);
			}
		}

		/// <summary>
		/// Returns true if any federated portal row refers to this web service; only whether the
		/// result set is empty matters. A positive answer is also logged as a warning.
		/// </summary>
		public static bool FedPortalUsesWebService(int nWebServiceID, InternalSession spIS,
													IOKDBTransaction vTransContext)
		{
			IOKDBCursor cursor = spIS.CreateCursor(
				PTFederatedPortal.g_szWebServiceIsUsedFedPortal);
			cursor.SetInt(0, nWebServiceID);

			IOKDBResultSet results = cursor.Open(1);
			bool boolT = !results.IsEmpty();

			if(boolT)
			{
				logger.Warn("PTFederatedPortal::FedPortalUsesWebService- web service "
					+ "{0} can't be deleted. It is used by existing federated searches.", nWebServiceID);
				return true;
			}

			return false;
		}

		/// <summary>
		/// Stamps every row tied to the web service with the current date and the session's current
		/// user, inside the caller's transaction. Zero matching rows is not an error; it is simply
		/// logged as a count of 0.
		/// </summary>
		public static void UpdateLastModifiedForWebService(int nWebServiceID, InternalSession spIS, 
															IOKDBTransaction vTransContext)
		{
			XPDateTime dtDate = new XPDateTime();
			IOKDBCommand spCmd = spIS.CreateCommand(PTFederatedPortal.g_szUpdateLastModifiedForWebService);
			spCmd.SetDate(0, dtDate);
			spCmd.SetInt(1, spIS.GetSessionInfo().GetCurrentUserID());
			spCmd.SetInt(2, nWebServiceID);     
			int rowsAffected = spCmd.Execute(vTransContext);
			logger.Info("PTFederatedPortal::UpdateLastModifiedForWebService updated {0} federated search objects that use WebService  {1}.",
				rowsAffected, nWebServiceID);
		}

		/// <summary>
		/// Writes the base fields through ExportBasic, then this class's fields inside a
		/// PTFEDERATEDPORTAL complex element. Before writing, it makes sure a config bag exists,
		/// runs Initialize, which may create the provider, and runs CreateUserGroupsMap, which
		/// throws on a mismatched map. Only the portal-authentication password is written,
		/// encrypted with the identity-based key; the guest password is not part of the element.
		/// </summary>
		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			lock(GetSynchronizeLock())
			{
				// CREATE THE MIGRATIONELEMENT
				IPTMigrationElement spME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
				bool bReadOnly = true;

				// INVOKE ExportBasic
				ExportBasic(spME, pMigrationConfigBag);	//Write the stuff in MigratableObject, ServerContext, BaseObject
				
				// CREATE THE 'ROOT' COMPLEX ELEMENT 
				spME.BeginComplexElement("PTFEDERATEDPORTAL", bReadOnly);

				if(null == m_spbagConfig)
				{
					m_spbagConfig=PortalObjectsFactory.CreatePropertyBag();
				}
				Initialize(m_strSearchProviderCLSID,m_spbagConfig);
				this.CreateUserGroupsMap();

				// encrypt the password fields
				string szEncryptedPortalAuthPassword = EncryptForDatabase(m_strPortalAuthenticationPassword,
					GetEncryptionKey());

				// As in Serialize, a missing key is generated, so the exported element always
				// carries one.
				if(null == m_strOpenDocKey || m_strOpenDocKey.Length == 0)
				{
					m_strOpenDocKey = GenerateRandomKey();
				}

				// WRITE THE ATTRIBUTES OF THIS OBJECT

				MigrationHelpers.PXSTRING_SAVE( spME, "SEARCHPROVCLSID",m_strSearchProviderCLSID);

				MigrationHelpers.PXSTRING_SAVE( spME, "THISPORTALID",m_strThisPortalIdentity);
				MigrationHelpers.PXSTRING_SAVE( spME, "FEDERATEDPORTALID",m_strFederatedPortalIdentity);
				MigrationHelpers.PXSTRING_SAVE( spME, "OPENDOCKEY",m_strOpenDocKey);
				MigrationHelpers.PXSTRING_SAVE( spME, "PORTALAUTHPASSWORD",szEncryptedPortalAuthPassword);

				MigrationHelpers.PXINT_SAVE( spME, "EXPIRATIONMINUTES",m_lExpirationMinutes);
				MigrationHelpers.PXINT_SAVE( spME, "TIMEOUTSECONDS", m_lTimeoutSeconds);

				// ID lists are written as migration references rather than raw integers, and an
				// empty list writes no entry at all. Auth sources use class ID 3 and user groups
				// class ID 2, all with dependency type 5.
				if(null != m_vsaExposedAuthSources)
				{
					object[] spValues = m_vsaExposedAuthSources;
					int nCount = spValues.Length;
					if(nCount > 0)
					{
						MigrationReference[] arr = new MigrationReference[nCount];
						for (int i=0;i<nCount;i++)
						{
							int lDependencyType = 5;

							arr[i] = new MigrationReference();
							arr[i].SetDependencyType(lDependencyType);
							arr[i].SetClassID(3);

							arr[i].SetObjectID(XPConvert.ToInteger(spValues[i]));
						}
						MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE( spME, "EXPOSEDAUTHSOURCES", arr);
					}
				}

				if(null != m_vsaExposedUserGroups)
				{
					object[] spValues = m_vsaExposedUserGroups;
					int nCount = spValues.Length;
					if(nCount > 0)
					{
						MigrationReference[] arr = new MigrationReference[nCount];
						for (int i=0;i<nCount;i++)
						{
							int lDependencyType = 5;

							arr[i] = new MigrationReference();
							arr[i].SetDependencyType(lDependencyType);
							arr[i].SetClassID(2);

							arr[i].SetObjectID(XPConvert.ToInteger(spValues[i]));
						}
						MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE( spME, "EXPOSEDUSERGROUPS", arr);
					}
				}
			
				MigrationHelpers.PXINT_SAVE( spME, "ALLOWGUESTACCESS",m_bAllowGuestAccess==true ? 1 : 0);
				MigrationHelpers.PXINT_SAVE( spME, "USEUSERGROUPSMAP",m_bUseUserGroupsMap==true ? 1 : 0);

				if(null != m_vsaUserGroupIDs)
				{
					object[] spValues = m_vsaUserGroupIDs;
					int nCount = spValues.Length;
					if(nCount > 0)
					{
						MigrationReference[] arr = new MigrationReference[nCount];
						for (int i=0;i<nCount;i++)
						{
							int lDependencyType = 5;

							arr[i] = new MigrationReference();
							arr[i].SetDependencyType(lDependencyType);
							arr[i].SetClassID(2);

							arr[i].SetObjectID(XPConvert.ToInteger(spValues[i]));
						}
						MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE( spME, "MAPUSERGROUPIDS", arr);
					}
				}

				if (null != m_vsaUserNames)
				{
					// Names are written as a plain array of USER elements with a NAME attribute;
					// Import reads them back with the same element and attribute names.
					string[] attributeValues = new string[] {"NAME"};
					MigrationHelpers.PXARRAY1D_SAVE(spME, "MAPUSERNAMES", "USER", attributeValues, m_vsaUserNames);
				}

				// The web service goes out as a single reference with class ID 47 and dependency
				// type 1, whatever its ID, -1 included.
				MigrationReference refWebService = new MigrationReference();
				refWebService.SetClassID(47);
				refWebService.SetDependencyType(1);
				refWebService.SetObjectID(m_lWebServiceID);
				MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "WEBSERVICEID", refWebService);

				MigrationHelpers.PXINT_SAVE( spME, "SETTINGS",m_lSettings);

				// m_spbagConfig is non-null here because of the check at the start of the element.
				MigrationHelpers.PXPROPERTYBAG_SAVE( spME, "CONFIGPROPERTYBAG", m_spbagConfig);
				
				spME.WriteSimpleElement("IMAGEUUID",GetImageUUID());

				// END COMPLEX ELEMENT
				spME.EndComplexElement("PTFEDERATEDPORTAL");

				// RETURN THE READ ONLY CONTENT ELEMENT
				return (IPTMigrationElement)spME;
			}
		}

		/// <summary>
		/// Reverses Export in the same order. Reference lists that come back empty leave the
		/// current field values in place, so on a new object the constructor's empty arrays remain.
		/// Identities are loaded before the password is decrypted, the map is rebuilt before the
		/// provider is initialized, and the image UUID is read last, overriding anything Initialize
		/// set. The guest password is not read.
		/// </summary>
		public override void Import(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
		{
			lock(GetSynchronizeLock())
			{
				bool bReadOnly = false;
				ImportBasic(spME, pMigrationConfigBag);
				spME.BeginComplexElement("PTFEDERATEDPORTAL", bReadOnly);

				// LOAD THIS OBJECT'S STATE FROM THE PARAMETER MigrationElement
				m_strSearchProviderCLSID = MigrationHelpers.PXSTRING_LOAD(spME, "SEARCHPROVCLSID", "");

				m_strThisPortalIdentity = MigrationHelpers.PXSTRING_LOAD(spME, "THISPORTALID", "");
				m_strFederatedPortalIdentity = MigrationHelpers.PXSTRING_LOAD(spME, "FEDERATEDPORTALID", "");
				m_strOpenDocKey = MigrationHelpers.PXSTRING_LOAD(spME, "OPENDOCKEY", "");
				string szEncryptedPortalAuthPassword = MigrationHelpers.PXSTRING_LOAD(spME, "PORTALAUTHPASSWORD", "");

				m_lExpirationMinutes = MigrationHelpers.PXINT_LOAD(spME, "EXPIRATIONMINUTES", PT_FEDSEARCH_DEFAULT_EXPIRATIONMINUTES);
				m_lTimeoutSeconds = MigrationHelpers.PXINT_LOAD(spME, "TIMEOUTSECONDS", PT_FEDSEARCH_DEFAULT_TIMEOUTSECONDS);

				MigrationReference[] references = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME,
					"EXPOSEDAUTHSOURCES");
				// Each non-empty list replaces the field with the object IDs of its references.
				if(references.Length > 0)
				{
					object[] objsIDs = new object[references.Length];
					for(int i=0; i<references.Length; i++)
					{
						objsIDs[i] = references[i].GetObjectID();
						m_vsaExposedAuthSources = objsIDs;
					}
				}

				references = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "EXPOSEDUSERGROUPS");
				if(references.Length > 0)
				{
					object[] objsIDs = new object[references.Length];
					for(int i=0; i<references.Length; i++)
					{
						objsIDs[i] = references[i].GetObjectID();
						m_vsaExposedUserGroups = objsIDs;
					}
				}

				m_bAllowGuestAccess = MigrationHelpers.PXINT_LOAD(spME, "ALLOWGUESTACCESS", 1)==0 ? false : true;
				m_bUseUserGroupsMap = MigrationHelpers.PXINT_LOAD(spME, "USEUSERGROUPSMAP", 0)==0 ? false : true;

				references = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "MAPUSERGROUPIDS");
				if(references.Length > 0)
				{
					object[] objsIDs = new object[references.Length];
					for(int i=0; i<references.Length; i++)
					{
						objsIDs[i] = references[i].GetObjectID();
						m_vsaUserGroupIDs = objsIDs;
					}
				}

				// assuming these to be strings...
				string[] attributeValues = new string[] {"NAME"};
				m_vsaUserNames = MigrationHelpers.PXARRAY1D_LOAD(spME, "MAPUSERNAMES", "USER", attributeValues);

				// webservice ID
				MigrationReference refWebService;
				refWebService = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME,"WEBSERVICEID");
				m_lWebServiceID = refWebService.GetObjectID();

				// decrypt the password fields
				m_strPortalAuthenticationPassword = DecryptFromDatabase(szEncryptedPortalAuthPassword,
					GetEncryptionKey());

				// An element without an open-doc key gets a fresh one, held in memory until the
				// next store.
				if(null == m_strOpenDocKey || m_strOpenDocKey.Length == 0)
				{
					m_strOpenDocKey = GenerateRandomKey();
				}

				m_lSettings = MigrationHelpers.PXINT_LOAD(spME, "SETTINGS", 0);

				CreateUserGroupsMap();

				// The current bag is the fallback, so an absent entry keeps whatever m_spbagConfig
				// held. If that is null, Initialize returns without creating a provider.
				m_spbagConfig = MigrationHelpers.PXPROPERTYBAG_LOAD(spME,"CONFIGPROPERTYBAG", m_spbagConfig);
				Initialize(m_strSearchProviderCLSID, m_spbagConfig);

				SetImageUUID(spME.ReadSimpleElementAsString("IMAGEUUID"));

				spME.EndComplexElement("PTFEDERATEDPORTAL");
			}
		}

		/// <summary>
		/// Selects every federated portal row; both upgrade steps walk this same result set.
		/// </summary>
		private const string c_lpcwstrSQL_SelectFederatedPortals = 
			"SELECT OBJECTID, NAME, SEARCHPROVCLSID FROM PTFEDPORTALS";

		/// <summary>
		/// Parent folder for the remote servers and web services that PerformUpgrade creates.
		/// </summary>
		private const int c_ADMIN_ROOT_FOLDER = 200;

		private const string c_lpcwstrShellRemoteServerDescription =
			"Remote server created to support federated search {0}.";

		private const string c_lpcwstrShellWebServiceDescription =
			"Web Service created to support federated search {0}.";

		/// <summary>
		/// For upgrades from version 4.5 or earlier, walks every portal row. Each row with the
		/// net-search provider CLSID and a search URL longer than one character registers two
		/// parameters the operator must supply: a remote server base URL and a relative web service
		/// URL. Names come from the templates plus the object ID, e.g. object 123 gives
		/// 46_123_REMOTE_SERVER_URL and 46_123_WEB_SERVICE. Incoming-only and other rows are only
		/// logged.
		/// </summary>
		public static void QueryParametersRequiredForUpgrade(PTUpgradeManager pUpgradeManager)
		{
			if (pUpgradeManager.GetVersionUpgradingFrom() <= 4.5)
			{
				string cszURLSettingNameTemplate = "46_{0}_REMOTE_SERVER_URL";
				string cszWebServiceNameTemplate = "46_{0}_WEB_SERVICE";

				string cszExplainUserWhyURLIsNeededTemplate = 
					"Provide a Remote Server base URL for Federated Search '{0}'." +
					"  The existing Outgoing Network Search with the same name points to '{1}', and will be upgraded" +
					"  to a Federated Search.";
				string cszExplainWhyWebServiceIsNeededTemplate = 
					"Provide a relative WebService URL (ex. 'Search.asmx') for Federated Search '{0}'." +
					"  The existing Outgoing Network Search points to '{1}'.";

				InternalSession spIS = pUpgradeManager.GetInternalSession();
				IOKDBCursor cursor = spIS.CreateCursor(c_lpcwstrSQL_SelectFederatedPortals, 7200);
				IOKDBResultSet rs = cursor.Open(-1);
				int iRecordCount = rs.GetNumRows();
				for(int i = 0; i < iRecordCount; i++)
				{
					IOKDBRow row = rs.GetRow(i);

					int iOTObjectID = row.GetInt("OBJECTID");
					logger.Info("PTFederatedPortal::QueryParametersRequiredForUpgrade: Now opening object ID {0}.",
						iOTObjectID);
					string cszSearchProviderCLSID = row.GetString("SEARCHPROVCLSID");
					string cszName = row.GetString("NAME");

					if (0 == XPStringUtility.CompareIgnoreCase(cszSearchProviderCLSID, "{610179B3-01FC-11D5-9731-00500424353E}") ) //Net search
					{
						IXPPropertyBag spProperties = pUpgradeManager.LoadObjectProperties(
							46, iOTObjectID);
						IXPPropertyBag spProviderInfo = PTBasePersist.PXPROPERTYBAG_LOAD(spProperties,
							"CONFIGPROPERTYBAG",PortalObjectsFactory.CreatePropertyBag());
                    
						string cszSearchURL = PTBasePersist.PXSTRING_LOAD(spProviderInfo, "SEARCH PAGE URL","");
						// A URL of zero or one character counts as missing, and the row gets no
						// parameters.
						if (cszSearchURL.Length > 1)
						{
							logger.Info("PTFederatedPortal::QueryParametersRequiredForUpgrade: Found Search URL '{0}'.  Collecting Setting.",
								cszSearchURL);
							pUpgradeManager.AddToParametersRequiredForUpgrade(
								Global.ReplaceTokens(cszURLSettingNameTemplate, iOTObjectID),
								Global.ReplaceTokens(cszExplainUserWhyURLIsNeededTemplate, cszName, cszSearchURL), 0);

							pUpgradeManager.AddToParametersRequiredForUpgrade(
								Global.ReplaceTokens(cszWebServiceNameTemplate, iOTObjectID),
								Global.ReplaceTokens(cszExplainWhyWebServiceIsNeededTemplate, cszName, cszSearchURL), 0);
						}
						else
						{
							logger.Info("PTFederatedPortal::QueryParametersRequiredForUpgrade: No Search URL found for Network Search ID: {0}.  Skipping.",
								iOTObjectID);
						}
					}
					else if (0 == XPStringUtility.CompareIgnoreCase(cszSearchProviderCLSID, PT_FEDERATEDPORTAL_INCOMINGONLY_CLSID) )
					{
						logger.Info("PTFederatedPortal::QueryParametersRequiredForUpgrade: Incoming Network Search found.  Skipping.");
					}
					else
					{
						logger.Info("PTFederatedPortal::QueryParametersRequiredForUpgrade: Unknown search provider found.  Skipping.");
					}
				}
			}
		}

		/// <summary>
		/// Second step of the upgrade, under the same version test and over the same rows. For each
		/// net-search row it reads back the two parameters collected earlier under the same names.
		/// It then creates and stores a remote server, creates and stores a web service bound to it
		/// with a default provider bag, and finally rewrites the portal row with raw SQL. The
		/// template strings must stay identical to those in QueryParametersRequiredForUpgrade.
		/// </summary>
		public static void PerformUpgrade(PTUpgradeManager pUpgradeManager)
		{
			if (pUpgradeManager.GetVersionUpgradingFrom() <= 4.5)
			{
				string cszURLSettingNameTemplate = "46_{0}_REMOTE_SERVER_URL";
				string cszWebServiceNameTemplate = "46_{0}_WEB_SERVICE";

				string cszRemoteServerNameSettingName;
				string cszWebServiceNameSettingName;

				InternalSession spIS = pUpgradeManager.GetInternalSession();
				IPTObjectManager spGadgetContentServers = spIS.GetSession().GetGadgetContentServers();
				IPTObjectManager spWebServices = spIS.GetSession().GetWebServices();

				IOKDBCursor cursor = spIS.CreateCursor(c_lpcwstrSQL_SelectFederatedPortals, 7200);
				IOKDBResultSet rs = cursor.Open(-1);
				int iRecordCount = rs.GetNumRows();
				for(int i = 0; i < iRecordCount; i++)
				{
					IOKDBRow row = rs.GetRow(i);

					int iOTObjectID = row.GetInt("OBJECTID");
					logger.Info("PTFederatedPortal::QueryParametersRequiredForUpgrade: Now opening object ID {0}.",
						iOTObjectID);
					string cszSearchProviderCLSID = row.GetString("SEARCHPROVCLSID");
					string cszName = row.GetString("NAME");

					if (0 == XPStringUtility.CompareIgnoreCase(cszSearchProviderCLSID, "{610179B3-01FC-11D5-9731-00500424353E}") ) //Net search
					{
						cszRemoteServerNameSettingName =  Global.ReplaceTokens(cszURLSettingNameTemplate, iOTObjectID);
						string cszRemoteServerURL = pUpgradeManager.RetrieveParameterRequiredForUpgrade(cszRemoteServerNameSettingName);

						cszWebServiceNameSettingName =  Global.ReplaceTokens(cszWebServiceNameTemplate, iOTObjectID);
						string cszWebServiceURL = pUpgradeManager.RetrieveParameterRequiredForUpgrade(cszWebServiceNameSettingName);

						IPTGadgetContentServer spRemoteServerServerContext = (IPTGadgetContentServer)
							spGadgetContentServers.Create(c_ADMIN_ROOT_FOLDER);
						((IPTLocalizable)spRemoteServerServerContext).SetName(cszName);
						((IPTLocalizable)spRemoteServerServerContext).SetDescription(Global.ReplaceTokens(
							c_lpcwstrShellRemoteServerDescription, cszName));
						// The remote server takes the portal's name and the operator-supplied base
						// URL.
						spRemoteServerServerContext.SetURL(cszRemoteServerURL);

						IXPPropertyBag spProperties = pUpgradeManager.LoadObjectProperties(46, iOTObjectID);
						IXPPropertyBag spProviderInfo = PTBasePersist.PXPROPERTYBAG_LOAD(spProperties,
							"CONFIGPROPERTYBAG",PortalObjectsFactory.CreatePropertyBag());

						//compute remote server properties from the provider info bag
						bool bEnableBasicAuth = false;
						// Basic-auth handling has three outcomes. With the flag set, the user's
						// own credentials are sent. Otherwise a stored login is copied over, with
						// its password decrypted using the login itself as the key. With neither,
						// sending is turned off.
						bEnableBasicAuth = PTBasePersist.PXINT_LOAD(spProviderInfo,
							"SEND USER BASIC AUTH BOOLEAN", 0) == 0 ? false : true;

						if (bEnableBasicAuth)
						{
							spRemoteServerServerContext.SetSendUserBasicAuthentication(true);
						}
						else
						{
							string strBasicAuthLogin = PTBasePersist.PXSTRING_LOAD(spProviderInfo, "BAIC AUTH USERNAME", "");
							string strBasicAuthPassword = PTBasePersist.PXSTRING_LOAD(spProviderInfo, "BAIC AUTH PASSWORD", "");
							if(strBasicAuthLogin.Length > 0)
							{
								spRemoteServerServerContext.SetLogin(strBasicAuthLogin);
								spRemoteServerServerContext.SetPassword(XPCrypto.Decrypt(strBasicAuthPassword,
									strBasicAuthLogin));
							}
							else
							{
								spRemoteServerServerContext.SetSendUserBasicAuthentication(false);
							}
						}

						// Storing the remote server first yields the object ID that the web
						// service is bound to below.
						IPTServerContext sc = (IPTServerContext) spRemoteServerServerContext;
						((IPTStorable) sc).Store();
						int iGWObjectID = sc.GetObjectID();

						IPTWebService spWS = (IPTWebService)
							spWebServices.Create(c_ADMIN_ROOT_FOLDER);
						((IPTLocalizable)spWS).SetName(cszName);
						((IPTLocalizable)spWS).SetDescription(Global.ReplaceTokens(c_lpcwstrShellWebServiceDescription,
							cszName));
						// The web service is created enabled and pointed at the remote server just
						// stored.
						spWS.SetEnabled(true);
						spWS.SetRemoteServerID(iGWObjectID);
						spWS.SetProviderCLSID("{4AB4F51D-FF6E-4157-8690-CD6BD2BDCF37}");
						((IPTObject)spWS).SetImageUUID("{DB6BD908-9733-4926-92A8-52168DA34054}");

						//Timeout is cached by both the federated portal and wsprovider
						int DEF_CWS_TIMEOUT = 20000;

						//Maps to unchanged settings
						int DEF_GADGET_LOGINTOKENLIFE = 5;
						int DEF_LOGUSER_BLOBFORMAT = 6001;
						int DEF_LOGUSER_TIMEOUT = 5000;

						// Initialize the provider information in the property bag

						IXPPropertyBag pBag = (IXPPropertyBag)PortalObjectsFactory.CreatePropertyBag();

						//Set Default Mirroring
						PTBasePersist.PXINT_SAVE(pBag,"PTC_HTTPCWS_SUPPORTSMIRRORING", 0);

						//Set Default SendPageID
						PTBasePersist.PXINT_SAVE(pBag, "PTC_HTTPGADGET_SENDPAGEID", 0);

						//Default timeout
						PTBasePersist.PXINT_SAVE(pBag, "PTC_HTTPGADGET_GATEWAYTIMEOUT", DEF_CWS_TIMEOUT);

						//Default Login Token Lifetime
						PTBasePersist.PXINT_SAVE(pBag, "PTC_HTTPGADGET_LOGINTOKENVALID", DEF_GADGET_LOGINTOKENLIFE);

						//Default proxy settings
						//Community ACL should be default to be off.
						PTBasePersist.PXINT_SAVE(pBag, "PTC_HTTPGADGET_SENDCOMMUNITYACL", 0);

						//Default send timezone
						PTBasePersist.PXINT_SAVE(pBag, "PTC_HTTPGADGET_SENDTIMEZONE", 0);

						// default XUIURL should be no setting
						PTBasePersist.PXSTRING_SAVE(pBag, "PTC_HTTPGADGET_XUIURL", "");

						//Default p-bag format
						PTBasePersist.PXINT_SAVE(pBag, "PTC_PBAGFORMAT", DEF_LOGUSER_BLOBFORMAT);

						//Default ACL import.
						PTBasePersist.PXINT_SAVE(pBag, "PTC_HTTPCWS_SUPPORTSACLIMPORT", 0);

						//User Info
						PTBasePersist.PXARRAY1D_SAVE(pBag, "PTC_HTTPGADGET_USERINFOSETTINGS", null);

						//Search URL
						PTBasePersist.PXSTRING_SAVE(pBag, "PTC_HTTPSWS_SEARCHURL", cszWebServiceURL);

						//Login Token
						PTBasePersist.PXINT_SAVE(pBag, "PTC_HTTPGADGET_SENDLOGINTOKEN", 0);

						//SOAP Timeout
						PTBasePersist.PXINT_SAVE(pBag, "PTC_HTTPSOAP_TIMEOUT", DEF_LOGUSER_TIMEOUT);

						//User prefs
						PTBasePersist.PXARRAY1D_SAVE(pBag, "PTC_HTTPGADGET_USERPREFS", null);

						//Config URLs
						PTBasePersist.PXSTRING_SAVE(pBag, "PTC_HTTPGADGET_CONFIGURL_ADMIN", "");
						PTBasePersist.PXSTRING_SAVE(pBag, "PTC_HTTPGADGET_CONFIGURL_USER", "");

						//Proxy Space Mapping
						PTBasePersist.PXARRAY1D_SAVE(pBag, "PTC_HTTPGADGET_PROXYSPACE", null);

						//Send User Basic Auth
						PTBasePersist.PXINT_SAVE(pBag, "PTC_HTTPGADGET_SENDUSERBASICAUTHENTICATION",
							bEnableBasicAuth == true ? 1 : 0);

						//Default SOAP Encoding
						PTBasePersist.PXINT_SAVE(pBag, "PTC_HTTPSOAP_ENCODED", 0);

						// The provider bag is handed over as XML. Its search URL entry carries the
						// operator-supplied relative web service URL, and its basic-auth flag
						// mirrors the choice made above.
						spWS.SetProviderInfo(pBag.SaveToXML(0));

						sc = (IPTServerContext) spWS;
						((IPTStorable) sc).Store();
						// Storing the web service yields its ID, which the SQL below writes into
						// the portal row.
						int iWebServiceObjectID = sc.GetObjectID();
                    
						// Raw SQL with the IDs formatted in; the row's CLSID and image UUID are
						// both set to the new provider CLSID. Example: web service 300 and portal
						// 123 give WEBSERVICEID = 300 ... WHERE OBJECTID = 123.
						string cszSQLCommand = Global.ReplaceTokens(
							"UPDATE PTFEDPORTALS SET WEBSERVICEID = {0}, SEARCHPROVCLSID = " +
							"'{4AB4F51D-FF6E-4157-8690-CD6BD2BDCF37}', IMAGEUUID = " +
							"'{4AB4F51D-FF6E-4157-8690-CD6BD2BDCF37}' WHERE OBJECTID = {1}", 
							iWebServiceObjectID,iOTObjectID);

						logger.Info("Setting WebServiceID and CLSIDs for Federated Portal {0}", iOTObjectID);
						pUpgradeManager.PerformSQLCommand(cszSQLCommand);
					}
					else if (0 == XPStringUtility.CompareIgnoreCase(cszSearchProviderCLSID, PT_FEDERATEDPORTAL_INCOMINGONLY_CLSID) )
					{
						logger.Info("PTFederatedPortal::PerformUpgrade: Incoming Network Search found.  Skipping.");
					}
					else
					{
						logger.Info("PTFederatedPortal::PerformUpgrade: Unknown search provider found.  Skipping.");
					}
				}
			}
		}
	}
}
