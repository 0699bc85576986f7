using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.community
{
	/// <summary>Implements IPTBulkSubscriber methods. </summary>
	public class PTBulkSubscriber : PTBase, IPTBulkSubscriber
	{
		private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTBulkSubscriber));
		internal InternalSession m_InternalSession;
		public PTBulkSubscriber(InternalSession session)
		{
			this.m_InternalSession = session;
		}
		/// <summary> Sets bulk subscriptions. Bulk subscribe is a procedure to add all group members with subscribe access on community to subscribe to it. Can only be called as part of a scheduled job, since it updates the portalstats table, which requires admin privileges.</summary>
		/// <param name="nClassID"><strong>int</strong> Class ID on which to operate, from PortalClasses.</param>
		/// <param name="nObjectID"><strong>int</strong> Object ID on which to operate.</param>
		/// <param name="anGroupIDs"><strong>int[]</strong> Array of object IDs on which to operate.</param>
		/// <exception cref="T:System.Exception"> General Dalrilia error</exception>
		/// <exception cref="T:com.dalrilia.server.impl.core.PTLicensingException"> Dalrilia error specific to licensing.</exception>
		public virtual void SetBulkSubscription(int nClassID, int nObjectID, int[] anGroupIDs)
		{
			try
			{
				// An empty group list sends no command at all.
				if (0 != anGroupIDs.Length)
				{
					IOKDBCommand cmd;
					XPStringBuilder strBuilder = new XPStringBuilder(2000);
					int batchId = 0;
					for (int index = 0; index < anGroupIDs.Length; ++index)
					{
						// Keeps each comma-separated batch at 2000 characters or less, counting
						// the comma before the next ID; each full batch is sent with an increasing
						// batch number.
						if (2000 < (strBuilder.GetLength() + 1 + XPConvert.ToString(anGroupIDs[index]).Length))
						{
							cmd = this.m_InternalSession.CreateCommand(CommPkgSQL.GetQuery("BULKSUBSCRIBESQL_SET_BULK_SUBSCRIPTION"));
							cmd.SetInt(0, nClassID);
							cmd.SetInt(1, nObjectID);
							cmd.SetString(2, ((object) strBuilder).ToString());
							cmd.SetInt(3, batchId);
							cmd.Execute();
							// A fresh builder starts the next batch, and no comma is appended, so
							// the ID added below leads it.
							strBuilder = new XPStringBuilder(2000);
							++batchId;
						}
						else if (0 != index)
						{
							strBuilder.Append(",");	
						}
						// Appends the ID that triggered a flush as well, so no group is lost
						// across batches.
						strBuilder.Append(anGroupIDs[index]);
					}
					// Sends the final partial batch; it is never empty because the loop always
					// appends the last ID.
					cmd = this.m_InternalSession.CreateCommand(CommPkgSQL.GetQuery("BULKSUBSCRIBESQL_SET_BULK_SUBSCRIPTION"));
					cmd.SetInt(0, nClassID);
					cmd.SetInt(1, nObjectID);
					cmd.SetString(2, ((object) strBuilder).ToString());
					cmd.SetInt(3, batchId);
					cmd.Execute();
				}
			}
			catch (Exception ex)
			{
				string s = Global.DescribeFuncForError(ex, new object[]{"PTBulkSubscriber.SetBulkSubscription", "nClassID", nClassID, "nObjectID", nObjectID, "anGroupIDs", anGroupIDs});
				PTBulkSubscriber.logger.Warn(ex, s);
				throw XPException.GetInstance(s, ex);
			}
		}
		/// <summary>Schedules an immediate job for bulk subscription. </summary>
		/// <returns>Object ID for the asynchronous job for the bulk subscription.</returns>
		/// <exception cref="T:System.Exception"> General DALRILIA. error.</exception>
		/// <exception cref="T:com.dalrilia.server.impl.core.PTLicensingException"> DALRILIA. error specific to licensing.</exception>
		/// <exception cref="T:com.dalrilia.server.marshalers.PTPermissionException"> DALRILIA. error specific to permissions.</exception>
		public virtual int ScheduleImmediateJob()
		{
			try
			{
				IPTSession session;
				int jobId = 0;
				// Impersonates user 1 so the job can be cloned and stored regardless of the
				// caller's own rights.
				session = this.m_InternalSession.ImpersonateUser(1); // admin
				try
				{
					// Object 8 is opened read-only only to get its localized name for the clone's
					// title; the clone is then opened for editing.
					IPTJob job = (IPTJob) session.GetObjectManagers(256).Open(8, false);
					string jobTitle = ((IPTLocalizable)job).GetLocalizedName();
					jobId = session.GetObjectManagers(256).Clone(8, "Asynch operation for " + jobTitle);
					job = (IPTJob) session.GetObjectManagers(256).Open(jobId, true);
					// The job is one-off: it deletes itself after running.
					job.SetDeleteWhenDone(true);
					job.SetSettings(3, 3);
					IPTSchedule schedule = job.GetSchedule();
					// A start time in the past makes the once-only schedule run at the next
					// scheduler pass.
					XPCalendar cal = XPCalendar.GetInstance(1999, 12, 31);
					XPDateTime ts = cal.GetTime();
					schedule.SetScheduleType(1);// once
					job.SetSettings(1, ts);
					schedule.SetStartTimestamp(ts);
					IPTServerContext storableJob = (IPTServerContext) ((IPTUnknown)job).GetInterfaces("IPTServerContext");
					((IPTStorable)storableJob).Store();
					// Releases the edit lock taken when the clone was opened for editing.
					storableJob.UnlockObject();
				}
				catch (PTException ex)
				{
					throw new PTException(ex, "Failed to create an asynchronous job for bulk subscriptions.", ex.GetErrorCode());
				}
				return jobId;
			}
			catch (Exception ex)
			{
				string s = Global.DescribeFuncForError(ex, new object[]{"PTBulkSubscriber.ScheduleImmediateJob"});
				PTBulkSubscriber.logger.Warn(ex, s);
				throw XPException.GetInstance(s, ex);
			}
		}
	}
}
