//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// Gadget mode codes 0 to 7, mutually exclusive; PREVIEW and SUMMARY each have a
   /// CONTENTSYNDICATE variant numbered one above them (2/3 and 4/5).
   /// </summary>
   public sealed class PT_GADGET_MODES
   {
      public const int PT_GADGETMODES_JOB = 0;
      public const int PT_GADGETMODES_RUNTIME = 1;
      public const int PT_GADGETMODES_PREVIEW = 2;
      public const int PT_GADGETMODES_PREVIEW_CONTENTSYNDICATE = 3;
      public const int PT_GADGETMODES_SUMMARY = 4;
      public const int PT_GADGETMODES_SUMMARY_CONTENTSYNDICATE = 5;
      public const int PT_GADGETMODES_DOCUMENT = 6;
      public const int PT_GADGETMODES_DIAGNOSTIC = 7;
   } // PT_GADGET_MODES

} // namespace
