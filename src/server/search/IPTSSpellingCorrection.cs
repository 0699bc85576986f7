/*
 * An original token with arrays of corrected tokens and correction frequencies.
 */
namespace com.dalrilia.server.search
{
    public interface IPTSSpellingCorrection
    {
        string getOriginalToken();
        string[] getCorrectedTokens();
        int[] getCorrectionFrequencies();
    }
}
