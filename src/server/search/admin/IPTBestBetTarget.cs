/*
 * A best-bet target described by type, ID and name strings, each with a getter and a setter.
 */
namespace com.dalrilia.server.search.admin
{
    public interface IPTBestBetTarget
    {
        string getType();
        void setType(string type);
        string getId();
        void setId(string id);
        string getName();
        void setName(string name);
    }
}
