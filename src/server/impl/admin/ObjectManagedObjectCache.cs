    using com.dalrilia.openlog;
	using com.dalrilia.server.impl.core;
	using com.dalrilia.server.marshalers;
	using com.dalrilia.openfoundation.util;
	
	namespace com.dalrilia.server.impl.admin 
	{
		/// <summary>some cache routines have been hoisted into the base cache class</summary>
		public class ObjectManagedObjectCache : DalriliaObjectCache 
		{
			private const int E_ACCESSDENIED = -2147024891;

			private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(ObjectManagedObjectCache));
			/// <summary>
			/// All of these caches stay null until InitSingletons runs. Using one before that
			/// throws a null reference.
			/// </summary>
			public static ObjectManagedObjectCache AUTHSOURCE_CACHE = null;
			public static ObjectManagedObjectCache CRAWLER_CACHE = null;
			public static ObjectManagedObjectCache DATASOURCE_CACHE = null;
			public static ObjectManagedObjectCache FILTER_CACHE = null;
			public static ObjectManagedObjectCache USER_CACHE = null;
			public static ObjectManagedObjectCache USERGROUP_CACHE = null;
			public static ObjectManagedObjectCache TAXONOMIST_CACHE = null;
			public static ObjectManagedObjectCache COMMUNITYTEMPLATE_CACHE = null;
			public static ObjectManagedObjectCache PAGETEMPLATE_CACHE = null;
			public static ObjectManagedObjectCache GADGETBUNDLE_CACHE = null;
			public static ObjectManagedObjectCache INVITATION_CACHE = null;
			public static ObjectManagedObjectCache GADGETCONTENTSERVER_CACHE = null;
			public static ObjectManagedObjectCache PROFILESOURCE_CACHE = null;
			public static ObjectManagedObjectCache SUBPORTAL_CACHE = null;
			public static ObjectManagedObjectCache EXTOPERATION_CACHE = null;
			public static ObjectManagedObjectCache GADGETTEMPLATE_CACHE = null;
		
			protected int m_iClassID;

			/// <summary>Initialize all the singletons</summary>
			public static void InitSingletons() 
			{
				// Each cache holds 500 entries and is tied to one class ID. That class ID selects
				// the object manager that InternalCreateObject opens through.
				AUTHSOURCE_CACHE = new ObjectManagedObjectCache(500, 3, "Auth Source Cache");
				CRAWLER_CACHE = new ObjectManagedObjectCache(500, 38, "Crawler Cache");
				DATASOURCE_CACHE = new ObjectManagedObjectCache(500, 35, "DataSource Cache");
				FILTER_CACHE = new ObjectManagedObjectCache(500, 32, "Filter Cache");
				USER_CACHE = new ObjectManagedObjectCache(500, 1, "User Cache");
				USERGROUP_CACHE = new ObjectManagedObjectCache(500, 2, "UserGroup Cache");
				TAXONOMIST_CACHE = new ObjectManagedObjectCache(500, 42, "Taxonomist Cache");
				COMMUNITYTEMPLATE_CACHE = new ObjectManagedObjectCache(500, 54, "Community Template Cache");
				PAGETEMPLATE_CACHE = new ObjectManagedObjectCache(500, 56, "Page Template Cache");
				GADGETBUNDLE_CACHE = new ObjectManagedObjectCache(500, 55, "Portlet Bundle Cache");
				INVITATION_CACHE = new ObjectManagedObjectCache(500, 44, "Invitation Cache");
				GADGETCONTENTSERVER_CACHE = new ObjectManagedObjectCache(500, 48, "Remote Server Cache");
				PROFILESOURCE_CACHE = new ObjectManagedObjectCache(500, 7, "Profile Source Cache");
				SUBPORTAL_CACHE = new ObjectManagedObjectCache(500, 8, "Subportal Cache");
				EXTOPERATION_CACHE = new ObjectManagedObjectCache(500, 58, "External Operation Cache");
				GADGETTEMPLATE_CACHE = new ObjectManagedObjectCache(500, 61, "Portlet Template Cache");
			}

			/// <summary>Constructs the cache, given the size of the cache and a class ID to attribute properly to objects fetched
			/// into the cache. Note that if some objects are opened from a manager, and some are opened from here that the lifetime
			/// of the objects opened from here is handled by this cache.</summary>
			private ObjectManagedObjectCache(int iCacheSize, int iClassID, string sCacheName) : base(iCacheSize, sCacheName) 
			{
				// Fixed for the life of the cache. Every entry this cache creates uses this class
				// ID.
				m_iClassID = iClassID;
			}
		
			/// <summary>Go get the information from the database.</summary>
			protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession) 
			{
				/* Create a news object for cache */
				ObjectManagedObjectCacheEntry entry;
				try 
				{
					entry = new ObjectManagedObjectCacheEntry();
					// Initialize opens the object through the session's object manager for
					// m_iClassID, so the caller's access rights apply.
					entry.Initialize(iObjectID, m_iClassID, internalsession);
				}
				catch(PTException e) 
				{
					// we just want the object to be not found if the security doesn't work quite right
					// but other errors we don't want to hide
					if(E_ACCESSDENIED == e.GetErrorCode()) 
					{
						entry = null;
						return entry;
					}
					else 
					{
						throw e;
					}
				}
				return entry;
			}
		}
	}
