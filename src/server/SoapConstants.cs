//---- CONSTANT TABLES used by the SOAP parser of the server

namespace com.dalrilia.server
{
   /// <summary>
   /// Variant types the SOAP parser converts node text into: the codes of 021 SOAPConst (VT_STR 1,
   /// VT_I4 2, VT_DATE 3, with VT_ARRAY 8 added for arrays) that SOAPEnvelope passes.
   /// </summary>
   public sealed class VT_TYPE
   {
      public enum VmTypeEnum
      {
         VT_I4 = 2,
         VT_DATE = 3,
         VT_BSTR = 1
      }
   } // VT_TYPE
} // namespace
