//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Single catalog setting id, numbered 2; no member takes 1.
    /// </summary>
    public sealed class PT_CATALOG_SETTINGS
    {
   public const int PT_CATALOG_SEARCHPROVIDER = 2;
} // PT_CATALOG_SETTINGS

}
