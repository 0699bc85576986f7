using System;

namespace com.dalrilia.server
{
	/// <summary>
	/// IPTSearchCollection
    /// </summary>
    public sealed class PT_SEARCHCOLLECTION_SETTINGS
	{
        /// <summary>
        /// READ ids can only be fetched.
        /// </summary>
        public const Int32 PT_SEARCHCOLLECTION_INSTALL_PATH = 1; //READ - install path
        public const Int32 PT_SEARCHCOLLECTION_SCHEMA_PATH = 2; //READ - schema path
        public const Int32 PT_SEARCHCOLLECTION_COLLECTION_PATH = 3; //READ - collection path
        public const Int32 PT_SEARCHCOLLECTION_LOGFILE_PATH = 4; //READ - log file path
        public const Int32 PT_SEARCHCOLLECTION_LANGUAGE = 5; //READ - language
        public const Int32 PT_SEARCHCOLLECTION_CHARMAP = 6; //READ - character map
        /// <summary>
        /// WRITE ids set a dirty flag so the collection reloads its data.
        /// </summary>
        public const Int32 PT_SEARCHCOLLECTION_PROPMAP_DIRTY = 7; //WRITE - property map dirty flag
        public const Int32 PT_SEARCHCOLLECTION_CONNECT_PARAMS_DIRTY = 8; //WRITE - connect params dirty flag
	}
}
