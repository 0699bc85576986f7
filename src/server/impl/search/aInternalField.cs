using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;

namespace com.dalrilia.server.impl.search
{
/// <summary>
/// Default field behaviour: every text and numeric query-field name is null and every typed getter
/// throws, so a subclass overrides only what its field supports.
/// </summary>
public abstract class AInternalField : IInternalField, IPTSField
{
  private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(AInternalField));

  protected string _printableName;
  protected bool _isSearchable;
  protected bool _isRetrievable;
  protected PTSFieldType _type;

  /// <summary>
  /// An empty or null name is rejected because the name identifies the field everywhere it is used.
  /// </summary>
  protected AInternalField(string printableName,
                           bool isSearchable,
                           bool isRetrievable,
                           PTSFieldType type)
  {
    //should never happen,
    if(printableName==null || printableName.Length==0)
      PTSearchHelper.ThrowException(new PTSException("Internal error in AInternalField constructor: printable name of field is null or empty",PTSException.E_FAIL), logger);
    _printableName = printableName;
    _isSearchable = isSearchable;
    _isRetrievable = isRetrievable;
    _type = type;
  }

  public virtual string getName()
  {
    return _printableName;
  }

  public virtual bool isSearchable()
  {
    return _isSearchable;
  }

  public virtual bool isRetrievable()
  {
    return _isRetrievable;
  }

  public virtual PTSFieldType getType()
  {
    return _type;
  }

  //IInternalField methods
  public virtual string getPrimaryTextQueryFieldName(string language)
  {
    return null;
  }

  public virtual string getSecondaryTextQueryFieldName(string language)
  {
    return null;
  }

  public virtual string getNumericQueryFieldName()
  {
    return null;
  }

  /// <summary>
  /// Returned field names default to the query field names, so a subclass that overrides only the
  /// query names gets matching returned names.
  /// </summary>
  public virtual string getPrimaryReturnedTextFieldName(string language)
  {
    return getPrimaryTextQueryFieldName(language);
  }

  public virtual string getSecondaryReturnedTextFieldName(string language)
  {
    return null;
  }

  public virtual string getReturnedNumericFieldName()
  {
    return getNumericQueryFieldName();
  }

  //IPTSField methods
  public virtual bool getValueExists(ISearchDoc doc, ISearchQueryResponse response, string language)
  {
    return true;
  }

  /// <summary>
  /// Throws a type mismatch when the field is not a string, and otherwise the not-retrievable
  /// error; the return after it is only there so the method compiles. The other typed getters
  /// follow the same pattern.
  /// </summary>
  public virtual string getStringValue(ISearchDoc doc, ISearchQueryResponse response, string language)
  {
    if(PTSFieldType.STRING!=_type)
      PTSearchHelper.ThrowTypeMismatch(this, PTSFieldType.STRING, logger);

    //should never happen 
    PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field "+_printableName+" is not retrievable."), logger);
    return null;
  }

  public virtual bool getBooleanValue(ISearchDoc doc, ISearchQueryResponse response)
  {
    if(PTSFieldType.BOOLEAN!=_type)
      PTSearchHelper.ThrowTypeMismatch(this, PTSFieldType.BOOLEAN, logger);

    //should never happen 
    PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field "+_printableName+" is not retrievable."), logger);
    return false;
  }

  public virtual int getIntValue(ISearchDoc doc, ISearchQueryResponse response)
  {
    if(PTSFieldType.INT!=_type)
      PTSearchHelper.ThrowTypeMismatch(this, PTSFieldType.INT, logger);

    //should never happen 
    PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field "+_printableName+" is not retrievable."), logger);
    return 0;
  }

  public virtual double getDoubleValue(ISearchDoc doc, ISearchQueryResponse response)
  {
    if(PTSFieldType.FLOAT!=_type)
      PTSearchHelper.ThrowTypeMismatch(this, PTSFieldType.FLOAT, logger);

    //should never happen 
    PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field "+_printableName+" is not retrievable."), logger);
    return 0.0;
  }

  public virtual XPDateTime getXPDateTimeValue(ISearchDoc doc, ISearchQueryResponse response)
  {
    if(PTSFieldType.DATETIME!=_type)
      PTSearchHelper.ThrowTypeMismatch(this, PTSFieldType.DATETIME, logger);
    
    //should never happen 
    PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field "+_printableName+" is not retrievable."), logger);
    return null;
  }

  public virtual bool supportsAnalysis()
  {
    return false; //default: fields don't support analysis
  }

  public virtual ISearchGroupingAnalysis getAnalysis(ISearchService okSearch, int maxGroups)
  {
    return null; //by default, just return null
  }

  /// <summary>
  /// Gives one entry per analysis group plus a final entry for documents in no group, so the array
  /// is groups.Length + 1 long. Returns null when there is no response, no analysis or no groups.
  /// </summary>
  public virtual IPTSGroupInfo[] extractGroups(IPTSession session, ISearchService okSearch, string language, ISearchQueryResponse response, ISearchGroupingAnalysis analysis)
  {
    //should never happen, but check it here, because it is sometimes convientent for extended fields to just
    //call this method and return whatever it does
    if(null==response || null==analysis)
      return null;

    ISearchAnalysisGroup[] groups = response.GetAnalysisResults(analysis);
    if(null==groups || 0==groups.Length)
      return null;

    // Slot groups.Length holds the uncategorized documents, so every loop below goes to <=
    // groups.Length.
    IntArrayList[] indicesInEachGroup = new IntArrayList[groups.Length + 1];
    IXPEnumerator[] printedDocsInEachGroup = new IXPEnumerator[groups.Length + 1];
    bool[] hasNextElement = new bool[groups.Length + 1];
    //initialize: since the analysis groups are categories values, we
    //actually need to put the docset themselves into the arrays to determine duplicates.
    //The next step will resolve this back to indices
    for(int i=0;i<=groups.Length;i++)
    {
      if(i<groups.Length)
      {
        indicesInEachGroup[i] = new IntArrayList(response.GetNumPrintedDocsInGroup(groups[i]));
        printedDocsInEachGroup[i] = response.GetPrintedDocsInGroup(groups[i]);
      }
      else
      {
        indicesInEachGroup[i] = new IntArrayList(response.GetNumPrintedDocsNotInAnyGroup());
        printedDocsInEachGroup[i] = response.GetPrintedDocsNotInAnyGroup();
      }
      // Each group enumerator is primed here; hasNextElement[i] becomes false once group i has no
      // documents left.
      hasNextElement[i] = printedDocsInEachGroup[i].MoveNext();
    }

    //now use the docset to determine what group a given doc is in.  Here, we assume a
    //docs is only in one group (a reasonable assumption because all the analyses returned
    //from our factory methods are property analyses.
    IXPEnumerator docSetIterator = response.GetDocSet().GetEnumerator();
    int docIndex = 0;
    while(docSetIterator.MoveNext())
    {
      ISearchDoc tmpDoc = (ISearchDoc)docSetIterator.GetCurrent();

      for(int i=0;i<=groups.Length;i++)
      {
        if(hasNextElement[i]) //if, as it will be at the end, there are no more elems. we shouldn't even test it
        {
          // A document that matches several groups is recorded in each of them, because the loop
          // does not stop at the first match.
          if(tmpDoc.Equals((ISearchDoc)printedDocsInEachGroup[i].GetCurrent()))
          {
            indicesInEachGroup[i].Add(docIndex);
            hasNextElement[i] = printedDocsInEachGroup[i].MoveNext();
          }
        }
      }

      docIndex++;
    }

    //now, we can go through and create an IPTSGroupInfo object for each analysis group
    //(and also make a special one for the uncategorized group.
    IPTSGroupInfo[] info = new IPTSGroupInfo[groups.Length + 1];
    for(int i=0;i<groups.Length;i++)
    {
      ISearchAnalysisGroup tmpGroup = groups[i];
      info[i] = new GroupInfo(tmpGroup.GetLabel(), tmpGroup.GetTotal(), new DrilldownQuery(tmpGroup.GetQuery()), response, language, indicesInEachGroup[i].ToIntArray());
    }

    //do the uncategorized group:
    ISearchBooleanQuery orGroup = okSearch.CreateOrQuery();
    for(int i=0;i<groups.Length;i++)
      orGroup.AddClause(groups[i].GetQuery());
    info[groups.Length] = new GroupInfo(null,
                                     response.GetNumUncategorizedForAnalysis(analysis),
                                     new DrilldownQuery(okSearch.CreateNotQuery(orGroup)),
                                     response, language, indicesInEachGroup[groups.Length].ToIntArray());
    return info;
  }

}
}
