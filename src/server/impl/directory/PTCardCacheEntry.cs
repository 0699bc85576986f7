/*
 * Holds one card's name, description, file name and ACL, read once from the catalog or taken from
 * values passed in. Access checks combine the card's own ACL with a folder ACL that is built
 * lazily from a database query and kept for later calls. A user must pass both ACLs.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory
{

	public class PTCardCacheEntry : DalriliaObjectCacheEntry
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTCardCacheEntry));

		private int m_iObjectID = -1;

		private IPTAccessList m_ACL;

		private string m_sName;

		private string m_sDesc;

		private string m_sFileName;

		private IPTAccessList m_MergedFolderACL = null;

		public virtual bool Initialize(int iObjectID, InternalSession internalsession)
		{
			// Only a fresh entry, whose ID is still -1, may be loaded from the catalog; a second
			// call throws.
			if (!(-1 == m_iObjectID))
			{
				throw ThrowException("Error initializing cache entry: entry already initialized", -2147418113);
			}
			IPTCard ptcard = internalsession.GetSession().GetCatalog().OpenCard(iObjectID, false);
			m_ACL = ((PTCatalog)internalsession.GetSession().GetCatalog()).GetACL(18, iObjectID);
			m_sName = ((IPTLocalizable)ptcard).GetName();
			m_sFileName = ptcard.GetDocumentLocation().ReadAsString("PTC_DOC_ID");
			// If the stored document ID contains no '.', the card name is used as the file name
			// instead.
			if (XPStringUtility.IndexOf(m_sFileName, ".") < 0)
			{
				m_sFileName = m_sName;
			}
			m_sDesc = ((IPTLocalizable)ptcard).GetDescription();
			// The ID is set last, so an exception during the loads above leaves the entry still
			// counted as uninitialized.
			m_iObjectID = iObjectID;
			return true;
		}

		/// <summary>
		/// Fills the entry from values already at hand, with no catalog read and no initialization
		/// check, and leaves the file name null.
		/// </summary>
		public virtual bool Initialize(int iObjectID, IPTAccessList ACL, string strPrimaryName, string strPrimaryDesc)
		{
			m_ACL = ACL;
			m_sName = strPrimaryName;
			m_sDesc = strPrimaryDesc;
			m_iObjectID = iObjectID;
			return true;
		}

		public virtual bool CheckFolderAndCardACL(InternalSession internalsession)
		{
			// The lock means only one thread builds the merged folder ACL; calls after that reuse
			// the stored list.
			lock (GetSynchronizeLock())
			{
				if (null == m_MergedFolderACL)
				{
					IPTAccessList ptaccesslist = new PTAccessList();
					IOKDBCursor iokdbcursor = internalsession.CreateCursor(DirPkgSQL.GetQuery("CARD_BROWSE_ACL"));
					iokdbcursor.SetInt(0, m_iObjectID);
					IOKDBResultSet iokdbresultset = iokdbcursor.Open(-1);
					int iNumACLs = iokdbresultset.GetNumRows();
					for (int iLcv = 0; iLcv < iNumACLs; iLcv++)
					{
						IOKDBRow ptacl = iokdbresultset.GetRow(iLcv);
						int iDomainID = ptacl.GetInt(0);
						// Negative IDs from the query are added with type 1 and their sign
						// flipped, and the rest with type 2. For example, -7 becomes (1, 7) and 7
						// becomes (2, 7).
						if (iDomainID < 0)
						{
							ptaccesslist.Add(1, -iDomainID, 1, "", -1, false);
						}
						else
						{
							ptaccesslist.Add(2, iDomainID, 1, "", -1, false);
						}
					}
					m_MergedFolderACL = ptaccesslist;
				}
			}
			object[] usersAndGroups = GetUsersAndGroupsForACLCheck(internalsession.GetSession());
			int iUserID = GetCurrentUserForACLCheck(internalsession.GetSession());
			if (!DalriliaObjectCacheEntry.InternalCheckACL(m_MergedFolderACL, usersAndGroups, iUserID) || !DalriliaObjectCacheEntry.InternalCheckACL(m_ACL, usersAndGroups, iUserID))
			{
				return false;
			}
			return true;
		}

		public override int GetObjectID()
		{
			return m_iObjectID;
		}

		public override string GetName(InternalSession internalsession)
		{
			return m_sName;
		}

		public override string GetDescription(InternalSession internalsession)
		{
			return m_sDesc;
		}

		public override IPTAccessList GetACL()
		{
			return m_ACL;
		}

		public override string GetPrimaryName()
		{
			return m_sName;
		}

		public virtual string GetFileName()
		{
			return m_sFileName;
		}
	}
}
