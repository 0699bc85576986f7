   
   /*
    * Numeric class ids that tag each kind of server object. The ids fall in bands: values below 64
    * for users, groups, catalogs, gadgets and similar objects, 256 and 257 for jobs and schedules,
    * 512 to 520 for community and page objects, 600 to 602 for log and crawl instances, then 4096,
    * 4097 and 65536. The values are not contiguous, so code has to compare against these names
    * instead of looping over a range.
    */
   namespace com.dalrilia.server
   {
      public sealed class PT_CLASSIDS
      {
         public const int PT_GLOBALOBJECT_ID = 0;
         public const int PT_USER_ID = 1;
         public const int PT_USERGROUP_ID = 2;
         /// <summary>
         /// Value 4 is skipped between AUTHSOURCE_ID and SYNCAGENT_ID.
         /// </summary>
         public const int PT_AUTHSOURCE_ID = 3;
         public const int PT_SYNCAGENT_ID = 5;
         public const int PT_ACTIVITY_ID = 6;
         public const int PT_PROFILESOURCE_ID = 7;
         public const int PT_SUBPORTAL_ID = 8;
         public const int PT_CATALOG_ID = 16;
         public const int PT_CATALOGFOLDER_ID = 17;
         public const int PT_CATALOGCARD_ID = 18;
         public const int PT_ADMIN_CATALOG_ID = 19;
         public const int PT_ADMIN_FOLDER_ID = 20;
         public const int PT_FILTER_ID = 32;
         public const int PT_SAVEDSEARCH_ID = 33;
         public const int PT_DATASOURCE_ID = 35;
         public const int PT_PROPERTY_ID = 36;
         public const int PT_DOCUMENTTYPE_ID = 37;
         public const int PT_CRAWLER_ID = 38;
         public const int PT_DOCUMENTTYPEMAP_ID = 39;
         public const int PT_PROPERTYMAP_ID = 40;
         public const int PT_TAXONOMIST_ID = 42;
         public const int PT_GADGET_ID = 43;
         public const int PT_INVITATION_ID = 44;
         public const int PT_ACLSYNCMAP_ID = 45;
         public const int PT_FEDERATEDPORTAL_ID = 46;
         public const int PT_WEBSERVICE_ID = 47;
         public const int PT_GADGETCONTENTSERVER_ID = 48;
         public const int PT_AUDITMSGS_ID = 50;
         public const int PT_USERINTERFACE_ID = 53;
         public const int PT_COMMUNITYTEMPLATE_ID = 54;
         public const int PT_GADGETBUNDLE_ID = 55;
         public const int PT_PAGETEMPLATE_ID = 56;
         public const int PT_DEFAULTPAGE_ID = 57 ;
         public const int PT_EXTOPERATION_ID = 58;
         public const int PT_PROFILEPAGE_ID = 59;
         public const int PT_PROFILESECTION_ID = 60;
         public const int PT_GADGETTEMPLATE_ID = 61;
         public const int PT_JOB_ID = 256;
         public const int PT_SCHEDULE_ID = 257;
         public const int PT_COMMUNITY_ID = 512;
         /// <summary>
         /// PERSONALPAGES_ID, COMMUNITYPAGES_ID and PAGE_ID all equal 514, so a class id of 514
         /// cannot tell these three apart, and one switch cannot list more than one of them as case
         /// labels.
         /// </summary>
         public const int PT_PERSONALPAGES_ID = 514;
         public const int PT_COMMUNITYPAGES_ID = 514;
         public const int PT_PAGE_ID = 514;
         public const int PT_SITEMAPFOLDER_ID = 515;
         public const int PT_SITEMAPLINK_ID = 516;
         public const int PT_SITEMAPWEBLINK_ID = 517;
         public const int PT_MYPAGESCONTAINER_ID = 518;
         public const int PT_EXPRESSION_ID = 519;
         public const int PT_GUESTLOGIN_ID = 520;
         public const int PT_SEARCHLOGREPORT_ID = 600;
         public const int PT_JOBLOGINSTANCE_ID = 601;
         public const int PT_CRAWLENGINEINSTANCE_ID = 602;
         /// <summary>
         /// These two end in _CLASSID rather than _ID but are declared alongside the other ids in
         /// this table.
         /// </summary>
         public const int PT_SEARCHUPDATE_CLASSID = 4096;
         public const int PT_WEEKLYHOUSEKEEPING_CLASSID = 4097;
         /// <summary>
         /// 65536 is 2^16, above every other id here, and does not fit in a 16-bit signed or
         /// unsigned value.
         /// </summary>
         public const int PT_CARDREFRESHGROUP_ID = 65536;
      } // PT_CLASSIDS
   } // namespace
