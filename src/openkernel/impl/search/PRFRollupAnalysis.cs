/*
 * Rollup grouping analysis over one or more fields; the single-field constructors pass the field
 * through One to the array forms.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFRollupAnalysis = com.dalrilia.openkernel.IRFRollupAnalysis;
	
	/// <summary>
	/// Rollup form of grouping analysis.
	/// </summary>
	public class PRFRollupAnalysis : PRFGroupingAnalysis
	{
		public PRFRollupAnalysis(System.String[] fields, int numGroups) : base(new IRFRollupAnalysis(fields, numGroups))
		{
		}

		public PRFRollupAnalysis(System.String field, int numGroups) : this(One(field), numGroups)
		{
		}

		public PRFRollupAnalysis(System.String[] fields, int numGroups, bool useTermFrequency, bool normalizeScore, bool useIDFWeighting, System.String metric)
			: this(fields, numGroups)
		{
			// Extra options are set by name on the native analysis once the two-argument
			// constructor has built it; metric is passed through with no check.
			_peer.Set("tf", useTermFrequency);
			_peer.Set("normalize", normalizeScore);
			_peer.Set("idf", useIDFWeighting);
			_peer.Set("metric", metric);
		}

		public PRFRollupAnalysis(System.String field, int numGroups, bool useTermFrequency, bool normalizeScore, bool useIDFWeighting, System.String metric)
			: this(One(field), numGroups, useTermFrequency, normalizeScore, useIDFWeighting, metric)
		{
		}
	}
}
