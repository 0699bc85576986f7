using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;

namespace com.dalrilia.server.impl.admin
{
    public partial class PTUpgradeManager : PTBase, IPTUpgradeManager
    {
        #region fields and methods from old upgrade_manager.js

        /**
        * Called only from the upgrade_from_001 and upgrade_from_40
        * functions, because the TagID field already exists in 5.0.
        *
        * Currently, both the PTCOMMUNITYPAGES and PTCOMMUNITYPAGESSITEMAPLINKS tables exist
        * in 5.0 when upgrading from 001 or 40, so that is the currently expected state before
        * this function gets called.
        *
        * This function populates the PageID property in PTCOMMUNITYPAGESSITEMAPLINKS using
        * the PageID from PTCOMMUNITYPAGES.
        */
        private void UpdateCommPageSiteMapLinks()
        {
            // Each row pairs a site map link with the page ID it should point to. The row count is
            // read again for each pass and each log line.
            IOKDBCursor sqlCursor = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery("UPGRADE_COMM_PAGES_SITEMAPLINKS"),SQL_TIMEOUT_SECS);
            IOKDBResultSet rsPagesToUpdate = sqlCursor.Open(-1);
            logger.Info("Need to update the page id for " + rsPagesToUpdate.GetNumRows() + " Community Page Site Map Links.");
            for (int pageIndex = 0; pageIndex < rsPagesToUpdate.GetNumRows(); pageIndex++)
            {

                IOKDBRow uniquePages = rsPagesToUpdate.GetRow(pageIndex);
                PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_COMM_PAGES_UPDATE_SITEMAPLINK"), uniquePages.GetInt("LINKPAGEID"), uniquePages.GetInt("OBJECTID"));
            }
            logger.Info("Successfully updated the page id for " + rsPagesToUpdate.GetNumRows() + " Community Page Site Map Links.");
        }

        /// <summary>
        /// Walks rows from the given query and renames repeats within a folder. Rows count as
        /// repeats only when they follow each other, so the query must sort by folder and then by
        /// name, or later duplicates restart at index 0 and keep their old name. The first row of a
        /// group keeps its name, and later ones get " (2)", " (3)" and so on. For example, three
        /// pages named "Home" in folder 7 become "Home", "Home (2)" and "Home (3)". nMaxRetries is
        /// not read here.
        /// </summary>
        private void UpgradePagesWithDuplicateNames(string sSQLSelectID, int nMaxRetries)
        {
            IOKDBCursor sqlCursor = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery(sSQLSelectID), SQL_TIMEOUT_SECS);
            IOKDBResultSet rsDupNames = sqlCursor.Open(-1);
            logger.Info("Need to upgrade " + rsDupNames.GetNumRows() + " pages with duplicate names.");
            XPDateTime now = new XPDateTime();
            string sLastName = "";
            //the current folder id that we're iterating, used to determine when we move to a new folder in teh results
            int nCurrFolderID = 0;
            //a way for us to remember which name extension to apply should we reach the maximum number allowable
            int nDupIndex = 0;
            for (int rowIndex = 0; rowIndex < rsDupNames.GetNumRows(); rowIndex++)
            {
                IOKDBRow rowDupName = rsDupNames.GetRow(rowIndex);
                int nFolderID = rowDupName.GetInt("FOLDERID");
                string sOldName = rowDupName.GetString("NAME");
                //check to see if this name has the same name as the previous one and the folder is the same
                if ((nCurrFolderID == nFolderID) && XPStringUtility.EqualsIgnoreCase(sLastName, sOldName))
                {
                    //if so simply inrement our duplicate name index
                    nDupIndex++;
                }
                else
                {
                    //otherwise we've moved to a new name and folder
                    nCurrFolderID = nFolderID;
                    sLastName = sOldName;
                    nDupIndex = 0;
                }

                //now we have our duplicate index, lets form the new, unique name
                string sNewName;
                if (0 == nDupIndex)
                {
                    sNewName = sOldName;
                }
                else
                {
                    // nDupIndex starts at 0 for the first row of a group. The suffix is therefore
                    // one higher than the index, so the second page gets "(2)" rather than "(1)".
                    sNewName = sOldName + " (" + (nDupIndex + 1) + ")";
                }

                //perform the insert with the new name
                int nColToSet = 0;
                logger.Info("Attempting to rename Page with name '" + sOldName + "' and ObjectID " + XPConvert.ToString(rowDupName.GetInt("OBJECTID")) + " to '" + sNewName + "'");
                // Every page row is inserted again, including the first of a group whose name did
                // not change. The binding order below must match the column order of
                // UPGRADE_PAGES_INSERT_INTO_PTPAGES_DUP_NAMES exactly, because nColToSet only
                // counts up.
                IOKDBCommand sqlInsertCommand = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("UPGRADE_PAGES_INSERT_INTO_PTPAGES_DUP_NAMES"));
                int pageID = rowDupName.GetInt("OBJECTID");
                int folderID = rowDupName.GetInt("FOLDERID");
                int ownerID = rowDupName.GetInt("OWNERID");
                int isLocalized = rowDupName.GetInt("ISLOCALIZED");
                string lang = rowDupName.GetString("LANG");
                // The language value is trimmed before the insert, so padding from the old column
                // does not carry over.
                lang = XPStringUtility.Trim(lang);
                int lastModifiedBy = rowDupName.GetInt("LASTMODIFIEDBY");
                int topicpos = rowDupName.GetInt("TOPICPOS");
                int pagetype = rowDupName.GetInt("PAGETYPE");
                int pagetemplateid = rowDupName.GetInt("PAGETEMPLATEID");
                int inheritpagetemp = rowDupName.GetInt("INHERITPAGETEMP");
                int notdeletable = rowDupName.GetInt("NOTDELETABLE");
                int markedfordelete = rowDupName.GetInt("MARKEDFORDELETE");
                sqlInsertCommand.SetInt(nColToSet++, pageID);
                sqlInsertCommand.SetInt(nColToSet++, folderID);
                sqlInsertCommand.SetInt(nColToSet++, ownerID);
                sqlInsertCommand.SetString(nColToSet++, sNewName);
                sqlInsertCommand.SetInt(nColToSet++, isLocalized);
                sqlInsertCommand.SetString(nColToSet++, lang);
                // The current time is bound twice, once for each of the two date columns. Every
                // row of one run gets the same timestamp, because now is taken once before the
                // loop.
                sqlInsertCommand.SetDate(nColToSet++, now);
                sqlInsertCommand.SetDate(nColToSet++, now);
                sqlInsertCommand.SetInt(nColToSet++, lastModifiedBy);
                sqlInsertCommand.SetInt(nColToSet++, topicpos);
                sqlInsertCommand.SetInt(nColToSet++, pagetype);
                sqlInsertCommand.SetInt(nColToSet++, pagetemplateid);
                sqlInsertCommand.SetInt(nColToSet++, inheritpagetemp);
                sqlInsertCommand.SetInt(nColToSet++, notdeletable);
                sqlInsertCommand.SetInt(nColToSet++, markedfordelete);
                // A failed insert is recorded and the loop moves on. One bad page does not stop
                // the upgrade, but that page's row is left as the query found it.
                try
                {
                    sqlInsertCommand.Execute();
                }
                catch (OKDBException exOKDBException)
                {
                    RecordErrorAndContinue(exOKDBException, "Failed to create new unique name for page with name " + sOldName + " and ObjectID " + XPConvert.ToString(rowDupName.GetInt("OBJECTID")) + ", continuing upgrade");
                }
            }
        }

        private void UpgradeMyPages()
        {
            logger.Info("Upgrade My Pages with duplicate names for the same user.");
            UpgradePagesWithDuplicateNames("UPGRADE_MY_PAGES_DUP_NAMES", 50);
        }

        private void MoveUnclassifiedCardsFolder()
        {
            logger.Info("Moving the Unclassified Cards folder to the Root Folder");
            // The cast assumes the catalog from the session is a PTCatalog. Any other
            // implementation would throw here.
            IPTCatalog dir = m_InternalSession.GetSession().GetCatalog();
            //move it under the root folder
            ((PTCatalog) dir).MoveFolderInternal(2, 1);
        }


        /*
        * Attempting to correct a problem that we have with customers who did a live upgrade from 5.0 to 501.
        * When the live upgrade happened the proce_TPE_exec_gadget_mngr again and again failed, so what we
        * are currently seeing is that anything gadgets with a GP that is ASP.NET based do not work.
        *
        * What we currently recommend (and should always recommend), is that the offline upgrade is used.
        *
        * This upgrade step is Part 2 of a correction to delete all of the info on ASP installed ASP gadgets.
        * Originally we saw that only ASP installed ASP gadgets were the ones needing correction, but with more forensic
        * data, we have seen that any ASP install gadgets - .NET or not - need to be affected.
        *
        * This upgrade step will delete the community and mypage gadget and preference info.
        */
        private void DeleteASPGPGadgetsPart2()
        {
            logger.Info("Deleting community info for ASP Gadget Provider based (native) Gadgets");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CLEAN_COMMGADGETS"));

            logger.Info("Deleting community pref info for ASP Gadget Provider based (native) Gadgets");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CLEAN_COMMPREFS"));

            logger.Info("Deleting my community pref info for ASP Gadget Provider based (native) Gadgets");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CLEAN_MYCOMMPREFS_GADGETS"));

            logger.Info("Deleting mypage info for ASP Gadget Provider based (native) Gadgets");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CLEAN_MYPAGESGADGETS_GADGETS"));

            logger.Info("Deleting mypage pref info for ASP Gadget Provider based (native) Gadgets");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CLEAN_MYPAGESPREFS_GADGETS"));
        }


        /*
         * A schema change has been done to make 4.5, 5.0 and 5.0.1 gadget settings the same with respect to
         * a size limit.  All settings are now Varchar2(255) many to one settings. There is no need to change
         * the httppostforward settings since they are clobbered and a known size.
         *
         * We need to upgrade user's saved searches.
         */

        private void UpgradeSavedSearchPrefs()
        {
            // Saved search values may be spread over several rows. The query must return them
            // grouped by user and preference name and ordered by piece, because the loop only
            // joins rows that follow each other.
            IOKDBCursor sqlCursor = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery("UPGRADE_SELECT_SEARCH_PREFS"),SQL_TIMEOUT_SECS);
            sqlCursor.SetInt(0, SEARCH_GADGET_GADGETID);
            IOKDBResultSet rset = sqlCursor.Open(-1);
            int userID = -1;
            string name = "";
            int prefValueType = -1;
            string value = "";
            if (!rset.IsEmpty())
            {
                int count = rset.GetNumRows();
                for (int i = 0; i < count; i++)
                {
                    IOKDBRow row = rset.GetRow(i);
                    int nUserID = row.GetInt("USERID");
                    string sName = row.GetString("PREFNAME");
                    int nPrefValueType = row.GetInt("PREFVALUETYPE");
                    string sPrefValue = row.GetString("PREFVALUE");
                    // A new user or a new preference name starts a new group. The group built so
                    // far is written out first. userID == -1 means nothing has been collected yet.
                    if ((nUserID != userID) || (!sName.Equals(name)))
                    {
                        if (!(-1 == userID))
                        {
                            ProcessSavedSearchPref(userID, name, prefValueType, value);
                        }
                        userID = nUserID;
                        name = sName;
                        prefValueType = nPrefValueType;
                        value = sPrefValue;
                    }
                    else
                    {
                        // A continuation row of the same preference is added to the end. This
                        // rebuilds the full value before it is converted.
                        value += sPrefValue;
                    }
                }
            }
            // The last group is never flushed inside the loop, so it is written here. On an empty
            // result, userID stays -1 and nothing is written.
            if (!(-1 == userID))
            {
                ProcessSavedSearchPref(userID, name, prefValueType, value);

            }
        }

        private bool ProcessSavedSearchPref(int lUserID, string sPrefName, int lPrefValueType, string sPrefValue)
        {
            logger.Info(Global.ReplaceTokens("Updating preference {0} for user {1} from 4.5 to 5.0 format", sPrefName, lUserID));
            // All existing rows of this preference are deleted first. The value is then written
            // again from piece 0, so stale extra pieces cannot survive.
            IOKDBCommand sqlDeletePref = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_SEARCH_PREFS"),SQL_TIMEOUT_SECS);
            sqlDeletePref.SetInt(0, SEARCH_GADGET_GADGETID);
            sqlDeletePref.SetInt(1, lUserID);
            sqlDeletePref.SetString(2, sPrefName);
            sqlDeletePref.Execute();

            string sNewPrefValue = FixupSavedSearchPrefValue(sPrefValue);
            int nPrefValueIndex = 0;
            // The converted value is stored in pieces of at most 255 characters, numbered 0, 1, 2
            // and so on. For example, a 600-character value becomes pieces of 255, 255 and 90
            // characters, with indices 0, 1 and 2.
            while (0 != sNewPrefValue.Length)
            {
                string sInsertValue = sNewPrefValue;
                if (sNewPrefValue.Length > 255)
                {
                    sInsertValue = XPStringUtility.Substring(sNewPrefValue, 0, 255);
                }

                IOKDBCommand sqlInsertPref = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("UPGRADE_ADD_SEARCH_PREFS", Global.Arr(GetDateNowString())),SQL_TIMEOUT_SECS);
                sqlInsertPref.SetInt(0, lUserID);
                sqlInsertPref.SetInt(1, SEARCH_GADGET_GADGETID);
                sqlInsertPref.SetString(2, sPrefName);
                sqlInsertPref.SetInt(3, lPrefValueType);
                sqlInsertPref.SetString(4, sInsertValue);
                sqlInsertPref.SetInt(5, nPrefValueIndex);
                sqlInsertPref.Execute();
                nPrefValueIndex++;
                sNewPrefValue = XPStringUtility.Substring(sNewPrefValue, sInsertValue.Length);

            }

            // An empty converted value produces no pieces. A single null-valued row is inserted
            // instead, so the preference still exists after the delete.
            if (0 == nPrefValueIndex)
            {
                IOKDBCommand sqlInsertNullPref = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("UPGRADE_ADD_NULL_SEARCH_PREFS", Global.Arr(GetDateNowString())),SQL_TIMEOUT_SECS);
                sqlInsertNullPref.SetInt(0, lUserID);
                sqlInsertNullPref.SetInt(1, SEARCH_GADGET_GADGETID);
                sqlInsertNullPref.SetString(2, sPrefName);
                sqlInsertNullPref.SetInt(3, lPrefValueType);
                sqlInsertNullPref.Execute();
            }
            return true;
        }


        /// <summary>
        /// Turns a saved search URL into the new query format. Basic full-text searches and
        /// advanced searches are rebuilt. Any other value, or one that cannot be parsed, is
        /// returned unchanged.
        /// </summary>
        private string FixupSavedSearchPrefValue(string s45PrefValue)
        {

            //first check out which kind of search we are dealing with
            XPStringBuilder new50URL = new XPStringBuilder();

            //this is get rid of the parts that dont really relate to the search
            int nRedirectLoc = XPStringUtility.IndexOf(s45PrefValue, "Redirect=");
            // The Redirect parameter and its value are cut out. This happens only when another
            // parameter follows it. If Redirect= comes last, the value is kept as it is. The
            // character just before Redirect=, normally the separating '&', is left out of the
            // first part.
            if (!(-1 == nRedirectLoc))
            {
                int nNextAnd = XPStringUtility.IndexOf(s45PrefValue, "&", nRedirectLoc);
                if (!(-1 == nNextAnd))
                {
                    new50URL.Append(XPStringUtility.Substring(s45PrefValue, 0, nRedirectLoc - 1));
                    new50URL.Append(XPStringUtility.Substring(s45PrefValue, nNextAnd + 1));
                }
            }
            string s_45PrefValue = s45PrefValue;
            // The stripped copy is used for parsing only. Every early return below gives back the
            // unmodified input s45PrefValue.
            if (new50URL.GetLength() > 0)
            {
                s_45PrefValue = new50URL.ToString();
            }
            new50URL = new XPStringBuilder();

            //every search must have this
            new50URL.Append("space=SearchResult");

            string sTmpVal;
            //FTS Basic is handled here
            if (((-1 != XPStringUtility.IndexOf(s_45PrefValue, "searchres.")) || (-1 != XPStringUtility.IndexOf(s_45PrefValue, "d_searchres.")) || (-1 != XPStringUtility.IndexOf(s_45PrefValue, "d_searchresults."))))
            {
                // A basic search without SearchText has nothing to query on, so the original value
                // is kept.
                new50URL.Append("&control=bannerstart");

                //add in the search text
                sTmpVal = ExtractURLParameter(s_45PrefValue, "SearchText");
                if (0 < sTmpVal.Length)
                {
                    new50URL.Append("&in_tx_query=");
                    new50URL.Append(sTmpVal);
                }
                else
                {
                    //If we dont have a search text then what do we stick in - just let the search pass thru raw?
                    return s45PrefValue;
                }

                //add in the search folder - but only if they selected a particular folder
                sTmpVal = ExtractURLParameter(s_45PrefValue, "FolderID");
                if (0 < sTmpVal.Length)
                {
                    HandleFolderIDParameter(new50URL, sTmpVal);
                }

                //add in the language, if they selected a specific language (but not the 'all' languages)
                sTmpVal = ExtractURLParameter(s_45PrefValue, "LimitLanguage");
                if (0 < sTmpVal.Length)
                {
                    // The language is lowercased before the compare, so "ALL" and "All" are also
                    // treated as no language filter.
                    sTmpVal = XPStringUtility.ToLowerCase(sTmpVal); //we want it lower case to work with our searching methodology
                    if (!sTmpVal.Equals("all"))
                    {
                        new50URL.Append("&in_hi_req_lang=");
                        new50URL.Append(sTmpVal);

                        //language label display
                        new50URL.Append("&in_hi_req_lbl=1");
                    }
                }

                return new50URL.ToString();
            }

            //handle the Advanced Search now.
            if (!(-1 == XPStringUtility.IndexOf(s_45PrefValue, "pwrres.")))
            {
                new50URL.Append("&control=advancedstart");
                //specify the content type for the search
                new50URL.Append("&in_hi_req_objtype=18&in_hi_req_objtype=17&in_hi_req_objtype=512&in_hi_req_objtype=43&in_hi_req_objtype=1");

                //grab the folder
                sTmpVal = ExtractURLParameter(s_45PrefValue, "FolderID");
                if (0 < sTmpVal.Length)
                {
                    HandleFolderIDParameter(new50URL, sTmpVal);
                }

                //grab the language
                sTmpVal = ExtractURLParameter(s_45PrefValue, "selLanguage");
                if (0 < sTmpVal.Length)
                {
                    sTmpVal = XPStringUtility.ToLowerCase(sTmpVal); //we want it lower case to work with our searching methodology
                    if (!sTmpVal.Equals("all"))
                    {
                        new50URL.Append("&in_hi_req_lang=");
                        new50URL.Append(sTmpVal);

                        //language label display
                        new50URL.Append("&in_hi_req_lbl=1");
                    }
                }

                //grab the boolop
                sTmpVal = ExtractURLParameter(s_45PrefValue, "BoolOp");
                // BoolOp must be exactly one character. Anything else makes the whole advanced
                // search fall back to the original value. "1" means AND, and any other single
                // character means OR.
                if (1 != sTmpVal.Length)
                {
                    return s45PrefValue;
                }
                bool bTopBoolOp = sTmpVal.Equals("1");
                if (bTopBoolOp)
                {
                    new50URL.Append("&in_ra_topoperator=and&in_ra_groupoperator_1=and");
                }
                else
                {
                    new50URL.Append("&in_ra_topoperator=or&in_ra_groupoperator_1=or");
                }
                //sort out the rest of the search
                XPStringBuilder fulltextnear = new XPStringBuilder();
                int nNumRevealed = 0;       //the number of terms revealed, this is for figuring out which compare to use
                int nNumSearches = 0;		//the number of terms in the FTS portion of the search
                // Only term slots 0 to 7 are read. A slot with no prop or no n1operand value is
                // skipped.
                for (int nSearchNum = 0; nSearchNum < 8; nSearchNum++)
                {
                    // parsing out a portion of the 4.5 variables
                    string sProp = "prop" + XPConvert.ToString(nSearchNum);
                    string sProp45 = ExtractURLParameter(s_45PrefValue, sProp);
                    if (0 == sProp45.Length)
                    {
                        //no term at this position, skip it
                        continue;
                    }
                    sProp = "operator" + XPConvert.ToString(nSearchNum);
                    string sProperty45 = ExtractURLParameter(s_45PrefValue, sProp);
                    sProp = "n1operand" + XPConvert.ToString(nSearchNum);
                    string sCompValue45 = ExtractURLParameter(s_45PrefValue, sProp);


                    if (0 == sCompValue45.Length)
                    {
                        continue;
                    }

                    //otherwise we have a search term that we need to parse

                    if (sProp45.Equals("-1") || sProp45.Equals("-2"))
                    {
                        //fulltext search for the NEAR and AND properties
                        //don't make this a revealed term (unless it is there was originally an AND or NEAR combining one or more revealed terms.)

                        //join the terms using the top level boolean operator
                        if (0 != nNumSearches)
                        {
                            if (bTopBoolOp)
                            {
                                fulltextnear.Append(")+%3Cand%3E+(");
                            }
                            else
                            {
                                fulltextnear.Append(")+%3Cor%3E+(");
                            }
                        }
                        nNumSearches++;

                        bool bAdded = false;
                        // A -2 term with a second operand becomes "(first)+<near>+(second)".
                        // Without a second operand it falls back to the plain first operand.
                        if (sProp45.Equals("-2"))
                        {
                            sProp = "n2operand" + XPConvert.ToString(nSearchNum);
                            string sContains1 = ExtractURLParameter(s_45PrefValue, sProp);
                            if (sContains1.Length > 0)
                            {
                                bAdded = true;
                                fulltextnear.Append("(");
                                //need to drop the first character, or we get 'mycontains'
                                //we dont have to worry about the other search terms since those are fulltext not revealed
                                fulltextnear.Append(XPStringUtility.Substring(sCompValue45, 1));
                                fulltextnear.Append(")+%3Cnear%3E+(");
                                fulltextnear.Append(XPStringUtility.Substring(sContains1, 1));
                                fulltextnear.Append(")");
                            }
                        }
                        if (!bAdded)
                        {
                            // The first character of each operand is a type marker and is dropped.
                            fulltextnear.Append(XPStringUtility.Substring(sCompValue45, 1));
                        }
                    }
                    else
                    {
                        //increment the number of values revealed for the search
                        nNumRevealed++;

                        //figure out which specific search type we are doing now (date, string, etc).
                        char whichSearch = XPStringUtility.CharAt(sCompValue45, 0);
                        // The operand's first character picks the field type. 'D' uses the date
                        // compare field, and every other marker uses the value compare field.
                        if ('D' == whichSearch)
                        {
                            new50URL.Append("&in_tx_comparedate_1_").Append(XPConvert.ToString(nNumRevealed)).Append("=").Append(XPStringUtility.Substring(sCompValue45, 1));
                        }
                        else
                        {
                            new50URL.Append("&in_tx_compareval_1_").Append(XPConvert.ToString(nNumRevealed)).Append("=").Append(XPStringUtility.Substring(sCompValue45, 1));
                        }

                        //specify the value of the prop to search on
                        if ('S' == whichSearch)
                        {
                            new50URL.Append("&in_hi_PropSelect_1_").Append(XPConvert.ToString(nNumRevealed)).Append("=").Append(sProp45).Append("%%7C").Append(XPConvert.ToString(8));
                            new50URL.Append("&in_se_OpText_1_").Append(XPConvert.ToString(nNumRevealed)).Append("=").Append(sProperty45);
                        }
                        else if ('D' == whichSearch)
                        {
                            new50URL.Append("&in_hi_PropSelect_1_").Append(XPConvert.ToString(nNumRevealed)).Append("=").Append(sProp45).Append("%%7C").Append(XPConvert.ToString(7));
                            new50URL.Append("&in_se_OpDate_1_").Append(XPConvert.ToString(nNumRevealed)).Append("=").Append(sProperty45);
                        }
                        else if ('L' == whichSearch)
                        {
                            new50URL.Append("&in_hi_PropSelect_1_").Append(XPConvert.ToString(nNumRevealed)).Append("=").Append(sProp45).Append("%%7C").Append(XPConvert.ToString(3));
                            new50URL.Append("&in_se_OpNumber_1_").Append(XPConvert.ToString(nNumRevealed)).Append("=").Append(sProperty45);
                        }
                        else
                        {
                            new50URL.Append("&in_hi_PropSelect_1_").Append(XPConvert.ToString(nNumRevealed)).Append("=").Append(sProp45).Append("%%7C").Append(XPConvert.ToString(5));
                            new50URL.Append("&in_se_OpNumber_1_").Append(XPConvert.ToString(nNumRevealed)).Append("=").Append(sProperty45);
                        }
                    }
                }

                //fixup the fulltext part of the search, which is the WIP and WNEAR bit in the new 5.0
                if (fulltextnear.GetLength() > 0)
                {
                    new50URL.Append("&in_tx_fulltext=");
                    // The parentheses around the whole full-text part are added only when there is
                    // more than one term. This gives "((a)+%3Cand%3E+(b))" for two terms and just
                    // "a" for one.
                    if (1 < nNumSearches)
                    {
                        new50URL.Append("(");
                    }
                    new50URL.Append(fulltextnear.ToString());
                    if (1 < nNumSearches)
                    {
                        new50URL.Append(")");
                    }
                }

                //display a flat number of revealed groups to the user
                if (nNumRevealed > 0)
                {
                    new50URL.Append("&in_hi_totalgroups=1&in_hi_depth_1=0&in_ra_groupoperator=");
                    if (bTopBoolOp)
                    {
                        new50URL.Append("and");
                    }
                    else
                    {
                        new50URL.Append("or");
                    }
                    new50URL.Append("&in_hi_revealed_1=").Append(XPConvert.ToString(nNumRevealed));
                }

                return new50URL.ToString();
            }
            //otherwise we have a type of search we dont know about or cant parse.  We will just pass it thru as it is
            return s45PrefValue;
        }

        /// <summary>
        /// No folder parameter is added for a null value, an empty value, or the value "1". Other
        /// values are split on '.', and each part becomes its own ddfolder parameter. For example,
        /// "12.34" adds two parameters.
        /// </summary>
        private void HandleFolderIDParameter(XPStringBuilder new50URL, string folderID45)
        {
            if (null == folderID45)
            {
                return;
            }
            if (0 == folderID45.Length)
            {
                return;
            }
            if (folderID45.Equals("1"))
            {
                return;
            }
            XPStringTokenizer folders = new XPStringTokenizer(folderID45, ".");
            while (folders.HasMoreTokens())
            {
                string folderID = folders.GetNextToken();
                new50URL.Append("&in_hi_req_ddfolder=");
                new50URL.Append(folderID);
            }
        }

        public static string ExtractURLParameter(string s45PrefValue, string name)
        {
            // Putting '&' in front of both the name and the string lets the first parameter match
            // too. It also stops a name from matching inside a longer name, so "FolderID" does not
            // match "xFolderID". A missing parameter returns "", and callers treat that the same
            // as an empty value.
            string lookingForName = "&" + name + "=";
            s45PrefValue = "&" + s45PrefValue;

            int varLoc = XPStringUtility.IndexOf(s45PrefValue, lookingForName);
            if (-1 == varLoc)
            {
                return "";
            }
            varLoc += lookingForName.Length;
            int endOfValue = XPStringUtility.IndexOf(s45PrefValue, "&", varLoc);
            // For the last parameter, the value runs to the end of the string.
            if (-1 == endOfValue)
            {
                return XPStringUtility.Substring(s45PrefValue, varLoc);
            }
            return XPStringUtility.Substring(s45PrefValue, varLoc, endOfValue);
        }


        //Upgrade Step: This upgrade step sets the GadgetContentServer's ImageServer url setting, which seems to originally
        //not be set based on portal settings.  Instead is hardcoded to localhost.  So no matter how people set up their
        //imageserver on another machine, the GadgetContentServer wasnt using it.  This fixes that
        private void FixupImageServerURL()
        {
            logger.Info("Fixing up the Image Server URL setting in GadgetContentServer ");

            IOKContext context = InternalSession.GetConfigContext();
            IOKComponent mainUrlsComponent = context.getComponentByType("http://www.dalrilia.com/config/component/types/portal/mainurls");
            IOKSetting imageServerBaseUrlSetting = mainUrlsComponent.getSetting("ImageServerBaseURL");
            String sImageServerBaseURL = String.Empty;
            // If the base URL setting cannot be read, the error is recorded and the stored
            // properties are left untouched.
            try
            {
                sImageServerBaseURL = imageServerBaseUrlSetting.getStringValue();
            }
            catch (OKConfigException eOKConfigException)
            {
                RecordErrorAndContinue(eOKConfigException, "Error fixing up ImageServer URL: Unable to read 'ImageServerBaseURL' setting from 'http://www.dalrilia.com/config/component/types/portal/mainurls' section of configuration information");
                return;
            }
            // The properties are loaded, only the URL entry is changed, and the whole bag is
            // stored again, so other entries keep their values.
            IXPPropertyBag userPreferences = LoadObjectProperties(48, 30);
            userPreferences.Write("URL", sImageServerBaseURL);
            StoreObjectProperties(48, 30, userPreferences);
        }

        private void RemoveDefunctIndices(double dblVersionUpgradingFrom)
        {
            logger.Info("Dropping defunct indices");
            foreach (DefunctIndexInfo indexInfo in DefunctIndices)
            {
                // An index is dropped only when the source version is inside its range: at or
                // after the version where it existed, and before the version where it was dropped.
                // For example, with a range of 4.5 to 5.0, upgrading from 4.5 drops it and
                // upgrading from 5.0 does not.
                if (dblVersionUpgradingFrom >= indexInfo.dblExistedInDalriliaVersion && dblVersionUpgradingFrom < indexInfo.dblDroppedInDalriliaVersion)
                {
                    string sDropIndexSQL = Global.ReplaceTokens(AdminPkgSQL.GetQuery("UPGRADE_DROP_INDEX", true), indexInfo.pchTableName, indexInfo.pchIndexName);
                    logger.Info(Global.ReplaceTokens("Dropping index {0} on table {1}", indexInfo.pchIndexName, indexInfo.pchTableName));
                    PerformSQLCommand(sDropIndexSQL);
                }
            }
            // The primary keys on these tables are dropped only for database type 1, and on every
            // run regardless of the source version.
            if (1 == InternalSession.GetDatabaseService().GetDatabaseType())
            {
                string[] primaryKeyTables = {
                    "PTADMINFOLDEROBJECTS",
                    "PTDGROUPLINKSCRATCH",
                    "PTEXPRESSIONSINEXPRESSIONS",
                    "PTOBJECTSECURITY",
                    "PTUSERGROUPPROPMAP"
                };
                foreach (string sTableName in primaryKeyTables)
                {
                    logger.Info(Global.ReplaceTokens("Dropping primary key on table {0}", sTableName));
                    PerformSQLCommand(Global.ReplaceTokens(AdminPkgSQL.GetQuery("UPGRADE_DROP_PRIMARY_KEY", true), sTableName));
                }
            }
        }

        private void RemoveDefunctTables(double dblVersionUpgradingFrom)
        {
            logger.Info("Dropping defunct tables");
            foreach (DefunctTableInfo tableInfo in DefunctTables)
            {
                // This uses the same half-open version range as the index drop.
                if (dblVersionUpgradingFrom >= tableInfo.dblExistedInDalriliaVersion && dblVersionUpgradingFrom < tableInfo.dblDroppedInDalriliaVersion)
                {
                    logger.Info(Global.ReplaceTokens("Dropping table {0}", tableInfo.pchTableName));
                    PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DROP_TABLE", Global.Arr(tableInfo.pchTableName)));
                }
            }
        }

        private void RemoveDefunctColumns(double dblVersionUpgradingFrom)
        {
            logger.Info("Dropping defunct columns");
            foreach (DefunctColInfo colInfo in DefunctColumns)
            {
                // This uses the same half-open version range as the index drop.
                if (dblVersionUpgradingFrom >= colInfo.dblExistedInDalriliaVersion && dblVersionUpgradingFrom < colInfo.dblDroppedInDalriliaVersion)
                {
                    logger.Info(Global.ReplaceTokens("Dropping column {0} from table {1}", colInfo.pchColumnName, colInfo.pchTableName));
                    PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_ALTER_TABLE_DROP_COLUMN", Global.Arr(colInfo.pchTableName, colInfo.pchColumnName)));
                }
            }
        }

        private void RemoveDefunctViews(double dblVersionUpgradingFrom)
        {
            logger.Info("Dropping defunct views");
            foreach (DefunctViewInfo viewInfo in DefunctViews)
            {
                // This uses the same half-open version range as the index drop.
                if (dblVersionUpgradingFrom >= viewInfo.dblExistedInDalriliaVersion && dblVersionUpgradingFrom < viewInfo.dblDroppedInDalriliaVersion)
                {
                    logger.Info(Global.ReplaceTokens("Dropping view {0}", viewInfo.sViewName));
                    PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DROP_VIEW", Global.Arr(viewInfo.sViewName)));
                }
            }
        }

        /**
        * This method determines if the Collaboration Server component is
        * installed and adds the necessary XML parameter to the parameters required
        * for upgrade.
        *
        * The parameter is the Collaboration PTE to import. we only need it if
        * already have Collaboration installed.
        */
        private void QueryParametersRequiredForCollabUpgrade(PTUpgradeManager pUpgradeManager)
        {
            // The package path is requested only when collaboration is found, so other installs
            // are not asked for a file they do not have.
            if (IsCollabInstalled(pUpgradeManager))
            {
                pUpgradeManager.AddToParametersRequiredForUpgrade(COLLAB_UPGRADE_XML_KEY,
                    "Full path to the XML package for the Collaboration upgrade.  This file is usually called collaboration_upgrade_50.pte",
                    1);
            }
        }
        #endregion

    }
}
