/*
 * Gives one session a view of one community through the community info cache. Most getters take
 * the instance lock and fetch the community's entry through a secured lookup tied to the
 * last-modified date captured at construction. They then pass the question to that entry along
 * with the session. The list methods (parent, peers, subcommunities, pages) take IDs from the
 * entry and keep only those the session can open in the community or page cache. The survivors are
 * packed column by column into a query result. GetPage validates or picks a page from GetPages,
 * and QueryHeaderAndFooter relies on GetPage(0); public methods log failures as warnings and
 * rethrow what XPException.GetInstance builds.
 */
namespace com.dalrilia.server.impl.community
{
	using System;
	using Global = com.dalrilia.server.impl.core.Global;
	using DalriliaObjectCacheEntry = com.dalrilia.server.impl.core.DalriliaObjectCacheEntry;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
	using PTBase = com.dalrilia.server.impl.core.PTBase;
	using InternalSession = com.dalrilia.server.impl.core.InternalSession;
	using PTQueryResult = com.dalrilia.server.impl.core.PTQueryResult;
	using IPTPageManager = com.dalrilia.server.IPTPageManager;
	using IPTQueryResult = com.dalrilia.server.IPTQueryResult;
	using IPTMyPortal = com.dalrilia.server.IPTMyPortal;
	using IPTMyPortalGadgetContent = com.dalrilia.server.IPTMyPortalGadgetContent;
	using IPTPageInfo = com.dalrilia.server.IPTPageInfo;
	using IPTCommunityInfo = com.dalrilia.server.IPTCommunityInfo;
	using PTException = com.dalrilia.server.marshalers.PTException;
	using XPArrayList = com.dalrilia.openfoundation.util.XPArrayList;
	using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;
	using XPException = com.dalrilia.openfoundation.util.XPException;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;

	/// <summary>
	/// Built per community and session; because the constructor runs the secured lookup, an
	/// instance only comes into existence for a community the session could reach at creation time.
	/// </summary>
	public class PTCommunityInfo : PTBase, IPTCommunityInfo
	{
		/// <summary>
		/// Shared by all instances; public methods send warnings here and the community ACL helper
		/// sends errors, under the community log component.
		/// </summary>
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTCommunityInfo));

		/// <summary>
		/// Cache key for every lookup in this class; set once in the constructor and returned
		/// unchanged by GetObjectID.
		/// </summary>
		private int m_nCommunityID = 0;

		/// <summary>
		/// Passed to every cache call so results reflect this session's user and rights; GetName,
		/// OpenPage, GetPage and LookupPreferences also read user or page data from it.
		/// </summary>
		private InternalSession m_ptInternalSession = null;

		/// <summary>
		/// Never null after construction, because a missing date is replaced by
		/// Global.INVALID_DATE.
		/// </summary>
		private XPDateTime m_dtLastModified = null;

		//Because the internal session is a danger to the state of the CommunityInfo object, 
		//we capture the LastModified date (obtained from the CheckSecurity when the object
		//that instantiated the CommunityInfo  was built). With this date we can ensure 
		//that the internal session currently passed in is still valid.
		public PTCommunityInfo(int nCommunityID, InternalSession session, XPDateTime dateLastModified)
		{
			m_nCommunityID = nCommunityID;

			m_ptInternalSession = session;

			// The secured lookup below reads this field, so the date must be assigned before that
			// call.
			if (null == dateLastModified)
			{
				m_dtLastModified = Global.INVALID_DATE;
			}
			else
			{
				m_dtLastModified = dateLastModified;
			}

			//throw an exception if the user doesn't have permission on this community
			CommunityInfoCacheEntry cachedObjCommInfo = GetSecuredCommunityInfoCacheObj();
			// A null entry means FindCommunitySecured returned nothing for this session and date,
			// so construction fails with the access-denied code instead of producing an instance.
			if (null == cachedObjCommInfo)
			{
				ThrowException("Error in retrieving cached Community Info: user doesn't have sufficient access to the community.", -2147024891); //access denied
			}
		}

		/// <summary>
		/// Uses the insecure lookup, so it answers even when the secured check would fail; the
		/// entry computes the level from the session's underlying session object, and 0 is returned
		/// when no entry exists.
		/// </summary>
		public virtual int GetAccessLevel()
		{
			DalriliaObjectCacheEntry findSecured;
			try
			{
				lock (GetSynchronizeLock())
				{
					findSecured = CommunityInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nCommunityID, m_ptInternalSession);

					if (null != findSecured)
					{
						return findSecured.GetAccessLevel(m_ptInternalSession.GetSession());
					}
					return 0;
				}
			}
			catch (Exception xp)
			{
				// Same error pattern as the other public methods: describe the failure with the
				// method name, log it as a warning, then rethrow what XPException.GetInstance
				// builds from that text and the original exception.
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetAccessLevel");
				logger.Warn(xp, strError);
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual int GetFooterID()
		{
			CommunityInfoCacheEntry ptCacheObj;
			try
			{
				lock (GetSynchronizeLock())
				{

					// If the secured lookup returns null here, the call on the next line throws,
					// and the catch below logs and wraps that failure.
					ptCacheObj = GetSecuredCommunityInfoCacheObj();

					return ptCacheObj.GetFooterID(m_ptInternalSession);
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetFooterID");
				logger.Warn(xp, strError);
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual int GetHeaderID()
		{
			CommunityInfoCacheEntry ptCacheObj;
			try
			{
				lock (GetSynchronizeLock())
				{

					ptCacheObj = GetSecuredCommunityInfoCacheObj();

					// Same flow as GetFooterID, asking the entry for the header ID instead.
					return ptCacheObj.GetHeaderID(m_ptInternalSession);
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetHeaderID");
				logger.Warn(xp, strError);
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual string GetName()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					//
					// get community name
					//
					string strCommName = null;
					//
					// Check for user name override using portal user profile user name if this is the "my user portal"
					// 
					if (2 == m_nCommunityID)
					{
						// Any XPException from this lookup is swallowed, leaving the name null so
						// the cached community name is used instead.
						try
						{
							// For community 2 only, the user's _ProfileUserName setting overrides
							// the cached name; the value is taken from element [1][0] of the
							// returned table.
							object[][] strUserPref = m_ptInternalSession.GetUserInfo().LookupUserInfoSettings("_ProfileUserName");
							strCommName = (string)strUserPref[1][0];
						}
						catch (XPException)
						{
						}
					}

					// An empty override counts as missing, so an empty profile name still falls
					// back to the cached name.
					if (null == strCommName || "".Equals(strCommName))
					{
						CommunityInfoCacheEntry ptSecCacheObj = null;
						// The insecure lookup only decides whether an entry exists; the name
						// itself is read through the secured lookup, which still applies the
						// last-modified check. When no entry exists, null is returned.
						ptSecCacheObj = (CommunityInfoCacheEntry)CommunityInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nCommunityID, m_ptInternalSession);

						if (null != ptSecCacheObj)
						{
							CommunityInfoCacheEntry ptCacheObj = GetSecuredCommunityInfoCacheObj();
							strCommName = ptCacheObj.GetName(m_ptInternalSession);
						}
					}
					return strCommName;
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetName");
				logger.Warn(xp, strError);
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual int GetObjectID()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					// Returns the constructor's ID without any cache or security check.
					return m_nCommunityID;
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetObjectID");
				logger.Warn(xp, strError);
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual IPTQueryResult GetParentCommunity()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CommunityInfoCacheEntry ptCacheObj = GetSecuredCommunityInfoCacheObj();
					// A parent ID of 0 is treated as no parent, and the result is then built from
					// a null data set.
					int parentID = ptCacheObj.GetParentID(m_ptInternalSession);

					object[][] dataSet = null;
					XPArrayList dataList = new XPArrayList(); 
					if (0 != parentID) //if this community has a parent
					{
						// Starting at row 0 with an empty list, the helper appends at most one
						// row; if the parent fails its security check nothing is added, dataSet
						// stays null, and the result has no data.
						AddCommunityCheckACL(parentID, dataList, 0);
						// get the name and description from this community
						if (1 == dataList.GetSize())
						{
							// Data is column-major, dataSet[column][row], with columns ID, name
							// and description in the order the helper stored them.
							dataSet = new object[3][];
							for (int i = 0; i < 3; ++i)
							{
								dataSet[i] = new object[1];
							}
							dataSet[0][0] = ((object[]) dataList.GetElement (0))[0];
							dataSet[1][0] = ((object[]) dataList.GetElement (0))[1];
							dataSet[2][0] = ((object[]) dataList.GetElement (0))[2];
						}
					}

					// These types line up with the ID, name and description columns; the peer and
					// subcommunity lists use the same triple.
					int[] colTypes = { 1, 16, 32 };

					IPTQueryResult queryResultCommunities = new PTQueryResult(colTypes, dataSet);
					return queryResultCommunities;
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetParentCommunity");
				logger.Warn(xp, strError);
				throw XPException.GetInstance(strError, xp);
			}
		}
    
		public virtual IPTQueryResult GetPeerCommunities()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CommunityInfoCacheEntry ptCacheObj = GetSecuredCommunityInfoCacheObj();
					// The row count is read once here, but the peer result is fetched from the
					// entry again on each pass of the loop.
					int numRows = ptCacheObj.GetPeerCommunities(m_ptInternalSession).RowCount();

					XPArrayList dataList = new XPArrayList(); 
					int nCount = 0;
					for (int i = 0; i < numRows; i++)
					{
						// Column 1 holds the peer community ID; AddCommunityCheckACL appends a row
						// and raises nCount only when the session can open it. For example, 3
						// peers with the second denied give nCount 2 and a two-row result.
						int nCommID = ptCacheObj.GetPeerCommunities(m_ptInternalSession).ItemAsInt(i, 1);
						nCount = AddCommunityCheckACL(nCommID, dataList, nCount);
					}

					int[] colTypes = { 1, 16, 32 };

					object[][] dataSet = new object[3][];
					for (int i = 0; i < 3; ++i)
					{
						// Arrays are sized by the accepted count, not numRows, so denied
						// communities leave no empty slots.
						dataSet[i] = new object[nCount];
					}

					// dataList holds one object[3] of ID, name and description per accepted
					// community; this loop transposes those rows into the column arrays.
					for (int i = 0; i < dataList.GetSize(); ++i)
					{
						dataSet[0][i] = ((object[]) dataList.GetElement (i))[0];
						dataSet[1][i] = ((object[]) dataList.GetElement (i))[1];
						dataSet[2][i] = ((object[]) dataList.GetElement (i))[2];
					}

					IPTQueryResult queryResultCommunities = new PTQueryResult(colTypes, dataSet);
					return queryResultCommunities;
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetPeerCommunities");
				logger.Warn(xp, strError);
				
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual bool GetSiteMapDisabled()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CommunityInfoCacheEntry ptCacheObj = GetSecuredCommunityInfoCacheObj();

					return ptCacheObj.GetSiteMapDisabled(m_ptInternalSession);
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetSiteMapDisabled");
				logger.Warn(xp, strError);
				throw XPException.GetInstance(strError, xp);

			}
		}

		public virtual int GetSiteMapRootID()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CommunityInfoCacheEntry ptCacheObj = GetSecuredCommunityInfoCacheObj();

					return ptCacheObj.GetSiteMapRootID(m_ptInternalSession);
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetSiteMapRootID");
				logger.Warn(xp, strError);
				throw XPException.GetInstance(strError, xp);

			}
		}

		public virtual string GetStyleSheet()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CommunityInfoCacheEntry ptCacheObj = GetSecuredCommunityInfoCacheObj();

					return ptCacheObj.GetStyleSheet(m_ptInternalSession);
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetStyleSheet");
				logger.Warn(xp, strError);
				
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual IPTQueryResult GetSubcommunities()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CommunityInfoCacheEntry ptCacheObj = GetSecuredCommunityInfoCacheObj();
					// Same filtering and packing as GetPeerCommunities, but over a subcommunity
					// result that is read from the entry only once.
					IPTQueryResult queryResultSubCommunities = ptCacheObj.GetSubcommunities(m_ptInternalSession);
					int numRows = queryResultSubCommunities.RowCount();

					XPArrayList dataList = new XPArrayList(); 
					int nCount = 0;
					for (int i = 0; i < numRows; i++)
					{
						int nCommID = queryResultSubCommunities.ItemAsInt(i, 1);
						nCount = AddCommunityCheckACL(nCommID, dataList, nCount);
					}

					object[][] dataSet = new object[3][];
					for (int i = 0; i < 3; ++i)
					{
						dataSet[i] = new object[nCount];
					}

					for (int i = 0; i < dataList.GetSize(); ++i)
					{
						dataSet[0][i] = ((object[]) dataList.GetElement (i))[0];
						dataSet[1][i] = ((object[]) dataList.GetElement (i))[1];
						dataSet[2][i] = ((object[]) dataList.GetElement (i))[2];
					}

					int[] colTypes = { 1, 16, 32 };

					IPTQueryResult queryResultCommunities = new PTQueryResult(colTypes, dataSet);
					return queryResultCommunities;
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetSubcommunities");
				logger.Warn(xp, strError);
				
				throw XPException.GetInstance(strError, xp);
			}
		}

		//
		// community page interfaces
		//
		
		public virtual IPTMyPortal OpenPage(int nPageID)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					//make sure that this person has access to the container before opening the page
					GetSecuredCommunityInfoCacheObj();

					PTMyPortal ptPageObj = new PTMyPortal();

					// Init receives the current user's ID, the page, this community, the session
					// and this instance; a false result means the page is not owned by this
					// community, and that becomes an exception with its own error code.
					bool bFoundPage = ptPageObj.Init(m_ptInternalSession.GetSessionInfo().GetCurrentUserID(), nPageID, m_nCommunityID, m_ptInternalSession, this);

					if (!bFoundPage)
					{
						ThrowException("Cannot open page %ld because this page is not owned by the current community.", -2147205086);
					}

					return ptPageObj;
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.OpenPage", "nPageID", nPageID);
				logger.Warn(xp, strError);
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual IPTPageInfo GetPage(int nPageID)
		{
			try
			{
				lock (GetSynchronizeLock())
				{

					// Page 51 skips every community check: it is taken from the page manager cache
					// and given a container of 512 plus this community's ID, the same value
					// LookupPreferences passes alongside the community ID.
					if (51 == nPageID)
					{
						GlobalPageInfo info=(GlobalPageInfo)((IPTPageManager)m_ptInternalSession.GetSession().GetPages()).CachedOpenPageInfo(nPageID, false, false);
						info.SetContainer(512,m_nCommunityID);

						return info;
					}

					// Validate input for correctness.
					GetSecuredCommunityInfoCacheObj();
  
					//
					// Check if they have ACL on this page (that means that they can see it in this container)
					//
					bool bFoundPageAccess = false;
					// GetPages has already dropped pages the session cannot open, so finding the
					// ID here proves both that the page is in the community and that the session
					// can access it.
					IPTQueryResult fullCommPages = GetPages();
					if (0 < fullCommPages.RowCount())
					{
						// A non-zero ID must match column 1 of some row; an ID of 0 selects the
						// page in the first row instead, which is how QueryHeaderAndFooter obtains
						// its page.
						if (0 != nPageID)
						{
							int numRows = fullCommPages.RowCount();
							for(int i = 0; i < numRows; i++)
							{
								if (nPageID == fullCommPages.ItemAsInt(i, 1))
								{
									bFoundPageAccess = true;
									break;
								}
							}
						}
						else
						{
							nPageID = fullCommPages.ItemAsInt(0, 1);
							bFoundPageAccess = true;
						}
					}
					else
					{
						// An empty list, whether the community has no pages or none are
						// accessible, throws here before any ID is checked.
						ThrowException("*** ERROR *** The User does not have access to any of the Pages in the Community, or there are no Pages in this Community.", -2147199734);
					}

					if (!bFoundPageAccess)
					{
						ThrowException("*** ERROR *** The User does not have access to the Page with the ID " + nPageID + ", or this Page is not in this Community.", -2147199735);
					}

					// nPageID may have been replaced by the first row's ID at this point; unlike
					// the page 51 path, the final argument here is true.
					return ((IPTPageManager) m_ptInternalSession.GetSession().GetPages()).CachedOpenPageInfo(nPageID, false, true);
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetPage", "nPageID", nPageID);
				logger.Warn(xp, strError);
				
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual IPTMyPortalGadgetContent QueryHeaderAndFooter(object appDateStateObj, string strUserInterfaceID, int nGadgetMode, bool bReturnAllGadgets)
		{
			try
			{
				lock (GetSynchronizeLock())
				{

					PTMyPortalGadgetContent portlets = new PTMyPortalGadgetContent();
					// GetPage(0) supplies the community's first accessible page, so this throws
					// when the session can see no page; that page's own ID and container IDs then
					// seed the gadget content.
					IPTPageInfo pageInfo = GetPage(0);
					portlets.Init(m_ptInternalSession, 
						pageInfo.GetObjectID(), pageInfo.GetContainerClassID(), pageInfo.GetContainerObjectID(),
						false, null, appDateStateObj, strUserInterfaceID, nGadgetMode);						

					return portlets;
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.QueryHeaderAndFooter", "appDateStateObj", appDateStateObj, "strUserInterfaceID", strUserInterfaceID, "nGadgetMode", nGadgetMode, "bReturnAllGadgets", bReturnAllGadgets);
				
				logger.Warn(xp, strError);
				
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual IPTQueryResult GetPages()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CommunityInfoCacheEntry ptCacheObj = GetSecuredCommunityInfoCacheObj();
					IPTQueryResult queryResultCommunityPages = ptCacheObj.GetCommunityPages(m_ptInternalSession);
					int numRows = queryResultCommunityPages.RowCount();

					XPArrayList dataList = new XPArrayList(); 
					int nCount = 0;
					for (int i = 0; i < numRows; i++)
					{
						// Column 1 holds the page ID and column 268435456 holds its topic
						// position; both are carried into the row, so the position survives
						// filtering.
						int nCommID = queryResultCommunityPages.ItemAsInt(i, 1);
						int topicPos = queryResultCommunityPages.ItemAsInt (i, 268435456);
						// With false, AddPageCheckACL builds 4-element rows: ID, name, description
						// and topic position.
						nCount = AddPageCheckACL(nCommID, topicPos, dataList, nCount, false);
					}

					object[][] dataSet = new object[4][];
					for (int i = 0; i < 4; ++i)
					{
						dataSet[i] = new object[nCount];
					}

					for (int i = 0; i < dataList.GetSize(); ++i)
					{
						dataSet[0][i] = ((object[]) dataList.GetElement (i))[0];
						dataSet[1][i] = ((object[]) dataList.GetElement (i))[1];
						dataSet[2][i] = ((object[]) dataList.GetElement (i))[2];
						dataSet[3][i] = ((object[]) dataList.GetElement (i))[3];
					}

					// Column types follow that row layout with the topic position last; the same
					// type value is passed again to the PTQueryResult constructor.
					int[] colTypes = { 
										 1, 16, 32, 268435456
									 };
					IPTQueryResult queryResultSearch = new PTQueryResult(colTypes, 268435456, dataSet, true);
					return queryResultSearch;
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetPages");
				logger.Warn(xp, strError);
				
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual IPTQueryResult QueryPages()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CommunityInfoCacheEntry ptCacheObj = GetSecuredCommunityInfoCacheObj();
					IPTQueryResult queryResultCommunityPages = ptCacheObj.GetCommunityPages(m_ptInternalSession);
					int numRows = queryResultCommunityPages.RowCount();

					XPArrayList dataList = new XPArrayList(); 
					int nCount = 0;
					for (int i = 0; i < numRows; i++)
					{
						int nCommID = queryResultCommunityPages.ItemAsInt(i, 1);
						int topicPos = queryResultCommunityPages.ItemAsInt (i, 268435456);
						// With true, each row has 7 elements: ID, name, description, page type,
						// template ID, not-deletable as 1 or 0, and topic position.
						nCount = AddPageCheckACL(nCommID, topicPos, dataList, nCount, true);
					}

					object[][] dataSet = new object[7][];
					for (int i = 0; i < 7; ++i)
					{
						dataSet[i] = new object[nCount];
					}

					for (int i = 0; i < dataList.GetSize(); ++i)
					{
						dataSet[0][i] = ((object[]) dataList.GetElement (i))[0];
						dataSet[1][i] = ((object[]) dataList.GetElement (i))[1];
						dataSet[2][i] = ((object[]) dataList.GetElement (i))[2];
						dataSet[3][i] = ((object[]) dataList.GetElement (i))[3];
						dataSet[4][i] = ((object[]) dataList.GetElement (i))[4];
						dataSet[5][i] = ((object[]) dataList.GetElement (i))[5];
						dataSet[6][i] = ((object[]) dataList.GetElement (i))[6];
					}

					// These types follow the 7-element order, so the topic position type again
					// sits last.
					int[] colTypes = { 
										 1, 16, 32, 67108864, 134217728, 536870912, 268435456
									 };
					IPTQueryResult queryResultSearch = new PTQueryResult(colTypes, 268435456, dataSet, true);
					return queryResultSearch;
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.QueryPages");
				logger.Warn(xp, strError);
				
				throw XPException.GetInstance(strError, xp);
			}
		}

		public virtual IPTQueryResult QueryPrefs()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					CommunityInfoCacheEntry ptCacheObj = GetSecuredCommunityInfoCacheObj();

					// Return configuration attributes.
					return ptCacheObj.GetCommunityPrefs(m_ptInternalSession);
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.QueryPrefs");
				logger.Warn(xp, strError);
				
				throw XPException.GetInstance(strError, xp);
			}
		}

  
		/// <summary>
		/// Appends {ID, name, description} only when the secured lookup returns an entry, and
		/// returns nNextRow + 1 after an append or nNextRow otherwise; callers start at 0 with an
		/// empty list, so the return value equals the list size.
		/// </summary>
		public virtual int AddCommunityCheckACL(int nCommunityID, XPArrayList commList, int nNextRow)
		{
			CommunityInfoCacheEntry ptSecCacheObj = null;

			try
			{
				ptSecCacheObj = (CommunityInfoCacheEntry) CommunityInfoCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurity(nCommunityID, m_ptInternalSession);
			}
			catch(Exception xp)
			{
				// Any lookup failure is logged as an error and treated like a denied community:
				// the entry stays null and nothing is added.
				logger.Error ("PTCommunityInfo::AddCommunityCheckACL An error occured while trying to retrieve the community cache entry.", xp);
			}
			if (null != ptSecCacheObj)
			{
				string strCommName = ptSecCacheObj.GetName(m_ptInternalSession);
				string strCommDescr = ptSecCacheObj.GetDescription(m_ptInternalSession);
		
				object[] obj = {nCommunityID, strCommName, strCommDescr};
				commList.Add(obj);
				return nNextRow+1;
			}
			return nNextRow;
		}

		/// <summary>
		/// Follows the same counting contract as AddCommunityCheckACL, but only a PTException
		/// carrying the access-denied code is absorbed. Any other failure propagates to the
		/// caller's catch, so a single failing page fails the whole list.
		/// </summary>
		public virtual int AddPageCheckACL(int nPageID, int nTopicPos, XPArrayList pageList, int nNextRow, bool bGetAllPageProperties)
		{
			PageInfoCacheEntry ptSecCacheObj = null;
			try
			{
				ptSecCacheObj = (PageInfoCacheEntry) PageInfoCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurity(nPageID, m_ptInternalSession);
			}
			catch(PTException xp)
			{
				if (-2147024891  == xp.GetErrorCode())
				{
					logger.Warn("Page " + nPageID + " was not in the cache and the current User did not have permission to open it in the cache.");
				}
				else
				{
					throw xp;
				}
			}
			if (null != ptSecCacheObj)
			{
				string strPageName = ptSecCacheObj.GetName(m_ptInternalSession);
				string strPageDescr = ptSecCacheObj.GetDescription(m_ptInternalSession);

				int arraySize = 4;
				if (bGetAllPageProperties)
				{
					arraySize = 7;
				}
				object[] obj = new object[arraySize];
				// The array is added before it is filled; it is the same object, so the writes
				// below still end up in the list.
				pageList.Add(obj);
				int count = 0;
				obj[count++] = nPageID;
				obj[count++] = strPageName;
				obj[count++] = strPageDescr;
		
				if (bGetAllPageProperties)
				{
					obj[count++] = ptSecCacheObj.GetPageType(m_ptInternalSession);
					obj[count++] = ptSecCacheObj.GetPageTemplateID(m_ptInternalSession);
					// Stored as 1 or 0 rather than as a bool.
					obj[count++] = ptSecCacheObj.GetIsNotDeletable(m_ptInternalSession)?1:0;
				}
				// The running counter puts the topic position last: index 3 when
				// bGetAllPageProperties is false, index 6 when it is true.
				obj[count++] = nTopicPos;
				return nNextRow+1;
			}
			return nNextRow;
		}

		/// <summary>
		/// This method makes a CommunityInfoCache request against m_nCommunityID. If the user's access is at least as 
		/// much access as he has for this community during instantiation, CommunityInfoCache will return a fully 
		/// populated CommunityInfoCacheEntry object.
		/// </summary>
		private CommunityInfoCacheEntry GetSecuredCommunityInfoCacheObj()
		{
			DalriliaObjectCacheEntry ptSecCacheObj = CommunityInfoCache.CACHE_INSTANCE.FindCommunitySecured(m_nCommunityID, m_ptInternalSession, m_dtLastModified);

			// A miss is logged only at debug level; callers receive null and either check it or
			// fail on their next call to the entry.
			if (null == ptSecCacheObj)
			{
				logger.Debug("CPTCommunityInfoCache.FindSecuredCommunity : Cache miss! could not find Community " + m_nCommunityID + ".");
			}

			return (CommunityInfoCacheEntry)ptSecCacheObj;
		}

		
		public virtual object[][] LookupPreferences(string[] astrPrefNames, int nPortletID, PT_PREF_TYPES prefType)
		{
			try
			{
				// Verify User ID if requesting a User-Specific preference
				int nUserID = (PT_PREF_TYPES.PT_PREFTYPE_CURRENT_USER == prefType) ? m_ptInternalSession.GetSessionInfo().GetCurrentUserID() : 0;

				// The user ID is computed outside the lock. Inside, the prefs cache is keyed by
				// that ID (0 for every type except current-user), the portlet, the value 512 and
				// this community, and only the requested names are picked from its array.
				lock (GetSynchronizeLock())
				{

					//One common prefs cache object stores all the common prefs for a community
					//Preferences at the page level are not cached
					PrefsCache.PrefsCacheObj cachedPrefObj = 
						PrefsCache.INSTANCE.FindPrefs(	nUserID,
						nPortletID,
						512,
						GetObjectID(),
						m_ptInternalSession);

					//lets get only the requested preferences
					return PrefsCache.GetSelectedPrefsFromArray(cachedPrefObj.arrPrefs, astrPrefNames );
				}

			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.LookupPreferences", "astrPrefNames", astrPrefNames, "nPortletID", nPortletID, "prefType", prefType);
				logger.Warn(xp, strError);
				throw XPException.GetInstance(strError, xp);
			}
		}

		/// <summary>
		/// Looks up a specified preference for the container (community or page). This method will support User-Specific, Instance-specific and common preferences. Returns null if no prefs found.
		/// </summary>
		public virtual object[][] LookupPreference(string strPrefName, int nPortletID, PT_PREF_TYPES prefType)
		{
			try
			{
				// Wraps the single name into an array and reuses LookupPreferences, so both
				// methods share the same cache keys and filtering.
				return LookupPreferences(PrefsCache.GetStringArrayFromObject(strPrefName), nPortletID, prefType);
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.LookupPreferences", "strPrefName", strPrefName, "nPortletID", nPortletID, "prefType", prefType);
				
				logger.Warn(xp, strError);
				
				throw XPException.GetInstance(strError, xp);
			}
		}

		//
		// PTSearchableObject interfaces
		//
		public virtual string GetPrimaryName()
		{

			try
			{
				lock (GetSynchronizeLock())
				{
					string name=null;
					CommunityInfoCacheEntry ptSecCacheObj=null;

					// Uses the insecure lookup like GetAccessLevel, so the primary name is
					// returned without the last-modified check; null is returned when no entry
					// exists.
					ptSecCacheObj = (CommunityInfoCacheEntry) CommunityInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nCommunityID, m_ptInternalSession);
					if (null!=ptSecCacheObj)
						name=ptSecCacheObj.GetPrimaryName();						

					return name;
				}
			}
			catch (Exception xp)
			{
				string strError = Global.DescribeFuncForError(xp, "PTCommunityInfo.GetName");
				logger.Warn(xp, strError);
				throw XPException.GetInstance(strError, xp);
			}
		}
	}
}
