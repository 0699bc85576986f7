/*
 * Holds one community's cached data, built either fully by Initialize from the community object
 * and several database queries, or partly by InitializeLite with only ID, name, description and
 * ACL. Initialize fills the scalar fields first, then caches preferences, style sheet, pages and
 * related communities in that order, because the style sheet step reads the cached preferences.
 * While loading related communities and pages it also inserts partial entries for them into the
 * community and page caches. Getters for full-only data call Initialize on a partial entry first,
 * so a lite entry upgrades itself on first use.
 */
using System;
using System.Text;

using com.dalrilia.openlog;
using com.dalrilia.openkernel.db;
using com.dalrilia.server.impl.core;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.portlet;

namespace com.dalrilia.server.impl.community
{
    public class CommunityInfoCacheEntry
        : DalriliaObjectCacheEntry
    {
        #region CacheCommunity Logic...

        /// <summary>
        /// Returns true whenever it completes; failures come out as exceptions from the calls it
        /// makes. It can also run later on an entry built by InitializeLite, and then overwrites
        /// every field.
        /// </summary>
        public virtual bool Initialize(int nCommunityID, InternalSession internalsession)
        {
            // Get the Community from the session
            IPTCommunity community = (IPTCommunity)(internalsession.GetSession().GetCommunities().Open(nCommunityID, false));

            // Retrieve as much information as possible about the Community
            m_dtCommLastModified = ((IPTObject)(community)).GetLastModified();

            // A null date is replaced so the cached date read through GetCommLastModified, and
            // compared with After in CommunityInfoCache.FindCommunitySecured, is not null for a
            // fully loaded entry.
            if (null == m_dtCommLastModified)
            {
                logger.Warn("CommunityInfoCacheEntry.Initialize : Last modified date of Community "
                    + nCommunityID + " is null. ");
                m_dtCommLastModified = Global.INVALID_DATE;
            }

            m_nCommunityID = nCommunityID;
            m_strCommName = ((IPTLocalizable)(community)).GetName();
            m_strCommDesc = ((IPTLocalizable)(community)).GetDescription();
            m_ptACL = ((IPTServerContext)(community)).GetACL();

            //**Retrieve the properties related to the top (parent) community:
            m_nHeaderID = (int)(community.GetHeaderID());
            m_nFooterID = (int)(community.GetFooterID());

            //-1 is a special flag meaning to use the parent's header
            m_nHeaderID = (-1 == m_nHeaderID) ? 0 : ((m_nHeaderID < 0) ? -m_nHeaderID : m_nHeaderID);
            // Like the header line above, -1 maps to 0, any other negative ID to its absolute
            // value, and positive IDs stay as they are; for example -1 gives 0, -42 gives 42 and
            // 17 gives 17. A header of 0 makes CacheStyleSheet skip its gadget lookup.
            m_nFooterID = (-1 == m_nFooterID) ? 0 : ((m_nFooterID < 0) ? -m_nFooterID : m_nFooterID);

            m_bSiteMapDisabled = community.GetSiteMapDisabled();
            m_nSiteMapRootID = ((IPTServerContext)(community.GetSiteMapRoot())).GetObjectID();

            // CacheCommunityPrefs must run before CacheStyleSheet, which loops over
            // m_qrCommunityPrefs; CacheStyleSheet also needs m_nHeaderID set above.
            this.CacheCommunityPrefs(internalsession);
            this.CacheStyleSheet(internalsession);
            this.CachePages(((IPTObject)(community)).GetAdminFolderID(), internalsession);
            this.CacheParentPeersAndSubcommunities(internalsession);
            // On an entry built by InitializeLite, an exception before this line leaves the flag
            // set, so the next getter call runs Initialize again.
            m_bIsPartialInit = false;

            return true;
        }

        /// <summary>
        /// Fills only what a listing needs, from rows already read by another community's query,
        /// and marks the entry partial so the getters for pages, prefs, header and other full data
        /// call Initialize on first use. No date is read here, so last modified is set to
        /// INVALID_DATE.
        /// </summary>
        public virtual bool InitializeLite(int nCommunityID, string strName, string strDesc, PTAccessList ptACL)
        {
            m_nCommunityID = nCommunityID;
            m_strCommName = strName;
            m_strCommDesc = strDesc;
            m_ptACL = ptACL;
            m_dtCommLastModified = Global.INVALID_DATE;
            m_bIsPartialInit = true;

            return true;
        }

        #endregion


        #region Overriden Methods

        public override int GetObjectID()
        {
            // Stays -1 until one of the initialize methods sets it.
            return m_nCommunityID;
        }

        public override string GetName(InternalSession internalsession)
        {
            string strName = null;

            // Looks up the localized name by the community class ID and this entry's ID, passing
            // the name stored at initialization as the last argument; it works on partial entries
            // too, since both initialize methods set the name.
            strName = PTLocalizable.GetLocalizedNameFromCacheStatic(CLASSID_COMMUNITY, m_nCommunityID, true, internalsession, m_strCommName);

            return strName;
        }

        public override string GetDescription(InternalSession internalsession)
        {
            string strDesc = null;

            strDesc = PTLocalizable.GetLocalizedDescriptionFromCacheStatic(CLASSID_COMMUNITY, m_nCommunityID, true, internalsession, m_strCommDesc);

            return strDesc;
        }

        public override IPTAccessList GetACL()
        {
            // Available without full initialization; for a lite entry this is the list built from
            // another community's query rows.
            return m_ptACL;
        }

        #endregion


        #region Methods to build the cached data...

        /// <summary>
        /// Reads the parent, peers and subcommunities of this community with one query, binding the
        /// community ID to all three parameters. Each row carries one ACL entry, so a community
        /// spans several rows; the inner loop consumes the run of rows that share an ObjectID,
        /// which works only if the query returns each community's rows next to each other. Level,
        /// name and description are taken from the first row of each run.
        /// </summary>
        private void CacheParentPeersAndSubcommunities(InternalSession spIS)
        {
            IOKDBCursor crsr = spIS.CreateCursor(
                CommPkgSQL.GetQuery("GET_PARENT_PEERS_SUB_COMMUNITIES"));
            crsr.SetInt(0, m_nCommunityID);
            crsr.SetInt(1, m_nCommunityID);
            crsr.SetInt(2, m_nCommunityID);

            IOKDBResultSet rs = crsr.Open(-1);
            int iRow = 0;

            IOKDBRow r = rs.GetRow(iRow);

            XPArrayList peerCommunities = new XPArrayList();
            XPArrayList subcommunities = new XPArrayList();

            int nParentCommunityID = 0;
            while (null != r)
            {
                int nObjectID = r.GetInt("ObjectID");
                int nLevel = r.GetInt("Level");
                string strName = r.GetString("Name");
                string strDesc = r.GetString("Description");

                // Keeps the ID of the current run, because the inner loop overwrites nObjectID
                // with the next row's ID to find where the run ends.
                int nSaveObjectID = nObjectID;
                switch (nLevel)
                {
                    case CommunityInfoCacheEntry.PT_COMMUNITYLEVEL_SUBCOMMUNITY:
                        subcommunities.Add(nObjectID);
                        break;
                    case CommunityInfoCacheEntry.PT_COMMUNITYLEVEL_PEER:
                        //Don't add this community to the list of peer communities, and
                        //Don't add The Root community that shouldn't appear anywhere at all
                        if ((nObjectID != m_nCommunityID) && (nObjectID != 2))
                        {
                            peerCommunities.Add(nObjectID);
                        }
                        break;
                    case CommunityInfoCacheEntry.PT_COMMUNITYLEVEL_PARENT:
                        // If several parent rows appear, the last one wins; with none, the parent
                        // ID stays 0.
                        nParentCommunityID = nObjectID;
                        break;
                    default:
                        // Any level other than the three constants aborts the whole load.
                        ThrowException("Invalid community level when querying for subcommunities, peers, and parent.", PT_RESULTCODES.PT_E_FAIL);
                        break;
                }


                //** Now we may optionally cache these other communities...
                PTAccessList ptAcl = new PTAccessList();
                while (null != r && nObjectID == nSaveObjectID)
                {
                    int nGroupID = r.GetInt("GroupID");
                    int nAccessLevel = r.GetInt("AccessLevel");

                    int nAccessType = 0;
                    // A negative group ID marks a negative entry: GroupID -7 becomes type
                    // ACL_GROUPTYPE_NEGATIVE with group 7, while 7 stays positive with group 7.
                    if (0 > nGroupID)
                    {
                        nAccessType = ACL_GROUPTYPE_NEGATIVE;
                        nGroupID = -nGroupID;
                    }
                    else
                    {
                        nAccessType = ACL_GROUPTYPE_POSITIVE;
                    }

                    ptAcl.Add(nAccessType,
                        nGroupID,
                        nAccessLevel,
                        "",
                        -1,
                        false);

                    // Advances the shared row index; a null row ends both the inner and the outer
                    // loop.
                    r = rs.GetRow(++iRow);
                    if (null != r)
                    {
                        nObjectID = r.GetInt("ObjectID");
                    }
                } // end while (null != r)


                // Existing entries are left untouched, so a cached entry is never replaced by this
                // thinner one; only missing communities get a lite entry. The current community
                // and the Root community, though kept out of the peer list, still pass through
                // here.
                if (null == CommunityInfoCache.CACHE_INSTANCE.FindObjectInsecure(nSaveObjectID))
                {
                    CommunityInfoCacheEntry ptCommCacheEntry = new CommunityInfoCacheEntry();
                    ptCommCacheEntry.InitializeLite(nSaveObjectID, strName, strDesc, ptAcl);
                    CommunityInfoCache.CACHE_INSTANCE.InsertObject(ptCommCacheEntry);
                }
            } // End while (null != r);

            //** Cache peer communities:
            int numPeerCommunities = peerCommunities.GetSize();
            // Query results are stored column by column: the outer array has one element per
            // property, here only the object ID, and the inner array one element per row. With no
            // peers the column is empty.
            object[][] peerCommunitiesParams = new object[1][];
            for (int j = 0; j < 1; j++)
            {
                peerCommunitiesParams[j] = new object[numPeerCommunities];
            }
            for (int j = 0; j < numPeerCommunities; j++)
            {
                object nPeerObjectID = peerCommunities.GetElement(j);
                peerCommunitiesParams[0][j] = nPeerObjectID;
            }

            //** Cache subcommunities:
            int numSubcommunities = subcommunities.GetSize();
            object[][] subcommunitiesarray = new object[1][];
            for (int j = 0; j < 1; j++)
            {
                subcommunitiesarray[j] = new object[numSubcommunities];
            }
            for (int j = 0; j < numSubcommunities; j++)
            {
                object nSubCommunity
                    = subcommunities.GetElement(j);
                subcommunitiesarray[0][j] = nSubCommunity;
            }
            // The single property that both the peer and the subcommunity results are keyed by.
            int[] ptProps = { PROPID_OBJECTID };

            ////** Create PT Query Result...
            m_nParentID = nParentCommunityID;
            m_qrPeerCommunities = new PTQueryResult(ptProps, peerCommunitiesParams);
            m_qrSubcommunities = new PTQueryResult(ptProps, subcommunitiesarray);
        }

        /// <summary>
        /// Uses the same run-of-rows pattern as the related communities: pages under the
        /// community's admin folder, each with its ACL rows, become lite entries in PageInfoCache
        /// when missing, and their ID and topic position are kept in the order the query returns
        /// them.
        /// </summary>
        private void CachePages(int nAdminFolderID, InternalSession spIS)
        {
            IOKDBCursor crsr = spIS.CreateCursor(CommPkgSQL.GetQuery("COMMUNITYSQL_GET_PAGES"));
            crsr.SetInt(0, nAdminFolderID);

            IOKDBResultSet rs = crsr.Open(-1);
            int iRow = 0;

            IOKDBRow r = rs.GetRow(iRow);
            XPArrayList objectVector = new XPArrayList();
            while (null != r)
            {
                int nObjectID = r.GetInt("ObjectID");
                int nTopicPos = r.GetInt("TopicPos");
                string strName = r.GetString("Name");
                string strDesc = r.GetString("Description");

                //** Now we may optionally cache these other pages...
                object[] row = new object[2];
                // The row is added before it is filled; the list holds the same array, so the
                // assignments below show up in it.
                objectVector.Add(row);
                row[0] = nObjectID;
                row[1] = nTopicPos;

                PTAccessList ptAcl = new PTAccessList();
                int nSaveObjectID = nObjectID;
                while (null != r && nObjectID == nSaveObjectID)
                {
                    int nGroupID = r.GetInt("GroupID");
                    int nAccessLevel = r.GetInt("AccessLevel");

                    int nAccessType = 0;
                    if (0 > nGroupID)
                    {
                        nAccessType = ACL_GROUPTYPE_NEGATIVE;
                        nGroupID = -nGroupID;
                    }
                    else
                    {
                        nAccessType = ACL_GROUPTYPE_POSITIVE;
                    }
                    ptAcl.Add(nAccessType,
                        nGroupID,
                        nAccessLevel,
                        "",
                        -1,
                        false);

                    r = rs.GetRow(++iRow);
                    if (null != r)
                    {
                        nObjectID = r.GetInt("ObjectID");
                    }
                } // end while (null != r)

                if (null == PageInfoCache.CACHE_INSTANCE.FindObjectInsecure(nSaveObjectID))
                {
                    PageInfoCacheEntry pageCacheEntry = new PageInfoCacheEntry();
                    pageCacheEntry.InitializeLite(nSaveObjectID, strName, strDesc, ptAcl);
                    PageInfoCache.CACHE_INSTANCE.InsertObject(pageCacheEntry);
                }
            } // End while (null != r);

            int numPages = objectVector.GetSize();
            // Two columns, object ID then topic position, in the order of ptProps below; three
            // pages give a 2 by 3 array.
            object[][] pagesParams = new object[2][];
            for (int j = 0; j < 2; j++)
            {
                pagesParams[j] = new object[numPages];
            }
            for (int j = 0; j < numPages; j++)
            {
                object nObjectID = ((object[])(object[])objectVector.GetElement(j))[0];
                pagesParams[0][j] = nObjectID;
                object nTopicPos = ((object[])(object[])objectVector.GetElement(j))[1];
                pagesParams[1][j] = nTopicPos;
            }
            int[] ptProps = { PROPID_OBJECTID, PROPID_TOPICPOS };

            //** Create PT Query Result...
            m_qrPages = new PTQueryResult(ptProps, pagesParams);
        }

        /// <summary>
        /// Loads the global prefs for this community's class and ID, then converts each value from
        /// its stored string to a typed object using the type column. Columns are read by position,
        /// index 2 as the type and index 3 as the value, matching their places in
        /// communityprefsprops.
        /// </summary>
        private void CacheCommunityPrefs(InternalSession ptIS)
        {
            if (null == ptIS)
            {
                PTBase.ThrowExceptionStatic("PTCommunityInfo.CacheCommunityPrefs: Invalid session.", PT_RESULTCODES.PT_E_SESSIONNOTCONNECTED);
            }

            //Read Community Prefs from the DB
            int nCount = 0;
            IOKDBCursor crsrCommunityPrefs = ptIS.CreateCursor(
                CommPkgSQL.GetQuery("PREFSQL_QUERY_PREFS"));
            crsrCommunityPrefs.SetInt(nCount++, PREF_GLOBAL);
            crsrCommunityPrefs.SetInt(nCount++, CLASSID_COMMUNITY);
            crsrCommunityPrefs.SetInt(nCount++, m_nCommunityID);
            IOKDBResultSet rsCommunityPrefs = crsrCommunityPrefs.Open(-1);

            // The result is stored column by column; a null result skips the conversion and is
            // passed to PTQueryResult as it is.
            object[][] resultsetprefs = Global.InvertToPortalResultSet(rsCommunityPrefs);

            //WARNING: If you change this magic code, check PTPortal.CommunityInfoCachePointToCurrentPortalCommunityWithID
            if (null != resultsetprefs)
            {
                // The length of column 0, the object ID column, is the row count.
                for (int i = 0; i < resultsetprefs[0].Length; i++)
                {
                    int nVal = (int)(XPConvert.ToInteger(resultsetprefs[2][i]));
                    resultsetprefs[3][i] = Global.ConvertToObjectType(nVal, ((string)(resultsetprefs[3][i])));
                }
            }

            int[] communityprefsprops = {
				PROPID_PREF_OBJECTID
				, PROPID_PREF_NAME
				, PROPID_PREF_TYPE
				, PROPID_PREF_VALUE
				, PROPID_PREF_UNUSED
								};

            m_qrCommunityPrefs = new PTQueryResult(communityprefsprops, resultsetprefs);
        }

        /// <summary>
        /// Resolves the style sheet only when the community has a header gadget; otherwise it stays
        /// empty. If the header gadget's disallow setting is "true", the admin style is used;
        /// otherwise a non-empty community pref with the style name on the header object wins, and
        /// failing that the admin style is used.
        /// </summary>
        private void CacheStyleSheet(InternalSession ptIS)
        {
            //** Default to empty string:
            m_strStyleSheet = "";

            if (m_nHeaderID > 0)
            {
                try
                {
                    // Cutoff in seconds passed to the gadget cache: current time in seconds minus
                    // the end-user cache timeout, so at 1,000,000 s with a 300 s timeout it is
                    // 999,700.
                    int tolerance = (int)(XPSystem.GetCurrentTimeMilliSec() / 1000) - GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds;
                    GadgetCacheEntry gadgetCacheEntry = (GadgetCacheEntry)GadgetCache.CACHE_INSTANCE.FindOrCreateEntryNewerThan(
											m_nHeaderID, 
											ptIS, 
											tolerance);

                    IPTAdminSettings gadgetAdmin = (IPTAdminSettings)gadgetCacheEntry.GetGadget();
                    if (null == gadgetAdmin)
                    {
                        logger.Debug("CommunityInfoCacheEntry::CacheStyleSheet: an error occurred when trying to get " +
                                          "the stylesheet.  The gadget was null.  Will return an empty string.");
                        // Returning here keeps the empty default set above.
                        return;
                    }

                    string[] adminGadgetSettingsNames = { "Portal%u002dDisallowCommunityStyleSheetOverride", "Portal%u002dStyle" };

                    // Values are read from row 1, column 0 for the disallow setting and column 1
                    // for the style, following the order of adminGadgetSettingsNames.
                    object[][] rSetNames = gadgetAdmin.LookupAdminGadgetSettings(adminGadgetSettingsNames);

                    //value will be for the Portal-Style admin pref
                    string valueStyle = (string)rSetNames[1][1];
                    string valueDisallowCommunityStyle = (string)(rSetNames[1][0]);

                    // A missing value counts as not "true", so community overrides are allowed.
                    if (null == valueDisallowCommunityStyle) { valueDisallowCommunityStyle = ""; };
                    if (XPStringUtility.EqualsIgnoreCase("true", valueDisallowCommunityStyle))
                    {
                        m_strStyleSheet = valueStyle;
                        logger.Debug("CommunityInfoCacheEntry::CacheStyleSheet: the style sheet is set in the admin prefs, " +
                                 "and the value is " + m_strStyleSheet + ".");
                    }
                    else
                    {
                        // Only the first pref that belongs to the header object and has the style
                        // name is used; an empty value there leaves the style sheet empty, and the
                        // fallback below handles that.
                        for (int i = 0; i < m_qrCommunityPrefs.RowCount(); i++)
                        {
                            string name = m_qrCommunityPrefs.ItemAsString(i, PROPID_PREF_NAME);
                            int objectID = m_qrCommunityPrefs.ItemAsInt(i, PROPID_PREF_OBJECTID);

                            if (objectID == m_nHeaderID
                                    && XPStringUtility.EqualsIgnoreCase("Portal%u002dStyle", name))
                            {
                                string strHeaderLine = m_qrCommunityPrefs.ItemAsString(i, PROPID_PREF_VALUE);
                                if (null != strHeaderLine && !"".Equals(strHeaderLine))
                                {
                                    m_strStyleSheet = strHeaderLine;
                                    logger.Debug("CommunityInfoCacheEntry::CacheStyleSheet: the style sheet is set in the community prefs, " +
                                             "and the value is " + m_strStyleSheet + ".");
                                }
                                break;
                            }
                        }//End Loop over Community Prefs

                        //Handle the special condition where DisallowCommunityStyleSheetOverride=false and 
                        //the requested style was "" or not set for the community. In this case, we use the 
                        //style from the admin prefs.
                        if ("".Equals(m_strStyleSheet))
                        {
                            m_strStyleSheet = valueStyle;

                            logger.Debug("CommunityInfoCacheEntry::CacheStyleSheet: the community owner is allowed to override the style sheet " +
                                "but has chosen not to.");

                            logger.Debug("Therefore we will use the value from the admin prefs, which is " + m_strStyleSheet + ".");
                        }//End Special Condition
                    }
                }
                catch (XPException)
                {
                    logger.Debug("CommunityInfoCacheEntry::CacheStyleSheet: an error occurred when trying to get " +
                                          "the stylesheet.  Will return an empty string.");
                    // Any XPException from the gadget lookup or the settings read resets the
                    // result to empty, dropping a value assigned earlier in the try.
                    m_strStyleSheet = "";
                }//End Exception Handling
            }
        }

        #endregion

        #region Gets and Setters
        /// <summary>
        /// This and every getter below that checks m_bIsPartialInit run the full Initialize on a
        /// partial entry first, which queries the database and may insert further lite entries into
        /// the caches.
        /// </summary>
        public virtual bool GetSiteMapDisabled(InternalSession ptIS)
        {
            if (m_bIsPartialInit)
            {
                Initialize(m_nCommunityID, ptIS);
            }

            return m_bSiteMapDisabled;
        }

        public virtual int GetFooterID(InternalSession ptIS)
        {
            if (m_bIsPartialInit)
            {
                Initialize(m_nCommunityID, ptIS);
            }
            return m_nFooterID;
        }

        public virtual int GetHeaderID(InternalSession ptIS)
        {
            if (m_bIsPartialInit)
            {
                Initialize(m_nCommunityID, ptIS);
            }
            return m_nHeaderID;
        }

        public virtual string GetStyleSheet(InternalSession ptIS)
        {
            if (m_bIsPartialInit)
            {
                Initialize(m_nCommunityID, ptIS);
            }
            return m_strStyleSheet;
        }

        public virtual int GetParentID(InternalSession ptIS)
        {
            if (m_bIsPartialInit)
            {
                Initialize(m_nCommunityID, ptIS);
            }
            return m_nParentID;

        }

        public virtual int GetSiteMapRootID(InternalSession ptIS)
        {
            if (m_bIsPartialInit)
            {
                Initialize(m_nCommunityID, ptIS);
            }
            return m_nSiteMapRootID;
        }

        public virtual IPTQueryResult GetCommunityPages(InternalSession ptIS)
        {
            if (m_bIsPartialInit)
            {
                Initialize(m_nCommunityID, ptIS);
            }
            return m_qrPages;
        }

        public virtual IPTQueryResult GetCommunityPrefs(InternalSession ptIS)
        {
            if (m_bIsPartialInit)
            {
                Initialize(m_nCommunityID, ptIS);
            }
            return m_qrCommunityPrefs;
        }

        public virtual IPTQueryResult GetPeerCommunities(InternalSession ptIS)
        {
            if (m_bIsPartialInit)
            {
                Initialize(m_nCommunityID, ptIS);
            }

            return m_qrPeerCommunities;
        }

        public virtual IPTQueryResult GetSubcommunities(InternalSession ptIS)
        {
            if (m_bIsPartialInit)
            {
                Initialize(m_nCommunityID, ptIS);
            }

            return m_qrSubcommunities;
        }

        /// <summary>
        /// Unlike the getters above it does not call Initialize, so a lite entry reports
        /// INVALID_DATE.
        /// </summary>
        public virtual XPDateTime GetCommLastModified()
        {
            return this.m_dtCommLastModified;
        }


        public virtual void SetCommLastModified(XPDateTime dtCommLastModified)
        {
            this.m_dtCommLastModified = dtCommLastModified;
        }

        public virtual XPDateTime GetDateLastModifiedChecked()
        {
            return this.m_dtLastModifiedChecked;
        }

        public virtual void SetDateLastModifiedChecked(XPDateTime dtLastModifiedChecked)
        {
            // Set by CommunityInfoCache.FindCommunitySecured when it hands out this entry.
            this.m_dtLastModifiedChecked = dtLastModifiedChecked;
        }

        #endregion

        public override string GetPrimaryName()
        {
            // Returns the stored name, not the localized one from GetName.
            return this.m_strCommName;
        }

        #region Data

        static private OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTCommunityInfo));

        /// <summary>
        /// True only between InitializeLite and a completed Initialize.
        /// </summary>
        private bool m_bIsPartialInit = false;

        //** properties of cache Entry:
        private string m_strCommName;
        private string m_strCommDesc;
        /// <summary>
        /// Null until CacheStyleSheet runs, which starts it at an empty string.
        /// </summary>
        private string m_strStyleSheet = null;
        private IPTAccessList m_ptACL;

        private XPDateTime m_dtCommLastModified;

        // The date when the current community data was updated using dt
        // last modified of the community.
        private XPDateTime m_dtLastModifiedChecked;

        //** Cached information:
        private IPTQueryResult m_qrPages;
        private IPTQueryResult m_qrCommunityPrefs;
        private IPTQueryResult m_qrPeerCommunities;
        private IPTQueryResult m_qrSubcommunities;
        private int m_nParentID;
        private int m_nHeaderID;
        private int m_nFooterID;
        //we cache m_nSiteMapRootID because GetSitemapPages needs the sitemap before other resources are retrieved,
        //and we don't want to have to do another database hit.
        private bool m_bSiteMapDisabled;
        private int m_nSiteMapRootID;

        /// <summary>
        /// -1 marks an entry not yet initialized.
        /// </summary>
        private int m_nCommunityID = -1;

        //** Object class, property and preference identifiers used by the queries:
        private const int CLASSID_COMMUNITY = 512;
        private const int PREF_GLOBAL = 0;
        /// <summary>
        /// These identify the columns of the PTQueryResult objects built here; CacheStyleSheet
        /// reads pref values back by them.
        /// </summary>
        private const int PROPID_OBJECTID = 1;
        private const int PROPID_TOPICPOS = 268435456;
        private const int PROPID_PREF_OBJECTID = 4096;
        private const int PROPID_PREF_NAME = 8192;
        private const int PROPID_PREF_VALUE = 16384;
        private const int PROPID_PREF_TYPE = 32768;
        private const int PROPID_PREF_UNUSED = 65536;

        //** Access list group types:
        private const int ACL_GROUPTYPE_NEGATIVE = 1;
        /// <summary>
        /// Passed as the access type to PTAccessList.Add when building ACLs from query rows.
        /// </summary>
        private const int ACL_GROUPTYPE_POSITIVE = 2;
        #endregion


        //WARNING: If you change this magic code, check PTPortal.CommunityInfoCachePointToCurrentPortalCommunityWithID
        public const int PT_COMMUNITYLEVEL_PARENT = 0;
        public const int PT_COMMUNITYLEVEL_PEER = PT_COMMUNITYLEVEL_PARENT + 1;
        /// <summary>
        /// Parent, peer and subcommunity levels are 0, 1 and 2, compared against the Level column
        /// of GET_PARENT_PEERS_SUB_COMMUNITIES, so they must stay in step with that query.
        /// </summary>
        public const int PT_COMMUNITYLEVEL_SUBCOMMUNITY = PT_COMMUNITYLEVEL_PEER + 1;
    }
}
