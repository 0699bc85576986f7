/*
 * Represents a scheduled job. Its schedule, run times and integer settings live in fields, and its
 * ordered list of operations (a list index, operation class ID and operation object ID per row)
 * lives in database rows reached through named JobsPkgSQL queries. Most public methods take the
 * object's synchronize lock. That lock is a reentrant Monitor, so the list-editing methods can
 * call QueryJobList while already holding it. Failures are logged as warnings and rethrown wrapped
 * in an XPException. Setting changes and the schedule's own flag feed the dirty state, Serialize
 * writes and reads the fields through a property bag, and Export and Import move the fields plus
 * the operation list to and from a migration element.
 */
using System;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.jobs
{
	/// <summary>
	/// Internal implementation of job
	/// </summary>
	public class PTJob : PTBaseObject, IPTJob
	{
        /// <summary>
        /// Shared by every catch block in the class, each of which logs a warning through it before
        /// rethrowing the wrapped error.
        /// </summary>
        private static readonly OpenLogger logger
            = OpenLogService.GetLogger(PortalLogComponents.Job, typeof(PTJob));

		/// <summary>
		/// Owned by this job for its whole life: created in the constructor, stored under the
		/// SCHEDULE key by Serialize, carried through Export and Import, and its dirty flag is
		/// folded into GetDirty.
		/// </summary>
		private PTSchedule           m_Schedule;
		/// <summary>
		/// Global.INVALID_DATE marks an unset run time in this field and the next; Serialize and
		/// Export skip writing a run time that holds it.
		/// </summary>
		private XPDateTime   m_LastRuntime;
		private XPDateTime   m_NextRuntime;
		/// <summary>
		/// Changed only through SetDeleteWhenDone, which refuses true for job IDs of 99 or lower;
		/// stored as 1 or 0.
		/// </summary>
		private bool	     m_DeleteWhenDone;
		/// <summary>
		/// This field and the three int fields below are range-checked only in SetSettings(int,
		/// int); Serialize and Import assign them without those checks.
		/// </summary>
		private int			 m_LogLevel;
		
		private int			 m_Timeout;
		private int			 m_TimeoutUnits;
		/// <summary>
		/// Held as an int, but SetSettings accepts only 0 or 1 for it.
		/// </summary>
		private int			 m_ContinueOnErrors;

        /// <summary>
        /// Starts a job with both run times unset, log level 2, a zero timeout in hourly units,
        /// continue-on-errors off, delete-when-done off and a fresh schedule.
        /// </summary>
        public PTJob(IInternalManagedObjectServerContext serverContext, InternalSession session)
			: base(serverContext, session)
		{
            SetName( "New Job" );
            SetDescription("");
			
			m_DeleteWhenDone	= false;

			m_LastRuntime		= Global.INVALID_DATE;
			m_NextRuntime		= Global.INVALID_DATE;

			m_LogLevel			= 2;

			m_Schedule			= new PTSchedule();

			m_Timeout			= 0;
			m_TimeoutUnits		= PT_SCHEDULETYPES.PT_SCHEDULETYPE_HOURLY;
			
			m_ContinueOnErrors	= 0;
		}

        /// <summary>
        /// Fixed class identifier returned for every job object.
        /// </summary>
        public override int GetClassID()
		{
			return 256;
		}

        /// <summary>
        /// Runs QUERY_JOB_LIST with the job's object ID as its only parameter and returns the rows
        /// as a query result whose columns are the list index, operation object ID and operation
        /// class ID. CheckForNewlyCreated and CheckSessionAvailable both run before any database
        /// access.
        /// </summary>
        public virtual IPTQueryResult QueryJobList()
		{
			try
			{
                // Monitor is reentrant for the same thread, so AddJobListEntry,
                // RemoveJobListEntry, GetIsSuspendable and Import can call this method while
                // already holding the lock.
                System.Threading.Monitor.Enter(GetSynchronizeLock());
                try
                {
				CheckForNewlyCreated();
				CheckSessionAvailable();

				int nJobID = GetObjectID();
				String sQuery = JobsPkgSQL.GetQuery("QUERY_JOB_LIST");
				IOKDBCursor spCursor = GetInternalSession().CreateCursor(sQuery);
				spCursor.SetInt(0, nJobID);
				IOKDBResultSet spRS = spCursor.Open(-1);
				// These property IDs label the result columns in the order the query returns them;
				// Export and Import later read rows by these IDs through ItemAsInt.
				int[] anColumns = { PT_PROPIDS.PT_PROPID_JOB_LISTINDEX,
									PT_PROPIDS.PT_PROPID_JOB_OPERATIONOBJECTID,
									PT_PROPIDS.PT_PROPID_JOB_OPERATIONCLASSID };
				IPTQueryResult spQR = new PTQueryResult(anColumns, Global.InvertToPortalResultSet(spRS));
				return spQR;
                }
                finally
                {
                    System.Threading.Monitor.Exit(GetSynchronizeLock());
                }
			}
			catch (Exception ex)
			{
				// Any failure, including one raised by the checks above, is logged with the
				// function name and rethrown as an XPException that wraps the original exception.
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.QueryJobList");
				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance( sGenMsg, ex);
			}
        }

        /// <summary>
        /// Inserts one operation at a zero-based position in the job list. It validates the
        /// position against the current row count and then runs two statements inside one
        /// transaction.
        /// </summary>
        public virtual void AddJobListEntry(int nIndex, int nClassID, int nObjectID)
		{
			try
			{
                System.Threading.Monitor.Enter(GetSynchronizeLock());
                try
                {
				CheckSessionAvailable();
				CheckForNoWriteLock(false);
				
				int nJobID = GetObjectID();
				// Job IDs of 99 or lower are refused with PT_E_ACCESSDENIED; RemoveJobListEntry
				// and SetDeleteWhenDone make the same test.
				if (nJobID <= 99)
				{
					ThrowException("Error: built-in job operation lists cannot be modified.",
										PT_RESULTCODES.PT_E_ACCESSDENIED);
				}
                
				InternalSession spIS = GetInternalSession();

				// get the query pocedures;  validate index
				if (nIndex < 0)
				{
                    IPTQueryResult spQR = QueryJobList();
					// A negative index means append. For example, with entries at indexes 0, 1 and
					// 2, an index of -1 becomes 3.
					nIndex = spQR.RowCount();
				}
				else
				{
					IPTQueryResult spQR = QueryJobList();
					int nRows = spQR.RowCount();
					// An index equal to the row count is accepted and appends. With three rows, 3
					// passes and 4 is rejected with PT_E_INVALIDARG.
					if (nIndex > nRows)
					{
						ThrowException("Error: Invalid index specified ("
									   + nIndex + " is not between 0 and " + nRows + ")",
										PT_RESULTCODES.PT_E_INVALIDARG);
					}
				}

				// Add the row to the JobList table + increment other indexes
                IOKDBTransaction spTrans = null;

				try
				{
                    // INCREMENT_JOB_LIST_INDEXES runs with the job ID and target index before the
                    // insert at that index, and both share this transaction, so a failure in
                    // either rolls back both.
                    spTrans = spIS.BeginTrans();

					String sQuery = JobsPkgSQL.GetQuery("INCREMENT_JOB_LIST_INDEXES");
                    IOKDBCommand spCmd = spIS.CreateCommand(sQuery);
					spCmd.SetInt(0, nJobID);
					spCmd.SetInt(1, nIndex);
                    spCmd.Execute(spTrans);

					sQuery = JobsPkgSQL.GetQuery("INSERT_JOB_LIST_ENTRY");
					spCmd = spIS.CreateCommand(sQuery);
					spCmd.SetInt(0, nJobID);
					spCmd.SetInt(1, nClassID);
					spCmd.SetInt(2, nObjectID);
					spCmd.SetInt(3, nIndex);
                    spCmd.Execute(spTrans);
				}
				catch (Exception ex)
				{
                    // Rolls back and rethrows; the outer catch then wraps the error again, adding
                    // the three arguments to the logged message.
                    spIS.RollbackTrans(spTrans);
					throw XPException.GetInstance(ex);
				}                
                // Commits only after both statements have executed.
                spIS.CommitTrans(spTrans);
                }
                finally
                {
                    System.Threading.Monitor.Exit(GetSynchronizeLock());
                }                
			}
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.AddJobListEntry",
                                                             "nIndex", nIndex, "nClassID", nClassID, "nObjectID", nObjectID);

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
			}			
        }

        /// <summary>
        /// Deletes the entry at a zero-based index, then runs DECREMENT_JOB_LIST_INDEXES for the
        /// same job and index, both in one transaction. Only negative indexes are rejected before
        /// the database work; an index past the end is caught by the row count below.
        /// </summary>
        public virtual void RemoveJobListEntry(int nIndex)
		{
			try
			{
                System.Threading.Monitor.Enter(GetSynchronizeLock());
                try
                {
				CheckSessionAvailable();
				CheckForNoWriteLock(false);
				
				int nJobID = GetObjectID();
				if (nJobID <= 99)
				{
					ThrowException("Error: built-in job operation lists cannot be modified.",
									PT_RESULTCODES.PT_E_ACCESSDENIED);
				}

				InternalSession spIS = GetInternalSession();

				// validate index
				if (nIndex < 0)
				{
					ThrowException("Invalid index.",
						PT_RESULTCODES.PT_E_INVALIDARG);
				}

				// Delete the row from the JobList table + decrement other indexes
                IOKDBTransaction spTrans = null;

				try
				{
                    spTrans = spIS.BeginTrans();

					String sQuery = JobsPkgSQL.GetQuery("DELETE_JOB_LIST_ENTRY");
                    IOKDBCommand spCmd = spIS.CreateCommand(sQuery);
					spCmd.SetInt(0, nJobID);
					spCmd.SetInt(1, nIndex);
					int nRowsAffected = spCmd.Execute(spTrans);
					// The delete affects one row when the index exists and none otherwise. Zero
					// rows raises the same "Invalid index." error, and the catch below then rolls
					// back.
					OpenCode.Assert(1 == nRowsAffected || 0 == nRowsAffected);
					if (0 == nRowsAffected)
					{
						ThrowException("Invalid index.",
							PT_RESULTCODES.PT_E_INVALIDARG);
					}

					sQuery = JobsPkgSQL.GetQuery("DECREMENT_JOB_LIST_INDEXES");
					spCmd = spIS.CreateCommand(sQuery);
					spCmd.SetInt(0, nJobID);
					spCmd.SetInt(1, nIndex);
					// This row count is not checked and can be zero. For example, removing index 2
					// of three entries leaves no later entries to renumber.
					nRowsAffected = spCmd.Execute(spTrans);
				}
				catch (Exception ex)
				{
                    spIS.RollbackTrans(spTrans);
					throw XPException.GetInstance(ex);
				}
                spIS.CommitTrans(spTrans);
                }
                finally
                {
                    System.Threading.Monitor.Exit(GetSynchronizeLock());
                }
			}
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.RemoveJobListEntry",
                                                             "nIndex", nIndex);

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
            }
        }

        /// <summary>
        /// Returns the job's own schedule object rather than a copy. Changes made through it are
        /// reported by GetDirty whenever they set the schedule's own dirty flag.
        /// </summary>
        public virtual IPTSchedule GetSchedule()
		{
			try
			{
                System.Threading.Monitor.Enter(GetSynchronizeLock());
                try
                {
				return m_Schedule;
                }
                finally
                {
                    System.Threading.Monitor.Exit(GetSynchronizeLock());
                }                
			}
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex,
                                                             "PTJob.GetSchedule");

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
            }
        }

        public virtual bool GetDeleteWhenDone()
		{
			try
			{
                System.Threading.Monitor.Enter(GetSynchronizeLock());
                try
                {
				    return m_DeleteWhenDone;
                }
                finally
                {
                    System.Threading.Monitor.Exit(GetSynchronizeLock());
                }                
			}
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex,
                                                             "PTJob.GetDeleteWhenDone");

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
            }
        }

        public virtual void SetDeleteWhenDone(bool bDeleteIt)
		{
			try
			{
                System.Threading.Monitor.Enter(GetSynchronizeLock());
				
                try
                {
				// Only true is checked against the job ID; false is accepted for any job. The
				// dirty flag is set either way, even when the value does not change.
				if (bDeleteIt)
				{
					int nJobID = GetObjectID();
					if (nJobID <= 99)
					{
						ThrowException("Error: built-in jobs cannot be set to delete when done.",
										PT_RESULTCODES.PT_E_ACCESSDENIED);
					}
				}

				m_DeleteWhenDone = (bDeleteIt != false);
				SetDirty(true);
            }
                finally
                {
                    System.Threading.Monitor.Exit(GetSynchronizeLock());
                }
            }
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.SetDeleteWhenDone",
                                                             "bDeleteIt", bDeleteIt);

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
            }
        }

        /// <summary>
        /// Takes no lock itself; QueryJobList does. With exactly one list entry it raises
        /// PT_E_NOTIMPL, and with zero entries or more than one it returns false.
        /// </summary>
        public virtual bool GetIsSuspendable()
		{
			try
			{
                bool result = false;

			    IPTQueryResult queryResult = QueryJobList();
			    int    jobListEntryCount = queryResult.RowCount();
			    if (1 == jobListEntryCount)
			    {
                    throw ThrowException("Method obselete. No IPTScheduledOperation with new Automation server.",
                                        PT_RESULTCODES.PT_E_NOTIMPL);
			    }
            return result;
            }
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.GetIsSuspendable");

				logger.Warn(ex, sGenMsg);
				throw  XPException.GetInstance(sGenMsg, ex);
			}
        }

        /// <summary>
        /// Always ends in an exception carrying PT_E_NOTIMPL. The throw statement raises it even if
        /// ThrowException returns instead of throwing, and the catch logs and wraps it, so callers
        /// never receive a return value.
        /// </summary>
        public virtual bool SuspendJob()
		{
			try
			{
                throw ThrowException("Method obselete. No IPTScheduledOperation with new Automation server.",
                                    PT_RESULTCODES.PT_E_NOTIMPL);
            }
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex,
                                                             "PTJob.SuspendJob");

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
			}
        }

        /// <summary>
        /// Same pattern as SuspendJob: it always raises PT_E_NOTIMPL wrapped in an XPException.
        /// </summary>
        public virtual bool ResumeJob()
		{
			try
			{
                throw ThrowException("Method obselete. No IPTScheduledOperation with new Automation server.",
                                    PT_RESULTCODES.PT_E_NOTIMPL);
            }
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex,
                                                             "PTJob.ResumeJob");

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
			}
        }

        /// <summary>
        /// Same pattern as SuspendJob: no checkpoint is written, and the call always ends in a
        /// wrapped PT_E_NOTIMPL.
        /// </summary>
        public virtual bool SaveCheckpoint()
		{
			try
			{
                throw ThrowException("Method obselete. No IPTScheduledOperation with new Automation server.",
                                    PT_RESULTCODES.PT_E_NOTIMPL);
            }
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.SaveCheckpoint");

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
			}
        }

        /// <summary>
        /// Always fails with a wrapped PT_E_NOTIMPL, so no status value is ever returned.
        /// </summary>
        public virtual int GetStatus()
		{
			try
			{
                throw ThrowException("Method obselete. No IPTScheduledOperation with new Automation server.",
                                    PT_RESULTCODES.PT_E_NOTIMPL);
            }
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.GetStatus");

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
			}
        }

        /// <summary>
        /// arg0 is used only in the logged error message; the call always fails with a wrapped
        /// PT_E_NOTIMPL.
        /// </summary>
        public virtual void SetStatus(int arg0)
		{
			try
			{
                throw ThrowException("Method obselete. No IPTScheduledOperation with new Automation server.",
                                    PT_RESULTCODES.PT_E_NOTIMPL);
            }
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.SetStatus",
                                                             "arg0", arg0);

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
			}
        }
        
        // IPTStorable objects and dirty flags
        //
        public override bool GetDirty()
        {
            // A dirty schedule makes the whole job report dirty even when the base flag is clear,
            // so schedule edits alone are enough to make the job count as changed.
            if (m_Schedule.GetDirty() == true)
            {
                return true;
            }
            return base.GetDirty();
        }

        public override void SetDirty(bool bDirty)
        {
            base.SetDirty(bDirty);
            // Clearing also clears the schedule's flag, so a reset leaves both clean. Setting true
            // leaves the schedule alone, because GetDirty already reports true through the base
            // flag.
            if (bDirty == false)
            {
                m_Schedule.SetDirty(false);
            }
        }
        
        /// <summary>
        /// Access to the job's settings. 
        /// </summary>
        /// <param name="Setting">Property on this job whose value is needed.  Must be LOGLEVEL, CONTINUEONERRORS, TIMEOUT, or TIMEOUTUNITS</param>
        /// <returns>Value of the setting</returns>
        public virtual int GetSettingsAsInt(int Setting)
		{
			try
			{
                System.Threading.Monitor.Enter(GetSynchronizeLock());
                try
                {
				// Only these four settings are served. Any other value, including the two run-time
				// settings handled by GetSettingsAsXPDateTime, raises PT_E_NOTIMPL.
				switch (Setting)
				{
				case PT_JOB_SETTINGS.PT_JOB_LOGLEVEL :
				{
					return m_LogLevel;
				}
				case PT_JOB_SETTINGS.PT_JOB_CONTINUEONERRORS :
				{
					return m_ContinueOnErrors;
				}
				case PT_JOB_SETTINGS.PT_JOB_TIMEOUT :
				{
					return m_Timeout;
				}
				case PT_JOB_SETTINGS.PT_JOB_TIMEOUT_UNITS :
				{
					return m_TimeoutUnits;
				}
				default :
				{
					throw ThrowException("Unsupported job setting.", PT_RESULTCODES.PT_E_NOTIMPL);
				}
                }
				}
                    finally
                {
                    System.Threading.Monitor.Exit(GetSynchronizeLock());
                }                
			}
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.GetSettingsAsInt", "Setting", Setting);

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
			}
        }

        /// <summary>
        /// Access to the job's settings. The job's settings are basically internal properties
        /// that you only see when examining the job's RRS.
        /// </summary>
        /// <param name="Setting">Property on this job whose value is needed.  Must be NEXTRUNTIME or LASTRUNTIME</param>
        /// <returns>Value of the setting</returns>
        public virtual XPDateTime GetSettingsAsXPDateTime(int Setting)
		{
			try
			{
                System.Threading.Monitor.Enter(GetSynchronizeLock());
                try
				{
				// Returns Global.INVALID_DATE for a run time that was never set or was cleared.
				switch (Setting)
				{
				case PT_JOB_SETTINGS.PT_JOB_LASTRUNTIME :
				{
					return m_LastRuntime;
				}
				case PT_JOB_SETTINGS.PT_JOB_NEXTRUNTIME :
				{
					return m_NextRuntime;
				}
				default :
				{
					throw ThrowException("Unsupported job setting.", PT_RESULTCODES.PT_E_NOTIMPL);
				}
				}
            }
            finally
                {
                    System.Threading.Monitor.Exit(GetSynchronizeLock());
                }
			}

			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.GetSettingsAsXPDateTime", "Setting", Setting);

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
			}
        }

        public override void Serialize(IXPPropertyBag bag, bool storing)
		{
			try
			{
                // The base class data is handled first in both directions, and store and load use
                // the same keys, so the two branches must stay in step.
                base.Serialize(bag, storing);

                if (storing == true)
                {    
                    // save out the schedule object's RRS
                    PTBasePersist.PXOBJECT_SAVE(bag, "SCHEDULE", m_Schedule);

                    // deal with PROG_DATA
                    PTBasePersist.PXINT_SAVE(bag, "LOGLEVEL", m_LogLevel);
                    // The flag is stored as 1 or 0 and read back as true for any nonzero value.
                    PTBasePersist.PXINT_SAVE(bag, "DELETEWHENDONE", m_DeleteWhenDone ? 1 : 0);
                    PTBasePersist.PXINT_SAVE(bag, "TIMEOUT", m_Timeout);
                    PTBasePersist.PXINT_SAVE(bag, "TIMEOUTUNITS", m_TimeoutUnits);
                    PTBasePersist.PXINT_SAVE(bag, "CONTINUEONERRORS", m_ContinueOnErrors);

					// Unset run times are not written at all, so the loading branch finds no key
					// for them.
					if (m_NextRuntime != Global.INVALID_DATE)
					{
						PTBasePersist.PXDATE_SAVE(bag, "NEXTRUNTIME", m_NextRuntime);
					}

					if (m_LastRuntime != Global.INVALID_DATE)
					{
						PTBasePersist.PXDATE_SAVE(bag, "LASTRUNTIME", m_LastRuntime);
					}

                    // PTJob doesn't need any STORE_DATA
                }
                else // loading only
				{
                    // load the schedule's RRS
                    PTBasePersist.PXOBJECT_LOAD(bag, "SCHEDULE", m_Schedule);

                    // deal with PROG_DATA
                    m_LogLevel = PTBasePersist.PXINT_LOAD(bag, "LOGLEVEL", m_LogLevel);
                    // Each load call passes the field's current value as its last argument; on a
                    // new object these are the constructor's defaults, including INVALID_DATE for
                    // both run times.
                    m_DeleteWhenDone = (PTBasePersist.PXINT_LOAD(bag, "DELETEWHENDONE", m_DeleteWhenDone ? 1 : 0) != 0);
                    m_Timeout = PTBasePersist.PXINT_LOAD(bag, "TIMEOUT", m_Timeout);
                    m_TimeoutUnits = PTBasePersist.PXINT_LOAD(bag, "TIMEOUTUNITS", m_TimeoutUnits);
                    m_ContinueOnErrors = PTBasePersist.PXINT_LOAD(bag, "CONTINUEONERRORS", m_ContinueOnErrors);
                    m_NextRuntime = PTBasePersist.PXDATE_LOAD(bag, "NEXTRUNTIME", m_NextRuntime );
					m_LastRuntime = PTBasePersist.PXDATE_LOAD(bag, "LASTRUNTIME", m_LastRuntime );
                }
            }
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.Serialize", "bag", bag, "storing", storing);

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
			}
        }

        /// <summary>
        /// Sets one of the job's integer settings.
        /// </summary>
        public override void SetSettings(int setting, int value)
		{
			try
			{
                System.Threading.Monitor.Enter(GetSynchronizeLock());
                try
                {
				switch (setting)
				{
				// Whatever value is passed, this case clears the next run time.
				case PT_JOB_SETTINGS.PT_JOB_NEXTRUNTIME :
				{
					// this can accept an invalid XPDateTime value
					m_NextRuntime = Global.INVALID_DATE;
					break;
				}
				case PT_JOB_SETTINGS.PT_JOB_LOGLEVEL :
				{
					switch (value)
					{
					// The four PT_LOGLEVELS constants listed here are the accepted values;
					// anything else is reported as PT_E_INVALIDARG.
					case PT_LOGLEVELS.PT_LOG_SILENT :
					case PT_LOGLEVELS.PT_LOG_LOW :
					case PT_LOGLEVELS.PT_LOG_NORMAL :
					case PT_LOGLEVELS.PT_LOG_VERBOSE :
						// OK
						break;
					default :
						ThrowException("Invalid log level setting.", PT_RESULTCODES.PT_E_INVALIDARG);
						break;
					}
					m_LogLevel = value;
					break;
				}
				case PT_JOB_SETTINGS.PT_JOB_CONTINUEONERRORS :
				{
					switch (value)
					{
					case 0 :
					case 1 :
						// OK
						break;
					default :
						ThrowException("Invalid value. 0/1 only.", PT_RESULTCODES.PT_E_INVALIDARG);
						break;
					}
					m_ContinueOnErrors = value;
					break;
				}
				case PT_JOB_SETTINGS.PT_JOB_TIMEOUT :
				{
					// Zero is accepted and matches the constructor's default; only negative values
					// are reported as invalid.
					if (value < 0)
					{
						ThrowException("Invalid timeout. Must be >= 0.", PT_RESULTCODES.PT_E_INVALIDARG);
					}
					m_Timeout = value;
					break;
				}
				case PT_JOB_SETTINGS.PT_JOB_TIMEOUT_UNITS :
				{
					switch (value)
					{
					// Only minute and hour units are accepted. PT_JOB_LASTRUNTIME has no case in
					// this switch, so it falls to the default branch and is reported as
					// unsupported here.
					case PT_SCHEDULETYPES.PT_SCHEDULETYPE_MINUTELY :
					case PT_SCHEDULETYPES.PT_SCHEDULETYPE_HOURLY :
						// OK
						break;
					default :
						ThrowException("Invalid timeout unit type. Only minutes and hours are supported.", PT_RESULTCODES.PT_E_INVALIDARG);
						break;
					}
					m_TimeoutUnits = value;
					break;
				}
				default :
					ThrowException("Unsupported job setting.", PT_RESULTCODES.PT_E_INVALIDARG);
					break;
				}
				// Reached after every accepted setting, so assigning a value equal to the current
				// one still marks the job dirty.
				SetDirty(true);
            }
                finally
                {
                    System.Threading.Monitor.Exit(GetSynchronizeLock());
                }
			}
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.SetSettings",
                                                             "setting", setting, "value", value);

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
			}
        }

        /// <summary>
        /// Access to IPTJob's settings. 
        /// </summary>
        public virtual void SetSettings(int setting, XPDateTime value)
		{
			try
			{
				XPDateTime dateValue;
                System.Threading.Monitor.Enter(GetSynchronizeLock());
                try
                {
				dateValue = value;
				switch (setting)
				{
				case PT_JOB_SETTINGS.PT_JOB_LASTRUNTIME :
				{
					// Rejects only times earlier than Global.INVALID_DATE. An equal time passes,
					// so passing INVALID_DATE itself clears the field, while a time one
					// millisecond earlier is rejected.
					if (dateValue.GetTimeInMilliSeconds() < Global.INVALID_DATE.GetTimeInMilliSeconds())
					{
						ThrowException("LASTRUNTIME is invalid.", PT_RESULTCODES.PT_E_INVALIDARG);
					}
					m_LastRuntime = dateValue;
					break;
				}
				case PT_JOB_SETTINGS.PT_JOB_NEXTRUNTIME :
				{
					if (dateValue.GetTimeInMilliSeconds() < Global.INVALID_DATE.GetTimeInMilliSeconds())
					{
						ThrowException("NEXTRUNTIME is invalid.", PT_RESULTCODES.PT_E_INVALIDARG);
					}
					m_NextRuntime = dateValue;
					break;
				}
				default:
				{
					ThrowException("Unsupported job setting.", PT_RESULTCODES.PT_E_INVALIDARG);
					break;
				}
				}
				// Marks the job dirty for either run time.
				SetDirty(true);
				}
                finally
                {
                    System.Threading.Monitor.Exit(GetSynchronizeLock());
                }
            }
			catch (Exception ex)
			{
				String sGenMsg = Global.DescribeFuncForError(ex, "PTJob.SetSettings", "setting", setting,
                                                             "value", value);

				logger.Warn(ex, sGenMsg);
				throw XPException.GetInstance(sGenMsg, ex);
			}
        }

        /// <summary>
        /// Export the state of this job to a PTMigrationElement.
        /// </summary>
        /// <param name="pMigrationConfigBag">migration configuration parameters.</param>
        /// <returns>a PTMigrationElement containing the exported state of the Job. </returns>
        public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			// Create an empty output element
			//
			IPTMigrationElement spME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());

			// Export basic stuff (ID, type, name, etc.)
			//
			Boolean IsComplex = true;
			// Writes the basic data before opening the PTJOB element; Import reads in the same
			// order: basic data, the PTJOB element, the schedule, then the settings.
			ExportBasic(spME, pMigrationConfigBag);

			// Begin my element
			//
			spME.BeginComplexElement("PTJOB", IsComplex);

			///////////////////////////////
			// Here's where we do the actual export
			///////////////////////////////
			m_Schedule.Export(spME);
		
			// Program-specific data
			MigrationHelpers.PXINT_SAVE( spME, "LOGLEVEL",				m_LogLevel );
			// The flag is converted with XPConvert.ToInteger and read back by Import with
			// XPConvert.ToBoolean.
			MigrationHelpers.PXINT_SAVE( spME, "DELETEWHENDONE",		XPConvert.ToInteger(m_DeleteWhenDone) );
			MigrationHelpers.PXINT_SAVE( spME, "TIMEOUT",				m_Timeout );
			MigrationHelpers.PXINT_SAVE( spME, "TIMEOUTUNITS",			m_TimeoutUnits );
			MigrationHelpers.PXINT_SAVE( spME, "CONTINUEONERRORS",		m_ContinueOnErrors );
			// As in Serialize, unset run times are left out; Import reads a missing run time as
			// Global.INVALID_DATE.
			if (m_NextRuntime != Global.INVALID_DATE)
			{
				MigrationHelpers.PXDATE_SAVE( spME, "NEXTRUNTIME",		m_NextRuntime );
			}
			if (m_LastRuntime != Global.INVALID_DATE)
			{
				MigrationHelpers.PXDATE_SAVE( spME, "LASTRUNTIME",		m_LastRuntime );
			}

			// Store job ops
			//
            IPTQueryResult spQR = QueryJobList();
			Int32 nRows = spQR.RowCount();
			// JOBOPERATIONS is written only when the list has rows. When it is absent, Import
			// leaves the target job's existing list unchanged.
			if (nRows > 0)
			{
				MigrationReference[] arrRefs = new MigrationReference[nRows];
				Int32 nOpType = 5;
				for (Int32 iRow = 0; iRow < nRows; iRow++)
				{
					Int32 nObjectId = spQR.ItemAsInt(iRow, PT_PROPIDS.PT_PROPID_JOB_OPERATIONOBJECTID);
					Int32 nClassId = spQR.ItemAsInt(iRow, PT_PROPIDS.PT_PROPID_JOB_OPERATIONCLASSID);
					// Array order follows the row order of the query result, and Import reinserts
					// entries in this order at consecutive indexes.
					arrRefs[iRow] = new MigrationReference(nOpType, nClassId, nObjectId);
				}
				MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE( spME, "JOBOPERATIONS", arrRefs );
			}

			// Done with my element
			//
			spME.EndComplexElement("PTJOB");

			return spME;
		}

        /// <summary>
        /// Import the state of this Job from a PTMigrationElement.
        /// </summary>
        /// <param name="spME">the <see cref="IPTMigrationElement">migration element</see> to import.</param>
        /// <param name="spMigrationConfigBag">migration configuration parameters.</param>
        public override void Import(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			// The lock statement uses the same lock object as the Monitor calls elsewhere, and
			// because it is reentrant, the nested QueryJobList, RemoveJobListEntry and
			// AddJobListEntry calls can acquire it again.
			lock (GetSynchronizeLock())
			{
				// Import basic stuff
				//
				Boolean IsBasic = false;
				ImportBasic(spME, spMigrationConfigBag);
    
				// Find my element
				//
				spME.BeginComplexElement("PTJOB", IsBasic);
    
				///////////////////////////////
				// Here's where we do the actual import
				///////////////////////////////
				m_Schedule.Import(spME);

				// Program-specific data
				m_LogLevel = MigrationHelpers.PXINT_LOAD( spME, "LOGLEVEL", 0 );
				// Missing integers load as 0, not as the constructor's defaults. For example, an
				// element without LOGLEVEL gives 0 rather than 2, and none of the values pass
				// through the checks in SetSettings.
				m_DeleteWhenDone = XPConvert.ToBoolean(MigrationHelpers.PXINT_LOAD( spME, "DELETEWHENDONE", 0 ));
				m_Timeout = MigrationHelpers.PXINT_LOAD( spME, "TIMEOUT", 0 );
				m_TimeoutUnits = MigrationHelpers.PXINT_LOAD( spME, "TIMEOUTUNITS", 0 );
				m_ContinueOnErrors = MigrationHelpers.PXINT_LOAD( spME, "CONTINUEONERRORS", 0 );
				m_NextRuntime = MigrationHelpers.PXDATE_LOAD( spME, "NEXTRUNTIME", Global.INVALID_DATE );
				m_LastRuntime = MigrationHelpers.PXDATE_LOAD( spME, "LASTRUNTIME", Global.INVALID_DATE );

                MigrationReference[] pReferences = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "JOBOPERATIONS");
                // Load and resolve the objects referenced by this job
                if (pReferences != null && pReferences.Length > 0)
                {
                    int nNumRefs = pReferences.Length;

                    // Remove all operations from the job
                    if (((IPTServerContext)(GetServerContext())).GetLockState() != 2)
                    {
                        // Counts the rows once and then removes index 0 that many times. Each
                        // failed removal is swallowed and the loop continues.
                        IPTQueryResult spQR = QueryJobList();
                        int nRows = spQR.RowCount();
                        for (int i = 0; i < nRows; i++)
                        {
                            int nIndex = spQR.ItemAsInt(i, PT_PROPIDS.PT_PROPID_JOB_LISTINDEX);
                            try
                            {
                                //ignore status.
                                RemoveJobListEntry(0);
                            }

                            catch (Exception)
                            {
                            }
                        }
                    }

                    // Entries are inserted at the next free position. A reference whose object ID
                    // is 0 is skipped and does not take up an index. For example, with references
                    // A, 0, C, A goes to index 0 and C to index 1.
                    int nNextIndex = 0;
                    for (int i = 0; i < nNumRefs; i++)
					{                        					
						int nFinalObjectID = pReferences[i].GetObjectID();
						if (nFinalObjectID != 0) // Resolved object
						{		
							// A failed insert, including the refusal for job IDs of 99 or lower,
							// is swallowed and does not advance nNextIndex, so the next resolved
							// reference takes that slot.
							try
							{
								AddJobListEntry(nNextIndex, pReferences[i].GetClassID(), nFinalObjectID);
								nNextIndex++;
							}
							catch (Exception)
							{
							}
						}
 					}
				}
    
				// Finish with my element
				//
				spME.EndComplexElement("PTJOB");
			}
		}

        /// <summary>
        /// Delete job info from DB
        /// </summary>
        /// <param>IS, JobID</param>
        /// <returns>Void</returns>
        public static void DeleteJobInfo(InternalSession spIS, int nJobID)
		{
			String  sQuery = JobsPkgSQL.GetQuery("DELETE_JOB_LIST");
			IOKDBCommand spStmt = spIS.CreateCommand(sQuery);
			spStmt.SetInt(0, nJobID);
			spStmt.Execute();
        }
    }
}
