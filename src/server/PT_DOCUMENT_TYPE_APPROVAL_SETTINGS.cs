/*
 * Approval setting codes; 0 is INVALID, so a zero-initialized field reads as invalid rather than
 * NEVER.
 */
namespace com.dalrilia.server
{
   public sealed class PT_DOCUMENT_TYPE_APPROVAL_SETTINGS
   {
      public const int PT_DTAS_INVALID = 0;
      public const int PT_DTAS_NEVER = 1;
      public const int PT_DTAS_IF_MISSING_REQPROPS = 2;
      public const int PT_DTAS_ALWAYS = 3;
   } // PT_DOCUMENT_TYPE_APPROVAL_SETTINGS
}
