/*
 * Represents a portal user as a stored object that can be locked. Serialize moves the user's
 * fields to and from a property bag. Export and Import carry the same fields through a migration
 * element, plus group, My Page, preference, community and lock data. The getters and setters work
 * under the object's synchronize lock, and every setter marks the object dirty. Passwords stay in
 * plain text in memory and are encrypted, keyed by the login name or the numeric user name, only
 * when stored, exported or read through the encrypted getters. Static helpers work directly on the
 * database through an InternalSession to change credentials under an object lock, lock and unlock
 * accounts with auditing, and check group membership, using a shared timed cache for the
 * Administrators group.
 */
using System;

using com.dalrilia.openfoundation.security;
using com.dalrilia.openfoundation.util;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.admin;

using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.users
{
	/// <summary>
	/// The User class.
	/// </summary>
	sealed public class PTUser : PTBaseObject, IPTUser
	{
		/// <summary>
		/// Upper bound on the length of a numeric user name or numeric password, checked by
		/// ValidateNumericString. It is also the limit on the encrypted numeric password that
		/// ChangeNumericPassword writes, and the length check in ChangeNumericUserName.
		/// </summary>
		private const int MAX_NUMERIC_STORESIZE = 255;
		/// <summary>
		/// Upper bound on the encrypted form of a password. ChangePassword refuses a new password
		/// whose encrypted text is longer, even when the plaintext passed ValidatePassword.
		/// </summary>
		private const int MAX_PASSWORD_STORESIZE = 50;
		/// <summary>
		/// Plaintext length limit enforced by ValidatePassword: a 20-character password passes, a
		/// 21-character one is rejected.
		/// </summary>
		private const int MAX_PASSWORD_MAXLENGTH = 20;
		/// <summary>
		/// Number of random digits GetUniqueNumericUserName appends after the object ID.
		/// </summary>
		private const int NUMERIC_USERNAME_LEN = 4;

		/// <summary>
		/// Lifetime of the Administrators group membership cache in IsUserInGroupHierarchical. Once
		/// 120000 ms have passed since the last reload, the next Administrators check clears the
		/// table and reloads it from the database.
		/// </summary>
		private const int ADMINISTRATORS_GROUP_CACHE_EXPIRATION_MS = 120000;			// 2 mins
		/// <summary>
		/// Guards both the cache table and its timestamp. Every reload and lookup happens under
		/// this lock, so a check never reads a half-filled table.
		/// </summary>
		private static readonly object g_AdministratorsGroupCacheLock = new Object();
		/// <summary>
		/// Starts two expiration periods in the past, so the first Administrators check after
		/// startup always finds the cache stale and fills it. DirtyAdministratorsGroupCache resets
		/// it to a value computed the same way.
		/// </summary>
		private static XPDateTime g_xpdtAdministratorsGroupCacheLastModified = new XPDateTime(XPSystem.GetCurrentTimeMilliSec() - 2 * ADMINISTRATORS_GROUP_CACHE_EXPIRATION_MS);
		/// <summary>
		/// Holds the user IDs found in the Administrators group at the last reload. Only the keys
		/// are consulted; each value is simply the group ID.
		/// </summary>
		private static readonly XPHashtable g_xphtAdministratorsGroupCache = new XPHashtable();

		private static readonly OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTUser));

		/// <summary>
		/// Lock description used when SetLockedStatus locks an account. ImportLockInfo also uses it
		/// as the default when an imported lock carries no description.
		/// </summary>
		public const String ADMIN_DISABLED_USER_MSG = "An administrator manually locked this account.";
		public const String AGENT_DISABLED_USER_MSG = "This user has been locked by a User Synchronization Job.";
		public const String MAX_RETRY_DISABLED_USER_MSG = "This user has had too many bad logon attempts.";

		/// <summary>
		/// Authentication source ID. Source 1 enables the locally kept password (the PASSWORD key,
		/// SetPassword, ChangePassword) and disables the external auth user name accessors; any
		/// other value does the reverse.
		/// </summary>
		private int m_nAuthSourceID;
		private int m_nDefaultProfileID;
		/// <summary>
		/// External authentication user name. GetAuthenticationUser and SetAuthenticationUser
		/// refuse access while the source is 1.
		/// </summary>
		private String m_strAuthUserName;
		private String m_strUniqueAuthName;
		/// <summary>
		/// Mapping name. When it is empty at store or export time, it is filled with the login name
		/// and kept on the object.
		/// </summary>
		private String m_strMappingAuthName;
		/// <summary>
		/// Login name. It is the encryption key for the password and the source of the NAMECRC_A
		/// and NAMECRC_B values, so changing it affects both on the next store.
		/// </summary>
		private String m_strLoginName;
		/// <summary>
		/// User type. IsGuestUser compares it with the guest type constant.
		/// </summary>
		private int m_nUserType;
		/// <summary>
		/// Plaintext password, held only in memory. It is encrypted with the login name when
		/// written by Serialize or Export or returned by GetEncryptedPassword.
		/// </summary>
		private String m_strPassword;
		/// <summary>
		/// Numeric user name. It must pass IsUniqueNumericUserName when set, and it is the
		/// encryption key for the numeric password.
		/// </summary>
		private String m_strNumericUserName;
		/// <summary>
		/// Plaintext numeric password. It is encrypted with the numeric user name, so it is only
		/// written once a numeric user name exists.
		/// </summary>
		private String m_strNumericPassword;
		/// <summary>
		/// Personal information bag. It is written under PERSONALINFO only when it holds at least
		/// one entry.
		/// </summary>
		private IXPPropertyBag m_PersonalInformationBag;

		/// <summary>
		/// Constructor for PTUser.
		/// </summary>
		/// <param name="sc">IInternalManagedObjectServerContext
		/// </param>
		/// <param name="internalSession"></param>
		public PTUser(IInternalManagedObjectServerContext sc, InternalSession internalSession)
			: base(sc, internalSession)
		{
			// Strings start empty rather than null, so Serialize and Export can test Length
			// directly, and the storing path can detect a missing login or mapping name and fill
			// it in.
			m_strAuthUserName = "";
			m_strUniqueAuthName = "";
			m_strMappingAuthName = "";
			m_strLoginName = "";
			m_strPassword = "";
			m_strNumericUserName = "";
			m_strNumericPassword = "";
			m_nUserType = 0;

			// A new user starts on authentication source 1, so it keeps a local password until
			// SetAuthenticationSourceID moves it to another source.
			SetName("New User");
			m_nAuthSourceID = 1;
			m_nDefaultProfileID = 3;

			m_PersonalInformationBag = PortalObjectsFactory.CreatePropertyBag();
		}
		/// <summary>
		/// Get function.
		/// </summary>
		public override void Serialize(IXPPropertyBag bag, bool bStoring)
		{
			// The base class handles the common object fields first; the user-specific keys are
			// then added to, or read from, the same bag.
			base.Serialize(bag, bStoring);

			if (bStoring)
			{
				PTBasePersist.PXINT_SAVE(bag, "AUTHSOURCEID", m_nAuthSourceID);
				PTBasePersist.PXSTRING_SAVE(bag, "AUTHUSERNAME", m_strAuthUserName);
				PTBasePersist.PXSTRING_SAVE(bag, "AUTHUNIQUENAME", m_strUniqueAuthName);

				// An empty login name falls back to the object name, and an empty mapping name
				// then falls back to that login name. Both defaults are written back into the
				// fields, so storing changes the object itself. Example: a user named Ann with no
				// login name stores Ann under both LOGINNAME and MAPPINGAUTHNAME.
				if (m_strLoginName.Length == 0)
					m_strLoginName = GetName();
				PTBasePersist.PXSTRING_SAVE(bag, "LOGINNAME", m_strLoginName);
				
				if (m_strMappingAuthName.Length == 0)
					m_strMappingAuthName = m_strLoginName;
				PTBasePersist.PXSTRING_SAVE(bag, "MAPPINGAUTHNAME", m_strMappingAuthName);

				// The login name is stored as a 64-bit CRC split into two ints, computed from the
				// canonical form. Lookups by name, such as AuthenticatePassword and
				// CaseInsensitiveNameQuery, therefore ignore case and slash direction.
				XPCRC.XPCRCValue crc = GetUserNameCRC(ConvertToStandardUserName(m_strLoginName));
				PTBasePersist.PXINT_SAVE(bag, "NAMECRC_A", crc.m_crcA);
				PTBasePersist.PXINT_SAVE(bag, "NAMECRC_B", crc.m_crcB);

				// Only source 1 keeps a local password, so other sources write no PASSWORD key.
				// The login name is the key, which is why the login-name fallback above has to run
				// first.
				if (m_nAuthSourceID == 1)
				{
					String encryptedPassword = EncryptPassword(m_strPassword, m_strLoginName);
					PTBasePersist.PXSTRING_SAVE(bag, "PASSWORD", encryptedPassword);
				}
				
				PTBasePersist.PXINT_SAVE(bag, "USERTYPE", m_nUserType);

				// ---- is NUMERIC PASSWORD MANDATORY?
				IPTServerContext sc = this;
				IPTSession pS = GetSession();
				// A nonzero value of this session setting makes a numeric user name mandatory for
				// newly created users.
				int nDefaultLockState = XPConvert.ToInteger(pS.GetSettingsAsInt(PT_SESSION_SETTINGS.PT_SESSION_AUTOASSIGNNUMERICAUTH));
				bool bRequireNumericPassword = (nDefaultLockState != 0) ? true : false;
				// Auto-generation only runs for an object still in the newly created lock state
				// that has no numeric user name yet. Existing users keep what they have, and an
				// empty numeric name is simply not written.
				if (sc.GetLockState() == PT_LOCKSTATES.PT_NEWLYCREATED && bRequireNumericPassword && m_strNumericUserName.Length == 0)
				{
					// ---- auto-create numeric username
					InternalSession spInternalSessionCopy = GetInternalSession();
					bool bCreatedNumericPasswordSuccessfully = false;
					int nMaxAttempts = 1000;
					// Each attempt builds a candidate from the object ID plus random digits and
					// asks the database whether it is taken. The loop stops at the first free
					// candidate or after 1000 tries.
					for (int iAttempt = 0; iAttempt < nMaxAttempts && !bCreatedNumericPasswordSuccessfully; iAttempt++)
					{
						// ---- generate a new numeric username and check if it's unique
						m_strNumericUserName = GetUniqueNumericUserName(GetObjectID());
						if (IsUniqueNumericUserName(spInternalSessionCopy, m_strNumericUserName, m_strLoginName, null))
							bCreatedNumericPasswordSuccessfully = true;
					}
					if (!bCreatedNumericPasswordSuccessfully)
					{
						ThrowException(Global.ReplaceTokens("PTUser.Serialize(): Could not create a unique numeric username for user '{0)'.", m_strLoginName), PT_RESULTCODES.PT_E_FAIL);
					}

					PTBasePersist.PXSTRING_SAVE(bag, "NUMUSERNAME", m_strNumericUserName);
				}
				else if (m_strNumericUserName.Length > 0)
				{
					PTBasePersist.PXSTRING_SAVE(bag, "NUMUSERNAME", m_strNumericUserName);
				}
				// The numeric password is written only when both it and the numeric user name are
				// non-empty, because the name is its encryption key.
				if (m_strNumericPassword.Length > 0 && m_strNumericUserName.Length > 0)
				{
					String encryptedNumericPassword = EncryptPassword(m_strNumericPassword, m_strNumericUserName);
					PTBasePersist.PXSTRING_SAVE(bag, "NUMPASSWORD", encryptedNumericPassword);
				}

				if (m_PersonalInformationBag.GetCount() > 0)
				{
					PTBasePersist.PXPROPERTYBAG_SAVE(bag, "PERSONALINFO", m_PersonalInformationBag);
				}

				PTBasePersist.PXINT_SAVE(bag, "DEFAULTPROFILE", m_nDefaultProfileID);
			}
			else
			{
				// On load, keys fall back to neutral defaults. A missing AUTHSOURCEID becomes 0
				// here, not the constructor's 1, so such a bag loads as a user without a local
				// password.
				m_nAuthSourceID = PTBasePersist.PXINT_LOAD(bag, "AUTHSOURCEID", 0);
				m_strAuthUserName = PTBasePersist.PXSTRING_LOAD(bag, "AUTHUSERNAME", "");
				m_strUniqueAuthName = PTBasePersist.PXSTRING_LOAD(bag, "AUTHUNIQUENAME", "");

				m_strMappingAuthName = PTBasePersist.PXSTRING_LOAD(bag, "MAPPINGAUTHNAME", "");
				// LOGINNAME must be read before PASSWORD, because the stored password is decrypted
				// with the login name.
				m_strLoginName = PTBasePersist.PXSTRING_LOAD(bag, "LOGINNAME", "");

				// The password is cleared first, so a user of another source does not keep a
				// plaintext value from an earlier state.
				m_strPassword = "";
				if (m_nAuthSourceID == 1)
				{
					String strEncryptedPassword = PTBasePersist.PXSTRING_LOAD(bag, "PASSWORD", "");
					// A password that cannot be decrypted aborts the whole load with a wrapped
					// failure instead of leaving the user partly read.
					try
					{
						 m_strPassword = DecryptPassword(strEncryptedPassword, m_strLoginName);
					}
						catch (Exception e)
					{
						throw ThrowException(e, "Error loading user object. Encrypted password is invalid.", PT_RESULTCODES.PT_E_FAIL);
					}
				}
				
				m_nUserType = PTBasePersist.PXINT_LOAD(bag, "USERTYPE", 0);
				// The numeric user name is read before the numeric password because it is the
				// decryption key. An absent or empty NUMPASSWORD yields an empty numeric password.
				m_strNumericUserName = PTBasePersist.PXSTRING_LOAD(bag, "NUMUSERNAME", "");

				String encryptedNumericPassword = PTBasePersist.PXSTRING_LOAD(bag, "NUMPASSWORD", "");
				if (encryptedNumericPassword.Length > 0)
					m_strNumericPassword = DecryptPassword(encryptedNumericPassword, m_strNumericUserName);
				else
					m_strNumericPassword = "";

				// Existing entries are removed before loading, so entries from an earlier state do
				// not linger in the bag.
				m_PersonalInformationBag.RemoveAll();
				m_PersonalInformationBag = PTBasePersist.PXPROPERTYBAG_LOAD(bag, "PERSONALINFO", m_PersonalInformationBag);
			}
		}
		public override int GetClassID()
		{
			try
			{
				return PT_CLASSIDS.PT_USER_ID;
			}
			catch (Exception exception)
			{
				// Most public instance members share this handler: describe the method and its
				// arguments, log a warning, and rethrow as an XPException that wraps the original.
				// Errors raised inside, including ThrowException results, therefore reach callers
				// wrapped.
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetClassID");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.  Retrieves the PropertyBag for the user's personal information.
		/// </summary>
		/// <returns>IXPPropertyBag</returns>
		public IXPPropertyBag GetPersonalInformation()
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					// The live bag is returned, not a copy, so the object is marked dirty on every
					// call in case the caller edits it. Serialize later stores whatever the bag
					// then holds.
					SetDirty(true);

					return m_PersonalInformationBag;
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetPersonalInformation");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>IPTQueryResult</returns>
		public IPTQueryResult QueryUserGroups()
		{
			try
			{
				// This call always fails. The exception is caught by the handler below and
				// rethrown wrapped, with the deprecated result code carried by the inner
				// exception.
				throw ThrowException("PTUser.QueryUserGroups() is deprecated.  Use QueryFlattenedGroups() or QueryDirectGroups instead.", PT_RESULTCODES.PT_E_METHODDEPRECATED);
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.QueryUserGroups");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>int</returns>
		public int GetAuthenticationSourceID()
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					return m_nAuthSourceID;
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetAuthenticationSourceID");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="nAuthSourceID"></param>
		public void SetAuthenticationSourceID(int nAuthSourceID)
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					// Negative IDs skip both checks and are stored as given. Zero and positive IDs
					// must name a valid authentication source.
					if (nAuthSourceID >= 0)
					{
						if (PTAuthSource.IsValidAuthSource(GetInternalSession().GetSession(), nAuthSourceID) == false)
						{
							throw ThrowException(Global.ReplaceTokens("Bad authentication source: {0}.", nAuthSourceID), PT_RESULTCODES.PT_E_INVALIDARG);
						}

						IPTServerContext sc = GetServerContext();
						if (sc != null)
						{
							int iUser = GetObjectID();
							// Object IDs 1 through 99 are treated as built-in users whose source
							// cannot change, the same range CheckForIntrinsicUserSpecialCase
							// refuses.
							if (iUser >= 1 && iUser <= 99)
							{
								throw ThrowException("Cannot modify built-in user.", PT_RESULTCODES.PT_E_ACCESSDENIED);
							}
						}
					}

					m_nAuthSourceID = nAuthSourceID;
					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetAuthenticationSourceID", "nAuthSourceID", nAuthSourceID);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>String</returns>
		public String GetAuthenticationUser()
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					// Under source 1 the login name plays this role, so reading the external auth
					// user name fails with access denied.
					CheckForDalriliaAuthSource();

					return m_strAuthUserName;
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetAuthenticationUser");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="strAuthUserName"></param>
		public void SetAuthenticationUser(String strAuthUserName)
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					// The checks run in order: source 1 is refused first, then built-in users. A
					// built-in user on source 1 therefore reports the authentication-source error.
					CheckForDalriliaAuthSource();

					CheckForIntrinsicUserSpecialCase();

					m_strAuthUserName = strAuthUserName;
					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetAuthenticationUser", "strAuthUserName", strAuthUserName);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>String</returns>
		public String GetMappingAuthName()
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					return m_strMappingAuthName;
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetMappingAuthName");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="strMappingAuthName"></param>
		public void SetMappingAuthName(String strMappingAuthName)
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					// Built-in users, object IDs 1 through 99, cannot have their mapping name
					// changed.
					CheckForIntrinsicUserSpecialCase();

					m_strMappingAuthName = strMappingAuthName;
					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetMappingAuthName", "strMappingAuthName", strMappingAuthName);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>String</returns>
		public String GetUniqueAuthName()
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					return m_strUniqueAuthName;
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetUniqueAuthName");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="strUniqueAuthName"></param>
		public void SetUniqueAuthName(String strUniqueAuthName)
		{
			try
			{
				// The built-in user check runs before the synchronize lock is taken; it only reads
				// the object ID.
				CheckForIntrinsicUserSpecialCase();

				lock(this.GetSynchronizeLock())
				{
					m_strUniqueAuthName = strUniqueAuthName;
					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetUniqueAuthName", "strUniqueAuthName", strUniqueAuthName);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>String</returns>
		public String GetLoginName()
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					return m_strLoginName;
				}	
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetLoginName");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}

		public void SetLoginName(String strLoginName)
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					// There is no validation or uniqueness check here. Because the login name keys
					// the password, the in-memory plaintext is encrypted under the new name on the
					// next Serialize or Export.
					m_strLoginName = strLoginName;
					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetLoginName", "strLoginName", strLoginName);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}

		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>boolean</returns>
		public bool IsGuestUser()
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					// Guest status comes only from the stored user type, not from the object ID.
					return (m_nUserType == PT_USER_TYPES.PT_USER_TYPE_GUEST);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.IsGuestUser");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>int</returns>
		public int GetUserType()
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					return m_nUserType;
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetUserType");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="nUserType"></param>
		public void SetUserType(int nUserType)
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					// Any int is accepted as the user type.
					m_nUserType = nUserType;
					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetUserType", "nUserType", nUserType);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>String</returns>
		public String GetNumericUserName()
		{
			try
			{
				CheckSessionAvailable();

				lock(this.GetSynchronizeLock())
				{
					return m_strNumericUserName;
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetNumericUserName");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="strNumericUserName"></param>
		public void SetNumericUserName(String strNumericUserName)
		{
			try
			{
				CheckSessionAvailable();

				lock(this.GetSynchronizeLock())
				{
					// The value must be a non-empty digit string of at most 255 characters before
					// the database uniqueness lookup runs.
					ValidateNumericString(strNumericUserName);

					// The object name, not m_strLoginName, is passed as the second lookup
					// parameter.
					String strLoginName = GetName();

					if (IsUniqueNumericUserName(GetInternalSession(), strNumericUserName, strLoginName, null) == false)
					{
						ThrowException("NumericUserName is not unique", PT_RESULTCODES.PT_E_NUM_AUTH_NONUNIQUE_USERNAME);
					}

					// Nothing is re-encrypted at this point. The plaintext numeric password stays
					// in memory, and Serialize encrypts it under the new name.
					m_strNumericUserName = strNumericUserName;
					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetNumericUserName", "strNumericUserName", strNumericUserName);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>String</returns>
		public String GetEncryptedPassword()
		{

			try
			{
				CheckSessionAvailable();

				lock(this.GetSynchronizeLock())
				{
					// The encrypted text is computed fresh from the plaintext and the current
					// login name on each call; it is not read from storage.
					String strEncryptedPassword = EncryptPassword(m_strPassword, m_strLoginName);
					return strEncryptedPassword;
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetEncryptedPassword");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="strEncryptedPassword"></param>
		public void SetEncryptedPassword(String strEncryptedPassword)
		{
			try
			{
				CheckSessionAvailable();

				// Must be administrator.
				if (IsUserInGroupHierarchical(GetInternalSession(), GetInternalSession().GetSessionInfo().GetCurrentUserID(), PT_INTRINSICS.PT_USERGROUP_SYSADMINS) == false)
				{
					ThrowException("PTUser.SetEncryptedPassword(): Must be a member of Administrators group to set encrypted password.", PT_RESULTCODES.PT_E_ACCESSDENIED);
				}

				lock(this.GetSynchronizeLock())
				{
					// Decryption uses the current login name as key, so the text must have been
					// encrypted under that same name. Bad text fails, and the failure is wrapped
					// by the handler below.
					m_strPassword = DecryptPassword(strEncryptedPassword, m_strLoginName);
					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetEncryptedPassword");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="strPassword"></param>
		public void SetPassword(String strPassword)
		{
			try
			{
				CheckSessionAvailable();

				CheckForNoWriteLock(true);

				lock(this.GetSynchronizeLock())
				{
					// Only source 1 keeps a local password, so for any other source the call fails
					// with access denied.
					if (m_nAuthSourceID != 1)
					{
						ThrowException("DALRILIA authentication not in use.", PT_RESULTCODES.PT_E_ACCESSDENIED);
					}

					// Length and control-character rules apply to the plaintext here. The limit on
					// the encrypted size is checked only by ChangePassword.
					ValidatePassword(strPassword);

					m_strPassword = strPassword;

					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetPassword");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
        /// <summary>
		/// Get function.
		/// </summary>
		/// <returns>boolean</returns>
		public bool GetLockedStatus()
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
                    int nUserID = GetObjectID();
                    InternalSession spIS = GetInternalSession();

                    // Locked status is read from the database, not from a field: any row returned
                    // for this user ID counts as locked, and no row counts as unlocked.
                    string strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.LOOKUP_LOCKED_STATUS_BY_ID);
                    IOKDBCursor spCursor = spIS.CreateCursor(strQuery);
			        spCursor.SetInt(0, nUserID);
			        IOKDBResultSet spResultSet = spCursor.Open(1);
			        if (spResultSet.IsEmpty())
                    {
                        return false;
                    }
                    else
	                {
                        return true;
                    }
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetLockedStatus");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="bLocked"></param>
		public void SetLockedStatus(bool bLocked)
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					CheckSessionAvailable();
            
                    InternalSession spIS = GetInternalSession();
                    int nUserID = GetObjectID();

                    // Locking uses the administrator message with a lock that does not expire. The
                    // static helpers add the guest and current-user checks and skip an already
                    // locked account. Neither branch sets the dirty flag, since the change goes
                    // straight to the database.
                    if (bLocked)
                    {
                        LockUserAccount(nUserID, PTUser.ADMIN_DISABLED_USER_MSG, false, spIS);
                    }
                    else
                    {
                        UnlockUserAccount(nUserID, spIS);
                    }
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetLockedStatus", "bLocked", bLocked);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>int</returns>
		public int GetDefaultProfile()
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					return m_nDefaultProfileID;
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetDefaultProfile");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="nDefaultProfileID"></param>
		public void SetDefaultProfile(int nDefaultProfileID)
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					IPTServerContext sc = GetServerContext();
					// The built-in user check only runs when a server context exists.
					if (sc != null)
					{
						CheckForIntrinsicUserSpecialCase();
					}
					
					m_nDefaultProfileID = nDefaultProfileID;
					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetDefaultProfile", "nDefaultProfileID",nDefaultProfileID);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="strNumericPassword"></param>
		public void SetNumericPassword(String strNumericPassword)
		{
			try
			{
				CheckSessionAvailable();

				CheckForNoWriteLock(true);

				lock(this.GetSynchronizeLock())
				{
					// The same digit rules as the numeric user name apply here; no uniqueness
					// check is made for a password.
					ValidateNumericString(strNumericPassword);

					m_strNumericPassword = strNumericPassword;
					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetNumericPassword");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>String</returns>
		public String GetEncryptedNumericPassword()
		{
			try
			{
				CheckSessionAvailable();

				lock(this.GetSynchronizeLock())
				{
					// Encrypted with the numeric user name, the same key Serialize and Export use.
					String strEncryptedNumericPassword = EncryptPassword(m_strNumericPassword, m_strNumericUserName);
					return strEncryptedNumericPassword;
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.GetEncryptedNumericPassword");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Set function.
		/// </summary>
		/// <param name="strEncryptedPassword"></param>
		public void SetEncryptedNumericPassword(String strEncryptedPassword)
		{
			try
			{
				CheckSessionAvailable();

				// Must be administrator.
				if (IsUserInGroupHierarchical(GetInternalSession(), GetInternalSession().GetSessionInfo().GetCurrentUserID(), PT_INTRINSICS.PT_USERGROUP_SYSADMINS) == false)
				{
					ThrowException("Error in PTUser.SetEncryptedNumericPassword(). Must be a member of Administrators group to set encrypted numeric password.", PT_RESULTCODES.PT_E_ACCESSDENIED);
				}

				lock(this.GetSynchronizeLock())
				{
					// Decrypted with the current numeric user name. When both the name and the
					// password change, the name has to be set first for this to match.
					m_strNumericPassword = DecryptPassword(strEncryptedPassword, m_strNumericUserName);
					SetDirty(true);
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.SetEncryptedNumericPassword");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>IPTQueryResult</returns>
		public IPTQueryResult QueryFlattenedGroups()
		{
			try
			{
				CheckSessionAvailable();

				int nUserID = GetObjectID();
				InternalSession spInternalSession = GetInternalSession();

				// Delegates to the static InternalQueryFlattenedGroups, which callers holding only
				// a user ID and a session can also use.
				IPTQueryResult spQueryResult = InternalQueryFlattenedGroups(nUserID, spInternalSession);
				
				return spQueryResult;
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.QueryFlattenedGroups");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}

		/// <summary>
		/// Get function.
		/// </summary>
		/// <returns>IPTQueryResult</returns>
		public IPTQueryResult QueryDirectGroups()
		{
			try
			{
				// Includes both dynamic and static direct memberships.
				return this.QueryDirectGroups(true,true);
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.QueryDirectGroups");
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}

		/// <summary>
		/// Get function.
		/// </summary>
		/// <param name="bIncludeDynamicMemberships"></param>
		/// <param name="bIncludeStaticMemberships"></param>
		/// <returns>IPTQueryResult</returns>
		public IPTQueryResult QueryDirectGroups(bool bIncludeDynamicMemberships, bool bIncludeStaticMemberships)
		{
			try
			{
				CheckSessionAvailable();

				int nUserID = ((IPTServerContext)GetServerContext()).GetObjectID();
				InternalSession spInternalSession = GetInternalSession();

				// Every result has the same three columns: object ID, name, and the localization
				// flag.
				int[] anProperties = new int[] {PT_PROPIDS.PT_PROPID_OBJECTID, PT_PROPIDS.PT_PROPID_NAME, PT_PROPIDS.PT_PROPID_ISLOCALIZED};

				// Asking for neither kind of membership returns an empty result without touching
				// the database.
				if (!bIncludeDynamicMemberships && !bIncludeStaticMemberships)
				{
					IPTQueryResult spQueryResult = new PTQueryResult(anProperties, (object[][]) null);
					return spQueryResult;
				}

				IOKDBCursor spCursor;
				String strQuery;


				// When both kinds are wanted, the plain direct-groups query is used. For one kind,
				// a second query takes the static and dynamic flags as 1/0 parameters. Example:
				// static only binds (userID, 1, 0), which is the call Export makes.
				if (bIncludeDynamicMemberships && bIncludeStaticMemberships)
				{
					strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.QUERY_DIRECT_USERGROUPS);
					spCursor = spInternalSession.CreateCursor(strQuery);
					spCursor.SetInt(0, nUserID);
				}
				else
				{
					strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.QUERY_DYNAMIC_USERGROUPS);
					spCursor = spInternalSession.CreateCursor(strQuery);
					spCursor.SetInt(0, nUserID);
					spCursor.SetInt(1, bIncludeStaticMemberships ? 1 : 0);
					spCursor.SetInt(2, bIncludeDynamicMemberships ? 1 : 0);
				}
				IOKDBResultSet spResultSet = spCursor.Open(-1);
				// Rows are inverted into the portal's array layout and the name column is
				// localized before being wrapped in a query result.
				object[][] anResultSet = Global.InvertToPortalResultSet(spResultSet);
				PTLocalizedStrings.LocalizeColumnInArray(anResultSet, 2, 0, 2, 1, spInternalSession);

				IPTQueryResult spQueryResult2 = new PTQueryResult(anProperties, 1, anResultSet, true);
				return spQueryResult2;
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.QueryDirectGroups","bIncludeDynamicMemberships", bIncludeDynamicMemberships,"bIncludeStaticMemberships", bIncludeStaticMemberships);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}

		public override IPTMigrationElement Export(IXPPropertyBag spMigrationConfigBag)
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					// The synchronize lock is held throughout. Elements are written in a fixed
					// order that Import reads back: basic data, then a PTUSER complex element with
					// the user fields, groups, My Pages, preferences, communities and lock info.
					IPTMigrationElement spME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					bool bLoading = true;

					//Export the base link data
					ExportBasic(spME, spMigrationConfigBag);

					spME.BeginComplexElement("PTUSER", bLoading);

					// The authentication source is exported as a reference resolved by UUID, so
					// its ID can map to a different object on the destination.
					MigrationReference spAuthSource = new MigrationReference();
					spAuthSource.SetDependencyType(PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_BY_UUID);
					spAuthSource.SetClassID(PT_CLASSIDS.PT_AUTHSOURCE_ID);
					spAuthSource.SetObjectID(m_nAuthSourceID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "AUTHSOURCEID", spAuthSource);

					MigrationHelpers.PXSTRING_SAVE(spME, "AUTHUSERNAME", m_strAuthUserName);
					MigrationHelpers.PXSTRING_SAVE(spME, "AUTHUNIQUENAME", m_strUniqueAuthName);

					// Same defaults as Serialize: empty login and mapping names are filled in and
					// kept on the object.
					if (0 == m_strLoginName.Length)
					{
						m_strLoginName = GetName();
					}
					if (0 == m_strMappingAuthName.Length)
					{
						m_strMappingAuthName = m_strLoginName;
					}

					MigrationHelpers.PXSTRING_SAVE(spME, "MAPPINGAUTHNAME", m_strMappingAuthName);
					MigrationHelpers.PXSTRING_SAVE(spME, "LOGINNAME", m_strLoginName);

					XPCRC.XPCRCValue crcValue = GetUserNameCRC(ConvertToStandardUserName(m_strLoginName));
					int lCRCA = crcValue.m_crcA;
					int lCRCB = crcValue.m_crcB;
					MigrationHelpers.PXINT_SAVE(spME, "NAMECRC_A", lCRCA);
					MigrationHelpers.PXINT_SAVE(spME, "NAMECRC_B", lCRCB);

					// The password is exported only for source 1 and only in encrypted form, keyed
					// by the login name. Import decrypts it with the imported LOGINNAME.
					if (1 == m_nAuthSourceID)
					{
						String strPassword = EncryptPassword(m_strPassword, m_strLoginName);
						MigrationHelpers.PXSTRING_SAVE(spME, "PASSWORD", strPassword);
					}

					MigrationHelpers.PXINT_SAVE(spME, "USERTYPE", m_nUserType);

				
					// Numeric credentials are exported only when a numeric user name exists, and
					// the numeric password only when it is non-empty.
					if (m_strNumericUserName.Length > 0)
					{
						MigrationHelpers.PXSTRING_SAVE(spME, "NUMUSERNAME", m_strNumericUserName);

						if (m_strNumericPassword.Length > 0)
						{
							String strNumericPassword = EncryptPassword(m_strNumericPassword, m_strNumericUserName);
							MigrationHelpers.PXSTRING_SAVE(spME, "NUMPASSWORD", strNumericPassword);
						}
					}

					// PERSONALINFO is omitted for an empty bag; Import then leaves the user with
					// an empty bag.
					if (m_PersonalInformationBag.GetCount() > 0)
					{
						MigrationHelpers.PXPROPERTYBAG_SAVE(spME, "PERSONALINFO", m_PersonalInformationBag);
					}

					// The default profile ID is exported as a UUID reference, in the same way as
					// the authentication source.
					MigrationReference spDefaultProfile = new MigrationReference();
					spDefaultProfile.SetDependencyType(PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_BY_UUID);
					spDefaultProfile.SetClassID(PT_CLASSIDS.PT_USER_ID);
					spDefaultProfile.SetObjectID(m_nDefaultProfileID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "DEFAULTPROFILE", spDefaultProfile);

					// Only static direct memberships are exported, each as a reference with the
					// optional dependency type. USERGROUPS is omitted when the user has none.
					IPTQueryResult spQueryResult = this.QueryDirectGroups(false, true);

					int lGroupCount = spQueryResult.RowCount();
					if (lGroupCount > 0)
					{
						XPArrayList spGroups = new XPArrayList(lGroupCount);

						int lGroupDependencyType = PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_OPTIONAL;

						for (int lGroup = 0; lGroup < lGroupCount; lGroup++)
						{
							MigrationReference spGroupRef = new MigrationReference();
							spGroupRef.SetDependencyType(lGroupDependencyType);
							spGroupRef.SetClassID(PT_CLASSIDS.PT_USERGROUP_ID);
							spGroupRef.SetObjectID(spQueryResult.ItemAsInt(lGroup, PT_PROPIDS.PT_PROPID_OBJECTID));
							spGroups.Add(spGroupRef);
						}

						MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(spME, "USERGROUPS", spGroups);
					}
						
					// MyPages

					IPTServerContext sc = GetServerContext();
					// A session impersonating this user is opened because My Pages, preferences
					// and community memberships are read through the session of the user they
					// belong to.
					IPTSession pS = GetInternalSession().GetSession().ImpersonateUser(sc.GetObjectID());
					((PTMyPages)pS.GetMyPages()).ExportMyPages(spME);
					((PTSessionInfo)pS.GetSessionInfo()).ExportPreferences(spME);

					//-------------------------------------------------
					// Community memberships
					//-------------------------------------------------
					IPTQueryResult spCommunityMembershipQueryResult = ((IPTCommunityManager)pS.GetCommunities()).QueryMemberships();
					int lCommunityMembershipCount = spCommunityMembershipQueryResult.RowCount();
					if (lCommunityMembershipCount > 0)
					{
						XPArrayList spCommunities = new XPArrayList(lCommunityMembershipCount);

						int lCommunityDependencyType = PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_OPTIONAL;

						for (int i = 0; i < lCommunityMembershipCount; i++)
						{
							// Only rows whose membership type is the free-member value become
							// references. COMMUNITIES is written only when at least one row
							// qualifies.
							int lMembershipState = spCommunityMembershipQueryResult.ItemAsInt(i, PT_PROPIDS.PT_PROPID_MEMBERSHIP_TYPE);

							//Only create migration references to communities of which the user is a member
							if (PT_COMMUNITY_MEMBERSHIPTYPE.PT_COMMUNITYMEMBER_FREE == lMembershipState)
							{
								int lCommunityID = spCommunityMembershipQueryResult.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID);

								MigrationReference spCommunityRef = new MigrationReference();
								spCommunityRef.SetDependencyType(lCommunityDependencyType);
								spCommunityRef.SetClassID(PT_CLASSIDS.PT_COMMUNITY_ID);
								spCommunityRef.SetObjectID(lCommunityID);
								spCommunities.Add(spCommunityRef);

								//Note - we don't need to explicitly handle membership in the new community here because the user will be added as a member
								//when he joins the community on the destination portal.
							}
						}

						//Only export community references if there are any.
						if (spCommunities.GetSize() > 0)
						{
							MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(spME, "COMMUNITIES", spCommunities);
						}

					}
					//-------------------------------------------------
					// End community memberships
					//-------------------------------------------------

					ExportLockInfo(GetObjectID(), spME, GetInternalSession());

					// ExportLockInfo adds the lock keys only for a locked account, read from the
					// database. Closing PTUSER here keeps the nesting Import expects.
					spME.EndComplexElement("PTUSER");

					return spME;
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.Export", "spMigrationConfigBag", spMigrationConfigBag);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}
		public override void Import(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			try
			{
				lock(this.GetSynchronizeLock())
				{
					bool bLoading = false;

					// ImportBasic runs first; the keys inside PTUSER are then read in the order
					// Export wrote them.
					ImportBasic(spME, spMigrationConfigBag);

					spME.BeginComplexElement("PTUSER", bLoading);

					// The authentication source ID comes from the resolved reference, so it can
					// differ from the ID on the source system.
					MigrationReference spAuthSource = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "AUTHSOURCEID");
					m_nAuthSourceID = spAuthSource.GetObjectID();
					m_strAuthUserName = MigrationHelpers.PXSTRING_LOAD(spME, "AUTHUSERNAME", m_strAuthUserName);
					m_strUniqueAuthName = MigrationHelpers.PXSTRING_LOAD(spME, "AUTHUNIQUENAME", m_strUniqueAuthName);
					// LOGINNAME is read before PASSWORD because the password is decrypted with it.
					// Missing string keys keep the current field values.
					m_strLoginName = MigrationHelpers.PXSTRING_LOAD(spME, "LOGINNAME", m_strLoginName);
					m_strMappingAuthName = MigrationHelpers.PXSTRING_LOAD(spME, "MAPPINGAUTHNAME", m_strMappingAuthName);
					// Cleared first, so a user arriving on a source other than 1 drops any local
					// password it had.
					m_strPassword = "";
					if (1 == m_nAuthSourceID)
					{
						String strEncryptedPassword = MigrationHelpers.PXSTRING_LOAD(spME, "PASSWORD", "");
						try
						{
							m_strPassword = DecryptPassword(strEncryptedPassword, m_strLoginName);
						}
							catch (Exception)
						{
							ThrowException("PTUser.Import(): Error importing user object. Encrypted password is invalid.", PT_RESULTCODES.PT_E_FAIL);
						}
					}

					m_nUserType = MigrationHelpers.PXINT_LOAD(spME, "USERTYPE", 0);
				
				
					// When NUMUSERNAME is present, the numeric name is loaded, the numeric
					// password is decrypted with it, and then the name is replaced if it clashes
					// with another user on the destination.
					if (spME.ChildElementExists("NUMUSERNAME"))
					{

					
						m_strNumericUserName = MigrationHelpers.PXSTRING_LOAD(spME, "NUMUSERNAME", m_strNumericUserName);

						if (spME.ChildElementExists("NUMPASSWORD"))
						{
							String strEncryptedNumericPassword = MigrationHelpers.PXSTRING_LOAD(spME, "NUMPASSWORD", "");
							try
							{
								m_strNumericPassword = DecryptPassword(strEncryptedNumericPassword, m_strNumericUserName);
							}
							catch (Exception)
							{
								ThrowException("PTUser.Import(): Error importing user object. Encrypted numeric password is invalid.", PT_RESULTCODES.PT_E_FAIL);
							}
						}

						//Since numeric usernames must be unique among all users, we want to switch the username
						//if necessary to preserve the user data.
						InternalSession spIS = GetInternalSession();
						IPTServerContext sc = GetServerContext();
						int nUserID = sc.GetObjectID();

						// Keeps generating object-ID-plus-random-digit names until the lookup
						// finds no clash. The plaintext numeric password was already recovered
						// with the old name, so Serialize later encrypts it under the replacement
						// name.
						while (IsUniqueNumericUserName(spIS, m_strNumericUserName, m_strLoginName, null) == false)
						{
							//overwrite the numeric username
							m_strNumericUserName = GetUniqueNumericUserName(nUserID);
						}

					}

					// The bag is emptied even when the element has no PERSONALINFO, so an import
					// without it clears the user's existing entries.
					m_PersonalInformationBag.RemoveAll();
					if (spME.ChildElementExists("PERSONALINFO"))
					{
						m_PersonalInformationBag = MigrationHelpers.PXPROPERTYBAG_LOAD(spME, "PERSONALINFO", m_PersonalInformationBag);
					}
						
					// no point in updating group memberships for a newly created user
					IPTServerContext sc2 = GetServerContext();
					// Groups, My Pages, preferences and communities below are handled only for a
					// user that already existed, not for one being created by this import.
					if (PT_LOCKSTATES.PT_NEWLYCREATED != sc2.GetLockState())
					{

						if (spME.ChildElementExists("USERGROUPS"))
						{
							// ---- before updating the user's group memberships, let's remove the user from the groups that they are a direct member of in the current portal.
							IPTQueryResult spQueryResult = this.QueryDirectGroups(false, true);
							int lGroupCount = spQueryResult.RowCount();
							IOKDBTransaction spTrans = null;

							try
							{
								spTrans = GetInternalSession().BeginTrans();
								
								for (int lGroup = 0; lGroup < lGroupCount; lGroup++)
								{
									// The Everyone group is skipped here and again when adding, so
									// that membership is left untouched.
									int nGroupID = spQueryResult.ItemAsInt(lGroup, PT_PROPIDS.PT_PROPID_OBJECTID);

									// ---- all users must be a member of the Everyone Group.
									if (PT_INTRINSICS.PT_USERGROUP_EVERYONE == nGroupID)
										continue;

									// ---- removes a user from the group only,
									// ---- doesn't bother removing things like their profile memberships, publishing layout memberships, etc.
									// ---- doesn't bother clearing the PTGroup since we are about to re-populate it with group memberships in the migration file.
									PTUserGroup.InternalRemoveUser(GetInternalSession(),
										((IPTServerContext)GetServerContext()).GetObjectID(),
										nGroupID,
										spTrans,
										true,	// ---- don't log.
										true,	// ---- don't update content timestamps.
										false);	// ---- don't bother clearing the PTGroup.
								}

								// ---- now re-add the user to the groups the migration file says they belong to.
								MigrationReference[] spGroupRefs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "USERGROUPS");
								for (int lGroup = 0; lGroup < spGroupRefs.Length; lGroup++)
								{
									int nGroupID = spGroupRefs[lGroup].GetObjectID();
									// Non-positive IDs and the Everyone group are skipped.
									if (nGroupID > 0 && PT_INTRINSICS.PT_USERGROUP_EVERYONE != nGroupID)
									{
										PTUserGroup.InternalAddUser(GetInternalSession(),
											((IPTServerContext)GetServerContext()).GetObjectID(),
											nGroupID,
											spTrans,
											true,
											false,
											true,
											true,
											false);
									}
								}

								// no point in trying to refresh the PTGroup on a create.
							}
							catch (Exception exception)
							{
								GetInternalSession().RollbackTrans(spTrans);
								throw XPException.GetInstance(exception);
							}
							// The commit runs only after both the removal and the add loops
							// succeed.
							GetInternalSession().CommitTrans(spTrans);
						}

						// My Pages and preferences are imported through a session impersonating
						// the imported user, so they land on that user rather than on the
						// importing one.
						IPTSession spSessionToImportUserMyPages = GetInternalSession().GetSession().ImpersonateUser(((IPTServerContext)GetServerContext()).GetObjectID());
						((PTMyPages)spSessionToImportUserMyPages.GetMyPages()).ImportMyPages(spME);
						((PTSessionInfo)spSessionToImportUserMyPages.GetSessionInfo()).ImportPreferences(spME);

						// A MYPAGES child carries pages in the layout the log message below names;
						// it is replayed page by page on top of what ImportMyPages did.
						if (spME.ChildElementExists("MYPAGES"))
						{	     
							// Existing pages are fetched once so that page N of the file reuses
							// existing page N. File pages beyond the existing count are created
							// new.
							IPTQueryResult spExistingMyPagesQueryResult = ((IPTPageContainer)spSessionToImportUserMyPages.GetMyPages()).QueryPages(0);

							spME.BeginComplexElement("MYPAGES", bLoading);

							// A missing count yields 0, so no MYPAGE_n children are read.
							int lMyPageCount = MigrationHelpers.PXINT_LOAD(spME, "MYPAGECOUNT", 0);
							logger.Info("Importing user's My Pages from a pre-6.0 migration file. {0} My Pages to import.", lMyPageCount);
							
							String[] strNames = {"NAME", "VALUE"};
							
							// The settings array is indexed with [0] for names and [1] for values,
							// one column per setting. Each name and value pair becomes a
							// preference of the impersonated user.
							object[][] anSessionPreferences = MigrationHelpers.PXARRAY2D_LOAD(spME, "USERSETTINGS", "SETTING", strNames);
							if (anSessionPreferences != null && anSessionPreferences.Length > 0 && anSessionPreferences[0].Length > 0)
							{
								int lAssignValuesCount = anSessionPreferences[0].Length;
								for (int nCurValue = 0; nCurValue < lAssignValuesCount; nCurValue ++)
								{
									String strName = (String)anSessionPreferences[0][nCurValue];
									Object oValue = (Object)anSessionPreferences[1][nCurValue];
									spSessionToImportUserMyPages.GetSessionInfo().AddPreference(strName, oValue, 0);
								}
							}

							PTPageManager pageManager = new PTPageManager(GetInternalSession());
							for (int lMyPage = 0; lMyPage < lMyPageCount; lMyPage++)
							{
								// Pages are read from children MYPAGE_0, MYPAGE_1 and so on, each
								// opened and closed in turn so the reader stays in step.
								String strCurrentMyPageElementName = "MYPAGE_" + lMyPage;
								spME.BeginComplexElement(strCurrentMyPageElementName, bLoading);

								// A page missing its name or type falls back to "New Page" and
								// type 1.
								String strMyPageName = MigrationHelpers.PXSTRING_LOAD(spME, "PAGENAME", "New Page");
								int lPageType = MigrationHelpers.PXINT_LOAD(spME, "PAGETYPE", 1);

								IPTPage spMyPage = null;

								// ---- if page already exists in users' my pages, then import into it
								if (lMyPage < spExistingMyPagesQueryResult.RowCount())
								{
									int lPageID = spExistingMyPagesQueryResult.ItemAsInt(lMyPage, PT_PROPIDS.PT_PROPID_OBJECTID);
									spMyPage = (IPTPage)pageManager.Open(lPageID, true);

									spMyPage.SetName(strMyPageName);
									spMyPage.SetPageType(lPageType);

									IPTServerContext spPageContext = spMyPage;
									((IPTStorable)spPageContext).Store();
									spPageContext.UnlockObject();
								}
								// ---- create new page
								else
								{
									PTPageManager spOwnership = new PTPageManager(GetInternalSession());
									spMyPage = (IPTPage)spOwnership.Create(-GetObjectID());
									spMyPage.SetName(strMyPageName);
									spMyPage.SetPageType(lPageType);

									IPTServerContext spPageContext = spMyPage;
									((IPTStorable)spPageContext).Store();
									spPageContext.UnlockObject();
								}

								// now that the my page exists, let's clear out its portlets.
								IPTQueryResult spMyPagePortletsQueryResult = spMyPage.QueryPortlets();
								for(int n = 0; n < spMyPagePortletsQueryResult.RowCount(); n++)
								{
									int nGadgetID = spMyPagePortletsQueryResult.ItemAsInt(n, PT_PROPIDS.PT_PROPID_OBJECTID);
									spMyPage.RemovePortlet(nGadgetID);
								}

								if (spME.ChildElementExists("MYPAGEGADGETS"))
								{
									spME.BeginComplexElement("MYPAGEGADGETS", bLoading);
									
									int lMyPageGadgetCount = MigrationHelpers.PXINT_LOAD(spME, "MYPAGEGADGETCOUNT", 0);

									for (int lMyPageGadget = 0; lMyPageGadget < lMyPageGadgetCount; lMyPageGadget++)
									{
										String strCurrentMyPageGadgetElementName = "MYPAGEGADGET_" + lMyPageGadget;
										spME.BeginComplexElement(strCurrentMyPageGadgetElementName, bLoading);

										MigrationReference gadgetRef = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "GADGETID");
										int gadgetID = gadgetRef.GetObjectID();

										// A gadget reference that resolved to 0 is skipped, and
										// its column and settings are not read. Its nested element
										// is still closed so that reading continues correctly.
										if (0 != gadgetID)
										{
											int lColumn = MigrationHelpers.PXINT_LOAD(spME, "COLUMN", 0);

											object[][] gadgetSettings = MigrationHelpers.PXARRAY2D_LOAD(spME, "MYPAGEGADGETSETTINGS", "SETTING", strNames);

											spMyPage.AddPortlet(gadgetID, lColumn);

											// Gadget settings are stored as preferences scoped to
											// the gadget ID, but only when the array holds at
											// least one setting.
											if (gadgetSettings != null && gadgetSettings.Length > 0 && gadgetSettings[0].Length > 0)
											{
												spSessionToImportUserMyPages.GetSessionInfo().AssignPreferences(gadgetSettings, true, gadgetID);
											}
										}
											//No else clause - this is a safeguard against migration files that contain gadget references but no
											//pointer to the actual gadget.  In this case, we can only skip it.

										spME.EndComplexElement(strCurrentMyPageGadgetElementName);
									}

									spME.EndComplexElement("MYPAGEGADGETS");
								}

								spME.EndComplexElement(strCurrentMyPageElementName);
							}

							spME.EndComplexElement("MYPAGES");
						}
					
						//----------------------------------------------
						// Community membership
						//----------------------------------------------

						//First remove all community memberships.
			
						IPTSession spSessionToRetrieveCommunityMemberships = spSessionToImportUserMyPages;
						// All free memberships are quit before the file's communities are joined,
						// so the result follows the file rather than merging with the user's
						// current memberships.
						IPTQueryResult spCommunityMembershipQueryResult = ((IPTCommunityManager)spSessionToRetrieveCommunityMemberships.GetCommunities()).QueryMemberships();
						int lCommunityMembershipCount = spCommunityMembershipQueryResult.RowCount();
						for (int i = 0; i < lCommunityMembershipCount; i++)
						{
							int lMembershipState = spCommunityMembershipQueryResult.ItemAsInt(i, PT_PROPIDS.PT_PROPID_MEMBERSHIP_TYPE);

							//Only remove from communities of which the user is a member
							if (PT_COMMUNITY_MEMBERSHIPTYPE.PT_COMMUNITYMEMBER_FREE == lMembershipState)
							{
								int lCommunityID = spCommunityMembershipQueryResult.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID);
								((IPTCommunityManager)spSessionToRetrieveCommunityMemberships.GetCommunities()).QuitCommunity(lCommunityID);
								
							}
						}

						//Now, if we have any community memberships to apply, do so.
						if (spME.ChildElementExists("COMMUNITIES"))
						{
							MigrationReference[] spCommunityRefs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "COMMUNITIES");
							for (int lCommunity = 0; lCommunity < spCommunityRefs.Length; lCommunity++)
							{
								int lCommunityToJoinID = spCommunityRefs[lCommunity].GetObjectID();
								//For safety, we need to check for invalid IDs just in case.
								if (lCommunityToJoinID == 0)
									continue;

								//Make sure the community has an ACL entry allowing the user to join.
								if (!spSessionToRetrieveCommunityMemberships.GetCommunities().IsObjectAccessible(lCommunityToJoinID, GetServerContext().GetObjectID(), 3))
								{
									// When the user cannot already reach the community, an ACL
									// entry for the user is added and stored first, so the join
									// below can go through. The finally block releases the
									// community even when storing fails.
									IPTCommunity spCommunity = (IPTCommunity)GetInternalSession().GetSession().GetCommunities().Open(lCommunityToJoinID, true);
									IPTServerContext spCommunityContext = spCommunity;
									try
									{
										IPTAccessList acl = spCommunityContext.GetACL();
										acl.Add(1, GetServerContext().GetObjectID(), 3, GetName(), -1, false);
										((IPTStorable)spCommunityContext).Store();
									}
									finally
									{
										if (spCommunityContext.GetLockState() == 1)
										{
											spCommunityContext.UnlockObject();
										}
									}
								}
										
								//Now the user can join the new community
								((IPTCommunityManager)spSessionToRetrieveCommunityMemberships.GetCommunities()).JoinCommunity(lCommunityToJoinID, 1);

							}
						}

						//----------------------------------------------
						// End Community membership
						//----------------------------------------------
					}

					// Lock info is applied to new and existing users alike, outside the block
					// above.
					ImportLockInfo(spME, GetInternalSession(), GetObjectID());

					spME.EndComplexElement("PTUSER");
				}
			}
			catch (Exception exception)
			{
				string strError = Global.DescribeFuncForError(exception, "PTUser.Import", "spME", spME, "spMigrationConfigBag", spMigrationConfigBag);
				logger.Warn(exception, strError);
				throw XPException.GetInstance(strError, exception);
			}
		}

		private void CheckForDalriliaAuthSource() 
		{
			// Guards the external auth user name accessors, which require a source other than 1.
			if (1 == m_nAuthSourceID)
			{
				ThrowException("DALRILIA authentication in use. AuthUser is user name.", PT_RESULTCODES.PT_E_ACCESSDENIED);
			}
		}
		private void CheckForIntrinsicUserSpecialCase()
		{
			int iUser = GetObjectID();
			// IDs 1 through 99 are treated as built-in. For example, ID 50 is refused and ID 100
			// is allowed.
			if (iUser >= 1 && iUser <= 99) 
			{
				ThrowException("Cannot modify built-in user.", PT_RESULTCODES.PT_E_ACCESSDENIED);
			}
		}

		public override bool SupportsLocalization()
		{
			return false;
		}
		public static void DeleteFolderAdminFolderShortcuts(InternalSession spIS, int lFolderID, IOKDBTransaction vTransContext)
		{
			// The delete runs in the caller's transaction, so it commits or rolls back with that
			// transaction.
			String strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.DELETE_FOLDER_ADMIN_FOLDER_SHORTCUTS);
			IOKDBCommand spIOKDBCommand = spIS.CreateCommand(strQuery);
			spIOKDBCommand.SetInt(0, lFolderID);
			spIOKDBCommand.Execute(vTransContext);
		}

		public static bool IsUserInGroupHierarchical(InternalSession spIS, int nUserID, int nGroupID)
		{
			// Only the Administrators group goes through the cache; any other group runs a direct
			// query on every call.
			if (nGroupID == PT_INTRINSICS.PT_USERGROUP_SYSADMINS)
			{
				lock (g_AdministratorsGroupCacheLock)
				{
					// Example: if the cache was filled at time T, a check at T+120000 still uses
					// it, while the first check after that clears and reloads it.
					if (XPSystem.GetCurrentTimeMilliSec() > g_xpdtAdministratorsGroupCacheLastModified.GetTimeInMilliSeconds() + ADMINISTRATORS_GROUP_CACHE_EXPIRATION_MS)
					{
						logger.Debug("Administrators group cache is dirty.  Clearing cache and repopulating.");
						g_xphtAdministratorsGroupCache.Clear();

						String strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.SELECT_FLATTENED_USERS_FOR_GROUP);
						IOKDBCursor spIOKDBCursor = spIS.CreateCursor(strQuery);
						spIOKDBCursor.SetInt(0, PT_INTRINSICS.PT_USERGROUP_SYSADMINS);
						IOKDBResultSet spIOKDBResultSet = spIOKDBCursor.Open(-1);
						// A null or empty result leaves the table empty while the timestamp below
						// is still refreshed, so every check answers false until the next expiry.
						if (spIOKDBResultSet != null && !spIOKDBResultSet.IsEmpty())
						{
							for (int n = 0; n < spIOKDBResultSet.GetNumRows(); n++)
							{
								IOKDBRow spIOKDBRow = spIOKDBResultSet.GetRow(n);
								int lUserID = spIOKDBRow.GetInt("USERID");
								logger.Debug("Adding user {0} to cache of users in Administrators Group.", lUserID);
								g_xphtAdministratorsGroupCache.PutElement(lUserID, PT_INTRINSICS.PT_USERGROUP_SYSADMINS);
							}
						}

						// Stamped with the reload time, so the next reload waits a full expiration
						// period.
						g_xpdtAdministratorsGroupCacheLastModified = new XPDateTime();
					}

					bool bIsInAdministratorsGroup = g_xphtAdministratorsGroupCache.ContainsKey(nUserID);
					logger.Debug("Administrators Group cache: User {0} IS " + (bIsInAdministratorsGroup ? "" : "NOT ") + "a member of the Administrators Group.", nUserID);

					return bIsInAdministratorsGroup;
				}
			}
		
			String strIsUserInGroupHierarchicalQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.IS_USER_IN_GROUP_HIERARCHICAL);
			IOKDBCursor spIOKDBCursor2 = spIS.CreateCursor(strIsUserInGroupHierarchicalQuery);
			spIOKDBCursor2.SetInt(0, nUserID);
			spIOKDBCursor2.SetInt(1, nGroupID);
			IOKDBResultSet spIOKDBResultSet2 = spIOKDBCursor2.Open(1);
			// The query returns one row with a TALLY count; any positive count means the user is
			// counted as a member.
			int lTally = spIOKDBResultSet2.GetRow(0).GetInt("TALLY");
			bool bResult = (lTally > 0);
			return bResult;
		}

		public static void DirtyAdministratorsGroupCache()
		{
			lock (g_AdministratorsGroupCacheLock)
			{
				// Backdating the timestamp makes the next Administrators check reload. The table
				// itself is not cleared here; the reload does that.
				g_xpdtAdministratorsGroupCacheLastModified = new XPDateTime(XPSystem.GetCurrentTimeMilliSec() - 2 * ADMINISTRATORS_GROUP_CACHE_EXPIRATION_MS);
				return;
			}
		}
		public static void ValidateNumericString(String strNumeric)
		{
			// Rules in order: null or empty fails, more than 255 characters fails, then every
			// character must be a digit 0 to 9. Example: "0423" passes, while "12a" and "-5" fail.
			if (strNumeric == null || strNumeric.Equals(""))
			{
				throw PTBase.ThrowExceptionStatic("PTUser.ValidateNumericString(): Invalid numeric string.", -2147199998);
			}
			if (strNumeric.Length > MAX_NUMERIC_STORESIZE)
			{
				throw PTBase.ThrowExceptionStatic("PTUser.ValidateNumericString(): Numeric string length exceeds limit.", -2147200000);
			}
			for (int nCursor = 0; nCursor < strNumeric.Length; nCursor++) 
			{
				char cChar = XPStringUtility.CharAt(strNumeric, nCursor);
				if ('0' > cChar || cChar > '9')
				{
					throw PTBase.ThrowExceptionStatic("PTUser.ValidateNumericString(): String contains non-numeric characters.", -2147199998);
				}
			}
		}
		public static bool IsUniqueNumericUserName(InternalSession spIS, String strNumericUserName, String strLoginName, IOKDBTransaction vTransContext)
		{
			// Binds the numeric name and the login name as the two lookup parameters and returns
			// true when the lookup yields no rows. It runs within the given transaction, which
			// callers here pass as null outside ChangeNumericUserName.
			String strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.LOOKUP_OBJECTID_BY_NUM_USERNAME);
			IOKDBCursor spCursor =  spIS.CreateCursor(strQuery);
			spCursor.SetString(0, strNumericUserName);
			spCursor.SetString(1, strLoginName);
			IOKDBResultSet spResultSet = spCursor.Open(vTransContext, -1);
			bool bDoesNotExist = spResultSet.IsEmpty();
			return bDoesNotExist;
		}
		public static void ValidatePassword(String strPassword)
		{
			// Accepts up to 20 characters, including an empty password. Any carriage return, line
			// feed or tab is rejected.
			if (strPassword.Length > MAX_PASSWORD_MAXLENGTH)
			{
				throw PTBase.ThrowExceptionStatic("PTUser.ValidatePassword(): Invalid password length. Must be no greater than " + MAX_PASSWORD_MAXLENGTH + " charcters.",
					PT_RESULTCODES.PT_E_PASSWORDINVALID);
			}

            if (-1 != XPStringUtility.IndexOf(strPassword, "\r")
				|| -1 != XPStringUtility.IndexOf(strPassword, "\n")
				|| -1 != XPStringUtility.IndexOf(strPassword, "\t"))
			{
				throw PTBase.ThrowExceptionStatic("PTUser.ValidatePassword(): Invalid password.", PT_RESULTCODES.PT_E_PASSWORDINVALID);
			}
		}
		public static String ConvertToStandardUserName(String strName)
		{
			String strCanonicalName = "";
			// Example: "Domain/Ann" becomes "domain\ann", and null becomes an empty string. CRC
			// computations and name lookups all go through this, so names that differ only in case
			// or slash direction match.
			if (strName != null)
			{
				strCanonicalName = XPStringUtility.ToLowerCase(Global.Replace(strName, '/', '\\'));
			}
			return strCanonicalName;
		}
		public String GetUniqueNumericUserName(int lUniqueID)
		{
			XPStringBuilder sbNumericNameBuffer = new XPStringBuilder();
			// Builds the object ID followed by four random digits; for ID 42 a result could be
			// "427305". Uniqueness is not checked here, so callers loop with
			// IsUniqueNumericUserName.
			sbNumericNameBuffer.Append(XPConvert.ToString(lUniqueID));

			for (int nCursor = 0; nCursor < NUMERIC_USERNAME_LEN; nCursor++) 
			{
				int nRandomDigit = (new XPRandom()).NextInt() % 10;
				sbNumericNameBuffer.Append(nRandomDigit);
			}

			return sbNumericNameBuffer.ToString();
		}

		public static void ChangeNumericPassword(InternalSession spIS, string strRealPassword, string strNewNumericPassword, Object vSecurityProviderInfo)
		{
			// Works on the session's current user, not on a loaded PTUser instance, and writes
			// straight to the database.
			ValidateNumericString(strNewNumericPassword);

			IPTSession spSession = spIS.GetSession();
			int nUserID = spIS.GetSessionInfo().GetCurrentUserID();

			PTObjectLock spLock = null;

			try
			{
				// ---- lock the user
				spLock = PTObjectLock.LockObject(spIS, PT_CLASSIDS.PT_USER_ID, nUserID);
				if (spLock == null)
				{
					throw PTBase.ThrowExceptionStatic("PTUser.ChangeNumericPassword(): Could not lock object because another user is editing the current user's profile/password information.", PT_RESULTCODES.PT_E_OBJECTLOCKED);
				}

				IPTUser spUser = spSession.GetUser();

				// ---- verify the user's password.
				if (AuthenticatePassword(spIS, spUser, strRealPassword, vSecurityProviderInfo) == false)
				{
					throw PTBase.ThrowExceptionStatic("PTUser.ChangeNumericPassword(): Invalid password.", PT_RESULTCODES.PT_E_PASSWORDINVALID);
				}


				String strNumericUserName = spUser.GetNumericUserName();

				// Encrypted with the user's current numeric user name; the encrypted text must
				// then fit within 255 characters.
				String strEncryptedNumericPassword = EncryptPassword(strNewNumericPassword, strNumericUserName);

				if (strEncryptedNumericPassword.Length > MAX_NUMERIC_STORESIZE)
				{
					throw PTBase.ThrowExceptionStatic("PTUser.ChangeNumericPassword(): Numeric Password is too long.", PT_RESULTCODES.PT_E_NUM_AUTH_INVALID_PASSWORD);
				}

				String strCommandText = UsersPkgSQL.GetQuery(UsersPkgSQL.UPDATE_NUMERIC_PASSWORD);
				IOKDBCommand spCommand = spIS.CreateCommand(strCommandText);
				spCommand.SetString(0, strEncryptedNumericPassword);
				spCommand.SetInt(1, nUserID);
				spCommand.Execute();
			}
			finally
			{
				if (spLock != null)
				{
					spLock.UnlockObject();
				}
			}
		}
		
		
		public static void ChangeNumericUserName(InternalSession spIS, String strNewNumericUserName)
		{
			// Like ChangeNumericPassword, this works on the current session user under an object
			// lock.
			ValidateNumericString(strNewNumericUserName);

			IPTSession spSession = spIS.GetSession();
			int nUserID = spIS.GetSessionInfo().GetCurrentUserID();
			
			PTObjectLock spLock = null;

			try
			{
				// ---- lock the user
				spLock = PTObjectLock.LockObject(spIS, PT_CLASSIDS.PT_USER_ID, nUserID);
				if (spLock == null)
				{
					throw PTBase.ThrowExceptionStatic("PTUser.ChangeNumericUserName(): could not lock object because another user is editing the current user's profile/password information.", PT_RESULTCODES.PT_E_OBJECTLOCKED);
				}

				IPTUser spUser = spSession.GetUser();
				String strLoginName = spUser.GetLoginName();

				if (strNewNumericUserName.Length > MAX_NUMERIC_STORESIZE)
				{
					throw PTBase.ThrowExceptionStatic("PTUser.ChangeNumericUserName(): Numeric UserName is too long.", -2147200000);
				}

				IOKDBTransaction spTrans = null;
				try
				{
					// The uniqueness check and the update share one transaction. Any failure rolls
					// back and rethrows, and the commit runs only after the update succeeds.
					spTrans = spIS.BeginTrans();
				
					if (IsUniqueNumericUserName(spIS, strNewNumericUserName, strLoginName, spTrans) == false)
					{
						throw PTBase.ThrowExceptionStatic("PTUser.ChangeNumericUserName(): NumericUserName is not unique", PT_RESULTCODES.PT_E_NUM_AUTH_NONUNIQUE_USERNAME);
					}

					// ---- re-encrypt password using new numeric username.
					// ---- first, decrypt password with old numeric username.
					String strOldNumericUserName = spUser.GetNumericUserName();

					String encryptedNumericPassword = spUser.GetEncryptedNumericPassword();
					String strPassword = DecryptPassword(encryptedNumericPassword, strOldNumericUserName);
					strPassword = EncryptPassword(strPassword, strNewNumericUserName);

					String strCommandText = UsersPkgSQL.GetQuery(UsersPkgSQL.UPDATE_NUMERIC_USERNAME);
					IOKDBCommand spCommand = spIS.CreateCommand(strCommandText);
					spCommand.SetString(0, strNewNumericUserName);
					spCommand.SetString(1, strPassword);
					spCommand.SetInt(2, nUserID);
					spCommand.Execute(spTrans);
				}
				catch (Exception exception)
				{
					spIS.RollbackTrans(spTrans);
					throw XPException.GetInstance(exception);
				}
				

				spIS.CommitTrans(spTrans);
			}
			finally
			{
				if (spLock != null)
				{
					spLock.UnlockObject();
				}
			}
		}
		
		private static bool AuthenticatePassword(InternalSession spIS, IPTUser spUser, String strPassword, Object oSecurityProviderInfo)
		{
			// The user row is found by the two CRC halves of the canonical login name. The first
			// matching row is handed to Authenticator, which decides the result.
			String strLoginName = spUser.GetLoginName();

			XPCRC.XPCRCValue crcValue = GetUserNameCRC(ConvertToStandardUserName(strLoginName));
			int lCRCA = crcValue.m_crcA;
			int lCRCB = crcValue.m_crcB;

			IOKDBCursor spCursor = spIS.CreateCursor(CorePkgSQL.GetQuery(CorePkgSQL.GET_USER_AUTH_INFO_BY_NAME_CRC));
			spCursor.SetInt(0, lCRCA);
			spCursor.SetInt(1, lCRCB);
			IOKDBResultSet spResultSet = spCursor.Open(-1);
			if (spResultSet.IsEmpty())
			{
				PTBase.ThrowExceptionStatic(Global.ReplaceTokens("PTUser.AuthenticatePassword(): User '{0}' not found.", strLoginName), PT_RESULTCODES.PT_E_USERNOTFOUND);
			}

			IOKDBRow spResultRow = spResultSet.GetRow(0);

			return Authenticator.Authenticate(spResultRow, strPassword, oSecurityProviderInfo, spIS, false);
		}

		public static void ChangePassword(InternalSession spIS, String strOldPassword, String strNewPassword)
		{
			// The new password is validated before anything is locked or read.
			ValidatePassword(strNewPassword);

			IPTSession spSession = spIS.GetSession();
			int nUserID = spIS.GetSessionInfo().GetCurrentUserID();
			int nCurrentUserAdminFolderID = spIS.GetSessionInfo().GetCurrentUserAdminFolderID();
			// An admin folder ID of 3 is refused with the guest-user message before any lock is
			// taken.
			if (nCurrentUserAdminFolderID == 3)
			{
				PTBase.ThrowExceptionStatic("PTUser.ChangePassword(): Cannot change the guest user password.", PT_RESULTCODES.PT_E_ACCESSDENIED);
			}

			PTObjectLock spLock = null;

			try
			{
				// Lock the user object.
				spLock = PTObjectLock.LockObject(spIS, PT_CLASSIDS.PT_USER_ID, nUserID);
				if (spLock == null)
				{
					throw PTBase.ThrowExceptionStatic("PTUser.ChangePassword(): Could not lock User object because another user is editing the current user's profile/password information.", PT_RESULTCODES.PT_E_OBJECTLOCKED);
				}

				IPTUser spUser = spSession.GetUser();

				// Only source 1 users have a local password here to change.
				int lAuthSourceID = spUser.GetAuthenticationSourceID();
				if (lAuthSourceID != 1)
				{
					throw PTBase.ThrowExceptionStatic("PTUser.ChangePassword(): Current user password is externally managed. Cannot change.", PT_RESULTCODES.PT_E_ACCESSDENIED);
				}

				String strLoginName = spUser.GetLoginName();

				// The old password is checked by decrypting the stored form and comparing the two
				// strings exactly, so the comparison is case-sensitive.
				String strPassword = DecryptPassword(spUser.GetEncryptedPassword(), strLoginName);
				if (!strPassword.Equals(strOldPassword))
				{
					throw PTBase.ThrowExceptionStatic("Incorrect old password.", PT_RESULTCODES.PT_E_PASSWORDINVALID);
				}

				String strEncryptedPassword = EncryptPassword(strNewPassword, strLoginName);
				// Example: a 20-character password passes ValidatePassword but is still refused if
				// its encrypted text exceeds 50 characters.
				if (strEncryptedPassword.Length > MAX_PASSWORD_STORESIZE)
				{
					throw PTBase.ThrowExceptionStatic("Password is too long.", PT_RESULTCODES.PT_E_PASSWORDINVALID);
				}

				String strCommandText = UsersPkgSQL.GetQuery(UsersPkgSQL.UPDATE_PASSWORD);
				IOKDBCommand spCommand = spIS.CreateCommand(strCommandText);
				spCommand.SetString(0, strEncryptedPassword);
				spCommand.SetInt(1, nUserID);
				spCommand.Execute();
			}
			finally
			{
				if (spLock != null)
				{
					spLock.UnlockObject();
				}
			}
		}

		public static XPCRC.XPCRCValue GetUserNameCRC(String strUsername)
		{
			// Callers split the 64-bit value into m_crcA and m_crcB, which are stored as NAMECRC_A
			// and NAMECRC_B.
			return XPCRC.GenerateCRC64(strUsername);
		}

		public static void LockUserAccount(int nUserID, String strDescription, bool bLockExpires, InternalSession spIS)
		{
			// Uses the current time as the lock creation time.
			LockUserAccount(nUserID, strDescription, bLockExpires, new XPDateTime(), spIS);
		}
		
		public static void LockUserAccount(int nUserID, String strDescription, bool bLockExpires, XPDateTime xpdtLockCreated, InternalSession spIS)
		{
			// Checks in order: the guest user cannot be locked, and the caller cannot lock their
			// own account. An account already locked is then left as it is, with an info log,
			// keeping its original description and time.
			if (nUserID == PT_INTRINSICS.PT_USER_GUEST)
			{
				throw PTBase.ThrowExceptionStatic("Cannot lock the Guest user account.", PT_RESULTCODES.PT_E_CANNOTLOCKGUESTACCOUNT);
			}

			IPTSessionInfo pSessionInfo = spIS.GetSessionInfo();
			if (pSessionInfo != null && pSessionInfo.GetCurrentUserID() == nUserID)
			{
				throw PTBase.ThrowExceptionStatic("Cannot lock the current user account.", PT_RESULTCODES.PT_E_INVALIDARG);
			}

			// ---- lock the user acct.
            String strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.LOOKUP_LOCKED_STATUS_BY_ID);
            IOKDBCursor spCursor = spIS.CreateCursor(strQuery);
			spCursor.SetInt(0, nUserID);
			IOKDBResultSet pRstUserLocks = spCursor.Open(1);
			if (!pRstUserLocks.IsEmpty())
			{
				logger.Info("User account {0} is already locked. Returning from LockUserAccount().", nUserID);
				return;
			}

			strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.LOCK_USER_ACCOUNT);
			IOKDBCommand spCommand = spIS.CreateCommand(strQuery);
			spCommand.SetInt(0, nUserID);
			spCommand.SetString(1, strDescription);
			spCommand.SetDate(2, xpdtLockCreated);
			// The expiry flag is stored as 1 or 0.
			if (bLockExpires) 
			{
				spCommand.SetInt(3, 1);
			}
			else
			{
				spCommand.SetInt(3, 0);
			}
			// The audit entry and the info log are written only when the insert changed a row, and
			// the audit only when that audit type is enabled.
			int lRet = spCommand.Execute();

			//audit event
			if (lRet > 0)
			{
				if (PTAuditManager.ShouldAuditMessageOfType(spIS, PT_AUDIT_TYPES.PT_AUDIT_LOCKED_ACCOUNT))
				{
					String strUserName = GetUserNameFromUserID(spIS, nUserID);
					String strMessageParam = Global.ReplaceTokens("User account '{0}' is being locked because: {1}", strUserName, strDescription);
					spIS.AuditMsg(1, nUserID, strUserName, PT_AUDIT_TYPES.PT_AUDIT_LOCKED_ACCOUNT, strMessageParam);
				}
				logger.Info("User account {0} was locked because {1}.", nUserID, strDescription);

			}
		}
		
		public static void UnlockUserAccount(int nUserID, InternalSession spIS)
		{
			String strCommandText = UsersPkgSQL.GetQuery(UsersPkgSQL.UNLOCK_USER_ACCOUNT);
			IOKDBCommand spCommand = spIS.CreateCommand(strCommandText);
			spCommand.SetInt(0, nUserID);
			// When a row changed, the unlock is audited under the locked-account audit type, and
			// the user is cleared from Authenticator's bad logon list. Unlocking an account that
			// was not locked does neither.
			int lRet = spCommand.Execute();

			//audit event
			if (lRet > 0)
			{
				if (PTAuditManager.ShouldAuditMessageOfType(spIS, PT_AUDIT_TYPES.PT_AUDIT_LOCKED_ACCOUNT))
				{
					String strUserName = GetUserNameFromUserID(spIS, nUserID);
					string strMessage = Global.ReplaceTokens("User account '{0}' is being unlocked.", strUserName);
					spIS.AuditMsg(1, nUserID, strUserName, PT_AUDIT_TYPES.PT_AUDIT_LOCKED_ACCOUNT, strMessage);
				}
				Authenticator.ClearFromBadLoginList(nUserID);
				logger.Info("User account {0} has been unlocked.", nUserID);
			}
		}
		
		/// <summary>
		/// Called when the user info is changed.
		/// </summary>
		/// <param name="nUserID">The user ID to change last modified time for</param>
		/// <param name="spInternalSession">The session to use</param>
		/// <param name="vTransContext">the DB transaction or null if n/a</param>
		public static void UpdateLastModified( int nUserID
											, InternalSession spInternalSession
											, IOKDBTransaction vTransContext )
		{
			try
			{
				// Stamps the current time and the acting user's ID. An OKSQLException is logged
				// and not rethrown, so a failed timestamp update does not reach the caller.
				String strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.UPDATE_LAST_MODIFIED_USER);
				IOKDBCommand spCommand = spInternalSession.CreateCommand(strQuery);
				spCommand.SetDate(0, new XPDateTime());
				spCommand.SetInt(1, spInternalSession.GetSessionInfo().GetCurrentUserID());
				spCommand.SetInt(2, nUserID);
				int lResultCount = spCommand.Execute(vTransContext);
				if (0 < lResultCount)
				{
					logger.Debug("PTUser::UpdateLastModified: updated last modified timestamp for user {0}", nUserID);
				}
			}
			catch (OKSQLException exception)
			{
				logger.Warn(exception, "PTUserGroup::UpdateLastModified: user {0} failed to update last modified timstamp for user {1}", XPConvert.ToString(spInternalSession.GetSessionInfo().GetCurrentUserID()), XPConvert.ToString(nUserID));
			}
		}

		public static void ImportLockInfo(IPTMigrationElement spME, InternalSession spIS, int nUserID)
		{
		    try
		    {
				// With no LOCKED key, the lock state is left unchanged. LOCKED = 1 locks the
				// account with the stored description, expiry flag and creation time, and any
				// other value unlocks it. An XPException is logged at info level and swallowed, so
				// it does not fail the user import.
				if (spME.ChildElementExists("LOCKED"))
				{
		            int iUserIsLocked = MigrationHelpers.PXINT_LOAD( spME, "LOCKED", 0);
		            if (iUserIsLocked == 1)
		            {
		                String strLockDescription = MigrationHelpers.PXSTRING_LOAD( spME, "LOCK_DESCRIPTION", ADMIN_DISABLED_USER_MSG);
		                bool bLockCanExpire = MigrationHelpers.PXINT_LOAD(spME, "LOCK_CAN_EXPIRE", 0) == 1;
		                XPDateTime xpdtLockCreated = MigrationHelpers.PXDATE_LOAD(spME, "LOCK_CREATED", new XPDateTime());
		                
		                LockUserAccount(nUserID, strLockDescription, bLockCanExpire, xpdtLockCreated, spIS);
		            }
		            else
		                UnlockUserAccount(nUserID, spIS);
		        }
		    }
		    catch (XPException e)
		    {
		        logger.Info(e, "Caught exception looking for user lock in migration element, either this is a pre-6.0 migration element or the user was not locked.  This is non-fatal.");
		    }
		}

		public static void ExportLockInfo(int nUserID, IPTMigrationElement spME, InternalSession spIS)
		{
	        String strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.LOOKUP_LOCKED_STATUS_BY_ID);
	        IOKDBCursor spCursor = spIS.CreateCursor(strQuery);
			spCursor.SetInt(0, nUserID);
			IOKDBResultSet spResultSet = spCursor.Open(1);
			// The lock keys are written only for a locked account. An unlocked one gets no LOCKED
			// key, which ImportLockInfo treats as leaving the state unchanged.
			if (!spResultSet.IsEmpty())
	        {
			    IOKDBRow pRow = spResultSet.GetRow(0);
			    MigrationHelpers.PXINT_SAVE(spME, "LOCKED", 1);
			    MigrationHelpers.PXSTRING_SAVE(spME, "LOCK_DESCRIPTION", (String)pRow.GetString("DESCRIPTION"));
			    MigrationHelpers.PXINT_SAVE(spME, "LOCK_CAN_EXPIRE", pRow.GetInt("LOCKCANEXPIRE"));
			    MigrationHelpers.PXDATE_SAVE(spME, "LOCK_CREATED", pRow.GetDate("LOCKCREATED"));
	        }
		}
        
		public static String DecryptPassword(String strEncryptedPassword, String strUserName)
		{
			String strPlaintextPassword = null;

			try
			{
				// Both helpers use the RC2_40 crypto type keyed by the user name passed in, so
				// decryption needs the same name that was used to encrypt. Errors are logged and
				// rethrown unchanged.
				IXPCrypto spCrypto = XPCrypto.GetInstance(XPCryptoType.RC2_40);
				strPlaintextPassword = spCrypto.Decrypt(strEncryptedPassword, strUserName);
			}
			catch (XPException exception)
			{
				logger.Error(exception, "Failed to decrypt user password.");
				throw exception;
			}

			return strPlaintextPassword;
		}

		public static String EncryptPassword(String strPlaintextPassword, String strUserName)
		{
			String strEncryptedPassword = null;

			try
			{
				// Callers pass the login name for account passwords and the numeric user name for
				// numeric passwords.
				IXPCrypto spCrypto = XPCrypto.GetInstance(XPCryptoType.RC2_40);
				strEncryptedPassword = spCrypto.Encrypt(strPlaintextPassword, strUserName);
			}
			catch (XPException exception)
			{
				logger.Error(exception, "Failed to encrypt user password.");
				throw exception;
			}

			return strEncryptedPassword;
		}

		public static IPTQueryResult CaseInsensitiveNameQuery(String strName, IPTSession spSession)
		{
			// Matches users on both CRC halves of the canonical name, so "ANN" and "ann" find the
			// same user.
			XPCRC.XPCRCValue crcValue = GetUserNameCRC(ConvertToStandardUserName(strName));
			int lCRCA = crcValue.m_crcA;
			int lCRCB = crcValue.m_crcB;

			PTQueryFilter spFilter = new PTQueryFilter(2);
			spFilter.SetOperand(0,PT_PROPIDS.PT_PROPID_USER_NAMECRCA);
			spFilter.SetOperator(0,PT_FILTEROPS.PT_FILTEROP_EQ);
			spFilter.SetValue(0,lCRCA);
			spFilter.SetOperand(1,PT_PROPIDS.PT_PROPID_USER_NAMECRCB);
			spFilter.SetOperator(1,PT_FILTEROPS.PT_FILTEROP_EQ);
			spFilter.SetValue(1,lCRCB);

			IPTQueryResult spUserResult = spSession.GetUsers().Query(PT_PROPIDS.PT_PROPID_ALL, -1, PT_PROPIDS.PT_PROPID_CREATED, 0, -1, spFilter.ToArray());
			return spUserResult;
		}

		public static String GetUserNameFromUserID(InternalSession spIS, int nUserID)
		{
			String strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.GET_USERNAME_FROM_USERID);
			IOKDBCursor spCursor = spIS.CreateCursor(strQuery);
			spCursor.SetInt(0, nUserID);
			IOKDBResultSet spResultSet = spCursor.Open(1);
			// An unknown user ID yields an empty string instead of an error; the lock and unlock
			// audit messages then use that value as the name.
			String strUserName = "";
			if (!spResultSet.IsEmpty())
			{
				IOKDBRow spResultRow = spResultSet.GetRow(0);
				strUserName = spResultRow.GetString("Name");
			}
			return strUserName;
		}
		public static void DeleteUserAdminFolderShortcuts(InternalSession spIS, int nUserID, IOKDBTransaction vTransContext)
		{
			// The delete runs in the caller's transaction, so it commits or rolls back with that
			// transaction.
			String strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.DELETE_USER_ADMIN_FOLDER_SHORTCUTS);
			IOKDBCommand spIOKDBCommand = spIS.CreateCommand(strQuery);
			spIOKDBCommand.SetInt(0, nUserID);
			spIOKDBCommand.Execute(vTransContext);
		}
		public static IPTQueryResult GetAdminFolderShortcuts(InternalSession spIS)
		{
			String strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.QUERY_ADMIN_FOLDER_SHORTCUTS);
			IOKDBCursor spIOKDBCursor = spIS.CreateCursor(strQuery);
			// Shortcuts are looked up for the session's current user. The result has the same
			// three columns as the group queries, with the name column localized.
			spIOKDBCursor.SetInt(0, spIS.GetSessionInfo().GetCurrentUserID());
			IOKDBResultSet spIOKDBResultSet = spIOKDBCursor.Open(-1);
			object[][] anResultSet = Global.InvertToPortalResultSet(spIOKDBResultSet);
			int[] anProperties = { 
									PT_PROPIDS.PT_PROPID_OBJECTID, 
									PT_PROPIDS.PT_PROPID_NAME, 
									PT_PROPIDS.PT_PROPID_ISLOCALIZED
								  };
			PTLocalizedStrings.LocalizeColumnInArray(anResultSet, 
													 20, 
													 0, 
													 2, 
													 1, 
													 spIS);
			IPTQueryResult spQueryResult = new PTQueryResult(anProperties, 1, anResultSet, true);
			return spQueryResult;
		}

		public static IPTQueryResult InternalQueryFlattenedGroups(int nUserID, InternalSession spInternalSession)
		{ 
			// Returns the object ID, name and localization flag for each row the flattened group
			// query yields for the user, with names localized before wrapping.
			String strQuery = UsersPkgSQL.GetQuery(UsersPkgSQL.QUERY_FLATTENED_USERGROUPS);
			IOKDBCursor spCursor = spInternalSession.CreateCursor(strQuery);
			spCursor.SetInt(0, nUserID);
			IOKDBResultSet spResultSet = spCursor.Open(-1);
			object[][] anResultSet = Global.InvertToPortalResultSet(spResultSet);

			int[] anProperties = {PT_PROPIDS.PT_PROPID_OBJECTID, PT_PROPIDS.PT_PROPID_NAME, PT_PROPIDS.PT_PROPID_ISLOCALIZED};

			PTLocalizedStrings.LocalizeColumnInArray(anResultSet, 2, 0, 2, 1, spInternalSession);

			IPTQueryResult spQueryResult = new PTQueryResult(anProperties, anResultSet);
    		return spQueryResult;
		}
	}
}
