//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Session key selectors: 0 for the shared session key, 1 for the internal one.
    /// </summary>
    public sealed class PT_FEDERATEDPORTALPROVIDER_SESSIONKEYS
    {
   public const int PT_FEDERATEDPORTALPROV_SHAREDSESSIONKEY = 0;
   public const int PT_FEDERATEDPORTALPROV_INTERNALSESSIONKEY = 1;
} // PT_FEDERATEDPORTALPROVIDER_SESSIONKEYS

}
