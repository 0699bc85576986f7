/*
 * Numbers the two ACL-sync mapping types, 0 and 1. The empty constructor builds an instance with
 * no state.
 */
namespace com.dalrilia.server
{
  public sealed class PT_ACLSYNC_MAPPINGTYPES
    {
        public const int PT_ACLSYNCMAPPING_DOMAIN = 0;
        public const int PT_ACLSYNCMAPPING_GROUP = 1;

        public PT_ACLSYNC_MAPPINGTYPES()
        {
        }
    }
}
