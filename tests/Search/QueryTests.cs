/*
 * Tests query building and result handling against four documents. Indexed creates a fresh
 * fixture, indexes the rows with PT60 set to half of PT51, and hands the fixture to the caller to
 * dispose. Run executes a query asking for title and PT51 as result fields, and lets the caller
 * adjust the request first. Ids reads hit ids in returned order, and Sorted joins them sorted with
 * commas so set comparisons ignore ranking.
 */
using System.Collections.Generic;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.search;
using Xunit;

namespace Dalrilia.Tests
{
	public class QueryTests
	{
		private static SearchServerFixture Indexed()
		{
			SearchServerFixture f = new SearchServerFixture();
			ISearchService s = f.Search;
			ISearchDocSet docs = s.CreateDocSet();
			string[][] rows =
			{
				new[] { "1", "PTPORTAL", "Apple harvest report", "fruit", "5" },
				new[] { "2", "PTPORTAL", "Banana import figures for the harvest season", "fruit", "12" },
				new[] { "3", "PTPORTAL", "Cherry tree care guide", "garden", "7" },
				new[] { "4", "PTCONTENT", "Harvest festival programme", "events", "20" },
			};
			foreach (string[] r in rows)
			{
				ISearchDoc d = docs.Add(r[0], r[1]);
				d.AddTokens("title", r[2], "en");
				d.AddTokens("subtype", r[3], "--");
				d.SetInt32NumericField("PT51", int.Parse(r[4]));
				// PT60 is 2.5, 6, 3.5 and 10 for ids 1 to 4.
				d.SetFloatNumericField("PT60", int.Parse(r[4]) / 2f);
			}
			s.CreateIndexRequest(f.Connect()).Add(docs);
			return f;
		}

		private static ISearchQueryResponse Run(SearchServerFixture f, ISearchQuery q, System.Action<ISearchQueryRequest> setup = null)
		{
			ISearchQueryRequest req = f.Search.CreateQueryRequest(f.Connect(), q);
			req.AddResultField("title");
			req.AddResultField("PT51");
			if (setup != null)
				setup(req);
			return req.Execute();
		}

		private static List<string> Ids(ISearchQueryResponse r)
		{
			List<string> ids = new List<string>();
			IXPEnumerator e = r.GetDocSet().GetEnumerator();
			while (e.MoveNext())
				ids.Add(((ISearchDoc)e.GetCurrent()).GetId());
			return ids;
		}

		private static string Sorted(ISearchQueryResponse r)
		{
			List<string> ids = Ids(r);
			ids.Sort();
			return string.Join(",", ids);
		}

		[Fact]
		public void StructuredQueriesSelectAndOrderTheDocuments()
		{
			using (SearchServerFixture f = Indexed())
			{
				ISearchService s = f.Search;
				ISearchBooleanQuery and = s.CreateAndQuery();
				and.AddClause(s.CreateTermQuery("@type", "PTPORTAL", "--"));
				and.AddClause(s.CreateTermQuery("subtype", "fruit", "--"));
				// Built here but used only in the OR below, not in the AND.
				ISearchQuery range = s.CreateRangeQuery("PT51", 5, true, 20, false);
				and.AddClause(s.CreateNotQuery(s.CreateKeyQuery("2", "PTPORTAL", "en")));
				// The AND keeps PTPORTAL fruit documents (1 and 2) and excludes 2 by key, leaving
				// 1.
				Assert.Equal("1", Sorted(Run(f, and)));

				ISearchBooleanQuery or = s.CreateOrQuery();
				or.AddClause(s.CreateEntireFieldQuery("title", "cherry  TREE care guide", "en"));
				or.AddClause(range);
				// Expected 2,3,4: document 3 comes through the entire-field clause, which differs
				// from its title only in case and spacing, and the others come from the PT51
				// range.
				Assert.Equal("2,3,4", Sorted(Run(f, or)));
				// PT51 <= 7 with the flag true gives 1 (5) and 3 (7). In the next line, PT60 > 6.0
				// with false excludes document 2's exact 6 and leaves 4 (10).
				Assert.Equal("1,3", Sorted(Run(f, s.CreateLessThanQuery("PT51", 7, true))));
				Assert.Equal("4", Sorted(Run(f, s.CreateGreaterThanQuery("PT60", 6.0f, false))));
				Assert.Equal("2", Sorted(Run(f, s.CreateEqualsQuery("PT51", 12))));
				// Every document has a PT51 field, so all four match.
				Assert.Equal("1,2,3,4", Sorted(Run(f, s.CreateFieldNameQuery("PT51"))));

				ISearchQuery all = s.CreateFieldNameQuery("title");
				// Ordered by PT51 with false: 4 (20), 2 (12), 3 (7), 1 (5). Bounds 2 to 3 select
				// the second and third hits, ids 2 and 3. Matches still counts all 4, and GetFirst
				// reports the lower bound.
				all.SetOrderBy("PT51", false);
				ISearchQueryResponse page = Run(f, all, r => { r.SetResultLowerBound(2); r.SetResultUpperBound(3); });
				Assert.Equal(new[] { "2", "3" }, Ids(page).ToArray());
				Assert.Equal(4, page.GetMatches());
				Assert.Equal(2, page.GetFirst());
				ISearchDoc top = page.GetDocSet().Get("2", "PTPORTAL");
				Assert.Equal("Banana import figures for the harvest season", top.GetField("title"));
				Assert.Equal(12, top.GetInt32NumericField("PT51"));
				// subtype was not asked for as a result field, so it is absent; title and PT51
				// were asked for.
				Assert.Null(top.GetField("subtype"));

				ISearchQueryRequest lex = s.CreateQueryRequest(f.Connect(), s.CreateFieldNameQuery("title"));
				lex.SetLexicographicalOrderBy("title", "en", 1, true);
				// Titles begin Apple, Banana, Cherry and Harvest, so alphabetical order gives 1,
				// 2, 3, 4.
				Assert.Equal(new[] { "1", "2", "3", "4" }, Ids(lex.Execute()).ToArray());
			}
		}

		[Fact]
		public void TaggedOrPutsTheClauseTagsOnTheHits()
		{
			using (SearchServerFixture f = Indexed())
			{
				ISearchService s = f.Search;
				ISearchTaggedOrQuery tagged = s.CreateTaggedOrQuery();
				tagged.AddClause(s.CreateKeyQuery("3", "PTPORTAL", "en"), "bb0");
				tagged.AddClause(s.CreateTermQuery("title", "harvest", "en"), "text");
				// This clause has no tag, so 4 carries only "text", from the Harvest in its title;
				// 3 has no harvest and gets only "bb0".
				tagged.AddClause(s.CreateKeyQuery("4", "PTCONTENT", "en"));
				ISearchDocSet docs = Run(f, tagged).GetDocSet();
				Assert.Equal(4, docs.Size());
				Assert.Equal(new[] { "bb0" }, docs.Get("3", "PTPORTAL").GetTags());
				Assert.Equal(new[] { "text" }, docs.Get("1", "PTPORTAL").GetTags());
				Assert.Equal(new[] { "text" }, docs.Get("4", "PTCONTENT").GetTags());
			}
		}

		[Fact]
		public void SearchBoxTextIsParsedInEachModeAndBadTextThrows()
		{
			using (SearchServerFixture f = Indexed())
			{
				ISearchService s = f.Search;
				ISearchSearchBoxQuery internet = s.CreateSearchBoxQuery("harvest -festival \"apple harvest\"", "title", "en");
				Assert.Equal(OpenSearchConstants.INTERNET_STYLE_MODE, internet.GetParseMode());
				// 2 lacks the phrase "apple harvest" and 4 contains "festival", leaving 1.
				Assert.Equal("1", Sorted(Run(f, internet)));

				ISearchSearchBoxQuery ops = s.CreateSearchBoxQuery("(cherry OR banana) AND NOT import", "title", "en");
				ops.SetParseMode(OpenSearchConstants.QUERY_OPERATORS_MODE);
				// (cherry OR banana) gives 2 and 3; NOT import removes 2, whose title contains
				// "import".
				Assert.Equal("3", Sorted(Run(f, ops)));

				ISearchSearchBoxQuery words = s.CreateSearchBoxQuery("cherry banana AND", "title", "en");
				words.SetParseMode(OpenSearchConstants.BAG_OF_WORDS_MODE);
				// AND is taken as a plain word here; cherry and banana match 3 and 2.
				Assert.Equal("2,3", Sorted(Run(f, words)));

				// Each unclosed parenthesis, dangling operator, open quote or stray parenthesis
				// throws when the query string is produced, not when the query is created.
				foreach (string bad in new[] { "(cherry OR banana", "cherry OR", "\"apple harvest", "apple )" })
				{
					ISearchSearchBoxQuery q = s.CreateSearchBoxQuery(bad, "title", "en");
					q.SetParseMode(OpenSearchConstants.QUERY_OPERATORS_MODE);
					Assert.Throws<OpenSearchSyntaxException>(() => q.GetQueryString());
				}
				// The default mode rejects the open quote too. Bag of words ignores it and matches
				// every title with apple or harvest: 1, 2 and 4.
				ISearchSearchBoxQuery unbalanced = s.CreateSearchBoxQuery("\"apple harvest", "title", "en");
				Assert.Throws<OpenSearchSyntaxException>(() => unbalanced.GetQueryString());
				unbalanced.SetParseMode(OpenSearchConstants.BAG_OF_WORDS_MODE);
				Assert.Equal("1,2,4", Sorted(Run(f, unbalanced)));

				ISearchSearchBoxQuery fielded = s.CreateSearchBoxQuery("kind:garden", "title", "en");
				// kind is made an alias for the subtype field, so "kind:garden" finds 3.
				fielded.SetFieldAliases("kind", new[] { "subtype" });
				Assert.Equal("3", Sorted(Run(f, fielded)));
			}
		}

		[Fact]
		public void FallbackRanksThePhraseFirstAndTagsTheReadings()
		{
			using (SearchServerFixture f = Indexed())
			{
				ISearchService s = f.Search;
				// "harvest report" occurs as a phrase only in 1, which ranks first. 2 and 4 match
				// only "harvest", for three hits in all.
				ISearchFallbackQuery weighted = s.CreateFallbackQuery("harvest report", "title", "en");
				List<string> ids = Ids(Run(f, weighted));
				Assert.Equal("1", ids[0]);
				Assert.Equal(3, ids.Count);

				ISearchFallbackQuery tagged = s.CreateFallbackQuery("harvest report", "title", "en");
				tagged.SetFallbackStrategy(OpenSearchConstants.FALL_BACK_STRATEGY_TAGGED_OR);
				ISearchDocSet docs = Run(f, tagged).GetDocSet();
				// Each hit is tagged with every reading it satisfies: 1 satisfies all four, and 2
				// only the OR.
				Assert.Equal(new[] { "phrase", "near", "and", "or" }, docs.Get("1", "PTPORTAL").GetTags());
				Assert.Equal(new[] { "or" }, docs.Get("2", "PTPORTAL").GetTags());
			}
		}

		[Fact]
		public void SpellingAndThesaurusWidenTheQuery()
		{
			using (SearchServerFixture f = Indexed())
			{
				ISearchService s = f.Search;
				ISearchQueryResponse plain = Run(f, s.CreateTermQuery("title", "harvset", "en"));
				Assert.Equal(0, plain.GetMatches());
				// A plain query returns null corrections, not an empty array.
				Assert.Null(plain.GetSpellingCorrections());
				ISearchQueryResponse spelled = Run(f, s.CreateSpellCorrectedQuery(s.CreateTermQuery("title", "harvset", "en")));
				Assert.Equal("1,2,4", Sorted(spelled));
				ISearchSpellingCorrection c = spelled.GetSpellingCorrections()[0];
				Assert.Equal("harvset", c.GetOriginalToken());
				Assert.Equal("harvest", c.GetCorrectedTokens()[0]);
				// 3 matches the three titles containing "harvest": 1, 2 and 4.
				Assert.Equal(3, c.GetCorrectionFrequencies()[0]);

				ISearchMappingDocSet aliases = s.CreateMappingDocSet();
				aliases.AddAliasDoc("orchard", "ns").AddAliasTarget("cherry");
				s.CreateMappingIndexRequest(f.Connect()).Define(aliases);
				// The orchard-to-cherry alias applies only through a thesaurus query; a plain term
				// query finds nothing.
				Assert.Equal(0, Run(f, s.CreateTermQuery("title", "orchard", "en")).GetMatches());
				Assert.Equal("3", Sorted(Run(f, s.CreateThesaurusQuery(s.CreateTermQuery("title", "orchard", "en")))));
				// The norm query matches "harvests" to the "harvest" in titles 1, 2 and 4.
				Assert.Equal("1,2,4", Sorted(Run(f, s.CreateNormQuery(s.CreateTermQuery("title", "harvests", "en")))));
			}
		}

		[Fact]
		public void KwicWindowsHighlightTheHitsAndAnalysesGroupTheResults()
		{
			using (SearchServerFixture f = Indexed())
			{
				ISearchService s = f.Search;
				ISearchGroupingAnalysis rollup = s.CreateRollupAnalysis("subtype", 5);
				ISearchSearchBoxQuery q = s.CreateSearchBoxQuery("harvest", "title", "en");
				// The query matches three titles (1, 2, 4), but upper bound 2 prints only two
				// hits; KWICs and the subtype rollup are requested too.
				ISearchQueryResponse r = Run(f, q, req => { req.ShowKWICs(4); req.AddAnalysis(rollup); req.SetResultUpperBound(2); });

				// Either 2 or 1 may be among the two printed hits, depending on ranking.
				ISearchDoc banana = r.GetDocSet().Get("2", "PTPORTAL") ?? r.GetDocSet().Get("1", "PTPORTAL");
				IXPEnumerator kwics = r.GetKWICSet(banana).GetKWICsForField("title");
				Assert.True(kwics.MoveNext());
				ISearchKWIC kwic = (ISearchKWIC)kwics.GetCurrent();
				kwic.SetHighlightTags("<b>", "</b>");
				Assert.Contains("<b>harvest</b>", kwic.GetContextWindow().GetContextString());
				Assert.Equal(new[] { "harvest" }, kwic.GetTokens());
				// "harvest" occurs once in the title, so there is exactly one KWIC.
				Assert.False(kwics.MoveNext());

				ISearchAnalysisGroup[] groups = r.GetAnalysisResults(rollup);
				// The matches group into fruit (1 and 2) and events (4). Fruit comes first, and
				// its total is the string "2".
				Assert.Equal(2, groups.Length);
				Assert.Equal("fruit", groups[0].GetLabel());
				Assert.Equal("2", groups[0].GetTotal());
				Assert.Equal("events", groups[1].GetLabel());
				Assert.Equal("0", r.GetNumUncategorizedForAnalysis(rollup));
				// The printed counts per group add up to the two printed hits, none of them
				// outside a group.
				int printed = r.GetNumPrintedDocsInGroup(groups[0]) + r.GetNumPrintedDocsInGroup(groups[1]);
				Assert.Equal(2, printed);
				Assert.Equal(0, r.GetNumPrintedDocsNotInAnyGroup());
				Assert.Equal(3, r.GetMatches());
				// Runs the fruit group's own query with an empty setup and counts the
				// comma-separated ids, expecting 2.
				Assert.Equal("2", Sorted(Run(f, groups[0].GetQuery(), req => { })).Split(',').Length.ToString());
			}
		}
	}
}
