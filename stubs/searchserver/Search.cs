// Stand-in search server: runs queries and builds the answer (bounds, ordering, result fields, tags, keyword-in-context windows, groupings, spelling).
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Util;

namespace searchserver
{
	public partial class SearchIndex
	{
		private XElement Query(XElement req, string client)
		{
			CheckState(false);
			Stopwatch watch = Stopwatch.StartNew();
			XElement opts = req.Element("opts");
			XElement root = req.Element("q").Elements().First();
			_docsSearch.MaybeRefreshBlocking();
			IndexSearcher s = _docsSearch.Acquire();
			try
			{
				QueryBuilder qb = new QueryBuilder(this, s.IndexReader, opts);
				Query query = qb.Build(root);
				int lower = Math.Max(1, (int?)opts.Attribute("lower") ?? 1);
				int upper = Math.Min((int?)opts.Attribute("upper") ?? int.MaxValue, lower - 1 + (int)Math.Min(int.MaxValue, ParamValue("maxresults")));
				int timeout = (int?)opts.Attribute("timeout") ?? 0;

				bool timedOut = false;
				int numHits = Math.Max(1, s.IndexReader.MaxDoc);
				Sort sort = SortOf(root, opts);
				ITopDocsCollector collector = sort == null ? (ITopDocsCollector)TopScoreDocCollector.Create(numHits, true)
					: TopFieldCollector.Create(sort, numHits, false, true, false, true);
				try
				{
					ICollector c = timeout > 0 ? new TimeLimitingCollector(collector, TimeLimitingCollector.GlobalCounter, timeout * 1000L) : (ICollector)collector;
					s.Search(query, c);
				}
				catch (TimeLimitingCollector.TimeExceededException)
				{
					timedOut = true;
				}
				TopDocs all = collector.GetTopDocs();
				ScoreDoc[] hits = all.ScoreDocs;
				Dictionary<int, int> firstClause;
				Dictionary<int, List<string>> tags = Tags(s, qb, hits, out firstClause);
				if (sort == null && qb.Tagged.Count > 0)
					hits = InClauseOrder(firstClause, hits);
				int total = timedOut ? hits.Length : all.TotalHits;

				List<string> fields = opts.Elements("field").Select(f => f.Value).ToList();
				int kwic = (int?)opts.Attribute("kwic") ?? 0;
				int maxTerms = (int?)opts.Attribute("maxterms") ?? int.MaxValue;
				XElement reply = new XElement("ok");
				List<int> returned = new List<int>();
				for (int rank = lower; rank <= upper && rank <= hits.Length; rank++)
				{
					ScoreDoc sd = hits[rank - 1];
					returned.Add(sd.Doc);
					XElement src = XElement.Parse(s.Doc(sd.Doc).Get(SRC));
					XElement doc = new XElement("doc", src.Attribute("id"), src.Attribute("type"),
						new XAttribute("score", (float.IsNaN(sd.Score) ? 0f : sd.Score).ToString("R", CultureInfo.InvariantCulture)), new XAttribute("node", _nodeName),
						src.Elements("f").Where(f => fields.Contains((string)f.Attribute("name"))));
					List<string> t;
					if (tags.TryGetValue(sd.Doc, out t))
						foreach (string tag in t)
							doc.Add(new XElement("tag", tag));
					if (kwic > 0)
						doc.Add(Kwics(src, qb, kwic, maxTerms));
					reply.Add(doc);
				}
				foreach (XElement a in opts.Elements("analysis"))
					reply.Add(Analyze(a, s, qb, hits, returned, timedOut));
				reply.Add(qb.Spelling);
				double seconds = watch.Elapsed.TotalSeconds;
				reply.Add(new XAttribute("total", total), new XAttribute("matches", total), new XAttribute("first", lower),
					new XAttribute("last", lower + returned.Count - 1), new XAttribute("timedout", timedOut ? 1 : 0), new XAttribute("partial", timedOut ? 1 : 0),
					new XAttribute("maxexp", 0), new XAttribute("duration", seconds.ToString("R", CultureInfo.InvariantCulture)),
					new XAttribute("client", client ?? ""), new XAttribute("steps", qb.Steps));
				LogQuery((string)req.Attribute("qs"), opts, total, seconds);
				return reply;
			}
			finally
			{
				_docsSearch.Release(s);
			}
		}

		/// <summary>Order of the hits: the request's lexical order, the query's field order, or relevance.</summary>
		private Sort SortOf(XElement root, XElement opts)
		{
			string lex = (string)opts.Attribute("lexorder");
			if (lex != null)
				return new Sort(new SortField("~" + lex, SortFieldType.STRING, (string)opts.Attribute("lexasc") == "0"), SortField.FIELD_SCORE);
			string field = (string)root.Attribute("orderby");
			if (field == null)
				return null;
			bool reverse = (string)root.Attribute("asc") == "0";
			string kind = NumericKind(field);
			string def = (string)root.Attribute("orderdefault");
			SortField sf;
			if (kind == "i")
			{
				sf = new SortField(field, SortFieldType.INT32, reverse);
				if (def != null) sf.SetMissingValue((int)float.Parse(def, CultureInfo.InvariantCulture));
			}
			else if (kind == "f")
			{
				sf = new SortField(field, SortFieldType.SINGLE, reverse);
				if (def != null) sf.SetMissingValue(float.Parse(def, CultureInfo.InvariantCulture));
			}
			else
				sf = new SortField("~" + field, SortFieldType.STRING, reverse);
			return new Sort(sf, SortField.FIELD_SCORE);
		}

		/// <summary>
		/// A tagged OR answers its hits clause by clause: those of its first tagged clause first, then those of the next
		/// (best bets before the text hits, a best bet's targets in the order they were given), by relevance within one
		/// clause, and hits of no tagged clause last.
		/// </summary>
		private static ScoreDoc[] InClauseOrder(Dictionary<int, int> clause, ScoreDoc[] hits)
		{
			return hits.Select((h, rank) => new { h, rank }).OrderBy(x => clause.ContainsKey(x.h.Doc) ? clause[x.h.Doc] : int.MaxValue)
				.ThenBy(x => x.rank).Select(x => x.h).ToArray();
		}

		/// <summary>The tags of the tagged OR clauses each hit matches, in clause order, and the first clause each matches.</summary>
		private static Dictionary<int, List<string>> Tags(IndexSearcher s, QueryBuilder qb, ScoreDoc[] hits, out Dictionary<int, int> firstClause)
		{
			Dictionary<int, List<string>> tags = new Dictionary<int, List<string>>();
			firstClause = new Dictionary<int, int>();
			if (qb.Tagged.Count == 0)
				return tags;
			HashSet<int> hitSet = new HashSet<int>(hits.Select(h => h.Doc));
			for (int i = 0; i < qb.Tagged.Count; i++)
				foreach (ScoreDoc sd in s.Search(qb.Tagged[i].Value, Math.Max(1, s.IndexReader.MaxDoc)).ScoreDocs)
				{
					if (!hitSet.Contains(sd.Doc))
						continue;
					if (!firstClause.ContainsKey(sd.Doc))
						firstClause[sd.Doc] = i;
					KeyValuePair<string, Query> t = qb.Tagged[i];
					List<string> l;
					if (!tags.TryGetValue(sd.Doc, out l))
						tags[sd.Doc] = l = new List<string>();
					if (!l.Contains(t.Key))
						l.Add(t.Key);
				}
			return tags;
		}

		private static List<string> Values(XElement src, string field)
		{
			XElement f = src.Elements("f").FirstOrDefault(x => (string)x.Attribute("name") == field);
			return f == null ? new List<string>() : f.Elements("v").Select(v => v.Value).ToList();
		}

		/// <summary>
		/// Windows of about window words around the query's hits in each field, overlapping windows joined; at most
		/// maxTerms windows a field.
		/// </summary>
		private IEnumerable<XElement> Kwics(XElement src, QueryBuilder qb, int window, int maxTerms)
		{
			List<XElement> result = new List<XElement>();
			foreach (KeyValuePair<string, HashSet<string>> hit in qb.Hits)
			{
				int made = 0;
				foreach (string text in Values(src, hit.Key))
				{
					List<Tuple<string, int, int>> toks = Tokens(hit.Key, text);
					List<int[]> spans = new List<int[]>();
					for (int i = 0; i < toks.Count; i++)
						if (hit.Value.Contains(toks[i].Item1))
						{
							int from = Math.Max(0, i - window / 2), to = Math.Min(toks.Count - 1, i + window / 2);
							if (spans.Count > 0 && from <= spans[spans.Count - 1][1] + 1)
								spans[spans.Count - 1][1] = Math.Max(spans[spans.Count - 1][1], to);
							else
								spans.Add(new[] { from, to });
						}
					foreach (int[] span in spans)
					{
						if (made++ >= maxTerms)
							break;
						int start = toks[span[0]].Item2, end = toks[span[1]].Item3;
						List<string> inWindow = toks.GetRange(span[0], span[1] - span[0] + 1).Select(t => t.Item1).ToList();
						bool phrase = qb.Phrases.Any(p => p.Key == hit.Key && Contains(inWindow, p.Value));
						XElement k = new XElement("kwic", new XAttribute("field", hit.Key), new XAttribute("phrase", phrase ? 1 : 0),
							new XElement("c", text.Substring(start, end - start)));
						foreach (string t in inWindow.Where(t => hit.Value.Contains(t)).Distinct())
							k.Add(new XElement("t", t));
						for (int i = span[0]; i <= span[1]; i++)
							if (hit.Value.Contains(toks[i].Item1))
								k.Add(new XElement("h", new XAttribute("s", toks[i].Item2 - start), new XAttribute("e", toks[i].Item3 - start)));
						result.Add(k);
					}
				}
			}
			return result;
		}

		private static bool Contains(List<string> tokens, List<string> phrase)
		{
			for (int i = 0; i + phrase.Count <= tokens.Count; i++)
				if (phrase.SequenceEqual(tokens.GetRange(i, phrase.Count)))
					return true;
			return false;
		}

		/// <summary>
		/// Groups the hits by the tokens of the analysis's fields. Rollup and partition (one partition here) take the
		/// tokens in most hits; restricted rollup only (or all but) the listed tokens; cluster puts each hit in the one
		/// group of its strongest token, leaving out tokens in too many hits. Query tokens only count when allowed.
		/// </summary>
		private XElement Analyze(XElement a, IndexSearcher s, QueryBuilder qb, ScoreDoc[] hits, List<int> returned, bool partial)
		{
			string kind = (string)a.Attribute("kind");
			int numGroups = (int?)a.Attribute("groups") ?? 10;
			List<string> fields = a.Elements("field").Select(f => f.Value).ToList();
			bool searchTokens = (string)a.Attribute("searchtokens") == "1";
			bool tf = (string)a.Attribute("tf") == "1", idf = (string)a.Attribute("idf") == "1";
			HashSet<string> restrict = new HashSet<string>(a.Elements("restrict").Select(r => Norm(r.Value)));
			bool include = (string)a.Attribute("include") != "0";
			float maxFreq = kind == "cluster" ? float.Parse((string)a.Attribute("maxfreq") ?? "0.9", CultureInfo.InvariantCulture) : 1f;

			// token key: field + "\u0001" + term
			Dictionary<string, double> score = new Dictionary<string, double>();
			Dictionary<string, string> label = new Dictionary<string, string>();
			Dictionary<int, HashSet<string>> docTokens = new Dictionary<int, HashSet<string>>();
			foreach (ScoreDoc sd in hits)
			{
				XElement src = XElement.Parse(s.Doc(sd.Doc).Get(SRC));
				HashSet<string> mine = new HashSet<string>();
				foreach (string f in fields)
				{
					HashSet<string> queried;
					qb.Hits.TryGetValue(f, out queried);
					foreach (string text in Values(src, f))
						foreach (Tuple<string, int, int> t in Tokens(f, text))
						{
							if (!searchTokens && queried != null && queried.Contains(t.Item1))
								continue;
							if (kind == "restricted" && restrict.Contains(t.Item1) != include)
								continue;
							string key = f + "\u0001" + t.Item1;
							if (!label.ContainsKey(key))
								label[key] = text.Substring(t.Item2, t.Item3 - t.Item2);
							if (mine.Add(key) || tf)
								score[key] = (score.ContainsKey(key) ? score[key] : 0) + 1;
						}
				}
				docTokens[sd.Doc] = mine;
			}
			Func<string, int> inHits = key => docTokens.Values.Count(d => d.Contains(key));
			IEnumerable<string> candidates = score.Keys;
			if (kind == "cluster")
				candidates = candidates.Where(k => inHits(k) >= 2 && inHits(k) <= Math.Max(2, maxFreq * hits.Length));
			Func<string, double> weight = k => idf ? score[k] * Math.Log(1.0 + s.IndexReader.NumDocs / (1.0 + s.IndexReader.DocFreq(new Term(k.Split('\u0001')[0], k.Split('\u0001')[1])))) : score[k];
			List<string> groups = candidates.OrderByDescending(weight).ThenBy(k => label[k], StringComparer.Ordinal).Take(numGroups).ToList();

			Dictionary<int, List<string>> member = new Dictionary<int, List<string>>();
			foreach (KeyValuePair<int, HashSet<string>> d in docTokens)
			{
				List<string> of = groups.Where(g => d.Value.Contains(g)).ToList();
				member[d.Key] = kind == "cluster" ? of.Take(1).ToList() : of;
			}
			XElement result = new XElement("analysis", new XAttribute("index", (string)a.Attribute("index")), new XAttribute("kind", kind),
				new XAttribute("partial", partial ? 1 : 0), new XAttribute("uncategorized", member.Values.Count(m => m.Count == 0)));
			for (int i = 0; i < groups.Count; i++)
			{
				string g = groups[i];
				List<int> places = new List<int>();
				for (int r = 0; r < returned.Count; r++)
					if (member[returned[r]].Contains(g))
						places.Add(r);
				string[] fk = g.Split('\u0001');
				result.Add(new XElement("group", new XAttribute("id", i), new XAttribute("label", label[g]), new XAttribute("total", member.Values.Count(m => m.Contains(g))),
					new XAttribute("field", fk[0]), new XAttribute("term", fk[1]), string.Join(" ", places)));
			}
			return result;
		}

		/// <summary>Indexed terms of the field close in spelling to the token (edit distance), most frequent first.</summary>
		public List<KeyValuePair<string, int>> Suggest(IndexReader r, string field, string token)
		{
			int maxEdits = (int)ParamValue("spellmaxedits");
			List<Tuple<string, int, int>> found = new List<Tuple<string, int, int>>();
			foreach (KeyValuePair<string, int> t in IndexTerms(r, field))
			{
				int d = Distance(token, t.Key);
				if (d > 0 && d <= maxEdits)
					found.Add(Tuple.Create(t.Key, d, t.Value));
			}
			return found.OrderBy(f => f.Item2).ThenByDescending(f => f.Item3).ThenBy(f => f.Item1, StringComparer.Ordinal).Take(5)
				.Select(f => new KeyValuePair<string, int>(f.Item1, f.Item3)).ToList();
		}

		private static IEnumerable<KeyValuePair<string, int>> IndexTerms(IndexReader r, string field)
		{
			Terms terms = MultiFields.GetTerms(r, field);
			if (terms == null)
				yield break;
			TermsEnum te = terms.GetEnumerator();
			while (te.MoveNext())
				yield return new KeyValuePair<string, int>(te.Term.Utf8ToString(), te.DocFreq);
		}

		private static int Distance(string a, string b)
		{
			int[,] d = new int[a.Length + 1, b.Length + 1];
			for (int i = 0; i <= a.Length; i++) d[i, 0] = i;
			for (int j = 0; j <= b.Length; j++) d[0, j] = j;
			for (int i = 1; i <= a.Length; i++)
				for (int j = 1; j <= b.Length; j++)
					d[i, j] = Math.Min(Math.Min(d[i - 1, j] + 1, d[i, j - 1] + 1), d[i - 1, j - 1] + (a[i - 1] == b[j - 1] ? 0 : 1));
			return d[a.Length, b.Length];
		}

		private static string Stem(string word)
		{
			Lucene.Net.Tartarus.Snowball.Ext.EnglishStemmer st = new Lucene.Net.Tartarus.Snowball.Ext.EnglishStemmer();
			st.SetCurrent(word);
			st.Stem();
			return st.Current;
		}

		/// <summary>The indexed terms of the field that share the token's stem.</summary>
		public List<string> SameStem(IndexReader r, string field, string token)
		{
			string stem = Stem(token);
			return IndexTerms(r, field).Select(t => t.Key).Where(t => t != token && Stem(t) == stem).ToList();
		}

		private void LogQuery(string qs, XElement opts, int total, double seconds)
		{
			try
			{
				System.IO.Directory.CreateDirectory(LogsDir);
				string info = string.Join(";", opts.Elements("log").Select(l => (string)l.Attribute("key") + "=" + l.Value.Replace(";", ",").Replace("\t", " ")));
				string line = DateTime.Now.ToString("HH:mm:ss") + "\t" + Math.Round(seconds * 1000).ToString(CultureInfo.InvariantCulture) + "\t" + total + "\t" + info + "\t"
					+ (qs ?? "").Replace("\t", " ").Replace("\n", " ").Replace("\r", " ");
				lock (_errors)
					File.AppendAllText(Path.Combine(LogsDir, "query-" + DateTime.Now.ToString("yyyyMMdd") + ".log"), line + "\n");
			}
			catch (IOException e)
			{
				RecordError("cannot write the query log: " + e.Message);
			}
		}
	}
}
