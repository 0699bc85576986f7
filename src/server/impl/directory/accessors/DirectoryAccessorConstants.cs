namespace com.dalrilia.server.impl.directory.accessors
{
	/// <summary>
	/// Common constants used by all Directory Accessor
	/// </summary>
	public class DirectoryAccessorConstants
	{
		//property bag version of document

		//accessors
		public const int PT_PROPBAG_FORMAT_FILE_ACCESSOR_DOC = 4000;
		/// <summary>
		/// Format identifiers for property-bag documents, one per accessor type.
		/// </summary>
		public const int PT_PROPBAG_FORMAT_NOTES_ACCESSOR_DOC = 4001;
		public const int PT_PROPBAG_FORMAT_EXCHANGE_ACCESSOR_DOC = 4002;
		public const string PT_PROPBAG_FILE_NAME = "PTC_FILE";

		/// <summary>
		/// The name and description under which the document format is presented.
		/// </summary>
		public const string PT_DOCUMENT_FORMAT_NAME = "Dalrilia Document Format";
		public const string PT_DOCUMENT_FORMAT_DESC = "The Dalrilia Document Format represents the format of the source document (e.g. Microsoft Word or Lotus Notes)";
	}
}
