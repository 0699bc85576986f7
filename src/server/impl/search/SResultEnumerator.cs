using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search.exceptions;

namespace com.dalrilia.server.impl.search
{

/// <summary>
/// Enumerator for SResult objects.
/// </summary>
public class SResultEnumerator : IXPEnumerator
{
  private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(SResultEnumerator));

  /// <summary>
  /// The enumerator to use for the underlying OpenKernel search response object.
  /// </summary>
  private IXPEnumerator _docSetEnumerator;

  /// <summary>
  /// The search response object.
  /// </summary>
  private ISearchQueryResponse _response;

  /// <summary>
  /// The language code to be passed to SearchWorks in order to obtain field values.
  /// Not null.
  /// </summary>
  private String _language;

  /// <summary>
  /// An array of ranks at which results should be returned.  If _ranks is null, 
  /// all results are returned.  If _ranks is an array of size 0, no results are returned.
  /// Otherwise, the results at the specified ranks are returned.  (The ranks in _ranks are
  /// assumed to be in increasing order.)    
  /// </summary>
  private int[] _ranks;

  /// <summary>
  /// The rank of the result which should be returned by the next call to GetCurrent().
  /// If MoveNext() has not been called yet, the value of _index is -1.  If there are no
  /// more results, the value of _index is _ranks.Length.  Otherwise, 0 &lt;= _index &lt;
  /// _ranks.Length.
  /// </summary>
  private int _index;

  /// <summary>
  /// Creates an enumerator for the given doc set.  response and enumerator must be non-null.
  /// If ranks is null, every document from the doc set will be returned by this enumerator.
  /// Otherwise, ranks must be in increasing order.  It specifies the ranks of the documents
  /// to be returned by this enumerator.
  /// </summary>
  /// <param name="response">The search response of interest.</param>
  /// <param name="enumerator">An enumerator for the docset of the search response.</param>
  /// <param name="language">The language code to be passed to SearchWorks in order to obtain field values.
  ///    Not null.</param>
  /// <param name="ranks">Null or an array of ranks at which results should be returned.</param>
  public SResultEnumerator(ISearchQueryResponse response, IXPEnumerator enumerator, String language, int[] ranks)
  {
    if (response == null || null == (Object)enumerator)
    {
      PTSearchHelper.ThrowException(new PTSException("Internal error: response or enumerator is null in SResultEnumerator constructor",
        unchecked((int)0x80004005)), logger);
    }

    _response = response;
    _docSetEnumerator = enumerator;
    _language = language;
    _ranks = ranks;

    // -1 marks the position before the first MoveNext, which GetCurrent rejects.
    _index = -1;
  }

  /// <summary>
  /// Returns the current object in the collection, or throws an exception
  /// if the current position is invalid.  Returns null if the current position 
  /// is valid but is no longer a result (i.e., the advancement has gone beyond
  /// the results the collection can supply).
  /// </summary>
  /// <returns> An SResult object corresponding to the result at position _index.</returns>
  /// <exception cref="XPException"> if the current position is invalid.</exception>
  public virtual Object GetCurrent()
  {
    if (_index < 0)
    {
      throw new XPException("Enumerator is positioned before the beginning of the collection.");
    }

    Object doc = _docSetEnumerator.GetCurrent();
    if (null == doc)
    {
      return null;
    }

    // Without a rank array the rank is the position in the docset; with one, it is the rank stored
    // at that position.
    int rank = _index;
    if (null != _ranks)
    {
      // Past the end of the rank array, null is returned instead of a result.
      if (_index >= _ranks.Length)
      {
        return null;
      }
      rank = _ranks[_index];
    }
    
    return new SResult((ISearchDoc)doc, _response, _language, rank);
  }

  /// <summary>
  /// Moves to the next position in the enumerator, returning False if the enumerator has
  /// advanced past the end of the collection.  It must be called before the first call to
  /// GetCurrent() is made.
  /// </summary>
  /// <returns>False if the enumerator has advanced past the end of the collection, True otherwise</returns>
  public virtual bool MoveNext()
  {
    if (null == _ranks)
    {
      // ranks is not specified, so move to the next position in the docset.
      bool result = _docSetEnumerator.MoveNext();
      if (result)
      {
        // The index advances only on success, so after the end it stays at the last valid
        // position.
        _index++;
      }
      return result;
    }

    // Otherwise, move to the desired position, if possible.
    if (0 == _ranks.Length)
    {
      return false;
    }

    // At the last rank, the index is moved to _ranks.Length, which GetCurrent treats as past the
    // end.
    if (_index >= _ranks.Length - 1)
    {
      _index = _ranks.Length;
      return false;
    }

    int numStepsToAdvance = 0;
    if (-1 == _index)
    {
      // From the start, reaching rank r takes r + 1 steps. For ranks {2, 5}: 3 steps to rank 2,
      // then 3 more to rank 5.
      numStepsToAdvance = _ranks[0] + 1;
    }
    else
    {
      // The ranks must increase, or this difference is zero or negative and the loop does not
      // advance.
      numStepsToAdvance = _ranks[(_index + 1)] - _ranks[_index];
    }

    for (int j = 0; j < numStepsToAdvance; j++)
    {
      // The docset running out before the target rank means the ranks exceed the docset size.
      if (!_docSetEnumerator.MoveNext())
      {
        PTSearchHelper.ThrowException(new PTSException("Internal error: inconsistency between _docSetEnumerator and _ranks: " +
            "j=" + j + " numStepsToAdvance=" + numStepsToAdvance + " _index=" + _index +
            " _ranks[_index]=" + _ranks[_index] + " _ranks[_index+1]=" + _ranks[_index + 1],
          unchecked((int)0x80004005)), logger);
      }
    }

    _index++;
    return true;
  }

}

}
