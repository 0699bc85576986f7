/*
 * Manages guest-login objects: it supplies their storage schema, creates PTGuestLogin instances,
 * and drops cached entries when a login is stored or deleted. A static cache shared by all
 * managers maps a sub-portal ID to its guest login ID, stored as a string with a time-to-live.
 * GetGuestLoginIDFromSubPortalID reads that cache first and otherwise queries the database,
 * caching the answer, including a miss as "0". Read checks at access level 1 or below are skipped.
 */
namespace com.dalrilia.server.impl.community{
	using System;
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.server;
	using com.dalrilia.server.impl.core;
	using com.dalrilia.openlog;
	using com.dalrilia.openkernel.log;
	using com.dalrilia.openkernel.db;
	using com.dalrilia.openkernel.cache;
	public class PTGuestLoginManager:com.dalrilia.server.impl.core.PTBaseObjectManager, IPTGuestLoginManager{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTGuestLoginManager));
		private static readonly OMGuestLoginSchema OMSCHEMA = new OMGuestLoginSchema();
		private const int DEFAULT_CACHE_SIZE = 500;
		private const System.String DEFAULT_CACHE_NAME = "SubportalGuestLoginIDCache";
		private const int MAX_UNVERIFIED_ACCESS_LEVEL = 1;
		/// <summary>
		/// Static, so the time-to-live and the cache are set once and shared by every manager
		/// instance.
		/// </summary>
		protected static long m_lDefaultTTL_MS;
		protected static IOKCache m_SubportalGuestLoginIDCache = null;

		public PTGuestLoginManager(com.dalrilia.server.impl.core.InternalSession internalSession):base(internalSession){
			// Store the creation right for this manager
			SetCreationRight(21);
			// The cache is created on first construction only, and every later manager reuses it.
			if (null == m_SubportalGuestLoginIDCache){
				InitSubportalGuestLoginIDCache();
			}
		}

		protected virtual void  InitSubportalGuestLoginIDCache(){
			lock (this)
			{
				// Checked again under the lock, so a cache created after the constructor's check
				// is not replaced.
				if (null == m_SubportalGuestLoginIDCache){
					m_lDefaultTTL_MS = com.dalrilia.server.impl.core.GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds * PT_OBJECTMANAGER_MAXBULKALLOCATEIDS;
					m_SubportalGuestLoginIDCache = InternalSession.GetCachingService().CreateCache(DEFAULT_CACHE_SIZE, DEFAULT_CACHE_NAME);
				}
			}
		}

		public override com.dalrilia.server.impl.core.OMSchema GetSchemaInfo(){
			return OMSCHEMA;
		}

		protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session){
			return new PTGuestLogin(serverContext, session);
		}

		/// <summary>
		/// Only an update of an existing object clears its GuestLoginInfoCache entry, and a new
		/// object skips this step; the sub-portal mapping is refreshed separately by
		/// PTGuestLogin.Serialize.
		/// </summary>
		protected override void  OnStore(int nObjectID, com.dalrilia.openfoundation.util.IXPPropertyBag spBag, com.dalrilia.openkernel.db.IOKDBTransaction vTransContext, bool bNewObject){
			if (!bNewObject){
				GuestLoginInfoCache.CACHE_INSTANCE.RemoveObject(nObjectID); // Clearing each instance of this object in the worker's cache
			}
		}

		protected override void  OnDelete(int nObjectID, com.dalrilia.openkernel.db.IOKDBTransaction vTransContext){
			// A deleted login leaves both caches: its own entry and its sub-portal's login ID.
			m_SubportalGuestLoginIDCache.Erase(((IPTGuestLogin) Open(nObjectID, false)).GetSubPortalID());
			GuestLoginInfoCache.CACHE_INSTANCE.RemoveObject(nObjectID);
		}

		/// <summary>
		/// Read access is granted to everyone regardless of the object's own security entries, so
		/// the guest read-only session reads the guest login (PortalObjectsFactory.CreateGuestLoginInfo).
		/// </summary>
		public override bool EveryoneMustHaveReadAccess(){
			return true;
		}


		protected override void  VerifyObjectAccess(int minAccessLevel, int lObjectID){
			// For example, a minimum level of 1 returns at once without a check, while 2 goes on
			// to the base check.
			if (MAX_UNVERIFIED_ACCESS_LEVEL >= minAccessLevel)
			{
				return ;
			}
			base.VerifyObjectAccess(minAccessLevel, lObjectID);
		}


		/// <summary>
		/// Returns 0 both when the sub-portal has no guest login and when any error occurs, since
		/// failures are logged and the method falls through to return 0.
		/// </summary>
		public virtual int GetGuestLoginIDFromSubPortalID(int nSubPortalID){
			try
			{
				System.String objGuestLoginIDFromCache = ((System.String) m_SubportalGuestLoginIDCache.Find(nSubPortalID));
				if (null != objGuestLoginIDFromCache)
				{
					// If found, return the GuestLoginID that has been cached.
					try
					{
						// If the cached text does not parse, the error is logged and the lookup
						// falls through to the database query.
						return XPConvert.ToInteger(objGuestLoginIDFromCache);
					}
					catch (System.Exception e)
					{
						logger.Error(e, "Invalid GuestLoginID retrieved from cache!");
					}
				}
				
				IOKDBCursor cr = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("GUESTLOGINSQL_QUERY_OBJECT_ID_FROM_SUBPORTAL_ID"));
				cr.SetInt(0, nSubPortalID);
				IOKDBResultSet resultSet = cr.Open(1);
								
				if (!resultSet.IsEmpty())
				{
					IOKDBRow row = resultSet.GetRow(0);
					if (null != row)
					{
						int nGuestLoginID = row.GetInt("ObjectID");
						// The found ID is cached as a string with the shared time-to-live.
						m_SubportalGuestLoginIDCache.InsertNew(nSubPortalID, (System.Object) XPConvert.ToString(nGuestLoginID), m_lDefaultTTL_MS);
						return nGuestLoginID;
					}
				}
					// A guest login is not found for a subportal. Cache this result so that we don't
					// hit the database again with the same query.
				else
				{
					// For example, sub-portal 7 with no login caches "0", so the next call for 7
					// returns 0 from the cache with no query. A non-empty result whose first row
					// is null is not cached and ends at the final return of 0.
					m_SubportalGuestLoginIDCache.InsertNew(nSubPortalID, (System.Object) XPConvert.ToString(0), m_lDefaultTTL_MS);
					return 0;
				}
			}
			catch (System.Exception e)
			{
				logger.Error(e, "Error while query for GuestLogin ID from Subportal ID");
			}
			return 0;
		}


		/// <summary>
		/// Returns null when the lookup gives 0, so a missing login and a failed lookup look the
		/// same to the caller.
		/// </summary>
		public virtual System.Object OpenBySubPortalID(int nSubPortalID, bool bLockInitially){
			int nGuestLoginID = GetGuestLoginIDFromSubPortalID(nSubPortalID);
			if (0 != nGuestLoginID)
			{
				return Open(nGuestLoginID, bLockInitially);
			}
			return null;
		}


		/// <summary>
		/// The old entry is erased before InsertNew so the new ID replaces any cached value,
		/// including a cached 0 for a sub-portal that had no login.
		/// </summary>
		public virtual void  UpdateSubportalGuestLoginIDCache(int nSubPortalID, int nGuestLoginID){
			m_SubportalGuestLoginIDCache.Erase(nSubPortalID);
			m_SubportalGuestLoginIDCache.InsertNew(nSubPortalID, (System.Object) XPConvert.ToString(nGuestLoginID), m_lDefaultTTL_MS);
		}

		private class OMGuestLoginSchema:com.dalrilia.server.impl.core.OMSchema{
			/// <summary>
			/// Class number 520 matches PTGuestLogin's CLS_GUESTLOGIN. The last five properties use
			/// the same column names as the keys PTGuestLogin.Serialize writes, and each property
			/// has its own power-of-two flag.
			/// </summary>
			public OMGuestLoginSchema() {OMCLASS_BEGIN(520, "PTGUESTLOGINS", "PTVGUESTLOGINS", "PTOBJECTSECURITY");OM_SCHEMAPROP_LONG(4,"OWNERID");OM_SCHEMAPROP_STRING(16,"NAME");OM_SCHEMAPROP_STRING(32,"DESCRIPTION");OM_SCHEMAPROP_DATE(64,"CREATED");OM_SCHEMAPROP_DATE(128,"LASTMODIFIED");OM_SCHEMAPROP_LONG(32768,"LASTMODIFIEDBY");OM_SCHEMAPROP_LONG(2048,"FOLDERID");OM_SCHEMAPROP_LONG(8,"ISLOCALIZED");OM_SCHEMAPROP_STRING(512,"LANG");OM_SCHEMAPROP_STRING(1024, "UUID", 38);OM_SCHEMAPROP_LONG(65536, "GUESTUSERID");OM_SCHEMAPROP_LONG(131072, "SSOVENDOR");OM_SCHEMAPROP_LONG(262144, "GUESTREDIRECTTOLOGIN");OM_SCHEMAPROP_LONG(524288, "REDIRECTONLOGOUT");OM_SCHEMAPROP_LONG(1048576, "SUBPORTALID");OMCLASS_END();
			}
		}
	}
}
