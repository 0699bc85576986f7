/*
 * Gives read access to one site map folder's name, description, access level, links and
 * subfolders, all read through the shared SiteMapFolderInfoCache and keyed by the folder ID fixed
 * at construction. Every public method takes the lock from GetSynchronizeLock. Failures are logged
 * as warnings and rethrown wrapped in XPException. QueryLinks and QuerySubfolders fetch the folder
 * with a security check, pass each row through AddLinkCheckACL to drop entries the session may not
 * see, then turn the surviving row arrays into column arrays for a new PTQueryResult.
 * GetDescription and GetAccessLevel use the unchecked lookup and fall back to "" or 0.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;

namespace com.dalrilia.server.impl.community
{
    /// <summary>
    /// Site Manager Object
    /// </summary>
	public class PTSiteMapFolderInfo : PTBase, IPTSiteMapFolderInfo
	{
		/// <summary>
		/// Error code passed to ThrowException when the folder cannot be fetched or a link row
		/// carries an unrecognised class ID.
		/// </summary>
		private const int E_FAIL = -2147467259;

		/// <summary>
		/// Key for every cache lookup in this class; the object holds no folder data itself, so
		/// each call reads the cache again and sees any eviction made by PTSiteMapFolderManager.
		/// </summary>
		private int m_nSiteMapFolderID;
        /// <summary>
        /// Passed to every cache lookup and entry getter, so security-checked lookups and returned
        /// values depend on this session.
        /// </summary>
        private InternalSession m_InternalSession;
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(com.dalrilia.server.impl.community.PTSiteMapFolderInfo));

        public PTSiteMapFolderInfo(int nSiteMapFolderID, InternalSession ptIS)
		{
			// Rejected up front because every method dereferences the session without a null
			// check.
			XPAssert.AssertArgumentNotNull("PTSiteMapFolder constructor: null InternalSession", ptIS);
			m_nSiteMapFolderID = nSiteMapFolderID;
			m_InternalSession = ptIS;
		}

        /// <summary>
        /// Get description
        /// </summary>
        /// <returns>Description</returns>
		public virtual string GetDescription()
		{
            try
            {
                // The same lock object guards every public method, so calls on one instance run
                // one at a time.
                lock (GetSynchronizeLock())
                {
                    // The unchecked lookup means a missing folder gives an empty string instead of
                    // an error, unlike QueryLinks, which throws.
                    DalriliaObjectCacheEntry qr = SiteMapFolderInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nSiteMapFolderID, m_InternalSession);
                    return (null == qr) ? "" : qr.GetDescription(m_InternalSession);
                }
            }
            catch (System.Exception exp)
            {
                // Builds a message from the exception and method name, logs it as a warning and
                // rethrows it wrapped; every public method in this class ends this way.
                string msg = Global.DescribeFuncForError(exp, "PTSiteMapFolderInfo.GetDescription");
                logger.Warn(exp, msg);
                throw XPException.GetInstance(msg, exp);
            }
		}
       
       
        /// <summary>
        /// Get access level
        /// </summary>
        /// <returns>AccessLevel</returns>
        public virtual int GetAccessLevel()
		{
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Unchecked lookup as in GetDescription: a missing folder yields 0, otherwise
                    // the entry computes the level against the session returned by GetSession.
                    DalriliaObjectCacheEntry qrac = SiteMapFolderInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nSiteMapFolderID, m_InternalSession);

                    return (null == qrac) ? 0 : qrac.GetAccessLevel(m_InternalSession.GetSession());
                }
            }
            catch (System.Exception exp)
            {
                string msg = Global.DescribeFuncForError(exp, "PTSiteMapFolderInfo.GetAccessLevel");
                logger.Warn(exp, msg);
                throw XPException.GetInstance(msg, exp);
            }
        }
       
        /// <summary>
        /// Query links
        /// </summary>
        /// <returns>QueryResult</returns>
        public virtual IPTQueryResult QueryLinks()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // The security-checked fetch throws when the folder is missing or hidden, so
                    // the caller gets an error rather than an empty link list.
                    SiteMapFolderInfoCacheEntry cacheEntry = GetSecuredGetSiteMapFolderInfoCacheObj();
                    //secure the SiteMap
                    //get the sitemap links
                    IPTQueryResult qrLinks = cacheEntry.GetLinks(m_InternalSession);
                    int numLinks = qrLinks.RowCount();

                    XPArrayList arrLinks = new XPArrayList();

                    //add all the links into XPArrayList;
                    for (int i = 0; i < numLinks; i++)
                    {
                        // Column ids 1048576 and 2097152 are read as class and object ID; the same
                        // ids label result columns 5 and 6 below, so callers read them back under
                        // the ids they came from.
                        int nLinkClassID = qrLinks.ItemAsInt(i, 1048576);
                        int nLinkObjectID = qrLinks.ItemAsInt(i, 2097152);
                        // Hidden rows are dropped here, so arrLinks can be shorter than numLinks:
                        // five rows with two hidden give a result of three rows.
                        this.AddLinkCheckACL(nLinkClassID, nLinkObjectID, qrLinks, arrLinks, i);
                    }

                    
                    //data type will be: 
                    //Object Folder=[object, string, string, string, string, int, int, object]
                    //Object Doucment=[object, string, string, string, string, int, int, object]
                    //Object SiteMapFolder=[object, string, string, null, null, null, int, null]
                    //Object Page=[object, string, string, string, string, null, int, int]

                    object[][] data = new object[8][];
                    // The result is column-major, one array per output column sized to the visible
                    // link count; with no visible links each of the eight columns is empty and the
                    // result has zero rows.
                    for (int i = 0; i < 8;i++)
                    {
                        data[i] = new object[arrLinks.GetSize()];
                    }

                    //Transpose the 'array' into a 2d array of data.
                    for (int j = 0; j < arrLinks.GetSize(); j++)
                    {
                        // A subfolder row has only 3 entries [folderID, name, description]; it fills
                        // the name, description and object ID columns and leaves the rest null.
                        object[] linkin = (object[])arrLinks.GetElement(j);
                        if (linkin.Length == 3)
                        {
                            data[2][j] = linkin[1];
                            data[3][j] = linkin[2];
                            // The folder ID goes into the object ID column, so both row shapes
                            // expose their target ID under the same column id.
                            data[6][j] = linkin[0];
                            continue;
                        }
                        // The eight-element layout built by AddLinkCheckACL maps one-to-one onto
                        // columns 0 to 7.
                        data[0][j] = linkin[0];
                        data[1][j] = linkin[1];
                        data[2][j] = linkin[2];
                        data[3][j] = linkin[3];
                        data[4][j] = linkin[4];
                        data[5][j] = linkin[5];
                        data[6][j] = linkin[6];
                        data[7][j] = linkin[7];
                    }
                    // colids[k] labels data[k], so this order must stay in step with the
                    // transposition above.
                    int[] colids = new int[8];
                    colids[0] = 1;
                    colids[1] = 262144;
                    colids[2] = 16;
                    colids[3] = 32;
                    colids[4] = 524288;
                    colids[5] = 1048576;
                    colids[6] = 2097152;
                    colids[7] = 4194304;
                    IPTQueryResult qr = new PTQueryResult(colids, data);
                    return qr;
                   
                }
            }
            catch (System.Exception exp)
            {
                string msg = Global.DescribeFuncForError(exp, "PTSiteMapFolderInfo.QueryLinks");
                logger.Warn(exp, msg);
                throw XPException.GetInstance(msg, exp);
            }
    	}

        /// <summary>
        /// Get object Id
        /// </summary>
        /// <returns>Object Id</returns>
        public virtual int GetObjectID()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Returns the constructor value without touching the cache, so it still
                    // answers after the folder has been deleted.
                    return m_nSiteMapFolderID;
                }
            }
            catch (System.Exception exp)
            {
                string msg = Global.DescribeFuncForError(exp, "PTSiteMapFolderInfo.GetObjectID");
                logger.Warn(exp, msg);
                throw XPException.GetInstance(msg, exp);
            }
        }
        
        /// <summary>
        /// Query subfolders
        /// </summary>
        /// <returns>QueryResult</returns>
        public virtual IPTQueryResult QuerySubfolders()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Same security-checked fetch as QueryLinks: a missing or hidden folder
                    // throws.
                    SiteMapFolderInfoCacheEntry cacheEntry = GetSecuredGetSiteMapFolderInfoCacheObj();
                    //secure the SiteMap
                    //get the subfolders
                    IPTQueryResult qrFolders = cacheEntry.GetSubFolders(m_InternalSession);
                    int numLinks = qrFolders.RowCount();

                    XPArrayList arrLinks = new XPArrayList();
                    //add all the links into XPArrayList;
                    for (int i = 0; i < numLinks; i++)
                    {
                        // Column 1 holds the subfolder ID. Every row is passed with the
                        // site-map-folder class ID, so AddLinkCheckACL always builds the
                        // three-element [id, name, description] row that the transposition below
                        // reads.
                        int nLinkFolderID = qrFolders.ItemAsInt(i, 1);
                        this.AddLinkCheckACL((int)Enums.SiteMapLinkTypeAcl.PT_SITEMAPFOLDER_CLASSID, nLinkFolderID, qrFolders, arrLinks, i);
                    }

                   
                    //data type will be: 
                    //[folderid, foldername, folderdesc]

                    object[][] data = new object[3][];
                    for (int i = 0; i < 3; i++)
                    {
                        data[i] = new object[arrLinks.GetSize()];
                    }

                    //Transpose the 'array' into a 2d array of data.
                    for (int j = 0; j < arrLinks.GetSize(); j++)
                    {
                        object[] linkin = (object[])arrLinks.GetElement(j);
                        data[0][j] = linkin[0];
                        data[1][j] = linkin[1];
                        data[2][j] = linkin[2];

                    }
                    // Ids 16 and 32 match NAME and DESCRIPTION in the folder schema of
                    // PTSiteMapFolderManager, and id 1 is the column the folder IDs were read
                    // from.
                    int[] colids = new int[3];
                    colids[0] = 1;
                    colids[1] = 16;
                    colids[2] = 32;

                    IPTQueryResult qr = new PTQueryResult(colids, data);
                    return qr;
                }
            }
            catch (System.Exception exp)
            {
                string msg = Global.DescribeFuncForError(exp, "PTSiteMapFolderInfo.QuerySubfolders");
                logger.Warn(exp, msg);
                throw XPException.GetInstance(msg, exp);
            }
    	}

        /// <summary>
        /// Get name
        /// </summary>
        /// <returns>Site Map Name</returns>
        public virtual string GetName()
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    string strName = null;
                    SiteMapFolderInfoCacheEntry objInner = null;
                    //firstly, check the case:When the folder is deleted.
                    objInner = (SiteMapFolderInfoCacheEntry)SiteMapFolderInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(this.m_nSiteMapFolderID, this.m_InternalSession);
                    if (null != objInner)
                    {
                        // Runs only for an existing folder; the security-checked fetch throws if
                        // the session may not see it.
                        SiteMapFolderInfoCacheEntry smf = GetSecuredGetSiteMapFolderInfoCacheObj();
                        strName = smf.GetName(m_InternalSession);
                    }
                    return strName;
                }
            }
            catch (System.Exception exp)
            {
                string msg = Global.DescribeFuncForError(exp, "PTSiteMapFolderInfo.GetName");
                logger.Warn(exp, msg);
                throw XPException.GetInstance(msg, exp);
            }
        }

        /// <summary>
        /// Get secured SiteMapFolder info cache object
        /// </summary>
        /// <returns>SiteMapFolderInfoCacheEntry</returns>
        private SiteMapFolderInfoCacheEntry GetSecuredGetSiteMapFolderInfoCacheObj()
        {
            // Returns null both when the folder is absent and when the session may not see it, so
            // both cases raise the same error and callers cannot tell which one happened.
            DalriliaObjectCacheEntry cacheEntry = SiteMapFolderInfoCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurity(m_nSiteMapFolderID, m_InternalSession);

            if (null == cacheEntry)
            {
                logger.Debug("PTSiteMapFolderInfoCache.FindOrCreateObjectCheckSecurity: Cache miss! could not find SiteMapFolder " + m_nSiteMapFolderID + ".");
                ThrowException("PTSiteMapFolderInfoCache.FindOrCreateObjectCheckSecurity: Cache miss! could not find SiteMapFolder " + m_nSiteMapFolderID + ".", E_FAIL);
            }

            return (SiteMapFolderInfoCacheEntry)cacheEntry;
        }

        /// <summary>
        /// Add link after check ACL
        /// </summary>
        /// <param name="nLinkClassID">link class id</param>
        /// <param name="nLinkObjectID">link object id</param>
        /// <param name="qrLinks">query result being check</param>
        /// <param name="arrLinks">an array of valid links</param>
        /// <param name="nCurrentRow">current row id in the query result</param>
        private void AddLinkCheckACL(int nLinkClassID, int nLinkObjectID, IPTQueryResult qrLinks, XPArrayList arrLinks, int nCurrentRow)
        {
            bool bDisplayLink = false;
            DalriliaObjectCacheEntry cache = null;
            // Each class ID selects the cache for that kind of object; a null from its
            // security-checked lookup marks the link hidden, and the row is skipped without an
            // error.
            switch (nLinkClassID)
            {
                case (int)Enums.SiteMapLinkTypeAcl.PT_SITEMAPFOLDER_CLASSID:
                    cache = SiteMapFolderInfoCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurity(nLinkObjectID, m_InternalSession);
                    bDisplayLink = (null != cache);
                    break;
                // A page link is shown only if both the page and its parent community pass their
                // security checks.
                case (int)Enums.SiteMapLinkTypeAcl.PT_COMMUNITYPAGE_CLASSID:
                    cache = PageInfoCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurity(nLinkObjectID, m_InternalSession);
                    
                    bDisplayLink = (null != cache);
                    if (bDisplayLink)//check the ACL of the page
                    {
                        // The community ID comes from the current row's parent community column.
                        int communityID = qrLinks.ItemAsInt(nCurrentRow, (int)Enums.SiteMapLinkColumns.PT_SITEMAPSCOL_PARENTCOMMUNITYID);
                        DalriliaObjectCacheEntry community = CommunityInfoCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurity(communityID, m_InternalSession);
                        bDisplayLink = (null != community);
                    }
                    break;
                case (int)Enums.SiteMapLinkTypeAcl.PT_FOLDER_CLASSID:
                    cache = PTFolderCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurity(nLinkObjectID, m_InternalSession);
                    bDisplayLink = (null != cache);
                    break;
                case (int)Enums.SiteMapLinkTypeAcl.PT_DOCUMENT_CLASSID:
                    cache = PTCardCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurity(nLinkObjectID, m_InternalSession);
                    bDisplayLink = (null != cache);
                    break;
                case (int)Enums.SiteMapLinkTypeAcl.PT_USER_CLASSID:
                    cache = com.dalrilia.server.impl.admin.ObjectManagedObjectCache.USER_CACHE.FindObjectCheckSecurity(nLinkObjectID, m_InternalSession);
                    bDisplayLink = (null != cache);
                    break;
                // URL links have no object to check and are always shown.
                case (int)Enums.SiteMapLinkTypeAcl.PT_URL_CLASSID:
                    bDisplayLink = true;
                    break;
                default:
                    // An unrecognised class ID aborts the whole query call rather than dropping
                    // the row.
                    ThrowException("PTSiteMapFolderInfo.AddLinkCheckACL: Invalid ClassID", E_FAIL);
                    break;
            }

            if (bDisplayLink)
            {
                // Both start empty and are overwritten by exactly one branch below.
                string strLinkObjectName = ""; // to include the name in brackets for a Page.
                string strLinkObjectDescription = ""; // to include the name in brackets for a Page.

                if ((int)Enums.SiteMapLinkTypeAcl.PT_COMMUNITYPAGE_CLASSID == nLinkClassID)
                {
                    int communityID = qrLinks.ItemAsInt(nCurrentRow, (int)Enums.SiteMapLinkColumns.PT_SITEMAPSCOL_PARENTCOMMUNITYID);
                    DalriliaObjectCacheEntry community = CommunityInfoCache.CACHE_INSTANCE.FindOrCreateObjectCheckSecurity(communityID, m_InternalSession);
                    // For community "Sales" and page "Home" the name becomes "Sales (Home)"; the
                    // description is the page's own.
                    strLinkObjectName = community.GetName(m_InternalSession) + " (" + cache.GetName(m_InternalSession) + ")";
                    strLinkObjectDescription = cache.GetDescription(m_InternalSession);
                }
                else if (((int)Enums.SiteMapLinkTypeAcl.PT_URL_CLASSID != nLinkClassID) && ((int)Enums.SiteMapLinkTypeAcl.PT_COMMUNITYPAGE_CLASSID != nLinkClassID))
                {
                    // Folder, document, user and site-map-folder links take name and description
                    // from the cache entry found above, which is non-null here because
                    // bDisplayLink is true.
                    strLinkObjectName = cache.GetName(m_InternalSession);
                    strLinkObjectDescription = cache.GetDescription(m_InternalSession);
                }
                else 
                {
                    //URL has name and description in query result
                    strLinkObjectName = qrLinks.ItemAsString(nCurrentRow, (int)Enums.SiteMapLinkColumns.PT_SITEMAPSCOL_LINKALTNAME);
                    strLinkObjectDescription = qrLinks.ItemAsString(nCurrentRow, (int)Enums.SiteMapLinkColumns.PT_SITEMAPSCOL_LINKALTDESC);
                }
               
                string strDesc;
                // A null description becomes "", so visible links never carry a null description;
                // the name is not normalised this way.
                strDesc = (null == strLinkObjectDescription) ? "" : strLinkObjectDescription;

                // Site-map-folder links get the three-element [object id, name, description] row;
                // QueryLinks tells the shapes apart by length.
                if ((int)Enums.SiteMapLinkTypeAcl.PT_SITEMAPFOLDER_CLASSID ==  nLinkClassID)
                {
                    // Note that it won't have a default link -- so we don't include its class and object id
                    object[] link = new object[3];
                    link[0] = nLinkObjectID;
                    link[1] = strLinkObjectName;
                    link[2] = strDesc;
                    arrLinks.Add(link);
                }
                else //add all the links into XPArrayList;
                {
                    object[] link = new object[8];
                    //[linkid,  icon,  name(altname),  desc(altdesc),  target(altlink),  classid,  objid, communityid(null for sitemapfolder and URL)]
                    link[0] = qrLinks.ItemAsObject(nCurrentRow, (int)Enums.SiteMapLinkColumns.PT_SITEMAPSCOL_SITEMAPLINKID);
                    link[1] = qrLinks.ItemAsString(nCurrentRow, (int)Enums.SiteMapLinkColumns.PT_SITEMAPSCOL_ICON);
                    link[2] = strLinkObjectName;
                    link[3] = strDesc;
                    link[4] = qrLinks.ItemAsString(nCurrentRow, (int)Enums.SiteMapLinkColumns.PT_SITEMAPSCOL_TARGET);
                    // Class and object IDs are the values checked above, not re-read from the row.
                    link[5] = nLinkClassID;
                    link[6] = nLinkObjectID;
                    link[7] = qrLinks.ItemAsObject(nCurrentRow, (int)Enums.SiteMapLinkColumns.PT_SITEMAPSCOL_PARENTCOMMUNITYID);
                    arrLinks.Add(link);
                }
            }
        }

	}
}
