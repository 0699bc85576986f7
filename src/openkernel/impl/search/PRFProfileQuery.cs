/*
 * A boolean query over a profile peer; its tag count is the peer's clause count.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFProfileQuery = com.dalrilia.openkernel.IRFProfileQuery;
	
	public class PRFProfileQuery : PRFBooleanQuery, ISearchProfileQuery
	{
		public PRFProfileQuery() : base(new IRFProfileQuery())
		{
		}

		public virtual int GetTagCount()
		{
			return _peer.GetClauseCount();
		}
	}
}
