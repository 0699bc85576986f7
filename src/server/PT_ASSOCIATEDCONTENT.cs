/*
 * Numbers seven kinds of associated content from 0 to 6 with no gaps. A value can therefore index
 * a seven-element array, for example slot 3 for the help page.
 */
namespace com.dalrilia.server
{
    public sealed class PT_ASSOCIATEDCONTENT
    {
        public const int PT_ASSOCIATEDCONTENT_PREFSPAGE = 0;
        public const int PT_ASSOCIATEDCONTENT_COMMUNITYPREFSPAGE = 1;
        public const int PT_ASSOCIATEDCONTENT_ADMINPREFSPAGE = 2;
        public const int PT_ASSOCIATEDCONTENT_HELPPAGE = 3;
        public const int PT_ASSOCIATEDCONTENT_PERSONAL_PLUG = 4;
        public const int PT_ASSOCIATEDCONTENT_PORTLETCONTENT = 5;
        public const int PT_ASSOCIATEDCONTENT_ADMIN_PLUG = 6;
    }
}
