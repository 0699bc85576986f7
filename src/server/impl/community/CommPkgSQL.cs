/*
 * Keeps the community package's SQL in one static table, keyed by string ids, and returns
 * statements by id. The table covers communities, pages, page templates, gadget bundles,
 * preferences, site maps, invitations and bulk subscriptions. Callers pass one of the public
 * constants to GetQuery. The first call takes a lock on the type, builds an OpenQueryHelper from
 * the database service and the table, and calls Init; later calls reuse that helper. The overload
 * with formattingArgs also sends the fetched statement through Global.ReplaceTokens, which serves
 * the rows that carry {0} or {1} placeholders. RegisterQueries exposes the same table through
 * IPkgSQL.
 */
using System;

using com.dalrilia.openkernel.util;

namespace com.dalrilia.server.impl.community
{
    using Global    = com.dalrilia.server.impl.core.Global;
    
    /// <summary>
    /// Each constant's string value is the id in the third column of a dbQueries row. Every row
    /// except the literal "test" row refers to its constant rather than repeating the text, so
    /// renaming a field is harmless. Changing a value moves both ends together. Most values equal
    /// their field names; PAGESQL_UPDATE_PORTLET_TOPICPOS is the one that differs.
    /// </summary>
    public class CommPkgSQL : IPkgSQL
    {
        /// <summary>
        /// Takes the community template id, then the user id. Joins the template's page templates
        /// to the object security rows of any group the user belongs to. DISTINCT folds the
        /// duplicate rows that appear when the user reaches a template through several groups. Rows
        /// come back in TopicPos order, so the caller gets the template's page order.
        /// </summary>
        public const string GET_PAGE_TEMPLATES_ON_COMMUNITY_TEMPLATE    = "GET_PAGE_TEMPLATES_ON_COMMUNITY_TEMPLATE";
        /// <summary>
        /// Same pairing as the query above, but with no security join and no ORDER BY. Every page
        /// template on the community template is returned, whoever asks, in no guaranteed order.
        /// </summary>
        public const string GET_PAGE_TEMPLATES_IDS_ON_COMMUNITY_TEMPLATE    = "GET_PAGE_TEMPLATES_IDS_ON_COMMUNITY_TEMPLATE";
        /// <summary>
        /// Binds the page template id first and the community template id second.
        /// </summary>
        public const string REMOVE_PAGE_TEMPLATE_FROM_COMMUNITY_TEMPLATE = "REMOVE_PAGE_TEMPLATE_FROM_COMMUNITY_TEMPLATE";
        /// <summary>
        /// Binds its three values in the order TopicPos, PageTempID, CommTempID, which differs from
        /// the remove statement above. Nothing in the SQL stops the same page template from being
        /// inserted twice on one community template.
        /// </summary>
        public const string INSERT_PAGE_TEMPLATE_TO_COMMUNITY_TEMPLATE  = "INSERT_PAGE_TEMPLATE_TO_COMMUNITY_TEMPLATE";
        /// <summary>
        /// MAX over no rows still yields one row holding NULL. A community template with no page
        /// templates therefore returns NULL, not an empty result, and the caller must handle NULL
        /// before computing the next position, such as MAX + 1.
        /// </summary>
        public const string GET_MAX_POSITION_OF_PAGE_TEMPLATES_IN_COMMUNITY_TEMPLATE = "GET_MAX_POSITION_OF_PAGE_TEMPLATES_IN_COMMUNITY_TEMPLATE";
        /// <summary>
        /// Takes a community template id. Returns pages with MarkedForDelete=1 that live in the
        /// folder of any community that both uses this template and inherits it
        /// (InheritCommTemp=1). Communities that have stopped inheriting are ignored even if their
        /// CommTempID still matches.
        /// </summary>
        public const string GET_COMMUNITY_PAGES_MARKED_FOR_DELETION_IN_COMMUNITY_USING_COMMUNITY_TEMPLATE = "GET_COMMUNITY_PAGES_MARKED_FOR_DELETION_IN_COMMUNITY_USING_COMMUNITY_TEMPLATE";
        /// <summary>
        /// Binds the new MarkedForDelete value, then the page template id, then the community
        /// template id. Only pages with NotDeletable=1 built from that page template are touched,
        /// and only when they sit in folders of communities that inherit that community template.
        /// </summary>
        public const string UPDATE_MARKED_FOR_DELETE_ON_COMM_PAGES_USING_THIS_PAGE_TEMPLATE_FROM_THIS_COMM_TEMP = "UPDATE_MARKED_FOR_DELETE_ON_COMM_PAGES_USING_THIS_PAGE_TEMPLATE_FROM_THIS_COMM_TEMP";
        /// <summary>
        /// Binds the community template id, then the page template id. Worked case: communities 10
        /// (folder 100) and 11 (folder 101) inherit the template, and only folder 100 has a
        /// NotDeletable page from the page template. The result is the single row 11, 101. GROUP BY
        /// removes repeats.
        /// </summary>
        public const string GET_COMMUNITIES_USING_THIS_COMM_TEMP_THAT_DO_NOT_HAVE_A_PAGE_USING_THIS_PAGE_TEMP = "GET_COMMUNITIES_USING_THIS_COMM_TEMP_THAT_DO_NOT_HAVE_A_PAGE_USING_THIS_PAGE_TEMP";

        /// <summary>
        /// Deletes every gadget placement of one page template. It has one parameter, the page
        /// template id.
        /// </summary>
        public const string PAGETEMPSQL_REMOVE_ALL_PAGE_TEMPLATE_GADGETS = "PAGETEMPSQL_REMOVE_ALL_PAGE_TEMPLATE_GADGETS";
        /// <summary>
        /// Binds the page template id, then the user id. Returns only gadgets whose security rows
        /// name a group the user is in. The constant column FromPageTemplate is 1, matching the
        /// column that the page gadget queries further down emit as 0 for a page's own gadgets.
        /// </summary>
        public const string PAGETEMPSQL_GET_GADGETS_ON_PAGE_TEMPLATE = "PAGETEMPSQL_GET_GADGETS_ON_PAGE_TEMPLATE";
        /// <summary>
        /// Binds the gadget id first and the page template id second. Only that one placement row
        /// is removed.
        /// </summary>
        public const string PAGETEMPSQL_REMOVE_GADGET_FROM_PAGE_TEMPLATE = "PAGETEMPSQL_REMOVE_GADGET_FROM_PAGE_TEMPLATE";
        /// <summary>
        /// Bind order is TopicPos, ColumnID, GadgetID, PageTempID, the same order as
        /// PAGESQL_INSERT_GADGET uses for pages.
        /// </summary>
        public const string PAGETEMPSQL_INSERT_GADGET_TO_PAGE_TEMPLATE = "PAGETEMPSQL_INSERT_GADGET_TO_PAGE_TEMPLATE";
        /// <summary>
        /// Clears one column of a page template. Binds the page template id, then the column id.
        /// </summary>
        public const string PAGETEMPSQL_REMOVE_GADGETS_FROM_PAGE_TEMPLATE_COLUMN = "PAGETEMPSQL_REMOVE_GADGETS_FROM_PAGE_TEMPLATE_COLUMN";
        /// <summary>
        /// Works per column. It binds the page template id, then the column id, and returns NULL
        /// when that column holds no gadgets.
        /// </summary>
        public const string PAGETEMPSQL_GET_MAX_POSITION_OF_GADGETS_IN_PAGE_TEMPLATE = "PAGETEMPSQL_GET_MAX_POSITION_OF_GADGETS_IN_PAGE_TEMPLATE";
        /// <summary>
        /// Removes a page template from every community template at once; it has one parameter.
        /// </summary>
        public const string PAGETEMPSQL_REMOVE_PAGE_TEMPLATE_FROM_ALL_COMMUNITY_TEMPLATES = "PAGETEMPSQL_REMOVE_PAGE_TEMPLATE_FROM_ALL_COMMUNITY_TEMPLATES";
        /// <summary>
        /// Returns only pages with InheritPageTemp=1. Pages built on the template but no longer
        /// inheriting it are left out.
        /// </summary>
        public const string PAGETEMPSQL_GET_PAGES_USING_THIS_PAGE_TEMPLATE = "PAGETEMPSQL_GET_PAGES_USING_THIS_PAGE_TEMPLATE";
        /// <summary>
        /// Binds the new column, a position offset, the old column, then the page template id. The
        /// change applies to gadget rows on every page whose PageTemplateID matches, whatever the
        /// page's InheritPageTemp is. Worked case: with offset 10 and gadgets at positions 0 and 1
        /// in the old column, they land in the new column at 10 and 11.
        /// </summary>
        public const string PAGETEMPSQL_COLUMN_GADGET_MOVE = "PAGETEMPSQL_COLUMN_GADGET_MOVE";
        /// <summary>
        /// Deletes the rows with ColumnID -1 on every page built from the page template; its one
        /// parameter is the page template id.
        /// </summary>
        public const string PAGETEMPSQL_REMOVE_FREE_FORM_CONTENT = "PAGETEMPSQL_REMOVE_FREE_FORM_CONTENT";
        
        /// <summary>
        /// Binds the gadget id, then the bundle id; only that one link row is removed.
        /// </summary>
        public const string BUNDLESQL_REMOVE_GADGETS_FROM_GADGET_BUNDLE = "BUNDLESQL_REMOVE_GADGETS_FROM_GADGET_BUNDLE";
        /// <summary>
        /// Binds the gadget id, then the bundle id. This is the reverse of the template insert
        /// statements, which put the position first.
        /// </summary>
        public const string BUNDLESQL_INSERT_GADGET_TO_GADGET_BUNDLE = "BUNDLESQL_INSERT_GADGET_TO_GADGET_BUNDLE";
        /// <summary>
        /// Empties a bundle. Its one parameter is the bundle id.
        /// </summary>
        public const string BUNDLESQL_REMOVE_ALL_GADGETS_FROM_GADGET_BUNDLE = "BUNDLESQL_REMOVE_ALL_GADGETS_FROM_GADGET_BUNDLE";
        /// <summary>
        /// Has two tokens that only the formattingArgs overload of GetQuery fills: {0} sits right
        /// after the FROM list and {1} sits just before GROUP BY, so the caller can add tables and
        /// conditions. Positional binds are the bundle id, then the user id. The result carries the
        /// highest AccessLevel across the user's groups, sorted by gadget name.
        /// </summary>
        public const string BUNDLESQL_QUERY_GADGETS_FROM_GADGET_BUNDLE = "BUNDLESQL_QUERY_GADGETS_FROM_GADGET_BUNDLE";
        
        /// <summary>
        /// Maps a folder to the community that owns it. The result is empty when no community uses
        /// the folder.
        /// </summary>
        public const string PAGECONTAINERSQL_GET_COMMUNITYID_FROM_FOLDER = "PAGECONTAINERSQL_GET_COMMUNITYID_FROM_FOLDER";
        /// <summary>
        /// Counts the pages in a folder. The count is 0 for an empty folder, not NULL.
        /// </summary>
        public const string PAGECONTAINERSQL_QUERY_PAGE_COUNT = "PAGECONTAINERSQL_QUERY_PAGE_COUNT";
        /// <summary>
        /// Binds the new TopicPos first and the page id second. Reordering a folder takes one call
        /// per page.
        /// </summary>
        public const string PAGECONTAINERSQL_UPDATE_PAGE_ORDER = "PAGECONTAINERSQL_UPDATE_PAGE_ORDER";
        /// <summary>
        /// Lists the page ids of a folder with no security join, so every page is returned whatever
        /// the caller's rights. The order is TopicPos.
        /// </summary>
        public const string PAGECONTAINERSQL_QUERY_ALL_PAGE_IDS_UNSECURED = "PAGECONTAINERSQL_QUERY_ALL_PAGE_IDS_UNSECURED";
        
        /// <summary>
        /// Has no DISTINCT. A page yields one row per security entry, so a page with two ACL groups
        /// comes back twice. Sorting by TopicPos and then ObjectID keeps those rows next to each
        /// other for the caller to fold.
        /// </summary>
        public const string COMMUNITYSQL_GET_PAGES = "COMMUNITYSQL_GET_PAGES";
        /// <summary>
        /// Binds the folder id, then the page template id. Only NotDeletable=1 pages count.
        /// PAGESQL_GET_COMM_HAS_PAGE_FROM_COMM_TEMP_ALREADY runs the same SQL.
        /// </summary>
        public const string COMMUNITYSQL_GET_COMM_TEMP_PAGE_FROM_PAGE_TEMP = "COMMUNITYSQL_GET_COMM_TEMP_PAGE_FROM_PAGE_TEMP";
        /// <summary>
        /// Binds the page id, the folder id and the user id. A page outside that folder, or one the
        /// user reaches through no group, returns no row.
        /// </summary>
        public const string COMMUNITYSQL_QUERY_SINGLE_PAGE = "COMMUNITYSQL_QUERY_SINGLE_PAGE";
        /// <summary>
        /// Binds the folder id, then the user id. It returns the same columns as the single-page
        /// form, ordered by TopicPos.
        /// </summary>
        public const string COMMUNITYSQL_QUERY_ALL_PAGES = "COMMUNITYSQL_QUERY_ALL_PAGES";
        /// <summary>
        /// Has three dialect rows. Each binds the target community id, the timestamp, then the
        /// source community id, and copies only the UserID 0 preferences of the fixed class. The
        /// DB2 row casts the two select-list parameters to INTEGER and TIMESTAMP so that those
        /// markers have a type.
        /// </summary>
        public const string COMMUNITYSQL_COPY_PREFS_FROM_COMM1_TO_COMM2 = "COMMUNITYSQL_COPY_PREFS_FROM_COMM1_TO_COMM2";
        /// <summary>
        /// Takes a community id and clears NotDeletable on every page in that community's folder.
        /// </summary>
        public const string COMMUNITYSQL_SET_PAGES_TO_DELETABLE = "COMMUNITYSQL_SET_PAGES_TO_DELETABLE";
        /// <summary>
        /// Binds the replacement gadget id, the gadget id being replaced, then the folder id. It
        /// swaps the gadget in place on every page of that folder and keeps each row's column and
        /// position.
        /// </summary>
        public const string COMMUNITYSQL_REPLACE_PORTLET_ON_COMMUNITY_PAGES = "COMMUNITYSQL_REPLACE_PORTLET_ON_COMMUNITY_PAGES";
        /// <summary>
        /// Looks up a page's new id from its old one. The result is empty when no mapping row
        /// exists.
        /// </summary>
        public const string COMMUNITYSQL_GET_PAGEID_FROM_PTPAGEIDMAP = "COMMUNITYSQL_GET_PAGEID_FROM_PTPAGEIDMAP";
        
        /// <summary>
        /// Selects the same columns as COMMUNITYSQL_QUERY_SINGLE_PAGE, but without the security
        /// join. The page is returned to anyone who supplies a matching page id and folder id.
        /// </summary>
        public const string MYPAGESSQL_QUERY_SINGLE_PAGE = "MYPAGESSQL_QUERY_SINGLE_PAGE";
        /// <summary>
        /// Is the folder-wide version of the row above, also without a security join, and is
        /// ordered by TopicPos.
        /// </summary>
        public const string MYPAGESSQL_QUERY_ALL_PAGES = "MYPAGESSQL_QUERY_ALL_PAGES";
        
        /// <summary>
        /// Returns every community whose CommTempID is the given template, whether or not it
        /// inherits. An empty result means no community records the template at all.
        /// </summary>
        public const String COMMUNITY_TEMPLATE_IS_USED_COMMUNITY            = "COMMUNITY_TEMPLATE_IS_USED_COMMUNITY";
        /// <summary>
        /// Binds the folder id, then the community template id. It finds NotDeletable=1 pages whose
        /// page template is not on that community template. Worked case: the folder has protected
        /// pages from templates 5 and 6, and the community template now lists only 5. The page from
        /// template 6 is returned.
        /// </summary>
        public const String GET_PAGES_FROM_OLD_COMM_TEMP            = "GET_PAGES_FROM_OLD_COMM_TEMP";
        /// <summary>
        /// Takes the same two parameters and predicate as GET_PAGES_FROM_OLD_COMM_TEMP. It sets
        /// NotDeletable to 0 on the pages that query would return, so running the query first shows
        /// exactly which pages will change.
        /// </summary>
        public const String UPDATE_PAGE_TO_NOT_FROM_COMM_TEMP_IF_FROM_OLD_COMM_TEMP     = "UPDATE_PAGE_TO_NOT_FROM_COMM_TEMP_IF_FROM_OLD_COMM_TEMP";
        /// <summary>
        /// Binds the community template id, then the folder id. It returns the page templates on
        /// the community template that no page in the folder was built from, in the template's
        /// TopicPos order. These are the pages that still need to be created.
        /// </summary>
        public const String GET_ALL_UNUSED_PAGE_TEMPLATES_ON_COMMUNITY_TEMPLATE     = "GET_ALL_UNUSED_PAGE_TEMPLATES_ON_COMMUNITY_TEMPLATE";
        /// <summary>
        /// Is the reverse of the UPDATE_PAGE_TO_NOT_FROM_COMM_TEMP row. It binds the folder id,
        /// then the community template id, and marks NotDeletable=1 on every page in the folder
        /// built from a page template on that community template.
        /// </summary>
        public const String UPDATE_PAGE_TO_FROM_COMM_TEMP       = "UPDATE_PAGE_TO_FROM_COMM_TEMP";
        /// <summary>
        /// Binds the new page type, then the page template id. It updates every page built on the
        /// template, including those with InheritPageTemp=0.
        /// </summary>
        public const String PROPAGATE_PAGE_TYPE_FROM_PAGE_TEMP      = "PROPAGATE_PAGE_TYPE_FROM_PAGE_TEMP";
        /// <summary>
        /// Because of DISTINCT, this returns one row per distinct PageType among the template's
        /// pages. Pages that have drifted apart return several rows, and a template with no pages
        /// returns none.
        /// </summary>
        public const String GET_OLD_PAGE_TYPE       = "GET_OLD_PAGE_TYPE";
        /// <summary>
        /// Binds TopicPos, then the page template id, then the community template id.
        /// </summary>
        public const String UPDATE_PAGE_TEMPLATE_ORDER      = "UPDATE_PAGE_TEMPLATE_ORDER";
        /// <summary>
        /// All three parameters take the same community id. Level 0 rows are communities in the
        /// parent of this community's folder. Level 1 rows are communities in sibling folders, and
        /// this community is included because that branch has no self-exclusion. Level 2 rows are
        /// communities in child folders. There is one row per security entry, ordered by ObjectID.
        /// </summary>
        public const String GET_PARENT_PEERS_SUB_COMMUNITIES        = "GET_PARENT_PEERS_SUB_COMMUNITIES";
        /// <summary>
        /// Lists every community id in ascending order, with no filtering.
        /// </summary>
        public const String SELECT_COMMUNITIES      = "SELECT_COMMUNITIES";
        /// <summary>
        /// Binds the community id twice. It removes the per-user membership rows (GroupID below
        /// zero) whose user, found as -GroupID, no longer belongs to any group on the community's
        /// ACL. Worked case: row GroupID -200 is deleted when user 200 is in none of the ACL
        /// groups.
        /// </summary>
        public const String CLEAN_MEMBERSHIPS       = "CLEAN_MEMBERSHIPS";
        /// <summary>
        /// Binds a cutoff timestamp. The comparison LastModified&lt;=? is inclusive, so a folder
        /// stamped exactly at the cutoff is returned.
        /// </summary>
        public const String CLEAN_UNCLASSIFIEDFOLDER_COMMUNITIES        = "CLEAN_UNCLASSIFIEDFOLDER_COMMUNITIES";
        /// <summary>
        /// Each dialect row binds the new bundle id, a timestamp, then the source bundle id. The
        /// new bundle receives the same gadgets as the source. The DB2 row casts the select-list
        /// id.
        /// </summary>
        public const String CLONE_GADGET_BUNDLE     = "CLONE_GADGET_BUNDLE";
        /// <summary>
        /// Binds the new page template id, a timestamp, then the source template id. Each gadget's
        /// column and position are carried over unchanged, so the copy lays out like the source.
        /// </summary>
        public const String CLONE_PAGE_TEMPLATE     = "CLONE_PAGE_TEMPLATE";
        /// <summary>
        /// Follows the same bind order as the clones above. Page template positions are kept. The
        /// DB2 row casts both the id and the timestamp.
        /// </summary>
        public const String CLONE_COMMUNITY_TEMPLATE        = "CLONE_COMMUNITY_TEMPLATE";
        /// <summary>
        /// Removes every community membership of one group; it runs the same SQL as
        /// MYPAGES_DEL_MY_COMMUNITIES_BY_USER.
        /// </summary>
        public const String DEL_MY_COMMUNITIES_BY_USER_GROUP        = "DEL_MY_COMMUNITIES_BY_USER_GROUP";
        /// <summary>
        /// Binds the group id, then the community id.
        /// </summary>
        public const String QUIT_COMMUNITY      = "QUIT_COMMUNITY";
        /// <summary>
        /// Binds the group id, the community id, then the membership type. No duplicate check is
        /// made here.
        /// </summary>
        public const String JOIN_COMMUNITY      = "JOIN_COMMUNITY";
        /// <summary>
        /// Takes a community id and returns its SiteMapRootID.
        /// </summary>
        public const String GET_SITE_MAP_ROOT       = "GET_SITE_MAP_ROOT";
        /// <summary>
        /// Takes a group id and returns its Name.
        /// </summary>
        public const String GET_GROUP_NAME      = "GET_GROUP_NAME";
        /// <summary>
        /// Binds the user id twice. The inner query takes the highest MembershipType across all the
        /// user's groups for each community. The outer query pairs it with the highest AccessLevel
        /// across the user's groups and sorts case-insensitively by name. A community the user can
        /// see but has not joined gives no row.
        /// </summary>
        public const String USER_COMMUNITY_MEMBERSHIPS      = "USER_COMMUNITY_MEMBERSHIPS";
        /// <summary>
        /// Binds the timestamp, then the community id.
        /// </summary>
        public const String UPDATE_COMMUNITY_LAST_MODIFIED      = "UPDATE_COMMUNITY_LAST_MODIFIED";
        /// <summary>
        /// Binds the community id, then the viewing user's id. It returns group members
        /// (MembershipType above 1) only when the viewer has a security entry on that group. The
        /// lowercased name is selected so that ORDER BY LOWER works with DISTINCT.
        /// </summary>
        public const String QUERY_GROUP_MEMBERS     = "QUERY_GROUP_MEMBERS";
        /// <summary>
        /// Binds the community id, then the viewer id. User members are stored with GroupID set to
        /// the negated user id and MembershipType 1, so the join matches mc.groupid=-u.objectid.
        /// For example, row -200 pairs with user 200. A user is listed only if the viewer has
        /// rights on that user's admin folder.
        /// </summary>
        public const String QUERY_USER_MEMBERS      = "QUERY_USER_MEMBERS";
        /// <summary>
        /// Binds the community id, then the user id. It lists communities in direct child folders
        /// that the user can reach, with the best AccessLevel across the user's groups and sorted
        /// by name.
        /// </summary>
        public const String QUERY_SUB_COMMUNITIES       = "QUERY_SUB_COMMUNITIES";
        
        /// <summary>
        /// Binds the new group id, then the source group id. It copies every membership row of the
        /// source group, with community and type unchanged. The DB2 row casts the select-list id.
        /// </summary>
        public const String COPY_DEFAULTPROFILE_COMMUNITYMEMBERSHIP     = "COPY_DEFAULTPROFILE_COMMUNITYMEMBERSHIP";
        /// <summary>
        /// Takes a group id and deletes all that group's membership rows.
        /// </summary>
        public const String MYPAGES_DEL_MY_COMMUNITIES_BY_USER      = "MYPAGES_DEL_MY_COMMUNITIES_BY_USER";
        /// <summary>
        /// Takes a community id and deletes every membership row that points at that community.
        /// </summary>
        public const String MYPAGES_DEL_MY_COMMUNITIES_BY_COMM      = "MYPAGES_DEL_MY_COMMUNITIES_BY_COMM";
        /// <summary>
        /// Binds the user id twice and folds memberships across groups the same way
        /// USER_COMMUNITY_MEMBERSHIPS does. It returns description instead of access level.
        /// </summary>
        public const String MYPAGES_COMMUNITY_QUERY_MEMBERSHIPS     = "MYPAGES_COMMUNITY_QUERY_MEMBERSHIPS";
        /// <summary>
        /// Has four binds: a group id, the user id, the negated-user group id, then the user id
        /// again. It returns communities the group or the user's groups can see that neither the
        /// user's own negative group nor any of the user's groups has joined, sorted by lowercased
        /// name.
        /// </summary>
        public const String MYPAGES_COMMUNITY_QUERY_AVAILABLE       = "MYPAGES_COMMUNITY_QUERY_AVAILABLE";
        /// <summary>
        /// Lists the users with a given AuthSourceID.
        /// </summary>
        public const String MYPAGES_QUERY_ALL_NEW_USERS     = "MYPAGES_QUERY_ALL_NEW_USERS";
        /// <summary>
        /// Binds a low and a high ObjectID, inclusive, then the AuthSourceID, then a group id.
        /// Users in that id range and group get their AuthSourceID negated. For example, 7 becomes
        /// -7, so later statements can select only this batch by AuthSourceID.
        /// </summary>
        public const String MYPAGES_BULK_NEGATIVE_AUTH_SOURCE_ID        = "MYPAGES_BULK_NEGATIVE_AUTH_SOURCE_ID";
        /// <summary>
        /// Binds the folder id, then the AuthSourceID, and moves every user with that AuthSourceID.
        /// </summary>
        public const String MYPAGES_UPDATE_USER_FOLDER_ID       = "MYPAGES_UPDATE_USER_FOLDER_ID";
        /// <summary>
        /// Binds the folder id, a class id, then the AuthSourceID. It moves the admin folder
        /// records of those users.
        /// </summary>
        public const String MYPAGES_UPDATE_ADMIN_FOLDERID       = "MYPAGES_UPDATE_ADMIN_FOLDERID";
        /// <summary>
        /// Binds the new AuthSourceID first and the current one second. For example, (7, -7)
        /// restores a batch that MYPAGES_BULK_NEGATIVE_AUTH_SOURCE_ID negated.
        /// </summary>
        public const String MYPAGES_MAKE_AUTH_SOURCE_IDS_POSITIVE       = "MYPAGES_MAKE_AUTH_SOURCE_IDS_POSITIVE";
        /// <summary>
        /// The group id is not bound. It is the {0} token, so it comes through the formattingArgs
        /// overload. The only bound value is the AuthSourceID.
        /// </summary>
        public const String MYPAGES_ADD_USERS_TO_EVERYONE_GROUP     = "MYPAGES_ADD_USERS_TO_EVERYONE_GROUP";
        /// <summary>
        /// Gives each user of the AuthSourceID a link to their own group, whose id is their negated
        /// object id. For example, user 200 is linked into group -200.
        /// </summary>
        public const String MYPAGES_ADD_USERS_TO_OWN_GROUP      = "MYPAGES_ADD_USERS_TO_OWN_GROUP";
        /// <summary>
        /// Adds the own-group row to PTGroupsInGroups with both child and parent set to -ObjectID.
        /// This completes the pairing that MYPAGES_ADD_USERS_TO_OWN_GROUP starts.
        /// </summary>
        public const String MYPAGES_ADD_USERS_TO_OWN_GROUP_PART2        = "MYPAGES_ADD_USERS_TO_OWN_GROUP_PART2";
        /// <summary>
        /// Binds one MembershipType. It returns each group's communities of that type where the
        /// group is also on the community's ACL, with groups in descending id order.
        /// </summary>
        public const String MYPAGES_QUERY_GROUPS_WITH_MANDATORY_TABS        = "MYPAGES_QUERY_GROUPS_WITH_MANDATORY_TABS";
        /// <summary>
        /// Takes no parameters and returns every mandatory gadget for every group. The inner joins
        /// to web services and migration rows drop gadgets that lack either row.
        /// </summary>
        public const String MYPAGES_QUERY_GROUPS_WITH_MANDATORY_GADGETS     = "MYPAGES_QUERY_GROUPS_WITH_MANDATORY_GADGETS";
        /// <summary>
        /// Binds fifteen values in the listed column order, from OBJECTID through NOTDELETABLE.
        /// </summary>
        public const String MYPAGES_INSERT_NEW_PAGE     = "MYPAGES_INSERT_NEW_PAGE";
        /// <summary>
        /// PrefValue is the {0} token and is not bound; it is filled through the formattingArgs
        /// overload. PageNumber is fixed at 0. The binds are UserID, GadgetID, PrefClassID,
        /// PrefObjectID, PrefName, PrefValueType, then LastModified_T.
        /// </summary>
        public const String PREFSQL_INSERT_PREF     = "PREFSQL_INSERT_PREF";
        /// <summary>
        /// Binds PrefValue and PageNumber as ordinary parameters, so a long value can be stored
        /// across rows numbered by page.
        /// </summary>
        public const String PREFSQL_INSERT_PREF_PAGINATED       = "PREFSQL_INSERT_PREF_PAGINATED";
        /// <summary>
        /// Deletes one named preference. It binds user, gadget, class, object, then name, and
        /// removes every page of that preference.
        /// </summary>
        public const String PREFSQL_DELETE_PREF     = "PREFSQL_DELETE_PREF";
        /// <summary>
        /// Deletes all of one user's preferences for a gadget on one object.
        /// </summary>
        public const String PREFSQL_DELETE_PREFS_BY_GADGETID        = "PREFSQL_DELETE_PREFS_BY_GADGETID";
        /// <summary>
        /// Deletes all of one user's preferences on one object, for every gadget.
        /// </summary>
        public const String PREFSQL_DELETE_ALL_PREFS        = "PREFSQL_DELETE_ALL_PREFS";
        /// <summary>
        /// Deletes a gadget's preferences for every user and object; it runs the same SQL as
        /// PREFSQL_DELETE_PREFS_BY_GADGET.
        /// </summary>
        public const String PREFSQL_DELETE_ALL_GADGET_PREFS     = "PREFSQL_DELETE_ALL_GADGET_PREFS";
        /// <summary>
        /// Binds user, class, then object, and returns rows in PageNumber order. The caller can
        /// join the pages of a value by reading straight through.
        /// </summary>
        public const String PREFSQL_QUERY_PREFS     = "PREFSQL_QUERY_PREFS";
        public const String PREFSQL_DELETE_PREFS_BY_GADGET      = "PREFSQL_DELETE_PREFS_BY_GADGET";
        /// <summary>
        /// Binds the class id, then the object id, and removes every user's preferences on that
        /// object.
        /// </summary>
        public const String PREFSQL_DELETE_PREFS_BY_OBJECT_CLASS        = "PREFSQL_DELETE_PREFS_BY_OBJECT_CLASS";
        public const String PREFSQL_DELETE_PREFS_BY_USER        = "PREFSQL_DELETE_PREFS_BY_USER";
        /// <summary>
        /// Binds the target user id, a timestamp, then the source user id. It copies only the
        /// source user's rows where class and object are both 0. The DB2 row casts both select-list
        /// parameters.
        /// </summary>
        public const String PREFSQL_COPY_USER_PREFS     = "PREFSQL_COPY_USER_PREFS";
        /// <summary>
        /// Binds a timestamp, an AuthSourceID, then a source user id. Every user with that
        /// AuthSourceID gets a copy of the source user's class-0, object-0 preferences. For
        /// example, three users and four preference rows insert twelve rows.
        /// </summary>
        public const String PREFSQL_BULK_COPY_USER_PREFS        = "PREFSQL_BULK_COPY_USER_PREFS";
        
        /// <summary>
        /// Binds the page id, then the user id. The {oj ... LEFT OUTER JOIN} escape keeps gadgets
        /// that have no web service row, and their Personalization comes back NULL.
        /// FromPageTemplate is the constant 0.
        /// </summary>
        public const String PAGESQL_QUERY_PAGE_GADGETS      = "PAGESQL_QUERY_PAGE_GADGETS";
        /// <summary>
        /// Binds the page, user, page, user. The page's own gadgets have 500 added to their
        /// position while the template's gadgets keep theirs, so a page gadget at 3 becomes 503 and
        /// sorts after every template gadget placed below 500. Because of UNION, a gadget on both
        /// the page and the template still appears twice, since the FromPageTemplate values differ.
        /// </summary>
        public const String PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGETS     = "PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGETS";
        /// <summary>
        /// Returns LastModified instead of description, folder and personalization. There is no
        /// outer join, so no web service columns are returned.
        /// </summary>
        public const String PAGESQL_QUERY_PAGE_GADGET_IDS       = "PAGESQL_QUERY_PAGE_GADGET_IDS";
        /// <summary>
        /// Applies the same +500 shift and the same page, user, page, user bind order as the full
        /// query, but returns the lighter column set.
        /// </summary>
        public const String PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS      = "PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS";
        /// <summary>
        /// Adds a LIKE on the web service's UserInterfaces with ~ as the escape character. A
        /// literal %, _ or ~ in the pattern must be written with ~ in front of it. The ORCL and
        /// MSSQL rows use the {ESCAPE N'~'} escape form and the DB2 row uses a plain ESCAPE clause.
        /// Gadgets with no web service row drop out because their NULL fails the LIKE.
        /// </summary>
        public const String PAGESQL_QUERY_PAGE_GADGET_IDS_OF_USER_INTERFACE     = "PAGESQL_QUERY_PAGE_GADGET_IDS_OF_USER_INTERFACE";
        /// <summary>
        /// Binds page, user, pattern, page, user, pattern. Each half of the UNION filters by the
        /// same interface pattern, and the page half keeps the +500 shift.
        /// </summary>
        public const String PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS_OF_USER_INTERFACE        = "PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS_OF_USER_INTERFACE";
        /// <summary>
        /// Takes a page id and removes all of that page's gadget rows.
        /// </summary>
        public const String PAGESQL_DELETE_GADGETS_BY_PAGE      = "PAGESQL_DELETE_GADGETS_BY_PAGE";
        /// <summary>
        /// Binds TopicPos, ColumnID, GadgetID, then PageID.
        /// </summary>
        public const String PAGESQL_INSERT_GADGET       = "PAGESQL_INSERT_GADGET";
        /// <summary>
        /// Binds the gadget id, then the page id.
        /// </summary>
        public const String PAGESQL_REMOVE_SINGLE_GADGET        = "PAGESQL_REMOVE_SINGLE_GADGET";
        /// <summary>
        /// Works per page and column. It returns NULL when the column is empty.
        /// </summary>
        public const String PAGESQL_QUERY_MAX_GADGET_TOPIC_POS      = "PAGESQL_QUERY_MAX_GADGET_TOPIC_POS";
        /// <summary>
        /// The {0} token follows the column test, so the caller can narrow the delete through the
        /// formattingArgs overload. The bound values are the page id, then the column id.
        /// </summary>
        public const String PAGESQL_DEL_GADGETS_FROM_COLUMN     = "PAGESQL_DEL_GADGETS_FROM_COLUMN";
        /// <summary>
        /// Binds the target page id, a timestamp, then the source page id. Every gadget row is
        /// copied with its column and position unchanged.
        /// </summary>
        public const String PAGESQL_COPY_USER_GADGETS       = "PAGESQL_COPY_USER_GADGETS";
        /// <summary>
        /// Has six binds: target page, timestamp, source page, target page, timestamp, page
        /// template id. The source page's gadgets get +500 and the template's gadgets keep their
        /// positions, which matches the ordering of PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGETS, now
        /// stored on the target page itself.
        /// </summary>
        public const String PAGESQL_COPY_TEMPLATE_GADGETS       = "PAGESQL_COPY_TEMPLATE_GADGETS";
        /// <summary>
        /// Returns NotDeletable and MarkedForDelete together for one page.
        /// </summary>
        public const String PAGESQL_QUERY_PAGE_NOTDELETABLE     = "PAGESQL_QUERY_PAGE_NOTDELETABLE";
        /// <summary>
        /// Returns LastModified for one page.
        /// </summary>
        public const String PAGESQL_QUERY_PAGE_LAST_MODIFIED        = "PAGESQL_QUERY_PAGE_LAST_MODIFIED";
        /// <summary>
        /// Binds the timestamp, then the page id.
        /// </summary>
        public const String PAGESQL_UPDATE_LAST_MODIFIED        = "PAGESQL_UPDATE_LAST_MODIFIED";
        public const String PAGESQL_GET_FOLDERID_FROM_PAGE      = "PAGESQL_GET_FOLDERID_FROM_PAGE";
        /// <summary>
        /// Sorts descending, so the first row holds the highest TopicPos in the folder. An empty
        /// folder returns no rows.
        /// </summary>
        public const String PAGESQL_GET_TOPICPOS_IN_CONTAINER       = "PAGESQL_GET_TOPICPOS_IN_CONTAINER";
        /// <summary>
        /// Clears NotDeletable on every page of one folder.
        /// </summary>
        public const String PAGESQL_MAKE_PAGES_DELETABLE        = "PAGESQL_MAKE_PAGES_DELETABLE";
        /// <summary>
        /// Binds a page id, then a folder id. It returns the community in that folder if it shares
        /// a CommTempID with the community that owns the page, and nothing otherwise.
        /// </summary>
        public const String PAGESQL_GET_COMMUNITIES_HAVE_SAME_COMM_TEMP     = "PAGESQL_GET_COMMUNITIES_HAVE_SAME_COMM_TEMP";
        public const String PAGESQL_GET_COMM_HAS_PAGE_FROM_COMM_TEMP_ALREADY        = "PAGESQL_GET_COMM_HAS_PAGE_FROM_COMM_TEMP_ALREADY";
        /// <summary>
        /// Returns COUNT without an alias, so callers read it by position.
        /// </summary>
        public const String PAGESQL_GET_PAGE_COUNT_IN_FOLDER        = "PAGESQL_GET_PAGE_COUNT_IN_FOLDER";
        /// <summary>
        /// Binds the target page, a timestamp, then the source page. Positions are copied with no
        /// +500 shift.
        /// </summary>
        public const String PAGESQL_COPY_PORTLETS_FROM_ONE_PAGE_TO_ANOTHER      = "PAGESQL_COPY_PORTLETS_FROM_ONE_PAGE_TO_ANOTHER";
        /// <summary>
        /// Binds Name, Description, IsLocalized, PrimaryLang, LastModified, then ObjectID.
        /// </summary>
        public const String PAGESQL_UPDATE_SETTINGS     = "PAGESQL_UPDATE_SETTINGS";
        /// <summary>
        /// Deletes all localized strings of one page under the fixed class id.
        /// </summary>
        public const String PAGESQL_DELETE_LOCALIZATIONS        = "PAGESQL_DELETE_LOCALIZATIONS";
        /// <summary>
        /// Binds the target page id, a timestamp, then the source page id. It copies every string
        /// and language, and the Deleted flag is carried over as it stands.
        /// </summary>
        public const String PAGESQL_COPY_LOCALIZATIONS_FROM_ONE_PAGE_TO_ANOTHER     = "PAGESQL_COPY_LOCALIZATIONS_FROM_ONE_PAGE_TO_ANOTHER";
        /// <summary>
        /// Binds TopicPos, ColumnID, GadgetID, then PageID. The lookup id is the string on the
        /// right, not the field name.
        /// </summary>
        public const String PAGESQL_UPDATE_PORTLET_TOPICPOS     = "PAGESQL_UPDATE_GADGET_TOPICPOS";
        /// <summary>
        /// Binds the page id, the column id, then the user id. It returns gadgets in that column
        /// for which no security row names any group the user is in.
        /// </summary>
        public const String PAGESQL_FIND_PORTLETS_NOACCESS      = "PAGESQL_FIND_PORTLETS_NOACCESS";
        
        /// <summary>
        /// Binds the gadget id six times, then the user id. A community qualifies if the gadget
        /// sits on its pages directly or through their template, or is its header or footer, or is
        /// the header or footer of its community template. The outer filter keeps only communities
        /// whose ACL includes one of the user's groups.
        /// </summary>
        public const String COMMUNITYMANSQL_QUERY_COMMUNITIES_FOR_GADGET        = "COMMUNITYMANSQL_QUERY_COMMUNITIES_FOR_GADGET";
        /// <summary>
        /// Binds the same gadget id twice, so the header id matches whether it is stored positive
        /// or negated, for example 42 or -42.
        /// </summary>
        public const String COMMUNITYMANSQL_QUERY_COMMUNITIES_FOR_HEADER_GADGET     = "COMMUNITYMANSQL_QUERY_COMMUNITIES_FOR_HEADER_GADGET";
        /// <summary>
        /// Returns the community that owns the folder a page is in.
        /// </summary>
        public const String COMMUNITYMANSQL_QUERY_COMMUNITY_ID_FROM_PAGE_ID     = "COMMUNITYMANSQL_QUERY_COMMUNITY_ID_FROM_PAGE_ID";
        /// <summary>
        /// Returns the DeletingFolder flag together with the FolderID for one community.
        /// </summary>
        public const String COMMUNITYMANSQL_QUERY_DELETING_FOLDER       = "COMMUNITYMANSQL_QUERY_DELETING_FOLDER";
        /// <summary>
        /// Sets DeletingFolder to 1 and cannot clear it.
        /// </summary>
        public const String COMMUNITYMANSQL_UPDATE_DELETING_FOLDER      = "COMMUNITYMANSQL_UPDATE_DELETING_FOLDER";
        
        /// <summary>
        /// Binds an include pattern, an exclude pattern, then a user id. A folder is returned when
        /// its GID matches the first pattern and not the second, with the highest AccessLevel
        /// across the user's groups and sorted by GID. The FolderLevel column is just the GID
        /// again.
        /// </summary>
        public const String SITEMAP_QUERY_SUB_FOLDERS       = "SITEMAP_QUERY_SUB_FOLDERS";
        /// <summary>
        /// Binds the link id, then the parent folder id. A link under a different parent is left
        /// alone.
        /// </summary>
        public const String SITEMAP_DELETE_LINK     = "SITEMAP_DELETE_LINK";
        /// <summary>
        /// Uses the same two binds as SITEMAP_DELETE_LINK.
        /// </summary>
        public const String SITEMAP_OPEN_LINK       = "SITEMAP_OPEN_LINK";
        /// <summary>
        /// Returns every folder whose GID matches, in descending GID order. A longer GID sorts
        /// before its own prefix (for example "AB" before "A"), so deeper entries in a shared chain
        /// come first.
        /// </summary>
        public const String SITEMAP_QUERY_SUBFOLDERS_RECURSIVE      = "SITEMAP_QUERY_SUBFOLDERS_RECURSIVE";
        /// <summary>
        /// The id list is the {0} token inside IN (...), filled through the formattingArgs
        /// overload. An id with no folder gives no row.
        /// </summary>
        public const String SITEMAP_GET_PARENT_NAMES        = "SITEMAP_GET_PARENT_NAMES";
        /// <summary>
        /// Returns a row only if a folder with that id exists, so the caller can test for the
        /// parent's presence.
        /// </summary>
        public const String SITEMAP_CHECK_FOR_PARENT_FOLDER     = "SITEMAP_CHECK_FOR_PARENT_FOLDER";
        /// <summary>
        /// Description is the {0} token and is not bound. The eight binds are ObjectID, Name,
        /// ParentFolderID, LinkURL, GID, LinkClassID, LinkObjectID, LinkPageID.
        /// </summary>
        public const String SITEMAP_CREATE_WEB_LINK     = "SITEMAP_CREATE_WEB_LINK";
        /// <summary>
        /// Sets no name, description or URL. The binds are ObjectID, ParentFolderID, GID,
        /// LinkClassID, LinkObjectID, LinkPageID.
        /// </summary>
        public const String SITEMAP_CREATE_DALRILIA_OBJECT_LINK     = "SITEMAP_CREATE_DALRILIA_OBJECT_LINK";
        /// <summary>
        /// Description is again the {0} token. The binds are Name, ParentFolderID, LinkURL, GID,
        /// LinkClassID, then ObjectID. LinkObjectID and LinkPageID are left as they were.
        /// </summary>
        public const String SITEMAP_UPDATE_WEB_LINK     = "SITEMAP_UPDATE_WEB_LINK";
        /// <summary>
        /// Binds ParentFolderID, GID, LinkClassID, LinkObjectID, LinkPageID, then ObjectID.
        /// </summary>
        public const String SITEMAP_UPDATE_DALRILIA_OBJECT_LINK     = "SITEMAP_UPDATE_DALRILIA_OBJECT_LINK";
        /// <summary>
        /// Binds the link id twice and copies the parent folder's GID onto the link. It must run
        /// after the link's ParentFolderID is set.
        /// </summary>
        public const String SITEMAP_UPDATE_GID_FOR_LINK     = "SITEMAP_UPDATE_GID_FOR_LINK";
        public const String SITEMAP_SELECT_MY_GID       = "SITEMAP_SELECT_MY_GID";
        /// <summary>
        /// Binds the parent folder id five times, once per link class branch. In page-link rows the
        /// columns are swapped, so the link object position holds the page id and the link page
        /// position holds the community id. Names and descriptions come from the linked object.
        /// There is one row per security entry, ordered by objectid.
        /// </summary>
        public const String SITEMAP_GET_SITE_MAP_LINKS      = "SITEMAP_GET_SITE_MAP_LINKS";
        /// <summary>
        /// The id list is the {0} token. It returns one row per community per ACL entry.
        /// </summary>
        public const String SITEMAP_GET_COMMUNITIES_WITH_ACLS       = "SITEMAP_GET_COMMUNITIES_WITH_ACLS";
        /// <summary>
        /// Returns one row per child folder per ACL entry, ordered by objectid, so a folder's ACL
        /// rows stay adjacent.
        /// </summary>
        public const String SITEMAP_GET_SUBFOLDERS      = "SITEMAP_GET_SUBFOLDERS";
        /// <summary>
        /// Takes a folder id and removes every link directly under it.
        /// </summary>
        public const String SITEMAP_OM_DELETE_FOLDER_LINKS      = "SITEMAP_OM_DELETE_FOLDER_LINKS";
        /// <summary>
        /// Binds the new GID, then the folder id.
        /// </summary>
        public const String SITEMAP_OM_UPDATE_SITEMAP_GID       = "SITEMAP_OM_UPDATE_SITEMAP_GID";
        /// <summary>
        /// Binds the new GID, the new parent folder id, then the folder id.
        /// </summary>
        public const String SITEMAP_OM_UPDATE_SITEMAP_GID_PARENTFOLDERID        = "SITEMAP_OM_UPDATE_SITEMAP_GID_PARENTFOLDERID";
        /// <summary>
        /// Binds the old substring, the new substring, then a LIKE pattern with ~ as the escape
        /// character. REPLACE rewrites every occurrence of the old text within a matching GID, not
        /// only the leading one.
        /// </summary>
        public const String SITEMAP_OM_MOVE_SITEMAP_FOLDER      = "SITEMAP_OM_MOVE_SITEMAP_FOLDER";
        /// <summary>
        /// Binds the new parent folder id, then the folder id. It does not touch the GID.
        /// </summary>
        public const String SITEMAP_OM_UPDATE_PARENT_FOLDER_ID      = "SITEMAP_OM_UPDATE_PARENT_FOLDER_ID";
        /// <summary>
        /// Rewrites link GIDs the same way SITEMAP_OM_MOVE_SITEMAP_FOLDER does. Moving a subtree
        /// takes both statements, or folder and link GIDs drift apart.
        /// </summary>
        public const String SITEMAP_OM_MOVE_SITEMAP_LINKS       = "SITEMAP_OM_MOVE_SITEMAP_LINKS";
        /// <summary>
        /// Binds the site map root id, then the community id.
        /// </summary>
        public const String SITEMAP_SET_SITEMAP_ON_COMMUNITY        = "SITEMAP_SET_SITEMAP_ON_COMMUNITY";
        
        /// <summary>
        /// Returns the admin folders with a given FolderType.
        /// </summary>
        public const String SUBPORTALSQL_QUERY_SUBPORTAL_FOLDERS        = "SUBPORTALSQL_QUERY_SUBPORTAL_FOLDERS";
        /// <summary>
        /// Binds the new FolderType first and the old one second, and retypes every folder of the
        /// old type.
        /// </summary>
        public const String SUBPORTALSQL_UPDATE_ADMIN_FOLDERS_ON_SUBPORTAL_DELETE       = "SUBPORTALSQL_UPDATE_ADMIN_FOLDERS_ON_SUBPORTAL_DELETE";
        
        /// <summary>
        /// Deletes every code row for one invitation id; it runs the same SQL as
        /// INVITATIONSQL_DELETECURRENTINVITES.
        /// </summary>
        public const String INVITATIONSQL_DELETECURINVITES      = "INVITATIONSQL_DELETECURINVITES";
        /// <summary>
        /// Returns all codes for one invitation with their remaining counts and expiry.
        /// </summary>
        public const String INVITATIONSQL_QUERYINVITATIONCODES      = "INVITATIONSQL_QUERYINVITATIONCODES";
        public const String INVITATIONSQL_QUERYDEFPROFILENAME       = "INVITATIONSQL_QUERYDEFPROFILENAME";
        /// <summary>
        /// Binds InvitationID, ExpirationDate, NumInvites, InvitationCode, then Name.
        /// </summary>
        public const String INVITATIONSQL_CREATEINVITATIONCODE      = "INVITATIONSQL_CREATEINVITATIONCODE";
        /// <summary>
        /// Lowers NumInvites by one with no floor in the SQL. For example, 1 goes to 0, and
        /// INVITATIONSQL_CLEANEXPIREDINVITATIONS later removes the row.
        /// </summary>
        public const String INVITATIONSQL_UPDATENEXTINVITENUM       = "INVITATIONSQL_UPDATENEXTINVITENUM";
        /// <summary>
        /// Looks up a code's remaining count, invitation id and expiry.
        /// </summary>
        public const String INVITATIONSQL_SELECTNEXTINVITENUM       = "INVITATIONSQL_SELECTNEXTINVITENUM";
        /// <summary>
        /// Adds one back to NumInvites; it is the counterpart of INVITATIONSQL_UPDATENEXTINVITENUM.
        /// </summary>
        public const String INVITATIONSQL_REINCREMENTINVITENUM      = "INVITATIONSQL_REINCREMENTINVITENUM";
        public const String INVITATIONSQL_DELETECURRENTINVITES      = "INVITATIONSQL_DELETECURRENTINVITES";
        /// <summary>
        /// Binds a cutoff time. It removes codes whose ExpirationDate is strictly earlier than the
        /// cutoff or whose NumInvites is zero or below.
        /// </summary>
        public const String INVITATIONSQL_CLEANEXPIREDINVITATIONS       = "INVITATIONSQL_CLEANEXPIREDINVITATIONS";
		/// <summary>
		/// The whole SET clause is the {0} token, filled through the formattingArgs overload. The
		/// bound value is the community template id, and only communities that inherit the template
		/// are updated.
		/// </summary>
		public const String COMMUNITY_TEMPLATE_PROPAGATE_HEADER_FOOTER_CHANGE       = "COMMUNITY_TEMPLATE_PROPAGATE_HEADER_FOOTER_CHANGE";
        
        /// <summary>
        /// Returns the guest login object for one subportal.
        /// </summary>
        public const String GUESTLOGINSQL_QUERY_OBJECT_ID_FROM_SUBPORTAL_ID     = "GUESTLOGINSQL_QUERY_OBJECT_ID_FROM_SUBPORTAL_ID";
        
        /// <summary>
        /// Binds ClassID, ObjectID, GroupList, then PageNumber. A long group list is stored across
        /// numbered pages.
        /// </summary>
        public const String BULKSUBSCRIBESQL_SET_BULK_SUBSCRIPTION      = "BULKSUBSCRIBESQL_SET_BULK_SUBSCRIPTION";
        /// <summary>
        /// Orders rows by object and then by page, so the caller can join each object's GroupList
        /// pages in sequence.
        /// </summary>
        public const String BULKSUBSCRIBESQL_GET_BULK_SUBSCRIPTIONS     = "BULKSUBSCRIBESQL_GET_BULK_SUBSCRIPTIONS";
        /// <summary>
        /// Clears all pending subscriptions of one class.
        /// </summary>
        public const String BULKSUBSCRIBESQL_DELETE_BULK_SUBSCRIPTIONS      = "BULKSUBSCRIBESQL_DELETE_BULK_SUBSCRIPTIONS";
        /// <summary>
        /// Fills {0} and {1} with the same group list. Each user in those groups is added with
        /// their own negative group (-UserID) and MembershipType 1, unless that group is already a
        /// member. The two binds are the community id twice. The DB2 row casts the first.
        /// </summary>
        public const String BULKSUBSCRIBESQL_SUBSCRIBE_TO_COMMUNITIES       = "BULKSUBSCRIBESQL_SUBSCRIBE_TO_COMMUNITIES";
        /// <summary>
        /// Places the gadget on each user's home page, the lowest-TopicPos page in the personal
        /// folder (negative FolderID) of users in the {0} groups. Pages with gadgets in column 1
        /// get MAX(TopicPos)+1, so positions 0, 1 and 4 give 5. Pages with none there get 0. Pages
        /// that already hold the gadget are skipped. The gadget id is bound four times.
        /// </summary>
        public const String BULKSUBSCRIBESQL_SUBSCRIBE_TO_PORTLETS      = "BULKSUBSCRIBESQL_SUBSCRIBE_TO_PORTLETS";


        /// <summary>
        /// Each row has four columns: a T/F flag read by OpenQueryHelper, a dialect tag (ANSI,
        /// MSSQL, ORCL or DB2), the query id and the SQL. Some ids have three dialect rows and no
        /// ANSI row, which leaves the choice of row to the helper. Parameters are positional ?
        /// markers. {0} and {1} are tokens filled by the formattingArgs overload, and {oj ...} and
        /// {ESCAPE ...} are ODBC escape clauses.
        /// </summary>
        private static readonly string[][] dbQueries = new string[][] 
	   	{
		    new string[] {"T","ANSI","test","select objectid, name from ptgadgets"},
            new string[] {"T","ANSI",GET_PAGE_TEMPLATES_ON_COMMUNITY_TEMPLATE,"SELECT DISTINCT a.PageTempID, a.TopicPos, b.Name, b.IsLocalized, b.DefaultPageName, b.PageType, b.FolderID FROM PTComTempPageTemps a, PTPageTemplates b, PTObjectSecurity os, PTVGroupMembership gm WHERE a.PageTempID=b.ObjectID AND a.CommTempID=? AND b.ObjectID=os.ObjectID AND os.ClassID=56 AND os.GroupID=gm.GroupID AND gm.UserID=? ORDER BY a.TopicPos ASC"},
            new string[] {"T","ANSI",GET_PAGE_TEMPLATES_IDS_ON_COMMUNITY_TEMPLATE,"SELECT DISTINCT a.PageTempID, b.DefaultPageName, b.PageType FROM PTComTempPageTemps a, PTPageTemplates b WHERE a.CommTempID=? AND a.PageTempID=b.ObjectID"},
            new string[] {"F","ANSI",REMOVE_PAGE_TEMPLATE_FROM_COMMUNITY_TEMPLATE,"DELETE FROM PTCOMTEMPPAGETEMPS WHERE PageTempID=? AND CommTempID=?"},
            new string[] {"F","ANSI",INSERT_PAGE_TEMPLATE_TO_COMMUNITY_TEMPLATE,"INSERT INTO PTCOMTEMPPAGETEMPS(TOPICPOS, PAGETEMPID, COMMTEMPID) VALUES(?,?,?)"},
            new string[] {"T","ANSI",GET_MAX_POSITION_OF_PAGE_TEMPLATES_IN_COMMUNITY_TEMPLATE,"SELECT MAX(TopicPos) AS TOPICPOS FROM PTCOMTEMPPAGETEMPS WHERE CommTempID=?"},
            new string[] {"T","ANSI",GET_COMMUNITY_PAGES_MARKED_FOR_DELETION_IN_COMMUNITY_USING_COMMUNITY_TEMPLATE,"SELECT DISTINCT p.ObjectID FROM PTCommunities c, PTPages p WHERE p.MarkedForDelete=1 AND c.CommTempID=? AND c.InheritCommTemp=1 AND c.FolderID=p.FolderID"},
            new string[] {"F","ANSI",UPDATE_MARKED_FOR_DELETE_ON_COMM_PAGES_USING_THIS_PAGE_TEMPLATE_FROM_THIS_COMM_TEMP,"UPDATE PTPages SET MarkedForDelete=? WHERE ObjectID IN (SELECT p.ObjectID FROM PTCommunities c, PTPages p WHERE p.PageTemplateID=? AND p.NotDeletable=1 AND p.FolderID=c.FolderID AND c.CommTempID=? AND c.InheritCommTemp=1)"},
            new string[] {"T","ANSI",GET_COMMUNITIES_USING_THIS_COMM_TEMP_THAT_DO_NOT_HAVE_A_PAGE_USING_THIS_PAGE_TEMP,"SELECT c.ObjectID, c.FolderID FROM PTCommunities c WHERE c.CommTempID=? AND c.InheritCommTemp=1 AND c.FolderID NOT IN (SELECT p.FolderID FROM PTPages p WHERE p.PageTemplateID=? AND p.NotDeletable=1) GROUP BY c.ObjectID, c.FolderID"},
            new string[] {"T","ANSI",COMMUNITY_TEMPLATE_IS_USED_COMMUNITY,"SELECT OBJECTID FROM PTCommunities WHERE COMMTEMPID=? "},
            
            new string[] {"F","ANSI",PAGETEMPSQL_REMOVE_ALL_PAGE_TEMPLATE_GADGETS,"DELETE FROM PTPAGETEMPGADGETS WHERE PageTempID=?"},
            new string[] {"T","ANSI",PAGETEMPSQL_GET_GADGETS_ON_PAGE_TEMPLATE,"SELECT DISTINCT a.GadgetID, a.TopicPos, a.ColumnID, b.Name, b.Description, b.IsLocalized, b.FolderID, b.Alignment, b.GadgetType, b.Flags, 1 AS FromPageTemplate FROM PTPageTempGadgets a, PTGadgets b, PTGadgetSecurity os, PTVGroupMembership gm WHERE a.GadgetID=b.ObjectID AND a.PageTempID=? AND b.ObjectID=os.ObjectID AND os.ClassID=43 AND os.GroupID=gm.GroupID AND gm.UserID=? ORDER BY a.TopicPos ASC"},
            new string[] {"F","ANSI",PAGETEMPSQL_REMOVE_GADGET_FROM_PAGE_TEMPLATE,"DELETE FROM PTPAGETEMPGADGETS WHERE GadgetID=? AND PageTempID=?"},
            new string[] {"F","ANSI",PAGETEMPSQL_INSERT_GADGET_TO_PAGE_TEMPLATE,"INSERT INTO PTPAGETEMPGADGETS(TOPICPOS, COLUMNID, GADGETID, PAGETEMPID) VALUES(?,?,?,?)"},
            new string[] {"F","ANSI",PAGETEMPSQL_REMOVE_GADGETS_FROM_PAGE_TEMPLATE_COLUMN,"DELETE FROM PTPAGETEMPGADGETS WHERE PageTempID=? AND ColumnID=?"},
            new string[] {"T","ANSI",PAGETEMPSQL_GET_MAX_POSITION_OF_GADGETS_IN_PAGE_TEMPLATE,"SELECT MAX(TopicPos) AS TOPICPOS FROM PTPAGETEMPGADGETS WHERE PageTempID=? AND ColumnID=?"},
            new string[] {"F","ANSI",PAGETEMPSQL_REMOVE_PAGE_TEMPLATE_FROM_ALL_COMMUNITY_TEMPLATES,"DELETE FROM PTComTempPageTemps WHERE PageTempID=?"},
            new string[] {"T","ANSI",PAGETEMPSQL_GET_PAGES_USING_THIS_PAGE_TEMPLATE,"SELECT DISTINCT a.ObjectID FROM PTPages a WHERE a.PageTemplateID=? AND a.InheritPageTemp=1"},
            new string[] {"F","ANSI",PAGETEMPSQL_COLUMN_GADGET_MOVE,"UPDATE PTPageGadgets SET ColumnID=?, TopicPos=(TopicPos+?) WHERE ColumnID=? AND PageID IN (SELECT ObjectID FROM PTPages WHERE PageTemplateID=?)"},
            new string[] {"F","ANSI",PAGETEMPSQL_REMOVE_FREE_FORM_CONTENT,"DELETE FROM PTPageGadgets WHERE ColumnID=-1 AND PageID IN (SELECT ObjectID FROM PTPages WHERE PageTemplateID=?)"},
            
            new string[] {"F","ANSI",BUNDLESQL_REMOVE_GADGETS_FROM_GADGET_BUNDLE,"DELETE FROM PTGADGBUNDLGADGETS WHERE GadgetID=? AND GadgetBundleID=?"},
            new string[] {"F","ANSI",BUNDLESQL_INSERT_GADGET_TO_GADGET_BUNDLE,"INSERT INTO PTGADGBUNDLGADGETS(GADGETID, GADGETBUNDLEID) VALUES(?,?)"},
            new string[] {"F","ANSI",BUNDLESQL_REMOVE_ALL_GADGETS_FROM_GADGET_BUNDLE,"DELETE FROM PTGADGBUNDLGADGETS WHERE GadgetBundleID=?"},
            new string[] {"T","ANSI",BUNDLESQL_QUERY_GADGETS_FROM_GADGET_BUNDLE,"SELECT a.GadgetID, b.Name, b.Description, b.IsLocalized, b.FolderID, b.Alignment, b.GadgetType, MAX(os.AccessLevel) AS AccessLevel FROM PTGadgBundlGadgets a, PTGadgets b, PTGadgetSecurity os, PTVGroupMembership gm {0} WHERE a.GadgetBundleID=? AND a.GadgetID=b.ObjectID AND b.ObjectID=os.ObjectID AND os.ClassID=43 AND os.GroupID=gm.GroupID AND gm.UserID=? {1} GROUP BY a.GadgetID, b.Name, b.Description, b.IsLocalized, b.FolderID, b.Alignment, b.GadgetType ORDER BY b.Name ASC"},
            
            new string[] {"T","ANSI",PAGECONTAINERSQL_QUERY_PAGE_COUNT,"SELECT COUNT(*) AS CT FROM PTPages WHERE FolderID=?"},
            new string[] {"T","ANSI",PAGECONTAINERSQL_GET_COMMUNITYID_FROM_FOLDER,"SELECT ObjectID FROM PTCommunities WHERE FolderID=?"},
            new string[] {"F","ANSI",PAGECONTAINERSQL_UPDATE_PAGE_ORDER,"UPDATE PTPages SET TopicPos=? WHERE ObjectID=?"},
            new string[] {"T","ANSI",PAGECONTAINERSQL_QUERY_ALL_PAGE_IDS_UNSECURED,"SELECT ObjectID AS PageID FROM PTPages WHERE FolderID=? ORDER BY TopicPos ASC"},

            new string[] {"T","ANSI",COMMUNITYSQL_GET_PAGES,"SELECT p.ObjectID, p.Name, p.Description, ps.GroupId, ps.AccessLevel, p.TopicPos FROM PTPages p, PTPageSecurity ps WHERE p.FolderID=? AND ps.ObjectID=p.ObjectID AND ps.ClassID=514 ORDER BY p.TopicPos ASC, p.ObjectID ASC"},
            new string[] {"T","ANSI",COMMUNITYSQL_GET_COMM_TEMP_PAGE_FROM_PAGE_TEMP,"SELECT p.ObjectID AS ObjectID FROM PTPages p WHERE p.FolderID=? AND p.PageTemplateID=? AND p.NotDeletable=1"},
            new string[] {"T","ANSI",COMMUNITYSQL_QUERY_SINGLE_PAGE,"SELECT DISTINCT p.ObjectID, p.Name, p.PageType, p.PageTemplateID, p.InheritPageTemp, p.NotDeletable, p.TopicPos, p.Description, p.IsLocalized FROM PTPages p, PTPageSecurity ps, PTVGroupMembership gm WHERE p.ObjectID=? AND p.FolderID=? AND p.ObjectID=ps.ObjectID AND ps.ClassID=514 AND ps.GroupID=gm.GroupID AND gm.UserID=?"},
            new string[] {"T","ANSI",COMMUNITYSQL_QUERY_ALL_PAGES,"SELECT DISTINCT p.ObjectID, p.Name, p.PageType, p.PageTemplateID, p.InheritPageTemp, p.NotDeletable, p.TopicPos, p.Description, p.IsLocalized FROM PTPages p, PTPageSecurity ps, PTVGroupMembership gm WHERE p.FolderID=? AND p.ObjectID=ps.ObjectID AND ps.ClassID=514 AND ps.GroupID=gm.GroupID AND gm.UserID=? ORDER BY p.TopicPos ASC"},
            new string[] {"F","MSSQL",COMMUNITYSQL_COPY_PREFS_FROM_COMM1_TO_COMM2,"INSERT INTO PTPrefs (UserID, GadgetID, PrefClassID, PrefObjectID, PrefName, PrefValueType, PrefValue, PageNumber, LastModified_T) (SELECT 0, p.GadgetID, 512, ?, p.PrefName, p.PrefValueType, p.PrefValue, p.PageNumber, ? FROM PTPrefs p WHERE p.PrefObjectID=? AND p.PrefClassID=512 AND p.UserID=0)"},
            new string[] {"F","ORCL",COMMUNITYSQL_COPY_PREFS_FROM_COMM1_TO_COMM2,"INSERT INTO PTPrefs (UserID, GadgetID, PrefClassID, PrefObjectID, PrefName, PrefValueType, PrefValue, PageNumber, LastModified_T) (SELECT 0, p.GadgetID, 512, ?, p.PrefName, p.PrefValueType, p.PrefValue, p.PageNumber, ? FROM PTPrefs p WHERE p.PrefObjectID=? AND p.PrefClassID=512 AND p.UserID=0)"},
            new string[] {"F","DB2",COMMUNITYSQL_COPY_PREFS_FROM_COMM1_TO_COMM2,"INSERT INTO PTPrefs (UserID, GadgetID, PrefClassID, PrefObjectID, PrefName, PrefValueType, PrefValue, PageNumber, LastModified_T) (SELECT 0, p.GadgetID, 512, CAST(? AS INTEGER), p.PrefName, p.PrefValueType, p.PrefValue, p.PageNumber, CAST(? AS TIMESTAMP) FROM PTPrefs p WHERE p.PrefObjectID=? AND p.PrefClassID=512 AND p.UserID=0)"},
            new string[] {"F","ANSI",COMMUNITYSQL_SET_PAGES_TO_DELETABLE,"UPDATE PTPages SET NotDeletable=0 WHERE ObjectID IN (SELECT p.ObjectID FROM PTPages p, PTCommunities c WHERE c.ObjectID=? AND c.FolderID=p.FolderID)"},
            new string[] {"F","ANSI",COMMUNITYSQL_REPLACE_PORTLET_ON_COMMUNITY_PAGES,"UPDATE PTPageGadgets SET GadgetID=? WHERE GadgetID=? AND PageID IN (SELECT ObjectID AS PageID FROM PTPages WHERE FolderID=?)"},
            new string[] {"T","ANSI",COMMUNITYSQL_GET_PAGEID_FROM_PTPAGEIDMAP,"SELECT NewPageObjectID FROM PTPageIDMap WHERE OldPageID=?"},
            
            new string[] {"T","ANSI",MYPAGESSQL_QUERY_SINGLE_PAGE,"SELECT DISTINCT p.ObjectID, p.Name, p.PageType, p.PageTemplateID, p.InheritPageTemp, p.NotDeletable, p.TopicPos, p.Description, p.IsLocalized FROM PTPages p WHERE p.ObjectID=? AND p.FolderID=?"},
            new string[] {"T","ANSI",MYPAGESSQL_QUERY_ALL_PAGES,"SELECT DISTINCT p.ObjectID, p.Name, p.PageType, p.PageTemplateID, p.InheritPageTemp, p.NotDeletable, p.TopicPos, p.Description, p.IsLocalized FROM PTPages p WHERE p.FolderID=? ORDER BY p.TopicPos ASC"},
            
            new string[] {"T","ANSI", GET_PAGES_FROM_OLD_COMM_TEMP, "SELECT p.ObjectID FROM PTPages p WHERE p.NotDeletable=1 AND p.FolderID=? AND NOT(p.PageTemplateID IN (SELECT ctpt.PageTempID AS PageTemplateID FROM PTComTempPageTemps ctpt WHERE ctpt.CommTempID=?))"},
            new string[] {"F","ANSI", UPDATE_PAGE_TO_NOT_FROM_COMM_TEMP_IF_FROM_OLD_COMM_TEMP, "UPDATE PTPages SET NotDeletable=0 WHERE ObjectID IN (SELECT p.ObjectID AS ObjectID FROM PTPages p WHERE p.NotDeletable=1 AND p.FolderID=? AND NOT(p.PageTemplateID IN (SELECT ctpt.PageTempID AS PageTemplateID FROM PTComTempPageTemps ctpt WHERE ctpt.CommTempID=?)))"},
            new string[] {"T","ANSI", GET_ALL_UNUSED_PAGE_TEMPLATES_ON_COMMUNITY_TEMPLATE, "SELECT DISTINCT pt.ObjectID, pt.PageType, pt.DefaultPageName, ctpt.TopicPos FROM PTComTempPageTemps ctpt, PTPageTemplates pt WHERE ctpt.CommTempID=? AND ctpt.PageTempID=pt.ObjectID AND NOT(ctpt.PageTempID IN (SELECT p.PageTemplateID AS PageTempID  FROM PTPages p WHERE p.FolderID=?)) ORDER BY ctpt.TopicPos ASC"},
            new string[] {"F","ANSI", UPDATE_PAGE_TO_FROM_COMM_TEMP, "UPDATE PTPages SET NotDeletable=1 WHERE ObjectID IN (SELECT p.ObjectID FROM PTComTempPageTemps ctpt, PTPages p WHERE p.FolderID=? AND p.PageTemplateID=ctpt.PageTempID AND ctpt.CommTempID=?)"},
            new string[] {"F","ANSI", PROPAGATE_PAGE_TYPE_FROM_PAGE_TEMP, "UPDATE PTPages SET PageType=? WHERE PageTemplateID=?"},
            new string[] {"T","ANSI", GET_OLD_PAGE_TYPE, "SELECT DISTINCT PageType FROM PTPages WHERE PageTemplateID=?"},
            new string[] {"F","ANSI", UPDATE_PAGE_TEMPLATE_ORDER, "UPDATE PTComTempPageTemps SET TopicPos=? WHERE PageTempID=? AND CommTempID=?"},
            new string[] {"T","ANSI",GET_PARENT_PEERS_SUB_COMMUNITIES,"select 0 As \"Level\", c2.objectid As \"ObjectID\", c2.name, c2.description As \"Description\", cs.groupid, cs.accesslevel from ptcommunities c, ptcommunities c2, ptadminfolders af, ptadminfolders af2, ptcommsecurity cs where c.objectid=? and c.folderid = af.folderid and af.parentfolderid=af2.folderid and af2.folderid=c2.folderid and c2.objectid!=c.objectid and cs.objectid=c2.objectid UNION ALL select 1 As \"Level\", c2.objectid As \"ObjectID\", c2.name, c2.description As \"Description\", cs.groupid, cs.accesslevel from  ptcommunities c, ptcommunities c2, ptadminfolders af, ptadminfolders af2, ptcommsecurity cs where c.objectid=? and c.folderid = af.folderid and af.parentfolderid=af2.parentfolderid and af2.folderid = c2.folderid and cs.objectid=c2.objectid UNION ALL select 2 As \"Level\", c2.objectid As \"ObjectID\", c2.name, c2.description AS \"Description\", cs.groupid, cs.accesslevel from ptcommunities c, ptcommunities c2, ptadminfolders af, ptadminfolders af2, ptcommsecurity cs where c.objectid=? and c.folderid = af.folderid and af.folderid=af2.parentfolderid and af2.folderid=c2.folderid and c2.objectid!=c.objectid and cs.objectid=c2.objectid order by \"ObjectID\""},
            new string[] {"T","ANSI",SELECT_COMMUNITIES, "select objectid from ptcommunities order by objectid ASC"},
            new string[] {"F","ANSI",CLEAN_MEMBERSHIPS,"delete from ptmycommunities where communityid = ? and groupid<0 and -groupid not in (select gm.userid from ptvgroupmembership gm, ptcommsecurity cs where gm.groupid=cs.groupid and cs.objectid=? )"},
            new string[] {"T","ANSI",CLEAN_UNCLASSIFIEDFOLDER_COMMUNITIES, "SELECT DISTINCT FolderID FROM PTAdminFolders WHERE ParentFolderID=2 AND FolderType=1 AND LastModified<=?"},
            new string[] {"F","ORCL",CLONE_GADGET_BUNDLE,"insert into ptgadgbundlgadgets(gadgetbundleid, gadgetid, lastmodified_t) select ? as gadgetbundleid, gadgetid, ? as lastmodified_t from ptgadgbundlgadgets where gadgetbundleid=? "},
            new string[] {"F","MSSQL",CLONE_GADGET_BUNDLE,"insert into ptgadgbundlgadgets(gadgetbundleid, gadgetid, lastmodified_t) select ? as gadgetbundleid, gadgetid, ? as lastmodified_t from ptgadgbundlgadgets where gadgetbundleid=? "},
            new string[] {"F","DB2",CLONE_GADGET_BUNDLE,"insert into ptgadgbundlgadgets(gadgetbundleid, gadgetid, lastmodified_t) select CAST(? AS INTEGER) as gadgetbundleid, gadgetid, ? as lastmodified_t from ptgadgbundlgadgets where gadgetbundleid=? "},
            new string[] {"F","ORCL",CLONE_PAGE_TEMPLATE,"insert into ptpagetempgadgets(pagetempid, gadgetid, columnid, topicpos, lastmodified_t) select ? as pagetempid, gadgetid, columnid, topicpos, ? as lastmodified_t from ptpagetempgadgets where pagetempid=? "},
            new string[] {"F","MSSQL",CLONE_PAGE_TEMPLATE,"insert into ptpagetempgadgets(pagetempid, gadgetid, columnid, topicpos, lastmodified_t) select ? as pagetempid, gadgetid, columnid, topicpos, ? as lastmodified_t from ptpagetempgadgets where pagetempid=? "},
            new string[] {"F","DB2",CLONE_PAGE_TEMPLATE,"insert into ptpagetempgadgets(pagetempid, gadgetid, columnid, topicpos, lastmodified_t) select CAST(? AS INTEGER) as pagetempid, gadgetid, columnid, topicpos, ? as lastmodified_t from ptpagetempgadgets where pagetempid=? "},
            new string[] {"F","ORCL",CLONE_COMMUNITY_TEMPLATE,"insert into ptcomtemppagetemps(commtempid, pagetempid, topicpos, lastmodified_t) select ? as commtempid, pagetempid, topicpos, ? as lastmodified_t from ptcomtemppagetemps where commtempid=? "},
            new string[] {"F","MSSQL",CLONE_COMMUNITY_TEMPLATE,"insert into ptcomtemppagetemps(commtempid, pagetempid, topicpos, lastmodified_t) select ? as commtempid, pagetempid, topicpos, ? as lastmodified_t from ptcomtemppagetemps where commtempid=? "},
            new string[] {"F","DB2",CLONE_COMMUNITY_TEMPLATE,"insert into ptcomtemppagetemps(commtempid, pagetempid, topicpos, lastmodified_t) select CAST(? AS INTEGER) as commtempid, pagetempid, topicpos, CAST(? AS TIMESTAMP) as lastmodified_t from ptcomtemppagetemps where commtempid=? "},
            new string[] {"F","ANSI",DEL_MY_COMMUNITIES_BY_USER_GROUP, "DELETE FROM PTMyCommunities WHERE GroupID=?"},
            new string[] {"F","ANSI",QUIT_COMMUNITY, "DELETE FROM PTMyCommunities WHERE GroupID=? AND CommunityID=?"},
            new string[] {"F","ANSI",JOIN_COMMUNITY, "INSERT INTO PTMyCommunities(GroupID, CommunityID, MembershipType) VALUES(?,?,?)"},
            new string[] {"T","ANSI",GET_SITE_MAP_ROOT, "SELECT SiteMapRootID FROM PTCommunities WHERE ObjectID=?"},
            new string[] {"T","ANSI",GET_GROUP_NAME, "SELECT Name FROM PTUserGroups WHERE ObjectID = ?"},
            new string[] {"T","ANSI",USER_COMMUNITY_MEMBERSHIPS, "SELECT MAX(cs.AccessLevel) AS AccessLevel, c.Name, c.IsLocalized, c.ObjectID, mc2.MembershipType FROM PTCommunities c, PTCommSecurity cs, PTVGroupMembership gm, (SELECT MAX(mc.MembershipType) AS MembershipType, mc.CommunityID FROM PTMyCommunities mc, PTVGroupMembership gm WHERE gm.GroupID=mc.GroupID and gm.UserID=? GROUP BY mc.CommunityID) mc2 WHERE gm.GroupID=cs.GroupID and gm.UserID=? AND c.ObjectID=cs.ObjectID AND c.ObjectID=mc2.CommunityID GROUP BY c.Name, c.IsLocalized, c.ObjectID, mc2.MembershipType ORDER BY LOWER(c.Name) ASC"},
            new string[] {"F","ANSI",UPDATE_COMMUNITY_LAST_MODIFIED, "UPDATE PTCommunities SET LastModified=? WHERE ObjectID=?"},
            new string[] {"T","ANSI",QUERY_GROUP_MEMBERS, "SELECT distinct ug.name, LOWER(ug.name), ug.objectid, ug.islocalized, mc.membershiptype FROM ptusergroups ug, ptmycommunities mc, ptvgroupmembership gm, ptobjectsecurity os WHERE mc.communityid=? AND mc.membershiptype>1 AND mc.groupid=ug.objectid AND gm.userid=? AND gm.groupid=os.groupid AND os.classid=2 AND os.objectid=ug.objectid ORDER BY LOWER(ug.name)"},
            new string[] {"T","ANSI",QUERY_USER_MEMBERS, "SELECT DISTINCT u.name, LOWER(u.name), u.objectid, u.islocalized, mc.MembershipType FROM ptmycommunities mc, ptusers u,  ptvgroupmembership gm, ptadminfoldersecurity afs WHERE mc.communityid=? AND mc.membershiptype=1 AND mc.groupid=-u.objectid AND gm.userid=? AND gm.groupid=afs.groupid AND afs.folderid=u.folderid ORDER BY LOWER(u.name)"},
            new string[] {"T","ANSI", QUERY_SUB_COMMUNITIES, "SELECT c2.ObjectID, c2.Name, c2.Description, c2.IsLocalized, c2.FolderID, MAX(cs.AccessLevel) AS AccessLevel FROM PTCommunities c, PTCommunities c2, PTAdminFolders af, PTAdminFolders af2, PTCommSecurity cs, PTVGroupMembership gm WHERE c.ObjectID=? AND c.FolderID=af.FolderID AND af.FolderID=af2.ParentFolderID AND af2.FolderID=c2.FolderID AND c2.ObjectID!=c.ObjectID AND cs.ObjectID=c2.ObjectID AND cs.GroupID=gm.GroupID AND gm.UserID=? GROUP BY c2.ObjectID, c2.Name, c2.Description, c2.IsLocalized, c2.FolderID ORDER BY c2.Name ASC"},
            
            new string[] {"F","ORCL",COPY_DEFAULTPROFILE_COMMUNITYMEMBERSHIP,"INSERT INTO PTMyCommunities(groupid, communityid, membershiptype) (SELECT ? AS groupid, communityid, membershiptype FROM ptmycommunities WHERE groupid=?)"},
            new string[] {"F","MSSQL",COPY_DEFAULTPROFILE_COMMUNITYMEMBERSHIP,"INSERT INTO PTMyCommunities(groupid, communityid, membershiptype) (SELECT ? AS groupid, communityid, membershiptype FROM ptmycommunities WHERE groupid=?)"},
            new string[] {"F","DB2",COPY_DEFAULTPROFILE_COMMUNITYMEMBERSHIP,"INSERT INTO PTMyCommunities(groupid, communityid, membershiptype) (SELECT CAST(? AS INTEGER) AS groupid, communityid, membershiptype FROM ptmycommunities WHERE groupid=?)"},
            new string[] {"F","ANSI",MYPAGES_DEL_MY_COMMUNITIES_BY_USER,"DELETE FROM PTMyCommunities WHERE GroupID=?"},
            new string[] {"F","ANSI",MYPAGES_DEL_MY_COMMUNITIES_BY_COMM,"DELETE FROM PTMyCommunities WHERE CommunityID=?"},
            new string[] {"T","ANSI",MYPAGES_COMMUNITY_QUERY_MEMBERSHIPS,"SELECT c.ObjectID, c.Name, c.Description, c.IsLocalized, mc2.MembershipType FROM PTCommunities c, PTCommSecurity cs, PTVGroupMembership gm, (SELECT MAX(mc.MembershipType) AS MembershipType, mc.CommunityID FROM PTMyCommunities mc, PTVGroupMembership gm WHERE gm.GroupID=mc.GroupID and gm.UserID=? GROUP BY mc.CommunityID) mc2 WHERE gm.GroupID=cs.GroupID and gm.UserID=? AND c.ObjectID=cs.ObjectID AND c.ObjectID=mc2.CommunityID GROUP BY c.ObjectID, c.Name, c.Description, c.IsLocalized, mc2.MembershipType ORDER BY LOWER(c.Name) ASC"},
            new string[] {"T","ANSI",MYPAGES_COMMUNITY_QUERY_AVAILABLE,"SELECT c.Name, c.IsLocalized, c.ObjectID FROM PTCommunities c, (SELECT DISTINCT c.ObjectID FROM PTCommunities c, PTCommSecurity cs, PTVGroupMembership gm WHERE cs.ObjectID=c.ObjectID AND cs.ClassID=512 AND ((cs.GroupID=?) OR  (gm.UserID=? AND cs.GroupID=gm.GroupID )) AND c.ObjectID NOT IN (SELECT c.ObjectID FROM PTCommunities c, PTMyCommunities mc, PTCommSecurity cs, PTVGroupMembership gm WHERE c.ObjectID=mc.CommunityID AND cs.ObjectID=c.ObjectID AND cs.ClassID=512 AND ((mc.GroupID=? AND cs.GroupID=gm.GroupID AND gm.UserID=-mc.GroupID) OR  (mc.GroupID=gm.GroupID AND gm.UserID=? AND cs.GroupID=gm.GroupID ))) ) tmp WHERE tmp.ObjectID=c.ObjectID ORDER BY LOWER(c.Name)"},
            new string[] {"T","ANSI",MYPAGES_QUERY_ALL_NEW_USERS,"SELECT ObjectID From PTUsers WHERE AuthSourceID=?"},
            new string[] {"F","ANSI",MYPAGES_BULK_NEGATIVE_AUTH_SOURCE_ID,"UPDATE PTUsers SET AuthSourceID=-AuthSourceID WHERE  ObjectID >= ? AND ObjectID <= ? AND AuthSourceID = ?  AND ObjectID IN (SELECT UserID from PTVGroupMembership WHERE GroupID = ?)"},
            new string[] {"F","ANSI",MYPAGES_UPDATE_USER_FOLDER_ID,"UPDATE PTUsers SET FolderID=? WHERE AuthSourceID = ?"},
            new string[] {"F","ANSI",MYPAGES_UPDATE_ADMIN_FOLDERID,"UPDATE PTAdminFolderObjects SET FolderID=? WHERE ClassID = ? AND  ObjectID IN (SELECT ObjectID FROM PTUsers WHERE AuthSourceID = ?)"},
            new string[] {"F","ANSI",MYPAGES_MAKE_AUTH_SOURCE_IDS_POSITIVE,"UPDATE PTUsers SET AuthSourceID=? WHERE AuthSourceID=?"},
            new string[] {"F","ANSI",MYPAGES_ADD_USERS_TO_EVERYONE_GROUP,"INSERT INTO PTUserLinks(GroupID, UserID, ISDYNAMIC, ISSTATIC) SELECT {0} As GroupID, ObjectID As UserID, 0, 1 FROM PTUsers WHERE AuthSourceID=?"},
            new string[] {"F","ANSI",MYPAGES_ADD_USERS_TO_OWN_GROUP,"INSERT INTO PTUserLinks(GroupID, UserID, ISDYNAMIC, ISSTATIC) SELECT -ObjectID As GroupID, ObjectID As UserID, 0, 1 FROM PTUsers WHERE AuthSourceID=?"},
            new string[] {"F","ANSI",MYPAGES_ADD_USERS_TO_OWN_GROUP_PART2,"INSERT INTO PTGroupsInGroups(ChildID, ParentID) SELECT -ObjectID As ChildID, -ObjectID As ParentID FROM PTUsers WHERE AuthSourceID=?"},
            new string[] {"T","ANSI",MYPAGES_QUERY_GROUPS_WITH_MANDATORY_TABS,"SELECT mc.GroupID, c.Name, c.IsLocalized, c.ObjectID, c.MandatoryTabOrder FROM PTMyCommunities mc, PTCommunities c, PTCommSecurity cs WHERE cs.GroupID = mc.GroupID AND cs.ObjectID = c.ObjectID AND cs.ClassID=512 AND mc.CommunityID = c.ObjectID AND mc.MembershipType=? ORDER BY mc.GroupID DESC"},
            new string[] {"T","ANSI",MYPAGES_QUERY_GROUPS_WITH_MANDATORY_GADGETS,"SELECT mg.GroupID, g.Name, g.IsLocalized, g.LastModified, g.Alignment, g.GadgetType, g.ObjectID, g.MandatoryOrder, ws.Personalization, m.UUID FROM PTMandGadgets mg, PTGadgets g, PTGadgetSecurity gs, PTWebServices ws, PTMigration m WHERE gs.GroupID = mg.GroupID AND gs.ObjectID = g.ObjectID AND gs.ClassID=43 AND m.ObjectID=g.ObjectID AND m.ClassID=43 AND mg.GadgetID = g.ObjectID AND g.WebServiceID=ws.ObjectID ORDER BY mg.GroupID DESC"},
            new string[] {"F","ANSI",MYPAGES_INSERT_NEW_PAGE,"INSERT INTO PTPages (OBJECTID, FOLDERID, OWNERID, NAME, DESCRIPTION, ISLOCALIZED, LANG, CREATED, LASTMODIFIED, LASTMODIFIEDBY, TOPICPOS, PAGETYPE, PAGETEMPLATEID, INHERITPAGETEMP, NOTDELETABLE) VALUES (?,?,?,?,?,?,?,?,?,?,?,?,?,?,?)"},
            
            new string[] {"F","ANSI",PREFSQL_INSERT_PREF,"INSERT INTO PTPrefs(UserID, GadgetID, PrefClassID, PrefObjectID, PrefName, PrefValueType, PrefValue, PageNumber, LastModified_T) VALUES(?,?,?,?,?,?,{0},0,?)"},
            new string[] {"F","ANSI",PREFSQL_INSERT_PREF_PAGINATED, "INSERT INTO PTPrefs(UserID, GadgetID, PrefClassID, PrefObjectID, PrefName, PrefValueType, PrefValue, PageNumber, LastModified_T) VALUES(?,?,?,?,?,?,?,?,?)"},
            new string[] {"F","ANSI",PREFSQL_DELETE_PREF, "DELETE FROM PTPrefs WHERE UserID=? AND GadgetID=? AND PrefClassID=? AND PrefObjectID=? AND PrefName=?"},
            new string[] {"F","ANSI",PREFSQL_DELETE_PREFS_BY_GADGETID, "DELETE FROM PTPrefs WHERE UserID=? AND GadgetID=? AND PrefClassID=? AND PrefObjectID=?"},
            new string[] {"F","ANSI",PREFSQL_DELETE_ALL_PREFS , "DELETE FROM PTPrefs WHERE UserID=? AND PrefClassID=? AND PrefObjectID=?"},
            new string[] {"F","ANSI",PREFSQL_DELETE_ALL_GADGET_PREFS , "DELETE FROM PTPrefs WHERE GadgetID=?"},
            new string[] {"T","ANSI",PREFSQL_QUERY_PREFS, "SELECT GadgetID, PrefName, PrefValueType, PrefValue, PageNumber FROM PTPrefs WHERE UserID=? AND PrefClassID=? AND PrefObjectID=? ORDER BY PageNumber ASC"},
            new string[] {"F","ANSI",PREFSQL_DELETE_PREFS_BY_GADGET, "DELETE FROM PTPrefs WHERE GadgetID=?"},
            new string[] {"F","ANSI",PREFSQL_DELETE_PREFS_BY_OBJECT_CLASS, "DELETE FROM PTPrefs WHERE PrefClassID=? AND PrefObjectID=?"},
            new string[] {"F","ANSI",PREFSQL_DELETE_PREFS_BY_USER, "DELETE FROM PTPrefs WHERE UserID=?"},
            new string[] {"F","ORCL",PREFSQL_COPY_USER_PREFS, "INSERT INTO PTPrefs(UserID,GadgetID,PrefClassID,PrefObjectID,PrefName,PrefValueType,PrefValue,PageNumber,LastModified_T) (SELECT ? AS UserID,GadgetID,PrefClassID,PrefObjectID,PrefName,PrefValueType,PrefValue,PageNumber,? AS LastModified_T FROM PTPrefs WHERE UserID=? AND PrefClassID=0 AND PrefObjectID=0)"},
            new string[] {"F","MSSQL",PREFSQL_COPY_USER_PREFS, "INSERT INTO PTPrefs(UserID,GadgetID,PrefClassID,PrefObjectID,PrefName,PrefValueType,PrefValue,PageNumber,LastModified_T) (SELECT ? AS UserID,GadgetID,PrefClassID,PrefObjectID,PrefName,PrefValueType,PrefValue,PageNumber,? AS LastModified_T FROM PTPrefs WHERE UserID=? AND PrefClassID=0 AND PrefObjectID=0)"},
            new string[] {"F","DB2",PREFSQL_COPY_USER_PREFS, "INSERT INTO PTPrefs(UserID,GadgetID,PrefClassID,PrefObjectID,PrefName,PrefValueType,PrefValue,PageNumber,LastModified_T) (SELECT CAST(? AS INTEGER) AS UserID,GadgetID,PrefClassID,PrefObjectID,PrefName,PrefValueType,PrefValue,PageNumber, CAST(? AS TIMESTAMP) AS LastModified_T FROM PTPrefs WHERE UserID=? AND PrefClassID=0 AND PrefObjectID=0)"},
            new string[] {"F","MSSQL",PREFSQL_BULK_COPY_USER_PREFS, "INSERT INTO PTPrefs(UserID,GadgetID,PrefClassID,PrefObjectID,PrefName,PrefValueType,PrefValue,PageNumber,LastModified_T) (SELECT a.ObjectID AS UserID,b.GadgetID,b.PrefClassID,b.PrefObjectID,b.PrefName,b.PrefValueType,b.PrefValue,b.PageNumber,? AS LastModified_T FROM PTUsers a, PTPrefs b WHERE a.AuthSourceID=? AND b.UserID=? AND b.PrefClassID=0 AND b.PrefObjectID=0)"},
            new string[] {"F","ORCL",PREFSQL_BULK_COPY_USER_PREFS, "INSERT INTO PTPrefs(UserID,GadgetID,PrefClassID,PrefObjectID,PrefName,PrefValueType,PrefValue,PageNumber,LastModified_T) (SELECT a.ObjectID AS UserID,b.GadgetID,b.PrefClassID,b.PrefObjectID,b.PrefName,b.PrefValueType,b.PrefValue,b.PageNumber,? AS LastModified_T FROM PTUsers a, PTPrefs b WHERE a.AuthSourceID=? AND b.UserID=? AND b.PrefClassID=0 AND b.PrefObjectID=0)"},
            new string[] {"F","DB2",PREFSQL_BULK_COPY_USER_PREFS, "INSERT INTO PTPrefs(UserID,GadgetID,PrefClassID,PrefObjectID,PrefName,PrefValueType,PrefValue,PageNumber,LastModified_T) (SELECT a.ObjectID AS UserID,b.GadgetID,b.PrefClassID,b.PrefObjectID,b.PrefName,b.PrefValueType,b.PrefValue,b.PageNumber,CAST(? AS TIMESTAMP) AS LastModified_T FROM PTUsers a, PTPrefs b WHERE a.AuthSourceID=? AND b.UserID=? AND b.PrefClassID=0 AND b.PrefObjectID=0)"},
            
            new string[] {"T","ANSI",PAGESQL_QUERY_PAGE_GADGETS, "SELECT DISTINCT a.GadgetID AS GadgetID, a.TopicPos AS TopicPos, a.ColumnID AS ColumnID, b.Name, b.Description, b.IsLocalized, b.FolderID, ws.Personalization, b.Alignment, b.GadgetType, b.Flags, 0 AS FromPageTemplate FROM PTPageGadgets a, {oj PTGadgets b LEFT OUTER JOIN PTWebServices ws ON b.WebServiceID=ws.ObjectID}, PTGadgetSecurity os, PTVGroupMembership gm WHERE a.GadgetID=b.ObjectID AND a.PageID=? AND b.ObjectID=os.ObjectID AND os.ClassID=43 AND os.GroupID=gm.GroupID AND gm.UserID=? ORDER BY a.TopicPos ASC"},
            new string[] {"T","ANSI",PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGETS, "SELECT a.GadgetID, (a.TopicPos + 500) AS TOPICPOS, a.ColumnID, b.Name, b.Description, b.IsLocalized, b.FolderID, ws1.Personalization, b.Alignment, b.GadgetType, b.Flags, 0 AS FromPageTemplate FROM PTPageGadgets a, {oj PTGadgets b LEFT OUTER JOIN PTWebServices ws1 ON b.WebServiceID=ws1.ObjectID}, PTGadgetSecurity os1, PTVGroupMembership gm1 WHERE a.GadgetID=b.ObjectID AND a.PageID=? AND b.ObjectID=os1.ObjectID AND os1.ClassID=43 AND os1.GroupID=gm1.GroupID AND gm1.UserID=? UNION SELECT c.GadgetID, c.TopicPos AS TOPICPOS, c.ColumnID, d.Name, d.Description, d.IsLocalized, d.FolderID, ws2.Personalization, d.Alignment, d.GadgetType, d.Flags, 1 AS FromPageTemplate FROM PTPageTempGadgets c, {oj PTGadgets d LEFT OUTER JOIN PTWebServices ws2 ON d.WebServiceID=ws2.ObjectID}, PTPages e, PTGadgetSecurity os2, PTVGroupMembership gm2 WHERE c.GadgetID=d.ObjectID AND e.ObjectID=? AND e.PageTemplateID=c.PageTempID AND d.ObjectID=os2.ObjectID AND os2.ClassID=43 AND os2.GroupID=gm2.GroupID AND gm2.UserID=? ORDER BY TOPICPOS ASC"},
            
            new string[] {"T","ANSI",PAGESQL_QUERY_PAGE_GADGET_IDS,"SELECT DISTINCT a.GadgetID, a.TopicPos, a.ColumnID, b.LastModified, b.Name, b.IsLocalized, b.Alignment, b.GadgetType, b.Flags, 0 AS FromPageTemplate FROM PTPageGadgets a, PTGadgets b, PTGadgetSecurity os, PTVGroupMembership gm WHERE a.GadgetID=b.ObjectID AND a.PageID=? AND b.ObjectID=os.ObjectID AND os.ClassID=43 AND os.GroupID=gm.GroupID AND gm.UserID=? ORDER BY a.TopicPos ASC"},
            new string[] {"T","ANSI",PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS, "SELECT a.GadgetID, (a.TopicPos + 500) AS TOPICPOS, a.ColumnID, b.LastModified, b.Name, b.IsLocalized, b.Alignment, b.GadgetType, b.Flags, 0 AS FromPageTemplate FROM PTPageGadgets a, PTGadgets b, PTGadgetSecurity os1, PTVGroupMembership gm1 WHERE a.GadgetID=b.ObjectID AND a.PageID=? AND b.ObjectID=os1.ObjectID AND os1.ClassID=43 AND os1.GroupID=gm1.GroupID AND gm1.UserID=? UNION SELECT c.GadgetID, c.TopicPos AS TOPICPOS, c.ColumnID, d.LastModified, d.Name, d.IsLocalized, d.Alignment, d.GadgetType, d.Flags, 1 AS FromPageTemplate FROM PTPageTempGadgets c, PTGadgets d, PTPages e, PTGadgetSecurity os2, PTVGroupMembership gm2 WHERE c.GadgetID=d.ObjectID AND e.ObjectID=? AND e.PageTemplateID=c.PageTempID AND d.ObjectID=os2.ObjectID AND os2.ClassID=43 AND os2.GroupID=gm2.GroupID AND gm2.UserID=? ORDER BY TOPICPOS ASC"},
            
            new string[] {"T","ORCL",PAGESQL_QUERY_PAGE_GADGET_IDS_OF_USER_INTERFACE,"SELECT DISTINCT a.GadgetID, a.TopicPos, a.ColumnID, b.LastModified, b.Name, b.IsLocalized, b.Alignment, b.GadgetType, b.Flags, 0 AS FromPageTemplate FROM PTPageGadgets a, {oj PTGadgets b LEFT OUTER JOIN PTWebServices ws ON b.WebServiceID=ws.ObjectID}, PTGadgetSecurity os, PTVGroupMembership gm WHERE a.GadgetID=b.ObjectID AND a.PageID=? AND b.ObjectID=os.ObjectID AND os.ClassID=43 AND os.GroupID=gm.GroupID AND gm.UserID=? AND ws.UserInterfaces LIKE ? {ESCAPE N'~'} ORDER BY a.TopicPos ASC"},
            new string[] {"T","MSSQL",PAGESQL_QUERY_PAGE_GADGET_IDS_OF_USER_INTERFACE,"SELECT DISTINCT a.GadgetID, a.TopicPos, a.ColumnID, b.LastModified, b.Name, b.IsLocalized, b.Alignment, b.GadgetType, b.Flags, 0 AS FromPageTemplate FROM PTPageGadgets a, {oj PTGadgets b LEFT OUTER JOIN PTWebServices ws ON b.WebServiceID=ws.ObjectID}, PTGadgetSecurity os, PTVGroupMembership gm WHERE a.GadgetID=b.ObjectID AND a.PageID=? AND b.ObjectID=os.ObjectID AND os.ClassID=43 AND os.GroupID=gm.GroupID AND gm.UserID=? AND ws.UserInterfaces LIKE ? {ESCAPE N'~'} ORDER BY a.TopicPos ASC"},
            new string[] {"T","DB2",PAGESQL_QUERY_PAGE_GADGET_IDS_OF_USER_INTERFACE,"SELECT DISTINCT a.GadgetID, a.TopicPos, a.ColumnID, b.LastModified, b.Name, b.IsLocalized, b.Alignment, b.GadgetType, b.Flags, 0 AS FromPageTemplate FROM PTPageGadgets a, {oj PTGadgets b LEFT OUTER JOIN PTWebServices ws ON b.WebServiceID=ws.ObjectID}, PTGadgetSecurity os, PTVGroupMembership gm WHERE a.GadgetID=b.ObjectID AND a.PageID=? AND b.ObjectID=os.ObjectID AND os.ClassID=43 AND os.GroupID=gm.GroupID AND gm.UserID=? AND ws.UserInterfaces LIKE ? ESCAPE '~' ORDER BY a.TopicPos ASC"},

            new string[] {"T","ORCL",PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS_OF_USER_INTERFACE,"SELECT a.GadgetID, (a.TopicPos + 500) AS TOPICPOS, a.ColumnID, b.LastModified, b.Name, b.IsLocalized, b.Alignment, b.GadgetType, b.Flags, 0 AS FromPageTemplate FROM PTPageGadgets a, {oj PTGadgets b LEFT OUTER JOIN PTWebServices ws1 ON b.WebServiceID=ws1.ObjectID}, PTGadgetSecurity os1, PTVGroupMembership gm1 WHERE a.GadgetID=b.ObjectID AND a.PageID=? AND b.ObjectID=os1.ObjectID AND os1.ClassID=43 AND os1.GroupID=gm1.GroupID AND gm1.UserID=? AND ws1.UserInterfaces LIKE ? {ESCAPE N'~'} UNION SELECT c.GadgetID, c.TopicPos AS TOPICPOS, c.ColumnID, d.LastModified, d.Name, d.IsLocalized, d.Alignment, d.GadgetType, d.Flags, 1 AS FromPageTemplate FROM PTPageTempGadgets c,  {oj PTGadgets d LEFT OUTER JOIN PTWebServices ws2 ON d.WebServiceID=ws2.ObjectID}, PTPages e, PTGadgetSecurity os2, PTVGroupMembership gm2 WHERE c.GadgetID=d.ObjectID AND e.ObjectID=? AND e.PageTemplateID=c.PageTempID AND d.ObjectID=os2.ObjectID AND os2.ClassID=43 AND os2.GroupID=gm2.GroupID AND gm2.UserID=? AND ws2.UserInterfaces LIKE ? {ESCAPE N'~'} ORDER BY TOPICPOS ASC"},
            new string[] {"T","MSSQL",PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS_OF_USER_INTERFACE,"SELECT a.GadgetID, (a.TopicPos + 500) AS TOPICPOS, a.ColumnID, b.LastModified, b.Name, b.IsLocalized, b.Alignment, b.GadgetType, b.Flags, 0 AS FromPageTemplate FROM PTPageGadgets a, {oj PTGadgets b LEFT OUTER JOIN PTWebServices ws1 ON b.WebServiceID=ws1.ObjectID}, PTGadgetSecurity os1, PTVGroupMembership gm1 WHERE a.GadgetID=b.ObjectID AND a.PageID=? AND b.ObjectID=os1.ObjectID AND os1.ClassID=43 AND os1.GroupID=gm1.GroupID AND gm1.UserID=? AND ws1.UserInterfaces LIKE ? {ESCAPE N'~'} UNION SELECT c.GadgetID, c.TopicPos AS TOPICPOS, c.ColumnID, d.LastModified, d.Name, d.IsLocalized, d.Alignment, d.GadgetType, d.Flags, 1 AS FromPageTemplate FROM PTPageTempGadgets c,  {oj PTGadgets d LEFT OUTER JOIN PTWebServices ws2 ON d.WebServiceID=ws2.ObjectID}, PTPages e, PTGadgetSecurity os2, PTVGroupMembership gm2 WHERE c.GadgetID=d.ObjectID AND e.ObjectID=? AND e.PageTemplateID=c.PageTempID AND d.ObjectID=os2.ObjectID AND os2.ClassID=43 AND os2.GroupID=gm2.GroupID AND gm2.UserID=? AND ws2.UserInterfaces LIKE ? {ESCAPE N'~'} ORDER BY TOPICPOS ASC"},
            new string[] {"T","DB2",PAGESQL_QUERY_PAGE_AND_TEMPLATE_GADGET_IDS_OF_USER_INTERFACE,"SELECT a.GadgetID, (a.TopicPos + 500) AS TOPICPOS, a.ColumnID, b.LastModified, b.Name, b.IsLocalized, b.Alignment, b.GadgetType, b.Flags, 0 AS FromPageTemplate FROM PTPageGadgets a, {oj PTGadgets b LEFT OUTER JOIN PTWebServices ws1 ON b.WebServiceID=ws1.ObjectID}, PTGadgetSecurity os1, PTVGroupMembership gm1 WHERE a.GadgetID=b.ObjectID AND a.PageID=? AND b.ObjectID=os1.ObjectID AND os1.ClassID=43 AND os1.GroupID=gm1.GroupID AND gm1.UserID=? AND ws1.UserInterfaces LIKE ? ESCAPE '~' UNION SELECT c.GadgetID, c.TopicPos AS TOPICPOS, c.ColumnID, d.LastModified, d.Name, d.IsLocalized, d.Alignment, d.GadgetType, d.Flags, 1 AS FromPageTemplate FROM PTPageTempGadgets c,  {oj PTGadgets d LEFT OUTER JOIN PTWebServices ws2 ON d.WebServiceID=ws2.ObjectID}, PTPages e, PTGadgetSecurity os2, PTVGroupMembership gm2 WHERE c.GadgetID=d.ObjectID AND e.ObjectID=? AND e.PageTemplateID=c.PageTempID AND d.ObjectID=os2.ObjectID AND os2.ClassID=43 AND os2.GroupID=gm2.GroupID AND gm2.UserID=? AND ws2.UserInterfaces LIKE ? ESCAPE '~' ORDER BY TOPICPOS ASC"},
            
            new string[] {"F","ANSI",PAGESQL_DELETE_GADGETS_BY_PAGE,"DELETE FROM PTPageGadgets WHERE PageID=?"},
            new string[] {"F","ANSI",PAGESQL_INSERT_GADGET,"INSERT INTO PTPageGadgets(TOPICPOS, COLUMNID, GADGETID, PAGEID) VALUES(?,?,?,?)"},
            new string[] {"F","ANSI",PAGESQL_REMOVE_SINGLE_GADGET,"DELETE FROM PTPageGadgets WHERE GadgetID=? AND PageID=?"},
            new string[] {"T","ANSI",PAGESQL_QUERY_MAX_GADGET_TOPIC_POS,"SELECT MAX(TopicPos) AS TOPICPOS FROM PTPageGadgets WHERE PageID=? AND ColumnID=?"},
            new string[] {"F","ANSI",PAGESQL_DEL_GADGETS_FROM_COLUMN,"DELETE FROM PTPageGadgets WHERE PageID=? AND ColumnID=? {0}"},
            new string[] {"F","ORCL",PAGESQL_COPY_USER_GADGETS,"INSERT INTO PTPageGadgets(PageID,GadgetID,ColumnID,TopicPos,LastModified_T) (SELECT ? AS PageID,GadgetID,ColumnID,TopicPos,? AS LastModified_T FROM PTPageGadgets WHERE PageID=?)"},
            new string[] {"F","MSSQL",PAGESQL_COPY_USER_GADGETS,"INSERT INTO PTPageGadgets(PageID,GadgetID,ColumnID,TopicPos,LastModified_T) (SELECT ? AS PageID,GadgetID,ColumnID,TopicPos,? AS LastModified_T FROM PTPageGadgets WHERE PageID=?)"},
            new string[] {"F","DB2",PAGESQL_COPY_USER_GADGETS,"INSERT INTO PTPageGadgets(PageID,GadgetID,ColumnID,TopicPos,LastModified_T) (SELECT CAST(? AS INTEGER) AS PageID,GadgetID,ColumnID,TopicPos, CAST(? AS TIMESTAMP) AS LastModified_T FROM PTPageGadgets WHERE PageID=?)"},
            new string[] {"F","ORCL",PAGESQL_COPY_TEMPLATE_GADGETS,"INSERT INTO PTPageGadgets(PageID,GadgetID,ColumnID,TopicPos,LastModified_T) (SELECT ? AS PageID, pg.GadgetID, pg.ColumnID, (pg.TopicPos + 500) AS TOPICPOS, ? AS LastModified_T FROM PTPageGadgets pg WHERE pg.PageID=? UNION SELECT ? AS PageID, ptg.GadgetID, ptg.ColumnID, ptg.TopicPos AS TOPICPOS, ? AS LastModified_T FROM PTPageTempGadgets ptg WHERE ptg.PageTempID=?)"},
            new string[] {"F","MSSQL",PAGESQL_COPY_TEMPLATE_GADGETS,"INSERT INTO PTPageGadgets(PageID,GadgetID,ColumnID,TopicPos,LastModified_T) (SELECT ? AS PageID, pg.GadgetID, pg.ColumnID, (pg.TopicPos + 500) AS TOPICPOS, ? AS LastModified_T FROM PTPageGadgets pg WHERE pg.PageID=? UNION SELECT ? AS PageID, ptg.GadgetID, ptg.ColumnID, ptg.TopicPos AS TOPICPOS, ? AS LastModified_T FROM PTPageTempGadgets ptg WHERE ptg.PageTempID=?)"},
            new string[] {"F","DB2",PAGESQL_COPY_TEMPLATE_GADGETS,"INSERT INTO PTPageGadgets(PageID,GadgetID,ColumnID,TopicPos,LastModified_T) (SELECT CAST(? AS INTEGER) AS PageID, pg.GadgetID, pg.ColumnID, (pg.TopicPos + 500) AS TOPICPOS, CAST(? AS TIMESTAMP) AS LastModified_T FROM PTPageGadgets pg WHERE pg.PageID=? UNION SELECT CAST(? AS INTEGER) AS PageID, ptg.GadgetID, ptg.ColumnID, ptg.TopicPos AS TOPICPOS, CAST(? AS TIMESTAMP) AS LastModified_T FROM PTPageTempGadgets ptg WHERE ptg.PageTempID=?)"},
            new string[] {"T","ANSI",PAGESQL_QUERY_PAGE_NOTDELETABLE,"SELECT NotDeletable, MarkedForDelete FROM PTPages Where ObjectID = ?"},
            new string[] {"T","ANSI",PAGESQL_QUERY_PAGE_LAST_MODIFIED,"SELECT LastModified FROM PTPages Where ObjectID = ?"},
            new string[] {"F","ANSI",PAGESQL_UPDATE_LAST_MODIFIED,"UPDATE PTPages SET LastModified=? WHERE ObjectID=?"},
            new string[] {"T","ANSI",PAGESQL_GET_FOLDERID_FROM_PAGE,"SELECT FolderID FROM PTPages WHERE ObjectID=?"},
            new string[] {"T","ANSI",PAGESQL_GET_TOPICPOS_IN_CONTAINER,"SELECT TopicPos FROM PTPages WHERE FolderID=? ORDER BY TopicPos DESC"},
            new string[] {"F","ANSI",PAGESQL_MAKE_PAGES_DELETABLE,"UPDATE PTPages SET NotDeletable=0 WHERE FolderID=?"},
            new string[] {"T","ANSI",PAGESQL_GET_COMMUNITIES_HAVE_SAME_COMM_TEMP,"SELECT c2.ObjectID AS NewCommunityID FROM PTPages p, PTCommunities c, PTCommunities c2 WHERE p.ObjectID=? AND p.FolderID=c.FolderID AND c2.FolderID=? AND c.CommTempID=c2.CommTempID"},
            new string[] {"T","ANSI",PAGESQL_GET_COMM_HAS_PAGE_FROM_COMM_TEMP_ALREADY,"SELECT p.ObjectID FROM PTPages p WHERE p.FolderID=? AND p.PageTemplateID=? AND p.NotDeletable=1"},
            new string[] {"T","ANSI",PAGESQL_GET_PAGE_COUNT_IN_FOLDER,"SELECT COUNT(p.ObjectID) FROM PTPages p WHERE p.FolderID=?"},
            new string[] {"F","ORCL",PAGESQL_COPY_PORTLETS_FROM_ONE_PAGE_TO_ANOTHER,"INSERT INTO PTPageGadgets(PageID,GadgetID,ColumnID,TopicPos,LastModified_T) (SELECT ? AS PageID,pg.GadgetID,pg.ColumnID,pg.TopicPos,? AS LastModified_T FROM PTPageGadgets pg WHERE pg.PageID=?)"},
            new string[] {"F","MSSQL",PAGESQL_COPY_PORTLETS_FROM_ONE_PAGE_TO_ANOTHER,"INSERT INTO PTPageGadgets(PageID,GadgetID,ColumnID,TopicPos,LastModified_T) (SELECT ? AS PageID,pg.GadgetID,pg.ColumnID,pg.TopicPos,? AS LastModified_T FROM PTPageGadgets pg WHERE pg.PageID=?)"},
            new string[] {"F","DB2",PAGESQL_COPY_PORTLETS_FROM_ONE_PAGE_TO_ANOTHER,"INSERT INTO PTPageGadgets(PageID,GadgetID,ColumnID,TopicPos,LastModified_T) (SELECT CAST(? AS INTEGER) AS PageID,pg.GadgetID,pg.ColumnID,pg.TopicPos, CAST(? AS TIMESTAMP) AS LastModified_T FROM PTPageGadgets pg WHERE pg.PageID=?)"},
            new string[] {"F","ANSI",PAGESQL_UPDATE_SETTINGS,"UPDATE PTPages SET Name=?, Description=?, IsLocalized=?, PrimaryLang=?, LastModified=? WHERE ObjectID=?"},
            new string[] {"F","ANSI",PAGESQL_DELETE_LOCALIZATIONS,"DELETE FROM PTLocalizations WHERE ClassID=514 AND ItemID=?"},
            new string[] {"F","ANSI",PAGESQL_COPY_LOCALIZATIONS_FROM_ONE_PAGE_TO_ANOTHER,"INSERT INTO PTLocalizations (ClassID,ItemID,StringID,Lang,LocalString,LastModified,Deleted) (SELECT ClassID,?,StringID,Lang,LocalString,?,Deleted FROM PTLocalizations WHERE ClassID=514 AND ItemID=?)"},
            new string[] {"F","ANSI",PAGESQL_UPDATE_PORTLET_TOPICPOS,"UPDATE PTPageGadgets SET TOPICPOS=? WHERE COLUMNID=? AND GADGETID=? AND PAGEID=?"},
            new string[] {"F","ANSI",PAGESQL_FIND_PORTLETS_NOACCESS,"SELECT a.GadgetID FROM PTPageGadgets a WHERE PageID=? AND COLUMNID=? AND NOT EXISTS (SELECT 1 FROM PTGadgetSecurity os, PTVGroupMembership gm WHERE a.GadgetID=os.ObjectID AND os.ClassID=43 AND os.GroupID=gm.GroupID AND gm.UserID=?)"},
            
            new string[] {"T","ANSI",SUBPORTALSQL_QUERY_SUBPORTAL_FOLDERS,"SELECT FolderID, Name, IsLocalized FROM PTAdminFolders WHERE FolderType =?"},
            new string[] {"F","ANSI",SUBPORTALSQL_UPDATE_ADMIN_FOLDERS_ON_SUBPORTAL_DELETE,"UPDATE PTAdminFolders SET FolderType = ? WHERE FolderType = ?"},

            new string[] {"F","ANSI",INVITATIONSQL_DELETECURINVITES,"DELETE FROM PTCurrentInvites WHERE InvitationID=?"},
            new string[] {"T","ANSI",INVITATIONSQL_QUERYINVITATIONCODES,"SELECT InvitationCode, NumInvites, ExpirationDate, Name FROM PTCurrentInvites WHERE InvitationID=?"},
            new string[] {"T","ANSI",INVITATIONSQL_QUERYDEFPROFILENAME,"SELECT Name FROM PTUsers Where ObjectID = ?"},
            new string[] {"F","ANSI",INVITATIONSQL_CREATEINVITATIONCODE,"INSERT INTO PTCurrentInvites(InvitationID,ExpirationDate,NumInvites,InvitationCode,Name) VALUES(?,?,?,?,?)"},
            new string[] {"F","ANSI",INVITATIONSQL_UPDATENEXTINVITENUM,"Update PTCurrentInvites SET NumInvites = NumInvites - 1 WHERE InvitationCode=?"},
	        new string[] {"T","ANSI",INVITATIONSQL_SELECTNEXTINVITENUM,"SELECT NumInvites, InvitationID, ExpirationDate FROM PTCurrentInvites WHERE InvitationCode=?"},
            new string[] {"F","ANSI",INVITATIONSQL_REINCREMENTINVITENUM,"Update PTCurrentInvites SET NumInvites = NumInvites + 1 WHERE InvitationCode=?"},
            new string[] {"F","ANSI",INVITATIONSQL_DELETECURRENTINVITES,"DELETE FROM PTCurrentInvites WHERE InvitationID=?"},
            new string[] {"F","ANSI",INVITATIONSQL_CLEANEXPIREDINVITATIONS,"DELETE FROM PTCurrentInvites WHERE ExpirationDate < ? OR NumInvites <= 0"},
            
            new string[] {"T","ANSI",COMMUNITYMANSQL_QUERY_COMMUNITIES_FOR_GADGET, "SELECT DISTINCT comm.ObjectID, comm.Name FROM PTVGroupMembership gm, (SELECT DISTINCT cm.ObjectID, cm.Name, cs.GroupID FROM PTPageTempGadgets ptg, PTPages p, PTCommunities cm, PTCommSecurity cs WHERE ptg.GadgetID=? AND ptg.PageTempID=p.PageTemplateID AND p.FolderID=cm.FolderID AND cm.ObjectID=cs.ObjectID UNION SELECT DISTINCT cm.ObjectID, cm.Name, cs.GroupID FROM PTPageGadgets pg, PTPages p, PTCommunities cm, PTCommSecurity cs WHERE\tpg.GadgetID = ? AND pg.PageID=p.ObjectID AND p.FolderID=cm.FolderID AND\tcm.ObjectID=cs.ObjectID UNION SELECT DISTINCT cm.ObjectID, cm.Name, cs.GroupID FROM PTPageGadgets pg, PTCommunities cm, PTCommSecurity cs WHERE pg.GadgetID = ? AND ((cm.HeaderID = pg.GadgetID) OR (cm.FooterID = pg.GadgetID)) AND cm.ObjectID=cs.ObjectID UNION SELECT DISTINCT cm.ObjectID, cm.Name, cs.GroupID FROM PTGadgets cg, PTCommunities cm, PTCommSecurity cs WHERE cg.ObjectID = ? AND ((cm.HeaderID = cg.ObjectID) OR (cm.FooterID = cg.ObjectID)) AND cm.ObjectID=cs.ObjectID UNION SELECT DISTINCT cm.ObjectID, cm.Name, cs.GroupID FROM PTCommTemplates ptg, PTCommunities cm, PTCommSecurity cs WHERE\tcm.commtempid = ptg.ObjectID AND ((ptg.HeaderID = ?) OR (ptg.FooterID = ?)) AND\tcm.ObjectID=cs.ObjectID ) comm WHERE comm.GroupID=gm.GroupID AND gm.UserID=?"},
            new string[] {"T","ANSI",COMMUNITYMANSQL_QUERY_COMMUNITIES_FOR_HEADER_GADGET, "SELECT ObjectID FROM PTCommunities WHERE HeaderID=? OR HeaderID=-?"},
            new string[] {"T","ANSI",COMMUNITYMANSQL_QUERY_COMMUNITY_ID_FROM_PAGE_ID, "SELECT c.ObjectID AS ObjectID FROM PTPages p, PTCommunities c WHERE p.ObjectID=? AND p.FolderID=c.FolderID"},
            new string[] {"T","ANSI",COMMUNITYMANSQL_QUERY_DELETING_FOLDER,"SELECT DeletingFolder, FolderID FROM PTCommunities WHERE ObjectID=?"},
            new string[] {"F","ANSI",COMMUNITYMANSQL_UPDATE_DELETING_FOLDER,"UPDATE PTCommunities SET DeletingFolder=1 WHERE ObjectID=?"},
            
            new string[] {"T","ORCL",SITEMAP_QUERY_SUB_FOLDERS,"SELECT MAX(os.AccessLevel), smf.ObjectID, smf.Name, smf.Description, smf.IsLocalized, smf.ParentFolderID, smf.GID As FolderLevel, smf.GID FROM PTSiteMapFolders smf, PTObjectSecurity os, PTVGroupMembership gm WHERE Gid LIKE ? {ESCAPE N'~'} AND Gid NOT LIKE ? {ESCAPE N'~'} AND gm.GroupID=os.GroupID and os.ObjectID=smf.ObjectID and os.ClassID=515 and gm.UserID=? GROUP BY smf.ObjectID, smf.Name, smf.Description, smf.IsLocalized, smf.ParentFolderID, smf.GID ORDER BY smf.GID ASC "},
            new string[] {"T","MSSQL",SITEMAP_QUERY_SUB_FOLDERS,"SELECT MAX(os.AccessLevel), smf.ObjectID, smf.Name, smf.Description, smf.IsLocalized, smf.ParentFolderID, smf.GID As FolderLevel, smf.GID FROM PTSiteMapFolders smf, PTObjectSecurity os, PTVGroupMembership gm WHERE Gid LIKE ? {ESCAPE N'~'} AND Gid NOT LIKE ? {ESCAPE N'~'} AND gm.GroupID=os.GroupID and os.ObjectID=smf.ObjectID and os.ClassID=515 and gm.UserID=? GROUP BY smf.ObjectID, smf.Name, smf.Description, smf.IsLocalized, smf.ParentFolderID, smf.GID ORDER BY smf.GID ASC "},
            new string[] {"T","DB2",SITEMAP_QUERY_SUB_FOLDERS,"SELECT MAX(os.AccessLevel), smf.ObjectID, smf.Name, smf.Description, smf.IsLocalized, smf.ParentFolderID, smf.GID As FolderLevel, smf.GID FROM PTSiteMapFolders smf, PTObjectSecurity os, PTVGroupMembership gm WHERE Gid LIKE ? ESCAPE '~' AND Gid NOT LIKE ? ESCAPE '~' AND gm.GroupID=os.GroupID and os.ObjectID=smf.ObjectID and os.ClassID=515 and gm.UserID=? GROUP BY smf.ObjectID, smf.Name, smf.Description, smf.IsLocalized, smf.ParentFolderID, smf.GID ORDER BY smf.GID ASC "},
            new string[] {"F","ANSI",SITEMAP_DELETE_LINK,"DELETE FROM PTSiteMapLinks WHERE ObjectID=? AND ParentFolderID=?"},
            new string[] {"T","ANSI",SITEMAP_OPEN_LINK,"SELECT Name, Description, LinkURL, GID, LinkClassID, LinkObjectID, LinkPageID FROM PTSiteMapLinks WHERE ObjectID=? AND ParentFolderID=?"},
            new string[] {"T","ORCL",SITEMAP_QUERY_SUBFOLDERS_RECURSIVE,"SELECT ObjectID FROM PTSiteMapFolders WHERE GID LIKE ? {ESCAPE N'~'} ORDER BY GID DESC"},
            new string[] {"T","MSSQL",SITEMAP_QUERY_SUBFOLDERS_RECURSIVE,"SELECT ObjectID FROM PTSiteMapFolders WHERE GID LIKE ? {ESCAPE N'~'} ORDER BY GID DESC"},
            new string[] {"T","DB2",SITEMAP_QUERY_SUBFOLDERS_RECURSIVE,"SELECT ObjectID FROM PTSiteMapFolders WHERE GID LIKE ? ESCAPE '~' ORDER BY GID DESC"},
            new string[] {"T","ANSI",SITEMAP_GET_PARENT_NAMES,"SELECT Name, ObjectID FROM PTSiteMapFolders WHERE ObjectID IN ({0})"},
            new string[] {"T","ANSI",SITEMAP_CHECK_FOR_PARENT_FOLDER,"Select ObjectID from PTSiteMapFolders Where ObjectID=?"},
            new string[] {"F","ANSI",SITEMAP_CREATE_WEB_LINK,"INSERT INTO PTSiteMapLinks(ObjectID, Name, Description, ParentFolderID, LinkURL, GID, LinkClassID, LinkObjectID, LinkPageID ) VALUES(?,?,{0},?,?,?,?,?,?)"},
            new string[] {"F","ANSI",SITEMAP_CREATE_DALRILIA_OBJECT_LINK,"INSERT INTO PTSiteMapLinks(ObjectID, ParentFolderID, GID, LinkClassID, LinkObjectID, LinkPageID) VALUES(?,?,?,?,?,?)"},
            new string[] {"F","ANSI",SITEMAP_UPDATE_WEB_LINK,"UPDATE PTSiteMapLinks Set Name=?, Description={0}, ParentFolderID=?, LinkURL=?, GID=?, LinkClassID=? WHERE ObjectID=?"},
            new string[] {"F","ANSI",SITEMAP_UPDATE_DALRILIA_OBJECT_LINK,"UPDATE PTSiteMapLinks Set ParentFolderID=?, GID=?, LinkClassID=?, LinkObjectID=?, LinkPageID=? WHERE ObjectID=?"},
    		new string[] {"F","ANSI",SITEMAP_UPDATE_GID_FOR_LINK,"UPDATE PTSiteMapLinks SET PTSiteMapLinks.GID= (SELECT smf.GID FROM PTSiteMapFolders smf WHERE PTSiteMapLinks.ObjectID=? and PTSiteMapLinks.ParentFolderID = smf.ObjectID) WHERE PTSiteMapLinks.ObjectID=?"},
            new string[] {"T","ANSI",SITEMAP_SELECT_MY_GID,"Select GID From PTSiteMapLinks Where ObjectID=?"},
            new string[] {"T","ANSI",SITEMAP_GET_SITE_MAP_LINKS,"select sm.objectid, sm.gid, sm.name, sm.description, sm.linkclassid, sm.linkobjectid, sm.linkpageid, sm.linkurl, 0 as islocalized, 51 As groupid, 1 as accesslevel from ptsitemaplinks sm where sm.linkclassid=517 and sm.parentfolderid=? UNION ALL select sm.objectid, sm.gid, p.name, p.description, 514, sm.linkpageid, sm.linkobjectid, sm.linkurl, p.islocalized, ps.groupid, ps.accesslevel  from ptsitemaplinks sm, ptpagesecurity ps, ptcommunities c, ptpages p where sm.linkclassid=512 and sm.linkobjectid=c.objectid and sm.linkpageid=p.objectid and p.objectid=ps.objectid and sm.parentfolderid=? UNION ALL select sm.objectid, sm.gid, c.name, c.description, sm.linkclassid, sm.linkobjectid, sm.linkpageid, sm.linkurl, c.islocalized, cs.groupid, cs.accesslevel  from ptsitemaplinks sm, ptcardsecurity cs, ptcards c where sm.linkclassid=18 and sm.linkobjectid=c.objectid and sm.linkobjectid=cs.objectid and sm.parentfolderid=? UNION ALL select sm.objectid, sm.gid, f.name, f.description, sm.linkclassid, sm.linkobjectid, sm.linkpageid, sm.linkurl, f.islocalized, fs.groupid, fs.accesslevel from ptsitemaplinks sm, ptfoldersecurity fs, ptfolders f where sm.linkclassid=17 and sm.linkobjectid=f.objectid and sm.linkobjectid=fs.objectid and sm.parentfolderid=? UNION ALL select sm.objectid, sm.gid, u.name, u.description, sm.linkclassid, sm.linkobjectid, sm.linkpageid, sm.linkurl, u.islocalized, afs.groupid, afs.accesslevel from ptsitemaplinks sm, ptadminfoldersecurity afs, ptusers u where sm.linkclassid=1 and sm.linkobjectid=u.objectid and u.folderid=afs.folderid and sm.parentfolderid=? order by objectid"},
            new string[] {"T","ANSI",SITEMAP_GET_COMMUNITIES_WITH_ACLS,"SELECT c.ObjectID, c.Name, c.Description, cs.GroupID, cs.AccessLevel FROM PTCommunities c, PTCommSecurity cs WHERE c.ObjectID IN ({0}) AND c.ObjectID=cs.ObjectID"},
            new string[] {"T","ANSI",SITEMAP_GET_SUBFOLDERS,"select smf.objectid, smf.name, smf.description, smf.islocalized, os.groupid, os.accesslevel from ptsitemapfolders smf, ptobjectsecurity os where smf.parentfolderid=? and smf.objectid=os.objectid and os.classid=515 order by smf.objectid"},
            new string[] {"F","ANSI",SITEMAP_OM_DELETE_FOLDER_LINKS,"DELETE FROM PTSiteMapLinks WHERE ParentFolderID=?"},
            new string[] {"F","ANSI",SITEMAP_OM_UPDATE_SITEMAP_GID,"UPDATE PTSiteMapFolders SET GID=? WHERE ObjectID=?"},
            new string[] {"F","ANSI",SITEMAP_OM_UPDATE_SITEMAP_GID_PARENTFOLDERID,"UPDATE PTSiteMapFolders SET GID=?, ParentFolderID=? WHERE ObjectID=?"},
            new string[] {"F","ORCL",SITEMAP_OM_MOVE_SITEMAP_FOLDER,"update ptsitemapfolders set GID = replace(GID, ?, ?) where GID like ? {ESCAPE N'~'}"},
            new string[] {"F","MSSQL",SITEMAP_OM_MOVE_SITEMAP_FOLDER,"update ptsitemapfolders set GID = replace(GID, ?, ?) where GID like ? {ESCAPE N'~'}"},
            new string[] {"F","DB2",SITEMAP_OM_MOVE_SITEMAP_FOLDER,"update ptsitemapfolders set GID = replace(GID, ?, ?) where GID like ? ESCAPE '~'"},
            new string[] {"F","ANSI",SITEMAP_OM_UPDATE_PARENT_FOLDER_ID,"update ptsitemapfolders set ParentFolderID = ? where ObjectID = ?"},
            new string[] {"F","ORCL",SITEMAP_OM_MOVE_SITEMAP_LINKS,"update ptsitemaplinks set GID = replace(GID, ?, ?) where GID like ? {ESCAPE N'~'}"},
            new string[] {"F","MSSQL",SITEMAP_OM_MOVE_SITEMAP_LINKS,"update ptsitemaplinks set GID = replace(GID, ?, ?) where GID like ? {ESCAPE N'~'}"},
            new string[] {"F","DB2",SITEMAP_OM_MOVE_SITEMAP_LINKS,"update ptsitemaplinks set GID = replace(GID, ?, ?) where GID like ? ESCAPE '~'"},
            new string[] {"F","ANSI",SITEMAP_SET_SITEMAP_ON_COMMUNITY,"UPDATE PTCommunities SET SiteMapRootID=? WHERE ObjectID=?"},
            new string[] {"F","ANSI",COMMUNITY_TEMPLATE_PROPAGATE_HEADER_FOOTER_CHANGE,"UPDATE PTCommunities SET {0} WHERE CommTempID=? AND InheritCommTemp=1"},
            new string[] {"T","ANSI",GUESTLOGINSQL_QUERY_OBJECT_ID_FROM_SUBPORTAL_ID,"SELECT ObjectID FROM PTGuestLogins WHERE SubPortalID=?"},
            
            new string[] {"F","ANSI",BULKSUBSCRIBESQL_SET_BULK_SUBSCRIPTION,"INSERT INTO PTSubscriptions (ClassID, ObjectID, GroupList, PageNumber) VALUES (?,?,?,?)"},
            new string[] {"T","ANSI",BULKSUBSCRIBESQL_GET_BULK_SUBSCRIPTIONS,"SELECT ObjectID, GroupList, PageNumber FROM PTSubscriptions WHERE ClassID=? ORDER BY ObjectID ASC, PageNumber ASC"},
            new string[] {"F","ANSI",BULKSUBSCRIBESQL_DELETE_BULK_SUBSCRIPTIONS,"DELETE FROM PTSubscriptions WHERE ClassID=?"},
            new string[] {"F","MSSQL",BULKSUBSCRIBESQL_SUBSCRIBE_TO_COMMUNITIES,"INSERT INTO PTMyCommunities (GroupID, CommunityID, MembershipType) (SELECT gpl.GroupID, ?, 1 FROM (SELECT DISTINCT -UserID AS GroupID FROM PTVGroupMembership WHERE GroupID IN ({0})) gpl WHERE NOT gpl.GroupID IN (SELECT myc.GroupID FROM PTMyCommunities myc WHERE myc.CommunityID=? AND myc.GroupID IN (SELECT DISTINCT -gm.UserID AS GroupID FROM PTVGroupMembership gm WHERE gm.GroupID IN ({1})) ) )"},
            new string[] {"F","ORCL",BULKSUBSCRIBESQL_SUBSCRIBE_TO_COMMUNITIES,"INSERT INTO PTMyCommunities (GroupID, CommunityID, MembershipType) (SELECT gpl.GroupID, ?, 1 FROM (SELECT DISTINCT -UserID AS GroupID FROM PTVGroupMembership WHERE GroupID IN ({0})) gpl WHERE NOT gpl.GroupID IN (SELECT myc.GroupID FROM PTMyCommunities myc WHERE myc.CommunityID=? AND myc.GroupID IN (SELECT DISTINCT -gm.UserID AS GroupID FROM PTVGroupMembership gm WHERE gm.GroupID IN ({1})) ) )"},
            new string[] {"F","DB2",BULKSUBSCRIBESQL_SUBSCRIBE_TO_COMMUNITIES,"INSERT INTO PTMyCommunities (GroupID, CommunityID, MembershipType) (SELECT gpl.GroupID, CAST(? AS INTEGER), 1 FROM (SELECT DISTINCT -UserID AS GroupID FROM PTVGroupMembership WHERE GroupID IN ({0})) gpl WHERE NOT gpl.GroupID IN (SELECT myc.GroupID FROM PTMyCommunities myc WHERE myc.CommunityID=? AND myc.GroupID IN (SELECT DISTINCT -gm.UserID AS GroupID FROM PTVGroupMembership gm WHERE gm.GroupID IN ({1})) ) )"},
            new string[] {"F","MSSQL",BULKSUBSCRIBESQL_SUBSCRIBE_TO_PORTLETS,"INSERT INTO PTPageGadgets (PageID, GadgetID, ColumnID, TopicPos) ( (SELECT pg.PageID, ?, 1, MAX(pg.TopicPos)+1 FROM PTPageGadgets pg, ( SELECT p.ObjectID FROM PTPages p, ( SELECT FolderID, MIN(TopicPos) AS HomePageTP FROM PTPages WHERE -FolderID IN ( SELECT DISTINCT UserID FROM PTVGroupMembership WHERE GroupID IN ({0}) ) AND FolderID<0 GROUP BY FolderID ) cpi WHERE p.FolderID=cpi.FolderID AND p.FolderID<0 AND p.TopicPos=cpi.HomePageTP ) hmp WHERE hmp.ObjectID=pg.PageID AND pg.ColumnID=1 AND NOT (pg.PageID IN (SELECT PageID FROM PTPageGadgets WHERE GadgetID=?)) GROUP BY pg.PageID) UNION (SELECT hmp2.ObjectID, ?, 1, 0 FROM ( SELECT p.ObjectID FROM PTPages p, ( SELECT FolderID, MIN(TopicPos) AS HomePageTP FROM PTPages WHERE -FolderID IN ( SELECT DISTINCT UserID FROM PTVGroupMembership WHERE GroupID IN ({0}) ) AND FolderID<0 GROUP BY FolderID ) cpi WHERE p.FolderID=cpi.FolderID AND p.FolderID<0 AND p.TopicPos=cpi.HomePageTP ) hmp2 WHERE NOT(hmp2.ObjectID IN (SELECT PageID FROM PTPageGadgets WHERE GadgetID=?)) AND NOT(hmp2.ObjectID IN (SELECT PageID FROM PTPageGadgets WHERE ColumnID=1)) ) )"},
            new string[] {"F","ORCL",BULKSUBSCRIBESQL_SUBSCRIBE_TO_PORTLETS,"INSERT INTO PTPageGadgets (PageID, GadgetID, ColumnID, TopicPos) ( (SELECT pg.PageID, ?, 1, MAX(pg.TopicPos)+1 FROM PTPageGadgets pg, ( SELECT p.ObjectID FROM PTPages p, ( SELECT FolderID, MIN(TopicPos) AS HomePageTP FROM PTPages WHERE -FolderID IN ( SELECT DISTINCT UserID FROM PTVGroupMembership WHERE GroupID IN ({0}) ) AND FolderID<0 GROUP BY FolderID ) cpi WHERE p.FolderID=cpi.FolderID AND p.FolderID<0 AND p.TopicPos=cpi.HomePageTP ) hmp WHERE hmp.ObjectID=pg.PageID AND pg.ColumnID=1 AND NOT (pg.PageID IN (SELECT PageID FROM PTPageGadgets WHERE GadgetID=?)) GROUP BY pg.PageID) UNION (SELECT hmp2.ObjectID, ?, 1, 0 FROM ( SELECT p.ObjectID FROM PTPages p, ( SELECT FolderID, MIN(TopicPos) AS HomePageTP FROM PTPages WHERE -FolderID IN ( SELECT DISTINCT UserID FROM PTVGroupMembership WHERE GroupID IN ({0}) ) AND FolderID<0 GROUP BY FolderID ) cpi WHERE p.FolderID=cpi.FolderID AND p.FolderID<0 AND p.TopicPos=cpi.HomePageTP ) hmp2 WHERE NOT(hmp2.ObjectID IN (SELECT PageID FROM PTPageGadgets WHERE GadgetID=?)) AND NOT(hmp2.ObjectID IN (SELECT PageID FROM PTPageGadgets WHERE ColumnID=1)) ) )"},
            new string[] {"F","DB2",BULKSUBSCRIBESQL_SUBSCRIBE_TO_PORTLETS,"INSERT INTO PTPageGadgets (PageID, GadgetID, ColumnID, TopicPos) ( (SELECT pg.PageID, CAST(? AS INTEGER), 1, MAX(pg.TopicPos)+1 FROM PTPageGadgets pg, ( SELECT p.ObjectID FROM PTPages p, ( SELECT FolderID, MIN(TopicPos) AS HomePageTP FROM PTPages WHERE -FolderID IN ( SELECT DISTINCT UserID FROM PTVGroupMembership WHERE GroupID IN ({0}) ) AND FolderID<0 GROUP BY FolderID ) cpi WHERE p.FolderID=cpi.FolderID AND p.FolderID<0 AND p.TopicPos=cpi.HomePageTP ) hmp WHERE hmp.ObjectID=pg.PageID AND pg.ColumnID=1 AND NOT (pg.PageID IN (SELECT PageID FROM PTPageGadgets WHERE GadgetID=?)) GROUP BY pg.PageID) UNION (SELECT hmp2.ObjectID, CAST(? AS INTEGER), 1, 0 FROM ( SELECT p.ObjectID FROM PTPages p, ( SELECT FolderID, MIN(TopicPos) AS HomePageTP FROM PTPages WHERE -FolderID IN ( SELECT DISTINCT UserID FROM PTVGroupMembership WHERE GroupID IN ({0}) ) AND FolderID<0 GROUP BY FolderID ) cpi WHERE p.FolderID=cpi.FolderID AND p.FolderID<0 AND p.TopicPos=cpi.HomePageTP ) hmp2 WHERE NOT(hmp2.ObjectID IN (SELECT PageID FROM PTPageGadgets WHERE GadgetID=?)) AND NOT(hmp2.ObjectID IN (SELECT PageID FROM PTPageGadgets WHERE ColumnID=1)) ) )"},

        };

        /// <summary>
        /// GetQuery goes only through the static instance. Any other object made through this
        /// public constructor has its own helper field, which GetQuery never sets.
        /// </summary>
        public CommPkgSQL ()
        {
        }

        /// <summary>
        /// Created when the type is initialised. It is the only object whose helper field GetQuery
        /// reads or writes.
        /// </summary>
        private static CommPkgSQL instance = new CommPkgSQL ( );
        /// <summary>
        /// Stays null until the first GetQuery call and is read and written only while the type
        /// lock is held.
        /// </summary>
        private OpenQueryHelper helper;
        
        /// <summary>
        /// Returns the statement registered under id. The first call, under the lock, builds and
        /// initialises the helper, and later calls skip straight to the lookup. What happens for an
        /// unknown id depends on OpenQueryHelper.GetQuery.
        /// </summary>
        public static string GetQuery(string id)
        {
            // Both overloads lock on the same type object. The null check, the construction and
            // the lookup therefore form one step, so two threads cannot each build a helper.
            lock (typeof(CommPkgSQL))
            {
                if (instance.helper == null)
                {
                    // Passes the database service, the dbQueries table and the package namespace
                    // string into the helper.
                    instance.helper = new OpenQueryHelper ( com.dalrilia.server.impl.core.InternalSession.GetDatabaseService ( ), CommPkgSQL.dbQueries, "com.dalrilia.server.impl.community");
                    // Must run before the helper serves its first query, which is why it sits
                    // inside the same locked block as the construction.
                    instance.helper.Init ( );
                }
                // The lookup stays inside the lock, so concurrent callers take turns even after
                // the helper exists.
                return instance.helper.GetQuery(id);
            }
        }
        
        /// <summary>
        /// Follows the same lazy setup as the one-argument overload. Use it for rows that carry {0}
        /// or {1}, whose text is otherwise returned with the tokens still in it.
        /// </summary>
        public static string GetQuery(string id, object[] formattingArgs)
        {
            lock (typeof(CommPkgSQL))
            {
                if (instance.helper == null)
                {
                    instance.helper = new OpenQueryHelper ( com.dalrilia.server.impl.core.InternalSession.GetDatabaseService ( ), CommPkgSQL.dbQueries, "com.dalrilia.server.impl.community");
                    instance.helper.Init ( );
                }
                // Fetches the template first, and Global.ReplaceTokens then fills its tokens from
                // formattingArgs, with the first element going to {0}.
                string query = instance.helper.GetQuery(id);
                return Global.ReplaceTokens(query, formattingArgs);
            }
        }

        /// <summary>
        /// Returns the dbQueries array itself, the same reference the helper was built from, not a
        /// copy.
        /// </summary>
        public virtual String[][] RegisterQueries()
        {
            return dbQueries;
        }
    }
}
