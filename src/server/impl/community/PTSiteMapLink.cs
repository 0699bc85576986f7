/*
 * Holds one site map link's fields in memory and writes them to the database through Store. Init
 * must run before Store, because Store uses the session and the folder IDs that Init records.
 * Setters only change fields under the base class's synchronization lock, and nothing is saved
 * until Store runs. Store checks the user's access to the folder or folders involved, then picks
 * one of four insert or update commands based on whether the link was just created and whether its
 * class ID is 517. If the link changed folders, Store also refreshes the link's GID in the same
 * transaction. The accessors and Store log a warning and rethrow as XPException, naming the
 * function and any argument.
 */
using System;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.jobs;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.community
{
	public class PTSiteMapLink : PTBase, IPTSiteMapLink
	{
		/// <summary>
		/// Supplies the current user, the folder access checks, the transaction and the command and
		/// cursor factories that Store uses.
		/// </summary>
		private InternalSession m_InternalSession;
		private int m_nObjectID;
		private String m_strName;
		private String m_strDescription;
		private String m_strLinkURL;
		/// <summary>
		/// Bound into every insert and update, and replaced after a move by the GID that Store
		/// reads back from the database.
		/// </summary>
		private String m_strGID;
		private int m_nLinkClassID;
		private int m_nLinkObjectID;
		private int m_nLinkPageID;
		private int m_nParentFolderID;
		/// <summary>
		/// Set once in Init. Store compares it with m_nParentFolderID to decide whether the link is
		/// moving, which triggers the second access check, the GID refresh and the second cache
		/// removal.
		/// </summary>
		private int m_nOriginalParentFolderID;
		/// <summary>
		/// Chooses insert over update in Store. Store clears it after the transaction block, so
		/// later calls run the update queries.
		/// </summary>
		private bool m_bJustCreated;

		public PTSiteMapLink()
		{
		}
		/// <summary>
		/// Records the parent as both the current and the original folder, so a later
		/// SetParentFolderID with a different value makes Store treat the link as moved.
		/// </summary>
		public virtual void Init(int nParentFolderID, int nObjectID, String strGID, InternalSession ptIS, bool bJustCreated)
		{
			m_InternalSession = ptIS;
			m_nParentFolderID = nParentFolderID;
			m_nOriginalParentFolderID = nParentFolderID;
			m_nObjectID = nObjectID;
			m_strGID = strGID;
			m_bJustCreated = bJustCreated;
		}
		/// <summary>
		/// Getters read under the same lock that the setters and Store hold, so a value is never
		/// read while Store is part-way through using it.
		/// </summary>
		public virtual int GetObjectID()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_nObjectID;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.GetObjectID");
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual String GetName()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_strName;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.GetName");
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual void SetName(String strName)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					m_strName = strName;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.SetName", "strName", strName);
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual String GetDescription()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_strDescription;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.GetDescription");
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual void SetDescription(String strDescription)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					m_strDescription = strDescription;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.SetDescription", "strDescription", strDescription);
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual String GetLinkURL()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_strLinkURL;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.GetLinkURL");
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual void SetLinkURL(String strLinkURL)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					m_strLinkURL = strLinkURL;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.SetLinkURL", "strLinkURL", strLinkURL);
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual int GetLinkClassID()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_nLinkClassID;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.GetLinkClassID");
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual void SetLinkClassID(int nLinkClassID)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					// Only these five class IDs are accepted. For example, SetLinkClassID(517)
					// stores 517, while SetLinkClassID(2) falls to the default branch and reports
					// an invalid link type through ThrowException.
					switch (nLinkClassID)
					{
						case 512:
						case 17:
						case 18:
						case 1:
						case 517:
						{
							m_nLinkClassID = nLinkClassID;
							break;
						}
						default:
						{
							ThrowException("PTSiteMapLink.SetLinkClassID Invalid SiteMap Link Type.", -2147467259);
							m_nLinkClassID = nLinkClassID;
							break;
						}
				 
					}
				}
			}
			catch (System.Exception exc)
			{
				// The rejected class ID is included in the logged error text.
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.SetLinkClassID", "nLinkClassID", nLinkClassID);
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual int GetLinkObjectID()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_nLinkObjectID;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.GetLinkObjectID");
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual void SetLinkObjectID(int nLinkObjectID)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					m_nLinkObjectID = nLinkObjectID;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.SetLinkObjectID", "nLinkObjectID", nLinkObjectID);
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual int GetLinkPageID()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_nLinkPageID;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.GetLinkPageID");
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual void SetLinkPageID(int nLinkPageID)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					m_nLinkPageID = nLinkPageID;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.SetLinkPageID", "nLinkPageID", nLinkPageID);
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		/// <summary>
		/// Checks folder access first, then runs the parent check, the insert or update and any GID
		/// refresh in a single transaction. It then clears cached folder info.
		/// </summary>
		public virtual void Store()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					// This one user ID is used for both access checks below.
					int	nCurrentUserID = m_InternalSession.GetSessionInfo().GetCurrentUserID();

					// Determine if we have the proper access rights
					bool	bEditAccess =
						m_InternalSession.GetSession().GetSiteMapFolders().IsObjectAccessible(m_nParentFolderID, nCurrentUserID, 7 );
					if (bEditAccess == false)
					{
						ThrowException("PTSiteMapLink.Store: User does not have edit access to site map folder " + m_nParentFolderID + ", so the user cannot store the link in this folder.", -2147205086 );
					}
					// Moving a link also requires edit access, at the same level 7, to the folder
					// the link is leaving. Without this check, a user could move a link out of a
					// folder they cannot edit.
					if (m_nOriginalParentFolderID != m_nParentFolderID)
					{
						bEditAccess =
							m_InternalSession.GetSession().GetSiteMapFolders().IsObjectAccessible(m_nOriginalParentFolderID, nCurrentUserID, 7 );
						if (bEditAccess == false)
						{
							ThrowException("PTSiteMapLink.Store: User does not have edit access to origian site map folder " + m_nOriginalParentFolderID + ", so the user cannot move the link out of this folder.", -2147205086 );
						}
					}

					// Flag the search installation that we need to check if the link target is in search
					PTSearchMaintenance.DirtySearchStatus(m_InternalSession, m_nLinkClassID, m_nLinkObjectID);

					// Declared outside the try block so that the catch can pass the same
					// transaction to RollbackTrans.
					IOKDBTransaction	trans = null;

					// Begin the transaction
					try
					{
						trans = m_InternalSession.BeginTrans();

						// Index of the next positional parameter. Each Set call uses it and then
						// advances it, so the binding order must match the order of the ? markers
						// in the query text.
						int	nPlaceHolder = 0;
						IOKDBCursor		okParentFolderCursor = m_InternalSession.CreateCursor(CommPkgSQL.GetQuery("SITEMAP_CHECK_FOR_PARENT_FOLDER"));
						okParentFolderCursor.SetInt(nPlaceHolder++, m_nParentFolderID);
						IOKDBResultSet	okParentFolderResultSet = okParentFolderCursor.Open(trans, -1);
						// A null first row means the query found nothing for this folder ID.
						IOKDBRow		okParentFolderRow = okParentFolderResultSet.GetRow(0);
						if (okParentFolderRow == null)
						{
							ThrowException("PTSiteMapLink.Store: Could not store link because the parent folder does not exist.", -2147467259 );// XPC_E_FAIL
						}

						// Reset to 0 because the store command numbers its parameters from the
						// start again.
						nPlaceHolder = 0;
						IOKDBCommand	okStoreCmd;
						// If we just created it, then do an insert, otherwise do an update
						if (m_bJustCreated == true && m_nLinkClassID == 517)
						{
							String	strSQL = CommPkgSQL.GetQuery("SITEMAP_CREATE_WEB_LINK");
							String	strNullOrParmDescription;
							// A null or empty description becomes a literal NULL in the SQL and is
							// not bound. With a description, the bindings are object ID 0, name 1,
							// description 2, parent 3. Without one, the parent moves to 2 and
							// every later index shifts down by one.
							if (m_strDescription == null || m_strDescription.Length == 0)
							{
								strNullOrParmDescription = "NULL";
							}
							else
							{
								strNullOrParmDescription = "?";
							}

							// Writes either NULL or a ? marker into the query text before the
							// command is created, so the number of markers matches the bindings
							// that follow.
							strSQL = Global.ReplaceTokens(strSQL, strNullOrParmDescription);
							IOKDBCommand	okCreateWebLinkCmd = m_InternalSession.CreateCommand(strSQL);
							okCreateWebLinkCmd.SetInt(nPlaceHolder++, m_nObjectID);
							okCreateWebLinkCmd.SetString(nPlaceHolder++, m_strName);
							if (m_strDescription != null && m_strDescription.Length != 0)
							{
								okCreateWebLinkCmd.SetString(nPlaceHolder++, m_strDescription);
							}
							okCreateWebLinkCmd.SetInt(nPlaceHolder++, m_nParentFolderID);
							okCreateWebLinkCmd.SetString(nPlaceHolder++, m_strLinkURL);
							okCreateWebLinkCmd.SetString(nPlaceHolder++, m_strGID);
							okCreateWebLinkCmd.SetInt(nPlaceHolder++, m_nLinkClassID);
							okCreateWebLinkCmd.SetInt(nPlaceHolder++, m_nLinkObjectID);
							okCreateWebLinkCmd.SetInt(nPlaceHolder++, m_nLinkPageID);
							okStoreCmd = okCreateWebLinkCmd;
						}
						else if (m_bJustCreated == true)
						{
							// The insert for other class IDs binds no name, description or URL,
							// only the IDs and the GID.
							String	strSQL = CommPkgSQL.GetQuery("SITEMAP_CREATE_DALRILIA_OBJECT_LINK");
							IOKDBCommand	okCreateDalriLiaLinkCmd = m_InternalSession.CreateCommand(strSQL);
							okCreateDalriLiaLinkCmd.SetInt(nPlaceHolder++, m_nObjectID);
							okCreateDalriLiaLinkCmd.SetInt(nPlaceHolder++, m_nParentFolderID);
							okCreateDalriLiaLinkCmd.SetString(nPlaceHolder++, m_strGID);
							okCreateDalriLiaLinkCmd.SetInt(nPlaceHolder++, m_nLinkClassID);
							okCreateDalriLiaLinkCmd.SetInt(nPlaceHolder++, m_nLinkObjectID);
							okCreateDalriLiaLinkCmd.SetInt(nPlaceHolder++, m_nLinkPageID);
							okStoreCmd = okCreateDalriLiaLinkCmd;
						}
						else if (m_bJustCreated == false && m_nLinkClassID == 517)
						{
							// Same NULL-or-marker handling as the insert. Here the object ID is
							// bound last, after the updated values.
							String	strSQL = CommPkgSQL.GetQuery("SITEMAP_UPDATE_WEB_LINK");
							String	strNullOrParmDescription;
							if (m_strDescription == null || m_strDescription.Length == 0)
							{
								strNullOrParmDescription = "NULL";
							}
							else
							{
								strNullOrParmDescription = "?";
							}

							strSQL = Global.ReplaceTokens(strSQL, strNullOrParmDescription);
							IOKDBCommand	okCreateWebLinkCmd = m_InternalSession.CreateCommand(strSQL);
							okCreateWebLinkCmd.SetString(nPlaceHolder++, m_strName);
							if (m_strDescription != null && m_strDescription.Length != 0)
							{
								okCreateWebLinkCmd.SetString(nPlaceHolder++, m_strDescription);
							}
							okCreateWebLinkCmd.SetInt(nPlaceHolder++, m_nParentFolderID);
							okCreateWebLinkCmd.SetString(nPlaceHolder++, m_strLinkURL);
							okCreateWebLinkCmd.SetString(nPlaceHolder++, m_strGID);
							okCreateWebLinkCmd.SetInt(nPlaceHolder++, m_nLinkClassID);
							okCreateWebLinkCmd.SetInt(nPlaceHolder++, m_nObjectID);
							okStoreCmd = okCreateWebLinkCmd;
						}
						else
						{
							// Binds the object ID last, as the web-link update does.
							String	strSQL = CommPkgSQL.GetQuery("SITEMAP_UPDATE_DALRILIA_OBJECT_LINK");
							IOKDBCommand	okCreateDalriLiaLinkCmd = m_InternalSession.CreateCommand(strSQL);
							okCreateDalriLiaLinkCmd.SetInt(nPlaceHolder++, m_nParentFolderID);
							okCreateDalriLiaLinkCmd.SetString(nPlaceHolder++, m_strGID);
							okCreateDalriLiaLinkCmd.SetInt(nPlaceHolder++, m_nLinkClassID);
							okCreateDalriLiaLinkCmd.SetInt(nPlaceHolder++, m_nLinkObjectID);
							okCreateDalriLiaLinkCmd.SetInt(nPlaceHolder++, m_nLinkPageID);
							okCreateDalriLiaLinkCmd.SetInt(nPlaceHolder++, m_nObjectID);
							okStoreCmd = okCreateDalriLiaLinkCmd;
						}
						int	nRowsModified = okStoreCmd.Execute(trans);
						// Exactly one row is expected to be inserted or updated.
						OpenCode.Assert(nRowsModified == 1);

						// If the parent folders are different, update the gids
						if (m_nOriginalParentFolderID != m_nParentFolderID)
						{
							// Binds the link's object ID into both parameters of the GID update.
							nPlaceHolder = 0;
							String	strSQL = CommPkgSQL.GetQuery("SITEMAP_UPDATE_GID_FOR_LINK");
							IOKDBCommand	okCommand = m_InternalSession.CreateCommand(strSQL);
							okCommand.SetInt(nPlaceHolder++, m_nObjectID);
							okCommand.SetInt(nPlaceHolder++, m_nObjectID);
							okCommand.Execute(trans);

							nPlaceHolder = 0;
							strSQL = CommPkgSQL.GetQuery("SITEMAP_SELECT_MY_GID");
							// Reuses the parent-folder cursor variables to read back the GID that
							// was just written.
							okParentFolderCursor = m_InternalSession.CreateCursor(strSQL);
							okParentFolderCursor.SetInt(nPlaceHolder++, m_nObjectID);
							okParentFolderResultSet = okParentFolderCursor.Open(trans, -1);
							okParentFolderRow = okParentFolderResultSet.GetRow(0);
							if (okParentFolderRow == null)
							{
								ThrowException("PTSiteMapLink.Store: Could not find the GID for this link.  Will cancel the store.", -2147467259); // XPC_E_FAIL
							}

							// Keeps the in-memory GID equal to the stored one, so a later Store
							// binds the refreshed value.
							m_strGID = okParentFolderRow.GetString("GID");
						}

						// Reached only after every step above succeeds, so a missing parent, a
						// failed command or a missing GID never leaves partial changes.
						m_InternalSession.CommitTrans(trans);
					}
					catch(System.Exception)
					{
						// Any failure in the block, including the ThrowException calls inside it,
						// is rolled back. It is then reported with this one generic message,
						// without the inner exception's text.
						m_InternalSession.RollbackTrans(trans);
						ThrowException("PTSiteMapLink.Store: Unable to Store Link.  Parent folder may have been deleted.", -2147467259 );// XPC_E_FAIL
					}

					// No longer just created, so flip this value to false
					m_bJustCreated = false;

					// Empty the cache
					SiteMapFolderInfoCache.CACHE_INSTANCE.RemoveObject(m_nParentFolderID);
					// The parent folder's cache entry is removed above. After a move, the original
					// folder's entry is removed as well, so neither folder keeps cached info from
					// before the store.
					if (m_nOriginalParentFolderID != m_nParentFolderID)
					{
						SiteMapFolderInfoCache.CACHE_INSTANCE.RemoveObject(m_nOriginalParentFolderID);
					}
				}
			}
			catch (System.Exception exc)
			{
				// Wraps access-check failures and transaction failures alike, logging them and
				// rethrowing them as XPException.
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.Store");
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		public virtual int GetParentFolderID()
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					return m_nParentFolderID;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.GetParentFolderID");
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}
		/// <summary>
		/// Changes only the current parent. The original folder stays as it was, so Store checks
		/// access to both folders and refreshes the GID.
		/// </summary>
		public virtual void SetParentFolderID(int nParentFolderID)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					m_nParentFolderID = nParentFolderID;
				}
			}
			catch (System.Exception exc)
			{
				String strError = Global.DescribeFuncForError(exc, "PTSiteMapLink.SetParentFolderID", "nParentFolderID", nParentFolderID);
				((IOKLogger)logger).Warn(exc, strError);
				throw XPException.GetInstance(strError, exc);
			}
		}

		/// <summary>
		/// One logger shared by every instance. Each catch block calls it through the IOKLogger
		/// cast.
		/// </summary>
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Community, typeof(PTSiteMapLink));
	}
}
