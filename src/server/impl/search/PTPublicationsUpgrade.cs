/*
 * Upgrades portal data in two phases, each chosen by the version being upgraded from. The first
 * phase runs for versions up to 4.5. It stores a saved-search result gadget for each publication
 * row. Then, for two page-table pairs, it removes duplicate publications gadgets, shifts topic
 * positions, inserts saved-search gadget rows and deletes the old gadget rows. The second phase
 * runs for versions below 6.0 and walks every snapshot portlet, adding a missing saved-search
 * property reference and a missing display-fields setting. Failures go to RecordErrorAndContinue:
 * a per-item catch moves on to the next item, and a phase's outer catch drops the rest of that
 * phase only.
 */
namespace com.dalrilia.server.impl.search;
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
/// <summary>
/// Has no instance state; both hooks are static and take the upgrade manager, sharing only the
/// class logger.
/// </summary>
public class PTPublicationsUpgrade : PTBase {
    /// <summary>
    /// Asks the upgrade manager for no parameters.
    /// </summary>
    public static void QueryParametersRequiredForUpgrade(PTUpgradeManager um) {
    }
    /// <summary>
    /// The two version checks overlap: from 4.0 both phases run, from 5.0 only the snapshot phase
    /// runs, and from 6.0 neither runs.
    /// </summary>
    public static void PerformUpgrade(PTUpgradeManager um) {
        if (um.GetVersionUpgradingFrom() <= 4.5) {
            var selectPublicationsSql = "SELECT OBJECTID, NAME, FOLDERID, SAVEDSEARCHID FROM PTPUBLICATIONS";
            // Where a page has the publications gadget in column 0, its copies in columns 1 and 2
            // are deleted; the next statement then drops column 2 where column 1 has it. A page
            // with copies in columns 0, 1 and 2 keeps only column 0, and one with copies in 1 and
            // 2 keeps only column 1.
            var deleteDuplicatesInColumnsOneAndTwoSql = "DELETE FROM {0} WHERE GADGETID = {1} AND COLUMNID IN (1, 2) AND PAGEID IN (SELECT PAGEID FROM {2} WHERE GADGETID = {3} AND COLUMNID = 0 )";
            var deleteDuplicatesInColumnTwoSql = "DELETE FROM {0} WHERE GADGETID = {1} AND COLUMNID = 2 AND PAGEID IN (SELECT PAGEID FROM {2} WHERE GADGETID = {3} AND COLUMNID = 1)";
            // Placeholders 3, 6 and 9 are the outer table name, which ties each subquery to the
            // row being updated; 1 is the ISNULL function name, so a page with no publications
            // shifts by 0. Example: pubs gadget at position 2, page publications up to TOPICPOS 3,
            // so a gadget at 4 in that column moves to 7.
            var incrementTopicPositionsSql = "UPDATE {0} SET TOPICPOS = TOPICPOS + {1}((SELECT MAX(TOPICPOS) FROM {2} MPP WHERE MPP.PAGEID = {3}.PAGEID ), 0) WHERE TOPICPOS > (SELECT TOPICPOS FROM {4} MPG2 WHERE MPG2.GADGETID = {5} AND {6}.PAGEID = MPG2.PAGEID ) AND COLUMNID = ( SELECT COLUMNID FROM {7} MPG3 WHERE MPG3.GADGETID = {8} AND {9}.PAGEID = MPG3.PAGEID )";
            // Adds one row per publication on the page, in the pubs gadget's column at its
            // position plus the publication's TOPICPOS. Gadgets are matched to saved searches by
            // equal names. With the pubs gadget at 2 and publications at 1 to 3, the new rows land
            // at 3, 4 and 5, below the gadget shifted to 7.
            var insertSavedSearchGadgetsSql = "INSERT INTO {0} (PAGEID, GADGETID, COLUMNID, TOPICPOS, LASTMODIFIED_T) SELECT MPG.PAGEID, G.OBJECTID, MPG.COLUMNID, MPG.TOPICPOS + MPP.TOPICPOS, {1} FROM {2} MPG, {3} MPP, PTPUBLICATIONS P, PTSAVEDSEARCHES SS, PTGADGETS G WHERE MPG.GADGETID = {4} AND MPG.PAGEID = MPP.PAGEID AND MPP.PUBLICATIONID = P.OBJECTID AND P.SAVEDSEARCHID = SS.OBJECTID AND SS.NAME = G.NAME ";
            var deleteOldPubsGadgetsSql = "DELETE FROM {0} WHERE GADGETID = {1}";
            try {
                logger.Info("Converting publication objects ported to saved searches into gadgets in appropriate pages");
                InternalSession session = um.GetInternalSession();
                IOKDBCursor cursor = session.CreateCursor(selectPublicationsSql, 7200);
                IOKDBResultSet resultSet = cursor.Open(-1);
                var rowCount = resultSet.GetNumRows();
                var rowIndex = 0;
                // A PTException on one row is recorded and the loop moves on to the next row,
                // because rowIndex is advanced after the inner catch.
                while (rowIndex < rowCount) {
                    IOKDBRow row = resultSet.GetRow(rowIndex);
                    // Set before the try so the catch message can name the row; if reading fails
                    // early they remain empty and 0.
                    var publicationName = "";
                    var publicationId = 0;
                    try {
                        var created = false;
                        publicationName = row.GetString("NAME");
                        publicationId = row.GetInt("OBJECTID");
                        var savedSearchId = row.GetInt("SAVEDSEARCHID");
                        IPTSavedSearch savedSearch = (IPTSavedSearch)session.GetSession().GetSavedSearches().Open(savedSearchId, false);
                        var portletName = "Publications Saved Search";
                        created = true;
                        var gadgetId = savedSearch.StoreResultPortlet(portletName, 0, true);
                        // A returned id of 0 counts as failure; it is only logged, not recorded as
                        // an upgrade error.
                        if (gadgetId == 0L) {
                            created = false;
                            logger.Info("FAILED to create gadget for saved search object named " + publicationName);
                        }
                        if (created) {
                            logger.Info("Successfully created saved search gadget: " + publicationName);
                        }
                    } catch (PTException ex) {
                        um.RecordErrorAndContinue(ex, "Error during read and saved search gadget store for publication: " + publicationName + ", ID: " + publicationId);
                    }
                    rowIndex = rowIndex + 1;
                }
            } catch (PTException ex) {
                var error = ex;
                um.RecordErrorAndContinue(error, "Unrecoverable Error while converting saved searches (from publications) to gadgets, abandoning all remaining saved search-publication conversions");
            }
            try {
                var tableIndex = 0;
                // Runs twice: index 0 uses the my-pages tables with gadget id 1, and index 1 uses
                // the community tables with gadget id 5.
                while (0 == tableIndex || 1 == tableIndex) {
                    var gadgetsTable = "PTMYPAGESGADGETS";
                    var pubsTable = "PTMYPAGESPUBS";
                    var pubsGadgetId = 1;
                    if (1 == tableIndex) {
                        gadgetsTable = "PTCOMMGADGETS";
                        pubsTable = "PTCOMMPUBS";
                        pubsGadgetId = 5;
                    }
                    logger.Info("Removing duplicate Gadgets from pages in " + gadgetsTable + " table.");
                    // Both delete templates take table, id, table, id in that order, so one
                    // argument array serves both.
                    var deleteDuplicatesArgs = new String[]{gadgetsTable, XPConvert.ToString(pubsGadgetId), gadgetsTable, XPConvert.ToString(pubsGadgetId)};
                    // Column 0 and column 1 duplicates must be cleared in this order before the
                    // shift and insert, so each page has at most one pubs gadget row to position
                    // against.
                    var deleteDuplicatesInColumnsOneAndTwo = XPFormat.Format(deleteDuplicatesInColumnsOneAndTwoSql, (Object[])deleteDuplicatesArgs);
                    um.PerformSQLCommand(deleteDuplicatesInColumnsOneAndTwo);
                    var deleteDuplicatesInColumnTwo = XPFormat.Format(deleteDuplicatesInColumnTwoSql, (Object[])deleteDuplicatesArgs);
                    um.PerformSQLCommand(deleteDuplicatesInColumnTwo);
                    logger.Info("Incrementing topic positions for " + gadgetsTable + " table.");
                    // The order must follow placeholders 0 to 9 of the increment template exactly;
                    // a shifted entry would put a table name where the id or function belongs.
                    var incrementArgs = new String[]{gadgetsTable, um.GetISNULL_SQLFunction(), pubsTable, gadgetsTable, gadgetsTable, XPConvert.ToString(pubsGadgetId), gadgetsTable, gadgetsTable, XPConvert.ToString(pubsGadgetId), gadgetsTable};
                    var incrementTopicPositions = XPFormat.Format(incrementTopicPositionsSql, (Object[])incrementArgs);
                    // The shift must come before the insert, and both read the old pubs gadget
                    // rows. Deleting those rows earlier would leave the subqueries and join
                    // matching nothing.
                    um.PerformSQLCommand(incrementTopicPositions);
                    logger.Info("Moving Saved Search Gadgets to Pages for " + gadgetsTable + " table.");
                    var insertArgs = new String[]{gadgetsTable, um.GetDateNowString(), gadgetsTable, pubsTable, XPConvert.ToString(pubsGadgetId)};
                    var insertSavedSearchGadgets = XPFormat.Format(insertSavedSearchGadgetsSql, (Object[])insertArgs);
                    um.PerformSQLCommand(insertSavedSearchGadgets);
                    logger.Info("Removing old Pubs Gadgets from " + gadgetsTable + " table.");
                    var deleteOldArgs = new String[]{gadgetsTable, XPConvert.ToString(pubsGadgetId)};
                    var deleteOldPubsGadgets = XPFormat.Format(deleteOldPubsGadgetsSql, (Object[])deleteOldArgs);
                    um.PerformSQLCommand(deleteOldPubsGadgets);
                    tableIndex = tableIndex + 1;
                }
            } catch (PTException ex) {
                var error = ex;
                um.RecordErrorAndContinue(error, "Unrecoverable Error while adding instances of new saved search gadgets to replace publications, abandoning all remaining gadget instance conversions");
            }
        }
        if (um.GetVersionUpgradingFrom() < 6.0) {
            logger.Info("Beginning upgrade of Snapshot Portlets");
            try {
                // Gives simple "1c" and advanced "1c2r4c".
                var simpleDisplayFields = XPConvert.ToString(1) + "c";
                var advancedDisplayFields = simpleDisplayFields + XPConvert.ToString(2) + "r" + XPConvert.ToString(4) + "c";
                InternalSession session = um.GetInternalSession();
                IPTObjectManager gadgets = session.GetSession().GetGadgets();
                var query = SearchPkgSQL.GetQuery("QUERY_ALL_SNAPSHOT_PORTLETS");
                IOKDBCursor cursor = session.CreateCursor(query, 7200);
                IOKDBResultSet portletRows = cursor.Open(-1);
                var portletCount = portletRows.GetNumRows();
                var portletIndex = 0;
                while (portletIndex < portletCount) {
                    IOKDBRow row = portletRows.GetRow(portletIndex);
                    var portletId = row.GetInt("OBJECTID");
                    IPTGadget gadget = (IPTGadget)gadgets.Open(portletId, false);
                    IPTAdminSettings adminSettings = (IPTAdminSettings)gadget;
                    // The same cursor variable is reused here for each portlet's reference lookup
                    // with parameters 43 and the portlet id.
                    query = SearchPkgSQL.GetQuery("QUERY_PROPERTY_REF");
                    cursor = session.CreateCursor(query, 7200);
                    cursor.SetInt(0, 43);
                    cursor.SetInt(1, portletId);
                    IOKDBResultSet propertyRefs = cursor.Open(-1);
                    // A reference is inserted only when none exists, so a portlet that already has
                    // one is left unchanged.
                    if (0 == propertyRefs.GetNumRows()) {
                        logger.Info("Begin upgrading PropertyData_Ref with Portlet " + portletId + "'s Snapshot Query ID.");
                        // A failed lookup leaves this null, which sends the portlet to the "no
                        // Snapshot Query" branch below.
                        Object[][] savedSearchSettings = null;
                        try {
                            savedSearchSettings = adminSettings.LookupAdminGadgetSettings("SAVSRCHID");
                        } catch (PTException ex) {
                            um.RecordErrorAndContinue(ex, "Unable to upgrade Reference List of SQ Portlet " + portletId + ".  Administrative Preferences were never set on this portlet.");
                        }
                        // The setting value is read from [1][0]; a missing array or null value
                        // means there is no saved search to reference.
                        if (savedSearchSettings != null && null != savedSearchSettings[1][0]) {
                            query = SearchPkgSQL.GetQuery("INSERT_SQ_PROPERTY_REF");
                            try {
                                IOKDBCommand command = session.CreateCommand(query, 7200);
                                command.SetInt(0, portletId);
                                command.SetInt(1, 43);
                                command.SetInt(2, 80);
                                command.SetInt(3, 0);
                                command.SetInt(4, XPConvert.ToInteger(savedSearchSettings[1][0]));
                                command.Execute();
                            } catch (PTException ex) {
                                um.RecordErrorAndContinue(ex, "Unable to upgrade Reference List of SQ Portlet " + portletId + ".  Continuing with Portlet Administrative Preference upgrade.");
                            }
                        } else {
                            um.RecordErrorAndContinue("SQ Portlet " + portletId + " does not have a Snapshot Query associated with it.  Continuing with next SQ Portlet.");
                        }
                        // Prints null for the id when the settings lookup failed.
                        logger.Info("Done upgrading PropertyData_Ref with Portlet " + portletId + "'s Snapshot Query ID (" + (savedSearchSettings != null ? savedSearchSettings[1][0] : null) + ").");
                    }
                    Object[][] displayFieldSettings = null;
                    try {
                        displayFieldSettings = adminSettings.LookupAdminGadgetSettings("DISPLAYFLDS");
                    } catch (PTException ex) {
                        um.RecordErrorAndContinue(ex, "Unable to read Display Fields of SQ Portlet " + portletId + ".  Administrative Preferences were never set on this portlet.");
                    }
                    // Display fields are written only when none are set, so existing values are
                    // kept.
                    if (displayFieldSettings == null || null == displayFieldSettings[1][0]) {
                        logger.Info("Begin upgrading Display Fields of Portlet " + portletId + ".");
                        var settingsUpgraded = false;
                        // If the SIMPLE lookup throws, settingsUpgraded stays false and the gadget
                        // is not stored.
                        try {
                            Object[][] simpleSettings = adminSettings.LookupAdminGadgetSettings("SIMPLE");
                            Object simpleValue;
                            int simpleMode;
                            try {
                                // Null maps to 1. "TRUE" maps to 1, while "FALSE" and "0" map to
                                // 0, ignoring case. Any other string maps to 1. A non-string value
                                // is converted to an integer, with 1 used when that conversion
                                // throws.
                                simpleValue = simpleSettings != null ? simpleSettings[1][0] : null;
                                if (null == simpleValue) {
                                    simpleMode = 1;
                                } else {
                                    if (simpleValue is String) {
                                        if (0 == XPStringUtility.CompareIgnoreCase("TRUE", (String)simpleValue)) {
                                            simpleMode = 1;
                                        } else {
                                            if (0 == XPStringUtility.CompareIgnoreCase("FALSE", (String)simpleValue)) {
                                                simpleMode = 0;
                                            } else {
                                                if (0 == XPStringUtility.CompareIgnoreCase("0", (String)simpleValue)) {
                                                    simpleMode = 0;
                                                } else {
                                                    simpleMode = 1;
                                                }
                                            }
                                        }
                                    } else {
                                        simpleMode = XPConvert.ToInteger(simpleValue);
                                    }
                                }
                            } catch (XPException) {
                                simpleMode = 1;
                            }
                            // Any mode other than 1 takes the advanced fields. For example,
                            // "false" gives 0 and so "1c2r4c", a numeric 2 also gives advanced,
                            // and "yes" gives 1 and so "1c".
                            adminSettings.AddAdminGadgetSetting("DISPLAYFLDS", 1 != simpleMode ? advancedDisplayFields : simpleDisplayFields);
                            settingsUpgraded = true;
                        } catch (PTException ex) {
                            um.RecordErrorAndContinue(ex, "Unable to upgrade Administrative Preferences of SQ Portlet " + portletId + ".  Continuning with next Portlet upgrade.");
                        }
                        if (settingsUpgraded) {
                            IPTGadget storedGadget = gadget;
                            try {
                                try {
                                    // A failed lock or store is recorded, and the finally block
                                    // still unlocks the gadget before the next portlet.
                                    storedGadget.LockObject();
                                    storedGadget.Store();
                                } catch (PTException ex) {
                                    um.RecordErrorAndContinue(ex, "Error occured while trying to lock and store portlet with upgraded Administrative Preferences of SQ Portlet " + portletId + "; unlocking and continuning with next Portlet upgrade.");
                                }
                            } finally {
                                storedGadget.UnlockObject();
                            }
                            logger.Info("Done upgrading Display Fields of Portlet " + portletId + ".");
                        }
                    }
                    portletIndex = portletIndex + 1;
                }
            } catch (PTException ex) {
                var error = (PTException)ex;
                um.RecordErrorAndContinue(error, "Unrecoverable Error while upgrading content snapshot portlets, abandoning all remaining content snapshot portlet upgrades.");
            }
            logger.Info("Successfully upgraded Snapshot Portlets");
        }
    }
    /// <summary>
    /// Shared by both phases and logs under the Directory component.
    /// </summary>
    private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTPublicationsUpgrade));
}
