using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFTaggedOrQuery = com.dalrilia.openkernel.IRFTaggedOrQuery;
	
	/// <summary>
	/// Tagged OR query built on the boolean query.
	/// </summary>
	public class PRFTaggedOrQuery : PRFBooleanQuery, ISearchTaggedOrQuery
	{
		public PRFTaggedOrQuery() : base(new IRFTaggedOrQuery())
		{
		}

		/// <summary>The tag comes back on the hits the clause matched; a clause with none takes the last tag.</summary>
		public virtual void AddClause(ISearchQuery q, System.String tag)
		{
			_peer.AddClause(Call(() => Peer(q)), tag);
			_clauses.Add(q);
		}
	}
}
