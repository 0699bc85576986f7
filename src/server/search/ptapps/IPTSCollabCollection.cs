/*
 * A collaboration collection. Its fields cover the ACL, the parent project, object type and URL
 * parts, and its queries scope a search to the collaboration server, one project or a community's
 * projects, optionally by string object types.
 */
namespace com.dalrilia.server.search.ptapps
{
    public interface IPTSCollabCollection : IPTSDalriliaCollection, IPTSSearchableCollection
    {
        IPTSField ACL();
        IPTSField ParentProjectName();
        IPTSField ParentProjectID();
        IPTSField ObjectTypeCode();
        IPTSField IconAltTextID();
        IPTSField URLPrefix();
        IPTSField PortletOrWSID();
        IPTSField PropertiesURLSuffix();
        IPTSField ParentProjectURLSuffix();
        IPTSQuery CollabServer();
        IPTSQuery CollabServer(string[] objTypes);
        IPTSQuery Project(int projectID);
        IPTSQuery ProjectsForCommunity(int communityID);
        IPTSQuery Project(int projectID, string[] objTypes);
    }
}
