//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// Capability ids 0 and 1 for a data source provider; INVALID, 2, bounds the valid range.
   /// </summary>
   public sealed class PT_DSPROVIDER_CAPABILITIES
   {
      public const int PT_DSPC_VALID_CRAWLPROVIDER = 0;
      public const int PT_DSPC_SUPPORTS_ACL_IMPORT = 1;
      public const int PT_DSPC_INVALID = 2;
   } // PT_DSPROVIDER_CAPABILITIES
} // namespace
