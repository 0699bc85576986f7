namespace com.dalrilia.server.impl.core
{

	using XPArrayList = com.dalrilia.openfoundation.util.XPArrayList;
	using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
	using IOKCache = com.dalrilia.openkernel.cache.IOKCache;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;
	using PTException = com.dalrilia.server.marshalers.PTException;
	using CommunityInfoCache = com.dalrilia.server.impl.community.CommunityInfoCache;

	/// <summary>
	/// Base class for all caches containing ObjectIdCacheEntry's. This class cannot maintain the cached ObjectIdCacheEntry's in the cache since the PTObject associated
	/// with the cache entry could be Community which can be cached at two different places under the same object id. It will be up to the implementing classes to update the cache
	/// entry when needed.
	/// </summary>
	/// <seealso cref= ObjectIdFromNameCacheEntry
	///  </seealso>
	public abstract class ObjectIdLookupCache : PTBase
	{
	  private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(ObjectIdLookupCache));

	  /// <summary>
	  /// Shared with subclasses, which read and write it directly.
	  /// </summary>
	  protected IOKCache m_UnderlyingCache = null;
	  protected long m_lDefaultTTL_MS = 0;

	  /// <summary>
	  /// Creates a cache of the specified size. </summary>
	  /// <param name="iSize"> cache size. </param>
	  protected ObjectIdLookupCache(int iSize, string sCacheName, long lDefaultTTL_MS) :base()
	  {
		m_UnderlyingCache = InternalSession.GetCachingService().CreateCache(iSize, sCacheName);
		m_lDefaultTTL_MS = lDefaultTTL_MS;
	  }

	  /// <summary>
	  /// Uses the global end-user timeout, for example 120 seconds becomes 120000 ms.
	  /// </summary>
	  protected ObjectIdLookupCache(int iSize, string sCacheName) :this(iSize,sCacheName,(long)(GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds * 1000))
	  {
	  }

	  /// <summary>
	  /// Inserts the provided entry into cache and type. </summary>
	  /// <param name="entry"> is the entry to include in the map and return </param>
	  /// <returns> boolean if success </returns>
	  public virtual bool InsertObject(ObjectIdFromNameCacheEntry entry)
	  {
		// Keyed by the entry's name, which for entries made by InternalCreateObject already ends
		// with the class id. Always returns true.
		m_UnderlyingCache.InsertNew(entry.GetName(), entry, m_lDefaultTTL_MS);
		return true;
	  }

	  public virtual ObjectIdFromNameCacheEntry FindObjectSecure(string objectName, int classId, InternalSession internalsession)
	  {
		// A null or empty name is rejected before any cache access.
		if (null == objectName || "".Equals(objectName))
		{
		  ThrowException("Invalid object name argument, cannot be null or empty.", PT_RESULTCODES.PT_E_INVALIDARG);
		}

		if (null == m_UnderlyingCache)
		{
		  ThrowException("Object Id cache has not been initialized.", PT_RESULTCODES.PT_E_UNEXPECTED);
		}

		// The cached entry holds every id found for the name; access is checked on each call, so
		// one entry serves all users.
		ObjectIdFromNameCacheEntry objFound = FindOrCreateObjectInsecure(objectName, classId, internalsession);

		return CheckAccessOnCachedObjects(objectName, classId, internalsession, objFound);
	  }

	  /// <summary>
	  /// Check access on objects </summary>
	  /// <param name="objectName"> </param>
	  /// <param name="classId"> </param>
	  /// <param name="internalsession"> </param>
	  /// <param name="objFound"> </param>
	  /// <returns> ObjectIdCacheEntry </returns>
	  protected virtual ObjectIdFromNameCacheEntry CheckAccessOnCachedObjects(string objectName, int classId, InternalSession internalsession, ObjectIdFromNameCacheEntry objFound)
	  {

		// Builds a new entry holding only the ids this session may reach and leaves the cached
		// entry as it was, so other users still see all ids.
		ObjectIdFromNameCacheEntry entry = objFound;

		int[] ids = entry.GetObjectIds();
		XPArrayList accessibleObjectIds = new XPArrayList();

		int length = ids.Length;
		for (int j = 0; j < length; j++)
		{

		  int objectid = ids[j];

		  // Zero marks a search hit rejected by the exact-length match; it is skipped.
		  if (objectid == 0)
		  {
			continue;
		  }

		  DalriliaObjectCacheEntry objEntry = null;

		  switch (classId)
		  {
			// For communities, access denial and a missing object are logged and the id dropped;
			// any other error ends the whole lookup.
			case PT_CLASSIDS.PT_COMMUNITY_ID:
			  try
			  {
				  objEntry = CommunityInfoCache.CACHE_INSTANCE.FindCommunitySecured(objectid, internalsession, null);
			  }
			  catch (PTException se)
			  {
				if (se.GetErrorCode() == PT_RESULTCODES.PT_E_ACCESSDENIED)
				{
				  logger.Info("Friendly Url security check for community with id: " + objectid + " failed for user with id: " + internalsession.GetSessionInfo().GetCurrentUserID());
				}
				else if (se.GetErrorCode() == PT_RESULTCODES.PT_E_OBJECTNOTFOUND)
				{
				  logger.Info("Object with id:" + objectid + " not found while performing security check. Assuming the object was removed.");
				}
				else
				{
				  throw se;
				}
			  }
			  break;

			// For documents and folders only access denial is tolerated; a missing object
			// propagates.
			case PT_CLASSIDS.PT_CATALOGCARD_ID :
			case PT_CLASSIDS.PT_CATALOGFOLDER_ID :
			  try
			  {
				  objEntry = Global.GetCache(classId).FindOrCreateObjectCheckSecurity(objectid, internalsession);
			  }
			  catch (PTException se)
			  {
				if (se.GetErrorCode() == PT_RESULTCODES.PT_E_ACCESSDENIED)
				{
				  logger.Info("Friendly Url security check for object with classid " + classId + " and objectid " + objectid + " failed for user with id: " + internalsession.GetSessionInfo().GetCurrentUserID());
				}
				else
				{
				  throw se;
				}
			  }
			  break;
			case 1 :
			  try
			  {
				  objEntry = Global.GetCache(classId).FindOrCreateObjectCheckSecurity(objectid, internalsession);
			  }
			  catch (PTException se)
			  {
				if (se.GetErrorCode() == PT_RESULTCODES.PT_E_ACCESSDENIED)
				{
				  logger.Info("Friendly Url security check for object with classid " + classId + " and objectid " + objectid + " failed for user with id: " + internalsession.GetSessionInfo().GetCurrentUserID());
				}
				else
				{
				  throw se;
				}
			  }
			  break;

			// An unsupported class id stops the whole lookup.
			default:
			  ThrowException("Object Id lookup from object name of class id: " + classId + " is not supported.", -2147467263);
			  break;
		  }

		  if (null != objEntry)
		  {
			accessibleObjectIds.Add(objectid);
		  }

		} // for


		// If no id survives, the caller gets access denied, not an empty entry, which Initialize
		// would refuse anyway.
		if (0 == accessibleObjectIds.GetSize())
		{
		  ThrowException("No accessible PTObject ids were found for the specified PTObject name.", PT_RESULTCODES.PT_E_ACCESSDENIED);
		}


		ObjectIdFromNameCacheEntry newEntry = new ObjectIdFromNameCacheEntry();
		int[] accessibleIds = new int[accessibleObjectIds.GetSize()];

		for (int i = 0; i < accessibleIds.Length; ++i)
		{
		  accessibleIds[i] = (int)accessibleObjectIds.GetElement(i);
		}
		// The name given here is the plain object name, without the class id that cached entries
		// carry.
		newEntry.Initialize(objectName, accessibleIds);

		return newEntry;
	  }

	  /// <summary>
	  /// Find or create object insecure
	  /// </summary>
	  /// <param name="objectName"> </param>
	  /// <param name="classId"> </param>
	  /// <param name="internalsession"> </param>
	  /// <returns> ObjectIdCacheEntry </returns>
	  protected virtual ObjectIdFromNameCacheEntry FindOrCreateObjectInsecure(string objectName, int classId, InternalSession internalsession)
	  {
		// Key is the name followed by the class id, for example "report" and 7 give "report7"; it
		// must match the name given to entries by InternalCreateObject.
		object cacheObj = m_UnderlyingCache.Find(objectName + XPConvert.ToString(classId));

		if (null == cacheObj)
		{
		  ObjectIdFromNameCacheEntry newEntry = null;

		  newEntry = InternalCreateObject(objectName, classId, internalsession);

		  // The entry is cached before the access check, so a later denial does not evict it.
		  InsertObject(newEntry);
		  cacheObj = newEntry;
		}
		return (ObjectIdFromNameCacheEntry)cacheObj;
	  }

	  /// <summary>
	  /// If element exists in the cache, remove the element with the name from
	  /// the cache.
	  /// </summary>
	  /// <param name="objectName"> is the name of the object to remove from cache </param>
	  /// <returns> boolean if success </returns>
	  public virtual bool RemoveObject(string objectName, int classId)
	  {
		return m_UnderlyingCache.Erase(CreateCacheKey(objectName, classId + ""));
	  }

	  /// <summary>
	  /// Same composition as the lookup key, name then class id.
	  /// </summary>
	  protected virtual string CreateCacheKey(string name, string classId)
	  {
		return name + XPConvert.ToString(classId);
	  }

	  // abstract methods

	  /// <summary>
	  /// Creates a new cache entry holding the object ids found for the object name.
	  /// </summary>
	  /// <exception cref="PTException"> </exception>
	  protected abstract ObjectIdFromNameCacheEntry InternalCreateObject(string objectName, int classId, InternalSession internalsession);


	}

}
