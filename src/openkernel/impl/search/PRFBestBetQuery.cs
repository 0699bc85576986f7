using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>Matches the best bet targets defined for an input in a namespace.</summary>
	public class PRFBestBetQuery : PRFBaseQuery, ISearchQuery
	{
		public PRFBestBetQuery(String input, String nameSpace) : base(IRFQuery.CreateBestBetQuery(input, nameSpace))
		{
		}
	}
}
