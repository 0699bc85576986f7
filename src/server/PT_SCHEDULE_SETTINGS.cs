/*
 * Gives integer IDs 1 to 7 to schedule settings: blocked times, a suspend mode, weekday and
 * weekend begin and end times, and a checkpoint interval.
 */
using System;

namespace com.dalrilia.server
{
	public sealed class PT_SCHEDULE_SETTINGS
	{
		public const Int32 PT_SCHEDULE_BLOCKEDTIMES =        1;
		public const Int32 PT_SCHEDULE_SUSPEND_MODE = 2;
		public const Int32 PT_SCHEDULE_SUSPEND_WEEKDAY_BEGIN_TIME = 3;
		public const Int32 PT_SCHEDULE_SUSPEND_WEEKDAY_END_TIME = 4;
		public const Int32 PT_SCHEDULE_SUSPEND_WEEKEND_BEGIN_TIME = 5;
		public const Int32 PT_SCHEDULE_SUSPEND_WEEKEND_END_TIME = 6;
		public const Int32 PT_SCHEDULE_SUSPEND_CHECKPOINT_INTERVAL = 7;

	}
}
