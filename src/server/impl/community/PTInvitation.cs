/*
 * Keeps an invitation's settings (the default profile ID, the admin folder ID for new users and a
 * list of user group IDs) and saves them through Serialize and through migration Export and
 * Import. The setters check the caller's access through manager classes before storing a value and
 * then mark the object dirty. The getters and setters all take the object's synchronize lock.
 * CreateNewInvitationCode inserts random 12-letter codes for the invitation, retrying when an
 * insert fails. InternalAcceptInvitation uses up a code in a committed transaction, then creates
 * the user through a session impersonating user ID 1, adds the groups, copies the default profile
 * and returns a session for the new user; UndoAcceptOfInvitation gives the use back when a step
 * after that commit fails.
 */
using System;
using System.Security.Cryptography;
using System.Text;

using com.dalrilia.openfoundation.security;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.users;

namespace com.dalrilia.server.impl.community
{
    public class PTInvitation : PTBaseObject, IPTInvitation
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTInvitation));
		/// <summary>
		/// This is the starting value of the countdown in CreateNewInvitationCode, so that loop
		/// makes at most this many insert attempts before giving up.
		/// </summary>
		public const int PT_INVITATIONS_NUMCODETRIES = 5;					//Maximum number of times to retry creating a unique invitation code
        /// <summary>
        /// Each character is an uppercase letter from A to Z, so there are 26^12 (about 9.5 ×
        /// 10^16) possible codes.
        /// </summary>
        public const int PT_INVITATIONS_CODELENGTH   = 12;					//The number of characters in an invitation code
        /// <summary>
        /// InternalAcceptInvitation compares the decrypted code with this string. On a match it
        /// skips the decrement of remaining uses and the acceptance audit entry.
        /// </summary>
        public const string INVITE_CREATEUSER_COMMAND = "PTInternalCreateUser";

		/// <summary>
		/// This is the ID of the user whose profile PTMyPages.CopyUserProfile copies to each user
		/// created through this invitation. It stays 0 until it is set, loaded or imported.
		/// </summary>
		private int			m_nDefaultProfileID	 = 0;
		/// <summary>
		/// This is the admin folder passed to PTUserManager.Create when a user accepts the
		/// invitation.
		/// </summary>
		private int			m_nUserFolderID	     = 0;
		/// <summary>
		/// Stays null until it is set, loaded or imported. Loading and both SetUserGroupIDs
		/// overloads store an empty array rather than null when there are no groups.
		/// </summary>
		private int[]		m_arUserGroupsIDs	 = null;

        public PTInvitation(IInternalManagedObjectServerContext ptSC, InternalSession ptInternalSession)
			:base(ptSC, ptInternalSession)
		{
		}

        /// <summary>
        /// When storing, the int IDs are boxed into the object array that PXARRAY1D_SAVE takes, and
        /// the key is left out when the list is null. When loading, a missing key gives an empty
        /// array, and each element is turned back into an int with XPConvert, so non-int stored
        /// values still load.
        /// </summary>
        public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			base.Serialize(spBag, bStoring);

			if(bStoring)
			{
				PTBasePersist.PXINT_SAVE(spBag,"DEFAULTPROFILEID", m_nDefaultProfileID);
				PTBasePersist.PXINT_SAVE(spBag, "USERFOLDERID", m_nUserFolderID);

				if(null != m_arUserGroupsIDs)
				{
                    object[] arTmpGroupIDs = new object[m_arUserGroupsIDs.Length];
                    for (int i = 0; i < m_arUserGroupsIDs.Length; i++)
					{
						arTmpGroupIDs[i] = m_arUserGroupsIDs[i];
					}
					PTBasePersist.PXARRAY1D_SAVE(spBag,"USERGROUPIDS", arTmpGroupIDs);
				}
			}
			else
			{
				m_nDefaultProfileID = PTBasePersist.PXINT_LOAD(spBag, "DEFAULTPROFILEID", 0);
				m_nUserFolderID     = PTBasePersist.PXINT_LOAD(spBag, "USERFOLDERID", 0);
                object[] arTmpGroupIDs = PTBasePersist.PXARRAY1D_LOAD(spBag, "USERGROUPIDS", null);
                if (null == arTmpGroupIDs)
				{
					m_arUserGroupsIDs = new int[0];
				}
				else
				{
					m_arUserGroupsIDs = new int[arTmpGroupIDs.Length];
					for(int i=0; i<arTmpGroupIDs.Length; i++)
					{
						m_arUserGroupsIDs[i] = XPConvert.ToInteger(arTmpGroupIDs[i]);
					}
				}
			}
		}

		/// <summary>
		/// Reads under the same lock the setters hold during their access check, so it never sees a
		/// value that is still being checked. Any exception is logged and rethrown wrapped in an
		/// XPException that names this function.
		/// </summary>
		public virtual int GetDefaultProfileID()
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					return m_nDefaultProfileID;
				}
			}
			catch(Exception ex)
			{
				string error = Global.DescribeFuncForError(ex, "PTInvitation.GetDefaultProfileID");
                logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		public virtual int GetUserFolderID()
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					return m_nUserFolderID;
				}
			}
			catch(Exception ex)
			{
				string error = Global.DescribeFuncForError(ex, "PTInvitation.GetUserFolderID");
                logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

        /// <summary>
        /// Returns a new array of boxed IDs. Callers can change it without touching the stored
        /// list, and InternalAcceptInvitation converts each element back with XPConvert. The copy
        /// is built inside the lock and returned after the lock is released.
        /// </summary>
        public virtual object[] GetUserGroupIDs()
		{
			try
			{
                object[] outUserGroups;
				lock(GetSynchronizeLock())
				{
					outUserGroups = new object[m_arUserGroupsIDs.Length];
					for(int i=0; i<m_arUserGroupsIDs.Length; i++)
					{
						outUserGroups[i] = m_arUserGroupsIDs[i];
					}
				}
				return outUserGroups;
			}
			catch(Exception ex)
			{
				string error = Global.DescribeFuncForError(ex, "PTInvitation.GetUserGroupIDs");
                logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		/// <summary>
		/// The caller needs at least SELECT access to the user whose profile will be copied. If the
		/// level is lower, ThrowException is called before the assignment, so the field is only
		/// written after a passing check. SetDirty runs after the lock is released.
		/// </summary>
		public virtual void SetDefaultProfileID(int nDefaultProfile)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					PTUserManager userManager = new PTUserManager(GetInternalSession());
					int access = userManager.CheckUserAccessToSingleObject(GetInternalSession(), nDefaultProfile);
					if(PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT > access)
					{
						ThrowException("Invalid default profile ID for invitation.  You do not have select access to user " + nDefaultProfile + ".", PT_RESULTCODES.PT_E_INVALIDARG);
					}

					m_nDefaultProfileID = nDefaultProfile;
				}
				SetDirty(true);
			}
			catch(Exception ex)
			{
				string error = Global.DescribeFuncForError(ex, "PTInvitation.SetDefaultProfileID", "nDefaultProfile", nDefaultProfile);
                logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		/// <summary>
		/// Opens the folder through the session's admin catalog and requires EDIT access before
		/// storing its ID, because InternalAcceptInvitation later creates new users in this folder.
		/// </summary>
		public virtual void SetUserFolderID(int nUserFolderID)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					IPTAdminFolder ptFolder = GetInternalSession().GetSession().GetAdminCatalog().OpenAdminFolder(nUserFolderID, false);
					int access = ptFolder.GetAccessLevel();
					if(PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT > access)
					{
						ThrowException("You do not have permission to edit this admin folder.", PT_RESULTCODES.PT_E_ACCESSDENIED);
					}
					m_nUserFolderID = nUserFolderID;
				}
				SetDirty(true);
			}
			catch(Exception ex)
			{
				string error = Global.DescribeFuncForError(ex, "PTInvitation.SetUserFolderID", "nUserFolderID", nUserFolderID);
                logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		public virtual void SetUserGroupIDs(int[] arUserGroups)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					// A null or empty list stores an empty array and returns at once.
					if(null == arUserGroups || 0 == arUserGroups.Length)
					{
						m_arUserGroupsIDs = new int[0];
						return;
					}

					PTUserGroupManager ugMgr = new PTUserGroupManager(GetInternalSession());
					m_arUserGroupsIDs = new int[arUserGroups.Length];

					for(int i=0; i<arUserGroups.Length; i++)
					{
						int ugID = arUserGroups[i];
						int access = ugMgr.CheckUserAccessToSingleObject(GetInternalSession(), ugID);
						// Each group needs EDIT access, except the built-in Everyone group, which
						// passes without it. For example, the list {Everyone, 57} is accepted only
						// if the caller can edit group 57.
						if(PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT > access && PT_INTRINSICS.PT_USERGROUP_EVERYONE != ugID )
						{
							ThrowException("Invalid list of groups for invitation.  The current user does not have EDIT access to group " + ugID + ".", PT_RESULTCODES.PT_E_INVALIDARG);
						}
						m_arUserGroupsIDs[i] = ugID;
					}
				}

				SetDirty(true);
			}
			catch(Exception ex)
			{
				string error = Global.DescribeFuncForError(ex, "PTInvitation.SetUserGroupIDs", "arUserGroups", arUserGroups);
                logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

        /// <summary>
        /// Follows the same rules as the int[] overload, but each element is first converted with
        /// XPConvert. Here SetDirty is called while the lock is still held.
        /// </summary>
        public virtual void SetUserGroupIDs(object[] arUserGroups)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    if (null == arUserGroups || 0 == arUserGroups.Length)
                    {
                        m_arUserGroupsIDs = new int[0];
                        return;
                    }

                    m_arUserGroupsIDs = new int[arUserGroups.Length];
                    PTUserGroupManager ugMgr = new PTUserGroupManager(GetInternalSession());

                    for (int i = 0; i < arUserGroups.Length; i++)
                    {
                        int ugID = 0;
                        //userGroupIDs can be passed in as integers or Strings.
                        ugID = XPConvert.ToInteger(arUserGroups[i]);
                        int access = ugMgr.CheckUserAccessToSingleObject(GetInternalSession(), ugID);
                        if (PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT > access && PT_INTRINSICS.PT_USERGROUP_EVERYONE != ugID)
                        {
                            ThrowException("Invalid list of groups for invitation.  The current user does not have EDIT access to group " + ugID + ".", PT_RESULTCODES.PT_E_INVALIDARG);
                        }
                        m_arUserGroupsIDs[i] = ugID;

                    }
                    SetDirty(true);
                }
            }
            catch (Exception ex)
            {
                string error = Global.DescribeFuncForError(ex, "PTInvitation.SetUserGroupIDs", "arUserGroups", arUserGroups);
                logger.Warn(ex, error);
                throw XPException.GetInstance(error, ex);
            }
        }

		public override int GetClassID()
		{
			try
			{
    			return PT_CLASSIDS.PT_INVITATION_ID;
			}
			catch(Exception ex)
			{
				string error = Global.DescribeFuncForError(ex, "PTInvitation.GetClassID");
                logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		/// <summary>
		/// Lists the codes stored for this invitation by filtering on its object ID. The rows are
		/// turned into the portal result layout and paired with a fixed array of type codes to
		/// build the PTQueryResult.
		/// </summary>
		public virtual IPTQueryResult QueryInvitationCodes()
		{
			try
			{
				lock(GetSynchronizeLock())
				{
                    IOKDBCursor cursor = GetInternalSession().CreateCursor(CommPkgSQL.GetQuery("INVITATIONSQL_QUERYINVITATIONCODES"));
					cursor.SetInt(0, GetServerContext().GetObjectID());
                    IOKDBResultSet rs = cursor.Open(-1);
					int[] types = {131072, 262144, 65536, 16};
					object[][] results = Global.InvertToPortalResultSet(rs);
					IPTQueryResult result = new PTQueryResult(types, results);
                    return result;
				}
			}
			catch(Exception ex)
			{
				string error = Global.DescribeFuncForError(ex, "PTInvitation.QueryInvitationCodes");
                logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}

		/// <summary>
		/// Checks EDIT access and the arguments, then tries random codes until one inserts,
		/// treating any insert failure as a clash with an existing code. A code is returned only
		/// after its row was written. When object-change auditing is on, an audit entry naming the
		/// default profile is also written.
		/// </summary>
		public virtual string CreateNewInvitationCode(string strInviteName, XPDateTime dtExpiration, int nInvitations)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					PTInvitationManager invitationManager = new PTInvitationManager(GetInternalSession());
					// Access is checked on this invitation's own object ID through the invitation
					// manager, not through the setters' managers.
					int access = invitationManager.CheckUserAccessToSingleObject(GetInternalSession(), GetServerContext().GetObjectID());
					if(PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT > access)
					{
						ThrowException("You do not have permission to edit this invitation.", PT_RESULTCODES.PT_E_ACCESSDENIED);
					}

					// Counts below one are refused, so every stored code starts with at least one
					// use.
					if(nInvitations < 1)
					{
						ThrowException("Cannot create an invitation that invites fewer than one person.", PT_RESULTCODES.PT_E_INVALIDARG);
					}

					// Null, empty and names over 512 characters are refused. The length limit
					// applies to the untrimmed name, and a name made only of whitespace is refused
					// after trimming. The untrimmed name is the one that gets stored.
					if(null == strInviteName || "".Equals(strInviteName) || strInviteName.Length > 512)
					{
						ThrowException("Invalid Invitation name.", PT_RESULTCODES.PT_E_INVALIDARG);
					}
                    string trimmedInviteName = XPStringUtility.Trim(strInviteName);
                    if (trimmedInviteName.Length <= 0)
                    {
                        ThrowException("Invalid Invitation name.", PT_RESULTCODES.PT_E_INVALIDARG);
                    }

                    bool bCreated = false;
					int nTriesLeft = PT_INVITATIONS_NUMCODETRIES;
					String strNewInvitationCode = "";
					// A cryptographic generator supplies the letters, with four fresh bytes drawn
					// for each character.
					RNGCryptoServiceProvider randomGen = new RNGCryptoServiceProvider();
					byte[] randomBytes = new byte[4];
					InternalSession intSession = GetInternalSession();
					// The post-decrement runs the body with nTriesLeft at 4, 3, 2, 1 and 0 after
					// the test, which gives five passes at most.
					while(nTriesLeft-- > 0)
					{
						bCreated = true;
						strNewInvitationCode = "";
						XPStringBuilder invBuilder = new XPStringBuilder(PT_INVITATIONS_CODELENGTH + 1);
						for(int i=0; i<PT_INVITATIONS_CODELENGTH; ++i)
						{
							int nCodeBase = 26;
							randomGen.GetBytes(randomBytes);
							// C# keeps the dividend's sign in %, so the value is in -25..25 and
							// the next line takes its absolute value, which cannot overflow.
							// Example: an Int32 of -53 gives -53 % 26 = -1, which becomes 1, then
							// char 66, 'B'. The value 53 also gives 'B', and 0 gives 'A'.
							int value = BitConverter.ToInt32(randomBytes, 0) % nCodeBase;
							char ch = (char)(((value > 0) ? value : -value) + 65);
							invBuilder.Append(ch);
						}
						strNewInvitationCode = invBuilder.ToString();
						// Any exception from the insert counts as a duplicate code and leads to
						// another try. The exception itself is dropped and only an info line is
						// logged.
						try
						{
                            IOKDBCommand cmd = intSession.CreateCommand(CommPkgSQL.GetQuery("INVITATIONSQL_CREATEINVITATIONCODE"));
							cmd.SetInt(0, GetServerContext().GetObjectID());
							cmd.SetDate(1, dtExpiration);
							cmd.SetInt(2, nInvitations);
							cmd.SetString(3, strNewInvitationCode);
							cmd.SetString(4, strInviteName);
							cmd.Execute();
						}
						catch(Exception) 
						{
							bCreated = false;
							logger.Info("CPTInvitation::CreateInvitationCode: created an invitation code that already existed in PTCurrentInvites.  Will try " + PT_INVITATIONS_NUMCODETRIES + " times before failing.");
						}
	
						// Leaves the loop as soon as one insert succeeds, or after the pass in
						// which the countdown reached zero.
						if(bCreated || 0 >= nTriesLeft)
						{
							break;
						}
					}

					// bCreated holds the result of the last attempt only, and the loop ends at the
					// first success, so false here means every attempt failed.
					if(!bCreated)
					{
						ThrowException("Could not create an invitation code that does not already exist (tried several times). Please try again.", PT_RESULTCODES.PT_E_DBERROR);
					}

					// The profile name is looked up only when object-change auditing is on. If no
					// row comes back for the default profile, the message uses an empty name.
					bool bAuditingEnabled = PTAuditManager.ShouldAuditMessageOfType(intSession, PT_AUDIT_TYPES.PT_AUDIT_OBJECT_CHANGE);
					if(bAuditingEnabled)
					{
						string strProfileName = "";
                        IOKDBCursor cursor = intSession.CreateCursor(CommPkgSQL.GetQuery("INVITATIONSQL_QUERYDEFPROFILENAME"));
						cursor.SetInt(0,GetDefaultProfileID());
                        IOKDBResultSet rs = cursor.Open(1);
                        IOKDBRow row = rs.GetRow(0);
						if(null != row)
						{
							strProfileName = row.GetString("NAME");
						}
						// The audit entry is recorded against this invitation's object ID and
						// name, and the message includes the new code.
						intSession.AuditMsg(44, GetServerContext().GetObjectID(), GetName(), 1, "Invitation code '" + strNewInvitationCode + "' is being created with default profile " + strProfileName + ".");
					}
                    return strNewInvitationCode;
				}
			}
			catch(Exception ex)
			{
				string error = Global.DescribeFuncForError(ex, "PTInvitation.CreateNewInvitationCode", "strInviteName", strInviteName, "dtExpiration", dtExpiration, "nInvitations", nInvitations);
                logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}
		}
		//
		// Production Code
		//


		public static IPTSession InternalAcceptInvitation(string strInvitationCode, string strProposedUserName,string strProposedPassword, InternalSession ptIS)
		{
            // Enable AutoRegistration AND create user
            // Where strInvitationCode is encrypted "PTInternalCreateUser" string
            bool bCreateUpdateOnlyInvitation = false;
            // The cipher key comes from server configuration. A code that decrypts to
            // INVITE_CREATEUSER_COMMAND marks a create-user-only request. Any code that does not
            // decrypt, or decrypts to something else, is handled as a regular invitation code.
            string sKey = (string)ptIS.GetServerConfigParameter(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_INVITE_CIPHER_KEY);
            string sDecryptedInvitationCode = "";
            try
            {
                sDecryptedInvitationCode = XPCrypto.Decrypt(strInvitationCode, sKey);
                if (sDecryptedInvitationCode.Equals(INVITE_CREATEUSER_COMMAND))
                {
                    bCreateUpdateOnlyInvitation = true;
                    // The plain command string replaces the encrypted code, so the row read below
                    // is looked up under that string, and the log messages show it.
                    strInvitationCode = INVITE_CREATEUSER_COMMAND;
                }
            }
            catch (Exception)
            {
                // This is an expected exception as we want to check to see if we can decrypt the invitation code.  
                // If we can't, we're using a regular invitation code and we want to throw exceptions from below logic
            }
            int numInvitations   = 0;
            int invitationID     = 0;
			XPDateTime expiration = null;
            IOKDBTransaction dbTransContext = null;
			try
            {
                //Open a new connection so that the operations we are performing will be committed independenly 
                //and won't be rolled back if we have to checkin the user.
                dbTransContext = ptIS.BeginTrans();
				//Decrement remaining number of users that can use this invitation.
				//If you log in successfully, you will create a user.
				if(!bCreateUpdateOnlyInvitation)
				{
                    // Exactly one row must change; any other count is reported as no invitations
                    // left, with the given result code. Create-user-only requests skip this
                    // decrement.
                    IOKDBCommand cmdDecrUsesLeft = ptIS.CreateCommand(CommPkgSQL.GetQuery("INVITATIONSQL_UPDATENEXTINVITENUM"));
					cmdDecrUsesLeft.SetString(0, strInvitationCode);
					int numRows = cmdDecrUsesLeft.Execute(dbTransContext);
					if(1 != numRows)
					{
						logger.Warn("There are no invitations left for invitation code " + strInvitationCode + ".");
                        PTBase.ThrowExceptionStatic("There are no invitations left for invitation code " + strInvitationCode + ".", -2147204088); // # of invites left < 1
					}
				}

				//Read the new information (# invites left) from Database
                IOKDBCursor cursorGetDecrNextInvNum = ptIS.CreateCursor(CommPkgSQL.GetQuery("INVITATIONSQL_SELECTNEXTINVITENUM"));
				cursorGetDecrNextInvNum.SetString(0, strInvitationCode);
                // The read uses the same transaction as the decrement, so for regular codes it
                // sees the count after this decrement.
                IOKDBResultSet rsNextInvNum = cursorGetDecrNextInvNum.Open(dbTransContext,1);
                IOKDBRow rowNextInvNum = rsNextInvNum.GetRow(0);
				if(null == rowNextInvNum)
				{
					PTBase.ThrowExceptionStatic("PTCurrentInvites table is corrupt.",PT_RESULTCODES.PT_E_DBERROR); // invitation code is NOT in public.PTCurrentInvites
				}

				// After the increment below, a stored value of 0 becomes 1 and passes the check
				// that follows. A value of -1 or less becomes 0 or less and is refused.
				numInvitations   = rowNextInvNum.GetInt("NumInvites");
				numInvitations++;  //we must incrememnt the value by one because when the value incremented in PTPGInvitation::UpdateNextInviteNum() we commited to the DB... 
                //and we re-readthe updated numInvitation value.  However when we read the value we actually deincremenet the value by one.
				//Since the true value of numInvitiations should be incremented by one.  We do so above so we know what value to use and the next operation that accesses the DB can use the correct value.
				invitationID     = rowNextInvNum.GetInt("InvitationID");
				expiration       = rowNextInvNum.GetDate("ExpirationDate");
				//check to make sure the invitation is valid, before the commit, so that a refused accept rolls the decrement back.
				if(numInvitations <= 0)
				{
					logger.Info("There are no invitations left for invitation code " + strInvitationCode + ".");
					PTBase.ThrowExceptionStatic("There are no invitations left for invitation code " + strInvitationCode + ".", -2147204088); // # of invites left < 1
				}

				// An expired code is refused inside the transaction, so the rollback in the catch
				// also undoes the decrement made above.
				if(expiration.Before(new XPDateTime()))
				{
					logger.Info("Invitation code " + strInvitationCode + " has expired.");
					PTBase.ThrowExceptionStatic("Invitation code " + strInvitationCode + " has expired.", PT_RESULTCODES.PT_E_INVITATIONEXPIRED);
				}
				// The commit makes the decrement permanent before any user is created. Steps after
				// this point that fail before the group stage call UndoAcceptOfInvitation to give
				// the use back.
				ptIS.CommitTrans(dbTransContext);
            }
			catch(Exception ex)
			{
				// Rolls back the decrement for any refusal above, then rethrows the error wrapped
				// in an XPException.
				ptIS.RollbackTrans(dbTransContext);
				throw XPException.GetInstance(ex);
			}

			//<local machine administrator>  
			int nAdmin = 1;
			// The invitation is opened and the new user is created through a session impersonating
			// user ID 1, not the caller's session.
			IPTSession ptAdminSession = ptIS.ImpersonateUser(nAdmin);
            InternalSession ptISAdmin = ((IInternalPTSession)ptAdminSession).GetInternalSession();
			IPTInvitation invite = (IPTInvitation)ptAdminSession.GetInvitations().Open(invitationID, false);
			// If the invitation cannot be opened, one use is returned to the code before the error
			// is thrown.
			if(null == invite)
			{
				UndoAcceptOfInvitation(strInvitationCode, ptISAdmin);
				PTBase.ThrowExceptionStatic("Could not open invitation " + invitationID + ".", PT_RESULTCODES.PT_E_INVITATIONINVALID);
			}

			int userID = 0;
            dbTransContext = null;
			try
			{
				//Create the user
				PTUserManager uMgr = new PTUserManager(ptISAdmin);
                uMgr.CreateUsingInvitation(true);
				// The new user is created in the admin folder stored on the invitation.
				IPTUser user = (IPTUser)uMgr.Create(invite.GetUserFolderID());
				user.SetName(strProposedUserName);
                user.SetPassword(strProposedPassword);
                // Automatic unique naming is set to 0 for this user before Store is called.
                user.SetServerContextSettings(PT_SERVERCONTEXT_SETTINGS.PT_SERVERCONTEXT_AUTOUNIQUENAMING, 0);
				user.Store();
				// The ID is read after Store and before unlocking, because the group and profile
				// steps below need it.
				userID = user.GetObjectID();
                user.UnlockObject();

                // Create-user-only requests write no acceptance audit entry.
                if (PTAuditManager.ShouldAuditMessageOfType(ptISAdmin, PT_AUDIT_TYPES.PT_AUDIT_OBJECT_CHANGE) && !bCreateUpdateOnlyInvitation)
				{
                    ptISAdmin.AuditMsg(44, invitationID, invite.GetName(), 1, "New user ' " + strProposedUserName + " ' is accepting this invitation using code " + strInvitationCode + ".");
				}
			}
			catch(Exception ex)
			{
                // Any failure while creating or storing the user returns the use to the code
                // before the error is rethrown.
                UndoAcceptOfInvitation(strInvitationCode, ptISAdmin);
				throw XPException.GetInstance(ex);
			}
            //Commit the user checkin in a seperate transaction block to avoid nested transactions
            dbTransContext = null;
			try
			{
                dbTransContext = ptISAdmin.BeginTrans();
				//Assign groups to user
				object[] arUserGroupIDs = invite.GetUserGroupIDs();
				if(arUserGroupIDs.Length > 0)
				{
                    for (int i = 0; i < arUserGroupIDs.Length; i++ )
					{
						int groupID = XPConvert.ToInteger(arUserGroupIDs[i]);
                        // Each group is looked up through the impersonated session. A group that
                        // returns no row is logged and skipped, as is one that InternalAddUser
                        // does not add, so a missing group does not stop the accept.
                        IPTQueryResult cursor = ptAdminSession.GetUserGroups().QuerySingleObject(groupID);
                        if (cursor.RowCount() > 0)
						{
							bool bAdded = PTUserGroup.InternalAddUser(ptISAdmin, userID, groupID, dbTransContext, true);
							if(!bAdded)
							{
                                logger.Info("Invitation code " + strInvitationCode + " failed to add user " + userID + " to group " + groupID + ".");
							}
						}
						else
						{
                            // must have group browse to put the user in that group.
                            logger.Info("Invitation code " + strInvitationCode + " failed to add user " + userID + " to group " + groupID + " because this group could not be opened.");
						}
					}
				}
				ptISAdmin.CommitTrans(dbTransContext);
            }
			catch(Exception ex)
			{
				// Failures here roll back only the group changes and do not call
				// UndoAcceptOfInvitation, because the user already exists and the use stays
				// consumed.
				ptISAdmin.RollbackTrans(dbTransContext);
				throw XPException.GetInstance(ex);
			}
            //<set up their folders and pages (profile)>
			logger.Info("User " + userID + " has accepted invitation code " + strInvitationCode + ".");
			// The default profile is copied after the groups are committed. The session returned
			// is for the new user, impersonated from the admin session.
			PTMyPages.CopyUserProfile(ptISAdmin, invite.GetDefaultProfileID(), userID, false);
			return ptISAdmin.ImpersonateUser(userID);
		}

		/// <summary>
		/// Reverses one decrement by running the re-increment query without a transaction. A row
		/// count other than one is reported as no invitations left, with an invalid-argument code.
		/// </summary>
		public static void UndoAcceptOfInvitation(string strInvitationCode, InternalSession ptIS)
		{
            IOKDBCommand cmdNextInvNum = ptIS.CreateCommand(CommPkgSQL.GetQuery("INVITATIONSQL_REINCREMENTINVITENUM"));
			cmdNextInvNum.SetString(0, strInvitationCode);
			int numRows = cmdNextInvNum.Execute();
			if(1 != numRows)
			{
				logger.Warn("There are no invitations left for invitation code " + strInvitationCode + ".");
                PTBase.ThrowExceptionStatic("There are no invitations left for invitation code " + strInvitationCode + ".", PT_RESULTCODES.PT_E_INVALIDARG); //# invites left < 1
			}
            logger.Info("CPTInvitation.UndoAcceptOfInvitation : Undoing the accept of the invitation by re-incrementing the number of invitations left for this invitation code in the database.");
		}

        /// <summary>
        /// Deletes the stored codes for the given invitation ID inside the caller's transaction,
        /// which the caller must commit or roll back.
        /// </summary>
        public static void InternalDeleteCurrentInvitesForInvitation(int nInvitationID, InternalSession ptInternalSession, IOKDBTransaction dbTransContext)
        {
            IOKDBCommand cmd = ptInternalSession.CreateCommand(CommPkgSQL.GetQuery("INVITATIONSQL_DELETECURRENTINVITES"), 1);
            cmd.SetInt(0, nInvitationID);
            cmd.Execute(dbTransContext);
        }

		/// <summary>
		/// Removes expired invitations, using the current time as the cut-off. Any exception rolls
		/// back the transaction and is rethrown wrapped.
		/// </summary>
		public static void Clean(InternalSession spInternalSession)
		{
            IOKDBTransaction dbTransContext = null;
			try
			{
                dbTransContext = spInternalSession.BeginTrans();
                IOKDBCommand cmd = spInternalSession.CreateCommand(CommPkgSQL.GetQuery("INVITATIONSQL_CLEANEXPIREDINVITATIONS"));
				cmd.SetDate(0, new XPDateTime());
				cmd.Execute();
				spInternalSession.CommitTrans(dbTransContext);
			}
			catch(Exception ex)
			{
				spInternalSession.RollbackTrans(dbTransContext);
				throw XPException.GetInstance(ex);
			}
		}

		//
		// Objectmover Code
		//

		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			// Writes the base data first, then a PTINVITATION complex element. It holds the
			// profile, the groups and the folder as references typed as user, user group and admin
			// folder, not as bare integers.
			try 
			{
				lock(GetSynchronizeLock())
				{
					//Create an empty PTMigrationElement object
                    IPTMigrationElement pEMO = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());

					//Now a Complex or Simple Element may now be added to the Empty Migration Element Object
					Boolean bIsComplexElement = true;

					ExportBasic(pEMO, pMigrationConfigBag);

					//Add a complex or simple element. bIsComplexElement indicates
					//which one you want to add to your Migrationelement object.
					pEMO.BeginComplexElement("PTINVITATION", bIsComplexElement);

					//PTStoreBase.PXINT_SAVE to store an INT type to your Migration element Object
					MigrationReference RefDefaultProfileID = new MigrationReference(1, PT_CLASSIDS.PT_USER_ID, m_nDefaultProfileID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(pEMO, "DEFAULTPROFILEID", RefDefaultProfileID);

					//PXINT_SAVE to store an INT type to your Migration element Object
					if(null != m_arUserGroupsIDs)
					{
						int numIDs = m_arUserGroupsIDs.Length;
						MigrationReference[] aID = new MigrationReference[numIDs];
						for(int i=0; i<numIDs; i++)
						{
							aID[i] = new MigrationReference(1, PT_CLASSIDS.PT_USERGROUP_ID, m_arUserGroupsIDs[i]);
						}

						MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(pEMO, "USERGROUPIDS", aID);
					}

					MigrationReference RefUserFolderID = new MigrationReference(1, PT_CLASSIDS.PT_ADMIN_FOLDER_ID, m_nUserFolderID);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(pEMO, "USERFOLDERID", RefUserFolderID);

					//When finished with your Migration element object
					//you must close the element
					pEMO.EndComplexElement("PTINVITATION");

					return pEMO;
				}
			}
			catch (Exception ex)
            {
				string error = Global.DescribeFuncForError(ex, "PTInvitation.Export", "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
            }
		}

		/// <summary>
		/// Reads back the fields Export wrote. If the groups element is missing, the current group
		/// list is left unchanged. Unlike the setters, it makes no access check on the imported IDs
		/// and does not call SetDirty.
		/// </summary>
		public override void Import(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag)
		{
			try 
			{
				XPAssert.AssertArgumentNotNull("Invalid migration element object passed in to Import", pMigrationElement);
				XPAssert.AssertArgumentNotNull("Invalid migration config bag object passed in to Import", pMigrationConfigBag);

				lock(GetSynchronizeLock())
				{
					//Needed to do PTMigrationManager operations
                    IPTMigrationElement pEMO = pMigrationElement;

					Boolean bIsComplexElement = false;

					ImportBasic(pEMO, pMigrationConfigBag);

					//Add a complex or simple element
					//the bIsComplexElement member variable specifies
					//which to add.
					pEMO.BeginComplexElement("PTINVITATION", bIsComplexElement);

					MigrationReference RefDefaultProfileID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(pEMO, "DEFAULTPROFILEID");
					m_nDefaultProfileID = RefDefaultProfileID.GetObjectID();

					if(pEMO.ChildElementExists("USERGROUPIDS"))
					{
						// if this element is not there (i.e. no groups)
						// we will default to using no errors
						MigrationReference[] aUserGroupIDs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(pEMO,"USERGROUPIDS");
						m_arUserGroupsIDs = new int[aUserGroupIDs.Length];

						for(int i=0; i<aUserGroupIDs.Length; i++)
						{
							m_arUserGroupsIDs[i]   = aUserGroupIDs[i].GetObjectID();
						}
					}

					MigrationReference RefFolderID = MigrationHelpers.PXOBJECTREFERENCE_LOAD(pEMO, "USERFOLDERID");
					m_nUserFolderID = RefFolderID.GetObjectID();

					pEMO.EndComplexElement("PTINVITATION"); //End the complex block
				}
			}
			catch (Exception ex) 
			{
				string error = Global.DescribeFuncForError(ex, "PTInvitation.Import", "pMigrationElement", pMigrationElement, "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(ex, error);
				throw XPException.GetInstance(error, ex);
			}    
		}
	} 
} 
