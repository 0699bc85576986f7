/*
 * Zero-based indices for the title, description, document URL and image URL result fields;
 * PT_SEARCH_MAX_INDEX, 4, is one past the last.
 */
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.federatedsearchserver
{
	public sealed class PT_SEARCH_RESULT_FIELDS
	{
		public const int PT_SEARCH_TITLE = 0;
		public const int PT_SEARCH_DESCRIPTION = 1;
		public const int PT_SEARCH_DOCUMENT_URL = 2;
		public const int PT_SEARCH_IMAGE_URL = 3;
		public const int PT_SEARCH_MAX_INDEX = 4;
	}
}
