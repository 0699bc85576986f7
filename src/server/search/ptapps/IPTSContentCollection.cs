/*
 * A content collection that adds portlet, web service, last-published user and ACL fields, and
 * queries for the content server, one portlet or a community.
 */
namespace com.dalrilia.server.search.ptapps
{
    public interface IPTSContentCollection : IPTSDalriliaCollection, IPTSSearchableCollection
    {
        IPTSField PortletIDs();
        IPTSField WebServiceID();
        IPTSField LastPublishedUser();
        IPTSField ACL();
        IPTSQuery ContentServer();
        IPTSQuery ContentPortlet(int portletID);
        IPTSQuery ContentInCommunity(int communityID);
    }
}
