/*
 * Numbers stored procedure parameter directions 1 to 4: in, out, in-out, return value.
 */
namespace com.dalrilia.server
{
	public sealed class PT_STOREDPROC_PARAMTYPES
	{
		public const int PT_STOREDPROC_IN_PARAM = 1;
		public const int PT_STOREDPROC_OUT_PARAM = 2;
		public const int PT_STOREDPROC_INOUT_PARAM = 3;
		public const int PT_STOREDPROC_RETVAL_PARAM = 4;
	}
}
