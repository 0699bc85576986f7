using System;

namespace com.dalrilia.server
{
	/// <summary>
	/// IPTServerContext
	/// </summary>
    public sealed class PT_SERVERCONTEXT_SETTINGS
    {
        /// <summary>
        /// READ or WRITE marks how each id may be used; id 2 is not used.
        /// </summary>
        public const Int32 PT_SERVERCONTEXT_AUTOUNIQUENAMING = 1; //WRITE "PT_SVRSTGID_AUTOUNIQUENAMING", sets the autounique naming flag
        public const Int32 PT_SERVERCONTEXT_DIRTYACL = 3; //WRITE "PT_SVRSTGID_DIRTYACL", sets the dirty acl flag
        public const Int32 PT_SERVERCONTEXT_UUID = 4; //READ "PT_SVRSTGID_UUID", returns the uuid for the portal
        public const Int32 PT_SERVERCONTEXT_VERSION = 5; //READ "PT_SVRSTGID_VERSION", returns the version string of the server
    }
}
