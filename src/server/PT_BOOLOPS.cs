//---- CONSTANT TABLES

namespace com.dalrilia.server
{
   /// <summary>
   /// Boolean operators joining filter clauses start at 1, so 0 matches neither.
   /// </summary>
   public sealed class PT_BOOLOPS
   {
      public const int PT_BOOLOP_AND = 1;
      public const int PT_BOOLOP_OR = 2;
   } // PT_BOOLOPS
   
} // namespace
