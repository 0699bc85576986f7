/*
 * Tests profiling: a profile query holds clauses numbered by the order they were added, and
 * ProfileExisting reports which clauses each supplied document satisfies without adding the
 * documents to the index.
 */
using com.dalrilia.openkernel.search;
using Xunit;

namespace Dalrilia.Tests
{
	public class ProfileTests
	{
		[Fact]
		public void ProfileQueriesAreMatchedAgainstDocumentsWithoutIndexingThem()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchService s = f.Search;
				ISearchProfileQuery profile = s.CreateProfileQuery();
				ISearchBooleanQuery cards = s.CreateAndQuery();
				cards.AddClause(s.CreateTermQuery("@type", "PTPORTAL", "en"));
				cards.AddClause(s.CreateTermQuery("title", "budget", "en"));
				profile.AddClause(cards);
				// Clause 1; document 1.1 has PT51 exactly 100 and matches it, so with the flag
				// true the bound is inclusive.
				profile.AddClause(s.CreateGreaterThanQuery("PT51", 100, true));
				Assert.Equal(2, profile.GetTagCount());

				ISearchDocSet docs = s.CreateDocSet();
				ISearchDoc a = docs.Add("1.1", "PTPORTAL");
				a.AddTokens("title", "Budget 2024");
				a.SetInt32NumericField("PT51", 100);
				ISearchDoc b = docs.Add("1.2", "PTPORTAL");
				b.AddTokens("title", "Travel");
				b.SetInt32NumericField("PT51", 5);
				ISearchConnection con = f.Connect();
				ISearchProfileResponse r = s.CreateIndexRequest(con).ProfileExisting(docs, profile);

				Assert.Equal(2, r.GetTotal());
				Assert.True(r.MatchedQuery("1.1", "PTPORTAL", 0));
				Assert.True(r.MatchedQuery("1.1", "PTPORTAL", 1));
				// 1.2, titled "Travel" with PT51 = 5, matches neither clause.
				Assert.False(r.MatchedQuery("1.2", "PTPORTAL", 0));
				Assert.False(r.MatchedQuery("1.2", "PTPORTAL", 1));
				// Nothing was indexed, so a normal query for "budget" finds no document.
				Assert.Equal(0, s.CreateQueryRequest(con, s.CreateTermQuery("title", "budget", "en")).Execute().GetMatches());
			}
		}
	}
}
