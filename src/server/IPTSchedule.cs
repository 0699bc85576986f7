using System ;
using com.dalrilia.openfoundation.util ;
namespace com.dalrilia.server
{
	/// <summary>
	/// Describes when a job runs: type, recurrence interval, a start time and an end time.
	/// </summary>
	public interface IPTSchedule : IPTUnknown
	{
		int GetScheduleType();
		void SetScheduleType(int Value);
		
		int GetRecurrenceInterval();
		void SetRecurrenceInterval(int Value);
		
		XPDateTime GetStartTimestamp();
		void SetStartTimestamp(XPDateTime Value);

		XPDateTime GetUntilTimestamp();
		void SetUntilTimestamp(XPDateTime Value);

		/// <summary>
		/// Returns the first run time after the timestamp passed in, so callers pass the previous
		/// run or the current time.
		/// </summary>
		XPDateTime CalculateNextRuntime(XPDateTime dtNextRuntimeAfter);
		int GetSettingsAsInt(int ScheduleSetting);
		String GetSettingsAsString(int ScheduleSetting);
		/// <summary>
		/// These overloads share one setting ID space with GetSettingsAsInt and
		/// GetSettingsAsString.
		/// </summary>
		void SetSettings(int Value, int pvValue);
		void SetSettings(int Value, String pvValue);
		void SetSettings(int Value, Object pvValue);

        // PURPOSE: Check whether the job time is expired, should the job be suspended when running?
        // RETURNS: true of expired; otherwise return false
        bool IsTimeToSuspend();

        // PURPOSE: Return true if it's time to start saving checkpoint 
        bool IsTimeToSaveCheckpoint();

        /// <summary>
        /// Gives the next run time for a job that stopped because IsTimeToSuspend returned true.
        /// </summary>
        XPDateTime CalculateNextRuntimeForSuspendedJob();

	}
}
