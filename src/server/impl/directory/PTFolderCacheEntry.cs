using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.factory;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.impl;
using com.dalrilia.server.impl.core;
using com.dalrilia.openlog;

using com.dalrilia.openfoundation.util;


namespace com.dalrilia.server.impl.directory {
	/// <summary>
	/// Holds a folder's ACL and its primary name and description; localized text is resolved for
	/// each session when it is read.
	/// </summary>
	public class PTFolderCacheEntry : DalriliaObjectCacheEntry {
		private const int E_UNEXPECTED = -2147418113;
		private const int FOLDER_CLASS_ID = 17;

		private int m_iObjectID = -1;

		private string m_sPrimaryName = null;
		private string m_sPrimaryDesc = null;
		private bool m_bIsLocalized = false;
		private IPTAccessList m_ACL = null;
		public virtual bool Initialize(int iObjectID, InternalSession internalsession) {
			// An object ID of -1 means the entry has not been initialized, so a second
			// session-based Initialize throws.
			if (-1 != m_iObjectID) {
				throw ThrowException("Error initializing cache entry: entry already initialized", E_UNEXPECTED);
			}
			
			IPTLocalizable tmpLoc;

			IPTFolder folder = internalsession.GetSession().GetCatalog().OpenFolder( iObjectID, false );
			m_ACL = ((IPTServerContext)folder).GetACL();
			tmpLoc = folder;
			
			m_sPrimaryName = tmpLoc.GetName();
			m_sPrimaryDesc = tmpLoc.GetDescription();
			m_bIsLocalized = tmpLoc.GetIsLocalized();
			
			// The ID is assigned last, so an entry whose open or read fails stays at -1 and can
			// still be initialized again.
			m_iObjectID = iObjectID;
			
			return true;	
		}
		
		/// <summary>
		/// This overload neither checks nor guards against earlier initialization, and it
		/// overwrites every field.
		/// </summary>
		public virtual bool Initialize(int iObjectID, IPTAccessList ACL, string strPrimaryName, string strPrimaryDesc, bool bIsLocalized) {
			m_ACL = ACL;
			m_sPrimaryName = strPrimaryName;
			m_sPrimaryDesc = strPrimaryDesc;
			m_bIsLocalized = bIsLocalized;
			m_iObjectID = iObjectID;
			
			return true;	
		}

		public override int GetObjectID() {
			return m_iObjectID;
		}

		/// <summary>
		/// Primary name is the fallback; the helper is given the localization flag to decide
		/// whether a per-session lookup is needed.
		/// </summary>
		public override string GetName(InternalSession internalsession) {
			return PTLocalizable.GetLocalizedNameFromCacheStatic(FOLDER_CLASS_ID, m_iObjectID, m_bIsLocalized, internalsession, m_sPrimaryName);
		}

		public override string GetDescription(InternalSession internalsession) {
			return PTLocalizable.GetLocalizedDescriptionFromCacheStatic(FOLDER_CLASS_ID, m_iObjectID, m_bIsLocalized, internalsession, m_sPrimaryDesc);
		}

		public override IPTAccessList GetACL() {
			return m_ACL;
		}

		public override string GetPrimaryName() {
			return m_sPrimaryName;
		}
		
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTFolderCacheEntry));
	}
}
