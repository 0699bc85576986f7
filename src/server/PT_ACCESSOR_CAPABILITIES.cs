/*
 * Numbers three accessor capabilities 0 to 2, and PT_AC_INVALID (3) sits just past the last one.
 */
namespace com.dalrilia.server
{
	public sealed class PT_ACCESSOR_CAPABILITIES
	{
		public const int PT_AC_DOCUMENT_SUMMARY = 0;
		public const int PT_AC_WRITE_INDEX_FILE = 1;
		public const int PT_AC_SUGGESTED_CARD_NAME = 2;
		public const int PT_AC_INVALID = 3; 
	}
}
