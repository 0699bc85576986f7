/*
 * Submit access levels run from NONE at 0 to APPROVED at 2, with UNKNOWN at -1 below them all.
 */
namespace com.dalrilia.server
{
   public sealed class PT_FOLDER_SUBMITACCESSLEVELS
   {
      public const int PT_SUBMITACCESSLEVEL_UNKNOWN = -1;
      public const int PT_SUBMITACCESSLEVEL_NONE = 0;
      public const int PT_SUBMITACCESSLEVEL_UNAPPROVED = 1;
      public const int PT_SUBMITACCESSLEVEL_APPROVED = 2;
   } // PT_FOLDER_SUBMITACCESSLEVELS
}
