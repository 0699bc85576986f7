/*
 * Declares a page object with a topic position, page type, template ID, not-deletable flag and
 * inherit-template flag. One call sets defaults from a given template ID. Portlets are queried,
 * added to a column, removed, or assigned to a column as an array or a single ID.
 */
using System;
using com.dalrilia.openfoundation.util;

using openfoundation = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTPage.
    /// </summary>
    public interface IPTPage : IPTObject{
        int GetTopicPos();
        void SetPageType(int nPageType);
        int GetPageType();
        void SetPageTemplateID(int nPageTemplateID);
        int GetPageTemplateID();
        void SetNotDeletable(bool bIsNotDeletable);
        bool GetNotDeletable();
        void SetInheritPageTemplate(bool bInheritPageTemplate);
        bool GetInheritPageTemplate();
        void SetDefaultsFromPageTemplate(int nPageTemplateID);
        IPTQueryResult QueryPortlets();
        void AddPortlet(int nPortletID, int nColumnID);
        void RemovePortlet(int nPortletID);
        /// <summary>
        /// Takes the container's class and object ID, a state object, an interface ID, a mode and a
        /// return-all flag, and returns content indexed per portlet.
        /// </summary>
        IPTMyPortalGadgetContent QueryPortletContent(int nPageContainerClassID, 
                                                            int nPageContainerObjectID, 
                                                            Object objAppDataStateObject, 
                                                            string strUserInterfaceID, 
                                                            int nMode, 
                                                            bool bReturnAllPortlets);
        void AssignPortlets(int[] arrPortletIDs, int nColumnID);
        void AssignPortlets(int nPortletID, int nColumnID);
    }
}
