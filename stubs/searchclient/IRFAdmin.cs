// Stand-in for the native search client library: administration requests (status, cluster status, checkpoints, node state, purge, reset, ping, log analysis).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Linq;

namespace com.dalrilia.openkernel
{
	public class IRFStatusResponse : IRFReply
	{
		public IRFStatusResponse(XElement e) : base(e) { }
	}

	public class IRFStatusRequest : IRFRequest
	{
		public IRFStatusRequest(IRFConnection con) : base(con) { }
		public IRFStatusResponse Execute() { return new IRFStatusResponse(Send("status")); }
	}

	public class IRFNode : IRFReply
	{
		public IRFNode(XElement e) : base(e) { }
	}

	public class IRFClusterStatusResponse : IRFReply
	{
		public IRFClusterStatusResponse(XElement e) : base(e) { }

		public IRFNode[] GetNodes()
		{
			List<IRFNode> l = new List<IRFNode>();
			foreach (XElement n in _e.Elements("node"))
				l.Add(new IRFNode(n));
			return l.ToArray();
		}

		public int[] Ints(string element)
		{
			List<int> l = new List<int>();
			foreach (XElement x in _e.Elements(element))
				l.Add(int.Parse(x.Value, CultureInfo.InvariantCulture));
			return l.ToArray();
		}
	}

	public class IRFClusterStatusRequest : IRFRequest
	{
		public IRFClusterStatusRequest(IRFConnection con) : base(con) { }
		public IRFClusterStatusResponse Execute() { return new IRFClusterStatusResponse(Send("clusterstatus")); }
	}

	public class IRFCheckpointResponse : IRFReply
	{
		public IRFCheckpointResponse(XElement e) : base(e) { }

		public long NodeBytes(string node, string what)
		{
			foreach (XElement n in _e.Elements("node"))
				if ((string)n.Attribute("name") == node)
					return (long)n.Attribute(what);
			return what == "total" ? 1 : 0;
		}
	}

	public class IRFCheckpointRequest : IRFRequest
	{
		public IRFCheckpointRequest(IRFConnection con) : base(con) { }

		/// <summary>action: create, restore, commit, abort or status.</summary>
		public IRFCheckpointResponse Run(string action, bool readOnly, string path)
		{
			return new IRFCheckpointResponse(Send("checkpoint", new XAttribute("action", action), new XAttribute("readonly", readOnly ? 1 : 0),
				path == null ? null : new XAttribute("path", path)));
		}
	}

	public class IRFPingRequest : IRFRequest
	{
		public IRFPingRequest(IRFConnection con) : base(con) { }
		public void Execute() { Send("ping"); }
	}

	/// <summary>Answer of the requests that succeed or not: a refusal of the server becomes an unsuccessful answer.</summary>
	public class IRFOutcome : IRFReply
	{
		public IRFOutcome(XElement e) : base(e) { }

		public static XElement Ask(Func<XElement> send)
		{
			try
			{
				return send();
			}
			catch (ERFAPIException e) when (e.Code != ERFAPIException.IO && e.Code != ERFAPIException.CONNECT)
			{
				return new XElement("ok", new XAttribute("success", 0), new XAttribute("message", e.Message));
			}
		}

		public bool WasSuccessful() { return S("success") != "0"; }
		public string ErrorMessage() { return S("message"); }
	}

	public class IRFPurgeResponse : IRFOutcome
	{
		public IRFPurgeResponse(XElement e) : base(e) { }
	}

	public class IRFPurgeRequest : IRFRequest
	{
		public IRFPurgeRequest(IRFConnection con) : base(con) { }
		public IRFPurgeResponse Execute() { return new IRFPurgeResponse(IRFOutcome.Ask(() => Send("purge"))); }
	}

	public class IRFSoftResetResponse : IRFOutcome
	{
		public IRFSoftResetResponse(XElement e) : base(e) { }
	}

	public class IRFSoftResetRequest : IRFRequest
	{
		public IRFSoftResetRequest(IRFConnection con) : base(con) { }
		public IRFSoftResetResponse Execute() { return new IRFSoftResetResponse(IRFOutcome.Ask(() => Send("softreset"))); }
	}

	public class IRFSetNodeStatusResponse : IRFOutcome
	{
		public IRFSetNodeStatusResponse(XElement e) : base(e) { }
		public string State() { return S("state"); }
	}

	public class IRFSetNodeStatusRequest : IRFRequest
	{
		private readonly string _state, _durability;

		public IRFSetNodeStatusRequest(IRFConnection con, string state, string durability) : base(con)
		{
			_state = state;
			_durability = durability;
		}

		public IRFSetNodeStatusResponse Execute()
		{
			return new IRFSetNodeStatusResponse(IRFOutcome.Ask(() => Send("setnodestatus", new XAttribute("state", _state ?? ""), new XAttribute("durability", _durability ?? ""))));
		}
	}

	public class IRFLogAnalysisResponse : IRFReply
	{
		public IRFLogAnalysisResponse(XElement e) : base(e) { }

		/// <summary>Query strings with their counts, most frequent first.</summary>
		public KeyValuePair<string, int>[] Ranked(string element)
		{
			List<KeyValuePair<string, int>> l = new List<KeyValuePair<string, int>>();
			foreach (XElement q in _e.Elements(element))
				l.Add(new KeyValuePair<string, int>(q.Value, (int)q.Attribute("n")));
			return l.ToArray();
		}

		/// <summary>max, min, mean and standard deviation.</summary>
		public float[] Stats(string element)
		{
			XElement s = _e.Element(element);
			return new[] { (float)s.Attribute("max"), (float)s.Attribute("min"), (float)s.Attribute("mean"), (float)s.Attribute("stddev") };
		}
	}

	public class IRFLogAnalysisRequest : IRFRequest
	{
		private readonly DateTime _start, _end;
		private string _logDir, _tag;
		private int _top = 10;

		public IRFLogAnalysisRequest(IRFConnection con, DateTime start, DateTime end) : base(con)
		{
			_start = start;
			_end = end;
		}

		public void SetLogDir(string dir) { _logDir = dir; }
		public void SetQueryTag(string tag) { _tag = tag; }
		public void SetNumTopQueries(int n) { _top = n; }

		public IRFLogAnalysisResponse Execute()
		{
			return new IRFLogAnalysisResponse(Send("loganalysis", new XAttribute("start", _start.ToString("yyyyMMdd")), new XAttribute("end", _end.ToString("yyyyMMdd")),
				new XAttribute("top", _top), _logDir == null ? null : new XAttribute("dir", _logDir), _tag == null ? null : new XAttribute("tag", _tag)));
		}
	}
}
