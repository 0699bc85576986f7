using com.dalrilia.openkernel.search;
using com.dalrilia.openkernel.utils;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFRestrictedRollupAnalysis = com.dalrilia.openkernel.IRFRestrictedRollupAnalysis;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Rollup analysis restricted to tokens that are included or excluded.
	/// </summary>
	public class PRFRestrictedRollupAnalysis : PRFGroupingAnalysis
	{
	}
}
