/*
 * Gives each related-resource access kind its own bit, from 1 to 0x10, so the kinds combine with
 * OR. All five together make 0x1F.
 */
namespace com.dalrilia.server
{
    public sealed class PT_RELATED_RESOURCES_ACCESS_TYPES
    {
        public const int PT_RELATED_RESOURCES_COMMUNITIES_ACCESS = 1;
        public const int PT_RELATED_RESOURCES_CONTENTMANAGERS_ACCESS = 0x10;
        public const int PT_RELATED_RESOURCES_EXPERTS_ACCESS = 8;
        public const int PT_RELATED_RESOURCES_FOLDERS_ACCESS = 2;
        public const int PT_RELATED_RESOURCES_PORTLETS_ACCESS = 4;
    }
}
