using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.jobs;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.impl.portlet;
using com.dalrilia.server.impl.admin;

namespace com.dalrilia.server.impl.admin
{
    public partial class PTUpgradeManager : PTBase, IPTUpgradeManager
    {
        /// <summary>
        /// Upgrades a 4.5 database in two passes: first to the 5.0 schema and data, then from 5.0
        /// to 6.0, then through the shared object upgrades. Each step has its own try block so that
        /// an XPException is written to the upgrade report and the next step still runs. Any other
        /// exception type is not caught here and ends the whole upgrade. Because failures do not
        /// stop the run, a later step may start on a database that an earlier failed step left half
        /// changed.
        /// </summary>
        private void PerformUpgradeFrom45()
        {
            // begin the upgrade report
            RecordAndContinue("Beginning upgrade from 4.5ws");

            XPException e;

            // check preferences for uniqueness
            try
            {
                CheckPreferenceUniqueness();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error checking preference uniqueness");
            }

            // remap tables that have incorrect table names
            try
            {
                CorrectTableNames();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error correcting table names");
            }

            ///////////////////////////////////////////////////
            // bring DB schema up to 5.0 shape
            ///////////////////////////////////////////////////

            // add new tables to existing db
            try
            {
                AddNewTables(DB_VERSION_CONSTANT_4_5_WS, 5d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new tables- 5.0");
            }

            // add new columns to existing tables
            try
            {
                AddInsertedColumns(DB_VERSION_CONSTANT_4_5_WS, 5d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new columns- 5.0");
            }

            // change existing columns
            try
            {
                AlterExistingColumns(DB_VERSION_CONSTANT_4_5_WS, 5d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error altering existing columns- 5.0");
            }

            // delete existing columns from existing tables
            try
            {
                DeleteExistingColumns(DB_VERSION_CONSTANT_4_5_WS, 5d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error deleting existing columns- 5.0");
            }

            // update PTServerConfig for 5.0
            try
            {
                // The server config table is fixed after the 5.0 column add, alter and delete
                // steps, and before indices and views are added on top of it.
                FixServerConfig();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error updating the PTServerConfig table");
            }

            // add new indices
            try
            {
                AddNewIndices(DB_VERSION_CONSTANT_4_5_WS, 5d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new indices- 5.0");
            }

            // add new views
            try
            {
                AddNewViews(DB_VERSION_CONSTANT_4_5_WS, 5d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new views- 5.0");
            }

            // delete column data for removed properties from existing datapoints
            try
            {
                // Column data for removed properties is cleared before AddNewClasses runs, so the
                // old and new property sets do not overlap on the same datapoints.
                RemoveDefunctClasses();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error removing defunct classes");
            }

            // add new classes and properties
            try
            {
                AddNewClasses(DB_VERSION_CONSTANT_4_5_WS);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new classes");
            }

            // delete defunct datapoints
            try
            {
                DeleteSites();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error deleting 4.5 sites");
            }

            // delete invitations
            try
            {
                DeleteInvitations();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error deleting invitations");
            }

            // give 4.5 seed objects an "OLD" prefix if duplicate names are found
            try
            {
                // Runs before the 5.0 seed data is loaded, so 4.5 objects that share a name with a
                // 5.0 seed object are renamed first. That way the two do not collide when the seed
                // rows arrive.
                MoveNamesOfSeedItems();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error while renaming 4.5 objects whose names collide with 5.0 seed objects");
            }

            // Add 5.0 groups-in-groups information
            try
            {
                AddGroupsInGroups();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding 5.0 groups-in-groups information");
            }

            // clean timezoneprefs
            try
            {
                UpgradeTimezonePrefs();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading timezone preferences");
            }

            // delete all Gadgets whose class is Com.Dalrilia.Portles.ASPGadgetProviderGadget
            try
            {
                // First half of the ASP Gadget Provider gadget removal. The second half,
                // DeleteASPGPGadgetsPart2, runs near the end of this method, after the page,
                // community and crawler upgrades.
                DeleteASPGPGadgetsPart1();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error deleting ASP Gadget Provider Gadgets");
            }

            // clean defunct jobs
            try
            {
                CleanDefunctJobOperations();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error cleaning out defunct job operations");
            }

            // Promote all 4.5 security to 5.0's style
            try
            {
                PromoteSecurity();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error promoting 4.5 security levels to 5.0 style");
            }

            // Move remote web service Gadgets to Web Services
            try
            {
                // First half of moving remote gadgets to Web Services. It runs before the seed
                // data is loaded. The second half runs only after ConnectDalriliaAPI has been
                // called.
                MoveGadgetsToWebServicesPart1();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error moving remote Gadgets to Web Services- part 1");
            }

            // insert seed data
            // adds new constant columns rows, data in new tables
            // also loads new server config settings, user settings & defaults, and shared contexts
            try
            {
                // Both seed loads share one try block. If the general seed load throws, the server
                // config seed load for 5.0 is skipped too, and the report holds a single entry for
                // both.
                LoadSeedInfo(DB_VERSION_CONSTANT_4_5_WS, 5d,
                    PTUpgradeSeedRowInfo.GetSeedInfoSections());
                // Only the 5.0 pass hands m_missingServerConfigSettings to the server config seed
                // sections. The 6.0 pass below passes null, so no missing settings are supplied
                // there.
                LoadSeedInfo(DB_VERSION_CONSTANT_4_5_WS, 5d,
                    PTUpgradeSeedRowInfo.GetServerConfigSeedInfoSections(5d, m_missingServerConfigSettings));
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding seed info to the database- 5.0");
            }

            ///////////////////////////////////////////////////
            // bring DB schema up to 6.0 shape
            ///////////////////////////////////////////////////

            // add new tables to existing db
            try
            {
                // The 6.0 schema pass starts from 5d, so it relies on the 5.0 pass above having
                // brought tables, columns and seed rows to the 5.0 shape. If any 5.0 step failed,
                // this pass runs against whatever was left.
                AddNewTables(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new tables- 6.0");
            }

            // add new columns to existing tables
            try
            {
                AddInsertedColumns(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new columns- 6.0");
            }

            // change existing columns (specifically, the role column on the PTComContainerMemberships table)
            try
            {
                AlterExistingColumns(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error altering existing columns- 6.0");
            }

            // delete existing columns from existing tables
            try
            {
                DeleteExistingColumns(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error deleting existing columns- 6.0");
            }

            // add new indices
            try
            {
                AddNewIndices(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new indices- 6.0");
            }

            // add new views
            try 
            {
                AddNewViews(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new views- 6.0");
            }

            // update existing data with new values for new columns, convert group memberships
            try
            {
                // Group memberships are converted into user links only after the 6.0 tables and
                // columns exist, because this step fills those new columns.
                UpgradeUserLinks();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading PTGroupMembership table to PTUserLinks");
            }

            // fix up PTPages that are page templates
            try
            {
                FixupPageTemplates();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error fixing up Page Templates");
            }

            // fix up Gadgets that are portlet templates
            try
            {
                FixupPortletTemplates();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error fixing up Portlet Templates");
            }

            // migrate community and user prefs to the prefs table
            try
            {
                // Community and user preferences are moved into the preference table before the
                // page migration below. That page migration reads the Pref-based page data.
                MigratePrefs();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error migrating Community and User Preferences to new Preference table");
            }

            // insert seed data
            // adds new constant columns rows, data in new tables
            // does not add new server config settings or user default settings
            try
            {
                LoadSeedInfo(5d, 6d,
                    PTUpgradeSeedRowInfo.GetSeedInfoSections());
                // Passing null here means the 6.0 server config seed is built with no list of
                // missing settings. This matches the comment above saying that no new server
                // config or user default settings are added.
                LoadSeedInfo(5d, 6d,
                    PTUpgradeSeedRowInfo.GetServerConfigSeedInfoSections(6d, null));
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding seed info to the database- 6.0");
            }

            // schedule jobs
            try
            {
                ScheduleJobs();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error scheduling jobs");
            }

            // add devices info
            try
            {
                AddDevicesInfo();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding devices info to the database");
            }

            // migrate/upgrade all existing cards, folders, and discussions
            try
            {
                AddMigrationInfo();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding migration info for existing objects");
            }

            // fix login names
            try
            {
                // Login names are corrected before FixupGuestUser, as that step requires.
                CorrectLoginNames();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error correcting login names");
            }

            // fix Guest user creation /Call this AFTER Login name has been fixed up
            try
            {
                FixupGuestUser();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Guest user");
            }

            // Search Maintenance
            try
            {
                PTSearchMaintenance.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Search Maintenance");
            }

            // make sure all DataPoints in the DB have counters for each type of row in the PTObjectCounters table
            try
            {
                UpdateObjectCounters();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error updating object counters");
            }

            // delete any stale locks
            try
            {
                DeleteObjectLocks();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error deleting object locks");
            }

            // call the PTAPI provider again once the API is connected to get the "connected" aspects
            try
            {
                // The API provider is called again here, after the schema, seed and counter steps.
                // Every step below this one can therefore use the connected API.
                ConnectDalriliaAPI();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error connecting to the Dalrilia API");
            }

            // migrate 4.5 Categories to 5.0 Admin Folders
            try
            {
                SetupAdminFolders();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading 4.5 Categories to 5.0 Admin Folders");
            }

            // Move remote web service Gadgets to Web Services
            try
            {
                // Second half of the Web Services move. It comes after ConnectDalriliaAPI, so the
                // connected API is available when it runs.
                MoveGadgetsToWebServicesPart2();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error moving remote Gadgets to Web Services- part 2");
            }

            // Update the setting for openings in the saved search channel.
            try
            {
                UpgradeSavedSearchPrefs();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error moving upgrading Saved Search prefs");
            }

            // Clean Preferences
            try
            {
                CleanPrefs();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error while cleaning preferences");
            }

            // Clean Taxonomists
            try
            {
                CleanTaxonomists();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error while cleaning taxonomists");
            }

            // Move the Guest User to a safe location within the hierarchy.
            try
            {
                MoveGuestUser();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error while moving the Guest user to set up the default profile");
            }

            // Collaboration
            try
            {
                PerformCollabUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Collaboration");
            }

            // Activity Security
            try
            {
                // put this after the collaboration upgrade so that collaboration site rights can be removed appropriately
                PTActivitySecurityManager.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Activity Security");
            }

            // upgrade all saved searches to use queries
            // also create Publications saved searches which contains a query in SSQ
            try
            {
                PTSnapshotQuery.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Saved Searches (and creating Publications Saved Searches)");
            }

            // convert all Gadgets in the Publications directory that have saved
            // searches as Preferences into Gadgets of Class com.dalrilia.remote.portlet.FederatedSearchConsumerGadget
            // with a newly create Publications Saved Search object and this saved search ID.
            // This needs to come after all the other upgrade tasks to make sure
            // we don't accidentally upgrade the old Preferences into PTPortletPrefs rows
            try
            {
                // Has to stay after the other preference-touching steps, as the comment above
                // explains. Moving it earlier would let those steps turn the old saved-search
                // preferences into PTPortletPrefs rows.
                PTPublicationsUpgrade.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Publications Saved Searches into Gadgets");
            }

            // Update all the community/page/tab related data.
            try
            {
                PTCommunity.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Communities");
            }
            // migrate data from prefs into PTPages table
            try
            {
                // Has to come after PTCommunity.PerformUpgrade and before the Community and MyPage
                // upgrades. Those two work on the rows this step writes into the PTPages tables.
                MigratePages();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error migrating Community Pages and MyPages to new Pages tables");
            }

            // after data has been migrated from the old Pref-based pages into the PTPage tables,
            // upgrade the Community report and page pref data
            try
            {
                UpgradeCommunityPages();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Community Pages");
            }

            // after data has been migrated from the old Pref-based pages into the PTPage tables,
            // upgrade the MyPage report and tab pref data
            try
            {
                UpgradeMyPages();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading MyPage pages");
            }

            // update all content sources
            try
            {
                PTDataSource.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Content Sources");
            }

            // update all authorization sources
            try
            {
                PTAuthSource.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Auth Sources");
            }

            // update all the federation info
            try
            {
                PTFederatedPortal.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Federated Portals");
            }

            // this must be done after the Content Source and Federated
            // Portal upgrades because the Crawler upgrade needs to create
            // Portlets for each Content Source and Federated Portal.
            try
            {
                // The crawler upgrade creates portlets for each content source and federated
                // portal. Those upgrades must already have run, so this call has to stay after
                // them.
                PTCrawler.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Crawlers");
            }

            // This must be done after the Crawler upgrade, because it needs to
            // be able to find the personal folders for the crawlers, which only
            // exist after the Crawler upgrade has completed.
            // The part of upgrading Best Bets that deals with moving all the
            // File Objects stored for best bets into Binary Objects needs to
            // occur before the Search Maintenance upgrade, because the search
            // maintenance task is going to index the title of the best bet
            // target, but it won't be able to do so unless it can get a hold of
            // the application bundle through the binary object.
            try
            {
                // Depends on the crawler personal folders created just above. Moving this call
                // earlier would leave it unable to find those folders.
                BestBetMaintenance.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Best Bets");
            }

            // upgrade the ImageServer URL
            try
            {
                FixupImageServerURL();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading ImageServer URL");
            }

            // move the Unclassified Cards folder
            try
            {
                MoveUnclassifiedCardsFolder();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error moving the Unclassified Cards folder");
            }

            // finish deleting the ASP Gadget Provider Gadgets
            try
            {
                DeleteASPGPGadgetsPart2();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error deleting ASP Gadget Provider Gadgets");
            }

            // check for duplicate names
            // *** don't check for new indices here - duplicates are already removed
            try
            {
                // Runs after the seed loads and the 4.5 renames, so it checks the final set of
                // object names.
                CheckForDuplicateObjectNames();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error checking for duplicate object names");
            }

            // set null column values
            // must be done as one of the last things in the upgrade
            try
            {
                // NOT NULL defaults are applied only when m_setNotNullColumns is set. They come
                // late so that every earlier step that adds or fills rows has already run. If the
                // flag is off, nothing is done and nothing is reported.
                if (m_setNotNullColumns)
                    SetNotNullCols();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error setting value for NOT NULL columns");
            }

            // delete defunct indices
            try
            {
                // Defunct 4.5 indices, tables, columns and views are dropped only after every data
                // migration step in this method. None of those steps can then find a source table
                // or column already gone.
                RemoveDefunctIndices(DB_VERSION_CONSTANT_4_5_WS);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error removing defunct 4.5 indices");
            }

            // delete defunct tables
            try
            {
                RemoveDefunctTables(DB_VERSION_CONSTANT_4_5_WS);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error removing defunct 4.5 tables");
            }

            // delete defunct columns
            try
            {
                RemoveDefunctColumns(DB_VERSION_CONSTANT_4_5_WS);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error removing defunct 4.5 columns from 5.0 tables");
            }

            // delete defunct views
            try
            {
                RemoveDefunctViews(DB_VERSION_CONSTANT_4_5_WS);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error removing defunct 4.5 views");
            }

            // WP-108005: If COL_PTGROUPUSERS was not present in the old database, then the PTVGROUPMEMBERSHIP will not have been created in 4.5
            try
            {
                // Runs after the defunct views have been removed, as the final step of the 4.5
                // path.
                AddPTVGroupMembershipTableIfNeeded();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding PTVGROUPMEMBERSHIP table");
            }
        }

        /// <summary>
        /// Upgrades a 5.x database straight to the 6.0 shape and then runs the shared object
        /// upgrades. It has the same one-try-per-step layout as the 4.5 path: an XPException is
        /// reported and the run goes on, while other exceptions end it. It skips the 5.0 schema
        /// pass and the 4.5-only data fixes such as site, invitation and timezone cleanup.
        /// </summary>
        private void PerformUpgradeFrom502()
        {
            // begin the upgrade report
            RecordAndContinue("Beginning upgrade from 5.x");

            XPException e;

            // delete column data for removed properties from existing datapoints
            try
            {
                // In the 5.x path, defunct class data is cleared first, before table renames and
                // any schema change.
                RemoveDefunctClasses();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error removing defunct classes");
            }

            // remove all stored procedures needing modification
            try
            {
                // Stored procedures that need changing are dropped before any 6.0 schema change
                // touches the objects they depend on.
                DropMaterializationIfNeeded();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error dropping stored procedures");
            }

            // remap tables that have incorrect table names
            try
            {
                // Table names are corrected before the 6.0 schema steps, which look tables up by
                // their corrected names.
                CorrectTableNames();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error correcting table names");
            }

            ///////////////////////////////////////////////////
            // bring DB schema up to 6.0 shape
            ///////////////////////////////////////////////////

            // add new tables to existing db
            try
            {
                AddNewTables(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new tables- 6.0");
            }

            // add new columns to existing tables
            try
            {
                AddInsertedColumns(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new columns- 6.0");
            }

            // change existing columns
            try
            {
                AlterExistingColumns(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error altering existing columns- 6.0");
            }

            // delete existing columns from existing tables
            try
            {
                DeleteExistingColumns(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error deleting existing columns- 6.0");
            }

            // add new indices
            try
            {
                AddNewIndices(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new indices- 6.0");
            }

            // add new views
            try
            {
                AddNewViews(5d, 6d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new views- 6.0");
            }

            // add new classes and properties
            try
            {
                // In the 5.x path, new classes are added after the 6.0 tables, columns, indices
                // and views. The 4.5 path adds them before its seed load instead.
                AddNewClasses(5d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding new classes- 6.0");
            }

            // fix up PTPages that are page templates
            try
            {
                FixupPageTemplates();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error fixing up Page Templates");
            }

            // fix up Gadgets that are portlet templates
            try
            {
                FixupPortletTemplates();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error fixing up Portlet Templates");
            }
            // fix up the Intrinsic Web Service Gadget so that it works with Portal Search Gadget
            try
            {
                // This step is only in the 5.x path. It adjusts the intrinsic Web Service so that
                // the Portal Search portlet works with it.
                FixupPortalSerchPortletWebService();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error fixing up the Intrinsic Web Service for Portal Search Portlet");
            }

            // migrate community and user prefs to the prefs table
            try
            {
                MigratePrefs();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error migrating Community and User Preferences to new Preference table");
            }

            // insert seed data
            // adds new constant columns rows, data in new tables
            // does not add new server config settings or user default settings
            try
            {
                // As in the 4.5 path, both seed loads share one try block, so a failure in the
                // first one skips the server config load.
                LoadSeedInfo(5d, 6d,
                    PTUpgradeSeedRowInfo.GetSeedInfoSections());
                LoadSeedInfo(5d, 6d,
                    PTUpgradeSeedRowInfo.GetServerConfigSeedInfoSections(6d, null));
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding seed info to the database- 6.0");
            }

            // schedule jobs
            try
            {
                ScheduleJobs();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error scheduling jobs");
            }

            // migrate/upgrade all existing cards, folders, and discussions
            try
            {
                AddMigrationInfo();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding migration info for existing objects");
            }

            // fix Guest user creation /Call this AFTER Login name has been fixed up
            try
            {
                FixupGuestUser();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Guest user");
            }

            // Search Maintenance
            try
            {
                PTSearchMaintenance.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Search Maintenance");
            }

            // make sure all DataPoints in the DB have counters for each type of row in the PTObjectCounters table
            try
            {
                UpdateObjectCounters();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error updating object counters");
            }

            // delete any stale locks
            try
            {
                DeleteObjectLocks();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error deleting object locks");
            }

            // call the PTAPI provider again once the API is connected to get the "connected" aspects
            try
            {
                ConnectDalriliaAPI();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error connecting to the Dalrilia API");
            }

            // setup admin folders for 5.x upgrade
            try
            {
                // The 5.x path moves the subportal admin folder under the root admin folder. The
                // 4.5 path instead builds admin folders from categories with SetupAdminFolders.
                MoveSubportalAdminFolder();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error moving the Subportal Objects Admin Folder to be under the root Admin Folder");
            }

            // Clean Preferences
            try
            {
                CleanPrefs();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error while cleaning preferences");
            }

            // Clean Taxonomists
            try
            {
                CleanTaxonomists();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error while cleaning taxonomists");
            }

            // Activity Security
            try
            {
                PTActivitySecurityManager.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Activity Security");
            }

            // upgrade all saved searches to use queries
            // also create Publications saved searches which contains a query in SSQ
            try
            {
                PTSnapshotQuery.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Saved Searches (and creating Publications Saved Searches)");
            }

            // convert all Gadgets in the Publications directory that have saved
            // searches as Preferences into Gadgets of Class com.dalrilia.remote.portlet.FederatedSearchConsumerGadget
            // with a newly create Publications Saved Search object and this saved search ID.
            // This needs to come after all the other upgrade tasks to make sure
            // we don't accidentally upgrade the old Preferences into PTPortletPrefs rows
            try
            {
                PTPublicationsUpgrade.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Publications Saved Searches into Gadgets");
            }

            // Update all the community/page/tab related data.
            try
            {
                PTCommunity.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Communities");
            }
            // migrate data from prefs into PTPages table
            try
            {
                // Must follow the preference migration and the community upgrade, and come before
                // the Community and MyPage page upgrades that read its rows.
                MigratePages();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error migrating Community Pages and MyPages to new Pages tables");
            }

            // after data has been migrated from the old Pref-based pages into the PTPage tables,
            // upgrade the Community report and page pref data
            try
            {
                UpgradeCommunityPages();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Community Pages");
            }

            // after data has been migrated from the old Pref-based pages into the PTPage tables,
            // upgrade the MyPage report and tab pref data
            try
            {
                UpgradeMyPages();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading MyPage pages");
            }

            // update all content sources
            try
            {
                PTDataSource.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Content Sources");
            }

            // update all authorization sources
            try
            {
                PTAuthSource.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Auth Sources");
            }

            // update all the federation info
            try
            {
                PTFederatedPortal.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Federated Portals");
            }

            // this must be done after the Content Source and Federated
            // Portal upgrades because the Crawler upgrade needs to create
            // Portlets for each Content Source and Federated Portal.
            try
            {
                // Must run after the content source and federated portal upgrades, because it
                // creates portlets for each of them.
                PTCrawler.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Content Crawlers");
            }

            // This must be done after the Crawler upgrade, because it needs to
            // be able to find the personal folders for the crawlers, which only
            // exist after the Crawler upgrade has completed.
            // The part of upgrading Best Bets that deals with moving all the
            // File Objects stored for best bets into Binary Objects needs to
            // occur before the Search Maintenance upgrade, because the search
            // maintenance task is going to index the title of the best bet
            // target, but it won't be able to do so unless it can get a hold of
            // the application bundle through the binary object.
            // Also this should happen after the Search Maintenance upgrade because
            // the BestBets are also recrawled/indexed after they are upgraded.
            try
            {
                // Uses the crawler folders created just above. It also relies on the Search
                // Maintenance upgrade having run earlier in this method, because the upgraded best
                // bets are indexed again.
                BestBetMaintenance.PerformUpgrade(this);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading Best Bets");
            }

            // upgrade the ImageServer URL
            try
            {
                FixupImageServerURL();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error upgrading ImageServer URL");
            }

            // check for duplicate names
            // *** don't check for new indices here - duplicates are already removed
            try
            {
                CheckForDuplicateObjectNames();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error checking for duplicate object names");
            }

            // set null column values
            // must be done as one of the last things in the upgrade
            try
            {
                if (m_setNotNullColumns)
                    SetNotNullCols();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error setting value for NOT NULL columns");
            }

            // delete defunct indices
            try
            {
                // Defunct objects are removed using 5d as the source version, after all the data
                // steps have run.
                RemoveDefunctIndices(5d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error removing defunct indices");
            }

            // delete defunct tables
            try
            {
                RemoveDefunctTables(5d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error removing defunct tables");
            }

            // delete defunct columns
            try
            {
                RemoveDefunctColumns(5d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error removing defunct columns from tables");
            }

            // delete defunct views
            try
            {
                RemoveDefunctViews(5d);
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error removing defunct views");
            }

            // WP-108005: If COL_PTGROUPUSERS was not present in the old database, then the PTVGROUPMEMBERSHIP will not have been created in 4.5
            try
            {
                // The group membership view is added last, after the defunct views have been
                // removed, the same as in the 4.5 path.
                AddPTVGroupMembershipTableIfNeeded();
            }
            catch (XPException xpe)
            {
                e = xpe;
                RecordErrorAndContinue(e, "Error adding PTVGROUPMEMBERSHIP table");
            }
        }
    }
}
