using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.community
{
	/// <summary>
	/// Provides implementation of IPTPreferencesContext.
	/// </summary>
	public abstract class PTBasePreferencesContext : PTBaseObject, IPTPreferencesContext
	{

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTBasePreferencesContext));

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="serverContext">ServerContext (object manager).</param>
		/// <param name="session">InternalSession context.</param>
		public PTBasePreferencesContext(IInternalManagedObjectServerContext serverContext, InternalSession session):base(serverContext, session)
		{}

		/// <see cref="com.dalrilia.server.impl.community.IPTPreferencesContext.LookupPreference(string, int, PT_PREF_TYPES)"/>
		public virtual object[][] LookupPreference(string sPreferenceName, int nPortletID, PT_PREF_TYPES prefType)
		{
			try
			{
				// The single name is wrapped into an array so that the multi-name lookup is
				// reused.
				return LookupPreferences(PrefsCache.GetStringArrayFromObject(sPreferenceName), nPortletID, prefType);
			}
			catch(Exception e)
			{
				string szErr = Global.DescribeFuncForError(e, "PTBasePreferencesContext.LookupPreference",
					"sPreferenceName", sPreferenceName,
					"nPortletID", nPortletID,
					"prefType", prefType);
				logger.Warn(e, szErr);
				throw XPException.GetInstance(szErr, e);
			}
		}

		/// <see cref="com.dalrilia.server.impl.community.IPTPreferencesContext.LookupPreferences(string[], int, PT_PREF_TYPES)"/>
		public virtual object[][] LookupPreferences(string[] asPreferenceNames, int nPortletID, PT_PREF_TYPES prefType)
		{
			try
			{
				// for site-wide properties, current user id has to be 0 not -1.
				int nUserID = (PT_PREF_TYPES.PT_PREFTYPE_CURRENT_USER == prefType ? GetInternalSession().GetSessionInfo().GetCurrentUserID() : 0);
				// Reads and writes for this object go through the shared PrefsCache while holding
				// the object's lock, so lookups never see a half-applied change from this object.
				lock(GetSynchronizeLock())
				{
					PrefsCache.PrefsCacheObj prefsObj = PrefsCache.INSTANCE.FindPrefs(nUserID, nPortletID, GetClassID(), GetObjectID(), GetInternalSession());
					// Only the requested names are selected from the object's cached preference
					// array.
					return  (PrefsCache.GetSelectedPrefsFromArray(prefsObj.arrPrefs, asPreferenceNames));
				}
			}
			catch(Exception e)
			{
				string szErr = Global.DescribeFuncForError(e, "PTBasePreferencesContext.LookupPreferences",
					"asPreferenceNames", asPreferenceNames,
					"nPortletID", nPortletID,
					"prefType", prefType);
				logger.Warn(e, szErr);
				throw XPException.GetInstance(szErr , e);
			}
		}

		/// <see cref="com.dalrilia.server.impl.community.IPTPreferencesContext.AddPreference(string, double, int, PT_PREF_TYPES)"/>
		public virtual void AddPreference(string sPreferenceName, double dPreferenceValue, int nPortletID, PT_PREF_TYPES prefType)
		{
			try
			{
				// for site-wide properties, current user id has to be 0 not -1.
				int nUserID = (PT_PREF_TYPES.PT_PREFTYPE_CURRENT_USER == prefType ? GetInternalSession().GetSessionInfo().GetCurrentUserID() : 0);
				lock(GetSynchronizeLock())
				{
					// The value is stored as text with a type code so that it can be read back as
					// a double. Passing true and a null transaction makes the cache commit the
					// change on its own.
					PrefsCache.INSTANCE.AddPref(nUserID, nPortletID, GetClassID(), GetObjectID(), sPreferenceName,
						XPConvert.ToString(dPreferenceValue), Global.VARIANT_TYPE_DOUBLE, true, GetInternalSession(), null );
				}
			}
			catch(Exception e)
			{
				string szErr = Global.DescribeFuncForError(e, "PTBasePreferencesContext.AddPreference",
					"sPreferenceName", sPreferenceName,
					"dPreferenceValue", dPreferenceValue,
					"nPortletID", nPortletID,
					"prefType", prefType);
				logger.Warn(e, szErr);
				throw XPException.GetInstance(szErr , e);
			}
		}

		/// <see cref="com.dalrilia.server.impl.community.IPTPreferencesContext.AddPreference(string, int, int, PT_PREF_TYPES)"/>
		public virtual void AddPreference(string sPreferenceName, int nPreferenceValue, int nPortletID, PT_PREF_TYPES prefType)
		{
			try
			{
				// for site-wide properties, current user id has to be 0 not -1.
				int nUserID = (PT_PREF_TYPES.PT_PREFTYPE_CURRENT_USER == prefType ? GetInternalSession().GetSessionInfo().GetCurrentUserID() : 0);
				lock(GetSynchronizeLock())
				{
					PrefsCache.INSTANCE.AddPref(nUserID, nPortletID, GetClassID(), GetObjectID(), sPreferenceName,
						XPConvert.ToString(nPreferenceValue), Global.VARIANT_TYPE_INT, true, GetInternalSession(), null );
				}
			}
			catch(Exception e)
			{
				string szErr = Global.DescribeFuncForError(e, "PTBasePreferencesContext.AddPreference",
					"sPreferenceName", sPreferenceName,
					"nPreferenceValue", nPreferenceValue,
					"nPortletID", nPortletID,
					"prefType", prefType);
				logger.Warn(e, szErr);
				throw XPException.GetInstance(szErr , e);
			}
		}

		/// <see cref="com.dalrilia.server.impl.community.IPTPreferencesContext.AddPreference(string, string, int, PT_PREF_TYPES)"/>
		public virtual void AddPreference(string sPreferenceName, string sPreferenceValue, int nPortletID, PT_PREF_TYPES prefType)
		{
			try
			{
				// for site-wide properties, current user id has to be 0 not -1.
				int nUserID = (PT_PREF_TYPES.PT_PREFTYPE_CURRENT_USER == prefType ? GetInternalSession().GetSessionInfo().GetCurrentUserID() : 0);
				lock(GetSynchronizeLock())
				{
					PrefsCache.INSTANCE.AddPref(nUserID, nPortletID, GetClassID(), GetObjectID(), sPreferenceName,
						sPreferenceValue, Global.VARIANT_TYPE_STRING, true, GetInternalSession(), null );
				}
			}
			catch(Exception e)
			{
				string szErr = Global.DescribeFuncForError(e, "PTBasePreferencesContext.AddPreference",
					"sPreferenceName", sPreferenceName,
					"sPreferenceValue", sPreferenceValue,
					"nPortletID", nPortletID,
					"prefType", prefType);
				logger.Warn(e, szErr);
				throw XPException.GetInstance(szErr , e);
			}
		}

		/// <see cref="com.dalrilia.server.impl.community.IPTPreferencesContext.AddPreference(string, XPDateTime, int, PT_PREF_TYPES)"/>
		public virtual void AddPreference(string sPreferenceName, com.dalrilia.openfoundation.util.XPDateTime xpdtPreferenceValue, int nPortletID, PT_PREF_TYPES prefType)
		{	
			try
			{
				// for site-wide properties, current user id has to be 0 not -1.
				int nUserID = (PT_PREF_TYPES.PT_PREFTYPE_CURRENT_USER == prefType ? GetInternalSession().GetSessionInfo().GetCurrentUserID() : 0);
				lock(GetSynchronizeLock())
				{
					PrefsCache.INSTANCE.AddPref(nUserID, nPortletID, GetClassID(), GetObjectID(), sPreferenceName,
						XPConvert.ToString(xpdtPreferenceValue), Global.VARIANT_TYPE_XPDATETIME, true, GetInternalSession(), null );
				}
			}
			catch(Exception e)
			{
				string szErr = Global.DescribeFuncForError(e, "PTBasePreferencesContext.AddPreference",
					"sPreferenceName", sPreferenceName,
					"xpdtPreferenceValue", xpdtPreferenceValue,
					"nPortletID", nPortletID,
					"prefType", prefType);
				logger.Warn(e, szErr);
				throw XPException.GetInstance(szErr , e);
			}
		}

		/// <see cref="com.dalrilia.server.impl.community.IPTPreferencesContext.AddPreference(string, object, int, PT_PREF_TYPES)"/>
		public virtual void AddPreference(string _strPreferenceName, object _oPreferenceValue, int _nPortletID, PT_PREF_TYPES _prefType)
		{
			try
			{
				// The value is routed by its runtime type. A null value is stored as a string, and
				// any other type fails with E_INVALIDARG.
				if(_oPreferenceValue is int)
				{
					AddPreference(_strPreferenceName, XPConvert.ToInteger(_oPreferenceValue), _nPortletID, _prefType);
				}
				else if(_oPreferenceValue is double)
				{
					AddPreference(_strPreferenceName, XPConvert.ToDouble(_oPreferenceValue), _nPortletID, _prefType);
				}
				else if(_oPreferenceValue == null || _oPreferenceValue is string)
				{
					AddPreference(_strPreferenceName, XPConvert.ToString(_oPreferenceValue), _nPortletID, _prefType);
				}
				else if(_oPreferenceValue is XPDateTime)
				{
					AddPreference(_strPreferenceName, (XPDateTime)_oPreferenceValue, _nPortletID, _prefType);
				}
				else
				{
					// This exception is caught below, so it is logged and wrapped like any other
					// failure.
					ThrowException("PTBasePreferencesContext.AddPreference: Invalid argument type.", XPException.E_INVALIDARG);
				}
			}
			catch(Exception e)
			{
				string szErr = Global.DescribeFuncForError(e, "PTBasePreferencesContext.AddPreference",
					"_strPreferenceName", _strPreferenceName,
					"_oPreferenceValue", _oPreferenceValue,
					"_nPortletID", _nPortletID,
					"_prefType", _prefType);
				logger.Warn(e, szErr);
				throw XPException.GetInstance(szErr , e);
			}
		}

		/// <summary>
		/// Assigns the specified preferences for the specified portlet ID.
		/// The preferences may also be assigned for the currently-logged-in
		/// user, or for all users.
		/// </summary>
		/// <param name="aobjPreferences">The set of preferences to assign
		/// to the specified portlet ID.</param>
		/// <param name="bDeleteOldPrefs">true to delete all preferences associated with this portlet ID, and then assign the new ones;
		///                               false to preserve old preferences that may exist, and simply overwrite any preferences whose names match
		///                               the new ones being assigned.</param>
		/// <param name="nPortletID">This is a non-negative number representing the portlet ID for which to assign preferences..
		///Specify -1 not to associate these preferences with any particular portlet.
		/// <param name="prefType">The type of preference to assign: (individual user, all users, or non-user).</param>
		/// <remarks>
		/// Here is the preference that will be saved/overwritten/deleted based on
		/// combinations of input as indicated in the table below, where
		/// x = <see cref="PT_PREF_TYPES.PT_PREFTYPE_NON_USER"/>,
		/// y = <see cref="PT_PREF_TYPES.PT_PREFTYPE_CURRENT_USER"/>, and
		/// z = <see cref="PT_PREF_TYPES.PT_PREFTYPE_ALL_USERS"/> :
		/// <code>
		///        Preferences Assigned
		/// prefType || nPortletID < 0 | nPortletID >= 0
		/// ------------------------------------------
		///       x  ||        X     |        (x, np)
		///       y  ||      (x, y)  |        (y, np)
		///       z  ||       (x, z) |        (z, np)
		/// </code>
		/// 
		/// All settings are retained for the current object.
		/// 
		/// If aobjPreferences is a null pointer, the method failes with E_FAIL. Otherwise calling AssignPreferences
		/// results in setting the preferences for the object.
		/// </remarks>
		public virtual void AssignPreferences(object[][] aobjPreferences, bool bDeleteOldPrefs, int nPortletID, PT_PREF_TYPES prefType)
		{
			try
			{
				// Parameter validation checks:
				bool bNullPrefArray = false;
				// A null array, or one with an empty name row, counts as "no new preferences"
				// rather than an error. With bDeleteOldPrefs this just clears the portlet's
				// preferences. Only aobjPreferences[0] is checked, so row 1 must be at least as
				// long as row 0.
				if(aobjPreferences == null || aobjPreferences[0].Length == 0)
					bNullPrefArray = true;

				XPArrayList alPreferenceNames = new XPArrayList(); //ArrayList<string>
				XPArrayList alPreferenceValues = new XPArrayList(); //ArrayList<object>

				if(! bNullPrefArray)
				{
					// Add the Name/Value pairs into the appropriate array lists and check their validity.

					XPHashtable htNames = new XPHashtable();
					// All names are validated before the lock or transaction is taken. An empty
					// name or a duplicate throws here, and nothing is written.
					for(int i = 0; i < aobjPreferences[0].Length; ++i)
					{
						string szName = (string)aobjPreferences[0][i];
						if(szName == null || szName.Length == 0)
						{
							ThrowException("Invalid empty name in array at column " + i, XPException.E_FAIL);
						}
						if(htNames.ContainsKey(szName))
						{
							ThrowException("Invalid duplicate preference name at column " + i, XPException.E_FAIL);
						}
						object oValue = aobjPreferences[1][i];

						alPreferenceNames.Add(szName);
						alPreferenceValues.Add(oValue);

						// The table is used only as a set of names already seen, so the stored
						// value does not matter.
						htNames.PutElement(szName, ""); // Create temporary entry to check for dups.
					}
				}

				// for site-wide properties, current user id has to be 0 not -1.
				int nUserID = (PT_PREF_TYPES.PT_PREFTYPE_CURRENT_USER == prefType ? GetInternalSession().GetSessionInfo().GetCurrentUserID() : 0);
				lock(GetSynchronizeLock())
				{
					IOKDBTransaction vTransContext = null ;
					try
					{
						vTransContext = GetInternalSession().BeginTrans();
						int nCol = 0;
						// Delete-then-add and add-only differ in the final AddPref flag. When the
						// old rows are gone, AddPref is told not to look for existing entries (!
						// bDeleteOldPrefs).
						if(bDeleteOldPrefs)
						{
							// This is a loading environment, since we have no PreCondition field authentication
							// rights.
							IOKDBCommand spOKDBCmd = GetInternalSession().CreateCommand(CommPkgSQL.GetQuery("PREFSQL_DELETE_PREFS_BY_GADGETID"));
							spOKDBCmd.SetInt(nCol++, nUserID);
							spOKDBCmd.SetInt(nCol++, nPortletID);
							spOKDBCmd.SetInt(nCol++, GetClassID());
							spOKDBCmd.SetInt(nCol++, GetObjectID());
							// The database delete runs inside the transaction, but the cache entry
							// is removed straight away. A later rollback does not bring the cache
							// entry back.
							spOKDBCmd.Execute(vTransContext);

							// blow away the cache
							PrefsCache.INSTANCE.RemoveObject(nUserID, nPortletID, GetClassID(), GetObjectID());

							// using ClassID (to avoid query, for site-wide properties, user id should be 0).
							PTCommunity.UpdateCommunityCache(GetClassID(), GetObjectID(), GetInternalSession(), vTransContext );
						}

						// The value type is taken from each value's runtime type. The value is
						// stored as text through XPConvert.ToString.
						for(int i = 0; i < alPreferenceNames.GetSize(); ++i)
						{
							PrefsCache.INSTANCE.AddPref(nUserID, nPortletID, GetClassID(), GetObjectID(), (string)alPreferenceNames.GetElement(i),
								XPConvert.ToString(alPreferenceValues.GetElement(i)), 
								Global.GetVariantObjectType(alPreferenceValues.GetElement(i)), 
								! bDeleteOldPrefs, GetInternalSession(), vTransContext);
						}
						// The commit comes only after every AddPref has succeeded. Any exception
						// rolls back the whole set, including the delete.
						GetInternalSession().CommitTrans( vTransContext ) ;
					}
					catch( Exception e )
					{
						// The outer catch wraps this exception a second time, so the error is
						// logged twice.
						GetInternalSession().RollbackTrans( vTransContext );
						logger.Warn("Caught exception in PTPage.AssignPreferencesEx: " + XPException.ExceptionToString(e));
						throw XPException.GetInstance( e );
					}
				}
			}
			catch(Exception e)
			{
				string szErr = Global.DescribeFuncForError(e, "PTBasePreferencesContext.AssignPreferences",
					"aobjPreferences", aobjPreferences,
					"bDeleteOldPrefs", bDeleteOldPrefs,
					"nPortletID", nPortletID,
					"prefType", prefType);
				logger.Warn(e, szErr);
				throw XPException.GetInstance(szErr , e);
			}
		}

		/// <see cref="com.dalrilia.server.impl.community.IPTPreferencesContext.RemovePreference(string, int, PT_PREF_TYPES)"/>
		public virtual void RemovePreference(string sPreferenceName, int nPortletID, PT_PREF_TYPES prefType)
		{
			try
			{
				// for site-wide properties, current user id has to be 0 not -1.
				int nUserID = (PT_PREF_TYPES.PT_PREFTYPE_CURRENT_USER == prefType ? GetInternalSession().GetSessionInfo().GetCurrentUserID() : 0);
				lock(GetSynchronizeLock())
				{
					// The null transaction means the cache handles this deletion on its own.
					PrefsCache.INSTANCE.DeletePref(nUserID, nPortletID, GetClassID(), GetObjectID(), sPreferenceName, GetInternalSession(), null);
				}
			}
			catch(Exception e)
			{
				string szErr = Global.DescribeFuncForError(e, "PTBasePreferencesContext.RemovePreference",
					"sPreferenceName", sPreferenceName,
					"nPortletID", nPortletID,
					"prefType", prefType);
				logger.Warn(e, szErr);
				throw XPException.GetInstance(szErr , e);
			}
		}

		/// <see cref="com.dalrilia.server.impl.community.IPTPreferencesContext.RemovePreferences(string[], int, PT_PREF_TYPES)"/>
		public virtual void RemovePreferences(string[] asPreferenceNames, int nPortletID, PT_PREF_TYPES prefType)
		{
			try
			{
				// for site-wide properties, current user id has to be 0 not -1.
				int nUserID = (PT_PREF_TYPES.PT_PREFTYPE_CURRENT_USER == prefType ? GetInternalSession().GetSessionInfo().GetCurrentUserID() : 0);
				lock(GetSynchronizeLock())
				{
					// A null array throws here and is reported through the catch. Each name is
					// deleted separately outside any shared transaction, so an earlier deletion
					// stays if a later one fails.
					for(int i = 0; i < asPreferenceNames.Length; ++i)
					{
						PrefsCache.INSTANCE.DeletePref(nUserID, nPortletID, GetClassID(), GetObjectID(), asPreferenceNames[i], GetInternalSession(), null);
					}
				}
			}
			catch(Exception e)
			{
				string szErr = Global.DescribeFuncForError(e, "PTBasePreferencesContext.RemovePreferences",
					"asPreferenceNames", asPreferenceNames,
					"nPortletID", nPortletID,
					"prefType", prefType);
				logger.Warn(e, szErr);
				throw XPException.GetInstance(szErr , e);
			}
		}

		/// <summary>
		/// Deletes all precondition and state preferences for a particular user.
		/// This function is called whenever a particular user is deleted.
		/// </summary>
		/// <param name="nUserID">The ID of the user being deleted.</param>
		/// <param name="spIS">InternalSession with which to access the database.</param>
		/// <param name="vTransContext">Transaction context in which database
		/// commands are to be executed. </param>
		public static void DeleteAllConceptOfUser(int nUserID, InternalSession spIS, IOKDBTransaction vTransContext )
		{
			// Don't check free form auth rights.  No one has them in this environment.

			IOKDBCommand spOKDBCmd = spIS.CreateCommand(CommPkgSQL.GetQuery("PREFSQL_DELETE_PREFS_BY_USER"));
			spOKDBCmd.SetInt(0, nUserID);
			// The rows are deleted in the caller's transaction. The cache is not cleared here, so
			// cached entries for this user may remain.
			int nResultRows = spOKDBCmd.Execute(vTransContext);

			logger.Info("PTBasePreferencesContext.DeleteAllConceptOfUser removed {0} preferences for user {1}.", nResultRows, nUserID);
		}

		/// <summary>
		/// Deletes all precondition and state preferences for a particular object.
		/// This function is called whenever a particular object is deleted.
		/// <param name="nClassID">The ClassID of the object whose preferences are being deleted.</param>
		/// <param name="nObjectID">The ID of the object being deleted.</param>
		/// <param name="spIS">InternalSession with which to access the database.</param>
		/// <param name="vTransContext">Transaction context in which database
		/// commands are to be executed. </param>
		/// </summary>
		public static void DeleteAllConceptOfObject(int nClassID, int nObjectID, InternalSession spIS, IOKDBTransaction vTransContext )
		{
			// Don't check free form auth rights.  No one has them in this environment.

			IOKDBCommand spOKDBCmd = spIS.CreateCommand(CommPkgSQL.GetQuery("PREFSQL_DELETE_PREFS_BY_OBJECT_CLASS"));
			spOKDBCmd.SetInt(0, nClassID);
			spOKDBCmd.SetInt(1, nObjectID);
			// Every user's preferences for the object are deleted, whatever portlet they belong
			// to. As above, only the database rows are removed.
			int nResultRows = spOKDBCmd.Execute(vTransContext);

			logger.Info("PTBasePreferencesContext.DeleteAllConceptOfObject removed {0} preferences for object {1} of class {2}.", nResultRows, nObjectID, nClassID);
		}


        /// <summary>
        /// Exports all preferences for the object.
        /// </summary>
        /// <param name="spME"></param>
		protected virtual void ExportPreferencesContext(IPTMigrationElement spME)
		{
				// The PREFERENCESCONTEXT element is required on export but optional on import,
				// where fThrowIfMissing is false.
				bool fThrowIfMissing = true;

				// Query the Preferences into a cursor
				IOKDBCursor spCursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("PREFSQL_QUERY_PREFS")) ;
				// The user ID is fixed at 0, so only site-wide (not current-user) preferences are
				// exported. ImportPreferencesContext writes them back with user 0 as well.
				spCursor.SetInt(0, 0);
				spCursor.SetInt(1, GetClassID());
				spCursor.SetInt(2, GetObjectID());

				IOKDBResultSet spResultSet = spCursor.Open(-1);
				int nNumRows = spResultSet.GetNumRows();

				int nListItemCount = 0;

                // generate a hashtable of portlet IDs, where each 
                // maps to a hashtable of properties, with values being preference values

                // Form is: PortletId,   "PropName1", "PropValue1"
                //               ns          ns             ns
                //             PortletIdn, "PropNamen", "PropValuen"

                // where n denotes any one of the 4 things configured with the
                // same value


                XPHashtable htPortlets = new XPHashtable();

                for (int i = 0; i < nNumRows; i++)
                {
                    // Rows arrive as pages: page 0 starts a value, and each later page is appended
                    // to the text built so far. This relies on the query returning pages in order.
                    // A page that is not 0 and has no earlier page is stored as if it were a new
                    // value.
                    IOKDBRow irow = spResultSet.GetRow(i);
                    int nPortletID = irow.GetInt("GadgetID");
                    string sPrefName = irow.GetString("PrefName");
                    int nPrefValueType = irow.GetInt("PrefValueType");
                    string sPrefValue = irow.GetString("PrefValue");
                    int nPageNumber = irow.GetInt("PageNumber");

                    // Rows with a null value are skipped entirely. They add nothing to the count
                    // and create no portlet entry.
                    if (null != sPrefValue)
                    {
                        // at this point, check whether is this the first value of a multi-page property
                        // the different scenario is: 
                        // 1) portlet ID already exist -  may be a second or third, or... occurence.
                        // 2) page number == 0 - it's the first page of the preference if it was on multiple pages
                        XPHashtable strPortletProps;
                        if (htPortlets.ContainsKey(nPortletID))
                        {
                            strPortletProps = (XPHashtable)htPortlets.GetElement(nPortletID);
                            string temp = null;
                            if (nPageNumber != 0 && strPortletProps.ContainsKey(sPrefName))
                                // need to do concatentation with the previous value
                                temp = (string)((object[])strPortletProps.GetElement(sPrefName))[0] + sPrefValue;
                            else
                            {
                                temp = sPrefValue;
                                // nListItemCount counts distinct (portlet, name) pairs, not rows,
                                // so continuation pages must not add to it. It later sizes the
                                // export arrays exactly. For example, a value split over three
                                // pages adds one, not three.
                                nListItemCount++;
                            }
                            // overwrite earlier value
                            strPortletProps.PutElement(sPrefName, new object[] { temp, nPrefValueType });
                        }
                        else
                        {
                            // new element altogether
                            strPortletProps = new XPHashtable();
                            // The first row seen for a portlet always starts a new entry, whatever
                            // its page number. A continuation page that arrives first is kept as a
                            // whole value.
                            strPortletProps.PutElement(sPrefName, new object[] { sPrefValue, nPrefValueType });
                            nListItemCount++;
                        }

                        htPortlets.PutElement(nPortletID, strPortletProps);
                    }
                }

                // now create the final arrays 
                object[][] prefValues = new object[4][];

                for (int j = 0; j < 4; j++)
                {
                    prefValues[j] = new object[nListItemCount];
                }


                // When there are no preferences, the four arrays stay at length zero. The export
                // still writes an empty PREFERENCES block, because prefValues.Length is always 4.
                if (0 < nListItemCount)
                {
                    int nListCount = 0;
                    IXPEnumerator portletKeysEnum = htPortlets.GetKeys();
                    while (portletKeysEnum.MoveNext())
                    {
                        object currentPortletId = portletKeysEnum.GetCurrent();
                        XPHashtable strPortletProps = (XPHashtable)htPortlets.GetElement(portletKeysEnum.GetCurrent());
                        IXPEnumerator portletPropertyEnum = strPortletProps.GetKeys();
                        while (portletPropertyEnum.MoveNext())
                        {
                            // Each column j holds one field across all pairs: 0 is the portlet ID,
                            // 1 the name, 2 the joined value and 3 the value type. This matches
                            // the order of arrElems below.
                            prefValues[0][nListCount] = currentPortletId;
                            prefValues[1][nListCount] = portletPropertyEnum.GetCurrent();
                            object[] valuesOfProps = (object[])strPortletProps.GetElement(portletPropertyEnum.GetCurrent());
                            prefValues[2][nListCount] = valuesOfProps[0];
                            prefValues[3][nListCount] = valuesOfProps[1];
                            nListCount++;

                        }
                    }
                }

				// This is always true, because the array has four columns.
				if(0 < prefValues.Length)
				{
					spME.BeginComplexElement("PREFERENCESCONTEXT", fThrowIfMissing);
					string[] arrElems = new string[]{"PORTLETID", "PREFNAME", "PREFVALUE", "PREFVALUETYPE"};
					MigrationHelpers.PXARRAY2D_SAVE(spME, "PREFERENCES", "PREFERENCE", arrElems, prefValues);
					spME.EndComplexElement("PREFERENCESCONTEXT");
				}
		}

		/// <summary>
		/// Imports all the preferences for the object.
		/// </summary>
		/// <param name="spME">IPTMigrationElement object representing the import.</param>
		protected virtual void ImportPreferencesContext(IPTMigrationElement spME)
		{
				bool fThrowIfMissing = false;

				if(spME.ChildElementExists("PREFERENCESCONTEXT"))
				{
					spME.BeginComplexElement("PREFERENCESCONTEXT", fThrowIfMissing);

					string[] arrElems = new string[]{"PORTLETID", "PREFNAME", "PREFVALUE", "PREFVALUETYPE"};
					object[][] prefValues = MigrationHelpers.PXARRAY2D_LOAD(spME, "PREFERENCES", "PREFERENCE", arrElems);

					// When the loaded array is null, nothing is imported, but the element is still
					// closed.
					if(null != prefValues)
					{
						// Now we have all the properties. Call assign properties for each
                        //            PortletId        Prop        Val             Prop-Type 
                        //             1021413      "BackgColor"  "whiteinline"      1
						int nArraySize = prefValues[0].Length;
						// Each row is added on its own, so a failure part way through leaves the
						// earlier rows in place.
						for(int i= 0; i < nArraySize; ++i)
						{
							int nPortletID = XPConvert.ToInteger(prefValues[0][i]);
							string sPrefName = XPConvert.ToString(prefValues[1][i]);
							string sPrefValue = XPConvert.ToString(prefValues[2][i]);
							int nPrefValueType = XPConvert.ToInteger(prefValues[3][i]);

                            // Every imported value is written as a site-wide preference (user 0),
                            // with no transaction. The stored type code from PREFVALUETYPE is
                            // passed through unchanged.
                            PrefsCache.INSTANCE.AddPref(0, nPortletID, GetClassID(), GetObjectID(), sPrefName, sPrefValue, nPrefValueType, true, GetInternalSession(), null);
					    }
					}
					
					spME.EndComplexElement("PREFERENCESCONTEXT");
				}
		}
	}
}
