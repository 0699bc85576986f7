//---- CONSTANT TABLES used by the search and federated search objects of the server

namespace com.dalrilia.server
{
   /// <summary>
   /// Profiler result marker: a profiled document goes both to the index and to the matching
   /// folders. The profiler modes themselves are PT_PROFILER_MODE.
   /// </summary>
   public sealed class WT_PROFILER_MODE
   {
      public const int PROF_TO_BOTH = 3;
   } // WT_PROFILER_MODE

   /// <summary>
   /// SOAP encodings for SOAPEnvelope.SetRPCEncoded: 0 is RPC-encoded, 3 document/literal.
   /// </summary>
   public sealed class PortalGlobal
   {
      public enum RpcEncoded
      {
         RpcEncoded = 0,
         Literal_UseNonstandard = 3
      }
   } // PortalGlobal
} // namespace
