/*
 * A portal collection. Its fields cover object and class IDs, the read, folder, select, edit and
 * admin ACLs, folder placement, categories, community links, document upload and portlet
 * attributes. Its queries scope a search to the document or admin directory, a community, portlet
 * types, user types or one item.
 */
namespace com.dalrilia.server.search.ptapps
{
    public interface IPTSPortalCollection : IPTSDalriliaCollection, IPTSSearchableCollection
    {
        /// <summary>
        /// Any property can be reached as a field, either by name or by numeric ID.
        /// </summary>
        IPTSField Property(string propertyName);
        IPTSField Property(int propertyID);
        IPTSField ObjectID();
        IPTSField ClassID();
        IPTSField ReadACL();
        IPTSField FolderACL();
        IPTSField SelectACL();
        IPTSField EditACL();
        IPTSField AdminACL();
        IPTSField ParentFolderIDs();
        IPTSField AncestorFolderIDs();
        IPTSField FolderPath();
        IPTSField Categories();
        IPTSField FolderDepth();
        IPTSField CommunityLinks();
        IPTSField ProviderClassUUID();
        IPTSField EmailAddress();
        IPTSField CrawlerTag();
        IPTSField DocumentTypeID();
        IPTSField DocUploadServer();
        IPTSField DocUploadID();
        IPTSField NameSortKey();
        IPTSField PortletType();
        IPTSField PortletAlignment();
        IPTSField PortletUserInterfaces();
        IPTSQuery DocDirectory();
        IPTSQuery DocDirectory(string objType);
        /// <summary>
        /// Directory queries can be narrowed to a folder, with or without subfolders, and to object
        /// types given as strings.
        /// </summary>
        IPTSQuery DocDirectory(int folderID, bool includeSubfolders, string[] objTypes);
        IPTSQuery AdminDirectory();
        IPTSQuery AdminDirectory(string objType);
        IPTSQuery AdminDirectory(string[] objTypes);
        IPTSQuery AdminDirectory(int folderID, bool includeSubfolders, string[] objTypes);
        IPTSQuery Community(int communityID);
        IPTSQuery portletTypes(int[] portletTypes, int[] portletAlignments, bool nonCommunityFolderOnly, bool nonTemplatingPortletsOnly);
        IPTSQuery userTypes(bool wantRegularUsers, bool wantGuestUsers);
        IPTSQuery specificPortalItem(int classID, int objectID);
        string classIdToObjectType(int classId);
    }
}
