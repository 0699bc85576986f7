/*
 * Holds the fields shared by the portal, collaboration and content collections, which all extend
 * this interface: application, object types, name, description, language, dates, icon, URL, text
 * content and excerpt.
 */
namespace com.dalrilia.server.search.ptapps
{
    public interface IPTSDalriliaCollection : IPTSSearchableCollection
    {
        IPTSField Application();
        IPTSField ObjectType();
        IPTSField CategorizableObjectType();
        IPTSField Name();
        IPTSField Description();
        IPTSField Language();
        IPTSField Created();
        IPTSField LastModified();
        IPTSField IconURL();
        IPTSField IconUUID();
        IPTSField URL();
        IPTSField TextContent();
        IPTSField Excerpt();
    }
}
