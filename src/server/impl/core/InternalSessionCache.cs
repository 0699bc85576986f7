/*
 * Keeps one process-wide instance that holds two guest-session caches, one keyed by user ID and
 * one by user name, each created with room for 500 entries. CacheSessionIfAppropriate stores a
 * session only when its current user is a guest. It stores a primed clone with a TTL taken from
 * the end-user object cache timeout. LookupSession hands back a new clone of the cached session,
 * or null on a miss, so callers never hold the cached instance. The two caches are filled
 * separately, so caching by name does not make a session findable by ID.
 */
namespace com.dalrilia.server.impl.core
{

	using IOKCache = com.dalrilia.openkernel.cache.IOKCache;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;

	/// <summary>
	/// @exclude This is an internal class not meant for public consumption
	/// </summary>
	public class InternalSessionCache
	{

	  private const int GUEST_SESSION_CACHE_SIZE = 500;
	  private const string GUEST_SESSION_CACHE_BY_ID = "GuestSessionCacheById";
	  private const string GUEST_SESSION_CACHE_BY_NAME = "GuestSessionCacheByName";

	  private static readonly OpenLogger log = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(InternalSessionCache));


	  //Private constructor, must use singleton

	  private static InternalSessionCache s_CacheInstance = new InternalSessionCache();

	  private InternalSessionCache()
	  {
		// Runs while s_CacheInstance is initialized, so the caching service must already be
		// available the first time this class is touched.
		m_InternalGuestSessionCacheByID = InternalSession.GetCachingService().CreateCache(GUEST_SESSION_CACHE_SIZE, GUEST_SESSION_CACHE_BY_ID);
		m_InternalGuestSessionCacheByName = InternalSession.GetCachingService().CreateCache(GUEST_SESSION_CACHE_SIZE, GUEST_SESSION_CACHE_BY_NAME);
	  }

	  //Get the latest copy of the cache
	  public static InternalSessionCache GetInstance()
	  {
		return s_CacheInstance;
	  }

	  public virtual InternalSession LookupSession(int iUserID)
	  {
		// The cast relies on this cache holding only InternalSession objects, which holds because
		// the int CacheSessionIfAppropriate is the only code shown inserting into it.
		InternalSession cachedSession = (InternalSession) m_InternalGuestSessionCacheByID.Find(iUserID);
		if (cachedSession != null)
		{
		  return cachedSession.CloneInternalSession();
		}
		return null;
	  }

	  public virtual InternalSession LookupSession(string sUserName)
	  {
		InternalSession cachedSession = (InternalSession) m_InternalGuestSessionCacheByName.Find(sUserName);
		if (cachedSession != null)
		{
		  return cachedSession.CloneInternalSession();
		}
		return null;
	  }

	  public virtual void CacheSessionIfAppropriate(string sUserName, InternalSession sessionToCache)
	  {
		if (sessionToCache.GetSessionInfo().CheckCurrentUserIsGuest())
		{
		  // Priming and storing act on a clone, so the caller's session object is never the one
		  // placed in the cache.
		  InternalSession cloneSession = sessionToCache.CloneInternalSession();
		  PrimeClonedSession(cloneSession);
		  // Inserts into the name cache only; the ID-keyed overload must be called separately for
		  // lookups by ID to hit.
		  m_InternalGuestSessionCacheByName.InsertNew(sUserName, cloneSession, m_lGuestSessionCacheTTL_MS);
		}
	  }

	  public virtual void CacheSessionIfAppropriate(int iUserID, InternalSession sessionToCache)
	  {
		if (sessionToCache.GetSessionInfo().CheckCurrentUserIsGuest())
		{
		  InternalSession cloneSession = sessionToCache.CloneInternalSession();
		  PrimeClonedSession(cloneSession);
		  m_InternalGuestSessionCacheByID.InsertNew(iUserID, cloneSession, m_lGuestSessionCacheTTL_MS);
		}
	  }

	  /// <summary>
	  /// Calls each lookup only for its side effect and discards the results, so the clone has done
	  /// this work before it is cached and cloned again on lookup.
	  /// </summary>
	  private void PrimeClonedSession(InternalSession cloneSession)
	  {
		//Prime commonly lookedup up stuff
		cloneSession.GetUserInfo();
		IPTSessionInfo info = cloneSession.GetSessionInfo();
		info.CheckPropertySearchRight(26);
		info.GetCurrentUserAdminFolderID();
		info.GetCurrentMyPages();
		info.GetCurrentCommunityMembership();
		info.CheckForActivityRight(30);
		info.GetCurrentUserGroupIDs();
	  }

	  protected IOKCache m_InternalGuestSessionCacheByID;
	  protected IOKCache m_InternalGuestSessionCacheByName;
	  /// <summary>
	  /// Seconds are multiplied into milliseconds; a timeout of 300 seconds gives a TTL of 300000
	  /// ms.
	  /// </summary>
	  protected long m_lGuestSessionCacheTTL_MS = GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds * 1000; //convert to millisenconds
	}

}
