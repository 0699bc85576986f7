/*
 * Defines two user type codes: 0 for a regular user and 1 for a guest.
 */
namespace com.dalrilia.server
{
	public sealed class PT_USER_TYPES
	{
		public const int PT_USER_TYPE_REGULAR = 0;
		public const int PT_USER_TYPE_GUEST = 1;
	}
}
