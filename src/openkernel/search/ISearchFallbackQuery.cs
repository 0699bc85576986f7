/*
 * A search-box query that adds a FALL_BACK_STRATEGY_ code and separate phrase, near and AND
 * weights.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchFallbackQuery : ISearchSearchBoxQuery
{
   void SetFallbackStrategy(int fallbackStrategy);

   int GetFallbackStrategy();

   void SetPhraseWeight(float phraseWeight);
   void SetNearWeight(float nearWeight);
   void SetAndWeight(float andWeight);
}             
}
