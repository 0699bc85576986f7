/*
 * Caches one sitemap folder: its name, description, access list and localization flag, plus two
 * query results listing its links and subfolders. An entry is complete when built by Initialize
 * from the folder object and two SQL queries. It is partial when built by InitializeLite from
 * values already known, and the first GetLinks or GetSubFolders call on a partial entry runs the
 * full Initialize. While building its lists, the entry also fills other caches: page, card,
 * folder, user and community entries for link targets, and partial sitemap folder entries for each
 * subfolder. The row loops rely on each object's rows arriving together.
 */
using System;
using System.Text;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;
namespace com.dalrilia.server.impl.community
{
	public class SiteMapFolderInfoCacheEntry : DalriliaObjectCacheEntry
	{
        /// <summary>
        /// Special instance of the OpenLogger so that messages are traceable to their class
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(SiteMapFolderInfoCacheEntry));

		private string			m_strSiteMapFolderName;
		private string			m_strSiteMapFolderDesc;
		private IPTAccessList	m_ptACL;
		private	bool			m_bIsLocalized;
		private bool			m_bIsValid = false; //indicates whether the object is initialized or not
		private bool			m_bIsPartialInit = false; //for lazy initialization, we do Initialize the object using InitializeLite. In this case this variable is set to true. In this case, we dont have Query Result objects of inforeg and sitemapsubfolder. 
		private int			m_nSiteMapFolderID = -1;
		/// <summary>
		/// A single column of subfolder IDs, filled by CacheSubfolders.
		/// </summary>
		private	IPTQueryResult m_qrSubFolders;
		private	IPTQueryResult m_qrLinks;  // object[8][]

        public SiteMapFolderInfoCacheEntry()
		{
		}

		/// <summary>
		/// Opens the folder through the session's sitemap folder manager, copies its properties,
		/// then rebuilds both lists. Because the valid flag is set only after both lists are
		/// cached, an exception midway leaves the entry marked invalid.
		/// </summary>
		public virtual bool Initialize(int nSiteMapFolderID, InternalSession ptIS)
		{
			//setting m_bIsValid to false, as we dont want any other thread to use this object before its updated. Once the updation is done, it will be set to true. 
			if(m_bIsValid)
				m_bIsValid=false;

			//get the object Name and Description
			IPTSiteMapFolder temp = (IPTSiteMapFolder)ptIS.GetSession().GetSiteMapFolders().Open( nSiteMapFolderID, false );
			m_nSiteMapFolderID = nSiteMapFolderID;
			m_strSiteMapFolderName = temp.GetName();
			m_strSiteMapFolderDesc = temp.GetDescription();
			m_ptACL = temp.GetACL();
		    m_bIsLocalized = ((IPTLocalizable)temp).GetIsLocalized();


			//create the result objects.
			CacheLinks(nSiteMapFolderID, ptIS);
			CacheSubfolders(nSiteMapFolderID, ptIS);
			m_bIsPartialInit = false;

			//we are done with updation. set this object to valid
			m_bIsValid = true;


			return (true);
		}

		/// <summary>
		/// Sets no query results: the partial flag makes the first list access run Initialize,
		/// which fills them. The entry is marked valid at once.
		/// </summary>
		public virtual bool InitializeLite(int nSiteMapFolderID, string strName, string strDesc, IPTAccessList ptACL, bool bIsLocalized)
		{
			m_nSiteMapFolderID = nSiteMapFolderID;
			m_strSiteMapFolderName = strName;
			m_strSiteMapFolderDesc = strDesc;
			m_ptACL = ptACL;
		    m_bIsLocalized = bIsLocalized;
			m_bIsPartialInit = true;
			m_bIsValid = true;
			return (true);
		}
	
		public override int GetObjectID()
		{
			return (m_nSiteMapFolderID);
		}


        public override String GetName(InternalSession internalsession)
        {
		    // Passes class ID 515, the folder ID, the localized flag, the session and the cached
		    // name to the static localization helper.
		    return PTLocalizable.GetLocalizedNameFromCacheStatic(515, m_nSiteMapFolderID, m_bIsLocalized,
		                                                         internalsession, m_strSiteMapFolderName);
        }

        public override String GetDescription(InternalSession internalsession)
        {
		    return PTLocalizable.GetLocalizedDescriptionFromCacheStatic(515, m_nSiteMapFolderID, m_bIsLocalized,
		                                                                internalsession, m_strSiteMapFolderDesc);
        }

		public override IPTAccessList GetACL()
		{
			return m_ptACL;
		}

		///<summary>
		/// Returns the Subfolders of the sitemapfolder
		///</summary>
		public virtual IPTQueryResult GetSubFolders(InternalSession ptIS)

		{ 
			// Initialize clears the partial flag, so this rebuild runs once per lite entry unless
			// it throws.
			if(m_bIsPartialInit)
			{
				//someone has called the lite object - so we need to initilaize the actual object 
				Initialize(m_nSiteMapFolderID, ptIS);
			}
			return m_qrSubFolders;
		}

		///<summary>
		/// Returns the Links of the sitemapfolder
		///</summary>
		public virtual IPTQueryResult GetLinks(InternalSession ptIS)
		{
			if(m_bIsPartialInit)
			{
				//someone has called the lite object - so we need to initilaize the actual object 
				Initialize(m_nSiteMapFolderID, ptIS);
			}
			return m_qrLinks;
		}

		/// <summary>
		/// Binds the folder ID to all five query parameters and wraps the inverted rows in a
		/// PTQueryResult keyed by the IDs in nCols. It then makes two passes: one to count objects,
		/// one to build link rows and fill other caches.
		/// </summary>
		private void CacheLinks(int nThisSiteMapFolderID, InternalSession ptIS)
		{ 
			string strQuery = CommPkgSQL.GetQuery("SITEMAP_GET_SITE_MAP_LINKS");

            IOKDBCursor cursor = ptIS.CreateCursor(strQuery);

            //sitemapfolder
			cursor.SetInt(0, nThisSiteMapFolderID);
			//administration
			cursor.SetInt(1, nThisSiteMapFolderID);
			//knowledge directory
			cursor.SetInt(2, nThisSiteMapFolderID);
			//knowedlge directory
			cursor.SetInt(3, nThisSiteMapFolderID);
			//admin folders
			cursor.SetInt(4, nThisSiteMapFolderID);
			IOKDBResultSet rs = cursor.Open(-1);
			object[][] inResult = Global.InvertToPortalResultSet(rs);
            int[] nCols = new int[] {1,
                262144,
                16,
                32,
                1048576,
                2097152,
                4194304,
                524288,
				8,
				8388608,
				8192};
			PTQueryResult outResult = new PTQueryResult(nCols, inResult);
			int rows = outResult.RowCount();

			// The first pass counts runs of equal object IDs in column 1, and that count sizes
			// every output column. For example, IDs 5,5,7,5 give three runs.
			int iLastObjectId = -1;
			int iCurrentObjectId = 0;
			int iCommunityCount = 0;
			for(int i = 0; i < rows; i++)
			{
				iCurrentObjectId = outResult.ItemAsInt(i, 1);
				if(iCurrentObjectId != iLastObjectId)
				{
					iCommunityCount++;
				}
				iLastObjectId = iCurrentObjectId;
			}
			// Eight output columns, whose positions match the order of linkCols below.
			object[][] m_qrResults = new object[8][];
			for(int i = 0; i < 8; i++)
			{
				m_qrResults[i] = new object[iCommunityCount];
			}
			int iCounter = 0;
			int iLinkColumnCount = 0;
			XPArrayList iCommGroups = new XPArrayList();
			// The row counter advances inside the branches, not in the loop header.
			while(iLinkColumnCount < rows)
			{
				int iIndex = outResult.ItemAsInt(iLinkColumnCount, 1);
				string strDescription = outResult.ItemAsString(iLinkColumnCount, 32);;
				string strName = outResult.ItemAsString(iLinkColumnCount, 16);
				int iIsLocalized = outResult.ItemAsInt(iLinkColumnCount, 8);
				bool bIsLocalized = (iIsLocalized == 1);
				int  iSourceId = outResult.ItemAsInt(iLinkColumnCount, 2097152);
				string strTargetUrl = outResult.ItemAsString(iLinkColumnCount, 262144);
				string strImage = outResult.ItemAsString(iLinkColumnCount, 524288);
				int		nClassType = outResult.ItemAsInt(iLinkColumnCount, 1048576);
				int		nTargetID = outResult.ItemAsInt(iLinkColumnCount, 4194304);

				//$ access list
				if(nClassType != 517)
				{
					PTAccessList ptACL = new PTAccessList();
					int iCurrentObjId = iIndex;
					while (iLinkColumnCount < rows && iCurrentObjId == iIndex)
					{
						int iGroupTrusteeId = outResult.ItemAsInt(iLinkColumnCount, 8388608);
						int iAccessType = outResult.ItemAsInt(iLinkColumnCount, 8192);
						int iGroupTrusteeType;
						// A negative trustee ID means trustee type 1 and is stored as its absolute
						// value, so -42 becomes type 1, ID 42. Zero or positive IDs are type 2.
						if(iGroupTrusteeId < 0)
						{
							iGroupTrusteeType = 1;
							iGroupTrusteeId = -iGroupTrusteeId;
						}
						else
						{
							iGroupTrusteeType = 2;
						}

						ptACL.Add(iGroupTrusteeType, iGroupTrusteeId, iAccessType, "", -1, false);
						
						iLinkColumnCount++;
						if(iLinkColumnCount < rows)
						{
							iCurrentObjId = outResult.ItemAsInt(iLinkColumnCount, 1);
						}
					}
					// The class type picks which cache receives an entry for the source object,
					// carrying the ACL and text read above. Any other class type is reported
					// through ThrowException.
					switch (nClassType)
					{
						case 514:
						// Each distinct class 514 target ID is collected for the community query
						// after the loop. The page entry is inserted only when the page cache has
						// none for this source ID.
						if(!iCommGroups.Contains(nTargetID))
						{
							iCommGroups.Add(nTargetID);
						}
						PageInfoCacheEntry pageObj = (PageInfoCacheEntry)PageInfoCache.CACHE_INSTANCE.FindObjectInsecure(iSourceId);
						if(null == pageObj)
						{
							//cache page lite objects
							//after this call through getCommunity will pickup the info.
							pageObj = new PageInfoCacheEntry();
							pageObj.InitializeLite(iSourceId, strName, strDescription, ptACL);
							PageInfoCache.CACHE_INSTANCE.InsertObject(pageObj);
						}
						break;
						// Card, folder and user entries are created and inserted on every pass,
						// without first checking their caches.
						case 18:
								PTCardCacheEntry cardObj;
								cardObj = new PTCardCacheEntry();
								cardObj.Initialize(iSourceId, ptACL, strName, strDescription);
								PTCardCache.CACHE_INSTANCE.InsertObject(cardObj);
							break;
						case 17:
							PTFolderCacheEntry folderObj;
							folderObj = new PTFolderCacheEntry();
							folderObj.Initialize(iSourceId, ptACL, strName, strDescription, bIsLocalized);
							PTFolderCache.CACHE_INSTANCE.InsertObject(folderObj);
							break;
						case 1:
							ObjectManagedObjectCacheEntry userObj = new ObjectManagedObjectCacheEntry();
							userObj.Initialize(iSourceId, 1, ptACL, strName, strDescription, bIsLocalized);
							ObjectManagedObjectCache.USER_CACHE.InsertObject(userObj);
							break;
						default:
							ThrowException("SiteMapFolderInfoCacheEntry.CacheLinks: Invalid link class id", unchecked((int)0x80004005));
							break;
					}

					// reset so we can use these strings again.
					strName = "";
					strDescription = "";
				}
				else
				{
					iLinkColumnCount++;
				}

				// One output row is written per object at iCounter. When rows are grouped, the
				// last index used is the run count minus one.
				m_qrResults[0][iCounter] = iIndex;
				m_qrResults[1][iCounter] = strTargetUrl;
				m_qrResults[2][iCounter] = strName;
				m_qrResults[3][iCounter] = strDescription;
				m_qrResults[4][iCounter] = strImage;
				m_qrResults[5][iCounter] = nClassType;
				m_qrResults[6][iCounter] = iSourceId;
				m_qrResults[7][iCounter] = nTargetID;
				iCounter++;
			}
			int[] linkCols = new int[] {1,
                262144,
                16,
                32,
				524288,
				1048576,
				2097152,
				4194304};
			m_qrLinks = new PTQueryResult(linkCols, m_qrResults);
			// This block runs only when class 514 links were found. Their target IDs are joined
			// with commas, so 3 and 9 give "3,9", and the list is formatted into the community
			// query.
			if(0 < iCommGroups.GetSize())
			{
				//we need to determine the isprivate state of these communities
				XPStringBuilder groupIDs = new XPStringBuilder(iCommGroups.GetSize() * 5);
				for(int i = 0; i < iCommGroups.GetSize(); i++)
				{
					if(0 != i)
					{
						groupIDs.Append(",");
					}
					groupIDs.Append(XPConvert.ToInteger(iCommGroups.GetElement(i)));
				}

				IOKDBCursor commCursor = ptIS.CreateCursor(XPFormat.Format(CommPkgSQL.GetQuery("SITEMAP_GET_COMMUNITIES_WITH_ACLS"), groupIDs.ToString()));
				IOKDBResultSet comResult = commCursor.Open(-1);
				int commRows = comResult.GetNumRows();
				int commCounter = 0;
				while(commCounter < commRows)
				{
					// Community rows are also grouped by ObjectID. For a community missing from
					// CommunityInfoCache, the inner loop reads all its rows into one ACL before a
					// lite entry is created.
					int commSourceId = comResult.GetRow(commCounter).GetInt("ObjectID");
					//we need to look up the community cache and if it is not there add it
					CommunityInfoCacheEntry commObj = (CommunityInfoCacheEntry)CommunityInfoCache.CACHE_INSTANCE.FindObjectInsecure(commSourceId);
					if(null == commObj)
					{
                        string strName = comResult.GetRow(commCounter).GetString("Name");
						string strDescription = comResult.GetRow(commCounter).GetString("Description");
						PTAccessList ptACL = new PTAccessList();
						int iCurrentCommId = commSourceId;
						while (commCounter < commRows && iCurrentCommId == commSourceId)
						{
							int iGroupTrusteeId = comResult.GetRow(commCounter).GetInt("GroupID");

							int iGroupTrusteeType;
							int iAccessType = comResult.GetRow(commCounter).GetInt("AccessLevel");
							if(iGroupTrusteeId < 0)
							{
								iGroupTrusteeType = 1;
								iGroupTrusteeId = -iGroupTrusteeId;
							}
							else
							{
								iGroupTrusteeType = 2;
							}
							ptACL.Add(iGroupTrusteeType, iGroupTrusteeId, iAccessType, "", -1, false);
							commCounter++;
							if(commCounter < commRows)
							{
								iCurrentCommId = comResult.GetRow(commCounter).GetInt("ObjectID");
							}
						}
						commObj = new CommunityInfoCacheEntry();
						commObj.InitializeLite(commSourceId, strName, strDescription, ptACL);
						//commadded to caches inside the initialoznelite
					}
					else
					{
						// An already cached community is passed over one row at a time. Each later
						// row of that community finds the entry again and is skipped the same way.
						commCounter++;
					}
				}
			}
		}
		
		///<summary>
		/// Caches the Subfolders of the sitemapfolder
		///</summary>
		private void CacheSubfolders(int nThisSiteMapFolderID, InternalSession ptIS)
        { 
            //get the sitemapsubfolders of this sitemapfolder into query result
            string strQuery = CommPkgSQL.GetQuery("SITEMAP_GET_SUBFOLDERS");

            // The folder ID is the only parameter, and rows are read through the six column IDs in
            // nCols.
            IOKDBCursor cursor = ptIS.CreateCursor(strQuery);
			cursor.SetInt(0, nThisSiteMapFolderID);
			IOKDBResultSet rs = cursor.Open(-1);
			object[][] inResult = Global.InvertToPortalResultSet(rs);
			int[] nCols = new int[]{1,
                16,
                32, 8,
                8388608,
                8192};
			PTQueryResult outResult = new PTQueryResult(nCols, inResult);
			int rows = outResult.RowCount();

			// Runs the same run counting as CacheLinks, and the count sizes the single output
			// column.
			int iLastObjectId = -1;
			int iCurrentObjectId = 0;
			int iCommunityCount = 0;
			for(int i = 0; i < rows; i++)
			{
				iCurrentObjectId = outResult.ItemAsInt(i, 1);
				if(iCurrentObjectId != iLastObjectId)
				{
					iCommunityCount++;
				}
				iLastObjectId = iCurrentObjectId;
			}
			object[][] results = new object[1][];
			for(int i = 0; i < 1; i++)
			{
				results[i] = new object[iCommunityCount];
			}
			SiteMapFolderInfoCacheEntry subsitemapfolderObj;
			int counter = 0;
			int subFolderCount = 0;
			while(subFolderCount < rows)
			{
				int iSubFolderId = outResult.ItemAsInt(subFolderCount, 1);
				string strName = outResult.ItemAsString(subFolderCount, 16);
				string strDesc	= outResult.ItemAsString(subFolderCount, 32);
				int iIsLocalized = outResult.ItemAsInt(subFolderCount, 8);
				bool bIsLocalized = (iIsLocalized == 1);
				PTAccessList ptACL = new PTAccessList();
				int iCurrentSubFolderId = iSubFolderId;
				// Gathers the ACL from every consecutive row of this subfolder, using the same
				// sign rule for trustee type.
				while (subFolderCount < rows && iCurrentSubFolderId == iSubFolderId)
				{
					int iGroupTrusteeId = outResult.ItemAsInt(subFolderCount, 8388608);
					int iGroupTrusteeType;
					int iAccessType = outResult.ItemAsInt(subFolderCount, 8192);
					if(iGroupTrusteeId < 0)
					{
						iGroupTrusteeType = 1;
						iGroupTrusteeId = -iGroupTrusteeId;
					}
					else
					{
						iGroupTrusteeType = 2;
					}

					ptACL.Add(iGroupTrusteeType, iGroupTrusteeId, iAccessType, "", -1, false);
					subFolderCount++;
					if(subFolderCount < rows)
					{
						iCurrentSubFolderId = outResult.ItemAsInt(subFolderCount, 1);
					}
				}
				// Each subfolder gets a new lite entry in the shared cache, so its own lists are
				// built only when GetLinks or GetSubFolders is first called on it.
				subsitemapfolderObj = new SiteMapFolderInfoCacheEntry();
				subsitemapfolderObj.InitializeLite(iSubFolderId, strName, strDesc, ptACL, bIsLocalized);
				SiteMapFolderInfoCache.CACHE_INSTANCE.InsertObject(subsitemapfolderObj);
				//cacheing this object - so that we dont have to open it again

				// reset so we can use these strings again.
				strName = "";
				strDesc = "";

				results[0][counter] = iSubFolderId;
				counter++; 
			}
			int[] cols = new int[]{1};
			// The result holds only subfolder IDs, in query order.
			m_qrSubFolders = new PTQueryResult(cols, results);
			//caching happend during the while loop
		}

        /// <summary>
        /// Returns the stored name as read, unlike GetName, which goes through the localization
        /// helper.
        /// </summary>
        public override String GetPrimaryName()
        {
            return m_strSiteMapFolderName;
        }
    }
}
