//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// Container operation codes; 1 to 4 are left unassigned under the reserved note, and the two
   /// JOB codes follow at 6 and 7.
   /// </summary>
   public sealed class PT_CONTAINER_OPERATIONS
   {
      public const int PT_CONTAINER_CLEARPENDINGACTIONS = 0;

      /* RESERVED for Live*/

      public const int PT_CONTAINER_PROPAGATEACL_MERGE = 5;
      public const int PT_CONTAINER_JOB_PROPAGATEACL_REPLACE = 6;
      public const int PT_CONTAINER_JOB_DELETEFOLDER = 7;
   } // PT_CONTAINER_OPERATIONS
} // namespace
