/*
 * Drives the scheduler's job store through an administrator session. The helpers NewOperation and
 * NewJob create, store and unlock an external operation or a daily job, and return its id. The
 * tests then change those objects: job lists are edited, cloned and deleted; a job server is
 * registered and given a folder; job history is written, killed, finished and pruned. Other tests
 * work a once-only schedule, the search maintenance settings and the card refresh agent. Names
 * built by Unique carry a fresh GUID, so objects from earlier runs never match the queries.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>The scheduler's job store: jobs, job servers, job history, external
	/// operations, the card refresh agent and search maintenance, from the server start.</summary>
	[Collection("PT_HOME")]
	public class SchedulerTests
	{
		/// <summary>
		/// Used as the folder argument of each Create call in this file and as the admin folder the
		/// immediate-job step opens. That step then expects this same value back as the job's
		/// operation object id.
		/// </summary>
		private const int Unclassified = 2;

		/// <summary>
		/// The GUID in "N" format is 32 hex digits without hyphens, placed after a space; the
		/// job-server test removes that space again.
		/// </summary>
		private static string Unique(string what) { return what + " " + Guid.NewGuid().ToString("N"); }

		/// <summary>
		/// Returns the id of an operation that is already stored and unlocked, so a caller can open
		/// it again with a lock.
		/// </summary>
		private static int NewOperation(IPTSession admin, string commandLine)
		{
			IPTExternalOperation op = (IPTExternalOperation)admin.GetObjectManagers(PT_CLASSIDS.PT_EXTOPERATION_ID).Create(Unclassified);
			op.SetName(Unique("operation"));
			op.SetCommandLine(commandLine);
			op.Store();
			op.UnlockObject();
			return op.GetObjectID();
		}

		/// <summary>
		/// The job's next runtime and its schedule's start are set to the same instant. Job list
		/// entries are added after the first Store. The test that reads them back sees them after
		/// only the unlock, with no second Store.
		/// </summary>
		private static int NewJob(IPTSession admin, string name, XPDateTime nextRuntime, params int[] operations)
		{
			IPTJob job = (IPTJob)admin.GetScheduler().GetScheduledJobs().Create(Unclassified);
			((IPTLocalizable)job).SetName(name);
			job.SetSettings(PT_JOB_SETTINGS.PT_JOB_NEXTRUNTIME, nextRuntime);
			job.GetSchedule().SetScheduleType(PT_SCHEDULETYPES.PT_SCHEDULETYPE_DAILY);
			job.GetSchedule().SetStartTimestamp(nextRuntime);
			((IPTStorable)job).Store();
			// Passing -1 as the index appends each entry, so the list keeps the order of the
			// operations argument.
			foreach (int op in operations)
				job.AddJobListEntry(-1, PT_CLASSIDS.PT_EXTOPERATION_ID, op);
			((IPTServerContext)job).UnlockObject();
			return ((IPTServerContext)job).GetObjectID();
		}

		[Fact]
		public void JobsAreStoredClonedAndDeleted()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTScheduler scheduler = admin.GetScheduler();
			IPTObjectManager jobs = scheduler.GetScheduledJobs();
			int op1 = NewOperation(admin, "echo one"), op2 = NewOperation(admin, "echo two");
			string name = Unique("job");
			// The next runtime is one hour ahead: the current milliseconds plus 3,600,000 (60 × 60
			// × 1000).
			int id = NewJob(admin, name, new XPDateTime(new XPDateTime().GetTimeInMilliSeconds() + 3600000), op1, op2);

			// The list holds each operation's class and object, in order.
			IPTJob job = (IPTJob)jobs.Open(id, true);
			// The job was opened with a lock here, so the edits below can be stored.
			IPTQueryResult list = job.QueryJobList();
			Assert.Equal(2, list.RowCount());
			Assert.Equal(PT_CLASSIDS.PT_EXTOPERATION_ID, list.ItemAsInt(0, PT_PROPIDS.PT_PROPID_JOB_OPERATIONCLASSID));
			Assert.Equal(op1, list.ItemAsInt(0, PT_PROPIDS.PT_PROPID_JOB_OPERATIONOBJECTID));
			Assert.Equal(op2, list.ItemAsInt(1, PT_PROPIDS.PT_PROPID_JOB_OPERATIONOBJECTID));
			// The list holds two entries, so index 5 is out of range and the call throws; only -1
			// appends.
			Assert.ThrowsAny<Exception>(() => job.AddJobListEntry(5, PT_CLASSIDS.PT_EXTOPERATION_ID, op1));
			// Removing index 0 drops op1, so op2 becomes entry 0, as the reopened job shows.
			job.RemoveJobListEntry(0);
			((IPTLocalizable)job).SetDescription("edited");
			((IPTStorable)job).Store();
			((IPTServerContext)job).UnlockObject();

			// Reopened without a lock, only to read what Store wrote.
			job = (IPTJob)jobs.Open(id, false);
			Assert.Equal("edited", ((IPTLocalizable)job).GetDescription());
			Assert.Equal(op2, job.QueryJobList().ItemAsInt(0, PT_PROPIDS.PT_PROPID_JOB_OPERATIONOBJECTID));
			Assert.Equal(PT_SCHEDULETYPES.PT_SCHEDULETYPE_DAILY, job.GetSchedule().GetScheduleType());
			// QueryJobsByOperation follows the edited list: op2 still finds the job, and op1 finds
			// no job at all.
			Assert.Equal(id, scheduler.QueryJobsByOperation(PT_CLASSIDS.PT_EXTOPERATION_ID, op2).ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID));
			Assert.Equal(0, scheduler.QueryJobsByOperation(PT_CLASSIDS.PT_EXTOPERATION_ID, op1).RowCount());

			// A clone takes the operation list along.
			int clone = jobs.Clone(id, name + " copy");
			Assert.NotEqual(id, clone);
			Assert.Equal(op2, ((IPTJob)jobs.Open(clone, false)).QueryJobList().ItemAsInt(0, PT_PROPIDS.PT_PROPID_JOB_OPERATIONOBJECTID));
			Assert.Equal(2, scheduler.QueryJobsByOperation(PT_CLASSIDS.PT_EXTOPERATION_ID, op2).RowCount());
			// The clone is deleted before the original. Afterwards no job references op2, and
			// QuerySingleObject returns no row for the deleted id.
			jobs.Delete(clone);
			jobs.Delete(id);
			Assert.Equal(0, scheduler.QueryJobsByOperation(PT_CLASSIDS.PT_EXTOPERATION_ID, op2).RowCount());
			Assert.Equal(0, jobs.QuerySingleObject(id).RowCount());

			// An immediate job on an admin folder runs that folder once and goes when done.
			int immediate = ((IPTScheduledOperation)admin.GetAdminCatalog().OpenAdminFolder(Unclassified, false)).ScheduleImmediateJob();
			// The immediate job is flagged to delete itself when done, and holds a single entry:
			// the admin folder's class and its id.
			job = (IPTJob)jobs.Open(immediate, false);
			Assert.True(job.GetDeleteWhenDone());
			list = job.QueryJobList();
			Assert.Equal(PT_CLASSIDS.PT_ADMIN_FOLDER_ID, list.ItemAsInt(0, PT_PROPIDS.PT_PROPID_JOB_OPERATIONCLASSID));
			Assert.Equal(Unclassified, list.ItemAsInt(0, PT_PROPIDS.PT_PROPID_JOB_OPERATIONOBJECTID));
			jobs.Delete(immediate);
		}

		[Fact]
		public void JobServersAndFolderAssignments()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTScheduler scheduler = admin.GetScheduler();
			// The space that Unique inserts is removed from the server name here.
			string server = Unique("server").Replace(" ", "");
			scheduler.RegisterJobServer(server, "127.0.0.1");
			IPTQueryResult status = scheduler.QueryJobServerStatus(server);
			Assert.Equal(1, status.RowCount());
			// The status value 2 is written without being read back; the test only checks that the
			// server has one status row.
			scheduler.UpdateJobServerStatus(server, 2);

			int job = NewJob(admin, Unique("job"), new XPDateTime(new XPDateTime().GetTimeInMilliSeconds() + 3600000));
			// The job was created in the Unclassified folder, so assigning that folder to the
			// server puts the job on the server's schedule.
			scheduler.AssignJobFolder(server, Unclassified);
			IPTQueryResult assigned = scheduler.QueryJobAssignmentsByServer(server);
			Assert.Equal(1, assigned.RowCount());
			Assert.Equal(Unclassified, assigned.ItemAsInt(0, PT_PROPIDS.PT_PROPID_FOLDERID));
			IPTQueryResult schedule = scheduler.QueryServerSchedule(server);
			Assert.Contains(job, Ids(schedule));

			// Unassigning the folder empties the server's assignments and takes the job off its
			// schedule. Unregistering then removes the server's status row.
			scheduler.UnassignJobFolder(server, Unclassified);
			Assert.Equal(0, scheduler.QueryJobAssignmentsByServer(server).RowCount());
			Assert.DoesNotContain(job, Ids(scheduler.QueryServerSchedule(server)));
			scheduler.UnregisterJobServer(server);
			Assert.Equal(0, scheduler.QueryJobServerStatus(server).RowCount());
			admin.GetScheduler().GetScheduledJobs().Delete(job);
		}

		[Fact]
		public void JobHistoryAndKill()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTScheduler scheduler = admin.GetScheduler();
			IPTObjectManager jobs = scheduler.GetScheduledJobs();
			int op = NewOperation(admin, "echo history");
			int id = NewJob(admin, Unique("job"), new XPDateTime(new XPDateTime().GetTimeInMilliSeconds() + 3600000), op);

			// The automation server records a run: the job's last run time, a history entry and one operation.
			XPDateTime run = new XPDateTime(new XPDateTime().GetTimeInMilliSeconds() / 1000 * 1000);
			// The run time above is cut to whole seconds, for example 1,234,567 ms becomes
			// 1,234,000. The same value is used as the last run time, the history entry's time and
			// the key for QueryOperationHistoryByJob.
			IPTJob job = (IPTJob)jobs.Open(id, true);
			job.SetSettings(PT_JOB_SETTINGS.PT_JOB_LASTRUNTIME, run);
			((IPTStorable)job).Store();
			((IPTServerContext)job).UnlockObject();
			// The returned token identifies this history entry for the later
			// LogOperationToJobHistory and UpdateJobHistoryEntry calls.
			object[] token = scheduler.CreateJobHistoryEntry(id, run, "AUTOMATION", 0);
			scheduler.LogOperationToJobHistory(token, PT_CLASSIDS.PT_EXTOPERATION_ID, op, "echo", 0, "done");

			// The query window runs from one minute before the run to one minute after it.
			XPDateTime from = new XPDateTime(run.GetTimeInMilliSeconds() - 60000), to = new XPDateTime(run.GetTimeInMilliSeconds() + 60000);
			IPTQueryResult history = scheduler.QueryJobHistory(from, to, id);
			Assert.Equal(1, history.RowCount());
			// The entry was created with 0 as its last argument but reads back with status 1.
			Assert.Equal(1, history.ItemAsInt(0, PT_PROPIDS.PT_PROPID_JOBHISTORY_JOBSTATUS));
			Assert.Equal(1, scheduler.QueryOperationHistoryByJob(id, run).RowCount());
			Assert.Equal(1, scheduler.QueryOperationHistoryByObject(from, to, PT_CLASSIDS.PT_EXTOPERATION_ID, op).RowCount());
			// The job's view shows its last run's status.
			int mask = PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_JOB_LASTRUNTIME_STATUS | PT_PROPIDS.PT_PROPID_JOB_LASTRUNTIME_SERVERNAME;
			// A filter is three parallel arrays: property ids, operators and values. This one
			// picks out the single row whose object id equals id.
			IPTQueryResult row = jobs.Query(mask, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, new object[][] { new object[] { PT_PROPIDS.PT_PROPID_OBJECTID }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { id } });
			Assert.Equal(1, row.ItemAsInt(0, PT_PROPIDS.PT_PROPID_JOB_LASTRUNTIME_STATUS));
			Assert.Equal("AUTOMATION", row.ItemAsString(0, PT_PROPIDS.PT_PROPID_JOB_LASTRUNTIME_SERVERNAME));

			// A running job may be killed (status 8); a finished one may not.
			scheduler.KillRunningJob(id, 10);
			Assert.Equal(8, scheduler.QueryJobHistory(from, to, id).ItemAsInt(0, PT_PROPIDS.PT_PROPID_JOBHISTORY_JOBSTATUS));
			scheduler.UpdateJobHistoryEntry(token, new XPDateTime(), 2, "finished", 0);
			Assert.Equal("finished", scheduler.QueryJobHistory(from, to, id).ItemAsString(0, PT_PROPIDS.PT_PROPID_JOBHISTORY_MESSAGE));
			Assert.ThrowsAny<Exception>(() => scheduler.KillRunningJob(id, 10));
			Assert.ThrowsAny<Exception>(() => scheduler.UpdateJobHistoryEntry(token, new XPDateTime(), 9, "bad status", 0));

			// Deleting old history takes the old run with its operations and keeps the recent one.
			XPDateTime old = new XPDateTime(2001, 1, 1, 0, 0, 0);
			// An old run is logged with one operation so that the cutoff below has both kinds of
			// row to delete.
			scheduler.LogOperationToJobHistory(scheduler.CreateJobHistoryEntry(id, old, "AUTOMATION", 0), PT_CLASSIDS.PT_EXTOPERATION_ID, op, "echo", 0, "old");
			Assert.Equal(1, scheduler.QueryOperationHistoryByJob(id, old).RowCount());
			// The cutoff removes the old entry and its operation rows. The recent entry, which
			// lies after the cutoff, is kept.
			scheduler.DeleteJobHistory(new XPDateTime(2002, 1, 1, 0, 0, 0));
			Assert.Equal(0, scheduler.QueryJobHistory(new XPDateTime(2000, 1, 1, 0, 0, 0), new XPDateTime(2002, 1, 1, 0, 0, 0), id).RowCount());
			Assert.Equal(0, scheduler.QueryOperationHistoryByJob(id, old).RowCount());
			Assert.Equal(1, scheduler.QueryJobHistory(from, to, id).RowCount());
			jobs.Delete(id);
		}

		[Fact]
		public void ExternalOperationCommandLineIsStored()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager ops = admin.GetObjectManagers(PT_CLASSIDS.PT_EXTOPERATION_ID);
			// NewOperation has already stored and unlocked the operation, so it can be opened here
			// both for reading and with a lock.
			int id = NewOperation(admin, "echo first");
			Assert.Equal("echo first", ((IPTExternalOperation)ops.Open(id, false)).GetCommandLine());

			// Changing only the command line is enough to store it.
			IPTExternalOperation op = (IPTExternalOperation)ops.Open(id, true);
			// The command line is the only change made before Store.
			op.SetCommandLine("echo second");
			op.Store();
			op.UnlockObject();
			op = (IPTExternalOperation)ops.Open(id, false);
			Assert.Equal("echo second", op.GetCommandLine());
			ops.Delete(id);
		}

		[Fact]
		public void OnceScheduleRunsAtItsStart()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTSchedule schedule = ((IPTJob)admin.GetScheduler().GetScheduledJobs().Create(Unclassified)).GetSchedule();
			// The start is now rounded down to the whole minute, plus one hour. For example, a now
			// of 90,000 ms gives 60,000 + 3,600,000 = 3,660,000.
			XPDateTime now = new XPDateTime(), start = new XPDateTime(now.GetTimeInMilliSeconds() / 60000 * 60000 + 3600000);
			schedule.SetStartTimestamp(start);
			schedule.SetScheduleType(PT_SCHEDULETYPES.PT_SCHEDULETYPE_ONCE);
			// Asked from now, a once-only schedule returns its start time.
			Assert.Equal(start.GetTimeInMilliSeconds(), schedule.CalculateNextRuntime(now).GetTimeInMilliSeconds());
			// Asked from the start itself there is no later run, and the result is a time before
			// now. The never type, asked from now, also returns a time before now.
			Assert.True(schedule.CalculateNextRuntime(start).GetTimeInMilliSeconds() < now.GetTimeInMilliSeconds());
			schedule.SetScheduleType(PT_SCHEDULETYPES.PT_SCHEDULETYPE_NEVER);
			Assert.True(schedule.CalculateNextRuntime(now).GetTimeInMilliSeconds() < now.GetTimeInMilliSeconds());
		}

		[Fact]
		public void CardRefreshAgentAndSearchMaintenance()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTSearchMaintenance maintenance = (IPTSearchMaintenance)admin.OpenGlobalObject(PT_GLOBALOBJECTS_SEARCHMAINTENANCE, false);
			// Setting names are matched without regard to case. The lowercase read, the
			// capitalised write and the read through the constant all address the same setting.
			// The original rate is written back afterwards.
			int rate = maintenance.GetSettingAsInt("number of days between repair");
			maintenance.SetSetting("Number of days between repair", rate + 1);
			Assert.Equal(rate + 1, maintenance.GetSettingAsInt(PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_REPAIRRATE));
			maintenance.SetSetting(PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_REPAIRRATE, rate);
			XPDateTime when = new XPDateTime(2026, 1, 2, 3, 4, 5);
			// A fixed timestamp is written by name and read back through the constant, equal to
			// the millisecond.
			maintenance.SetSetting("next repair time", when);
			Assert.Equal(when.GetTimeInMilliSeconds(), maintenance.GetSettingAsXPDateTime(PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_NEXTREPAIRDATE).GetTimeInMilliSeconds());
			// An unknown setting name throws instead of returning a default.
			Assert.ThrowsAny<Exception>(() => maintenance.GetSettingAsInt("no such setting"));
			IXPPropertyBag counts = maintenance.GetSearchUpdateStatus(1);
			Assert.NotNull(counts);
			// A guest session can open the maintenance object, but its write is refused.
			Assert.ThrowsAny<Exception>(() => ((IPTSearchMaintenance)Server.Connect("Guest", "").OpenGlobalObject(PT_GLOBALOBJECTS_SEARCHMAINTENANCE, false)).SetSetting(PT_SEARCHUPDATE_SETTINGS.PT_SUACONFIG_REPAIRRATE, 3));

			// The card refresh agent writes refresh rates for a crawler's cards; a card without refresh info has none to read.
			IPTCardRefreshAgent agent = (IPTCardRefreshAgent)admin.OpenGlobalObject(PT_GLOBALOBJECTS_CARDREFRESHAGENT, false);
			IPTCardRefreshInfo info = PortalObjectsFactory.CreateCardRefreshInfo();
			info.SetCardRefreshRate(2, 7);
			info.SetCardMissingDocumentDeletionDelay(2, 30);
			((IPTCardRefreshAdmin)agent).SetRefreshInfo(PT_CLASSIDS.PT_CRAWLER_ID, new[] { int.MaxValue - 1 }, info);
			Assert.ThrowsAny<Exception>(() => agent.GetCardRefreshInfo(int.MaxValue - 1));
			// The user class is refused by SetRefreshInfo, and so is the same crawler write made
			// through a guest session.
			Assert.ThrowsAny<Exception>(() => ((IPTCardRefreshAdmin)agent).SetRefreshInfo(PT_CLASSIDS.PT_USER_ID, new[] { 1 }, info));
			IPTCardRefreshAdmin guestAgent = (IPTCardRefreshAdmin)Server.Connect("Guest", "").OpenGlobalObject(PT_GLOBALOBJECTS_CARDREFRESHAGENT, false);
			Assert.ThrowsAny<Exception>(() => guestAgent.SetRefreshInfo(PT_CLASSIDS.PT_CRAWLER_ID, new[] { int.MaxValue - 1 }, info));
		}

		/// <summary>
		/// Copies each row's object id into an array for Contains checks; an empty result gives an
		/// empty array.
		/// </summary>
		private static int[] Ids(IPTQueryResult result)
		{
			int[] ids = new int[result.RowCount()];
			for (int i = 0; i < ids.Length; i++)
				ids[i] = result.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID);
			return ids;
		}

		/// <summary>
		/// Global object ids that are passed to OpenGlobalObject.
		/// </summary>
		private const int PT_GLOBALOBJECTS_CARDREFRESHAGENT = 10;
		private const int PT_GLOBALOBJECTS_SEARCHMAINTENANCE = 11;
	}
}
