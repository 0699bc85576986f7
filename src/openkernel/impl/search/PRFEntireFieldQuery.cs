using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>Matches documents whose whole field is the value (case and spacing aside).</summary>
	public class PRFEntireFieldQuery : PRFBaseQuery, ISearchQuery
	{
		public PRFEntireFieldQuery(String fieldName, String value, String queryLanguage)
			: base(IRFQuery.CreateFieldMatchQuery(fieldName, value, queryLanguage == "--" ? null : queryLanguage))
		{
		}
	}
}
