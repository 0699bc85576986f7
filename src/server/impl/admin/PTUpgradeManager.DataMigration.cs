/*
 * Migrates the portal database's contents from an older version to a newer one. Each step either
 * runs SQL templates looked up by key in AdminPkgSQL through PerformSQLCommand, or opens cursors
 * and commands on m_InternalSession. Seed rows are inserted or updated according to the versions
 * in which each row and column appeared. Separate steps move pages and prefs, add device user
 * interfaces, assign migration GUIDs, reset object counters, fill not-null columns and turn
 * categories into admin folders. ConnectDalriliaAPI assigns m_InternalSession, so it has to run
 * before any step that uses that session or builds a PTAdminCatalog.
 */
namespace com.dalrilia.server.impl.admin
{
    public partial class PTUpgradeManager: com.dalrilia.server.impl.core.PTBase, IPTUpgradeManager
	{
        /// <summary>
        /// Walks every row of every seed array and picks one action per row. A row whose
        /// fDalriliaVersion is above dblVersionFrom is inserted whole. An older row only has its
        /// changed columns updated, matched on its key columns. For example, upgrading from 5.0 to
        /// 6.0, a 5.5 row is inserted, a 4.0 row with a column added in 5.5 gets an UPDATE of that
        /// column, a 4.0 row with no changes is skipped, and a 6.5 row is skipped. Each row's
        /// failure is caught on its own, so later rows still run.
        /// </summary>
        private void LoadSeedInfo(System.Double dblVersionFrom, System.Double dblVersionTo, PTUpgradeSeedRowInfo[][] arrSeedRowInfoArrays)
        {
            for (int i = 0; i < arrSeedRowInfoArrays.Length; i++)
            {
                PTUpgradeSeedRowInfo[] arrRowsToLoad = arrSeedRowInfoArrays[i];
                for (int j = 0; j < arrRowsToLoad.Length; j++)
                {
                    PTUpgradeSeedRowInfo rowInfo = arrRowsToLoad[j];
                    // Rows newer than the target version do not belong to it; a row equal to
                    // dblVersionTo is still loaded.
                    if (rowInfo.fDalriliaVersion > dblVersionTo)
                        continue;

                    // The table name is compared without regard to case, so any spelling of this
                    // table is skipped here.
                    if (com.dalrilia.openfoundation.util.XPStringUtility.EqualsIgnoreCase(rowInfo.pchTableName, "PTDTMIDENTIFIERS"))
                        continue; //PTDTMIDENTIFIERS get bootstrap seed data only
                    // Set before the try so the catch-all at the end can log the statement text,
                    // which is still empty if the failure happened before a statement was built.
                    System.String sStatement = "";
                    try
                    {
                        // Handed to each GetPlaceholderString call while the clauses are built,
                        // then passed as the parameter array of the executed statement, so
                        // placeholders and values share one order.
                        com.dalrilia.openfoundation.util.XPArrayList seedDataParams = new com.dalrilia.openfoundation.util.XPArrayList();
                        // A row introduced after the source version is inserted whole;
                        // any older row is only updated, in the columns that changed between the
                        // two versions.
                        if (rowInfo.fDalriliaVersion > dblVersionFrom)
                        {
                            // These three strings grow in step: the column names, their
                            // placeholders, and readable values used only for the log line.
                            System.String sPrimaryKeyStatement = "";
                            System.String sSetClauseExcludingKey = "";
                            System.String sPlaceholderValueList = "";

                            System.Int32 cColumns = rowInfo.pColumns.Length;
                            for (int k = 0; k < cColumns; k++)
                            {
                                PTUpgradeSeedItemInfo fieldInfo = rowInfo.pColumns[k];
                                // Every column up to the target version goes into the insert, not
                                // only the columns new since dblVersionFrom; columns newer than
                                // the target are left out.
                                if (fieldInfo.fDalriliaVersion <= dblVersionTo)
                                {
                                    if (k > 0)
                                    {
                                        sPrimaryKeyStatement += ",\n\t";
                                        sSetClauseExcludingKey += ",\n\t";
                                        sPlaceholderValueList += ",\n\t";
                                    }

                                    sPrimaryKeyStatement += fieldInfo.pchColumnName;
                                    sSetClauseExcludingKey += GetPlaceholderString(fieldInfo, seedDataParams);
                                    sPlaceholderValueList += GetValueForTracing(fieldInfo);
                                }
                            }

                            // With no qualifying column there is nothing to insert; continue moves
                            // to the next seed row without running anything.
                            if (sSetClauseExcludingKey.Length == 0 || 0 == sPrimaryKeyStatement.Length)
                                continue;

                            logger.Info("Inserting seed data with values " + sPlaceholderValueList + " for columns " + sPrimaryKeyStatement + " into table " + rowInfo.pchTableName);
                            // The insert template gets the table name, the column list and the
                            // placeholder list as its three tokens.
                            sStatement = AdminPkgSQL.GetQuery("UPGRADE_SEED_INSERT", com.dalrilia.server.impl.core.Global.Arr((System.Object)rowInfo.pchTableName, (System.Object)sPrimaryKeyStatement, (System.Object)sSetClauseExcludingKey));
                        }
                        else
                        {

                            // sKeyValues collects the SET assignments with placeholders and
                            // sKeyPlaceholders the same assignments with readable values;
                            // sCriteria builds the WHERE clause and sCriteriaForTracing its logged
                            // form.
                            System.String sKeyValues = "";
                            System.String sKeyPlaceholders = "";

                            System.String sCriteria = "";
                            System.String sCriteriaForTracing = "";

                            System.Int32 cColumns = rowInfo.pColumns.Length;
                            for (int k = 0; k < cColumns; k++)
                            {
                                PTUpgradeSeedItemInfo fieldInfo = rowInfo.pColumns[k];
                                // Key columns always go into the WHERE clause, whatever their
                                // version, so the update targets the existing seed row.
                                if (fieldInfo.bInPrimaryKey)
                                {
                                    if (!(0 == sCriteria.Length))
                                    {
                                        sCriteria += " AND\n\t";
                                        sCriteriaForTracing += " AND\n\t";
                                    }

                                    // Each key column adds "COL = placeholder"; later ones are
                                    // joined with " AND".
                                    System.String sPlaceholderClause = com.dalrilia.server.impl.core.Global.ReplaceTokens("{0} = {1}", (System.Object)fieldInfo.pchColumnName, (System.Object)GetPlaceholderString(fieldInfo, seedDataParams));
                                    sCriteria += sPlaceholderClause;
                                    System.String sTracingClause = com.dalrilia.server.impl.core.Global.ReplaceTokens("{0} = {1}", (System.Object)fieldInfo.pchColumnName, (System.Object)GetValueForTracing(fieldInfo));
                                    sCriteriaForTracing += sTracingClause;
                                }
                                else if ((fieldInfo.fDalriliaVersion > dblVersionFrom && fieldInfo.fDalriliaVersion <= dblVersionTo) ||
                                         (fieldInfo.fVersionToUpdateValue > dblVersionFrom && fieldInfo.fVersionToUpdateValue <= dblVersionTo))
                                {

                                    // A non-key column is written only if its fDalriliaVersion or
                                    // its fVersionToUpdateValue lies in (dblVersionFrom,
                                    // dblVersionTo]. From 5.0 to 6.0, a column whose value is
                                    // flagged for 5.5 is rewritten, while one flagged for 5.0 is
                                    // not, because the lower bound is exclusive.
                                    if (!(0 == sKeyValues.Length))
                                    {
                                        sKeyValues += ",\n\t";
                                        sKeyPlaceholders += ",\n\t";
                                    }

                                    sKeyValues += com.dalrilia.server.impl.core.Global.ReplaceTokens("{0} = {1}", (System.Object)fieldInfo.pchColumnName, (System.Object)GetPlaceholderString(fieldInfo, seedDataParams));
                                    sKeyPlaceholders += com.dalrilia.server.impl.core.Global.ReplaceTokens("{0} = {1}", (System.Object)fieldInfo.pchColumnName, (System.Object)GetValueForTracing(fieldInfo));
                                }
                            }

                            // Without a SET or without key criteria no update is issued, so no
                            // UPDATE is ever run with an empty SET or without a WHERE clause.
                            if (sKeyValues.Length == 0 || 0 == sCriteria.Length)
                                continue;

                            logger.Info("Updating rows in table " + rowInfo.pchTableName + " with seed data- updating rows where " + sCriteriaForTracing);
                            // The update template gets the table name, the SET list and the WHERE
                            // criteria as its tokens.
                            sStatement = AdminPkgSQL.GetQuery("UPGRADE_SEED_UPDATE", com.dalrilia.server.impl.core.Global.Arr((System.Object)rowInfo.pchTableName, (System.Object)sKeyValues, (System.Object)sCriteria));
                        }

                        System.Int32 rows;
                        // Optional rows run through the NoCatch variant so that a duplicate-key
                        // failure can be ignored and any other XPException recorded without
                        // stopping. Their row count is not checked.
                        if (rowInfo.bOptional)
                        {
                            try
                            {
                                rows = PerformSQLCommandNoCatch(sStatement, seedDataParams.ToArray());
                            }
                            catch (com.dalrilia.openkernel.exceptions.OKSQLDupKeyException)
                            {
                                //ignore. if we already know it's there...
                            }
                            catch (com.dalrilia.openfoundation.util.XPException xe)
                            {
                                RecordErrorAndContinue(xe, "Error executing SQL statement " + DescribeSQLStatement(sStatement, seedDataParams.ToArray()));
                            }
                        }
                        else
                        {
                            // A required row must touch exactly one row. A result of 0 or more
                            // than one is recorded through RecordErrorAndContinue, and the loop
                            // goes on.
                            rows = PerformSQLCommand(sStatement, seedDataParams.ToArray());

                            if (1 != rows)
                            {
                                System.String s = com.dalrilia.server.impl.core.Global.ReplaceTokens("The following SQL statement affect {0} rows, but was expected to affect 1 row:{1}{2}",
                                  rows,
                                  (System.Object)com.dalrilia.openfoundation.util.XPSystem.NewLine(),
                                  (System.Object)sStatement);
                                RecordErrorAndContinue(s);
                            }
                        }
                    }
                    catch (System.Exception)
                    {
                        // Any other exception from building or running this row's statement is
                        // logged with the statement text, and processing moves to the next row.
                        logger.Error("Adding seed data, SQL Statement '" + sStatement + "' FAILED");
                    }
                }
            }        
        }


        /// <summary>
        /// Runs a fixed sequence of page migration statements. It first fills page map IDs for
        /// community pages and my pages and runs the hardcoded template four times. It then copies
        /// both page sources into PTPAGES, copies community pages into admin folder objects and
        /// page security, and copies the gadgets of both sources. Last, it gives the migrated pages
        /// GUIDs and updates their object counter.
        /// </summary>
        private void MigratePages()
        {
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PAGEMAPID_PTCOMMPAGES_POSITIVE"));
            // The string returned by GetISNULL_SQLFunction is substituted into the SQL text as a
            // token, not bound as a parameter.
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PAGEMAPID_PTCOMMPAGES_NEGATIVE", com.dalrilia.server.impl.core.Global.Arr((System.Object)GetISNULL_SQLFunction())));
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PAGEMAPID_PTMYPAGES_NEGATIVE", com.dalrilia.server.impl.core.Global.Arr((System.Object)GetISNULL_SQLFunction())));
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PAGEMAPID_PTMYPAGES_POSITIVE", com.dalrilia.server.impl.core.Global.Arr((System.Object)GetISNULL_SQLFunction())));
            // The same template runs four times, each with its own three bind values, in the order
            // shown.
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PAGEMAPID_HARDCODED"), new object[] { 1, -2, 1 });
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PAGEMAPID_HARDCODED"), new object[] { 100, -1, 0 });
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PAGEMAPID_HARDCODED"), new object[] { 101, -2, 0 });
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PAGEMAPID_HARDCODED"), new object[] { 102, -3, 0 });
            // The current date string goes into the SQL text as a token.
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PTPAGES_FROM_PTCOMMPAGES", com.dalrilia.server.impl.core.Global.Arr((System.Object)GetDateNowString())));
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PTADMINFOLDEROBJECTS_FROM_PTCOMMPAGES"));
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PTPAGESECURITY_FROM_PTCOMMPAGES"));
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PTPAGES_FROM_PTMYPAGES", com.dalrilia.server.impl.core.Global.Arr((System.Object)GetDateNowString())));
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_HOMEMYPAGE_TOPICPOS_TO_ZERO"));
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PTPAGEGADGETS_FROM_PTCOMMGADGETS"));
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_POP_PTPAGEGADGETS_FROM_PTMYPAGESGADGETS"));

            // A single ClassInfo for class 514 backed by PTPAGES; AddMigrationInfoHelper adds a
            // FOLDERID > 0 filter for this class ID.
            ClassInfo[] arrClassesToMigrate = new ClassInfo[] { new ClassInfo(514, "Page", "PTPAGES", "OBJECTID", "NAME", "FOLDERID", 6, 6, true) };
            AddMigrationInfoHelper(arrClassesToMigrate);
            UpdateObjectCountersHelper(arrClassesToMigrate);
        }

        /// <summary>
        /// Runs the three pref migration templates in a fixed order, with no parameters.
        /// </summary>
        private void MigratePrefs()
        {
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_MIGRATE_PREFS_PTCOMMPREFS"));
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_MIGRATE_PREFS_PTMYCOMMPREFS"));
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_MIGRATE_PREFS_PTMYPAGESPREFS"));            
        }

        /// <summary>
        /// For each entry in arrDevices, counts the user interface rows for the device's object ID.
        /// It adds the UI row, its object properties, two security rows and a migration row only
        /// when bAddUserInterface ends up false. A count of 0 leads to the insertion. A count of 2
        /// skips it. An empty result records a warning and also skips it.
        /// </summary>
        private void AddDevicesInfo()
        {
            for (int i = 0; i < arrDevices.Length; i++)
            {
                DevicesInfo d = arrDevices[i];

                System.String sQuery = AdminPkgSQL.GetQuery("UPGRADE_COUNT_USERINTERFACES", com.dalrilia.server.impl.core.Global.Arr((System.Object)d.lObjectID));
                com.dalrilia.openkernel.db.IOKDBCursor cursor = m_InternalSession.CreateCursor(sQuery, SQL_TIMEOUT_SECS);
                com.dalrilia.openkernel.db.IOKDBResultSet resSet = cursor.Open(-1);
                bool bAddUserInterface = false;
                
                if(!resSet.IsEmpty())
                {
                    com.dalrilia.openkernel.db.IOKDBRow countRow = resSet.GetRow(0);
                    // The count is read from the first column by index.
                    System.Int32 count = countRow.GetInt(0);  //zero-indexed ;-)
                    if(0 < count)
                    {
                        bAddUserInterface = true;
                    }
                    else
                    {
                        bAddUserInterface = false;
                    }
                }
                else
                {
                    RecordErrorAndContinue(com.dalrilia.server.impl.core.Global.ReplaceTokens("Warning: adding device info, a SQL statement unexpectedly returned 0 rows.  SQL was: {0}",
                        (System.Object)sQuery));
                    bAddUserInterface = true;
                }

                if(!bAddUserInterface)
                {
                    logger.Info("Adding UserInterface info for " + d.sName + " UI object (ID " + d.lObjectID + ")");

                    // The creation and modification dates go into the template as tokens; name,
                    // description, language and unique ID are bound by position 0 to 3 below.
                    com.dalrilia.openkernel.db.IOKDBCommand cmd = m_InternalSession.CreateCommand(
                        AdminPkgSQL.GetQuery("UPGRADE_INSERT_USERINTERFACE", com.dalrilia.server.impl.core.Global.Arr(d.lObjectID, (System.Object)GetDateNowString(), (System.Object)GetDateNowString())),
                        SQL_TIMEOUT_SECS);
                    cmd.SetString(0, d.sName);
                    cmd.SetString(1, d.sDesc);
                    cmd.SetString(2, "en"); //well... just guessing here...
                    cmd.SetString(3, d.sUniqueID);
                    System.Int32 rows = cmd.Execute();

                    com.dalrilia.openfoundation.util.IXPPropertyBag bag = PortalObjectsFactory.CreatePropertyBag();
                    // The device's property XML is parsed into a property bag and stored under
                    // class 53 for this object ID.
                    bag.LoadFromXML(d.sObjectProperties);
                    logger.Info("Adding UserInterface ObjectProperty info");
                    StoreObjectProperties(53, d.lObjectID, bag);

                    logger.Info("Adding UserInterface security info");
                    // Both security rows use the same template; the four values are bind
                    // parameters in the template's order.
                    PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_INSERT_OBJECTSEC"), com.dalrilia.server.impl.core.Global.Arr(d.lObjectID, 53, 1, 15));
                    PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_INSERT_OBJECTSEC"), com.dalrilia.server.impl.core.Global.Arr(d.lObjectID, 53, 51, 1));
                    logger.Info("Adding UserInterface migration info");
                    // Unlike AddMigrationInfoHelper, which generates a fresh UUID, the migration
                    // row here takes the device's own sGUID.
                    rows = PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_INSERT_MIGRATION", com.dalrilia.server.impl.core.Global.Arr((System.Object)GetDateNowString())), 
                        com.dalrilia.server.impl.core.Global.Arr(d.lObjectID, 53, (System.Object)d.sGUID));
                }

                logger.Info("Updating IDs for User Interfaces");
                // The counter update runs on every pass of the loop, whether or not a user
                // interface was inserted.
                PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_OBJECTCTRS_UI", com.dalrilia.server.impl.core.Global.Arr(53)));

            }
        }
        
        
        /// <summary>
        /// Runs one statement with the current date as a token and four bind values, in the order
        /// the template expects.
        /// </summary>
        private void ScheduleJobs()
        {
            logger.Info("Making sure there's a job scheduled to run operation 100");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_SCHEDULE_JOB_FOR_OP", com.dalrilia.server.impl.core.Global.Arr((System.Object)GetDateNowString())),
                9,
                58,
                100,
                9);
        }

        
        /// <summary>
        /// Fills in values for columns introduced after the source version, using either the
        /// current date or the column's configured default as a token. On database type 1, the
        /// statement is rerun until it reports 0 affected rows. For example, results of 500, 500, 0
        /// mean two reruns. The guard is checked after each rerun, so the exception follows the
        /// 10001st rerun, whatever that rerun returned.
        /// </summary>
        private void SetNotNullCols()
        {
            for (int i = 0; i < arrColsThatShouldNotBeNull.Length; i++)
            {
                ColThatShouldNotBeNull colInfo = arrColsThatShouldNotBeNull[i];
                // The comparison is strict, so a column new in exactly the source version is left
                // alone.
                if (colInfo.m_dblNewInDalriliaVersion > GetVersionUpgradingFrom())
                {
                    System.String sDefaultValueString;
                    if (colInfo.m_bIsDateThatShouldBeNow)
                    {
                        sDefaultValueString = GetDateNowString();
                    }
                    else
                    {
                        sDefaultValueString = colInfo.m_sDefaultValue;
                    }

                    System.String sQuery = AdminPkgSQL.GetQuery("UPGRADE_SET_COL_NOT_NULL", com.dalrilia.server.impl.core.Global.Arr((System.Object)colInfo.m_sTableName, (System.Object)colInfo.m_sColName, (System.Object)sDefaultValueString));
                    System.Int32 nRowsAffected = PerformSQLCommand(sQuery);
                    if (1 == com.dalrilia.server.impl.core.InternalSession.GetDatabaseService().GetDatabaseType())
                    {
                        System.Int32 loops = 0;
                        while (!(0 == nRowsAffected) )
                        {
                            loops++;
                            nRowsAffected = PerformSQLCommand(sQuery);
                            if (loops > 10000)
                            {
                                throw ThrowException(com.dalrilia.server.impl.core.Global.ReplaceTokens("Error in SetNotNullCols working on table {0}, sanity count in loop exceeded)",
                                    colInfo.m_sTableName), unchecked((System.Int32)(0x80004005))); ;
                            }
                        }

                    }
                }
            }
       }

        /// <summary>
        /// Adds migration GUIDs for every class in arrClasses.
        /// </summary>
        private void AddMigrationInfo()
        {
            AddMigrationInfoHelper(arrClasses);
        }

        /// <summary>
        /// For each class with a table, selects the objects that have no GUID yet and inserts one
        /// migration row per object with a newly generated UUID. An entry with a null table name is
        /// skipped.
        /// </summary>
        private void AddMigrationInfoHelper(ClassInfo[] arrClassesNeedingMigrationInfo)
        {
            for (int i = 0; i < arrClassesNeedingMigrationInfo.Length; i++)
            {
                ClassInfo cInfo = arrClassesNeedingMigrationInfo[i];
                if (null == cInfo.pchTableName)
                    continue;

                System.Object[] arrArgsForSQLReplacement;

                System.String sPageFilter = "";
                // Only class 514 gets the FOLDERID > 0 filter; every other class passes an empty
                // string as the fourth token.
                if (514 == cInfo.lClassID )
                {
                    sPageFilter = " AND " + cInfo.pchTableName + ".FOLDERID > 0";
                }

                // The token order (ID column, table, class ID, filter) has to match
                // UPGRADE_SELECT_ITEMS_NEED_UUID.
                arrArgsForSQLReplacement = new object[4] { cInfo.pchObjectIDCol, cInfo.pchTableName, cInfo.lClassID, sPageFilter };
                
                logger.Info("Updating migration info: finding objects of class " + cInfo.pchClassDesc  + " that don't have GUIDs");
                com.dalrilia.openkernel.db.IOKDBCursor cursorItemsToGUIDize = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery("UPGRADE_SELECT_ITEMS_NEED_UUID", arrArgsForSQLReplacement), SQL_TIMEOUT_SECS);

                com.dalrilia.openkernel.db.IOKDBResultSet resSet = cursorItemsToGUIDize.Open(-1);

                if (!resSet.IsEmpty())
                {
                    System.Int32 cRows = resSet.GetNumRows();
                    for (int j = 0; j < cRows; j++)
                    {
                        com.dalrilia.openkernel.db.IOKDBRow row = resSet.GetRow(j);

                        // The object ID is read by the class's own ID column name, not by
                        // position.
                        System.Int32 objID = row.GetInt(cInfo.pchObjectIDCol);

                        logger.Info("Upgrading migration info: adding GUID for object " + objID + " in class " + cInfo.pchClassDesc);

                        // The date goes in as a token; object ID, class ID and the new UUID are
                        // bind parameters, with one UUID generated per object.
                        PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_INSERT_MIGRATION", com.dalrilia.server.impl.core.Global.Arr((System.Object)GetDateNowString())), com.dalrilia.server.impl.core.Global.Arr(objID, cInfo.lClassID, (System.Object)com.dalrilia.server.impl.core.Global.PTGenerateObjectUUID()));
                    }
                }
            }
        }

        /// <summary>
        /// Calls AddNewIndex once for each entry in PTMigrationIndices, in array order.
        /// </summary>
        private void RemakePTMigrationIndices()
        {
            for (int i = 0; i < PTMigrationIndices.Length; i++)
            {
                NewIndexInfo jobinfo = PTMigrationIndices[i];
                AddNewIndex(jobinfo);
            }
        }

        /// <summary>
        /// Two template statements with no parameters: seed user login names first, then the group
        /// mapping names.
        /// </summary>
        private void CorrectLoginNames()
        {
            logger.Info("Correcting login names for the seed users");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CORRECT_LOGIN_NAME"));
            logger.Info("Correcting mappingauthname for usergroups associated with the Dalrilia Auth Source");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CORRECT_LOGIN_GROUP_MAPPINGAUTHNAME"));
        }

        /// <summary>
        /// Sets the Guest user's type, then flags it for reindexing.
        /// </summary>
        private void FixupGuestUser()
        {
            logger.Info("Setting type of the Guest user");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_SET_GUEST_USER_TYPE"));
            logger.Info("Marking Guest user for reindexing");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_SET_GUEST_USER_REINDEX"));
        }

        /// <summary>
        /// Updates object counters for every class in arrClasses.
        /// </summary>
        private void UpdateObjectCounters()
        {
            UpdateObjectCountersHelper(arrClasses);
        }

        /// <summary>
        /// Deletes object locks with one template statement and no parameters.
        /// </summary>
        private void DeleteObjectLocks()
        {
            logger.Info("Deleting object locks");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_OBJECTLOCKS"));
        }


        /// <summary>
        /// Runs the generic counter update for each class that has an object ID column. The table
        /// name is passed twice as a token. After the loop, the enforce-minimum statement runs
        /// exactly once, even if the array is empty.
        /// </summary>
        private void UpdateObjectCountersHelper(ClassInfo[] arrClassesToUpdate)
        {
            logger.Info("Updating object counters for relevant classes");
            for (int i = 0; i < arrClassesToUpdate.Length; i++)
            {
                ClassInfo cInfo = arrClassesToUpdate[i];

                // This helper skips entries by a null object ID column, while
                // AddMigrationInfoHelper skips them by a null table name.
                if (null == cInfo.pchObjectIDCol)
                    continue;

                PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_OBJECTCTRS_GENERIC", com.dalrilia.server.impl.core.Global.Arr((System.Object)cInfo.pchObjectIDCol, (System.Object)cInfo.pchTableName, cInfo.lClassID, (System.Object)cInfo.pchTableName)));
            }

            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_OBJECTCTRS_ENFORCE_MIN"));
        }

        /// <summary>
        /// Connects a new session with the stored admin password and keeps its internal session in
        /// m_InternalSession for the cursor-, command- and catalog-based steps. The cast throws
        /// InvalidCastException if the factory returns a session that is not a PTSession.
        /// </summary>
        private void ConnectDalriliaAPI()
        {
            IPTSession session = PortalObjectsFactory.CreateSession();
            session.Connect(1, m_sAdminPassword, null);
            m_InternalSession = ((com.dalrilia.server.impl.core.PTSession)session).GetInternalSession();
        }

        /// <summary>
        /// Turns category columns into admin folders. It first deletes the PTADMINFOLDEROBJECTS
        /// rows for the listed classes. Then, for each entry in arrAdminFolders, it creates a top
        /// folder, one subfolder per distinct category and an "Uncategorized" folder, and moves
        /// objects into them. It records folder IDs in m_mapClassToAdminFolder and
        /// m_mapCatToAdminFolder, copies the objects into the admin folder objects table, and drops
        /// the CATEGORY column last.
        /// </summary>
        private void SetupAdminFolders()
        {            
            logger.Info("Clearing the PTAdminFolderObjects table");
            System.String sslistQuestionMarks = "";
            System.Int32 cAdminFolders = arrAdminFolders.Length;
            for (int iClass = 0; iClass < cAdminFolders; iClass++)
            {
                AdminFolderInfo info = arrAdminFolders[iClass];
                System.String s1;
                // 61 is prepended only once, before the first class ID: class IDs 1 and 43 give
                // "61, 1, 43". An empty arrAdminFolders leaves the list empty.
                if (0 == sslistQuestionMarks.Length)
                {
                    s1 = com.dalrilia.server.impl.core.Global.ReplaceTokens("{0}, {1}",
                        61,
                        (System.Object)info.lClassID);
                }
                else
                {
                    s1 = com.dalrilia.server.impl.core.Global.ReplaceTokens(", {0}", (System.Object)info.lClassID);
                }
                sslistQuestionMarks += s1;
            }
                     
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_ADMINFOLDEROBJECTS", com.dalrilia.server.impl.core.Global.Arr((System.Object)sslistQuestionMarks)));

            PTAdminCatalog catalog = new PTAdminCatalog(m_InternalSession);
            
            for (int iClass = 0; iClass < cAdminFolders; iClass++)
            {
                AdminFolderInfo info = arrAdminFolders[iClass];
                logger.Info("Creating an Admin Folder to hold objects of type " + info.pchFolderName);
                // Each class's top folder is created with the arguments shown; its category and
                // uncategorized subfolders are later created under its ID.
                IPTAdminFolder folder1 = catalog.CreateAdminFolder(1, 0);
                folder1.SetName(info.pchFolderName);
                IPTServerContext ptbase1 = folder1;
                IPTAccessList acl1 = ptbase1.GetACL();
                // If the ACL entry found by (2, 51) is missing, it is added with the label
                // Everyone; otherwise its level is set to 3. All three folder kinds use this same
                // block.
                IPTAccessListEntry ace1 = acl1.Find(2, 51);
                if (null == ace1)
                {
                    ace1 = acl1.Add(2, 51, 3, "Everyone", -1, false);
                }
                else
                {
                    ace1.SetAccessLevel(3);
                }
                ((IPTStorable)ptbase1).Store();
                // The folder is stored before its object ID is read and before it is unlocked.
                System.Int32 folder1ID = ptbase1.GetObjectID();
                ptbase1.UnlockObject();
                // This map stores class ID and folder ID as strings, while m_mapCatToAdminFolder
                // stores the integer folder ID.
                m_mapClassToAdminFolder.PutElement(com.dalrilia.openfoundation.util.XPConvert.ToString(info.lClassID), com.dalrilia.openfoundation.util.XPConvert.ToString(folder1ID));

                com.dalrilia.openkernel.db.IOKDBCursor cursor = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery("UPGRADE_SELECT_DISTINCT_CATS", com.dalrilia.server.impl.core.Global.Arr((System.Object)info.pchTableName)), SQL_TIMEOUT_SECS);
                com.dalrilia.openkernel.db.IOKDBResultSet resSet = cursor.Open(-1);

                if (!resSet.IsEmpty())
                {
                    System.Int32 cRows = resSet.GetNumRows();
                    for (int iRow = 0; iRow < cRows; iRow++)
                    {

                        com.dalrilia.openkernel.db.IOKDBRow row = resSet.GetRow(iRow);
                        System.String sCat = row.GetString("CATEGORY");

                        System.Int32 iFolderID;

                        // For class 1, the category "Default Profiles", in any case, gets no new
                        // folder; its objects go to folder 3.
                        if (1 == info.lClassID
                            && 0 == com.dalrilia.openfoundation.util.XPStringUtility.CompareIgnoreCase(sCat, "Default Profiles"))
                        {                           
                            iFolderID = 3;
                        }
                        else
                        {
                            logger.Info("Creating an Admin Folder to hold objects of type " + info.pchFolderName + " that are in the category " + sCat );
                            IPTAdminFolder folder2 = catalog.CreateAdminFolder(folder1ID, 0);
                            folder2.SetName(sCat);
                            IPTServerContext ptbase2 = folder2;
                            IPTAccessList acl2 = ptbase2.GetACL();
                            IPTAccessListEntry ace2 = acl2.Find(2, 51);
                            if (null == ace2)
                            {
                                ace2 = acl2.Add(2, 51, 3, "Everyone", -1, false);
                            }
                            else
                            {
                                ace2.SetAccessLevel(3);
                            }
                            ((IPTStorable)ptbase2).Store();
                            iFolderID = (System.Int32)ptbase2.GetObjectID();
                            ptbase2.UnlockObject();
                        }
                        logger.Info("Putting objects of type " + info.pchFolderName + " that are in the category " + sCat + " into folder " +iFolderID + " (which was just made)");
                        // The category is a bind parameter, while the table name and folder ID are
                        // tokens in the SQL text.
                        PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_FOLDERID_FOR_CAT", com.dalrilia.server.impl.core.Global.Arr((System.Object)info.pchTableName, iFolderID)), sCat);
                        // The key pairs the class ID with the category; the uncategorized folder
                        // uses the empty string as its category.
                        System.String sKey = CreateAdminFolderHashKey(info.lClassID, sCat);
                        m_mapCatToAdminFolder.PutElement(sKey, iFolderID);

                    }
                }

                logger.Info("Creating an Admin Folder to hold objects of type " + info.pchFolderName + " that are not in any category");
                IPTAdminFolder folder3 = catalog.CreateAdminFolder(folder1ID, 0);
                System.String s4 = com.dalrilia.server.impl.core.Global.ReplaceTokens("Uncategorized {0}", (System.Object)info.pchFolderName);
                folder3.SetName(s4);
                IPTServerContext ptbase3 = folder3;
                IPTAccessList acl3 = ptbase3.GetACL();
                IPTAccessListEntry ace3 = acl3.Find(2, 51);
                if (null == ace3)
                {
                    ace3 = acl3.Add(2, 51, 3, "Everyone", -1, false);
                }
                else
                {
                    ace3.SetAccessLevel(3);
                }
                ((IPTStorable)ptbase3).Store();
                System.Int32 nCatlessFolderID = ptbase3.GetObjectID();
                ptbase3.UnlockObject();

                logger.Info("Putting objects of type " + info.pchFolderName + " that are not in any category into folder " + nCatlessFolderID + " (which was just made)");
                // Objects whose CATEGORY is null are moved to the uncategorized folder.
                PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_FOLDER_NULL_CAT", com.dalrilia.server.impl.core.Global.Arr((System.Object)info.pchTableName, nCatlessFolderID)));
                System.String sCatlessKey = CreateAdminFolderHashKey(info.lClassID, "");
                m_mapCatToAdminFolder.PutElement(sCatlessKey, nCatlessFolderID);

                logger.Info("Copying info for " + info.pchFolderName + " objects to PTADMINFOLDEROBJECTS table");
                // Copies this class's objects into PTADMINFOLDEROBJECTS, with class ID, date and
                // table name as tokens.
                PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_COPY_INFO_TO_ADMINFOLDEROBJECTS", com.dalrilia.server.impl.core.Global.Arr(info.lClassID, (System.Object)GetDateNowString(), (System.Object)info.pchTableName)));

                // Class 43 gets one extra folder update, with three bind values.
                if (43 == info.lClassID)
                {
                    PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_FOLDER_CLASSID_FOR_GADGET_TEMPLATES"), 
                        com.dalrilia.server.impl.core.Global.Arr(61, 43, 3));
                }

                // For class 256, job folder registration is rewritten twice: first for non-null
                // categories, then for null ones.
                if (256 == info.lClassID)
                {
                    logger.Info("Moving Job Server registration from Categories to Folders");
                    PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_REREGISTER_JOB_FOLDERS_NOTNULL", com.dalrilia.server.impl.core.Global.Arr((System.Object)GetDateNowString())));
                    logger.Info("Moving Job Server registration from Categories to Folders for NULL Categories");
                    PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_REREGISTER_JOB_FOLDERS_NULL", com.dalrilia.server.impl.core.Global.Arr((System.Object)GetDateNowString())));
                }

                logger.Info("Dropping the CATEGORY column from table " + info.pchTableName);
                // The CATEGORY column is dropped only after all moves for this table that are
                // based on it.
                PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DROP_CAT_COL", com.dalrilia.server.impl.core.Global.Arr((System.Object)info.pchTableName)));
            }
        }

        /// <summary>
        /// Moves admin folder 5 under folder 1 through the catalog, passing false as the third
        /// argument.
        /// </summary>
        private void MoveSubportalAdminFolder()
        {
            PTAdminCatalog adminCatalog = new PTAdminCatalog(m_InternalSession);
            adminCatalog.MoveAdminFolderInternal(5, 1, false);
        }


        /// <summary>
        /// Sets the folder of web services, deletes their admin folder object rows for class 47,
        /// then rebuilds those rows for the same class; the delete runs before the rebuild.
        /// </summary>
        private void MoveGadgetsToWebServicesPart2()
        {
            logger.Info("Moving Web Services to Gadget folders");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_SET_WS_FOLDERID"));

            logger.Info("Fixing up the AdminFolderObjects table for Web Services");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_FROM_ADMINFOLDERS"), 47);
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_FIXUP_ADMINFOLDERS_FOR_WS", com.dalrilia.server.impl.core.Global.Arr(47, (System.Object)GetDateNowString())));
        }


        /// <summary>
        /// Four delete statements: MyPages prefs, MyCommunity prefs, MyPages, then MyPagesGadgets.
        /// </summary>
        private void CleanPrefs()
        {
            logger.Info("Deleting defunct MyPages prefs");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CLEAN_MYPAGESPREFS"));
            logger.Info("Deleting defunct MyCommunity prefs");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CLEAN_MYCOMMPREFS"));
            logger.Info("Deleting defunct MyPages");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CLEAN_MYPAGES"));
            logger.Info("Deleting defunct MyPagesGadgets");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_CLEAN_MYPAGESGADGETS"));
        }

        /// <summary>
        /// Properties and security rows for class 42 are deleted before the taxonomist objects
        /// themselves.
        /// </summary>
        private void CleanTaxonomists()
        {
            logger.Info("Deleting defunct Taxonomist object properties");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_CLASS_FROM_OBJECTPROPERTIES"), 42);
            logger.Info("Deleting defunct Taxonomist object security");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_CLASS_FROM_OBJECTSECURITY"), 42);
            logger.Info("Deleting defunct Taxonomists");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_DELETE_TAX"));
        }

        /// <summary>
        /// Both statements start with the same values 3 and 2; the folder objects update adds a
        /// third value, 1.
        /// </summary>
        private void MoveGuestUser()
        {
            logger.Info("Moving the Guest user to the Default Profile folder");
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_PTUSER_FOLDER"), com.dalrilia.server.impl.core.Global.Arr(3, 2));
            PerformSQLCommand(AdminPkgSQL.GetQuery("UPGRADE_UPDATE_FOLDEROBJS_FOR_USERS"), com.dalrilia.server.impl.core.Global.Arr(3, 2, 1));
        }

        /// <summary>
        /// Runs the duplicate-name page upgrade with template key and 25, then updates the
        /// community page site map links.
        /// </summary>
        private void UpgradeCommunityPages()
        {
            logger.Info("Upgrading Community Pages with duplicate names in the same community.");
            UpgradePagesWithDuplicateNames("UPGRADE_COMM_PAGES_DUP_NAMES", 25);
            logger.Info("Updating Community Page Site Map Links.");
            UpdateCommPageSiteMapLinks();
        }
	}
};
