//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Crawl capability codes 1 (ACL import) and 2 (mirror crawl); no member stands for both.
    /// </summary>
    public sealed class PT_DATASOURCEPROVREGISTRY_CRAWL_CAPABILITIES
    {
   public const int PT_DSPR_ACLIMPORT_SUPPORTED = 1;
   public const int PT_DSPR_MIRRORCRAWL_SUPPORTED = 2;
} // PT_DATASOURCEPROVREGISTRY_CRAWL_CAPABILITIES

}
