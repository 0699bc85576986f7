using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.factory;
using com.dalrilia.server.marshalers;
using com.dalrilia.server.impl;
using com.dalrilia.server.impl.core;
using com.dalrilia.openlog;

using com.dalrilia.openfoundation.util;


namespace com.dalrilia.server.impl.directory {
	public class PTFolderCache : DalriliaObjectCache {
		/// <summary>
		/// This is the HRESULT for access denied (0x80070005) written as a signed int.
		/// </summary>
		private const int E_ACCESSDENIED = -2147024891;

		/// <summary>
		/// The cache is created with a fixed size of 5000 entries. Any code that uses
		/// CACHE_INSTANCE before this method runs will see null.
		/// </summary>
		public static void InitSingletons() {
			CACHE_INSTANCE = new PTFolderCache( 5000 );
		}

		private PTFolderCache( int iCacheSize ) :base( iCacheSize, "Folder Cache" ) {
		}

		/// <summary>
		/// Returns null for a folder the session is denied access to, so such folders are skipped
		/// instead of failing the whole lookup; every other error still propagates.
		/// </summary>
		protected override DalriliaObjectCacheEntry InternalCreateObject(int iObjectID, InternalSession internalsession) {
			PTFolderCacheEntry ret;
			try {
				ret = new PTFolderCacheEntry();
				ret.Initialize(iObjectID, internalsession);
			} catch (PTException e) {
				if (E_ACCESSDENIED == e.GetErrorCode()) {
						ret = null;
				} else {
						throw e;
				}
			}
			return ret;
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTFolderCache));
    public static PTFolderCache CACHE_INSTANCE = null;
	}
}
