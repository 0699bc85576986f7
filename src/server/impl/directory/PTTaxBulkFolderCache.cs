/*
 * Builds an in-memory map of a folder tree and loads the classification filters found in it.
 * Initialize supplies the session and server context. BulkLoadRecursiveFolderData then runs one
 * query bound to a start folder and the current user. It records each folder's subfolders,
 * classification settings, default subfolder and filter IDs in m_FolderMap, and collects distinct
 * nonzero filter IDs in m_listFilterIDs. BulkLoadFiltersFromCache reads those filters in batches,
 * rebuilds each from its stored property text and registers it with an indexer. It records filter
 * ID to query ID in the caller's map, then empties the ID list.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.directory
{
    public class PTTaxBulkFolderCache
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTTaxBulkFolderCache));
        // the total number of loaded filters so far
        int lTotalLoadedFilters = 0;

        // ids of the filters found in the loaded folders
        XPArrayList m_listFilterIDs = null;

        //Actual contents of folder cache -- filled by BulkLoadRecursiveFolderData()
        XPHashtable m_FolderMap = null;

        /// <summary>
        /// Both stay null until Initialize; the two bulk-load methods dereference them, so
        /// Initialize must be called first.
        /// </summary>
        InternalSession       m_spInternalSession = null;
        IPTServerContext       m_spServerContext = null;
        /// <summary>
        /// Starts with an empty ID list of initial capacity 100 and an empty folder map; Clear
        /// returns to this state but keeps the session and context.
        /// </summary>
        public PTTaxBulkFolderCache()
        {
            m_listFilterIDs          = new XPArrayList(100);
            lTotalLoadedFilters                 = 0;
            m_FolderMap              = new XPHashtable();
            m_spInternalSession      = null;
            m_spServerContext        = null;
        }

        public virtual void Initialize(InternalSession spInternalSession, 
                                       IPTServerContext ptSC)
        {
            m_spInternalSession = spInternalSession;
            m_spServerContext   = ptSC;
        }

        /// <summary>
        /// Rows are handled in runs of consecutive rows with the same PARENTFOLDERID. Example with
        /// start folder 10 and rows (parent 5, folder 10), (10, 11, filter 7), (10, 11, filter 8),
        /// (10, 12, no filter). Entries are made for 10, 11 and 12; 11 gets filters 7 and 8; 10
        /// gets subfolders 11 and 12. No entry is stored for 5, and the ID list becomes 7, 8.
        /// </summary>
        public virtual void BulkLoadRecursiveFolderData(int lFolderID)
        {
            int lCurrentUserID = m_spInternalSession.GetSessionInfo().GetCurrentUserID();
            PTCatalog ptCat = new PTCatalog(m_spInternalSession);

            int lFolderLevel = ptCat.GetFolderLevel(lFolderID);

            //Select all child folders of the given folder.
            String strSelect = DirPkgSQL.GetQuery("QUERY_ALL_CHILD_FOLDERS");

            // The start folder's level is substituted into the query text before the cursor is
            // created; the folder ID and user ID are then bound as parameters 0 and 1.
            strSelect = Global.ReplaceTokens(strSelect, 
                                             lFolderLevel);

            IOKDBCursor    setAllChildFolders = m_spInternalSession.CreateCursor(strSelect);
            
            setAllChildFolders.SetInt(0, lFolderID);
            
            setAllChildFolders.SetInt(1, lCurrentUserID);
            
            IOKDBResultSet rsAllChildFolders = setAllChildFolders.Open(-1);

            int lNumAllFolderRecords = rsAllChildFolders.GetNumRows();

            // With no rows, neither the folder map nor the ID list changes.
            if(0== lNumAllFolderRecords)
            {
                return;
            }

            IOKDBRow row = rsAllChildFolders.GetRow(0);

            // loop thru all records
            int outerLoop = 0;
            while (outerLoop < lNumAllFolderRecords)
            {
                // Reset for each run; set when the start folder itself is in the run, which keeps
                // the run's parent entry from being stored.
                bool bQueryStartFolderEncountered = false;


                int lCurParent = row.GetInt("PARENTFOLDERID");
                int lParent = lCurParent;

                PTTaxonomist.FolderInfo ftInfo = new PTTaxonomist.FolderInfo();

                bool bDoTheAddAgain = false;
                // A run is processed only when its parent has no entry or has one with no
                // subfolders. In the second case the existing entry is filled in place. Otherwise
                // the run is skipped, so reloading an overlapping subtree does not add children
                // twice.
                if(!m_FolderMap.ContainsKey(lCurParent))
                    bDoTheAddAgain = true;
                else
                {
                    ftInfo = (PTTaxonomist.FolderInfo) (m_FolderMap.GetElement(lCurParent));

                    if(0==ftInfo.SubFolders.GetSize())
                        bDoTheAddAgain = true;
                }

                // add subfolders and filters to folder map
                if(bDoTheAddAgain)
                {
                    // Iterate thru current query record
                    // as long as we have subfolders to add
                    while(lCurParent==lParent)
                    {
                        int lCurrentFolderID                   = row.GetInt("OBJECTID");
                        int lCurrentFolderFilterID          = 0;

                        // A null FILTERID becomes 0, meaning no filter, and 0 is never added to
                        // the ID list.
                        object opCurFilter = row.GetColumn("FILTERID");
                        if( !(null==opCurFilter))
                        {
                            lCurrentFolderFilterID = (int)XPConvert.ToInteger(opCurFilter);
                        }

                        int lFolderClassificationSettings   = row.GetInt("CLASSFNSETTINGS");   
                        int lDefaultSubFolderID             = row.GetInt("DEFAULTSUBFOLDERID");

                        if(lFolderID == lCurrentFolderID)
                        {
                            bQueryStartFolderEncountered = true;
                        }


                        // Keeps the ID list free of duplicates, since a filter used by several
                        // folders appears in several rows.
                        if( !m_listFilterIDs.Contains(lCurrentFolderFilterID) &&
                            lCurrentFolderFilterID != 0 )
                        {
                            m_listFilterIDs.Add(lCurrentFolderFilterID);
                        }

                        // if the folder is not yet in our collection,
                        // add its info
                        if( !ftInfo.SubFolders.Contains(lCurrentFolderID) )
                        {
                            // On the first row for this folder in the run, it is registered as a
                            // subfolder and its own entry is reused or created; the settings from
                            // this row overwrite the entry's.
                            ftInfo.SubFolders.Add(lCurrentFolderID);

                            PTTaxonomist.FolderInfo ftSubInfo = null;
                            ftSubInfo = (PTTaxonomist.FolderInfo)m_FolderMap.GetElement(lCurrentFolderID);

                            if(null==ftSubInfo)
                                ftSubInfo = new PTTaxonomist.FolderInfo();

                            ftSubInfo.Classification      = lFolderClassificationSettings;
                            ftSubInfo.DefaultSubFolderID  = lDefaultSubFolderID;

                            if(0!=lCurrentFolderFilterID)
                            {
                                ftSubInfo.listChildFilters.Add(lCurrentFolderFilterID);
                            }
                            
                            m_FolderMap.PutElement(lCurrentFolderID, ftSubInfo);
                        }
                        else
                        {
                            // A folder repeated within the run is another filter row for it; its
                            // entry was stored on its first row, and the filter ID is appended as
                            // read, 0 included.
                            PTTaxonomist.FolderInfo ftSubInfo = null;
                            ftSubInfo = (PTTaxonomist.FolderInfo)m_FolderMap.GetElement(lCurrentFolderID);
                            ftSubInfo.listChildFilters.Add(lCurrentFolderFilterID);
                            m_FolderMap.PutElement(lCurrentFolderID, ftSubInfo);
                        }

                        // increment the folder numbers
                        outerLoop++;

                        // Stop at the end of the result set; otherwise read the next row and end
                        // the run when its parent differs.
                        if(lNumAllFolderRecords==outerLoop)
                        {
                            break;
                        }

                        // get the new current folder's info

                        row       = rsAllChildFolders.GetRow(outerLoop);
                        lCurParent = row.GetInt("PARENTFOLDERID");
         
                        // if there's a new parent, we're done
                        if(lParent!=lCurParent)
                        {
                            break;
                        }
                    }// inner while

                    // The run's parent entry is stored only when the run did not contain the start
                    // folder.
                    if(!bQueryStartFolderEncountered)
                    {
                        m_FolderMap.PutElement(lParent, ftInfo);
                    }

                } // endif(bDoTheAddAgain)
                else
                {
                    // A skipped run advances one row per pass; the outer loop then checks the next
                    // row's parent again.
                    outerLoop++;

                    if(lNumAllFolderRecords==outerLoop)
                        return;

                    row = rsAllChildFolders.GetRow(outerLoop);
                }


            }   // outter while
        } // func BulkLoadRecursiveFolderData

        /// <summary>
        /// Returns how many filters were newly added to map in this call; IDs already present as
        /// keys are read but not rebuilt or counted. The ID list is emptied at the end, so a second
        /// call without a new folder load returns 0.
        /// </summary>
        public virtual int BulkLoadFiltersFromCache(XPHashtable map, IPTIndexer spIndexer)
        {
            int             lApproxRecordsLoaded   = 0;
            
            if (m_listFilterIDs.GetSize() == 0)
                return lApproxRecordsLoaded;

            // Batch size is a tenth of the ID count, capped at 80 and raised to at least 20: 150
            // IDs give 15, then 20; 500 give 50; 1000 give 100, then 80.
            int             lBatchSize              = m_listFilterIDs.GetSize()/10  >= 80 ? 80 : m_listFilterIDs.GetSize()/10;
            lBatchSize = lBatchSize < 20 ? 20 : lBatchSize;
            int             lFiltersSurveyed        =  0;
            int             lTotalFilterIdCount     = m_listFilterIDs.GetSize();
            int             idx                     =  0;

            XPStringBuilder strFilterIDList         = null;

            // we can then load all the filters, lBatchSize at a time.
            while (idx < lTotalFilterIdCount)
            {
                strFilterIDList             = new XPStringBuilder();
                
                // The last batch takes only what remains: 45 IDs with batch size 20 give batches
                // of 20, 20 and 5.
                int lTotalFiltersPerQuery   = ( lBatchSize + lFiltersSurveyed < m_listFilterIDs.GetSize()   )?
                                                        lBatchSize :
                                              (m_listFilterIDs.GetSize() - lFiltersSurveyed );

                logger.Info("Total Filters " + m_listFilterIDs.GetSize() +
                    ", Batch Size " + lBatchSize + ", This Batch Size " + lTotalFiltersPerQuery +
                    ", lFilters Surveyed " + lFiltersSurveyed);
                             
                // Create SQL to get load filter properties
                String strSqlSelect = DirPkgSQL.GetQuery("BULK_FILTER_SELECT");

                // Create filter id IN list
                int n = 0;
                for (; idx < lTotalFilterIdCount && n < lTotalFiltersPerQuery; n++, idx++)
                {
                    lFiltersSurveyed++;

                    //Create a list of filters ids for the query below.
                    strFilterIDList.Append(XPConvert.ToInteger(m_listFilterIDs.GetElement(idx)));

                    // A comma follows every ID except the batch's last, so IDs 7, 8 and 9 become
                    // 7,8,9 for the query token.
                    if ((n + 1) < lTotalFiltersPerQuery)
                        strFilterIDList.Append(",");
                }

                IOKDBCursor spQuery = m_spInternalSession.CreateCursor(Global.ReplaceTokens(strSqlSelect, 
                                                                                            strFilterIDList));

                spQuery.SetInt(0, 32);

                IOKDBResultSet spResults = null;
                int  rowCount = 0;

                spResults = spQuery.Open(-1);
                rowCount = spResults.GetNumRows();
                
                // idx has already moved past this batch, so an empty result moves on to the next
                // batch rather than repeating this one.
                if (spResults.IsEmpty())
                    continue;
                
                int lCurrentFilter = 0;

                XPStringBuilder sbPropertyBagString = new XPStringBuilder(255);
                // Counts the filters rebuilt in this batch; the row loop stops once this count
                // reaches the batch size.
                int lCurrent512ByteCount = 0;

                // One bag is reused for every filter in the batch and emptied after each one.
                IXPPropertyBag spBag = PortalObjectsFactory.CreatePropertyBag();
                OpenCode.Assert(!(null==spBag));

                //Build the property bag xml buffer
                for (int loopcount = 0; loopcount < rowCount && lCurrent512ByteCount < lTotalFiltersPerQuery; loopcount++)
                {
                    IOKDBRow spRow = spResults.GetRow(loopcount);
                    lCurrentFilter = spRow.GetInt("OBJECTID");

                    // Handle the first 512 bytes
                    for (int subLoop = 0; subLoop < 2; subLoop++)
                    {
                        Object oProp1 = spRow.GetColumn("PROPERTIES" + (subLoop + 1));
                        if (oProp1 != null && oProp1 is String)
                        {
                            String strProp1 = (String)oProp1;
                            int iStringLength = strProp1.Length;
                            // Each string column adds exactly 255 characters: longer text is cut
                            // and shorter text is padded with spaces, so "abc" adds 3 characters
                            // and 252 spaces. A null or non-string column adds nothing.
                            sbPropertyBagString.Append(XPStringUtility.Substring(strProp1, 0, 
                                                                iStringLength < 255 ? iStringLength : 255));

                            for (int padding = iStringLength; padding < 255; padding++)
                            {
                                sbPropertyBagString.Append(" ");
                            }
                        }
                    }

                    bool bThisIsLastRecordForCurrentFilter = false;
                    int lNextFilter = 0;

                    // The text of adjacent rows with the same OBJECTID builds up in one buffer. It
                    // is parsed as that filter's XML only when the next row's OBJECTID differs or
                    // the set ends.
                    bool bIsLastRowInSet = (loopcount == (rowCount-1));

                    if( !bIsLastRowInSet )
                    {
                        IOKDBRow spPeekNextRow = spResults.GetRow(loopcount + 1);
                        lNextFilter = spPeekNextRow.GetInt("OBJECTID");

                        if(lNextFilter!=lCurrentFilter)
                            bThisIsLastRecordForCurrentFilter = true;
                    }
                    else
                        bThisIsLastRecordForCurrentFilter = true;

                    

                    if(bThisIsLastRecordForCurrentFilter)
                    {
                        int nHackQueryID = 0;

                        // A filter already in map is not rebuilt, but the buffer and the bag are
                        // still reset for the next filter.
                        if( !map.ContainsKey(lCurrentFilter))
                        {
                            spBag.LoadFromXML(sbPropertyBagString.ToString());
                            
                            PTFilter ptFilter = new PTFilter((IInternalManagedObjectServerContext)m_spServerContext, m_spInternalSession);
                            
                            // The new PTFilter is filled from the bag, and the query ID returned
                            // by the indexer is what map stores under the filter ID.
                            ptFilter.Serialize(spBag, false);
                            
                            nHackQueryID            =  spIndexer.LoadQuery(ptFilter);
                            map.PutElement(lCurrentFilter, nHackQueryID);

                            logger.Info("CPTTaxFolderCache::BulkLoadFiltersFromCache, the filter (" + lCurrentFilter +
                                                        ") is stored in the Profile as query " + nHackQueryID + ".");
                            lCurrent512ByteCount++;
                            lApproxRecordsLoaded++;
                        }

                        sbPropertyBagString = new XPStringBuilder(255);
                        spBag.RemoveAll();
                    }
                }
            }

            // lTotalLoadedFilters is only increased here and reset by Clear.
            lTotalLoadedFilters         += lApproxRecordsLoaded;

            m_listFilterIDs.Clear();

            return lApproxRecordsLoaded;
        }

        /// <summary>
        /// Returns null when the folder has no entry.
        /// </summary>
        public virtual PTTaxonomist.FolderInfo GetFolderInfo(int lFolderID)
        {
            if(FolderExists(lFolderID))
                return (PTTaxonomist.FolderInfo)m_FolderMap.GetElement(lFolderID);
            else
                return null;
        }

        public virtual bool FolderExists(int lFolderID)
        {
            return m_FolderMap.ContainsKey(lFolderID);
        }

        /// <summary>
        /// The session and context set by Initialize are kept, so the cache can be filled again
        /// without calling Initialize.
        /// </summary>
        public virtual void Clear()
        {
            lTotalLoadedFilters = 0;
            m_listFilterIDs.Clear();

            m_FolderMap.Clear();
        }

        
    }// class PTTaxBulkFolderCache
}
