/*
 * A document set that builds mapping documents. The alias, related and best-bet adders each take
 * an input and a namespace, with an optional language, and return the typed document so targets
 * can be added. Parameter documents take a connection instead.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchMappingDocSet : ISearchDocSet
{
   ISearchAliasDoc AddAliasDoc(string input, string nameSpace);
   ISearchAliasDoc AddAliasDoc(string input, string nameSpace, string language);
   ISearchRelatedDoc AddRelatedDoc(string input, string nameSpace);
   ISearchRelatedDoc AddRelatedDoc(string input, string nameSpace, string language);
   ISearchBestBetDoc AddBestBetDoc(string input, string nameSpace);
   ISearchBestBetDoc AddBestBetDoc(string input, string nameSpace, string language);
   ISearchParameterDoc AddParameterDoc(string input, ISearchConnection con);
}             
}
