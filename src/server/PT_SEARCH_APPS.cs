using System;

namespace com.dalrilia.server
{
	/// <summary>
	/// Search apps, used to tag objects for use in app-level searches.
	/// e.g. objects associated with the Portal app.
	/// </summary>
    public sealed class PT_SEARCH_APPS
    {
        /// <summary>
        /// Values are powers of two, so apps can be combined by OR; the next one is 8.
        /// </summary>
        public const Int32 PT_SEARCH_APPS_PORTAL = 1;
        public const Int32 PT_SEARCH_APPS_COLLAB = 2;
        public const Int32 PT_SEARCH_APPS_CONTENT = 4;
    }
}
