/*
 * Caches preference sets as sorted name/value arrays keyed by user, gadget, container class and
 * container object, and writes preference changes to the database. AddPref, DeletePref and their
 * wrappers run inside the caller's transaction or a local one, then erase the matching cache key
 * so the next FindPrefs reloads it. FindPrefs serves cached arrays, but drops a community-level
 * entry when the community's last-modified date is newer than the cached copy. Community writes
 * bump that date through CheckAndUpdateCommunity. InitSingletons must run before INSTANCE is used.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.marshalers;


namespace com.dalrilia.server.impl.community
{
	public class PrefsCache
	{
		/// <summary>
		/// Result of FindPrefs: arrPrefs[0] holds preference names sorted by XPArray.Sort and
		/// arrPrefs[1] the values at the same indexes. dtLastModified is the time the arrays were
		/// built, which is compared against community last-modified dates.
		/// </summary>
		public class PrefsCacheObj
		{
			public XPDateTime dtLastModified;
			public Object[][] arrPrefs;
		}
		/// <summary>
		/// Null until InitSingletons runs; each call replaces it with a new instance holding a
		/// newly created cache.
		/// </summary>
		public static PrefsCache INSTANCE = null;
		/// <summary>
		/// Used for the key parts that a wrapper leaves out; for example, AddUserPref passes zero
		/// gadget, class and object IDs.
		/// </summary>
		public const int EMPTY_USER_ID = 0;
		public const int EMPTY_GADGET_ID = 0;
		public const int EMPTY_PREF_CLASS_ID = 0;
		public const int EMPTY_PREF_OBJECT_ID = 0;
		public const int PREFSCACHE_SIZE = 15000;
		/// <summary>
		/// Lifetime handed to InsertNew for every cached preference set.
		/// </summary>
		public const long PREFSCACHE_TIME_TO_LIVE = 900000;
		public const String PREFSCACHE_NAME = "PreferenceCache";
		/// <summary>
		/// On a cache hit for community-level preferences, the database is asked for the
		/// community's last-modified date only if the community cache entry last checked it more
		/// than this many seconds ago.
		/// </summary>
		public const int PREFSCACHE_COMM_PREF_TIMEOUT_SECONDS = 5;
		/// <summary>
		/// Column identifiers passed to the community query results, for the last-modified date and
		/// for the fields of each community preference row.
		/// </summary>
		private const int COMMUNITY_COL_LASTMODIFIED = 128;
		private const int COMMPREFS_COL_GADGETID = 4096;
		private const int COMMPREFS_COL_PREFNAME = 8192;
		private const int COMMPREFS_COL_PREFVALUE = 16384;
		private const int COMMPREFS_COL_PREFVALUETYPE = 32768;
		private const int COMMPREFS_COL_PAGENUMBER = 65536;
		/// <summary>
		/// Error code that FindPrefs treats as recoverable: the preference is logged and kept with
		/// a null value instead of failing the whole lookup.
		/// </summary>
		private const int XML_PARSE_ERROR = -2147205116;
		private const int INVALID_ARGUMENT = -2147024809;
		private IOKCache m_Cache;
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PrefsCache));
		public static void InitSingletons()
		{
			INSTANCE = new PrefsCache();
		}
		private PrefsCache()
		{
			// The underlying cache is created with PREFSCACHE_SIZE as its size argument.
			m_Cache = InternalSession.GetCachingService().CreateCache(PREFSCACHE_SIZE, PREFSCACHE_NAME);
		}
		/// <summary>
		/// Erases only the entry for this exact key; sets for other gadget IDs of the same user and
		/// container stay cached.
		/// </summary>
		public virtual void RemoveObject(int nUserID, int nGadgetID, int nPageContainerClassID, int nPageContainerObjectID)
		{
			String strKey = GetKey(nUserID, nGadgetID, nPageContainerClassID, nPageContainerObjectID);
			m_Cache.Erase(strKey);
		}
		private void InsertObject(int nUserID, int nGadgetID, int nPageContainerClassID, int nPageContainerObjectID, PrefsCacheObj ptValue)
		{
			String strKey = GetKey(nUserID, nGadgetID, nPageContainerClassID, nPageContainerObjectID);
			// Stores the set under the same key format that RemoveObject erases.
			m_Cache.InsertNew(strKey, ptValue, PREFSCACHE_TIME_TO_LIVE, true);
		}

		/// <summary>
		/// The Add wrappers fill unused key parts with zero, so user-only, user-gadget,
		/// user-gadget-community, community and community-gadget preferences each map to a distinct
		/// combination of the four IDs.
		/// </summary>
		public virtual void AddUserPref(int nUserID, String strPrefName, String strPrefValue, int nPrefValueType, bool bDeleteRow, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			AddPref(nUserID, EMPTY_GADGET_ID, EMPTY_PREF_CLASS_ID, EMPTY_PREF_OBJECT_ID, strPrefName, strPrefValue, nPrefValueType, bDeleteRow, ptIS, objTransContext);
		}
		public virtual void AddUserGadgetPref(int nUserID, int nGadgetID, String strPrefName, String strPrefValue, int nPrefValueType, bool bDeleteRow, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			AddPref(nUserID, nGadgetID, EMPTY_PREF_CLASS_ID, EMPTY_PREF_OBJECT_ID, strPrefName, strPrefValue, nPrefValueType, bDeleteRow, ptIS, objTransContext);
		}
		public virtual void AddUserGadgetCommPref(int nUserID, int nGadgetID, int nCommunityID, String strPrefName, String strPrefValue, int nPrefValueType, bool bDeleteRow, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			AddPref(nUserID, nGadgetID, PT_CLASSIDS.PT_COMMUNITY_ID, nCommunityID, strPrefName, strPrefValue, nPrefValueType, bDeleteRow, ptIS, objTransContext);
		}
		public virtual void AddCommPref(int nCommunityID, String strPrefName, String strPrefValue, int nPrefValueType, bool bDeleteRow, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			AddPref(EMPTY_USER_ID, EMPTY_GADGET_ID, PT_CLASSIDS.PT_COMMUNITY_ID, nCommunityID, strPrefName, strPrefValue, nPrefValueType, bDeleteRow, ptIS, objTransContext);
		}
		public virtual void AddCommGadgetPref(int nGadgetID, int nCommunityID, String strPrefName, String strPrefValue, int nPrefValueType, bool bDeleteRow, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			AddPref(EMPTY_USER_ID, nGadgetID, PT_CLASSIDS.PT_COMMUNITY_ID, nCommunityID, strPrefName, strPrefValue, nPrefValueType, bDeleteRow, ptIS, objTransContext);
		}
		public virtual void AddPref(int nUserID, int nGadgetID, int nPageContainerClassID, int nPageContainerObjectID, String strPrefName, String strPrefValue, int nPrefValueType, bool bDeleteRow, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			IOKDBTransaction trans = null;
			// With a caller's transaction, this method only executes commands in it and leaves
			// commit and rollback to the caller; otherwise it opens, commits and, on failure,
			// rolls back its own.
			bool blLocalTrans = objTransContext == null;
			try
			{
				trans = objTransContext != null ? objTransContext : ptIS.BeginTrans();
			
				// With bDeleteRow set, existing rows for this key and name are removed first, so
				// the insert below replaces the value instead of adding beside it.
				if (bDeleteRow)
				{
					int iField = 0;
					IOKDBCommand pobjCmd = ptIS.CreateCommand(CommPkgSQL.GetQuery("PREFSQL_DELETE_PREF"));
					pobjCmd.SetInt(iField++, nUserID);
					pobjCmd.SetInt(iField++, nGadgetID);
					pobjCmd.SetInt(iField++, nPageContainerClassID);
					pobjCmd.SetInt(iField++, nPageContainerObjectID);
					pobjCmd.SetString(iField++, strPrefName);
					pobjCmd.Execute(trans);
				}

				int nlength = 0;
				// A null value counts as length 0 and takes the single-row insert below.
				if (null != strPrefValue)
				{
					nlength = strPrefValue.Length;
				}

				//PrefValue is a Text Lob that can hold more than 255 characters!
				//Insert to PTPreferencesPaginated table and use paginated ids.
				if (nlength > 255)
				{
					int nCurrentPageNum = 0;
					// Each pass writes one chunk with page numbers 0, 1, 2 and so on, then drops
					// that chunk from strPrefValue. A chunk of 255 characters or fewer is written
					// whole and ends the loop.
					while (nlength > 0)
					{
						int iField = 0;
						IOKDBCommand pobjCmd = ptIS.CreateCommand(CommPkgSQL.GetQuery("PREFSQL_INSERT_PREF_PAGINATED"));
						pobjCmd.SetInt(iField++, nUserID);
						pobjCmd.SetInt(iField++, nGadgetID);
						pobjCmd.SetInt(iField++, nPageContainerClassID);
						pobjCmd.SetInt(iField++, nPageContainerObjectID);
						pobjCmd.SetString(iField++, strPrefName);
						pobjCmd.SetInt(iField++, nPrefValueType);
						if (nlength > 255)
						{
							pobjCmd.SetString(iField++, XPStringUtility.Substring(strPrefValue, 0, 254));
						}
						else
						{
							pobjCmd.SetString(iField++, strPrefValue);
						}

						pobjCmd.SetInt(iField++, nCurrentPageNum);
						pobjCmd.SetDate(iField++, new XPDateTime(XPSystem.GetCurrentTimeMilliSec()));
						
						pobjCmd.Execute(trans);
						if (nlength > 255)
						{
							strPrefValue = XPStringUtility.Substring(strPrefValue, 254, nlength);
						}
						else
						{
							strPrefValue = "";
						}
						nlength = strPrefValue.Length;
						
						nCurrentPageNum++;
					}
				}
				else
				{
					String strQuery;
					strQuery = CommPkgSQL.GetQuery("PREFSQL_INSERT_PREF");
					String strValueToken;
					// Null and empty values are stored as SQL NULL: the query token becomes the
					// literal NULL and no value parameter is bound, so the date moves from
					// parameter index 7 to index 6.
					if ((null != strPrefValue) && !"".Equals(strPrefValue))
					{
						strValueToken ="?";
					}
					else
					{
						strValueToken ="NULL";
					}
					// The token is filled into the query text before the command is created, so
					// the parameters bound below must match the choice made above.
					strQuery = Global.ReplaceTokens(strQuery, strValueToken);
				
					int iField = 0;
					IOKDBCommand pobjCmd = ptIS.CreateCommand(strQuery);
					pobjCmd.SetInt(iField++, nUserID);
					pobjCmd.SetInt(iField++, nGadgetID);
					pobjCmd.SetInt(iField++, nPageContainerClassID);
					pobjCmd.SetInt(iField++, nPageContainerObjectID);
					pobjCmd.SetString(iField++, strPrefName);
					pobjCmd.SetInt(iField++, nPrefValueType);
					if ((null != strPrefValue) && !"".Equals(strPrefValue))
					{
						pobjCmd.SetString(iField++, strPrefValue);
					}
					pobjCmd.SetDate(iField++, new XPDateTime(XPSystem.GetCurrentTimeMilliSec()));
					pobjCmd.Execute(trans);
					
				}
				// XVM - added this code so that the PTUser table preserves lastModified dates to work with XVM implementation
				if (nUserID != EMPTY_USER_ID && XPStringUtility.CompareIgnoreCase(strPrefName, "strLocale") == 0)
					PTUser.UpdateLastModified(nUserID, ptIS, trans);

				// CMS - We need to update the community lastModified date if this is a community pref.
				if (PT_CLASSIDS.PT_COMMUNITY_ID == nPageContainerClassID)
				{
					// Called for every community-container write, but CheckAndUpdateCommunity only
					// changes the community when the user ID is zero.
					CheckAndUpdateCommunity(nPageContainerObjectID, nUserID, ptIS, trans);
				}

				// The cache entry is erased before the local commit, so the next FindPrefs reloads
				// this key from the database.
				RemoveObject(nUserID, nGadgetID, nPageContainerClassID, nPageContainerObjectID);
				
				if (blLocalTrans)
				{
					ptIS.CommitTrans(trans);					
				}
			}
			catch (Exception ex)
			{
				// A local transaction is rolled back and the original exception is rethrown
				// through XPException.GetInstance. With a caller's transaction, the error is
				// replaced by a generic PTException with PT_E_FAIL, and rollback is left to the
				// caller.
				if (blLocalTrans)
				{
					ptIS.RollbackTrans(trans);
					throw XPException.GetInstance(ex);
				}
				else 
				{
					throw new PTException("Error trying to add pref.", PT_RESULTCODES.PT_E_FAIL);
				}
			}
		}

		/// <summary>
		/// The Delete wrappers use the same zero-filled key combinations as the Add wrappers.
		/// </summary>
		public virtual void DeleteUserPref(int nUserID, String strPrefName, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			DeletePref(nUserID, EMPTY_GADGET_ID, EMPTY_PREF_CLASS_ID, EMPTY_PREF_OBJECT_ID, strPrefName, ptIS, objTransContext);
		}
		public virtual void DeleteUserGadgetPref(int nUserID, int nGadgetID, String strPrefName, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			DeletePref(nUserID, nGadgetID, EMPTY_PREF_CLASS_ID, EMPTY_PREF_OBJECT_ID, strPrefName, ptIS, objTransContext);
		}
		public virtual void DeleteUserGadgetCommPref(int nUserID, int nGadgetID, int nCommunityID, String strPrefName, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			DeletePref(nUserID, nGadgetID, PT_CLASSIDS.PT_COMMUNITY_ID, nCommunityID, strPrefName, ptIS, objTransContext);
		}
		public virtual void DeleteCommPref(int nCommunityID, String strPrefName, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			DeletePref(EMPTY_USER_ID, EMPTY_GADGET_ID, PT_CLASSIDS.PT_COMMUNITY_ID, nCommunityID, strPrefName, ptIS, objTransContext);
		}
		public virtual void DeleteCommGadgetPref(int nGadgetID, int nCommunityID, String strPrefName, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			DeletePref(EMPTY_USER_ID, nGadgetID, PT_CLASSIDS.PT_COMMUNITY_ID, nCommunityID, strPrefName, ptIS, objTransContext);
		}
		/// <summary>
		/// Always runs the delete, then follows the same community-date, user-date, cache and
		/// transaction handling as AddPref, with the community date updated before the user date.
		/// </summary>
		public virtual void DeletePref(int nUserID, int nGadgetID, int nPageContainerClassID, int nPageContainerObjectID, String strPrefName, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			IOKDBTransaction trans = null;
			bool blLocalTrans = objTransContext == null;
			try
			{
				trans = objTransContext != null ? objTransContext : ptIS.BeginTrans();
				
				int iField = 0;
				IOKDBCommand pobjCmd = ptIS.CreateCommand(CommPkgSQL.GetQuery("PREFSQL_DELETE_PREF"));
				pobjCmd.SetInt(iField++, nUserID);
				pobjCmd.SetInt(iField++, nGadgetID);
				pobjCmd.SetInt(iField++, nPageContainerClassID);
				pobjCmd.SetInt(iField++, nPageContainerObjectID);
				pobjCmd.SetString(iField++, strPrefName);
				pobjCmd.Execute(trans);

				// CMS - We need to update the community lastModified date if this is a community pref.
				if (PT_CLASSIDS.PT_COMMUNITY_ID == nPageContainerClassID)
				{
					CheckAndUpdateCommunity(nPageContainerObjectID, nUserID, ptIS, trans);
				}
				// XVM - added this code so that the PTUser table preserves lastModified dates to work with XVM implementation
				if (nUserID != EMPTY_USER_ID && XPStringUtility.CompareIgnoreCase(strPrefName, "strLocale") == 0)
					PTUser.UpdateLastModified(nUserID, ptIS, trans);

				RemoveObject(nUserID, nGadgetID, nPageContainerClassID, nPageContainerObjectID);
				
				if (blLocalTrans)
				{
					ptIS.CommitTrans(trans);					
				}
			}
			catch (Exception e)
			{
				if (blLocalTrans)
				{
					ptIS.RollbackTrans(trans);
					throw XPException.GetInstance(e);
				}
				else 
				{
					throw new PTException("Error trying to add pref.", PT_RESULTCODES.PT_E_FAIL);
				}
			}
		}

		/// <summary>
		/// The Find wrappers select the same key combinations as the Add and Delete wrappers, so a
		/// write through one wrapper invalidates what the matching Find wrapper returns.
		/// </summary>
		public virtual PrefsCacheObj FindUserPrefs(int nUserID, InternalSession ptIS)
		{
			return FindPrefs(nUserID, EMPTY_GADGET_ID, EMPTY_PREF_CLASS_ID, EMPTY_PREF_OBJECT_ID, ptIS);
		}
		public virtual PrefsCacheObj FindUserGadgetPrefs(int nUserID, int nGadgetID, InternalSession ptIS)
		{
			return FindPrefs(nUserID, nGadgetID, EMPTY_PREF_CLASS_ID, EMPTY_PREF_OBJECT_ID, ptIS);
		}
		public virtual PrefsCacheObj FindUserGadgetCommPrefs(int nUserID, int nGadgetID, int nCommunityID, InternalSession ptIS)
		{
			return FindPrefs(nUserID, nGadgetID, PT_CLASSIDS.PT_COMMUNITY_ID, nCommunityID, ptIS);
		}
		public virtual PrefsCacheObj FindCommPrefs(int nCommunityID, InternalSession ptIS)
		{
			return FindPrefs(EMPTY_USER_ID, EMPTY_GADGET_ID, PT_CLASSIDS.PT_COMMUNITY_ID, nCommunityID, ptIS);
		}
		public virtual PrefsCacheObj FindCommGadgetPrefs(int nGadgetID, int nCommunityID, InternalSession ptIS)
		{
			return FindPrefs(EMPTY_USER_ID, nGadgetID, PT_CLASSIDS.PT_COMMUNITY_ID, nCommunityID, ptIS);
		}
		/// <summary>
		/// On a cache miss, rows come either from the community cache entry (community-level
		/// requests) or from a cursor query. Only rows whose gadget ID equals nGadgetID are kept,
		/// paginated values are joined, names are sorted, and the result is cached.
		/// </summary>
		public virtual PrefsCacheObj FindPrefs(int nUserID, int nGadgetID, int nPageContainerClassID, int nPageContainerObjectID, InternalSession ptIS)
		{
			long lPerfStart = logger.PerformanceBegin();

			String strPrefName = null;

			// Need this for community pref caching to see if it's out of date
			XPDateTime dtLastModified = null;
			// dtLastModified stays null unless a cached community-level entry was checked; in that
			// case it is passed to FindCommunitySecured on reload.
			CommunityInfoCacheEntry commInfoCacheEntry = null;

            try
            {
			    String strKey = GetKey(nUserID, nGadgetID, nPageContainerClassID, nPageContainerObjectID);
			    PrefsCacheObj pCachedPrefs = (PrefsCacheObj)m_Cache.Find(strKey);
            
			    if (null != pCachedPrefs)
			    {
				    // CMS - Check if this is a community preferences
				    if (IsCommunityLevelPref(nPageContainerClassID, nPageContainerObjectID, nUserID))
				    {
					    // Get the community info cache entry
					    commInfoCacheEntry = CommunityInfoCache.CACHE_INSTANCE.FindCommunitySecured(nPageContainerObjectID, ptIS, null);
					    // dtPrevLastModChecked is five seconds before now. If the community entry
					    // last verified its date before that, the date is read from the database;
					    // otherwise the cached community date is used.
					    XPDateTime dtNow                = new XPDateTime();
						XPDateTime dtPrevLastModChecked = new XPDateTime(dtNow.GetTimeInMilliSeconds() - PREFSCACHE_COMM_PREF_TIMEOUT_SECONDS * 1000L);
					    // Check to see if it's time to verify the lastModified timestamp of the community
					    if (commInfoCacheEntry.GetDateLastModifiedChecked().Before(dtPrevLastModChecked))
					    {
						    // Check in with the database to ensure this cache entry is up-to-date
						    IPTQueryResult commInfo = ptIS.GetSession().GetCommunities().QuerySingleObject(nPageContainerObjectID);
						    // A missing community row is an error, not a cache miss.
						    if (null == commInfo || commInfo.RowCount() < 1)
						    {
							    throw new PTException("*** ERROR *** Could not access the community.", PT_RESULTCODES.PT_E_FAIL);
						    }
						    dtLastModified = commInfo.ItemAsXPDateTime(0, COMMUNITY_COL_LASTMODIFIED);
					    }
					    else
					    {
						    dtLastModified = commInfoCacheEntry.GetCommLastModified();
					    }

					    // For example, prefs cached at 10:00:00 and a community changed at
					    // 10:00:03 make the cached set stale, so it is erased and rebuilt below.
					    if (dtLastModified.After(pCachedPrefs.dtLastModified))
					    {
						    // Invalidate the prefs cache so we go back to the DB.
						    m_Cache.Erase(strKey);
						    pCachedPrefs = null;
					    }
				    }
			    }

			    if (null == pCachedPrefs)
			    {
				    IPTQueryResult commPrefsQR = null;
				    IOKDBRow pobjRow;
				    IOKDBResultSet pobjResultSet = null;

				    int iRow = 0;

				    // Community-level requests read their rows from the community cache entry's
				    // preference result by row index, so pobjRow stays null for them.
				    if (IsCommunityLevelPref(nPageContainerClassID, nPageContainerObjectID, nUserID))
				    {
					    // Prefs were either never cached or they are stale in the cached object.

					    // CMS - If we're here, this is a community pref request so get the prefs from the community cache entry
					    commInfoCacheEntry = CommunityInfoCache.CACHE_INSTANCE.FindCommunitySecured(nPageContainerObjectID, ptIS, dtLastModified);
					    if (commInfoCacheEntry == null)
					    {			
						    throw new PTException("*** ERROR *** Could not access the community's preferences.", PT_RESULTCODES.PT_E_FAIL);			
					    }
					    commPrefsQR = commInfoCacheEntry.GetCommunityPrefs(ptIS);

					    pobjRow = null;
				    }
				    else
				    {
					    int iField = 0;
					    // The cursor is filtered by user, container class and container object
					    // only; gadget filtering happens in the loop below.
					    IOKDBCursor pobjCursor = ptIS.CreateCursor(CommPkgSQL.GetQuery("PREFSQL_QUERY_PREFS"));
					    pobjCursor.SetInt(iField++, nUserID);
					    pobjCursor.SetInt(iField++, nPageContainerClassID);
					    pobjCursor.SetInt(iField++, nPageContainerObjectID);
					    pobjResultSet = pobjCursor.Open(-1);
  					   
					    // The first preference is always in the current row at this point.
					    pobjRow = pobjResultSet.GetRow(iRow++);
				    }

				    // Stuff the user preferences into a hashtable so they can be merged with global and gadget defaults easily.
				    XPHashtable prefsHashtable = new XPHashtable();
				    // CMS - Check to see if this is a community pref so we know how to process the results.
				    bool bIsCommPref = IsCommunityLevelPref(nPageContainerClassID, nPageContainerObjectID, nUserID);
				    // Cursor rows end once the next fetched row is null; community rows end when
				    // iRow reaches the result's row count.
				    while (((false == bIsCommPref) && (pobjRow != null)) || (bIsCommPref && iRow < commPrefsQR.RowCount()))
				    {
					    int     nPrefGadgetID;
					    String  strPrefValue;
						int     nPrefValueType;
						Object  obPrefValue;
                        int nPageNumber = -1;                        
					    if (bIsCommPref)
					    {
						    nPrefGadgetID       = commPrefsQR.ItemAsInt(iRow, COMMPREFS_COL_GADGETID) ;
						    strPrefName         = commPrefsQR.ItemAsString(iRow, COMMPREFS_COL_PREFNAME);
						    nPrefValueType      = commPrefsQR.ItemAsInt(iRow, COMMPREFS_COL_PREFVALUETYPE);
						    strPrefValue        =  XPConvert.ToString(commPrefsQR.ItemAsObject(iRow, COMMPREFS_COL_PREFVALUE));
						    strPrefValue        = (strPrefValue == null) ? "" : strPrefValue;
						    nPageNumber         = commPrefsQR.ItemAsInt(iRow, COMMPREFS_COL_PAGENUMBER);
					    }
					    else
					    {
						    nPrefGadgetID   = pobjRow.GetInt("GadgetID");
						    strPrefName     = pobjRow.GetString("PrefName");
						    nPrefValueType  = pobjRow.GetInt("PrefValueType");
						    strPrefValue    = pobjRow.GetString("PrefValue");
						    nPageNumber     = pobjRow.GetInt("PageNumber");
    						
						    // The next row is fetched before iRow is incremented: row 0 was read
						    // above, so the first pass fetches row 1, the second pass row 2, and
						    // so on.
						    pobjRow = pobjResultSet.GetRow(iRow);
					    }
					
					    iRow++;

					    obPrefValue = null;
						
						try
						{
							obPrefValue = Global.ConvertToObjectType(nPrefValueType, strPrefValue);
						}
						catch(PTException e)
						{
							// A failure with XML_PARSE_ERROR is logged and the preference
							// continues with a null value; any other error code is rethrown as a
							// new PTException with the same message and code.
							if(e.GetErrorCode() == XML_PARSE_ERROR)
							{
								logger.Error("Failed to get the: " + strPrefName + " preference. " + e.GetMessage());
							}
							else
							{	
								throw new PTException(e, e.GetMessage(), e.GetErrorCode());
							}
						}
					    // We may need to merge this pref row with another row if it's paginated.
					    if (0 != nPageNumber)
					    {
						    // A row with a non-zero page number is appended to the text already
						    // stored under its name, so chunks are joined in the order the rows
						    // arrive. If nothing is stored yet, the converted chunk is used alone.
						    String strExistingPrefValue = (String)prefsHashtable.GetElement(strPrefName);
						    if (strExistingPrefValue != null)
						    obPrefValue = strExistingPrefValue + strPrefValue;
					    }

					    //Only shows the preference for the current gadget or global(GadgetID=0) preference.
					    if (nGadgetID == nPrefGadgetID)
						    prefsHashtable.PutElement(strPrefName, obPrefValue);
				    }


				    // Add the keys to an array and sort it.
				    Object[] objSortArray = new Object[prefsHashtable.GetSize()];
				    // Names are copied out of the hashtable and sorted, which gives arrPrefs[0]
				    // its order.
				    int iCurArrIndex = 0;
				    for (IXPEnumerator keys = prefsHashtable.GetKeys(); keys.MoveNext(); iCurArrIndex++)
				    {
					    objSortArray[iCurArrIndex] = (Object)keys.GetCurrent();
				    }
				    XPArray.Sort(objSortArray);

				    // Create a new prefs cache object and throw it into the cache.
				    pCachedPrefs = new PrefsCacheObj();
				    // The build time becomes the stamp that later community last-modified dates
				    // are compared with.
				    pCachedPrefs.dtLastModified = new XPDateTime();
				    pCachedPrefs.arrPrefs = new Object[2][];
				    pCachedPrefs.arrPrefs[0] = new Object[prefsHashtable.GetSize()];
				    pCachedPrefs.arrPrefs[1] = new Object[prefsHashtable.GetSize()];

				    // Copy the hashtable out into our two dimensional array.
				    for (int i = 0; i < objSortArray.Length; i ++)
				    {
					    Object objKey = objSortArray[i];
					    pCachedPrefs.arrPrefs[0][i] = objKey;
					    pCachedPrefs.arrPrefs[1][i] = prefsHashtable.GetElement(objKey);
				    }

				    // The rebuilt set is cached under the key it was looked up with, even when it
				    // holds no preferences.
				    InsertObject(nUserID, nGadgetID, nPageContainerClassID, nPageContainerObjectID, pCachedPrefs);
			    }
			    return pCachedPrefs;
		    }
            finally
            {
                // Runs on every exit, including thrown errors, so each call is timed.
                logger.PerformanceEnd("FindPrefsPerf", lPerfStart);
            }
        }

		/// <summary>
		/// Returns values for the requested names in request order. For all = [["a","b"],[1,2]] and
		/// names ["b","z"], the result is [["b","z"],[2,null]]. A null name list returns
		/// arrAllPrefs itself.
		/// </summary>
		public static Object[][] GetSelectedPrefsFromArray(Object[][] arrAllPrefs, String[] arrPrefNames)
		{
			// Sort the passed in pref values into a new pref array in the order in which they came in.
			Object[][] arrSelectedPrefs = null;
			if (null == arrPrefNames)
			{
				arrSelectedPrefs = arrAllPrefs;
			}
			else
			{
				arrSelectedPrefs = new Object[2][];
				arrSelectedPrefs[0] = new Object[arrPrefNames.Length];
				arrSelectedPrefs[1] = new Object[arrPrefNames.Length];
				for (int i = 0; i < arrPrefNames.Length; i ++)
				{
					// Each requested name is compared against every stored name.
					for (int j = 0; j < arrAllPrefs[0].Length; j ++)
					{
						if (null != arrPrefNames[i])
						{
							if (arrPrefNames[i].Equals((Object)arrAllPrefs[0][j]))
							{
								arrSelectedPrefs[0][i] = arrAllPrefs[0][j];
								arrSelectedPrefs[1][i] = arrAllPrefs[1][j];
							}
						}
					}
					if (arrSelectedPrefs[0][i] == null)
					{
						arrSelectedPrefs[0][i] = arrPrefNames[i];
						arrSelectedPrefs[1][i] = null;	// not found, return null
					}
				}
			}
			return arrSelectedPrefs;
		}

		/// <summary>
		/// Turns a preference value into a string array. A string becomes a one-element array, and
		/// null and string arrays pass through. An object array is copied when every element is a
		/// string; anything else raises INVALID_ARGUMENT through ThrowExceptionStatic.
		/// </summary>
		public static String[] GetStringArrayFromObject(Object obj)
		{
			if (obj is String)
			{
				String[] returnArray;
				if ((String)obj != null)
				{
					returnArray = new String[1];
					returnArray[0] = (String)obj;
				}
				else
				{
					returnArray = null;
				}

				return returnArray;
			}
			else if (null == obj || obj is String[])
			{
				return (String[])obj;
			}
			else if (obj is Object[])
			{
				String[] returnArray = new String[((Object[])obj).Length];

				for (int i = 0; i < ((Object[])obj).Length; i++)
				{
					if (((Object[])obj)[i] is String)
					{
						returnArray[i] = (String)((Object[])obj)[i];
					}
					else
					{
						PTBase.ThrowExceptionStatic("PrefsCache.GetStringArrayFromObject: One of the items in the array was not a String. Invalid argument type.", INVALID_ARGUMENT);
						return null;
					}
				}
				return returnArray;
			}
			else
			{
				PTBase.ThrowExceptionStatic("PrefsCache.GetStringArrayFromObject: Invalid argument type.", INVALID_ARGUMENT);
				return null;
			}
		}

	 /// <summary>
	 /// Sets the community's last-modified date to now within the given transaction, then has
	 /// CommunityInfoCache refresh its copy so FindPrefs sees the change. Preferences with a
	 /// non-zero user ID do neither.
	 /// </summary>
	 private static void CheckAndUpdateCommunity(int nCommunityID, int nUserID, InternalSession ptIS, IOKDBTransaction objTransContext)
		{
			if (IsCommunityLevelPref(PT_CLASSIDS.PT_COMMUNITY_ID, nCommunityID, nUserID))
			{
				IOKDBCommand pobjCmd = ptIS.CreateCommand(CommPkgSQL.GetQuery("UPDATE_COMMUNITY_LAST_MODIFIED"));
				pobjCmd.SetDate(0, new XPDateTime());
				pobjCmd.SetInt(1, nCommunityID);
				pobjCmd.Execute(objTransContext);

				CommunityInfoCache.CACHE_INSTANCE.UpdateLastModified(nCommunityID, ptIS, objTransContext);
			}
		}

		private static bool IsCommunityLevelPref(int nPageContainerClassID, int nPageContainerObjectID, int nUserID)
		{
			// A community level pref has the community container class, a non-zero container object id and a zero user id.
			return (PT_CLASSIDS.PT_COMMUNITY_ID == nPageContainerClassID)
				&& (0 != nPageContainerObjectID)			
				&& (0 == nUserID);
		}
		/// <summary>
		/// Joins the four IDs with underscores; for example, user 5 with no gadget or container
		/// gives "5_0_0_0".
		/// </summary>
		private static String GetKey(int nUserID, int nGadgetID, int nPageContainerClassID, int nPageContainerObjectID)
		{
			return nUserID + "_" + nGadgetID + "_" + nPageContainerClassID + "_" + nPageContainerObjectID;
		}
	}
}
