/*
 * Defines column indexes 0 to 3 for the key, prompt, data type and value of an upgrade parameter
 * row. INVALID is 4, equal to the number of valid columns, so it can bound a loop over them.
 */
namespace com.dalrilia.server
{
	public sealed class PT_UPGRADE_PARAMETERS_COLS
	{
		public const int PT_UPGRADE_PARAMETERS_COLS_KEY = 0;
		public const int PT_UPGRADE_PARAMETERS_COLS_PROMPT = 1;
		public const int PT_UPGRADE_PARAMETERS_COLS_DATATYPE = 2;
		public const int PT_UPGRADE_PARAMETERS_COLS_VALUE = 3;
		public const int PT_UPGRADE_PARAMETERS_COLS_INVALID = 4;
	}
}
