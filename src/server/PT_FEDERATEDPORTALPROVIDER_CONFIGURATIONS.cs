//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// The sole configuration code is NONE at 0, the default of an unset int.
    /// </summary>
    public sealed class PT_FEDERATEDPORTALPROVIDER_CONFIGURATIONS
    {
   public const int PT_FEDERATEDPORTALPROV_CONFIG_NONE = 0;
} // PT_FEDERATEDPORTALPROVIDER_CONFIGURATIONS

}
