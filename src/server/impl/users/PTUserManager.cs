namespace com.dalrilia.server.impl.users
{
    using System;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openkernel.db;
    using com.dalrilia.openkernel.log;
    using com.dalrilia.openkernel.util;
    using com.dalrilia.openlog;
    using com.dalrilia.server.impl.admin;
    using com.dalrilia.server.impl.community;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.server.impl.directory;

    public sealed class PTUserManager : PTBaseObjectManager, IPTUserManager
    {
        private static readonly OMUserSchema USER_OMSCHEMA = new OMUserSchema();
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTUserManager));
        private int m_nAuthSourceID;
        private int m_nDefaultProfile;
		
        private bool m_bCreateUsingInvitation = false;

        public PTUserManager(InternalSession internalSession): base(internalSession)
        {
            SetCreationRight(23);
        }

        /// <summary> Query locked account records.</summary>
        /// <param name="bstrDescription">  Can be null or "" if you want to query all descriptions </param>
        /// <param name="nSkipRows">        </param>
        /// <param name="nMaxRows">         Max number of rows to retrieve </param>
        /// <returns> A query result of the locked accounts </returns>
        /// <exception cref="PortalException"> an encompassing exception, see inner exception for details
        ///           <br>Errors: </br>
        ///           <br>-2147467259(0x80004005)  - USER_E_ACCESSDENIED    </br>
        ///           <br>-2147024809(0x80070057)  - E_INVALIDARG           </br></exception>
        public IPTQueryResult GetLockedAccounts(string bstrDescription, int nSkipRows, int nMaxRows)
        {
            try
            {
                // Lock rows for users who no longer exist are purged first, so the locked-account
                // query below cannot return them.
                IOKDBCommand deleteCommand = GetInternalSession().CreateCommand(UsersPkgSQL.GetQuery("DELETE_NONEXISTANT_LOCKED_USERS"));
                deleteCommand.Execute();

                // A negative value for this setting skips the expiry step, so existing locks are
                // kept and none are removed by age.
                int minutesToLockAfterNumberOfTries = XPConvert.ToInteger(GetInternalSession().GetServerConfigParameter(13));

                // Clear the locked accounts.
                if (minutesToLockAfterNumberOfTries >= 0)
                {
                    // The minutes are turned into milliseconds to find the cut-off time. For
                    // example, 30 minutes gives 30*60*1000 = 1,800,000 ms, so locks older than
                    // half an hour before now are deleted.
                    long milliSecToLockAfterNumberOfTries = minutesToLockAfterNumberOfTries*60*1000;
                    XPDateTime timeToDelete = new XPDateTime(XPSystem.GetCurrentTimeMilliSec() - milliSecToLockAfterNumberOfTries);
                    string strSQL = UsersPkgSQL.GetQuery("DELETE_EXPIRED_ACCOUNT_LOCKS");
                    deleteCommand = GetInternalSession().CreateCommand(strSQL);
                    // Parameter 0 is bound to 1 and parameter 1 to the cut-off date, in the order
                    // the DELETE_EXPIRED_ACCOUNT_LOCKS statement expects.
                    deleteCommand.SetInt(0, 1);
                    deleteCommand.SetDate(1, timeToDelete);
                    deleteCommand.Execute();
                }
				

                string strQuery;
                IOKDBCursor cursor;
                // A null or empty description selects the unfiltered query. Only the filtered
                // query binds a string parameter.
                if(bstrDescription == null || bstrDescription.Length == 0)
                {
                    strQuery = UsersPkgSQL.GetQuery("QUERY_ALL_LOCKED_ACCOUNTS");
                    cursor = GetInternalSession().CreateCursor(strQuery);
                }
                else
                {
                    strQuery = UsersPkgSQL.GetQuery("QUERY_SOME_LOCKED_ACCOUNTS");
                    cursor = GetInternalSession().CreateCursor(strQuery);
                    cursor.SetString(0, bstrDescription);
                }
				
                // Open takes the row limit first and the skip count second, which is the reverse
                // of this method's parameter order.
                IOKDBResultSet resultSet = cursor.Open(nMaxRows, nSkipRows);
                // These property IDs label the result columns in order and must match the columns
                // the locked-account queries select. Against the user schema they are 16 NAME,
                // 1073741824 LOGINNAME, 32 DESCRIPTION, 2048 FOLDERID, 64 CREATED and 65536
                // AUTHSOURCEID, with 1 first.
                int [] propIDs = {1, 16, 1073741824, 32, 2048, 64, 65536};
						
                return new PTQueryResult(propIDs, Global.InvertToPortalResultSet(resultSet));
            }
            catch(Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTUserManager.GetLockedAccounts", "bstrDescription", bstrDescription,
                                                          "nSkipRows", nSkipRows, "nMaxRows", nMaxRows);
                                                          logger.Warn(e, str);
                                                          throw XPException.GetInstance(str, e);
            }
        }

        /// <summary>  Create a new user from the supplied information. </summary>
        /// <param name="strInvitationCode"> Code that locates an existing invitation attached to a community. Invitation must still be valid (i.e. user has access to community  invited to, invitation not expired). </param>
        /// <param name="strProposedUserName"> Login name that the user would like to use. The name will be used if it is unique. Also set the general name property. Must be null or empty if user name is already set in the invitation.  <br>Users with invitations can still use the "AcceptInvitation" call even if the user already has a login name set. </br>For the most backwards compatibility, this call  will ignore the proposed login name if such already exists for the invitation. </param>
        /// <param name="strProposedPassword">Password the user would like to use. The password will be verified against any password rules defined in the password policy used by the Identity Provider Source (Authentication Source) specified above.  The password is only used by the OOTB Default Authentication source (the one used as last resort). Must be null or empty  if password  is already set in the invitation.  <br>Currently assigned to  a community invitation</br>  <br>Note that an error is returned if Set is called more than once after the call </br>Like the login name, this call will ignore the new password if one already exists.</param>
        /// <returns>Returns a newly created session object that has been authenticated as the newly created identity  on successful creation of user</returns> 
        /// <exception cref="PortalException"> an encompassing exception, see inner exception for details
        ///           <br>Errors: </br>
        ///           <br>-2147467259(0x80004005)  - USER_E_ACCESSDENIED    </br> <br>-2147467262(0x80004002)  - USER_E_INVALIDINSTANCE</br>
        ///           <br>-2147024809(0x80070057)  - E_INVALIDARG           </br></exception>
        public IPTSession AcceptInvitation(string strInvitationCode, string strProposedUserName, string strProposedPassword)
        {
            try
            {
                IPTSession vUserSession = PTInvitation.InternalAcceptInvitation(strInvitationCode,strProposedUserName, strProposedPassword, GetInternalSession());
                // A null session is turned into an access-denied error. The catch below then wraps
                // it like any other failure.
                if(null == vUserSession)
                    ThrowException("Unable to process invitation code " + strInvitationCode + " for this user.", -2147467259);
                return vUserSession;
            }
            catch(Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTUserManager.AcceptInvitation", "strInvitationCode", strInvitationCode,
                                                          "strProposedUserName", strProposedUserName);
                                                          logger.Warn(e, str);
                                                          throw XPException.GetInstance(str, e);
            }
        }
		
        /// <summary> Add nNewFolderIDShortcut to the list of admin folder shortcuts for the caller. </summary>
        /// <param name="nNewFolderIDShortcut"> Folder to add to the list of admin folder shortcuts </param>
        /// <exception cref="PortalException"> an encompassing exception, see inner exception for details
        ///           <br>Errors: </br>
        ///           <br>-2147467259(0x80004005)  - USER_E_ACCESSDENIED    </br>
        ///           <br>-2147024809(0x80070057)  - E_INVALIDARG           </br></exception>
        public void AddAdminFolderShortcut(int nNewFolderIDShortcut)
        {
            try 
            {
                string strSQL = UsersPkgSQL.GetQuery("ADD_FOLDER_SHORTCUT");
                IOKDBCommand command = GetInternalSession().CreateCommand(strSQL);
                command.SetInt(0, GetInternalSession().GetSessionInfo().GetCurrentUserID());
                command.SetInt(1, nNewFolderIDShortcut);
                int nRowsAffected = command.Execute();
                // Exactly one inserted row is expected for each added shortcut.
                OpenCode.Assert(1 == nRowsAffected);
            }
            catch(Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTUserManager.AddAdminFolderShortcut", "nNewFolderIDShortcut", nNewFolderIDShortcut);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary> Remove nFolderIDShortcut from the caller's list of admin folder shortcuts. </summary>
        /// <param name="nFolderIDShortcut"> Folder to remove from the list of admin folder shortcuts </param>
        /// <exception cref="PortalException"> an encompassing exception, see inner exception for details
        ///           <br>Errors: </br>
        ///           <br>-2147467259(0x80004005)  - USER_E_ACCESSDENIED    </br>
        ///           <br>-2147024809(0x80070057)  - E_INVALIDARG           </br></exception>
        public void RemoveAdminFolderShortcut(int nFolderIDShortcut)
        {
            try
            {
                string strSQL = UsersPkgSQL.GetQuery("REMOVE_FOLDER_SHORTCUT");
                IOKDBCommand command = GetInternalSession().CreateCommand(strSQL);
                command.SetInt(0, GetInternalSession().GetSessionInfo().GetCurrentUserID());
                command.SetInt(1, nFolderIDShortcut);
                // The affected row count is not checked, so removing a shortcut that is not in the
                // list raises no error.
                command.Execute();
            }
            catch(Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTUserManager.RemoveAdminFolderShortcut", "nFolderIDShortcut", nFolderIDShortcut);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        /// <summary> Get the list of admin folder shortcuts for the caller. </summary>
        /// <returns> A query result with properties FOLDERID, PARENTFOLDERID, NAME, DESCRIPTION, CREATED, AFSeq </returns>
        /// <exception cref="PortalException"> an encompassing exception, see inner exception for details
        ///           <br>Errors: </br>
        ///           <br>-2147467259(0x80004005)  - USER_E_ACCESSDENIED    </br>
        ///           <br>-2147024809(0x80070057)  - E_INVALIDARG           </br></exception>
        public IPTQueryResult QueryAdminFolderShortcuts()
        {
            try 
            {
                return PTUser.GetAdminFolderShortcuts(GetInternalSession());
            }
            catch(Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTUserManager.QueryAdminFolderShortcuts");
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public override int Clone(int nObjectID, int nNewNameOrNewFolderID)
        {
            try
            {
                // Users can never be copied. This throw is caught below, logged and rethrown
                // wrapped, so callers always receive the wrapped exception.
                throw ThrowException("Unsupported function. Cannot copy Users.", -2147467263);
            }
            catch(Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTUserManager.Clone", "nObjectID", nObjectID, "nNewNameOrNewFolderID", nNewNameOrNewFolderID);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public override int Clone(int nObjectID, string strNewNameOrNewFolderID)
        {
            try
            {
                // Like the other overload, this one always fails.
                throw ThrowException("PTUserManager.Clone(): Unsupported function. Cannot copy Users.", -2147467263);
            }
            catch(Exception e)
            {
                string str = Global.DescribeFuncForError(e, "PTUserManager.Clone", "nObjectID", nObjectID, "strNewNameOrNewFolderID", strNewNameOrNewFolderID);
                logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
            }
        }

        public override OMSchema GetSchemaInfo()
        {
            return USER_OMSCHEMA;
        }

        public override bool EveryoneMustHaveReadAccess()
        {
            return false;
        }

        public override bool UseFolderLevelACLOnly()
        {
            return true;
        }

        public override bool SupportsLocalization()
        {
            return false;
        }

        public override bool StoreFullACL()
        {
            // must write a full ACL so that everyone is granted read access to all users by default
            // note that this does not destroy the UseFolderLevelACLOnly behavior because all other
            // subject ID's /have/ to have read access to users to be able to do anything with them
            return true;
        }
		
        protected override void OnCreateObject(int nObjID, PTBaseObject baseObject)
        {
            PTUser thisUser = (PTUser)baseObject;
            // The unique auth name is seeded with the object's UUID, so it is unique whatever
            // login name the user has.
            thisUser.SetUniqueAuthName(thisUser.GetObjectUUID());
        }

        protected override PTBaseObject InstantiateManagedInstance(IXPPropertyBag bag, PTServerContext serverContext, InternalSession session)
        {
            return new PTUser(serverContext, session);
        }
        
        public override void OnCreateCheckActivityRight()
        {
            // If reading the setting throws XPException, the exception is swallowed and the value
            // stays null. A null value means creation is not open to all.
            object openToAllSetting = null;
            try {
                openToAllSetting = GetInternalSession().GetServerConfigParameter(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_ALLOW_NEW_USER_CREATION_TO_ALL);
            }
            catch (XPException) {} // defaults to false
            bool bOpenToAll = false;
            if (openToAllSetting != null) {
                bOpenToAll = XPConvert.ToBoolean(openToAllSetting);
            }

            // The base creation-right check runs only when creation is not open to all and the
            // create is not coming from an invitation. Either condition alone skips it.
            if (!bOpenToAll && !m_bCreateUsingInvitation) {
                base.OnCreateCheckActivityRight();
            }
        }

        /// <summary> Renames an object when a rename is needed because a duplicate name crc collision has been detected</summary>
        /// <param name="strOriginalName"></param>
        /// <param name="strOriginalLogin"></param>
        /// <param name="nTries"> the number of times to retry. Should not start at 0. </param>
        /// <param name="spSC"></param>
        /// <param name="spBag"></param>
        /// <returns> The new rename</returns>
        public override string OnRenameRetry(string strOriginalName, string strOriginalLogin, int nTries, IPTServerContext spSC, IXPPropertyBag spBag)
        {
            // we need to look up to see if there are other users with the same namecrc as this one. Note that we ignore full dups -
            // these will be discovered to be duplicates at commit type
            // to do this, execute a query against the database to fetch the user names

            String query = UsersPkgSQL.GetQuery("QUERY_DUPLICATE_USERS");

            IOKDBCursor cursor = GetInternalSession().CreateCursor(query);
            // A missing CRC in the bag reads as 0.
            int crca = PTBasePersist.PXINT_LOAD(spBag, "NAMECRC_A", 0);
            int crcb = PTBasePersist.PXINT_LOAD(spBag, "NAMECRC_B", 0);
            cursor.SetInt(0, crca);
            cursor.SetInt(1, crcb);
            IOKDBResultSet res = cursor.Open(-1);

            // remove the full dups.
            bool bDups = false;
            int nObjectID = spSC.GetObjectID();
            int nRows = res.GetNumRows();
            // Only a row with a different object ID marks a real collision. The row for this
            // object itself is skipped.
            for (int i = 0; i < nRows; i++)
            {
                IOKDBRow row = res.GetRow(i);
                int thisObjectID = row.GetInt("OBJECTID");

                // this object is a full dup, only need one for the check
                if (thisObjectID == nObjectID)
                    continue;

                bDups = true;
            }

            cursor = null;

            if(bDups)
            {
                int nNumber;
                // Retries 1 to 15 give suffixes 2 to 16. For example, login "jsmith" with nTries 3
                // becomes "jsmith (4)". Retry 16 uses the object ID as the suffix.
                if(nTries < 16)
                    nNumber = nTries+1;
                else if(nTries == 16)
                    nNumber = spSC.GetObjectID();
                else // random using a random number and the current time in msec
                    nNumber = (new XPRandom().NextInt()) & (int)XPSystem.GetCurrentTimeMilliSec() & 0xFF;
                                
                String strRenamed = strOriginalLogin + " (" + nNumber + ")";                
                logger.Info("PTUserManager.OnRenameRetry(): renaming user login name from '{0}' to '{1}'", spBag.ReadAsString("LOGINNAME"), strRenamed);              
                
                spBag.Write("LOGINNAME", strRenamed);
                
                // we need to recalculate the CRC
                crca = crcb = 0;

                // The CRCs are recomputed from the standardized form of the new login, so the
                // stored NAMECRC pair matches the renamed login in later duplicate checks.
                XPCRC.XPCRCValue crcval = PTUser.GetUserNameCRC(PTUser.ConvertToStandardUserName(strRenamed));                
                crca = crcval.m_crcA;
                crcb = crcval.m_crcB;

                // finally, set the CRC's for renamed user
                PTBasePersist.PXINT_SAVE(spBag, "NAMECRC_A", crca);
                PTBasePersist.PXINT_SAVE(spBag, "NAMECRC_B", crcb);

                // When using the default authentication source we also need to reencrypt the password.

                IPTUser user = (IPTUser)spSC;
                // The password is decrypted with the original login and encrypted again with the
                // renamed one. Its encryption depends on the login, so after the rename the old
                // ciphertext would no longer match.
                if (1 == user.GetAuthenticationSourceID()) 
                {
                    String pass = PTUser.DecryptPassword(user.GetEncryptedPassword(), strOriginalLogin);
                    String newPass = PTUser.EncryptPassword(pass, strRenamed);
                    PTBasePersist.PXSTRING_SAVE(spBag, "PASSWORD", newPass);
                }
            }

            // The display NAME is returned unchanged; only LOGINNAME and its CRCs and password are
            // rewritten.
            String strNameRval = spBag.ReadAsString("NAME");
            return strNameRval;
        }
        
        protected override int ParsePropIDMask(int nPropIDs, IXPList columnsStrings, IXPList propIDsIntegers)
        {
            return base.ParsePropIDMask(nPropIDs, columnsStrings, propIDsIntegers);
        }

        protected override void OnStore(int nObjectID, IXPPropertyBag spBag, IOKDBTransaction vTransContext, bool bNewObject)
        {
            if(bNewObject)
            {
                // New users get their own group, identified by the negated user ID, and membership
                // in it and in group 51. This all happens inside the same transaction as the user
                // row.
                if (m_nAuthSourceID >= 0) {     // don't create the default group if this is a fake instance
                    // add self link
                    PTUserGroup.InternalAddSelfLink(GetInternalSession(), -nObjectID, vTransContext);
                    // add to founders
                    PTUserGroup.InternalAddUser(GetInternalSession(), nObjectID, -nObjectID, vTransContext,
                                      false, false, true, false, false); 
                    // add to ALL USERS
                    PTUserGroup.InternalAddUser(GetInternalSession(), nObjectID, 
                          51, vTransContext,
                                      true, false, true, false, true); 
                }
            }
        }
        
        protected override void OnAfterStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
        {
            if(bNewObject)
            {
                if (m_nAuthSourceID >= 0) {     // don't create the default group if this is a fake instance
                    // The profile ID comes from OnValidateStore, which must have run for this same
                    // object on this manager instance before the store.
                    PTMyPages.CopyUserProfile(GetInternalSession(), m_nDefaultProfile, nObjectID, true);
                }
            }
        }
        
        /// <summary>
        /// Memberships are removed before the user's own group is deleted, and security and
        /// preference rows keyed by the user or by its negated group ID are cleared in the same
        /// transaction.
        /// </summary>
        protected override void OnDelete(int nUserID, IOKDBTransaction vTransContext)
        {
            // remove user from ALL GROUPS
            PTUserGroup.InternalRemoveUserFromAllGroups(GetInternalSession(), nUserID, vTransContext);

            // delete the group associated with the user.
            PTUserGroup.InternalRemoveGroup(GetInternalSession(), -nUserID, -nUserID, vTransContext, false, false, false);

            // delete all the folder entries where this user is the subject
            DeleteACLEntries(-nUserID, vTransContext);
            
            // delete all entries from the catalog security table
            // Also, if there are any catalog policies that need processing, mark them as completed
            PTCatalog.DeleteUserACLEntries(GetInternalSession(), nUserID, vTransContext);

            // delete all entries from the admin catalog security table
            PTAdminCatalog.DeleteUserACLEntries(GetInternalSession(), nUserID, vTransContext);

            // remove all this user's my pages prefs
            PTMyPages.DeleteAllUserPrefs(nUserID, GetInternalSession(), vTransContext);

            // remove any admin folder shortcuts for this user
            PTUser.DeleteUserAdminFolderShortcuts(GetInternalSession(), nUserID, vTransContext);
            
            // remove the user from the locked or lock count tables if they're there.
            PTUser.UnlockUserAccount(nUserID, GetInternalSession());
        }
        
        protected override void OnValidateStore(int nObjectID, IXPPropertyBag spBag, bool bNewObject)
        {
            // if this is a user being created, remember the auth source id and the default profile
            // from the bag for use when storing
            if(bNewObject) 
            {
                // These values are cached on the manager for OnStore and OnAfterStore, and only
                // for new objects.
                m_nAuthSourceID = spBag.ReadAsInt("AUTHSOURCEID");
                m_nDefaultProfile = spBag.ReadAsInt("DEFAULTPROFILE");
            }
            // this is to not save, it's just used in the OnAfterStore function
            spBag.Remove("DEFAULTPROFILE");
            base.OnValidateStore(nObjectID, spBag, bNewObject);
        }

        protected override IPTQueryResult  InternalQuery(int nPropIDMask, int lFolderID, IXPList plaPropIDsToOrderBy, IXPList plaASCorDESC, int nSkipRows, int nMaxRows, PTQueryFilter vQueryFilter) 
        {
            // Hack trap. Most of the performance issues in query however are caused
            // by the groupid checks. (where PTVUSERS.GROUPID in (subject ids))
            // Normally this is hard coded to be everyone for the user manager,
            // but the portal admin must be able to see everyone. So we have to return
            // the whole list if the user is a portal admin. 
            // - the groupid checks should be put into the where clause because the data
            // will always be a subset of the folder data checks.

            if(    null != vQueryFilter || null != GetQueryRestriction() ) 
            {
                // looks good. 
                // we give pl/sql the opportunity to do it's thing here, and expect a hint to be put
                // into the database.
                return base.InternalQuery(nPropIDMask, lFolderID, plaPropIDsToOrderBy, plaASCorDESC, nSkipRows, nMaxRows, vQueryFilter);                
            }
            // The skip count must be zero or more. The max count must be -1 or positive; 0 is
            // rejected.
            if(nSkipRows < 0)
                throw ThrowException("Skip rows", -2147024809);
            if(nMaxRows < -1 || 0 == nMaxRows)
                throw ThrowException("Max rows", -2147024809);

            // This always returns false for users, so any call with a folder ID other than -1
            // takes the custom folder path below.
            bool bObjectSecurityHasBeenRedefined = EveryoneMustHaveReadAccess();

            IXPList pvGIDs = new XPArrayList();
            XPStringBuilder strTotalQuery = new XPStringBuilder(600);
            
            // if you are querying within a folder, just use the standard standard path.
            // we no longer support querying with both a folder and everyone object security
            bool bUseFolderSecurity = (-1 != lFolderID);

            if(bUseFolderSecurity) 
            {
                if(!bObjectSecurityHasBeenRedefined) 
                {
                    XPStringBuilder strOrderByBuffer = new XPStringBuilder(100);

                    // parse the inputs -
                    // we want to put the C++ style properties and the SQL "in" strings in separate
                    // arrays

                    // Create a string for use in the 'Order By' clause
                    nPropIDMask = ParseOrderBy(plaPropIDsToOrderBy, plaASCorDESC, "a.", nPropIDMask, strOrderByBuffer);

                    IXPList pvDBColumns = new XPArrayList();
                    IXPList pvPropIDs = new XPArrayList();
                    nPropIDMask = ParsePropIDMask(nPropIDMask, pvDBColumns, pvPropIDs);
						
                    // add locked stuff
                    pvDBColumns.Add("Locked");
                    // The Locked column is always appended last, with property ID 16384, whatever
                    // mask was requested.
                    pvPropIDs.Add(16384);

                    OpenCode.Assert(pvDBColumns.GetSize() > 0);
                    // The object ID must come first; it is selected separately, which is why the
                    // column loop starts at index 1.
                    OpenCode.Assert(1 == XPConvert.ToInteger(pvPropIDs.GetElement(0)));

                    //  Build the SQL call
                    //  Main body of code

                    // add something to the select to represent the whole object ID row.
                    XPStringBuilder strSelectBuffer = new XPStringBuilder(500);
                    XPStringBuilder strLockedMaskDistinctSelect = new XPStringBuilder(500);

                    strSelectBuffer.Append("(a.ObjectID)");
                    strLockedMaskDistinctSelect.Append("(a.ObjectID)");

                    int nNumSelects = pvDBColumns.GetSize();
                    for(int i = 1; i < nNumSelects; i++) 
                    {
                        // Property 1024, which is UUID in the schema, is read through alias m and
                        // left out of the distinct select.
                        if(XPConvert.ToInteger(pvPropIDs.GetElement(i)) == 1024)
                        {                        				
                            strSelectBuffer.Append(",m."); // m is the column
                            strSelectBuffer.Append(pvDBColumns.GetElement(i));
                        }
                        else
                        {
                            strSelectBuffer.Append(",a.");
                            strSelectBuffer.Append(pvDBColumns.GetElement(i));
                            strLockedMaskDistinctSelect.Append(",a.");
                            strLockedMaskDistinctSelect.Append(pvDBColumns.GetElement(i));
                        }
                    }

                    // We'll need to use the folder ID ordering if they haven't already asked
                    // us to order by it.
                    if((nPropIDMask & 2048) == 0)
                    {
                        // default ordering we've always done
                        // might as well do this with the distinct query, since the answer for these
                        // queries always end up as the second part of the row in the result set
                        strLockedMaskDistinctSelect.Append(",a.FOLDERID");
                    }

                    // the folder ID and the session user's ID are bound as cursor parameters
                    pvGIDs.Add(lFolderID);
                    // The folder ID is bound as parameter 0 and the current user ID as parameter
                    // 1. The SQL template expects them in that order.
                    pvGIDs.Add(GetInternalSession().GetSessionInfo().GetCurrentUserID());

                    //  0 is the select we will do
                    //  1 is the distinct select
                    //  2 is the distinct select for the locked mask
                    //  3 is the view to run the query against
                    //  4 is the security table
                    //  5 is the managed class ID
                    string [] astrParams = 
                    {
                        strSelectBuffer.ToString(), 
                        "DISTINCT a.*",
                        strLockedMaskDistinctSelect.ToString(), 
                        GetDBViewName(), 
                        GetPermissionedDBSecurityName(), 
                        XPConvert.ToString(GetManagedClassID())
                    };

                    strTotalQuery.Append(Global.ReplaceTokens(PTBaseObjectManager.GetSQL(35), astrParams));                    
                    string strFullQuery = strTotalQuery.ToString();
                    
                    // strOrderByBuffer only has something in it if the caller asked 
                    // to order by a specific property.
                    if(strOrderByBuffer.GetLength() != 0) 
                    {
                        // The order-by clause is applied by wrapping the full query in a second
                        // template.
                        strFullQuery = Global.ReplaceTokens(PTBaseObjectManager.GetSQL(27), strFullQuery, strOrderByBuffer.ToString());                  
                    }
                    
                    IOKDBCursor vCursor = GetInternalSession().CreateCursor(strFullQuery);
                    int nNumGids = pvGIDs.GetSize();
                    for(int i = 0; i < nNumGids; i++)
                    {
                        Global.AddParameterToCursor(vCursor, pvGIDs.GetElement(i), i);
                    }
                    IOKDBResultSet pResSet = vCursor.Open(nMaxRows, nSkipRows);
                    object[][] pProps = Global.InvertToPortalResultSet(pResSet);

                    // get rid of extra props
                    bool bIsSecuredByObjectSecurity = false;
                    if(!pResSet.IsEmpty())
                    {
                        // If post-processing does not finish the query, the result is flagged as
                        // secured by object security.
                        bool bDoneWithQuery = PostProcessQueryResultRows(pvPropIDs, new XPArrayList(), pProps);
                        bIsSecuredByObjectSecurity = !bDoneWithQuery;
                    }
                    else 
                    {
                        // An empty result is always flagged as secured by object security.
                        bIsSecuredByObjectSecurity = true;
                    }

                    IPTQueryResult pQSetRet = new PTQueryResult(Global.ConvertToIntArray(pvPropIDs), Global.ConvertToIntArray(plaPropIDsToOrderBy), 
                                                                    Global.ConvertToIntArray(plaASCorDESC), pProps, bIsSecuredByObjectSecurity);
                    return pQSetRet;

                }													
            }
            // Normal code path
            return base.InternalQuery(nPropIDMask, lFolderID, plaPropIDsToOrderBy, plaASCorDESC, nSkipRows, nMaxRows, vQueryFilter);
        }

        public void CreateUsingInvitation(bool b) {
            // This flag stays on the manager instance until it is set again, so it affects every
            // later create made through the same instance.
            this.m_bCreateUsingInvitation = b;
        }

        private class OMUserSchema : OMSchema
        {
            public OMUserSchema()
            {
                // Class ID 1, with the base table, the view and the security table used by this
                // manager.
                OMCLASS_BEGIN(1, "PTUSERS", "PTVUSERS", "PTADMINFOLDERSECURITY");
                OM_SCHEMAPROP_LONG(4, "OWNERID");
                OM_SCHEMAPROP_STRING(16, "NAME"); 
                OM_SCHEMAPROP_STRING(32, "DESCRIPTION");
                OM_SCHEMAPROP_DATE(64, "CREATED");
                OM_SCHEMAPROP_DATE(128, "LASTMODIFIED");
                OM_SCHEMAPROP_LONG(32768, "LASTMODIFIEDBY");
                OM_SCHEMAPROP_LONG(2048, "FOLDERID");
                OM_SCHEMAPROP_LONG(8, "ISLOCALIZED");
                OM_SCHEMAPROP_STRING(512, "LANG");
                // UUID strings are limited to 38 characters.
                OM_SCHEMAPROP_STRING(1024, "UUID", 38);
                OM_SCHEMAPROP_LONG(65536, "AUTHSOURCEID");
                OM_SCHEMAPROP_STRING(131072, "AUTHUSERNAME");
                OM_SCHEMAPROP_STRING(262144, "PASSWORD");
                OM_SCHEMAPROP_LONG(268435456, "NAMECRC_A");
                OM_SCHEMAPROP_LONG(536870912, "NAMECRC_B");
                OM_SCHEMAPROP_STRING(1073741824, "LOGINNAME");
                OM_SCHEMAPROP_STRING(524288, "MAPPINGAUTHNAME");
                OM_SCHEMAPROP_STRING(1048576, "AUTHUNIQUENAME");
                OM_SCHEMAPROP_STRING(16777216, "NUMUSERNAME");
                OM_SCHEMAPROP_STRING(33554432, "NUMPASSWORD");
                // USERTYPE uses the sign bit, int.MinValue, as its property ID.
                OM_SCHEMAPROP_LONG(int.MinValue, "USERTYPE");
                OMCLASS_END();
            }
        }
    }

}
