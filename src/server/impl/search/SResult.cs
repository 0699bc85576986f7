using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;

namespace com.dalrilia.server.impl.search
{

/// <summary>
/// SearchDaemon2 implementation of IPTSResult.
/// @see com.dalrilia.server.search.IPTSResult
/// </summary>
public class SResult : IPTSResult
{
  // Used for logging
  private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(SResult));

  /// <summary>
  /// The search document corresponding to this result.
  /// </summary>
  private ISearchDoc _doc;

  /// <summary>
  /// The search response to which the document belongs.
  /// </summary>
  private ISearchQueryResponse _response;

  /// <summary>
  /// The language code to be used for any requests for a field value.
  /// </summary>
  private String _language;

  /// <summary>
  /// The rank of the document in the response.
  /// </summary>
  private int _rank;

  /// <summary>
  /// Creates an SPTSResult object from the given arguments.  If any of doc or response is null,
  /// throws an exception.  If rank is negative, throws an exception.
  /// </summary>
  /// <param name="doc">The PTS search document of this result.</param>
  /// <param name="response">The PTS search response in which this result belongs.</param>
  /// <param name="language">The language code to be used for any requests for a field value.</param>
  /// <param name="rank">The rank of this result in the search response.</param>
  public SResult(ISearchDoc doc, ISearchQueryResponse response, String language, int rank)
  {
    // The casts to Object force a reference comparison for the null test.
    if ((Object)doc == null || null == (Object)response)
    {
      PTSearchHelper.ThrowException(new PTSException("Internal error: doc or response is null in SResult constructor",
          unchecked((int)0x80004005)), logger);
    }
    if (rank < 0)
    {
      PTSearchHelper.ThrowException(new PTSException("Internal error: rank is negative in SResult constructor",
        unchecked((int)0x80004005)), logger);
    }

    _doc = doc;
    _response = response;
    _language = language;
    _rank = rank;
  }

  // Gets the rank.
  public virtual int getRank()
  {
    return _rank;
  }

  public virtual bool getFieldExists(IPTSField field)
  {
    if (null == (Object)field)
    {
      PTSearchHelper.ThrowNullArgument("field", logger);
    }

    IInternalField internalField = (IInternalField)field;

    return internalField.getValueExists(_doc, _response, _language);
  }

  public virtual String getFieldAsString(IPTSField field)
  {
    if (null == (Object)field)
    {
      PTSearchHelper.ThrowNullArgument("field", logger);
    }

    IInternalField internalField = (IInternalField)field;

    return internalField.getStringValue(_doc, _response, _language);
  }

  public virtual int getFieldAsInt(IPTSField field)
  {
    if (null == (Object)field)
    {
      PTSearchHelper.ThrowNullArgument("field", logger);
    }

    // The rank field is answered from the rank held in this result, not read from the document.
    if (RankField.FIELD_NAME.Equals(field.getName()))
    {
      return getRank();
    }
    else
    {
      IInternalField internalField = (IInternalField)field;
      return internalField.getIntValue(_doc, _response);
    }
  }

  public virtual double getFieldAsDouble(IPTSField field)
  {
    if (null == (Object)field)
    {
      PTSearchHelper.ThrowNullArgument("field", logger);
    }

    IInternalField internalField = (IInternalField)field;

    return internalField.getDoubleValue(_doc, _response);
  }

  public virtual XPDateTime getFieldAsXPDateTime(IPTSField field)
  {
    if (null == (Object)field)
    {
      PTSearchHelper.ThrowNullArgument("field", logger);
    }

    IInternalField internalField = (IInternalField)field;

    return internalField.getXPDateTimeValue(_doc, _response);
  }

  public virtual bool getFieldAsBoolean(IPTSField field)
  {
    if (null == (Object)field)
    {
      PTSearchHelper.ThrowNullArgument("field", logger);
    }

    IInternalField internalField = (IInternalField)field;

    return internalField.getBooleanValue(_doc, _response);
  }

  public virtual Object getFieldAsObject(IPTSField field)
  {
    if (null == (Object)field)
    {
      PTSearchHelper.ThrowNullArgument("field", logger);
    }

    Object obj = null;

    // Each branch calls the typed getter, so a rank field of type INT is also answered from the
    // stored rank.
    if (PTSFieldType.STRING == field.getType())
    {
      obj = getFieldAsString(field);
    }
    else if (PTSFieldType.INT == field.getType())
    {
      obj = getFieldAsInt(field);
    }
    else if (PTSFieldType.FLOAT == field.getType())
    {
      obj = getFieldAsDouble(field);
    }
    else if (PTSFieldType.DATETIME == field.getType())
    {
      obj = getFieldAsXPDateTime(field);
    }
    else if (PTSFieldType.BOOLEAN == field.getType())
    {
      // The bool is stored through an explicit branch, so the result is always a boxed true or
      // false.
      if (getFieldAsBoolean(field))
      {
        obj = true;
      }
      else
      {
        obj = false;
      }
    }
    else
    {
      // An unrecognised field type throws, so obj is never returned as null from this branch.
      PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field has unknown type."), logger);
    }

    return obj;
  }

  /// <summary>
  /// Gets the excerpts of the specified field, as returned by the query.
  /// </summary>
  /// <param name="field">The field for which excerpts should be returned.</param>
  /// <param name="startingDelimiter">The string to be prepended to the contexts of the returned
  ///    query term occurrences.</param>
  /// <param name="endingDelimiter">The string to be appended to the contexts of the returned
  ///    query term occurrences.</param>
  /// <returns>An array of one or more strings, or null. </returns>
  public virtual String[] getFieldExcerpts(IPTSField field, String startingDelimiter, String endingDelimiter)
  {
    if (null == (Object)field)
    {
      PTSearchHelper.ThrowNullArgument("field", logger);
    }
    // Excerpts are produced only for STRING fields; any other type throws a type mismatch.
    if (!(PTSFieldType.STRING == field.getType()))
    {
      PTSearchHelper.ThrowTypeMismatch(field, PTSFieldType.STRING, logger);
    }

    ISearchKWICSet kwicSet = _response.GetKWICSet(_doc);
    // A null return here and in the checks below means no excerpts: no KWIC set, no returned text
    // field, or no KWICs for that field.
    if (null == kwicSet)
    {
      return null;
    }

    IInternalField internalField = (IInternalField)field;
    String searchFieldName = internalField.getPrimaryReturnedTextFieldName(_language);
    if (null == searchFieldName)
    {
      return null;
    }

    IXPEnumerator kwicEnum = kwicSet.GetKWICsForField(searchFieldName);
    if (null == kwicEnum)
    {
      return null;
    }
    
    IXPList kwiclist = new XPArrayList(10);
    while (kwicEnum.MoveNext())
    {
      ISearchKWIC kwic = ((ISearchKWIC)kwicEnum.GetCurrent());
      // Highlight tags are set only when both delimiters are given; with either one null, the
      // engine's default context string is used.
      if (null != startingDelimiter && null != endingDelimiter)
      {
        kwic.SetHighlightTags(startingDelimiter, endingDelimiter);
      }
      ISearchContextWindow contextWin = kwic.GetContextWindow();
      kwiclist.Add(contextWin.GetContextString());
    }
    // An empty list is returned as null, so callers never get a zero-length array.
    if (0 == kwiclist.GetSize())
    {
      return null;
    }
    
    String[] contextStrings = new String[kwiclist.GetSize()];
    for (int i = 0; i < kwiclist.GetSize(); i++)
    {
      contextStrings[i] = (String)kwiclist.GetElement(i);
    }
    return contextStrings;
  }

}

}
