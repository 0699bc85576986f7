/*
 * Audit types are distinct bits from 1 to 32, so they combine with OR. All six together give 63.
 */
namespace com.dalrilia.server
{
  public sealed class PT_AUDIT_TYPES
    {
        public const int PT_AUDIT_OBJECT_CHANGE = 1;
        public const int PT_AUDIT_GLOBAL_CHANGE = 2;
        public const int PT_AUDIT_SECURITY_CHANGE = 4;
        public const int PT_AUDIT_LOGIN = 8;
        public const int PT_AUDIT_OBJECT_DELETION = 16;
        public const int PT_AUDIT_LOCKED_ACCOUNT = 32;

    }
}
