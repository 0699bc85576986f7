/*
 * Serves user profile data for the current session: user names, info settings, object properties,
 * the managed-community list and the global user info map. Most reads choose between two queries.
 * The first binds only the target user and is used when callers view themselves or belong
 * hierarchically to group 1. The other also binds the current user ID. SetupProfileCommunity and
 * CleanupProfileCommunity write and clear the same six _Profile settings on the session's user
 * info. Every public method logs a warning and rethrows any failure wrapped in an XPException that
 * names the method and its arguments.
 */
using System;
using com.dalrilia.openfoundation.security;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.properties;

namespace com.dalrilia.server.impl.users
{
	public class PTProfileManager : PTBase, IPTProfileManager, IPTUnknown
	{
		private readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTProfileManager));

		private InternalSession m_InternalSession;

		/// <summary>
		/// Starts true and changes only through SetEnableSecurity; only GetUserProperties reads it,
		/// and only when an edit is requested.
		/// </summary>
		private bool m_bEnableSecurity;

		public PTProfileManager(InternalSession session)
		{
			this.m_InternalSession = session;
			this.m_bEnableSecurity = true;
		}

		public virtual void CleanupProfileCommunity()
		{
			try
			{
				IPTUserInfo uSerInfo = this.m_InternalSession.GetUserInfo();
				string stringValue = null;
				// Each of the six keys that SetupProfileCommunity writes is set to a null string,
				// so no earlier profile values remain.
				uSerInfo.AddUserInfoSetting("_ProfileUserID", stringValue);
				uSerInfo.AddUserInfoSetting("_ProfileUserName", stringValue);
				uSerInfo.AddUserInfoSetting("_ProfileDescription", stringValue);
				uSerInfo.AddUserInfoSetting("_ProfileUniqueName", stringValue);
				uSerInfo.AddUserInfoSetting("_ProfileAuthName", stringValue);
				uSerInfo.AddUserInfoSetting("_ProfileLoginName", stringValue);
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfileManager.CleanupProfileCommunity"
				});
				this.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual IPTQueryResult GetManagedCommunities(int nUserID)
		{
			try
			{
				int currentUserID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
				// flag tells whether the caller belongs hierarchically to group 1, and flag2
				// whether the target does.
				bool flag = PTUser.IsUserInGroupHierarchical(this.m_InternalSession, currentUserID, 1);
				bool flag2 = PTUser.IsUserInGroupHierarchical(this.m_InternalSession, nUserID, 1);
				IOKDBCursor iOKDBCursor = null;
				// Both in group 1 uses the admin query. Caller in group 1 but target not, or a
				// caller viewing themself, uses the viewer query bound to the target. Only the
				// target in group 1 uses the viewee query bound to the caller. Otherwise both IDs
				// are bound. Callers viewing themselves reach the viewer query only when they are
				// outside group 1, because then flag equals flag2.
				if (flag && flag2)
				{
					iOKDBCursor = this.m_InternalSession.CreateCursor(UsersPkgSQL.GetQuery("ADMIN_COMMUNITY_MANAGER_QUERY"));
					iOKDBCursor.SetInt(0, 2);
				}
				else if ((flag && !flag2) || nUserID == currentUserID)
				{
					iOKDBCursor = this.m_InternalSession.CreateCursor(UsersPkgSQL.GetQuery("VIEWER_ADMIN_COMMUNITY_MANAGER_QUERY"));
					iOKDBCursor.SetInt(0, 2);
					iOKDBCursor.SetInt(1, nUserID);
				}
				else if (!flag && flag2)
				{
					iOKDBCursor = this.m_InternalSession.CreateCursor(UsersPkgSQL.GetQuery("VIEWEE_ADMIN_COMMUNITY_MANAGER_QUERY"));
					iOKDBCursor.SetInt(0, 2);
					iOKDBCursor.SetInt(1, currentUserID);
				}
				else
				{
					iOKDBCursor = this.m_InternalSession.CreateCursor(UsersPkgSQL.GetQuery("COMMUNITY_MANAGER_QUERY"));
					iOKDBCursor.SetInt(0, 2);
					iOKDBCursor.SetInt(1, nUserID);
					iOKDBCursor.SetInt(2, currentUserID);
				}
				// The rows are inverted into column-oriented arrays. Columns 0 and 1 are then
				// localized in place before the result is wrapped with the row key list.
				IOKDBResultSet iOKDBResultSet = iOKDBCursor.Open(-1);
				object[][] export = Global.InvertToPortalResultSet(iOKDBResultSet);
				int[] numArray = new int[5];
				numArray[0] = 16;
				numArray[1] = 32;
				numArray[2] = 1;
				numArray[3] = 8;
				int sysFlag = 8192;
				numArray[4] = sysFlag;
				int[] rOWKEYINFORMATION = numArray;
				int num = 512;
				sysFlag = 2;
				PTLocalizedStrings.LocalizeColumnInArray(export, num, sysFlag, 3, 0, this.m_InternalSession);
				PTLocalizedStrings.LocalizeColumnInArray(export, 512, 2, 3, 1, this.m_InternalSession);
				IPTQueryResult result = new PTQueryResult(rOWKEYINFORMATION, 16, export, true);
				return result;
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfileManager.GetManagedCommunities",
					"nUserID",
					nUserID
				});
				this.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual IPTUserInfo GetUserInfo(int nUserID)
		{
			try
			{
				PTUserInfo pTUserInfo = new PTUserInfo();
				IPTSessionInfo sessionInfo = this.m_InternalSession.GetSessionInfo();
				int currentUserID = sessionInfo.GetCurrentUserID();
				bool flag = currentUserID == nUserID;
				// flag2 (self or group 1) selects the query bound only to the target. Otherwise
				// the other query binds the caller ID first and the target ID second.
				bool flag2 = flag || PTUser.IsUserInGroupHierarchical(this.m_InternalSession, currentUserID, 1);
				if (flag)
				{
					// Only for self is the full name taken from the session instead of the query.
					pTUserInfo.SetFullName(sessionInfo.GetCurrentUserName());
				}
				IOKDBCursor iOKDBCursor;
				if (flag2)
				{
					iOKDBCursor = this.m_InternalSession.CreateCursor(UsersPkgSQL.GetQuery("OWN_USER_INFO_QUERY"));
					iOKDBCursor.SetInt(0, nUserID);
				}
				else
				{
					iOKDBCursor = this.m_InternalSession.CreateCursor(UsersPkgSQL.GetQuery("USER_INFO_QUERY"));
					iOKDBCursor.SetInt(0, currentUserID);
					iOKDBCursor.SetInt(1, nUserID);
				}
				IOKDBResultSet iOKDBResultSet = iOKDBCursor.Open(-1);
				int numRows = iOKDBResultSet.GetNumRows();
				for (int i = 0; i < numRows; i++)
				{
					IOKDBRow row = iOKDBResultSet.GetRow(i);
					string text = row.GetString("VALUE");
					if (flag2)
					{
						int @int = row.GetInt("VALUETYPE");
						// Decryption happens only on the privileged path. A VALUETYPE 9 value is
						// decrypted with AES-128, using the Base64-decoded key from the cache
						// entry for its OBJECTID, which is fetched with a security check. On the
						// other path such values come back exactly as stored.
						if (9 == @int)
						{
							int int2 = row.GetInt("OBJECTID");
							try
							{
								PTPropertyCacheEntry pTPropertyCacheEntry = (PTPropertyCacheEntry)Global.GetCache(36).FindOrCreateObjectCheckSecurity(int2, this.m_InternalSession);
								IXPCrypto instance = XPCrypto.GetInstance(XPCryptoType.AES_128);
								byte[] key = XPBase64Coder.Decode(pTPropertyCacheEntry.GetEncryptionKey());
								text = instance.Decrypt(XPConvert.ToString(text), key);
							}
							catch (System.Exception decryptEx)
							{
								this.logger.Warn(decryptEx, "PTProfileManager.GetUserInfo: cannot decrypt property with ID " + int2);
								// A failed lookup or decrypt blanks only this one value and logs
								// it; the loop continues with the remaining rows.
								text = "";
							}
						}
					}
					string text2 = row.GetString("ATTRIBUTE");
					// A MULTIVALUED value of 1 appends through the multi-value call; any other
					// value goes through AddUserInfoSetting, keyed by ATTRIBUTE.
					if (1 == row.GetInt("MULTIVALUED"))
					{
						pTUserInfo.InternalAddMVPropUserInfoSetting(text2, text);
					}
					else
					{
						pTUserInfo.AddUserInfoSetting(text2, text);
					}
				}
				return pTUserInfo;
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfileManager.GetUserInfo",
					"nUserID",
					nUserID
				});
				this.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual object[][] GetUserInfoMap()
		{
			try
			{
				IOKDBCursor iOKDBCursor = this.m_InternalSession.CreateCursor(UsersPkgSQL.GetQuery("USER_INFO_MAP_QUERY"));
				IOKDBResultSet iOKDBResultSet = iOKDBCursor.Open(-1);
				object[][] array;
				// An empty result becomes two empty rows, so callers always get a two-row array,
				// which the assert checks. In the non-empty case the assert holds only if the
				// query yields exactly two columns.
				if (!iOKDBResultSet.IsEmpty())
				{
					array = Global.InvertToPortalResultSet(iOKDBResultSet);
				}
				else
				{
					array = new object[2][];
					for (int i = 0; i < 2; i++)
					{
						array[i] = new object[0];
					}
				}
				OpenCode.Assert(array.Length == 2);
				return array;
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfileManager.GetUserInfoMap"
				});
				this.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual object GetUserName(int nUserID)
		{
			try
			{
				int currentUserID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
				IOKDBCursor iOKDBCursor;
				// Same query choice as SetupProfileCommunity: self or group 1 binds only the
				// target, otherwise the target and then the caller.
				if (currentUserID == nUserID || PTUser.IsUserInGroupHierarchical(this.m_InternalSession, currentUserID, 1))
				{
					iOKDBCursor = this.m_InternalSession.CreateCursor(UsersPkgSQL.GetQuery("USER_NAME_ADMIN_QUERY"));
					iOKDBCursor.SetInt(0, nUserID);
				}
				else
				{
					iOKDBCursor = this.m_InternalSession.CreateCursor(UsersPkgSQL.GetQuery("USER_NAME_QUERY"));
					iOKDBCursor.SetInt(0, nUserID);
					iOKDBCursor.SetInt(1, currentUserID);
				}
				// If the user is missing or not visible to the caller, an error is logged and null
				// is returned instead of an exception. A found row is returned as the inverted
				// array, not as a string, and the assert expects exactly one row.
				IOKDBResultSet iOKDBResultSet = iOKDBCursor.Open(2);
				if (iOKDBResultSet.IsEmpty())
				{
					this.logger.Error("PTProfileManager.GetUserName(), user id " + nUserID + " does not exist, or the current user does not have access.");
					return null;
				}
				object[][] array = Global.InvertToPortalResultSet(iOKDBResultSet);
				OpenCode.Assert(array[0].Length == 1);
				return array;
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfileManager.GetUserName",
					"nUserID",
					nUserID
				});
				this.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual IPTObjectProperties GetUserProperties(int nUserID, bool bRequestEdit)
		{
			try
			{
				int currentUserID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
				// The access level starts at 1 and stays there for read-only requests. With
				// bRequestEdit, security off gives 7. Users editing themselves get 7 only with
				// activity right 40 and keep 1 otherwise. For another user, the level comes from
				// CheckUserAccessToSingleObject.
				int num = 1;
				PTUserManager pTUserManager = new PTUserManager(this.m_InternalSession);
				if (bRequestEdit)
				{
					if (!this.m_bEnableSecurity)
					{
						num = 7;
					}
					else if (currentUserID == nUserID)
					{
						if (this.m_InternalSession.GetSessionInfo().CheckForActivityRight(40))
						{
							num = 7;
						}
					}
					else
					{
						num = pTUserManager.CheckUserAccessToSingleObject(this.m_InternalSession, nUserID);
					}
				}
				// The user is opened with false as the second argument whatever num is; the
				// computed level only goes into the returned properties.
				IPTUser iPTUser = (IPTUser)pTUserManager.Open(nUserID, false);
				string name = iPTUser.GetName();
				string description = iPTUser.GetDescription();
				PTObjectProperties result = new PTObjectProperties(this.m_InternalSession, 1, nUserID, num, name, description);
				return result;
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfileManager.GetUserProperties",
					"nUserID",
					nUserID,
					"bRequestEdit",
					bRequestEdit
				});
				this.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual void SetUserInfoMap(object[][] vsaUserInfoMap)
		{
			try
			{
				// Either activity right 38 or hierarchical membership in group 1 lets the caller
				// replace the map.
				if (!this.m_InternalSession.GetSessionInfo().CheckForActivityRight(38) && !PTUser.IsUserInGroupHierarchical(this.m_InternalSession, this.m_InternalSession.GetSessionInfo().GetCurrentUserID(), 1))
				{
					throw this.ThrowException("PTProfileManager.SetUserInfoMap, current user does not have the activity right to edit the user info map and is not a member of the Administrators group", -2147024891);
				}
				object[][] array = vsaUserInfoMap;
				if (array == null || array.Length == 0)
				{
					throw this.ThrowException("PTProfileManager.SetUserInfoMap - passed null or empty User Info Map", -2147024809);
				}
				// Row 0 holds integer IDs and row 1 holds strings, paired by column. The column
				// count comes from row 0, so row 1 needs at least as many entries. Example: {{5,
				// 7}, {"a", "b"}} inserts (5, "a") and (7, "b"). A map whose row 0 is empty just
				// clears the table.
				int num = array[0].Length;
				IOKDBTransaction transContext = null;
				try
				{
					transContext = this.m_InternalSession.BeginTrans();
					// Clears and re-inserts in one transaction so any exception rolls back to the
					// old map.
					IOKDBCommand iOKDBCommand = this.m_InternalSession.CreateCommand(UsersPkgSQL.GetQuery("CLEAR_USER_INFO_MAP"));
					iOKDBCommand.Execute(transContext);
					if (num > 0)
					{
						IOKDBCommand iOKDBCommand2 = this.m_InternalSession.CreateTable(UsersPkgSQL.GetQuery("USER_INFO_MAP_INSERT"), transContext);
						for (int i = 0; i < num; i++)
						{
							int integer = XPConvert.ToInteger(array[0][i]);
							string @string = XPConvert.ToString(array[1][i]);
							iOKDBCommand2.SetInt(0, integer);
							iOKDBCommand2.SetString(1, @string);
							iOKDBCommand2.AddBatch(transContext);
						}
						iOKDBCommand2.ExecuteBatch(transContext);
					}
					this.m_InternalSession.CommitTrans(transContext);
				}
				catch (XPException ex)
				{
					// An XPException is rewrapped, and any other exception is rethrown unchanged.
					// Both then reach the outer catch, which logs and wraps once more.
					this.m_InternalSession.RollbackTrans(transContext);
					throw XPException.GetInstance(ex);
				}
				catch (System.Exception)
				{
					this.m_InternalSession.RollbackTrans(transContext);
					throw;
				}
			}
			catch (System.Exception ex2)
			{
				string message = Global.DescribeFuncForError(ex2, new object[]
				{
					"PTProfileManager.SetUserInfoMap",
					"vsaUserInfoMap",
					vsaUserInfoMap
				});
				this.logger.Warn(ex2, message);
				throw XPException.GetInstance(message, ex2);
			}
		}

		public virtual void SetupProfileCommunity(int nUserID)
		{
			try
			{
				IPTUserInfo uSerInfo = this.m_InternalSession.GetUserInfo();
				// The ID is stored before the lookup. If the lookup finds nothing,
				// CleanupProfileCommunity clears it again together with the other five keys.
				uSerInfo.AddUserInfoSetting("_ProfileUserID", nUserID);
				int currentUserID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
				IOKDBCursor iOKDBCursor;
				if (currentUserID == nUserID || PTUser.IsUserInGroupHierarchical(this.m_InternalSession, currentUserID, 1))
				{
					iOKDBCursor = this.m_InternalSession.CreateCursor(UsersPkgSQL.GetQuery("USER_NAME_ADMIN_QUERY"));
					iOKDBCursor.SetInt(0, nUserID);
				}
				else
				{
					iOKDBCursor = this.m_InternalSession.CreateCursor(UsersPkgSQL.GetQuery("USER_NAME_QUERY"));
					iOKDBCursor.SetInt(0, nUserID);
					iOKDBCursor.SetInt(1, currentUserID);
				}
				IOKDBResultSet iOKDBResultSet = iOKDBCursor.Open(2);
				if (iOKDBResultSet.IsEmpty())
				{
					this.CleanupProfileCommunity();
					this.ThrowException("PTProfileManager.SetupProfileCommunity(), user id " + nUserID + " does not exist, or the current user does not have access to it.", -2147024891);
				}
				else
				{
					// The cursor is opened with 2, and more than one row for a single ID is
					// treated as an error rather than picking one.
					if (iOKDBResultSet.GetNumRows() > 1)
					{
						string error = Global.ReplaceTokens("PTProfileManager::SetupProfileCommunity, found more than one user with id {0}. This is a serious error.", new object[]
						{
							nUserID
						});
						throw this.ThrowException(error, -2147467259);
					}
					// Columns 0 to 4 map, in order, to the user name, description, unique name,
					// auth name and login name settings.
					IOKDBRow row = iOKDBResultSet.GetRow(0);
					string @string = row.GetString(0);
					uSerInfo.AddUserInfoSetting("_ProfileUserName", @string);
					@string = row.GetString(1);
					uSerInfo.AddUserInfoSetting("_ProfileDescription", @string);
					@string = row.GetString(2);
					uSerInfo.AddUserInfoSetting("_ProfileUniqueName", @string);
					@string = row.GetString(3);
					uSerInfo.AddUserInfoSetting("_ProfileAuthName", @string);
					@string = row.GetString(4);
					uSerInfo.AddUserInfoSetting("_ProfileLoginName", @string);
				}
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfileManager.SetupProfileCommunity",
					"nUserID",
					nUserID
				});
				this.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual void SetEnableSecurity(bool bSecurity)
		{
			this.m_bEnableSecurity = bSecurity;
		}
	}
}
