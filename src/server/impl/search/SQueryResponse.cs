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
/// SearchDaemon2 implementation of IPTSQueryResponse.
/// @see com.dalrilia.server.search.IPTSQueryResponse
/// </summary>
public class SQueryResponse : IPTSQueryResponse
{
  // Used for logging
  private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(SQueryResponse));

  /// <summary>
  /// The session in which this object was created.
  /// </summary>
  private InternalSession _session;

  /// <summary>
  /// The searching/indexing service which produced myOKQueryResponse.
  /// </summary>
  private ISearchService _okSearch;

  /// <summary>
  /// The OpenKernel search response.
  /// </summary>
  private ISearchQueryResponse _okQueryResponse;

  /// <summary>
  /// The language in which the query was executed.
  /// </summary>
  private String _language;

  /// <summary>
  /// The complete query.
  /// </summary>
  private IPTSQuery _completeQuery;

  /// <summary>
  /// The groups.
  /// </summary>
  private IPTSGroupInfo[] _groups;

  /// <summary>
  /// The all others group, if any.
  /// </summary>
  private IPTSGroupInfo _allOthersGroup;

  /// <summary>
  /// The SPTSSpellingCorrection objects corresponding to the ISearchSpellingCorrection 
  /// objects returned by the query.
  /// </summary>
  private IPTSSpellingCorrection[] _spellingCorrections;

  /// <summary>
  /// Indicates whether or not the object is in a valid state.
  /// </summary>
  private bool _isValid = false;

  /// <summary>
  /// Package access constructor.
  /// </summary>
  /// <param name="session">The session in which this object is created.</param>
  /// <param name="language">The language code in which the search is to be run.</param>
  /// <param name="okSearch">The ISearchService constructed for this object.</param>
  /// <param name="okQueryResponse">The result of running the query.</param>
  /// <param name="analysisField">The field with respect to which groups should be
  ///    extracted, or null if groups should not be extracted.</param>
  /// <param name="analysis">The grouping analysis object, or null if groups 
  ///    should not be extracted.</param>
  /// <param name="request">The SQueryRequest object for this query.</param>
  public SQueryResponse(InternalSession session, ISearchService okSearch, ISearchQueryResponse okQueryResponse,
      String language, IInternalField analysisField, ISearchGroupingAnalysis analysis, SQueryRequest request)
  {
    // The flag stays false until every field is set, so a throw partway through leaves checkValid
    // failing on any later call.
    _isValid = false;

    // The casts to Object force a reference comparison, so an overloaded equality operator on the
    // argument type cannot change the null test.
    if (session == null || okSearch == null || okQueryResponse == null || null == (Object)request)
    {
      PTSearchHelper.ThrowException(new PTSException("Internal error: null reference passed to SQueryResponse constructor",
          unchecked((int)0x80004005)), logger);
    }

    _session = session;
    _okSearch = okSearch;
    _okQueryResponse = okQueryResponse;
    _language = language;
    // The complete query is read once here, so later changes to the request do not reach this
    // response.
    _completeQuery = request.getCompleteQuery();

    _groups = null;
    _allOthersGroup = null;
    // Groups are extracted only when both the field and the analysis are given; otherwise both
    // group members stay null.
    if (null != analysisField && null != (Object)analysis)
    {
      IPTSGroupInfo[] allGroups = analysisField.extractGroups(_session.GetSession(), _okSearch, _language, _okQueryResponse, analysis);
      if (allGroups != null && 0 < allGroups.Length)
      {
        // The last extracted group is always taken as the all-others group. With four groups,
        // three go to _groups and the fourth becomes the all-others group.
        _allOthersGroup = allGroups[allGroups.Length - 1];
        // With exactly one group, only the all-others group is set and _groups stays null rather
        // than empty.
        if (allGroups.Length > 1)
        {
          _groups = new IPTSGroupInfo[allGroups.Length - 1];
          for (int i = 0; i < allGroups.Length - 1; i++)
          {
            _groups[i] = allGroups[i];
          }
        }
      }
    }

    ISearchSpellingCorrection[] okSCs = okQueryResponse.GetSpellingCorrections();
    // An empty correction list is stored as null, so callers see null for both missing and empty
    // corrections.
    if (okSCs == null || 0 == okSCs.Length)
    {
      _spellingCorrections = null;
    }
    else
    {
      _spellingCorrections = new IPTSSpellingCorrection[okSCs.Length];
      for (int i = 0; i < okSCs.Length; i++)
      {
        // Each engine correction is copied into a portal object here, so the array returned later
        // does not hold engine objects.
        _spellingCorrections[i] = new SSpellingCorrection(okSCs[i].GetOriginalToken(),
            okSCs[i].GetCorrectedTokens(), okSCs[i].GetCorrectionFrequencies());
      }
    }

    _isValid = true;
  }

  public virtual int getFirstResultIndex()
  {
    checkValid();
    return _okQueryResponse.GetFirst();
  }

  public virtual int getReturnedCount()
  {
    checkValid();
    return _okQueryResponse.GetDocSet().Size();
  }

  public virtual int getTotalCount()
  {
    checkValid();
    return _okQueryResponse.GetMatches();
  }

  public virtual IPTSQuery getCompleteQuery()
  {
    checkValid();
    return _completeQuery;
  }

  public virtual bool queryTimedOut()
  {
    checkValid();
    return _okQueryResponse.QueryTimedOut();
  }

  public virtual bool queryIsPartial()
  {
    checkValid();
    return _okQueryResponse.QueryIsPartial();
  }

  public virtual bool wildcardExpansionIncomplete()
  {
    checkValid();
    return _okQueryResponse.MaxExpansionsExceeded();
  }

  /// <summary>
  /// Returns an enumerator that enumerates the final (filtered, sorted, ranked, etc.) result set.
  /// Each call to MoveNext() advances the current position in the returned search result set, 
  /// and each call to GetCurrent() returns a reference to the SPTSResult object for the current result.
  /// </summary>
  public virtual IXPEnumerator getResults()
  {
    checkValid();
    // A null rank array makes the enumerator return every document, with ranks counted from zero
    // in docset order.
    return new SResultEnumerator(_okQueryResponse, _okQueryResponse.GetDocSet().GetEnumerator(), _language, null);
  }

  public virtual IPTSSpellingCorrection[] getSpellingCorrections()
  {
    checkValid();
    return _spellingCorrections;
  }

  public virtual IPTSGroupInfo[] getGroups()
  {
    checkValid();
    return _groups;
  }

  public virtual IPTSGroupInfo getAllOthersGroup()
  {
    checkValid();
    return _allOthersGroup;
  }

  public virtual void clear()
  {
    // Validity is cleared first, so any accessor called after clear() throws instead of reaching
    // the freed response.
    _isValid = false;
    if (!(null == (Object)_okQueryResponse))
    {
      // The engine response is freed only once, because the reference is nulled just after and a
      // second clear() skips this call.
      _okQueryResponse.Free();
    }
    _session = null;
    _okSearch = null;
    _okQueryResponse = null;
    _completeQuery = null;
  }

  /// <summary>
  /// Ensures that the method on which this method is called is being called on a valid
  /// object, and throws appropriate exceptions otherwise.
  /// </summary>
  private void checkValid()
  {
    // Checking the references as well as the flag also catches the case where clear() has nulled
    // them.
    if (!_isValid || _okQueryResponse == null || null == (Object)_okSearch)
    {
      PTSearchHelper.ThrowException(new PTSException("Method called on an SQueryResponse object that is not in a valid state.  Be sure that clear() has not been called.",
          unchecked((int)0x80004005)), logger);
    }
  }

}

}
