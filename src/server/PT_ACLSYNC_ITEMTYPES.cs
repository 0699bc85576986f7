/*
 * Numbers four ACL-sync item types from 0 to 3 with no gaps, starting at external domain.
 */
namespace com.dalrilia.server
{
  public sealed class PT_ACLSYNC_ITEMTYPES
    {
        public const int PT_ACLSYNCITEM_EXTERNALDOMAIN = 0;
        public const int PT_ACLSYNCITEM_AUTHSOURCECATEGORY = 1;
        public const int PT_ACLSYNCITEM_EXTERNALGROUP = 2;
        public const int PT_ACLSYNCITEM_USERGROUP = 3;
    }
}
