/*
 * Fills, once per process, the static reference lists for a database schema upgrade: columns to
 * insert or drop, new tables, indexes, view definitions, class records, server setting names, row
 * renames, security mappings, device records, columns to guard, admin folders, defunct objects and
 * help-path pairs. Most entries carry a version value, 5d, 6d or DB_VERSION_CONSTANT_4_5_WS, and
 * the file's own comments label the 5d and 6d groups as 5.0 and 6.0. Nothing here acts on the
 * lists; they are plain data held in static fields. The lists refer to each other by table name
 * and by numeric class id, so an edit in one often needs a matching edit in another.
 */
using System;
using com.dalrilia.server.impl.core;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.admin
{
    public partial class PTUpgradeManager : PTBase, IPTUpgradeManager
    {
        /// <summary>
        /// Static constructor: the runtime calls it once, before the first instance is created or
        /// any static member is used, and only then do these fields hold their arrays. Assignments
        /// run top to bottom. If any constructor call below throws, the type initializer fails and
        /// every later use of PTUpgradeManager in the same application domain raises
        /// TypeInitializationException, so one bad entry disables the whole class rather than one
        /// upgrade step. The arrays are shared by every instance, so changing an element at run
        /// time changes it for all callers.
        /// </summary>
        static PTUpgradeManager()
        {
            // Starts empty; nothing in this constructor gives it any other value, so a reader has
            // to cope with it being empty until something else assigns it.
            g_sSQL_ReadCardXML = "";
            // One logger for the whole type, tied to the Admin log component with PTUpgradeManager
            // as the source type; because it is static and set in the type initializer, it is
            // ready before any instance method can log.
            logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(PTUpgradeManager));
            // Two extensions, written in upper case and without a leading dot. This array fixes
            // only the spelling; how case is compared is left to whatever reads it, so a new entry
            // should follow the same form as these two.
            ms_saXMLFileExtensions = new string[] { "XML", "PTE" };

            // Columns to add to existing tables, the 5d entries first, then a 6d block. The third
            // argument is 0, 1 or 2, and only entries with 0 carry a nonzero fourth argument (10,
            // 32, 255 or 510). The fifth is text kept exactly as written: quoted ('Default Name',
            // 'en'), bare (NAME, -1), EN_STR or null. Every entry with a null fifth argument has
            // true as its sixth, and the seventh is true only on LASTMODIFIED_T rows and
            // PTBESTBETS.CREATED, all with 2. Some 6d columns here, such as PTUSERLINKS.ISSTATIC
            // and ISDYNAMIC, are used by 6d indexes and views below.
            InsertedColumns = new PTUpgradeManager.InsertedColInfo[]{
                new PTUpgradeManager.InsertedColInfo("PTACCESSORREG","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTACLSYNCMAP","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTACLSYNCUNMAPPED","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTAUTHPROVREG","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTAUTHSOURCES","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTAUTHSOURCES","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTAUTHSOURCES","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTAUTHSOURCES","WEBSERVICEID",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCARDPROPERTIES","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCARDS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCARDS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCARDSECURITY","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCARDSTATISTICS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCARDSTATUS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCLASSDESCRIPTION","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMGADGETS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMONFIELDS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMPAGES","FROMCOMMTEMP",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMPAGES","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMPAGES","MARKEDFORDELETE",1,0,"0",true,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMPAGES","PAGETEMPLATEID",1,0,"1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMPAGES","TOPICPOS",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMPREFS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMSECURITY","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMUNITIES","COMMTEMPID",1,0,"1",true,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMUNITIES","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMUNITIES","FOOTERID",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMUNITIES","HEADERID",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMUNITIES","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMUNITIES","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMUNITIES","PARENTID",1,0,null,true,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMUNITIES","SITEMAPROOTID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCRAWLERREJECTS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCRAWLERS","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCRAWLERS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCRAWLERS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTCURRENTINVITES","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTCURRENTINVITES","NAME",0,510,"'Default Name'",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTDATASOURCES","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTDATASOURCES","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTDATASOURCES","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTDATASOURCES","WEBSERVICEID",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTDATASRCPROVREG","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTDOCTYPEINFO","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTDOCUMENTTYPES","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTDOCUMENTTYPES","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTDOCUMENTTYPES","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTDTMIDENTIFIERS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTDTMSECTIONS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTFEDPORTALS","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTFEDPORTALS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTFEDPORTALS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTFEDPORTALS","WEBSERVICEID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTFEDSEARCHREG","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTFILTERS","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTFILTERS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTFILTERS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTFOLDERCARDS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTFOLDERFILTERS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTFOLDERIDPATHS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTFOLDERPATHS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTFOLDERS","DEFAULTSEARCHORDERBY",1,0,"1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTFOLDERS","EXISTRR",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTFOLDERS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTFOLDERS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTFOLDERSECURITY","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTFOLDERSTATUS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTGADGETPROVREG","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTGADGETS","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTGADGETS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTGADGETS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTGADGETS","MANDATORYORDER",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTGADGETS","TEMPLATEID",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTGADGETS","WEBSERVICEID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTGADGETSECURITY","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTGCSERVERS","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTGCSERVERS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTGCSERVERS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTINTERNALCARDINFO","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTINVITATIONS","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTINVITATIONS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTINVITATIONS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTJOBHISTORY","INSTANCEID",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTJOBHISTORY","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTJOBLISTS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTJOBOPHISTORY","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTJOBS","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTJOBS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTJOBS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTLOCKEDACCOUNTS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTMYCOMMPREFS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTMYCOMMUNITIES","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTMYPAGES","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTMYPAGESGADGETS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTMYPAGESPREFS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTOBJECTCOUNTERS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTOBJECTLOCKS","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTOBJECTPROPERTIES","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTOBJECTSECURITY","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTPROPERTIES","CARDPROP",1,0,"1",true,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTPROPERTIES","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTPROPERTIES","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTPROPERTIES","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTPROPERTIES","MANDATORY",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTPROPERTIES","MULTIVALUED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTPROPERTIES","PICKTABLE",0,32,null,true,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTPROPERTIES","PICKTYPE",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTPROPERTIES","REFCLASS",1,0,"0",true,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTPROPERTIES","VISIBLE",1,0,"1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTSERVERCONFIG","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTSERVERCONFIG","SETTINGID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTTAXONOMISTS","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTTAXONOMISTS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTTAXONOMISTS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTUPLOADEDFILES","LASTMODIFIED_T",2,0,null,true,true,5d),
                new PTUpgradeManager.InsertedColInfo("PTUSERGROUPS","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTUSERGROUPS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTUSERGROUPS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTUSERINTERFACES","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTUSERINTERFACES","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTUSERINTERFACES","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTUSERS","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTUSERS","ISLOCALIZED",1,0,"0",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTUSERS","LANG",0,10,EN_STR,false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTUSERS","LOGINNAME",0,255,"NAME",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTPUBLICATIONS","FOLDERID",1,0,"-1",false,false,5d),
                new PTUpgradeManager.InsertedColInfo("PTPUBLICATIONS","SAVEDSEARCHID",1,0,null,true,false,5d),

                // 6.0 Inserted columns
                new PTUpgradeManager.InsertedColInfo("PTPAGETEMPLATES","DPISLOCALIZED",1,0,"0",false,false,6d),
                new PTUpgradeManager.InsertedColInfo("PTPAGETEMPLATES","DPLANG",0,10,"'en'",false,false,6d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMUNITIES","INHERITCOMMTEMP",1,0,"1",false,false,6d),
                new PTUpgradeManager.InsertedColInfo("PTCOMMUNITIES","DELETINGFOLDER",1,0,"0",false,false,6d),
                new PTUpgradeManager.InsertedColInfo("PTUSERLINKS","ISDYNAMIC",1,0,"0",false,false,6d),
                new PTUpgradeManager.InsertedColInfo("PTUSERLINKS","ISSTATIC",1,0,"1",false,false,6d),
                new PTUpgradeManager.InsertedColInfo("PTSUBPORTALS","STYLESHEET",0,255,null,true,false,6d),
                new PTUpgradeManager.InsertedColInfo("PTUSERS","USERTYPE",1,0,"0",false,false,6d),
                new PTUpgradeManager.InsertedColInfo("PTBESTBETS","SETUPSEARCHTEXT",0,255,null,true,false,6d),
                new PTUpgradeManager.InsertedColInfo("PTBESTBETS","LOCALELANG",0,10,EN_STR,true,false,6d),
                new PTUpgradeManager.InsertedColInfo("PTBESTBETS","OWNERID",1,0,"1",true,false,6d),
                new PTUpgradeManager.InsertedColInfo("PTBESTBETS","CREATED",2,0,null,true,true,6d),
                new PTUpgradeManager.InsertedColInfo("PTBESTBETS","LASTMODIFIEDBY",1,0,"1",true,false,6d)
            };

            // Columns removed at 6d, each a VERSION column. Four of these tables, PTCOMMTEMPLATES,
            // PTPAGETEMPLATES, PTGADGETBUNDLES and PTSITEMAPFOLDERS, are created with VERSION in
            // the 5d part of NewTables. For every table here ViewInfo has a 5d view that selects
            // A.VERSION and a second definition, with 6d as its last version value, that leaves it
            // out. A view text still naming VERSION would no longer match its table once the
            // column is gone, so adding a table here means checking its view entries too.
            DeletedColumns = new PTUpgradeManager.DeletedColInfo[] {
                new PTUpgradeManager.DeletedColInfo("PTCOMMTEMPLATES","VERSION",6d),
                new PTUpgradeManager.DeletedColInfo("PTPAGETEMPLATES","VERSION",6d),
                new PTUpgradeManager.DeletedColInfo("PTGADGETBUNDLES","VERSION",6d),
                new PTUpgradeManager.DeletedColInfo("PTSITEMAPFOLDERS","VERSION",6d),
                new PTUpgradeManager.DeletedColInfo("PTGADGETS","VERSION",6d),
                new PTUpgradeManager.DeletedColInfo("PTGCSERVERS","VERSION",6d),
                new PTUpgradeManager.DeletedColInfo("PTFEDPORTALS","VERSION",6d),
                new PTUpgradeManager.DeletedColInfo("PTCOMMUNITIES","VERSION",6d)
            };

            // Tables to create: name, two flags, a version and a column list; each NewColInfo is a
            // name, two numbers and two flags. The first number is 0, 1 or 2, or 4 once
            // (PTOBJECTBLOBS.DATABLOB), and only with 0 is the second number nonzero. In every
            // entry the first table flag is true exactly when at least one column has its last
            // flag set: PTJOBLOGS, PTMIGRATION, PTPROCLOG and SAMPLEPICKTREE are false and have
            // none. No column has both flags true. A table created here can still get columns
            // added or dropped later, as PTBESTBETS does at 6d.
            NewTables = new NewTableInfo[]{
                //5.0 Tables
                new PTUpgradeManager.NewTableInfo("PTACTIVITIES",true,false, 5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("URI",0,255,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTACTIVITYSECURITY",true,true, 5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("ACTIVITYID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GROUPID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTADMINFOLDERIDPATHS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERLEVEL",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAMEATLEVEL1",0,256,false,false),
						new PTUpgradeManager.NewColInfo("NAMEATLEVEL2",0,256,true,false),
						new PTUpgradeManager.NewColInfo("NAMEATLEVEL3",0,256,true,false),
						new PTUpgradeManager.NewColInfo("NAMEATLEVEL4",0,256,true,false),
						new PTUpgradeManager.NewColInfo("NAMEATLEVEL5",0,256,true,false),
						new PTUpgradeManager.NewColInfo("NAMEATLEVEL6",0,256,true,false),
						new PTUpgradeManager.NewColInfo("NAMEATLEVEL7",0,256,true,false),
						new PTUpgradeManager.NewColInfo("NAMEATLEVEL8",0,256,true,false),
						new PTUpgradeManager.NewColInfo("NAMEATLEVEL9",0,256,true,false),
						new PTUpgradeManager.NewColInfo("NAMEATLEVEL10",0,256,true,false),
						
						new PTUpgradeManager.NewColInfo("IDATLEVEL1",1,0,false,false),
						new PTUpgradeManager.NewColInfo("IDATLEVEL2",1,0,true,false),
						new PTUpgradeManager.NewColInfo("IDATLEVEL3",1,0,true,false),
						new PTUpgradeManager.NewColInfo("IDATLEVEL4",1,0,true,false),
						new PTUpgradeManager.NewColInfo("IDATLEVEL5",1,0,true,false),
						new PTUpgradeManager.NewColInfo("IDATLEVEL6",1,0,true,false),
						new PTUpgradeManager.NewColInfo("IDATLEVEL7",1,0,true,false),
						new PTUpgradeManager.NewColInfo("IDATLEVEL8",1,0,true,false),
						new PTUpgradeManager.NewColInfo("IDATLEVEL9",1,0,true,false),
						new PTUpgradeManager.NewColInfo("IDATLEVEL10",1,0,true,false),
						
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTADMINFOLDEROBJECTS",true,true,5d, new PTUpgradeManager.NewColInfo[]{
							new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
							new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,true),
							new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
							new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
						}
                ),
                new PTUpgradeManager.NewTableInfo("PTADMINFOLDERS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("PARENTFOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("DEFAULTORDERBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("DEFAULTORDERBYASC",1,0,false,false),
						new PTUpgradeManager.NewColInfo("JOBTYPE",1,0,false,false),
						new PTUpgradeManager.NewColInfo("FOLDERTYPE",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTADMINFOLDERSECURITY",true,true,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GROUPID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("ACCESSLEVEL",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTADMINFOLDERSHORTCUTS",true,true,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("USERID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTBESTBETS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("SEARCHSTRING",0,255,false,true),
						new PTUpgradeManager.NewColInfo("ID1",0,32,true,false),
						new PTUpgradeManager.NewColInfo("TYPE1",0,32,true,false),
						new PTUpgradeManager.NewColInfo("NAME1",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ID2",0,32,true,false),
						new PTUpgradeManager.NewColInfo("TYPE2",0,32,true,false),
						new PTUpgradeManager.NewColInfo("NAME2",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ID3",0,32,true,false),
						new PTUpgradeManager.NewColInfo("TYPE3",0,32,true,false),
						new PTUpgradeManager.NewColInfo("NAME3",0,255,true,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTCOMMTEMPLATES",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("HEADERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("FOOTERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("UUID",0,255,true,false),
						new PTUpgradeManager.NewColInfo("VERSION",0,255,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTCOMTEMPPAGETEMPS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("PAGETEMPID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("COMMTEMPID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("TOPICPOS",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTDBQUERIES",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("QUERYNAME",0,255,false,true),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("QUERYSTRING",0,1024,false,false),
						new PTUpgradeManager.NewColInfo("PAGENUM",1,0,false,true),
						new PTUpgradeManager.NewColInfo("CRC",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTEXTDBQUERIES",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("QUERYNAME",0,255,false,true),
						new PTUpgradeManager.NewColInfo("DBTYPE",0,10,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("PACKAGENAME",0,128,false,false),
						new PTUpgradeManager.NewColInfo("QUERYSTRING",0,1024,false,false),
						new PTUpgradeManager.NewColInfo("PAGENUM",1,0,false,true),
						new PTUpgradeManager.NewColInfo("CRC",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTEXTOPERATIONS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("IMAGEUUID",0,255,true,false),
						new PTUpgradeManager.NewColInfo("COMMANDLINE1",0,255,true,false),
						new PTUpgradeManager.NewColInfo("COMMANDLINE2",0,255,true,false),
						new PTUpgradeManager.NewColInfo("COMMANDLINE3",0,255,true,false),
						new PTUpgradeManager.NewColInfo("COMMANDLINE4",0,255,true,false),
						new PTUpgradeManager.NewColInfo("COMMANDLINE5",0,255,true,false),
						new PTUpgradeManager.NewColInfo("COMMANDLINE6",0,255,true,false),
						new PTUpgradeManager.NewColInfo("COMMANDLINE7",0,255,true,false),
						new PTUpgradeManager.NewColInfo("COMMANDLINE8",0,255,true,false),
						new PTUpgradeManager.NewColInfo("RUNASUSER",0,255,false,false),
						new PTUpgradeManager.NewColInfo("RUNASPASSWORD",0,50,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTGADGBUNDLGADGETS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("GADGETID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GADGETBUNDLEID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTGADGETBUNDLES",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("UUID",0,255,true,false),
						new PTUpgradeManager.NewColInfo("VERSION",0,255,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTGROUPLINKS",true,true,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("CHILDID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PARENTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTGROUPSINGROUPS",true,true,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("CHILDID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PARENTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTJOBFOLDERS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("SERVERNAME",0,255,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTJOBLOGS",false,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("INSTANCEID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("JOBID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OPCLASSID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OPOBJECTID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("SEQID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LOGLINE",0,1330,false,false),
						new PTUpgradeManager.NewColInfo("APPENDED",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTLOCALIZATIONS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("ITEMID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("STRINGID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,true),
						new PTUpgradeManager.NewColInfo("LOCALSTRING",0,512,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("DELETED",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTMANDGADGETS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("GADGETID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GROUPID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTMIGRATION",false,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("UUID",0,38,false,false),
						new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("MIGRATIONSTATUS",1,0,true,false),
						new PTUpgradeManager.NewColInfo("MIGRATIONREQUESTOR",1,0,true,false),
						new PTUpgradeManager.NewColInfo("MIGRATIONCOMMENT",0,255,true,false),
						new PTUpgradeManager.NewColInfo("MIGRATIONSTATUSDATE",2,0,true,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTMIGRATIONHISTORY",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("SOURCEPORTALUUID",0,38,false,false),
						new PTUpgradeManager.NewColInfo("MIGRATIONDATE",2,0,false,true),
						new PTUpgradeManager.NewColInfo("MIGRATIONCOMMENT",0,255,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTMIGRATIONPROFILES",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("SOURCEPORTALUUID",0,38,false,true),
						new PTUpgradeManager.NewColInfo("SOURCEUUID",0,38,false,true),
						new PTUpgradeManager.NewColInfo("MAPPEDUUID",0,38,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTOBJECTBLOBS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("DATANOTE",0,255,true,false),
						new PTUpgradeManager.NewColInfo("DATABLOB",4,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPAGETEMPGADGETS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("GADGETID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PAGETEMPID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("COLUMNID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("TOPICPOS",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPAGETEMPLATES",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("DEFAULTPAGENAME",0,255,true,false),
						new PTUpgradeManager.NewColInfo("PAGETYPE",1,0,false,false),
						new PTUpgradeManager.NewColInfo("JOBTYPE",1,0,false,false),
						new PTUpgradeManager.NewColInfo("UUID",0,255,true,false),
						new PTUpgradeManager.NewColInfo("VERSION",0,255,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPICKLISTDATA",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("PROPERTYID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PICKDATA",0,1333,false,false),
						new PTUpgradeManager.NewColInfo("SORTDATA",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPROCLOG",false,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("PTPID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("PTTID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("PROCNAME",0,765,false,false),
						new PTUpgradeManager.NewColInfo("RUNTIME",2,0,true,false),
						new PTUpgradeManager.NewColInfo("MESSAGE",0,1024,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPROFILEPAGES",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("POSITION",1,0,false,false),
						new PTUpgradeManager.NewColInfo("ISPRIVATE",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPROFILESECTIONS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPROFILESOURCES",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("PROVIDER",0,255,false,false),
						new PTUpgradeManager.NewColInfo("AUTHPARTNER",1,0,false,false),
						new PTUpgradeManager.NewColInfo("WEBSERVICEID",1,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPROPCLASSMAP",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("PROPERTYID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPROPERTYDATA",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PROPERTYID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PAGEID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("VALUE",0,1333,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPROPERTYDATA_REF",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PROPERTYID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PAGEID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("VALUE",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTSAVEDSEARCHES",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("FILTERID",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTSEARCHSTATUS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("STATUS",1,0,false,false),
						new PTUpgradeManager.NewColInfo("INDEXLASTUPDATED",2,0,true,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTSITEMAPFOLDERS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GID",0,255,true,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("DEFAULTORDERBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("PARENTFOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("UUID",0,255,true,false),
						new PTUpgradeManager.NewColInfo("VERSION",0,255,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTSITEMAPLINKS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("NAME",0,63,true,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("LINKURL",0,255,true,false),
						new PTUpgradeManager.NewColInfo("PARENTFOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("GID",0,255,true,false),
						new PTUpgradeManager.NewColInfo("LINKCLASSID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LINKOBJECTID",1,0,true,false),
						new PTUpgradeManager.NewColInfo("LINKPAGEID",1,0,true,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,true,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,true,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,true,false),
						new PTUpgradeManager.NewColInfo("DEFAULTORDERBY",1,0,true,false),
						new PTUpgradeManager.NewColInfo("DEFAULTORDERBYASC",1,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTSUACONFIG",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("NAME",0,50,false,true),
						new PTUpgradeManager.NewColInfo("VALUE_INT",1,0,true,false),
						new PTUpgradeManager.NewColInfo("VALUE_TIME",2,0,true,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTSUARANGELOCKS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("STARTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("ENDID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("EXPIRESAT",2,0,true,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTSUBPORTALS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("HEADERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("FOOTERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("ACCESSTYPE",1,0,false,false),
						new PTUpgradeManager.NewColInfo("FIRSTPAGETYPE",1,0,false,false),
						new PTUpgradeManager.NewColInfo("FIRSTPAGEID",1,0,true,false),
						new PTUpgradeManager.NewColInfo("NAVIGATIONSCHEME",1,0,false,false),
						new PTUpgradeManager.NewColInfo("MANDATORYLINKSID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("RRACCESSTYPE",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTSYNCLINKS",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("AUTHSOURCEID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("CHILDID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PARENTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("STATUS",1,0,true,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTUSERINFOMAP",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("PROPERTYID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("ATTRIBUTE",0,255,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTUSERLINKS",true,true,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("USERID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GROUPID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTUSERSIGNATURES",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("PROFILESOURCEID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("USERID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("SIGNATURE",0,255,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTWEBSERVICES",true,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("ENABLED",1,0,true,false),
						new PTUpgradeManager.NewColInfo("DISABLEDMSG",0,255,true,false),
						new PTUpgradeManager.NewColInfo("GADGETSERVERID",1,0,true,false),
						new PTUpgradeManager.NewColInfo("USERINTERFACES",0,1020,true,false),
						new PTUpgradeManager.NewColInfo("CARDSUBMITTYPE",1,0,false,false),
						new PTUpgradeManager.NewColInfo("PROVIDERCLSID",0,38,false,false),
						new PTUpgradeManager.NewColInfo("PERSONALIZATION",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("SAMPLEPICKTREE",false,false,5d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("PICKCOL1",0,255,false,false),
						new PTUpgradeManager.NewColInfo("SORTCOL1",1,0,false,false),
						new PTUpgradeManager.NewColInfo("PICKCOL2",0,255,false,false),
						new PTUpgradeManager.NewColInfo("SORTCOL2",1,0,false,false),
						new PTUpgradeManager.NewColInfo("PICKCOL3",0,255,false,false),
						new PTUpgradeManager.NewColInfo("SORTCOL3",1,0,false,false)
					}
                ),


                //6.0 Tables
                new PTUpgradeManager.NewTableInfo("PTPAGEIDMAP",true,false,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("NEWPAGEOBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("OLDPAGEID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("INCOMMUNITY",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPAGES",true,false,6d, new PTUpgradeManager.NewColInfo[]{
					new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
				new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
				new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
				new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
				new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
				new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
				new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
				new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
				new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
				new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
				new PTUpgradeManager.NewColInfo("TOPICPOS",1,0,false,false),
				new PTUpgradeManager.NewColInfo("PAGETYPE",1,0,false,false),
				new PTUpgradeManager.NewColInfo("PAGETEMPLATEID",1,0,false,false),
				new PTUpgradeManager.NewColInfo("INHERITPAGETEMP",1,0,false,false),
				new PTUpgradeManager.NewColInfo("NOTDELETABLE",1,0,false,false),
				new PTUpgradeManager.NewColInfo("MARKEDFORDELETE",1,0,true,false),
				new PTUpgradeManager.NewColInfo("UUID",0,255,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPAGESECURITY",true,false,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GROUPID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("ACCESSLEVEL",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPAGEGADGETS",true,false,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("PAGEID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GADGETID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("COLUMNID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("TOPICPOS",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTPREFS",true,false,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("USERID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GADGETID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PREFCLASSID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PREFOBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PREFNAME",0,255,false,true),
						new PTUpgradeManager.NewColInfo("PREFVALUETYPE",1,0,false,false),
						new PTUpgradeManager.NewColInfo("PREFVALUE",0,255,true,false),
						new PTUpgradeManager.NewColInfo("PAGENUMBER",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTSUBSCRIPTIONS",true,false,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("CLASSID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GROUPLIST",0,2000,false,false),
						new PTUpgradeManager.NewColInfo("PAGENUMBER",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTUSERGROUPPROPMAP",true,true,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("PROPID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GROUPID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("ISDIRTY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTDGROUPLINKSCRATCH",true,true,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("USERID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("GROUPID",1,0,false,true)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTGUESTLOGINS",true,false,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
						new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
						new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
						new PTUpgradeManager.NewColInfo("GUESTUSERID",1,0,false,false),
						new PTUpgradeManager.NewColInfo("SSOVENDOR",1,0,false,false),
						new PTUpgradeManager.NewColInfo("GUESTREDIRECTTOLOGIN",1,0,false,false),
						new PTUpgradeManager.NewColInfo("REDIRECTONLOGOUT",1,0,false,false),
						new PTUpgradeManager.NewColInfo("SUBPORTALID",1,0,false,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTEXPRESSIONS",true,false,6d, new PTUpgradeManager.NewColInfo[]{
							new PTUpgradeManager.NewColInfo("OBJECTID",1,0,false,true),
							new PTUpgradeManager.NewColInfo("FOLDERID",1,0,false,false),
							new PTUpgradeManager.NewColInfo("OWNERID",1,0,false,false),
							new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
							new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
							new PTUpgradeManager.NewColInfo("ISLOCALIZED",1,0,false,false),
							new PTUpgradeManager.NewColInfo("LANG",0,10,false,false),
							new PTUpgradeManager.NewColInfo("CREATED",2,0,false,false),
							new PTUpgradeManager.NewColInfo("LASTMODIFIED",2,0,false,false),
							new PTUpgradeManager.NewColInfo("LASTMODIFIEDBY",1,0,false,false),
							new PTUpgradeManager.NewColInfo("CONDITIONTYPEID",1,0,false,false),
							new PTUpgradeManager.NewColInfo("CONDITIONVALUETYPE",1,0,false,false),
							new PTUpgradeManager.NewColInfo("CONDITIONVALUE",0,255,false,false),
							new PTUpgradeManager.NewColInfo("OPERATORID",1,0,false,false),
							new PTUpgradeManager.NewColInfo("ACTIONTYPE",1,0,true,false),
							new PTUpgradeManager.NewColInfo("ACTIONVALUE",1,0,false,false),
							new PTUpgradeManager.NewColInfo("TOPICPOS",1,0,false,false)
						}
                ),
                new PTUpgradeManager.NewTableInfo("PTEXPRESSIONSINEXPRESSIONS",true,true,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("SUBEXPRESSIONID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("PARENTEXPRESSIONID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTUSERTYPES",true,false,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("TYPE",1,0,false,true),
						new PTUpgradeManager.NewColInfo("DESCRIPTION",0,255,true,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTUSERGROUPSIGNATURES",true,false,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("GROUPID",1,0,false,true),
						new PTUpgradeManager.NewColInfo("SIGNATURE",0,255,false,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                ),
                new PTUpgradeManager.NewTableInfo("PTBESTBETTARGETS",true,false,6d, new PTUpgradeManager.NewColInfo[]{
						new PTUpgradeManager.NewColInfo("SEARCHSTRING",0,255,false,true),
						new PTUpgradeManager.NewColInfo("ID",0,32,false,true),
						new PTUpgradeManager.NewColInfo("TYPE",0,32,false,true),
						new PTUpgradeManager.NewColInfo("NAME",0,255,false,false),
						new PTUpgradeManager.NewColInfo("RANK",1,0,true,false),
						new PTUpgradeManager.NewColInfo("LASTMODIFIED_T",2,0,true,false)
					}
                )
            };

            // Indexes to create: table, index name, column text, three flags and a version. The
            // column text is one string, comma-separated and once carrying a sort keyword
            // (LASTMODIFIED_T DESC), so nothing here splits it into names. PK_PTSERVERCONFIG is
            // the only entry with all three flags true. Several entries depend on other lists:
            // IX_PTGMTYPE names ISSTATIC and ISDYNAMIC, which InsertedColumns adds to PTUSERLINKS
            // only at 6d, and the 6d indexes on PTPAGES, PTPREFS, PTPAGEIDMAP, PTGUESTLOGINS and
            // PTEXPRESSIONS need the 6d tables from NewTables, so none of them can be built before
            // those exist.
            NewIndices = new PTUpgradeManager.NewIndexInfo[] {
                new PTUpgradeManager.NewIndexInfo("PTUSERINTERFACES","IX_PTUSERINTERFACENAMES","NAME, FOLDERID",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTACTIVITIES","IX_PTACTIVITYNAMES","NAME",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTACTIVITIES","IX_PTACTIVITYURI","URI",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTSAVEDSEARCHES","IX_PTSAVSRCHNAMES","NAME, FOLDERID",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTPROFILESOURCES","IX_PTPROFILESOURCENAMES","NAME, FOLDERID",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTWEBSERVICES","IX_PTWEBSERVICESNAMES","NAME, FOLDERID",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTSUBPORTALS","IX_PTSUBPORTALNAMES","NAME, FOLDERID",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTADMINFOLDERS","IX_PTADMINFOLDERNAMES","PARENTFOLDERID, NAME",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTADMINFOLDERIDPATHS","IX_PTADMINFLDRIDPATH1","IDATLEVEL1",false,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTADMINFOLDERIDPATHS","IX_PTADMINFLDRIDPATH2","IDATLEVEL2",false,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTADMINFOLDEROBJECTS","IX_PTADMINFOLDEROBJECTSID","FOLDERID",false,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTADMINFOLDERSECURITY","IX_PTADMINFLDRSECBYGRP","GROUPID",false,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTCOMMTEMPLATES","IX_PTCOMMTEMPLATES","NAME, FOLDERID",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTGADGETBUNDLES","IX_PTGADGETBUNDLES","NAME, FOLDERID",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTPAGETEMPLATES","IX_PTPAGETEMPLATES","NAME, FOLDERID",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTSITEMAPFOLDERS","IX_PTSITEMAPFOLDERS","NAME, FOLDERID",true,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTSERVERCONFIG","PK_PTSERVERCONFIG","SETTINGID",true,true,true,5d),
                new PTUpgradeManager.NewIndexInfo("PTUSERINFOMAP","IX_PTUSERINFO","ATTRIBUTE",false,false,false,5d),
                new PTUpgradeManager.NewIndexInfo("PTFEDPORTALS","IX_PTFEDPORTALS","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTAUTHSOURCES","IX_PTAUTHNAMES","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTGCSERVERS","IX_PTGCSERVERS","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTJOBS","IX_PTJOBNAMES","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTINVITATIONS","IX_PTINVITES","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTFILTERS","IX_PTFILTERNAMES","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTGADGETS","IX_PTGADGETSNAMES","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTDOCUMENTTYPES","IX_PTDOCTYPENAMES","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTDATASOURCES","IX_PT_DS_NAMES","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTCRAWLERS","IX_PTCRAWLERNAMES","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTTAXONOMISTS","IX_PTTAXONOMISTS","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTPROPERTIES","IX_PTPROPNAMES","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTCOMMUNITIES","IX_PTCOMMUNITIES","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTUSERGROUPS","IX_PTGROUPNAMES","NAME, FOLDERID",true,false,false,DB_VERSION_CONSTANT_4_5_WS),
                new PTUpgradeManager.NewIndexInfo("PTPAGEIDMAP","IX_PTPAGEIDMAP","OLDPAGEID, INCOMMUNITY",true,false,false,6d),
                new PTUpgradeManager.NewIndexInfo("PTPAGES","IX_PTPAGES","NAME, FOLDERID",true,false,false,6d),
                new PTUpgradeManager.NewIndexInfo("PTPAGEGADGETS","IX_PTPAGEGADGETSPG","PAGEID, GADGETID",false,false,false,6d),
                new PTUpgradeManager.NewIndexInfo("PTUSERLINKS","IX_PTGMTYPE","GROUPID, ISSTATIC, ISDYNAMIC",false,false,false,6d),
                new PTUpgradeManager.NewIndexInfo("PTGUESTLOGINS","IX_PTGUESTLOGINNAMES","NAME, FOLDERID",true,false,false,6d),
                new PTUpgradeManager.NewIndexInfo("PTGUESTLOGINS","IX_PTGUESTLOGINSUBPORTALIDS","SUBPORTALID",true,false,false,6d),
                new PTUpgradeManager.NewIndexInfo("PTEXPRESSIONS","IX_PTEXPRESSIONNAMES","NAME, FOLDERID",true,false,false,6d),
                new PTUpgradeManager.NewIndexInfo("PTEXTOPERATIONS","IX_PTEXTOPERATIONS","NAME, FOLDERID",true,false,false,6d),
                new PTUpgradeManager.NewIndexInfo("PTPREFS","IX_PTPTPAGESGADGETID","GADGETID",false,false,false,6d),
                new PTUpgradeManager.NewIndexInfo("PTPREFS","IX_PTPTPAGESCLSOBJ","PREFCLASSID, PREFOBJECTID",false,false,false,6d),
                new PTUpgradeManager.NewIndexInfo("PTPAGES","IX_PTPTPAGESFOLDERID","FOLDERID",false,false,false,6d),
                new PTUpgradeManager.NewIndexInfo("PTPROPERTYDATA","IX_PTPTLASTMOD","LASTMODIFIED_T DESC",false,false,false,6d)
            };

            // Pairs a setting id with a descriptive name. The literal ids run upward with gaps,
            // and six entries take their id from PT_SERVER_CONFIG_SETTINGNAME constants instead; a
            // new literal id must not equal one of those constants, or the same id would appear
            // twice with different names. The name text is data and is kept exactly as written,
            // including spaces and mixed case.
            ServerConfigMapping = new PTUpgradeManager.ServerConfigInfo[] {
                new PTUpgradeManager.ServerConfigInfo(1,"dalrilia server install path"),
                new PTUpgradeManager.ServerConfigInfo(2,"dalrilia web server URL"),
                new PTUpgradeManager.ServerConfigInfo(3,"display files directory URL"),
                new PTUpgradeManager.ServerConfigInfo(4,"open federated search page URL"),
                new PTUpgradeManager.ServerConfigInfo(8,"image files path"),
                new PTUpgradeManager.ServerConfigInfo(9,"issues path"),
                new PTUpgradeManager.ServerConfigInfo(10,"allow new user creation to all"),
                new PTUpgradeManager.ServerConfigInfo(11,"time window for tracking bad logons"),
                new PTUpgradeManager.ServerConfigInfo(12,"number of failed logons to lock account"),
                new PTUpgradeManager.ServerConfigInfo(13,"minutes for an account to remain locked"),
                new PTUpgradeManager.ServerConfigInfo(14,"enable account locking"),
                new PTUpgradeManager.ServerConfigInfo(15,"days before job logs should be expired"),
                new PTUpgradeManager.ServerConfigInfo(16,"audit config"),
                new PTUpgradeManager.ServerConfigInfo(17,"audit archive path"),
                new PTUpgradeManager.ServerConfigInfo(18,"days in database"),
                new PTUpgradeManager.ServerConfigInfo(19,"days in archive"),
                new PTUpgradeManager.ServerConfigInfo(20,"enable legacy MyPortal access"),
                new PTUpgradeManager.ServerConfigInfo(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_HOST_NAME,"query host name"),
                new PTUpgradeManager.ServerConfigInfo(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_PORT_NUMBER,"query port number"),
                new PTUpgradeManager.ServerConfigInfo(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_HOST_NAME,"indexing host name"),
                new PTUpgradeManager.ServerConfigInfo(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_PORT_NUMBER,"indexing port number"),
                new PTUpgradeManager.ServerConfigInfo(30,"default field alias"),
                new PTUpgradeManager.ServerConfigInfo(31,"allow thesaurus expansion"),
                new PTUpgradeManager.ServerConfigInfo(32,"number of cards in a bulk import"),
                new PTUpgradeManager.ServerConfigInfo(33,"number of document summary tokens"),
                new PTUpgradeManager.ServerConfigInfo(34,"number of tokens in kwic window"),
                new PTUpgradeManager.ServerConfigInfo(35,"maximum number of kwics to display"),
                new PTUpgradeManager.ServerConfigInfo(36,"maximum number of document bytes in a bulk import"),
                new PTUpgradeManager.ServerConfigInfo(37,"maximum number of bytes in an encoded document"),
                new PTUpgradeManager.ServerConfigInfo(38,"maximum number of terms retrieved per document"),
                new PTUpgradeManager.ServerConfigInfo(39,"default locale"),
                new PTUpgradeManager.ServerConfigInfo(40,"default timezone"),
                new PTUpgradeManager.ServerConfigInfo(41,"default charset"),
                new PTUpgradeManager.ServerConfigInfo(42,"naming authority"),
                new PTUpgradeManager.ServerConfigInfo(43,"numeric auth enabled"),
                new PTUpgradeManager.ServerConfigInfo(44,"numeric auth auto assign enabled"),
                new PTUpgradeManager.ServerConfigInfo(45,"schema version"),
                new PTUpgradeManager.ServerConfigInfo(49,"state files path"),
                new PTUpgradeManager.ServerConfigInfo(50,"property bag files path"),
                new PTUpgradeManager.ServerConfigInfo(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_HOST_NAME,"failover query host name"),
                new PTUpgradeManager.ServerConfigInfo(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_PORT_NUMBER,"failover query port number"),
                new PTUpgradeManager.ServerConfigInfo(53,"number of cards in an update request"),
                new PTUpgradeManager.ServerConfigInfo(55,"folder description type"),
                new PTUpgradeManager.ServerConfigInfo(56,"number of subfolders displayed under folder"),
                new PTUpgradeManager.ServerConfigInfo(57,"number of folder columns"),
                new PTUpgradeManager.ServerConfigInfo(58,"number of documents per page"),
                new PTUpgradeManager.ServerConfigInfo(59,"document description type"),
                new PTUpgradeManager.ServerConfigInfo(61,"related resources placement"),
                new PTUpgradeManager.ServerConfigInfo(62,"portal uuid"),
                new PTUpgradeManager.ServerConfigInfo(63,"dalrilia soap api URL"),
                new PTUpgradeManager.ServerConfigInfo(64,"end user object cache timeout seconds"),
                new PTUpgradeManager.ServerConfigInfo(65,"login token root key"),
                new PTUpgradeManager.ServerConfigInfo(66,"browsing source"),
                new PTUpgradeManager.ServerConfigInfo(67,"index community user membership"),
                new PTUpgradeManager.ServerConfigInfo(68,"browsing property columns"),
                new PTUpgradeManager.ServerConfigInfo(69,"dalrilia collaboration server installed"),
                new PTUpgradeManager.ServerConfigInfo(70,"dalrilia content server installed"),
                new PTUpgradeManager.ServerConfigInfo(73,"synchronous admin object indexing")
            };

            // View definitions: name, SELECT text, two version values and, on the last entry only,
            // an extra 1. {0} stands where two columns are compared and {1} before each CLASSID
            // literal, so both must be replaced before the text is valid SQL, and the join it
            // expresses depends on what replaces {0}. A name may occur twice, once per second
            // version value; the 6d PTVCOMMUNITIES drops VERSION and adds INHERITCOMMTEMP and
            // DELETINGFOLDER, matching DeletedColumns and InsertedColumns. In the concatenated
            // PTVFOLDERSECURITY text the tab keeps USERID and FROM apart. CLASSID literals repeat
            // arrClasses ids, such as 514 for PTPAGES.
            ViewInfo = new PTUpgradeManager.NewViewInfo[] {

                // Group membership or VGROUP1 views
                new PTUpgradeManager.NewViewInfo("PTVGROUPMEMBERSHIP","SELECT ul.userid as USERID, gg.parentid as GROUPID " + 
																   "FROM PTUSERLINKS ul, PTGROUPSINGROUPS gg WHERE ul.groupid=gg.childid",5d,5d),
                new PTUpgradeManager.NewViewInfo("PTVFOLDERSECURITY","SELECT fs.OBJECTID, fs.GROUPID, fs.ACCESSLEVEL, gm.USERID"+
 														   "\tFROM PTFOLDERSECURITY fs, PTVGROUPMEMBERSHIP gm, PTUSERGROUPS ug WHERE fs.GROUPID = gm.GROUPID AND ug.OBJECTID {0} gm.GROUPID",
														   DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVUSERS"," SELECT A.OBJECTID, A.NAMECRC_A, A.NAMECRC_B, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.AUTHSOURCEID, A.AUTHUSERNAME, A.AUTHUNIQUENAME, A.PASSWORD, A.MAPPINGAUTHNAME, A.LOGINNAME, A.NUMUSERNAME, A.NUMPASSWORD, Z.ACQUIREDAT AS LOCKED FROM PTUSERS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 1",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVUSERGROUPS","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.AUTHSOURCEID, A.SYNCHGROUPNAME, A.MAPPINGAUTHNAME, A.AUTHUNIQUENAME, Z.ACQUIREDAT AS LOCKED FROM PTUSERGROUPS A, PTOBJECTLOCKS Z  WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 2",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVAUTHSOURCES","\tSELECT A.OBJECTID, A.AUTHTYPE, A.SYNCTYPE, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.PROVIDER, A.IMAGEUUID, A.SERVERADDRESS, A.CONFIGINFO, A.PREFIXSTRING, A.EVERYONEGROUPID, A.AUTHPARTNER, A.SUPPORTSSYNC, A.WEBSERVICEID, Z.ACQUIREDAT AS LOCKED FROM PTAUTHSOURCES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 3",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVFILTERS","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.FILTERTYPE, Z.ACQUIREDAT AS LOCKED FROM PTFILTERS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 32",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVGADGETS","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.IMAGEUUID, A.PROVIDERCLSID, A.ALIGNMENT, A.GADGETTYPE, A.FLAGS, A.UUID, A.VERSION, A.MANDATORYORDER, A.TEMPLATEID, A.WEBSERVICEID, B.USERINTERFACES, Z.ACQUIREDAT AS LOCKED FROM PTGADGETS A, PTWEBSERVICES B, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND B.OBJECTID {0} A.WEBSERVICEID AND Z.CLASSID {1} 43",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVGADGETTEMPLATES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.IMAGEUUID, A.PROVIDERCLSID, A.ALIGNMENT, A.GADGETTYPE, A.FLAGS, A.UUID, A.VERSION, A.MANDATORYORDER, A.TEMPLATEID, A.WEBSERVICEID, B.USERINTERFACES, Z.ACQUIREDAT AS LOCKED FROM PTGADGETS A, PTWEBSERVICES B, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND B.OBJECTID {0} A.WEBSERVICEID AND Z.CLASSID {1} 61",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVSAVEDSEARCHES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.FILTERID, Z.ACQUIREDAT AS LOCKED FROM PTSAVEDSEARCHES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 33",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVDATASOURCES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.IMAGEUUID, A.DSPROVIDERCLSID, A.WEBSERVICEID, Z.ACQUIREDAT AS LOCKED FROM PTDATASOURCES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 35",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVPROPERTIES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.VALUETYPE, A.HREF, A.SEARCHABLE, A.READONLYVALUE, A.REFCLASS, A.MULTIVALUED, A.VISIBLE, A.MANDATORY, A.PICKTYPE, A.PICKTABLE, A.CARDPROP, Z.ACQUIREDAT AS LOCKED FROM PTPROPERTIES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 36",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVDOCUMENTTYPES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.IMAGEUUID, A.ACCESSORCLSID, A.ACCESSORFORMATID, Z.ACQUIREDAT AS LOCKED FROM PTDOCUMENTTYPES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 37",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVCRAWLERS","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.IMAGEUUID, A.DATASOURCEID, Z.ACQUIREDAT AS LOCKED FROM PTCRAWLERS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 38",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVTAXONOMISTS","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, Z.ACQUIREDAT AS LOCKED FROM PTTAXONOMISTS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 42",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVJOBS","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.LASTRUNTIME, A.NEXTRUNTIME, Z.ACQUIREDAT AS LOCKED, JH.STATUS, JH.MESSAGE, JH.SERVERNAME FROM PTJOBS A, PTOBJECTLOCKS Z, PTJOBHISTORY JH WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 256 AND JH.JOBID {0} A.OBJECTID AND JH.RUNTIME {0} A.LASTRUNTIME",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVCOMMUNITIES","SELECT A.OBJECTID, A.FOLDERID, A.SITEMAPROOTID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.OWNERINFO, A.COMMTEMPID, A.MANDATORYTABORDER, A.HEADERID, A.FOOTERID, A.UUID, A.VERSION, Z.ACQUIREDAT AS LOCKED FROM PTCOMMUNITIES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 512",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVFEDPORTALS","SELECT A.OBJECTID, A.WEBSERVICEID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.SEARCHPROVCLSID, A.IMAGEUUID, A.THISPORTALID, A.FEDERATEDPORTALID, A.EXPIRATIONMINUTES, A.UUID, A.VERSION, Z.ACQUIREDAT AS LOCKED FROM PTFEDPORTALS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 46",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVGCSERVERS","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.PROVIDERCLSID, A.UUID, A.VERSION, Z.ACQUIREDAT AS LOCKED FROM PTGCSERVERS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 48",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVINVITATIONS","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, Z.ACQUIREDAT AS LOCKED FROM PTINVITATIONS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 44",DB_VERSION_CONSTANT_4_5_WS,5d),

                new PTUpgradeManager.NewViewInfo("PTVUSERINTERFACES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.UNIQUEID, A.URL, A.DTDURL, Z.ACQUIREDAT AS LOCKED FROM PTUSERINTERFACES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 53",DB_VERSION_CONSTANT_4_5_WS, 5d),

                new PTUpgradeManager.NewViewInfo("PTVCOMMTEMPLATES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.HEADERID, A.FOOTERID, A.UUID, A.VERSION, Z.ACQUIREDAT AS LOCKED FROM PTCOMMTEMPLATES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 54",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVGADGETBUNDLES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.UUID, A.VERSION, Z.ACQUIREDAT AS LOCKED FROM PTGADGETBUNDLES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 55",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVPAGETEMPLATES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.DEFAULTPAGENAME, A.PAGETYPE, A.JOBTYPE, A.UUID, A.VERSION, Z.ACQUIREDAT AS LOCKED FROM PTPAGETEMPLATES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 56",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVSITEMAPFOLDERS","SELECT A.OBJECTID, A.GID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.DEFAULTORDERBY, A.FOLDERID, A.PARENTFOLDERID, A.UUID, A.VERSION, Z.ACQUIREDAT AS LOCKED FROM PTSITEMAPFOLDERS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 515",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVWEBSERVICES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.ENABLED, A.DISABLEDMSG, A.GADGETSERVERID, A.USERINTERFACES, A.CARDSUBMITTYPE, A.PROVIDERCLSID, A.PERSONALIZATION, Z.ACQUIREDAT AS LOCKED FROM PTWEBSERVICES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 47",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVEXTOPERATIONS","SELECT A.OBJECTID, A.FOLDERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.OWNERID, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.IMAGEUUID, A.COMMANDLINE1, A.COMMANDLINE2, A.COMMANDLINE3, A.COMMANDLINE4, A.COMMANDLINE5, A.COMMANDLINE6, A.COMMANDLINE7, A.COMMANDLINE8, A.RUNASUSER, A.RUNASPASSWORD, Z.ACQUIREDAT AS LOCKED FROM PTEXTOPERATIONS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 58",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVPROFILEPAGES","SELECT A.OBJECTID, A.FOLDERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.OWNERID, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.POSITION, A.ISPRIVATE, Z.ACQUIREDAT AS LOCKED FROM PTPROFILEPAGES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 59",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVPROFILESECTIONS","SELECT A.OBJECTID, A.FOLDERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.OWNERID, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, Z.ACQUIREDAT AS LOCKED FROM PTPROFILESECTIONS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 60",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVPROFILESOURCES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.PROVIDER, A.AUTHPARTNER, A.WEBSERVICEID, Z.ACQUIREDAT AS LOCKED FROM PTPROFILESOURCES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 7",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVSUBPORTALS","SELECT A.OBJECTID, A.FOLDERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.OWNERID, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.HEADERID, A.FOOTERID, A.ACCESSTYPE, A.FIRSTPAGETYPE, A.FIRSTPAGEID, A.NAVIGATIONSCHEME, A.MANDATORYLINKSID, A.RRACCESSTYPE, Z.ACQUIREDAT AS LOCKED FROM PTSUBPORTALS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 8",5d,5d),

                new PTUpgradeManager.NewViewInfo("PTVPAGES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.TOPICPOS, A.PAGETYPE, A.PAGETEMPLATEID, A.INHERITPAGETEMP, A.NOTDELETABLE, A.MARKEDFORDELETE, A.UUID, Z.ACQUIREDAT AS LOCKED FROM PTPAGES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 514",6d,6d),

                new PTUpgradeManager.NewViewInfo("PTVCOMMUNITIES","SELECT A.OBJECTID, A.FOLDERID, A.SITEMAPROOTID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.OWNERINFO, A.COMMTEMPID, A.INHERITCOMMTEMP, A.MANDATORYTABORDER, A.HEADERID, A.FOOTERID, A.DELETINGFOLDER, A.UUID, Z.ACQUIREDAT AS LOCKED FROM PTCOMMUNITIES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 512",DB_VERSION_CONSTANT_4_5_WS,6d),

                new PTUpgradeManager.NewViewInfo("PTVCOMMTEMPLATES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.HEADERID, A.FOOTERID, A.UUID, Z.ACQUIREDAT AS LOCKED FROM PTCOMMTEMPLATES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 54",5d,6d),

                new PTUpgradeManager.NewViewInfo("PTVPAGETEMPLATES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.DEFAULTPAGENAME, A.DPISLOCALIZED, A.DPLANG, A.PAGETYPE, A.JOBTYPE, A.UUID, Z.ACQUIREDAT AS LOCKED FROM PTPAGETEMPLATES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 56",5d,6d),

                new PTUpgradeManager.NewViewInfo("PTVGADGETBUNDLES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.UUID, Z.ACQUIREDAT AS LOCKED FROM PTGADGETBUNDLES A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 55",5d,6d),
                
                new PTUpgradeManager.NewViewInfo("PTVSITEMAPFOLDERS","SELECT A.OBJECTID, A.GID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.DEFAULTORDERBY, A.FOLDERID, A.PARENTFOLDERID, A.UUID, Z.ACQUIREDAT AS LOCKED FROM PTSITEMAPFOLDERS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 515",5d,6d),

                new PTUpgradeManager.NewViewInfo("PTVGADGETS","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.IMAGEUUID, A.PROVIDERCLSID, A.ALIGNMENT, A.GADGETTYPE, A.FLAGS, A.UUID, A.MANDATORYORDER, A.TEMPLATEID, A.WEBSERVICEID, B.USERINTERFACES, Z.ACQUIREDAT AS LOCKED FROM PTGADGETS A, PTWEBSERVICES B, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND B.OBJECTID {0} A.WEBSERVICEID AND Z.CLASSID {1} 43",DB_VERSION_CONSTANT_4_5_WS,6d),
                
                new PTUpgradeManager.NewViewInfo("PTVGADGETTEMPLATES","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.IMAGEUUID, A.PROVIDERCLSID, A.ALIGNMENT, A.GADGETTYPE, A.FLAGS, A.UUID, A.MANDATORYORDER, A.TEMPLATEID, A.WEBSERVICEID, B.USERINTERFACES, Z.ACQUIREDAT AS LOCKED FROM PTGADGETS A, PTWEBSERVICES B, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND B.OBJECTID {0} A.WEBSERVICEID AND Z.CLASSID {1} 61",5d,6d),

                new PTUpgradeManager.NewViewInfo("PTVGCSERVERS","SELECT A.OBJECTID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.PROVIDERCLSID, A.UUID, Z.ACQUIREDAT AS LOCKED FROM PTGCSERVERS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 48",DB_VERSION_CONSTANT_4_5_WS,6d),

                new PTUpgradeManager.NewViewInfo("PTVFEDPORTALS","SELECT A.OBJECTID, A.WEBSERVICEID, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.SEARCHPROVCLSID, A.IMAGEUUID, A.THISPORTALID, A.FEDERATEDPORTALID, A.EXPIRATIONMINUTES, A.UUID, Z.ACQUIREDAT AS LOCKED FROM PTFEDPORTALS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 46",DB_VERSION_CONSTANT_4_5_WS,6d),


                // Group membership or VGROUP1 views
                new PTUpgradeManager.NewViewInfo("PTVGROUPMEMBERSHIP","SELECT UL.USERID AS USERID, GG.PARENTID AS GROUPID FROM PTUSERLINKS UL, PTGROUPSINGROUPS GG WHERE UL.GROUPID=GG.CHILDID AND (UL.ISDYNAMIC = 1 OR UL.ISSTATIC = 1)",5d,6d),

                // changed definition of PTVSUBPORTALS, 6.0 has the additional STYLESHEET column
                new PTUpgradeManager.NewViewInfo("PTVSUBPORTALS","SELECT A.OBJECTID, A.FOLDERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.OWNERID, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.HEADERID, A.FOOTERID, A.ACCESSTYPE, A.FIRSTPAGETYPE, A.FIRSTPAGEID, A.NAVIGATIONSCHEME, A.MANDATORYLINKSID, A.RRACCESSTYPE, A.STYLESHEET, Z.ACQUIREDAT AS LOCKED FROM PTSUBPORTALS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 8",5d,6d),
                
                new PTUpgradeManager.NewViewInfo("PTVGUESTLOGINS","SELECT A.OBJECTID, A.FOLDERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.OWNERID, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.GUESTUSERID, A.SSOVENDOR, A.GUESTREDIRECTTOLOGIN, A.REDIRECTONLOGOUT, A.SUBPORTALID, Z.ACQUIREDAT AS LOCKED FROM PTGUESTLOGINS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 520",6d,6d),

                new PTUpgradeManager.NewViewInfo("PTVEXPRESSIONS","SELECT A.OBJECTID, A.FOLDERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.OWNERID, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.CONDITIONTYPEID, A.CONDITIONVALUETYPE, A.CONDITIONVALUE, A.OPERATORID, A.ACTIONTYPE, A.ACTIONVALUE, A.TOPICPOS, Z.ACQUIREDAT AS LOCKED FROM PTEXPRESSIONS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 519",6d,6d),

                new PTUpgradeManager.NewViewInfo("PTVUSERS","SELECT A.OBJECTID, A.NAMECRC_A, A.NAMECRC_B, A.FOLDERID, A.OWNERID, A.NAME, A.DESCRIPTION, A.ISLOCALIZED, A.LANG, A.CREATED, A.LASTMODIFIED, A.LASTMODIFIEDBY, A.AUTHSOURCEID, A.AUTHUSERNAME, A.AUTHUNIQUENAME, A.PASSWORD, A.MAPPINGAUTHNAME, A.LOGINNAME, A.NUMUSERNAME, A.NUMPASSWORD, A.USERTYPE, Z.ACQUIREDAT AS LOCKED FROM PTUSERS A, PTOBJECTLOCKS Z WHERE Z.OBJECTID {0} A.OBJECTID AND Z.CLASSID {1} 1",DB_VERSION_CONSTANT_4_5_WS,6d),

                new PTUpgradeManager.NewViewInfo("PTVPROPERTYDATA_DATE","SELECT PD.PROPERTYID, PD.OBJECTID, PD.CLASSID, PD.VALUE AS DTVALUE FROM PTPROPERTYDATA PD, PTPROPERTIES PP WHERE PD.PROPERTYID = PP.OBJECTID AND PP.VALUETYPE = 7",6d,6d,1)

            };

            // Class ids listed as defunct: 47, 513 and 514, with no table or version attached. Two
            // of them, 47 and 514, also appear in arrClasses with 6d version values, and 514 is
            // the CLASSID the 6d PTVPAGES view filters on, so code that walks both lists meets
            // these ids in each. The trailing comma after the last entry is allowed by C# array
            // initializers.
            arrDefunctClasses = new PTUpgradeManager.DefunctClassInfo[]{
                new PTUpgradeManager.DefunctClassInfo(47),
                new PTUpgradeManager.DefunctClassInfo(513),
                new PTUpgradeManager.DefunctClassInfo(514),
            };

            // Named database objects, each paired with 0 or 1. The eight entries form two groups
            // of four with the same layout: a name ending in _PKG paired with 0, followed by three
            // names paired with 1. The array keeps the order as written, so the 0 entry leads its
            // group; a new group would follow the same pattern to match.
            arrOracleMaterializationObjects = new PTUpgradeManager.OracleMaterializationObjectInfo[]{
                new PTUpgradeManager.OracleMaterializationObjectInfo("PTUL_STATE_PKG",0),
                new PTUpgradeManager.OracleMaterializationObjectInfo("UPDATE_PTUL_RESET",1),
                new PTUpgradeManager.OracleMaterializationObjectInfo("MODIFY_PTUL",1),
                new PTUpgradeManager.OracleMaterializationObjectInfo("MODIFY_PTUL_AFTER",1),
                new PTUpgradeManager.OracleMaterializationObjectInfo("PTGG_STATE_PKG",0),
                new PTUpgradeManager.OracleMaterializationObjectInfo("UPDATE_PTGG_RESET",1),
                new PTUpgradeManager.OracleMaterializationObjectInfo("MODIFY_PTGG",1),
                new PTUpgradeManager.OracleMaterializationObjectInfo("MODIFY_PTGG_AFTER",1)
            };

            // Extended materialized view PTVGROUPMEMBERSHIP
            PTVGroupMembershipTable = new PTUpgradeManager.NewTableInfo("PTVGROUPMEMBERSHIP",true,true,6d,"VGROUPMEMBERSHIP1",
                new PTUpgradeManager.NewColInfo[]{
                    new PTUpgradeManager.NewColInfo("USERID",1,0,false,true),
                    new PTUpgradeManager.NewColInfo("GROUPID",1,0,false,true)
                }
                );

            // Single index on GROUPID for PTVGroupMembershipTable, the table assigned just above
            // under the same name as the PTVGROUPMEMBERSHIP view in ViewInfo. Both are held in
            // their own fields rather than in NewTables or NewIndices, and both carry 6d. That
            // table's two columns, USERID and GROUPID, each have their last flag true, and its
            // first flag is also true, matching the rule the NewTables entries follow; it also
            // passes one extra text argument that no NewTables entry has.
            PTVGroupMembershipIndex = new PTUpgradeManager.NewIndexInfo("PTVGROUPMEMBERSHIP","IX_PTVGROUPMEMGRPID","GROUPID",false,false,false,6d);

            // Class records: id, label, table, three column names, two version values and a flag.
            // Where the table is null, all three column names are null too and the flag is false,
            // as for 61, 19 and 4096, 4097 and 65536. A true flag does not need a third column
            // name: 18 has none. Most first column names are OBJECTID; 20 uses FOLDERID and 601
            // INSTANCEID, and 17 gives PARENTFOLDERID as its third. Only class 53 has two
            // different version values, DB_VERSION_CONSTANT_4_5_WS and 5d. These ids recur as
            // CLASSID literals in ViewInfo and as values in SecurityMappings and arrAdminFolders.
            arrClasses = new PTUpgradeManager.ClassInfo[] {
		new PTUpgradeManager.ClassInfo(7,				    "Profile Sources",		"PTPROFILESOURCES",		"OBJECTID",	"NAME",	"FOLDERID",	5d, 5d,true),
		new PTUpgradeManager.ClassInfo(8,		    "Experience Definition",		    "PTSUBPORTALS",		    "OBJECTID",	"NAME",	"FOLDERID",	5d, 5d,true),
		new PTUpgradeManager.ClassInfo(20,		    "Admin Folder",			"PTADMINFOLDERS",		"FOLDERID",	"NAME",	"FOLDERID",	5d, 5d,true),
		new PTUpgradeManager.ClassInfo(54,	    "Community Template",		"PTCOMMTEMPLATES",		"OBJECTID",	"NAME",	"FOLDERID",	5d, 5d,true),
		new PTUpgradeManager.ClassInfo(55,	    "Gadget Bundle",		"PTGADGETBUNDLES",		"OBJECTID",	"NAME",	"FOLDERID",	5d, 5d,true),
		new PTUpgradeManager.ClassInfo(56,	    "Page Template",		    "PTPAGETEMPLATES",		"OBJECTID",	"NAME",	"FOLDERID",	5d, 5d,true),
		new PTUpgradeManager.ClassInfo(47,		    "Web Services",			"PTWEBSERVICES",		"OBJECTID",	"NAME",	"FOLDERID",	6d, 6d,true),
		new PTUpgradeManager.ClassInfo(58,	    "Extended Operations",		    "PTEXTOPERATIONS",		"OBJECTID",	"NAME",	"FOLDERID",	5d, 5d,true),
		new PTUpgradeManager.ClassInfo(59,		    "Profile Page",		    "PTPROFILEPAGES",		"OBJECTID",	"NAME",	"FOLDERID",	5d, 5d,false),
		new PTUpgradeManager.ClassInfo(60,	    "Profile Section",	    "PTPROFILESECTIONS",	"OBJECTID",	"NAME",	"FOLDERID",	5d, 5d,false),
		new PTUpgradeManager.ClassInfo(61,	    "Portlet Template",	        null,	                null,	null,	null,	5d, 5d,false),

		new PTUpgradeManager.ClassInfo(515,	    "Site Map Folder",	    "PTSITEMAPFOLDERS", 	"OBJECTID",	"NAME",	"FOLDERID",	5d, 5d,true),
		new PTUpgradeManager.ClassInfo(516,	    "Site Map Link",	    "PTSITEMAPLINKS", 	"OBJECTID",	null,	null,	5d, 5d,false),

		new PTUpgradeManager.ClassInfo(19,        "Admin Catalog",	        null,       null,       null,   null,   5d, 5d, false),

		new PTUpgradeManager.ClassInfo(517,	    "Site Map Web Link",	    null,	null,	null,	null,	5d, 5d,false),

		new PTUpgradeManager.ClassInfo(601,     "Job Log Instance",		"PTJOBLOGS" ,		"INSTANCEID",	null,	null,	5d, 5d,false),

		new PTUpgradeManager.ClassInfo(33,		            "Snapshop",	        "PTSAVEDSEARCHES", 	"OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),

		new PTUpgradeManager.ClassInfo(6,		    "Activities",			"PTACTIVITIES",		    "OBJECTID",	"NAME",	null,		DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS,false),
		new PTUpgradeManager.ClassInfo(44,			    "Invitations",		    "PTINVITATIONS",		"OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(1,			    "Dalrilia User",		"PTUSERS",		"OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, false),
		new PTUpgradeManager.ClassInfo(2,		    "Dalrilia User Group",		"PTUSERGROUPS",		"OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(3,			    "Authentication Sources",	"PTAUTHSOURCES",		"OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS,true),
		new PTUpgradeManager.ClassInfo(16,			    "Catalog",		    null,	        null,	null,	null,	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS,false),
		new PTUpgradeManager.ClassInfo(17,		"Catalog Folder",		"PTFOLDERS",		    "OBJECTID",	"NAME",	"PARENTFOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(18,		"Catalog Card",		    "PTCARDS", 		        "OBJECTID",	"NAME",	null,	        DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS,true),
		new PTUpgradeManager.ClassInfo(32,			    "Filter",			    "PTFILTERS",		    "OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(35,		    "Content Source",		"PTDATASOURCES",		"OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(36,		    "Property",			    "PTPROPERTIES",		    "OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(37,		"Content Type",		    "PTDOCUMENTTYPES",		"OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(38,			    "Content Crawler",		    "PTCRAWLERS",		    "OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(39,	    "Content Type Map",	    null,	null,	null,	null,	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS,false),
		new PTUpgradeManager.ClassInfo(40,		    "Property Map",		    null,	null,	null,	null,	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS,false),
		new PTUpgradeManager.ClassInfo(42,		    "Taxonomist",			"PTTAXONOMISTS",		"OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(43,			    "Portlets",	        "PTGADGETS",		    "OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(45,			    "ACL Sync Map",		    null,	null,	null,	null,	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS,false),
		new PTUpgradeManager.ClassInfo(46,		    "Federated Portals",    "PTFEDPORTALS",		    "OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(48,		    "Gadget Content Server",    "PTGCSERVERS",		    "OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(50,	    "Audit Messages",	    null,	null,	null,	null,	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS,false),
		new PTUpgradeManager.ClassInfo(53,		"User Interface",		"PTUSERINTERFACES",		"OBJECTID",	"NAME",		"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, 5d,true),
		new PTUpgradeManager.ClassInfo(256,				    "Job",		            "PTJOBS", 		        "OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(257,		    "Schedule",		        null,	        null,	null,	null,	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS,false),
		new PTUpgradeManager.ClassInfo(512,		    "Communities",		"PTCOMMUNITIES",	    "OBJECTID",	"NAME",	"FOLDERID",	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, true),
		new PTUpgradeManager.ClassInfo(4096,		    "Search Update Agent",  null,    null,  null,  null,	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, false),
		new PTUpgradeManager.ClassInfo(4097,	    "Weekly Housekeeping Agent",    null,    null,  null,  null,	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, false),
		new PTUpgradeManager.ClassInfo(65536,	"Card Refresh Agent",   null,    null,  null,  null,	DB_VERSION_CONSTANT_4_5_WS, DB_VERSION_CONSTANT_4_5_WS, false),

		// 6.0 classes
		new PTUpgradeManager.ClassInfo(514,		    "Page",	"PTPAGES",		    "OBJECTID",	"NAME",	"FOLDERID",	    6d, 6d, true),
		new PTUpgradeManager.ClassInfo(520,		"GuestLogin",	"PTGUESTLOGINS",	"OBJECTID",	"NAME",	"FOLDERID",	    6d, 6d, true),
		new PTUpgradeManager.ClassInfo(519,		"Expression",	"PTEXPRESSIONS",	"OBJECTID",	"NAME",	"FOLDERID",	    6d, 6d, true),
		new PTUpgradeManager.ClassInfo(518,	"My Pages Container",	null,	null,	null,	null,   6d, 6d,false)
	};

            // Renames for PTPROPERTIES rows: table, old name, new name. Each new name is the old
            // one with Document and a space in front, so City becomes Document City and Postal
            // Code becomes Document Postal Code. All nine entries share the same table, and the
            // trailing comma after the last one is allowed by C# array initializers.
            arrObjNamesChangeInfo = new PTUpgradeManager.ObjectNameChangeInfo[] {
                new PTUpgradeManager.ObjectNameChangeInfo("PTPROPERTIES","Email Address","Document Email Address"),
                new PTUpgradeManager.ObjectNameChangeInfo("PTPROPERTIES","Department","Document Department"),
                new PTUpgradeManager.ObjectNameChangeInfo("PTPROPERTIES","Manager","Document Manager"),
                new PTUpgradeManager.ObjectNameChangeInfo("PTPROPERTIES","Company","Document Company"),
                new PTUpgradeManager.ObjectNameChangeInfo("PTPROPERTIES","Address","Document Address"),
                new PTUpgradeManager.ObjectNameChangeInfo("PTPROPERTIES","Postal Code","Document Postal Code"),
                new PTUpgradeManager.ObjectNameChangeInfo("PTPROPERTIES","State or Province","Document State or Province"),
                new PTUpgradeManager.ObjectNameChangeInfo("PTPROPERTIES","City","Document City"),
                new PTUpgradeManager.ObjectNameChangeInfo("PTPROPERTIES","Title","Document Title"),
            };

            // Security tables, each with four numbers and a class id. The numbers are 0, 3, 15 and
            // 15 in every entry except PTFOLDERSECURITY, which has 7 in place of the first 15. The
            // last value is -1 for PTOBJECTSECURITY and otherwise an id that also appears in
            // arrClasses: 512, 43, 18, 33 and 17. These are copied literals, so changing a class
            // id in arrClasses leaves the values here as they are.
            SecurityMappings = new PTUpgradeManager.strSecurityMapping[] {
		        new PTUpgradeManager.strSecurityMapping("PTOBJECTSECURITY",	0,	3,	15,	15,	-1),
		        new PTUpgradeManager.strSecurityMapping("PTCOMMSECURITY",	0,	3,	15,	15,	512),
		        new PTUpgradeManager.strSecurityMapping("PTGADGETSECURITY",	0,	3,	15,	15,	43),
		        new PTUpgradeManager.strSecurityMapping("PTCARDSECURITY",	0,	3,	15,	15,	18),
		        new PTUpgradeManager.strSecurityMapping("PTPUBSECURITY",    0,  3,  15, 15, 33),
		        new PTUpgradeManager.strSecurityMapping("PTFOLDERSECURITY", 0,  3,  7, 15, 17)
            };

            // Two device records: id 201 or 203, a name, a description, an address, a property-bag
            // XML string and a braced GUID string. The XML is a C# literal with escaped quotes and
            // declares its own encoding. In each bag the MIMETYPES element holds S items keyed 0,
            // 1 and upward, a DIMS item of 1 and a MAX0 item: the first bag has keys 0 to 4 with
            // MAX0 4, the second keys 0 to 1 with MAX0 1, so in both MAX0 is one less than the
            // number of S items. The items need not appear in key order.
            arrDevices = new PTUpgradeManager.DevicesInfo[] {
                new PTUpgradeManager.DevicesInfo(201,                "Palm and Pocket PC",   "This user interface is for users of personal digital assistants that are able to display HTML, like Palm connected organizers or Pocket PCs.",      "http://www.dalrilia.example/uis/pda", "<?xml version=\"1.0\" encoding=\"ucs-2\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><A N=\"MIMETYPES\"><S N=\"3\">image/jpeg</S><S N=\"4\">text/plain</S><I N=\"DIMS\">1</I><S N=\"0\">text/html</S><S N=\"1\">image/gif</S><S N=\"2\">image/jpg</S><I N=\"MAX0\">4</I></A></PTBAG>", "{D1D3DD46-401E-4e38-A218-43406B484C16}"),
                new PTUpgradeManager.DevicesInfo(203,               "Newer Phones and RIM devices",   "This user interface is for users of phones that can display WML, which includes new phones and RIM Blackberry pagers.",      "http://www.dalrilia.example/uis/wml", "<?xml version=\"1.0\" encoding=\"ucs-2\"?><PTBAG V=\"1.1\" xml:space=\"preserve\"><A N=\"MIMETYPES\"><I N=\"DIMS\">1</I><S N=\"0\">text/vnd.wap.wml</S><S N=\"1\">text/vnd.wap.wmlscript</S><I N=\"MAX0\">1</I></A></PTBAG>", "{3F8811B4-859A-40f5-BAC7-0B5791DDC926}")
            };

            // Entries of ColThatShouldNotBeNull: table, column, text, flag and version. Every
            // entry names LASTMODIFIED_T and passes the same third and fourth arguments. The
            // version is 6d only for tables that NewTables creates at 6d: PTBESTBETTARGETS,
            // PTEXPRESSIONSINEXPRESSIONS, PTSUBSCRIPTIONS, PTUSERTYPES, PTPREFS, PTPAGESECURITY,
            // PTPAGEGADGETS and PTUSERGROUPSIGNATURES. Each listed table gets LASTMODIFIED_T
            // either as a NewTables column or from InsertedColumns. The 6d tables
            // PTUSERGROUPPROPMAP and PTDGROUPLINKSCRATCH have no LASTMODIFIED_T column and are not
            // listed.
            arrColsThatShouldNotBeNull = new PTUpgradeManager.ColThatShouldNotBeNull[] {
                new PTUpgradeManager.ColThatShouldNotBeNull("PTADMINFOLDEROBJECTS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTDTMIDENTIFIERS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTADMINFOLDERSECURITY", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTOBJECTCOUNTERS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTADMINFOLDERSHORTCUTS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTCLASSDESCRIPTION", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTBESTBETS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTOBJECTLOCKS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTBESTBETTARGETS", "LASTMODIFIED_T", "", true, 6d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTCARDSECURITY", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTSERVERCONFIG", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTCARDPROPERTIES", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTDOCTYPEINFO", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTCARDSTATUS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTEXPRESSIONSINEXPRESSIONS", "LASTMODIFIED_T", "", true, 6d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTCARDSTATISTICS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTSUBSCRIPTIONS", "LASTMODIFIED_T", "", true, 6d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTUSERTYPES", "LASTMODIFIED_T", "", true, 6d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTFOLDERCARDS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTUSERLINKS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTFOLDERPATHS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTFOLDERIDPATHS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTGROUPLINKS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTFOLDERFILTERS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTGROUPSINGROUPS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTFOLDERSECURITY", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTSUACONFIG", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTFOLDERSTATUS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTSUARANGELOCKS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTPREFS", "LASTMODIFIED_T", "", true, 6d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTSYNCLINKS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTPAGESECURITY", "LASTMODIFIED_T", "", true, 6d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTPAGEGADGETS", "LASTMODIFIED_T", "", true, 6d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTLOCKEDACCOUNTS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTACLSYNCMAP", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTACLSYNCUNMAPPED", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTMANDGADGETS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTJOBLISTS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTJOBHISTORY", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTCOMTEMPPAGETEMPS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTJOBOPHISTORY", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTGADGBUNDLGADGETS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTPAGETEMPGADGETS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTJOBFOLDERS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTOBJECTSECURITY", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTMYCOMMUNITIES", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTGADGETSECURITY", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTCOMMSECURITY", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTOBJECTPROPERTIES", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTFEDSEARCHREG", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTSEARCHSTATUS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTCURRENTINVITES", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTCRAWLERREJECTS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTACTIVITIES", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTINTERNALCARDINFO", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTACTIVITYSECURITY", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTMIGRATION", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTPROPCLASSMAP", "LASTMODIFIED_T", "", true,5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTACCESSORREG", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTPICKLISTDATA", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTMIGRATIONPROFILES", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTDATASRCPROVREG", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTPROPERTYDATA", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTGADGETPROVREG", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTUSERSIGNATURES", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTPROPERTYDATA_REF", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTAUTHPROVREG", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTUSERGROUPSIGNATURES", "LASTMODIFIED_T", "", true, 6d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTCOMMONFIELDS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTUSERINFOMAP", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTADMINFOLDERIDPATHS", "LASTMODIFIED_T", "", true, 5d),
                new PTUpgradeManager.ColThatShouldNotBeNull("PTDTMSECTIONS", "LASTMODIFIED_T", "", true, 5d),
            };

            // Sixteen admin folders: table, label and class id, sorted by table name. Every table
            // here also receives FOLDERID with the text default -1 in the 5d part of
            // InsertedColumns, and each class id here is also an id in arrClasses, so a new folder
            // entry normally needs both of those counterparts.
            arrAdminFolders = new PTUpgradeManager.AdminFolderInfo[] {
                new PTUpgradeManager.AdminFolderInfo("PTAUTHSOURCES","Authentication Sources",3),
                new PTUpgradeManager.AdminFolderInfo("PTCOMMUNITIES","Communities",512),
                new PTUpgradeManager.AdminFolderInfo("PTCRAWLERS","Content Crawlers",38),
                new PTUpgradeManager.AdminFolderInfo("PTDATASOURCES","Content Sources",35),
                new PTUpgradeManager.AdminFolderInfo("PTDOCUMENTTYPES","Content Types",37),
                new PTUpgradeManager.AdminFolderInfo("PTFEDPORTALS","Federated Portals",46),
                new PTUpgradeManager.AdminFolderInfo("PTFILTERS","Filters",32),
                new PTUpgradeManager.AdminFolderInfo("PTGADGETS","Gadgets",43),
                new PTUpgradeManager.AdminFolderInfo("PTGCSERVERS","Gadget Servers",48),
                new PTUpgradeManager.AdminFolderInfo("PTINVITATIONS","Invitations",44),
                new PTUpgradeManager.AdminFolderInfo("PTJOBS","Jobs",256),
                new PTUpgradeManager.AdminFolderInfo("PTPROPERTIES","Properties",36),
                new PTUpgradeManager.AdminFolderInfo("PTPUBLICATIONS","Publications",33),
                new PTUpgradeManager.AdminFolderInfo("PTUSERGROUPS","Groups",2),
                new PTUpgradeManager.AdminFolderInfo("PTUSERINTERFACES","User Interfaces",53),
                new PTUpgradeManager.AdminFolderInfo("PTUSERS","Users",1)
            };

            // Indexes dropped going from DB_VERSION_CONSTANT_4_5_WS to 5d, given as table, index
            // name and the two versions. Five of the tables, PTPUBLICATIONS, PTSYNDGADGETS,
            // PTISSUES, PTCONTENTSYNDS and PTSITES, are also in the 5d part of DefunctTables;
            // PTMYPAGESPREFS, PTUSERGROUPS and PTCOMMPREFS are dropped nowhere in these lists, and
            // PTMYCOMMPREFS is dropped only at 6d.
            DefunctIndices = new PTUpgradeManager.DefunctIndexInfo[] {
		        new PTUpgradeManager.DefunctIndexInfo("PTMYPAGESPREFS","IX_PTMYPAGESPREFS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctIndexInfo("PTUSERGROUPS","IX_PTUGTYPE",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctIndexInfo("PTPUBLICATIONS","IX_PTPUBNAMES",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctIndexInfo("PTSYNDGADGETS","IX_PTSYNDGADGNAME",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctIndexInfo("PTISSUES","IX_PTISSUENAMES",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctIndexInfo("PTCOMMPREFS","IX_PTCOMMPREFS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctIndexInfo("PTMYCOMMPREFS","IX_PTMYCOMMPREFS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctIndexInfo("PTCONTENTSYNDS","IX_PTCSSITENAME",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctIndexInfo("PTSITES","IX_PTSITES",DB_VERSION_CONSTANT_4_5_WS,5d)
            };

            // Tables to drop, as name plus from and to versions: seventeen at 5d and five at 6d.
            // The 6d group, PTCOMMPAGES, PTMYPAGES, PTCOMMGADGETS, PTMYPAGESGADGETS and
            // PTMYCOMMPREFS, still receives columns in the 5d part of InsertedColumns, so those
            // tables exist through 5d, while NewTables adds PTPAGES, PTPAGEGADGETS and PTPREFS at
            // 6d. Each of the eight names in DefunctViews is PTV followed by one of the 5d table
            // names here.
            DefunctTables = new PTUpgradeManager.DefunctTableInfo[] {
		        new PTUpgradeManager.DefunctTableInfo("PTCATEGORIES",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTCOMMPUBS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTCONTENTAREAS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTCONTENTSYNDS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTCURRENTISSUES",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTDELIVMETHPROVREG",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTGROUPMEMBERSHIP",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTIMAGEREG",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTISSUES",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTJOBCATEGORIES",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTMYPAGESFOLDERS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTMYPAGESPUBS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTPUBLICATIONS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTPUBSECURITY",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTSITES",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTSYNDGADGETS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctTableInfo("PTUPLOADEDFILES",DB_VERSION_CONSTANT_4_5_WS,5d),

		        new PTUpgradeManager.DefunctTableInfo("PTCOMMPAGES",DB_VERSION_CONSTANT_4_5_WS,6d),
		        new PTUpgradeManager.DefunctTableInfo("PTMYPAGES",DB_VERSION_CONSTANT_4_5_WS,6d),
		        new PTUpgradeManager.DefunctTableInfo("PTCOMMGADGETS",DB_VERSION_CONSTANT_4_5_WS,6d),
		        new PTUpgradeManager.DefunctTableInfo("PTMYPAGESGADGETS",DB_VERSION_CONSTANT_4_5_WS,6d),
		        new PTUpgradeManager.DefunctTableInfo("PTMYCOMMPREFS",DB_VERSION_CONSTANT_4_5_WS,6d)
            };

            // Columns to drop: table, column and two versions. The first four go at 5d. The 6d
            // entries are the nine PTBESTBETS columns ID1 through NAME3, which NewTables creates
            // at 5d; at the same 6d step InsertedColumns adds SETUPSEARCHTEXT, LOCALELANG,
            // OWNERID, CREATED and LASTMODIFIEDBY to PTBESTBETS, and NewTables creates
            // PTBESTBETTARGETS with single ID, TYPE and NAME columns plus RANK. A view or index
            // naming a dropped column would have to change with it; no entry in ViewInfo or
            // NewIndices names any of these.
            DefunctColumns = new PTUpgradeManager.DefunctColInfo[] {
		        new PTUpgradeManager.DefunctColInfo("PTUSERGROUPS","GROUPTYPE",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctColInfo("PTJOBHISTORY","LOGFILE",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctColInfo("PTTAXONOMISTS","CATEGORY",DB_VERSION_CONSTANT_4_5_WS,5d),
                new PTUpgradeManager.DefunctColInfo("PTCOMMUNITIES","PARENTID",DB_VERSION_CONSTANT_4_5_WS,5d),

                // 6.0 Columns
                new PTUpgradeManager.DefunctColInfo("PTBESTBETS","ID1",DB_VERSION_CONSTANT_4_5_WS,6d),
                new PTUpgradeManager.DefunctColInfo("PTBESTBETS","TYPE1",DB_VERSION_CONSTANT_4_5_WS,6d),
                new PTUpgradeManager.DefunctColInfo("PTBESTBETS","NAME1",DB_VERSION_CONSTANT_4_5_WS,6d),
                new PTUpgradeManager.DefunctColInfo("PTBESTBETS","ID2",DB_VERSION_CONSTANT_4_5_WS,6d),
                new PTUpgradeManager.DefunctColInfo("PTBESTBETS","TYPE2",DB_VERSION_CONSTANT_4_5_WS,6d),
                new PTUpgradeManager.DefunctColInfo("PTBESTBETS","NAME2",DB_VERSION_CONSTANT_4_5_WS,6d),
                new PTUpgradeManager.DefunctColInfo("PTBESTBETS","ID3",DB_VERSION_CONSTANT_4_5_WS,6d),
                new PTUpgradeManager.DefunctColInfo("PTBESTBETS","TYPE3",DB_VERSION_CONSTANT_4_5_WS,6d),
                new PTUpgradeManager.DefunctColInfo("PTBESTBETS","NAME3",DB_VERSION_CONSTANT_4_5_WS,6d)
		    };

            // Views dropped at 5d. Each name is PTV followed by a table that DefunctTables drops
            // at the same 5d step, such as PTVISSUES for PTISSUES. None of these names occurs in
            // ViewInfo, so no view dropped here is defined again later.
            DefunctViews = new PTUpgradeManager.DefunctViewInfo[] {
		        new PTUpgradeManager.DefunctViewInfo("PTVCOMMPUBS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctViewInfo("PTVCONTENTAREAS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctViewInfo("PTVCONTENTSYNDS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctViewInfo("PTVISSUES",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctViewInfo("PTVMYPAGESPUBS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctViewInfo("PTVPUBLICATIONS",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctViewInfo("PTVSITES",DB_VERSION_CONSTANT_4_5_WS,5d),
		        new PTUpgradeManager.DefunctViewInfo("PTVSYNDGADGETS",DB_VERSION_CONSTANT_4_5_WS,5d)
            };

            // Pairs of relative paths: a page path and a help path with its query string. Both are
            // kept exactly as written; the two docman page paths end in Gadget.jsp with a capital
            // G, so an ordinal comparison would not match them to gadget.jsp. The myPagePortlet
            // query value is false on the first seven entries and true on the other eleven, and
            // cpoHelpFile appears on six of the first seven and on the seventeenth. The last entry
            // takes its page path from COLLAB_MANAGE_PROJECTS_PORTLET_URL instead of a literal.
            CollabHelpURLs = new PTUpgradeManager.CollabHelpURLInfo[]
            {
		        new PTUpgradeManager.CollabHelpURLInfo("project/communityAnnouncements/gadget.jsp","common/portletHelp.jsp?helpFile=communityAnnouncements_gadget&cpoHelpFile=communityAnnouncements_gadget_comm&myPagePortlet=false"),
		        new PTUpgradeManager.CollabHelpURLInfo("calendar/communityCalendar/gadget.jsp","common/portletHelp.jsp?helpFile=communitycalendar_month&myPagePortlet=false"),
		        new PTUpgradeManager.CollabHelpURLInfo("discussion/communityMessages/gadget.jsp","common/portletHelp.jsp?helpFile=communityMessages_gadget_projMessage&cpoHelpFile=communityMessages_gadget_Messages_comm_admin&myPagePortlet=false"),
		        new PTUpgradeManager.CollabHelpURLInfo("discussion/communityForums/gadget.jsp","common/portletHelp.jsp?helpFile=communityForums_gadget&cpoHelpFile=communityForums_gadget_comm&myPagePortlet=false"),
		        new PTUpgradeManager.CollabHelpURLInfo("docman/communityDocuments/Gadget.jsp","common/portletHelp.jsp?helpFile=communitydocuments_gadget&cpoHelpFile=communitydocuments_gadget_comm&myPagePortlet=false"),
		        new PTUpgradeManager.CollabHelpURLInfo("schedules/communitySchedules/gadget.jsp","common/portletHelp.jsp?helpFile=communitySchedules_gadget&cpoHelpFile=communitySchedules_gadget_comm&myPagePortlet=false"),
		        new PTUpgradeManager.CollabHelpURLInfo("calendar/communityTasks/gadget.jsp","common/portletHelp.jsp?helpFile=communityTasks_gadget&cpoHelpFile=communityTasks_gadget_comm&myPagePortlet=false"),
		        new PTUpgradeManager.CollabHelpURLInfo("project/myAnnouncements/gadget.jsp","common/portletHelp.jsp?helpFile=myAnnouncements_gadget&myPagePortlet=true"),
		        new PTUpgradeManager.CollabHelpURLInfo("calendar/myCalendar/gadget.jsp","common/portletHelp.jsp?helpFile=mycalendar_month&myPagePortlet=true"),
		        new PTUpgradeManager.CollabHelpURLInfo("discussion/myMessages/gadget.jsp","common/portletHelp.jsp?helpFile=myMessages_gadget_projMessage&myPagePortlet=true"),
		        new PTUpgradeManager.CollabHelpURLInfo("discussion/myForums/gadget.jsp","common/portletHelp.jsp?helpFile=myForums_gadget&myPagePortlet=true"),
		        new PTUpgradeManager.CollabHelpURLInfo("docman/myDocuments/Gadget.jsp","common/portletHelp.jsp?helpFile=myDocuments_gadget&myPagePortlet=true"),
		        new PTUpgradeManager.CollabHelpURLInfo("project/myProjectSearch/gadget.jsp","common/portletHelp.jsp?helpFile=myProjectSearch_gadget&myPagePortlet=true"),
		        new PTUpgradeManager.CollabHelpURLInfo("project/myProjects/gadget.jsp","common/portletHelp.jsp?helpFile=myProjects_gadget&myPagePortlet=true"),
		        new PTUpgradeManager.CollabHelpURLInfo("schedules/mySchedules/gadget.jsp","common/portletHelp.jsp?helpFile=mySchedules_gadget&myPagePortlet=true"),
		        new PTUpgradeManager.CollabHelpURLInfo("calendar/myTasks/gadget.jsp","common/portletHelp.jsp?helpFile=myTasks_gadget&myPagePortlet=true"),
		        new PTUpgradeManager.CollabHelpURLInfo("project/communityProjectSearch/gadget.jsp","common/portletHelp.jsp?helpFile=communityProjectSearch_gadget&cpoHelpFile=communityProjectSearch_gadget_comm&myPagePortlet=true"),
		        new PTUpgradeManager.CollabHelpURLInfo(COLLAB_MANAGE_PROJECTS_PORTLET_URL, "common/portletHelp.jsp?helpFile=communityProjects_gadget_user&myPagePortlet=true")
            };

        }
    }
}
