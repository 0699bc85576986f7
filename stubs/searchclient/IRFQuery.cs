// Stand-in for the native search client library: the query tree sent to the search server, and the search box text parser.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace com.dalrilia.openkernel
{
	/// <summary>
	/// A query node: its kind (the element name on the wire), attributes, children and, for a tagged OR,
	/// one tag per child. Weight, scoring method and ordering apply to any node.
	/// </summary>
	public class IRFQuery
	{
		public const int INTERNET_STYLE_MODE = 0, QUERY_OPERATORS_MODE = 1, BAG_OF_WORDS_MODE = 2;

		protected readonly string _kind;
		protected readonly List<KeyValuePair<string, string>> _attrs = new List<KeyValuePair<string, string>>();
		protected readonly List<IRFQuery> _children = new List<IRFQuery>();
		protected readonly List<string> _tags = new List<string>();
		protected string _text;
		private float _weight = float.NaN;
		private int _scoring = -1;
		private string _orderBy;
		private bool _ascending;
		private float _orderDefault = float.NaN;
		private readonly List<XElement> _scoringMethods = new List<XElement>();

		public IRFQuery(string kind, string text, params string[] attrs)
		{
			_kind = kind;
			_text = text;
			for (int i = 0; i + 1 < attrs.Length; i += 2)
				if (attrs[i + 1] != null)
					_attrs.Add(new KeyValuePair<string, string>(attrs[i], attrs[i + 1]));
		}

		// the constructors of the native library
		public static IRFQuery CreateTextQuery(string field, string value, string lang) { return new IRFQuery("term", value, "field", field, "lang", lang); }
		public static IRFQuery CreateKeywordQuery(string id, string type, string lang) { return new IRFQuery("key", null, "id", id, "type", type, "lang", lang); }
		public static IRFQuery CreateFieldMatchQuery(string field, string value, string lang) { return new IRFQuery("entire", value, "field", field, "lang", lang); }
		public static IRFQuery CreateFieldExistsQuery(string field) { return new IRFQuery("fieldname", null, "field", field); }
		public static IRFQuery CreateBestBetQuery(string input, string nameSpace) { return new IRFQuery("bestbet", null, "input", input, "ns", nameSpace); }
		public static IRFQuery CreateAndQuery() { return new IRFQuery("and", null); }
		public static IRFQuery CreateOrQuery() { return new IRFQuery("or", null); }

		public static IRFQuery CreateRangeQuery(string field, int? lower, bool lowerExclusive, int? upper, bool upperExclusive)
		{
			return new IRFQuery("irange", null, "field", field, "lo", lower.HasValue ? lower.Value.ToString(CultureInfo.InvariantCulture) : null,
				"loex", lowerExclusive ? "1" : "0", "hi", upper.HasValue ? upper.Value.ToString(CultureInfo.InvariantCulture) : null, "hiex", upperExclusive ? "1" : "0");
		}

		public static IRFQuery CreateRangeQuery(string field, float? lower, bool lowerExclusive, float? upper, bool upperExclusive)
		{
			return new IRFQuery("frange", null, "field", field, "lo", lower.HasValue ? lower.Value.ToString("R", CultureInfo.InvariantCulture) : null,
				"loex", lowerExclusive ? "1" : "0", "hi", upper.HasValue ? upper.Value.ToString("R", CultureInfo.InvariantCulture) : null, "hiex", upperExclusive ? "1" : "0");
		}

		public virtual void AddClause(IRFQuery q)
		{
			AddClause(q, null);
		}

		/// <summary>A clause with no tag takes the last tag given before it.</summary>
		public virtual void AddClause(IRFQuery q, string tag)
		{
			if (tag == null && _tags.Count > 0)
				tag = _tags[_tags.Count - 1];
			_children.Add(q);
			_tags.Add(tag);
		}

		public int GetClauseCount() { return _children.Count; }

		public void SetWeight(float weight) { _weight = weight; }
		public void SetScoringMethod(int method) { _scoring = method; }

		public void SetOrderBy(string field, bool ascending, float defaultScore)
		{
			_orderBy = field;
			_ascending = ascending;
			_orderDefault = defaultScore;
		}

		public void AddScoringMethod(int method, float weight, bool multiplied)
		{
			_scoringMethods.Add(new XElement("sm", new XAttribute("method", method), new XAttribute("weight", weight), new XAttribute("mult", multiplied ? 1 : 0)));
		}

		public void AddScoringMethod(string field, float weight, float defaultScore, bool multiplied)
		{
			_scoringMethods.Add(new XElement("sm", new XAttribute("field", field), new XAttribute("weight", weight),
				new XAttribute("default", defaultScore), new XAttribute("mult", multiplied ? 1 : 0)));
		}

		/// <summary>The wire form of the query.</summary>
		public virtual XElement ToXml()
		{
			XElement e = new XElement(_kind);
			foreach (KeyValuePair<string, string> a in _attrs)
				e.SetAttributeValue(a.Key, IRFWire.Clean(a.Value));
			if (_text != null)
				e.Add(new XText(IRFWire.Clean(_text)));
			for (int i = 0; i < _children.Count; i++)
			{
				XElement c = _children[i].ToXml();
				if (_kind == "taggedor")
					c = new XElement("clause", _tags[i] == null ? null : new XAttribute("tag", _tags[i]), c);
				e.Add(c);
			}
			return Decorate(e);
		}

		protected XElement Decorate(XElement e)
		{
			if (!float.IsNaN(_weight))
				e.SetAttributeValue("weight", _weight.ToString("R", CultureInfo.InvariantCulture));
			if (_scoring >= 0)
				e.SetAttributeValue("scoring", _scoring);
			if (_orderBy != null)
			{
				e.SetAttributeValue("orderby", _orderBy);
				e.SetAttributeValue("asc", _ascending ? 1 : 0);
				if (!float.IsNaN(_orderDefault))
					e.SetAttributeValue("orderdefault", _orderDefault.ToString("R", CultureInfo.InvariantCulture));
			}
			foreach (XElement sm in _scoringMethods)
				e.Add(new XElement(sm));
			return e;
		}

		/// <summary>A readable form of the query, as the server is asked it.</summary>
		public virtual string GetQueryString()
		{
			return Render(ToXml());
		}

		public static string Render(XElement e)
		{
			string f = (string)e.Attribute("field");
			string pre = f == null ? "" : f + ":";
			List<string> parts = new List<string>();
			foreach (XElement c in e.Elements())
				if (c.Name.LocalName != "sm")
					parts.Add(Render(c));
			switch (e.Name.LocalName)
			{
				case "term": case "w": case "wild": return pre + Quote(e.Value);
				case "p": return pre + "\"" + e.Value + "\"";
				case "entire": return pre + "=" + Quote(e.Value);
				case "key": return "key(" + (string)e.Attribute("type") + "," + (string)e.Attribute("id") + ")";
				case "fieldname": return "has(" + f + ")";
				case "bestbet": return "bestbet(" + (string)e.Attribute("ns") + "," + (string)e.Attribute("input") + ")";
				case "not": return "NOT " + (parts.Count > 0 ? parts[0] : "");
				case "and": return "(" + string.Join(" AND ", parts) + ")";
				case "or": case "profile": return "(" + string.Join(" OR ", parts) + ")";
				case "near": return "(" + string.Join(" NEAR/" + (string)e.Attribute("slop") + " ", parts) + ")";
				case "taggedor": return "(" + string.Join(" TOR ", parts) + ")";
				case "clause": return (parts.Count > 0 ? parts[0] : "") + "#" + (string)e.Attribute("tag");
				case "modify": return (string)e.Attribute("type") + "(" + (parts.Count > 0 ? parts[0] : "") + ")";
				case "irange": case "frange":
					return pre + ((string)e.Attribute("loex") == "1" ? "{" : "[") + ((string)e.Attribute("lo") ?? "*") + " TO "
						+ ((string)e.Attribute("hi") ?? "*") + ((string)e.Attribute("hiex") == "1" ? "}" : "]");
				case "none": return "()";
				default: return e.Name.LocalName + "(" + string.Join(" ", parts) + ")";
			}
		}

		private static string Quote(string s)
		{
			return s.IndexOf(' ') >= 0 ? "\"" + s + "\"" : s;
		}
	}

	public class IRFNotQuery : IRFQuery
	{
		public IRFNotQuery(IRFQuery child) : base("not", null)
		{
			AddClause(child);
		}
	}

	public class IRFTaggedOrQuery : IRFQuery
	{
		public IRFTaggedOrQuery() : base("taggedor", null) { }
	}

	/// <summary>Each clause is one stored query; documents are profiled against each in turn.</summary>
	public class IRFProfileQuery : IRFQuery
	{
		public IRFProfileQuery() : base("profile", null) { }
	}

	/// <summary>Spelling correction (0), normalization (1) or thesaurus expansion (2) of the child query.</summary>
	public class IRFModifiedQuery : IRFQuery
	{
		private static readonly string[] TYPES = { "spell", "norm", "thesaurus" };

		public IRFModifiedQuery(IRFQuery child, uint type) : base("modify", null, "type", TYPES[type])
		{
			AddClause(child);
		}
	}

	/// <summary>
	/// A query typed by a user. The text is parsed here, in the parse mode set: internet style (words near each
	/// other, "phrases", +required, -excluded), query operators (AND, OR, NOT, NEAR, parentheses, "phrases") or a
	/// bag of words (any word). Text that does not parse raises a SYNTAX error in the first two modes.
	/// </summary>
	public class IRFSearchBoxQuery : IRFQuery
	{
		protected readonly string _field;
		protected readonly string _lang;
		private int _parseMode = INTERNET_STYLE_MODE;
		private readonly List<string> _searchable = new List<string>();
		private readonly Dictionary<string, string[]> _aliases = new Dictionary<string, string[]>(StringComparer.OrdinalIgnoreCase);
		private string[] _exact = new string[0];
		private int _nearSpacing = 50;

		public IRFSearchBoxQuery(string userQuery, string field, string lang) : this("searchbox", userQuery, field, lang) { }

		protected IRFSearchBoxQuery(string kind, string userQuery, string field, string lang) : base(kind, userQuery ?? "")
		{
			_field = field;
			_lang = lang;
		}

		public void SetParseMode(int mode) { _parseMode = mode; }
		public int GetParseMode() { return _parseMode; }
		public void ClearSearchableFields() { _searchable.Clear(); _aliases.Clear(); }
		public string[] GetSearchableFields() { return _searchable.ToArray(); }

		public void SetFieldAliases(string field, string[] aliases)
		{
			_aliases[field] = aliases;
			if (!_searchable.Contains(field))
				_searchable.Add(field);
		}

		public string[] GetFieldAliases(string field)
		{
			string[] a;
			return _aliases.TryGetValue(field, out a) ? a : null;
		}

		public void SetExactMatchAliases(string[] aliases) { _exact = aliases ?? new string[0]; }
		public string[] GetExactMatchAliases() { return _exact; }
		public void SetDefaultNearSpacing(int spacing) { _nearSpacing = spacing; }

		public override XElement ToXml()
		{
			return Decorate(Parse());
		}

		/// <summary>The query tree the text stands for.</summary>
		protected virtual XElement Parse()
		{
			string text = _text.Trim();
			foreach (string x in _exact)
				if (x != null && string.Equals(x.Trim(), text, StringComparison.OrdinalIgnoreCase))
					return Leaf("p", text, null);
			List<Tok> toks = Lex(text, _parseMode != BAG_OF_WORDS_MODE);
			if (_parseMode == BAG_OF_WORDS_MODE)
			{
				XElement or = new XElement("or");
				foreach (Tok t in toks)
					if (t.Kind == 'w' || t.Kind == 'q')
						foreach (string word in t.Text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries))
							or.Add(Leaf("w", word, t.Field));
				return or.HasElements ? or : new XElement("none");
			}
			int pos = 0;
			XElement result = _parseMode == QUERY_OPERATORS_MODE ? ParseOr(toks, ref pos) : ParseItems(toks, ref pos);
			if (pos < toks.Count)
				throw Syntax(toks[pos].Kind == ')' ? "unmatched ')'" : "unexpected '" + toks[pos].Text + "'");
			return result ?? new XElement("none");
		}

		/// <summary>The words and phrases the user asked for, and those they excluded (internet style).</summary>
		protected void Items(out List<XElement> required, out List<XElement> excluded)
		{
			required = new List<XElement>();
			excluded = new List<XElement>();
			foreach (Tok t in Lex(_text, true))
				if (t.Kind == 'w' || t.Kind == 'q')
					(t.Minus ? excluded : required).Add(Operand(t));
		}

		private XElement ParseItems(List<Tok> toks, ref int pos)
		{
			List<XElement> pos1 = new List<XElement>(), neg = new List<XElement>();
			while (pos < toks.Count && toks[pos].Kind != ')')
			{
				Tok t = toks[pos++];
				XElement item;
				if (t.Kind == '(')
				{
					item = ParseItems(toks, ref pos);
					if (pos >= toks.Count || toks[pos].Kind != ')')
						throw Syntax("missing ')'");
					pos++;
					if (item == null)
						throw Syntax("empty parentheses");
				}
				else
					item = Operand(t);
				(t.Minus ? neg : pos1).Add(item);
			}
			if (pos1.Count == 0 && neg.Count == 0)
				return null;
			XElement near = pos1.Count == 1 ? pos1[0] : pos1.Count > 1 ? new XElement("near", new XAttribute("slop", _nearSpacing), pos1) : null;
			if (neg.Count == 0)
				return near;
			XElement and = new XElement("and", near);
			foreach (XElement n in neg)
				and.Add(new XElement("not", n));
			return and;
		}

		private XElement ParseOr(List<Tok> toks, ref int pos)
		{
			XElement left = ParseAnd(toks, ref pos);
			while (pos < toks.Count && toks[pos].Kind == 'O')
			{
				pos++;
				XElement right = ParseAnd(toks, ref pos);
				if (left == null || right == null)
					throw Syntax("OR needs a term on each side");
				left = left.Name == "or" && left.Attribute("g") == null ? Add(left, right) : new XElement("or", left, right);
			}
			return left;
		}

		private XElement ParseAnd(List<Tok> toks, ref int pos)
		{
			XElement left = ParseNear(toks, ref pos);
			while (pos < toks.Count && (toks[pos].Kind == 'A' || Starts(toks[pos])))
			{
				bool explicitAnd = toks[pos].Kind == 'A';
				if (explicitAnd)
					pos++;
				XElement right = ParseNear(toks, ref pos);
				if (left == null || right == null)
					throw Syntax("AND needs a term on each side");
				left = left.Name == "and" && left.Attribute("g") == null ? Add(left, right) : new XElement("and", left, right);
			}
			return left;
		}

		private XElement ParseNear(List<Tok> toks, ref int pos)
		{
			XElement left = ParseUnary(toks, ref pos);
			while (pos < toks.Count && toks[pos].Kind == 'N')
			{
				pos++;
				XElement right = ParseUnary(toks, ref pos);
				if (left == null || right == null)
					throw Syntax("NEAR needs a term on each side");
				left = new XElement("near", new XAttribute("slop", _nearSpacing), left, right);
			}
			return left;
		}

		private XElement ParseUnary(List<Tok> toks, ref int pos)
		{
			if (pos >= toks.Count)
				return null;
			Tok t = toks[pos];
			if (t.Kind == 'X')
			{
				pos++;
				XElement operand = ParseUnary(toks, ref pos);
				if (operand == null)
					throw Syntax("NOT needs a term after it");
				return new XElement("not", operand);
			}
			if (t.Kind == '(')
			{
				pos++;
				XElement inner = ParseOr(toks, ref pos);
				if (pos >= toks.Count || toks[pos].Kind != ')')
					throw Syntax("missing ')'");
				pos++;
				if (inner == null)
					throw Syntax("empty parentheses");
				inner.SetAttributeValue("g", "1");
				return t.Minus ? new XElement("not", inner) : inner;
			}
			if (t.Kind == 'w' || t.Kind == 'q')
			{
				pos++;
				XElement leaf = Operand(t);
				return t.Minus ? new XElement("not", leaf) : leaf;
			}
			if (t.Kind == ')')
				return null;
			throw Syntax("'" + t.Text + "' is not expected here");
		}

		private static bool Starts(Tok t)
		{
			return t.Kind == 'w' || t.Kind == 'q' || t.Kind == '(' || t.Kind == 'X';
		}

		private static XElement Add(XElement parent, XElement child)
		{
			parent.Add(child);
			return parent;
		}

		private XElement Operand(Tok t)
		{
			string kind = t.Kind == 'q' ? "p" : (t.Text.IndexOf('*') >= 0 || t.Text.IndexOf('?') >= 0) ? "wild" : "w";
			if (t.Field == null)
				return Leaf(kind, t.Text, null);
			string[] fields = GetFieldAliases(t.Field) ?? new[] { t.Field };
			if (fields.Length == 1)
				return Leaf(kind, t.Text, fields[0]);
			XElement or = new XElement("or");
			foreach (string f in fields)
				or.Add(Leaf(kind, t.Text, f));
			return or;
		}

		protected XElement Leaf(string kind, string text, string field)
		{
			XElement e = new XElement(kind, new XAttribute("field", field ?? _field), IRFWire.Clean(text));
			if (_lang != null)
				e.SetAttributeValue("lang", _lang);
			return e;
		}

		private ERFAPIException Syntax(string msg)
		{
			return new ERFAPIException(ERFAPIException.SYNTAX, "cannot parse query \"" + _text + "\": " + msg);
		}

		private class Tok
		{
			public char Kind; // w word, q quoted, ( ), A AND, O OR, X NOT, N NEAR
			public string Text;
			public string Field;
			public bool Minus;
		}

		private List<Tok> Lex(string s, bool strict)
		{
			List<Tok> toks = new List<Tok>();
			int i = 0;
			while (i < s.Length)
			{
				char c = s[i];
				if (char.IsWhiteSpace(c)) { i++; continue; }
				bool minus = false;
				if ((c == '-' || c == '+') && i + 1 < s.Length && !char.IsWhiteSpace(s[i + 1]))
				{
					minus = c == '-';
					c = s[++i];
				}
				if (c == '(' || c == ')')
				{
					if (strict)
						toks.Add(new Tok { Kind = c, Text = c.ToString(), Minus = minus });
					i++;
					continue;
				}
				string field = null;
				if (c != '"')
				{
					int start = i;
					while (i < s.Length && !char.IsWhiteSpace(s[i]) && s[i] != '(' && s[i] != ')' && s[i] != '"')
						i++;
					string word = s.Substring(start, i - start);
					int colon = word.IndexOf(':');
					if (colon > 0 && IsField(word.Substring(0, colon)))
					{
						field = word.Substring(0, colon);
						word = word.Substring(colon + 1);
					}
					if (word.Length == 0 && i < s.Length && s[i] == '"' && field != null)
						c = '"';
					else
					{
						if (word.Length == 0)
							continue;
						char op = !strict || _parseMode != QUERY_OPERATORS_MODE || field != null ? 'w'
							: word == "AND" ? 'A' : word == "OR" ? 'O' : word == "NOT" ? 'X' : word == "NEAR" ? 'N' : 'w';
						toks.Add(new Tok { Kind = op, Text = word, Field = field, Minus = minus });
						continue;
					}
				}
				int close = s.IndexOf('"', i + 1);
				if (close < 0)
				{
					if (strict)
						throw Syntax("unterminated quote");
					close = s.Length;
				}
				string phrase = s.Substring(i + 1, close - i - 1).Trim();
				if (phrase.Length > 0)
					toks.Add(new Tok { Kind = 'q', Text = phrase, Field = field, Minus = minus });
				i = Math.Min(close + 1, s.Length);
			}
			return toks;
		}

		private bool IsField(string name)
		{
			foreach (string f in _searchable)
				if (string.Equals(f, name, StringComparison.OrdinalIgnoreCase))
					return true;
			return false;
		}
	}

	/// <summary>
	/// A search box query that falls back from the strictest reading of the words to the loosest: the words as a
	/// phrase, near each other, all of them, any of them. The weighted OR strategy scores the readings by their
	/// weights; the tagged OR strategy tags each hit with the strictest reading it matched.
	/// </summary>
	public class IRFFallbackQuery : IRFSearchBoxQuery
	{
		public const int TAGGED_OR = 0, WEIGHTED_OR = 1;
		private int _strategy = WEIGHTED_OR;
		private float _phraseWeight = 3f, _nearWeight = 2f, _andWeight = 1.5f;

		public IRFFallbackQuery(string userQuery, string field, string lang) : base("fallback", userQuery, field, lang) { }

		public void SetFallbackStrategy(int strategy) { _strategy = strategy; }
		public int GetFallbackStrategy() { return _strategy; }
		public void SetPhraseWeight(float w) { _phraseWeight = w; }
		public void SetNearWeight(float w) { _nearWeight = w; }
		public void SetAndWeight(float w) { _andWeight = w; }

		protected override XElement Parse()
		{
			List<XElement> req, exc;
			Items(out req, out exc);
			if (req.Count == 0)
				return new XElement("none");
			List<string> words = new List<string>();
			foreach (XElement r in req)
				words.Add(r.Value);
			XElement[] readings =
			{
				Weighted(Leaf("p", string.Join(" ", words), null), _phraseWeight),
				Weighted(new XElement("near", new XAttribute("slop", 5), Copy(req)), _nearWeight),
				Weighted(new XElement("and", Copy(req)), _andWeight),
				new XElement("or", Copy(req))
			};
			string[] tags = { "phrase", "near", "and", "or" };
			XElement top = new XElement(_strategy == TAGGED_OR ? "taggedor" : "or");
			for (int i = 0; i < readings.Length; i++)
				top.Add(_strategy == TAGGED_OR ? new XElement("clause", new XAttribute("tag", tags[i]), readings[i]) : readings[i]);
			if (exc.Count == 0)
				return top;
			XElement and = new XElement("and", top);
			foreach (XElement x in exc)
				and.Add(new XElement("not", x));
			return and;
		}

		private static XElement Weighted(XElement e, float w)
		{
			e.SetAttributeValue("weight", w.ToString("R", CultureInfo.InvariantCulture));
			return e;
		}

		private static List<XElement> Copy(List<XElement> l)
		{
			return l.ConvertAll(x => new XElement(x));
		}
	}
}
