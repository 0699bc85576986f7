using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.admin
{
	/// <summary>
	/// This class implements a cache mapping admin folder id's
	/// to PTAdminFolderCacheEntry objects.  The
	/// parent class implements the functionalty of mapping
	/// ID's to cache entries.
	/// </summary>
	public class PTAdminFolderCache : DalriliaObjectCache
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(PTAdminFolderCache));	
		public static PTAdminFolderCache CACHE_INSTANCE = null;
		

		/// <summary>
		/// This should be called during the server startup process to set up the
		/// applicable instances of the cache.
		/// </summary>
		public static void InitSingletons()
		{
			// Capacity of 500 entries is passed to the base cache together with its display name.
			// Until this runs CACHE_INSTANCE stays null.
			CACHE_INSTANCE = new PTAdminFolderCache(500);
		}


		/// <summary>
		/// This constructor is private because the cache is only created internally
		/// by InitSingletons.
		/// </summary>
		/// <param name="iCacheSize"></param>
		private PTAdminFolderCache(int iCacheSize): base(iCacheSize, "Admin Folder Cache")
		{
		}


		protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession)
		{
			PTAdminFolderCacheEntry adminfolderentry = null;
			try
			{
				adminfolderentry = new PTAdminFolderCacheEntry();
				adminfolderentry.Initialize(iObjectID, internalsession);
			}
			catch (PTException portalexception)
			{				
				// Only this one error code is absorbed: the entry becomes null, so the method
				// returns null instead of throwing. Every other portal error propagates to the
				// caller.
				if (-2147024891 == portalexception.GetErrorCode())
				{
					adminfolderentry = null;
				}
				else
				{
					throw portalexception;
				}
			}
			return adminfolderentry;
		}
	} 

	public class PTAdminFolderCacheEntry: DalriliaObjectCacheEntry
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(PTAdminFolderCacheEntry));	

		private int m_iObjectID = -1;
		private string m_sPrimaryName;
		private string m_sPrimaryDesc;
		private bool m_bIsLocalized;
		private IPTAccessList m_ACL;
		/// <summary>
		/// This takes a minimal amount of time, does not query for child objects
		/// </summary>
		/// <param name="iObjectID"></param>
		///
		public virtual bool Initialize(int iObjectID, InternalSession internalsession)
		{
			// An entry is filled exactly once; the -1 sentinel marks it as empty, and a second
			// call throws instead of overwriting the cached values.
			if (-1 != m_iObjectID)
			{
				throw ThrowException("Error initializing cache entry: entry already initialized", -2147418113);
			}
			// Name, description, localization flag and ACL are copied from the folder now, so
			// later reads use these snapshots, not the live folder.
			IPTAdminFolder folder = internalsession.GetSession().GetAdminCatalog().OpenAdminFolder(iObjectID, false);
			m_ACL = ((IPTServerContext) folder).GetACL();
			IPTLocalizable loc = ((IPTLocalizable) folder);
			m_sPrimaryName = loc.GetName();
			m_sPrimaryDesc = loc.GetDescription();
			m_bIsLocalized = loc.GetIsLocalized();
			//for convenience
			m_iObjectID = iObjectID;
			return true;
		}


		public override int GetObjectID()
		{
			return m_iObjectID;
		}


		public override string GetName(InternalSession internalsession)
		{
			// The stored primary name is passed as the fallback, and the localized lookup uses the
			// cached localization flag and this entry's id.
			return PTLocalizable.GetLocalizedNameFromCacheStatic(
				20, m_iObjectID, m_bIsLocalized, internalsession, m_sPrimaryName);
		}


		public override string GetDescription(InternalSession internalsession)
		{
			// Same lookup as GetName, with the stored primary description as the fallback.
			return PTLocalizable.GetLocalizedDescriptionFromCacheStatic(
				20, m_iObjectID, m_bIsLocalized, internalsession, m_sPrimaryDesc);
		}


		public override IPTAccessList GetACL()
		{
			return m_ACL;
		}


		public override string GetPrimaryName()
		{
			return m_sPrimaryName;
		}
	} 
}
