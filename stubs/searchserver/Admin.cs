// Stand-in search server: status, cluster status (one node), checkpoints, node state, purge, soft reset and query log analysis.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using Lucene.Net.Index;
using Lucene.Net.Search;

namespace searchserver
{
	public partial class SearchIndex
	{
		private static readonly string[] STATES = { "offline", "standby", "recover", "readonly", "stall", "run" };
		private string _checkpointPath, _restorePath;
		private long _checkpointTid, _creates, _failedCreates, _restores, _failedRestores, _bytesCopied, _bytesTotal;
		private bool _lastCheckpointOk = true;

		private static long Size(string dir)
		{
			return System.IO.Directory.Exists(dir) ? new DirectoryInfo(dir).GetFiles("*", SearchOption.AllDirectories).Sum(f => f.Length) : 0;
		}

		/// <summary>Total and available memory in bytes, from /proc/meminfo where the system has it.</summary>
		private static long[] Memory()
		{
			long[] m = { 0, 0 };
			try
			{
				foreach (string line in File.ReadAllLines("/proc/meminfo"))
				{
					Match x = Regex.Match(line, @"^(MemTotal|MemAvailable):\s+(\d+) kB");
					if (x.Success)
						m[x.Groups[1].Value == "MemTotal" ? 0 : 1] = long.Parse(x.Groups[2].Value) * 1024;
				}
			}
			catch (IOException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			return m;
		}

		private XElement Status()
		{
			_docsSearch.MaybeRefreshBlocking();
			IndexSearcher s = _docsSearch.Acquire();
			try
			{
				IndexReader r = s.IndexReader;
				TimeSpan up = DateTime.Now - _started;
				long[] mem = Memory();
				XElement e = new XElement("ok",
					new XAttribute("installdir", AppDomain.CurrentDomain.BaseDirectory), new XAttribute("currentdir", Environment.CurrentDirectory),
					new XAttribute("indexdir", DocsDir), new XAttribute("pid", Process.GetCurrentProcess().Id),
					new XAttribute("total", r.MaxDoc), new XAttribute("live", r.NumDocs), new XAttribute("dead", r.MaxDoc - r.NumDocs),
					new XAttribute("readonly", _state == "readonly" ? 1 : 0), new XAttribute("staticarchives", r.Leaves.Count), new XAttribute("dynamicarchives", 0),
					new XAttribute("ssmerges", System.Threading.Interlocked.Read(ref _merges)), new XAttribute("docsetsize", r.NumDocs),
					new XAttribute("totalmem", mem[0]), new XAttribute("availmem", mem[1]),
					new XAttribute("version", "stand-in search server on Lucene.Net " + typeof(IndexWriter).Assembly.GetName().Version),
					new XAttribute("connections", Connections),
					new XAttribute("uptime", string.Format(CultureInfo.InvariantCulture, "{0}d {1:00}:{2:00}:{3:00}", up.Days, up.Hours, up.Minutes, up.Seconds)),
					new XAttribute("node", _nodeName), new XAttribute("partition", 0), new XAttribute("state", _state));
				lock (_errors)
				{
					e.SetAttributeValue("errors", _errors.Count);
					foreach (string[] err in _errors)
						e.Add(new XElement("error", err[1]), new XElement("errortime", err[0]));
				}
				return e;
			}
			finally
			{
				_docsSearch.Release(s);
			}
		}

		/// <summary>One node holding the one partition: the cluster can query and index as far as the node's state lets it.</summary>
		private XElement ClusterStatus()
		{
			int query = _state == "run" || _state == "readonly" ? 3 : 0, index = _state == "run" ? 3 : 0;
			long free = 0;
			try
			{
				free = new DriveInfo(Path.GetPathRoot(_data)).AvailableFreeSpace;
			}
			catch (Exception)
			{
			}
			string tid = Tid(_tid);
			return new XElement("ok", new XAttribute("nodes", 1), new XAttribute("partitions", 1),
				new XAttribute("querystate", query), new XAttribute("indexstate", index),
				new XAttribute("lexicontid", tid), new XAttribute("docsettid", tid), new XAttribute("checkpointtid", Tid(_checkpointTid)),
				new XAttribute("kbused", (Size(DocsDir) + Size(MapsDir)) / 1024), new XAttribute("kbfree", free / 1024), new XAttribute("home", _data),
				new XAttribute("restorepath", _restorePath ?? ""), new XAttribute("restoreprogress", _restorePath == null ? "" : "done"),
				new XElement("pquerystate", query), new XElement("pindexstate", index),
				new XElement("node", new XAttribute("name", _nodeName), new XAttribute("address", Address ?? ""), new XAttribute("port", Port),
					new XAttribute("partition", 0), new XAttribute("state", _state), new XAttribute("lexicontid", tid), new XAttribute("docsettid", tid)));
		}

		private void Copy(string from, string to)
		{
			System.IO.Directory.CreateDirectory(to);
			foreach (FileInfo f in new DirectoryInfo(from).GetFiles())
			{
				if (f.Name == "write.lock")
					continue;
				string target = Path.Combine(to, f.Name);
				if (File.Exists(target))
					File.SetAttributes(target, FileAttributes.Normal);
				f.CopyTo(target, true);
				_bytesCopied += f.Length;
			}
		}

		/// <summary>
		/// create: copies the committed index into checkpoints/&lt;transaction&gt; (read-only files when asked);
		/// restore: puts the last checkpoint, or the one at path, back in place of the index; commit: makes the changes
		/// durable; abort: nothing runs in the background to stop; status: the counts.
		/// </summary>
		private XElement Checkpoint(string action, bool readOnly, string path)
		{
			lock (_write)
			{
				try
				{
					switch (action)
					{
						case "create":
							_docs.Commit();
							_maps.Commit();
							string dir = Path.Combine(_data, "checkpoints", Tid(_tid));
							_bytesCopied = 0;
							_bytesTotal = Size(DocsDir) + Size(MapsDir);
							Copy(DocsDir, Path.Combine(dir, "docs"));
							Copy(MapsDir, Path.Combine(dir, "mappings"));
							File.WriteAllText(Path.Combine(dir, "tid"), _tid.ToString(CultureInfo.InvariantCulture));
							if (readOnly)
								foreach (FileInfo f in new DirectoryInfo(dir).GetFiles("*", SearchOption.AllDirectories))
									f.Attributes |= FileAttributes.ReadOnly;
							_checkpointPath = dir;
							_checkpointTid = _tid;
							_creates++;
							break;
						case "restore":
							string from = path ?? _checkpointPath;
							if (from == null || !File.Exists(Path.Combine(from, "tid")))
								throw new ServerError(ServerError.CHECKPOINT, "no checkpoint at " + (from ?? "(none created)"));
							_bytesCopied = 0;
							_bytesTotal = Size(from);
							Close();
							foreach (string d in new[] { DocsDir, MapsDir })
								if (System.IO.Directory.Exists(d))
									System.IO.Directory.Delete(d, true);
							Copy(Path.Combine(from, "docs"), DocsDir);
							Copy(Path.Combine(from, "mappings"), MapsDir);
							foreach (FileInfo f in new DirectoryInfo(DocsDir).GetFiles().Concat(new DirectoryInfo(MapsDir).GetFiles()))
								f.Attributes &= ~FileAttributes.ReadOnly;
							_tid = long.Parse(File.ReadAllText(Path.Combine(from, "tid")).Trim(), CultureInfo.InvariantCulture);
							SaveState();
							Open();
							_restorePath = from;
							_restores++;
							break;
						case "commit":
							_docs.Commit();
							_maps.Commit();
							break;
						case "abort":
						case "status":
							break;
						default:
							throw new ServerError(ServerError.CHECKPOINT, "unknown checkpoint action " + action);
					}
					if (action != "status")
						_lastCheckpointOk = true;
				}
				catch (Exception e)
				{
					_lastCheckpointOk = false;
					if (action == "create") _failedCreates++;
					if (action == "restore") _failedRestores++;
					if (e is ServerError)
						throw;
					throw new ServerError(ServerError.CHECKPOINT, "checkpoint " + action + " failed: " + e.Message);
				}
				return new XElement("ok", new XAttribute("success", _lastCheckpointOk ? 1 : 0), new XAttribute("creating", 0), new XAttribute("restoring", 0),
					new XAttribute("aborting", 0), new XAttribute("creates", _creates), new XAttribute("failedcreates", _failedCreates),
					new XAttribute("restores", _restores), new XAttribute("failedrestores", _failedRestores), new XAttribute("coordinator", _nodeName),
					new XElement("node", new XAttribute("name", _nodeName), new XAttribute("copied", _bytesCopied), new XAttribute("total", Math.Max(1, _bytesTotal))));
			}
		}

		private XElement Purge()
		{
			lock (_write)
			{
				CheckState(true);
				_docs.DeleteAll();
				_maps.DeleteAll();
				Commit();
				return new XElement("ok", new XAttribute("success", 1));
			}
		}

		/// <summary>Reopens the index from disk and clears the error list.</summary>
		private XElement SoftReset()
		{
			lock (_write)
			{
				Close();
				LoadState();
				Open();
				lock (_errors)
					_errors.Clear();
				return new XElement("ok", new XAttribute("success", 1));
			}
		}

		private XElement SetNodeStatus(string state, string durability)
		{
			if (!STATES.Contains(state))
				throw new ServerError(ServerError.REQUEST, "unknown node state \"" + state + "\"");
			if (durability != "" && durability != "durable" && durability != "nondurable")
				throw new ServerError(ServerError.REQUEST, "unknown durability \"" + durability + "\"");
			lock (_write)
			{
				_state = state;
				if (durability != "")
					_durability = durability;
				return new XElement("ok", new XAttribute("success", 1), new XAttribute("state", _state));
			}
		}

		/// <summary>
		/// Reads the query logs of the days from start to end: the most common queries, those with no results,
		/// the days with no log, queries per day and query durations (ms). A tag keeps only queries whose log
		/// information has it as key or value.
		/// </summary>
		private XElement LogAnalysis(XElement req)
		{
			string dir = (string)req.Attribute("dir") ?? LogsDir, tag = (string)req.Attribute("tag");
			int top = (int?)req.Attribute("top") ?? 10;
			DateTime start = DateTime.ParseExact((string)req.Attribute("start"), "yyyyMMdd", CultureInfo.InvariantCulture);
			DateTime end = DateTime.ParseExact((string)req.Attribute("end"), "yyyyMMdd", CultureInfo.InvariantCulture);
			Dictionary<string, int> common = new Dictionary<string, int>(), zero = new Dictionary<string, int>();
			List<double> perDay = new List<double>(), durations = new List<double>();
			XElement reply = new XElement("ok");
			for (DateTime day = start; day <= end; day = day.AddDays(1))
			{
				string file = Path.Combine(dir, "query-" + day.ToString("yyyyMMdd") + ".log");
				if (!File.Exists(file))
				{
					reply.Add(new XElement("missing", Path.GetFileName(file)));
					continue;
				}
				int count = 0;
				foreach (string line in File.ReadAllLines(file))
				{
					string[] p = line.Split('\t');
					if (p.Length < 5)
						continue;
					if (tag != null && !p[3].Split(';').Any(kv => kv.Split('=').Contains(tag)))
						continue;
					count++;
					durations.Add(double.Parse(p[1], CultureInfo.InvariantCulture));
					common[p[4]] = (common.ContainsKey(p[4]) ? common[p[4]] : 0) + 1;
					if (p[2] == "0")
						zero[p[4]] = (zero.ContainsKey(p[4]) ? zero[p[4]] : 0) + 1;
				}
				perDay.Add(count);
			}
			foreach (KeyValuePair<string, int> q in common.OrderByDescending(q => q.Value).ThenBy(q => q.Key, StringComparer.Ordinal).Take(top))
				reply.Add(new XElement("common", new XAttribute("n", q.Value), q.Key));
			foreach (KeyValuePair<string, int> q in zero.OrderByDescending(q => q.Value).ThenBy(q => q.Key, StringComparer.Ordinal).Take(top))
				reply.Add(new XElement("zero", new XAttribute("n", q.Value), q.Key));
			reply.Add(Stats("perday", perDay), Stats("durations", durations));
			return reply;
		}

		private static XElement Stats(string name, List<double> v)
		{
			double mean = v.Count == 0 ? 0 : v.Average();
			double sd = v.Count == 0 ? 0 : Math.Sqrt(v.Sum(x => (x - mean) * (x - mean)) / v.Count);
			return new XElement(name, new XAttribute("max", v.Count == 0 ? 0 : v.Max()), new XAttribute("min", v.Count == 0 ? 0 : v.Min()),
				new XAttribute("mean", mean), new XAttribute("stddev", sd));
		}
	}
}
