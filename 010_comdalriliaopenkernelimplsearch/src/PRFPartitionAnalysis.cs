using com.dalrilia.openkernel.search;
using com.dalrilia.openkernel.utils;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFPartitionAnalysis = com.dalrilia.openkernel.IRFPartitionAnalysis;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Partition form of grouping analysis.
	/// </summary>
	public class PRFPartitionAnalysis : PRFGroupingAnalysis
	{
	}
}
