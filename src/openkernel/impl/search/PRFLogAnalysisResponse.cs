/*
 * Turns the native log analysis result into the public result types. Ranked query lists become
 * OpenSearchRankedQuery arrays, and four-number statistics become OpenSearchStatCollection
 * objects. Each public getter picks a section of the native result by a fixed key string and
 * passes it through Ranked, Stats or List.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFLogAnalysisResponse = com.dalrilia.openkernel.IRFLogAnalysisResponse;
	
	/// <summary>
	/// Proxy holding the native response of a log analysis.
	/// </summary>
	public class PRFLogAnalysisResponse : PRFProxy, ISearchLogAnalysisResponse
	{
		private IRFLogAnalysisResponse _peer;
		
		public PRFLogAnalysisResponse(IRFLogAnalysisResponse peer)
		{
			_peer = peer;
		}

		override public void Free()
		{
		}

		private OpenSearchRankedQuery[] Ranked(System.String element)
		{
			// Copies each query/frequency pair in the order the native side gives it; an empty
			// array gives an empty result.
			System.Collections.Generic.KeyValuePair<System.String, int>[] r = _peer.Ranked(element);
			OpenSearchRankedQuery[] result = new OpenSearchRankedQuery[r.Length];
			for (int i = 0; i < r.Length; i++)
				result[i] = new OpenSearchRankedQuery { _queryString = r[i].Key, _frequency = r[i].Value };
			return result;
		}

		private OpenSearchStatCollection Stats(System.String element)
		{
			// Reads the first four floats as maximum, minimum, mean and standard deviation, in
			// that order; an array shorter than four raises IndexOutOfRangeException.
			float[] s = _peer.Stats(element);
			return new OpenSearchStatCollection { _max = s[0], _min = s[1], _mean = s[2], _stddev = s[3] };
		}

		public virtual OpenSearchRankedQuery[] GetMostCommonQueries() { return Ranked("common"); }
		public virtual OpenSearchRankedQuery[] GetMostCommonZeroResultsQueries() { return Ranked("zero"); }
		public virtual System.String[] GetMissingLogs() { return _peer.List("missing"); }
		public virtual OpenSearchStatCollection GetQueriesPerDayStats() { return Stats("perday"); }
		public virtual OpenSearchStatCollection GetQueryDurationsStats() { return Stats("durations"); }
	}
}
