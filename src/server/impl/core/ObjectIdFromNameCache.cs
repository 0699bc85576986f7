namespace com.dalrilia.server.impl.core
{

	using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
	using XPStringBuilder = com.dalrilia.openfoundation.util.XPStringBuilder;
	using XPStringUtility = com.dalrilia.openfoundation.util.XPStringUtility;
	using IOKCache = com.dalrilia.openkernel.cache.IOKCache;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;
	using PTException = com.dalrilia.server.marshalers.PTException;
	using PTSSearchServerConnectionException = com.dalrilia.server.search.exceptions.PTSSearchServerConnectionException;

	/// <summary>
	/// This cache's purpose is to store object ids and their corresponding object names.
	/// <para>Only concrete objects are stored in the cache. For example community objects are not store because
	/// a same object name could point to a different object id depending on if it is a local or foreign community.
	/// It is up to the caller to decide which object name to community set to use for its request. Once the caller has made it choice,
	/// it could use this cache to quickly retrieve the object id by its name.</para>
	/// <para>
	/// This is also used for security check by doing an explicit impersonation into admin instead of using
	/// an internal session.
	/// </para>
	/// </summary>
	public class ObjectIdFromNameCache : ObjectIdLookupCache
	{

	  /// <summary>
	  /// Global instance of cache.
	  /// </summary>
	  public static ObjectIdFromNameCache CACHE_INSTANCE = null;

	  private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(ObjectIdFromNameCache));

	  /// <summary>
	  /// Fixed key for the root folder entry, stored with TTL -1.
	  /// </summary>
	  protected const string KDROOTFOLDER_CACHENAME = "kdrootfolder"; //Added for root folder friendly url

	  /// <summary>
	  /// Number of objects to cache </summary>
	  public const int PT_OBJECTNAMETOIDMAP_OBJECTSTOCACHE = 5000;

	  /// <summary>
	  /// Cache Timeout in seconds </summary>
	  public const int OBJECTID_LOOKUPCACHE_TIMEOUT_SECONDS = 60; //Seconds

	  /// <summary>
	  /// Creates global instance of cache based on configuration settings.
	  /// </summary>
	  public static void InitSingletons()
	  {
		// CACHE_INSTANCE stays null until this runs.
		CACHE_INSTANCE = new ObjectIdFromNameCache();
	  }

	  /// <summary>
	  /// Drops every entry, the root folder entry included.
	  /// </summary>
	  public static void ClearCacheForAutomatedTestingOnly()
	  {
		CACHE_INSTANCE.m_UnderlyingCache.Clear();
	  }

	  /// <summary>
	  /// Creates a cache of the specified size </summary>
	  private ObjectIdFromNameCache() : base(PT_OBJECTNAMETOIDMAP_OBJECTSTOCACHE, "Object Name to Id Cache", OBJECTID_LOOKUPCACHE_TIMEOUT_SECONDS * 1000)
	  {
	  }

	  /// <summary>
	  /// Creates a cache of the specified size with the specified descriptive string. </summary>
	  /// <param name="cacheSize"> the size of the map </param>
	  /// <param name="description"> a string describing what the map is for.  It
	  ///    will be used for printing error messages </param>
	  /// <param name="timeout"> the time to live of the entries in milliseconds </param>
	  protected ObjectIdFromNameCache(int cacheSize, string description, int timeout) : base(cacheSize, description, timeout)
	  {
	  }

	  /// <summary>
	  /// Need to look up obj based on object name and on class id. The information can
	  /// be searched and then saved to db, or it can be queried from db.
	  /// <para>
	  /// First try using search, stop searching if no results are returned with the search. We need search to be perfect.
	  /// </para>
	  /// <para>
	  /// If above search throws exception, lookup object from db using an SQL injection safe query.
	  ///
	  /// </para>
	  /// </summary>
	  /// <param name="objectName"> </param>
	  /// <param name="classId"> </param>
	  /// <param name="internalsession"> </param>
	  /// <returns> id </returns>
	  protected override ObjectIdFromNameCacheEntry InternalCreateObject(string objectName, int classId, InternalSession internalsession)
	  {
		// Null name or session is rejected; emptiness is checked earlier by FindObjectSecure.
		if (null == objectName || null == internalsession)
		{
		  throw new PTException("Parameters cannot be null.", PT_RESULTCODES.PT_E_INVALIDARG);
		}

		// *** NOTE *** Based on current need, we only lookup by name for ObjectId of documents and document folders.
		// *** If there is need to support lookup by name for other objects, modify below code accordingly.

		if (PT_CLASSIDS.PT_CATALOGFOLDER_ID == classId)
		{
		  // Document folders take a separate path with root folder handling and no database
		  // fallback.
		  return InternalCreateDocFolderObject(objectName, classId, internalsession);
		}
		else
		{
		  // Impersonates user 1 so the lookup sees every match; per-user filtering happens later
		  // in CheckAccessOnCachedObjects.
		  IPTSession impsession = internalsession.DangerousImpersonateUserLight(1);
		  IPTSearchRequest srchRequest = impsession.GetSearchRequest();
		  // Turns underscores back into spaces, for example "annual_report" becomes "annual
		  // report", and the query quotes it as a phrase.
		  string normalizedObjectName = objectName.Replace('_', ' ');
		  IPTSearchResponse results = null;
		  bool toSearch = true;
		  int[] ids = null;

		  //Lookup object Id from object name.
		  try
		  {
			IPTSearchQuery query = srchRequest.CreateBasicQuery("\"" + normalizedObjectName + "\"", "PT1");
			srchRequest.SetSettings(17, new int[]{classId});
			//define return fields needed by security check, not everything on the result is needed for id, but this is used for security checks as well.
			srchRequest.SetSettings(40, new int[]{1, 1});

			results = srchRequest.Search(query);//this would need to normalize the object name.

		  }
		  catch (PTSSearchServerConnectionException exc)
		  {
			// Only a connection failure falls back to the database; other search errors propagate.
			logger.Warn(exc, "Failed performing search request to lookup object name. Lookup from DB instead.");
			toSearch = false;
		  }

		  if(toSearch)
		  {
			int numResults = results.GetResultsReturned();

			if (logger.IsDebugEnabled())
			{
			  logger.Debug("Searching for object name: " + objectName + " and class id " + classId + " returned " + numResults + " results.");
			}


			// With no hits a no-matches error is raised and nothing is cached.
			if (0 == numResults)
			{
			  ThrowException("No object with name: " + objectName + " of classid:" + classId + " was found.", PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
			}

			ids = new int[numResults];
			for (int i = 0; i < numResults; ++i)
			{
			  // Search matches loosely, so a hit counts only when its name has the requested
			  // length; others get id 0. For example "annual_report" (13) accepts "annual report"
			  // (13) but not "annual report 2" (15).
			  if (objectName.Length == results.GetFieldsAsString(i, 1).Length) //[MSok-84944] required exact match b/c of normalization.
			  {
				  int id = results.GetFieldsAsInt(i, 51);
				  ids[i] = id;
			  }
			  else
			  {
				  ids[i] = 0;
			  }
			}

		  }
		  else if(!toSearch)// Search Service is unavailable. Get the object Id and class id from db. Use SQL injection safe query.
		  {
			// The database path queries by the exact, un-normalized name.
			IPTObjectManager om = impsession.GetObjectManagers(classId);

			int numResults = 0;

			object[][] queryArgs = new object[3][];
			for (int i_0 = 0; i_0 < 3; i_0++)
			{
			  queryArgs[i_0] = new object[1];
			}

			queryArgs[0][0] = 16;
			queryArgs[1][0] = 1;
			queryArgs[2][0] = objectName; // this is an sql injection safe query.

			IPTQueryResult queryres = null;

			// If Query throws, numResults stays 0 and the no-matches error below is raised.
			try //this is really just here for logging, and no exception would be thrown here since the query is set up properly.
			{
			  queryres = om.Query(1, -1, 1, 0, -1, queryArgs);
			  numResults = queryres.RowCount();
			}
			catch (PTException exc)
			{
			  logger.Error(exc, "Unable to lookup the object id with the name: '" + objectName + "'");
			}
			if (logger.IsDebugEnabled())
			{
			  logger.Debug("Searching for object name: " + objectName + " and class id " + classId + " returned " + numResults + " results.");
			}

			if (0 == numResults)
			{
			  ThrowException("No object with name: " + objectName + " of classid:" + classId + " was found.", PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
			}

			// always do a search with the name selection, only return one. This shouldn't fail since we throw exception if 0 rows are returned..
			ids = new int[numResults];
			// Each slot takes the id from its own row.
			for (int i = 0; i < numResults; ++i)
			{
			  ids[i] = queryres.ItemAsInt(i, 1);
			}
		  }
		  // The entry name carries the class id so it matches the key FindOrCreateObjectInsecure
		  // looks up.
		  ObjectIdFromNameCacheEntry newEntry = new ObjectIdFromNameCacheEntry();

		  // Make sure to include class id in key when store the id. Otherwise will get wrong result for FindOrCreateObjectInsecure()
		  newEntry.Initialize(objectName + XPConvert.ToString(classId), ids);

		  return newEntry;
		}
	  }

	  /// <summary>
	  /// Special doc folder case for the root folder. The it's normalized object name is
	  /// always the 'root folder'. Legacy code in the references t the root folder through
	  /// it's friendly url dont know a folders id, only it's object name.
	  /// <para/> for example:
	  /// <para/>	/folder/rootfolder/folder1/folder2
	  /// <para/> we dont know the id of rootfolder, so we have to call getFolderByName("rootfolder") to find out
	  /// 
	  /// </summary>
	  /// <param name="objectName"> </param>
	  /// <param name="classId"> </param>
	  /// <param name="internalsession"> </param>
	  /// <returns> id </returns>
	  /// <exception cref="PTSearchException"> </exception>
	  /// <exception cref="PTSDBException"> </exception>
	  /// <exception cref="PTException"> </exception>
	  protected virtual ObjectIdFromNameCacheEntry InternalCreateDocFolderObject(string objectName, int classId, InternalSession internalsession)
	  {
		// Impersonates user 1 so the root folder and all matching folders are visible.
		IPTSession impsession = internalsession.DangerousImpersonateUserLight(1);

		// The root folder name is answered from its own entry without any search.
		ObjectIdFromNameCacheEntry entry = CheckIfRootFolderName(objectName, impsession);

		if (null != entry)
		{
		  return entry;
		}

		// Same underscore-to-space mapping as in InternalCreateObject.
		string normalizedObjectName = objectName.Replace('_', ' ');
		IPTSearchResponse results = null;

		try
		{

		  //search query on the normalized name, all required fields are returned
		  IPTSearchRequest srchRequest = impsession.GetSearchRequest();
		  IPTSearchQuery query = srchRequest.CreateBasicQuery("\"" + normalizedObjectName + "\"", "PT1");
		  srchRequest.SetSettings(17, new int[]{classId});
		  srchRequest.SetSettings(40, new int[]{1, 1, 58});

		  results = srchRequest.Search(query);

		}
		catch (PTSSearchServerConnectionException)
		{
		  //this case is more common than you think..but for direct SQL lookups the WAN case is rare and hard to get right with URL AOP. so we punt..
		  ThrowException("Unable to contact Search service. Search service must be on when using document folder friendly urls without id.", PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
		}
		int numResults = results.GetResultsReturned();

		if (logger.IsDebugEnabled())
		{
		  logger.Debug("Searching for object name: " + objectName + " and class id " + classId + " returned " + numResults + " results.");
		}

		// With no matches a no-matches error is raised and nothing is cached.
		if (0 == numResults)
		{
		  ThrowException("No object with name: " + objectName + " of classid: " + classId + " was found.", PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
		}
		int[] ids = new int[numResults];
		for (int i = 0; i < numResults; ++i)
		{
		  // Exact-length match as in InternalCreateObject; rejected hits get id 0 and are skipped
		  // by the access check.
		  if (normalizedObjectName.Length == results.GetFieldsAsString(i, 1).Length) //[MSok-84944] required exact match b/c of normalization.
		  {
			  int id = results.GetFieldsAsInt(i, 51);
			  ids[i] = id;
		  }
		  else
		  {
			  ids[i] = 0;
		  }
		}

		ObjectIdFromNameCacheEntry newEntry = new ObjectIdFromNameCacheEntry();

		// Make sure to include class id in key when store the id.
		//for the RootFolder case, A TIMEOUT IS REQUIRED b/c this id will not be correct if the root folder changes..this could be fixed by search events, but we flush the cache anyway.
		newEntry.Initialize(objectName + XPConvert.ToString(classId), ids);

		return newEntry;
	  }

	  private ObjectIdFromNameCacheEntry CheckIfRootFolderName(string objectName, IPTSession session)
	  {
		ObjectIdFromNameCacheEntry entry = null;
		// The root folder entry is named root folder name plus document folder class id, holds id
		// 1, and never expires.
		object cacheObj = m_UnderlyingCache.Find(KDROOTFOLDER_CACHENAME);

		if (null == cacheObj)
		{
		  IPTCatalog catalog = session.GetCatalog();
		  IPTFolder rootfolder = catalog.GetRootFolder();

		  ObjectIdFromNameCacheEntry newEntry = new ObjectIdFromNameCacheEntry();
		  newEntry.Initialize(CreateCacheKey(((IPTLocalizable)rootfolder).GetName(), PT_CLASSIDS.PT_CATALOGFOLDER_ID + ""), new int[]{1}); //use catalog's.getRootFolder /getName to support trans
		  m_UnderlyingCache.InsertNew(KDROOTFOLDER_CACHENAME, newEntry, -1);
		  cacheObj = newEntry;
		}

		ObjectIdFromNameCacheEntry rootFolderEntry = (ObjectIdFromNameCacheEntry) cacheObj;
		// Compared case-insensitively, so "RootFolder" and "rootfolder" both resolve to id 1.
		if (XPStringUtility.EqualsIgnoreCase(CreateCacheKey(objectName, PT_CLASSIDS.PT_CATALOGFOLDER_ID + ""), rootFolderEntry.GetName()))
		{
		  entry = rootFolderEntry;
		}
		return entry;
	  }


	  /// <summary>
	  /// Replaces characters that are not allowed in friendly urls with underscores and
	  /// converts the result to lower case.
	  /// </summary>
	  public static string NormalizeObjectName(string objectName)
	  {
		//Note: | is a valid character and probably should be disallowed - its used in openportal for domain | username keys...# is also required to be allowed sometimes as a position port.Fine, but maybe should be disallowed for standard objects.
		XPStringBuilder newName = new XPStringBuilder();
		// Listed characters and '_' become '_', all others are kept, then the result is
		// lowercased; for example "Q3 Report.pdf" gives "q3_report_pdf". Case and the replaced
		// characters cannot be recovered.
		char[] objectChars = XPStringUtility.GetChars(objectName);

		for (int i = 0; i < objectChars.Length; ++i)
		{
		  char ch = objectChars[i];

		  switch (ch)
		  {
		case '!':
		case '$':
		case '\'':
		case '(':
		case ')':
		case ';':
		case '=':
		case ']':
		default:
			//  leave these characters as is.
			newName.Append(ch);
			break;

		// replace these characters with underscore.
		case ':':
		case '<':
		case '>':
		case '?':
		case '\\':
		case '^':
		case ' ':
		case '_':
		case '*':
		case '"':
		case '#':
		case '%':
		case '&':
		case '/':
		case '.':
			newName.Append('_');
			break;
		  }

		}

		//NOTE: SEE MSok-41140..YOU SHOULD BE CONVERTING ALL NORMALIZED NAMES TO LOWER CASE!!!
		string normalizedObjectName = XPStringUtility.ToLowerCase(newName.ToString());
		return normalizedObjectName;
	  }

	  /// <summary>
	  /// Converts the underscore encdoded object name back to its normal
	  /// state. Required because we convert spaces (which are &agrave; allowed&agrave; in object names) to underscores (which are allowed in object names)
	  /// anyway.
	  /// </summary>
	  /// <param name="objectName"> </param>
	  /// <returns> String </returns>
	  public static string DeNormalizeObjectName(string objectName)
	  {
		XPStringBuilder newName = new XPStringBuilder();
		// Every underscore and every listed character becomes a space, for example "q3_report_pdf"
		// gives "q3 report pdf".
		char[] objectChars = XPStringUtility.GetChars(objectName);

		for (int i = 0; i < objectChars.Length; ++i)
		{
		  char ch = objectChars[i];

		  switch (ch)
		  {
		case '!':
		case '$':
		case '\'':
		case '(':
		case ')':
		case ';':
		case '=':
		case ']':
		default:
			//  leave these characters as is.
			newName.Append(ch);
			break;

		case ':':
		case '<':
		case '>':
		case '?':
		case '\\':
		case '^':

		case '*':
		case '"':
		case '#':
		case '%':
		case '&':
		case '/':
		case '.':

		case '_':
			newName.Append(' ');
			break;
		  }

		}

		return newName.ToString();
	  }

	}

}
