// Stand-in for the native search client library: index, query and mapping requests and their responses.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace com.dalrilia.openkernel
{
	public class IRFIndexResponse : IRFReply
	{
		public IRFIndexResponse(XElement e) : base(e) { }

		public string GetRequestType() { return S("type"); }
		public int GetNumDocuments() { return I("n"); }
		public IRFTransactionID GetTransactionID() { return IRFTransactionID.Parse(S("tid")); }

		/// <summary>Documents the server could not convert (id, type, reason); the others were indexed.</summary>
		public List<string[]> GetFailed()
		{
			List<string[]> l = new List<string[]>();
			foreach (XElement f in _e.Elements("failed"))
				l.Add(new[] { (string)f.Attribute("id"), (string)f.Attribute("type"), f.Value });
			return l;
		}
	}

	public class IRFProfileResponse : IRFReply
	{
		public IRFProfileResponse(XElement e) : base(e) { }

		public int GetTotal() { return I("total"); }

		public bool MatchedQuery(string id, string type, int queryNum)
		{
			foreach (XElement m in _e.Elements("m"))
				if ((string)m.Attribute("id") == id && (string)m.Attribute("type") == type && (int)m.Attribute("q") == queryNum)
					return true;
			return false;
		}
	}

	public class IRFIndexRequest : IRFRequest
	{
		private int _wait = 0;

		public IRFIndexRequest(IRFConnection con) : base(con) { }

		public void SetTimeToWaitUntilCompleted(int seconds) { _wait = seconds; }
		public int GetTimeToWaitUntilCompleted() { return _wait; }

		/// <summary>op: add, update, updateaddall, updateexisting or delete.</summary>
		public IRFIndexResponse Index(string op, IRFDocSet docs)
		{
			return new IRFIndexResponse(Send("index", new XAttribute("type", op), new XAttribute("wait", _wait), docs.ToXml("docs")));
		}

		public IRFIndexResponse DeleteByQuery(IRFQuery q)
		{
			return new IRFIndexResponse(Send("index", new XAttribute("type", "deletebyquery"), new XAttribute("wait", _wait), new XElement("q", q.ToXml())));
		}

		public IRFProfileResponse ProfileExisting(IRFDocSet docs, IRFQuery profile)
		{
			return new IRFProfileResponse(Send("profile", docs.ToXml("docs"), new XElement("q", profile.ToXml())));
		}
	}

	/// <summary>One keyword-in-context window: the text around the hits of one field, and the hits' places in it.</summary>
	public class IRFKWIC
	{
		private readonly string _field;
		private readonly string _context;
		private readonly List<int[]> _hits = new List<int[]>();
		private readonly string[] _tokens;
		private readonly bool _phrase;
		private string _start, _end;

		public IRFKWIC(XElement e)
		{
			_field = (string)e.Attribute("field");
			_phrase = (string)e.Attribute("phrase") == "1";
			_context = e.Element("c").Value;
			List<string> toks = new List<string>();
			foreach (XElement t in e.Elements("t"))
				toks.Add(t.Value);
			_tokens = toks.ToArray();
			foreach (XElement h in e.Elements("h"))
				_hits.Add(new[] { (int)h.Attribute("s"), (int)h.Attribute("e") });
		}

		public string GetField() { return _field; }
		public string[] GetTokens() { return _tokens; }
		public bool ContainsPhrase() { return _phrase; }

		public void SetHighlightTags(string start, string end)
		{
			_start = start;
			_end = end;
		}

		/// <summary>The context text, with the highlight tags around each hit when tags are set.</summary>
		public string GetContext()
		{
			if (_start == null && _end == null)
				return _context;
			StringBuilder sb = new StringBuilder();
			int at = 0;
			foreach (int[] h in _hits)
			{
				sb.Append(_context, at, h[0] - at).Append(_start).Append(_context, h[0], h[1] - h[0]).Append(_end);
				at = h[1];
			}
			return sb.Append(_context, at, _context.Length - at).ToString();
		}
	}

	/// <summary>The keyword-in-context windows of one result document.</summary>
	public class IRFKWICSet
	{
		private readonly List<IRFKWIC> _kwics = new List<IRFKWIC>();

		public IRFKWICSet(XElement doc)
		{
			foreach (XElement k in doc.Elements("kwic"))
				_kwics.Add(new IRFKWIC(k));
		}

		public IRFKWICList Select(string field, string token)
		{
			IRFKWICList l = new IRFKWICList();
			foreach (IRFKWIC k in _kwics)
				if ((field == null || k.GetField() == field) && (token == null || Array.IndexOf(k.GetTokens(), token) >= 0))
					l.Add(k);
			return l;
		}

		public string[] GetFields()
		{
			List<string> l = new List<string>();
			foreach (IRFKWIC k in _kwics)
				if (!l.Contains(k.GetField()))
					l.Add(k.GetField());
			return l.ToArray();
		}

		public string[] GetTokens()
		{
			List<string> l = new List<string>();
			foreach (IRFKWIC k in _kwics)
				foreach (string t in k.GetTokens())
					if (!l.Contains(t))
						l.Add(t);
			return l.ToArray();
		}
	}

	public class IRFKWICList : List<IRFKWIC>
	{
	}

	public class IRFSpellingCorrection
	{
		public readonly string Original;
		public readonly string[] Corrected;
		public readonly int[] Frequencies;

		public IRFSpellingCorrection(XElement e)
		{
			Original = (string)e.Attribute("orig");
			List<string> c = new List<string>();
			List<int> f = new List<int>();
			foreach (XElement x in e.Elements("c"))
			{
				c.Add(x.Value);
				f.Add((int)x.Attribute("freq"));
			}
			Corrected = c.ToArray();
			Frequencies = f.ToArray();
		}
	}

	/// <summary>
	/// A grouping of the hits of a query by the tokens of one or more fields: rollup (the most frequent tokens),
	/// restricted rollup (only or all but the given tokens), partition (rollup within each partition) and
	/// cluster (each hit in the one group of its strongest token).
	/// </summary>
	public class IRFAnalysis
	{
		protected readonly XElement _e;

		public IRFAnalysis(string kind, string[] fields, int numGroups)
		{
			_e = new XElement("analysis", new XAttribute("kind", kind), new XAttribute("groups", numGroups));
			foreach (string f in fields)
				_e.Add(new XElement("field", f));
		}

		public void Set(string name, object value)
		{
			_e.SetAttributeValue(name, value is bool ? ((bool)value ? "1" : "0") : value is float ? ((float)value).ToString("R", CultureInfo.InvariantCulture) : value);
		}

		public void SetFieldName(string field)
		{
			_e.Elements("field").Remove();
			_e.Add(new XElement("field", field));
		}

		public void SetRestrictTokens(string[] tokens)
		{
			foreach (string t in tokens ?? new string[0])
				_e.Add(new XElement("restrict", t));
		}

		public XElement ToXml() { return new XElement(_e); }

		public string GetAnalysisString()
		{
			StringBuilder sb = new StringBuilder((string)_e.Attribute("kind")).Append('(');
			List<string> fields = new List<string>();
			foreach (XElement f in _e.Elements("field"))
				fields.Add(f.Value);
			sb.Append(string.Join(",", fields)).Append(';').Append((string)_e.Attribute("groups"));
			foreach (XAttribute a in _e.Attributes())
				if (a.Name != "kind" && a.Name != "groups")
					sb.Append(';').Append(a.Name).Append('=').Append(a.Value);
			return sb.Append(')').ToString();
		}
	}

	public class IRFRollupAnalysis : IRFAnalysis
	{
		public IRFRollupAnalysis(string[] fields, int numGroups) : base("rollup", fields, numGroups) { }
	}

	public class IRFRestrictedRollupAnalysis : IRFAnalysis
	{
		public IRFRestrictedRollupAnalysis(string[] fields, int numGroups, string[] tokens, bool include) : base("restricted", fields, numGroups)
		{
			SetRestrictTokens(tokens);
			Set("include", include);
		}
	}

	public class IRFPartitionAnalysis : IRFAnalysis
	{
		public IRFPartitionAnalysis(string[] fields, int numGroups) : base("partition", fields, numGroups) { }
	}

	public class IRFClusterAnalysis : IRFAnalysis
	{
		public IRFClusterAnalysis(string[] fields, int numGroups) : base("cluster", fields, numGroups) { }
	}

	/// <summary>One group of an analysis result; Docs are the places of its documents in the returned document set.</summary>
	public class IRFAnalysisGroup
	{
		public readonly int Id;
		public readonly string Kind, Label, Total, Field, Term;
		public readonly int[] Docs;

		public IRFAnalysisGroup(XElement e, string kind)
		{
			Id = (int)e.Attribute("id");
			Kind = kind;
			Label = (string)e.Attribute("label");
			Total = (string)e.Attribute("total");
			Field = (string)e.Attribute("field");
			Term = (string)e.Attribute("term");
			Docs = Ints(e.Value);
		}

		public static int[] Ints(string s)
		{
			List<int> l = new List<int>();
			foreach (string p in s.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
				l.Add(int.Parse(p, CultureInfo.InvariantCulture));
			return l.ToArray();
		}
	}

	public class IRFQueryResponse : IRFReply
	{
		private readonly IRFDocSet _docs;
		private readonly List<IRFKWICSet> _kwics = new List<IRFKWICSet>();

		public IRFQueryResponse(XElement e, bool mapping) : base(e)
		{
			_docs = mapping ? new IRFMappingDocSet() : new IRFDocSet();
			foreach (XElement d in e.Elements("doc"))
			{
				IRFDoc doc = new IRFDoc((string)d.Attribute("id"), (string)d.Attribute("type"));
				doc.Load(d);
				_docs.Add(doc);
				_kwics.Add(new IRFKWICSet(d));
			}
			foreach (XElement m in e.Elements("map"))
				((IRFMappingDocSet)_docs).Add(IRFMappingDoc.FromXml(m));
		}

		public IRFDocSet GetDocSet() { return _docs; }

		public IRFKWICSet GetKWICSet(int docIndex)
		{
			return docIndex >= 0 && docIndex < _kwics.Count ? _kwics[docIndex] : null;
		}

		public IRFSpellingCorrection[] GetSpellingCorrections()
		{
			List<IRFSpellingCorrection> l = new List<IRFSpellingCorrection>();
			foreach (XElement s in _e.Elements("spell"))
				l.Add(new IRFSpellingCorrection(s));
			return l.ToArray();
		}

		private XElement Analysis(int index)
		{
			foreach (XElement a in _e.Elements("analysis"))
				if ((int)a.Attribute("index") == index)
					return a;
			return null;
		}

		public IRFAnalysisGroup[] GetAnalysisResults(int index)
		{
			XElement a = Analysis(index);
			if (a == null)
				return null;
			List<IRFAnalysisGroup> l = new List<IRFAnalysisGroup>();
			foreach (XElement g in a.Elements("group"))
				l.Add(new IRFAnalysisGroup(g, (string)a.Attribute("kind")));
			return l.ToArray();
		}

		public string GetNumUncategorized(int index)
		{
			XElement a = Analysis(index);
			return a == null ? "0" : (string)a.Attribute("uncategorized");
		}

		public bool AnalysisIsPartial(int index)
		{
			XElement a = Analysis(index);
			return a != null && (string)a.Attribute("partial") == "1";
		}
	}

	public class IRFQueryRequest : IRFRequest
	{
		private readonly IRFQuery _query;
		private readonly XElement _opts = new XElement("opts");
		private readonly List<IRFAnalysis> _analyses = new List<IRFAnalysis>();

		public IRFQueryRequest(IRFConnection con, IRFQuery query) : base(con)
		{
			_query = query;
		}

		public void AddResultField(string field) { _opts.Add(new XElement("field", field)); }
		public void SetResultLowerBound(int v) { _opts.SetAttributeValue("lower", v); }
		public void SetResultUpperBound(int v) { _opts.SetAttributeValue("upper", v); }
		public void SetMaxTermsPerField(int v) { _opts.SetAttributeValue("maxterms", v); }
		public void ShowKWICs(int window) { _opts.SetAttributeValue("kwic", window); }
		public void SetServerTimeout(int seconds) { _opts.SetAttributeValue("timeout", seconds); }
		public void AddLogInfo(string key, string value) { _opts.Add(new XElement("log", new XAttribute("key", key), IRFWire.Clean(value ?? ""))); }
		public void ClearLogInfo() { _opts.Elements("log").Remove(); }
		public void SetFieldAlias(string alias) { _opts.SetAttributeValue("alias", alias); }

		public void AddFieldAliasEntry(string field, float weight)
		{
			_opts.Add(new XElement("aliasfield", new XAttribute("weight", weight.ToString("R", CultureInfo.InvariantCulture)), field));
		}

		public void SetLexicographicalOrderBy(string field, string locale, int numTokens, bool ascending)
		{
			_opts.SetAttributeValue("lexorder", field);
			_opts.SetAttributeValue("lexlocale", locale);
			_opts.SetAttributeValue("lextokens", numTokens);
			_opts.SetAttributeValue("lexasc", ascending ? 1 : 0);
		}

		/// <summary>Returns the analysis's number in this request; results come back under it.</summary>
		public int AddAnalysis(IRFAnalysis a)
		{
			_analyses.Add(a);
			return _analyses.Count - 1;
		}

		public IRFQueryResponse Execute()
		{
			XElement opts = new XElement(_opts);
			for (int i = 0; i < _analyses.Count; i++)
			{
				XElement a = _analyses[i].ToXml();
				a.SetAttributeValue("index", i);
				opts.Add(a);
			}
			XElement q = _query.ToXml();
			return new IRFQueryResponse(Send("query", new XAttribute("qs", IRFWire.Clean(IRFQuery.Render(q))), opts, new XElement("q", q)), false);
		}
	}

	public class IRFMappingIndexRequest : IRFRequest
	{
		private int _wait;

		public IRFMappingIndexRequest(IRFConnection con) : base(con) { }

		public void SetTimeToWaitUntilCompleted(int seconds) { _wait = seconds; }
		public int GetTimeToWaitUntilCompleted() { return _wait; }

		/// <summary>op: define or delete.</summary>
		public IRFIndexResponse Index(string op, IRFMappingDocSet docs)
		{
			return new IRFIndexResponse(Send("mapindex", new XAttribute("type", op), new XAttribute("wait", _wait), docs.ToXml("docs")));
		}

		/// <summary>Reads a server parameter (value, default, hard limits, description) into a parameter document.</summary>
		public static IRFMappingDoc GetParameter(IRFConnection con, string input)
		{
			XElement r = con.Send(new XElement("req", new XAttribute("op", "param"), new XAttribute("input", input)));
			return IRFMappingDoc.FromXml(r.Element("map"));
		}
	}

	public class IRFMappingQueryRequest : IRFRequest
	{
		private readonly XElement _opts = new XElement("opts");

		public IRFMappingQueryRequest(IRFConnection con) : base(con) { }

		public void SetResultLowerBound(int v) { _opts.SetAttributeValue("lower", v); }
		public void SetResultUpperBound(int v) { _opts.SetAttributeValue("upper", v); }
		public void SetServerTimeout(int seconds) { _opts.SetAttributeValue("timeout", seconds); }
		public void SetCustomOnly() { _opts.SetAttributeValue("custom", 1); }

		public IRFQueryResponse ListMappings(string mapping, string input, string nameSpace, string language)
		{
			return List(new XAttribute("mapping", mapping), Opt("input", input), Opt("ns", nameSpace), Opt("lang", language));
		}

		public IRFQueryResponse ListBestBetMappingsByTarget(string id, string type, string nameSpace, string language)
		{
			return List(new XAttribute("mapping", "bestbet"), new XAttribute("tid", id), new XAttribute("ttype", type), Opt("ns", nameSpace), Opt("lang", language));
		}

		private static XAttribute Opt(string name, string value)
		{
			return value == null ? null : new XAttribute(name, IRFWire.Clean(value));
		}

		private IRFQueryResponse List(params object[] what)
		{
			return new IRFQueryResponse(Send("maplist", new XElement(_opts), new XElement("what", what)), true);
		}
	}
}
