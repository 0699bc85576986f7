-- Seed rows the portal server (src/server/impl) needs to start, log in and verify its configuration:
-- server settings, the Administrator (1) and Guest (2) users, the Administrators (1) and Everyone (51)
-- groups, authentication source 1, the administration folders and the object ID counters.

-- Server settings (PTSERVERCONFIG). Names, value types (3 integer, 5 double, 7 date, 8 string),
-- cacheable flags and values are the seed rows of PTUpgradeSeedRowInfo; exceptions: 45 is the schema
-- version the code expects (GlobalSysInfo.PT_RDBMS_SCHEMA_VERSION_EXPECTED), 79/80, the search
-- query, indexing and failover host and port (one setting each), point at the search stand-in on this
-- machine (stubs/searchserver, default port 15250), and 3, the display files URL that a card's relative
-- document URL ("/..." or the gateway form "_...") is put behind (PTCard.GetDocumentURL), is this machine's.
INSERT INTO PTSERVERCONFIG (SETTINGID, NAME, ISCACHEABLE, VALUETYPE, VALUE) VALUES
  (1, 'dalrilia server install path', 1, 8, 'C:\Dalrilia'),
  (2, 'dalrilia web server URL', 1, 8, NULL),
  (3, 'display files directory URL', 1, 8, 'http://127.0.0.1/portal'),
  (4, 'open federated search page URL', 1, 8, NULL),
  (8, 'image files path', 1, 8, NULL),
  (9, 'issues path', 1, 8, NULL),
  (10, 'allow new user creation to all', 1, 3, '1'),
  (11, 'time window for tracking bad logons', 1, 3, '10'),
  (12, 'number of failed logons to lock account', 1, 3, '20'),
  (13, 'minutes for an account to remain locked', 1, 3, '1'),
  (14, 'enable account locking', 1, 3, '1'),
  (15, 'days before job logs should be expired', 0, 3, '60'),
  (16, 'audit config', 1, 3, '0'),
  (17, 'audit archive path', 1, 8, NULL),
  (18, 'days in database', 1, 3, '7'),
  (19, 'days in archive', 1, 3, '30'),
  (20, 'enable legacy MyPortal access', 1, 3, '1'),
  (30, 'default field alias', 1, 8, 'PT1[2.0],PT2[0.1],PT50[0.1]'),
  (31, 'allow thesaurus expansion', 1, 3, '0'),
  (32, 'number of cards in a bulk import', 1, 3, '100'),
  (33, 'number of document summary tokens', 1, 3, '30'),
  (34, 'number of tokens in kwic window', 1, 3, '15'),
  (35, 'maximum number of kwics to display', 1, 3, '3'),
  (36, 'maximum number of document bytes in a bulk import', 1, 3, '1000000'),
  (37, 'maximum number of bytes in an encoded document', 1, 3, '1000000'),
  (38, 'maximum number of terms retrieved per document', 1, 3, '10000'),
  (39, 'default locale', 1, 8, 'en-US'),
  (40, 'default timezone', 1, 8, 'Europe/London'),
  (41, 'default charset', 1, 3, '1252'),
  (42, 'naming authority', 1, 8, NULL),
  (43, 'numeric auth enabled', 0, 3, '0'),
  (44, 'numeric auth auto assign enabled', 0, 3, '0'),
  (45, 'schema version', 1, 8, '6.50.000'),
  (49, 'state files path', 1, 8, NULL),
  (50, 'property bag files path', 1, 8, NULL),
  (53, 'number of cards in an update request', 1, 3, '20'),
  (55, 'folder description type', 1, 8, 'FN'),
  (56, 'number of subfolders displayed under folder', 1, 3, '5'),
  (57, 'number of folder columns', 1, 3, '3'),
  (58, 'number of documents per page', 1, 3, '20'),
  (59, 'document description type', 1, 8, 'DA'),
  (61, 'related resources placement', 1, 3, '1'),
  (62, 'portal uuid', 1, 8, '{C9C57BBC-9A8C-4593-910C-DE26B9D1CE96}'),
  (63, 'dalrilia soap api URL', 1, 8, 'http://tempuri.org/'),
  (64, 'end user object cache timeout seconds', 1, 3, '900'),
  (65, 'login token root key', 0, 8, 'uninitialized login key'),
  (66, 'browsing source', 1, 3, '1'),
  (67, 'index community user membership', 1, 3, '1'),
  (68, 'browsing property columns', 1, 8, '3 4'),
  (69, 'dalrilia collaboration server installed', 1, 3, '0'),
  (70, 'dalrilia content server installed', 1, 3, '0'),
  (71, 'default card submit document type', 1, 3, '107'),
  (72, 'allow spellchecking', 1, 3, '1'),
  (73, 'synchronous admin object indexing', 1, 3, '1'),
  (74, 'Internal create user invite cipher key', 1, 8, '<INVITE_CIPHER_KEY>'),
  (75, 'enable experience rules debug mode', 1, 3, '0'),
  (76, 'content snapshot portlet display mode', 1, 3, '1'),
  (77, 'snapshot query results factor', 1, 3, '3'),
  (78, 'enable portlet errors debug mode', 1, 3, '1'),
  (79, 'query host name', 1, 8, '127.0.0.1'),
  (80, 'query port number', 1, 3, '15250');

-- Administration folders (class 20), numbered as PT_INTRINSICS names them; 1 is the root. Users in
-- folder 3 (default profiles) are guests: IntrinsicAuthProvider lets them in without a password and
-- PTUser refuses to change their password.
INSERT INTO PTADMINFOLDERS (FOLDERID, NAME, DESCRIPTION, ISLOCALIZED, LANG, OWNERID, CREATED, LASTMODIFIED,
    LASTMODIFIEDBY, PARENTFOLDERID, DEFAULTORDERBY, DEFAULTORDERBYASC, JOBTYPE, FOLDERTYPE) VALUES
  (1, 'Admin Objects', 'Root of the administration folders', 0, 'en', 1, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 0, 0, 1, 0, 0),
  (2, 'Unclassified Objects', NULL, 0, 'en', 1, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 1, 0, 1, 0, 0),
  (3, 'Default Profiles', 'Guest users', 0, 'en', 1, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 1, 0, 1, 0, 0),
  (4, 'Profile Layout', NULL, 0, 'en', 1, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 1, 0, 1, 0, 0),
  (5, 'Subportal Objects', NULL, 0, 'en', 1, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 1, 0, 1, 0, 0),
  (6, 'Intrinsic Operations', NULL, 0, 'en', 1, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 1, 0, 1, 0, 0),
  (7, 'Profile Community', NULL, 0, 'en', 1, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 1, 0, 1, 0, 0),
  (8, 'Default Subportal', NULL, 0, 'en', 1, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 1, 0, 1, 0, 0);

INSERT INTO PTADMINFOLDERIDPATHS (FOLDERID, FOLDERLEVEL, NAMEATLEVEL1, NAMEATLEVEL2, IDATLEVEL1, IDATLEVEL2) VALUES
  (1, 1, '\Admin Objects', NULL, 1, NULL),
  (2, 2, '\Admin Objects', '\Unclassified Objects', 1, 2),
  (3, 2, '\Admin Objects', '\Default Profiles', 1, 3),
  (4, 2, '\Admin Objects', '\Profile Layout', 1, 4),
  (5, 2, '\Admin Objects', '\Subportal Objects', 1, 5),
  (6, 2, '\Admin Objects', '\Intrinsic Operations', 1, 6),
  (7, 2, '\Admin Objects', '\Profile Community', 1, 7),
  (8, 2, '\Admin Objects', '\Default Subportal', 1, 8);

-- Administrators have full access (15) to every folder; Everyone may read (1) the folders that hold
-- the seeded users, groups and authentication source.
INSERT INTO PTADMINFOLDERSECURITY (FOLDERID, GROUPID, ACCESSLEVEL) VALUES
  (1, 1, 15), (2, 1, 15), (3, 1, 15), (4, 1, 15), (5, 1, 15), (6, 1, 15), (7, 1, 15), (8, 1, 15),
  (1, 51, 1), (3, 51, 1);

-- Users. NAMECRC_A/NAMECRC_B are XPCRC.GenerateCRC64 of the standard user name
-- (PTUser.ConvertToStandardUserName: lower case, '/' as '\'), m_crcA and m_crcB, computed with the
-- stand-in stubs/openfoundation XPCRC ("administrator", "guest"). PASSWORD is
-- XPCrypto.GetInstance(RC2_40).Encrypt(password, LOGINNAME) as PTUser.EncryptPassword writes it,
-- computed with stubs/openfoundation XPCrypto: Administrator's password is "admin", Guest's the empty
-- string (guests are not asked for one). USERTYPE 1 is the guest type.
INSERT INTO PTUSERS (OBJECTID, OWNERID, NAME, DESCRIPTION, CREATED, LASTMODIFIED, LASTMODIFIEDBY, FOLDERID,
    ISLOCALIZED, LANG, AUTHSOURCEID, AUTHUSERNAME, PASSWORD, NAMECRC_A, NAMECRC_B, LOGINNAME, MAPPINGAUTHNAME,
    AUTHUNIQUENAME, NUMUSERNAME, NUMPASSWORD, USERTYPE) VALUES
  (1, 1, 'Administrator', 'Portal administrator', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 1, 0, 'en', 1,
   'Administrator', 'XR7+OhtpzTI=', -399676496, -1223683841, 'Administrator', NULL,
   '{5CFB1280-340A-4230-94AA-3ABEB61361BC}', NULL, '', 0),
  (2, 1, 'Guest', 'Anonymous user', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 3, 0, 'en', 1,
   'Guest', '7aAdcBUCPrw=', 1823982694, -386282013, 'Guest', NULL,
   '{915B4C77-6295-42AC-A279-FF67C56DBE5E}', NULL, '', 1);

-- Groups: 1 Administrators (PT_USERGROUP_SYSADMINS), 51 Everyone (PT_USERGROUP_EVERYONE).
INSERT INTO PTUSERGROUPS (OBJECTID, OWNERID, NAME, DESCRIPTION, CREATED, LASTMODIFIED, LASTMODIFIEDBY, FOLDERID,
    ISLOCALIZED, LANG, AUTHSOURCEID, SYNCHGROUPNAME, MAPPINGAUTHNAME, AUTHUNIQUENAME) VALUES
  (1, 1, 'Administrators', 'Portal administrators', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 1, 0, 'en', 1, NULL, NULL,
   '{CDCF9F3C-9CE1-4D3A-9CD1-80368D36BA9E}'),
  (51, 1, 'Everyone', 'All users', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 1, 0, 'en', 1, NULL, NULL,
   '{6C4DD830-947B-4CFA-9496-EC7159207BCB}');

-- Membership: each user is linked to its own group (-user id) and to its groups; every group is its
-- own parent in the flattened hierarchy, so PTVGROUPMEMBERSHIP lists a user's groups.
INSERT INTO PTUSERLINKS (USERID, GROUPID, ISDYNAMIC, ISSTATIC) VALUES
  (1, -1, 0, 1), (1, 1, 0, 1), (1, 51, 0, 1),
  (2, -2, 0, 1), (2, 51, 0, 1);
INSERT INTO PTGROUPSINGROUPS (CHILDID, PARENTID) VALUES
  (-1, -1), (-2, -2), (1, 1), (51, 51);

-- Authentication source 1, the portal's own (ProvidersFactory: provider "DALRILIA" is
-- IntrinsicAuthProvider); its users join Everyone.
INSERT INTO PTAUTHSOURCES (OBJECTID, OWNERID, NAME, DESCRIPTION, CREATED, LASTMODIFIED, LASTMODIFIEDBY, FOLDERID,
    ISLOCALIZED, LANG, PROVIDER, SERVERADDRESS, CONFIGINFO, AUTHTYPE, SYNCTYPE, PREFIXSTRING, EVERYONEGROUPID,
    AUTHPARTNER, SUPPORTSSYNC, WEBSERVICEID, IMAGEUUID) VALUES
  (1, 1, 'Default Authentication Source', 'Users kept in the portal database', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP,
   1, 1, 0, 'en', 'DALRILIA', NULL, NULL, 0, 0, NULL, 51, 0, 0, 0, NULL);

-- Every managed object has a migration UUID (the object queries join PTMIGRATION) and sits in an
-- administration folder.
INSERT INTO PTMIGRATION (UUID, CLASSID, OBJECTID) VALUES
  ('{5CFB1280-340A-4230-94AA-3ABEB61361BC}', 1, 1),
  ('{915B4C77-6295-42AC-A279-FF67C56DBE5E}', 1, 2),
  ('{CDCF9F3C-9CE1-4D3A-9CD1-80368D36BA9E}', 2, 1),
  ('{6C4DD830-947B-4CFA-9496-EC7159207BCB}', 2, 51),
  ('{CC217937-2C16-45D0-9C9F-8BFFBCCDBC38}', 3, 1),
  ('{97FA32E2-6B0B-4644-8BB6-F449365F822B}', 20, 1),
  ('{2BA8BFAA-C70F-4038-8FFC-374DB313511B}', 20, 2),
  ('{6AABFEDD-06E0-41B6-8733-FC5CB020D0B1}', 20, 3),
  ('{315E459A-FE96-432D-86D8-403FC0A793CA}', 20, 4),
  ('{5460BD12-CC0B-4A75-A379-6E2AAB4ACBE9}', 20, 5),
  ('{9BEB4F4E-5D71-4830-BBE3-E31A15621DDF}', 20, 6),
  ('{B1FFD34F-D704-455F-ABEB-DD9BBFC42D57}', 20, 7),
  ('{F6B303B2-18D0-4BBE-8D55-2491F19259F1}', 20, 8);
INSERT INTO PTADMINFOLDEROBJECTS (FOLDERID, CLASSID, OBJECTID) VALUES
  (1, 1, 1), (3, 1, 2), (1, 2, 1), (1, 2, 51), (1, 3, 1);

-- Object security (users are secured by their folder): Administrators own the groups and the
-- authentication source; Everyone may read them.
INSERT INTO PTOBJECTSECURITY (OBJECTID, CLASSID, GROUPID, ACCESSLEVEL) VALUES
  (1, 2, 1, 15), (1, 2, 51, 1), (51, 2, 1, 15), (51, 2, 51, 1), (1, 3, 1, 15), (1, 3, 51, 1);

-- Global objects opened through the object manager (GlobalObjectManager, class 0): 1 document type
-- map, 2 property map, 3 ACL sync map. Each is a property bag (PTOBJECTPROPERTIES) whose CLASSID picks
-- the class (PT_CLASSIDS 39, 40, 45), with its own security and migration rows. The ACL sync map is
-- for Administrators only.
INSERT INTO PTOBJECTPROPERTIES (OBJECTID, CLASSID, PAGENUMBER, PROPERTIES1, PROPERTIES2) VALUES
  (1, 0, 0, '<?xml version="1.0"?><PTBAG V="1.1" xml:space="preserve"><I N="CLASSID">39</I></PTBAG>', NULL),
  (2, 0, 0, '<?xml version="1.0"?><PTBAG V="1.1" xml:space="preserve"><I N="CLASSID">40</I></PTBAG>', NULL),
  (3, 0, 0, '<?xml version="1.0"?><PTBAG V="1.1" xml:space="preserve"><I N="CLASSID">45</I></PTBAG>', NULL);
INSERT INTO PTOBJECTSECURITY (OBJECTID, CLASSID, GROUPID, ACCESSLEVEL) VALUES
  (1, 0, 1, 15), (1, 0, 51, 1), (2, 0, 1, 15), (2, 0, 51, 1), (3, 0, 1, 15);
INSERT INTO PTMIGRATION (UUID, CLASSID, OBJECTID) VALUES
  ('{3D6FAE38-8E7D-41A7-A361-0E92A17B2837}', 0, 1),
  ('{395FCF1F-3AD2-4B31-A78E-A982EB73F42F}', 0, 2),
  ('{67291BC3-D66D-4C40-95D1-3353780A5204}', 0, 3);

-- Activities (class 6): one row for each right of PT_ACTIVITY_RIGHTS (src/server), numbered as it numbers them
-- (PTActivitySecurityManager reads NAME and URI; 43 and its migration UUID are the upgrade's seed rows),
-- all granted to Administrators (1) as AdminPkgSQL UPGRADE_GRANT_ALL_ACTIVITES_TO_ADMIN grants them.
INSERT INTO PTACTIVITIES (OBJECTID, NAME, DESCRIPTION, URI) VALUES
  (1, 'Create Activities', 'Allows users to create activities', 'uri://uri.dalrilia.com/activity/create/activities'),
  (2, 'Create Admin Folders', 'Allows users to create administrative folders', 'uri://uri.dalrilia.com/activity/create/adminfolders'),
  (3, 'Create Authentication Sources', 'Allows users to create authentication sources', 'uri://uri.dalrilia.com/activity/create/authsources'),
  (4, 'Create Communities', 'Allows users to create communities', 'uri://uri.dalrilia.com/activity/create/communities'),
  (5, 'Create Community Infrastructure', 'Allows users to create community templates, page templates and site map folders', 'uri://uri.dalrilia.com/activity/create/communityinfrastructure'),
  (6, 'Create Crawlers', 'Allows users to create content crawlers', 'uri://uri.dalrilia.com/activity/create/crawlers'),
  (7, 'Create Data Sources', 'Allows users to create data sources', 'uri://uri.dalrilia.com/activity/create/datasources'),
  (8, 'Create Document Types', 'Allows users to create document types', 'uri://uri.dalrilia.com/activity/create/doctypes'),
  (9, 'Create External Operations', 'Allows users to create external operations', 'uri://uri.dalrilia.com/activity/create/extoperations'),
  (10, 'Create Filters', 'Allows users to create filters', 'uri://uri.dalrilia.com/activity/create/filters'),
  (11, 'Create Folders', 'Allows users to create document directory folders', 'uri://uri.dalrilia.com/activity/create/folders'),
  (12, 'Create Groups', 'Allows users to create groups', 'uri://uri.dalrilia.com/activity/create/groups'),
  (13, 'Create Invitations', 'Allows users to create invitations', 'uri://uri.dalrilia.com/activity/create/invitations'),
  (14, 'Create Jobs', 'Allows users to create jobs', 'uri://uri.dalrilia.com/activity/create/jobs'),
  (15, 'Create Network Searches', 'Allows users to create federated portals', 'uri://uri.dalrilia.com/activity/create/networksearches'),
  (16, 'Create Portlets', 'Allows users to create portlets', 'uri://uri.dalrilia.com/activity/create/portlets'),
  (17, 'Create Web Service Infrastructure', 'Allows users to create web services, remote servers and user interfaces', 'uri://uri.dalrilia.com/activity/create/webserviceinfrastructure'),
  (18, 'Create Profile Sources', 'Allows users to create profile sources', 'uri://uri.dalrilia.com/activity/create/profilesources'),
  (19, 'Create Properties', 'Allows users to create properties', 'uri://uri.dalrilia.com/activity/create/properties'),
  (20, 'Create Saved Searches', 'Allows users to create saved searches', 'uri://uri.dalrilia.com/activity/create/savedsearches'),
  (21, 'Create Subportals', 'Allows users to create subportals', 'uri://uri.dalrilia.com/activity/create/subportals'),
  (22, 'Create Taxonomists', 'Allows users to create taxonomists', 'uri://uri.dalrilia.com/activity/create/taxonomists'),
  (23, 'Create Users', 'Allows users to create users', 'uri://uri.dalrilia.com/activity/create/users'),
  (30, 'Access Administration', 'Allows users to access administration', 'uri://uri.dalrilia.com/activity/access/administration'),
  (31, 'Access Utilities', 'Allows users to access the administrative utilities', 'uri://uri.dalrilia.com/activity/access/utilities'),
  (33, 'Edit Document Directory', 'Allows users to edit the document directory', 'uri://uri.dalrilia.com/activity/edit/documentdirectory'),
  (34, 'Delegate Rights', 'Allows users to delegate activity rights to other groups', 'uri://uri.dalrilia.com/activity/delegate/rights'),
  (35, 'Self-Selecting Experts', 'Allows users to select themselves as experts', 'uri://uri.dalrilia.com/activity/selfselecting/experts'),
  (37, 'Use Advanced Document Submission', 'Allows users to use advanced document submission', 'uri://uri.dalrilia.com/activity/use/advanceddocsubmission'),
  (38, 'Edit User Information Map', 'Allows users to edit the user information map', 'uri://uri.dalrilia.com/activity/edit/userinfomap'),
  (39, 'Edit Profile Layout', 'Allows users to edit the profile layout', 'uri://uri.dalrilia.com/activity/edit/profilelayout'),
  (40, 'Edit Own Profile', 'Allows users to edit their own profile', 'uri://uri.dalrilia.com/activity/edit/ownprofile'),
  (41, 'Access Unclassified Folder', 'Allows users to access the Unclassified Objects folder', 'uri://uri.dalrilia.com/activity/access/unclassifiedfolder'),
  (42, 'Access Search Server Tuning', 'Allows users to access search server tuning', 'uri://uri.dalrilia.com/activity/access/searchservertuning'),
  (43, 'Access Experience Rules Manager', 'Allows users to access Experience Rules Manager', 'uri://uri.dalrilia.com/activity/access/subportalrulesmanager'),
  (44, 'Propagate Security', 'Allows users to propagate security to subfolders and objects', 'uri://uri.dalrilia.com/activity/propagate/security');
INSERT INTO PTACTIVITYSECURITY (ACTIVITYID, GROUPID) SELECT PTACTIVITIES.OBJECTID, 1 FROM PTACTIVITIES WHERE NOT EXISTS (SELECT * FROM PTACTIVITYSECURITY WHERE PTACTIVITYSECURITY.ACTIVITYID = PTACTIVITIES.OBJECTID AND PTACTIVITYSECURITY.GROUPID = 1);
INSERT INTO PTMIGRATION (UUID, CLASSID, OBJECTID) VALUES
  ('{BA00F6A0-873C-427e-AD9B-17E7AF7AABE1}', 6, 43);

-- Next object IDs per class (InternalSession.BulkGenerateObjectIDs hands out IDs from 100 up), above
-- the seeded ones; also activities (6), site map links (516) and job log instances (601).
INSERT INTO PTOBJECTCOUNTERS (CLASSID, NEXTOBJECTID) VALUES
  (1, 200), (2, 200), (3, 200), (6, 200), (7, 200), (8, 200), (17, 200), (18, 200), (20, 200), (32, 200), (33, 200),
  (35, 200), (36, 200), (37, 200), (38, 200), (42, 200), (43, 200), (44, 200), (46, 200), (47, 200), (48, 200),
  (53, 200), (54, 200), (55, 200), (56, 200), (58, 200), (59, 200), (60, 200), (61, 200), (256, 200),
  (512, 200), (514, 200), (515, 200), (516, 200), (519, 200), (520, 200), (601, 200);

-- The default sub-portal 100 (PT_ADMIN_FOLDER_TYPE_DEFAULTSUBPORTALFOLDER), which PTSessionInfo gives users
-- whose admin folder names no sub-portal of its own (the Administrator among them); its values are those
-- of the upgrade's seed sub-portal 110 (PTUpgradeSeedRowInfo), without a header portlet.
INSERT INTO PTSUBPORTALS (OBJECTID, OWNERID, NAME, DESCRIPTION, CREATED, LASTMODIFIED, LASTMODIFIEDBY, FOLDERID,
    ISLOCALIZED, LANG, HEADERID, FOOTERID, ACCESSTYPE, FIRSTPAGETYPE, FIRSTPAGEID, NAVIGATIONSCHEME, MANDATORYLINKSID,
    RRACCESSTYPE) VALUES
  (100, 1, 'Default Subportal', 'The settings for the default sub-portal.', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 5,
   0, 'en', 0, 0, 7, 1, NULL, -9, 0, 31);
INSERT INTO PTMIGRATION (UUID, CLASSID, OBJECTID) VALUES ('{5F76D60C-03C1-4847-AA66-F8D5519C42EE}', 8, 100);
INSERT INTO PTADMINFOLDEROBJECTS (FOLDERID, CLASSID, OBJECTID) VALUES (5, 8, 100);
INSERT INTO PTOBJECTSECURITY (OBJECTID, CLASSID, GROUPID, ACCESSLEVEL) VALUES (100, 8, 1, 15), (100, 8, 51, 1);

-- The seed job 8 "Bulk Subscriptions" (class 256, PT_BULKSUBSCRIBE_JOBID) and its external operation 102
-- "Bulk Subscriber" (class 58, PT_EXTOP_BULKSUBSCRIBE) in folder 6, as PTUpgradeSeedRowInfo rows 12 to 23
-- hold them (names not localized, as the other seed rows here): PTBulkSubscriber.ScheduleImmediateJob
-- clones the job. The job's run is an outside program of the automation server.
INSERT INTO PTEXTOPERATIONS (OBJECTID, FOLDERID, NAME, DESCRIPTION, ISLOCALIZED, LANG, OWNERID, CREATED, LASTMODIFIED,
    LASTMODIFIEDBY, IMAGEUUID, COMMANDLINE1, RUNASUSER, RUNASPASSWORD) VALUES
  (102, 6, 'Bulk Subscriber', 'This is an external operation that subscribes users to communities and groups. It is run by the Bulk Subscribe Editor.',
   0, 'en', 1, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, NULL, '"BulkSubscriber.bat" <security_token>', 'NOUSER', 'NOPASSWORD');
INSERT INTO PTADMINFOLDEROBJECTS (FOLDERID, CLASSID, OBJECTID) VALUES (6, 58, 102), (6, 256, 8);
INSERT INTO PTOBJECTPROPERTIES (OBJECTID, CLASSID, PAGENUMBER, PROPERTIES1, PROPERTIES2) VALUES
  (102, 58, 0, '<?xml version="1.0"?><PTBAG V="1.1" xml:space="preserve"></PTBAG>', ' '),
  (8, 256, 0, '<?xml version="1.0" encoding="ucs-2"?><PTBAG V="1.1" xml:space="preserve"><I N="LOGLEVEL">3</I><O N="SCHEDULE"><I N="TYPE">0</I><I N="RECURRENCE">1</I><I N="BLOCKEDTIMES">0</I></O></PTBAG>', ' ');
INSERT INTO PTOBJECTSECURITY (OBJECTID, CLASSID, GROUPID, ACCESSLEVEL) VALUES (102, 58, 1, 15), (8, 256, 1, 15);
INSERT INTO PTMIGRATION (UUID, CLASSID, OBJECTID) VALUES
  ('{023D32EA-207E-4384-B7B3-2F48A1E44312}', 58, 102),
  ('{75B705AC-1915-0399-C83A-288E79118000}', 256, 8);
INSERT INTO PTJOBS (OBJECTID, FOLDERID, OWNERID, NAME, DESCRIPTION, ISLOCALIZED, LANG, CREATED, LASTMODIFIED, LASTMODIFIEDBY,
    LASTRUNTIME, NEXTRUNTIME) VALUES
  (8, 6, 1, 'Bulk Subscriptions', 'This job subscribes users in bulk to the communities and portlets set in the Bulk Subscribe editor.',
   0, 'en', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, NULL, CURRENT_TIMESTAMP);
INSERT INTO PTSEARCHSTATUS (CLASSID, OBJECTID, STATUS) VALUES (256, 8, 1);
INSERT INTO PTJOBLISTS (JOBID, OPCLASSID, OPOBJECTID, LISTINDEX) VALUES (8, 58, 102, 0);
-- Class descriptions (PTCLASSDESCRIPTION): one row per class of the upgrade's class list
-- (arrClasses, PTUpgradeManager.ReferenceTables.cs), and 0 for the global objects (PT_GLOBALOBJECT_ID), whose
-- messages the audit manager and the scheduler write; the audit queries join the messages to them by CLASSID.
INSERT INTO PTCLASSDESCRIPTION (CLASSID, DESCRIPTION) VALUES
  (0, 'Global Object'),
  (7, 'Profile Sources'), (8, 'Experience Definition'), (20, 'Admin Folder'), (54, 'Community Template'),
  (55, 'Gadget Bundle'), (56, 'Page Template'), (47, 'Web Services'), (58, 'Extended Operations'),
  (59, 'Profile Page'), (60, 'Profile Section'), (61, 'Portlet Template'), (515, 'Site Map Folder'),
  (516, 'Site Map Link'), (19, 'Admin Catalog'), (517, 'Site Map Web Link'), (601, 'Job Log Instance'),
  (33, 'Snapshop'), (6, 'Activities'), (44, 'Invitations'), (1, 'Dalrilia User'), (2, 'Dalrilia User Group'),
  (3, 'Authentication Sources'), (16, 'Catalog'), (17, 'Catalog Folder'), (18, 'Catalog Card'),
  (32, 'Filter'), (35, 'Content Source'), (36, 'Property'), (37, 'Content Type'), (38, 'Content Crawler'),
  (39, 'Content Type Map'), (40, 'Property Map'), (42, 'Taxonomist'), (43, 'Portlets'), (45, 'ACL Sync Map'),
  (46, 'Federated Portals'), (48, 'Gadget Content Server'), (50, 'Audit Messages'), (53, 'User Interface'),
  (256, 'Job'), (257, 'Schedule'), (512, 'Communities'), (4096, 'Search Update Agent'),
  (4097, 'Weekly Housekeeping Agent'), (65536, 'Card Refresh Agent'), (514, 'Page'), (520, 'GuestLogin'),
  (519, 'Expression'), (518, 'My Pages Container');

-- Document type map sections (PTDTMSECTIONS) the providers report (SOAPProviderCommon.FileDocTypeMapSections:
-- file names, MIME, Notes, Exchange, Documentum, other URIs; the web provider's 1001 and the test
-- provider's 1000 among them), and their suggested identifiers (PTDTMIDENTIFIERS, SOAPDocTypeMapEntries).
INSERT INTO PTDTMSECTIONS (SECTIONID, SECTIONNAME, SECTIONDESC, ACCESSORFORMATID, FIXEDDOCIDENTLIST) VALUES
  (1000, 'File', 'The File section is used to map documents by File Extension or Name.', 4000, '0'),
  (1001, 'MIME', 'The MIME section is used to map documents by Multipart Internet Mail Extension type.', 4000, '0'),
  (1002, 'Lotus Notes', 'The Lotus Notes section is used to map documents to Lotus Notes Document Types.', 4001, '1'),
  (1003, 'Exchange', 'This Exchange section is used to map documents by IPM type.', 4002, '0'),
  (1004, 'Documentum', 'The Documentum section is used to map documents by a_content_type property in Documentum.', 4000, '0'),
  (1005, 'Other', 'The Other section is used to map documents by Uniform Resource Identifiers.', 4000, '0');
INSERT INTO PTDTMIDENTIFIERS (SECTIONID, IDENTIFIER) VALUES
  (1000, '*.txt'), (1000, '*.log'), (1000, '*.doc'), (1000, '*.xls'), (1000, '*.ppt'), (1000, '*.pps'),
  (1000, '*.dot'), (1000, '*.pot'), (1000, '*.xlt'), (1000, '*.obd'), (1000, '*.docx'), (1000, '*.docm'),
  (1000, '*.dotx'), (1000, '*.dotm'), (1000, '*.xlsx'), (1000, '*.xlsm'), (1000, '*.xltx'), (1000, '*.xltm'),
  (1000, '*.xlsb'), (1000, '*.xlam'), (1000, '*.pptx'), (1000, '*.pptm'), (1000, '*.potx'), (1000, '*.potm'),
  (1000, '*.ppam'), (1000, '*.ppsx'), (1000, '*.ppsm'), (1000, '*.pdf'), (1001, 'application/msword'),
  (1001, 'application/octet-stream'), (1001, 'application/pdf'), (1001, 'application/postscript'),
  (1001, 'application/rtf'), (1001, 'application/vnd.ms-excel'), (1001, 'application/vnd.ms-powerpoint'),
  (1001, 'application/vnd.ms-project'), (1001, 'application/x-gzip'), (1001, 'application/x-tar'),
  (1001, 'application/zip'), (1001, 'audio/basic'), (1001, 'audio/x-midi'), (1001, 'audio/x-wav'),
  (1001, 'image/bmp'), (1001, 'image/gif'), (1001, 'image/jpeg'), (1001, 'image/tiff'), (1001, 'text/html'),
  (1001, 'text/plain'), (1001, 'text/richtext'), (1001, 'text/xml'), (1001, 'video/mpeg'),
  (1001, 'video/quicktime'), (1001, 'video/x-msvideo'), (1002, 'Lotus Notes'), (1003, 'IPM.Activity'),
  (1003, 'IPM.Attach'), (1003, 'IPM.Appointment'), (1003, 'IPM.Calendar'), (1003, 'IPM.Contact'),
  (1003, 'IPM.Note'), (1003, 'IPM.Post'), (1003, 'IPM.Schedule'), (1003, 'IPM.StickyNote'),
  (1003, 'IPM.Task'), (1004, 'vsd*'), (1004, 'excel*'), (1004, 'ppt*'), (1004, 'powerpoint'),
  (1004, 'msproject*'), (1004, 'msw*'), (1004, 'rtf'), (1004, 'pdf*'), (1004, 'crtext'), (1004, 'mactext'),
  (1004, 'text'), (1004, 'html'), (1004, '*');
-- Search update settings (src/server/impl/jobs, PTSearchMaintenance): one row per setting name, the counters at 0 and
-- the times not yet set.
INSERT INTO PTSUACONFIG (NAME, VALUE_INT, VALUE_TIME) VALUES
  ('next classid', 0, NULL), ('next objectid', 0, NULL), ('search update begin time', NULL, NULL),
  ('next repair time', NULL, NULL), ('last repair time', NULL, NULL), ('number of days between repair', 0, NULL);

-- Directory catalog (src/server/impl/directory/): the root folder 1 and the unclassified cards folder 2
-- (PT_FOLDER_ROOTFOLDER, PT_FOLDER_UNCLASSIFIEDCARDS). Name paths hold each level with its leading
-- '\' (PTCatalogCommon.ParseFolderPath); the root is level 1. Administrators have full access (15) to
-- both; Everyone may read (1) the root. Their index status is clean (0).
INSERT INTO PTFOLDERS (OBJECTID, NAME, DESCRIPTION, ISLOCALIZED, LANG, PARENTFOLDERID, OWNERID, CREATED,
    LASTMODIFIED, LASTMODIFIEDBY, PRESENTATIONHINT, CLASSFNSETTINGS, DEFAULTSUBFOLDERID, DEFAULTORDERBY,
    DEFAULTSEARCHORDERBY, EXISTRR) VALUES
  (1, 'Catalog', 'Root of the document catalog', 0, 'en', 0, 1, CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, NULL, 0, 0, 0, 1, 0),
  (2, 'Unclassified Documents', 'Documents not yet placed in a folder', 0, 'en', 1, 1, CURRENT_TIMESTAMP,
   CURRENT_TIMESTAMP, 1, NULL, 0, 0, 0, 1, 0);
INSERT INTO PTFOLDERPATHS (OBJECTID, FOLDERLEVEL, NAMEATLEVEL1, NAMEATLEVEL2) VALUES
  (1, 1, '\Catalog', NULL),
  (2, 2, '\Catalog', '\Unclassified Documents');
INSERT INTO PTFOLDERIDPATHS (OBJECTID, FOLDERLEVEL, IDATLEVEL1, IDATLEVEL2) VALUES
  (1, 1, 1, NULL),
  (2, 2, 1, 2);
INSERT INTO PTFOLDERSECURITY (OBJECTID, GROUPID, ACCESSLEVEL) VALUES
  (1, 1, 15), (1, 51, 1), (2, 1, 15);
INSERT INTO PTFOLDERSTATUS (OBJECTID, STATUS) VALUES
  (1, 0), (2, 0);
INSERT INTO PTMIGRATION (UUID, CLASSID, OBJECTID) VALUES
  ('{1E5D6F1A-3B7C-4E2D-9A61-5C0B8E4F7D21}', 17, 1),
  ('{8A2C4B6D-0F1E-4A3B-8C5D-7E9F1A2B3C4D}', 17, 2);
-- Search (src/server/impl/search/): the standard properties (class 36) the code names by number (PT_INTRINSICS
-- PT_PROPERTY_*: 1 name, 2 description, 3 created, 4 last modified, 5 document URL, 8 content language,
-- 26 email) and the upgrade's seed row 80 (snapshot query reference, mapped to portlets, class 43);
-- Administrators own them and Everyone may select (3) them, as seed row 80 grants. The saved search
-- results portlet template 1 (class 61, GADGETTYPE 3 template, intrinsic provider), which
-- PTSnapshotQuery.StoreResultPortlet makes its portlets of (SearchPkgSQL QUERY_ALL_SNAPSHOT_PORTLETS).
INSERT INTO PTPROPERTIES (OBJECTID, OWNERID, NAME, DESCRIPTION, CREATED, LASTMODIFIED, LASTMODIFIEDBY, FOLDERID,
    ISLOCALIZED, LANG, VALUETYPE, HREF, SEARCHABLE, READONLYVALUE, REFCLASS, MULTIVALUED, VISIBLE, MANDATORY,
    PICKTYPE, PICKTABLE, CARDPROP) VALUES
  (1, 1, 'Name', 'The name of the object', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 2, 0, 'en', 8, 0, 1, 0, 0, 0, 1, 1, 0, NULL, 1),
  (2, 1, 'Description', 'The description of the object', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 2, 0, 'en', 8, 0, 1, 0, 0, 0, 1, 0, 0, NULL, 1),
  (3, 1, 'Created', 'When the object was created', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 2, 0, 'en', 7, 0, 1, 1, 0, 0, 1, 0, 0, NULL, 1),
  (4, 1, 'Last Modified', 'When the object was last changed', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 2, 0, 'en', 7, 0, 1, 1, 0, 0, 1, 0, 0, NULL, 1),
  (5, 1, 'Document URL', 'The address of the document', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 2, 0, 'en', 8, 1, 1, 0, 0, 0, 1, 0, 0, NULL, 1),
  (8, 1, 'Content Language', 'The language of the content', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 2, 0, 'en', 8, 0, 1, 0, 0, 0, 1, 0, 0, NULL, 1),
  (26, 1, 'Email Address', 'The email address of the user', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 2, 0, 'en', 8, 0, 1, 0, 0, 0, 1, 0, 0, NULL, 0),
  (80, 1, 'Snapshot Query Reference', 'Snapshot Query being referenced a portlet', CURRENT_TIMESTAMP, CURRENT_TIMESTAMP, 1, 2, 1, 'en', 72, 0, 0, 0, 33, 0, 0, 0, 0, NULL, NULL);
INSERT INTO PTPROPCLASSMAP (PROPERTYID, CLASSID) VALUES
  (80, 43);
INSERT INTO PTGADGETS (OBJECTID, OWNERID, NAME, DESCRIPTION, CREATED, LASTMODIFIED, LASTMODIFIEDBY, FOLDERID, ISLOCALIZED,
    LANG, UUID, IMAGEUUID, PROVIDERCLSID, ALIGNMENT, FLAGS, MANDATORYORDER, GADGETTYPE, WEBSERVICEID, TEMPLATEID) VALUES
  (1, 1, 'Saved Search Results', 'Template of the portlets that show the results of a saved search', CURRENT_TIMESTAMP,
   CURRENT_TIMESTAMP, 1, 2, 0, 'en', NULL, '{6BD5EA2D-544C-464B-8F08-33136FCAFD6E}', '{6BD5EA2D-544C-464B-8F08-33136FCAFD6E}',
   1, 0, 0, 3, 0, 0);
INSERT INTO PTGADGETSECURITY (OBJECTID, CLASSID, GROUPID, ACCESSLEVEL) VALUES
  (1, 61, 1, 15), (1, 61, 51, 3);
INSERT INTO PTOBJECTSECURITY (OBJECTID, CLASSID, GROUPID, ACCESSLEVEL) VALUES
  (1, 36, 1, 15), (1, 36, 51, 3), (2, 36, 1, 15), (2, 36, 51, 3), (3, 36, 1, 15), (3, 36, 51, 3),
  (4, 36, 1, 15), (4, 36, 51, 3), (5, 36, 1, 15), (5, 36, 51, 3), (8, 36, 1, 15), (8, 36, 51, 3),
  (26, 36, 1, 15), (26, 36, 51, 3), (80, 36, 1, 15), (80, 36, 51, 3);
INSERT INTO PTADMINFOLDEROBJECTS (FOLDERID, CLASSID, OBJECTID) VALUES
  (2, 36, 1), (2, 36, 2), (2, 36, 3), (2, 36, 4), (2, 36, 5), (2, 36, 8), (2, 36, 26), (2, 36, 80), (2, 61, 1);
INSERT INTO PTMIGRATION (UUID, CLASSID, OBJECTID) VALUES
  ('{0B7D7C8E-31A5-4C62-9E0B-5F1D2A6C9E01}', 36, 1),
  ('{4F2E9A13-7B6C-4D85-A1E0-3C9B8D7F6A02}', 36, 2),
  ('{9C1A5E27-2D4B-4F36-B8A7-6E0D1C3B5F03}', 36, 3),
  ('{E3B8D4F6-5A1C-4B97-8D2E-7F6A9C0B1E04}', 36, 4),
  ('{6A0F2C9B-8E3D-4A51-9B7C-2D5E4F1A3C05}', 36, 5),
  ('{1D9E7B5A-4C2F-4E68-A3B1-8C0F6D2E9A08}', 36, 8),
  ('{7B4C1E8D-9F0A-4D23-B6E5-1A3C7F9D2B26}', 36, 26),
  ('{9FFE2F8D-FA7C-8DA2-FAF0-23B2CA344000}', 36, 80),
  ('{2C8F6A4E-0B9D-4C71-8E5A-3F1B7D9C6A61}', 61, 1);
