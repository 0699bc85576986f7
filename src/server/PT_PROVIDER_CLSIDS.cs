/*
 * Holds the class IDs of seven provider kinds as const GUID strings, written with braces.
 */
namespace com.dalrilia.server
{
    public sealed class PT_PROVIDER_CLSIDS
    {
        public const string PT_AUTH_PROVIDER = "{8F2AF072-EB29-42F1-9F81-EA871C95B252}";
        public const string PT_CRAWL_PROVIDER = "{E9C41937-42FB-41DC-B6C6-59A118F8E9CA}";
        public const string PT_INTRINSICPORTLET_PROVIDER = "{6BD5EA2D-544C-464B-8F08-33136FCAFD6E}";
        /// <summary>
        /// Only this ID uses lowercase hex digits. Guid parsing ignores case, but an ordinal string
        /// comparison would not match an uppercase spelling of it.
        /// </summary>
        public const string PT_MIGRATION_PROVIDER = "{EE53E757-C9E2-4ea5-87B6-21CB12F3E741}";
        public const string PT_PROFILE_PROVIDER = "{F8B2100B-6D65-4E7E-9743-6ACACFD1F023}";
        public const string PT_REMOTEPORTLET_PROVIDER = "{61266621-F525-11D3-9BE3-0050DAC4C6FA}";
        public const string PT_SEARCH_PROVIDER = "{4AB4F51D-FF6E-4157-8690-CD6BD2BDCF37}";
    }
}
