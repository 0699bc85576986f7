//---- CONSTANT TABLES used by the SOAP parser of the server

namespace com.dalrilia.server
{
   /// <summary>
   /// Variant types the SOAP parser converts node text into (the COM VARTYPE numbers).
   /// </summary>
   public sealed class VT_TYPE
   {
      public enum VmTypeEnum
      {
         VT_I4 = 3,
         VT_DATE = 7,
         VT_BSTR = 8
      }
   } // VT_TYPE
} // namespace
