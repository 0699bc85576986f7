/*
 * Defines option flags for a taxonomist as int constants.
 */
namespace com.dalrilia.server
{
	/// <summary>
	/// Each constant is a distinct power of two, so any of them can be OR-ed into one int without
	/// overlap. For example, DELETE_REJECTED_CARDS | ADD_CARDS_TO_FOLDERS_APPROVED gives 8 | 4096 =
	/// 4104, and masking that value with 8 or with 4096 recovers each flag.
	/// </summary>
	public sealed class PT_TAXONOMIST_SETTINGS
	{
		public const int PT_TAXONOMIST_REMOVE_CARDS_FROM_PRESENT_LOCATION = 1;
		public const int PT_TAXONOMIST_LEAVE_CARDS_IN_PRESENT_LOCATION = 2;
		public const int PT_TAXONOMIST_LEAVE_REJECTED_CARDS = 4;
		public const int PT_TAXONOMIST_DELETE_REJECTED_CARDS = 8;
		public const int PT_TAXONOMIST_PUT_REJECTED_CARDS_IN_UNCLASSIFIED = 16;
		public const int PT_TAXONOMIST_ONLY_APPLY_SUBFOLDER_FILTERS = 32;
		public const int PT_TAXONOMIST_TAXONOMIZE_FOLDER_BRANCH = 256;
		public const int PT_TAXONOMIST_ADD_CARDS_TO_FOLDERS_APPROVED = 4096;
		public const int PT_TAXONOMIST_VERBOSE_RESULTS = 65536;
		public const int PT_TAXONOMIST_DESTINATION_CONTENT_AREA = 524288;
	}
}
