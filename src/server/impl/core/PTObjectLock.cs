/*
 * Keeps a database-row lock on one object, keyed by object ID and class ID. LockObject inserts a
 * lock row holding the current user, the machine name, the acquisition time and an expiry 24 hours
 * later, and returns an instance bound to the session. A failed insert is treated as the object
 * already being locked, so it returns null. The session and acquisition time kept on that instance
 * identify the row again in UnlockObject, RenewLock and CheckLock. LookupLockInfo reads an
 * existing row into an instance without a session. Instances that were taken or read from the
 * database get state 1; the default is 2.
 */
using System;

using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.core
{
	public sealed class PTObjectLock:PTBase, IPTObjectLock
	{
	    private static readonly OpenLogger logger = OpenLogService.GetLogger( PortalLogComponents.Core, typeof( PTObjectLock ) );

		private int m_objectID;
		private int m_classID;
		private int m_lockingUserID;
		private string m_serverName;
		private XPDateTime m_dtAcquired;
		private XPDateTime m_dtExpiration;
		private InternalSession m_internalSession;
		/// <summary>
		/// Starts at 2; LockObject and LookupLockInfo set it to 1 on the instances they return. It
		/// is read and written only under GetSynchronizeLock.
		/// </summary>
		private int m_state = 2;

		public PTObjectLock(InternalSession internalSession, int objectID, int classID, int lockingUserID, string serverName, XPDateTime dtAcquired, XPDateTime dtExpiration)
		{
			m_internalSession = internalSession;
			m_objectID = objectID;
			m_classID = classID;
			m_lockingUserID = lockingUserID;
			m_serverName = serverName;
			m_dtAcquired = dtAcquired;
			m_dtExpiration = dtExpiration;
		}
		/// <summary>
		/// Used by LookupLockInfo, so such instances have a null session: UnlockObject throws on
		/// them and CheckLock returns false.
		/// </summary>
		protected PTObjectLock(int objectID, int classID, int lockingUserID, string serverName, XPDateTime dtAcquired, XPDateTime dtExpiration)
			: this (null, objectID, classID, lockingUserID, serverName, dtAcquired, dtExpiration)
		{
			//Nothing needed here.
		}
		protected PTObjectLock()
		{
			SetState(2);
		}
		/// <summary>
		/// Gives a placeholder in state 2, with zero IDs and a null session and dates.
		/// </summary>
		public static PTObjectLock GetNewlyCreatedLock()
		{
			return new PTObjectLock();
		}
		/// <summary>
		/// The getters follow the same pattern as UnlockObject, RenewLock and CheckLock: any
		/// exception is logged with the function name and rethrown wrapped in an XPException.
		/// </summary>
		public int GetObjectID()
		{
			try
			{
				return m_objectID;
			}
			catch (Exception e1)
			{
				string error;
				logger.Warn(e1, error = Global.DescribeFuncForError(e1,"PTObjectLock.GetObjectID"));
				throw XPException.GetInstance(error,e1);
			}
		}
		public int GetClassID()
		{
			try
			{
				return m_classID;
			}
			catch (Exception e1)
			{
				string error;
				logger.Warn(e1, error = Global.DescribeFuncForError(e1,"PTObjectLock.GetClassID"));
				throw XPException.GetInstance(error,e1);
			}
		}
		public int GetLockingUserID()
		{
			try
			{
				return m_lockingUserID;
			}
			catch (Exception e1)
			{
				string error;
				logger.Warn(e1, error = Global.DescribeFuncForError(e1,"PTObjectLock.GetLockingUserID"));
				throw XPException.GetInstance(error,e1);
			}
		}
		public string GetLockingMachine()
		{
			try
			{
				return m_serverName;
			}
			catch (Exception e1)
			{
				string error;
				logger.Warn(e1, error = Global.DescribeFuncForError(e1,"PTObjectLock.GetLockingMachine"));
				throw XPException.GetInstance(error,e1);
			}
		}
		public XPDateTime GetAcquiredDate()
		{
			try
			{
				return m_dtAcquired;
			}
			catch (Exception e1)
			{
				string error;
				logger.Warn(e1, error = Global.DescribeFuncForError(e1,"PTObjectLock.GetAcquiredDate"));
				throw XPException.GetInstance(error,e1);
			}
		}
		public XPDateTime GetExpirationDate()
		{
			try
			{
				return m_dtExpiration;
			}
			catch (Exception e1)
			{
				string error;
				logger.Warn(e1, error = Global.DescribeFuncForError(e1,"PTObjectLock.GetExpirationDate"));
				throw XPException.GetInstance(error,e1);
			}
		}
		public void UnlockObject()
		{
			try
			{
				// The delete needs a session to run against, so a session-less lock, such as one
				// from LookupLockInfo, cannot release its row.
				if (null == m_internalSession)
				{
					throw ThrowException("Error in PTObjectLock::UnlockObject. The internal session was null.", PT_RESULTCODES.PT_E_FAIL);
				}
				UnlockObject(m_internalSession, m_classID, m_objectID, m_dtAcquired);
				// Clearing the session after a successful delete makes a second UnlockObject call
				// throw, and makes CheckLock return false from then on.
				m_internalSession = null;
			}
			catch (Exception e1)
			{
				string error;
				logger.Warn(e1, error = Global.DescribeFuncForError(e1,"PTObjectLock.UnlockObject"));
				throw XPException.GetInstance(error,e1);
			}
		}
		public void RenewLock()
		{
			try
			{
				//get new expiration date and time

				long newExpirationTime = XPSystem.GetCurrentTimeMilliSec() + (24*60*60*1000); //24 hours from now
				// The new expiry counts from now, not from the old expiry: now plus 86,400,000 ms
				// (24*60*60*1000).
				XPDateTime newExpirationDateTime = new XPDateTime(newExpirationTime);


				IOKDBCommand cmd = m_internalSession.CreateCommand(CorePkgSQL.GetQuery("RENEW_OBJECT_LOCK"));
				cmd.SetDate(0,newExpirationDateTime);
				cmd.SetInt(1,m_objectID);
				cmd.SetInt(2,m_classID);
				// The acquisition date is part of the match. If the row was taken again with a
				// different acquired time, the update touches no rows.
				cmd.SetDate(3,m_dtAcquired);

				int rows = cmd.Execute();
				if (0 == rows)
				{
					// On zero rows the local expiration stays unchanged and the caller gets no
					// signal.
					return; //We don't have the lock anymore, fail silently for now.
				}

				//We have the lock, let's update the expiration time
				m_dtExpiration = newExpirationDateTime;
			}
			catch (Exception e1)
			{
				string error;
				logger.Warn(e1, error = Global.DescribeFuncForError(e1,"PTObjectLock.RenewLock"));
				throw XPException.GetInstance(error,e1);
			}
		}
		public bool CheckLock()
		{
			try
			{
				bool retval = false;
				// With no session the row cannot be queried, so the lock is reported as not held.
				if (m_internalSession == null)
				{
					return false;
				}
				IPTObjectLock lockInfo = LookupLockInfo(m_internalSession,m_classID, m_objectID);
				if (null != lockInfo)
				{
					//check the dbInfo against our local info
					XPDateTime lockAcquiredFromDB = lockInfo.GetAcquiredDate();
					// Both times are cut down to whole seconds before they are compared. For
					// example, 12,345 ms becomes 12,000 and 12,999 ms becomes 12,000, so they
					// match.
					long timeAcquiredFromDB = lockAcquiredFromDB.GetTimeInMilliSeconds();
					long timeAcquiredFromLocal = m_dtAcquired.GetTimeInMilliSeconds();

					//Get rid of the milliseconds so both are compared at the same precision.
					timeAcquiredFromDB = (timeAcquiredFromDB/1000)*1000; //Adjust to remove 0-999's place.
					timeAcquiredFromLocal = (timeAcquiredFromLocal/1000)*1000; //Adjust to remove 0-999's place.
					if (timeAcquiredFromDB == timeAcquiredFromLocal)
					{
						//Everything is right, we still have the lock!
						return true;
					}
					else
					{
						//Someone has a new time for an acquired lock on this object, this means we no longer have it!
						return false;
					}

				}
				// No row means nobody holds the lock, so the result stays false.
				return retval;
			}
			catch (Exception e1)
			{
				string error;
				logger.Warn(e1, error = Global.DescribeFuncForError(e1,"PTObjectLock.CheckLock"));
				throw XPException.GetInstance(error,e1);
			}
		}
		public int GetState()
		{
			lock (GetSynchronizeLock())
			{
				return m_state;
			}
		}
		public void SetState(int state)
		{
			lock (GetSynchronizeLock())
			{
				m_state = state;
			}
		}
		public static PTObjectLock LockObject(InternalSession internalSession,int classID, int objectID)
		{
			int userID = internalSession.GetSessionInfo().GetCurrentUserID();
			XPDateTime dtAcquired = new XPDateTime();
			string fromMachine = GlobalSysInfo.GetMachineName();
			// The expiry is 86,400,000 ms after dtAcquired, the same window that RenewLock later
			// restores.
			XPDateTime dtExpires = new XPDateTime(dtAcquired.GetTimeInMilliSeconds() + (24*60*60*1000)); //expires in 24 hours.

			try
			{
				IOKDBCommand cmd = internalSession.CreateCommand(CorePkgSQL.GetQuery("INSERT_OBJECT_LOCK"));
				cmd.SetInt(0,objectID);
				cmd.SetInt(1,classID);
				cmd.SetInt(2,userID);
				cmd.SetString(3,fromMachine);
				cmd.SetDate(4,dtAcquired);
				cmd.SetDate(5,dtExpires);
				int rowsAffected = cmd.Execute();
				// A successful insert must add exactly one row.
				OpenCode.Assert(rowsAffected == 1);
			}
			
			catch (OKSQLException)
			{	
				//We don't need to log here, we simply tell the caller we couldn't
				//obtain the lock because there was an entry that's already there!
				return null;
			}

			//Create the lock object
			PTObjectLock lockInfo = new PTObjectLock(internalSession,objectID,classID,userID,fromMachine, dtAcquired,dtExpires);
			// Only a successful insert gets here. This instance keeps the session, so it can
			// unlock, renew and check itself.
			lockInfo.SetState(1);
			return lockInfo; //Locked it correctly, return the new lock.
		}
		public static bool UnlockObject(InternalSession internalSession, int classID, int objectID, XPDateTime dtAcquired)
		{
			IOKDBCommand cmd = internalSession.CreateCommand(CorePkgSQL.GetQuery("DELETE_OBJECT_LOCK"));
			cmd.SetInt(0,objectID);
			cmd.SetInt(1,classID);
			cmd.SetDate(2,dtAcquired);

			int rowsAffected = cmd.Execute();
			// The match on object, class and acquired date allows at most one row. The result is
			// true only when a row was actually deleted; a row that is gone or was taken again
			// gives false.
			OpenCode.Assert(rowsAffected == 0 || rowsAffected == 1);
			return rowsAffected > 0;
		}
		public static PTObjectLock LookupLockInfo(InternalSession internalSession, int classID, int objectID)
		{
			PTObjectLock lockInfo = null;
			IOKDBCursor cursor = internalSession.CreateCursor(CorePkgSQL.GetQuery("SELECT_OBJECT_LOCK"));
			cursor.SetInt(0,objectID);
			cursor.SetInt(1,classID);

			// Only the first row of the result is read below.
			IOKDBResultSet rs = cursor.Open(1);

			if (rs.IsEmpty())
			{
				return null;
				//no lock on this object
			}
			
			IOKDBRow row = rs.GetRow(0);
			OpenCode.Assert(null != row);
			string fromMachineName = row.GetString("FROMMACHINENAME");
			XPDateTime expiresDateTime = row.GetDate("EXPIRESAT");
			// A missing EXPIRESAT is replaced with Global.INVALID_DATE so the expiry is never
			// null. ACQUIREDAT gets no such fallback.
			if (expiresDateTime == null) //only for safety, shouldn't ever happen
			{
				expiresDateTime = Global.INVALID_DATE;
			}
			lockInfo = new PTObjectLock(row.GetInt("OBJECTID"),
				row.GetInt("CLASSID"),
				row.GetInt("LOCKINGUSERID"),
				fromMachineName,
				row.GetDate("ACQUIREDAT"),
				expiresDateTime);
			lockInfo.SetState(1);
			return lockInfo;
		}
	}
} //namespace
