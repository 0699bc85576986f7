/*
 * Defines column indexes 0 to 2 for the type, name and value of an XML array row. NUM_COLS is 3,
 * the row width.
 */
namespace com.dalrilia.server
{
	public sealed class PT_XML_ARRAY_COLS
	{
		public const int PT_XML_ARRAY_COLS_TYPE = 0;
		public const int PT_XML_ARRAY_COLS_NAME = 1;
		public const int PT_XML_ARRAY_COLS_VALUE = 2;
		public const int PT_XML_ARRAY_NUM_COLS = 3;
	}
}
