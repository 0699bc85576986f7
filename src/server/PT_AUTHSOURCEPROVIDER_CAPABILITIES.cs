/*
 * Defines one auth-source provider capability bit, 0x0001.
 */
namespace com.dalrilia.server
{
  public sealed class PT_AUTHSOURCEPROVIDER_CAPABILITIES
    {
        public const int PT_AUTHSOURCEPROV_SUPPORTSSYNCHRONIZATION = 0x0001;
    }
}
