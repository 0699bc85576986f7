namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// Job log levels (a job's LOGLEVEL, 0 = no log): SUMMARY keeps errors, VERBOSE errors and
	/// warnings, DETAIL every message.
	/// </summary>
	public enum PTJOBLOGDetailLevels
	{
		SUMMARY = 1,
		VERBOSE = 2,
		DETAIL = 3
	}

	/// <summary>
	/// Job log message types, the first argument of InternalSession.JobLogMsg (0 low, 1 medium,
	/// 2 high, as the crawler's trace levels).
	/// </summary>
	public enum PTJOBLOGMsgTypes
	{
		INFO = 0,
		WARN = 1,
		ERROR = 2
	}
}
