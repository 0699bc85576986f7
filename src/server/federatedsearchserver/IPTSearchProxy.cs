/*
 * Runs a search for a requesting user and portal, whose name, password and image server URL are
 * set as properties. SearchByProxy returns nothing, so results are read afterward through
 * GetFields by row index and property ID, together with total hits, skipped count and last error.
 */
namespace com.dalrilia.server.federatedsearchserver
{
    public interface IPTSearchProxy
    {
        string GetRequestingUser();
        void SetRequestingUser(string Value);
        string GetRequestingPortal();
        void SetRequestingPortal(string Value);
        string GetRequestingPortalPassword();
        void SetRequestingPortalPassword(string Value);
        string GetImageServerURL();
        void SetImageServerURL(string Value);
        void SearchByProxy(string bstrSearchString, int lNumSkip, int lMaxReturn);
        object GetFields(int lRowIndex, int lPropID);
        int GetTotalNumberOfHits();
        int GetLastError();
        int GetNumSkipped();
        void ConnectAsGuest(string bstrGuestPassword);
    }
}
