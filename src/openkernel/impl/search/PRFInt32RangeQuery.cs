using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>A range of an Int32 numeric field; one bound alone makes a less-than or greater-than query.</summary>
	public class PRFInt32RangeQuery : PRFBaseQuery, ISearchQuery
	{
		/// <summary>isLowerBound true: values above value; false: values below it. orEqualTo takes the value itself in.</summary>
		public PRFInt32RangeQuery(String searchField, int value, bool isLowerBound, bool orEqualTo)
			: base(isLowerBound ? IRFQuery.CreateRangeQuery(searchField, (int?)value, !orEqualTo, null, false)
				: IRFQuery.CreateRangeQuery(searchField, null, false, (int?)value, !orEqualTo))
		{
		}

		public PRFInt32RangeQuery(String searchField, int lowerBound, bool lowerBoundExclusive, int upperBound, bool upperBoundExclusive)
			: base(IRFQuery.CreateRangeQuery(searchField, (int?)lowerBound, lowerBoundExclusive, (int?)upperBound, upperBoundExclusive))
		{
		}
	}
}
