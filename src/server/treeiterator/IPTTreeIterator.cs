/*
 * A tree cursor that moves to the root, the parent or a location string; children are fetched by
 * start and count as jagged object arrays.
 */
namespace com.dalrilia.server.treeiterator
{
    public interface IPTTreeIterator
    {
        int GetStyle();
        void SetStyle(int Value);
        int GetChildCount();
        object[][] Children(int lStart, int lCount);
        void MoveToParent();
        void MoveToRoot();
        void MoveTo(string sLocation);
        string GetLocation();
        object[][] CurrentLocInfo();
        bool GetAtRoot();
        void InitializeIterator(object varInitArg);
    }
}
