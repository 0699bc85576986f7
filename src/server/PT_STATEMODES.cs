/*
 * Numbers three state scopes 1 to 3: application, session and request.
 */
using System;

namespace com.dalrilia.server
{
	/// <summary>
	/// IPTStateAccess
	/// </summary>
    public sealed class PT_STATEMODES
    {
        public const Int32 PT_STATEMODES_APPLICATION = 1;
        public const Int32 PT_STATEMODES_SESSION = 2;
        public const Int32 PT_STATEMODES_REQUEST = 3;
    }
}
