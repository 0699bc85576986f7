using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>A range of a float numeric field; one bound alone makes a less-than or greater-than query.</summary>
	public class PRFFloatRangeQuery : PRFBaseQuery, ISearchQuery
	{
		public PRFFloatRangeQuery(String searchField, float value, bool isLowerBound, bool orEqualTo)
			: base(isLowerBound ? IRFQuery.CreateRangeQuery(searchField, (float?)value, !orEqualTo, null, false)
				: IRFQuery.CreateRangeQuery(searchField, null, false, (float?)value, !orEqualTo))
		{
		}

		public PRFFloatRangeQuery(String searchField, float lowerBound, bool lowerBoundExclusive, float upperBound, bool upperBoundExclusive)
			: base(IRFQuery.CreateRangeQuery(searchField, (float?)lowerBound, lowerBoundExclusive, (float?)upperBound, upperBoundExclusive))
		{
		}
	}
}
