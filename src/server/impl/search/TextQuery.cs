using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;

namespace com.dalrilia.server.impl.search
{

/// <summary>
/// PTS IPTSQuery implementation used to execute a query on stored terms and/or text. 
/// </summary>
public class TextQuery : AModifiableQuery, IInternalQuery
{
  private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(TextQuery));

  /// <summary>
  /// The text field in which this query should be executed.
  /// </summary>
  private IPTSField _field;
  
  /// <summary>
  /// The textual search string input by the user.
  /// </summary>
  private String _queryString;

  /// <summary>
  /// The PTSTextQueryParseMode in which this query should be parsed.
  /// </summary>
  private PTSTextQueryParseMode _parseMode;

  /// <summary>
  /// True if the query needs to be wrapped in a NOT query, false otherwise.
  /// </summary>
  private bool _wrapWithNot;

  /// <summary>
  /// Package access constructor.
  /// </summary>
  /// <param name="session">The session object that creates this query.</param>
  /// <param name="field">The field in which this query is to be executed.  field must be a field
  ///    of type STRING, and field must be searchable.</param>
  /// <param name="queryString">The search string.  Must be a non-empty string.</param>
  public TextQuery(InternalSession session, IPTSField field, String queryString) : this(session, field, queryString, PTSTextQueryParseMode.SEARCHBOX)
  {
  }

  /// <summary>
  /// Package access constructor.
  /// </summary>
  /// <param name="session">The session object that creates this query.</param>
  /// <param name="field">The field in which this query is to be executed.  field must be a field
  ///    of type STRING, and field must be searchable.</param>
  /// <param name="queryString">The search string.  Must be a non-empty string.</param>
  /// <param name="parseMode">The parse mode to use on the query.</param>
  public TextQuery(InternalSession session, IPTSField field, String queryString, PTSTextQueryParseMode parseMode) : base(session)
  {
    if (null == (Object)field)
    {
      PTSearchHelper.ThrowNullArgument("field", logger);
    }
    if (!(PTSFieldType.STRING == field.getType()))
    {
      PTSearchHelper.ThrowTypeMismatch(field, PTSFieldType.STRING, logger);
    }
    if (!field.isSearchable())
    {
      PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field " + field.getName() + " is not searchable."), logger);
    }

    if (null == (Object)queryString)
    {
      PTSearchHelper.ThrowNullArgument("queryString", logger);
    }
    // A string that is only whitespace counts as empty and throws a PTSEmptyQueryException.
    if (0 == XPStringUtility.Trim(queryString).Length)
    {
      PTSearchHelper.ThrowException(new PTSEmptyQueryException((Exception)null, "Empty query"), logger);
    }

    // The cast to Object makes this a reference test, whatever type parseMode is.
    if (null == (Object)parseMode)
    {
      PTSearchHelper.ThrowNullArgument("parseMode", logger);
    }

    _field = field;
    _queryString = queryString;
    _parseMode = parseMode;
    _wrapWithNot = false;
  }

  public override ISearchQuery getUnmodifiedOKQuery(ISearchService okSearch, String language, bool isRelevanceRanked)
  {
    IInternalField internalField = (IInternalField)_field;

    // The default text field changes two things below: "*" is not treated as field existence, and
    // a negation is not limited to documents that have the field.
    bool fieldIsDefaultTextField = _field.getName().Equals(TextQueryDefaultField.FIELD_NAME);
    String fieldName = internalField.getPrimaryTextQueryFieldName(language);
    if (null == fieldName)
    {
      PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field " + _field.getName() + " is not searchable."), logger);
    }

    ISearchQuery okQuery = null;

    // A bare "*" on a non-default field matches every document that has the field, whatever the
    // parse mode.
    if (XPStringUtility.Trim(_queryString).Equals("*") && !fieldIsDefaultTextField)
    {
      okQuery = okSearch.CreateFieldNameQuery(fieldName);
    }
    else if (PTSTextQueryParseMode.SIMPLE == _parseMode)
    {
      okQuery = okSearch.CreateTermQuery(fieldName, _queryString, language);
    }
    else if (PTSTextQueryParseMode.ENTIRE_FIELD == _parseMode)
    {
      okQuery = okSearch.CreateEntireFieldQuery(fieldName, _queryString, language);
    }
    else if (PTSTextQueryParseMode.SEARCHBOX == _parseMode)
    {
      okQuery = okSearch.CreateSearchBoxQuery(_queryString, fieldName, language);
    }
    else if (PTSTextQueryParseMode.PREFER_PROXIMITY == _parseMode)
    {
      // With relevance ranking the fallback query is used; without it, a search-box query is built
      // and its parse mode may be switched below.
      if (isRelevanceRanked)
      {
        okQuery = okSearch.CreateFallbackQuery(_queryString, fieldName, language);
      }
      else
      {
        ISearchSearchBoxQuery searchBoxQuery = okSearch.CreateSearchBoxQuery(_queryString, fieldName, language);
        okQuery = searchBoxQuery;

        int okQueryParseMode = searchBoxQuery.GetParseMode();
        if (0 == okQueryParseMode || 1 == okQueryParseMode)
        {
          // The query's parse mode is not tagged OR or REQUIRE-ALL.
          // Determine whether or not the query string can be parsed.
          try
          {
            // The query string is read only to see whether it parses; the value itself is not
            // used.
            String strFormData = searchBoxQuery.GetQueryString();
          }
          catch (OpenSearchSyntaxException)
          {
            // Set the parse mode to tagged OR.
            searchBoxQuery.SetParseMode(2);
          }
        }
      }
    }
    else
    {
      PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Unknown parse mode."), logger);
    }

    if (_wrapWithNot)
    {
      okQuery = okSearch.CreateNotQuery(okQuery);
      // On a non-default field, NOT is ANDed with the field-name query, so only documents that
      // have the field can match.
      if (!fieldIsDefaultTextField)
      {
        ISearchBooleanQuery result = okSearch.CreateAndQuery();
        result.AddClause(okSearch.CreateFieldNameQuery(fieldName));
        result.AddClause(okQuery);
        okQuery = result;
      }
    }

    return okQuery;
  }

  /// <summary>
  /// The flag takes effect only when getUnmodifiedOKQuery builds the query, and it cannot be turned
  /// back off.
  /// </summary>
  public virtual void wrapWithNot()
  {
    _wrapWithNot = true;
  }

  public virtual bool canReturnPortalObjects()
  {
    return true;
  }

  public virtual bool canReturnCollabObjects()
  {
    return true;
  }

  public virtual bool canReturnContentObjects()
  {
    return true;
  }

  /// <summary>
  /// Only PREFER_PROXIMITY reports tagged OR, even when its search-box branch keeps a different
  /// parse mode.
  /// </summary>
  public override bool unmodifiedQueryUsesTaggedOr()
  {
    return PTSTextQueryParseMode.PREFER_PROXIMITY == _parseMode;
  }

}

}
