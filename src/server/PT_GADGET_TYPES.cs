//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Gadget type codes 0 to 3; PERSONAL is 0, the value an unset int holds.
    /// </summary>
    public sealed class PT_GADGET_TYPES
    {
   public const int PT_GADGETTYPE_PERSONAL = 0;
   public const int PT_GADGETTYPE_COMMUNITY = 1;
   public const int PT_GADGETTYPE_PANEL = 2;
   public const int PT_GADGETTYPE_TEMPLATE = 3;
} // PT_GADGET_TYPES

}
