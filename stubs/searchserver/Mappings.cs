// Stand-in search server: mapping documents (best bets, aliases, related inputs) and the server's parameters.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;

namespace searchserver
{
	public partial class SearchIndex
	{
		private static string MapKey(string mapping, string input, string ns)
		{
			return mapping + "\u0001" + Norm(input) + "\u0001" + (ns ?? "");
		}

		private static Document ToMapDocument(XElement map)
		{
			string mapping = (string)map.Attribute("mapping"), input = (string)map.Attribute("input"), ns = (string)map.Attribute("ns");
			Document d = new Document
			{
				new StringField("@mapping", mapping, Field.Store.NO),
				new StringField("@input", Norm(input), Field.Store.NO),
				new StringField("@ns", ns ?? "", Field.Store.NO),
				new StringField("@lang", (string)map.Attribute("lang") ?? "", Field.Store.NO),
				new StringField("@mkey", MapKey(mapping, input, ns), Field.Store.NO),
				new StoredField(SRC, map.ToString(SaveOptions.DisableFormatting))
			};
			foreach (XElement t in map.Elements("t").Where(t => t.Attribute("id") != null))
				d.Add(new StringField("@target", Key((string)t.Attribute("id"), (string)t.Attribute("type")), Field.Store.NO));
			return d;
		}

		/// <summary>Defines (replacing those of the same kind, input and namespace) or deletes mapping documents; parameters are set or reset.</summary>
		private XElement MapIndex(XElement req)
		{
			string type = (string)req.Attribute("type");
			int wait = (int?)req.Attribute("wait") ?? 0;
			if (!System.Threading.Monitor.TryEnter(_write, wait > 0 ? wait * 1000 : System.Threading.Timeout.Infinite))
				throw new ServerError(ServerError.REJECTED, "the index is busy; the request waited " + wait + "s");
			try
			{
				CheckState(true);
				int n = 0;
				foreach (XElement m in req.Element("docs").Elements("map"))
				{
					string mapping = (string)m.Attribute("mapping"), input = (string)m.Attribute("input");
					if (mapping == "parameter")
						SetParam(input, type == "define" ? (long)m.Attribute("value") : Params(input)[1]);
					else if (type == "define")
						_maps.UpdateDocument(new Term("@mkey", MapKey(mapping, input, (string)m.Attribute("ns"))), ToMapDocument(m));
					else
						_maps.DeleteDocuments(new Term("@mkey", MapKey(mapping, input, (string)m.Attribute("ns"))));
					n++;
				}
				Commit();
				return new XElement("ok", new XAttribute("type", type), new XAttribute("n", n), new XAttribute("tid", Tid(_tid)));
			}
			finally
			{
				System.Threading.Monitor.Exit(_write);
			}
		}

		private List<XElement> FindMappings(params string[] fieldValues)
		{
			BooleanQuery q = new BooleanQuery();
			for (int i = 0; i + 1 < fieldValues.Length; i += 2)
				if (fieldValues[i + 1] != null)
					q.Add(new TermQuery(new Term(fieldValues[i], fieldValues[i + 1])), Occur.MUST);
			_mapsSearch.MaybeRefreshBlocking();
			IndexSearcher s = _mapsSearch.Acquire();
			try
			{
				return s.Search(q, Math.Max(1, s.IndexReader.MaxDoc)).ScoreDocs.Select(sd => XElement.Parse(s.Doc(sd.Doc).Get(SRC)))
					.OrderBy(m => (string)m.Attribute("input"), StringComparer.Ordinal).ThenBy(m => (string)m.Attribute("ns") ?? "", StringComparer.Ordinal).ToList();
			}
			finally
			{
				_mapsSearch.Release(s);
			}
		}

		/// <summary>Lists mappings by kind, input, namespace and language, or best bets by target; bounds are 1-based.</summary>
		private XElement MapList(XElement req)
		{
			CheckState(false);
			XElement opts = req.Element("opts"), what = req.Element("what");
			string mapping = (string)what.Attribute("mapping"), input = (string)what.Attribute("input");
			List<XElement> found;
			if (mapping == "parameter")
				found = ParamNames().Where(p => input == null || Norm(p) == Norm(input)).Select(p => (XElement)Param(p).Element("map"))
					.Where(m => (string)opts.Attribute("custom") != "1" || (string)m.Attribute("value") != (string)m.Attribute("default")).ToList();
			else
				found = FindMappings("@mapping", mapping, "@input", input == null ? null : Norm(input), "@ns", (string)what.Attribute("ns"),
					"@lang", (string)what.Attribute("lang"),
					"@target", what.Attribute("tid") == null ? null : Key((string)what.Attribute("tid"), (string)what.Attribute("ttype")));
			int lower = Math.Max(1, (int?)opts.Attribute("lower") ?? 1), upper = (int?)opts.Attribute("upper") ?? int.MaxValue;
			XElement reply = new XElement("ok", new XAttribute("total", found.Count), new XAttribute("matches", found.Count), new XAttribute("first", lower),
				new XAttribute("timedout", 0), new XAttribute("partial", 0), new XAttribute("maxexp", 0), new XAttribute("duration", "0"), new XAttribute("steps", 1));
			int last = lower - 1;
			for (int i = lower; i <= upper && i <= found.Count; i++, last++)
				reply.Add(found[i - 1]);
			reply.SetAttributeValue("last", last);
			return reply;
		}

		/// <summary>The documents named as best bets for the input (in the namespace, when one is given), weighted.</summary>
		public Query BestBetQuery(string input, string ns)
		{
			BooleanQuery q = new BooleanQuery();
			foreach (XElement m in FindMappings("@mapping", "bestbet", "@input", Norm(input), "@ns", ns))
				foreach (XElement t in m.Elements("t").Where(t => t.Attribute("id") != null))
					q.Add(new TermQuery(new Term(KEY, Key((string)t.Attribute("id"), (string)t.Attribute("type")))) { Boost = (float)t.Attribute("weight") }, Occur.SHOULD);
			return q;
		}

		/// <summary>The inputs the alias and related mappings of a token name, with their weights.</summary>
		public List<KeyValuePair<string, float>> Synonyms(string token)
		{
			List<KeyValuePair<string, float>> l = new List<KeyValuePair<string, float>>();
			foreach (string mapping in new[] { "alias", "related" })
				foreach (XElement m in FindMappings("@mapping", mapping, "@input", Norm(token)))
					foreach (XElement t in m.Elements("t").Where(t => t.Attribute("input") != null))
						l.Add(new KeyValuePair<string, float>((string)t.Attribute("input"), (float)t.Attribute("weight")));
			return l;
		}

		// ---- parameters: value, default, hard minimum, hard maximum ----

		private readonly Dictionary<string, long[]> _params = new Dictionary<string, long[]>();
		private static readonly Dictionary<string, string> PARAM_TEXT = new Dictionary<string, string>
		{
			{ "maxresults", "most documents one query returns" },
			{ "spellmaxedits", "largest edit distance of a spelling correction" },
			{ "maxclauses", "most clauses one boolean query may have" }
		};

		private void LoadParams()
		{
			_params["maxresults"] = new long[] { 100000, 100000, 1, 1000000 };
			_params["spellmaxedits"] = new long[] { 2, 2, 1, 2 };
			_params["maxclauses"] = new long[] { 1024, 1024, 16, 65536 };
			string file = Path.Combine(_data, "params");
			if (File.Exists(file))
				foreach (string line in File.ReadAllLines(file))
				{
					string[] p = line.Split('\t');
					if (p.Length == 2 && _params.ContainsKey(p[0]))
						_params[p[0]][0] = long.Parse(p[1], CultureInfo.InvariantCulture);
				}
			BooleanQuery.MaxClauseCount = (int)_params["maxclauses"][0];
		}

		private IEnumerable<string> ParamNames()
		{
			return _params.Keys.OrderBy(k => k, StringComparer.Ordinal);
		}

		private long[] Params(string name)
		{
			long[] p;
			if (name == null || !_params.TryGetValue(name.ToLowerInvariant(), out p))
				throw new ServerError(ServerError.REQUEST, "no server parameter " + name);
			return p;
		}

		public long ParamValue(string name)
		{
			return Params(name)[0];
		}

		private void SetParam(string name, long value)
		{
			long[] p = Params(name);
			if (value < p[2] || value > p[3])
				throw new ServerError(ServerError.REQUEST, "parameter " + name + " must be within " + p[2] + ".." + p[3]);
			p[0] = value;
			BooleanQuery.MaxClauseCount = (int)_params["maxclauses"][0];
			File.WriteAllLines(Path.Combine(_data, "params"), _params.Select(kv => kv.Key + "\t" + kv.Value[0].ToString(CultureInfo.InvariantCulture)).ToArray());
		}

		private XElement Param(string name)
		{
			long[] p = Params(name);
			return new XElement("ok", new XElement("map", new XAttribute("mapping", "parameter"), new XAttribute("input", name.ToLowerInvariant()),
				new XAttribute("value", p[0]), new XAttribute("default", p[1]), new XAttribute("min", p[2]), new XAttribute("max", p[3]),
				new XAttribute("description", PARAM_TEXT[name.ToLowerInvariant()])));
		}
	}
}
