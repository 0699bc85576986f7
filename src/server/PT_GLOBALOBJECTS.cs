namespace com.dalrilia.server
{
   /// <summary>
   /// Ids of global server objects, grouped into numeric bands: 1 to 4 for maps, 10 to 23 for
   /// agents, 51 to 58 for scheduling, configuration and managers, 101 to 105 for portal-wide
   /// services, and 250 to 254 for helpers, sessions and test objects.
   /// </summary>
   public sealed class PT_GLOBALOBJECTS
   {
      public const int PT_GLOBAL_DOCUMENTTYPEMAP = 1;
      public const int PT_GLOBAL_PROPERTYMAP = 2;
      public const int PT_GLOBAL_ACLSYNCMAP = 3;
      public const int PT_GLOBAL_OBJECTPROPERTYMAP = 4;
      /// <summary>
      /// Agent ids start at 10 with gaps: 12 to 19 are unassigned before SYNC_NTUSERS_AGENT at 20.
      /// </summary>
      public const int PT_GLOBAL_CARD_REFRESH_AGENT = 10;
      public const int PT_GLOBAL_CATALOG_SEARCH_UPDATE_AGENT = 11;
      public const int PT_GLOBAL_SYNC_NTUSERS_AGENT = 20;
      public const int PT_GLOBAL_FILE_UPLOAD_AGENT = 21;
      public const int PT_GLOBAL_WEEKLY_HOUSEKEEPING_AGENT = 22;
      public const int PT_GLOBAL_FEDERATED_SEARCH_AGENT = 23;
      public const int PT_GLOBAL_SCHEDULED_CLASSES = 51;
      public const int PT_GLOBAL_SCHEDULED_AGENTS = 52;
      public const int PT_GLOBAL_SERVERCONFIGSETTINGS = 53;
      /// <summary>
      /// 54 is skipped between SERVERCONFIGSETTINGS and ACTIVITY_SECURITY_MANAGER.
      /// </summary>
      public const int PT_GLOBAL_ACTIVITY_SECURITY_MANAGER = 55;
      public const int PT_GLOBAL_MIGRATION_MANAGER = 56;
      public const int PT_GLOBAL_STRING_LOCALIZATION_MANAGER = 57;
      public const int PT_GLOBAL_PROFILE_MANAGER = 58;
      public const int PT_GLOBAL_MYPORTAL = 101;
      public const int PT_GLOBAL_LOCKMANAGER = 102;
      public const int PT_GLOBAL_AUDITMANAGER = 103;
      public const int PT_GLOBAL_GADGETGATEWAY = 104;
      /// <summary>
      /// This agent sits at 105 in the 101-105 band rather than with the agents at 10 to 23.
      /// </summary>
      public const int PT_GLOBAL_DYNAMIC_MEMBERSHIP_UPDATE_AGENT = 105;
      public const int PT_GLOBAL_WEB_DOWNLOADER_SESSION = 250;
      public const int PT_GLOBAL_TEST_MANAGER = 251;
      public const int PT_GLOBAL_XUI_SERVICE_MANAGER = 252;
      public const int PT_GLOBAL_SUBMIT_HELPER = 253;
      public const int PT_GLOBAL_WEB_SUBMIT_HELPER = 254;
   } // PT_GLOBALOBJECTS
} // namespace
