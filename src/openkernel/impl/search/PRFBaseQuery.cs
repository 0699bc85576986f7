/*
 * Wraps a query node of the client library and passes weight, scoring and ordering settings
 * straight to it. Subclasses hand their node to the protected constructor. Peer takes the node
 * back out when one query is combined into another, as PRFBooleanQuery.AddClause does. Free drops
 * the node, and after that Peer refuses the query.
 */
using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Base of the queries: a query node of the client library, with the weight, scoring methods and ordering
	/// every query takes.
	/// </summary>
	public abstract class PRFBaseQuery : PRFProxy, ISearchQuery
	{
		/// <summary>
		/// Null when the parameterless constructor was used and no subclass has set it, and null
		/// again after Free.
		/// </summary>
		protected internal IRFQuery _peer;

		protected PRFBaseQuery()
		{
		}

		protected PRFBaseQuery(IRFQuery peer)
		{
			_peer = peer;
		}

		/// <summary>The client library's query behind a query made by this service.</summary>
		internal static IRFQuery Peer(ISearchQuery q)
		{
			// A query from another implementation fails this cast and gives null, so it is refused
			// in the same way as a freed query.
			PRFBaseQuery b = q as PRFBaseQuery;
			if (b == null || b._peer == null)
				throw new com.dalrilia.openkernel.exceptions.OpenSearchException("the query was not made by this search service or has been freed");
			return b._peer;
		}

		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		override public void Free()
		{
			// With the node gone, a later Peer call throws, so a freed query cannot be added as a
			// clause to another query.
			_peer = null;
		}

		public virtual String GetQueryString()
		{
			return Call(() => _peer.GetQueryString());
		}

		public virtual void SetWeight(float weight)
		{
			_peer.SetWeight(weight);
		}

		public virtual void SetScoringMethod(int scoringMethod)
		{
			_peer.SetScoringMethod(scoringMethod);
		}

		public virtual void SetOrderBy(String field, bool ascending)
		{
			// When no default score is given, NaN is passed as the default score.
			_peer.SetOrderBy(field, ascending, float.NaN);
		}

		public virtual void SetOrderBy(String field, bool ascending, float defaultScore)
		{
			_peer.SetOrderBy(field, ascending, defaultScore);
		}

		public virtual void AddScoringMethod(int scoringMethod)
		{
			// The shorter overloads fill in a weight of 1 and not multiplied; the field overloads
			// also fill in a default score of 0.
			_peer.AddScoringMethod(scoringMethod, 1.0f, false);
		}

		public virtual void AddScoringMethod(int scoringMethod, float weight)
		{
			_peer.AddScoringMethod(scoringMethod, weight, false);
		}

		public virtual void AddScoringMethod(int scoringMethod, float weight, bool multiplied)
		{
			_peer.AddScoringMethod(scoringMethod, weight, multiplied);
		}

		public virtual void AddScoringMethod(String field)
		{
			_peer.AddScoringMethod(field, 1.0f, 0.0f, false);
		}

		public virtual void AddScoringMethod(String field, float weight)
		{
			_peer.AddScoringMethod(field, weight, 0.0f, false);
		}

		public virtual void AddScoringMethod(String field, float weight, float defaultScore)
		{
			_peer.AddScoringMethod(field, weight, defaultScore, false);
		}

		public virtual void AddScoringMethod(String field, float weight, float defaultScore, bool multiplied)
		{
			_peer.AddScoringMethod(field, weight, defaultScore, multiplied);
		}
	}
}
