/*
 * Builds a search query from the subclass's unmodified query and then optionally wraps it with
 * spell correction, thesaurus expansion and a best-bet clause. Callers set these options through
 * useSpellCorrection, useThesaurus and useBestBets before calling getOKQuery. Each wrapper applies
 * only when the caller's flag and a server configuration value both allow it. usesTaggedOr repeats
 * the best-bet test so callers can learn whether the result is a tagged OR query.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search;

namespace com.dalrilia.server.impl.search
{
public abstract class AModifiableQuery : IPTSModifiableQuery
{
  protected InternalSession _session;
  private bool _useSpellCorrection = false;
  private bool _useThesaurus = false;
 
  /// <summary>
  /// Null means no best bets.
  /// </summary>
  private string _bestBetTrigger = null;
    
  protected AModifiableQuery(InternalSession session)
  {
    _session = session;
  }

  public virtual void useSpellCorrection()
  {
    _useSpellCorrection = true;
  }

  public virtual void useThesaurus()
  {
    _useThesaurus = true;
  }

  public virtual void useBestBets(string trigger)
  {
    _bestBetTrigger = trigger;
    // An empty trigger becomes null, so later checks only need to test for null; "" adds no
    // best-bet clause.
    if(_bestBetTrigger!=null && 0==_bestBetTrigger.Length)
      _bestBetTrigger = null;
  }

  public virtual ISearchQuery getOKQuery(ISearchService okSearch, string language, bool isRelevanceRanked)
  {
    //check the server configuration for whether or not spell correction and thesaurus are enabled:
    int spellCorrectionEnabled = PTSearchHelper.GetServerConfigParameterAsInt(_session, 31, 0);
    int queryWildcardsEnabled = PTSearchHelper.GetServerConfigParameterAsInt(_session, 72, 1);
		bool thesaurusEnabled = false;
    if(0!=spellCorrectionEnabled)
      thesaurusEnabled = true;
    bool spellCorrectionEnabled2 = true;
    if(0==queryWildcardsEnabled)
      spellCorrectionEnabled2 = false;

    // The wrappers nest in order: spell correction, then thesaurus around that, then the best-bet
    // OR on top.
    ISearchQuery orig = getUnmodifiedOKQuery(okSearch,language,isRelevanceRanked);

    //first do the spell correction, if desired:
    if(spellCorrectionEnabled2 && _useSpellCorrection)
      orig = okSearch.CreateSpellCorrectedQuery(orig);

    //then do thesaurus expansion, if desired
    if(thesaurusEnabled && _useThesaurus)
      orig = okSearch.CreateThesaurusQuery(orig);

    //do best bets, if desired:
    if(null!=_bestBetTrigger && -1==XPStringUtility.IndexOf(_bestBetTrigger,"*"))
		{
      // A trigger containing "*" skips this; "sales" adds the clause, "sal*" does not.
      ISearchQuery bestBet = new BestBetQuery(_session, _bestBetTrigger).getOKQuery(okSearch, language, isRelevanceRanked);
			ISearchTaggedOrQuery taggedOr = okSearch.CreateTaggedOrQuery();
			taggedOr.AddClause(bestBet,"bestbet");
      taggedOr.AddClause(orig);
			orig = taggedOr;
    }

    return orig;
  }

  public bool usesTaggedOr()
  {
    // This must match the test in getOKQuery, or it would report a tagged OR query that getOKQuery
    // never built.
    if(null!=_bestBetTrigger && -1==XPStringUtility.IndexOf(_bestBetTrigger,"*"))
      return true;
    return unmodifiedQueryUsesTaggedOr();
  }

  public abstract ISearchQuery getUnmodifiedOKQuery(ISearchService okSearch, string language, bool isRelevanceRanked);
  public abstract bool unmodifiedQueryUsesTaggedOr();

}
}
