/*
 * Tests administrative search requests, each on a fresh SearchServerFixture: checkpoint create and
 * restore, and analysis of the query log. Add indexes one document titled "entry <id>". Count runs
 * a title term query logged with queryType "admin", the tag the log analysis later filters on.
 */
using System;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.search;
using Xunit;

namespace Dalrilia.Tests
{
	public class AdminTests
	{
		private static void Add(ISearchService s, ISearchConnection con, string id)
		{
			ISearchDocSet docs = s.CreateDocSet();
			docs.Add(id, "T").AddTokens("title", "entry " + id);
			s.CreateIndexRequest(con).Add(docs);
		}

		private static int Count(ISearchService s, ISearchConnection con, string text)
		{
			ISearchQueryRequest req = s.CreateQueryRequest(con, s.CreateTermQuery("title", text, "en"));
			req.AddLogInfo("queryType", "admin");
			return req.Execute().GetMatches();
		}

		[Fact]
		public void CheckpointRestoreTakesTheIndexBack()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchService s = f.Search;
				ISearchConnection con = f.Connect();
				ISearchCheckpointRequest cp = s.CreateCheckpointRequest(con);
				// Restoring before any checkpoint has been created must throw.
				Assert.Throws<OpenSearchCheckpointException>(() => cp.Restore());
				Add(s, con, "a");
				ISearchCheckpointResponse created = cp.Create();
				Assert.True(created.LastRequestSuccess());
				Assert.Equal(1, created.GetNumSuccessfulCreates());
				Add(s, con, "b");
				Assert.Equal(2, Count(s, con, "entry"));
				// Restore returns the index to its state at Create, so b, added afterwards,
				// disappears: 2 matches become 1, and only a is left.
				cp.Restore();
				Assert.Equal(1, Count(s, con, "entry"));
				Assert.Equal(1, cp.Status().GetNumSuccessfulRestores());
				Assert.Equal(1, Count(s, con, "a"));
			}
		}

		[Fact]
		public void LogAnalysisCountsTheLoggedQueriesOfTheDays()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchService s = f.Search;
				ISearchConnection con = f.Connect();
				Add(s, con, "a");
				Count(s, con, "entry");
				Count(s, con, "entry");
				Count(s, con, "missing");
				// Two "entry" queries give a frequency of 2, and "missing" is the zero-result
				// query. The three queries run today give the per-day maximum of 3. Only
				// yesterday's log file is expected to be reported missing.
				DateTime today = DateTime.Now, yesterday = today.AddDays(-1);
				ISearchLogAnalysisRequest req = s.CreateLogAnalysisRequest(con, yesterday.Year, yesterday.Month, yesterday.Day, today.Year, today.Month, today.Day);
				req.SetQueryTag("admin");
				ISearchLogAnalysisResponse r = req.Execute();
				Assert.Equal("title:entry", r.GetMostCommonQueries()[0]._queryString);
				Assert.Equal(2, r.GetMostCommonQueries()[0]._frequency);
				Assert.Equal("title:missing", r.GetMostCommonZeroResultsQueries()[0]._queryString);
				Assert.Equal(new[] { "query-" + yesterday.ToString("yyyyMMdd") + ".log" }, r.GetMissingLogs());
				Assert.Equal(3f, r.GetQueriesPerDayStats()._max);
			}
		}
	}
}
