/*
 * Numbers three scheduling modes 1 to 3: continuous work, work-on, suspend-on.
 */
using System;

namespace com.dalrilia.server
{
	public sealed class PT_SCHEDULE_SUSPEND_MODES
	{
		public const Int32 PT_SCHEDULE_WORK_CONTINUOUSLY = 1;
		public const Int32 PT_SCHEDULE_WORK_ON = 2;
		public const Int32 PT_SCHEDULE_SUSPEND_ON = 3;
	}
}
