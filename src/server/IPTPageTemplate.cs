/*
 * Declares a page template holding gadgets in columns, a page type, a job type and a default page
 * name. The default page name mirrors the IPTLocalizable members: localized names as a jagged
 * object array, one localized name, an is-localized flag and a primary language.
 * GetDefaultPageLocalizable returns it as an IPTLocalizable.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util;
    
namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTPageTemplate.
    /// </summary>
    public interface IPTPageTemplate : IPTObject{
        void AssignGadgetsEx(int[] arrGadgetIDs, int nGadgetColumn);
        void AddGadgetEx(int nGadgetID, int nGadgetColumn);
        void RemoveGadget(int nGadgetID);
        IPTQueryResult QueryGadgets();
        IPTLocalizable GetDefaultPageLocalizable();
        string GetDefaultPageName();
        void SetDefaultPageName(string strValue);
        object[][] GetLocalizedDefaultPageNames();
        void SetLocalizedDefaultPageNames(object[][] Value);
        string GetLocalizedDefaultPageName();
        bool GetIsDefaultPageLocalized();
        void SetIsDefaultPageLocalized(bool Value);
        string GetDefaultPagePrimaryLang();
        void SetDefaultPagePrimaryLang(string Value);
        int GetPageType();
        void SetPageType(int nValue);
        int GetJobType();
        void SetJobType(int nValue);
    }
}
