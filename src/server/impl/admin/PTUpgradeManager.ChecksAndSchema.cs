/*
 * Holds the schema-changing and pre-upgrade checking steps of the upgrade manager. Small helpers
 * turn column settings into SQL fragments (data type, width, null and unique clauses), and the
 * versioned routines use them to add, alter and delete columns and to create tables, each acting
 * only on entries whose version falls after the starting version and at or before the target. The
 * check routines scan preference tables and uniquely named object tables for duplicates and clean
 * up what the SQL can remove on its own. They turn whatever remains into multi-line messages
 * handed to RecordErrorAndContinue.
 */
namespace com.dalrilia.server.impl.admin
{
    using com.dalrilia.openfoundation.io;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openfoundation.xml.dom;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.openkernel.log;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.server.impl.directory;
    using com.dalrilia.server.impl.jobs;
    using com.dalrilia.server.impl.search;
    using com.dalrilia.server.impl.users;
    using System;

    public partial class PTUpgradeManager : PTBase, IPTUpgradeManager
    {
        /// <summary>
        /// Numeric type codes matched by CreateDatatypeStatement; every COL_DATATYPE code must stay
        /// distinct, since two equal values would give duplicate case labels and the switch would
        /// not compile.
        /// </summary>
        private const int COL_DATATYPE_INT = 1;
        private const int COL_DATATYPE_TINYINT = 3;

        /// <summary>
        /// Rebuilds the list of parameters the upgrade needs by passing this manager to each
        /// component in a fixed order, ending with the collaboration check.
        /// </summary>
        private void SetupRequiredParameters()
        {
            // Clearing first means a repeat call starts the collection from empty instead of
            // appending a second round of entries.
            m_arrRequiredUpgradeParameters.Clear();

            logger.Info("Querying ActivitySecurityManager for required parameters");
            PTActivitySecurityManager.QueryParametersRequiredForUpgrade(this);

            logger.Info("Querying SavedSearch for required parameters");
            PTSnapshotQuery.QueryParametersRequiredForUpgrade(this);

            logger.Info("Querying DataSource for required parameters");
            PTDataSource.QueryParametersRequiredForUpgrade(this);

            logger.Info("Querying AuthSource for required parameters");
            PTAuthSource.QueryParametersRequiredForUpgrade(this);

            logger.Info("Querying FederatedPortals for required parameters");
            PTFederatedPortal.QueryParametersRequiredForUpgrade(this);

            logger.Info("Querying PublicationsUpgrade for required parameters");
            PTPublicationsUpgrade.QueryParametersRequiredForUpgrade(this);

            logger.Info("Querying SearchMaintenance for required parameters");
            PTSearchMaintenance.QueryParametersRequiredForUpgrade(this);

            logger.Info("Querying Collaboration for required parameters");
            QueryParametersRequiredForCollabUpgrade(this);
        }

        /// <summary>
        /// Turns a width into a parenthesised size suffix for a column type, for example 255 gives
        /// "(255)".
        /// </summary>
        private string CreateWidthStatement(int iWidth)
        {
            // Zero or a negative width gives an empty string, so INTEGER columns (passed width 0
            // elsewhere in this code) get no size suffix.
            if (0 < iWidth)
            {
                return Global.ReplaceTokens("({0})", iWidth);
            }
            return "";
        }

        /// <summary>
        /// Maps a type code to the SQL type keyword placed in ALTER TABLE statements. The string,
        /// date and blob types come from AdminPkgSQL query text, and INTEGER and NCHAR are written
        /// in directly.
        /// </summary>
        private string CreateDatatypeStatement(int datatype)
        {
            switch (datatype)
            {
                case COL_DATATYPE_STRING:
                    return AdminPkgSQL.GetQuery("COL_DATATYPE_STRING", true);

                case COL_DATATYPE_INT:
                    return "INTEGER";

                case COL_DATATYPE_DATE:
                    return AdminPkgSQL.GetQuery("COL_DATATYPE_DATE", true);

                case COL_DATATYPE_TINYINT:
                    return "NCHAR";

                case COL_DATATYPE_BLOB:
                    return AdminPkgSQL.GetQuery("COL_DATATYPE_BLOB", true);

                default:
                    // Any code not listed stops the schema step with an exception rather than
                    // emitting a malformed statement.
                    throw ThrowException(Global.ReplaceTokens("ERROR in CreateDatatypeStatement, unrecognized type ({0})", datatype), -2147024809);
            }
        }

        /// <summary>
        /// Chooses the nullability keyword for a column definition; false gives "NOT NULL".
        /// </summary>
        private string CreateNullStatement(bool bAllowNull)
        {
            if (bAllowNull)
            {
                return "NULL";
            }
            return "NOT NULL";
        }

        /// <summary>
        /// The leading space lets the result be appended straight after a column definition; false
        /// adds nothing.
        /// </summary>
        private string CreateUniquenessConstraint(bool bUnique)
        {
            if (bUnique)
            {
                return " UNIQUE";
            }
            return "";
        }

        /// <summary>
        /// Both join helpers only fetch stored SQL text, so the join syntax is defined entirely by
        /// the AdminPkgSQL entries.
        /// </summary>
        private string GetRightOuterJoinString()
        {
            return AdminPkgSQL.GetQuery("RIGHT_OUTER_JOIN_STRING", true);
        }

        private string GetConditionalRightOuterJoinString()
        {
            return AdminPkgSQL.GetQuery("CONDITIONAL_RIGHT_OUTER_JOIN_STRING", true);
        }

        /// <summary>
        /// Closes the error log under the shared lock and reports whether any errors were recorded
        /// during the run.
        /// </summary>
        private bool CloseErrorRecord()
        {
            lock (GetSynchronizeLock())
            {
                if (null != m_fileErrorLog)
                {
                    m_fileErrorLog.Close();
                    // Nulling the field makes a second call skip the close and just return the
                    // flag again.
                    m_fileErrorLog = null;
                }
                return m_bErrorsRecorded;
            }
        }

        /// <summary>
        /// Linear search for the first parameter whose key equals sKey by case-sensitive string
        /// comparison; returns its index, or -1 when none matches or the list is empty.
        /// </summary>
        private int FindParameter(string sKey, XPArrayList parrToSearch)
        {
            for (int i = 0, cnt = parrToSearch.GetSize(); i < cnt; i++)
            {
                PTUpgradeParameter param = (PTUpgradeParameter)parrToSearch.GetElement(i);
                if (param.m_sKey.Equals(sKey))
                {
                    return i;
                }
            }

            // We didn't find it
            return -1;
        }

        /// <summary>
        /// Checks only that the file parses as XML; the loaded document is discarded.
        /// </summary>
        private bool ValidateXMLFile(XPFile file)
        {
            try
            {
                XPDocument doc = XPBuilder.LoadDocument(file.GetFullPath());
                return true;
            }
            catch (XPException exept)
            {
                // Only XPException is caught and turned into false with a logged error; other
                // exceptions reach the caller.
                logger.Error(exept, Global.ReplaceTokens("ERROR in ValidateXMLFile while validating file {0}", file.GetFullPath()));
                return false;
            }
        }

        /// <summary>
        /// Removes exact duplicate rows from the three preference tables and reports any duplicates
        /// that remain. The PageNumber columns are updated first so the duplicate queries run
        /// against those updated values.
        /// </summary>
        private void CheckPreferenceUniqueness()
        {
            logger.Info("Updating the PTMyPagesPrefs.PageNumber column");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_MYPAGESPREFS_PAGENUM_NOTNULL"));

            logger.Info("Updating the PTCommPrefs.PageNumber column");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_COMMPREFS_PAGENUM_NOTNULL"));

            logger.Info("Updating the PTMyCommPrefs.PageNumber column");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_MYCOMMPREFS_PAGENUM_NOTNULL"));

            // Create a staging table for the uniqueness-violating MyPagesPrefs records
            string sTableName = "PTMYPAGESPREFS_DUPS";
            // The staging table has no primary key and no index, so it can hold the repeated rows
            // the duplicate query copies into it.
            bool bPrimaryKey = false;
            bool bIndex = false;
            double lVersion = DB_VERSION_CONSTANT_4_5_WS;
            NewColInfo[] cols = new NewColInfo[6];
            cols[0] = new NewColInfo("USERID", 1, 0, true, false);
            cols[1] = new NewColInfo("GADGETID", 1, 0, true, false);
            cols[2] = new NewColInfo("PREFNAME", 0, 255, true, false);
            cols[3] = new NewColInfo("PREFVALUETYPE", 1, 0, true, false);
            cols[4] = new NewColInfo("PREFVALUE", 0, 255, true, false);
            cols[5] = new NewColInfo("PAGENUMBER", 1, 0, true, false);
            NewTableInfo info = new NewTableInfo(sTableName, bPrimaryKey, bIndex, lVersion, cols);
            // The table must exist before the copy query below, which fills it.
            AddNewTable(info);

            // Insert all "true duplicates" into the staging table,
            // allowing us to easily remove these duplicates
            int numTrueDups = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_COPY_MYPAGESPREFS_TRUE_DUPS"));
            // Removal and restore run only when the copy affected at least one row. Restore runs
            // after removal, while the staging table still exists, which is why the drop comes
            // after both.
            if (0 < numTrueDups)
            {
                // The returned counts are assigned but not used for any decision.
                int deleted = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_REMOVE_MYPAGESPREFS_TRUE_DUPS"));
                deleted = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_RESTORE_MYPAGESPREFS_TRUE_DUPS"));
            }

            // Drop the staging table
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DROP_TABLE", Global.Arr("PTMYPAGESPREFS_DUPS")));


            // Report any remaining MyPagesPrefs duplicates -- these are duplicates
            // whose IDs differ, so they cannot be simply removed / regenerated
            IOKDBCursor curDups = m_InternalSession.CreateCursor(
                AdminPkgSQL.GetQuery("UPGRADE_SELECT_COUNT_SUBQUERY", Global.Arr(AdminPkgSQL.GetQuery("UPGRADE_SELECT_MYPAGESPREFS_DUPS", true))),
                SQL_TIMEOUT_SECS);
            // The count query wraps the duplicate SELECT, so it returns one row whose first column
            // is the number of remaining duplicates. An empty result is treated like a zero count.
            IOKDBResultSet dupset = curDups.Open(-1);
            if (!dupset.IsEmpty())
            {
                int cnt = dupset.GetRow(0).GetInt(0);
                if (0 < cnt)
                {
                    // The report receives the same SELECT text that was counted, so the message
                    // shows the exact query that finds the rows.
                    ReportDupPrefs("PTMYPAGESPREFS", AdminPkgSQL.GetQuery("UPGRADE_SELECT_MYPAGESPREFS_DUPS", true));
                }
            }


            // Create a staging table for the uniqueness-violating CommPrefs records
            sTableName = "PTCOMMPREFS_DUPS";
            bPrimaryKey = false;
            bIndex = false;
            lVersion = DB_VERSION_CONSTANT_4_5_WS;
            // Same staging sequence as for MyPagesPrefs, keyed on COMMUNITYID instead of USERID.
            cols = new NewColInfo[6];
            cols[0] = new NewColInfo("COMMUNITYID", 1, 0, true, false);
            cols[1] = new NewColInfo("GADGETID", 1, 0, true, false);
            cols[2] = new NewColInfo("PREFNAME", 0, 255, true, false);
            cols[3] = new NewColInfo("PREFVALUETYPE", 1, 0, true, false);
            cols[4] = new NewColInfo("PREFVALUE", 0, 255, true, false);
            cols[5] = new NewColInfo("PAGENUMBER", 1, 0, true, false);
            info = new NewTableInfo(sTableName, bPrimaryKey, bIndex, lVersion, cols);
            AddNewTable(info);

            // Insert all "true duplicates" into the staging table,
            // allowing us to easily remove these duplicates
            int num = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_COPY_COMMPREFS_TRUE_DUPS"));
            if (0 < num)
            {
                int deleted = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_REMOVE_COMMPREFS_TRUE_DUPS"));
                deleted = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_RESTORE_COMMPREFS_TRUE_DUPS"));
            }

            // Drop the staging table
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DROP_TABLE", Global.Arr("PTCOMMPREFS_DUPS")));

            // Report any remaining CommPrefs duplicates -- these are duplicates
            // whose IDs differ, so they cannot be simply removed / regenerated
            curDups = m_InternalSession.CreateCursor(
                AdminPkgSQL.GetQuery("UPGRADE_SELECT_COUNT_SUBQUERY", Global.Arr(AdminPkgSQL.GetQuery("UPGRADE_SELECT_COMMPREFS_DUPS", true))),
                SQL_TIMEOUT_SECS);
            dupset = curDups.Open(-1);
            if (!dupset.IsEmpty())
            {
                int cnt = dupset.GetRow(0).GetInt(0);
                if (0 < cnt)
                {
                    ReportDupPrefs("PTCOMMPREFS", AdminPkgSQL.GetQuery("UPGRADE_SELECT_COMMPREFS_DUPS", true));
                }
            }


            // Create a staging table for the uniqueness-violating MyCommPrefs records
            sTableName = "PTMYCOMMPREFS_DUPS";
            bPrimaryKey = false;
            bIndex = false;
            lVersion = DB_VERSION_CONSTANT_4_5_WS;
            // This table has seven columns because its rows carry both USERID and COMMUNITYID.
            cols = new NewColInfo[7];
            cols[0] = new NewColInfo("USERID", 1, 0, true, false);
            cols[1] = new NewColInfo("COMMUNITYID", 1, 0, true, false);
            cols[2] = new NewColInfo("GADGETID", 1, 0, true, false);
            cols[3] = new NewColInfo("PREFNAME", 0, 255, true, false);
            cols[4] = new NewColInfo("PREFVALUETYPE", 1, 0, true, false);
            cols[5] = new NewColInfo("PREFVALUE", 0, 255, true, false);
            cols[6] = new NewColInfo("PAGENUMBER", 1, 0, true, false);
            info = new NewTableInfo(sTableName, bPrimaryKey, bIndex, lVersion, cols);
            AddNewTable(info);

            // Insert all "true duplicates" into the staging table,
            // allowing us to easily remove these duplicates
            int numCommDups = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_COPY_MYCOMMPREFS_TRUE_DUPS"));
            if (0 < numCommDups)
            {
                int deleted = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_REMOVE_MYCOMMPREFS_TRUE_DUPS"));
                deleted = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_RESTORE_MYCOMMPREFS_TRUE_DUPS"));
            }

            // Drop the staging table
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DROP_TABLE", Global.Arr("PTMYCOMMPREFS_DUPS")));

            // Report any remaining MyCommPrefs duplicates -- these are duplicates
            // whose IDs differ, so they cannot be simply removed / regenerated
            curDups = m_InternalSession.CreateCursor(
                AdminPkgSQL.GetQuery("UPGRADE_SELECT_COUNT_SUBQUERY", Global.Arr(AdminPkgSQL.GetQuery("UPGRADE_SELECT_MYCOMMPREFS_DUPS", true))),
                SQL_TIMEOUT_SECS);
            dupset = curDups.Open(-1);
            if (!dupset.IsEmpty())
            {
                int cnt = dupset.GetRow(0).GetInt(0);
                if (0 < cnt)
                {
                    ReportDupPrefs("PTMYCOMMPREFS", AdminPkgSQL.GetQuery("UPGRADE_SELECT_MYCOMMPREFS_DUPS", true));
                }
            }
        }

        /// <summary>
        /// Builds a multi-line message naming the table and embedding the SQL that lists its
        /// remaining duplicates, then passes it to RecordErrorAndContinue.
        /// </summary>
        private void ReportDupPrefs(string sTableName, string sSQL)
        {
            var str = new XPStringBuilder();
            str.Append(XPSystem.NewLine());
            str.Append("The upgrade has detected that some preferences").Append(XPSystem.NewLine());
            str.Append("in the ").Append(sTableName).Append(" table violate 6.0").Append(XPSystem.NewLine());
            str.Append("uniqueness constraints.").Append(XPSystem.NewLine());
            str.Append(XPSystem.NewLine());
            str.Append("To get a complete list of the disallowed").Append(XPSystem.NewLine());
            str.Append("duplicates, run this SQL:").Append(XPSystem.NewLine());
            str.Append(XPSystem.NewLine());
            str.Append(sSQL).Append(XPSystem.NewLine());
            str.Append(XPSystem.NewLine());
            str.Append("Correct the duplicates by removing unwanted").Append(XPSystem.NewLine());
            str.Append("values and re-run the upgrade").Append(XPSystem.NewLine());
            str.Append(XPSystem.NewLine());

            RecordErrorAndContinue(str.ToString());
        }

        /// <summary>
        /// Collects objects whose names repeat within a folder, for each class marked
        /// bRequiresUniqueNames, and reports them together. The whole check runs only when the
        /// database type is 1; for other types nothing is queried or reported.
        /// </summary>
        private void CheckForDuplicateObjectNames()
        {

            if (1 == InternalSession.GetDatabaseService().GetDatabaseType())
            {
                logger.Info("Checking for duplicate names");

                // this array list holds objects of type DisallowedDupNameInfo
                var arrDisallowed = new XPArrayList();

                // The catalogs are opened lazily on first need and then reused for every later
                // class and row, so each is fetched at most once per call.
                IPTCatalog objCat = null;
                IPTAdminCatalog objAdCat = null;

                for (int i = 0; i < arrClasses.Length; i++)
                {
                    ClassInfo classInfo = arrClasses[i];
                    if (classInfo.bRequiresUniqueNames)
                    {
                        logger.Info(Global.ReplaceTokens("Checking for duplicate names in table {0}", classInfo.pchTableName));

                        string sql;
                        // Class ID 18 switches to card-specific queries, which do not group by
                        // folder and produce no path.
                        bool bIsCardClassID = (18 == classInfo.lClassID ? true : false);
                        if (bIsCardClassID)
                        {
                            sql = AdminPkgSQL.GetQuery("UPGRADE_SELECT_DUP_CARD_NAMES", Global.Arr(classInfo.pchNameCol, classInfo.pchTableName));
                        }
                        else
                        {
                            sql = AdminPkgSQL.GetQuery("UPGRADE_SELECT_DUP_NAMES", Global.Arr(classInfo.pchNameCol, classInfo.pchFolderIDCol, classInfo.pchTableName));
                        }

                        IOKDBCursor curTableNames = m_InternalSession.CreateCursor(sql, SQL_TIMEOUT_SECS);
                        // Each row of this result is one duplicate group: column 0 holds the
                        // lower-cased name and column 1 the folder ID.
                        IOKDBResultSet setTableDups = curTableNames.Open(-1);
                        for (int row = 0, cnt = setTableDups.GetNumRows(); row < cnt; row++)
                        {
                            IOKDBRow dupRow = setTableDups.GetRow(row);

                            string sLowerName = dupRow.GetString(0);
                            int lFolderID = dupRow.GetInt(1);
                            logger.Info(Global.ReplaceTokens("Found duplicates with LOWER name {0} in folder {1}", sLowerName, lFolderID));

                            string sql2;
                            if (bIsCardClassID)
                            {
                                sql2 = AdminPkgSQL.GetQuery("UPGRADE_SELECT_MATCHING_CARD_NAMES", Global.Arr(classInfo.pchNameCol, classInfo.pchFolderIDCol, classInfo.pchTableName));
                            }
                            else
                            {
                                sql2 = AdminPkgSQL.GetQuery("UPGRADE_SELECT_MATCHING_NAMES", Global.Arr(classInfo.pchNameCol, classInfo.pchFolderIDCol, classInfo.pchTableName));
                            }
                            IOKDBCursor curDups = m_InternalSession.CreateCursor(sql2, SQL_TIMEOUT_SECS);
                            // Parameter 0 always binds the lower-cased name; the folder ID is
                            // bound as parameter 1 only for non-card classes, because the card
                            // query has no folder filter.
                            curDups.SetString(0, sLowerName);
                            if (!bIsCardClassID)
                            {
                                curDups.SetInt(1, lFolderID);
                            }
                            IOKDBResultSet setDups = curDups.Open(-1);

                            // loop over the memebers of this set and print out their names
                            var alNames = new XPArrayList();
                            // Collects the actual stored names in the group, so a message can
                            // list, for example, both "HR" and "Hr".
                            for (int curRow = 0; curRow < setDups.GetNumRows(); curRow++)
                            {
                                IOKDBRow newRow = setDups.GetRow(curRow);
                                alNames.Add(newRow.GetString(0));
                                logger.Info(Global.ReplaceTokens("Full name for {0} is {1}", curRow, newRow.GetString(0)));
                            }

                            // Now find the path to the folder
                            string sPath = null;
                            // Class ID 17 resolves its path through the regular catalog; other
                            // non-card classes use the admin catalog.
                            if (17 == classInfo.lClassID)
                            {
                                try
                                {
                                    if (null == objCat)
                                    {
                                        objCat = GetInternalSession().GetSession().GetCatalog();
                                    }
                                    IPTFolder objFol = objCat.OpenFolder(lFolderID, false);
                                    sPath = objFol.GetPath();
                                }
                                catch (XPException exept)
                                {
                                    // A failed lookup is recorded and sPath stays null, so the
                                    // group is still reported, only without a path line.
                                    RecordErrorAndContinue(exept, "Error getting path for folder " + XPConvert.ToString(lFolderID));
                                }
                            }
                            else if (bIsCardClassID)
                            {
                                // no path
                                sPath = null;
                            }
                            else
                            {
                                try
                                {
                                    // In the case of the pages table, this might be the Temp folder
                                    // owned by some user, and that folder's folder ID is actually the
                                    // *negation* of the user's ID.
                                    if ((514 == classInfo.lClassID) && (lFolderID < 0))
                                    {
                                        // For example, a folder ID of -42 produces "[page owned by
                                        // user 42]" without opening any folder.
                                        int lUserID = -lFolderID;
                                        sPath = "[page owned by user " + XPConvert.ToString(lUserID) + "]";
                                    }
                                    else
                                    {
                                        if (null == objAdCat)
                                        {
                                            objAdCat = GetInternalSession().GetSession().GetAdminCatalog();
                                        }
                                        IPTAdminFolder objFol = objAdCat.OpenAdminFolder(lFolderID, false);
                                        sPath = objFol.GetPath();
                                    }
                                }
                                catch (XPException exept)
                                {
                                    RecordErrorAndContinue(exept, "Error getting path for admin folder " + XPConvert.ToString(lFolderID) + " for table " + classInfo.pchTableName);
                                }
                            }

                            // One entry is added per duplicate group, so a folder holding two
                            // clashing name groups yields two entries.
                            DisallowedDupNameInfo dupInfo = new DisallowedDupNameInfo();
                            dupInfo.sObjectType = classInfo.pchClassDesc;
                            dupInfo.alObjectNames = alNames;
                            dupInfo.sPath = sPath;
                            arrDisallowed.Add(dupInfo);
                        }
                    }
                }

                // If we found offending objects, get out and describe them
                PrintInfoAboutDupObjNames(arrDisallowed.ToArray());
            }
        }

        /// <summary>
        /// Formats every duplicate-name group into one message and records it with
        /// RecordErrorAndContinue; an empty array records nothing.
        /// </summary>
        private void PrintInfoAboutDupObjNames(object[] arrProblemsFound)
        {
            if (0 < arrProblemsFound.Length)
            {
                var str = new XPStringBuilder();
                str.Append("The upgrade has detected that").Append(XPSystem.NewLine());
                str.Append("some objects contain names that violate Dalrilia 6.0").Append(XPSystem.NewLine());
                str.Append("naming uniqueness requirements.").Append(XPSystem.NewLine());
                str.Append(XPSystem.NewLine());
                str.Append("In Dalrilia 6.0, many objects must be uniquely named within").Append(XPSystem.NewLine());
                str.Append("Administrative Folders in a case insensitive manner (e.g. a ").Append(XPSystem.NewLine());
                str.Append("single folder cannot contain two objects of the same type").Append(XPSystem.NewLine());
                str.Append("called “HR” and “Hr”)  Previous versions of Dalrilia").Append(XPSystem.NewLine());
                str.Append("allowed duplicate names that differed only in case (e.g.").Append(XPSystem.NewLine());
                str.Append("a single folder could contain “HR” and “Hr”, but could").Append(XPSystem.NewLine());
                str.Append("not contain two objects of the same type if both were").Append(XPSystem.NewLine());
                str.Append("named “HR”.)").Append(XPSystem.NewLine());
                str.Append(XPSystem.NewLine());
                str.Append("To correct this, please resolve the following conflicts in").Append(XPSystem.NewLine());
                str.Append("your pre-upgrade system and re-run your upgrade:").Append(XPSystem.NewLine());
                for (int i = 0; i < arrProblemsFound.Length; i++)
                {
                    DisallowedDupNameInfo dupInfo = (DisallowedDupNameInfo)arrProblemsFound[i];
                    str.Append(XPSystem.NewLine());
                    str.Append("Object Type: ").Append(dupInfo.sObjectType).Append(XPSystem.NewLine());
                    str.Append("Object Names: “");
                    // Names are joined inside curly quotes, for example names HR and Hr give “HR”,
                    // “Hr”.
                    for (int curName = 0; curName < dupInfo.alObjectNames.GetSize(); curName++)
                    {
                        if (0 < curName)
                        {
                            str.Append("”, “");
                        }
                        str.Append(dupInfo.alObjectNames.GetElement(curName));
                    }
                    str.Append("”").Append(XPSystem.NewLine());
                    // The path line is written only when a path was resolved, but the trailing
                    // newline is always added so the entries stay separated.
                    if (null != dupInfo.sPath)
                    {
                        str.Append("Path to objects: ").Append(dupInfo.sPath);
                    }
                    str.Append(XPSystem.NewLine());
                }

                RecordErrorAndContinue(str.ToString());
            }
        }

        /// <summary>
        /// Joins class ID and category with one space, for example 20 and "Users" give "20 Users".
        /// </summary>
        private string CreateAdminFolderHashKey(int lClassID, string sCategoryName)
        {
            return XPConvert.ToString(lClassID) + " " + sCategoryName;
        }

        /// <summary>
        /// Adds every listed column whose version is after dblVersionFrom and no later than
        /// dblVersionTo. For example, going from 5.0 to 6.0 skips a 5.0 column but adds 5.5 and 6.0
        /// columns.
        /// </summary>
        private void AddInsertedColumns(double dblVersionFrom, double dblVersionTo)
        {
            int numCols = InsertedColumns.Length;
            for (int i = 0; i < numCols; i++)
            {
                InsertedColInfo info = InsertedColumns[i];
                if (info.fDalriliaVersion > dblVersionFrom && info.fDalriliaVersion <= dblVersionTo)
                {
                    string sQuery = AdminPkgSQL.GetQuery("ALTER_TABLE_ADD_COL");
                    // The ALTER_TABLE_ADD_COL template is filled with table, column, type keyword
                    // and width suffix in that order.
                    string sql = Global.ReplaceTokens(sQuery, info.pchTableName, info.pchColumnName, CreateDatatypeStatement(info.Datatype), CreateWidthStatement(info.lWidth));
                    logger.Info(Global.ReplaceTokens("Adding new column {0} to table {1}", info.pchColumnName, info.pchTableName));
                    PerformSQLCommand(sql);

                    // If there's a default value (special-cased dates too)
                    // set that value for the newly created column
                    if ((null != info.pchDefaultVal) || (COL_DATATYPE_DATE == info.Datatype && info.bSetDateNow))
                    {
                        string sDefVal = "";
                        if ((COL_DATATYPE_DATE == info.Datatype && info.bSetDateNow))
                        {
                            sDefVal = GetDateNowString();
                        }
                        else if (null != info.pchDefaultVal)
                        {
                            sDefVal = info.pchDefaultVal;
                        }
                        logger.Info(Global.ReplaceTokens("Setting column {0}.{1} to default value {2}", info.pchTableName, info.pchColumnName, sDefVal));
                        PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_SET_VAL_FOR_COL", Global.Arr(info.pchTableName, info.pchColumnName, sDefVal)));
                    }


                    // If the column needs to be policed for NULL values, do that
                    if (!info.bAllowNULL)
                    {
                        if (null == info.pchDefaultVal)
                        {
                            logger.Info(Global.ReplaceTokens("In AddInsertedColumns, column {0} in table {1} is NOT NULL but doesn't have default value", info.pchColumnName, info.pchTableName));
                        }
                        string sqlPolice = AdminPkgSQL.GetQuery("ALTER_TABLE_SET_COL_NOT_NULL");
                        string real = Global.ReplaceTokens(sqlPolice, info.pchTableName, info.pchColumnName, CreateDatatypeStatement(info.Datatype), CreateWidthStatement(info.lWidth));
                        logger.Info(Global.ReplaceTokens("Setting column {0}.{1} to disallow NULL values", info.pchTableName, info.pchColumnName));
                        PerformSQLCommand(real);
                    }
                }
            }
        }


        /// <summary>
        /// Runs fixed column changes chosen by the version range rather than by a table.
        /// </summary>
        private void AlterExistingColumns(double dblVersionFrom, double dblVersionTo)
        {
            // Runs only when the upgrade crosses 5.0, for example 4.5 to 6.0, but not 5.0 to 6.0.
            if ((5.0 <= dblVersionTo) && (5.0 > dblVersionFrom))
            {
                var sqlBothLearnedNull_AllowNull = Global.ReplaceTokens(AdminPkgSQL.GetQuery("ALTER_TABLE_SET_COL_NULL"), "PTUSERGROUPS", "GROUPTYPE", CreateDatatypeStatement(COL_DATATYPE_INT), CreateWidthStatement(0));
                logger.Info("Setting column PTUSERGROUPS.GROUPTYPE to allow NULL values");
                PerformSQLCommand(sqlBothLearnedNull_AllowNull);
            }

            // This condition checks only the target, so it runs for any upgrade ending at 6.0 or
            // later, whatever the starting version.
            if (6.0 <= dblVersionTo)
            {
                // DEFAULTPAGENAME column is widened to STRING(255)
                var sqlWidenDefaultPageName = Global.ReplaceTokens(AdminPkgSQL.GetQuery("ALTER_TABLE_ALTER_COL_TYPE"), Global.Arr("PTPAGETEMPLATES", "DEFAULTPAGENAME", CreateDatatypeStatement(COL_DATATYPE_STRING), CreateWidthStatement(255), "NOT NULL"));
                logger.Info("Setting width of PTPAGETEMPLATES.DEFAULTPAGENAME column");
                PerformSQLCommand(sqlWidenDefaultPageName);
            }
        }

        /// <summary>
        /// Drops each listed column in the same version window used for inserted columns: after the
        /// starting version and up to and including the target.
        /// </summary>
        private void DeleteExistingColumns(double dblVersionFrom, double dblVersionTo)
        {
            // The template is fetched once and filled per column with table then column name.
            string sql = AdminPkgSQL.GetQuery("ALTER_TABLE_DROP_COL");
            int cnt = DeletedColumns.Length;
            for (int i = 0; i < cnt; i++)
            {
                DeletedColInfo info = DeletedColumns[i];
                if ((info.fDalriliaVersion > dblVersionFrom) && (info.fDalriliaVersion <= dblVersionTo))
                {
                    var realSql = Global.ReplaceTokens(sql, info.pchTableName, info.pchColumnName);
                    logger.Info("Deleting column " + info.pchColumnName + " from table " + info.pchTableName);
                    PerformSQLCommand(realSql);
                }
            }
        }

        /// <summary>
        /// Renames tables whose upper-cased name starts with "PT" to that upper-cased form; runs
        /// only for database type 2.
        /// </summary>
        private void CorrectTableNames()
        {
            if (2 == InternalSession.GetDatabaseService().GetDatabaseType())
            {
                IOKDBCursor curTableNames = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery("UPGRADE_SELECT_EXISTING_TABLES"), SQL_TIMEOUT_SECS);
                IOKDBResultSet setTableNames = curTableNames.Open(-1);
                if (!setTableNames.IsEmpty())
                {
                    for (int i = 0, num = setTableNames.GetNumRows(); i < num; i++)
                    {
                        IOKDBRow rowName = setTableNames.GetRow(i);
                        string sName = rowName.GetString(0);

                        // Despite its name, lowerName holds the upper-cased table name, and that
                        // is the name used for the rename.
                        string lowerName = XPStringUtility.ToUpperCase(sName);

                        // Tables that begin with PT are Dalrilia tables, and thus can
                        // be expected to follow our naming convention - correct the case
                        if (XPStringUtility.StartsWith(lowerName, "PT"))
                        {
                            // Don't waste effort if it's already like us
                            if (0 != XPStringUtility.Compare(sName, lowerName))
                            {
                                PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CHANGE_TABLE_NAME", Global.Arr(sName, lowerName)));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Creates each listed table whose version is after dblVersionFrom and at or before
        /// dblVersionTo, in list order.
        /// </summary>
        private void AddNewTables(double dblVersionFrom, double dblVersionTo)
        {
            var cnt = NewTables.Length;
            for (int i = 0; i < cnt; i++)
            {
                var info = NewTables[i];
                if ((info.fDalriliaVersion > dblVersionFrom) && (info.fDalriliaVersion <= dblVersionTo))
                {
                    AddNewTable(info);
                }
            }
        }
    }
}
