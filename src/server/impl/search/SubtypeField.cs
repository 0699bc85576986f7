using System;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.search
{

/// <summary>
/// IPTSField implementation that represents a subtype (subset) of the portal object
/// type in SearchDaemon 2.  This field returns the name of a subtype nested within a
/// portal object MIME type. 
/// </summary>
public class SubtypeField : AInternalField
{
  /// <summary>
  /// Creates an SSubtypeField with the name "com.dalrilia.objectType", of type STRING.
  /// </summary>
  public SubtypeField() : base("com.dalrilia.objectType", false, true, PTSFieldType.STRING)
  {
  }

  /// <summary>
  /// @see com.dalrilia.server.impl.search.IInternalField#getPrimaryReturnedTextFieldName(String)
  /// </summary>
  public override String getPrimaryReturnedTextFieldName(String language)
  {
    // Excerpts and returned values for this field both come from the engine field "subtype".
    return "subtype";
  }

  /// <summary>
  /// @see com.dalrilia.server.impl.search.IInternalField#getStringValue(ISearchDoc, ISearchQueryResponse,
  ///    String)
  /// </summary>
  public override String getStringValue(ISearchDoc doc, ISearchQueryResponse response, String language)
  {
    return doc.GetField("subtype");
  }

  /// <summary>
  /// @see com.dalrilia.server.impl.search.IInternalField#supportsAnalysis()
  /// </summary>
  public override bool supportsAnalysis()
  {
    return true;
  }

  /// <summary>
  /// @see com.dalrilia.server.impl.search.IInternalField#getAnalysis(ISearchService, int)
  /// </summary>
  public override ISearchGroupingAnalysis getAnalysis(ISearchService okSearch, int maxGroups)
  {
    // Grouping rolls up on the same "subtype" field, with maxGroups limiting the number of groups.
    ISearchGroupingAnalysis result = okSearch.CreateRollupAnalysis("subtype", maxGroups);
    result.SetAllowSearchTokens(true);
    return result;
  }
}

}
