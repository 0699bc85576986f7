using System.Collections.Generic;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// AND or OR of the clauses added; the clause queries are kept so they stay reachable while this one lives.
	/// </summary>
	public class PRFBooleanQuery : PRFBaseQuery, ISearchBooleanQuery
	{
		public enum BooleanQueryType
		{
			AND_QUERY = 0, OR_QUERY = 1
		}

		protected List<ISearchQuery> _clauses = new List<ISearchQuery>();

		public PRFBooleanQuery(BooleanQueryType type)
			: base(type == BooleanQueryType.AND_QUERY ? IRFQuery.CreateAndQuery() : IRFQuery.CreateOrQuery())
		{
		}

		protected PRFBooleanQuery(IRFQuery peer) : base(peer)
		{
		}

		public virtual void AddClause(ISearchQuery q)
		{
			_peer.AddClause(Call(() => Peer(q)));
			_clauses.Add(q);
		}

		override public void Free()
		{
			base.Free();
			_clauses.Clear();
		}
	}
}
