namespace com.dalrilia.openkernel.search
{
/// <summary>
/// Result bounds limit which of the matching mappings are returned.
/// </summary>
public interface ISearchMappingQueryRequest
{
  void Free();

  void SetResultLowerBound(int v);

  void SetResultUpperBound(int v);

  void SetServerTimeout(int seconds);


  /// <summary>
  /// Limits listing to mappings that the user has defined.
  /// </summary>
  void SetCustomOnly();

  // List all mappings with mapping "mapping"
  ISearchQueryResponse ListMappings(string mapping) ;
  
  // List all mappings with mapping "mapping" and input "input"
  ISearchQueryResponse ListMappings(string mapping, string input);
  
  // List all mappings with mapping "mapping", input "input" and namespace "nameSpace"
  ISearchQueryResponse ListMappings(string mapping, string input, string nameSpace);
  
  // List all mappings with mapping "mapping", input "input", namespace "nameSpace" and language "language"
  ISearchQueryResponse ListMappings(string mapping, string input, string nameSpace, string language);
  
  // List best bet mappings with target with "id" and "type"
  ISearchQueryResponse ListBestBetMappingsByTarget(string id, string type);

  // List best bet mappings with target with "id" and "type" limited by namespace
  ISearchQueryResponse ListBestBetMappingsByTarget(string id, string type, string nameSpace);

  // List best bet mappings with target with "id" and "type" limited by namespace and language
  ISearchQueryResponse ListBestBetMappingsByTarget(string id, string type, string nameSpace, string language);
}             
}
