//---- CONSTANT TABLES

namespace com.dalrilia.server
{
    public sealed class PT_CRAWLPROVIDER_GETCHILDNODEMASK
    {
   public const int PT_DSCPF_DOCUMENTS = 1;
   public const int PT_DSCPF_CONTAINERS = 2;

   /// <summary>
   /// Evaluates to 1 | 2 = 3; being static readonly rather than const, it cannot be a switch case
   /// label or an attribute argument.
   /// </summary>
   public static readonly int PT_DSCPF_CONTAINERS_AND_DOCS = PT_DSCPF_DOCUMENTS | PT_DSCPF_CONTAINERS ;
} // PT_CRAWLPROVIDER_GETCHILDNODEMASK

}
