/*
 * Tests best-bet mappings and search parameters, each on a fresh fixture. The first test indexes
 * two documents and defines two best-bet keywords in the "bestbets" namespace. It lists them by
 * target, combines one with a text query in a tagged OR, then deletes one keyword and checks that
 * it no longer matches. Keys collects the key field of each doc in a mapping response, in the
 * order returned.
 */
using System.Collections.Generic;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.search;
using Xunit;

namespace Dalrilia.Tests
{
	public class BestBetTests
	{
		private static List<string> Keys(ISearchQueryResponse r)
		{
			// Every returned element is cast to a best-bet doc to read its key field.
			ISearchMappingDocSet docs = (ISearchMappingDocSet)r.GetDocSet();
			List<string> keys = new List<string>();
			IXPEnumerator e = docs.GetEnumerator();
			while (e.MoveNext())
				keys.Add(((ISearchBestBetDoc)e.GetCurrent()).GetKeyField());
			return keys;
		}

		[Fact]
		public void BestBetsAreDefinedListedByTargetQueriedAndDeleted()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchService s = f.Search;
				ISearchConnection con = f.Connect();
				ISearchDocSet docs = s.CreateDocSet();
				docs.Add("1.5", "PTPORTAL").AddTokens("title", "Holiday policy");
				docs.Add("1.6", "PTPORTAL").AddTokens("title", "Expense policy");
				s.CreateIndexRequest(con).Add(docs);

				ISearchMappingDocSet bets = s.CreateMappingDocSet();
				ISearchBestBetDoc vacation = bets.AddBestBetDoc("vacation", "bestbets", "en");
				vacation.AddBestBetTarget("1.5", "PTPORTAL", 2);
				ISearchBestBetDoc money = bets.AddBestBetDoc("money", "bestbets", "en");
				money.AddBestBetTarget("1.6", "PTPORTAL", 2);
				// "money" points at both documents, so target 1.5 is listed under two keywords and
				// 1.6 under one.
				money.AddBestBetTarget("1.5", "PTPORTAL", 1);
				ISearchMappingIndexRequest mapIndex = s.CreateMappingIndexRequest(con);
				mapIndex.Define(bets);

				ISearchMappingQueryRequest list = s.CreateMappingQueryRequest(con);
				Assert.Equal(new[] { "money", "vacation" }, Keys(list.ListBestBetMappingsByTarget("1.5", "PTPORTAL", "bestbets")).ToArray());
				Assert.Equal(new[] { "money" }, Keys(list.ListBestBetMappingsByTarget("1.6", "PTPORTAL", "bestbets")).ToArray());
				// The same target in another namespace lists nothing.
				Assert.Empty(Keys(list.ListBestBetMappingsByTarget("1.6", "PTPORTAL", "other")));

				ISearchTaggedOrQuery q = s.CreateTaggedOrQuery();
				// The keyword is queried as "Money" although it was defined as "money", and still
				// matches 1.6.
				q.AddClause(s.CreateBestBetQuery("Money", "bestbets"), "bestbet");
				q.AddClause(s.CreateTermQuery("title", "policy", "en"), "text");
				ISearchQueryRequest req = s.CreateQueryRequest(con, q);
				ISearchDocSet hits = req.Execute().GetDocSet();
				// 1.6 is the money target and its title also contains "policy", so it carries both
				// tags in clause order.
				Assert.Equal(new[] { "bestbet", "text" }, hits.Get("1.6", "PTPORTAL").GetTags());

				ISearchMappingDocSet drop = s.CreateMappingDocSet();
				// Deletion names only the keyword, namespace and language; no targets are listed.
				drop.AddBestBetDoc("money", "bestbets", "en");
				mapIndex.Delete(drop);
				Assert.Equal(new[] { "vacation" }, Keys(list.ListBestBetMappingsByTarget("1.5", "PTPORTAL", "bestbets")).ToArray());
				Assert.Equal(0, s.CreateQueryRequest(con, s.CreateBestBetQuery("money", "bestbets")).Execute().GetMatches());
			}
		}

		[Fact]
		public void ParametersKeepToTheirHardLimits()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchService s = f.Search;
				ISearchConnection con = f.Connect();
				ISearchMappingDocSet set = s.CreateMappingDocSet();
				// A parameter doc that has not been defined reads back its default value.
				ISearchParameterDoc p = set.AddParameterDoc("maxresults", con);
				Assert.Equal(p.GetDefaultValue(), p.GetValue());
				// One past the hard maximum is refused as soon as it is set.
				Assert.Throws<OpenSearchRequestException>(() => p.SetValue(p.GetHardMax() + 1));
				p.SetValue(2);
				s.CreateMappingIndexRequest(con).Define(set);
				Assert.Equal(2, set.AddParameterDoc("maxresults", con).GetValue());
				// After Define, listing parameter mappings shows maxresults exactly once.
				Assert.Single(Keys(s.CreateMappingQueryRequest(con).ListMappings("parameter")).FindAll(k => k == "maxresults"));
			}
		}
	}
}
