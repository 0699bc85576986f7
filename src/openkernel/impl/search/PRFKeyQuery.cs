using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>Matches the one document with this id and type.</summary>
	public class PRFKeyQuery : PRFBaseQuery, ISearchQuery
	{
		public PRFKeyQuery(String id, String type, String queryLanguage) : base(IRFQuery.CreateKeywordQuery(id, type, queryLanguage))
		{
		}
	}
}
