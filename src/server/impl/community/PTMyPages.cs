using System;
using System.Text;

using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.users;
using IInternalSession = com.dalrilia.server.impl.core.InternalSession;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.migration;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;


namespace com.dalrilia.server.impl.community
{
	public class PTMyPages : PTBasePageContainer, IPTMyPages
	{

        /// <summary>
        /// Ten days in milliseconds: 10*24*60*60*1000 = 864000000, which fits in an int before
        /// being widened to long.
        /// </summary>
        static private long lTenDays = 10 * 24 * 60 * 60 * 1000;
        static private long lNow = XPSystem.GetCurrentTimeMilliSec();

		static XPArrayList s_arrGroupsWithMandatoryGadgets = new XPArrayList();
		/// <summary>
		/// The first timestamp is ten days before class load. This makes the mandatory gadget map
		/// look expired on the first call, unless the configured timeout exceeds ten days.
		/// </summary>
		static XPDateTime s_xpdtMandatoryGadgetsLastUpdated = new XPDateTime(lNow - lTenDays);

		static object s_objMandatoryGadgetsCache = new Object();
		/// <summary>
		/// Guarded by s_objMandatoryGadgetsBeingUpdated, not by the cache lock. It lets only one
		/// thread rebuild the map at a time.
		/// </summary>
		static bool s_bIsGadgetsMapBeingUpdated = false;
		static object s_objMandatoryGadgetsBeingUpdated = new Object();

		private com.dalrilia.server.impl.core.InternalSession m_InternalSession;


		static readonly OpenLogger logger = OpenLogService.GetLogger( PortalLogComponents.Community, typeof( PTMyPages ) );

		public PTMyPages( IInternalManagedObjectServerContext serverContext, com.dalrilia.server.impl.core.InternalSession session )
            : base( serverContext, session )
		{
			this.m_InternalSession = session;
		}

		//override from PTBasePageContainer
		protected override int GetMaxPages()
		{
			//Create the maximum number of pages we allow
			return 50;
		}

		/// <summary>
		/// My Pages have no real folder. Pages are filed under the negative of the owning user's
		/// ID, and the same -userID convention is used by CopyUserProfile, the bulk copy and the
		/// page queries below.
		/// </summary>
		protected override int GetPageFolderID()
		{
			//for mypages, there is no page folder, the page folder id is defined as 
			//the negative of the user ID
			return -GetObjectID();
		}

        protected override IOKDBResultSet QueryAllPages()
		{
			int i = 0;
			IOKDBCursor cursor = GetInternalSession().CreateCursor( CommPkgSQL.GetQuery( "MYPAGESSQL_QUERY_ALL_PAGES" ) );
			cursor.SetInt( i++, GetPageFolderID() );

			//query all the pages under this page folder
			return cursor.Open( -1 );
		}

		protected override IOKDBResultSet QuerySinglePage( int nPageID )
		{
			int i = 0;
			IOKDBCursor cursor = GetInternalSession().CreateCursor( CommPkgSQL.GetQuery( "MYPAGESSQL_QUERY_SINGLE_PAGE" ) );
			cursor.SetInt( i++, nPageID );
			cursor.SetInt( i++, GetPageFolderID() );

			//query the single page under this page folder
			return cursor.Open( 1 );
		}

		protected override bool HasEditAccess()
		{
			return true;
		}

		/// <summary>
		/// Access is granted only when the page's admin folder is the negation of the session's
		/// current user ID. For example, folder -200 belongs to user 200.
		/// </summary>
		protected override bool HasSelectAccessToPage( int nPageID )
		{
			//Has a select access to a specific page, only if the ID of this page is the negative of
			//the User ID in the current session info
			PTPageManager pageMgr = new PTPageManager( GetInternalSession() );
			int adminFolderID = pageMgr.GetAdminFolderID( nPageID );

			//Note that the Folder ID is the negative of the User ID
			if ( GetSession().GetSessionInfo().GetCurrentUserID() == -adminFolderID )
			{
				return true;
			}
			else
				return false;            
		}

		protected override PTException ThrowNoACLToPageException( int nPageID )
		{
			// A page ID of 0 stands for "all pages", so it gets its own error code.
			if ( 0 == nPageID )
			{
				throw ThrowException( "*** ERROR *** This User does not have any My Pages.", -2147199736 );
			}
			else
			{
				throw ThrowException( "*** ERROR *** This User does not have a My Page with the ID " + nPageID, -2147199737 );
			}
		}

		protected override void UpdatePageContainerCache( IOKDBTransaction vTransContext )
		{
			//call internal session to clear the current My Pages cache
			m_InternalSession.GetSessionInfo().ClearCurrentMyPagesCache();
		}
            
		public override int GetClassID()
		{
			try
			{
				return 518;
			}
			catch ( Exception ex )
			{
				String strManagedObjectFuncFailed = Global.DescribeFuncForError( ex, "PTMyPages.GetClassID" );
				logger.Warn( ex, strManagedObjectFuncFailed );
				//Rethrow the same exception
				throw XPException.GetInstance( strManagedObjectFuncFailed, ex );
			}

		}

        public virtual IPTMyPortal OpenPage(int pageID)
        {
            try
            {
                PTMyPortal myPortal = new PTMyPortal();
                // Init runs under the container lock, so it cannot interleave with rename or
                // retype on the same container.
                lock (GetSynchronizeLock())
                {
                    bool result = myPortal.Init(GetObjectID(), pageID, -1, m_InternalSession, null);
                    if (!result)
                    {
                        throw ThrowException("Cannot open page " + pageID + " because this page is not owned by the current user.", -2147205086);
                    }
                    return myPortal;
                }
            }
            catch (Exception ex)
            {
                String strManagedObjectFuncFailed = Global.DescribeFuncForError(ex, "PTMyPages.OpenPage", "pageID", pageID);
                logger.Warn(ex, strManagedObjectFuncFailed);
                //Rethrow the same exception
                throw XPException.GetInstance( strManagedObjectFuncFailed, ex );
            }
        }

        /**
         * Query the list of communities that the current User is a member of.
         *
         * User has to login
         * @return list of communityID.
         * @exception PTException if the operation failed.
         */
        public virtual IPTQueryResult QueryMemberships()
        {
            try
            {
                return ((IPTCommunityManager)m_InternalSession.GetSession().GetCommunities()).QueryMemberships();
            }
            catch (Exception ex)
            {
                String strManagedObjectFuncFailed = Global.DescribeFuncForError(ex, "PTMyPages.QueryMemberships");
                logger.Warn(ex, strManagedObjectFuncFailed);
                //Rethrow the same exception
                throw XPException.GetInstance(strManagedObjectFuncFailed, ex);
            }
        }

        public virtual IPTQueryResult QueryAvailableCommunities()
        {
            try
            {
                return ((IPTCommunityManager)m_InternalSession.GetSession().GetCommunities()).QueryAvailableCommunities();
            }
            catch (Exception ex)
            {
                String strManagedObjectFuncFailed = Global.DescribeFuncForError(ex, "PTMyPages.QueryAvailableCommunities");
                logger.Warn(ex, strManagedObjectFuncFailed);
                //Rethrow the same exception
                throw XPException.GetInstance(strManagedObjectFuncFailed, ex);
            }
        }
        /**
         * Join a community
         * Each User can join a community. Join a community adds this User as a member of the current community.
         *
         * @param communityID    community identifier
         * @param membershipType type of membership
         * @exception PTException if the operation failed.
         */
        public virtual void JoinCommunity(int communityID, int membershipType)
        {
            try
            {
                ((IPTCommunityManager)m_InternalSession.GetSession().GetCommunities()).JoinCommunity(communityID, membershipType);

            }
            catch (Exception ex)
            {
                String strManagedObjectFuncFailed = Global.DescribeFuncForError(ex, "PTMyPages.JoinCommunity", "communityID", communityID, "membershipType", membershipType);
                logger.Warn(ex, strManagedObjectFuncFailed);
                //Rethrow the same exception
                throw XPException.GetInstance(strManagedObjectFuncFailed, ex);
            }
		}

		/**
		 * Quit a community
		 * Each User can quit a community. Quit a community removes this User as a member of the current community.
		 *
		 * @param communityID community identificator
		 * @exception PTException if the operation failed.
		 */
		public virtual void QuitCommunity(int communityID)
		{
			try
			{
                ((IPTCommunityManager)m_InternalSession.GetSession().GetCommunities()).QuitCommunity(communityID);

			}
			catch ( Exception ex )
			{
				String strManagedObjectFuncFailed = Global.DescribeFuncForError( ex, "PTMyPages.QuitCommunity", "communityID", communityID );
				logger.Warn( ex, strManagedObjectFuncFailed );
				//Rethrow the same exception
				throw XPException.GetInstance( strManagedObjectFuncFailed, ex );
			}

        }

		/**
		 * Query all the mandatory tabs this User is a member of
		 * @return a query result object containing two columns X and Y (Integer) where:<br>
		 *         X: community ID<br>
		 *         Y: 0 = security access to the tab is View<br>
		 *            0 != security access to the tab is more than View
		 */
		public virtual IPTQueryResult QueryMandatoryTabs()
		{
			try
			{
				return ((IPTCommunityManager)m_InternalSession.GetSession().GetCommunities()).QueryMandatoryTabs();
			}
			catch ( Exception ex )
			{
				String strManagedObjectFuncFailed = Global.DescribeFuncForError( ex, "PTMyPages.QueryMandatoryTabs" );
				logger.Warn( ex, strManagedObjectFuncFailed );
				//Rethrow the same exception
				throw XPException.GetInstance( strManagedObjectFuncFailed, ex );
			}
		}

		public virtual void ResetPageName(int nPageID, String strPageName)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					// The ownership check and the update sit in one lock, so ownership cannot
					// change between the check and the store.
					bool result = HavePageOwnership(nPageID);
					if (result)
					{
						// The page is opened for edit, which locks it. The store must come before
						// the unlock, and the My Pages cache is cleared so that the new name
						// shows.
						IPTPage pageObject = (IPTPage)GetSession().GetPages().Open(nPageID, true);
						((IPTLocalizable)pageObject).SetName(strPageName);
						((IPTStorable)(IPTServerContext)((IPTUnknown)pageObject).GetInterfaces("IPTServerContext")).Store();
						((IPTServerContext)((IPTUnknown)pageObject).GetInterfaces("IPTServerContext")).UnlockObject();

						//reset the page name cache
						m_InternalSession.GetSessionInfo().ClearCurrentMyPagesCache();


					}
					else
					{
						// ThrowException's result is not thrown here. Whether this branch aborts
						// depends on that method.
						ThrowException("PTMyPages.ResetPageName: Reset Page Name failed because page " + nPageID + " is not owned by the current user.", -2147205086);
					}
				}
			}
			catch (Exception ex)
			{
				String strManagedObjectFuncFailed = Global.DescribeFuncForError(ex, "PTMyPages.ResetPageName", "nPageID", nPageID, "strPageName", strPageName);
				logger.Warn(ex, strManagedObjectFuncFailed);
				//Rethrow the same exception
				throw XPException.GetInstance(strManagedObjectFuncFailed, ex);
			}
		}

		public virtual void ResetPageURL( int nPageID, String strURL )
		{
			throw ThrowException( "not implemented", -2147467263 );
		}

		public virtual void ResetPageType( int nPageID, int nPageType )
		{
			try
			{
				lock ( GetSynchronizeLock() )
				{
					// Same check, store, unlock and cache-clear sequence as ResetPageName.
					bool bOwnership = HavePageOwnership( nPageID );
					if ( bOwnership )
					{
						//need to cast it into IPTPage to get access to SetPageType method
						IPTPage pageObject = ( IPTPage ) GetSession().GetPages().Open( nPageID, true );
						pageObject.SetPageType( nPageType );
						( ( IPTStorable ) ( IPTServerContext ) ( ( IPTUnknown ) pageObject ).GetInterfaces( "IPTServerContext" ) ).Store();
						( ( IPTServerContext ) ( ( IPTUnknown ) pageObject ).GetInterfaces( "IPTServerContext" ) ).UnlockObject();

						//reset the page name cache 
						m_InternalSession.GetSessionInfo().ClearCurrentMyPagesCache();

					}
					else
					{
						ThrowException("PTMyPages.ResetPageType: Reset Page Type failed because page " + nPageID + " is not owned by the current user.", -2147205086);
					}
				}
			}
			catch ( Exception ex )
			{
				String strManagedObjectFuncFailed = Global.DescribeFuncForError( ex, "PTMyPages.ResetPageType", "nPageID", nPageID, "nPageType", nPageType );
				logger.Warn( ex, strManagedObjectFuncFailed );
				//Rethrow the same exception
				throw XPException.GetInstance( strManagedObjectFuncFailed, ex );
			}
		}

		///	 * Query all the mandatory gadget(s) of the current user
		///	 * @return a query result object containing nine columns:<br>
		///	 *         nGadgetID: Integer - the ID of the gadget<br>
		///	 *         nTopicPos: Integer - the position of the gadget within a tab<br>
		///	 *         nColumn:   Integer - the column of the gadget within a page<br>
		///	 *         dtLastModified: XPDateTime - the last time the gadget was modified<br>
		///	 *         strGadgetName: String - the name of the gadget<br>
		///	 *         nIsLocalized:  Integer - equal to 0 if it is not localized; otherwise, it is localized<br>
		///	 *         nGadgetAlignment: Integer - representing the alignment of the gadget: 0x01: left aligned, 0x2: center aligned, and 0x04: right aligned<br>
		///	 *         nGadgetType: Integer - the type of the gadget<br>
		///	 *         nSupportsPersonalization: Integer - whether the gadget supports personalization
		///	 */
		public virtual IPTQueryResult QueryMandatoryGadgets()
		{
			try
			{
				XPDateTime xpdTimeDiff;
				lock (s_objMandatoryGadgetsCache)
				{
					// The age is computed under the cache lock because FlushMandatoryGadgetsCache
					// and BuildMandatoryGadgetsMap replace the timestamp object. A flush sets it
					// to INVALID_DATE, and the resulting large age forces a rebuild on the next
					// call.
					xpdTimeDiff = new XPDateTime(XPSystem.GetCurrentTimeMilliSec() - s_xpdtMandatoryGadgetsLastUpdated.GetTimeInMilliSeconds());
				}

				// The timeout setting is in seconds and the age is in milliseconds. For example, a
				// 300 second timeout means a rebuild once the map is older than 300000 ms.
				if (xpdTimeDiff.GetTimeInMilliSeconds() > (1000 * GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds))
				{
					//time to update the cache first 
					//Called regardless if there is an update to the cache,
					//For someone updated the cache, can close the thread and return
					//g_xpdt_MandatoryGadgetsLastUpdated will not be updated if 
					//the previous time it do update fail
					BuildMandatoryGadgetsMap();
				}


				//Read it locally is fine
				object[] curUserGroupIDs = (object[])m_InternalSession.GetSessionInfo().GetCurrentUserGroupIDs();
				int nUserGroupCount = curUserGroupIDs.Length;

				////Building Groups with Mandatory Gadgets
				XPArrayList strGroupsWithMandatoryGadgets;
				// The whole list reference is taken under the lock. BuildMandatoryGadgetsMap swaps
				// in a new list and never modifies the old one, so iterating this copy outside the
				// lock sees a consistent snapshot.
				lock (s_objMandatoryGadgetsCache)
				{
					strGroupsWithMandatoryGadgets = s_arrGroupsWithMandatoryGadgets;
				}

				IXPEnumerator enumFarmLevelGroupsWithGadgets = strGroupsWithMandatoryGadgets.GetEnumerator();

				int i = 0;
				XPArrayList strMandatoryGadgets = new XPArrayList();
				XPHashtable mapGadgetsArrays = new XPHashtable();

				bool bMoreGroups = enumFarmLevelGroupsWithGadgets.MoveNext();
				// Merge walk over two lists both taken as sorted ascending by group ID: the cached
				// group list and the user's group IDs. Whichever side holds the smaller ID
				// advances, and only equal IDs yield a gadget. If either list is not in ascending
				// order, matches are silently skipped.
				while (bMoreGroups && i < nUserGroupCount)
				{
					MandatoryGadgetsObject tpFarmLevelGroupWithMandatoryGadgets = (MandatoryGadgetsObject)enumFarmLevelGroupsWithGadgets.GetCurrent();

					int nCurrentUserGroupID = XPConvert.ToInteger(curUserGroupIDs[i]);

					// The cached entry's group is above the current user group, so nothing further
					// in the cache can match it. Advance the cache, not the user index.
					if (tpFarmLevelGroupWithMandatoryGadgets.nGroupID > nCurrentUserGroupID)
					{
						bMoreGroups = enumFarmLevelGroupsWithGadgets.MoveNext();
					}
					else if (nCurrentUserGroupID > tpFarmLevelGroupWithMandatoryGadgets.nGroupID)
					{
						i++;
					}
					else
					{
						// One gadget can be mandatory for several of the user's groups. The
						// hashtable keeps only the first row seen for each gadget ID, so later
						// groups cannot add a duplicate or change its order.
						if (!mapGadgetsArrays.ContainsKey(tpFarmLevelGroupWithMandatoryGadgets.nGadgetID))
						{
							IXPEnumerator enumXPArrayList2 = strMandatoryGadgets.GetEnumerator();
							MandatoryGadgetsObject tpMandatoryGadgetsObject = null;
							int nInserPos = -1;

							// Finds the first entry whose order is greater than or equal to the
							// new one, keeping the list sorted by nMandatoryGadgetOrder. For
							// example, orders [1,3,5] plus a new 4 stops at index 2 and inserts
							// before 5, giving [1,3,4,5].
							while (enumXPArrayList2.MoveNext())
							{
								nInserPos++;
								tpMandatoryGadgetsObject = (MandatoryGadgetsObject)enumXPArrayList2.GetCurrent();
								if (tpMandatoryGadgetsObject.nMandatoryGadgetOrder >= tpFarmLevelGroupWithMandatoryGadgets.nMandatoryGadgetOrder)
									break;
							}
							// The list is empty, so the first gadget is simply appended.
							if (null == tpMandatoryGadgetsObject)
							{
								strMandatoryGadgets.Add(tpFarmLevelGroupWithMandatoryGadgets);
							}
							else if (tpMandatoryGadgetsObject.nMandatoryGadgetOrder < tpFarmLevelGroupWithMandatoryGadgets.nMandatoryGadgetOrder)
							{
								strMandatoryGadgets.Add(tpFarmLevelGroupWithMandatoryGadgets);
							}
							else
							{
								strMandatoryGadgets.Insert(nInserPos, tpFarmLevelGroupWithMandatoryGadgets);
							}

							mapGadgetsArrays.PutElement(tpFarmLevelGroupWithMandatoryGadgets.nGadgetID, "");
						}
						// After a match only the cache enumerator advances, and i stays put. A
						// user group with several mandatory gadgets therefore collects all of them
						// on consecutive rows.
						bMoreGroups = enumFarmLevelGroupsWithGadgets.MoveNext();
					}
				}

				int nMandatoryGadgetsCount = strMandatoryGadgets.GetSize();

				// The nine column arrays must stay in the same order as arrColumnsDesc and the
				// documented result columns.
				object[][] arrColumns = new object[9][];
				for (int z = 0; z < 9; z++)
				{
					arrColumns[z] = new Object[nMandatoryGadgetsCount];
				}

				IXPEnumerator enumGadgets = strMandatoryGadgets.GetEnumerator();
				int iCounter = 0;
				while (enumGadgets.MoveNext())
				{
					MandatoryGadgetsObject tpGadget = (MandatoryGadgetsObject)enumGadgets.GetCurrent();

					arrColumns[0][iCounter] = tpGadget.nGadgetID;
					arrColumns[1][iCounter] = tpGadget.nTopicPos;
					arrColumns[2][iCounter] = tpGadget.nGadgetColumn;
					arrColumns[3][iCounter] = tpGadget.dtLastModified;
					arrColumns[4][iCounter] = tpGadget.strGadgetName;
					arrColumns[5][iCounter] = tpGadget.nIsLocalized;
					arrColumns[6][iCounter] = tpGadget.nGadgetAlignment;
					arrColumns[7][iCounter] = tpGadget.nGadgetType;
					arrColumns[8][iCounter] = tpGadget.nSupportsPersonalization;

					iCounter++;
				}

				int[] arrColumnsDesc = { 1, //nGadgetID
			    67108864, //nTopicPos
			    16777216,//nGadgetColumn
			    128,//dtLastModified
			    16,//strGadgetName
			    8,//m_nIsLocalized - actually a boolean
			    524288, //nGadgetAlignment
			    4194304, //nGadgetType
			    262144 } ; //SupportsPersonalization


				// Localizes the gadget names in column 4 using the localized flag in column 5,
				// keyed by the gadget IDs in column 0.
				PTLocalizedStrings.LocalizeColumnInArray(arrColumns, 43, 0, 5, 4, m_InternalSession);

				IPTQueryResult pQueryResult = new PTQueryResult(arrColumnsDesc, arrColumns);

				return pQueryResult;
			}
			catch (Exception ex)
			{
				String strManagedObjectFuncFailed = Global.DescribeFuncForError(ex, "PTMyPages.QueryMandatoryGadgets");
				logger.Warn(ex, strManagedObjectFuncFailed);
				//Rethrow the same exception
				throw XPException.GetInstance(strManagedObjectFuncFailed, ex);
			}


		}

		/**
		 * Flush all caches (mandatory tab/gadgets)
		 * @exception PTException operation is restricted to Administrators
		 */

		public virtual void FlushCaches()
		{
			try
			{
				FlushMandatoryGadgetsCache();
				((IPTCommunityManager)m_InternalSession.GetSession().GetCommunities()).FlushMandatoryTabsCache();

			}
			catch ( Exception ex )
			{
				String strManagedObjectFuncFailed = Global.DescribeFuncForError( ex, "PTMyPages.FlushCaches" );
				logger.Warn( ex, strManagedObjectFuncFailed );
				//Rethrow the same exception
				throw XPException.GetInstance( strManagedObjectFuncFailed, ex );
			}
		}

		public virtual void FlushMandatoryGadgetsCache()
		{
			try
			{
				// Group 1 is checked hierarchically, so members of nested groups also pass.
				if (!PTUser.IsUserInGroupHierarchical(m_InternalSession, GetObjectID(), 1))
				{
					ThrowException("PTMyPages.FlushMandatoryGadgetsCache: FlushMandatoryGadgetsCache is restricted to members of the Administrators Group.", -2147024891);
				}

				lock (s_objMandatoryGadgetsCache)
				{
					// Invalidating only the timestamp is enough. The next QueryMandatoryGadgets
					// sees an expired map and rebuilds it.
					s_xpdtMandatoryGadgetsLastUpdated = Global.INVALID_DATE;
				}
			}
			catch (Exception ex)
			{
				String strManagedObjectFuncFailed = Global.DescribeFuncForError(ex, "PTMyPages.FlushMandatoryGadgetsCache");
				logger.Warn(ex, strManagedObjectFuncFailed);
				//Rethrow the same exception
				throw XPException.GetInstance(strManagedObjectFuncFailed, ex);
			}
		}

		/// <summary>
		/// Copies the preferences, pages, gadgets and community memberships of nFromUserID onto
		/// nToUserID. Only the preference copy and the page query run inside the transaction. Page
		/// creation, gadget copies and the membership copy run after commit, each on its own, so a
		/// failure there leaves a partial profile.
		/// </summary>
		public static void CopyUserProfile( InternalSession spInternalSession, int nFromUserID, int nToUserID, bool bSkipDelete )
		{
			IOKDBTransaction vTransContext = null;
			IOKDBResultSet rsPages = null;
			int iRowsInserted;
			try
			{

				vTransContext = spInternalSession.BeginTrans();

				//First, clear all the Page Containers associated to the nToUserID
				//Because the Communiities is not delete, thus no need to clear this.
				if (!bSkipDelete)
					DeleteAllUserPrefs( nToUserID, spInternalSession, vTransContext );

				IOKDBCommand cmdLocalPrefs = spInternalSession.CreateCommand(CommPkgSQL.GetQuery("PREFSQL_COPY_USER_PREFS"));
				cmdLocalPrefs.SetInt(0, nToUserID);
				cmdLocalPrefs.SetDate(1, new XPDateTime());
				cmdLocalPrefs.SetInt(2, nFromUserID);
				iRowsInserted = cmdLocalPrefs.Execute(vTransContext);

				logger.Info("PTMyPages.CopyUserProfile- copied {0} prefs for user {1} (from {2})", iRowsInserted, nToUserID, nFromUserID);

				IOKDBCursor myPagesCursor = spInternalSession.CreateCursor(CommPkgSQL.GetQuery("MYPAGESSQL_QUERY_ALL_PAGES"));
				// Source pages are read by folder ID -nFromUserID, following the My Pages folder
				// convention.
				myPagesCursor.SetInt(0, -nFromUserID);
				rsPages = myPagesCursor.Open(vTransContext, -1);

				spInternalSession.CommitTrans(vTransContext);
			}
			catch ( XPException xpe )
			{
				spInternalSession.RollbackTrans( vTransContext );
				throw XPException.GetInstance( xpe );
			}

			// rsPages was fully read inside the transaction, so the rows are still usable after
			// commit.
			int iNumPages = rsPages.GetNumRows();

			for (int i = 0; i < iNumPages; i++)
			{
				IOKDBRow rowPages = rsPages.GetRow(i);
				String szPageName = rowPages.GetString("Name");
				int iFromPageID = rowPages.GetInt("ObjectID");
				int nPageType = rowPages.GetInt("PageType");
				int iPageTemplateID = rowPages.GetInt("PageTemplateID");
				bool bInheritPageTemp = rowPages.GetInt("InheritPageTemp") != 0;
				// The NotDeletable column is passed as bCanDelete, unchanged.
				bool bCanDelete = rowPages.GetInt("NotDeletable") != 0;
				int iNewPageID = InternalCreatePage(-nToUserID, szPageName, nPageType, iPageTemplateID, bInheritPageTemp, bCanDelete, spInternalSession);
				logger.Info("PTMyPages.CopyUserProfile- added a new page for user {0} with page id {1} (from user {2} page {3})", nToUserID, iNewPageID, nFromUserID, iFromPageID);

				IOKDBCommand cmdGadgets = spInternalSession.CreateCommand(CommPkgSQL.GetQuery("PAGESQL_COPY_USER_GADGETS"));
				cmdGadgets.SetInt(0, iNewPageID);
				cmdGadgets.SetDate(1, new XPDateTime());
				cmdGadgets.SetInt(2, iFromPageID);
				iRowsInserted = cmdGadgets.Execute();

				logger.Info("PTMyPages.CopyUserProfile- copied {0} gadgets for user {1} page {2} (from user {3} page {4})", iRowsInserted, nToUserID, iNewPageID, nFromUserID, iFromPageID);
			}
			//Copy the membership in all the Communitis
			//Be aware that to do this successfully, it is necessary to InitializeDefaultCommunityMembership first
			IOKDBCommand cmdDefaultCMemb = spInternalSession.CreateCommand(CommPkgSQL.GetQuery("COPY_DEFAULTPROFILE_COMMUNITYMEMBERSHIP"));
			cmdDefaultCMemb.SetInt(0, -nToUserID);
			cmdDefaultCMemb.SetInt(1, -nFromUserID);
			iRowsInserted = cmdDefaultCMemb.Execute();

			logger.Info("PTMyPages.CopyUserProfile- copied {0} community memberships for user {1} from user {2})", iRowsInserted, nToUserID, nFromUserID);
		}

		public static void DeleteAllUserPrefs( int nUserID, InternalSession spIS, IOKDBTransaction vTransContext )
		{
			DeleteAllConceptOfUser( nUserID, spIS, vTransContext );
			PTCommunityManager.DeleteAllConceptOfUser( nUserID, spIS, vTransContext );
			PTBasePreferencesContext.DeleteAllConceptOfUser( nUserID, spIS, vTransContext );
		}

		public static void DeleteAllConceptOfUser( int nUserID, InternalSession spIS, IOKDBTransaction vTransContext )
		{
			IOKDBCursor cursor;
			IOKDBResultSet resultSet;
			IOKDBRow row;
			int iNumRows;

			cursor = spIS.CreateCursor( CommPkgSQL.GetQuery( "PAGECONTAINERSQL_QUERY_ALL_PAGE_IDS_UNSECURED" ) );
			cursor.SetInt( 0, -nUserID ); //PageFolderID
			resultSet = cursor.Open( vTransContext, -1 );

			iNumRows = resultSet.GetNumRows();
			for ( int i = 0; i < iNumRows; i++ )
			{
				row = resultSet.GetRow( i );

				PTPage.DeleteAllConceptOfPage( row.GetInt( "PageID" ), spIS, vTransContext );
			}
		}

		/// <summary>
		/// Two phases. The first marks the matching users (start..finish, auth source, group) by
		/// making their IDs negative, outside any transaction. The second runs in one transaction
		/// and files the users under folderID, then copies the default profile from userID. The
		/// marks are not undone if the transaction rolls back.
		/// </summary>
		public static void BulkCopyUserProfilesForGroup(InternalSession internalSession, int start, int finish, int authSourceID, int groupID, int userID, int folderID)
		{
			IOKDBCommand command;
			int rowsInserted;

			//Mark all users, "users", to be updated by the bulk copy
			//First, update the users ObjectIDs to be negative, if they are already negative, do not allow them to be updated.
			string query = CommPkgSQL.GetQuery("MYPAGES_BULK_NEGATIVE_AUTH_SOURCE_ID");
			command = internalSession.CreateCommand(query);

			int iParam = 0;
			command.SetInt(iParam++, start);
			command.SetInt(iParam++, finish);
			command.SetInt(iParam++, authSourceID);
			command.SetInt(iParam++, groupID);

			rowsInserted = command.Execute();


			logger.Info("PTMyPages.BulkCopyUserProfilesForGroup- marked " + rowsInserted + " users for default profile update for group " + groupID + ".");

			IOKDBTransaction vTransContext = null;
			try
			{
				vTransContext = internalSession.BeginTrans();

				//Set the Parent (FolderID) of all users in a specific AuthSource to be the specific imported folder.
				//If folderID below indicates an actual imported folder.
				if (folderID != 0)
				{
					if (PTBaseObjectManager.AdminFolderExists(internalSession, folderID))
					{
						// The users are moved only into a folder that exists and whose access
						// level is 7 or higher. Otherwise the move is skipped without an error.
						if (PTAdminCatalog.GetAdminFolderAccessLevel(internalSession, folderID) >= 7)
						{
							query = CommPkgSQL.GetQuery("MYPAGES_UPDATE_USER_FOLDER_ID");
							command = internalSession.CreateCommand(query);

							iParam = 0;
							command.SetInt(iParam++, folderID);
							command.SetInt(iParam++, -authSourceID);

							// This update is executed without vTransContext, so it is not covered
							// by the rollback below.
							rowsInserted = command.Execute();

							query = CommPkgSQL.GetQuery("MYPAGES_UPDATE_ADMIN_FOLDERID");
							command = internalSession.CreateCommand(query);

							iParam = 0;
							command.SetInt(iParam++, folderID);
							command.SetInt(iParam++, 1);
							command.SetInt(iParam++, -authSourceID);

							rowsInserted = command.Execute(vTransContext);
						}
					}
				}

				// The value false means group memberships are not copied. The users' auth source
				// IDs are still made positive at the end.
				BulkCopyUserProfile(internalSession, userID, authSourceID, vTransContext, false);

				internalSession.CommitTrans(vTransContext);
			}
			catch (Exception xpe)
			{
				internalSession.RollbackTrans(vTransContext);
				throw XPException.GetInstance(xpe);
			}

			// rowsInserted holds only the count from the last command that ran, not the number of
			// users updated.
			logger.Info("PTMyPages.BulkCopyUserProfilesForGroup- finished updating " + rowsInserted + " users for default profile update for group " + groupID + ".");
		}

		/// <summary>
		/// Gives every user marked under -toAuthSourceID a copy of each page and gadget set of
		/// fromUserID, plus its preferences. It then clears the mark, optionally after adding the
		/// default groups. All work joins the caller's transaction.
		/// </summary>
		public static void BulkCopyUserProfile(InternalSession internalSession, int fromUserID, int toAuthSourceID, IOKDBTransaction transContext, Boolean copyDefaultGroupMemberships)
		{
			logger.Info("Starting the bulk copy of the default user profile to users recently imported from auth source " + toAuthSourceID + ".");

			//copy the mypages and preferences over in one shot
			IOKDBCommand command;
			int rowsInserted;

			//find out how many pages exist for the fromUserID,
			//if they are greater than 0, for userIDs in AuthSourceID that have negative ObjectIDs (just recently imported into the system)
			//Create the pages and assign the same prefs of the fromUserIDs pages to those users.
			IOKDBCursor myPagesCursor = internalSession.CreateCursor(CommPkgSQL.GetQuery("MYPAGESSQL_QUERY_ALL_PAGES"));
			myPagesCursor.SetInt(0, -fromUserID);
			IOKDBResultSet rsPages = myPagesCursor.Open(transContext, -1);

			IOKDBCursor recentUsersCursor = internalSession.CreateCursor(CommPkgSQL.GetQuery("MYPAGES_QUERY_ALL_NEW_USERS"));
			recentUsersCursor.SetInt(0, -toAuthSourceID);
			IOKDBResultSet rsNewUsers = recentUsersCursor.Open(transContext, -1);

			// Pages are created only when both the template user and the marked users exist.
			// Preferences and unmarking still run in either case.
			if (rsPages.GetNumRows() > 0 && rsNewUsers.GetNumRows() > 0)
			{
				for (int i = 0; i < rsPages.GetNumRows(); i++)
				{
					IOKDBRow rowPages = rsPages.GetRow(i);
					String szPageName = rowPages.GetString("Name");
					int iFromPageID = rowPages.GetInt("ObjectID");
					int nPageType = rowPages.GetInt("PageType");
					int iPageTemplateID = rowPages.GetInt("PageTemplateID");
					bool bInheritPageTemp = rowPages.GetInt("InheritPageTemp") != 0;
					bool bCanDelete = rowPages.GetInt("NotDeletable") != 0;

					for (int j = 0; j < rsNewUsers.GetNumRows(); j++)
					{
						IOKDBRow rowUsers = rsNewUsers.GetRow(j);
						int iNewUserID = rowUsers.GetInt("ObjectID");
						// Each new page gets a fresh ID of class 514, one per user and template
						// page. For example, 3 pages times 100 users gives 300 IDs.
						int iNewPageID = internalSession.GenerateObjectID(514);

						int parameterPosition = 0;

						command = internalSession.CreateCommand(CommPkgSQL.GetQuery("MYPAGES_INSERT_NEW_PAGE"));
						command.SetInt(parameterPosition++, iNewPageID);
						command.SetInt(parameterPosition++, -iNewUserID);
						command.SetInt(parameterPosition++, 1); // indicates valid Page containers
						command.SetString(parameterPosition++, szPageName); // name
						command.SetString(parameterPosition++, ""); // description
						command.SetInt(parameterPosition++, 0); // TypeSing
						command.SetString(parameterPosition++, "en"); // MuiLanguage
						command.SetDate(parameterPosition++, new XPDateTime()); //creationTime
						command.SetDate(parameterPosition++, new XPDateTime()); //modifiedTime
						command.SetInt(parameterPosition++, 1); // revision
						// The template page's row index is used as the page order, so the copies
						// keep the source ordering.
						command.SetInt(parameterPosition++, i);
						command.SetInt(parameterPosition++, nPageType);
						command.SetInt(parameterPosition++, iPageTemplateID);
						command.SetInt(parameterPosition++, bInheritPageTemp ? 1 : 0);
						command.SetInt(parameterPosition++, bCanDelete ? 1 : 0);
						command.Execute(transContext);

						logger.Info("PTMyPages.BulkCopyUserProfile- added a new page for user {0} with page id {1} (from user {2} page {3})", iNewUserID, iNewPageID, fromUserID, iFromPageID);

						command = internalSession.CreateCommand(CommPkgSQL.GetQuery("PAGESQL_COPY_USER_GADGETS"));
						command.SetInt(0, iNewPageID);
						command.SetDate(1, new XPDateTime());
						command.SetInt(2, iFromPageID);
						rowsInserted = command.Execute(transContext);

						logger.Info("PTMyPages.BulkCopyUserProfile- copied " + rowsInserted + " gadgets for user " + iNewUserID + " page " + iNewPageID + " (from user " + fromUserID + " page " + iFromPageID + ")");
					}
				}
			}

			command = internalSession.CreateCommand(CommPkgSQL.GetQuery("PREFSQL_BULK_COPY_USER_PREFS"));
			command.SetDate(0, new XPDateTime());
			command.SetInt(1, -toAuthSourceID);
			command.SetInt(2, fromUserID);
			rowsInserted = command.Execute(transContext);

			logger.Info("CPTMyPages.BulkCopyUserProfile- copied " + rowsInserted + " prefs for auth source " + toAuthSourceID + " (from user " + fromUserID + ")");

			if (copyDefaultGroupMemberships)
			{
				BulkCopyDefaultGroupMemberships(internalSession, toAuthSourceID, transContext);
			}
			else
			{
				// This unmark step must run last. Once IDs are positive, these users no longer
				// match the negative auth source filter used by every step above.
				MakeAuthSourceIDsPositive(internalSession, toAuthSourceID, transContext);
			}

			logger.Info("PTMyPages.BulkCopyUserProfile: Finished bulk copy of user profiles.");

		}

		/// <summary>
		/// Clears the bulk copy mark by turning -authSourceID back into authSourceID.
		/// </summary>
		private static void MakeAuthSourceIDsPositive(InternalSession internalSession, int authSourceID, IOKDBTransaction transContext)
		{
			string query = CommPkgSQL.GetQuery("MYPAGES_MAKE_AUTH_SOURCE_IDS_POSITIVE");
			IOKDBCommand command = internalSession.CreateCommand(query);

			command.SetInt(0, authSourceID);
			command.SetInt(1, -authSourceID);
			command.Execute(transContext);

		}

		public static void BulkCopyDefaultGroupMemberships(InternalSession internalSession, int toAuthSourceID, IOKDBTransaction transContext)
		{
			//by default, add all users in an auth source to the "Everyone" Group	
			string query;
			IOKDBCommand command;
			int rowsInserted;

			// Both membership inserts select users by the negative auth source mark, so they must
			// run before MakeAuthSourceIDsPositive.
			query = Global.ReplaceTokens(CommPkgSQL.GetQuery("MYPAGES_ADD_USERS_TO_EVERYONE_GROUP"), 51);
			command = internalSession.CreateCommand(query);
			command.SetInt(0, -toAuthSourceID);
			rowsInserted = command.Execute(transContext);

			query = CommPkgSQL.GetQuery("MYPAGES_ADD_USERS_TO_OWN_GROUP");
			command = internalSession.CreateCommand(query);
			command.SetInt(0, -toAuthSourceID);
			rowsInserted = command.Execute(transContext);

			//By default, all users to should be in the AOwnGroup
			query = CommPkgSQL.GetQuery("MYPAGES_ADD_USERS_TO_OWN_GROUP_PART2");
			command = internalSession.CreateCommand(query);
			command.SetInt(0, -toAuthSourceID);
			rowsInserted = command.Execute(transContext);

			MakeAuthSourceIDsPositive(internalSession, toAuthSourceID, transContext);


			logger.Info("PTMyPages.BulkCopyDefaultGroupMemberships: Finished bulk copy of group memberships.");

			//Note: There is a trigger in the database that will automatically add users in a group into the
			//mandatory communities that the group belongs inside of.

		}

		/// <summary>
		/// Rebuilds the static group-to-gadget list from the database. The query result is expected
		/// to be ordered by group ID, because QueryMandatoryGadgets merges it against the sorted
		/// user group IDs. Concurrent callers skip the rebuild instead of waiting for it.
		/// </summary>
		private void BuildMandatoryGadgetsMap()
		{
			lock (s_objMandatoryGadgetsBeingUpdated)
			{
				//Updating the Cache right now
				//Skip this round of update g_objMandatoryGadgetsCache.
				//exit of the function right away.
				if (s_bIsGadgetsMapBeingUpdated)
					return;
				//Block the access first
				s_bIsGadgetsMapBeingUpdated = true;
			}

			try
			{
				//really need to update the Map
				//INNER JOIN:: => DalriliaGroupMandatoryGadgets ON Groups.ObjectID=GroupID
				//Referencing the Gadgets => Page Container Config ON ObjectID=GadgetID
				XPArrayList arrGroupsWithMandatoryGadgets = new XPArrayList();

				string query = CommPkgSQL.GetQuery("MYPAGES_QUERY_GROUPS_WITH_MANDATORY_GADGETS");
				IOKDBCursor cursor = m_InternalSession.CreateCursor( query );
				IOKDBResultSet rs = cursor.Open( -1 );

				int i = 0;

				// Rows are read until GetRow returns null, so an empty result gives an empty list
				// rather than an exception from this loop.
				IOKDBRow row = rs.GetRow( 0 );
				int GroupID;
				int ObjectID;
				int MandatoryOrder;
				XPDateTime LastModified;
				int Alignment;
				int GadgetType;
				string GadgetName;
				int IsLocalized;
				int Personalization;
				string UUID;

				while ( null != ( Object ) row )
				{

					GroupID = row.GetInt( "GroupID" );
					ObjectID = row.GetInt( "ObjectID" );
					MandatoryOrder = row.GetInt( "MandatoryOrder" );
					LastModified = row.GetDate( "LastModified" );
					Alignment = row.GetInt( "Alignment" );
					GadgetType = row.GetInt( "GadgetType" );
					GadgetName = row.GetString( "Name" );
					IsLocalized = row.GetInt( "IsLocalized" );
					Personalization = row.GetInt("Personalization");
					UUID = row.GetString("UUID");

					/////
					//construct the object and put it into the arraylist
					MandatoryGadgetsObject tpMandatoryGadgetsObject = new MandatoryGadgetsObject();
					tpMandatoryGadgetsObject.strGadgetName = GadgetName;
					tpMandatoryGadgetsObject.nIsLocalized = IsLocalized;
					tpMandatoryGadgetsObject.nGroupID = GroupID;
					tpMandatoryGadgetsObject.nGadgetID = ObjectID;
					tpMandatoryGadgetsObject.nMandatoryGadgetOrder = MandatoryOrder;
					// Mandatory gadgets have no stored position here. Every entry gets topic position
					// -1 and column 0.
					tpMandatoryGadgetsObject.nTopicPos = -1;
					tpMandatoryGadgetsObject.nGadgetColumn = 0;
					tpMandatoryGadgetsObject.nGadgetAlignment = Alignment;
					tpMandatoryGadgetsObject.dtLastModified = LastModified;
					tpMandatoryGadgetsObject.bEnabled = true;
					tpMandatoryGadgetsObject.nGadgetType = GadgetType;
					tpMandatoryGadgetsObject.nSupportsPersonalization = Personalization;
					tpMandatoryGadgetsObject.strUUID = UUID;

					arrGroupsWithMandatoryGadgets.Add(tpMandatoryGadgetsObject);

					i++;
					row = rs.GetRow( i );
				}

				//updae the timestamp and the access blokc now
				lock (s_objMandatoryGadgetsCache)
				{
					//Update the Map right away
					s_xpdtMandatoryGadgetsLastUpdated = new XPDateTime();
					s_arrGroupsWithMandatoryGadgets = arrGroupsWithMandatoryGadgets;
				}
			}
			finally
			{
				// The flag is cleared whether or not the rebuild succeeded, so a failed query does
				// not stop every later call from rebuilding.
				lock (s_objMandatoryGadgetsBeingUpdated)
				{
					s_bIsGadgetsMapBeingUpdated = false;
				}
			}

			logger.Info("Updated Mandatory Gadgets Map");


		}

		#region Resource Migration
		/// <summary>
		/// Returns null because page export is done in ExportMyPages, under the PTMYPAGES element.
		/// </summary>
		public override IPTMigrationElement Export( IXPPropertyBag pMigrationConfigBag )
		{
			//base will save PTMYPAGES complex element
			//so it's handled in ExportMyPages

			return null;
		}

		public override void  Import( IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag )
		{
			//base handles PTMYPAGES complex element
			//so it's handled in ImportMyPages
		}

		public virtual void ExportMyPages(IPTMigrationElement spME)
		{
			bool bRead = true;
			ExportPreferencesContext(spME);

			spME.BeginComplexElement("PTMYPAGES", bRead);

			// The column 1 item of each row is used as the page ID, the same reading ImportMyPages
			// uses.
			IPTQueryResult myPages = QueryPages(0);
			int iPageCount = myPages.RowCount();

			MigrationHelpers.PXINT_SAVE(spME, "PAGECOUNT", iPageCount);

			if (0 < iPageCount)
			{
				PTPageManager opmPageMgr = new PTPageManager(GetInternalSession());

				for (int i = 0; i < iPageCount; i++)
				{
					int nPageID = myPages.ItemAsInt(i, 1);
					IPTPage page = (IPTPage)opmPageMgr.Open(nPageID, false);

					// Elements are named by index, PTPAGE_0, PTPAGE_1 and so on, and import reads
					// them back in that order.
					String strCompName = Global.ReplaceTokens ( "PTPAGE_{0}", i ); //do this because PXCOMPLEXELEMENT_ENUM uses indices rather than names
					spME.BeginComplexElement(strCompName, bRead);

					MigrationHelpers.PXSTRING_SAVE(spME, "PAGENAME", ((IPTLocalizable)page).GetName());

					PageUtils.ExportPageType( spME, page.GetPageType());

					MigrationReference templateMigId = new MigrationReference(32, 56, page.GetPageTemplateID());
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "PAGETEMPLATEID", templateMigId);

					MigrationHelpers.PXINT_SAVE(spME, "INHERITPAGETEMPLATE", page.GetInheritPageTemplate() ? 1 : 0);
					MigrationHelpers.PXINT_SAVE(spME, "NOTDELETABLE", page.GetNotDeletable() ? 1 : 0);

					IOKDBCursor curGads = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("PAGESQL_QUERY_PAGE_GADGETS"));
					curGads.SetInt(0, nPageID);
					// Gadgets are read with the session user's ID, not with this container's
					// owner.
					curGads.SetInt(1, GetSession().GetSessionInfo().GetCurrentUserID());
					IOKDBResultSet rsGads = curGads.Open(-1);
					if (!rsGads.IsEmpty())
					{
						spME.BeginComplexElement("PORTLETS", bRead);


							int gadgetCnt = rsGads.GetNumRows();
							MigrationReference[] gadRefs = new MigrationReference[gadgetCnt];
							object[] columnIDs = new object[gadgetCnt];

							for (int k = 0; k < gadgetCnt; k++)
							{
								int gadgetID = rsGads.GetRow(k).GetInt("GadgetID");
								MigrationReference gadRef = new MigrationReference(4, 43, gadgetID);
								gadRefs[k] = gadRef;
								columnIDs[k] = rsGads.GetRow(k).GetInt("ColumnID");
							}
							MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(spME, "PORTLETIDS", gadRefs);

							String[] pluralNames = { "COLUMN" };
							// Column IDs are saved in the same order as PORTLETIDS. Import pairs
							// the two arrays by index.
							MigrationHelpers.PXARRAY1D_SAVE(spME, "PORTLETPROPERTIES", "PORTLETPROPERTY", pluralNames, columnIDs);

						spME.EndComplexElement("PORTLETS");
					}


					spME.EndComplexElement(strCompName);
				}
			}


			spME.EndComplexElement("PTMYPAGES");
		}

		public virtual void ImportMyPages( IPTMigrationElement spME )
		{
			bool bWrite = false;
			ImportPreferencesContext( spME );
			if ( spME.ChildElementExists( "PTMYPAGES" ) )
			{
				spME.BeginComplexElement( "PTMYPAGES", bWrite );

				int numReadPages = MigrationHelpers.PXINT_LOAD( spME, "PAGECOUNT", 0 );

				logger.Info( "Importing users My Pages. {0} My Pages to import.", numReadPages );
				
                IPTQueryResult myPages = QueryPages(0);
				PTPageManager opmPageMgr = new PTPageManager( GetInternalSession() );

				int queryCount = myPages.RowCount();

				// There are more existing pages than imported ones, so surplus temporary pages are
				// removed. The loop counts down from the last row, stops before index numReadPages
				// and before index 0, and deletes only rows whose column 536870912 is 0.
				if ( queryCount > numReadPages )
				{
					//if query count is greater than read pages then delete rows
					//at the end of the query results that are tempororay
					int rowsToDelete = queryCount - numReadPages;
					int deleted = 0;
					for (int i = queryCount - 1; (i >= numReadPages && i > 0 && deleted < rowsToDelete); i--)
					{
						//check for temporary columns
						int pageTestID = myPages.ItemAsInt(i, 536870912);

						//if row is temporary
						if (0 == pageTestID)
						{
							int nPageID = myPages.ItemAsInt(i, 1);
							opmPageMgr.Delete(nPageID);
							deleted++;
						}
					}
				}

				for ( int i = 0; i < numReadPages; i++ )
				{
					String strCompName = Global.ReplaceTokens( "PTPAGE_{0}", i );
					spME.BeginComplexElement( strCompName, bWrite );

					String strPageName = MigrationHelpers.PXSTRING_LOAD( spME, "PAGENAME", null );
					int nPageType = PageUtils.ImportPageType( spME );

					MigrationReference pageTemplateMigRef = MigrationHelpers.PXOBJECTREFERENCE_LOAD( spME, "PAGETEMPLATEID" );
					int nPageTemplateID = pageTemplateMigRef.GetObjectID();


					bool bNotDeletable = ( MigrationHelpers.PXINT_LOAD( spME, "NOTDELETABLE", 0 ) == 0 ) ? false : true;
					bool bInheritPageTemplate = ( MigrationHelpers.PXINT_LOAD( spME, "INHERITPAGETEMPLATE", 0 ) == 0 ) ? false : true;


					IPTServerContext servCtx;
					IPTPage thePage;
					int nPgObjID;

					// Existing pages are reused by position. Imported page i overwrites existing
					// row i, and only indexes beyond the existing count create new pages.
					if ( i < myPages.RowCount() )  //page already exists, reset properties
					{
						nPgObjID = myPages.ItemAsInt( i, 1 );

						thePage = ( IPTPage ) opmPageMgr.Open( nPgObjID, true );

						( ( IPTLocalizable ) thePage ).SetName( strPageName );
						thePage.SetPageType( nPageType );
						thePage.SetPageTemplateID( nPageTemplateID );

						thePage.SetInheritPageTemplate( bInheritPageTemplate );
						thePage.SetNotDeletable( bNotDeletable );

						servCtx = ( IPTServerContext ) ( ( IPTUnknown ) thePage ).GetInterfaces( "IPTServerContext" );

                        ((IPTStorable)servCtx).Store();

						servCtx.UnlockObject();
					}
					else //we need to make a new page
					{
						thePage = ( IPTPage ) opmPageMgr.Create( -( GetObjectID() ) );

						( ( IPTLocalizable ) thePage ).SetName( strPageName );
						thePage.SetPageType( nPageType );
						thePage.SetPageTemplateID( nPageTemplateID );
						thePage.SetInheritPageTemplate( bInheritPageTemplate );
						thePage.SetNotDeletable( bNotDeletable );

						servCtx = ( IPTServerContext ) ( ( IPTUnknown ) thePage ).GetInterfaces( "IPTServerContext" );

                        ((IPTStorable)servCtx).Store();
						servCtx.UnlockObject();

						nPgObjID = servCtx.GetObjectID();
					}

					// The page's gadgets are always cleared first, so the import replaces the
					// portlets instead of merging them, even when no PORTLETS element exists.
					IOKDBCommand cmDelGads = GetInternalSession().CreateCommand( CommPkgSQL.GetQuery( "PAGESQL_DELETE_GADGETS_BY_PAGE" ) );
					cmDelGads.SetInt( 0, nPgObjID );
					cmDelGads.Execute();

					if ( spME.ChildElementExists( "PORTLETS" ) )
					{
						MigrationReference[] gadRefs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD( spME, "PORTLETIDS" );
						String[] pluralNames = { "COLUMN" };
						Object[] columnIDs = MigrationHelpers.PXARRAY1D_LOAD( spME, "PORTLETPROPERTIES", "PORTLETPROPERTY", pluralNames );


						int gadgetCnt = gadRefs.Length;
						for ( int k = 0; k < gadgetCnt; k++ )
						{
							int gadgetID = gadRefs[k].GetObjectID();
							//if it failed the resolution, we don't even want to try and add it.
							if ( 0 != gadgetID )
							{
								int nColumnID = XPConvert.ToInteger(columnIDs[k]);
								thePage.AddPortlet( gadgetID, nColumnID );
							}
						}
					}

					spME.EndComplexElement( strCompName );
				}

				spME.EndComplexElement( "PTMYPAGES" );
			}
		}
		#endregion
	}
}
