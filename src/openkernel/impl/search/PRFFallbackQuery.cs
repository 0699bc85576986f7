using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Search box text read from the strictest to the loosest: as a phrase, near, all words, any word; the
	/// strategy decides whether the readings are weighted or tagged on the hits.
	/// </summary>
	public class PRFFallbackQuery : PRFSearchBoxQuery, ISearchFallbackQuery
	{
		public PRFFallbackQuery(String userQuery, String searchField, String queryLanguage)
			: base(new IRFFallbackQuery(userQuery, searchField, queryLanguage == "--" ? null : queryLanguage))
		{
		}

		private IRFFallbackQuery Fallback { get { return (IRFFallbackQuery)_peer; } }

		public virtual void SetFallbackStrategy(int fallbackStrategy) { Fallback.SetFallbackStrategy(fallbackStrategy); }
		public virtual int GetFallbackStrategy() { return Fallback.GetFallbackStrategy(); }
		public virtual void SetPhraseWeight(float phraseWeight) { Fallback.SetPhraseWeight(phraseWeight); }
		public virtual void SetNearWeight(float nearWeight) { Fallback.SetNearWeight(nearWeight); }
		public virtual void SetAndWeight(float andWeight) { Fallback.SetAndWeight(andWeight); }
	}
}
