/*
 * Manages the tree of administrative folders kept in database tables. It opens a folder together
 * with the caller's highest access level, creates, stores, moves, copies and deletes folders, and
 * pushes access-control lists down the tree. Each folder's place is held in a flattened path row
 * with NameAtLevel1..10 and IDAtLevel1..10 columns, which the insert, move and rename code
 * rewrites with SQL assembled at run time from folder levels. Permission checks compare the
 * current user's access level on a folder with 7 for edit and 15 for admin, and 0 means no access.
 * Most public methods log any exception with their arguments and rethrow it wrapped by
 * XPException.GetInstance, while store, move and delete group their row changes in one database
 * transaction and update search status afterwards.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.jobs;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.properties;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.marshalers;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.admin
{
	/// <summary>
	/// The instance holds one InternalSession for its whole life. Database cursors and commands,
	/// the current user id, object managers and the search indexer all come from that session, and
	/// each folder object it builds receives both the session and this catalog.
	/// </summary>
	public class PTAdminCatalog : PTBase, IPTAdminCatalog, IPTUnknown
	{
		/// <summary>
		/// Property-bag keys shared by ReadAdminFolderRow, OpenAdminFolder, InternalCopyAdminFolder
		/// and the schema entries. UserAccessLevel is not a schema column: ReadAdminFolderRow
		/// writes it as the highest access level found, or as 0 when its row query returns nothing.
		/// </summary>
		private const string gx_bstrAdminFolder_Prop_UserAccessLevel = "UserAccessLevel";
		private const string gx_bstrAdminFolder_Prop_Name = "Name";
		private const string gx_bstrAdminFolder_Prop_FolderID = "FolderID";

		/// <summary>
		/// Global.ReplaceTokens fills {0} with the folder id when OpenAdminFolder reads back an
		/// access level of 0. That one text covers both a folder that is absent and a folder the
		/// row query returns nothing for.
		/// </summary>
		private const string IDS_ERR_NOSUCHFOLDER = "Folder with id {0} either does not exist or you do not have access to it.";

		/// <summary>
		/// It bounds the rename retry loops in SetParentFolderID and StoreAdminFolder and caps the
		/// parent level in CreateAdminFolder. It is also the number of path levels in
		/// QueryFolderIDPaths and the size limit asserted in InsertFolderIDsPathRow. It has the
		/// same value as MAX_FOLDER_LEVEL, so changing it alters all of these uses at once.
		/// </summary>
		public const int gx_lMaxNameRetries = 10;

		private InternalSession m_InternalSession = null;

		public const char gx_tchPathDelimiter = '\\';

		// Access levels
		private const int ACCESS_LEVEL_EDIT = 7;
		/// <summary>
		/// Levels are compared numerically against these two thresholds. A user at 15 passes both
		/// edit and admin checks, and a user at 7 to 14 passes only edit checks. A level of 0 makes
		/// OpenAdminFolder report the folder as absent or inaccessible.
		/// </summary>
		private const int ACCESS_LEVEL_ADMIN = 15;

		// Error codes
		private const int E_INVALIDARG = -2147024809;
		private const int E_ACCESSDENIED = -2147024891;
		private const int E_FAIL = -2147467259;
		private const int E_BUILTIN_FOLDER = -2147205087;
		private const int E_INSUFFICIENT_ACCESS = -2147205086;
		private const int E_OBJECT_NOT_LOCKED = -2147205113;
		private const int E_NO_SUCH_FOLDER = -2147205120;

		// Folder ids; ids below MIN_USER_FOLDERID belong to built-in folders.
		private const int ADMINFOLDER_ROOT = 1;
		private const int ADMINFOLDER_UNCLASSIFIED = 2;
		/// <summary>
		/// Ids below 100 count as built in. DeleteAdminFolder refuses them, and
		/// MoveAdminFolderInternal refuses to move them (except ids 6 and 8) when security is
		/// checked. StoreAdminFolder stores them with parent folder id 0 instead of the folder's
		/// own parent.
		/// </summary>
		private const int MIN_USER_FOLDERID = 100;

		// Folder types
		private const int ADMINFOLDERTYPE_REGULAR = 0;
		private const int ADMINFOLDERTYPE_COMMUNITY = 1;
		private const int ADMINFOLDERTYPE_WONT_SHOW_UP_IN_FILTER = 100;

		// Class ids
		private const int CLASSID_USER = 1;
		private const int CLASSID_GROUP = 2;
		private const int CLASSID_ADMINFOLDER = 20;
		private const int CLASSID_COMMUNITY = 512;
		private const int CLASSID_PAGE = 514;

		// Lock states
		private const int OBJSTATE_UNPROCESSED = 0;
		/// <summary>
		/// These are the values GetLockState returns. StoreAdminFolder asserts the state is not
		/// UNPROCESSED and treats NEW_OBJECT as "generate an id and insert". The unlock paths test
		/// for LOCKED_BY_ME, so they release only locks this session holds.
		/// </summary>
		private const int OBJSTATE_LOCKED_BY_ME = 1;
		private const int OBJSTATE_NEW_OBJECT = 2;

		// Security propagation modes
		private const int PROP_MODE_BLOW_AWAY = 1;
		/// <summary>
		/// With BLOW_AWAY, each receiving object or subfolder has its ACL cleared before the full
		/// starting ACL is merged in. With MERGE, it keeps its own entries and only the admin
		/// entries of the starting ACL are merged in.
		/// </summary>
		private const int PROP_MODE_MERGE = 2;

		// Search status values
		private const int SEARCH_STATUS_IN_INDEX = 0;
		private const int SEARCH_STATUS_NEEDS_INDEXING = 1;

		private const int CONFIG_INDEXER_ENABLED = 73;

		private const int AUDIT_STATE_UPDATE = 1;
		private const int AUDIT_STATE_DELETE = 16;

		private const int ACTIVITY_RIGHT_CREATE_FOLDERS = 2;
		private const int ACTIVITY_RIGHT_CREATE_COMMUNITIES = 4;

		private const int FIRST_FOLDER_LEVEL = 2;
		private const int MAX_FOLDER_LEVEL = 10;

		// Admin folder property ids
		private const int ADMIN_FOLDER_FOLDERID = 1;
		private const int ADMIN_FOLDER_OWNERID = 4;
		private const int ADMIN_FOLDER_ISLOCALIZED = 8;
		private const int ADMIN_FOLDER_NAME = 16;
		private const int ADMIN_FOLDER_DESCRIPTION = 32;
		private const int ADMIN_FOLDER_CREATED = 64;
		private const int ADMIN_FOLDER_LASTMODIFIED = 128;
		private const int ADMIN_FOLDER_LANG = 512;
		private const int ADMIN_FOLDER_OBJUUID = 1024;
		private const int ADMIN_FOLDER_ACCESSLEVEL = 8192;
		private const int ADMIN_FOLDER_LASTMODIFIEDBY = 32768;
		private const int ADMIN_FOLDER_PATH = 65536;
		private const int ADMIN_FOLDER_FOLDER_LEVEL = 131072;
		private const int ADMIN_FOLDER_PARENT_ID = 1048576;
		private const int ADMIN_FOLDER_DEFAULT_ORDERBY = 16777216;
		private const int ADMIN_FOLDER_DEFAULT_ORDERBYASC = 134217728;
		private const int ADMIN_FOLDER_JOBTYPE = 268435456;
		private const int ADMIN_FOLDER_FOLDERTYPE = 536870912;

		/// <summary>
		/// A null session is refused with E_INVALIDARG. Here the object returned by ThrowException
		/// is thrown directly, so construction never completes with a null m_InternalSession.
		/// </summary>
		public PTAdminCatalog(InternalSession internalSession)
		{
			if (null == internalSession)
			{
				throw ThrowException("ERROR in PTAdminCatalog constructor- internalSession is null", -2147024809);
			}
			m_InternalSession = internalSession;

		}

		public virtual IPTAdminFolder GetRootAdminFolder()
		{
			try 
			{
				return OpenAdminFolder(ADMINFOLDER_ROOT, false);
			}
			catch (Exception exc)
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.GetRootAdminFolder");
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		public virtual IPTAdminFolder GetUnclassifiedObjectsAdminFolder()
		{
			try
			{
				return OpenAdminFolder(ADMINFOLDER_UNCLASSIFIED, false);
			}
			catch (Exception exc)
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.GetUnclassifiedObjectsAdminFolder");
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		/// <summary>
		/// Returns true when the caller's highest access level on the folder reaches
		/// lMinAccessLevel. A folder with no access row yields 0, so a minimum of 7 against level 0
		/// or 3 returns false, while 7 against 15 returns true.
		/// </summary>
		public virtual bool IsAdminFolderAccessible(int lAdminFolderID, int lMinAccessLevel)
		{
			try
			{
				return lMinAccessLevel <= GetAdminFolderAccessLevel(m_InternalSession, lAdminFolderID);
			}
			catch (Exception exc)
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.IsAdminFolderAccessible",
					"lAdminFolderID", lAdminFolderID,
					"lMinAccessLevel", lMinAccessLevel);
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		public virtual IPTObjectManager GetObjectManager(int lClassID)
		{
			try
			{
				OpenCode.Assert(!(null == m_InternalSession));

				IPTSession ptsession = m_InternalSession.GetSession();
				IPTObjectManager objMgr = ptsession.GetObjectManagers(lClassID);

				return objMgr;
			}
			catch (Exception exc)
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.GetObjectManager",
					"lClassID", lClassID);
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		/// <summary>
		/// Builds a new PTAdminFolder from the database row on every call. ReadAdminFolderRow fills
		/// a property bag with the columns and the caller's highest access level; that level is
		/// checked, the bag is loaded into a new folder object and, when bLockOnOpen is set, the
		/// folder is locked.
		/// </summary>
		public virtual IPTAdminFolder OpenAdminFolder(int lFolderID, bool bLockOnOpen)
		{
			try
			{
				IXPPropertyBag spPropertyBag = PortalObjectsFactory.CreatePropertyBag();
				ReadAdminFolderRow(lFolderID, spPropertyBag);

				int nUserAccessLevel = spPropertyBag.ReadAsInt(gx_bstrAdminFolder_Prop_UserAccessLevel);
				// ReadAdminFolderRow writes 0 when its query returns no row, and that case is
				// reported with E_ACCESSDENIED using the no-such-folder text.
				if (0 == nUserAccessLevel)
				{
					string strError = Global.ReplaceTokens(IDS_ERR_NOSUCHFOLDER, lFolderID);
					ThrowException(strError, E_ACCESSDENIED);
				}
				
				// A read-only open needs only a nonzero level, but a locked open needs at least
				// edit. A user at level 3 can open the folder unlocked, yet asking for a lock is
				// reported with E_ACCESSDENIED, naming the folder and its id from the bag.
				if (nUserAccessLevel < ACCESS_LEVEL_EDIT && bLockOnOpen)
				{
					string bstrFolderName = spPropertyBag.ReadAsString(gx_bstrAdminFolder_Prop_Name);
					int lFolderIDTemp = spPropertyBag.ReadAsInt(gx_bstrAdminFolder_Prop_FolderID);
					string strError = Global.ReplaceTokens("OpenFolder in locked mode failed because the current user does not have Write access to folder {0} (objectID = {1})",
						bstrFolderName, lFolderIDTemp);
					ThrowException(strError, E_ACCESSDENIED);
				}

				// The folder is built with the access level just read, a null ACL and parent id 0.
				// Its object id is set before Load, and the lock is taken only after loading,
				// through LockAndVerify, which reads the lock state back rather than trusting
				// LockObject.
				PTAdminFolder pAdminFolder = CreateBlankAdminFolder(m_InternalSession, this, nUserAccessLevel, null, 0);
				pAdminFolder.SetObjectID(lFolderID);				
				pAdminFolder.Load(spPropertyBag);

				if (bLockOnOpen)
				{
					LockAndVerify(pAdminFolder);
				}

				return pAdminFolder;
			}
			catch (Exception exc)
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.OpenAdminFolder",
					"lFolderID", lFolderID,
					"bLockOnOpen", bLockOnOpen);
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		public virtual IPTAdminFolder CreateAdminFolder(int lParentFolderID)
		{
			return CreateAdminFolder(lParentFolderID, 0);
		}
				
		/// <summary>
		/// Prepares a new folder object under lParentFolderID; this method runs no insert itself.
		/// Checks run in this order: parents 3 and 4 are refused, the activity right for
		/// lFolderType is checked unless the parent is a community folder, edit is required on the
		/// parent, then depth is checked. The object receives a fresh UUID and the requested folder
		/// type.
		/// </summary>
		public virtual IPTAdminFolder CreateAdminFolder(int lParentFolderID, int lFolderType)
		{
			try
			{
				// Check to make sure that the new folder is being created
				// underneath a folder that is not an intrinsic one.
				if (3 == lParentFolderID || 4 == lParentFolderID)
				{
					ThrowException("No subfolders are allowed in this folder.", E_ACCESSDENIED);
				}

				// Folders created inside a community folder need no special creation right.
				if (ADMINFOLDERTYPE_COMMUNITY != GetAdminFolderType(m_InternalSession, lParentFolderID))
				{
					VerifyFolderCreationRight(lFolderType);
				}

				// Check to see that the current user has the right to create
				// a folder underneath the specified folder.
				this.VerifyPermission(ACCESS_LEVEL_EDIT, lParentFolderID);

				// Check that the new folder stays within the maximum folder depth.
				int lFolderLevel = GetFolderLevel(lParentFolderID);
				// The parent's stored level is compared with gx_lMaxNameRetries (10). A parent at
				// level 9 allows a child at level 10, while a parent at level 10 or deeper is
				// reported with E_FAIL.
				if (lFolderLevel >= gx_lMaxNameRetries)
				{
					ThrowException("Cannot create admin folder here.  Already exceeds maximum levels deep.", E_FAIL);
				}

				// Create the ACL for the new folder based on the ACL of the parent folder.

				PTAccessList parentACL = GetACL(lParentFolderID);

				// Set the user executing this to have all rights to this folder.
				int lCurrentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
				string bstrCurrentUserName = m_InternalSession.GetSessionInfo().GetCurrentUserName();

				// The parent's ACL comes from GetACL, which flags entries the grandparent grants
				// at level 15 as inherited. It is merged with a level-15 entry for the creator,
				// and that merged list becomes the new folder's ACL. The final true argument sits
				// where GetACL passes its inherited flag.
				PTAccessList newacl = new PTAccessList();
				newacl.Add(CLASSID_USER, lCurrentUserID, ACCESS_LEVEL_ADMIN,
					bstrCurrentUserName, -1, true);
				parentACL.Merge(newacl);
				
				// Create a blank object.
				PTAdminFolder pAdminFolder = CreateBlankAdminFolder(m_InternalSession, this,
					ACCESS_LEVEL_ADMIN,
					parentACL,
					lParentFolderID);

				// Set its object UUID.
				string objUUID = Global.PTGenerateObjectUUID();
				pAdminFolder.SetObjectUUID(objUUID);

				// Set the type of the admin folder (normal or community)
				pAdminFolder.SetFolderType(lFolderType);

				// Return the created object back to the caller.
				return pAdminFolder;
			}
			catch (Exception exc)
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.CreateAdminFolder",
					"lParentFolderID", lParentFolderID,
					"lFolderType", lFolderType);
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		public virtual void MoveAdminFolder(int lFolderIDToBeMoved, int lTargetFolderID)
		{
			try
			{
				MoveAdminFolderInternal(lFolderIDToBeMoved, lTargetFolderID, true);
			}
			catch (Exception exc)
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.MoveAdminFolder",
					"lFolderIDToBeMoved", lFolderIDToBeMoved,
					"lTargetFolderID", lTargetFolderID);
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		/// <summary>
		/// Moves a folder under a new parent and rewrites the path rows of the folder and its
		/// descendants. The order is: validate, lock the moved folder and then the target, and
		/// merge the target's admin entries into the moved folder's ACL. Then, inside one
		/// transaction, it updates the parent id and name, replaces the ACL rows and rewrites the
		/// path rows. The finally block runs whether or not the commit happened.
		/// </summary>
		public virtual void MoveAdminFolderInternal(int lFolderIDToBeMoved, int lTargetFolderID, bool bCheckSecurity)
		{
			IPTAdminCatalog spThis = this;
			try
			{
				// Check against built-in folders. Can't move them.
				if (bCheckSecurity && lFolderIDToBeMoved < MIN_USER_FOLDERID &&
					8 != lFolderIDToBeMoved &&
					6 != lFolderIDToBeMoved)
				{
					// Reached only when security is checked: ids below 100 other than 6 and 8 are
					// refused, so id 5 is rejected while id 8 or id 150 passes on to the
					// permission checks.
					ThrowException("The source folder cannot be moved because it is an intrinsic one.", E_INVALIDARG);
				}

				// These folders may only contain objects, not other folders.
				if ((bCheckSecurity && 3 == lTargetFolderID) || 4 == lTargetFolderID)
				{
					// Target 3 is refused only when bCheckSecurity is true, but target 4 is
					// refused in both modes, because && binds tighter than || in the condition
					// above.
					ThrowException("No folders are allowed in the target folder.", E_INVALIDARG);
				}

				// Check the rights on the folder being moved and on the target folder.
				if (bCheckSecurity)
				{
					// Admin (15) is required on the folder being moved and edit (7) on the target.
					// Edit on the old parent is checked later, once the parent id has been read
					// from the opened folder.
					VerifyPermission(m_InternalSession, ACCESS_LEVEL_ADMIN, lFolderIDToBeMoved);
					VerifyPermission(m_InternalSession, ACCESS_LEVEL_EDIT, lTargetFolderID);
				}

				// Check that the target folder is not a descendant of the source folder
				CheckNotDescendant(lFolderIDToBeMoved, lTargetFolderID);

				// The moved folder is locked first. Its stored parent id decides the no-op case,
				// which releases this lock and returns before the target is locked or any row
				// changes.
				IPTAdminFolder spParentFolder = spThis.OpenAdminFolder(lFolderIDToBeMoved, true);
				IPTServerContext spParentBase = spParentFolder;
				int lOldParentFolderID = spParentFolder.GetParentFolderID();

				// do nothing if the move is moot
				if (lOldParentFolderID == lTargetFolderID)
				{
					spParentBase.UnlockObject();
					return;
				}

				IPTAdminFolder spTargetFolder;
				// If the old-parent check or the locked open of the target fails, the lock already
				// held on the moved folder is released before rethrowing. The outer finally that
				// unlocks both folders is not yet entered on this path.
				try
				{
					if (bCheckSecurity)
					{
						VerifyPermission(m_InternalSession, ACCESS_LEVEL_EDIT, lOldParentFolderID);
					}

					spTargetFolder = spThis.OpenAdminFolder(lTargetFolderID, true);	// lock down the target folder
				}
				catch
				{
					if (OBJSTATE_LOCKED_BY_ME == spParentBase.GetLockState())
					{
						spParentBase.UnlockObject();
					}
					throw;
				}
				IPTServerContext spTargetBase = spTargetFolder;

				// Merge ACLs

				IPTAccessList aclParentFolderACL = spParentBase.GetACL();
				// Only the admin-level entries of the target's ACL are merged into the moved
				// folder's own ACL object. That merged list is what DeleteACL and InsertACL write
				// for the moved folder inside the transaction.
				IPTAccessList aclTargetFolderACL = spTargetBase.GetACL();
				IPTAccessList adminACLsFromTargetFolder = aclTargetFolderACL.GetAdminACLs();

				aclParentFolderACL.Merge(adminACLsFromTargetFolder);

				try
				{
					// UpdateModificationDate executes with no transaction argument, so these two
					// date updates are issued apart from the transaction that follows.
					UpdateModificationDate(lFolderIDToBeMoved);
					UpdateModificationDate(lTargetFolderID);

					IOKDBTransaction dbTransContext = null;

					try 
					{
						dbTransContext = m_InternalSession.BeginTrans();

						// SetParentFolderID may return a suffixed name when the plain name clashes
						// in the new parent, for example "Reports" becoming "Reports (2)".
						// bNameChanged then makes each SQL branch below write that new last
						// segment instead of copying the old one.
						string newname = ((IPTLocalizable)spParentFolder).GetName();
						newname = SetParentFolderID(lFolderIDToBeMoved, newname, lTargetFolderID, dbTransContext);
						bool bNameChanged = false;
						if (false == newname.Equals(((IPTLocalizable)spParentFolder).GetName()))
						{
							((IPTLocalizable)spParentFolder).SetName(newname);
							bNameChanged = true;
						}

						// set the ACL on the folder we're actually moving
						DeleteACL(m_InternalSession, lFolderIDToBeMoved, dbTransContext);
						InsertACL(m_InternalSession, lFolderIDToBeMoved, aclParentFolderACL, dbTransContext);

						#region compute the new ID path and the old and new name paths

						// lOldFolderLevel is the folder's depth before the move, and lFolderLevel,
						// the target's level plus one, is its depth after. arFolderIDs gathers the
						// target's ids and then the moved folder's id, giving the new id path.
						// oldpaths and newpaths hold the old and new name paths split into
						// backslash-prefixed segments.
						int lOldFolderLevel = spParentFolder.GetFolderLevel();

						IOKDBCursor dbCursor = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery("ADMIN_FOLDER_SELECT_FOLDERID_PATH"));
						dbCursor.SetInt(0, lTargetFolderID);
						IOKDBResultSet dbResults = dbCursor.Open(1);
						XPArrayList arFolderIDs = new XPArrayList();
						IOKDBRow dbRow = dbResults.GetRow(0);
						OpenCode.Assert(!(null == dbRow));

						// level of the moved folder below its new parent
						int lFolderLevel = 1 + dbRow.GetInt("FolderLevel");
						OpenCode.Assert(spTargetFolder.GetFolderLevel() == lFolderLevel - 1);

						int l;
						// For a target at level 3, lFolderLevel is 4 and this loop reads
						// IDAtLevel1 to IDAtLevel3 of the target's row. The moved folder's id is
						// appended after them as the level-4 entry.
						for (l = 1; l < lFolderLevel; l++)
						{
							arFolderIDs.Add(dbRow.GetInt("IDAtLevel" + l));
						}
						dbCursor = null;
						arFolderIDs.Add(lFolderIDToBeMoved);

						string oldpath = spParentFolder.GetPath();
						XPArrayList oldpaths = new XPArrayList();
						ParseFolderPath(oldpath, oldpaths);
			 
						// compute the new path parents for the folder being moved
						string newpath = spTargetFolder.GetPath() + "\\" + ((IPTLocalizable)spParentFolder).GetName();
						XPArrayList newpaths = new XPArrayList();
						ParseFolderPath(newpath, newpaths);
			 
						OpenCode.Assert(lFolderLevel == newpaths.GetSize());
						#endregion 
			 
						#region compute the SQL needed to update folder names and ID's

						// Moving deeper: the WHERE clause matches rows whose IDAtLevel<old level>
						// is the moved id, that is, the folder and its descendants. Each gets
						// FolderLevel raised by level_delta, and levels from the new level up to
						// 10 copy the column level_delta below. For example, a level-3 folder
						// moved under a level-3 target gives delta 1: NameAtLevel4 = NameAtLevel3
						// through NameAtLevel10 = NameAtLevel9, with the same pattern for ids.
						if (lFolderLevel > lOldFolderLevel)
						{
							int level_delta = lFolderLevel - lOldFolderLevel;

							// build the set expression:
							//   FolderLevel = FolderLevel + ?, NameAtLevel? = ?, ..., NameAtLevel10 = NameAtLevelX, ...
							//   , IDAtLevel? = ?, ..., IDAtLevel10 = IDAtLevelX, ...
							XPStringBuilder setlist1 = new XPStringBuilder("FolderLevel = FolderLevel + ?");
							XPStringBuilder setlist2 = new XPStringBuilder();
				
							for (l = lFolderLevel; l <= MAX_FOLDER_LEVEL; l++)
							{
								if (bNameChanged && l == lFolderLevel)
								{
									setlist1.Append( ", NameAtLevel").Append(lFolderLevel).Append(" = ?");
								} else {
									setlist1.Append(", NameAtLevel").Append(l).Append( " = NameAtLevel" ).Append( l - level_delta );
								}
								setlist2.Append(", IDAtLevel").Append(l).Append( " = IDAtLevel" ).Append( l - level_delta );
							}
				
							// leveldiffindex is the first 1-based level whose name differs between
							// the old and new paths. Levels before it are shared ancestors and
							// keep their columns; levels from it up to the new parent are bound as
							// parameters. The assertion requires such a difference within the old
							// depth.
							int leveldiffindex = 1;
							for (l = 0; l < lOldFolderLevel; l++ )
							{
								if (!newpaths.GetElement(l).Equals(oldpaths.GetElement(l))) 
								{
									break;
								}
							}
							OpenCode.Assert(l < lOldFolderLevel);

							leveldiffindex = l + 1;

							for (l = leveldiffindex; l < lFolderLevel; l++ ) {
								setlist1.Append(", NameAtLevel").Append(l).Append( " = ?" );
								setlist2.Append(", IDAtLevel").Append(l).Append( " = ?" );
							}

							setlist1.Append(setlist2.ToString());
				
							string whereClause = "IDAtLevel" + lOldFolderLevel + " = ?";

							string strSQL = Global.ReplaceTokens(AdminPkgSQL.GetQuery("ADMIN_FOLDER_UPDATE_FOLDERID_PATHS"),
								setlist1.ToString(), whereClause);

							// Parameters are bound in the order their placeholders were appended:
							// the level delta, the new last segment when bNameChanged, the
							// differing name segments, the differing ids, and finally the moved
							// folder id for the WHERE clause.
							IOKDBCommand dbCommand = m_InternalSession.CreateCommand(strSQL);	
							int idx = 0;

							// width difference between changed levels of original and new hierarchy
							dbCommand.SetInt(idx++, level_delta);

							// original name (since SQL Server is case-insensitive, we %MUST% store the case-sensitive name)
							if (bNameChanged) 
							{
								dbCommand.SetString(idx++, "\\" + newname);
							}

							// new path segment after the difference
							for (l = leveldiffindex; l < lFolderLevel; l++ ) 
							{
								Global.AddParameterToCommand(dbCommand, newpaths.GetElement(l-1), idx++);
							}
				
							// new id hierarchy
							for (l = leveldiffindex; l < lFolderLevel; l++ ) 
							{
								Global.AddParameterToCommand(dbCommand, arFolderIDs.GetElement(l-1), idx++);
							}

							dbCommand.SetInt(idx++, lFolderIDToBeMoved);

							dbCommand.Execute(dbTransContext);
							dbCommand = null;
						} 
						else if (lFolderLevel == lOldFolderLevel) 
						{
							// At the same depth no columns shift; only levels from the first
							// difference up to the new parent are replaced. Moving \A\B\C (level
							// 3) under \A\D (level 2) finds the difference at level 2, so
							// NameAtLevel2 and IDAtLevel2 are set to "\D" and D's id, plus
							// NameAtLevel3 when the name changed.
							XPStringBuilder setlist1 = new XPStringBuilder();
							XPStringBuilder setlist2 = new XPStringBuilder();

							int leveldiffindex = 1;
							for (l = 0; l < lOldFolderLevel; l++ ) 
							{
								if (!newpaths.GetElement(l).Equals(oldpaths.GetElement(l))) 
								{
									break;
								}
							}

							// we're moving to the same level; the path must differ somewhere

							if (!(l < lOldFolderLevel)) 
							{
								// At equal depth with no differing segment the folder would land
								// where it already is, and that case is reported with
								// E_INVALIDARG.
								ThrowException("Cannot move folder " + lFolderIDToBeMoved + " to folder " + lTargetFolderID + " because it already exists in that folder (can't move something to the current location)", E_INVALIDARG);
							}

							leveldiffindex = l + 1;

							setlist1.Append( "NameAtLevel" ).Append( leveldiffindex ).Append( " = ?" );
							setlist2.Append( ", IDAtLevel" ).Append( leveldiffindex ).Append( " = ?" );
								
							for (l = leveldiffindex + 1; l < lFolderLevel; l++ ) 
							{
								setlist1.Append( ", NameAtLevel" ).Append( l ).Append( " = ?" );
								setlist2.Append( ", IDAtLevel" ).Append( l ).Append( " = ?" );
							}

							if (bNameChanged) 
							{
								setlist1.Append(", NameAtLevel").Append(lFolderLevel).Append( " = ?" );
							}

							setlist1.Append(setlist2.ToString());

							string whereClause = "IDAtLevel" + lOldFolderLevel + " = ?";
							string strSQL = Global.ReplaceTokens(AdminPkgSQL.GetQuery("ADMIN_FOLDER_UPDATE_FOLDERID_PATHS"),
								setlist1.ToString(), whereClause);

							IOKDBCommand dbCommand = m_InternalSession.CreateCommand(strSQL);	
							int idx = 0;

							// new path after difference
							for (l = leveldiffindex; l < lFolderLevel; l++ ) 
							{
								// the incoming arrays are offset 1 from the level number
								Global.AddParameterToCommand(dbCommand, newpaths.GetElement(l-1), idx++);
							}

							if (bNameChanged) 
							{
								dbCommand.SetString(idx++, "\\" + newname);
							}

							// new id path
							for (l = leveldiffindex; l < lFolderLevel; l++ ) 
							{
								Global.AddParameterToCommand(dbCommand, arFolderIDs.GetElement(l-1), idx++);
							}
							dbCommand.SetInt(idx++, lFolderIDToBeMoved);
				
							dbCommand.Execute(dbTransContext);

							dbCommand = null;
						} 
						else // (lFolderLevel < lOldFolderLevel) 
						{
							// Moving shallower: level_delta is negative, so FolderLevel is lowered
							// and each level from the new one copies the column |delta| above, up
							// to level 10; the last |delta| levels are then set to NULL. A level-4
							// folder moved under a level-1 target gives delta -2: NameAtLevel2 =
							// NameAtLevel4 through NameAtLevel8 = NameAtLevel10, then levels 9 and
							// 10 become NULL.
							int level_delta = lFolderLevel - lOldFolderLevel;

							// build the set expression:
							//   FolderLevel = FolderLevel + ?, NameAtLevel? = ?, ..., NameAtLevelX = NameAtLevelY, ..., NameAtLevel10 = NULL
							//   , IDAtLevel? = ?, ..., IDAtLevelX = IDAtLevelY, ..., IDAtLevel10 = NULL

							XPStringBuilder setlist1 = new XPStringBuilder();
							XPStringBuilder setlist2 = new XPStringBuilder();

							int leveldiffindex = 1;
							for (l = 0; l < lFolderLevel; l++ ) 
							{
								if (!newpaths.GetElement(l).Equals(oldpaths.GetElement(l))) 
								{
									break;
								}
							}
							OpenCode.Assert(l < lFolderLevel);
							leveldiffindex = l + 1;

							setlist1.Append("FolderLevel = FolderLevel + ?");

							for (l = leveldiffindex; l < lFolderLevel; l++ ) 
							{
								setlist1.Append( ", NameAtLevel" ).Append( l ).Append( " = ?" );
								setlist2.Append( ", IDAtLevel" ).Append( l ).Append( " = ?" );
							}

							for (l = lFolderLevel; l - level_delta <= MAX_FOLDER_LEVEL; l++)
							{
								if (bNameChanged && l == lFolderLevel)
								{
									setlist1.Append(", NameAtLevel").Append(l).Append(" = ?");
								}
								else
								{
									setlist1.Append(", NameAtLevel").Append(l).Append(" = NameAtLevel").Append(l - level_delta);
								}
								setlist2.Append(", IDAtLevel").Append(l).Append(" = IDAtLevel").Append(l - level_delta);
							}

							for (l = MAX_FOLDER_LEVEL + 1 + level_delta; l <= MAX_FOLDER_LEVEL; l++ ) 
							{
								setlist1.Append( ", NameAtLevel" ).Append( l ).Append( " = NULL" );
								setlist2.Append( ", IDAtLevel" ).Append( l ).Append( " = NULL" );
							}
				
							setlist1.Append(setlist2.ToString());

							string whereClause = "IDAtLevel" + lOldFolderLevel + " = ?";

							string strSQL = Global.ReplaceTokens(AdminPkgSQL.GetQuery("ADMIN_FOLDER_UPDATE_FOLDERID_PATHS"), setlist1.ToString(), whereClause);
							IOKDBCommand dbCommand = m_InternalSession.CreateCommand(strSQL);

							// FolderLevel = FolderLevel + X
							// subtraction, since we have a -(int) delta
							dbCommand.SetInt(0, level_delta);

							// Index 0 already holds the delta, so binding continues at 1 in
							// placeholder order: differing names, the renamed segment, differing
							// ids, then the moved folder id for the WHERE clause.
							int idx = 1;

							// new path after difference
							for (l = leveldiffindex; l < lFolderLevel; l++ ) 
							{
								// the incoming arrays are offset 1 from the level number
								Global.AddParameterToCommand(dbCommand, newpaths.GetElement(l-1), idx++);
							}

							if (bNameChanged) 
							{
								dbCommand.SetString(idx++, "\\" + newname);
							}
								
							// new id path
							for (l = leveldiffindex; l < lFolderLevel; l++ ) 
							{
								Global.AddParameterToCommand(dbCommand, arFolderIDs.GetElement(l-1), idx++);
							}
							dbCommand.SetInt(idx++, lFolderIDToBeMoved);
				
							dbCommand.Execute(dbTransContext);
								
							dbCommand = null;
						}

						#endregion
					} 
					catch (Exception exc)
					{
						m_InternalSession.RollbackTrans(dbTransContext);
						throw XPException.GetInstance(exc);
					}

					m_InternalSession.CommitTrans(dbTransContext);
				}
				finally
				{
					// These steps run after both a commit and a rollback. Each unlock is guarded
					// by the lock state, so a lock this session does not hold is left alone. The
					// closing propagation call pushes only the admin entries of the moved folder's
					// ACL onto its contents and subfolders, and it requires edit access on the
					// moved folder.
					DirtyAllSearchStatusForFolder(lFolderIDToBeMoved);

					if (OBJSTATE_LOCKED_BY_ME == spParentBase.GetLockState())
					{
						spParentBase.UnlockObject();
					}
					if (OBJSTATE_LOCKED_BY_ME == spTargetBase.GetLockState())
					{
						spTargetBase.UnlockObject();
					}					

					// propagate the the target folder's security down the entire tree
					spThis.PropagateAdminFoldersSecurity(lFolderIDToBeMoved, PROP_MODE_MERGE, true);
				}
			}
			catch (Exception exc)
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.MoveAdminFolderInternal",
					"lFolderIDToBeMoved", lFolderIDToBeMoved,
					"lTargetFolderID", lTargetFolderID,
					"bCheckSecurity", bCheckSecurity);
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		/// <summary>
		/// Copies a folder subtree under lTargetFolderID after checking that the target lies
		/// outside the source branch and that the caller has admin (15) on the source. Rights on
		/// the target are checked by CreateAdminFolder inside InternalCopyAdminFolder. A community
		/// folder is instead handed to the communities manager, which clones the community whose id
		/// is column 1 of the first row of that query.
		/// </summary>
		public virtual void CopyAdminFolder(int lFolderIDToCopy, int lTargetFolderID)
		{
			try
			{
				//  Check that the target is not a descendant of the source
				CheckNotDescendant(lFolderIDToCopy, lTargetFolderID);

				//  Check to see that the source folder has the appropriate right.
				this.VerifyPermission(ACCESS_LEVEL_ADMIN, lFolderIDToCopy);

				// Open it up so we can clone it.
				PTAdminFolder pFolderToCopy = (PTAdminFolder)OpenAdminFolder(lFolderIDToCopy, false);

				if (ADMINFOLDERTYPE_COMMUNITY != pFolderToCopy.GetFolderType())
				{
					// Clone it.
					InternalCopyAdminFolder(lTargetFolderID, pFolderToCopy);	
				}
				else
				{					
					// Get the communities object manager
					IPTObjectManager pCommMgr = m_InternalSession.GetSession().GetCommunities();
					IPTQueryResult spCommFolderQR = pCommMgr.Query(1, lFolderIDToCopy, 1, 0, 1, null);
					
					// Clone the first community in the result set.  This will also clone the
					// existing structure that the community is in, bringing the community folder
					// along for the ride.
					m_InternalSession.GetSession().GetCommunities().Clone(spCommFolderQR.ItemAsInt(0, 1), lTargetFolderID);
				}
				
				// Update the modification date of the target folder that now has
				// the cloned information in it.
				UpdateModificationDate(lTargetFolderID);
			}
			catch (Exception exc)
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.CopyAdminFolder",
					"lFolderIDToCopy", lFolderIDToCopy,
					"lTargetFolderID", lTargetFolderID);
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		/// <summary>
		/// Folders with ids below 100 are refused with E_BUILTIN_FOLDER. The caller needs admin on
		/// the folder and edit on its parent. The folder is locked before its parent id is read,
		/// and the finally releases that lock whether RecursiveDeleteFolder succeeds or fails
		/// partway.
		/// </summary>
		public virtual void DeleteAdminFolder(int lFolderID)
		{
			try 
			{
				// If this folder is one of the built-in ones, throw an exception.
				if (lFolderID < MIN_USER_FOLDERID)
				{
					ThrowException("Cannot delete built-in folder (id = " + lFolderID + ")", E_BUILTIN_FOLDER);
				}			

				// Check to see that the current user has the right to delete
				// the folder.
				VerifyPermission(m_InternalSession, ACCESS_LEVEL_ADMIN, lFolderID);

				IPTAdminFolder spAdminFolder = OpenAdminFolder(lFolderID, true);	// will also unlock when we're done.

				try 
				{
					// Check to see that the user has the rights to delete it from
					// the parent.
					int lParentFolderID = spAdminFolder.GetParentFolderID();
					VerifyPermission(m_InternalSession, ACCESS_LEVEL_EDIT, lParentFolderID);

					// Recursively delete the folder (and all it's children).
					RecursiveDeleteFolder(spAdminFolder);
				}
				finally 
				{
					((IPTServerContext)spAdminFolder).UnlockObject();
				}

			}
			catch(Exception exc) 
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.DeleteAdminFolder",
					"lFolderID", lFolderID);
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
			
		/// <summary>
		/// The two-dimensional input is read by position: element 0 holds class ids and element 1
		/// object ids, and the count is the length of element 0. For {{2, 2}, {501, 502}} both
		/// objects are moved with one object manager, and an empty outer array moves nothing.
		/// arResults gets 0 for a moved object and E_FAIL for one refused by class or page rules.
		/// Objects already stored are not undone when a later object is reported for insufficient
		/// access.
		/// </summary>
		public virtual object[] MoveObjectsBetweenAdminFolders(object[][] vsaClassAndObjectIDs, int lFromFolderID, int lTargetFolderID)
		{
			try
			{
				if (lTargetFolderID == ADMINFOLDER_ROOT)
				{
					ThrowException("Cannot move objects to the root folder.", E_INVALIDARG);
				}

				// Reasonably verify that the source and target folders exist
				if (!PTBaseObjectManager.AdminFolderExists(m_InternalSession, lFromFolderID))
				{
					ThrowException("Source folder id = " + lFromFolderID + " does not exist.", E_INVALIDARG);
				}

				if (!PTBaseObjectManager.AdminFolderExists(m_InternalSession, lTargetFolderID))
				{
					ThrowException("Destination folder id = " + lTargetFolderID + " does not exist.", E_INVALIDARG);
				}	

				// The caller needs edit rights on both folders.
				VerifyPermission(m_InternalSession, ACCESS_LEVEL_EDIT, lFromFolderID);
				VerifyPermission(m_InternalSession, ACCESS_LEVEL_EDIT, lTargetFolderID);

				// Traverse the array of object IDs.
				object[][] vsaTemp = vsaClassAndObjectIDs;
				int nTemp = 0;
				if (vsaTemp.Length > 0)
				{
					nTemp = vsaTemp[0].Length;
				}
				XPArrayList arResults = new XPArrayList();
				IPTAdminCatalog spThis = this;

				int lPrevClassID = 0;
				IPTObjectManager spOM = null;
				for (int l = 0; l < nTemp; l++)
				{
					object vClassID = vsaTemp[0][l];
					object vObjectID = vsaTemp[1][l];
					int nClassID = XPConvert.ToInteger(vClassID);
					int nObjectID = XPConvert.ToInteger(vObjectID);

					// A community can only move together with its folder. This entry gets a
					// warning and 0 placed at position l through SetElement, and the community is
					// not moved.
					if (CLASSID_COMMUNITY == nClassID)
					{
						arResults.SetElement(l, 0);
						logger.Warn("PTAdminCatalog::MoveObjectsBetweenAdminFolders- can only move community {0} by moving its community folder!", (long)nObjectID);
						continue;
					}

					// Only certain classes of objects may be moved into a community folder.
					if (ADMINFOLDERTYPE_COMMUNITY == OpenAdminFolder(lTargetFolderID, false).GetFolderType() &&
						CLASSID_GROUP != nClassID && 43 != nClassID && CLASSID_PAGE != nClassID)
					{
						// Any class other than 2, 43 and 514 moving into a community folder ends
						// here with E_FAIL. OpenAdminFolder rereads the target row for each object
						// that reaches this check.
						arResults.Add(E_FAIL);
						continue;
					}

					// Pages may only be moved into a community folder.
					if (CLASSID_PAGE == nClassID &&
						ADMINFOLDERTYPE_COMMUNITY != OpenAdminFolder(lTargetFolderID, false).GetFolderType())
					{
						arResults.Add(E_FAIL);
						continue;
					}

					if (nClassID != lPrevClassID)
					{
						spOM = null;
						spOM = spThis.GetObjectManager(nClassID);
						lPrevClassID = nClassID;
					}

					// The object is opened with true, and each exit path below checks the lock
					// state before unlocking, so an object locked by this session is released.
					IPTObject spObject = (IPTObject)spOM.Open(nObjectID, true);
					IPTServerContext spBase = spObject;

					if (CLASSID_PAGE == nClassID)
					{
						if (((IPTPage)spObject).GetNotDeletable())
						{
							// we should not be able to move home page, login page or system pages
							arResults.Add(E_FAIL);
							if (OBJSTATE_LOCKED_BY_ME == spBase.GetLockState())
							{
								spBase.UnlockObject();
							}
							continue;
						}
					}

					int nAccesslevel = spBase.GetAccessLevel();

					// The check uses a level below 15 on the object itself, regardless of the
					// caller's rights on the two folders. The object is unlocked before
					// E_INSUFFICIENT_ACCESS is reported.
					if (ACCESS_LEVEL_ADMIN > nAccesslevel)
					{
						string strError = "User does not have sufficient access on object id = " + nObjectID + " of classid = " 
							+ nClassID + " to move it.)";
						if (OBJSTATE_LOCKED_BY_ME == spBase.GetLockState())
						{
							spBase.UnlockObject();
						}
						ThrowException(strError, E_INSUFFICIENT_ACCESS);
					}
                    
					// The new folder id is set first, and a lock is taken only if Open did not
					// already provide one. The unlock sits in finally, so a failed Store still
					// releases the object.
					spObject.SetAdminFolderID(lTargetFolderID);

					if (OBJSTATE_LOCKED_BY_ME != spBase.GetLockState())
					{
						spBase.LockObject();
					}

					try
					{
						((IPTStorable)spBase).Store();
					}
					finally
					{
						spBase.UnlockObject();
					}
					arResults.Add(0);
				}

				return arResults.ToArray();
			}
			catch (Exception exc)
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.MoveObjectsBetweenAdminFolders",
					"vsaClassAndObjectIDs", vsaClassAndObjectIDs,
					"lFromFolderID", lFromFolderID,
					"lTargetFolderID", lTargetFolderID);
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		/// <summary>
		/// Requires mode 1 or 2 and edit (7) on the starting folder, taken from the opened folder's
		/// own access level. The starting folder's ACL is not rewritten; it is the source pushed to
		/// its objects and, when bRecursive, to its subfolders. Failures on single items are logged
		/// and skipped below, so this call can succeed with some items unchanged. Search status for
		/// the whole folder is then dirtied.
		/// </summary>
		public virtual void PropagateAdminFoldersSecurity(int lStartingAdminFolderID, int lPropMode, bool bRecursive)
		{
			try
			{
				// Verify that the propagation mode is valid.
				if (PROP_MODE_BLOW_AWAY != lPropMode && PROP_MODE_MERGE != lPropMode)
				{
					ThrowException("PTAdminCatalog::PropagateAdminFoldersSecurity: Invalid propagation mode.", E_INVALIDARG);			
				}

				IPTAdminCatalog spThis = this;
				IPTAdminFolder spStartingFolder = spThis.OpenAdminFolder(lStartingAdminFolderID, false);
				IPTServerContext spStartingBase = spStartingFolder;
				int nAccessLevel = spStartingBase.GetAccessLevel();

				if (ACCESS_LEVEL_EDIT > nAccessLevel)
				{
					string strError = "User does not have Edit access on folder id = " + lStartingAdminFolderID + " to propagate security.)";
					ThrowException(strError, E_INSUFFICIENT_ACCESS);
				}

				IPTAccessList spACL = spStartingBase.GetACL();

				if (PROP_MODE_BLOW_AWAY == lPropMode)
				{
					RecursivePropagateAdminFolderSecurity(spStartingFolder, spACL, PROP_MODE_BLOW_AWAY, bRecursive);
				}
				else
				{
					// It's propagate with merge... So we only want admin rights in the parent ACL to get
					// pushed down.
					IPTAccessList spAdminACLsOnly = spACL.GetAdminACLs();
					RecursivePropagateAdminFolderSecurity(spStartingFolder, spAdminACLsOnly, PROP_MODE_MERGE, bRecursive);
				}

				// Now, since we changed the ACLs of any subobjects in the directory,
				// we need to have their search status column in the database updated
				// accordingly.
				DirtyAllSearchStatusForFolder(lStartingAdminFolderID);
			}
			catch (Exception exc)
			{
				string strError = Global.DescribeFuncForError(exc, "PTAdminCatalog.PropagateAdminFoldersSecurity",
					"lStartingAdminFolderID", lStartingAdminFolderID,
					"lPropMode", lPropMode,
					"bRecursive", bRecursive);
				logger.Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		/// <summary>
		/// Static form for callers that hold only a session. The required level is compared with
		/// GetAdminFolderAccessLevel, so a minimum of 15 against level 7 is reported with
		/// E_ACCESSDENIED, while 7 against 15 passes.
		/// </summary>
		public static void VerifyPermission(InternalSession spInternalSession, int lMinAccessLevel, int lObjectID)
		{
			OpenCode.Assert(!(null == spInternalSession));

			int nAccessLevel = GetAdminFolderAccessLevel(spInternalSession, lObjectID);

			if (lMinAccessLevel > nAccessLevel)
			{
				ThrowExceptionStatic("Current User does not have sufficient permission to admin folder with id = "
					+ lObjectID, E_ACCESSDENIED);
			}
		}

		/// <summary>
		/// Binds the folder id twice and the user id once to the max-access-level query and reads
		/// ACCESSLEVEL from its first row. When the query returns no row, the result stays 0, which
		/// fails the permission checks here for any minimum above 0.
		/// </summary>
		public static int GetAdminFolderAccessLevel(InternalSession spInternalSession, int lFolderID)
		{
			int nUserID = spInternalSession.GetSessionInfo().GetCurrentUserID();

			IOKDBCursor dbCursor = spInternalSession.CreateCursor(AdminPkgSQL.GetQuery("ADMIN_FOLDER_SELECT_MAX_ACCESS_LEVEL"));
			dbCursor.SetInt(0, lFolderID);
			dbCursor.SetInt(1, nUserID);
			dbCursor.SetInt(2, lFolderID);
			IOKDBResultSet dbResults = dbCursor.Open(1);

			IOKDBRow dbRow = dbResults.GetRow(0);

			int nAccessLevel = 0;		// no access unless specified.

			if (null != dbRow)
			{
				nAccessLevel = dbRow.GetInt("ACCESSLEVEL");
			}

			return nAccessLevel;
		}

		public virtual int GetAdminFolderAccessLevel(int lFolderID)
		{
			return GetAdminFolderAccessLevel(m_InternalSession, lFolderID);
		}

		/// <summary>
		/// Works in two passes. First, each direct object except users is opened with true,
		/// optionally cleared, given spACL through AggressiveMerge, stored and unlocked in finally;
		/// column 2 of the query is the class id and column 1 the object id. Then, only when
		/// bRecursive, each subfolder gets the same treatment and is recursed into with the same
		/// spACL, so every depth receives the ACL taken from the starting folder. A subfolder that
		/// fails is logged and its subtree skipped.
		/// </summary>
		public virtual void RecursivePropagateAdminFolderSecurity(IPTAdminFolder spFolder, IPTAccessList spACL, int lPropMode, bool bRecursive)
		{
			IPTAdminCatalog spThis = this;
			// Walk though all of the direct objects in this object first.
			IPTQueryResult spQRObjects = spFolder.QueryObjects(false);
			IPTObjectManager objectManagerTemp = null;
			int nPrevClassID = -1;

			int nRows = spQRObjects.RowCount();
			for (int l = 0; l < nRows; l++)
			{
				int lClassID = spQRObjects.ItemAsInt(l, 2);
				if (CLASSID_USER == lClassID)
				{
					continue;
				}

				int lObjectID = spQRObjects.ItemAsInt(l, 1);

				if (nPrevClassID != lClassID)
				{
					objectManagerTemp = null;	// release last one.
					objectManagerTemp = spThis.GetObjectManager(lClassID);
					nPrevClassID = lClassID;
				}

				try 
				{
					IPTObject pnewObj = (IPTObject)objectManagerTemp.Open(lObjectID, true);
					IPTServerContext pnewBase = pnewObj;

					try 
					{
						IPTAccessList spDestACL = pnewBase.GetACL();

						if (PROP_MODE_BLOW_AWAY == lPropMode)
						{
							spDestACL.ClearCompletely();
						}
						spDestACL.AggressiveMerge(spACL);
						((IPTStorable)pnewBase).Store();
					}
					finally 
					{
						pnewBase.UnlockObject();
					}
				} 
				catch (XPException pexc)
				{
					logger.Error("*** CPTAdminCatalog::RecursivePropagateAdminFolderSecurity: Error encountered when propagating security to object of classid=" + lClassID 
						+ " and objectid=" + lObjectID + ": " + pexc.GetMessage() + ".");
				}
				catch (Exception exc)
				{
					logger.Error("*** CPTAdminCatalog::RecursivePropagateAdminFolderSecurity: Unknown error encountered when propagating security to object of classid=" + lClassID
						+ " and objectid=" + lObjectID + ": " + exc.Message + ".");
				}
			}

			if (!bRecursive)
			{
				return;	// don't go underneath any subfolders.
			}

			// Walk through all of the subfolders recursively
			spQRObjects = null;
			spQRObjects = spFolder.QuerySubfolders(1, 0, null, 0, -1, null);
			nRows = spQRObjects.RowCount();
			for (int l = 0; l < nRows; l++)
			{
				int nFolderID = spQRObjects.ItemAsInt(l, 1);

				IPTAdminFolder spNewFolder;
				try 
				{
					// Each subfolder is opened locked and its lock is released in finally before
					// the recursive call, so this loop holds at most one subfolder lock at a time.
					spNewFolder = spThis.OpenAdminFolder(nFolderID, true);
					IPTServerContext spNewFolderBase = spNewFolder;

					try 
					{
						IPTAccessList spNewFolderACL = spNewFolderBase.GetACL();
						
						if (PROP_MODE_BLOW_AWAY == lPropMode)
						{
							spNewFolderACL.ClearCompletely();
						}
						spNewFolderACL.AggressiveMerge(spACL);
						((IPTStorable)spNewFolderBase).Store();
					}
					finally 
					{
						spNewFolderBase.UnlockObject();
					}
				}
				catch (XPException pexc)
				{
					logger.Error("*** CPTAdminCatalog::RecursivePropagateAdminFolderSecurity: Error encountered when propagating security to admin folder id=" 
						+ nFolderID + ": " + pexc.GetMessage() + ".");
					continue;
				}
				catch (Exception exc)
				{
					logger.Error("*** CPTAdminCatalog::RecursivePropagateAdminFolderSecurity: Unknown error encountered when propagating security to admin folder id="
						+ nFolderID + ": " + exc.Message + ".");
					continue;
				}

				// Now recurse.
				RecursivePropagateAdminFolderSecurity(spNewFolder, spACL, lPropMode, bRecursive);
			}
		}

		/// <summary>
		/// Deletes depth first. Subfolders are opened locked and deleted before this folder's own
		/// objects, and the objects are deleted in ClassIDComparer's class order. A child-count
		/// query must then come back 0 before the path row, ACL rows, folder row, job assignments,
		/// shortcuts, UUID, property data and search-status row are deleted in one transaction.
		/// Index removal follows the commit.
		/// </summary>
		public virtual void RecursiveDeleteFolder(IPTAdminFolder spFolder)
		{
			IPTAdminCatalog spThis = this;

			IPTServerContext spBase = spFolder;
			int nFolderID = spBase.GetObjectID();
			int default_folder_type = spFolder.GetFolderType();

			// Callers must pass a folder already locked by this session, as DeleteAdminFolder and
			// the subfolder loop above do.
			OpenCode.Assert(OBJSTATE_LOCKED_BY_ME == spBase.GetLockState());

			// First check to see if there are any subfolders.  If so, recursively call delete.
			IPTQueryResult spQRSubFolders = spFolder.QuerySubfolders(1, 0,
				null, 0, -1, null);

			int nRows = spQRSubFolders.RowCount();
			for (int l = 0; l < nRows; l++)
			{
				int nSubFolderID = spQRSubFolders.ItemAsInt(l, 1);
				IPTAdminFolder spSubFolder = spThis.OpenAdminFolder(nSubFolderID, true);
				OpenCode.Assert(!(null == spSubFolder));

				try 
				{
					RecursiveDeleteFolder(spSubFolder);
				}
				finally 
				{
					((IPTServerContext)spSubFolder).UnlockObject();
				}
			}
			spQRSubFolders = null;	// release.

			// Now walk through all the immediate objects.  Because order of deletion does matter,
			// the objects are ordered by class before they are deleted.
			IPTQueryResult spQRObjects = spFolder.QueryObjects(false);
		
			nRows = spQRObjects.RowCount();
			if (nRows > 0)
			{
				// Turn the result set into an array first.

				XPArrayList arSortedArray = new XPArrayList();					
				// Rows are copied and sorted so classes earlier in ClassIDComparer's table are
				// deleted first. For example, communities (512) sort before groups (2), users (1)
				// and pages (514).
				OrderQueryResultByObjectDependency(spQRObjects, arSortedArray);

				nRows = arSortedArray.GetSize();
				int lPrevClassID = 0;
				IPTObjectManager spOMan = null;
				for (int l = 0; l < nRows; ++l)
				{
					OBJDATA temp = (OBJDATA) arSortedArray.GetElement(l);
					int lClassID = temp.lClassID;
					int lObjectID = temp.lObjectID;
                    
					// When the class changes, the manager is fetched once. For pages, a single
					// command marks every page in this folder deletable before the first page
					// delete runs.
					if (lClassID != lPrevClassID)
					{
						lPrevClassID = lClassID;
						spOMan = null;
						spOMan = spThis.GetObjectManager(lClassID);							

						// Before we go ahead and blow away all the objects, if any objects
						// are portal pages, we must make sure we make all of them deletable.
						
						if (CLASSID_PAGE == lClassID)
						{
							IOKDBCommand dbMyCmd = m_InternalSession.CreateCommand(CommPkgSQL.GetQuery("PAGESQL_MAKE_PAGES_DELETABLE"));
							dbMyCmd.SetInt(0, nFolderID);
							dbMyCmd.Execute();
						}
						
					}

					if (CLASSID_COMMUNITY == lClassID)
					{
						IOKDBCommand dbMyCmd = m_InternalSession.CreateCommand(CommPkgSQL.GetQuery("COMMUNITYMANSQL_UPDATE_DELETING_FOLDER"));
						dbMyCmd.SetInt(0, lObjectID);
						dbMyCmd.Execute();
					}

					// Delete the object.
					spOMan.Delete(lObjectID);
				}
			}

			// Verify that there are no objects, subfolders, and safe to delete.
			IOKDBCursor dbCursor = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery("ADMIN_FOLDER_SELECT_COUNT_CHILDREN"));
			dbCursor.SetInt(0, nFolderID);
			dbCursor.SetInt(1, nFolderID);
			IOKDBResultSet dbResults = dbCursor.Open(1);

			IOKDBRow dbRow = dbResults.GetRow(0);
			int N = dbRow.GetInt("N");

			// A nonzero count from the children query is reported with E_ACCESSDENIED before the
			// transaction begins. Contents deleted by the loops above are not restored.
			if (0 != N)
			{
				ThrowException("Folder '" + ((IPTLocalizable)spFolder).GetName() + "' cannot be deleted as it has subfolders or objects that the current user does not have access to.", E_ACCESSDENIED);
			}

			m_InternalSession.AuditMsg(CLASSID_ADMINFOLDER, nFolderID, ((IPTLocalizable)spFolder).GetName(), AUDIT_STATE_DELETE, "Folder '" + ((IPTLocalizable)spFolder).GetName() + "' is being deleted.");
			logger.Info("RecursiveDeleteFolder: Deleting folder with id {0}", (long)nFolderID);

			// Actually delete the ADMINFOLDER entity now.

			IOKDBTransaction dbTransContext = null;

			try 
			{
				dbTransContext = m_InternalSession.BeginTrans();

				// Delete the path row
				IOKDBCommand dbCommand = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("ADMIN_FOLDER_DELETE_FOLDERID_PATHS"));
				dbCommand.SetInt(0, nFolderID);

				int nRowsAffected = dbCommand.Execute(dbTransContext);
				OpenCode.Assert(1 == nRowsAffected);
				dbCommand = null;

				dbCommand = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("ADMIN_FOLDER_DELETE_ACL"));
				dbCommand.SetInt(0, nFolderID);				
				nRowsAffected = dbCommand.Execute(dbTransContext);
				OpenCode.Assert(0 < nRowsAffected);	// If there's nothing equal to this, something is wrong.
				dbCommand = null;

                // Actually delete the admin folder now
				dbCommand = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("ADMIN_FOLDER_DELETE_ROW"));
				dbCommand.SetInt(0, nFolderID);
				nRowsAffected = dbCommand.Execute(dbTransContext);
				OpenCode.Assert(1 == nRowsAffected);
				dbCommand = null;

				PTScheduler.DeleteJobFolderAssignments(m_InternalSession, nFolderID, dbTransContext);
				
				// Delete any folder shortcuts to this folder.
				PTUser.DeleteFolderAdminFolderShortcuts(m_InternalSession, nFolderID, dbTransContext);

				// Remove the UUID.
				PTMigrationManager.DeleteObjectUUID(m_InternalSession, dbTransContext, CLASSID_ADMINFOLDER,
					nFolderID);

				// Delete all knowledge and data about the 'properties' of the folder being deleted
				PTObjectProperties.DeleteObjectPropertyData(m_InternalSession, nFolderID, CLASSID_ADMINFOLDER, dbTransContext); 

				// Delete the search status entry of a regular folder
				if (ADMINFOLDERTYPE_COMMUNITY != default_folder_type)
				{
					dbCommand = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("UPDATE_DELETE_SEARCHABLE_STATUS_ROW"));
					dbCommand.SetInt(0, CLASSID_ADMINFOLDER);
					dbCommand.SetInt(1, nFolderID);
					dbCommand.Execute(dbTransContext);
				}

				logger.Debug("RecursiveDeleteFolder is committing the transaction for deleting folder '{0}'",
					(object)((IPTLocalizable)spFolder).GetName());
			}
			catch (Exception exc)
			{
				m_InternalSession.RollbackTrans(dbTransContext);
				throw XPException.GetInstance(exc);
			}
			m_InternalSession.CommitTrans(dbTransContext);
			
			// Policy decision, if indexing service is off, do not mess with search at all.
			int lIndexOn = XPConvert.ToInteger(m_InternalSession.GetServerConfigParameter(CONFIG_INDEXER_ENABLED));

			// Index removal is attempted only when the indexer flag is nonzero. A failure is
			// logged and not rethrown, and the PTSearchStatus row of a regular folder is deleted
			// only when RemoveAdminObjects and CommitAll both succeed.
			if (0 != lIndexOn)
			{			
				bool bFailure = false;
				try
				{
					// Remove the folder object itself from the index.
					int [] ainputobjIDs = {nFolderID};

					logger.Info("PTAdminCatalog::RecursiveDeleteFolder- Attempting to delete objectID "
						+ nFolderID + " classid " + CLASSID_ADMINFOLDER + ", from search index");

					IPTIndexer indexer = m_InternalSession.GetSession().GetSearchFactory().createIndexer();
					indexer.RemoveAdminObjects(CLASSID_ADMINFOLDER, ainputobjIDs);
					indexer.CommitAll();

					bFailure = false;
				}
				catch (PTException exc)
				{
					logger.Error("*** PTAdminCatalog::RecursiveDeleteFolder- PTException during object unindexing: "
						+ exc.GetMessage() + "(" + exc.GetErrorCode() + ")");
					bFailure = true;
				}
				catch (Exception)
				{
					logger.Error("*** PTAdminCatalog::RecursiveDeleteFolder- Unknown error during object unindexing");
					bFailure = true;
				}

				if (!bFailure)
				{
					if (ADMINFOLDERTYPE_COMMUNITY != default_folder_type)
					{
						IOKDBCommand dbCommand = m_InternalSession.CreateCommand("DELETE FROM PTSearchStatus WHERE ClassID = ? AND OBJECTID = ?");
						dbCommand.SetInt(0, CLASSID_ADMINFOLDER);
						dbCommand.SetInt(1, nFolderID);
						dbCommand.Execute();
					}
				}
			}
		}

		/// <summary>
		/// Updates parent id and name together and retries up to 10 times when Execute throws
		/// OKSQLException, each time asking GetUniqueSubfolderName for a suffixed name. The suffix
		/// is always worked out from the original name, so each retry is "Reports (n)" for the next
		/// free n rather than a suffix added onto the previous attempt. Other XPExceptions go to
		/// ThrowException with E_FAIL. It returns the name last tried, which is strName when the
		/// first attempt succeeds.
		/// </summary>
		public virtual string SetParentFolderID(int lFolderID, string strName, int lNewParentFolderID, IOKDBTransaction vTransContext)
		{
			string szNewName = strName;

			string testname = szNewName;	// Test for validity.
			for (int l = 0; l < PTAdminCatalog.gx_lMaxNameRetries; l++)
			{
				IOKDBCommand dbCommand = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("ADMIN_FOLDER_UPDATE_PARENTID"));
				dbCommand.SetInt(0, lNewParentFolderID);
				dbCommand.SetString(1, testname);
				dbCommand.SetInt(2, lFolderID);
				try 
				{
					int nRowsAffected = dbCommand.Execute(vTransContext);
					dbCommand = null;
					OpenCode.Assert(1 == nRowsAffected);
				}
				catch (XPException exc) 
				{
					if (!(exc is OKSQLException))
						ThrowException(exc, "Error setting the Parent Folder ID of the folder", E_FAIL);
					else
						testname = GetUniqueSubfolderName(m_InternalSession, lNewParentFolderID, lFolderID, szNewName, 
							vTransContext);
				
					continue;
				}
				break;
			}

			strName = testname;
			return strName;
		}

		/// <summary>
		/// LockObject can return without the object being locked by this session. The state is
		/// therefore read back, and anything other than LOCKED_BY_ME is reported with
		/// E_OBJECT_NOT_LOCKED, naming the object.
		/// </summary>
		public virtual void LockAndVerify(PTAdminFolder spSCObj)
		{
			OpenCode.Assert(!(null == spSCObj));			

			spSCObj.LockObject();
			int nState = spSCObj.GetLockState();
			if (OBJSTATE_LOCKED_BY_ME != nState) 
			{
				IPTObject spObj = spSCObj;
				string strError = "Error: object '" + ((IPTLocalizable)spObj).GetName() + "' could not be locked, possibly because its locked by another user.";
				ThrowException(strError, E_OBJECT_NOT_LOCKED);
			}
        }
        
		public virtual PTAdminFolder CreateBlankAdminFolder(InternalSession session, PTAdminCatalog adminCatalog,
			int lUserAccessLevel, PTAccessList spACL, int lParentFolderID)
		{
			return new PTAdminFolder(session, adminCatalog, lUserAccessLevel, spACL, lParentFolderID);
		}

        /// <summary>
        /// The query template receives the folder's own level as a column name, for example
        /// IDAtLevel3 for a folder at level 3, and is bound with the folder id and the candidate.
        /// Any returned row is treated as the candidate lying in that folder's branch and reported
        /// with E_ACCESSDENIED. Moving or copying a folder under its own descendant would otherwise
        /// put the folder into its own id path.
        /// </summary>
        public virtual void CheckNotDescendant(int lFolderID, int lNonDescendantFolderID)
        {
            // Query for the parent folder of the path.
            String ldFolderLevel = "IDAtLevel" + GetFolderLevel(lFolderID);
            String aStrTemp = Global.ReplaceTokens(AdminPkgSQL.GetQuery("ADMIN_FOLDER_SELECT_CHECK_DESCENDANT_FOLDER"), ldFolderLevel);

            IOKDBCursor dbCursor = m_InternalSession.CreateCursor(aStrTemp);
            dbCursor.SetInt(0, lFolderID);
            dbCursor.SetInt(1, lNonDescendantFolderID);
            IOKDBResultSet dbResults = dbCursor.Open(1);
            IOKDBRow dbRow = dbResults.GetRow(0);
            // If it's non-NULL, we have a problem.

            bool bOverlapsFolder = (null != dbRow);
            if (bOverlapsFolder)
            {
                ThrowException("The operation you have attempted requires that the selected folder (id = "
                    + lNonDescendantFolderID + ") not be in the branch of the target folder (id = " + lFolderID + ")",
                    E_ACCESSDENIED);
            }
        }

		/// <summary>
		/// Creates a regular folder under lTargetFolderID through CreateAdminFolder, so the
		/// target's edit and creation-right checks apply. It then loads the folder from the
		/// source's saved property bag, with name, parent, level and path overwritten. Localized
		/// strings, the source ACL and the target's own admin entries are copied, and the folder is
		/// stored to obtain its id. Non-user objects are then cloned into it and non-community
		/// subfolders copied recursively; each failed clone or subfolder copy is logged and
		/// skipped.
		/// </summary>
		public virtual void InternalCopyAdminFolder(int lTargetFolderID, PTAdminFolder spFolderToCopy)
		{
			// Create a new folder instance and save the contents of the one to copy into it.
			int lNewFolderID;
			PTAdminFolder spNewFolder = (PTAdminFolder)this.CreateAdminFolder(lTargetFolderID, ADMINFOLDERTYPE_REGULAR);			

			IXPPropertyBag spPBag = PortalObjectsFactory.CreatePropertyBag();
			spFolderToCopy.Save(spPBag);

			string bstrFolderName = spFolderToCopy.GetName();
			spPBag.Write(gx_bstrAdminFolder_Prop_Name, bstrFolderName);
			spPBag.Write("ParentFolderID", lTargetFolderID);

			// Create a new folder path.
			int lFolderLevel = spPBag.ReadAsInt("FolderLevel");
			spPBag.Write("FolderLevel", lFolderLevel + 1);
			XPStringBuilder sbPath = new XPStringBuilder();
			
			sbPath.Append(spPBag.ReadAsString("Path")); 
			sbPath.Append("\\");
			sbPath.Append(spFolderToCopy.GetName());
			spPBag.Write("Path", sbPath.ToString());

			// FolderID is removed from the bag before Load, so the source's id stored in the bag
			// is not loaded onto the new folder.
			spPBag.Remove(gx_bstrAdminFolder_Prop_FolderID);
			spNewFolder.Load(spPBag);

			// Regenerate the object UUID.
			string objUUID = Global.PTGenerateObjectUUID();
			spNewFolder.SetObjectUUID(objUUID);

			IPTServerContext spBase = spFolderToCopy;
			int lFolderToCopyID = spBase.GetObjectID();

			// Copy the localized names and descriptions.
			object[][] vNames = PTLocalizedStrings.g_cacheLocalizedStrings.LookupAllStrings(m_InternalSession,
				CLASSID_ADMINFOLDER, lFolderToCopyID, 0);
			IPTLocalizable spBase1;
			if (null != vNames)
			{				
				spBase1 = spNewFolder;
				spBase1.SetLocalizedNames(vNames);
			}
		
			object[][] vDesc = PTLocalizedStrings.g_cacheLocalizedStrings.LookupAllStrings(m_InternalSession,
				CLASSID_ADMINFOLDER, lFolderToCopyID, 1);

			if (null != vDesc)
			{				
				spBase1 = spNewFolder;
				spBase1.SetLocalizedDescriptions(vDesc);
			}

			// Clone the current ACL onto it.
			IPTAccessList spN = ((IPTServerContext)spNewFolder).GetACL();
			// The ACL that CreateAdminFolder built is cleared and rebuilt from the source's ACL,
			// then the target's own admin entries are added. GetACL with false reads the target's
			// rows without flagging inherited entries.
			spN.ClearCompletely();
			IPTAccessList spACL = ((IPTServerContext)spFolderToCopy).GetACL();
			spN.Merge(spACL);

			// You also need to clone any admin rights from the parent folder into the newly
			// created one.
			IPTAccessList spParentAdminACL = GetACL(lTargetFolderID, false).GetAdminACLs();
			spN.Merge(spParentAdminACL);

            spNewFolder.SetDirty(true);
            spNewFolder.Store();

			lNewFolderID = spNewFolder.GetObjectID();

			// Now walk through all the immediate objects and clone them into the new folder.
			IPTQueryResult spQRObjects = spFolderToCopy.QueryObjects(false);
		
			int nObjectsToCopy = spQRObjects.RowCount();
			if (nObjectsToCopy > 0)
			{
				int lPrevClassID = 0;
				
				IPTObjectManager pObjectManager = null;
				            
				for (int nIndex = 0; nIndex < nObjectsToCopy; ++nIndex)
				{
					int lClassID = spQRObjects.ItemAsInt(nIndex, 2);

					if (CLASSID_USER == lClassID)
					{
						continue;
					}

					int lObjectID = 0;
					try 
					{
						if (lClassID != lPrevClassID)
						{
							lPrevClassID = lClassID;
							pObjectManager = GetObjectManager(lClassID);
						}
						lObjectID = spQRObjects.ItemAsInt(nIndex, 1);
						pObjectManager.Clone(lObjectID, lNewFolderID);
					}
					catch (Exception)
					{          
						logger.Warn("PTAdminCatalog::InternalCopyAdminFolder: Cannot copy object of classid = {0} and objectid = {1}.  User may not have sufficient access.",
							(long)lClassID, (long)lObjectID);
					}
				}
			}

			// See if there are any subfolders.  The objects must be cloned first, that
			// way we'll make sure we are the owner of the objects we clone in other
			// folders.
			IPTQueryResult spQRSubFolders = spFolderToCopy.QuerySubfolders(1, 0, null,
				0, -1, null);

			nObjectsToCopy = spQRSubFolders.RowCount();
			for (int nIndex = 0; nIndex < nObjectsToCopy; ++nIndex)
			{
				int lSubFolderID = spQRSubFolders.ItemAsInt(nIndex, 1);
				try 
				{
					PTAdminFolder spSubFolder = (PTAdminFolder)OpenAdminFolder(lSubFolderID, false);

					if (ADMINFOLDERTYPE_COMMUNITY != spSubFolder.GetFolderType())
					{
						InternalCopyAdminFolder(spNewFolder.GetObjectID(), spSubFolder);
					}
				}
				catch (Exception)
				{         
                    logger.Warn("PTAdminCatalog::InternalCopyAdminFolder: Cannot copy folder of id={0}. User may not have sufficient access. ", (long)lSubFolderID);
				}
			}
			if (OBJSTATE_LOCKED_BY_ME == spNewFolder.GetLockState())
			{
				spNewFolder.UnlockObject();
			}			
		}

        public virtual void UpdateModificationDate(int ObjectID)
        {
            string sQuery = AdminPkgSQL.GetQuery("ADMIN_FOLDER_UPDATE_MODIFIED_DATE");
            IOKDBCommand dbCommand = m_InternalSession.CreateCommand(sQuery);
            dbCommand.SetDate(0, new XPDateTime());
            dbCommand.SetInt(1, ObjectID);
            dbCommand.Execute();
        }

        public virtual void VerifyPermission(int lMinAccessLevel, int lObjectID)
		{
			OpenCode.Assert(!(null == m_InternalSession));

			int nAccessLevel = GetAdminFolderAccessLevel(lObjectID);

			if (lMinAccessLevel > nAccessLevel)
			{
				throw ThrowException("Current User does not have sufficient permission to admin folder with id = "
					+ lObjectID, E_ACCESSDENIED);
			}
		}
		
		public virtual PTAccessList GetACL(int lObjectID)
		{
			return GetACL(lObjectID, true);
		}

		/// <summary>
		/// With bCheckAgainstParentACLs, the parent's own ACL is loaded without further
		/// inheritance. Each entry here that the parent grants at level 15 to the same class and id
		/// is flagged inherited, and so is group 1. Names come from the localized cache when the
		/// row's name-intl id is nonzero and a string is found. The list is marked clean, so a
		/// folder whose ACL was only read has no ACL rows rewritten by StoreAdminFolder.
		/// </summary>
		public virtual PTAccessList GetACL(int lObjectID, bool bCheckAgainstParentACLs)
		{
			int nParentID = 0;

			if (!bCheckAgainstParentACLs)
			{
				nParentID = 0;	// Don't do the inheritance... Just retrieve the ACL's on the folder itself.
			}
			else
			{
				nParentID = GetParentFolderID(m_InternalSession, lObjectID);
			}

			IPTAccessList spParentACL = null;
			long nParentACLEntries = 0;

			// A parent id of 0, as StoreAdminFolder stores for built-in folders, skips the parent
			// lookup, so only group 1 is flagged inherited.
			if (0 != nParentID)
			{
				spParentACL = GetACL(nParentID, false);
				nParentACLEntries = spParentACL.GetCount();
			}

			// Now, look at the ACLs defined for this one... Query them all.
			string strTemp = Global.ReplaceTokens(AdminPkgSQL.GetQuery("ADMIN_FOLDER_SELECT_ACL"),
				2, 1);

			IOKDBCursor dbCursor = null;
			dbCursor = m_InternalSession.CreateCursor(strTemp);
			dbCursor.SetInt(0, lObjectID);
			dbCursor.SetInt(1, lObjectID);
			IOKDBResultSet dbResults = dbCursor.Open(-1);
		
			int nRows = dbResults.GetNumRows();

			PTAccessList newacl = new PTAccessList();

			for (int l = 0; l < nRows; l++)
			{
				IOKDBRow dbRow = dbResults.GetRow(l);
				int nObjectID = dbRow.GetInt(0);
				int nClassID = dbRow.GetInt(1);
				int nAccessLevel = dbRow.GetInt(2);
				string strFullName = dbRow.GetString(3);
				int nNameIntlID = dbRow.GetInt(4);

				if (0 != nNameIntlID)
				{
					string intlname = PTLocalizedStrings.g_cacheLocalizedStrings.LookupString(m_InternalSession,
						nClassID, nObjectID, 0, m_InternalSession.GetIntlLanguage());

					if (null != intlname)
					{
						strFullName = intlname;
					}
				}

				bool bIsOnParent = false;

				// The entry for group 1 is always shown as inherited.
				if (CLASSID_GROUP == nClassID && 1 == nObjectID)
				{
					bIsOnParent = true;
				}

				// See if this folder has an ACL entry that's the same as a full-access entry in the
				// parent.  If so, set bIsOnParent to true.

				if (!bIsOnParent)
				{
					for (int l2 = 0; l2 < nParentACLEntries; l2++)
					{
						IPTAccessListEntry spACLTemp = spParentACL.GetItem(l2);
						if (nObjectID == spACLTemp.GetObjectID() && nClassID == spACLTemp.GetClassID())
						{
							if (ACCESS_LEVEL_ADMIN == spACLTemp.GetAccessLevel())
							{
								bIsOnParent = true;	// Display it, but it's got to be greyed out
								break;
							}
						}
					}
				}

				newacl.Add(nClassID, nObjectID, nAccessLevel, strFullName, -1, bIsOnParent);
			}

			newacl.SetDirty(false);
			return newacl;
		}

		/// <summary>
		/// User ACL rows are stored with negated ids, so removing user 42's entries deletes the
		/// rows for id -42 through the group-entry delete.
		/// </summary>
		public static void DeleteUserACLEntries(InternalSession m_spInternalSession, int nUserID, IOKDBTransaction vTransContext)
		{
			DeleteUserGroupACLEntries(m_spInternalSession, -(nUserID), vTransContext);
		}

		public static void DeleteUserGroupACLEntries(InternalSession spInternalSession, int nGroupID, IOKDBTransaction vTransContext)
		{
			IOKDBCommand dbCommand = spInternalSession.CreateCommand(AdminPkgSQL.GetQuery("ADMIN_FOLDER_DELETE_GROUP_ACL_ENTRIES"));
			dbCommand.SetInt(0, nGroupID);
			int numrowsaffected = dbCommand.Execute(vTransContext);
			logger.Info("PTAdminCatalog::DeleteUserACLEntries- removed {0} admin folder ACL entries for groupid {1}",
				(long)numrowsaffected, (long)nGroupID);
		}

		/// <summary>
		/// Regular folders (0) and type 100 need activity right 2, and community folders (1) need
		/// right 4. Any other type is refused with E_ACCESSDENIED without checking rights.
		/// </summary>
		public virtual void VerifyFolderCreationRight(int lFolderType)
		{
			switch (lFolderType)
			{
				case ADMINFOLDERTYPE_REGULAR:
				case ADMINFOLDERTYPE_WONT_SHOW_UP_IN_FILTER:
				{
					if (!m_InternalSession.GetSessionInfo().CheckForActivityRight(ACTIVITY_RIGHT_CREATE_FOLDERS))
					{
						ThrowException("Current user does not have the right to create a regular admin folder", E_ACCESSDENIED);
					}
					break;
				}

				case ADMINFOLDERTYPE_COMMUNITY:
				{
					if (!m_InternalSession.GetSessionInfo().CheckForActivityRight(ACTIVITY_RIGHT_CREATE_COMMUNITIES))
					{
						ThrowException("Current user does not have the right to create a community folder", E_ACCESSDENIED);
					}
					break;
				}

				default:
				{
					ThrowException("Current user does not have the right to create an admin folder", E_ACCESSDENIED);
					break;
				}
			}
		}

		/// <summary>
		/// Builds the select list from GetAdminFolderSchema, skips the access-level entry, and
		/// expands a multi-column string entry into numbered columns, so the path becomes
		/// afip.NAMEATLEVEL1 through afip.NAMEATLEVEL10. The query is bound with the folder id and
		/// the current user. Column values come from its first row, and UserAccessLevel is the
		/// largest AccessLevel over all returned rows. A single-column value is written only when
		/// not null, so a null column leaves its key absent.
		/// </summary>
		private void ReadAdminFolderRow(int lFolderID, IXPPropertyBag spPropertyBag)
		{					
			AdminCatalogObjPropInfo[] ai = GetAdminFolderSchema();
			int lCurrentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();
			
			// Generate a query list of the columns we need.

			string strColumnsToQuery;
			XPStringBuilder osbColumns = new XPStringBuilder();
			for (int l = 0; l < ai.Length; l++)
			{
				if (ADMIN_FOLDER_ACCESSLEVEL == ai[l].nPropID)
				{
					continue;	// Has to be retrieved from the access table.
				}

				XPStringBuilder sbTemp = new XPStringBuilder();

				// Multi-column field
				if (ai[l].vtPropType == typeof(string) && ai[l].nColumns > 1)
				{
					string strTemp = ai[l].pszTableColumn;
					sbTemp.Append(strTemp).Append(1);
					for (int l2 = 1; l2 < ai[l].nColumns; l2++)
					{
						sbTemp.Append( ", " ).Append(strTemp).Append(l2 + 1);
					}
				}
				else
				{
					sbTemp.Append(ai[l].pszTableColumn);
				}
										
				if (0 == osbColumns.GetLength())
				{
					osbColumns.Append(sbTemp.ToString());
				}
				else
				{
					osbColumns.Append(", " ).Append(sbTemp.ToString());
				}
			}

			strColumnsToQuery = osbColumns.ToString();

			// Create a query to select the folder row and the access level.

			string strTemp2 = Global.ReplaceTokens(AdminPkgSQL.GetQuery("ADMIN_FOLDER_SELECT_ROW"), strColumnsToQuery,
				CLASSID_ADMINFOLDER);

			IOKDBCursor dbCursor = m_InternalSession.CreateCursor(strTemp2);

			dbCursor.SetInt(0, lFolderID);
			dbCursor.SetInt(1, lCurrentUserID);			
			
			IOKDBResultSet dbResults = dbCursor.Open(-1);
			
			if (dbResults.IsEmpty())
			{
				spPropertyBag.Write(gx_bstrAdminFolder_Prop_UserAccessLevel, 0);   // Either folder doesn't exist or NO ACCESS!
			}
			else
			{
				IOKDBRow dbRow = dbResults.GetRow(0);
				String bstrFolderName = "";

				// Walk through the columns and write them into the property bag individually.
				for (int l = 0; l < ai.Length; l++)
				{
					if (ADMIN_FOLDER_ACCESSLEVEL == ai[l].nPropID)
					{
						continue;	// This one comes from another place.  Not returned with this row.
					}
					
					if (1 == ai[l].nColumns)
					{
						object vTemp = dbRow.GetColumn(ai[l].pszDBColumn);
						if (null != vTemp)
						{
							spPropertyBag.Write(ai[l].pszPropName, vTemp);
						}
						if (ADMIN_FOLDER_NAME == ai[l].nPropID)
						{
							bstrFolderName = (string)vTemp;
						}
					}
					else
					{
						// The path is the concatenation of the numbered columns up to the first
						// null; for example, "\A", "\B", null gives "\A\B".
						OpenCode.Assert(typeof(string) == ai[l].vtPropType);
						
						// Concatenate the separate columns into one string.
						XPStringBuilder sbValue = new XPStringBuilder();

						for (int l2 = 0; l2 < ai[l].nColumns; l2++)
						{
							string szColName = ai[l].pszDBColumn + (l2 + 1);
							OpenCode.Assert(!(null == szColName));

							// These columns are nullable.
							object vTemp = dbRow.GetColumn(szColName);

							if (vTemp is string )
							{
								sbValue.Append(vTemp);
							}
							else
							{
								OpenCode.Assert(null == vTemp);
								break;
							}				
						}
						spPropertyBag.Write(ai[l].pszPropName, sbValue.ToString());
					}
				}

				// Starting at 1 means any returned row yields a level of at least 1, so
				// OpenAdminFolder's level-0 case arises only when the query returned no rows.
				int imaxAccessLevel = 1;

				// now walk through the result set, using the largest access level and set that.
				int nNumRows = dbResults.GetNumRows();
				int nRow = 0;
				while (nRow < nNumRows)
				{
					int lAccessLevel = dbRow.GetInt("AccessLevel");
					if (lAccessLevel > imaxAccessLevel)
					{
						imaxAccessLevel = lAccessLevel;
					}
					logger.Info("ReadAdminFolderRow: folder = {0}, this AccessLevel = {1}, UserAccessLevel = {2}",
						bstrFolderName, (long)lAccessLevel, (long)imaxAccessLevel);
					dbRow = dbResults.GetRow(++nRow);
				}
				spPropertyBag.Write(gx_bstrAdminFolder_Prop_UserAccessLevel, imaxAccessLevel);
				logger.Info("ReadAdminFolderRow: folder = {0} (id = {1}), UserAccessLevel = {2}",
					bstrFolderName, (long)lFolderID, (long)imaxAccessLevel);
			}
		}

		/// <summary>
		/// Writes a folder in one transaction and handles ACL, audit and indexing after it. A
		/// NEW_OBJECT folder gets a generated id and a lock, its row inserted and then its path
		/// row. An existing folder has its row updated; when bNameChanged, the update is retried
		/// with suffixed names on SQL failures and the path template is run with the folder's
		/// level. Non-community, classified folders get their search-status row inserted or reset
		/// to NEEDS_INDEXING, and the UUID row is written last.
		/// </summary>
		public virtual void StoreAdminFolder(PTAdminFolder pAdminFolder, bool bNameChanged)
		{				
			bool bNewObject = false;
			int lFolderID;
			string bstrFolderName;
			bool bAdminFolderLegacyNameSupport = false;
			int nServerContextSettings = pAdminFolder.GetServerContextSettings(1);
            // A nonzero value from GetServerContextSettings(1) turns on the rename retry for new
            // folders. Without it, one failed insert leaves bSuccessfulInsertOperation false,
            // which is reported with E_FAIL.
            bAdminFolderLegacyNameSupport = (0 != nServerContextSettings);

			int lState = pAdminFolder.GetLockState();

			OpenCode.Assert(OBJSTATE_UNPROCESSED != lState);

			// Check to see if the object is a new one.
			if (OBJSTATE_NEW_OBJECT == lState)
			{			
				// It is new... Get a new object ID.
				lFolderID = m_InternalSession.GenerateObjectID(CLASSID_ADMINFOLDER);										
				pAdminFolder.SetObjectID(lFolderID);

				LockAndVerify(pAdminFolder);
				bNewObject = true;
			}
			else
			{	
				lFolderID = pAdminFolder.GetObjectID();
				bNewObject = false;
			}

			bstrFolderName = pAdminFolder.GetName();

			// Prepare the property bag that we're going to use to store this stuff.
			IXPPropertyBag spPBag = PortalObjectsFactory.CreatePropertyBag();
			pAdminFolder.Save(spPBag);

			m_InternalSession.AuditMsg(CLASSID_ADMINFOLDER, lFolderID, bstrFolderName, AUDIT_STATE_UPDATE, "Folder '" + bstrFolderName + "' is being stored.");

			// Intrinsic folders are stored without a parent folder.
			int parentFolder = 0; 

			// Transaction it on the way on into the database.
			IOKDBTransaction dbTransContext = null;

			try 
			{	
				dbTransContext = m_InternalSession.BeginTrans();
				int lFolderLevel = 1;

				if (lFolderID >= MIN_USER_FOLDERID)
				{
					parentFolder = pAdminFolder.GetParentFolderID();
				}

				if (bNewObject)
				{
					bool bSuccessfulInsertOperation = false;

					// If the insert fails, try renaming the folder with a suffix until
					// it succeeds or the retries run out.

					string originalname = pAdminFolder.GetName();
					string tempname = originalname;

					spPBag.Write("ParentFolderID", parentFolder);

					if (bAdminFolderLegacyNameSupport) 
					{
						// Each attempt clones the bag first, because InsertFolderRow removes every
						// schema key from the bag it is given. On failure the clone is restored,
						// and the suffixed name, for example "Reports (2)", is written into it
						// before the next attempt.
						for (int l = 0; ((!bSuccessfulInsertOperation) && (l < PTAdminCatalog.gx_lMaxNameRetries)); l++)
						{
							// Clone the bag in case we need to put another name into it.
							IXPPropertyBag spTempPBag = spPBag.Clone();

							bool bInserted = InsertFolderRow(lFolderID, spPBag, dbTransContext);
							
							if (!bInserted)
							{
								tempname = GetUniqueSubfolderName(
									m_InternalSession, 
									parentFolder, 
									lFolderID,	// not used for new objects.
									originalname, 
									dbTransContext);

								// Revert the name...
								spPBag = spTempPBag.Clone();

								// Set the new one.
								spPBag.Write(gx_bstrAdminFolder_Prop_Name, tempname);
							} 
							else 
							{
								bSuccessfulInsertOperation = true;
								pAdminFolder.SetName(tempname);
							}
						}
						bstrFolderName = tempname;
					} else {
						bool bInserted = InsertFolderRow(lFolderID, spPBag, dbTransContext);
						if (bInserted) { bSuccessfulInsertOperation = true; }
					}

					if (!bSuccessfulInsertOperation) 
					{
						ThrowException("Unable to store the admin folder (possibly rename failure) due to failure in inserting a row into the PTAdminFolders table", E_FAIL);								
					}
				
					// now we need to insert the folder IDs/path rows;

					XPArrayList arParents = new XPArrayList();

					// InsertFolderIDsPathRow derives the level from the parent's path row, so the
					// lFolderLevel of 1 passed here is replaced inside it.
					InsertFolderIDsPathRow(lFolderID, pAdminFolder.GetName(), parentFolder, arParents, lFolderLevel, dbTransContext);
				} 
				else 
				{
					lFolderLevel = pAdminFolder.GetFolderLevel();

					if (bNameChanged) 
					{
						// Changed name, need to check for dupe name.
						// There is a window of opportunity where a dupe name can be filled,
						// however, this is kind of a fringe case.

						bool nSuccess = false;
				
						bool bAnyUpdated = true;
						string originalname = pAdminFolder.GetName();
						string tempname = originalname;

						for (int l = 0; ((!nSuccess) && (l < PTAdminCatalog.gx_lMaxNameRetries)); l++)
						{
							// Clone the bag in case we need to put another name into it.
							IXPPropertyBag spTempPBag = spPBag.Clone();

							// UpdateFolderRow returns false only on OKSQLException. The loop
							// answers that with a name suffixed from the original, at most ten
							// times, and ends with E_FAIL if none succeeds.
							bAnyUpdated = UpdateFolderRow(lFolderID, spPBag, dbTransContext);
							
							if (!bAnyUpdated)
							{
								tempname = GetUniqueSubfolderName(
									m_InternalSession, 
									parentFolder, 
									lFolderID,
									originalname, 
									dbTransContext);

								// Revert the name...
								spPBag = spTempPBag.Clone();

								// Set the new one.
								spPBag.Write(gx_bstrAdminFolder_Prop_Name, tempname);
							} 
							else 
							{
								// success..
								nSuccess = true;
								pAdminFolder.SetName(tempname);
							}
						}

						if (!nSuccess) 
						{
							ThrowException("Error while attempting to update the name of the admin folder id = "
								+ lFolderID + " being stored", E_FAIL);
						}
	
						// Now write out the new path name for the folder and all descendants
						string templPath = Global.ReplaceTokens(AdminPkgSQL.GetQuery("UPDATE_FOLDER_PATHS"),
							lFolderLevel, lFolderLevel);
						// The template receives the folder's level twice, for example 3 for a
						// level-3 folder. It is bound with a backslash followed by the new name,
						// then the folder id.
						IOKDBCommand dbCommand = m_InternalSession.CreateCommand(templPath);

						dbCommand.SetString(0, "\\" + pAdminFolder.GetName());
						dbCommand.SetInt(1, lFolderID);

						dbCommand.Execute(dbTransContext);
					} 
					else 
					{
						// did not change name, so remove this from the property bag
						spPBag.Remove(gx_bstrAdminFolder_Prop_Name);
						// Without a rename, Name is removed from the bag, so UpdateFolderRow
						// leaves the NAME column out: Name is the one string property it does not
						// set to NULL when absent.
						UpdateFolderRow(lFolderID, spPBag, dbTransContext);
					}

				} // !bNewObject


				// Inside the same transaction, the search-status row of a non-community,
				// classified folder is inserted as NEEDS_INDEXING for a new folder and reset to
				// NEEDS_INDEXING otherwise.
				if (ADMINFOLDERTYPE_COMMUNITY != (int)pAdminFolder.GetFolderType() && 
					!PTBaseObjectManager.IsUnclassifiedObject(m_InternalSession, lFolderID, CLASSID_ADMINFOLDER,
					parentFolder))
				{				
					// Mark a regular folder as needing indexing
					IOKDBCommand dbCommand = null;
					if (bNewObject)
					{
						dbCommand = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("INSERT_SEARCHABLE_STATUS_ROW"));
						dbCommand.SetInt(0, CLASSID_ADMINFOLDER);
						dbCommand.SetInt(1, lFolderID);
						dbCommand.SetInt(2, SEARCH_STATUS_NEEDS_INDEXING);
					}
					else
					{
						dbCommand = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("UPDATE_SEARCHABLE_STATUS_ROW"));
						dbCommand.SetInt(0, SEARCH_STATUS_NEEDS_INDEXING);
						dbCommand.SetInt(1, CLASSID_ADMINFOLDER);
						dbCommand.SetInt(2, lFolderID);
					}
					dbCommand.Execute(dbTransContext);
				}

				PTMigrationManager.AddObjectUUID(m_InternalSession, dbTransContext, CLASSID_ADMINFOLDER, lFolderID, 
					pAdminFolder.GetObjectUUID(), bNewObject);
			}
			catch (Exception exc) 
			{
				m_InternalSession.RollbackTrans(dbTransContext);
				throw XPException.GetInstance(exc);
			}
			m_InternalSession.CommitTrans(dbTransContext);

			// These ACL writes run after the commit and pass a null transaction. An existing
			// folder with a dirty ACL loses all its ACL rows and has its immediate objects' search
			// status dirtied with class id 1. Then a new folder, or one with a dirty ACL, has
			// every entry inserted.
			IPTAccessList spACL = pAdminFolder.GetACL();
			IPTPersist spP = (IPTPersist)spACL;
			bool bACLDirty = spP.GetDirty();

			if (bACLDirty && !bNewObject)
			{
				// Since the object isn't new, delete all the ACL rows before reinserting
				DeleteACL(m_InternalSession, lFolderID, null);

				DirtySearchStatusForImmediateFolderObjects(lFolderID, CLASSID_USER);
			}

			if (bACLDirty || bNewObject)
			{
				InsertACL(m_InternalSession, lFolderID, spACL, null);
			}

			PTAccessList.AuditACL(m_InternalSession, spACL, CLASSID_ADMINFOLDER,  lFolderID, bstrFolderName);

			int lClassID = CLASSID_ADMINFOLDER;
			
			// Policy decision if indexing service is off, do not mess with search at all.
			int lIndexOn = XPConvert.ToInteger(m_InternalSession.GetServerConfigParameter(CONFIG_INDEXER_ENABLED));

			// bFailure starts true, so a folder skipped as unclassified is still marked
			// NEEDS_INDEXING. Only a successful IndexAdminObject and CommitAll record IN_INDEX,
			// and indexer errors are logged, not rethrown.
			if (0 != lIndexOn && ADMINFOLDERTYPE_COMMUNITY != (int) pAdminFolder.GetFolderType())
			{
				// Folders in the unclassified hierarchy are not put in the index.
				bool bFailure = true;
				try
				{
					if (!PTBaseObjectManager.IsUnclassifiedObject(m_InternalSession, lFolderID, lClassID, parentFolder))
					{
						logger.Info("PTAdminCatalog::StoreAdminFolder- Attempting to add objectID "
							+ lFolderID + ", classid " + lClassID + ", to search index");

						IPTIndexer indexer = m_InternalSession.GetSession().GetSearchFactory().createIndexer();

						indexer.IndexAdminObject(lClassID, lFolderID);
						indexer.CommitAll();

						bFailure = false;
					}
				}
				catch (PTException exc)
				{
					logger.Error("*** PTAdminCatalog::StoreAdminFolder- PTException during object indexing: "
						+ exc.GetMessage() + "(" + exc.GetErrorCode() + ")");
					bFailure = true;
				}
				catch (Exception)
				{
					logger.Error("*** PTAdminCatalog::StoreAdminFolder- Unknown error during object indexing");
					bFailure = true;
				}
			
				IOKDBCommand dbCommand = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery("UPDATE_SEARCHABLE_STATUS_ROW"));
				dbCommand.SetInt(0, bFailure ? SEARCH_STATUS_NEEDS_INDEXING : SEARCH_STATUS_IN_INDEX);
				dbCommand.SetInt(1, lClassID);
				dbCommand.SetInt(2, lFolderID);
				dbCommand.Execute();
			}
    		
			pAdminFolder.SetDirty(false);
		}
		
		/// <summary>
		/// Reads the parent's path row, appends a backslash and the name, splits the result into
		/// per-level segments, and inserts one path row whose level is the parent's plus one.
		/// Parameter 0 is the folder id, 1 to n are the name segments, and n+1 to 2n are the
		/// ancestor ids followed by the folder id. For parent "\A\B" at level 2 with ids 100 and
		/// 120, folder 130 named "C" binds 130, "\A", "\B", "\C", 100, 120, 130 at level 3. It
		/// returns the new path.
		/// </summary>
		public virtual string InsertFolderIDsPathRow(int lObjectID, string bstrFolderName, int lParentFolderID,
			XPArrayList arIDPath, int lFolderLevel, IOKDBTransaction vTransContext)
		{
			XPArrayList arParentID = new XPArrayList();
			XPArrayList arParentName = new XPArrayList();

			IPTQueryResult spQRIDPath = QueryFolderIDPaths(lParentFolderID, arParentID, arParentName);

			XPStringBuilder sbOldPath = new XPStringBuilder();
			sbOldPath.Append(spQRIDPath.ItemAsString(0, ADMIN_FOLDER_PATH));
			sbOldPath.Append("\\").Append(bstrFolderName);
			
			arParentID.Add(lObjectID);

			XPArrayList arNewPath = new XPArrayList();

			ParseFolderPath(sbOldPath.ToString(), arNewPath);

			// the new folder is one level below its parent
			int loldParentLevel = spQRIDPath.ItemAsInt(0, ADMIN_FOLDER_FOLDER_LEVEL);
			lFolderLevel = loldParentLevel + 1;

			// Build the column lists and placeholders for every level of the path.

			XPStringBuilder sbListTargetColumns = new XPStringBuilder();		// name columns
			XPStringBuilder sbListTargetColumns2 = new XPStringBuilder();		// id columns
			XPStringBuilder sbListPlaceholders = new XPStringBuilder();		// parameter placeholders
			
			int nItemsCount = arNewPath.GetSize();
			OpenCode.Assert(nItemsCount <= PTAdminCatalog.gx_lMaxNameRetries);

			for (int l = 1; l <= nItemsCount; l++)
			{
				sbListTargetColumns.Append(", ").Append("NameAtLevel").Append(l);
				sbListTargetColumns2.Append(", ").Append("IDAtLevel").Append(l);
				sbListPlaceholders.Append(", ?, ?");
			}
		
			string strTemp = sbListTargetColumns.ToString() + sbListTargetColumns2.ToString();
	
			string strPrototypeQuery = Global.ReplaceTokens(AdminPkgSQL.GetQuery("ADMIN_FOLDER_INSERT_FOLDERID_PATHS"),
				strTemp, lFolderLevel, sbListPlaceholders.ToString());

            IOKDBCommand dbCommand = m_InternalSession.CreateCommand(strPrototypeQuery);
			// Now add the parameters out, in order, to the query
			dbCommand.SetInt(0, lObjectID);	// Always the same one.

			int nAssignedParams = nItemsCount + 1;

			// Write the names into the command.

			for (int n = 1; n <= nItemsCount; n++)
			{
				Global.AddParameterToCommand(dbCommand, arNewPath.GetElement(n - 1), n);
			}

			// Write the parent IDs into the command, in order.

			for (int l2 = 0; l2 < arParentID.GetSize(); l2++)
			{
				Global.AddParameterToCommand(dbCommand, arParentID.GetElement(l2), nAssignedParams);
				nAssignedParams++;
			}

			dbCommand.Execute(vTransContext);

			return sbOldPath.ToString();
		}

		/// <summary>
		/// Splits at each backslash after index 0 and keeps the backslash at the start of every
		/// segment: "\A\B\C" gives "\A", "\B", "\C", and "A\B" gives "A", "\B". Starting at index 1
		/// stops a leading backslash from producing an empty first segment. An empty string yields
		/// one empty segment.
		/// </summary>
		public static void ParseFolderPath(string strPath, XPArrayList arPathNames)
		{
			int lIndx = 0;
			int lStrLength = strPath.Length;

			for (int n = 1; n < lStrLength; ++n)
			{
				if (gx_tchPathDelimiter == XPStringUtility.CharAt(strPath, n))
				{
					arPathNames.Add(strPath.Substring(lIndx, n - lIndx));
					lIndx = n;					
				}
			}
			arPathNames.Add(strPath.Substring(lIndx));
		}

		/// <summary>
		/// Selects all ten name and id columns of a folder's path row for the current user. Names
		/// are read at row indexes 1 to 10 and ids at 11 to 20. Each list gets one entry per level
		/// until the first null id, with each name's first character, the backslash, removed. The
		/// returned PTQueryResult labels its columns FOLDER_LEVEL followed by ten PATH ids, which
		/// is how InsertFolderIDsPathRow reads the path and level.
		/// </summary>
		public virtual IPTQueryResult QueryFolderIDPaths(int lFolderID, XPArrayList arParentIDs, XPArrayList arParentNames)
		{
			XPStringBuilder sbNames = new XPStringBuilder("afip.NameAtLevel1");
			XPStringBuilder sbIDs = new XPStringBuilder("afip.IDAtLevel1");

			for (int l = 2; l <= PTAdminCatalog.gx_lMaxNameRetries; l++)
			{
				sbNames.Append(", afip.NameAtLevel").Append(l);
				sbIDs.Append(", afip.IDAtLevel").Append(l);
			}

			string strTemp = Global.ReplaceTokens(
				AdminPkgSQL.GetQuery("ADMIN_FOLDER_SELECT_FOLDERID_PATHS"),
				sbNames.ToString(),
				sbIDs.ToString());

			IOKDBCursor dbCursor = m_InternalSession.CreateCursor(strTemp);
			dbCursor.SetInt(0, lFolderID);
			dbCursor.SetInt(1, m_InternalSession.GetSessionInfo().GetCurrentUserID());
			
			IOKDBResultSet dbResultSet = dbCursor.Open(-1);

			IOKDBRow row = dbResultSet.GetRow(0);
			
			// Fill out the parent IDs / parent paths.

			for (int l = 0; l < PTAdminCatalog.gx_lMaxNameRetries; l++)
			{
				object vTemp = row.GetColumn(11 + l);
				string szTemp = row.GetString(1 + l);
				if (null == vTemp)
				{
					break;
				}

				arParentIDs.Add(vTemp);
				arParentNames.Add(XPStringUtility.Substring(szTemp, 1));
			}

			XPArrayList arExtraOutputColumns = new XPArrayList();
			arExtraOutputColumns.Add(ADMIN_FOLDER_FOLDER_LEVEL);

			for (int l = 0; l < PTAdminCatalog.gx_lMaxNameRetries; l++)
			{
				arExtraOutputColumns.Add(ADMIN_FOLDER_PATH);
			}

			IPTQueryResult spQR = new PTQueryResult(Global.ConvertToIntArray(arExtraOutputColumns), 
				Global.InvertToPortalResultSet(dbResultSet));

			return spQR;
		}

		/// <summary>
		/// Builds the SET list from updatable schema entries. A present value becomes COLUMN=? with
		/// a bound parameter, an absent string property other than Name becomes COLUMN=NULL, and an
		/// absent non-string property is left out. For a bag holding only Name, the list has NAME=?
		/// plus DESCRIPTION=NULL and LANG=NULL. Every schema key is removed from the bag, and the
		/// folder id is bound last for the WHERE clause. Only OKSQLException yields false.
		/// </summary>
		public virtual bool UpdateFolderRow(int lObjectID, IXPPropertyBag spPropertyBag, IOKDBTransaction vTransContext)
		{
			XPStringBuilder osbTarget = new XPStringBuilder();
			XPArrayList arUpdateableItems = new XPArrayList();

			AdminCatalogObjPropInfo[] ai = GetAdminFolderSchema();
			
			for (int l = 0; l < ai.Length; l++)
			{
				// Before we check anything, make sure that it's an updateable column.
				if (ai[l].bAllowUpd)
				{
					// Build the list of columns to update first.
					string bstrPropName = ai[l].pszPropName;

					object vValue = spPropertyBag.ReadAsObject(bstrPropName);

					if (null != vValue || (PTAdminCatalog.gx_bstrAdminFolder_Prop_Name != bstrPropName &&
						typeof(string) == ai[l].vtPropType))
					{
						if (0 != osbTarget.GetLength())
						{
							osbTarget.Append(",");
						}
						if (typeof(string) == ai[l].vtPropType && null == vValue)
						{
							osbTarget.Append(ai[l].pszDBColumn).Append("=NULL");
						}
						else 
						{
							osbTarget.Append(ai[l].pszDBColumn).Append("=?");	// To be filled in once to avoid SQL injection
							arUpdateableItems.Add(vValue);
						}
					}
				}

				// Remove it once we're done, whether or not it was added.
				// We don't want to have anything left after the loop.
				spPropertyBag.Remove(ai[l].pszPropName);
			}

			string sbUpdateList = osbTarget.ToString();
			string strPrototypeQuery = Global.ReplaceTokens(AdminPkgSQL.GetQuery("ADMIN_FOLDER_UPDATE_ROW"), 
				sbUpdateList);

			IOKDBCommand dbCommand = m_InternalSession.CreateCommand(strPrototypeQuery);
			int nCurrentBindIndex = 0;
			
			for (int l2 = 0; l2 < arUpdateableItems.GetSize(); l2++)
			{
				Global.AddParameterToCommand(dbCommand, arUpdateableItems.GetElement(l2), nCurrentBindIndex);
				nCurrentBindIndex++;
			}

			dbCommand.SetInt(nCurrentBindIndex++, lObjectID);
			
			try 
			{
				int n = dbCommand.Execute(vTransContext);
				OpenCode.Assert(1 == n);
			}
			catch (XPException exc) 
			{
				if (!(exc is OKSQLException))
					ThrowException(exc, "Failed to store the folder. Error while updating folder properties in the ptadminfolders table", E_FAIL);
				else 
				{
					dbCommand = null;
					return false;
				}					
			}
			dbCommand = null;

			return true;
		}

		public virtual void DeleteACL(InternalSession spInternalSession, int lFolderID, IOKDBTransaction vTransContext)
		{
			IOKDBCommand dbCmd = spInternalSession.CreateCommand(
				AdminPkgSQL.GetQuery("ADMIN_FOLDER_DELETE_ACL"));
			dbCmd.SetInt(0, lFolderID);
			dbCmd.Execute(vTransContext);
		}

		/// <summary>
		/// Runs one insert per entry, binding only the folder id, principal id and level. User
		/// entries (class 1) are stored with the id negated, for example user 42 as -42, which is
		/// the convention DeleteUserACLEntries depends on.
		/// </summary>
		public virtual void InsertACL(InternalSession spInternalSession, int lFolderID, 
			IPTAccessList spACL, IOKDBTransaction vTransContext)
		{
			int nACLCount = spACL.GetCount();
			for (int l = 0; l < nACLCount; l++)
			{
				IPTAccessListEntry spACLEntry = spACL.GetItem(l);
				int lclassID = spACLEntry.GetClassID();
				int lobjectID = spACLEntry.GetObjectID();

				// User entries are stored with negated ids
				if (CLASSID_USER == lclassID)
				{
					lobjectID = -lobjectID;
				}

				IOKDBCommand dbCommand = spInternalSession.CreateCommand(AdminPkgSQL.GetQuery("ADMIN_FOLDER_INSERT_ACL"));			
				dbCommand.SetInt(0, lFolderID);
				dbCommand.SetInt(1, lobjectID);
				dbCommand.SetInt(2, spACLEntry.GetAccessLevel());
				int nRowsAffected = dbCommand.Execute(vTransContext);

				OpenCode.Assert(1 == nRowsAffected);
			}
		}

		/// <summary>
		/// Inserts schema entries that are insertable and not the object id, skipping null values
		/// and empty strings. Parameter 0 is the folder id, and the kept values follow at 1 to n in
		/// schema order. Every schema key is removed from the bag. Any XPException inside makes it
		/// return false, which StoreAdminFolder answers by retrying with a suffixed name.
		/// </summary>
		public virtual bool InsertFolderRow(int lObjectID, IXPPropertyBag spPropertyBag, IOKDBTransaction vTransContext)
		{
			try 
			{
				XPStringBuilder osbInsertColumns = new XPStringBuilder();
				XPArrayList arVarValues = new XPArrayList();

				AdminCatalogObjPropInfo[] ai = GetAdminFolderSchema();
				
				int nColumnsInserted = 0;

				for (int l = 0; l < ai.Length; l++)
				{
					// Skip the ID one.
					string bstrPropName = ai[l].pszPropName;
					if (!ai[l].bIsObjectID && ai[l].bAllowIns)
					{
						object vValue = spPropertyBag.ReadAsObject(bstrPropName);
						if (null == vValue || ((typeof(string) == ai[l].vtPropType) && 0 == ((string)vValue).Length))
						{
							// Do not insert empty values.
						}
						else
						{
							arVarValues.Add(vValue);
							nColumnsInserted++;
							osbInsertColumns.Append(", ").Append(ai[l].pszDBColumn);
						}
					}
					// Regardless of whether or not it got inserted, pull it out.
					spPropertyBag.Remove(bstrPropName);
				}

				OpenCode.Assert(nColumnsInserted > 0);
				string sqlInsertList = osbInsertColumns.ToString();

				string strPrototypeQuery = Global.ReplaceTokens(AdminPkgSQL.GetQuery("ADMIN_FOLDER_INSERT_ROW"), 
					sqlInsertList, Global.CommaSeparatedParamList(nColumnsInserted));

				IOKDBCommand dbCommand = m_InternalSession.CreateCommand(strPrototypeQuery);

				dbCommand.SetInt(0, lObjectID);

				for (int l = 0; l < nColumnsInserted; l++)
				{
					object vTemp = arVarValues.GetElement(l);
					Global.AddParameterToCommand(dbCommand, vTemp, l + 1);
				}

				int numrows = dbCommand.Execute(vTransContext);
				OpenCode.Assert(1 == numrows);
				return true;
			}
			catch (XPException) 
			{
				return false;
			}					
		}

		/// <summary>
		/// Trims the name with a limit of 250, collects the numeric suffixes already used by names
		/// of the form "name (n)" in the parent, and appends the first free one from FindGap. With
		/// "Reports (2)" and "Reports (3)" present the result is "Reports (4)"; with none it is
		/// "Reports (2)".
		/// </summary>
		public static string GetUniqueSubfolderName(InternalSession session, int lParentFolderID, 
			int lSubfolderID, string szSubfolderName, IOKDBTransaction vTransContext)
		{
			OpenCode.Assert(0 != lParentFolderID);

			XPArrayList cSuffixes = new XPArrayList();

			// Find the suffixes already used by folders with this name in the parent folder.
			string szTrimmedName = PTCatalogCommon.TrimName(szSubfolderName, 250);

			GetNameSuffixes(session, vTransContext, lParentFolderID, lSubfolderID, szTrimmedName, cSuffixes, -1, true);

			int lGap = FindGap(cSuffixes);
			
			return szTrimmedName + " (" + lGap + ")"; // Return the proposed title.
		}

		public virtual int GetFolderLevel(int lFolderID)
		{
			IOKDBCursor dbCursor = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery(
				"ADMIN_FOLDER_SELECT_FOLDER_LEVEL"));
			dbCursor.SetInt(0, lFolderID);
			IOKDBResultSet dbResults = dbCursor.Open(1);

			if (dbResults.IsEmpty())
			{
				ThrowException("No such folder: " + lFolderID, E_NO_SUCH_FOLDER);
			}
			int nFolderLevel = dbResults.GetRow(0).GetInt(0);
			return nFolderLevel;			
		}

		/// <summary>
		/// Expects ascending suffixes greater than 1, as GetNameSuffixes supplies. It returns 2
		/// when the list is empty or starts above 2. Otherwise it returns one past the number
		/// before the first gap, or one past the last number when there is no gap: [2,3,5] gives 4,
		/// [4,5] gives 2, and [2,3] gives 4.
		/// </summary>
		internal static int FindGap(XPArrayList qiaExts)
		{
			int nSize = qiaExts.GetSize();
			int suggestedgap = 0;

			if (0 == nSize || XPConvert.ToInteger(qiaExts.GetElement(0)) > 2)
			{
				suggestedgap = 2;
			}
			else
			{
				// Walk through the suffixes, and find where the gap is.
				int l = 1;
				for (; l < nSize; l++)
				{
					if (XPConvert.ToInteger(qiaExts.GetElement(l)) - XPConvert.ToInteger(qiaExts.GetElement(l-1)) > 1)
					{
						// There's a gap here...
						suggestedgap = XPConvert.ToInteger(qiaExts.GetElement(l-1)) + 1;
						break;
					}
				}
				if (l == nSize)
				{
					suggestedgap = XPConvert.ToInteger(qiaExts.GetElement(nSize-1)) + 1;
				}
			}
			return suggestedgap;
		}

		public static int GetAdminFolderType(InternalSession spInternalSession, int lFolderID)
		{
			IOKDBCursor dbCursor = spInternalSession.CreateCursor(AdminPkgSQL.GetQuery("ADMIN_FOLDER_SELECT_FOLDER_TYPE"));
			dbCursor.SetInt(0, lFolderID);
			IOKDBResultSet dbResults = dbCursor.Open(1);
			int nFolderType = dbResults.GetRow(0).GetInt("FOLDERTYPE");
            return nFolderType;			
		}

		public static int GetParentFolderID(InternalSession spIS, int lFolderID)
		{
			IOKDBCursor dbCursor = spIS.CreateCursor(AdminPkgSQL.GetQuery("SELECT_PARENT_FOLDERID"));
			dbCursor.SetInt(0, lFolderID);
			IOKDBResultSet dbResults = dbCursor.Open(1);

			if (dbResults.IsEmpty())
			{
				ThrowExceptionStatic("PTAdminCatalog::GetParentFolderID: Cannot retrieve the parent folder id.",
					E_FAIL);
			}
			int nParentID = dbResults.GetRow(0).GetInt("PARENTFOLDERID");
			return nParentID;			
		}
		
		/// <summary>
		/// Lower-cases the name, escapes it for LIKE, appends " (%)", and picks the admin-folder,
		/// card or folder query from bAdminFolder and lParentFolderID. For each returned name, the
		/// text between the last "(" and the last ")" is converted to a number, and the kept values
		/// are sorted ascending into cSuffixes, so "Reports (3)" and "Reports (2)" give [2, 3]. A
		/// positive lLimitSearch reports E_FAIL once the match count passes it;
		/// GetUniqueSubfolderName passes -1.
		/// </summary>
		public static void GetNameSuffixes(InternalSession spInternalSession, IOKDBTransaction vTransContext,
			int lParentFolderID, int lObjectID, string szName, XPArrayList cSuffixes, int lLimitSearch, bool bAdminFolder)
		{
			string strlowername = XPStringUtility.ToLowerCase(szName);

			XPStringBuilder psbSearchName = new XPStringBuilder(100);
			bool bval = Global.PrepareLIKEStringParam(strlowername, false, psbSearchName);
			OpenCode.Assert(!bval);

			psbSearchName.Append(" (%)");
			string strComm;
			if (bAdminFolder)
			{
				strComm = AdminPkgSQL.GetQuery("SELECT_NAME_SUFFIX_FOR_ADMIN_FOLDER");
			} 
			else if (0 == lParentFolderID)
			{
				strComm = AdminPkgSQL.GetQuery("SELECT_NAME_SUFFIX_FOR_CARD");
			}
			else
			{
				strComm = AdminPkgSQL.GetQuery("SELECT_NAME_SUFFIX_FOR_FOLDER");
			}

			IOKDBCursor dbCursor = spInternalSession.CreateCursor(strComm);
			
			if (!bval)
			{
				dbCursor.SetInt(0, lObjectID);
				dbCursor.SetString(1, psbSearchName.ToString());
				if (bAdminFolder || 0 != lParentFolderID)
				{
					dbCursor.SetInt(2, lParentFolderID);
				}
			}

			IOKDBResultSet dbResults = dbCursor.Open(vTransContext, -1);

			XPArrayList arPosix = new XPArrayList();
			
			IOKDBRow row;
			int nTrimmedLength = szName.Length;
			int nMatches = 0;
			
            int j = 0;

            while( null != (row = dbResults.GetRow(j)) )
			{
				string strName = row.GetString(0);

				logger.Info("GetSuffixesForName: {0}", (object)strName);

				int nStrLen = strName.Length;
				OpenCode.Assert(nTrimmedLength <= nStrLen);

				int f = 0;

				// Take the number between the last pair of parentheses.

				int nStart = XPStringUtility.LastIndexOf(strName, '(');
				int nEnd = XPStringUtility.LastIndexOf(strName, ')');

				OpenCode.Assert(nStart > 1);
				OpenCode.Assert(nEnd > nStart);

				string szTemp = XPStringUtility.Substring(strName, nStart + 1, nEnd);

				f = XPConvert.ToInteger(szTemp);

				// Values of 1 or less are not collected, so FindGap only sees suffixes from 2
				// upward.
				if (f > 1) 
				{
					arPosix.Add(f); 
				}

				nMatches++;
				if (lLimitSearch > 0)
				{
					if (nMatches > lLimitSearch)
					{
						ThrowExceptionStatic("GetSuffixesForName: Non-fatal error: Too many matches found, limiting the search at " + lLimitSearch, E_FAIL);
					}
				}
                j++;
			}

			object[] vsa = arPosix.ToArray();
			XPArray.Sort(vsa);
			for (int k = 0; k < vsa.Length; k++)
			{
				cSuffixes.Add(vsa[k]);
			}
		}

		/// <summary>
		/// Marks objects and then folders under the given folder as needing indexing, in one
		/// transaction, with the folder's level substituted into both templates. A folder at level
		/// 1 or above 10 is left alone, and GetFolderLevel reports a folder with no path row before
		/// anything runs.
		/// </summary>
		private void DirtyAllSearchStatusForFolder(int lAdminFolderID)
		{
			// if the folder is not recognized, don't bother.
			int nFolderLevel = GetFolderLevel(lAdminFolderID);

			if (nFolderLevel < FIRST_FOLDER_LEVEL || nFolderLevel > MAX_FOLDER_LEVEL)
			{
				return;
			}

			string templ = Global.ReplaceTokens(AdminPkgSQL.GetQuery("UPDATE_OBJECT_SEARCH_STATUS_FROM_FOLDER"),
				nFolderLevel);

			IOKDBTransaction dbTransContext = null;

			try 
			{
				// folders and objects are in the same hierarchy, do in the same transaction
				dbTransContext = m_InternalSession.BeginTrans();
			
				// First, make all of the objects whose folders has been dirtied be dirty themselves.
				IOKDBCommand dbMyCmd = m_InternalSession.CreateCommand(templ);
				dbMyCmd.SetInt(0, lAdminFolderID);
				dbMyCmd.Execute(dbTransContext);

				// Now, make all of the folders in it dirty now.
				string templ2 = Global.ReplaceTokens(AdminPkgSQL.GetQuery("UPDATE_FOLDER_SEARCH_STATUS_FROM_FOLDER"), nFolderLevel, CLASSID_ADMINFOLDER);

				IOKDBCommand dbMyCmd2 = m_InternalSession.CreateCommand(templ2);
				dbMyCmd2.SetInt(0, lAdminFolderID);
				dbMyCmd2.Execute(dbTransContext);
			}
			catch (Exception exc)
			{
				m_InternalSession.RollbackTrans(dbTransContext);
				throw XPException.GetInstance(exc);
			}
			m_InternalSession.CommitTrans(dbTransContext);
		}

		/// <summary>
		/// Binds the class id twice and the folder id once to the dirty-objects template, in its
		/// own transaction. StoreAdminFolder calls it with class 1 after deleting a folder's ACL
		/// rows.
		/// </summary>
		private void DirtySearchStatusForImmediateFolderObjects(int lAdminFolderID, int lClassID)
		{
			string templ = AdminPkgSQL.GetQuery("DIRTY_OBJECTS_IN_FOLDER");

			IOKDBTransaction dbTransContext = null;

			try 
			{
				dbTransContext = m_InternalSession.BeginTrans();
			
				IOKDBCommand dbMyCmd = m_InternalSession.CreateCommand(templ);
				
				dbMyCmd.SetInt(0, lClassID);
				dbMyCmd.SetInt(1, lAdminFolderID);
				dbMyCmd.SetInt(2, lClassID);
				dbMyCmd.Execute(dbTransContext);
			}		
			catch (Exception exc)
			{
				m_InternalSession.RollbackTrans(dbTransContext);
				throw XPException.GetInstance(exc);
			}
			m_InternalSession.CommitTrans(dbTransContext);
		}
		
		private void OrderQueryResultByObjectDependency(IPTQueryResult spQR, XPArrayList arIDs)
		{
			int nRows = spQR.RowCount();
			if (nRows > 0)
			{
				// Turn the result set into an array first.
				for (int l = 0; l < nRows; l++)
				{
					OBJDATA pTemp = new OBJDATA();
					pTemp.lClassID = spQR.ItemAsInt(l, 2);
					pTemp.lObjectID = spQR.ItemAsInt(l, 1);
					arIDs.Add(pTemp);
				}

				// Sort the array by deletion order of the classes.
				ClassIDComparer oComp = new ClassIDComparer();	
				XPCollections.Sort(arIDs, oComp);
			}
		}		

		private class OBJDATA 
		{
			public int lClassID = 0;
			public int lObjectID = 0;
		}
		/// <summary>
		/// Ranks a class by its index in arClassIDs; a class missing from the table gets the table
		/// length, so it sorts after every listed class. compare returns the rank difference: group
		/// (2, index 22) against user (1, index 23) gives -1, putting groups first. Both interface
		/// methods share this order.
		/// </summary>
		private class ClassIDComparer : IXPComparer, System.Collections.IComparer
		{
			private static int[] arClassIDs = {44, 46, 256, 58, 42, 38, 35, 8, 520, 512, 55, 54, 56, 43, 61, 33,
			                               37, 32, 36, 516, 517, 515, 2, 1, 7, 3, 47, 48, 53, 514, 519};	
			private static int CLASSDELETECOUNT = arClassIDs.Length;


			public virtual int compare(object obj1, object obj2)
			{
				OBJDATA a = (OBJDATA)obj1;
				OBJDATA b = (OBJDATA)obj2;

				int i = 0;
				int j = 0;

				while (i < CLASSDELETECOUNT && arClassIDs[i] != a.lClassID)
					i++;
				while (j < CLASSDELETECOUNT && arClassIDs[j] != b.lClassID)
					j++;

				return i - j;
			}

			public virtual int Compare(object obj1, object obj2)
			{
				return compare(obj1, obj2);
			}
		}

		/// <summary>
		/// Describes one schema entry. pszTableColumn is the qualified column placed in the select
		/// list, and pszDBColumn is the name read back and used in INSERT and UPDATE. bIsObjectID,
		/// bAllowIns and bAllowUpd decide which entries InsertFolderRow and UpdateFolderRow write.
		/// An nColumns above 1 marks a string stored across numbered columns.
		/// </summary>
		public class AdminCatalogObjPropInfo
		{
			internal string pszDBColumn;
			internal string pszTableColumn;
			internal int nPropID;
			internal bool bIsObjectID, bAllowIns, bAllowUpd;
			internal string pszPropName;
			internal System.Type vtPropType;
			internal int nMaxSize;
			internal int nColumns;

			public AdminCatalogObjPropInfo(string column, string tableColumn, int id, bool isObjectID,
				bool allowIns, bool allowUpd, string propName, System.Type propType, int maxSize, int columns)
			{
				pszDBColumn = column;
				pszTableColumn = tableColumn;
				nPropID = id;
				bIsObjectID = isObjectID;
				bAllowIns = allowIns;
				bAllowUpd = allowUpd;
				pszPropName = propName;
				vtPropType = propType;
				nMaxSize = maxSize;
				nColumns = columns;
			}

		}

		
		/// <summary>
		/// Builds a new 18-entry array on each call. FolderID and ParentFolderID are insert-only,
		/// and InsertFolderRow skips FolderID as the object id. UUID, FolderLevel, Path and
		/// AccessLevel are neither inserted nor updated and are selected through the m, afip and
		/// afs aliases. Path spans MAX_FOLDER_LEVEL numbered columns, which ReadAdminFolderRow
		/// expands and concatenates.
		/// </summary>
		public static AdminCatalogObjPropInfo[] GetAdminFolderSchema()
		{
			AdminCatalogObjPropInfo[] schemaArray = new AdminCatalogObjPropInfo[18] {
				new AdminCatalogObjPropInfo("FOLDERID", "af.FOLDERID", PTAdminCatalog.ADMIN_FOLDER_FOLDERID, true,
					true, false, PTAdminCatalog.gx_bstrAdminFolder_Prop_FolderID, Global.INTEGER_CLASS,
					4, 1),
				new AdminCatalogObjPropInfo("OWNERID", "af.OWNERID", PTAdminCatalog.ADMIN_FOLDER_OWNERID, false,
					true, true, "OwnerID", Global.INTEGER_CLASS, 4, 1),
				new AdminCatalogObjPropInfo("NAME", "af.NAME", PTAdminCatalog.ADMIN_FOLDER_NAME, false,
					true, true, PTAdminCatalog.gx_bstrAdminFolder_Prop_Name, typeof(string),
					255, 1),
				new AdminCatalogObjPropInfo("DESCRIPTION", "af.DESCRIPTION", PTAdminCatalog.ADMIN_FOLDER_DESCRIPTION, false,
					true, true, "Description", typeof(string), 255, 1),
				new AdminCatalogObjPropInfo("CREATED", "af.CREATED", PTAdminCatalog.ADMIN_FOLDER_CREATED, false,
					true, true, "Created", typeof(XPDateTime), 8, 1),
				new AdminCatalogObjPropInfo("LASTMODIFIED", "af.LASTMODIFIED", PTAdminCatalog.ADMIN_FOLDER_LASTMODIFIED, false,
					true, true, "LastModified", typeof(XPDateTime), 8, 1),
				new AdminCatalogObjPropInfo("LASTMODIFIEDBY", "af.LASTMODIFIEDBY", PTAdminCatalog.ADMIN_FOLDER_LASTMODIFIEDBY, false,
					true, true, "LastModifiedBy", Global.INTEGER_CLASS, 4, 1),
				new AdminCatalogObjPropInfo("ISLOCALIZED", "af.ISLOCALIZED", PTAdminCatalog.ADMIN_FOLDER_ISLOCALIZED, false,
					true, true, "IsLocalized", Global.INTEGER_CLASS, 4, 1),
				new AdminCatalogObjPropInfo("LANG", "af.LANG", PTAdminCatalog.ADMIN_FOLDER_LANG, false,
					true, true, "Lang", typeof(string), 10, 1),
				new AdminCatalogObjPropInfo("UUID", "m.UUID", PTAdminCatalog.ADMIN_FOLDER_OBJUUID, false,
					false, false, "UUID", typeof(string), 38, 1),
				new AdminCatalogObjPropInfo("PARENTFOLDERID", "af.PARENTFOLDERID", PTAdminCatalog.ADMIN_FOLDER_PARENT_ID, false,
					true, false, "ParentFolderID", Global.INTEGER_CLASS, 4, 1),
				new AdminCatalogObjPropInfo("DEFAULTORDERBY", "af.DEFAULTORDERBY", PTAdminCatalog.ADMIN_FOLDER_DEFAULT_ORDERBY, false,
					true, true, "DefaultOrderBy", Global.INTEGER_CLASS, 4, 1),
				new AdminCatalogObjPropInfo("DEFAULTORDERBYASC", "af.DEFAULTORDERBYASC", PTAdminCatalog.ADMIN_FOLDER_DEFAULT_ORDERBYASC, false,
					true, true, "DefaultOrderByAsc", Global.INTEGER_CLASS, 4, 1),
				new AdminCatalogObjPropInfo("JOBTYPE", "af.JOBTYPE", PTAdminCatalog.ADMIN_FOLDER_JOBTYPE, false,
					true, true, "JobType", Global.INTEGER_CLASS, 4, 1),
				new AdminCatalogObjPropInfo("FOLDERTYPE", "af.FOLDERTYPE", PTAdminCatalog.ADMIN_FOLDER_FOLDERTYPE, false,
					true, true, "FolderType", Global.INTEGER_CLASS, 4, 1),
				new AdminCatalogObjPropInfo("FOLDERLEVEL", "afip.FOLDERLEVEL", PTAdminCatalog.ADMIN_FOLDER_FOLDER_LEVEL, false,
					false, false, "FolderLevel", Global.INTEGER_CLASS, 4, 1),
				new AdminCatalogObjPropInfo("NAMEATLEVEL", "afip.NAMEATLEVEL", PTAdminCatalog.ADMIN_FOLDER_PATH, false,
					false, false, "Path", typeof(string), 2560, PTAdminCatalog.MAX_FOLDER_LEVEL),
				new AdminCatalogObjPropInfo("ACCESSLEVEL", "afs.ACCESSLEVEL", PTAdminCatalog.ADMIN_FOLDER_ACCESSLEVEL, false,
					false, false, "AccessLevel", Global.INTEGER_CLASS, 4, 1)
			};
			AdminCatalogObjPropInfo[] arSchema = schemaArray;
			return arSchema;
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(PTAdminCatalog));
	}
}
