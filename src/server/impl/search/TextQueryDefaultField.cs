using System;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.search
{

/// <summary>
/// This class is a PTS implementation of IPTSField.  This class represents
/// the textQueryDefault field.
/// </summary>
public class TextQueryDefaultField : AInternalField
{
  /// <summary>
  /// The constant string that is the name of this field.
  /// </summary>
  public const String FIELD_NAME = "textQueryDefault";

  public TextQueryDefaultField() : base(FIELD_NAME, true, false, PTSFieldType.STRING)
  {
  }

  public override String getPrimaryTextQueryFieldName(String language)
  {
    // Text queries on this field go to the engine field "ptsearch".
    return "ptsearch";
  }

  public override String getPrimaryReturnedTextFieldName(String language)
  {
    // Returning null means getFieldExcerpts gives no excerpts for this field.
    return null;
  }
}

}
