/*
 * Declares one call returning IPTPageInfo for a page ID, with a my-page flag and a flag to check
 * last-modified time.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util;



namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTPageManager.
    /// </summary>
   public interface IPTPageManager {

        IPTPageInfo CachedOpenPageInfo(int nPageID, bool bIsMyPage, bool bCheckLastModified);

    }
}
