/*
 * Gives a read-only view of one guest login, identified only by its ID and the internal session
 * passed to Init, which must be called before any getter. Every getter except GetObjectID takes
 * the lock and fetches the login's entry from the shared GuestLoginInfoCache again on each call.
 * Nothing is copied into this object, so an entry the manager removes after a store or delete is
 * rebuilt on the next read. When no entry can be obtained for this session, the call fails with
 * E_NOACCESS, logged and wrapped like other errors.
 */
namespace com.dalrilia.server.impl.community{
	using System;
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.server;
	using com.dalrilia.server.impl.core;
	using com.dalrilia.openlog;
	using com.dalrilia.openkernel.log;
	public class PTGuestLoginInfo:com.dalrilia.server.impl.core.PTBase, IPTGuestLoginInfo{
		private const int E_NOACCESS = -2147024891;

		/// <summary>
		/// Only stores the two values; no lookup happens until a getter runs.
		/// </summary>
		public virtual void  Init(int nGuestLoginID, com.dalrilia.server.impl.core.InternalSession ptInternalSession){
			m_nGuestLoginID = nGuestLoginID;
			m_ptInternalSession = ptInternalSession;
		}

		/// <summary>
		/// Returns the ID passed to Init without touching the cache, so it works even when the
		/// session cannot read the entry.
		/// </summary>
		public virtual int GetObjectID(){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					return m_nGuestLoginID;
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLoginInfo.GetObjectID");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual System.String GetGuestUserName(){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					return GetGuestLoginInfoCacheObj().GetGuestUserName();
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLoginInfo.GetGuestUserName");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual int GetGuestUserID(){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					return GetGuestLoginInfoCacheObj().GetGuestUserID();
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLoginInfo.GetGuestUserID");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual int GetSSOVendor(){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					return GetGuestLoginInfoCacheObj().GetSSOVendor();
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLoginInfo.GetSSOVendor");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual bool GetGuestRedirectToLogin(){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					return GetGuestLoginInfoCacheObj().GetGuestRedirectToLogin();
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLoginInfo.GetGuestRedirectToLogin");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual bool GetRedirectOnLogout(){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					return GetGuestLoginInfoCacheObj().GetRedirectOnLogout();
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLoginInfo.GetRedirectOnLogout");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual int GetSubPortalID(){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					return GetGuestLoginInfoCacheObj().GetSubPortalID();
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLoginInfo.GetSubPortalID");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		/// <summary>
		/// Looks the entry up by guest login ID with this object's internal session. A null result
		/// is reported through ThrowException with E_NOACCESS, and the message blames insufficient
		/// access to the sub-portal.
		/// </summary>
		private GuestLoginInfoCacheEntry GetGuestLoginInfoCacheObj(){
			GuestLoginInfoCacheEntry guestLoginInfo = ((GuestLoginInfoCacheEntry) GuestLoginInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(m_nGuestLoginID, m_ptInternalSession));
			if (null == guestLoginInfo){
				ThrowException("Error in retrieving Dalrilia object cache: user doesn't have sufficient access to the subportal.", E_NOACCESS);
			}
			return guestLoginInfo;
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTGuestLoginInfo));
		private int m_nGuestLoginID = 0;
		private com.dalrilia.server.impl.core.InternalSession m_ptInternalSession = null;
	}
}
