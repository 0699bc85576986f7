/*
 * Defines integer codes for an upgrade parameter's data type: string is 0 and file path is 1.
 * INVALID is 2, one past the last valid code.
 */
namespace com.dalrilia.server
{
	public sealed class PT_UPGRADE_DATATYPES
	{
		public const int PT_UPGRADE_DATATYPES_STRING = 0;
		public const int PT_UPGRADE_DATATYPES_FILEPATH = 1;
		public const int PT_UPGRADE_DATATYPES_INVALID = 2;
	}
}
