/*
 * Defines page and community IDs as distinct bits 1 and 2; together they make 3.
 */
namespace com.dalrilia.server
{
	public sealed class PT_SESSIONSTATE_OBJECTS
	{
		public const int PT_SESSIONSTATE_PAGEID      = 0x00000001;
		public const int PT_SESSIONSTATE_COMMUNITYID = 0x00000002;
	}
}
