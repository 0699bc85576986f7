#define Debug
#define Trace

using System;
using XPArrayList = com.dalrilia.openfoundation.util.XPArrayList;
using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;
using XPStringTokenizer = com.dalrilia.openfoundation.util.XPStringTokenizer;
using XPHashtable = com.dalrilia.openfoundation.util.XPHashtable;
using XPCRC = com.dalrilia.openfoundation.util.XPCRC;
using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
using OpenLogService = com.dalrilia.openlog.OpenLogService;
using OpenLogger = com.dalrilia.openlog.OpenLogger;
using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
using InternalSession = com.dalrilia.server.impl.core.InternalSession;
using DalriliaObjectCache = com.dalrilia.server.impl.core.DalriliaObjectCache;
using DalriliaObjectCacheEntry = com.dalrilia.server.impl.core.DalriliaObjectCacheEntry;
using Global = com.dalrilia.server.impl.core.Global;
using PTLocalizable = com.dalrilia.server.impl.core.PTLocalizable;
using PTAccessList = com.dalrilia.server.impl.core.PTAccessList;
using PTCardCacheEntry = com.dalrilia.server.impl.directory.PTCardCacheEntry;

namespace com.dalrilia.server.impl.search
{


	/// <summary>
	/// PTSnapshotQueryCacheEntry
	/// An object cache entry for a saved search and the results of its query.
	/// </summary>
	public class PTSnapshotQueryCacheEntry : DalriliaObjectCacheEntry
	{
		/// <summary>
		/// We are going to request three times as many items from the Index
		/// just in case some of them turn out to be invalid</summary>
		public const int REQUEST_ITEMS_INFLATION_FACTOR = 3;

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof (PTSnapshotQueryCacheEntry));

		public int m_iSavedSearchID = -1;

		private string m_sPrimaryName;

		private string m_sPrimaryDesc;

		private bool m_bIsLocalized;

		private IPTAccessList m_ACL;

		public bool m_bAllowsSubscription;

		public int[] m_iaUsers;

		/// <summary>
		/// the number of results the user requested
		/// </summary>
		public int m_iResultLimit;

		/// <summary>
		/// the search results
		/// </summary>
		public IPTSearchResponse m_SearchResponse;

		/// <summary>
		/// the last modify time for the saved search
		/// </summary>
		public XPDateTime m_dtLastModified;

		/// <summary>
		/// the ProperyID to sort by
		/// </summary>
		public int m_iOrderByPropID = -1;

		private static readonly XPHashtable m_badPTObjects = new XPHashtable();


		/// <summary>
		/// Initialize does a rather large amount of work.  This is because all
		/// objects once they are set to be placed in the object cache need
		/// to be ready for _shared_ access we can't be defering this work
		/// until later or else we will have thread safety issues.
		/// It opens the saved search, runs its query and stores the results
		/// together with the subscription information.
		/// </summary>
		/// <kw>XLT_EXCLUDE</kw>
		public virtual bool Initialize(int iSavedSearchID, InternalSession internalsession)
		{
			// Already Initialized
			if (!(-1 == m_iSavedSearchID))
			{
				throw ThrowException("Error initializing cache entry: entry already initialized", -2147418113);
			}

			IPTSession sessionObj = internalsession.ImpersonateUser(1); //impersonate admin to avoid performance issue
			IPTSavedSearch queryObj = (IPTSavedSearch) sessionObj.GetSavedSearches().Open(iSavedSearchID, false);

			// create IPTSearchRequest object and set the number of results to return.
			IPTSearchRequest searchRequest = queryObj.GetSearchRequest();
			int results = searchRequest.GetSettingsAsInt(11);
			// I want to get req_items * 3 results back from the index, but each result isn't
			// guaranteed to return a valid object for multiple reasons.  In the PTPORTAL
			// case, the user may not have read rights to that object, and, in the
			// PTCOLLAB/PTCONTENT cases, the results are grouped by application, so
			// they aren't 1:1.
			// The main loop in GetSecuredResponse removes the invalid objects and creates
			// a new response object that contains only the authorized results,
			// up to a maximum of req_items.
			searchRequest.SetSettings(11, results * REQUEST_ITEMS_INFLATION_FACTOR);

			m_iOrderByPropID = searchRequest.GetSettingsAsInt(35);
			//In the user interface there is special indication if the search should be
			//random- the way this is done is by sending a negative number for the property to sort by
			if (m_iOrderByPropID < 0)
			{
				m_iOrderByPropID *= -1;
			}

			IPTSearchQuery searchQuery = queryObj.GetSearchQuery();
			IPTSearchResponse searchResponse = searchRequest.Search(searchQuery);
			bool bAllowsSubscription = queryObj.GetSubscriptionEnabled();
			int[] iaUsers = null;
			if (bAllowsSubscription)
			{
				iaUsers = queryObj.RetrieveSubscribedUsers();
			}

			m_iSavedSearchID = iSavedSearchID;
			m_ACL = ((IPTServerContext) queryObj).GetACL();
			IPTLocalizable primaryLocalizable = (IPTLocalizable) queryObj;
			m_sPrimaryName = primaryLocalizable.GetName();
			m_sPrimaryDesc = primaryLocalizable.GetDescription();
			m_bIsLocalized = primaryLocalizable.GetIsLocalized();

			m_bAllowsSubscription = bAllowsSubscription;
			m_iaUsers = iaUsers;
			m_iResultLimit = results;
			m_SearchResponse = searchResponse;
			m_dtLastModified = ((IPTObject) queryObj).GetLastModified();
			return true;
		}


		public override int GetObjectID()
		{
			return m_iSavedSearchID;
		}

		public override string GetName(InternalSession internalsession)
		{
			return PTLocalizable.GetLocalizedNameFromCacheStatic(33, m_iSavedSearchID, m_bIsLocalized, (InternalSession) internalsession, m_sPrimaryName);
		}

		public override string GetDescription(InternalSession internalsession)
		{
			return PTLocalizable.GetLocalizedDescriptionFromCacheStatic(33, m_iSavedSearchID, m_bIsLocalized, (InternalSession) internalsession, m_sPrimaryDesc);
		}

		public override IPTAccessList GetACL()
		{
			return m_ACL;
		}

		/// <summary>
		/// basically builds a new response from m_SearchReponse, but then filters out results
		/// that the user doesn't have access to.
		/// </summary>
		/// <param name="internalsession">the current session</param>
		public virtual IPTSearchResponse GetSecuredResponse(InternalSession internalsession)
		{
			int nBefore = m_SearchResponse.GetResultsReturned();
			XPArrayList validResults = new XPArrayList(nBefore);
			int nAfter = 0;
			if ((m_iOrderByPropID > 0) && (!internalsession.GetSessionInfo().CheckPropertySearchRight(m_iOrderByPropID)))
			{
				logger.Warn("User does not have access to Sort By Property (id " + m_iOrderByPropID + ").");
				return new PTSnapshotQueryWrapper(m_SearchResponse, validResults);
			}

			for (int i = 0; i < nBefore; i++)
			{
				DalriliaObjectCacheEntry pObject = null;

				String app = m_SearchResponse.GetResultApp(i);

				if (!app.Equals("PTPORTAL"))
				{
					// If it is PTCONTENT/PTCOLLAB/PTCONTENTTEMPLATE use the properties returned
					// to see if we have the object cached, and if the user has access, or we
					// can just delete it.
					String cardDescriptor = m_SearchResponse.GetFieldsAsString(i, 5);
					int key = XPCRC.GenerateCRC32(cardDescriptor);
					int iFugueType = 0;
					bool bIsCollab = app.Equals("PTCOLLAB");
					if (bIsCollab)
					{
						iFugueType = 5000;
					}
					else if (app.Equals("PTCONTENT"))
					{
						iFugueType = 6000;
					}
					else if (app.Equals("PTCONTENTTEMPLATE"))
					{
						iFugueType = 7000;
					}
					else
					{
						throw ThrowException("Error initializing cache entry: invalid application type: " + app, -2147418113);
					}

					DalriliaObjectCache cache = Global.GetCache(iFugueType);
					pObject = cache.FindObjectInsecure(key);

					if (null == pObject)
					{
						string sCardTitle = m_SearchResponse.GetFieldsAsString(i, 1);
						string sURL = m_SearchResponse.GetFieldsAsString(i, 2);
						IPTAccessList aclObject = BuildACLFromVString(m_SearchResponse.GetResultACL(i), bIsCollab);

						// Create cache entry
						ExternalInfoCacheEntry pEntry;
						if (bIsCollab)
						{
							pEntry = new CollabInfoCacheEntry(iFugueType, key, sCardTitle, sURL, aclObject);
						}
						else
						{
							pEntry = new ExternalInfoCacheEntry(iFugueType, key, sCardTitle, sURL, aclObject);
						}
						cache.InsertObject(pEntry);
						pObject = pEntry;
					}

					if (!pObject.CheckACL(internalsession.GetSession()))
					{
						pObject = null;
					}
				}
				else
				{
					// If it is a PTPORTAL object, use the fields (included in the results)
					// to find the object and check security as well.
					int objectid = m_SearchResponse.GetFieldsAsInt(i, 51);
					int iFugueType = m_SearchResponse.GetFieldsAsInt(i, 56);

					if (!m_badPTObjects.ContainsKey(iFugueType + "." + objectid))
					{
						try
						{
							pObject = Global.GetCache(iFugueType).FindOrCreateObjectCheckSecurity(objectid, internalsession);
						}
							// Non-Existant Objects are removed by this
						catch (Exception pException)
						{
							// Leave this object out of this user's response only.
							pObject = null;
						}
					}

					if (18 == iFugueType)
					{
						if (!(null == pObject))
						{
							if (!((PTCardCacheEntry) pObject).CheckFolderAndCardACL(internalsession))
							{
								pObject = null;
							}
						}
					}
				}

				// Insert object to valid collection both objects in the array as well as the 
				// index where it's result # appears in the old search response to help maintain
				// mapping from old searchresponse to new one.
				if (pObject != null && m_iResultLimit > nAfter)
				{
					validResults.Insert(nAfter, i);
					nAfter++;
				}
			}

			IPTSearchResponse secResponse = new PTSnapshotQueryWrapper(m_SearchResponse, validResults);
			return secResponse;
		}

		internal virtual IPTAccessList BuildACLFromVString(string strACL, bool _bIsCollab)
		{
			strACL = Global.Replace(strACL, 'u', '-');
			PTAccessList aclobject = new PTAccessList();
			aclobject.ClearCompletely();

			XPStringTokenizer st = new XPStringTokenizer(strACL, " ");
			while (st.HasMoreElements())
			{
				int subjectID = XPConvert.ToInteger(st.GetNextToken());
				int ruleType;
				if (subjectID < 0 && !_bIsCollab)
				{
					ruleType = 1; // 'u' = Deny
					subjectID = -subjectID;
				}
				else
				{
					ruleType = 2; // '-' = Allow
				}
				if (0 == subjectID)
				{
					continue;
				}
				aclobject.Add(ruleType, subjectID, 1, "", -1, false);
			}
			return aclobject;
		}

		public override string GetPrimaryName()
		{
			return m_sPrimaryName;
		}
	}
}
