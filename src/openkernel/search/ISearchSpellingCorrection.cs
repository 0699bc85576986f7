/*
 * One original token, its corrected tokens, and an int array of frequencies.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchSpellingCorrection
{
  string GetOriginalToken();

  string[] GetCorrectedTokens();

  int[] GetCorrectionFrequencies();
}             
}
