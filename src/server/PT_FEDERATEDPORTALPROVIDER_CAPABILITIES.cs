//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// The only capability code defined here is NONE, with value 1, not 0.
    /// </summary>
    public sealed class PT_FEDERATEDPORTALPROVIDER_CAPABILITIES
    {
   public const int PT_FEDERATEDPORTALPROV_NONE = 1;
} // PT_FEDERATEDPORTALPROVIDER_CAPABILITIES

}
