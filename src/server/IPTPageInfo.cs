/*
 * Describes one page through getters only: name, object ID, access level, type, template ID,
 * inherit flag, container class and object ID, and whether it is first in its container.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util;



namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTPageInfo.
    /// </summary>
    public interface IPTPageInfo {
        string GetName();
        int GetObjectID();
        int GetAccessLevel();
        int GetPageType();
        int GetPageTemplateID();
        bool GetInheritPageTemplate();
        int GetContainerClassID();
        int GetContainerObjectID();
        bool GetIsFirstPageInContainer();
        IPTMyPortalGadgetContent QueryPortletContent(object objAppDataStateObject, 
                                                            string strUserInterfaceID, 
                                                            int nMode, 
                                                            bool bReturnAllPortlets);
        /// <summary>
        /// Takes explicit portlet IDs and, unlike QueryPortletContent, has no return-all flag.
        /// </summary>
        IPTMyPortalGadgetContent QuerySpecificPortletContent(int[] nPortletIds,object objAppDataStateObject, string strUserInterfaceID, 
            int nMode);
    }
}
