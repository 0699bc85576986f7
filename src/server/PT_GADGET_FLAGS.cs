//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Gadget flag bits; SUPPRESSTITLEBAR takes the bit value 1.
    /// </summary>
    public sealed class PT_GADGET_FLAGS
    {
   public const int PT_GADGETFLAG_SUPPRESSTITLEBAR = 1;
} // PT_GADGET_FLAGS

}
