//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// Gadget alignment codes 0 to 5; NONE is 0, so an unset int reads as no alignment, and the
    /// values are exclusive, not flags.
    /// </summary>
    public sealed class PT_GADGET_ALIGNMENTS
    {
   public const int PT_GADGETALIGN_NONE = 0;
   public const int PT_GADGETALIGN_NARROW = 1;
   public const int PT_GADGETALIGN_WIDE = 2;
   public const int PT_GADGETALIGN_HEADER = 3;
   public const int PT_GADGETALIGN_FOOTER = 4;
   public const int PT_GADGETALIGN_FREEFORM = 5;
} // PT_GADGET_ALIGNMENTS

}
