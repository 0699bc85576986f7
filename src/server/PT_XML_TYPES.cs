/*
 * Defines integer codes 1 to 5 for kinds of XML item. None of them uses 0, so a zero value matches
 * no named kind.
 */
namespace com.dalrilia.server
{
	public sealed class PT_XML_TYPES
	{
		public const int PT_XML_TYPES_PTUI = 1;
		public const int PT_XML_TYPES_PTUI_CLOSE = 2;
		public const int PT_XML_TYPES_PTUI_ATT = 3;
		public const int PT_XML_TYPES_XHTML_ATT = 4;
		public const int PT_XML_TYPES_OTHER = 5;
	}
}
