/*
 * Tests the index requests of the search service, each on a fresh fixture. It covers add, update,
 * update-add-all, delete and delete-by-query, and that their transaction ids increase in the order
 * the requests ran. It also checks that duplicate adds and updates of missing documents are
 * refused, that conversion failures are reported per document, and that summaries of external
 * files are built. Ids runs a query with title as its only result field and returns the hit ids
 * sorted, so assertions do not depend on ranking.
 */
using System.Collections.Generic;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.search;
using Xunit;

namespace Dalrilia.Tests
{
	public class IndexingTests
	{
		private static List<string> Ids(ISearchService s, ISearchConnection con, ISearchQuery q)
		{
			ISearchQueryRequest req = s.CreateQueryRequest(con, q);
			req.AddResultField("title");
			IXPEnumerator e = req.Execute().GetDocSet().GetEnumerator();
			List<string> ids = new List<string>();
			while (e.MoveNext())
				ids.Add(((ISearchDoc)e.GetCurrent()).GetId());
			ids.Sort();
			return ids;
		}

		[Fact]
		public void AddUpdateDeleteAreSearchableInTransactionOrder()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchService s = f.Search;
				ISearchConnection con = f.Connect();
				ISearchIndexRequest index = s.CreateIndexRequest(con);

				ISearchDocSet docs = s.CreateDocSet();
				// 1.10 carries a title, a two-part ancestorNames phrase, PT51 = 10, and an
				// external HTML file for PT50 whose text is searchable once indexed.
				ISearchDoc a = docs.Add("1.10", "PTPORTAL");
				a.AddTokens("title", "Quarterly sales report", "en");
				a.AddPhrase("ancestorNames", "Finance", "en");
				// Adds "Reports" to the same field, so the quoted search box query "finance
				// reports" below finds 1.10.
				a.AppendPhrase("ancestorNames", "Reports");
				a.SetInt32NumericField("PT51", 10);
				a.AddExternalTokens("PT50", f.File("body.html", "<html><body><p>The <b>harvest</b> figures</p></body></html>"), "en");
				ISearchDoc b = docs.Add("1.11", "PTPORTAL");
				b.AddTokens("title", "Annual budget", "en");
				b.SetInt32NumericField("PT51", 11);
				ISearchIndexResponse added = index.Add(docs);
				Assert.Equal(2, added.GetNumDocuments());

				Assert.Equal(new[] { "1.10" }, Ids(s, con, s.CreateTermQuery("PT50", "harvest", "en")).ToArray());
				Assert.Equal(new[] { "1.10" }, Ids(s, con, s.CreateSearchBoxQuery("\"finance reports\"", "ancestorNames", "en")).ToArray());
				Assert.Equal(new[] { "1.11" }, Ids(s, con, s.CreateTermQuery("PT51", "11", "--")).ToArray());

				ISearchDocSet changes = s.CreateDocSet();
				changes.Add("1.11", "PTPORTAL").AddTokens("title", "Revised budget", "en");
				// Update changes only the title of 1.11. UpdateAddAll then replaces the title of
				// 1.10 and adds 1.12, which did not exist.
				ISearchIndexResponse updated = index.Update(changes);
				ISearchDocSet more = s.CreateDocSet();
				more.Add("1.12", "PTPORTAL").AddTokens("title", "Budget draft", "en");
				more.Add("1.10", "PTPORTAL").AddTokens("title", "Quarterly sales summary", "en");
				ISearchIndexResponse addAll = index.UpdateAddAll(more);
				// 1.11 ("Revised budget") and the new 1.12 ("Budget draft") both match "budget".
				Assert.Equal(new[] { "1.11", "1.12" }, Ids(s, con, s.CreateTermQuery("title", "budget", "en")).ToArray());
				// an update keeps the fields it does not name
				Assert.Equal(new[] { "1.11" }, Ids(s, con, s.CreateEqualsQuery("PT51", 11)).ToArray());
				Assert.Equal(new[] { "1.10" }, Ids(s, con, s.CreateTermQuery("title", "summary", "en")).ToArray());

				ISearchDocSet gone = s.CreateDocSet();
				gone.Add("1.12", "PTPORTAL");
				ISearchIndexResponse deleted = index.Delete(gone);
				// Removes 1.11, the only title containing "revised". With 1.12 already deleted by
				// key, only 1.10 still has a title.
				ISearchIndexResponse byQuery = index.DeleteByQuery(s.CreateTermQuery("title", "revised", "en"));
				Assert.Equal(1, byQuery.GetNumDocuments());
				Assert.Equal(new[] { "1.10" }, Ids(s, con, s.CreateFieldNameQuery("title")).ToArray());

				// Transaction ids of the five requests, in the order they ran; each must compare
				// strictly less than the next.
				ISearchTransactionID[] tids = { added.GetTransactionID(), updated.GetTransactionID(), addAll.GetTransactionID(), deleted.GetTransactionID(), byQuery.GetTransactionID() };
				for (int i = 1; i < tids.Length; i++)
					Assert.True(tids[i - 1].CompareTo(tids[i]) < 0, tids[i - 1] + " < " + tids[i]);
				Assert.True(byQuery.isSearchable(con, 5));
			}
		}

		[Fact]
		public void AddOfAnExistingAndUpdateOfAMissingDocumentAreRefused()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchService s = f.Search;
				ISearchIndexRequest index = s.CreateIndexRequest(f.Connect());
				ISearchDocSet docs = s.CreateDocSet();
				docs.Add("7", "T").AddTokens("title", "x");
				index.Add(docs);
				// Adding the same docset again fails because document 7 already exists.
				Assert.Throws<OpenSearchRequestException>(() => index.Add(docs));
				ISearchDocSet missing = s.CreateDocSet();
				missing.Add("8", "T").AddTokens("title", "y");
				Assert.Throws<OpenSearchRequestException>(() => index.Update(missing));
				// UpdateExisting drops documents the index does not have
				Assert.Equal(0, index.UpdateExisting(missing).GetNumDocuments());
			}
		}

		[Fact]
		public void DocumentsWhoseFileCannotBeReadFailConversionAndTheRestAreIndexed()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchService s = f.Search;
				ISearchConnection con = f.Connect();
				ISearchDocSet docs = s.CreateDocSet();
				docs.Add("ok", "T").AddExternalTokens("body", f.File("ok.txt", "plain words here"));
				// nothing.txt is never created and bin.dat contains a NUL byte; both are expected
				// to fail conversion.
				docs.Add("missing", "T").AddExternalTokens("body", f.Dir + "/nothing.txt");
				docs.Add("binary", "T").AddExternalTokens("body", f.File("bin.dat", "ab\0cd"));
				// The whole batch throws once. The exception carries the failed docs and the
				// batch's index response, in which only "ok" was indexed.
				OpenSearchConvertException e = Assert.ThrowsAny<OpenSearchConvertException>(() => s.CreateIndexRequest(con).Add(docs));
				List<string> failed = new List<string>();
				foreach (ISearchDoc d in e.GetFailedDocs())
					failed.Add(d.GetId());
				failed.Sort();
				Assert.Equal(new[] { "binary", "missing" }, failed.ToArray());
				Assert.Equal(1, e.GetIndexResponse().GetNumDocuments());
				// A null language is accepted for the term query.
				Assert.Equal(new[] { "ok" }, Ids(s, con, s.CreateTermQuery("body", "words", null)).ToArray());
			}
		}

		[Fact]
		public void SummarizeTakesTheFirstWordsOfAnExternalFileAndMaxBytesLimitsIt()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchService s = f.Search;
				ISearchDoc doc = s.CreateDocSet().Add("dummyDoc", "dummyType");
				doc.AddExternalTokens("externalField", f.File("a.txt", "one two three four five six"), "en");
				// A summary of 4 takes the first four words and also stores them in the "summary"
				// field.
				doc.Summarize("summary", "externalField", 4);
				Assert.Equal("one two three four", doc.GetSummary("externalField"));
				Assert.Equal("one two three four", doc.GetField("summary"));

				int before = s.GetMaxExternalFieldBytes();
				// With the limit at 7 bytes only "alpha b" of the file is read, although 10 words
				// were asked for. The old limit is restored in finally so later uses of s see it
				// again.
				s.SetMaxExternalFieldBytes(7);
				try
				{
					ISearchDoc d2 = s.CreateDocSet().Add("d2", "t");
					d2.AddExternalTokens("x", f.File("b.txt", "alpha beta gamma"));
					d2.Summarize("s", "x", 10);
					Assert.Equal("alpha b", d2.GetSummary("x"));
				}
				finally
				{
					s.SetMaxExternalFieldBytes(before);
				}
				ISearchDoc none = s.CreateDocSet().Add("d3", "t");
				none.AddExternalTokens("x", f.Dir + "/absent.txt");
				// A missing external file fails only when Summarize reads it, not at
				// AddExternalTokens.
				Assert.Throws<OpenSearchTokenizerException>(() => none.Summarize("s", "x", 3));
			}
		}
	}
}
