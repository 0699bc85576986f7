/*
 * Names integer schedule frequencies, from 0 for never and 1 for once through 2 to 7, ordered by
 * growing period from minutely to yearly.
 */
namespace com.dalrilia.server
{
	public sealed class PT_SCHEDULETYPES
	{
		public const int PT_SCHEDULETYPE_NEVER = 0;
		public const int PT_SCHEDULETYPE_ONCE = 1;
		public const int PT_SCHEDULETYPE_MINUTELY = 2;
		public const int PT_SCHEDULETYPE_HOURLY = 3;
		public const int PT_SCHEDULETYPE_DAILY = 4;
		public const int PT_SCHEDULETYPE_WEEKLY = 5;
		public const int PT_SCHEDULETYPE_MONTHLY = 6;
		public const int PT_SCHEDULETYPE_ANNUALY = 7;
	}
}
