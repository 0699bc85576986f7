//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Crawl provider capability ids 1 to 5, each queried on its own; INVALID, 6, is one past the
    /// last valid id and bounds the range.
    /// </summary>
    public sealed class PT_CP_CAPABILITIES
    {
   public const int PT_CPC_REQUIRE_BACKLINK_CHECK = 1;
   public const int PT_CPC_RETURNS_FOLDER_NAMES = 2;
   public const int PT_CPC_SUPPORTS_ACL_IMPORT = 3;
   public const int PT_CPC_SUPPORTS_MIRROR_CRAWL = 4;
   public const int PT_CPC_DOCS_IN_MULTIPLE_FOLDERS = 5;
   public const int PT_CPC_INVALID = 6;
} // PT_CP_CAPABILITIES

}
