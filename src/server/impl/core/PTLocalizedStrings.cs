/*
 * Keeps an in-memory cache of localized names and descriptions, keyed by class ID, item ID, string
 * ID and lowercased language, backed by a localizations table in the database. Single-string
 * lookups read only the cache, while writes go to the database first and then to the cache, inside
 * a shared lock. After lookups and writes, a lazily started background sync runnable is asked to
 * pull database changes into the shared static instance. Deletes mark rows rather than removing
 * them, and Purge removes marked rows only after a forced sync. Bulk export and import of
 * translations walk the static table list and build column-major arrays.
 */
using System;

using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.core
{
	public class PTLocalizedStrings:PTBase
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(PTLocalizedStrings));
		/// <summary>
		/// Each entry pairs a class ID with its table and with the columns for object ID,
		/// is-localized flag, language, name and description. DownloadStringsForTranslation and the
		/// redundant-language delete both loop over every entry. PTGADGETS is listed twice, under
		/// 43 and 61, and those two class IDs pick different gadget queries. PTADMINFOLDERS keys on
		/// FOLDERID instead of OBJECTID.
		/// </summary>
		private static readonly LocalizedStringSQLInfo[] arrSQLInfo = new LocalizedStringSQLInfo[] { new LocalizedStringSQLInfo(2, "PTUSERGROUPS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(3, "PTAUTHSOURCES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(17, "PTFOLDERS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(20, "PTADMINFOLDERS", "FOLDERID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(32, "PTFILTERS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(35, "PTDATASOURCES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(36, "PTPROPERTIES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(37, "PTDOCUMENTTYPES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(38, "PTCRAWLERS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(42, "PTTAXONOMISTS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(43, "PTGADGETS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(61, "PTGADGETS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(44, "PTINVITATIONS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(46, "PTFEDPORTALS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(48, "PTGCSERVERS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(54, "PTCOMMTEMPLATES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(55, "PTGADGETBUNDLES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(56, "PTPAGETEMPLATES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(47, "PTWEBSERVICES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(256, "PTJOBS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(512, "PTCOMMUNITIES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(514, "PTPAGES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(515, "PTSITEMAPFOLDERS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(58, "PTEXTOPERATIONS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(59, "PTPROFILEPAGES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(60, "PTPROFILESECTIONS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(7, "PTPROFILESOURCES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(33, "PTSAVEDSEARCHES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(8, "PTSUBPORTALS", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION"), new LocalizedStringSQLInfo(53, "PTUSERINTERFACES", "OBJECTID", "ISLOCALIZED", "LANG", "NAME", "DESCRIPTION") };
		/// <summary>
		/// SetString rejects longer values outright and returns false without touching the database
		/// or cache.
		/// </summary>
		public const int MAX_LOCALIZED_STRING = 512;
		/// <summary>
		/// SetString rejects longer language codes, but LookupString only logs them and carries on
		/// with the lookup.
		/// </summary>
		public const int MAX_LANG_IDENTIFIER = 10;
		public const string DEFAULT_PRIMARY_LANG = "EN";
		/// <summary>
		/// Passed as the initial size when the constructor creates the cache.
		/// </summary>
		private const int PTLS_CACHE_MIN_SIZE = 500;
		private const string PTLS_CACHE_NAME = "String Cache";
		private const bool PTLS_CACHE_DISABLE_LRU = true;

		/// <summary>
		/// Shared by every instance and created once by GetSyncRunnable, together with its thread.
		/// The thread is marked background.
		/// </summary>
		private static PTLocalizedStringsSyncRunnable g_localizedStringsRun;
		private static XPThread g_localizedStringSyncThread;

		/// <summary>
		/// Every sync request in this class passes this shared instance rather than this, so a
		/// separately constructed instance never has its own cache synced by those calls.
		/// </summary>
		public static readonly PTLocalizedStrings g_cacheLocalizedStrings = new PTLocalizedStrings();

		/// <summary>
		/// Holds only strings that are present and not deleted. A missing key, returned as null,
		/// means the string is not localized.
		/// </summary>
		private IOKCache m_stringCache;
		private bool m_loaded = false;
		private XPDateTime m_mostRecentDBChange = Global.INVALID_DATE;
		private object m_cacheUpdateLock = new object();

		public PTLocalizedStrings()
		{
			// The cache is created per instance, so each instance has its own store of strings.
			m_stringCache = InternalSession.GetCachingService().CreateCache(PTLS_CACHE_MIN_SIZE, PTLS_CACHE_NAME, true);
		}

		/// <summary>
		/// Exposed publicly so that other code can hold the same lock while it changes the cache or
		/// the change timestamp.
		/// </summary>
		public virtual object GetCacheUpdateLock()
		{
			return m_cacheUpdateLock;
		}
		/// <summary>
		/// Reads under the update lock so the value is not observed halfway through a locked
		/// update.
		/// </summary>
		public virtual XPDateTime GetMostRecentDBChange()
		{
			lock (GetCacheUpdateLock())
			{
				return m_mostRecentDBChange;
			}
		}

		/// <summary>
		/// Double creation is prevented by the inherited synchronize lock. The first caller builds
		/// the runnable and starts its daemon thread, and later callers get the same runnable.
		/// </summary>
		private PTLocalizedStringsSyncRunnable GetSyncRunnable()
		{
			lock (GetSynchronizeLock())
			{
				if (null == g_localizedStringsRun)
				{
					g_localizedStringsRun = new PTLocalizedStringsSyncRunnable();
					g_localizedStringSyncThread = new XPThread(g_localizedStringsRun);
					g_localizedStringSyncThread.SetName("core.PTLocalizedStrings Daemon");
					g_localizedStringSyncThread.SetBackground(true);
					g_localizedStringSyncThread.Start();
				}
				return g_localizedStringsRun;
			}
		}

		/// <summary>
		/// Returns the cached value, or null when no localization is cached. The cache read happens
		/// before the sync request, so changes picked up by that sync only show on later calls. A
		/// null session skips the sync entirely. language must not be null, because its length is
		/// read first.
		/// </summary>
		public virtual string LookupString(InternalSession internalSession, int classID, int itemID, int stringID, string language)
		{
			if (MAX_LANG_IDENTIFIER < language.Length)
			{
				logger.Error("Error in PTLocalizedStrings::LookupString, language argument too long (max " + MAX_LANG_IDENTIFIER + " characters allowed, but string is " + language + ")");
			}

			language = XPStringUtility.ToLowerCase(language);
			string hashKey = CreateHashKey(classID, itemID, stringID, language);
			string toReturn = LookupInCache(hashKey);

			// look for changes but don't let this keep us from returning the string
			if (null != internalSession)
				GetSyncRunnable().SyncCacheIfNeeded(PTLocalizedStrings.g_cacheLocalizedStrings, internalSession);

			return toReturn;
		}

		/// <summary>
		/// Bypasses the cache and queries the database directly for every localization of one
		/// string.
		/// </summary>
		public virtual object[][] LookupAllStrings(InternalSession internalSession, int classID, int itemID, int stringID)
		{
			IOKDBCursor cursor = internalSession.CreateCursor(CorePkgSQL.GetQuery("SELECT_LOCALIZATIONS_ALL_FOR_STRING"));
			cursor.SetInt(0, classID);	// ClassID
			cursor.SetInt(1, itemID);	// ItemID
			cursor.SetInt(2, stringID);	// StringID

			IOKDBResultSet results = cursor.Open(-1);
			return Global.InvertToPortalResultSet(results);
		}

		/// <summary>
		/// A null or empty value deletes the localization instead. Length failures return false
		/// before any lock, database or cache work. Setting a value equal to the cached one returns
		/// true early, which also skips the sync request.
		/// </summary>
		public virtual bool SetString(InternalSession internalSession, int classID, int itemID, int stringID, string language, string stringValue)
		{
			if (stringValue == null || stringValue.Length == 0) 
            {
				return DeleteString(internalSession, classID, itemID, stringID, language);
			} 
			else 
			{
				int len = stringValue.Length;
				if (MAX_LOCALIZED_STRING < len)
				{
                    logger.Info(Global.ReplaceTokens("ERROR in LocalizedStrings::SetString, string is too long (max length is {0} chars, string is {1} chars, string is {2}.)",MAX_LOCALIZED_STRING,len,stringValue));
					return false;
				}

				// This check runs on the original language and before lowercasing.
				if (MAX_LANG_IDENTIFIER < language.Length)
				{
					logger.Info("Error in LocalizedStrings::SetString, language argument too long (max {0} characters allowed, but string is {1})",MAX_LANG_IDENTIFIER,language);
					return false;
				}

				language = XPStringUtility.ToLowerCase(language);
				string hashKey = CreateHashKey(classID, itemID, stringID, language);

				string oldValue;
				bool retVal;

				// The cache read, database write and cache write form one unit under the lock, so
				// another writer or Load cannot interleave between them.
				lock (GetCacheUpdateLock())
				{
					oldValue = LookupInCache(hashKey);
					if (null != oldValue)
					{
						if (oldValue.Equals(stringValue))
						{
							// trying to set the same value it already has, no need to go back to DB or cache
							return true;
						}
					}
					// The database is written first, so the cache never gets a value the database
					// refused.
					retVal = StoreInDB(internalSession, classID, itemID, stringID, language, stringValue, hashKey);
					if (!retVal)
					{
						logger.Warn("ERROR in LocalizedStrings::SetString, failed to store string '{0}' to the database.",stringValue);
						return false;
					}
					retVal = SetInCache(hashKey, stringValue);
					if (!retVal)
					{
                        logger.Warn("ERROR in LocalizedStrings::SetString, failed to store string '{0}' to in-memory cache.",stringValue);
						return false;
					}
				} // unlock

				// The sync request is made after the lock is released.
				GetSyncRunnable().SyncCacheIfNeeded(PTLocalizedStrings.g_cacheLocalizedStrings, internalSession);
				return true;
			}

		}
		/// <summary>
		/// Marks the row deleted instead of removing it, then drops the cache entry. A database
		/// error returns false and leaves the cache alone. Zero affected rows still counts as
		/// success, and the return value is the result of the cache removal.
		/// </summary>
		public virtual bool DeleteString(InternalSession internalSession, int classID, int itemID, int stringID, string language)
		{
			language = XPStringUtility.ToLowerCase(language);

			bool retVal;

			lock (GetCacheUpdateLock())
			{
				IOKDBCommand cmd = internalSession.CreateCommand(CorePkgSQL.GetQuery("UPDATE_LOCALIZATIONS_MARK_ITEM_DELETED"));

				cmd.SetInt(0, classID);		// ClassID
				cmd.SetInt(1, itemID);		// ItemID
				cmd.SetInt(2, stringID);	// StringID
				cmd.SetString(3, language);	// Language

				int rows;
				try
				{
					rows = cmd.Execute();
				}
				catch (OKSQLException e)
				{
					logger.Warn("ERROR in LocalizedStrings::DeleteString, failed to delete string from database, database error " + e.GetMessage() + " (CID " + classID + ", IID " + itemID + ", SID " + stringID + ", lang " + language + ".)");
					return false;
				}
				// One row at most is expected because the four key values identify a single
				// string. More rows are logged, but the cache update goes ahead anyway.
				OpenCode.Assert(rows <= 1);
				if (1 < rows)
				{
					logger.Warn("ERROR in LocalizedStrings::DeleteString, deleted " + rows + " rows! (CID " + classID + ", IID " + itemID + ", SID " + stringID + ", lang " + language + ".)");
				}

				string hashKey = CreateHashKey(classID, itemID, stringID, language);
				retVal = SetInCache(hashKey, null);
			} // unlock

			GetSyncRunnable().SyncCacheIfNeeded(PTLocalizedStrings.g_cacheLocalizedStrings, internalSession);
			return retVal;
		}

		/// <summary>
		/// Fills the cache from all non-deleted rows, under the update lock, and records a sync
		/// time on the runnable. InsertFromCursor returns true in every case, so a query failure
		/// reaches the caller only as an exception.
		/// </summary>
		public virtual bool Load(InternalSession internalSession)
		{
			lock (GetCacheUpdateLock())
			{
				IOKDBCursor cursor = internalSession.CreateCursor(CorePkgSQL.GetQuery("SELECT_LOCALIZATIONS_ALL_NOT_DELETED"));

				IOKDBResultSet results = cursor.Open(-1);
				bool retVal = InsertFromCursor(results);

                GetSyncRunnable().SetSyncTime();

				m_loaded = retVal;
				return retVal;
			} // unlock
		}

		/// <summary>
		/// Concurrent first calls can each run Load. Load takes the lock, so those calls run one
		/// after another and re-insert the same rows.
		/// </summary>
		public virtual bool LoadIfNeeded(InternalSession internalSession)
		{
			// don't lock since it's ok if we do the load multiple times, but only do it if we need to
			if (!m_loaded)
			{
				return Load(internalSession);
			}
			else
			{
				return true;
			}
		}

		public virtual bool Sync(InternalSession internalSession)
		{
			// force a sync
			return GetSyncRunnable().Sync(PTLocalizedStrings.g_cacheLocalizedStrings, internalSession, true);
		}

		public virtual bool Sync(InternalSession internalSession, bool forceSync)
		{
			return GetSyncRunnable().Sync(PTLocalizedStrings.g_cacheLocalizedStrings, internalSession, forceSync);
		}

		/// <summary>
		/// Marked rows are purged only when the forced sync succeeds. If the sync fails, nothing is
		/// purged and false is returned.
		/// </summary>
		public virtual bool Purge(InternalSession internalSession)
		{
			bool success = Sync(internalSession);
			if (success)
			{
				IOKDBCommand cmd = internalSession.CreateCommand(CorePkgSQL.GetQuery("UPDATE_LOCALIZATIONS_PURGED_MARKED_ITEMS"));
				cmd.Execute();
			}
			return success;
		}

		/// <summary>
		/// Produces one output row per object name and one per description: string ID 0 for the
		/// name and 1 for the description. Columns 0 to 4 hold class ID, object ID, string ID,
		/// default value and the row's own language, and column 5 onward holds one requested
		/// language each. For example, languages {de, fr} with folder 9 give rows
		/// (17,9,0,name,lang,de,fr) and (17,9,1,desc,lang,de,fr). A translation that is not cached
		/// stays null.
		/// </summary>
		public virtual object[][] DownloadStringsForTranslation(InternalSession internalSession, string[] languages)
		{
			if (0 == languages.Length)
			{
				ThrowException("Error in PTStringLocalizationManager::DownloadStringsForTranslation, language array is zero length", unchecked((int)0x80070057));
			}

			// Five fixed columns plus one per requested language.
			int colCount = 2 + 3 + languages.Length;
			XPArrayList[] toReturn = new XPArrayList[colCount]; // [0] is ClassID, [1] is ItemID, [2] is StringID, [3] is DefaultValue, [4] is Language
			int i;
			for (i = 0; i < colCount; i++)
			{
				toReturn[i] = new XPArrayList(1000);
			}

			int numTables = arrSQLInfo.Length;
			for (int t = 0; t < numTables; t++)
			{
				LocalizedStringSQLInfo sqlInfo = arrSQLInfo[t];
				// The values are listed in the order the query templates expect their
				// substitutions.
				object[] sqlInfoArray = new object[] {sqlInfo.objectIDColumnName, sqlInfo.langColumnName, sqlInfo.nameColumnName, sqlInfo.descColumnName, sqlInfo.tableName, sqlInfo.isLocalizedColumnName, 3};
				string select;
				if (43 == sqlInfo.classID)
				{
					select = CorePkgSQL.GetQuery("SQL_LOCALIZED_STRINGS_GADGET_NOTTEMPLATE", sqlInfoArray);
				}
				else if (61 == sqlInfo.classID)
				{
					select = CorePkgSQL.GetQuery("SQL_LOCALIZED_STRINGS_GADGET_TEMPLATE", sqlInfoArray);
				}
				else
				{
					select = CorePkgSQL.GetQuery("SELECT_LOCALIZED_STRINGS_OBJ", sqlInfoArray);
				}
				IOKDBCursor friendlyNameCursor = internalSession.CreateCursor(select);
				IOKDBResultSet result = friendlyNameCursor.Open(-1);

				if (false == result.IsEmpty())
				{
					int numRows = result.GetNumRows();
					for (int r = 0; r < numRows; r++)
					{
						int id = result.GetRow(r).GetInt(0);
						string lang = result.GetRow(r).GetString(1);
						string defaultName = result.GetRow(r).GetString(2);
						string defaultDesc = result.GetRow(r).GetString(3);

						// Every column grows by two slots, which keeps all columns the same
						// length, so indexes taken from column 0 are valid in every column.
						for (i = 0; i < toReturn.Length; i++)
						{
							toReturn[i].Add(null); // jump two entries to leave room for the string entry
							toReturn[i].Add(null); // jump two entries to leave room for the string entry
						}
						int stringIndex = toReturn[0].GetSize() - 2;
						int descIndex = stringIndex + 1;

						//First row has classid
						Object classID = (int)sqlInfo.classID;
						toReturn[0].SetElement(stringIndex, classID);
						toReturn[0].SetElement(descIndex, classID);

						//second row has objectid
						toReturn[1].SetElement(stringIndex, (int)id);
						toReturn[1].SetElement(descIndex, (int)id);

						//third row has itemdID - 0 for name, 1 for description
						toReturn[2].SetElement(stringIndex, (int)0);
						toReturn[2].SetElement(descIndex, (int)1);

						//fourth row has the default value
						lang = XPStringUtility.ToLowerCase(lang);
						toReturn[3].SetElement(stringIndex, defaultName);
						toReturn[3].SetElement(descIndex, defaultDesc);

						//fifth row has language
						toReturn[4].SetElement(stringIndex, lang);
						toReturn[4].SetElement(descIndex, lang);

						//next rows have other language values
						for (int l = 0; l < languages.Length; l++)
						{
							// Each LookupString call also makes its own sync request, so a large
							// export asks for sync many times.
							string value = LookupString(internalSession, sqlInfo.classID, id, 0, languages[l]);
							if (null != value)
							{
								toReturn[5 + l].SetElement(stringIndex, value);
							}
							value = LookupString(internalSession, sqlInfo.classID, id, 1, languages[l]);
							if (null != value)
							{
								toReturn[5 + l].SetElement(descIndex, value);
							}
						}
					}
				}
			}
			return Global.ConvertFrom2DArrayWithDynamicRows(toReturn);
		}

		/// <summary>
		/// Expects the layout that DownloadStringsForTranslation produces. The languages array
		/// passed in is lowercased in place. Results from the individual SetString and DeleteString
		/// calls are ignored, so the method returns true unless an exception is thrown.
		/// </summary>
		public virtual bool UploadTranslatedStrings(InternalSession internalSession, string[] languages, object[][] stringValues)
		{
			if (0 == languages.Length)
			{
				ThrowException("Error in LocalizedStrings::UploadTranslatedStrings, language array is zero length", unchecked((int)0x80070057));
			}

			//Lower case all the languages
			for (int l = 0; l < languages.Length; l++)
			{
				languages[l] = XPStringUtility.ToLowerCase(languages[l]);
			}

			// stringValues must have at least one column, and every column must be at least as
			// long as column 0.
			int numRows = stringValues[0].Length;
			int numCols = stringValues.Length;

			// For example, two languages require exactly seven columns.
			if ((numCols - 3 - 2) != languages.Length)
			{
				ThrowException("Error in PTLocalizedStrings::UploadTranslatedStrings, size of language array doesn't match size of strings array.  Strings array must have 5 more columns than language array", unchecked((int)0x80070057));
			}

			int i;
			for (i = 0; i < numRows; i++)
			{
				int classID = XPConvert.ToInteger(stringValues[0][i]);
				int itemID = XPConvert.ToInteger(stringValues[1][i]);
				int stringID = XPConvert.ToInteger(stringValues[2][i]);
				string defaultLang = (string)stringValues[4][i];

				//strings start in column 5
				for (int c = 5; c < numCols; c++)
				{
					object newVal = stringValues[c][i];
					bool deleteString = false;
					// A value that is null, not a string or empty removes the translation for that
					// language.
					if (null == newVal || false == (newVal is string))
					{
						deleteString = true;
					}
					else if (0 == ((string)newVal).Length)
					{
						deleteString = true;
					}
					// A translation in the object's own default language is deleted even when one
					// is supplied. The comparison ignores case against column 4.
					if (0 == XPStringUtility.CompareIgnoreCase(languages[c - 5], defaultLang))
					{
						deleteString = true;
					}

					if (deleteString)
					{
						DeleteString(internalSession, classID, itemID, stringID, languages[c - 5]);
					}
					else
					{
						SetString(internalSession, classID, itemID, stringID, (string)languages[c - 5], (string)newVal);
					}
				}
			}

			//Delete all languages that are not there
			string[] paramArray = new string[] { Global.CommaSeparatedParamList(languages.Length) };
			string delete = CorePkgSQL.GetQuery("DELETE_LOCALIZATIONS_LANGS", paramArray);
			IOKDBCommand cmd = internalSession.CreateCommand(delete);
			for (i = 0; i < languages.Length; i++)
			{
				cmd.SetString(i, languages[i]);
			}
			cmd.Execute();

			//Delete redunant languages
			int numTables = arrSQLInfo.Length;
			for (int t = 0; t < numTables; t++)
			{
				LocalizedStringSQLInfo sqlInfo = arrSQLInfo[t];
				// Table, column and class values are repeated in the order the query template uses
				// them. One command runs per table entry, so PTGADGETS is processed once for each
				// of its two class IDs.
				object[] sqlInfoArray = new object[] { sqlInfo.tableName, sqlInfo.tableName, sqlInfo.objectIDColumnName, sqlInfo.tableName, sqlInfo.langColumnName, sqlInfo.classID, sqlInfo.tableName, sqlInfo.tableName, sqlInfo.objectIDColumnName, sqlInfo.tableName, sqlInfo.langColumnName, sqlInfo.classID };
				delete = CorePkgSQL.GetQuery("DELETE_LOCALIZATIONS_REDUNDANT_LANG", sqlInfoArray);
				IOKDBCommand redLangCmd = internalSession.CreateCommand(delete);
				redLangCmd.Execute();
			}

			// The bulk deletes above change the database without touching the cache, so a forced
			// sync is requested to bring the cache back in line.
			Sync(internalSession, true);

			return true;
		}

		// HASH METHODS
		private string CreateHashKey(int classID, int itemID, int stringID, string language)
		{
			XPStringBuilder buf = new XPStringBuilder(100);
			buf.Append(classID);
			buf.Append(":");
			buf.Append(itemID);
			buf.Append(":");
			buf.Append(stringID);
			buf.Append(":");
			buf.Append(language);
			return buf.ToString();
		}

		/// <summary>
		/// A key that is already missing counts as a successful delete. Otherwise the result of the
		/// cache's Erase is returned.
		/// </summary>
		private bool DeleteFromCache(string hashKey)
		{
			string result = (string)m_stringCache.Find(hashKey);

			if (null == result)
			{
				return true;
			}
			return m_stringCache.Erase(hashKey);
		}

		/// <summary>
		/// Expects the columns in this order: class, item, string, language, value, change date and
		/// deleted flag. Deleted rows remove their cache entries, and other rows set their value.
		/// Nothing here takes the update lock, so callers such as Load hold it. The method returns
		/// true even when individual rows fail.
		/// </summary>
		public virtual bool InsertFromCursor(IOKDBResultSet results)
		{
			if (!results.IsEmpty())
			{
				int numRows = results.GetNumRows();
				for (int curIndex = 0; curIndex < numRows; curIndex++)
				{
					int classID = results.GetRow(curIndex).GetInt(0);
					int itemID = results.GetRow(curIndex).GetInt(1);
					int stringID = results.GetRow(curIndex).GetInt(2);
					string lang = results.GetRow(curIndex).GetString(3);
					string str = results.GetRow(curIndex).GetString(4);
					XPDateTime dateChanged = results.GetRow(curIndex).GetDate(5);
					bool isDeleted = XPConvert.ToBoolean(results.GetRow(curIndex).GetInt(6));

                    lang = XPStringUtility.ToLowerCase(lang);

					string hashKey = CreateHashKey(classID, itemID, stringID, lang);
					bool retVal;
					if (false == isDeleted)
					{
						retVal = SetInCache(hashKey, str);
						if (false == retVal)
						{
							logger.Warn("ERROR in PTLocalizedStrings::InsertFromCursor while adding string to cache.  String '{0}' not added.  Continuing.", str);
						}
					}
					else
					{
						retVal = SetInCache(hashKey, null);
						if (false == retVal)
						{
							logger.Warn("ERROR in LocalizedStrings::InsertFromCursor while deleting string from cache.  String not deleted (CID " + classID + ", IID " + itemID + ", SID " + stringID + ", lang " + lang + ".)  Continuing.");
						}
					}

					// The change timestamp only moves forward, and only for rows whose cache
					// update succeeded.
					if (retVal)
					{
						if (dateChanged.After(m_mostRecentDBChange))
						{
							m_mostRecentDBChange = dateChanged;
						}
					}
				}
			}
			return true;
		}
		/// <summary>
		/// Localizes both the name (string ID 0) and the description (string ID 1) into the
		/// session's language.
		/// </summary>
		public static bool LocalizeColumnInArray(object[][] arrayToLocalize, int classID, int itemIDCol, int isLocalizedCol, int nameColumn, int descColumn, InternalSession internalSession)
		{
			int[] stringColumns = new int[] { nameColumn, descColumn };
			int[] stringIDs = new int[] { 0, 1 };
			string language = internalSession.GetIntlLanguage();
			return LocalizeColumnInArray(arrayToLocalize, classID, itemIDCol, isLocalizedCol, stringColumns, stringIDs, language, internalSession);
		}

		/// <summary>
		/// Localizes only the name column, using string ID 0, into the session's language.
		/// </summary>
		public static bool LocalizeColumnInArray(object[][] arrayToLocalize, int classID, int itemIDCol, int isLocalizedCol, int nameColumn, InternalSession internalSession)
		{
			int[] stringColumns = new int[] { nameColumn };
			int[] stringIDs = new int[] { 0 };
			string language = internalSession.GetIntlLanguage();
			return LocalizeColumnInArray(arrayToLocalize, classID, itemIDCol, isLocalizedCol, stringColumns, stringIDs, language, internalSession);
		}

		/// <summary>
		/// The array is column-major, indexed [column][row], and is changed in place. Only rows
		/// whose is-localized column is nonzero are looked up, and a cached value overwrites the
		/// matching cell. The method returns true if any cell changed, and false when no columns
		/// are given, the array is null or nothing was found.
		/// </summary>
		public static bool LocalizeColumnInArray(object[][] arrayToLocalize, int classID, int itemIDCol, int isLocalizedCol, int[] stringCols, int[] stringIDs, string language, InternalSession internalSession)
		{
			bool retVal = false;

			int numStrings = stringCols.Length;
			if (0 == numStrings)
			{
				return false;
			}
			if (null == arrayToLocalize)
			{
				return false;
			}
			// The row count comes from column 0, so every column must be at least that long.
			int numRows = arrayToLocalize[0].Length;

			for (int row = 0; row < numRows; row++)
			{
				int isLocalized = XPConvert.ToInteger(arrayToLocalize[isLocalizedCol][row]);
				if (0 != isLocalized)
				{
					int itemID = XPConvert.ToInteger(arrayToLocalize[itemIDCol][row]);
					for (int cols = 0; cols < numStrings; cols++)
					{
						string value = PTLocalizedStrings.g_cacheLocalizedStrings.LookupString(internalSession, classID, itemID, stringIDs[cols], language);
						if (null != value)
						{
							arrayToLocalize[stringCols[cols]][row] = (string)value;
							retVal = true;
						}
					}
				}
			}
			return retVal;
		}

		private string LookupInCache(string hashKey)
		{
			return (string)m_stringCache.Find(hashKey);
		}

		/// <summary>
		/// A null value removes the key instead of storing it, because an absent key is how the
		/// cache represents a string that is not localized.
		/// </summary>
		private bool SetInCache(string hashKey, string stringValue)
		{
			if (null == stringValue)
			{
				// NOT_LOCALIZED is represented by null
				return DeleteFromCache(hashKey);
			}
			else
			{
				m_stringCache.InsertNew(hashKey, stringValue);
				return true;
			}
		}
		/// <summary>
		/// The cache serves as a hint for which statement is likely to succeed: a cached string
		/// tries update first, and an uncached one tries insert first. Either way, the other
		/// statement is tried if the first fails.
		/// </summary>
		private bool StoreInDB(InternalSession internalSession, int classID, int itemID, int stringID, string language, string stringValue, string hashKey)
		{
			// try to update first
			bool success = true;
			string oldString = LookupInCache(hashKey);
			if (null != oldString)
			{
				success = StoreInDBUpdate(internalSession, classID, itemID, stringID, language, stringValue);
				if (!success)
				{
					// didn't update, insert it first
					success = StoreInDBInsert(internalSession, classID, itemID, stringID, language, stringValue);
				}
			}
			else
			{
				// if the string wasn't in the cache, try to insert first
				success = StoreInDBInsert(internalSession, classID, itemID, stringID, language, stringValue);
				if (!success)
				{
					// no insert happened, so try an update
					success = StoreInDBUpdate(internalSession, classID, itemID, stringID, language, stringValue);
				}
			}

			return success;
		}
		/// <summary>
		/// SQL exceptions, such as a key conflict, are swallowed and reported as false so that
		/// StoreInDB can fall back to an update. Success means exactly one row was inserted.
		/// </summary>
		private bool StoreInDBInsert(InternalSession internalSession, int classID, int itemID, int stringID, string language, string stringValue)
		{
			try
			{
				IOKDBCommand cmd = internalSession.CreateCommand(CorePkgSQL.GetQuery("INSERT_LOCALIZATIONS_ITEM"));

				cmd.SetInt(0, classID);		// ClassID
				cmd.SetInt(1, itemID);		// ItemID
				cmd.SetInt(2, stringID);	// StringID
				cmd.SetString(3, language);	// Language
				cmd.SetString(4, stringValue);	// StringValue

				int rows = cmd.Execute();

				return (1 == rows);
			}
			catch (OKSQLException)
			{
				// Primary key conflict, but we don't really care about that here
			}
			return false;
		}

		/// <summary>
		/// Zero matched rows returns false, which lets StoreInDB fall back to an insert. Unlike the
		/// insert, SQL exceptions from this update are not caught. The value is bound first because
		/// it is the first parameter of the update query.
		/// </summary>
		private bool StoreInDBUpdate(InternalSession internalSession, int classID, int itemID, int stringID, string language, string stringValue)
		{
			IOKDBCommand cmd = internalSession.CreateCommand(CorePkgSQL.GetQuery("UPDATE_LOCALIZATIONS_ITEM"));

			cmd.SetString(0, stringValue);	// StringValue
			cmd.SetInt(1, classID);		// ClassID
			cmd.SetInt(2, itemID);		// ItemID
			cmd.SetInt(3, stringID);	// StringID
			cmd.SetString(4, language);	// Language

			int rows = cmd.Execute();

			OpenCode.Assert(rows <= 1);
			if (1 < rows)
			{
				logger.Error("ERROR in LocalizedStrings::StoreInDBUpdate while updating database: multiple rows updated! (CID " + classID + ", IID " + itemID + ", SID " + stringID + ", lang " + language + ".)");
			}
			return ( 1 == (rows));
		}
	}
}
