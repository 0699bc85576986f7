using com.dalrilia.openkernel.search;

using com.dalrilia.openlog;

using com.dalrilia.server.impl.core;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.search.ptapps;

namespace com.dalrilia.server.impl.search
{
/**
 * This class serves 2 purposes.
 * 1) abstract away changes at the indexing level: SearchApplication name
 * 2) hide the field abstraction from the adapters: the name abstacts away
 * changes at the adapter level.
 *
 * Normally, a lot of documents will just have an application field that
 * matches the name of their PTSApplication.  To reduce the amount redundant
 * indexing data, this fields factors out the logic of returning application-documents
 * stored in approved fields (probably a better name is portal-doc, but this
 * indexer setting shouldn't dictate the naming of classes in all extension points).
 */
public class ApplicationField : AInternalField
{
  private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(ApplicationField));

  public ApplicationField()
    : base("com.dalrilia.application",false, true, PTSFieldType.STRING)
  {
  }

  public override string getPrimaryReturnedTextFieldName(string language)
  {
    return "@type";
  }

  public override string getStringValue(ISearchDoc doc, ISearchQueryResponse response, string language)
  {
    return getApplicationFieldValue(doc, response, _printableName, logger);
  }

  /// <summary>
  /// Maps each known document type to its application prefix, and both content types share one
  /// prefix. A missing or unknown type throws PTSNoFieldValueException.
  /// </summary>
  public static string getApplicationFieldValue(ISearchDoc doc, ISearchQueryResponse response, string printableFieldName, OpenLogger logger)
  {
    string type = doc.GetField("@type");

    if(null==type)
      PTSearchHelper.ThrowException(new PTSNoFieldValueException(printableFieldName), logger);

    if(type.Equals("PTPORTAL"))
      return PTSConstants.PORTAL_PREFIX;
    else if(type.Equals("PTCOLLAB"))
      return PTSConstants.COLLAB_PREFIX;
    else if(type.Equals("PTCONTENT"))
      return PTSConstants.CONTENT_PREFIX;
    else if(type.Equals("PTCONTENTTEMPLATE"))//A template is a folder in the Content app
      return PTSConstants.CONTENT_PREFIX;
    else
      PTSearchHelper.ThrowException(new PTSNoFieldValueException(printableFieldName), logger);

    return null;//shouldn't ever be executed
  }
}
}
