/*
 * Declares a job with int or XPDateTime settings keyed by an int, and an indexed list of class and
 * object ID entries. It also holds a schedule, an int status and a delete-when-done flag.
 * SuspendJob, ResumeJob and SaveCheckpoint each return a bool.
 */
using xp = com.dalrilia.openfoundation.util;
using oo = com.dalrilia.openfoundation;
namespace com.dalrilia.server
{
	public interface IPTJob : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
	{
		int GetSettingsAsInt(int JobSetting);
		xp.XPDateTime GetSettingsAsXPDateTime(int JobSetting);
		void SetSettings(int Value, int pvValue);
		void SetSettings(int Value, xp.XPDateTime pvValue);
		IPTQueryResult QueryJobList();
		void AddJobListEntry(int nIndex, int Class, int ObjectID);
		void RemoveJobListEntry(int nIndex);
		IPTSchedule GetSchedule();
		bool GetDeleteWhenDone();
		void SetDeleteWhenDone(bool Value);
		bool GetIsSuspendable();
		bool SuspendJob();
		bool ResumeJob();
		bool SaveCheckpoint();
		int GetStatus();
		void SetStatus(int Value);
	}
}
