/*
 * Describes a search field by name and type, and by whether it is searchable and retrievable.
 */
namespace com.dalrilia.server.search
{
    public interface IPTSField
    {
        string getName();
        bool isSearchable();
        bool isRetrievable();
        PTSFieldType getType();
    }
}
