//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Gadget provider capability codes 1 and 2: alignment and personalization support.
    /// </summary>
    public sealed class PT_GADGETPROVIDER_CAPABILITIES
    {
   public const int PT_GADGETPROV_ALIGNMENTSUPPORT = 1;
   public const int PT_GADGETPROV_PERSONALIZATIONSUPPORT = 2;
} // PT_GADGETPROVIDER_CAPABILITIES

}
