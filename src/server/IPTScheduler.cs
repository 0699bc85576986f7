using System ;
using com.dalrilia.openfoundation.util ;
namespace com.dalrilia.server
{
	/// <summary>
	/// Jobs, job servers, folder assignments and job history, all reached through one scheduler.
	/// </summary>
	public interface IPTScheduler : IPTUnknown
	{
		// Schedule Management
		IPTObjectManager GetScheduledJobs();
		/// <summary>
		/// Lists the schedule for one named job server.
		/// </summary>
		IPTQueryResult QueryServerSchedule(String bstrServerName);

		// Job History
		IPTQueryResult QueryJobHistory(XPDateTime FromDate, XPDateTime ToDate, int JobID);
		/// <summary>
		/// History can be filtered by date range together with either a job or an object identified
		/// by its class and ID.
		/// </summary>
		IPTQueryResult QueryOperationHistoryByObject(XPDateTime FromDate, XPDateTime ToDate, int Class, int ObjectID);
		IPTQueryResult QueryOperationHistoryByJob(int nJobID, XPDateTime dtRunTime);
		/// <summary>
		/// Deletes every history entry older than the given time.
		/// </summary>
		void DeleteJobHistory(XPDateTime OlderThan);
		/// <summary>
		/// The returned array is a token: pass it unchanged to UpdateJobHistoryEntry and
		/// LogOperationToJobHistory to refer to this same entry.
		/// </summary>
		Object[] CreateJobHistoryEntry(int nJobID, XPDateTime dtRunTime, String bstrJobServer, int lInstanceID);
		/// <summary>
		/// Call after CreateJobHistoryEntry to record the end time, status and message.
		/// </summary>
		void UpdateJobHistoryEntry (Object[] pvJHToken, XPDateTime dtEndTime, int nStatus, String bstrMessage, int lInstanceID);
		/// <summary>
		/// Records one operation under the history entry named by the token.
		/// </summary>
		void LogOperationToJobHistory(Object[] pvJHToken, int nOperationClassID, int nOperationObjectID, String bstrOperationObjectName, int nResult, String bstrMessage);

		// Job Server Management
		void RegisterJobServer(String bstrJobServer, String bstrNetAddress);
		/// <summary>
		/// Takes the server name that was used with RegisterJobServer.
		/// </summary>
		void UnregisterJobServer(String bstrJobServer);
		/// <summary>
		/// Status is recorded per job server name.
		/// </summary>
		void UpdateJobServerStatus(String bstrJobServer, int nStatus);
		/// <summary>
		/// Reports status for the named job server.
		/// </summary>
		IPTQueryResult QueryJobServerStatus(String bstrServerName);

		// Job Assignment Management
		IPTQueryResult QueryJobAssignmentsByServer(String bstrJobServer);
		/// <summary>
		/// Assignments link job servers to job folders; they can be looked up from either side.
		/// </summary>
		IPTQueryResult QueryJobAssignmentsByFolder(int lJobFolderID);
		/// <summary>
		/// Assign and unassign both take a server name and a folder ID.
		/// </summary>
		void AssignJobFolder(String bstrJobServer, int lJobFolderID);
		void UnassignJobFolder(String bstrJobServer, int lJobFolderID);

		// Kill running job
		void KillRunningJob(int nJobID, int SoftKillTimeoutInSeconds);

		// Query jobs associated with a given operation
		IPTQueryResult QueryJobsByOperation(int nOpClassID, int nOpObjectID);

		// STREAM_LOG operations
		// REMARKS: Opens the log file for the job instance and the log file
		// will be positioned on the first page --  the page with top starting at line number 0.
		int OpenLogForRead(int lInstanceID, int lLinesPerPage);
		/// <summary>
		/// Reads a page from the log opened by the most recent OpenLog call; page 0 starts at line
		/// 0, and the page size was fixed when the log was opened.
		/// </summary>
		Object[][] GetPage(int lPageNumber);
		/// <summary>
		/// Opens a log the same way as OpenLogForRead but also takes text to search for.
		/// </summary>
		int OpenLogForSearch(int lInstanceID, int lLinesPerPage, String bstrText);
	}
}
