/*
 * Shared base of alias, related, best-bet and parameter documents: their key, namespace and field
 * names.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchMappingDoc : ISearchDoc 
{
  string GetKeyField();

  string GetNameSpace();

  string GetKeyFieldName();

  string GetNameSpaceFieldName();

  string GetTargetFieldName();
}             
}
