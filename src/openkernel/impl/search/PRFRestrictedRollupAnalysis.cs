/*
 * Rollup analysis limited to a token list, which doInclude marks as included or excluded.
 * Single-field constructors route the field through One to the array forms. The longer forms build
 * the base analysis first, then set extra options.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFRestrictedRollupAnalysis = com.dalrilia.openkernel.IRFRestrictedRollupAnalysis;
	
	/// <summary>
	/// Rollup analysis restricted to tokens that are included or excluded.
	/// </summary>
	public class PRFRestrictedRollupAnalysis : PRFGroupingAnalysis
	{
		public PRFRestrictedRollupAnalysis(System.String[] fields, int numGroups, System.String[] restrictTokens, bool doInclude)
			: base(new IRFRestrictedRollupAnalysis(fields, numGroups, restrictTokens, doInclude))
		{
		}

		public PRFRestrictedRollupAnalysis(System.String field, int numGroups, System.String[] restrictTokens, bool doInclude)
			: this(One(field), numGroups, restrictTokens, doInclude)
		{
		}

		public PRFRestrictedRollupAnalysis(System.String[] fields, int numGroups, System.String[] restrictTokens, bool doInclude, bool normalizeScore, bool useIDFWeighting)
			: this(fields, numGroups, restrictTokens, doInclude)
		{
			// Options are set on the native analysis by name after the base constructor has
			// created it; the four-argument constructor does not set them.
			_peer.Set("normalize", normalizeScore);
			_peer.Set("idf", useIDFWeighting);
		}

		public PRFRestrictedRollupAnalysis(System.String field, int numGroups, System.String[] restrictTokens, bool doInclude, bool normalizeScore, bool useIDFWeighting)
			: this(One(field), numGroups, restrictTokens, doInclude, normalizeScore, useIDFWeighting)
		{
		}
	}
}
