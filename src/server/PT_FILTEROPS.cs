//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    /// <summary>
    /// The codes are not contiguous: EQ_NOCASE sits at 101, apart from the 1 to 19 range, so range
    /// checks must allow for it.
    /// </summary>
    public sealed class PT_FILTEROPS
    {
   public const int PT_FILTEROP_EQ = 1;
   public const int PT_FILTEROP_EQ_NOCASE = 101;
   public const int PT_FILTEROP_NE = 2;
   public const int PT_FILTEROP_LT = 3;
   public const int PT_FILTEROP_GT = 4;
   public const int PT_FILTEROP_LTE = 5;
   public const int PT_FILTEROP_GTE = 6;
   public const int PT_FILTEROP_CONTAINS = 7;
   public const int PT_FILTEROP_DOESNOTCONTAIN = 8;
   public const int PT_FILTEROP_ISEMPTY = 9;
   public const int PT_FILTEROP_ISNOTEMPTY = 10;
   public const int PT_FILTEROP_REGEXPMATCH = 11;
   public const int PT_FILTEROP_REGEXPNOTMATCH = 12;
   public const int PT_FILTEROP_IN = 13;
   public const int PT_FILTEROP_NUMERIC_EQ = 14;
   public const int PT_FILTEROP_NUMERIC_NOTEQ = 15;
   /// <summary>
   /// Operators 16 to 19 are relative counterparts of the plain comparisons at 3 to 6.
   /// </summary>
   public const int PT_FILTEROP_RELATIVE_GT = 16;
   public const int PT_FILTEROP_RELATIVE_LT = 17;
   public const int PT_FILTEROP_RELATIVE_GTE = 18;
   public const int PT_FILTEROP_RELATIVE_LTE = 19;
   /// <summary>
   /// Names the server implementation uses: ISNULL/ISNOTNULL are the SQL names of ISEMPTY/ISNOTEMPTY,
   /// DOESNOTCONTAINS is DOESNOTCONTAIN, EQWC/NEWC are EQ/NE with wildcards in the value.
   /// </summary>
   public const int PT_FILTEROP_ISNULL = 9;
   public const int PT_FILTEROP_ISNOTNULL = 10;
   public const int PT_FILTEROP_DOESNOTCONTAINS = 8;
   public const int PT_FILTEROP_EQWC = 20;
   public const int PT_FILTEROP_NEWC = 21;
} // PT_FILTEROPS

}
