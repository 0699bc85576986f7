//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// Each constant here is a settings key for an authentication source object, not a flag bit.
   /// </summary>
   public sealed class PT_AUTHSOURCE_SETTINGS
   {
      /// <summary>
      /// Key 1 holds a boolean telling whether this source is skipped when verifying user logins.
      /// </summary>
      public const int PT_AUTHSOURCE_NOTUSED = 1; // This BOOLEAN specifies whether this authentication source is used to verify user logins. , , ,coll_propdefs_id, CLASSID=PT_AUTHSOURCE_ID
   }
} // namespace
