using System;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.search
{

/// <summary>
/// SearchDaemon2 implementation of IPTSSpellingCorrection.
/// @see com.dalrilia.server.search.IPTSSpellingCorrection
/// </summary>
public class SSpellingCorrection : IPTSSpellingCorrection
{
  /// <summary>
  /// Stores get value of attribute originalToken.
  /// </summary>
  private String _originalToken;

  /// <summary>
  /// Stores get value of attribute correctedTokens.
  /// </summary>
  private String[] _correctedTokens;

  /// <summary>
  /// Stores get value of attribute correctionFrequencies.
  /// </summary>
  private int[] _correctionFrequencies;

  /// <summary>
  /// Package access constructor.
  /// </summary>
  /// <param name="originalToken">The unrecognized query term.</param>
  /// <param name="correctedTokens">The suggested spellings for originalToken.</param>
  /// <param name="correctionFrequencies">The number of times each suggestion appears relative
  ///  to the other suggested spellings.</param>
  public SSpellingCorrection(String originalToken, String[] correctedTokens, int[] correctionFrequencies)
  {
    // The arrays are stored as given and returned as the same references.
    _originalToken = originalToken;
    _correctedTokens = correctedTokens;
    _correctionFrequencies = correctionFrequencies;
  }

  /// <summary>
  /// Retrieves the unrecognized query term.
  /// </summary>
  public virtual String getOriginalToken()
  {
    return _originalToken;
  }

  /// <summary>
  /// Retrieves an array of suggested spellings for originalToken.
  /// </summary>
  public virtual String[] getCorrectedTokens()
  {
    return _correctedTokens;
  }

  /// <summary>
  /// Retrieves an integer array of frequencies corresponding to the words in 
  /// correctedTokens.  Each value indicates the number of times that suggested spelling
  /// appears relative to the other suggested spellings of the unrecognized word.
  /// </summary>
  public virtual int[] getCorrectionFrequencies()
  {
    // Entries are expected to line up with getCorrectedTokens by index.
    return _correctionFrequencies;
  }

}

}
