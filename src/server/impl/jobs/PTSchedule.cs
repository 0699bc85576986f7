using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.log;
using com.dalrilia.server.impl.migration;

#pragma warning disable 108


namespace com.dalrilia.server.impl.jobs
{
	/// <summary>
	/// Implements the IPTSchedule interface which encapsulates
	/// scheduling logic (when to run a job, when not to run).
	/// </summary>
	/// <remarks>
	/// <para>Typically, a job owns exactly one schedule. However, a schedule may be
	/// shared by multiple jobs as well; in that case the schedule
	/// <tt>en0=j1,j2;en1=j1,j3,j4;en2=j2,j3;</tt>.
	/// Only the authoritative Job Server needs an IPTSchedule object for each job that
	/// is scheduled on it. However, a schedule could also be loaded locally
	/// (GetPersist on a schedule id does not require a running Job Server).
	/// It could be used to find out when a job would normally run according to the
	/// settings in the schedule (CalculateNextRuntime), without taking Job Server
	/// specifics (priority, queue behavior) into account.</para>
	/// </remarks>
	public class PTSchedule : PTBasePersist, IPTSchedule
	{
		#region Declaration


		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Job, typeof(PTSchedule));
		
		internal int m_nBlockedTimes = blockNone;
		internal int m_nScheduleType = PT_SCHEDULETYPES.PT_SCHEDULETYPE_ONCE;
		internal int m_nRecurrenceInterval = 1;
		internal XPDateTime m_dtStartTimeStamp = null;
		internal XPDateTime m_dtStopTimeStamp = null;
		internal int m_nSuspendMode = PT_SCHEDULE_SUSPEND_MODES.PT_SCHEDULE_WORK_CONTINUOUSLY;
		internal int m_nSuspendWeekdayBeginTime = 0;
		internal int m_nSuspendWeekdayEndTime = 0;
		internal int m_nSuspendWeekendBeginTime = 0;
		internal int m_nSuspendWeekendEndTime = 0;
		internal int m_nSuspendCheckpointInterval = 0;

		// blockedTimes value: no blocked-out times
		private const int blockNone = 0;
		// blockedTimes value: no blocked-out times on weekdays
		private const int blockNoWeekdays = 1;
		// blockedTimes value: no blocked-out times on weekends
		private const int blockNoWeekends = 2;

		// error code: general failure
		private const int E_FAIL = -2147467259;
		// error code: request not implemented
		private const int E_NOTIMPL = -2147467263;
		// format style used for suspend times
		private const int timeFormatStyle = 2;
		
		#endregion

		#region Methods

		/// <summary>
		/// Creates a new schedule object.
		/// </summary>
		/// <remarks>
		/// <para>This constructor does not make the object persistent,
		/// and it is not added to the Job Server.</para>
		/// </remarks>
		public PTSchedule()
		{
			// This is used to serialize dtStartTimeStamp and dtStopTimeStamp. We store
			// values in seconds, and we assume that schedule changes typically don't happen
			// right in the middle of the night - so we always round up to the nearest
			// minute and thus avoid problems with storing and retrieving dates using the
			// underlying string properties. It is possible to lose 59 seconds worth of time
			// in the calculation of the first run time, but we don't care about it.
			XPDateTime dtNow = new XPDateTime();
			// Truncating to whole minutes means 12:34:56.789 becomes 12:34:00.000. Start and stop
			// therefore survive a round trip through the minute-precision properties unchanged.
			long lNow = dtNow.GetTimeInMilliSeconds();
			lNow /= 60000;
			lNow *= 60000;
			m_dtStartTimeStamp = new XPDateTime(lNow);
			m_dtStopTimeStamp = new XPDateTime(lNow);
		}

		// IPTSchedule

		/// <summary>
		/// Returns schedule type
		/// </summary>
		/// <returns>An integer specifying the type (one, min, hour, day, or week).</returns>
		public virtual int GetScheduleType()
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_nScheduleType;
				}
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.GetScheduleType");
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Sets schedule type
		/// </summary>
		/// <param name="nScheduleType">An integer specifying the type (one, min, hour, day, or week).</param>
		public virtual void SetScheduleType(int nScheduleType)
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					// Only the six known types are accepted. CalculateNextRuntime relies on this
					// to pick a step length.
					if (nScheduleType != PT_SCHEDULETYPES.PT_SCHEDULETYPE_ONCE
						&& nScheduleType != PT_SCHEDULETYPES.PT_SCHEDULETYPE_NEVER
						&& nScheduleType != PT_SCHEDULETYPES.PT_SCHEDULETYPE_MINUTELY
						&& nScheduleType != PT_SCHEDULETYPES.PT_SCHEDULETYPE_HOURLY
						&& nScheduleType != PT_SCHEDULETYPES.PT_SCHEDULETYPE_DAILY
						&& nScheduleType != PT_SCHEDULETYPES.PT_SCHEDULETYPE_WEEKLY)
					{
						ThrowException("Invalid schedule type.",
							E_FAIL);
					}
					m_nScheduleType = nScheduleType;
					SetDirty(true);
				}
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.SetScheduleType", "nScheduleType", nScheduleType);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Returns recurrence interval. The value is interpreted relative to
		/// the schedule type, for example 4 for an interval, weekly schedule
		/// means to run the job every 4 weeks.
		/// </summary>
		/// <returns>An integer specifying the recurrence interval.</returns>
		public virtual int GetRecurrenceInterval()
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_nRecurrenceInterval;
				}
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.GetRecurrenceInterval");
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Changes recurrence interval. The value is interpreted relative to
		/// the schedule type, for example 4 for an interval, weekly schedule
		/// means to run the job *every 4 weeks*.
		/// </summary>
		/// <param name="nInterval">The new recurrence interval (> 0).</param>
		public virtual void SetRecurrenceInterval(int nInterval)
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					// Zero or negative would never advance the run loop in CalculateNextRuntime.
					if (nInterval <= 0)
					{
						ThrowException("Invalid recurrence interval. Must be greater than 0.",
							PT_RESULTCODES.PT_E_INVALIDARG);
					}
					m_nRecurrenceInterval = nInterval;
					SetDirty(true);
				}
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.SetRecurrenceInterval", "nInterval", nInterval);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Returns the start time for running the job according to this schedule.
		/// </summary>
		/// <returns>An XPDateTime.</returns>
		public virtual XPDateTime GetStartTimestamp()
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_dtStartTimeStamp;
				}
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.GetStartTimestamp");
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Changes the start time for running the job according to this schedule.
		/// </summary>
		/// <param name="dtStart">The new start time.</param>
		public virtual void SetStartTimestamp(XPDateTime dtStart)
		{
			long lNow;
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					// Epoch or earlier counts as no date. A null dtStart throws before this check
					// and surfaces as an XPException from the catch below.
					if (dtStart.GetTimeInMilliSeconds() <= 0)
					{
						ThrowException("Invalid start date.",
							PT_RESULTCODES.PT_E_INVALIDARG);
					}
					// See comment in constructor about precision hack.
					lNow = dtStart.GetTimeInMilliSeconds();
					// Same minute truncation as in the constructor, so 09:15:42 is stored as
					// 09:15:00.
					lNow /= 60000;
					lNow *= 60000;
					m_dtStartTimeStamp = new XPDateTime(lNow);
					// Keep the invariant stop >= start. A missing or earlier stop is pulled up to
					// the new start, rather than rejected.
					if (null == m_dtStopTimeStamp)
					{
						m_dtStopTimeStamp = new XPDateTime(m_dtStartTimeStamp.GetTimeInMilliSeconds());
					}
					else if (m_dtStopTimeStamp.GetTimeInMilliSeconds() < m_dtStartTimeStamp.GetTimeInMilliSeconds())
					{
						m_dtStopTimeStamp = new XPDateTime(m_dtStartTimeStamp.GetTimeInMilliSeconds());
					}
					SetDirty(true);
				}
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.SetStartTimestamp", "dtStart", dtStart);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Returns the time after which the job will not be scheduled anymore.
		/// </summary>
		/// <returns>An XPDateTime.</returns>
		public virtual XPDateTime GetUntilTimestamp()
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_dtStopTimeStamp;
				}
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.GetUntilTimestamp");
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Changes the time after which the job will not be scheduled anymore.
		/// </summary>
		/// <param name="dtUntil">The new "stop" time.</param>
		public virtual void SetUntilTimestamp(XPDateTime dtUntil)
		{
			long lUntil;
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					// See comment in constructor about precision hack.
					lUntil = dtUntil.GetTimeInMilliSeconds();
					// The stop time is truncated before it is compared, so a stop in the same
					// minute as the start is accepted.
					lUntil /= 60000;
					lUntil *= 60000;
					// Unlike SetStartTimestamp, this setter rejects an order violation instead of
					// adjusting the other bound.
					if (lUntil < m_dtStartTimeStamp.GetTimeInMilliSeconds())
					{
						ThrowException("Stop date must be equal to or later than the start date.",
							PT_RESULTCODES.PT_E_INVALIDARG);
					}
					m_dtStopTimeStamp = new XPDateTime(lUntil);
					SetDirty(true);
				}
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.SetUntilTimestamp", "dtUntil", dtUntil);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Returns the next (absolute) time to run a job that uses this schedule. If
		/// no such time can be calculated, the method returns
		/// Global.INVALID_DATE. Intended for internal use only.
		/// </summary>
		/// <param name="dtNextRuntimeAfter">The last known runtime for the job.</param>
		/// <returns>The next time the job should be run after "dtNextRuntimeAfter", or
		/// Global.INVALID_DATE if no such time exists.</returns>
		/// <remarks>
		/// <para>We don't want to generate a next runtime for a job that is supposed to
		/// run "until" the specified "stop" time of the schedule, unless the last run
		/// happened before the schedule stop time. Thus, we add 65 seconds to the stop
		/// time of the schedule - we assume that the job had a 65 seconds or more
		/// earlier last run time (which must be the case since the job is scheduled to
		/// run before the early stop time) in which case the schedule "interval jump" would
		/// have already taken place @ lastRun + interval. Further, if the blockedTimes
		/// property is set, advance the time in interval steps until we reach a non-blocked
		/// time (this could catch cases that just sit on a boundary).</para>
		/// <para>Note that some code sends in what is thought to be the last run time (and not really
		/// the last known runtime)for the "after" parameter to CalculateNextRuntime(). Because
		/// internally schedule does not keep track of the last run time, this parameter is to
		/// internally calculate nextRuntime. Unfortunately the behavior is never correct if you send
		/// in the last runtime. Changing the logic now is too dangerous so just leave it.</para>
		/// </remarks>
		public virtual XPDateTime CalculateNextRuntime(
			XPDateTime dtNextRuntimeAfter)
		{
			long   lUntil;      // same as stopTimeStamp, but adjusted a bit (in msec)
			XPDateTime dtRuntime; // calculated time of next run (in msec).
			long   lInterval;   // multiplier for the schedule type (in msec).
			long   lDelta;      // recurrence * interval (in msec).
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					// The 65 seconds of slack lets a run that sits exactly on the stop time still
					// produce the next step, as the remarks above explain. Stop 10:00 gives lUntil
					// 10:01:05.
					lUntil = m_dtStopTimeStamp.GetTimeInMilliSeconds() + 65000;
					// The order of these checks matters. NEVER has no runtime, even when "after"
					// lies before the start. ONCE still returns the start time once, because
					// its check comes after the start-time check.
					if (PT_SCHEDULETYPES.PT_SCHEDULETYPE_NEVER == m_nScheduleType)
					{
						return Global.INVALID_DATE;
					}
					if (dtNextRuntimeAfter.GetTimeInMilliSeconds() >= lUntil)
					{
						return Global.INVALID_DATE;
					}
					// Before the schedule starts, the first run is the start time itself. The
					// stored instance is returned, not a copy.
					if (dtNextRuntimeAfter.GetTimeInMilliSeconds() < m_dtStartTimeStamp.GetTimeInMilliSeconds())
					{
						return m_dtStartTimeStamp;
					}
					if (PT_SCHEDULETYPES.PT_SCHEDULETYPE_ONCE == m_nScheduleType)
					{
						return Global.INVALID_DATE;
					}
					// Persisted or imported data can hold 0. SetRecurrenceInterval rejects that,
					// but Serialize and Import do not, and a 0 step would make the loop below spin
					// forever.
					if (m_nRecurrenceInterval <= 0)
					{
						ThrowException("Internal error: invalid recurrence interval.",
							E_FAIL);
					}
					// All of these are milliseconds: 1 minute, 1 hour, 24 hours and 7 days.
					// lInterval times the recurrence is computed as a long, so large intervals do
					// not overflow int.
					lInterval = 0;
					switch (m_nScheduleType)
					{
						case PT_SCHEDULETYPES.PT_SCHEDULETYPE_MINUTELY:
							lInterval = 60000;
							break;
						case PT_SCHEDULETYPES.PT_SCHEDULETYPE_HOURLY:
							lInterval = 3600000;
							break;
						case PT_SCHEDULETYPES.PT_SCHEDULETYPE_DAILY:
							lInterval = 86400000;
							break;
						case PT_SCHEDULETYPES.PT_SCHEDULETYPE_WEEKLY:
							lInterval = 604800000;
							break;
						default:
							ThrowException("Internal error: invalid schedule type.",
								E_FAIL);
							break;
					}
					dtRuntime = m_dtStartTimeStamp;
					// Step from the start time in whole recurrence steps until the first time
					// strictly after dtNextRuntimeAfter. With an hourly schedule, interval 2,
					// start 08:00 and after 11:30, the candidates are 10:00 and then 12:00, so
					// 12:00 is the result. A step past lUntil ends the schedule.
					while (dtRuntime.GetTimeInMilliSeconds() <= dtNextRuntimeAfter.GetTimeInMilliSeconds())
					{
						lDelta = lInterval * m_nRecurrenceInterval;
						dtRuntime = new XPDateTime(dtRuntime.GetTimeInMilliSeconds() + lDelta);
						if (dtRuntime.GetTimeInMilliSeconds() > lUntil)
						{
							return Global.INVALID_DATE;
						}
					}
					// A blocked candidate moves forward by one base unit (lInterval), not by the
					// full recurrence step. This lets a weekly or multi-day schedule land on the
					// next allowed day. Here lUntil is checked with >=, whereas the loop above
					// uses >.
					while (IsBlockedDateTime(dtRuntime))
					{
						dtRuntime = new XPDateTime(dtRuntime.GetTimeInMilliSeconds() + lInterval);
						if (dtRuntime.GetTimeInMilliSeconds() >= lUntil)
						{
							return Global.INVALID_DATE;
						}
					}
					return dtRuntime;
				}
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.CalculateNextRuntime", "dtNextRuntimeAfter", dtNextRuntimeAfter);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Checks for a given XPDateTime whether or not it is "blocked" according
		/// to the setting on this schedule (_blockedTimes property).
		/// </summary>
		/// <param name="dt">The XPDateTime  which  is checked for falling within a
		/// blocked-out time.</param>
		/// <returns>True if the date is blocked.</returns>
		internal virtual bool IsBlockedDateTime(
			XPDateTime dt)
		{
			// Weekends are Saturday and Sunday, taken in the calendar's default time zone.
			XPCalendar cal = XPCalendar.GetInstance();
			cal.SetTime(dt);
			int day = cal.Get(XPCalendar.DAY_OF_WEEK);

			switch (m_nBlockedTimes)
			{
				case blockNone:
					return false; /* no blockedTimes */
				// blockNoWeekdays means the weekdays are blocked, so only Saturday and Sunday are
				// allowed.
				case blockNoWeekdays:
					if ((day == XPCalendar.SATURDAY) || (day == XPCalendar.SUNDAY))
						return false; /* skip on weekends */
					else
						return true;
				// blockNoWeekends blocks Saturday and Sunday and allows Monday through Friday.
				case blockNoWeekends:
					if ((day == XPCalendar.SATURDAY) || (day == XPCalendar.SUNDAY))
						return true; /* skip on weekends */
					else
						return false;
				// Only 0 to 2 are valid. SetSettings enforces this, but loaded data is not
				// checked.
				default:
					ThrowException("Internal error: invalid blocked times value.",
						E_FAIL);
					return false;
			}
		}

		/// <summary>
		/// Both directions use the same keys, and those must match Export and Import. On load, each
		/// current field value is the default for a key that is absent.
		/// </summary>
		public override void  Serialize(IXPPropertyBag bag, bool storing)
		{
			if (storing)
			{
				PXINT_SAVE(bag, "BLOCKEDTIMES", m_nBlockedTimes);
				PXINT_SAVE(bag, "TYPE", m_nScheduleType);
				PXINT_SAVE(bag, "RECURRENCE", m_nRecurrenceInterval);
				PXDATE_SAVE(bag, "START", m_dtStartTimeStamp);
				PXDATE_SAVE(bag, "STOP", m_dtStopTimeStamp);
				PXINT_SAVE(bag, "SUSPEND_MODE", m_nSuspendMode);
				PXINT_SAVE(bag, "SUSPEND_WD_BEGIN", m_nSuspendWeekdayBeginTime);
				PXINT_SAVE(bag, "SUSPEND_WD_END", m_nSuspendWeekdayEndTime);
				PXINT_SAVE(bag, "SUSPEND_WE_BEGIN", m_nSuspendWeekendBeginTime);
				PXINT_SAVE(bag, "SUSPEND_WE_END", m_nSuspendWeekendEndTime);
				PXINT_SAVE(bag, "SUSPEND_CHECKPOINT", m_nSuspendCheckpointInterval);
			}
			else
			{
				// The START and STOP loads are not re-truncated to the minute here.
				m_nBlockedTimes = PXINT_LOAD(bag, "BLOCKEDTIMES", m_nBlockedTimes);
				m_nScheduleType = PXINT_LOAD(bag, "TYPE", m_nScheduleType);
				m_nRecurrenceInterval = PXINT_LOAD(bag, "RECURRENCE", m_nRecurrenceInterval);
				m_dtStartTimeStamp = PXDATE_LOAD(bag, "START", m_dtStartTimeStamp);
				m_dtStopTimeStamp = PXDATE_LOAD(bag, "STOP", m_dtStopTimeStamp);
				m_nSuspendMode = PXINT_LOAD(bag, "SUSPEND_MODE", m_nSuspendMode);
				m_nSuspendWeekdayBeginTime = PXINT_LOAD(bag, "SUSPEND_WD_BEGIN", m_nSuspendWeekdayBeginTime);
				m_nSuspendWeekdayEndTime = PXINT_LOAD(bag, "SUSPEND_WD_END", m_nSuspendWeekdayEndTime);
				m_nSuspendWeekendBeginTime = PXINT_LOAD(bag, "SUSPEND_WE_BEGIN", m_nSuspendWeekendBeginTime);
				m_nSuspendWeekendEndTime = PXINT_LOAD(bag, "SUSPEND_WE_END", m_nSuspendWeekendEndTime);
				m_nSuspendCheckpointInterval = PXINT_LOAD(bag, "SUSPEND_CHECKPOINT", m_nSuspendCheckpointInterval);
			}
		}


		#region Admin API methods

		/// <summary>
		/// Returns the value of the schedule setting as a string (through the Admin API).
		/// </summary>
		/// <param name="setting">One of the setting constants used in the SetSettings call
		/// on this schedule.</param>
		/// <returns>The value of the setting as a string.</returns>
		public virtual string GetSettingsAsString(int setting)
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				object apiValue = GetSettings(setting);
				return Global.GetAPIMethodValueAsString(apiValue);
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.GetSettingsAsString", "setting", setting);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Returns the value of the schedule setting as an integer (through the Admin API).
		/// </summary>
		/// <param name="setting">One of the setting constants used in the SetSettings call
		/// on this schedule.</param>
		/// <returns>The value of the setting as an integer.</returns>
		public virtual int GetSettingsAsInt(int setting)
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				object apiValue = GetSettings(setting);
				return Global.GetAPIMethodValueAsInt(apiValue);
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.GetSettingsAsInt", "setting", setting);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Helper function.  Used by GetSettings
		/// </summary>
		/// <param name="nMilitaryTime"></param>
		/// <returns>time in the form HH:MM:SS AM</returns>
		private string FormatTime(int nMilitaryTime)
		{
			string strTime = "";
			// Times are stored as hour*100+minute, so 1430 means 14:30. The minute part can reach
			// 99, so it is clamped to 59: 1275 shows as 12:59.
			int nHrs = nMilitaryTime / 100; // time never less than 0
			int nMins = nMilitaryTime % 100; // can get up to 99, hence the next statement
			if (nMins > 59)
			{
				nMins = 59;
			}
			// Only the time of day is formatted. The date part comes from whatever day the
			// calendar instance holds.
			XPCalendar calTime = XPCalendar.GetInstance();
			calTime.Set(XPCalendar.HOUR_OF_DAY, nHrs);
			calTime.Set(XPCalendar.MINUTE, nMins);
			calTime.Set(XPCalendar.SECOND, 0);
			// we don't care about the blocked date/time, the dates are always the same
			XPDateTime dt = calTime.GetTime();
			// The same style is used for parsing in SetSettings(int, string), so a formatted value
			// can be read back.
			XPDateFormat df = XPDateFormat.GetTimeInstance(timeFormatStyle);
			strTime = df.Format(dt);
			return strTime;
		}

		/// <summary>
		/// Returns the value of the specified job schedule setting, where the
		/// value is one of the JOB_SCHEDULE_SETTING_* constants. This overload
		/// is intended for Admin API purposes, since it returns an object (as
		/// opposed to a strongly typed value).
		/// </summary>
		/// <param name="setting">One of the setting constants used in the SetSettings call
		/// on this schedule.</param>
		/// <returns>The value of the setting. Will return an error if setting is not valid.</returns>
		public virtual object GetSettings(
			int setting)
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					// Suspend times are returned as formatted strings and all other settings as
					// ints. The Admin string and int wrappers convert from whichever of these it
					// is.
					switch (setting)
					{
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_BLOCKEDTIMES:
							return m_nBlockedTimes;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_MODE:
							return m_nSuspendMode;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKDAY_BEGIN_TIME:
							return FormatTime(m_nSuspendWeekdayBeginTime);
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKDAY_END_TIME:
							return FormatTime(m_nSuspendWeekdayEndTime);
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKEND_BEGIN_TIME:
							return FormatTime(m_nSuspendWeekendBeginTime);
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKEND_END_TIME:
							return FormatTime(m_nSuspendWeekendEndTime);
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_CHECKPOINT_INTERVAL:
							return m_nSuspendCheckpointInterval;
						default:
							ThrowException("Unsupported schedule setting.", E_NOTIMPL);
							break;
					}
				}
				// This is reached only after ThrowException in the default case, so a null return
				// means that call did not throw.
				return null;
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.GetSettings", "setting", setting);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Sets the value of the specified job schedule setting, where the value
		/// is one of the JOB_SCHEDULE_SETTING_* constants. This overload is intended
		/// for Admin API purposes, since it takes an object (as opposed to strongly
		/// typed values). The caller must pass in a value of the correct type.
		/// For example, if called directly in .NET, if the setting is JOB_SCHEDULE_SETTING_BLOCKED,
		/// the caller should pass a value of type "int". If the caller does not pass in
		/// the correct type, this method will return an error.
		/// </summary>
		/// <param name="setting">One of the setting constants used in the SetSettings call
		/// on this schedule (int expected).</param>
		/// <param name="value">Setting value (object expected, may change later).</param>
		public virtual void SetSettings(
			int setting,
			object value)
		{
			int blockedVal; // setting value is validated
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					switch (setting)
					{
						// Unlike the other int settings, blocked times are range-checked against 0
						// to 2.
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_BLOCKEDTIMES:
							// validate value
							blockedVal = XPConvert.ToInteger(value);
							if (blockedVal < blockNone || blockedVal > blockNoWeekends)
							{
								ThrowException("Invalid schedule setting value for blocked-out times.", PT_RESULTCODES.PT_E_INVALIDARG);
							}
							m_nBlockedTimes = blockedVal;
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_MODE:
							m_nSuspendMode = XPConvert.ToInteger(value);
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKDAY_BEGIN_TIME:
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKDAY_END_TIME:
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKEND_BEGIN_TIME:
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKEND_END_TIME:
							// The time settings require a string. Any other type fails the cast
							// and is reported through the catch below.
							SetSettings(setting, (string) value);
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_CHECKPOINT_INTERVAL:
							m_nSuspendCheckpointInterval = XPConvert.ToInteger(value);
							break;
						default:
							ThrowException("Unsupported schedule setting.", E_NOTIMPL);
							break;
					}
				}
				// The object is marked dirty outside the lock, and only when no exception was
				// raised above.
				SetDirty(true);
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.SetSettings", "setting", setting, "value", value);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		// Version of SetSettings for the setting cases that work on ints.
		// Takes an int instead of an object.
		public virtual void SetSettings(
			int setting,
			int value)
		{
			int blockedVal;
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					switch (setting)
					{
						// This overload stores suspend times as raw hour*100+minute ints, with no
						// parsing or range check. For example, 1430 means 14:30.
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_BLOCKEDTIMES:
							// validate value
							blockedVal = value;
							if (blockedVal < blockNone || blockedVal > blockNoWeekends)
							{
								ThrowException("Invalid schedule setting value for blocked-out times.", PT_RESULTCODES.PT_E_INVALIDARG);
							}
							m_nBlockedTimes = blockedVal;
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_MODE:
							m_nSuspendMode = value;
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKDAY_BEGIN_TIME:
							m_nSuspendWeekdayBeginTime = value;
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKDAY_END_TIME:
							m_nSuspendWeekdayEndTime = value;
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKEND_BEGIN_TIME:
							m_nSuspendWeekendBeginTime = value;
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKEND_END_TIME:
							m_nSuspendWeekendEndTime = value;
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_CHECKPOINT_INTERVAL:
							m_nSuspendCheckpointInterval = value;
							break;
						default:
							// This overload reports an unknown setting as E_INVALIDARG, while the
							// object overload uses E_NOTIMPL.
							ThrowException("Unsupported schedule setting.", PT_RESULTCODES.PT_E_INVALIDARG);
							break;
					}
				}
				SetDirty(true);
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.SetSettings", "setting", setting, "value", value);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		// Version of SetSettings for the setting cases that work on strings that represent time.
		// Takes a string instead of an object.
		public virtual void SetSettings(int setting, string value)
		{
			int blockedVal;
			XPCalendar cal;
			XPDateTime dt;
			int nHrs, nMins;
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					// The value stays 0 only if parsing throws, and in that case ThrowException
					// below aborts the call.
					blockedVal = 0;
					try
					{
						cal = XPCalendar.GetInstance();
						// default locale, no timezone - we deal with blocked times only
						dt = XPDateFormat.GetTimeInstance(timeFormatStyle).Parse(value);
						cal.SetTime(dt);
						// calc blocked time from it, to be consistent with others
						nHrs = cal.Get(XPCalendar.HOUR_OF_DAY);
						nMins = cal.Get(XPCalendar.MINUTE);
						// Encode as hour*100+minute, so "2:30 PM" becomes 1430, the same as the
						// int overload.
						blockedVal = (nHrs * 100) + nMins;
					}
					catch (XPException)
					{
						ThrowException("Cannot parse date string, either invalid or in wrong format.", PT_RESULTCODES.PT_E_INVALIDARG);
					}
					// Only the four time settings are valid for string input. Any other setting is
					// rejected after the value has been parsed.
					switch (setting)
					{
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKDAY_BEGIN_TIME:
							m_nSuspendWeekdayBeginTime = blockedVal;
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKDAY_END_TIME:
							m_nSuspendWeekdayEndTime = blockedVal;
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKEND_BEGIN_TIME:
							m_nSuspendWeekendBeginTime = blockedVal;
							break;
						case PT_SCHEDULE_SETTINGS.PT_SCHEDULE_SUSPEND_WEEKEND_END_TIME:
							m_nSuspendWeekendEndTime = blockedVal;
							break;
						default:
							ThrowException("Unsupported schedule setting.", PT_RESULTCODES.PT_E_INVALIDARG);
							break;
					}
				}
				SetDirty(true);
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.SetSettings", "setting", setting, "value", value);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Returns true if it is time to suspend a job based on the schedule,
		/// relative to a given time. E.g. if job suspend mode is "between two specific
		/// times on weekdays", the method will return true if the "dtNow" date occurs on
		/// a weekday and between those times.
		/// </summary>
		/// <param name="dtNow">Date and time used to determine whether or not it is time
		/// to suspend a job.</param>
		/// <returns>True if date is in job suspend mode, false if not.</returns>
		public virtual bool IsTimeToSuspend(
			XPDateTime dtNow)
		{
			// Any unknown suspend mode behaves like NONE and never suspends.
			bool isTimeToSuspend = false;
			bool isInvertedLogic = false;

			switch (m_nSuspendMode)
			{
				case PT_SCHEDULE_SUSPEND_MODES.PT_SCHEDULE_WORK_CONTINUOUSLY:
					break;
				// RUN_BETWEEN_TIMES shares the window test with DONT_RUN, but the result is
				// negated. This suspends outside the window instead of inside it.
				case PT_SCHEDULE_SUSPEND_MODES.PT_SCHEDULE_WORK_ON:
					isInvertedLogic = true;
					goto case PT_SCHEDULE_SUSPEND_MODES.PT_SCHEDULE_SUSPEND_ON;
				case PT_SCHEDULE_SUSPEND_MODES.PT_SCHEDULE_SUSPEND_ON:
				{
					// The weekday/weekend choice comes from a fresh calendar instance, while the
					// time of day comes from dtNow.
					int day = XPCalendar.GetInstance().Get(XPCalendar.DAY_OF_WEEK);
					bool isWeekend = (day == XPCalendar.SATURDAY || day == XPCalendar.SUNDAY);
					int nLowerTime = isWeekend ? m_nSuspendWeekendBeginTime : m_nSuspendWeekdayBeginTime;
					int nUpperTime = isWeekend ? m_nSuspendWeekendEndTime : m_nSuspendWeekdayEndTime;
					XPCalendar cal = XPCalendar.GetInstance();
					cal.SetTime(dtNow);
					int nHrs = cal.Get(XPCalendar.HOUR_OF_DAY);
					int nMin = cal.Get(XPCalendar.MINUTE);
					// Same hour*100+minute encoding as the stored bounds, so 09:05 becomes 905.
					int nTime = (nHrs * 100) + nMin;
					// When begin is greater than end, the window wraps past midnight. Both bounds
					// are inclusive, so a window of 1500 to 800 suspends at 1500, 2300, 0 and 800.
					if (nLowerTime <= nUpperTime)
					{
						// e.g. 8am - 3pm
						isTimeToSuspend = (nTime >= nLowerTime) && (nTime <= nUpperTime);
					}
					else
					{
						// e.g. 3pm - 8am
						isTimeToSuspend = (nTime >= nLowerTime) || (nTime <= nUpperTime);
					}
					isTimeToSuspend = (isInvertedLogic) ? (!isTimeToSuspend) : (isTimeToSuspend);
				}
					break;
				default:
					break;
			}

			return isTimeToSuspend;
		}

		/// <summary>
		/// Returns true if it is time to suspend a job based on the schedule, with the current time as a reference.
		/// </summary>
		/// <returns>True if job is in job suspend mode, false if not.</returns>
		/// <remarks>
		/// <para>Optimization that reduces arguments passed into the IsTimeToSuspend function.
		/// Is called every minute from the job server via a timer object.</para>
		/// </remarks>
		public virtual bool IsTimeToSuspend()
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				XPDateTime dt = new XPDateTime();
				return IsTimeToSuspend(dt);
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.IsTimeToSuspend");
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Returns true if it is time to perform a checkpoint save.
		/// </summary>
		/// <returns>True if job it is time to save, false if not.</returns>
		public virtual bool IsTimeToSaveCheckpoint()
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				bool value = false;
				// A non-positive interval disables checkpoints.
				if (m_nSuspendCheckpointInterval > 0)
				{
					XPDateTime dt = new XPDateTime();
					// This counts whole minutes since the schedule start. A checkpoint is due
					// whenever that count is a multiple of the interval. With an interval of 15
					// and a start of 08:00, it is due at minutes 0, 15, 30 and so on, for the
					// whole minute that follows each one. The cast to int limits the count to
					// about 4,000 years of minutes.
					long diff = dt.GetTimeInMilliSeconds() - m_dtStartTimeStamp.GetTimeInMilliSeconds();
					int m = (int) (diff/60000);
					value = ((m%m_nSuspendCheckpointInterval) == 0);
				}
				return value;
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.IsTimeToSaveCheckpoint");
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Helper method
		/// Caclculates the runtime of a directional job
		/// based on the time of day and the schedule frequency.
		/// </summary>
		/// <returns>The next runtime for a directional job.</returns>
		/// <remarks>
		/// <para>Takes into account the day (weekday or weekend), the suspend mode,
		/// and the time of day. The runtime is not affected by the parameter
		/// JOB_SCHEDULE_SETTING_BLOCKED.</para>
		/// <para>**Warning** - The logic in this method has a serious bug.
		/// Cannot use the "start" time because it can be a historical date resulting in stuck jobs.
		/// Need to determine the runtime based on the current date.
		/// One possible way of doing this is to look at the stopTimeStamp and pad it with 1 minute,
		/// and check against the current time. This way is more precise because it allows
		/// the schedule to run up to the time it is suspended, so there won't be any edge
		/// cases as to marking the job stuck due to errors in computation of the runtime.</para>
		/// </remarks>
		public virtual XPDateTime CalculateNextRuntimeForSuspendedJob()
		{
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				// Recurring schedules follow the normal calculation from now. The suspend windows
				// below apply only to ONCE and NONE schedules.
				if (m_nScheduleType
					!= PT_SCHEDULETYPES.PT_SCHEDULETYPE_ONCE
					&& m_nScheduleType
					!= PT_SCHEDULETYPES.PT_SCHEDULETYPE_NEVER)
				{
					return CalculateNextRuntime(new XPDateTime());
				}
				XPDateTime value = Global.INVALID_DATE;
				bool isInvertedLogic = false;
				switch (m_nSuspendMode)
				{
					case PT_SCHEDULE_SUSPEND_MODES.PT_SCHEDULE_WORK_CONTINUOUSLY:
						break;
					// The inversion here is the opposite of IsTimeToSuspend. DONT_RUN resumes at
					// the window's end time, and RUN_BETWEEN resumes at its begin time.
					case PT_SCHEDULE_SUSPEND_MODES.PT_SCHEDULE_SUSPEND_ON:
						isInvertedLogic = true;
						goto case PT_SCHEDULE_SUSPEND_MODES.PT_SCHEDULE_WORK_ON;
					case PT_SCHEDULE_SUSPEND_MODES.PT_SCHEDULE_WORK_ON:
					{
						// The search starts from the current time, in the default time zone.
						XPCalendar cal = XPCalendar.GetInstance();
						int nHrs = cal.Get(XPCalendar.HOUR_OF_DAY);
						int nMin = cal.Get(XPCalendar.MINUTE);
						int nTime = (nHrs*100) + nMin;
						// look for the time within the next 7 days
						for (int i = 0; i < 7; i++)
						{
							int day = cal.Get(XPCalendar.DAY_OF_WEEK);
							bool isWeekend = (day == XPCalendar.SATURDAY || day == XPCalendar.SUNDAY);
							int nLowerTime = isWeekend ? m_nSuspendWeekendBeginTime : m_nSuspendWeekdayBeginTime;
							int nUpperTime = isWeekend ? m_nSuspendWeekendEndTime : m_nSuspendWeekdayEndTime;
							// Minutes are clamped to 59 as in FormatTime. Seconds are not set, so
							// they keep the calendar's current seconds.
							int runTime = isInvertedLogic ? nUpperTime : nLowerTime;
							if (runTime > nTime)
							{
								cal.Set(cal.Get(XPCalendar.YEAR), cal.Get(XPCalendar.MONTH), cal.Get(XPCalendar.DAY_OF_MONTH),
									runTime/100,
									(runTime%100 > 59) ? 59 : (runTime%100));
								value = cal.GetTime();
								break;
							}
							// Each day is rechecked for weekend or weekday, so a Friday evening
							// can roll over to the weekend window.
							cal.Add(XPCalendar.DAY_OF_MONTH, 1);
							nTime = 0; // time gets earlier
						}
					}
						break;
					default:
						break;
				}
				return value;
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.CalculateNextRuntimeForSuspendedJob");
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Exports object.
		/// </summary>
		/// <param name="spME">Simple migration element.</param>
		public virtual void Export(IPTMigrationElement spME)
		{
			bool export;
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					export = true;
					// The element name and key order must match Import exactly.
					spME.BeginComplexElement("PTSCHEDULE", export);
					MigrationHelpers.PXINT_SAVE(spME, "BLOCKEDTIMES", m_nBlockedTimes);
					MigrationHelpers.PXINT_SAVE(spME, "TYPE", m_nScheduleType);
					MigrationHelpers.PXINT_SAVE(spME, "RECURRENCE", m_nRecurrenceInterval);
					MigrationHelpers.PXDATE_SAVE(spME, "START", m_dtStartTimeStamp);
					MigrationHelpers.PXDATE_SAVE(spME, "STOP", m_dtStopTimeStamp);
					MigrationHelpers.PXINT_SAVE(spME, "SUSPEND_MODE", m_nSuspendMode);
					MigrationHelpers.PXINT_SAVE(spME, "SUSPEND_WD_BEGIN", m_nSuspendWeekdayBeginTime);
					MigrationHelpers.PXINT_SAVE(spME, "SUSPEND_WD_END", m_nSuspendWeekdayEndTime);
					MigrationHelpers.PXINT_SAVE(spME, "SUSPEND_WE_BEGIN", m_nSuspendWeekendBeginTime);
					MigrationHelpers.PXINT_SAVE(spME, "SUSPEND_WE_END", m_nSuspendWeekendEndTime);
					MigrationHelpers.PXINT_SAVE(spME, "SUSPEND_CHECKPOINT", m_nSuspendCheckpointInterval);
					spME.EndComplexElement("PTSCHEDULE");
				}
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.Export", "spME", spME);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		/// <summary>
		/// Imports object.
		/// </summary>
		/// <param name="spME">Simple migration element.</param>
		public virtual void Import(IPTMigrationElement spME)
		{
			bool export;
			string __Warn; // used when exception occurs, see end of try block
			try
			{
				lock (GetSynchronizeLock())
				{
					export = false;
					spME.BeginComplexElement("PTSCHEDULE", export);
					// Absent keys load as 0 and INVALID_DATE, not the constructor defaults. A
					// recurrence of 0 is caught later by CalculateNextRuntime.
					m_nBlockedTimes = MigrationHelpers.PXINT_LOAD(spME, "BLOCKEDTIMES", 0);
					m_nScheduleType = MigrationHelpers.PXINT_LOAD(spME, "TYPE", 0);
					m_nRecurrenceInterval = MigrationHelpers.PXINT_LOAD(spME, "RECURRENCE", 0);
					// Imported dates are taken as they are. They are not truncated to the minute,
					// and stop >= start is not checked.
					m_dtStartTimeStamp = MigrationHelpers.PXDATE_LOAD(spME, "START", Global.INVALID_DATE);
					m_dtStopTimeStamp = MigrationHelpers.PXDATE_LOAD(spME, "STOP", Global.INVALID_DATE);
					m_nSuspendMode = MigrationHelpers.PXINT_LOAD(spME, "SUSPEND_MODE", 0);
					m_nSuspendWeekdayBeginTime = MigrationHelpers.PXINT_LOAD(spME, "SUSPEND_WD_BEGIN", 0);
					m_nSuspendWeekdayEndTime = MigrationHelpers.PXINT_LOAD(spME, "SUSPEND_WD_END", 0);
					m_nSuspendWeekendBeginTime = MigrationHelpers.PXINT_LOAD(spME, "SUSPEND_WE_BEGIN", 0);
					m_nSuspendWeekendEndTime = MigrationHelpers.PXINT_LOAD(spME, "SUSPEND_WE_END", 0);
					m_nSuspendCheckpointInterval = MigrationHelpers.PXINT_LOAD(spME, "SUSPEND_CHECKPOINT", 0);
					spME.EndComplexElement("PTSCHEDULE");
				}
			}
			catch (Exception __e)
			{
				__Warn = Global.DescribeFuncForError(__e, "PTSchedule.Import", "spME", spME);
				logger.Warn (__e, __Warn);
				throw XPException.GetInstance(__Warn, __e) ;
			}
		}

		#endregion

		#endregion
	}
}
