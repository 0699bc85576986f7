using System;

namespace com.dalrilia.server
{
	/// <summary>
	/// Predefined searchable properties that may be stored in metadata
	/// Internal fields are used for securing indexed objects or for storing information
	/// about our internal objects.  They are always returned in search results,
	/// regardless of the setting for PT_SEARCHSETTING_INCLUDE_USUALFIELDS.
	/// </summary>
    public sealed class PT_SEARCH_INTERNAL_FIELD
    {
        //security fields must be stored in both the metadata and the searchable text for this to work:
        public const Int32 PT_SEARCH_IF_PARENTIDS = 1; //PartitionIDs for bitwise security trimming

        /// <summary>
        /// The ids from here carry data about the object and play no part in security trimming.
        /// </summary>
        public const Int32 PT_SEARCH_IF_GADGET_TYPE = 2; //GadgetTypeID for purpose gadget associates with
        public const Int32 PT_SEARCH_IF_GADGET_ALIGNMENT = 3; //GadgetAlignmentID for column results to display
        public const Int32 PT_SEARCH_IF_BESTBETKEY = 4;
        /// <summary>
        /// Internal fields are returned whatever the usual fields setting is, so each one added
        /// makes every result larger.
        /// </summary>
        public const Int32 PT_SEARCH_IF_COLLAB_PROPS_URL = 5;
        public const Int32 PT_SEARCH_IF_COLLAB_PROJ_URL = 6;
        public const Int32 PT_SEARCH_IF_COLLAB_ICON_ALT_TEXT = 7;
        public const Int32 PT_SEARCH_IF_CONTENT_PUBLISHED_USER = 8;
        public const Int32 PT_SEARCH_IF_CONTENT_PORTLET_ID = 9;
        public const Int32 PT_SEARCH_IF_COLLAB_PORTLET_ID = 10;
        //needed by Portlet Discovery Engine, not emitted in search results:
        public const Int32 PT_SEARCH_IF_COLLAB_URL_PREFIX = 11;
        /// <summary>
        /// Like COLLAB_URL_PREFIX above, these are used by the discovery engine and are kept out of
        /// search results.
        /// </summary>
        public const Int32 PT_SEARCH_IF_GADGET_USER_INTERFACES = 12;
        public const Int32 PT_SEARCH_IF_COLLAB_PROJ_NAME = 13;
        public const Int32 PT_SEARCH_IF_CONTENT_WS_ID = 14;
    }
}
