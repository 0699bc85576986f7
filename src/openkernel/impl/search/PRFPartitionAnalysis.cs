/*
 * Partition grouping analysis whose constructors both build a native IRFPartitionAnalysis; the
 * single-field form first passes the field through One to reach the array constructor.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFPartitionAnalysis = com.dalrilia.openkernel.IRFPartitionAnalysis;
	
	/// <summary>
	/// Partition form of grouping analysis.
	/// </summary>
	public class PRFPartitionAnalysis : PRFGroupingAnalysis
	{
		public PRFPartitionAnalysis(System.String[] fields, int numGroups) : base(new IRFPartitionAnalysis(fields, numGroups))
		{
		}

		public PRFPartitionAnalysis(System.String field, int numGroups) : this(One(field), numGroups)
		{
		}
	}
}
