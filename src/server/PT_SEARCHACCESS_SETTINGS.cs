/*
 * Holds two search access timeout values: 0 for no server timeout and -1 for the default.
 */
using System;

namespace com.dalrilia.server
{
	/// <summary>
	/// IPTSearchAccess
	/// </summary>
    public sealed class PT_SEARCHACCESS_SETTINGS
    {
        public const Int32 PT_SEARCHACCESS_SERVER_TIMEOUT_NONE = 0;
        public const Int32 PT_SEARCHACCESS_SERVER_TIMEOUT_DEFAULT = -1;
    }
}
