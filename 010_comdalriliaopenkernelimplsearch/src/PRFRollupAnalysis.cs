using com.dalrilia.openkernel.search;
using com.dalrilia.openkernel.utils;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFRollupAnalysis = com.dalrilia.openkernel.IRFRollupAnalysis;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Rollup form of grouping analysis.
	/// </summary>
	public class PRFRollupAnalysis : PRFGroupingAnalysis
	{
	}
}
