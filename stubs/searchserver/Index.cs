// Stand-in search server: the index on disk (documents and mappings, each a Lucene.Net index), indexing and the request dispatch.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using com.dalrilia.openkernel;
using Lucene.Net.Analysis;
using Lucene.Net.Analysis.Standard;
using Lucene.Net.Analysis.TokenAttributes;
using Lucene.Net.Analysis.Util;
using Lucene.Net.Documents;
using Lucene.Net.Index;
using Lucene.Net.Search;
using Lucene.Net.Store;
using Lucene.Net.Util;
using Directory = Lucene.Net.Store.Directory;

namespace searchserver
{
	public partial class SearchIndex : IDisposable
	{
		public const LuceneVersion VERSION = LuceneVersion.LUCENE_48;
		public const string KEY = "@key", SRC = "@src", FIELDS = "@fields";

		private readonly string _data;
		private readonly string _nodeName;
		public string Address;
		public int Port;
		public int Connections;
		private readonly Analyzer _analyzer = new StandardAnalyzer(VERSION, CharArraySet.EMPTY_SET);
		private readonly object _write = new object();
		private IndexWriter _docs, _maps;
		private SearcherManager _docsSearch, _mapsSearch;
		private long _tid;
		private long _merges;
		private string _state = "run", _durability = "durable";
		private readonly Dictionary<string, string> _numeric = new Dictionary<string, string>();
		private readonly List<string[]> _errors = new List<string[]>();
		private readonly DateTime _started = DateTime.Now;

		public SearchIndex(string dataDir, string nodeName)
		{
			_data = Path.GetFullPath(dataDir);
			_nodeName = nodeName;
			System.IO.Directory.CreateDirectory(_data);
			LoadState();
			Open();
		}

		private string DocsDir { get { return Path.Combine(_data, "docs"); } }
		private string MapsDir { get { return Path.Combine(_data, "mappings"); } }
		private string LogsDir { get { return Path.Combine(_data, "logs"); } }

		private class CountingMergeScheduler : ConcurrentMergeScheduler
		{
			private readonly SearchIndex _owner;
			public CountingMergeScheduler(SearchIndex owner) { _owner = owner; }

			protected override void DoMerge(MergePolicy.OneMerge merge)
			{
				base.DoMerge(merge);
				Interlocked.Increment(ref _owner._merges);
			}
		}

		private void Open()
		{
			_docs = new IndexWriter(FSDirectory.Open(new DirectoryInfo(DocsDir)),
				new IndexWriterConfig(VERSION, _analyzer) { OpenMode = OpenMode.CREATE_OR_APPEND, MergeScheduler = new CountingMergeScheduler(this) });
			_maps = new IndexWriter(FSDirectory.Open(new DirectoryInfo(MapsDir)), new IndexWriterConfig(VERSION, _analyzer) { OpenMode = OpenMode.CREATE_OR_APPEND });
			_docs.Commit();
			_maps.Commit();
			_docsSearch = new SearcherManager(_docs, true, null);
			_mapsSearch = new SearcherManager(_maps, true, null);
		}

		private void Close()
		{
			_docsSearch.Dispose();
			_mapsSearch.Dispose();
			_docs.Dispose();
			_maps.Dispose();
		}

		public void Dispose()
		{
			lock (_write)
				Close();
		}

		/// <summary>The transaction counter and the numeric field types are kept beside the index.</summary>
		private void LoadState()
		{
			string tid = Path.Combine(_data, "tid");
			_tid = File.Exists(tid) ? long.Parse(File.ReadAllText(tid).Trim(), CultureInfo.InvariantCulture) : 0;
			string fields = Path.Combine(_data, "numeric-fields");
			_numeric.Clear();
			if (File.Exists(fields))
				foreach (string line in File.ReadAllLines(fields))
				{
					string[] p = line.Split('\t');
					if (p.Length == 2)
						_numeric[p[0]] = p[1];
				}
			LoadParams();
		}

		private void SaveState()
		{
			File.WriteAllText(Path.Combine(_data, "tid"), _tid.ToString(CultureInfo.InvariantCulture));
			File.WriteAllLines(Path.Combine(_data, "numeric-fields"), _numeric.Select(kv => kv.Key + "\t" + kv.Value).ToArray());
		}

		public static string Tid(long serial)
		{
			return "0." + (uint)(serial >> 32) + "." + (uint)serial;
		}

		public void RecordError(string message)
		{
			lock (_errors)
			{
				_errors.Add(new[] { DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"), message });
				if (_errors.Count > 100)
					_errors.RemoveAt(0);
			}
		}

		public XElement Handle(string op, XElement req, string client)
		{
			switch (op)
			{
				case "index": return Index(req);
				case "profile": return Profile(req);
				case "query": return Query(req, client);
				case "mapindex": return MapIndex(req);
				case "maplist": return MapList(req);
				case "param": return Param((string)req.Attribute("input"));
				case "status": return Status();
				case "clusterstatus": return ClusterStatus();
				case "checkpoint": return Checkpoint((string)req.Attribute("action"), (string)req.Attribute("readonly") == "1", (string)req.Attribute("path"));
				case "ping": return new XElement("ok");
				case "purge": return Purge();
				case "softreset": return SoftReset();
				case "setnodestatus": return SetNodeStatus((string)req.Attribute("state"), (string)req.Attribute("durability"));
				case "loganalysis": return LogAnalysis(req);
				default: throw new ServerError(ServerError.REQUEST, "unknown request " + op);
			}
		}

		// ---- text ----

		public static string Norm(string s)
		{
			return Regex.Replace((s ?? "").Trim().ToLowerInvariant(), @"\s+", " ");
		}

		/// <summary>The tokens of a text as the index holds them, with their places in the text.</summary>
		public List<Tuple<string, int, int>> Tokens(string field, string text)
		{
			List<Tuple<string, int, int>> l = new List<Tuple<string, int, int>>();
			using (TokenStream ts = _analyzer.GetTokenStream(field, new StringReader(text ?? "")))
			{
				ICharTermAttribute term = ts.AddAttribute<ICharTermAttribute>();
				IOffsetAttribute off = ts.AddAttribute<IOffsetAttribute>();
				ts.Reset();
				while (ts.IncrementToken())
					l.Add(Tuple.Create(term.ToString(), off.StartOffset, off.EndOffset));
				ts.End();
			}
			return l;
		}

		public List<string> Terms(string field, string text)
		{
			return Tokens(field, text).Select(t => t.Item1).ToList();
		}

		public string NumericKind(string field)
		{
			string k;
			lock (_numeric)
				return _numeric.TryGetValue(field, out k) ? k : null;
		}

		// ---- documents ----

		private void CheckState(bool write)
		{
			if (_state == "run" || (!write && _state == "readonly"))
				return;
			throw new ServerError(ServerError.REJECTED, "node " + _nodeName + " is " + _state + " and takes no " + (write ? "index" : "query") + " requests");
		}

		/// <summary>Reads the files of external fields into their text; returns the reason when it cannot.</summary>
		private static string Convert(XElement doc)
		{
			foreach (XElement f in doc.Elements("f").Where(f => (string)f.Attribute("kind") == "x" && !f.Elements("v").Any()))
			{
				string path = (string)f.Attribute("path");
				string text;
				try
				{
					text = IRFText.FileToText(path, (int?)f.Attribute("max") ?? 0);
				}
				catch (Exception e)
				{
					return "cannot read " + path + ": " + e.Message;
				}
				if (text == null)
					return "cannot convert " + path + " to text: unsupported format";
				f.Add(new XElement("v", text));
			}
			return null;
		}

		public Document ToDocument(XElement doc)
		{
			string id = (string)doc.Attribute("id"), type = (string)doc.Attribute("type");
			Document d = new Document
			{
				new StringField("@id", id, Field.Store.YES),
				new StringField("@type", type, Field.Store.YES),
				new StringField(KEY, Key(id, type), Field.Store.NO),
				new StoredField(SRC, doc.ToString(SaveOptions.DisableFormatting))
			};
			foreach (XElement f in doc.Elements("f"))
			{
				string name = (string)f.Attribute("name"), kind = (string)f.Attribute("kind");
				d.Add(new StringField(FIELDS, name, Field.Store.NO));
				if (kind == "i" || kind == "f")
				{
					double num = double.Parse((string)f.Attribute("num"), CultureInfo.InvariantCulture);
					lock (_numeric)
						if (!_numeric.ContainsKey(name))
							_numeric[name] = kind;
					if (NumericKind(name) == "i")
					{
						d.Add(new Int32Field(name, (int)num, Field.Store.NO));
						d.Add(new NumericDocValuesField(name, (long)(int)num));
					}
					else
					{
						d.Add(new SingleField(name, (float)num, Field.Store.NO));
						d.Add(new SingleDocValuesField(name, (float)num));
					}
					continue;
				}
				bool first = true;
				foreach (XElement v in f.Elements("v"))
				{
					d.Add(new TextField(name, v.Value, Field.Store.NO));
					d.Add(new StringField("=" + name, Norm(v.Value), Field.Store.NO));
					if (first)
						d.Add(new SortedDocValuesField("~" + name, new BytesRef(Norm(v.Value))));
					first = false;
				}
			}
			return d;
		}

		public static string Key(string id, string type)
		{
			return type + "\u0001" + id;
		}

		/// <summary>The stored form of a document, or null when the index has none with this key.</summary>
		private XElement Stored(IndexSearcher s, string id, string type)
		{
			TopDocs td = s.Search(new TermQuery(new Term(KEY, Key(id, type))), 1);
			return td.TotalHits == 0 ? null : XElement.Parse(s.Doc(td.ScoreDocs[0].Doc).Get(SRC));
		}

		/// <summary>The stored document with the new fields in place of those of the same name; "r" fields go.</summary>
		private static XElement Merge(XElement old, XElement update)
		{
			HashSet<string> names = new HashSet<string>(update.Elements("f").Select(f => (string)f.Attribute("name")));
			XElement merged = new XElement("doc", old.Attributes());
			merged.Add(old.Elements("f").Where(f => !names.Contains((string)f.Attribute("name"))));
			merged.Add(update.Elements("f").Where(f => (string)f.Attribute("kind") != "r"));
			return merged;
		}

		private XElement Index(XElement req)
		{
			string type = (string)req.Attribute("type");
			int wait = (int?)req.Attribute("wait") ?? 0;
			if (!Monitor.TryEnter(_write, wait > 0 ? wait * 1000 : Timeout.Infinite))
				throw new ServerError(ServerError.REJECTED, "the index is busy; the request waited " + wait + "s");
			try
			{
				CheckState(true);
				XElement reply = new XElement("ok", new XAttribute("type", type));
				int n = 0;
				_docsSearch.MaybeRefreshBlocking();
				IndexSearcher s = _docsSearch.Acquire();
				try
				{
					if (type == "deletebyquery")
					{
						Query q = new QueryBuilder(this, s.IndexReader, null).Build(req.Element("q").Elements().First());
						n = s.Search(q, 1).TotalHits;
						_docs.DeleteDocuments(q);
					}
					else
					{
						List<XElement> docs = req.Element("docs").Elements("doc").ToList();
						List<XElement> stored = docs.Select(d => type == "delete" ? null : Stored(s, (string)d.Attribute("id"), (string)d.Attribute("type"))).ToList();
						for (int i = 0; i < docs.Count; i++)
						{
							string what = "document " + (string)docs[i].Attribute("type") + " " + (string)docs[i].Attribute("id");
							if (type == "add" && stored[i] != null)
								throw new ServerError(ServerError.REQUEST, what + " already exists");
							if (type == "update" && stored[i] == null)
								throw new ServerError(ServerError.REQUEST, what + " does not exist");
						}
						for (int i = 0; i < docs.Count; i++)
						{
							XElement d = docs[i];
							Term key = new Term(KEY, Key((string)d.Attribute("id"), (string)d.Attribute("type")));
							if (type == "delete")
							{
								_docs.DeleteDocuments(key);
								n++;
								continue;
							}
							if (stored[i] == null && type == "updateexisting")
								continue;
							XElement full = stored[i] == null ? new XElement("doc", d.Attributes(), d.Elements("f").Where(f => (string)f.Attribute("kind") != "r")) : Merge(stored[i], d);
							string failure = Convert(full);
							if (failure != null)
							{
								reply.Add(new XElement("failed", new XAttribute("id", (string)d.Attribute("id")), new XAttribute("type", (string)d.Attribute("type")), failure));
								continue;
							}
							_docs.UpdateDocument(key, ToDocument(full));
							n++;
						}
					}
				}
				finally
				{
					_docsSearch.Release(s);
				}
				Commit();
				reply.SetAttributeValue("n", n);
				reply.SetAttributeValue("tid", Tid(_tid));
				return reply;
			}
			finally
			{
				Monitor.Exit(_write);
			}
		}

		/// <summary>Makes the changes durable and searchable under a new transaction.</summary>
		private void Commit()
		{
			_tid++;
			_docs.Commit();
			_maps.Commit();
			SaveState();
			_docsSearch.MaybeRefreshBlocking();
			_mapsSearch.MaybeRefreshBlocking();
		}

		/// <summary>Indexes the documents on their own, in memory, and tells which clause of the profile query each matches.</summary>
		private XElement Profile(XElement req)
		{
			CheckState(false);
			XElement reply = new XElement("ok");
			using (Directory dir = new RAMDirectory())
			{
				using (IndexWriter w = new IndexWriter(dir, new IndexWriterConfig(VERSION, _analyzer)))
					foreach (XElement d in req.Element("docs").Elements("doc"))
					{
						XElement full = new XElement(d);
						if (Convert(full) == null)
							w.AddDocument(ToDocument(full));
					}
				using (DirectoryReader r = DirectoryReader.Open(dir))
				{
					IndexSearcher s = new IndexSearcher(r);
					List<XElement> clauses = req.Element("q").Elements().First().Elements().Where(e => e.Name != "sm").ToList();
					int total = 0;
					for (int i = 0; i < clauses.Count; i++)
					{
						Query q = new QueryBuilder(this, r, null).Build(clauses[i]);
						foreach (ScoreDoc sd in s.Search(q, Math.Max(1, r.MaxDoc)).ScoreDocs)
						{
							Document doc = s.Doc(sd.Doc);
							reply.Add(new XElement("m", new XAttribute("id", doc.Get("@id")), new XAttribute("type", doc.Get("@type")), new XAttribute("q", i)));
							total++;
						}
					}
					reply.SetAttributeValue("total", total);
				}
			}
			return reply;
		}
	}
}
