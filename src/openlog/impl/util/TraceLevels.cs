namespace com.dalrilia.openlog.impl.util
{
	/// <summary>
	/// Minimum LogLogger verbosities for OpenLog's own trace lines: errors show at the normal
	/// level, debug lines from 4 up, per-flag trace only at full verbosity.
	/// </summary>
	public class TraceLevels
	{
		public const int ERROR = LogLogger.VERBOSITY_LEVEL_NORMAL;
		public const int DEBUG = LogLogger.VERBOSITY_LEVEL_DEBUG;
		public const int TRACE = LogLogger.VERBOSITY_LEVEL_FULL;
	}
}
