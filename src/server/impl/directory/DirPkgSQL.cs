/*
 * Keeps every SQL text the directory service runs in one static table, dbQueries, and hands it out
 * by string id. Each row holds four strings: a flag ("T" on SELECT rows, "F" on INSERT, UPDATE and
 * DELETE rows), a dialect name, an id taken from the public constants, and the SQL template. A
 * caller passes a constant to GetQuery. The first such call, under a class-wide lock, builds an
 * OpenQueryHelper from the database service and this table, and later calls reuse that helper.
 * Templates use "?" for values bound when the statement runs and {n} slots for text spliced in
 * beforehand through the overload that takes formatting arguments.
 */
using System;
using com.dalrilia.openkernel;

namespace com.dalrilia.server.impl.directory
{
    /**
    * All the SQL Queries used in the Directory Service
    */
    public class DirPkgSQL : com.dalrilia.openkernel.util.IPkgSQL {

        /// <summary>
        /// Each constant is the key of one or more rows in dbQueries, and its value repeats its
        /// name. CARD_BROWSE_ACL returns the distinct GroupIDs of folder ACL rows on every folder
        /// that holds the card bound to "?" with CardState 2. QUERY_BROWSE_ACL has the same text,
        /// so either id gives the same result.
        /// </summary>
        public const String CARD_BROWSE_ACL						= "CARD_BROWSE_ACL";
        /// <summary>
        /// DELETE_INDEXING_ROW, DELETE_ACL and DELETE_OBJECT_ROW share the text "DELETE FROM {0}
        /// WHERE ObjectID = ?". They differ only by id, so {0} alone decides which table loses the
        /// object's rows.
        /// </summary>
        public const String DELETE_INDEXING_ROW					= "DELETE_INDEXING_ROW";
        /// <summary>
        /// DELETE_ACL removes every ACL row of one object, whatever its group.
        /// DELETE_FOLDER_ACL_ENTRIES and DELETE_CARD_ACL_ENTRIES work the other way and remove
        /// every row of one group across all objects.
        /// </summary>
        public const String DELETE_ACL							= "DELETE_ACL";
        /// <summary>
        /// SELECT_ACL joins the same security table twice through UNION ALL: first group entries by
        /// GroupID, then user entries where the stored GroupID is the user's id negated. For
        /// example, user 42 appears as GroupID -42. {0} and {2} are the class ids reported in
        /// CLASSID, {1} and {3} name the security table, and both "?" take the same object id.
        /// </summary>
        public const String SELECT_ACL							= "SELECT_ACL";
        /// <summary>
        /// SELECT_CARD_ACCESS_LEVEL binds the card id, then the user id for card groups, then the
        /// user id again for folder groups. Both maxima come from one inner join, so a card that
        /// sits in no folder the user's groups reach gives a single row of NULLs rather than no
        /// row.
        /// </summary>
        public const String SELECT_CARD_ACCESS_LEVEL			= "SELECT_CARD_ACCESS_LEVEL";
        /// <summary>
        /// SELECT_FOLDER_ACCESS_LEVEL reads the PTVFolderSecurity view, which carries UserID
        /// directly, so no membership join is needed. It binds the folder id, then the user id.
        /// With no matching row, MAX yields NULL.
        /// </summary>
        public const String SELECT_FOLDER_ACCESS_LEVEL			= "SELECT_FOLDER_ACCESS_LEVEL";
        /// <summary>
        /// IS_EXISTING_CARD returns the id back when the card exists and an empty result otherwise;
        /// IS_EXISTING_FOLDER does the same for folders.
        /// </summary>
        public const String IS_EXISTING_CARD					= "IS_EXISTING_CARD";
        /// <summary>
        /// IS_EXISTING_FOLDER has the same SQL as IS_VALID_FOLDER.
        /// </summary>
        public const String IS_EXISTING_FOLDER					= "IS_EXISTING_FOLDER";
        /// <summary>
        /// VERIFY_EXISTENCE_OF_CARDS takes a comma list of ids in {0} and returns only those
        /// present in PTCards. The missing ids are the requested ones minus the returned ones. {0}
        /// must hold at least one id, because "IN ()" is not valid SQL.
        /// </summary>
        public const String VERIFY_EXISTENCE_OF_CARDS			= "VERIFY_EXISTENCE_OF_CARDS";
        /// <summary>
        /// VERIFY_EXISTENCE_OF_FOLDERS applies the same id-list check against PTFolders.
        /// </summary>
        public const String VERIFY_EXISTENCE_OF_FOLDERS			= "VERIFY_EXISTENCE_OF_FOLDERS";
        /// <summary>
        /// INSERT_ACL takes the security table in {0} and binds, in order, the object id, the group
        /// id and the access level. Per SELECT_ACL, a user entry is written with its negated user
        /// id as GroupID.
        /// </summary>
        public const String INSERT_ACL							= "INSERT_ACL";
        /// <summary>
        /// SELECT_MAX_ACCESS_LEVEL binds card, user, user, like SELECT_CARD_ACCESS_LEVEL, and still
        /// joins the card's folders and their security. A card that is in no folder reachable by
        /// the user therefore yields NULL even when the card ACL would grant access.
        /// </summary>
        public const String SELECT_MAX_ACCESS_LEVEL   			= "SELECT_MAX_ACCESS_LEVEL";
        /// <summary>
        /// SELECT_COUNT_SUBFOLDERS counts only the direct children of the bound folder and applies
        /// no security filter. QUERY_SUBFOLDERS_COUNT is the variant limited to folders the user
        /// can reach.
        /// </summary>
        public const String SELECT_COUNT_SUBFOLDERS				= "SELECT_COUNT_SUBFOLDERS";
        /// <summary>
        /// SELECT_FOLDER_ID_PATH returns 30 columns: OBJECTID, FOLDERLEVEL, then IDATLEVEL1 through
        /// IDATLEVEL28. This table can therefore describe a folder path at most 28 levels deep.
        /// </summary>
        public const String SELECT_FOLDER_ID_PATH    			= "SELECT_FOLDER_ID_PATH";
        /// <summary>
        /// DELETE_FOLDER_ID_PATH clears only PTFolderIDPaths. The folder's name path in
        /// PTFolderPaths has its own statement, DELETE_FOLDER_NAME_PATH, and both are needed to
        /// drop a folder's path data.
        /// </summary>
        public const String DELETE_FOLDER_ID_PATH    			= "DELETE_FOLDER_ID_PATH";
        /// <summary>
        /// In INSERT_FOLDER_ID_PATHS, {0} lists IDAtLevel columns and {1} gives matching values,
        /// while ObjectID and FolderLevel are bound. For example, a level-2 folder under folder 1
        /// could use {0}="IDAtLevel1, IDAtLevel2" and {1}="1, ?", so the column and value counts
        /// must agree.
        /// </summary>
        public const String INSERT_FOLDER_ID_PATHS    			= "INSERT_FOLDER_ID_PATHS";
        public const String DELETE_FOLDER_NAME_PATH    			= "DELETE_FOLDER_NAME_PATH";
        /// <summary>
        /// DELETE_FOLDER_FILTERS removes all filter links of one folder.
        /// ONDELETE_DELETE_FOLDER_FILTERS removes one filter from every folder, and
        /// DELETE_CLASSIFICATION_FILTER removes a single folder-filter pair.
        /// </summary>
        public const String DELETE_FOLDER_FILTERS				= "DELETE_FOLDER_FILTERS";
        /// <summary>
        /// UPDATE_FOLDERS_PARENT_ID binds the new parent id, the name and the folder id, in that
        /// order, so a move without a rename must still pass the current name. It does not touch
        /// PTFolderPaths or PTFolderIDPaths, which keep the old path until updated separately.
        /// </summary>
        public const String UPDATE_FOLDERS_PARENT_ID			= "UPDATE_FOLDERS_PARENT_ID";
        public const String DELETE_OBJECT_ROW					= "DELETE_OBJECT_ROW";
        /// <summary>
        /// SELECT_CARD_ROW returns one row only when the card also has a PTMigration row with
        /// ClassID 18. Its fifth column is m.UUID, ahead of LANG. QUERY_CARD_ROWS lists LANG before
        /// UUID, so code that reads by position must follow each query's own order.
        /// </summary>
        public const String SELECT_CARD_ROW						= "SELECT_CARD_ROW";
        /// <summary>
        /// In INSERT_CARD_ROW, {0} follows OBJECTID with no comma, so it must begin with one, while
        /// {1} follows "?, " and must not. For example, {0}=", NAME, OWNERID" with {1}="?, ?"
        /// inserts three columns with three bound values, card id first.
        /// </summary>
        public const String INSERT_CARD_ROW						= "INSERT_CARD_ROW";
        /// <summary>
        /// Name is set from {0}, so a caller that does not change the name still has to supply an
        /// expression for it. {1} carries any further ", col = value" assignments, and
        /// the last "?" is the object id.
        /// </summary>
        public const String UPDATE_CARD_ROW						= "UPDATE_CARD_ROW";
        /// <summary>
        /// SELECT_CARD_XML takes its column list in {0} and binds the card id. Pages come back
        /// ordered by PageNumber ascending, so concatenating rows in read order rebuilds the stored
        /// property data.
        /// </summary>
        public const String SELECT_CARD_XML						= "SELECT_CARD_XML";
        /// <summary>
        /// INSERT_CARD_XML binds the card id and the page number, then the values listed in {1} for
        /// the columns named in {0}.
        /// </summary>
        public const String INSERT_CARD_XML						= "INSERT_CARD_XML";
        /// <summary>
        /// In UPDATE_CARD_XML, {0} is the whole SET list, and the two "?" that follow take the card
        /// id and then the page number.
        /// </summary>
        public const String UPDATE_CARD_XML						= "UPDATE_CARD_XML";
        /// <summary>
        /// DELETE_CARD_PAGE_RANGE_XML removes every page above the bound number. For example, a
        /// card that had five pages and is saved with two binds 2, which deletes pages 3 to 5 and
        /// keeps pages 1 and 2.
        /// </summary>
        public const String DELETE_CARD_PAGE_RANGE_XML			= "DELETE_CARD_PAGE_RANGE_XML";
        /// <summary>
        /// SELECT_FOLDER_ROW takes its column list in {0}, adds the user's access level from
        /// PTVFolderSecurity, and binds folder then user. No row returns when the folder lacks a
        /// PTFolderPaths row, a ClassID 17 PTMigration row, or a view row for that user.
        /// </summary>
        public const String SELECT_FOLDER_ROW					= "SELECT_FOLDER_ROW";
        /// <summary>
        /// INSERT_FOLDER_ROW follows the same slot rule as INSERT_CARD_ROW: {0} starts with a
        /// comma, {1} does not, and the first "?" is the folder id.
        /// </summary>
        public const String INSERT_FOLDER_ROW					= "INSERT_FOLDER_ROW";
        public const String DELETE_FOLDER_ROW					= "DELETE_FOLDER_ROW";
        /// <summary>
        /// In UPDATE_FOLDER_ROW, {0} is the full SET list, and the only bound value is the folder
        /// id.
        /// </summary>
        public const String UPDATE_FOLDER_ROW					= "UPDATE_FOLDER_ROW";
        /// <summary>
        /// SELECT_CLASSIFICATION_SETTINGS binds the folder id and a DefaultSubfolderID, and returns
        /// the settings only when both match. UPDATE_FOLDER_CLASSIFICATION_SETTINGS always stores
        /// DefaultSubfolderID 0, so settings written that way are found by binding 0.
        /// </summary>
        public const String SELECT_CLASSIFICATION_SETTINGS		= "SELECT_CLASSIFICATION_SETTINGS";
        /// <summary>
        /// DELETE_FOLDER_LOCK_ROW removes only PTObjectLocks rows with ClassID 17, so locks held
        /// under other class ids with the same ObjectID stay.
        /// </summary>
        public const String DELETE_FOLDER_LOCK_ROW				= "DELETE_FOLDER_LOCK_ROW";
        /// <summary>
        /// INSERT_CARD_REFERENCE binds folder, card and CardState. These reference statements never
        /// change PTCards.NumParents, so a caller adding a reference pairs it with
        /// UPDATE_CARD_NUM_PARENTS_INCR to keep the count in step.
        /// </summary>
        public const String INSERT_CARD_REFERENCE				= "INSERT_CARD_REFERENCE";
        /// <summary>
        /// INSERT_CARD_REFERENCE_WITH_RANK binds folder, card, rank, CardState, with the rank
        /// placed before the state.
        /// </summary>
        public const String INSERT_CARD_REFERENCE_WITH_RANK		= "INSERT_CARD_REFERENCE_WITH_RANK";
        /// <summary>
        /// UPDATE_CARD_REFERENCE_WITH_RANK binds rank and CardState first, then folder and card.
        /// That is the reverse of the insert's key order, so its arguments cannot be reused
        /// unchanged.
        /// </summary>
        public const String UPDATE_CARD_REFERENCE_WITH_RANK		= "UPDATE_CARD_REFERENCE_WITH_RANK";
        /// <summary>
        /// DELETE_CARD_REFERENCE binds one folder and takes the card ids in {0}. The matching count
        /// change is UPDATE_CARD_NUM_PARENTS_DECR with the same id list.
        /// </summary>
        public const String DELETE_CARD_REFERENCE				= "DELETE_CARD_REFERENCE";
        /// <summary>
        /// QUERY_CARD_ANCESTORS returns one full id path row, with level and 28 ids, for each
        /// folder that holds the card with CardState 2. A card referenced in three such folders
        /// yields three rows.
        /// </summary>
        public const String QUERY_CARD_ANCESTORS				= "QUERY_CARD_ANCESTORS";
        /// <summary>
        /// UPDATE_FOLDER_CARDS moves a reference in place. It binds the new folder and new
        /// CardState, then the old folder and the card, so NumParents needs no change.
        /// </summary>
        public const String UPDATE_FOLDER_CARDS					= "UPDATE_FOLDER_CARDS";
        /// <summary>
        /// SELECT_CARD_NUM_PARENTS reads the stored counter, which the INCR, DECR and DISCARD
        /// statements keep up to date.
        /// </summary>
        public const String SELECT_CARD_NUM_PARENTS				= "SELECT_CARD_NUM_PARENTS";
        /// <summary>
        /// UPDATE_CARD_NUM_PARENTS_INCR adds one to a single card's NumParents.
        /// </summary>
        public const String UPDATE_CARD_NUM_PARENTS_INCR		= "UPDATE_CARD_NUM_PARENTS_INCR";
        /// <summary>
        /// UPDATE_CARD_NUM_PARENTS_DECR subtracts exactly one from each card listed in {0}. For
        /// example, a card in three folders that is removed from one goes from 3 to 2.
        /// DISCARD_CARD_WHERE_UNAPPROVED_UPDATE is used instead when one card loses several
        /// references at once.
        /// </summary>
        public const String UPDATE_CARD_NUM_PARENTS_DECR		= "UPDATE_CARD_NUM_PARENTS_DECR";
        /// <summary>
        /// UPDATE_CARD_IN_FOLDER binds CardState, then folder, then card, and changes only the
        /// state of that one reference.
        /// </summary>
        public const String UPDATE_CARD_IN_FOLDER				= "UPDATE_CARD_IN_FOLDER";
        /// <summary>
        /// In SECURE_SELECT_FOLDERID_WHERE_UNAPPROVED, {0} is the CardState literal and {1} the
        /// minimum access level. It binds card then user. Only ACL rows whose GroupID is an
        /// ObjectID in PTUserGroups count, and unlike SELECT_COUNT_EDIT_CARD_REFERENCES there is no
        /// clause admitting the user's own negated id.
        /// </summary>
        public const String SECURE_SELECT_FOLDERID_WHERE_UNAPPROVED	= "SECURE_SELECT_FOLDERID_WHERE_UNAPPROVED";
        /// <summary>
        /// SELECT_COUNT_CHILDREN binds the folder id twice. Each subquery yields that same id when
        /// the folder has a subfolder or a card reference, so N counts the folder's own PTFolders
        /// row. For example, folder 9 with one subfolder gives N 1, and an empty folder gives N 0.
        /// </summary>
        public const String SELECT_COUNT_CHILDREN	= "SELECT_COUNT_CHILDREN";
        /// <summary>
        /// SELECT_COUNT_EDIT_CARD_REFERENCES binds six values: card, card, user, user, user, user.
        /// The second and sixth "?" are negated by "-1 *" to match the user's own ACL entry. It
        /// returns two rows with column N, one for each UNION ALL branch, that callers compare.
        /// </summary>
        public const String SELECT_COUNT_EDIT_CARD_REFERENCES	= "SELECT_COUNT_EDIT_CARD_REFERENCES";
        /// <summary>
        /// In SELECT_COUNT_UNAPPROVED_GLOBAL, {0} adds tables and must start with a comma, {1} is
        /// the CardState literal, and {2} adds folder conditions and must start with " AND". Both
        /// "?" take the user id. With {0} and {2} empty, it counts distinct cards in that state
        /// across every folder the user reaches.
        /// </summary>
        public const String SELECT_COUNT_UNAPPROVED_GLOBAL		= "SELECT_COUNT_UNAPPROVED_GLOBAL";
        /// <summary>
        /// SELECT_COUNT_UNAPPROVED_BRANCH restricts the count to folders whose IDAtLevel{1} equals
        /// the bound branch id. {0} and {2} are the optional extra table and condition, and {3} is
        /// the CardState. It binds the branch id, then the user twice.
        /// </summary>
        public const String SELECT_COUNT_UNAPPROVED_BRANCH		= "SELECT_COUNT_UNAPPROVED_BRANCH";
        /// <summary>
        /// SELECT_UNAPPROVED_BRANCH returns rows instead of a count over the same branch join. It
        /// also requires PTCards and a ClassID 18 PTMigration row. {0} is the column list, {1}/{3}
        /// the extra table and condition, {2} the level, {4} the CardState, and {5}/{6} trailing
        /// clauses. Parameters: branch, user, user.
        /// </summary>
        public const String SELECT_UNAPPROVED_BRANCH			= "SELECT_UNAPPROVED_BRANCH";
        /// <summary>
        /// In SELECT_UNAPPROVED_CARDS_COUNT, {1} names a PTCards column compared with the first
        /// "?", so one template filters cards by any single column. {0} and {3} are the extra table
        /// and condition, and {2} is the CardState. The users follow the column value.
        /// </summary>
        public const String SELECT_UNAPPROVED_CARDS_COUNT		= "SELECT_UNAPPROVED_CARDS_COUNT";
        /// <summary>
        /// SELECT_UNAPPROVED_CARDS is the row form of the count above, with the slots shifted by
        /// one: {0} is the column list, {1} extra tables, {2} the PTCards column, {3} the
        /// CardState, {4} the folder condition, and {5}/{6} trailing clauses. Parameters: value,
        /// user, user.
        /// </summary>
        public const String SELECT_UNAPPROVED_CARDS				= "SELECT_UNAPPROVED_CARDS";
        /// <summary>
        /// UPDATE_MODIFIED_DATE takes the table in {0} and binds the new LastModified value, then
        /// the object id.
        /// </summary>
        public const String UPDATE_MODIFIED_DATE				= "UPDATE_MODIFIED_DATE";
        /// <summary>
        /// SELECT_FOLDER_LEVEL returns the level that the branch templates need for their
        /// IDAtLevel{n} slot.
        /// </summary>
        public const String SELECT_FOLDER_LEVEL					= "SELECT_FOLDER_LEVEL";
        /// <summary>
        /// SELECT_CHECK_DESCENDANT_FOLDER takes an IDAtLevel column in {0} and binds the ancestor
        /// id, then the folder id. A returned row means the folder's path holds that ancestor at
        /// that level. For example, {0}="IDAtLevel2" with 7 and 31 checks whether folder 31 lies
        /// under folder 7 at level 2.
        /// </summary>
        public const String SELECT_CHECK_DESCENDANT_FOLDER		= "SELECT_CHECK_DESCENDANT_FOLDER";
        /// <summary>
        /// SELECT_FOLDERID_FROM_PATH_PREFIX binds a folder level and a top-level name, and returns
        /// every folder at that level whose first path name matches.
        /// </summary>
        public const String SELECT_FOLDERID_FROM_PATH_PREFIX	= "SELECT_FOLDERID_FROM_PATH_PREFIX";
        /// <summary>
        /// In INSERT_FOLDER_PATHS, {0} names NameAtLevel columns with a leading comma, {1} is the
        /// FolderLevel value written as text, and {2} holds the name values, also with a leading
        /// comma. For example, {0}=", NameAtLevel1, NameAtLevel2", {1}="2", {2}=", ?, ?" binds the
        /// folder id and then two names.
        /// </summary>
        public const String INSERT_FOLDER_PATHS					= "INSERT_FOLDER_PATHS";			
        /// <summary>
        /// SELECT_FOLDER_PATHS takes name columns in {0} and a folder id list in {1}, and binds the
        /// user. DISTINCT keeps one row per folder when several of the user's groups grant access
        /// to it.
        /// </summary>
        public const String SELECT_FOLDER_PATHS					= "SELECT_FOLDER_PATHS";
        /// <summary>
        /// SELECT_FOLDERIDS_WR_PERMS returns one row per listed folder where some group of the user
        /// holds at least level {1}, with the highest such level. For example, grants 7 and 15 on
        /// folder 30 with {1}=7 give the row (30, 15), and folders with no qualifying grant are
        /// left out.
        /// </summary>
        public const String SELECT_FOLDERIDS_WR_PERMS			= "SELECT_FOLDERIDS_WR_PERMS";
        /// <summary>
        /// SELECT_CARD_PARENT_FOLDER_PATHS puts {2} right after the closing parenthesis of the card
        /// list {1}, so {2} must begin with a space and "AND", as {3} must too. {0} adds tables. It
        /// binds the user twice. Ordering by card and then folder keeps each card's paths in
        /// consecutive rows.
        /// </summary>
        public const String SELECT_CARD_PARENT_FOLDER_PATHS		= "SELECT_CARD_PARENT_FOLDER_PATHS";
        /// <summary>
        /// In UPDATE_FOLDER_PATHS, {0} is the SET list and {1} the entire WHERE condition, so the
        /// caller alone decides which folders change.
        /// </summary>
        public const String UPDATE_FOLDER_PATHS					= "UPDATE_FOLDER_PATHS";
        /// <summary>
        /// UPDATE_FOLDERID_PATHS has the same shape as UPDATE_FOLDER_PATHS but targets the id path
        /// table.
        /// </summary>
        public const String UPDATE_FOLDERID_PATHS				= "UPDATE_FOLDERID_PATHS";
        /// <summary>
        /// UPDATE_FOLDER_STATUS_BY_BRANCH writes Status {0} to every folder whose IDAtLevel{1}
        /// equals the bound id. For example, {1}=3 with id 55 covers all folders whose level-3
        /// entry is 55.
        /// </summary>
        public const String UPDATE_FOLDER_STATUS_BY_BRANCH		= "UPDATE_FOLDER_STATUS_BY_BRANCH";
        /// <summary>
        /// UPDATE_FOLDER_STATUSES_FROM_IDPATH is the same folder status update, with the caller's
        /// own condition on PTFolderIDPaths in {1}.
        /// </summary>
        public const String UPDATE_FOLDER_STATUSES_FROM_IDPATH	= "UPDATE_FOLDER_STATUSES_FROM_IDPATH";
        /// <summary>
        /// UPDATE_CARD_STATUSES_FROM_IDPATH sets Status {0} on the cards referenced from folders
        /// matched by {1}, in any CardState. A card in two matched folders is updated once through
        /// the DISTINCT subquery.
        /// </summary>
        public const String UPDATE_CARD_STATUSES_FROM_IDPATH	= "UPDATE_CARD_STATUSES_FROM_IDPATH";
        /// <summary>
        /// UPDATE_CARD_STATUS_BY_BRANCH is the card counterpart of UPDATE_FOLDER_STATUS_BY_BRANCH:
        /// {0} is the status, {1} the level, and the bound value is the branch id.
        /// </summary>
        public const String UPDATE_CARD_STATUS_BY_BRANCH		= "UPDATE_CARD_STATUS_BY_BRANCH";
        /// <summary>
        /// UPDATE_FOLDER_STATUS changes one folder only, with the status spliced into {0}.
        /// UPDATE_FOLDER_JOB_STATUS does the same with the status bound instead.
        /// </summary>
        public const String UPDATE_FOLDER_STATUS				= "UPDATE_FOLDER_STATUS";
        /// <summary>
        /// UPDATE_CARD_STATUS_BY_FOLDER updates every card referenced from the bound folder,
        /// whatever its CardState.
        /// </summary>
        public const String UPDATE_CARD_STATUS_BY_FOLDER		= "UPDATE_CARD_STATUS_BY_FOLDER";
        public const String DELETE_FOLDER_ACL_ENTRIES			= "DELETE_FOLDER_ACL_ENTRIES";
        public const String DELETE_CARD_ACL_ENTRIES				= "DELETE_CARD_ACL_ENTRIES";
        /// <summary>
        /// IS_VALID_FOLDER runs the same SQL as IS_EXISTING_FOLDER.
        /// </summary>
        public const String IS_VALID_FOLDER						= "IS_VALID_FOLDER";
        /// <summary>
        /// QUERY_ORDERBY_CARD_PROPERTIES takes no parameters. The OR sits inside the parentheses,
        /// so property 1 is returned only if it also has CARDPROP=1 and SEARCHABLE=1.
        /// </summary>
        public const String QUERY_ORDERBY_CARD_PROPERTIES		= "QUERY_ORDERBY_CARD_PROPERTIES";
        /// <summary>
        /// UPDATE_INDEXING_STATUS takes the status table in {0} and binds status then object id. It
        /// leaves IndexLastUpdated as it was, while the _EX form sets both.
        /// </summary>
        public const String UPDATE_INDEXING_STATUS				= "UPDATE_INDEXING_STATUS";
        /// <summary>
        /// UPDATE_INDEXING_STATUS_EX binds status, IndexLastUpdated, then object id.
        /// </summary>
        public const String UPDATE_INDEXING_STATUS_EX			= "UPDATE_INDEXING_STATUS_EX";
        /// <summary>
        /// INSERT_INDEXING_ROW binds the object id first, then status and IndexLastUpdated, which
        /// differs from the update order.
        /// </summary>
        public const String INSERT_INDEXING_ROW					= "INSERT_INDEXING_ROW";
        public const String QUERY_BROWSE_ACL					= "QUERY_BROWSE_ACL";
        /// <summary>
        /// In IS_CATALOG_OBJECT_ACCESSIBLE, {0} is a security table and {1} the caller's own group
        /// id list. It binds the object id and the minimum level. Any returned row means at least
        /// one listed group meets the level.
        /// </summary>
        public const String IS_CATALOG_OBJECT_ACCESSIBLE 		= "IS_CATALOG_OBJECT_ACCESSIBLE";
        /// <summary>
        /// IS_CATALOG_OBJECT_ACCESSIBLE_FLAT_GROUPS replaces the caller's group list with
        /// PTVGROUPMEMBERSHIP for the bound user. It binds object, user, minimum level.
        /// </summary>
        public const String IS_CATALOG_OBJECT_ACCESSIBLE_FLAT_GROUPS 		= "IS_CATALOG_OBJECT_ACCESSIBLE_FLAT_GROUPS";
        /// <summary>
        /// QUERY_LOCKED_CARDS takes the class id in {0} and candidate ids in {1}, and returns only
        /// those ids that have a lock row.
        /// </summary>
        public const String QUERY_LOCKED_CARDS					= "QUERY_LOCKED_CARDS";
        /// <summary>
        /// DELETE_MULTIPLE_CARDS_REFS removes every folder reference of the listed cards in one
        /// statement. The other DELETE_MULTIPLE_CARDS_* entries cover the cards' rows in the other
        /// tables, and each takes the same id list in {0}.
        /// </summary>
        public const String DELETE_MULTIPLE_CARDS_REFS			= "DELETE_MULTIPLE_CARDS_REFS";
        public const String DELETE_MULTIPLE_CARDS				= "DELETE_MULTIPLE_CARDS";
        public const String DELETE_MULTIPLE_CARDS_PROPS			= "DELETE_MULTIPLE_CARDS_PROPS";
        /// <summary>
        /// DELETE_MULTIPLE_CARDS_INTERNALS keeps the PTInternalCardInfo rows, nulls their dates and
        /// units, and sets RefreshRateNum to -1. Those are the rows that the
        /// COUNT_DELETED_CARDS_MEMORY and CLEAR_DELETED_CARDS_MEMORY statements later match.
        /// </summary>
        public const String DELETE_MULTIPLE_CARDS_INTERNALS		= "DELETE_MULTIPLE_CARDS_INTERNALS";
        public const String DELETE_MULTIPLE_CARDS_ACLS			= "DELETE_MULTIPLE_CARDS_ACLS";
        public const String DELETE_MULTIPLE_CARDS_STATISTICS	= "DELETE_MULTIPLE_CARDS_STATISTICS";
        /// <summary>
        /// DELETE_OBJECTUUID_BULK binds the class id and takes ids in {0}. Once a card's ClassID 18
        /// row is gone, SELECT_CARD_ROW and QUERY_CARD_ROWS no longer return that card.
        /// </summary>
        public const String DELETE_OBJECTUUID_BULK				= "DELETE_OBJECTUUID_BULK";			
        /// <summary>
        /// SELECT_DUPLICATE_FOLDER_NAME binds the folder, then the target parent. It returns the
        /// folder's id when any child of that parent has the same name, including the folder itself
        /// if it already sits there.
        /// </summary>
        public const String SELECT_DUPLICATE_FOLDER_NAME		= "SELECT_DUPLICATE_FOLDER_NAME";
        /// <summary>
        /// SET_CARD_RANK binds rank, card, folder, with card before folder, unlike
        /// UPDATE_CARD_REFERENCE_WITH_RANK. GET_CARD_RANK uses the same card-then-folder order.
        /// </summary>
        public const String SET_CARD_RANK						= "SET_CARD_RANK";
        /// <summary>
        /// QUERY_PARENT_FOLDERIDS selects path columns given in {0} for the bound folder. It
        /// returns rows only if one of the bound user's groups has an ACL row on that folder.
        /// </summary>
        public const String QUERY_PARENT_FOLDERIDS				= "QUERY_PARENT_FOLDERIDS";
        /// <summary>
        /// QUERY_FOLDERS_BY_FILTER returns folders linked to the bound filter that the user's
        /// groups reach, sorted by name. {0} adds columns, for example from fp. Parameters: filter,
        /// then user.
        /// </summary>
        public const String QUERY_FOLDERS_BY_FILTER				= "QUERY_FOLDERS_BY_FILTER";
        /// <summary>
        /// QUERY_CARDS is the general card listing. {0} is the column list, {1} extra tables with a
        /// leading comma, {2} a PTCards column matched to the first "?", {3} a reference condition,
        /// {4} a folder condition, and {5}/{6} trailing clauses. It then binds the user twice.
        /// </summary>
        public const String QUERY_CARDS							= "QUERY_CARDS";
        /// <summary>
        /// In GET_CARD_SUBMIT_DATASOURCES, {0} lists CARDSUBMITTYPE values, and {1} sits inside the
        /// parentheses after EXISTS, so it must be empty or start with a connective such as OR. {2}
        /// lists group ids. The single "?" is the minimum access level.
        /// </summary>
        public const String GET_CARD_SUBMIT_DATASOURCES			= "GET_CARD_SUBMIT_DATASOURCES";
        /// <summary>
        /// GET_CARD_RANK returns NULL for a reference whose rank was cleared by
        /// CLEAR_RANK_FROM_ALL_CARDS_IN_FOLDER.
        /// </summary>
        public const String GET_CARD_RANK						= "GET_CARD_RANK";
        /// <summary>
        /// CLEAR_RANK_FROM_ALL_CARDS_IN_FOLDER resets the rank of every card reference in the bound
        /// folder at once.
        /// </summary>
        public const String CLEAR_RANK_FROM_ALL_CARDS_IN_FOLDER	= "CLEAR_RANK_FROM_ALL_CARDS_IN_FOLDER";
        /// <summary>
        /// DISCARD_CARD_WHERE_UNAPPROVED_DELETE removes one card's references from the folders
        /// listed in {0}. The _UPDATE statement that follows must then subtract the same number
        /// from NumParents.
        /// </summary>
        public const String DISCARD_CARD_WHERE_UNAPPROVED_DELETE	= "DISCARD_CARD_WHERE_UNAPPROVED_DELETE";
        /// <summary>
        /// DISCARD_CARD_WHERE_UNAPPROVED_UPDATE binds the amount, then the card. For example, after
        /// the card is removed from two folders, NumParents 5 becomes 3 when 2 is bound.
        /// </summary>
        public const String DISCARD_CARD_WHERE_UNAPPROVED_UPDATE	= "DISCARD_CARD_WHERE_UNAPPROVED_UPDATE";
        /// <summary>
        /// UPDATE_MULTIPLE_CARD_INDEXING_STATUSES binds one status and applies it to every card id
        /// listed in {0}.
        /// </summary>
        public const String UPDATE_MULTIPLE_CARD_INDEXING_STATUSES= "UPDATE_MULTIPLE_CARD_INDEXING_STATUSES";
        /// <summary>
        /// DELETE_SEARCHABLE_STATUS_ROW deletes a folder's PTFolderStatus row, despite the name.
        /// </summary>
        public const String DELETE_SEARCHABLE_STATUS_ROW		= "DELETE_SEARCHABLE_STATUS_ROW";
        /// <summary>
        /// The CARD_STATUS_* counts take no parameters and return one column, TALLY.
        /// CARD_STATUS_PTCARDS counts card rows, while the FOLDERCARDS ones count references, so a
        /// card in three folders adds 3 there.
        /// </summary>
        public const String CARD_STATUS_PTCARDS					= "CARD_STATUS_PTCARDS";
        /// <summary>
        /// CARD_STATUS_ZERO, _ONE, _THREE and _FOUR each count PTCARDSTATUS rows with one fixed
        /// Status value.
        /// </summary>
        public const String CARD_STATUS_ZERO					= "CARD_STATUS_ZERO";
        public const String CARD_STATUS_ONE						= "CARD_STATUS_ONE";
        public const String CARD_STATUS_THREE					= "CARD_STATUS_THREE";
        public const String CARD_STATUS_FOUR					= "CARD_STATUS_FOUR";
        /// <summary>
        /// CARD_STATUS_FOLDERCARDS counts all references, and CARD_STATUS_FOLDERCARDS_TWO counts
        /// only those with CardState 2.
        /// </summary>
        public const String CARD_STATUS_FOLDERCARDS				= "CARD_STATUS_FOLDERCARDS";
        public const String CARD_STATUS_FOLDERCARDS_TWO			= "CARD_STATUS_FOLDERCARDS_TWO";
        /// <summary>
        /// STORE_FOLDER_UPDATE_FOLDER_PATHS renames one path level for a whole branch. With
        /// {0}={1}=3 and bound values "Sales" and 55, every folder whose level-3 id is 55 gets
        /// NameAtLevel3 set to "Sales".
        /// </summary>
        public const String STORE_FOLDER_UPDATE_FOLDER_PATHS	= "STORE_FOLDER_UPDATE_FOLDER_PATHS";
        /// <summary>
        /// UPDATE_FOLDER_CLASSIFICATION_SETTINGS binds the settings, then the folder, and always
        /// resets DefaultSubfolderID to 0.
        /// </summary>
        public const String UPDATE_FOLDER_CLASSIFICATION_SETTINGS	= "UPDATE_FOLDER_CLASSIFICATION_SETTINGS";
        /// <summary>
        /// GET_ADMIN_FOLDER_NAME_LIKE has one row per dialect under the same id. The MSSQL row
        /// compares NAME as stored, while the ORCL and DB2 rows compare LOWER(NAME), so a pattern
        /// for those must be lowercase to match. "~" is the escape character, so "50~%%" matches
        /// names starting with "50%". Parameters: excluded id, pattern, parent.
        /// </summary>
        public const String GET_ADMIN_FOLDER_NAME_LIKE			= "GET_ADMIN_FOLDER_NAME_LIKE";
        /// <summary>
        /// GET_CARD_NAME_LIKE binds only the excluded id and the pattern, with no parent filter, so
        /// it checks the name against every card.
        /// </summary>
        public const String GET_CARD_NAME_LIKE					= "GET_CARD_NAME_LIKE";
        /// <summary>
        /// GET_FOLDER_NAME_LIKE is the PTFolders version of the admin folder check, with the same
        /// parameter order and per-dialect case handling.
        /// </summary>
        public const String GET_FOLDER_NAME_LIKE				= "GET_FOLDER_NAME_LIKE";
        /// <summary>
        /// QUERY_LEAST_POPULAR_COMMUNITY_CONTENT counts how many pages in FOLDERTYPE 1 admin
        /// folders place each gadget, lowest count first, with ties broken by gadget id. A gadget
        /// placed nowhere has no row, so the list starts at a count of 1.
        /// </summary>
        public const String QUERY_LEAST_POPULAR_COMMUNITY_CONTENT = "QUERY_LEAST_POPULAR_COMMUNITY_CONTENT";
        /// <summary>
        /// QUERY_CARD_POPULARITY_STATISTICS takes its column list in {0} and binds card then user.
        /// A card without a PTCardStatistics row, such as one never passed to START_TRACKING,
        /// returns nothing.
        /// </summary>
        public const String QUERY_CARD_POPULARITY_STATISTICS	= "QUERY_CARD_POPULARITY_STATISTICS";
        /// <summary>
        /// {0} is the column list and {1} is an optional trailing condition. Only tracked cards
        /// appear, highest Popularity first. Popularity follows the list, as the ORDER BY of a
        /// SELECT DISTINCT (the list starts with DISTINCT) needs it there; all four queries do so.
        /// </summary>
        public const String QUERY_POPULAR_CARDS_BY_FOLDER		= "QUERY_POPULAR_CARDS_BY_FOLDER";
        /// <summary>
        /// QUERY_POPULAR_CARDS_BY_BRANCH widens the folder version to the branch where IDAtLevel{1}
        /// equals the first "?", with an optional trailing condition in {2}. Parameters: branch,
        /// user, user.
        /// </summary>
        public const String QUERY_POPULAR_CARDS_BY_BRANCH		= "QUERY_POPULAR_CARDS_BY_BRANCH";
        /// <summary>
        /// QUERY_UNPOPULAR_CARDS_BY_FOLDER binds folder, user, user, a LastHit cutoff, then a
        /// popularity threshold. A card qualifies if either test holds. For example, with threshold
        /// 5, a card at Popularity 3 hit yesterday is listed. {1} is the optional trailing
        /// condition.
        /// </summary>
        public const String QUERY_UNPOPULAR_CARDS_BY_FOLDER		= "QUERY_UNPOPULAR_CARDS_BY_FOLDER";
        /// <summary>
        /// QUERY_UNPOPULAR_CARDS_BY_BRANCH applies the same either-or test over a branch: {1} is
        /// the level, {2} the trailing condition, and the parameters are branch, user, user,
        /// cutoff, threshold.
        /// </summary>
        public const String QUERY_UNPOPULAR_CARDS_BY_BRANCH		= "QUERY_UNPOPULAR_CARDS_BY_BRANCH";
        /// <summary>
        /// QUERY_MOST_POPULAR_CONTENT and QUERY_LEAST_POPULAR_CONTENT count placements only on
        /// pages with FOLDERID below zero, and differ only in sort direction.
        /// </summary>
        public const String QUERY_MOST_POPULAR_CONTENT			= "QUERY_MOST_POPULAR_CONTENT";
        public const String QUERY_LEAST_POPULAR_CONTENT			= "QUERY_LEAST_POPULAR_CONTENT";
        /// <summary>
        /// QUERY_MOST_POPULAR_COMMUNITY_CONTENT is QUERY_LEAST_POPULAR_COMMUNITY_CONTENT sorted the
        /// other way, with ties broken by descending gadget id.
        /// </summary>
        public const String QUERY_MOST_POPULAR_COMMUNITY_CONTENT= "QUERY_MOST_POPULAR_COMMUNITY_CONTENT";
        /// <summary>
        /// START_TRACKING binds the card and its initial LastHit, and starts Popularity and
        /// HitCount at 0. Running it twice for one card inserts a second statistics row unless the
        /// table refuses duplicates.
        /// </summary>
        public const String START_TRACKING						= "START_TRACKING";
        /// <summary>
        /// STOP_TRACKING removes the statistics row, after which the popularity queries no longer
        /// see the card.
        /// </summary>
        public const String STOP_TRACKING						= "STOP_TRACKING";
        /// <summary>
        /// UPDATE_CARD_STATS adds deltas rather than overwriting. It binds hit delta, popularity
        /// delta, LastHit, card. For example, HitCount 10 and Popularity 12.5 with deltas 1 and 1
        /// become 11 and 13.5.
        /// </summary>
        public const String UPDATE_CARD_STATS					= "UPDATE_CARD_STATS";
        /// <summary>
        /// AGE_CARD has no WHERE clause, so one call scales every tracked card's Popularity by the
        /// bound factor. For example, 0.5 turns 40 into 20 and 3 into 1.5.
        /// </summary>
        public const String AGE_CARD							= "AGE_CARD";
        /// <summary>
        /// QUERY_CARDS_COUNT_INCLUDE_UNAPPROVED counts distinct cards in the bound folder whose
        /// card ACL reaches the user, in any CardState. It does not check folder security.
        /// Parameters: folder, user.
        /// </summary>
        public const String QUERY_CARDS_COUNT_INCLUDE_UNAPPROVED = "QUERY_CARDS_COUNT_INCLUDE_UNAPPROVED";
        /// <summary>
        /// QUERY_CARDS_COUNT_ONLY_APPROVED is the same count limited to references with CardState
        /// 2.
        /// </summary>
        public const String QUERY_CARDS_COUNT_ONLY_APPROVED		= "QUERY_CARDS_COUNT_ONLY_APPROVED";
        /// <summary>
        /// SELECT_CLASSIFICATION_FILTERS, ADD_CLASSIFICATION_FILTER and
        /// DELETE_CLASSIFICATION_FILTER all bind folder first, then filter where one is needed.
        /// </summary>
        public const String SELECT_CLASSIFICATION_FILTERS       = "SELECT_CLASSIFICATION_FILTERS";
        public const String ADD_CLASSIFICATION_FILTER           = "ADD_CLASSIFICATION_FILTER";
        public const String DELETE_CLASSIFICATION_FILTER        = "DELETE_CLASSIFICATION_FILTER";
        /// <summary>
        /// QUERY_SUBFOLDERS_COUNT counts direct children of the bound parent that the user's groups
        /// reach, with DISTINCT so a folder granted to several groups counts once.
        /// </summary>
        public const String QUERY_SUBFOLDERS_COUNT				= "QUERY_SUBFOLDERS_COUNT";
        /// <summary>
        /// In QUERY_SUBFOLDERS, {0} adds columns with a leading comma, and {1} is the FROM item
        /// that must define alias f, such as "PTFolders f". {2} and {3} are trailing clauses. It
        /// binds parent then user and also requires a path row and a ClassID 17 PTMigration row.
        /// </summary>
        public const String QUERY_SUBFOLDERS					= "QUERY_SUBFOLDERS";
        /// <summary>
        /// QUERY_CATALOG_SUBFOLDERS_INCL_DEPTH slots: {0} and {6} are the name level for the column
        /// and the sort, {1} extra columns, {2} the FROM item with alias f, {3} the branch level,
        /// {4} a required condition inside parentheses (empty gives "()"), and {5} a trailing
        /// clause. Binds branch then user.
        /// </summary>
        public const String QUERY_CATALOG_SUBFOLDERS_INCL_DEPTH	= "QUERY_CATALOG_SUBFOLDERS_INCL_DEPTH";
        /// <summary>
        /// QUERY_CARDS_IN_FOLDER checks only the card ACL, not the folder's. {0} is the column
        /// list, {1} a reference condition placed right after the join, and {2}/{3} trailing
        /// clauses. Parameters: folder, user.
        /// </summary>
        public const String QUERY_CARDS_IN_FOLDER				= "QUERY_CARDS_IN_FOLDER";
        /// <summary>
        /// QUERY_PATH returns 57 columns: FOLDERLEVEL, then 28 ids, then 28 names. It joins both
        /// path tables, so a folder missing either row returns nothing.
        /// </summary>
        public const String QUERY_PATH							= "QUERY_PATH";
        /// <summary>
        /// VERIFY_FILTER returns the filter id if the filter exists and nothing otherwise.
        /// </summary>
        public const String VERIFY_FILTER						= "VERIFY_FILTER";
        /// <summary>
        /// UPDATE_EXIST_RR sets the folder's ExistRR flag to 1. No statement in this table sets it
        /// back.
        /// </summary>
        public const String UPDATE_EXIST_RR						= "UPDATE_EXIST_RR";
        /// <summary>
        /// SELECT_RELATED_USERS takes group ids in {0} and binds the property id, then the folder
        /// id. It lists users whose admin folder grants at least level 1 to one of those groups,
        /// sorted by name.
        /// </summary>
        public const String SELECT_RELATED_USERS				= "SELECT_RELATED_USERS";
        /// <summary>
        /// SELECT_RELATED_RESOURCES generalises the user query: {0} is the object table, {1} its
        /// security table and {2} the group list, with the same property-then-folder parameters.
        /// </summary>
        public const String SELECT_RELATED_RESOURCES			= "SELECT_RELATED_RESOURCES";
        public const String UPDATE_FOLDER_JOB_STATUS			= "UPDATE_FOLDER_JOB_STATUS";
        /// <summary>
        /// SELECT_RR_COUNT writes "IN {0}" with no parentheses of its own, so {0} must bring them,
        /// for example "(3, 4)". It binds the folder id.
        /// </summary>
        public const String SELECT_RR_COUNT						= "SELECT_RR_COUNT";
        /// <summary>
        /// QUERY_ALL_CHILD_FOLDERS uses an outer-join escape, so folders without filters still
        /// appear with a null FILTERID. A folder with two filters appears twice. {0} is the branch
        /// level. It binds branch then user and orders rows by parent id.
        /// </summary>
        public const String QUERY_ALL_CHILD_FOLDERS				= "QUERY_ALL_CHILD_FOLDERS";
        /// <summary>
        /// BULK_FILTER_SELECT takes object ids in {0} and binds the class id. Ordering by object
        /// and page keeps each object's pages together and in sequence.
        /// </summary>
        public const String BULK_FILTER_SELECT					= "BULK_FILTER_SELECT";
        // for MultipleCardManagementI
        public const String QUERY_CARD_ROWS						= "QUERY_CARD_ROWS";
        /// <summary>
        /// QUERY_CARD_XML reads pages for many cards at once. Sorting by card and page lets a
        /// reader start a new card whenever ObjectID changes.
        /// </summary>
        public const String QUERY_CARD_XML						= "QUERY_CARD_XML";
        /// <summary>
        /// QUERY_CARD_ACLS returns the ACL rows of the listed cards grouped by card through the
        /// ORDER BY.
        /// </summary>
        public const String QUERY_CARD_ACLS						= "QUERY_CARD_ACLS";
        /// <summary>
        /// QUERY_FOLDER_ROW is the multi-folder form of SELECT_FOLDER_ROW: {0} is the column list,
        /// {1} the folder ids, and it binds the user once. It is ordered by folder id.
        /// </summary>
        public const String QUERY_FOLDER_ROW					= "QUERY_FOLDER_ROW";

        // for Search Returning the Documents
        public const String UPDATE_CARD_DESCRIPTION				= "UPDATE_CARD_DESCRIPTION";

        // for URL Crawler	
        public const String ADD_REJECTED_DOCUMENT				= "ADD_REJECTED_DOCUMENT";
        /// <summary>
        /// QUERY_SUGGESTED_IDENTIFIERS returns every Identifier stored for the bound section.
        /// </summary>
        public const String QUERY_SUGGESTED_IDENTIFIERS			= "QUERY_SUGGESTED_IDENTIFIERS";
        /// <summary>
        /// QUERY_SECTIONS has the same SQL as SELECT_DTM_SECTIONS.
        /// </summary>
        public const String QUERY_SECTIONS						= "QUERY_SECTIONS";

        /// <summary>
        /// SELECT_DATASOURCES reads the id and provider id of every data source, with no filter.
        /// </summary>
        public const String SELECT_DATASOURCES					= "SELECT_DATASOURCES";
        /// <summary>
        /// UPDATE_DATASOURCES binds nothing. The date, web service id and object id are spliced
        /// into {0}, {1} and {2} as SQL text, so callers must format them as literals. The two
        /// quoted brace values are fixed.
        /// </summary>
        public const String UPDATE_DATASOURCES					= "UPDATE_DATASOURCES";
        /// <summary>
        /// SELECT_CARDS, SELECT_CRAWLERS and UPDATE_CARDS also take their ids as {n} text, not "?".
        /// </summary>
        public const String SELECT_CARDS						= "SELECT_CARDS";
        /// <summary>
        /// In UPDATE_CARDS, {0} is the LastModified value, {1} holds further ", col = value" pairs
        /// or is empty, and {2} is the card id.
        /// </summary>
        public const String UPDATE_CARDS						= "UPDATE_CARDS";
        public const String SELECT_CRAWLERS						= "SELECT_CRAWLERS";
        /// <summary>
        /// WEB_SERVICE_IS_USED returns the data sources that point at the web service, so any row
        /// means it is still in use.
        /// </summary>
        public const String WEB_SERVICE_IS_USED					= "WEB_SERVICE_IS_USED";
        /// <summary>
        /// QUERY_DATASOURCES_TO_BE_DELETED returns the PTCrawlers ids that belong to the bound
        /// DataSourceID.
        /// </summary>
        public const String QUERY_DATASOURCES_TO_BE_DELETED		= "QUERY_DATASOURCES_TO_BE_DELETED";
        public const String SET_REFRESH_DATE_NULL				= "SET_REFRESH_DATE_NULL";
        /// <summary>
        /// UPDATE_PTCARDS binds the new data source id first and the old one second, moving every
        /// card from one to the other.
        /// </summary>
        public const String UPDATE_PTCARDS						= "UPDATE_PTCARDS";
        /// <summary>
        /// CLEAR_REJECTS_MEMORY removes the crawler's rows that ADD_REJECTED_DOCUMENT wrote, and
        /// COUNT_REJECTS_MEMORY counts them.
        /// </summary>
        public const String CLEAR_REJECTS_MEMORY				= "CLEAR_REJECTS_MEMORY";
        public const String COUNT_REJECTS_MEMORY				= "COUNT_REJECTS_MEMORY";
        /// <summary>
        /// The four DELETED_CARDS_MEMORY statements match the RefreshRateNum -1 marker that
        /// DELETE_MULTIPLE_CARDS_INTERNALS writes. They select by crawler or by data source.
        /// </summary>
        public const String CLEAR_DELETED_CARDS_MEMORY			= "CLEAR_DELETED_CARDS_MEMORY";
        public const String CLEAR_DELETED_CARDS_MEMORY_DATASOURCE= "CLEAR_DELETED_CARDS_MEMORY_DATASOURCE";
        public const String COUNT_DELETED_CARDS_MEMORY			= "COUNT_DELETED_CARDS_MEMORY";
        public const String COUNT_DELETED_CARDS_MEMORY_DATASOURCE= "COUNT_DELETED_CARDS_MEMORY_DATASOURCE";
        /// <summary>
        /// UPGRADE_SELECT_CRAWLERS returns every crawler id, with no parameters.
        /// </summary>
        public const String UPGRADE_SELECT_CRAWLERS = "UPGRADE_SELECT_CRAWLERS";
        /// <summary>
        /// NULL_OUT_CRAWLERID detaches internal card rows from the bound crawler instead of
        /// deleting them.
        /// </summary>
        public const String NULL_OUT_CRAWLERID = "NULL_OUT_CRAWLERID";
        public const String ONDELETE_DELETE_FOLDER_FILTERS		="ONDELETE_DELETE_FOLDER_FILTERS";
        public const String QUERY_CARD_OVERRIDE_IMAGEUIID		="QUERY_CARD_OVERRIDE_IMAGEUIID";
        /// <summary>
        /// DOCTYPE_ONDELETE_CLEAR_DOCTYPEID binds the replacement type id, then the old one.
        /// DOCTYPE_ONDELETE_CLEAR_DOCTYPEID_INTERNAL finds its cards by the old DocumentTypeID, so
        /// it must run first, because once PTCards is changed its subquery matches nothing.
        /// </summary>
        public const String DOCTYPE_ONDELETE_CLEAR_DOCTYPEID	="DOCTYPE_ONDELETE_CLEAR_DOCTYPEID";
        public const String DOCTYPE_ONDELETE_CLEAR_DOCTYPEID_INTERNAL	="DOCTYPE_ONDELETE_CLEAR_DOCTYPEID_INTERNAL";
        /// <summary>
        /// IS_VALID_DOCTYPE returns the id when the document type exists.
        /// </summary>
        public const String IS_VALID_DOCTYPE	="IS_VALID_DOCTYPE";
        public const String SELECT_DTM_SECTIONS	="SELECT_DTM_SECTIONS";

        /**	SQL queries of this package used in Query Helper.
        */
        private static readonly String[][] dbQueries  = {

                                        new String[]{"T", "ANSI", CARD_BROWSE_ACL,
                                        "SELECT DISTINCT(a.GroupID) FROM PTFolderSecurity a, PTFolderCards b WHERE a.ObjectID=b.FolderID AND b.CardID=? AND b.CardState=2"},

                                        new String[]{"F", "ANSI", DELETE_INDEXING_ROW,
                                        "DELETE FROM {0} WHERE ObjectID = ?"},

                                        new String[]{"F", "ANSI", DELETE_ACL,
                                        "DELETE FROM {0} WHERE ObjectID = ?"},

                                        new String[]{"T", "ANSI", SELECT_ACL, 
                                        "SELECT " 
                                        + "ug.ObjectID OBJECTID, {0} AS CLASSID, sec.AccessLevel ACCESSLEVEL"
                                        + ", ug.Name NAME " 
                                        + "FROM PTUserGroups ug, {1} sec WHERE "
                                        + "sec.ObjectID = ? AND sec.GroupID = ug.ObjectID UNION ALL "

                                        + "SELECT u.ObjectID OBJECTID, {2} AS CLASSID, sec.AccessLevel ACCESSLEVEL"
                                        + ", u.Name NAME " 
                                        + "FROM PTUsers u, {3} sec WHERE "
                                        + "sec.ObjectID = ? AND -sec.GroupID = u.ObjectID"},

                                        /*
                                        SELECT_CARD_ACCESS_LEVEL returns the maximum access level for the user, taking into account 
                                        the content securities and the folder securities of the folders the content is in.
                                        */
                                        new String[]{"T", "ANSI", SELECT_CARD_ACCESS_LEVEL,
                                        "SELECT "
                                        + "MAX(cs.AccessLevel) AS AccessLevel"
                                        + ", MAX(fs.AccessLevel) AS BrowseAccessLevel "
                                        + "FROM "
                                        + "PTCardSecurity cs, "
                                        + "PTVGroupMembership gm1, "
                                        + "PTFolderCards fc, "
                                        + "PTFolderSecurity fs, "
                                        + "PTVGroupMembership gm2 "
                                        + "WHERE "
                                        + "cs.ObjectID = ? "
                                        + "AND cs.GroupID = gm1.GroupID "
                                        + "AND gm1.UserID = ? "
                                        + "AND cs.ObjectID = fc.CardID "
                                        + "AND fc.FolderID = fs.ObjectID "
                                        + "AND fs.GroupID = gm2.GroupID "
                                        + "AND gm2.UserID = ?"},

                                        new String[]{"T", "ANSI", SELECT_FOLDER_ACCESS_LEVEL,
                                        "SELECT "
                                        + "MAX(fs.AccessLevel) AS AccessLevel "
                                        + "FROM "
                                        + "PTVFolderSecurity fs "
                                        + "WHERE "
                                        + "fs.ObjectID = ? "
                                        + "AND fs.UserID = ?"},

                                        new String[]{"T", "ANSI", IS_EXISTING_CARD,
                                        "SELECT ObjectID FROM PTCards WHERE ObjectID = ?"},

                                        new String[]{"T", "ANSI", IS_EXISTING_FOLDER,
                                        "SELECT ObjectID FROM PTFolders WHERE ObjectID = ?"},

                                        new String[]{"T", "ANSI", VERIFY_EXISTENCE_OF_CARDS,
                                        "SELECT ObjectID FROM PTCards WHERE ObjectID IN ({0})"},

                                        new String[]{"T", "ANSI", VERIFY_EXISTENCE_OF_FOLDERS,
                                        "SELECT ObjectID FROM PTFolders WHERE ObjectID IN ({0})"},

                                        new String[]{"F", "ANSI", INSERT_ACL,
                                        "INSERT INTO {0}(ObjectID, GroupID, AccessLevel) VALUES(?,?,?)" },

                                        /*
                                        Select the maximum content access level.
                                        */
                                        new String[]{"T", "ANSI", SELECT_MAX_ACCESS_LEVEL,
                                        "SELECT MAX(cs.AccessLevel) AccessLevel FROM " 
                                        + "PTFolderCards fc, PTFolderSecurity fs, PTVGroupMembership gm2,  "
                                        + "PTCardSecurity cs, PTVGroupMembership gm1 WHERE "
                                        + "cs.ObjectID = ? AND cs.GroupID = gm1.GroupID " 
                                        + "AND gm1.UserID = ? AND cs.ObjectID = fc.CardID " 
                                        + "AND fc.FolderID = fs.ObjectID AND fs.GroupID = gm2.GroupID " 
                                        + "AND gm2.UserID = ?"}, 


                                        new String[]{ "T", "ANSI", SELECT_COUNT_SUBFOLDERS,
                                        "SELECT COUNT(ObjectID) AS N FROM " 
                                        + "PTFolders WHERE ParentFolderID = ?"}, 

                                        new String[]{"T", "ANSI", SELECT_FOLDER_ID_PATH,
                                        "SELECT OBJECTID, FOLDERLEVEL, IDATLEVEL1, IDATLEVEL2, IDATLEVEL3, IDATLEVEL4, IDATLEVEL5, IDATLEVEL6, IDATLEVEL7, IDATLEVEL8, " 
                                        +"IDATLEVEL9, IDATLEVEL10, IDATLEVEL11, IDATLEVEL12, IDATLEVEL13, IDATLEVEL14, IDATLEVEL15, IDATLEVEL16, IDATLEVEL17, IDATLEVEL18, "
                                        + "IDATLEVEL19, IDATLEVEL20, IDATLEVEL21, IDATLEVEL22, IDATLEVEL23, IDATLEVEL24, IDATLEVEL25, IDATLEVEL26, IDATLEVEL27, IDATLEVEL28 "
                                        +"FROM "
                                        +"PTFolderIDPaths "
                                        +"WHERE "
                                        +"ObjectID = ?"},

                                        new String[]{"F", "ANSI", DELETE_FOLDER_ID_PATH,
                                        "DELETE FROM PTFolderIDPaths WHERE ObjectID = ?"},

                                        new String[]{"F", "ANSI", INSERT_FOLDER_ID_PATHS,
                                        "INSERT INTO PTFolderIDPaths(ObjectID, FolderLevel, {0}) VALUES (?, ?, {1})"},

                                        new String[]{"F", "ANSI", DELETE_FOLDER_NAME_PATH,
                                        "DELETE FROM PTFolderPaths WHERE ObjectID = ?"},

                                        new String[]{"F", "ANSI", DELETE_FOLDER_FILTERS,
                                        "DELETE FROM PTFolderFilters WHERE FolderID = ?"},

                                        new String[]{"F", "ANSI", UPDATE_FOLDERS_PARENT_ID,
                                        "UPDATE PTFolders SET ParentFolderID = ?, Name = ? WHERE ObjectID = ?"},

                                        new String[]{"F", "ANSI", DELETE_OBJECT_ROW, 
                                        "DELETE FROM {0} WHERE ObjectID = ?"},

                                        new String[]{"T", "ANSI", SELECT_CARD_ROW,
                                        "SELECT " 
                                        +"c.OBJECTID, " 
                                        +"c.NAME, " 
                                        +"c.DESCRIPTION, " 
                                        +"c.ISLOCALIZED, " 
                                        +"m.UUID, " 
                                        +"c.LANG, " 
                                        +"c.CONTENTLANGUAGE, " 
                                        +"c.OWNERID, " 
                                        +"c.CREATED, " 
                                        +"c.LASTMODIFIED, " 
                                        +"c.LASTMODIFIEDBY, " 
                                        +"c.IMAGEUUID, " 
                                        +"c.DATASOURCEID, " 
                                        +"c.CRAWLERID, " 
                                        +"c.DOCUMENTTYPEID, " 
                                        +"c.URL1, " 
                                        +"c.URL2, " 
                                        +"c.URL3, " 
                                        +"c.URL4, " 
                                        +"c.NUMPARENTS "
                                        +"FROM " 
                                        +"PTCards c, PTMigration m "
                                        +"WHERE " 
                                        +"c.ObjectID = ? AND c.ObjectID = m.ObjectID AND m.ClassID = 18"},

                                        new String[]{"F", "ANSI", INSERT_CARD_ROW, 
                                        "INSERT INTO PTCards( OBJECTID {0} ) VALUES( ?, {1} )"},

                                        new String[]{"F", "ANSI", UPDATE_CARD_ROW, 
                                        "UPDATE PTCards SET Name = {0} {1} WHERE ObjectID = ?"},

                                        new String[]{ "T", "ANSI", SELECT_CARD_XML, 
                                        "SELECT {0} FROM PTCardProperties WHERE ObjectID = ? ORDER BY PageNumber ASC"},

                                        new String[]{"F", "ANSI", INSERT_CARD_XML, 
                                        "INSERT INTO PTCardProperties(ObjectID, PageNumber, {0}) VALUES(?, ?, {1})"}, 

                                        new String[]{"F", "ANSI", UPDATE_CARD_XML, 
                                        "UPDATE PTCardProperties SET {0} WHERE ObjectID=? AND PageNumber=?"},

                                        new String[]{"F", "ANSI", DELETE_CARD_PAGE_RANGE_XML, 
                                        "DELETE FROM PTCardProperties WHERE ObjectID = ? AND PageNumber > ?"},

                                        new String[]{"T", "ANSI", SELECT_FOLDER_ROW,
                                        "select " 
                                        +"{0}, accesslevel " 
                                        +"from " 
                                        +"ptfolders f, " 
                                        +"ptfolderpaths fp, " 
                                        +"ptvfoldersecurity vfs, " 
                                        +"ptmigration m " 
                                        +"where " 
                                        +"f.objectid = ? " 
                                        +"and f.objectid = fp.objectid " 
                                        +"and m.classid = 17 " 
                                        +"and m.objectid = f.objectid "
                                        +" and f.objectid = vfs.objectid and vfs.userid = ?"},

                                        new String[]{"F", "ANSI", INSERT_FOLDER_ROW,
                                        "INSERT INTO PTFolders( OBJECTID {0} ) VALUES( ?, {1} )"},

                                        new String[]{"F", "ANSI", DELETE_FOLDER_ROW, 
                                        "DELETE FROM PTFolders WHERE ObjectID = ?"},

                                        new String[]{"F", "ANSI", UPDATE_FOLDER_ROW,
                                        "UPDATE PTFolders SET {0} WHERE ObjectID = ?"},

                                        new String[]{"T", "ANSI", SELECT_CLASSIFICATION_SETTINGS, 
                                        "SELECT ClassfnSettings FROM PTFolders WHERE ObjectID = ? AND DefaultSubfolderID = ?"},

                                        new String[]{"F", "ANSI", DELETE_FOLDER_LOCK_ROW, 
                                        "DELETE FROM PTObjectLocks WHERE ClassID = 17 AND ObjectID = ?" },

                                        new String[]{"F", "ANSI", INSERT_CARD_REFERENCE, 
                                        "INSERT INTO PTFolderCards( FolderID, CardID, CardState ) VALUES ( ?, ?, ? )"},

                                        new String[]{"F", "ANSI", INSERT_CARD_REFERENCE_WITH_RANK, 
                                        "INSERT INTO PTFolderCards( FolderID, CardID, Rank, CardState ) VALUES ( ?, ?, ?, ? )"},

                                        new String[]{"F", "ANSI", UPDATE_CARD_REFERENCE_WITH_RANK, 
                                        "UPDATE PTFolderCards SET Rank = ?, CardState = ? WHERE FolderID = ? AND CardID = ?"},

                                        new String[]{"F", "ANSI", DELETE_CARD_REFERENCE,
                                        "DELETE FROM PTFolderCards WHERE FolderID = ? AND CardID IN ({0})"}, 

                                        new String[]{"T", "ANSI", QUERY_CARD_ANCESTORS,
                                        "SELECT "
                                        + "a.OBJECTID, a.FOLDERLEVEL, a.IDATLEVEL1, a.IDATLEVEL2, a.IDATLEVEL3, a.IDATLEVEL4, a.IDATLEVEL5, a.IDATLEVEL6, a.IDATLEVEL7, a.IDATLEVEL8, a.IDATLEVEL9, a.IDATLEVEL10, a.IDATLEVEL11, a.IDATLEVEL12, a.IDATLEVEL13, a.IDATLEVEL14, a.IDATLEVEL15, a.IDATLEVEL16, a.IDATLEVEL17, a.IDATLEVEL18, a.IDATLEVEL19, a.IDATLEVEL20, a.IDATLEVEL21, a.IDATLEVEL22, a.IDATLEVEL23, a.IDATLEVEL24, a.IDATLEVEL25, a.IDATLEVEL26, a.IDATLEVEL27, a.IDATLEVEL28 "
                                        + "FROM PTFolderIDPaths a, PTFolderCards b WHERE a.ObjectID=b.FolderID AND b.CardID=? AND b.CardState=2"},

                                        new String[]{"F", "ANSI", UPDATE_FOLDER_CARDS, 
                                        "UPDATE PTFolderCards SET FolderID = ?, CardState = ? WHERE FolderID = ? AND CardID = ?" },

                                        new String[]{"T", "ANSI", SELECT_CARD_NUM_PARENTS, 
                                        "SELECT NumParents FROM PTCards WHERE ObjectID = ?" }, 

                                        new String[]{"F", "ANSI", UPDATE_CARD_NUM_PARENTS_INCR, 
                                        "UPDATE PTCards SET NumParents = NumParents + 1 WHERE ObjectID = ?"},

                                        new String[]{ "F", "ANSI", UPDATE_CARD_NUM_PARENTS_DECR, 
                                        "UPDATE PTCards SET NumParents = NumParents - 1 WHERE ObjectID IN ({0})"}, 

                                        new String[]{ "F", "ANSI", UPDATE_CARD_IN_FOLDER,
                                        "UPDATE PTFolderCards SET CardState = ? WHERE FolderID = ? AND CardID = ?"},

                                        new String[]{ "T", "ANSI", SECURE_SELECT_FOLDERID_WHERE_UNAPPROVED,
                                        "SELECT DISTINCT(fc.FolderID) FROM PTFolderCards fc, PTFolderSecurity fs, PTVGroupMembership gm, PTUserGroups ug WHERE fc.CardID = ? AND fc.CardState = {0} AND fc.FolderID = fs.ObjectID AND fs.AccessLevel >= {1} AND fs.GroupID = gm.GroupID AND gm.UserID = ? AND fs.GroupID = ug.ObjectID" },

                                        new String[]{ "T", "ANSI", SELECT_COUNT_CHILDREN,  
                                        "SELECT COUNT(ObjectID) AS N FROM PTFolders WHERE ObjectID IN (SELECT ParentFolderID FROM PTFolders WHERE ParentFolderID = ?) " 
                                        + "OR ObjectID IN (SELECT FolderID FROM PTFolderCards WHERE FolderID = ?)" }, 

                                        /*
                                        Get the count of 
                                        1) the number of folders containing the card, plus 
                                        2) the number of folders containing the card editable by the user (need write access level to the card)
                                        */
                                        new String[]{"T", "ANSI", SELECT_COUNT_EDIT_CARD_REFERENCES,
                                        "SELECT COUNT(DISTINCT FolderID) N  "
                                        + "FROM PTFolderCards  "
                                        + "WHERE CardID = ? "
                                        + "UNION ALL "
                                        //this is very confusing.  basically the folder needs to be writable to the 
                                        //user and the card as well since the user will ultimately need to modify data
                                        + "SELECT COUNT(DISTINCT fs.ObjectID) N "
                                        + "FROM PTFolderCards fc, PTFolderSecurity fs, PTVGroupMembership gm, PTUserGroups ug, PTCardSecurity cs, PTVGroupMembership gm2, PTUserGroups ug2 "
                                        + "WHERE fc.CardID = ? AND fc.FolderID = fs.ObjectID AND fs.AccessLevel >= 7 AND fs.GroupID = gm.GroupID AND gm.UserID = ? AND (fs.GroupID = ug.ObjectID or fs.GroupID = -1 * ?) AND fc.cardID = cs.ObjectID AND cs.AccessLevel >= 15 AND cs.GroupID = gm2.GroupID AND gm2.UserID = ? AND (cs.GroupID = ug2.ObjectID or cs.GroupID = -1 * ?)"}, 

                                        new String[]{"T", "ANSI", SELECT_COUNT_UNAPPROVED_GLOBAL,
                                        "SELECT COUNT(DISTINCT(fc.CardID)) AS N FROM PTFolderCards fc, PTCardSecurity cs, PTVGroupMembership gm1, "
                                        + "PTFolderSecurity fs, PTVGroupMembership gm2{0} WHERE fc.CardState = {1} AND fc.CardID = cs.ObjectID AND "
                                        + "cs.GroupID = gm1.GroupID AND gm1.UserID = ? AND fc.FolderID = fs.ObjectID{2} AND fs.GroupID = gm2.GroupID AND gm2.UserID = ?"}, 

                                        new String[]{"T", "ANSI", SELECT_COUNT_UNAPPROVED_BRANCH,
                                        "SELECT COUNT(DISTINCT(fc.CardID)) AS N FROM PTFolderIDPaths fip, PTFolderCards fc, "
                                        + "PTFolderSecurity fs, PTVGroupMembership gm1{0}, PTCardSecurity cs, PTVGroupMembership gm2 WHERE "
                                        + "fip.IDAtLevel{1} = ? AND fip.ObjectID = fs.ObjectID{2} AND fs.GroupID = gm1.GroupID AND gm1.UserID = ? "
                                        + "AND fip.ObjectID = fc.FolderID AND fc.CardState = {3} AND fc.CardID = cs.ObjectID AND cs.GroupID = gm2.GroupID AND "
                                        + "fs.GroupID = gm1.GroupID AND gm2.UserID = ?"}, 

                                        new String[]{"T", "ANSI", SELECT_UNAPPROVED_BRANCH,
                                        "SELECT DISTINCT {0} FROM PTFolderIDPaths fip, PTFolderCards fc, PTFolderSecurity fs, PTVGroupMembership gm1{1}, "
                                        + "PTCardSecurity cs, PTVGroupMembership gm2, PTCards c, PTMigration m WHERE fip.IDAtLevel{2} = ? AND "
                                        + "fip.ObjectID = fs.ObjectID{3} AND fs.GroupID = gm1.GroupID AND gm1.UserID = ? AND fip.ObjectID = fc.FolderID "
                                        + "AND fc.CardState = {4} AND fc.CardID = cs.ObjectID AND cs.GroupID = gm2.GroupID AND m.ClassID = 18 AND "
                                        + "m.ObjectID = c.ObjectID AND gm2.UserID = ? AND fc.CardID = c.ObjectID {5} {6}"},  

                                        new String[]{"T", "ANSI", SELECT_UNAPPROVED_CARDS_COUNT,
                                        "SELECT COUNT(DISTINCT(c.ObjectID)) AS N FROM PTCards c, PTFolderCards fc, PTCardSecurity cs, PTVGroupMembership gm1, "
                                        + "PTFolderSecurity fs, PTVGroupMembership gm2{0} WHERE c.{1} = ? AND c.ObjectID = fc.CardID AND fc.CardState = {2} AND "
                                        + "c.ObjectID = cs.ObjectID AND cs.GroupID = gm1.GroupID AND gm1.UserID = ? AND fc.FolderID = fs.ObjectID{3} AND "
                                        + "fs.GroupID = gm2.GroupID AND gm2.UserID = ?"} , 

                                        new String[]{"T", "ANSI", SELECT_UNAPPROVED_CARDS, 
                                        "SELECT {0} FROM PTCards c, PTFolderCards fc, PTCardSecurity cs, PTVGroupMembership gm1, PTMigration m, PTFolderSecurity fs, "
                                        + "PTVGroupMembership gm2{1} WHERE c.{2} = ? AND c.ObjectID = fc.CardID AND fc.CardState = {3} AND c.ObjectID = cs.ObjectID AND "
                                        + "cs.GroupID = gm1.GroupID AND gm1.UserID = ? AND fc.FolderID = fs.ObjectID{4} AND fs.GroupID = gm2.GroupID AND "
                                        + "m.ClassID = 18 AND m.ObjectID = c.ObjectID AND gm2.UserID = ? {5} {6}"},

                                        new String[]{"F", "ANSI", UPDATE_MODIFIED_DATE,
                                        "UPDATE {0} SET LastModified = ? WHERE ObjectID = ?"},

                                        new String[]{"T", "ANSI", SELECT_FOLDER_LEVEL,
                                        "SELECT FolderLevel FROM PTFolderIDPaths WHERE ObjectID = ?"},

                                        new String[]{ "T", "ANSI", SELECT_CHECK_DESCENDANT_FOLDER,
                                        "SELECT ObjectID FROM PTFolderIDPaths WHERE {0} = ? AND ObjectID = ?"},

                                        new String[]{ "T", "ANSI", SELECT_FOLDERID_FROM_PATH_PREFIX,
                                        "SELECT ObjectID From PTFolderPaths WHERE FolderLevel = ? AND NameAtLevel1 = ?"},

                                        new String[]{"F", "ANSI", INSERT_FOLDER_PATHS, 
                                        "INSERT INTO PTFolderPaths (ObjectID, FolderLevel {0}) VALUES(?, {1} {2})"},

                                        new String[]{"T", "ANSI", SELECT_FOLDER_PATHS, 
                                        "SELECT DISTINCT(fp.ObjectID), fp.FolderLevel, {0} FROM PTFolderPaths fp, PTFolderSecurity fs, PTVGroupMembership gm " 
                                        + "WHERE fp.ObjectID IN ( {1} ) AND fp.ObjectID = fs.ObjectID AND fs.GroupID = gm.GroupID AND gm.UserID = ?"},

                                        new String[]{"T", "ANSI", SELECT_FOLDERIDS_WR_PERMS, 
                                        "SELECT fs.ObjectID ObjectID, MAX(fs.AccessLevel) AccessLevel FROM "
                                        + "PTFolderSecurity fs, PTVGroupMembership gm WHERE fs.ObjectID IN ({0}) AND fs.AccessLevel >= {1} AND fs.GroupID = gm.GroupID "
                                        + "AND gm.UserID = ? GROUP BY fs.ObjectID"},

                                        new String[]{"T", "ANSI", SELECT_CARD_PARENT_FOLDER_PATHS, 
                                        "SELECT fc.CardID, fc.CardState, fp.OBJECTID, fp.FOLDERLEVEL, fp.NAMEATLEVEL1, fp.NAMEATLEVEL2, fp.NAMEATLEVEL3, fp.NAMEATLEVEL4, fp.NAMEATLEVEL5, fp.NAMEATLEVEL6, fp.NAMEATLEVEL7, fp.NAMEATLEVEL8, fp.NAMEATLEVEL9, fp.NAMEATLEVEL10, fp.NAMEATLEVEL11, fp.NAMEATLEVEL12, fp.NAMEATLEVEL13, fp.NAMEATLEVEL14, fp.NAMEATLEVEL15, fp.NAMEATLEVEL16, fp.NAMEATLEVEL17, fp.NAMEATLEVEL18, fp.NAMEATLEVEL19, fp.NAMEATLEVEL20, fp.NAMEATLEVEL21, fp.NAMEATLEVEL22, fp.NAMEATLEVEL23, fp.NAMEATLEVEL24, fp.NAMEATLEVEL25, fp.NAMEATLEVEL26, fp.NAMEATLEVEL27, fp.NAMEATLEVEL28 FROM "
                                        + "PTCardSecurity cs, PTVGroupMembership gm1 , PTFolderCards fc, PTFolderSecurity fs, PTVGroupMembership gm2{0} , PTFolderPaths fp "
                                        + "WHERE fc.CardID IN ({1})" 
                                        + "{2} " 
                                        + "AND cs.ObjectID = fc.CardID " 
                                        + " AND cs.GroupID = gm1.GroupID AND gm1.UserID = ? " 
                                        + "AND fc.FolderID = fs.ObjectID{3} AND fs.GroupID = gm2.GroupID AND gm2.UserID = ? AND fc.FolderID = fp.ObjectID ORDER BY fc.CardID, fc.FolderID"},

                                        new String[]{ "F", "ANSI", UPDATE_FOLDER_PATHS,
                                        "UPDATE PTFolderPaths SET {0} WHERE {1}"},

                                        new String[]{ "F", "ANSI", UPDATE_FOLDERID_PATHS,
                                        "UPDATE PTFolderIDPaths SET {0} WHERE {1}"},

                                        new String[]{ "F", "ANSI", UPDATE_FOLDER_STATUS_BY_BRANCH,
                                        "UPDATE PTFolderStatus SET Status = {0} WHERE ObjectID IN "
                                        +"(SELECT ObjectID FROM PTFolderIDPaths WHERE IDAtLevel{1} = ?)"},

                                        new String[]{ "F", "ANSI", UPDATE_FOLDER_STATUSES_FROM_IDPATH,
                                        "UPDATE PTFolderStatus SET Status = {0} WHERE ObjectID IN "
                                        +"(SELECT ObjectID FROM PTFolderIDPaths WHERE {1})"},

                                        new String[]{ "F", "ANSI", UPDATE_CARD_STATUSES_FROM_IDPATH,
                                        "UPDATE PTCardStatus SET Status = {0} WHERE ObjectID IN "
                                        +"(SELECT DISTINCT fc.CardID FROM PTFolderCards fc WHERE "
                                        +"fc.FolderID IN (SELECT fip.ObjectID FROM PTFolderIDPaths fip WHERE {1}))"},

                                        new String[]{ "F", "ANSI", UPDATE_CARD_STATUS_BY_BRANCH,
                                        "UPDATE PTCardStatus SET Status = {0} WHERE ObjectID IN " +
                                        "(SELECT DISTINCT fc.CardID FROM PTFolderCards fc WHERE " +
                                        "fc.FolderID IN (SELECT fip.ObjectID FROM PTFolderIDPaths fip " +
                                        "WHERE fip.IDAtLevel{1} = ?) )"},

                                        new String[]{ "F", "ANSI", UPDATE_FOLDER_STATUS, 
                                        "UPDATE PTFolderStatus SET Status = {0} WHERE ObjectID=?"},

                                        new String[]{ "F", "ANSI", UPDATE_CARD_STATUS_BY_FOLDER,
                                        "UPDATE PTCardStatus SET Status = {0} WHERE ObjectID IN ("
                                        +"SELECT fc.CardID FROM PTFolderCards fc WHERE fc.FolderID = ?)"},

                                        new String[]{ "F", "ANSI", DELETE_FOLDER_ACL_ENTRIES,   "DELETE FROM PTFOLDERSECURITY WHERE GROUPID=?" },

                                        new String[]{ "F", "ANSI", DELETE_CARD_ACL_ENTRIES, "DELETE FROM PTCARDSECURITY WHERE GROUPID=?" },

                                        new String[]{ "T", "ANSI", IS_VALID_FOLDER, "SELECT ObjectID FROM PTFolders WHERE ObjectID = ?" },

                                        new String[]{ "T", "ANSI", QUERY_ORDERBY_CARD_PROPERTIES,
                                        "SELECT OBJECTID, NAME, ISLOCALIZED FROM PTPROPERTIES WHERE CARDPROP=1 AND SEARCHABLE=1 AND (VALUETYPE IN (3,7) OR OBJECTID=1)"},

                                        new String[]{ "F", "ANSI", UPDATE_INDEXING_STATUS,
                                        "UPDATE {0} SET Status = ? WHERE ObjectID = ?"},

                                        new String[]{ "F", "ANSI", UPDATE_INDEXING_STATUS_EX,
                                        "UPDATE {0} SET Status = ?, IndexLastUpdated = ? WHERE ObjectID = ?"},

                                        new String[]{ "F", "ANSI", INSERT_INDEXING_ROW, 
                                        "INSERT INTO {0}(ObjectID, Status, IndexLastUpdated) VALUES(?,?,?)"},

                                        new String[]{ "T", "ANSI", QUERY_BROWSE_ACL,
                                        "SELECT DISTINCT(a.GroupID) FROM PTFolderSecurity a, PTFolderCards b WHERE a.ObjectID=b.FolderID AND b.CardID=? AND b.CardState=2"}, 

                                        new String[]{ "T", "ANSI", IS_CATALOG_OBJECT_ACCESSIBLE, 
                                        "SELECT os.ObjectID FROM {0} os WHERE os.ObjectID = ? AND os.GroupID in ({1}) AND os.AccessLevel >= ?"}, 

                                        new String[]{ "T", "ANSI", IS_CATALOG_OBJECT_ACCESSIBLE_FLAT_GROUPS, 
                                        "SELECT os.ObjectID FROM {0} os, PTVGROUPMEMBERSHIP b WHERE os.ObjectID = ? " 
                                        + " AND b.UserID = ? "
                                        + " AND os.GroupID = b.GroupID AND os.AccessLevel >= ?"},

                                        new String[]{ "T", "ANSI", QUERY_LOCKED_CARDS, 
                                        "SELECT ObjectID FROM PTObjectLocks WHERE ClassID = {0} AND ObjectID IN ({1})"}, 

                                        new String[]{ "F", "ANSI", DELETE_MULTIPLE_CARDS_REFS, 
                                        "DELETE FROM PTFolderCards WHERE CardID IN ({0})"}, 
                                        new String[]{ "F", "ANSI", DELETE_MULTIPLE_CARDS, 
                                        "DELETE FROM PTCards WHERE ObjectID IN ({0})"},
                                        new String[]{ "F", "ANSI", DELETE_MULTIPLE_CARDS_PROPS, 
                                        "DELETE FROM PTCardProperties WHERE ObjectID IN ({0})"},
                                        new String[]{ "F", "ANSI", DELETE_MULTIPLE_CARDS_INTERNALS, 
                                        "UPDATE PTInternalCardInfo SET RefreshDate = null, ExpirationDate = null, "
                                        + "RefreshRateUnits = null, RefreshRateNum = -1, MissingDeleteUnits = null, "
                                        + "MissingDeleteNum = null WHERE CardID IN ({0})"},
                                        new String[]{ "F", "ANSI", DELETE_MULTIPLE_CARDS_ACLS, 
                                        "DELETE FROM PTCardSecurity WHERE ObjectID IN ({0})"},
                                        new String[]{ "F", "ANSI", DELETE_MULTIPLE_CARDS_STATISTICS, 
                                        "DELETE FROM PTCardStatistics WHERE CardID IN ({0})"},
                                        new String[]{ "F", "ANSI", DELETE_OBJECTUUID_BULK, 
                                        "DELETE FROM PTMIGRATION WHERE CLASSID=? AND OBJECTID IN ({0})"},

                                        new String[]{ "T", "ANSI", SELECT_DUPLICATE_FOLDER_NAME,
                                        "SELECT ObjectID FROM PTFolders WHERE ObjectID = ? AND Name IN (SELECT Name from PTFolders WHERE ParentFolderID = ?)"},

                                        new String[]{ "F", "ANSI", SET_CARD_RANK, 
                                        "UPDATE PTFolderCards SET Rank = ? WHERE CardID = ? AND FolderID = ?" }, 

                                        new String[]{ "T", "ANSI", QUERY_PARENT_FOLDERIDS, 
                                        "SELECT DISTINCT {0} FROM PTFolderIDPaths fip, PTFolderSecurity fs, PTVGroupMembership gm WHERE " 
                                        + "fip.ObjectID=? AND fip.ObjectID=fs.ObjectID AND fs.GroupID=gm.GroupID AND gm.UserID=?"}, 

                                        new String[]{ "T", "ANSI", QUERY_FOLDERS_BY_FILTER, 
                                        "SELECT distinct f.ObjectID, f.Name, f.Description, f.IsLocalized, {0} " 
                                        + "FROM PTFolders f, PTFolderPaths fp, PTFolderFilters ff, PTFolderSecurity fs, PTVGroupMembership gm " 
                                        + "WHERE f.ObjectID=ff.FolderID AND f.ObjectID= fp.ObjectID AND ff.FilterID=? AND f.ObjectID = fs.ObjectID " 
                                        + "AND fs.GroupID = gm.GroupID AND gm.UserID = ? ORDER BY f.Name ASC"}, 

                                        new String[]{ "T", "ANSI", QUERY_CARDS, 
                                        "SELECT {0} FROM PTCards c, PTFolderCards fc, PTCardSecurity cs, PTVGroupMembership gm1, PTFolderSecurity fs, PTVGroupMembership gm2" 
                                        + "{1} WHERE c.{2} = ? AND c.ObjectID = fc.CardID {3} AND c.ObjectID = cs.ObjectID AND cs.GroupID = gm1.GroupID " 
                                        + "AND gm1.UserID = ? AND fc.FolderID = fs.ObjectID {4} AND fs.GroupID = gm2.GroupID AND gm2.UserID = ? {5} {6}"}, 

                                        new String[]{ "T", "ANSI", GET_CARD_SUBMIT_DATASOURCES,
                                        "SELECT DISTINCT DS.OBJECTID FROM PTDATASOURCES DS, PTOBJECTSECURITY OS WHERE "
                                        + "(EXISTS (SELECT * FROM PTWEBSERVICES WS WHERE DS.WEBSERVICEID = WS.OBJECTID AND WS.CARDSUBMITTYPE "
                                        + "IN ({0}) ) {1}) AND OS.CLASSID = 35 AND OS.OBJECTID = DS.OBJECTID AND OS.GROUPID IN ({2}) AND ACCESSLEVEL >= ?"}, 
                                        
                                        new String[]{ "T", "ANSI", GET_CARD_RANK,  
                                        "SELECT Rank FROM PTFolderCards WHERE CardID = ? AND FolderID = ?" }, 

                                        new String[]{ "F", "ANSI", CLEAR_RANK_FROM_ALL_CARDS_IN_FOLDER,  
                                        "UPDATE PTFolderCards SET Rank = NULL WHERE FolderID = ?" }, 


                                        new String[]{ "F", "ANSI", DISCARD_CARD_WHERE_UNAPPROVED_DELETE, 
                                        "DELETE FROM PTFolderCards WHERE FolderID in ({0}) AND CardID = ?" }, 

                                        new String[]{ "F", "ANSI", DISCARD_CARD_WHERE_UNAPPROVED_UPDATE, 
                                        "UPDATE PTCards SET NumParents = NumParents - ? WHERE ObjectID = ?" }, 

                                        new String[]{ "F", "ANSI", UPDATE_MULTIPLE_CARD_INDEXING_STATUSES,
                                        "UPDATE PTCardStatus SET Status=? WHERE ObjectID IN ({0})"},

                                        new String[]{ "F", "ANSI", DELETE_SEARCHABLE_STATUS_ROW, 
                                        "DELETE FROM PTFolderStatus WHERE OBJECTID = ?"},

                                        new String[]{ "T", "ANSI", CARD_STATUS_PTCARDS,
                                        "SELECT COUNT(OBJECTID) AS TALLY FROM PTCARDS"},

                                        new String[]{ "T", "ANSI", CARD_STATUS_ZERO,
                                        "SELECT COUNT(OBJECTID) AS TALLY FROM PTCARDSTATUS WHERE STATUS = 0"},

                                        new String[]{ "T", "ANSI", CARD_STATUS_ONE,
                                        "SELECT COUNT(OBJECTID) AS TALLY FROM PTCARDSTATUS WHERE STATUS = 1"},

                                        new String[]{ "T", "ANSI", CARD_STATUS_THREE,
                                        "SELECT COUNT(OBJECTID) AS TALLY FROM PTCARDSTATUS WHERE STATUS = 3"},

                                        new String[]{ "T", "ANSI", CARD_STATUS_FOUR,
                                        "SELECT COUNT(OBJECTID) AS TALLY FROM PTCARDSTATUS WHERE STATUS = 4"},

                                        new String[]{ "T", "ANSI", CARD_STATUS_FOLDERCARDS,
                                        "SELECT COUNT(CARDID) AS TALLY FROM PTFOLDERCARDS"},

                                        new String[]{ "T", "ANSI", CARD_STATUS_FOLDERCARDS_TWO,
                                        "SELECT COUNT(CARDID) AS TALLY FROM PTFOLDERCARDS WHERE CARDSTATE = 2"},

                                        new String[]{ "F", "ANSI", STORE_FOLDER_UPDATE_FOLDER_PATHS, 
                                        "UPDATE PTFolderPaths SET NameAtLevel{0} = ? WHERE ObjectID IN (SELECT ObjectID from PTFolderIDPaths where IDAtLevel{1} = ?)"},

                                        new String[]{"F", "ANSI", UPDATE_FOLDER_CLASSIFICATION_SETTINGS, 
                                        "UPDATE PTFolders SET ClassfnSettings = ?, DefaultSubfolderID = 0 WHERE ObjectID = ?"},  

                                        new String[]{ "T", "MSSQL", GET_ADMIN_FOLDER_NAME_LIKE,
                                        "SELECT Name FROM PTAdminFolders WHERE FolderID <> ? and NAME LIKE ?  {ESCAPE N'~'} AND ParentFolderID = ?"},

                                        new String[]{ "T", "ORCL", GET_ADMIN_FOLDER_NAME_LIKE,
                                        "SELECT Name FROM PTAdminFolders WHERE FolderID <> ? and LOWER(NAME) LIKE ?  {ESCAPE N'~'} AND ParentFolderID = ?"},

                                        new String[]{ "T", "DB2", GET_ADMIN_FOLDER_NAME_LIKE,
                                        "SELECT Name FROM PTAdminFolders WHERE FolderID <> ? and LOWER(NAME) LIKE ? ESCAPE '~' AND ParentFolderID = ?"},

                                        new String[]{ "T", "MSSQL", GET_CARD_NAME_LIKE,
                                        "SELECT Name FROM PTCards WHERE ObjectID <> ? AND NAME LIKE ?  {ESCAPE N'~'}"},

                                        new String[]{ "T", "ORCL", GET_CARD_NAME_LIKE,
                                        "SELECT Name FROM PTCards WHERE ObjectID <> ? AND LOWER(NAME) LIKE ?  {ESCAPE N'~'}"},

                                        new String[]{ "T", "DB2", GET_CARD_NAME_LIKE,
                                        "SELECT Name FROM PTCards WHERE ObjectID <> ? AND LOWER(NAME) LIKE ? ESCAPE '~'"},

                                        new String[]{ "T", "MSSQL", GET_FOLDER_NAME_LIKE,
                                        "SELECT Name FROM PTFolders WHERE ObjectID <> ? AND NAME LIKE ?  {ESCAPE N'~'} AND ParentFolderID = ?"},

                                        new String[]{ "T", "ORCL", GET_FOLDER_NAME_LIKE,
                                        "SELECT Name FROM PTFolders WHERE ObjectID <> ? AND LOWER(NAME) LIKE ?  {ESCAPE N'~'} AND ParentFolderID = ?"},

                                        new String[]{ "T", "DB2", GET_FOLDER_NAME_LIKE,
                                        "SELECT Name FROM PTFolders WHERE ObjectID <> ? AND LOWER(NAME) LIKE ? ESCAPE '~' AND ParentFolderID = ?"},

                                        new String[]{ "T", "ANSI", QUERY_LEAST_POPULAR_COMMUNITY_CONTENT, 
                                        "SELECT COUNT(PG.GADGETID) AS POP, PG.GADGETID, G.NAME, G.ISLOCALIZED " +
                                        "FROM PTPAGEGADGETS PG, PTGADGETS G, PTPAGES P, PTADMINFOLDERS F " +
                                        "WHERE G.OBJECTID=PG.GADGETID AND PG.PAGEID=P.OBJECTID AND P.FOLDERID=F.FOLDERID AND F.FOLDERTYPE=1 " +
                                        "GROUP BY PG.GADGETID, G.NAME, G.ISLOCALIZED ORDER BY POP ASC, PG.GADGETID ASC"}, 


                                        new String[]{ "T", "ANSI", QUERY_CARD_POPULARITY_STATISTICS,
                                        "SELECT {0}, cst.Popularity, cst.HitCount AccessCount, cst.LastHit LastAccess " 
                                        + "FROM PTCards c, PTCardSecurity cs, PTVGroupMembership gm, PTCardStatistics cst "
                                        + "WHERE c.ObjectID = ? AND c.ObjectID = cs.ObjectID AND cs.GroupID = gm.GroupID " 
                                        + "AND gm.UserID = ? AND c.ObjectID = cst.CardID" }, 

                                        new String[]{ "T", "ANSI", QUERY_POPULAR_CARDS_BY_FOLDER,
                                        "SELECT {0}, cst.Popularity FROM PTFolderCards fc, PTFolderSecurity fs, PTVGroupMembership gm1, PTCards c, " 
                                        + "PTCardSecurity cs, PTVGroupMembership gm2, PTCardStatistics cst WHERE " 
                                        + "fc.FolderID = ? "
                                        + " AND fc.FolderID = fs.ObjectID AND fs.GroupID = gm1.GroupID AND gm1.UserID = ?" 
                                        + " AND fc.CardID = cs.ObjectID AND cs.GroupID = gm2.GroupID AND gm2.UserID = ?" 
                                        + " AND fc.CardID = c.ObjectID AND fc.CardID = cst.CardID{1}" +
                                        " ORDER By cst.Popularity desc"},

                                        new String[]{ "T", "ANSI", QUERY_POPULAR_CARDS_BY_BRANCH,
                                        "SELECT {0}, cst.Popularity FROM PTFolderIDPaths fip, PTFolderCards fc, PTFolderSecurity fs, PTVGroupMembership gm1, PTCards c, " 
                                        + "PTCardSecurity cs, PTVGroupMembership gm2, PTCardStatistics cst WHERE " + 
                                        "fip.IDAtLevel{1} = ? AND fip.ObjectID = fc.FolderID AND fc.FolderID = fs.ObjectID AND fs.GroupID = gm1.GroupID " + 
                                        "AND gm1.UserID = ? AND fc.CardID = cs.ObjectID AND cs.GroupID = gm2.GroupID AND gm2.UserID = ? AND fc.CardID = c.ObjectID " + 
                                        "AND fc.CardID = cst.CardID{2} " + 
                                        "ORDER By cst.Popularity desc"},

                                        new String[]{ "T", "ANSI", QUERY_UNPOPULAR_CARDS_BY_FOLDER,
                                        "SELECT {0}, cst.Popularity FROM PTFolderCards fc, PTFolderSecurity fs, PTVGroupMembership gm1, PTCards c, " 
                                        + "PTCardSecurity cs, PTVGroupMembership gm2, PTCardStatistics cst WHERE fc.FolderID = ? " 
                                        + "AND fc.FolderID = fs.ObjectID AND fs.GroupID = gm1.GroupID AND gm1.UserID = ? AND fc.CardID = cs.ObjectID AND cs.GroupID = gm2.GroupID " 
                                        + "AND gm2.UserID = ? AND fc.CardID = c.ObjectID AND fc.CardID = cst.CardID AND (cst.LastHit < ? OR cst.Popularity < ?){1} ORDER By cst.Popularity asc"},

                                        new String[]{ "T", "ANSI", QUERY_UNPOPULAR_CARDS_BY_BRANCH,
                                        "SELECT {0}, cst.Popularity FROM PTFolderIDPaths fip, PTFolderCards fc, PTFolderSecurity fs, PTVGroupMembership gm1, PTCards c, " 
                                        + "PTCardSecurity cs, PTVGroupMembership gm2, PTCardStatistics cst WHERE fip.IDAtLevel{1} = ? AND fip.ObjectID = fc.FolderID " 
                                        + "AND fc.FolderID = fs.ObjectID AND fs.GroupID = gm1.GroupID AND gm1.UserID = ? AND fc.CardID = cs.ObjectID AND cs.GroupID = gm2.GroupID " 
                                        + "AND gm2.UserID = ? AND fc.CardID = c.ObjectID AND fc.CardID = cst.CardID AND (cst.LastHit < ? OR cst.Popularity < ?){2} ORDER By cst.Popularity asc"},

                                        new String[]{ "T", "ANSI", QUERY_MOST_POPULAR_CONTENT, 
                                        "SELECT COUNT(PG.GADGETID) AS POP, PG.GADGETID, G.NAME, G.ISLOCALIZED " +
                                        "FROM PTPAGEGADGETS PG, PTGADGETS G, PTPAGES P WHERE " +
                                        "G.OBJECTID=PG.GADGETID AND PG.PAGEID=P.OBJECTID AND P.FOLDERID<0 " +
                                        "GROUP BY PG.GADGETID, G.NAME, G.ISLOCALIZED  ORDER BY POP DESC, PG.GADGETID DESC"}, 

                                        new String[]{ "T", "ANSI", QUERY_LEAST_POPULAR_CONTENT, 
                                        "SELECT COUNT(PG.GADGETID) AS POP, PG.GADGETID, G.NAME, G.ISLOCALIZED " +
                                        "FROM PTPAGEGADGETS PG, PTGADGETS G, PTPAGES P WHERE " +
                                        "G.OBJECTID=PG.GADGETID AND PG.PAGEID=P.OBJECTID AND P.FOLDERID<0 " +
                                        "GROUP BY PG.GADGETID, G.NAME, G.ISLOCALIZED ORDER BY POP ASC, PG.GADGETID ASC"}, 

                                        new String[]{ "T", "ANSI", QUERY_MOST_POPULAR_COMMUNITY_CONTENT, 
                                        "SELECT COUNT(PG.GADGETID) AS POP, PG.GADGETID, G.NAME, G.ISLOCALIZED " +
                                        "FROM PTPAGEGADGETS PG, PTGADGETS G, PTPAGES P, PTADMINFOLDERS F " +
                                        "WHERE G.OBJECTID=PG.GADGETID AND PG.PAGEID=P.OBJECTID AND P.FOLDERID=F.FOLDERID AND F.FOLDERTYPE=1 " +
                                        "GROUP BY PG.GADGETID, G.NAME, G.ISLOCALIZED ORDER BY POP DESC, PG.GADGETID DESC"},

                                        new String[]{ "F", "ANSI", START_TRACKING, 
                                        "INSERT INTO PTCardStatistics(CardID, Popularity, HitCount, LastHit) VALUES(?, 0, 0, ?)"}, 

                                        new String[]{ "F", "ANSI", STOP_TRACKING, 
                                        "DELETE FROM PTCardStatistics WHERE CardID = ?"},

                                        new String[]{ "F", "ANSI", UPDATE_CARD_STATS, 
                                        "UPDATE PTCardStatistics SET HitCount = HitCount + ?, Popularity = Popularity + ?, "
                                        + "LastHit = ? WHERE CardID = ?"},

                                        new String[]{ "F", "ANSI", AGE_CARD, 
                                        "UPDATE PTCardStatistics SET Popularity = Popularity * ?"},

                                        new String[]{ "T", "ANSI", QUERY_CARDS_COUNT_INCLUDE_UNAPPROVED,
                                        "SELECT COUNT( DISTINCT( fc.CardID ) ) N FROM PTFolderCards fc, PTCardSecurity cs, PTVGroupMembership gm " + 
                                        "WHERE fc.FolderID = ? AND fc.CardID = cs.ObjectID AND cs.GroupID = gm.GroupID AND gm.UserID = ?"},

                                        new String[]{ "T", "ANSI", QUERY_CARDS_COUNT_ONLY_APPROVED,
                                        "SELECT COUNT( DISTINCT( fc.CardID ) ) N FROM PTFolderCards fc, PTCardSecurity cs, PTVGroupMembership gm " + 
                                        "WHERE fc.FolderID = ? AND fc.CardID = cs.ObjectID AND fc.CardState = 2 AND cs.GroupID = gm.GroupID AND gm.UserID = ?"},

                                        new String[]{ "T", "ANSI", SELECT_CLASSIFICATION_FILTERS, 
                                        "SELECT FilterID FROM PTFolderFilters WHERE FolderID = ?"}, 

                                        new String[]{ "F", "ANSI", ADD_CLASSIFICATION_FILTER,
                                        "INSERT INTO PTFolderFilters(FolderID, FilterID) VALUES(?,?)"},

                                        new String[]{ "F", "ANSI", DELETE_CLASSIFICATION_FILTER, 
                                        "DELETE FROM PTFolderFilters WHERE FolderID = ? AND FilterID = ?"},

                                        new String[]{ "T", "ANSI", QUERY_SUBFOLDERS_COUNT, 
                                        "SELECT COUNT( DISTINCT( f.ObjectID ) ) AS N FROM PTFolders f, PTFolderSecurity fs, PTVGroupMembership gm " + 
                                        "WHERE f.ParentFolderID = ? AND f.ObjectID = fs.ObjectID AND fs.GroupID = gm.GroupID AND gm.UserID = ?"},

                                        new String[]{ "T", "ANSI", QUERY_SUBFOLDERS, 
                                        "SELECT DISTINCT f.ObjectID, f.Name, f.IsLocalized {0} FROM {1}, " 
                                        + "PTFolderPaths fp, PTFolderSecurity fs, PTVGroupMembership gm, PTMigration m " 
                                        + "WHERE f.ParentFolderID = ? AND f.ObjectID = fp.ObjectID AND fp.ObjectID = fs.ObjectID AND fs.GroupID = gm.GroupID AND " 
                                        + "m.ClassID = 17 AND m.ObjectID = f.ObjectID AND gm.UserID = ? {2} {3} "}, 

                                        new String[]{ "T", "ANSI", QUERY_CATALOG_SUBFOLDERS_INCL_DEPTH, 
                                        "SELECT DISTINCT f.ObjectID, f.Name, f.IsLocalized, fp.NameAtLevel{0}, fip.FolderLevel {1} FROM " 
                                        +"{2}, PTFolderIDPaths fip, PTFolderPaths fp, PTFolderSecurity fs, " 
                                        +"PTVGroupMembership gm, PTMigration m WHERE fip.IDAtLevel{3} = ? AND ({4}) AND fip.ObjectID = fs.ObjectID AND fs.GroupID = gm.GroupID AND " 
                                        +"gm.UserID = ? AND fip.ObjectID = f.ObjectID AND fip.ObjectID = fp.ObjectID AND m.ClassID = 17 AND m.ObjectID = f.ObjectID " 
                                        +"{5} ORDER BY fp.NameAtLevel{6} ASC, fip.FolderLevel ASC, f.Name ASC"},

                                        new String[]{ "T", "ANSI", QUERY_CARDS_IN_FOLDER, 
                                        "SELECT {0} FROM PTCards c, PTFolderCards fc, PTCardSecurity cs, PTVGroupMembership gm, PTMigration m WHERE fc.FolderID = ? " 
                                        + "AND fc.CardID = c.ObjectID{1} AND fc.CardID = cs.ObjectID AND cs.GroupID = gm.GroupID AND m.ClassID = 18 " 
                                        + "AND m.ObjectID = c.ObjectID AND gm.UserID = ? {2} {3}"}, 

                                        new String[]{ "T", "ANSI", QUERY_PATH, 
                                        "SELECT FIP.FOLDERLEVEL, FIP.IDATLEVEL1, FIP.IDATLEVEL2, FIP.IDATLEVEL3, FIP.IDATLEVEL4, FIP.IDATLEVEL5, " 
                                        + "FIP.IDATLEVEL6, FIP.IDATLEVEL7, FIP.IDATLEVEL8, FIP.IDATLEVEL9, FIP.IDATLEVEL10, FIP.IDATLEVEL11, FIP.IDATLEVEL12, " 
                                        + "FIP.IDATLEVEL13, FIP.IDATLEVEL14, FIP.IDATLEVEL15, FIP.IDATLEVEL16, FIP.IDATLEVEL17, FIP.IDATLEVEL18, FIP.IDATLEVEL19, " 
                                        + "FIP.IDATLEVEL20, FIP.IDATLEVEL21, FIP.IDATLEVEL22, FIP.IDATLEVEL23, FIP.IDATLEVEL24, FIP.IDATLEVEL25, FIP.IDATLEVEL26, " 
                                        + "FIP.IDATLEVEL27, FIP.IDATLEVEL28, FP.NAMEATLEVEL1, FP.NAMEATLEVEL2, FP.NAMEATLEVEL3, FP.NAMEATLEVEL4, FP.NAMEATLEVEL5, FP.NAMEATLEVEL6, " 
                                        + "FP.NAMEATLEVEL7, FP.NAMEATLEVEL8, FP.NAMEATLEVEL9, FP.NAMEATLEVEL10, FP.NAMEATLEVEL11, FP.NAMEATLEVEL12, FP.NAMEATLEVEL13, " 
                                        + "FP.NAMEATLEVEL14, FP.NAMEATLEVEL15, FP.NAMEATLEVEL16, FP.NAMEATLEVEL17, FP.NAMEATLEVEL18, FP.NAMEATLEVEL19, FP.NAMEATLEVEL20, " 
                                        + "FP.NAMEATLEVEL21, FP.NAMEATLEVEL22, FP.NAMEATLEVEL23, FP.NAMEATLEVEL24, FP.NAMEATLEVEL25, FP.NAMEATLEVEL26, FP.NAMEATLEVEL27, " 
                                        + "FP.NAMEATLEVEL28 FROM PTFOLDERIDPATHS FIP, PTFOLDERPATHS FP WHERE FIP.OBJECTID = FP.OBJECTID " 
                                        + "AND FIP.OBJECTID = ?"}, 

                                        new String[]{ "T", "ANSI", VERIFY_FILTER, "SELECT ObjectID FROM PTFilters WHERE ObjectID = ?"}, 

                                        new String[]{ "F", "ANSI", UPDATE_EXIST_RR, "UPDATE PTFolders SET ExistRR = 1 WHERE ObjectID = ?"},

                                        new String[]{ "T", "ANSI", SELECT_RELATED_USERS,
                                        "SELECT DISTINCT OT.OBJECTID, OT.NAME, OT.DESCRIPTION, OT.ISLOCALIZED FROM PTUSERS OT, PTADMINFOLDERSECURITY OST, " 
                                        + "PTPROPERTYDATA_REF PTPD WHERE OT.FOLDERID = OST.FOLDERID AND OST.ACCESSLEVEL >= 1 AND OST.GROUPID IN "
                                        + "( {0} ) AND OT.OBJECTID = PTPD.VALUE AND PTPD.CLASSID=17 AND PTPD.PROPERTYID=? AND PTPD.OBJECTID=? ORDER BY OT.NAME"}, 
                                        
                                        new String[]{ "T", "ANSI", SELECT_RELATED_RESOURCES,
                                        "SELECT DISTINCT OT.OBJECTID, OT.NAME, OT.DESCRIPTION, OT.ISLOCALIZED FROM {0} OT, {1} OST, " 
                                        + "PTPROPERTYDATA_REF PTPD WHERE OT.OBJECTID = OST.OBJECTID AND OT.OBJECTID = PTPD.VALUE AND OST.ACCESSLEVEL >= 1 AND OST.GROUPID IN "
                                        + "( {2} ) AND PTPD.CLASSID=17 AND PTPD.PROPERTYID=? AND PTPD.OBJECTID=? ORDER BY OT.NAME"}, 

                                        new String[]{ "F", "ANSI", UPDATE_FOLDER_JOB_STATUS, "UPDATE PTFOLDERSTATUS SET STATUS = ? WHERE OBJECTID = ?"},

                                        new String[]{ "T", "ANSI", SELECT_RR_COUNT, 
                                        "SELECT COUNT(*) AS TALLY FROM PTPROPERTYDATA_REF WHERE CLASSID=17 AND PROPERTYID IN {0} AND OBJECTID = ?"},

                                        new String[]{ "T", "ANSI", QUERY_ALL_CHILD_FOLDERS, 
                                        "SELECT DISTINCT F.OBJECTID, F.PARENTFOLDERID, F.CLASSFNSETTINGS, F.DEFAULTSUBFOLDERID, FF.FILTERID FROM {OJ PTFOLDERS F LEFT "
                                        + "OUTER JOIN PTFOLDERFILTERS FF ON F.OBJECTID = FF.FOLDERID}, PTFOLDERSECURITY FS, PTFOLDERIDPATHS FI, "
                                        + "PTVGROUPMEMBERSHIP GM " 
                                        + "WHERE F.OBJECTID = FI.OBJECTID" 
                                        + "\tAND FI.OBJECTID = FS.OBJECTID AND FI.IDATLEVEL{0} = ? AND FS.GROUPID = GM.GROUPID AND GM.USERID = ? ORDER BY F.PARENTFOLDERID ASC"},

                                        new String[]{ "T", "ANSI", BULK_FILTER_SELECT, 
                                        "SELECT OBJECTID, PROPERTIES1,PROPERTIES2 FROM PTOBJECTPROPERTIES WHERE OBJECTID IN ({0}) AND CLASSID= ? ORDER BY OBJECTID, PAGENUMBER ASC"},


                                        // for MultipleCardManagementI
                                        new String[]{ "T", "ANSI", QUERY_CARD_ROWS,
                                        "SELECT c.OBJECTID, c.NAME, c.DESCRIPTION, c.ISLOCALIZED, c.LANG, m.UUID, c.CONTENTLANGUAGE, c.OWNERID, c.CREATED, " +
                                        "c.LASTMODIFIED, c.LASTMODIFIEDBY, c.IMAGEUUID, c.DATASOURCEID, c.CRAWLERID, c.DOCUMENTTYPEID, c.URL1, c.URL2, c.URL3, c.URL4, " +
										"c.NUMPARENTS FROM PTCards c, PTMigration m WHERE c.ObjectID IN ({0}) AND m.OBJECTID=c.OBJECTID AND m.CLASSID=18 ORDER BY c.ObjectID ASC"},

                                        new String[]{ "T", "ANSI", QUERY_CARD_XML,
                                        "SELECT ObjectID, PageNumber, Properties1, Properties2, Properties3, Properties4 FROM PTCardProperties WHERE ObjectID IN ({0}) ORDER BY ObjectID ASC, PageNumber ASC"},  

                                        new String[]{ "T", "ANSI", QUERY_CARD_ACLS, 
                                        "SELECT ObjectID, GroupID, AccessLevel FROM PTCardSecurity WHERE ObjectID IN ({0}) ORDER BY ObjectID ASC"},

                                        new String[]{ "T", "ANSI", QUERY_FOLDER_ROW,
                                        "SELECT {0}, AccessLevel FROM PTFolders f, PTFolderPaths fp, PTVFolderSecurity vfs, PTMigration m WHERE f.ObjectID IN ({1}) "
                                        + "AND f.ObjectID = fp.ObjectID "
                                        + " AND f.ObjectID = vfs.ObjectID and vfs.UserID = ? "
                                        + " AND m.ObjectID = f.ObjectID AND m.ClassID = 17 ORDER BY f.ObjectID ASC"},							

                                        // for Search Returning the Documents
                                        new String[]{ "F", "ANSI", UPDATE_CARD_DESCRIPTION,
                                        "UPDATE PTCards SET Description = {0} WHERE ObjectID=?"},

                                        // for URL Crawler	
                                        new String[]{"F","ANSI", ADD_REJECTED_DOCUMENT,
                                        "INSERT INTO PTCrawlerRejects(CrawlerID, LocationCRC_A, LocationCRC_B) VALUES(?, ?, ?)"},

                                        new String[]{"T","ANSI", QUERY_SUGGESTED_IDENTIFIERS,
                                        "SELECT Identifier FROM PTDTMIdentifiers WHERE SectionID = ?"},

                                        new String[]{"T","ANSI", QUERY_SECTIONS,
                                        "SELECT SectionID, SectionName, SectionDesc, AccessorFormatID, FixedDocIdentList FROM PTDTMSections"},

                                        new String[]{ "T", "ANSI", SELECT_DATASOURCES,
                                        "SELECT OBJECTID, DSPROVIDERCLSID FROM PTDATASOURCES"},

                                        new String[]{ "F", "ANSI", UPDATE_DATASOURCES, "UPDATE PTDATASOURCES SET LASTMODIFIED = {0}, IMAGEUUID = '{E9C41937-42FB-41DC-B6C6-59A118F8E9CA}', DSPROVIDERCLSID = '{E9C41937-42FB-41DC-B6C6-59A118F8E9CA}', WEBSERVICEID = {1} WHERE OBJECTID = {2}"},

                                        new String[]{ "T", "ANSI", SELECT_CARDS,
                                        "SELECT OBJECTID, URL1, URL2, URL3, URL4 FROM PTCARDS WHERE DATASOURCEID = {0}"},

                                        new String[]{ "F", "ANSI", UPDATE_CARDS, 
                                        "UPDATE PTCARDS SET LASTMODIFIED = {0}{1} WHERE OBJECTID = {2}"},  

                                        new String[]{ "T", "ANSI", SELECT_CRAWLERS, "SELECT OBJECTID FROM PTCRAWLERS WHERE DATASOURCEID = {0}" }, 


                                        new String[]{ "T", "ANSI", WEB_SERVICE_IS_USED, 
                                        "SELECT OBJECTID FROM PTDatasources WHERE WEBSERVICEID=?" }, 

                                        new String[]{ "T", "ANSI", QUERY_DATASOURCES_TO_BE_DELETED,
                                        "SELECT ObjectID FROM PTCrawlers WHERE DataSourceID = ?"},

                                        new String[]{"F", "ANSI", SET_REFRESH_DATE_NULL,
                                        "UPDATE PTInternalCardInfo Set RefreshDate = NULL WHERE DataSourceID = ?"},

                                        new String[]{"F", "ANSI", UPDATE_PTCARDS,
                                        "UPDATE PTCards Set DataSourceID = ? WHERE DataSourceID = ?"},

                                        new String[]{"F", "ANSI", CLEAR_REJECTS_MEMORY,
                                        "DELETE FROM PTCrawlerRejects WHERE CrawlerID = ?"},

                                        new String[]{"T", "ANSI", COUNT_REJECTS_MEMORY,
                                        "SELECT COUNT(CrawlerID) FROM PTCrawlerRejects WHERE CrawlerID = ?"},

                                        new String[]{"F", "ANSI", CLEAR_DELETED_CARDS_MEMORY,
                                        "DELETE FROM PTInternalCardInfo WHERE RefreshRateNum = -1 AND CrawlerID = ?"},

                                        new String[]{"F", "ANSI", CLEAR_DELETED_CARDS_MEMORY_DATASOURCE,
                                        "DELETE FROM PTInternalCardInfo WHERE RefreshRateNum = -1 AND DataSourceID = ?"},

                                        new String[]{"T", "ANSI", COUNT_DELETED_CARDS_MEMORY,
                                        "SELECT COUNT(CardID) FROM PTInternalCardInfo WHERE RefreshRateNum = -1 AND CrawlerID = ?"},

                                        new String[]{"T", "ANSI", COUNT_DELETED_CARDS_MEMORY_DATASOURCE,
                                        "SELECT COUNT(CardID) FROM PTInternalCardInfo WHERE RefreshRateNum = -1 AND DataSourceID = ?"},

                                        new String[]{ "T", "ANSI", UPGRADE_SELECT_CRAWLERS, "SELECT OBJECTID FROM PTCRAWLERS" }, 

                                        new String[]{"F", "ANSI", NULL_OUT_CRAWLERID,
                                        "UPDATE PTInternalCardInfo Set CrawlerID = NULL WHERE CrawlerID = ?"},

                                        new String[]{"F", "ANSI", ONDELETE_DELETE_FOLDER_FILTERS,
                                        "DELETE FROM PTFolderFilters WHERE FilterID = ?"},

                                        new String[]{ "T", "ANSI", QUERY_CARD_OVERRIDE_IMAGEUIID,
                                        "SELECT CardImageUUID FROM PTDocTypeInfo WHERE DocumentTypeID = ?"},

                                        new String[]{"F", "ANSI", DOCTYPE_ONDELETE_CLEAR_DOCTYPEID_INTERNAL,
                                        "UPDATE PTInternalCardInfo Set RefreshDate = NULL WHERE PTInternalCardInfo.CardID IN(SELECT ObjectID FROM PTCards WHERE DocumentTypeID = ?)"},

                                        new String[]{"F", "ANSI", DOCTYPE_ONDELETE_CLEAR_DOCTYPEID,
                                        "UPDATE PTCards Set DocumentTypeID = ? WHERE DocumentTypeID = ?"},

                                        new String[]{"T", "ANSI", IS_VALID_DOCTYPE,
                                        "SELECT ObjectID FROM PTDocumentTypes WHERE ObjectID = ?"},

                                        new String[]{"T", "ANSI", SELECT_DTM_SECTIONS,
                                        "SELECT SectionID, SectionName, SectionDesc, AccessorFormatID, FixedDocIdentList FROM PTDTMSections"}
                                    };

                                    /// <summary>
                                    /// The single private instance has no role except holding
                                    /// helper for the static GetQuery methods.
                                    /// </summary>
                                    private static DirPkgSQL instance = new DirPkgSQL();

                                    /// <summary>
                                    /// Stays null until the first GetQuery call, so the helper,
                                    /// which needs the database service from InternalSession, is
                                    /// built on first use and not when the class loads.
                                    /// </summary>
                                    private com.dalrilia.openkernel.util.OpenQueryHelper helper = null;

                                    /// <summary>
                                    /// Returns the stored text for id without filling any {n} slot.
                                    /// It suits entries that use only "?", such as
                                    /// IS_EXISTING_CARD, while a template like DELETE_OBJECT_ROW
                                    /// comes back with its literal {0}.
                                    /// </summary>
                                    public static String GetQuery(String id)
                                    {
                                        // Both overloads lock typeof(DirPkgSQL), so the null test
                                        // and the creation below run on one thread at a time and
                                        // the helper is built once. The lock is also held for
                                        // every lookup, so concurrent callers wait here.
                                        lock(typeof(DirPkgSQL))
                                        {
                                            // Creation and Init happen together under the lock, so
                                            // no caller can reach a helper that exists but has not
                                            // been initialised.
                                            if(instance.helper == null) {
                                                // The helper is given the database service, the
                                                // whole dbQueries table and this package's
                                                // namespace. The other overload repeats the same
                                                // three arguments, so a change here must be made
                                                // there too.
                                                instance.helper = new com.dalrilia.openkernel.util.OpenQueryHelper(com.dalrilia.server.impl.core.InternalSession.GetDatabaseService(),dbQueries, "com.dalrilia.server.impl.directory");
                                                // Init runs once, right after construction. Later
                                                // calls skip this block because helper is no longer
                                                // null.
                                                instance.helper.Init();
                                            }
                                            return instance.helper.GetQuery(id);
                                        }
                                    }
                                    /// <summary>
                                    /// Same lookup as the overload above, then the text goes with
                                    /// formattingArgs to Global.ReplaceTokens. Callers order
                                    /// formattingArgs by slot, so for INSERT_CARD_ROW the first
                                    /// element is meant for {0} and the second for {1}.
                                    /// </summary>
                                    public static String GetQuery(String id, object[] formattingArgs)
                                    {
                                        lock(typeof(DirPkgSQL))
                                        {
                                            if(instance.helper == null) {
                                                instance.helper = new com.dalrilia.openkernel.util.OpenQueryHelper(com.dalrilia.server.impl.core.InternalSession.GetDatabaseService(),dbQueries, "com.dalrilia.server.impl.directory");
                                                instance.helper.Init();
                                            }
                                            // The template is fetched unchanged first, so filling
                                            // slots for one call leaves the stored text intact for
                                            // the next.
                                            string sql = instance.helper.GetQuery(id);
                                            return com.dalrilia.server.impl.core.Global.ReplaceTokens(sql, formattingArgs);
                                        }
                                    }
                                    /// <summary>
                                    /// Returns the dbQueries array itself, not a copy, so writing
                                    /// into it alters the table the helper was built from.
                                    /// </summary>
                                    public virtual String[][] RegisterQueries() 
                                    {
                                        return dbQueries;
                                    }
    }
}
