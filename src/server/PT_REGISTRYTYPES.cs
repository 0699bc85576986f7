/*
 * Gives registry kinds plain integer codes rather than bits: 2, 3, 5, 6 and 7. No name here takes
 * 0, 1 or 4.
 */
namespace com.dalrilia.server
{
    public sealed class PT_REGISTRYTYPES
    {
        public const int PT_REGISTRY_ACCESSORS = 3;
        public const int PT_REGISTRY_AUTHSOURCEPROVIDERS = 6;
        public const int PT_REGISTRY_DATASOURCEPROVIDERS = 2;
        public const int PT_REGISTRY_FEDERATEDSEARCHPROVIDERS = 7;
        public const int PT_REGISTRY_GADGETPROVIDERS = 5;
    }
}
