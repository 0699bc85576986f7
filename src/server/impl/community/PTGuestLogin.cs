/*
 * Holds one guest-login setting: a guest user, an SSO vendor number, two redirect flags and the ID
 * of the sub-portal it belongs to. Serialize moves these fields to and from a property bag. Each
 * store also pushes this sub-portal-to-login mapping into the manager's cache, so lookups by
 * sub-portal see the saved ID without a query. Export and Import carry the same fields through a
 * migration element, with the guest user and sub-portal written as migration references. Setters
 * change a field under the object's synchronize lock and mark the object dirty. Every public
 * method logs a failure and rethrows it wrapped in an XPException.
 */
namespace com.dalrilia.server.impl.community{
	using System;
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.server;
	using com.dalrilia.server.impl.core;
	using com.dalrilia.openlog;
	using com.dalrilia.openkernel.log;
	using com.dalrilia.server.impl.migration;
	public class PTGuestLogin:com.dalrilia.server.impl.core.PTBaseObject, IPTGuestLogin{
		private const System.String NEW_GUESTLOGIN = "New GuestLogin";
		private const System.String EMPTY_STRING = "";
		private const System.String GUESTUSERID = "GUESTUSERID";
		private const System.String SSOVENDOR = "SSOVENDOR";
		private const System.String GUESTREDIRECTTOLOGIN = "GUESTREDIRECTTOLOGIN";
		private const System.String REDIRECTONLOGOUT = "REDIRECTONLOGOUT";
		private const System.String SUBPORTALID = "SUBPORTALID";
		private const System.String MCLASS_PT_GUESTLOGIN = "PTGUESTLOGIN";
		/// <summary>
		/// Returned by GetClassID and matches the class number in the manager's OMGuestLoginSchema.
		/// </summary>
		private const int CLS_GUESTLOGIN = 520;
		private const int USERID_WORLD = 2;
		private const int USERID_PT = 1;
		private const int GROUP_USERSANDGROUPS = 1;
		private const int MCLASS_USER = 1;
		private const int GROUP_COMMUNITIES = 33;
		private const int MCLASS_PT_SUBPORTAL = 8;
		private const int E_INVALID_OBJECTID = -2147205114;
		/// <summary>
		/// Kept and stored as a plain number; nothing here checks its range.
		/// </summary>
		private int m_nSSOVendor;
		/// <summary>
		/// Both flags are persisted as 1 or 0 and read back as "greater than zero", so a stored 2
		/// loads as true and 0 or a negative value loads as false.
		/// </summary>
		private bool m_bGuestRedirectToLogin;
		private bool m_bRedirectOnLogout;
		/// <summary>
		/// Zero is the load default when the bag has no SUBPORTALID.
		/// </summary>
		private int m_nSubPortalID;
		/// <summary>
		/// Holds the opened user object rather than its ID; the ID is read back from it whenever
		/// the object is stored or exported.
		/// </summary>
		private IPTUser m_ptGuestUser = null;
		/// <summary>
		/// A new object starts with a fixed placeholder name and an empty description, and is
		/// marked dirty like every setter does.
		/// </summary>
		public PTGuestLogin(com.dalrilia.server.impl.core.IInternalManagedObjectServerContext sc, com.dalrilia.server.impl.core.InternalSession internalSession):base(sc, internalSession){
			SetName(NEW_GUESTLOGIN);
			SetDescription(EMPTY_STRING);
			SetDirty(true);
		}


		/// <summary>
		/// The base fields are handled first, then the five keys shared with the schema's
		/// GUESTUSERID through SUBPORTALID columns.
		/// </summary>
		public override void  Serialize(com.dalrilia.openfoundation.util.IXPPropertyBag spBag, bool bStoring){
			base.Serialize(spBag, bStoring);

			if (bStoring){
				int nID = m_ptGuestUser.GetObjectID();
				// Only the ID is written; on load it is reopened as a user object.
				PTBasePersist.PXINT_SAVE(spBag, GUESTUSERID, nID);
				PTBasePersist.PXINT_SAVE(spBag, SSOVENDOR, m_nSSOVendor);
				PTBasePersist.PXINT_SAVE(spBag, GUESTREDIRECTTOLOGIN, m_bGuestRedirectToLogin?1:0);
				PTBasePersist.PXINT_SAVE(spBag, REDIRECTONLOGOUT, m_bRedirectOnLogout?1:0);
				PTBasePersist.PXINT_SAVE(spBag, SUBPORTALID, m_nSubPortalID);
				((PTGuestLoginManager) GetSession().GetGuestLogins()).UpdateSubportalGuestLoginIDCache(m_nSubPortalID, GetObjectID());
			}
			else{
				// A bag without GUESTUSERID falls back to USERID_WORLD (2).
				int nGuestUserID = PTBasePersist.PXINT_LOAD(spBag, GUESTUSERID, USERID_WORLD);
				// The guest user is opened through a session obtained for USERID_PT, as
				// SetGuestUserID also does, rather than through this object's own session.
				IPTSession workSession = GetInternalSession().DangerousImpersonateUserLight(USERID_PT);
				try
				{
					m_ptGuestUser = ((IPTUser) workSession.GetUsers().Open(nGuestUserID, false));
				}
				catch (System.Exception)
				{
					logger.Warn("Invalid guest user id: " + nGuestUserID);
					m_ptGuestUser = ((IPTUser) workSession.GetUsers().Open(USERID_WORLD, false));
				}
				m_nSSOVendor = PTBasePersist.PXINT_LOAD(spBag, SSOVENDOR, 0);
				int nTemp = PTBasePersist.PXINT_LOAD(spBag, GUESTREDIRECTTOLOGIN, 0);
				m_bGuestRedirectToLogin = (nTemp > 0);
				nTemp = PTBasePersist.PXINT_LOAD(spBag, REDIRECTONLOGOUT, 0);
				m_bRedirectOnLogout = (nTemp > 0);
				m_nSubPortalID = PTBasePersist.PXINT_LOAD(spBag, SUBPORTALID, 0);
			}
		}


		/// <summary>
		/// Both the lock and the conversion run inside the try, so any failure is logged with the
		/// config bag in its description and rethrown.
		/// </summary>
		public override IPTMigrationElement Export(com.dalrilia.openfoundation.util.IXPPropertyBag pMigrationConfigBag){
						try
			{
				lock (this.GetSynchronizeLock())
				{
					IPTMigrationElement spMigrationElement = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					bool bNewObject = true;
					// The basic fields go out before the PTGUESTLOGIN complex element, and
					// BeginComplexElement must be paired with the EndComplexElement below.
					ExportBasic(spMigrationElement, pMigrationConfigBag);
					spMigrationElement.BeginComplexElement(MCLASS_PT_GUESTLOGIN, bNewObject);
					int nID = m_ptGuestUser.GetObjectID();
					// The guest user and the sub-portal are written as references (group, class,
					// ID) instead of bare integers; the numeric fields use plain PXINT_SAVE.
					MigrationReference vRef_0 = new MigrationReference(GROUP_USERSANDGROUPS, MCLASS_USER, nID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spMigrationElement, GUESTUSERID, vRef_0);
					MigrationHelpers.PXINT_SAVE(spMigrationElement, SSOVENDOR, m_nSSOVendor);
					MigrationHelpers.PXINT_SAVE(spMigrationElement, GUESTREDIRECTTOLOGIN, m_bGuestRedirectToLogin?1:0);
					MigrationHelpers.PXINT_SAVE(spMigrationElement, REDIRECTONLOGOUT, m_bRedirectOnLogout?1:0);
					MigrationReference vRef_1 = new MigrationReference(GROUP_COMMUNITIES, MCLASS_PT_SUBPORTAL, m_nSubPortalID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spMigrationElement, SUBPORTALID, vRef_1);
					spMigrationElement.EndComplexElement(MCLASS_PT_GUESTLOGIN);
					return spMigrationElement;
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.Export", "pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}

		
		/// <summary>
		/// Both arguments are asserted non-null before the lock is taken; an assertion failure goes
		/// through the same log-and-wrap path as other errors.
		/// </summary>
		public override void  Import(IPTMigrationElement spME, com.dalrilia.openfoundation.util.IXPPropertyBag pMigrationConfigBag){
			try
			{
				XPAssert.AssertArgumentNotNull("Invalid migration element object passed in to Import", spME);
				XPAssert.AssertArgumentNotNull("Invalid property bag object passed in to Import", pMigrationConfigBag);
				lock (this.GetSynchronizeLock())
				{
					bool bImportedOverExisitingTarget = false;
					// The basic fields come first, mirroring Export's order.
					ImportBasic(spME, pMigrationConfigBag);
					spME.BeginComplexElement(MCLASS_PT_GUESTLOGIN, bImportedOverExisitingTarget);
					MigrationReference vRef_0 = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, GUESTUSERID);
					int nID = vRef_0.GetObjectID();
					// Unlike Serialize and SetGuestUserID, this opens the user with the caller's
					// own session and has no fallback user, so a failed open ends the import with
					// a wrapped exception.
					m_ptGuestUser = ((IPTUser) GetInternalSession().GetSession().GetUsers().Open(nID, false));
					m_nSSOVendor = MigrationHelpers.PXINT_LOAD(spME, SSOVENDOR, 0);
					int nTemp = MigrationHelpers.PXINT_LOAD(spME, GUESTREDIRECTTOLOGIN, 0);
					m_bGuestRedirectToLogin = (nTemp > 0);
					nTemp = MigrationHelpers.PXINT_LOAD(spME, REDIRECTONLOGOUT, 0);
					m_bRedirectOnLogout = (nTemp > 0);
					MigrationReference vRef_1 = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, SUBPORTALID);
					// The sub-portal ID is taken from the imported reference's object ID as it
					// stands.
					m_nSubPortalID = vRef_1.GetObjectID();
					spME.EndComplexElement(MCLASS_PT_GUESTLOGIN);
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.Import", "spME", spME, "pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public override int GetClassID(){
			try
			{
				return CLS_GUESTLOGIN;
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.GetClassID");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		/// <summary>
		/// Reads the name from the held user object; any failure from that object is logged and
		/// rethrown wrapped.
		/// </summary>
		public virtual System.String GetGuestUserName(){
			try
			{
				return m_ptGuestUser.GetLoginName();
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.GetGuestUserName");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual int GetGuestUserID(){
			try
			{
				return m_ptGuestUser.GetObjectID();
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.GetGuestUserID");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}

		
		/// <summary>
		/// A zero ID is refused with E_INVALID_OBJECTID before any user is opened. If Open fails,
		/// the previous user is kept and the dirty flag is not set, because the assignment and
		/// SetDirty come after it.
		/// </summary>
		public virtual void  SetGuestUserID(int nGuestUserID){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					if (0 == nGuestUserID){
						ThrowException("Error: Invalid Guest User ID: " + nGuestUserID, E_INVALID_OBJECTID);
					}
					
					IPTSession workSession = GetInternalSession().DangerousImpersonateUserLight(USERID_PT);
					m_ptGuestUser = ((IPTUser) workSession.GetUsers().Open(nGuestUserID, false));
					SetDirty(true);
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.SetGuestUserID", "nGuestUserID", nGuestUserID);
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual int GetSSOVendor(){
			try
			{
				return m_nSSOVendor;
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.GetSSOVendor");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		/// <summary>
		/// Like every setter here, this changes the field and calls SetDirty under the same lock,
		/// so both happen together.
		/// </summary>
		public virtual void  SetSSOVendor(int nSSOVendor){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					m_nSSOVendor = nSSOVendor;
					SetDirty(true);
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.SetSSOVendor", "nSSOVendor", nSSOVendor);
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual bool GetGuestRedirectToLogin(){
			try
			{
				return m_bGuestRedirectToLogin;
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.GetGuestRedirectToLogin");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual void  SetGuestRedirectToLogin(bool bToLogin){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					m_bGuestRedirectToLogin = bToLogin;
					SetDirty(true);
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.SetGuestRedirectToLogin", "bToLogin", bToLogin);
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual bool GetRedirectOnLogout(){
			try
			{
				return m_bRedirectOnLogout;
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.GetRedirectOnLogout");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual void  SetRedirectOnLogout(bool bToLogin){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					m_bRedirectOnLogout = bToLogin;
					SetDirty(true);
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.SetRedirectOnLogout", "bToLogin", bToLogin);
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		public virtual int GetSubPortalID(){
			try
			{
				return m_nSubPortalID;
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.GetSubPortalID");
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}


		/// <summary>
		/// Only the field changes here; the manager's sub-portal cache is updated when the object
		/// is next stored through Serialize.
		/// </summary>
		public virtual void  SetSubPortalID(int nSubPortalID){
			try
			{
				lock (this.GetSynchronizeLock())
				{
					m_nSubPortalID = nSubPortalID;
					SetDirty(true);
				}
			}
			catch (System.Exception spExc)
			{
				String sFuncDesc = Global.DescribeFuncForError(spExc, "PTGuestLogin.SetSubPortalID", "nSubPortalID", nSubPortalID);
				logger.Warn(spExc, sFuncDesc);
				throw XPException.GetInstance(sFuncDesc, spExc);
			}
		}

		/// <summary>
		/// One static logger is shared by all instances.
		/// </summary>
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTGuestLogin));
	}
}
