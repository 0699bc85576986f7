/*
 * Content given as an XUI page string or as markup fragments, as flagged by ContentIsMarkupArray.
 */
namespace com.dalrilia.server.xui
{
    public interface IServiceContent
    {
        bool ContentIsMarkupArray();
        string GetXUIPage();
        object[][] GetMarkupFragment(IPTState pState);
    }
}
