// Stand-in search server: turns the client's query tree into a Lucene.Net query, keeping what the answer needs (terms hit, tags, spelling corrections).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Search.Spans;
using Lucene.Net.Util;

namespace searchserver
{
	public class QueryBuilder
	{
		public const int BOOL_METHOD = 1, FLAT_METHOD = 4;

		private readonly SearchIndex _ix;
		private readonly IndexReader _reader;
		private readonly string _alias;
		private readonly List<KeyValuePair<string, float>> _aliasFields = new List<KeyValuePair<string, float>>();
		private readonly HashSet<string> _modifiers = new HashSet<string>();
		private bool _negated;

		/// <summary>Terms of the positive part of the query, by field: the hits keyword-in-context windows show.</summary>
		public readonly Dictionary<string, HashSet<string>> Hits = new Dictionary<string, HashSet<string>>();
		public readonly List<KeyValuePair<string, List<string>>> Phrases = new List<KeyValuePair<string, List<string>>>();
		public readonly List<KeyValuePair<string, Query>> Tagged = new List<KeyValuePair<string, Query>>();
		public readonly List<XElement> Spelling = new List<XElement>();
		public int Steps;

		public QueryBuilder(SearchIndex ix, IndexReader reader, XElement opts)
		{
			_ix = ix;
			_reader = reader;
			if (opts != null)
			{
				_alias = (string)opts.Attribute("alias");
				foreach (XElement a in opts.Elements("aliasfield"))
					_aliasFields.Add(new KeyValuePair<string, float>(a.Value, float.Parse((string)a.Attribute("weight"), CultureInfo.InvariantCulture)));
			}
		}

		/// <summary>A field name, or the request's field alias standing for its fields and their weights.</summary>
		private List<KeyValuePair<string, float>> Fields(string field)
		{
			if (_alias != null && field == _alias && _aliasFields.Count > 0)
				return _aliasFields;
			return new List<KeyValuePair<string, float>> { new KeyValuePair<string, float>(field, 1f) };
		}

		private Query PerField(string field, Func<string, Query> make)
		{
			List<KeyValuePair<string, float>> fields = Fields(field);
			if (fields.Count == 1)
				return make(fields[0].Key);
			BooleanQuery or = new BooleanQuery();
			foreach (KeyValuePair<string, float> f in fields)
			{
				Query q = make(f.Key);
				q.Boost *= f.Value;
				or.Add(q, Occur.SHOULD);
			}
			return or;
		}

		private static Query None()
		{
			return new BooleanQuery();
		}

		public Query Build(XElement e)
		{
			Steps++;
			string field = (string)e.Attribute("field");
			Query q;
			switch (e.Name.LocalName)
			{
				case "term": q = PerField(field, f => Text(f, e.Value, false)); break;
				case "w": q = PerField(field, f => Text(f, e.Value, true)); break;
				case "p": q = PerField(field, f => Phrase(f, _ix.Terms(f, e.Value))); break;
				case "wild": q = PerField(field, f => new WildcardQuery(new Term(f, SearchIndex.Norm(e.Value)))); break;
				case "entire": q = PerField(field, f => new TermQuery(new Term("=" + f, SearchIndex.Norm(e.Value)))); break;
				case "fieldname": q = new TermQuery(new Term(SearchIndex.FIELDS, field)); break;
				case "key": q = new TermQuery(new Term(SearchIndex.KEY, SearchIndex.Key((string)e.Attribute("id"), (string)e.Attribute("type")))); break;
				case "bestbet": q = _ix.BestBetQuery((string)e.Attribute("input"), (string)e.Attribute("ns")); break;
				case "and": q = Bool(e, Occur.MUST); break;
				case "or": case "profile": q = Bool(e, Occur.SHOULD); break;
				case "not": q = Not(Negated(Children(e).First())); break;
				case "near": q = Near(e); break;
				case "taggedor": q = TaggedOr(e); break;
				case "irange": case "frange": q = Range(e); break;
				case "modify": q = Modified(e); break;
				case "none": q = None(); break;
				default: throw new ServerError(ServerError.SYNTAX, "unknown query " + e.Name.LocalName);
			}
			string weight = (string)e.Attribute("weight");
			string scoring = (string)e.Attribute("scoring");
			if (scoring == BOOL_METHOD.ToString() || scoring == FLAT_METHOD.ToString())
				q = new ConstantScoreQuery(q);
			if (weight != null)
				q.Boost = float.Parse(weight, CultureInfo.InvariantCulture);
			return q;
		}

		private static IEnumerable<XElement> Children(XElement e)
		{
			return e.Elements().Where(c => c.Name != "sm");
		}

		private Query Negated(XElement e)
		{
			bool was = _negated;
			_negated = !was;
			try
			{
				return Build(e);
			}
			finally
			{
				_negated = was;
			}
		}

		private static Query Not(Query inner)
		{
			BooleanQuery b = new BooleanQuery();
			b.Add(new MatchAllDocsQuery(), Occur.MUST);
			b.Add(inner, Occur.MUST_NOT);
			return b;
		}

		/// <summary>AND (MUST) or OR (SHOULD) of the children; a NOT child of an AND excludes its documents.</summary>
		private Query Bool(XElement e, Occur occur)
		{
			BooleanQuery b = new BooleanQuery();
			bool positive = false;
			foreach (XElement c in Children(e))
			{
				if (occur == Occur.MUST && c.Name == "not")
				{
					b.Add(Negated(Children(c).First()), Occur.MUST_NOT);
					continue;
				}
				b.Add(Build(c), occur);
				positive = true;
			}
			if (!positive && b.Clauses.Count > 0)
				b.Add(new MatchAllDocsQuery(), Occur.MUST);
			return b;
		}

		private Query TaggedOr(XElement e)
		{
			BooleanQuery b = new BooleanQuery();
			foreach (XElement c in Children(e))
			{
				XElement inner = c.Name == "clause" ? Children(c).First() : c;
				Query q = Build(inner);
				b.Add(q, Occur.SHOULD);
				string tag = (string)c.Attribute("tag");
				if (tag != null)
					Tagged.Add(new KeyValuePair<string, Query>(tag, q));
			}
			return b;
		}

		private Query Modified(XElement e)
		{
			string type = (string)e.Attribute("type");
			bool had = !_modifiers.Add(type);
			try
			{
				return Build(Children(e).First());
			}
			finally
			{
				if (!had)
					_modifiers.Remove(type);
			}
		}

		private void Record(string field, List<string> tokens, bool phrase)
		{
			if (_negated || tokens.Count == 0)
				return;
			HashSet<string> set;
			if (!Hits.TryGetValue(field, out set))
				Hits[field] = set = new HashSet<string>();
			set.UnionWith(tokens);
			if (phrase && tokens.Count > 1)
				Phrases.Add(new KeyValuePair<string, List<string>>(field, tokens));
		}

		/// <summary>
		/// A word or text on one field: numeric fields compare the number, "@" fields the exact text; text fields
		/// the tokens, all of them (asPhrase: in a row).
		/// </summary>
		private Query Text(string field, string text, bool asPhrase)
		{
			string kind = _ix.NumericKind(field);
			if (kind != null)
			{
				if (kind == "i")
				{
					int i;
					return int.TryParse(text.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out i) ? NumericRangeQuery.NewInt32Range(field, i, i, true, true) : None();
				}
				float v;
				return float.TryParse(text.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? NumericRangeQuery.NewSingleRange(field, v, v, true, true) : None();
			}
			if (field.StartsWith("@"))
				return new TermQuery(new Term(field, text));
			List<string> tokens = _ix.Terms(field, text);
			if (asPhrase)
				return Phrase(field, tokens);
			Record(field, tokens, false);
			if (tokens.Count == 1)
				return Token(field, tokens[0]);
			BooleanQuery all = new BooleanQuery();
			foreach (string t in tokens)
				all.Add(Token(field, t), Occur.MUST);
			return all;
		}

		private Query Token(string field, string token)
		{
			List<KeyValuePair<string, float>> alts = Alternatives(field, token);
			if (alts.Count == 1 && alts[0].Value == 1f)
				return new TermQuery(new Term(field, alts[0].Key));
			BooleanQuery any = new BooleanQuery();
			foreach (KeyValuePair<string, float> a in alts)
				any.Add(new TermQuery(new Term(field, a.Key)) { Boost = a.Value }, Occur.SHOULD);
			return any;
		}

		private Query Phrase(string field, List<string> tokens)
		{
			if (tokens.Count == 0)
				return None();
			Record(field, tokens, true);
			if (tokens.Count == 1)
				return Token(field, tokens[0]);
			MultiPhraseQuery p = new MultiPhraseQuery();
			foreach (string t in tokens)
				p.Add(Alternatives(field, t).Select(a => new Term(field, a.Key)).ToArray());
			return p;
		}

		/// <summary>Words near each other in one field: spans within the slop, in any order; otherwise all of them.</summary>
		private Query Near(XElement e)
		{
			List<XElement> kids = Children(e).ToList();
			string field = kids.Count > 0 ? (string)kids[0].Attribute("field") : null;
			if (kids.Count < 2 || kids.Any(k => (k.Name != "w" && k.Name != "p") || (string)k.Attribute("field") != field || _ix.NumericKind(field) != null))
			{
				BooleanQuery and = new BooleanQuery();
				foreach (XElement k in kids)
					and.Add(Build(k), Occur.MUST);
				return and;
			}
			int slop = (int?)e.Attribute("slop") ?? 10;
			return PerField(field, f =>
			{
				List<SpanQuery> spans = new List<SpanQuery>();
				foreach (XElement k in kids)
				{
					Steps++;
					List<string> tokens = _ix.Terms(f, k.Value);
					if (tokens.Count == 0)
						continue;
					Record(f, tokens, tokens.Count > 1);
					List<SpanQuery> parts = tokens.Select(t => (SpanQuery)new SpanOrQuery(Alternatives(f, t).Select(a => (SpanQuery)new SpanTermQuery(new Term(f, a.Key))).ToArray())).ToList();
					spans.Add(parts.Count == 1 ? parts[0] : new SpanNearQuery(parts.ToArray(), 0, true));
				}
				if (spans.Count == 0)
					return None();
				return spans.Count == 1 ? (Query)spans[0] : new SpanNearQuery(spans.ToArray(), slop, false);
			});
		}

		private Query Range(XElement e)
		{
			string field = (string)e.Attribute("field");
			string kind = _ix.NumericKind(field) ?? (e.Name == "irange" ? "i" : "f");
			string lo = (string)e.Attribute("lo"), hi = (string)e.Attribute("hi");
			bool loIn = (string)e.Attribute("loex") != "1", hiIn = (string)e.Attribute("hiex") != "1";
			if (kind == "i")
				return NumericRangeQuery.NewInt32Range(field, lo == null ? (int?)null : (int)Math.Round(double.Parse(lo, CultureInfo.InvariantCulture)),
					hi == null ? (int?)null : (int)Math.Round(double.Parse(hi, CultureInfo.InvariantCulture)), loIn, hiIn);
			return NumericRangeQuery.NewSingleRange(field, lo == null ? (float?)null : float.Parse(lo, CultureInfo.InvariantCulture),
				hi == null ? (float?)null : float.Parse(hi, CultureInfo.InvariantCulture), loIn, hiIn);
		}

		/// <summary>
		/// The index terms a query token stands for, with weights: itself, or under spelling correction the
		/// nearest indexed spellings of a token the index lacks; under normalization every indexed term of the
		/// same stem; under the thesaurus the inputs its alias and related mappings name.
		/// </summary>
		private List<KeyValuePair<string, float>> Alternatives(string field, string token)
		{
			List<KeyValuePair<string, float>> alts = new List<KeyValuePair<string, float>> { new KeyValuePair<string, float>(token, 1f) };
			if (_modifiers.Count == 0)
				return alts;
			if (_modifiers.Contains("spell") && _reader.DocFreq(new Term(field, token)) == 0)
			{
				List<KeyValuePair<string, int>> close = _ix.Suggest(_reader, field, token);
				if (close.Count > 0)
				{
					if (!Spelling.Any(s => (string)s.Attribute("orig") == token))
						Spelling.Add(new XElement("spell", new XAttribute("orig", token),
							close.Select(c => new XElement("c", new XAttribute("freq", c.Value), c.Key))));
					alts[0] = new KeyValuePair<string, float>(close[0].Key, 1f);
				}
			}
			if (_modifiers.Contains("norm"))
				foreach (string t in _ix.SameStem(_reader, field, alts[0].Key))
					if (!alts.Any(a => a.Key == t))
						alts.Add(new KeyValuePair<string, float>(t, 1f));
			if (_modifiers.Contains("thesaurus"))
				foreach (KeyValuePair<string, float> s in _ix.Synonyms(alts[0].Key))
					foreach (string t in _ix.Terms(field, s.Key).Take(1))
						if (!alts.Any(a => a.Key == t))
							alts.Add(new KeyValuePair<string, float>(t, s.Value));
			if (!_negated)
				Record(field, alts.Select(a => a.Key).ToList(), false);
			return alts;
		}
	}
}
