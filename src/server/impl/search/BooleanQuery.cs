/*
 * Combines child queries under one AND or OR operator chosen at construction. The addSubquery
 * overloads take existing queries or wrap filters, text and comparison values into query nodes,
 * and keep them in insertion order. getUnmodifiedOKQuery walks that list, asks each child to build
 * its own search-service query and adds each result as a clause. The canReturn methods merge their
 * children's answers: an AND can return a kind of object only if every child can, and an OR can if
 * any child can. unmodifiedQueryUsesTaggedOr allows at most one direct child that reports a tagged
 * OR.
 */
using System;

using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.search.ptapps;

namespace com.dalrilia.server.impl.search
{
	public class BooleanQuery : AModifiableQuery, IPTSBooleanQuery, IInternalQuery
	{
		/// <summary>
		/// The operator is reduced to the _isAnd flag, which is the only record of it; every later
		/// method branches on that flag.
		/// </summary>
		public BooleanQuery(InternalSession session,int boolOperator):base(session)
		{
			if (boolOperator == PT_BOOLOPS.PT_BOOLOP_AND)
			{
				_isAnd = true;
			}
			else if (boolOperator == PT_BOOLOPS.PT_BOOLOP_OR)
			{
				_isAnd = false;
			}
			else
			{
				PTSearchHelper.ThrowException(new PTSInvalidArgumentException("boolOperator must be PT_BOOLOPS.PT_BOOLOP_AND or PT_BOOLOPS.PT_BOOLOP_OR."), logger);
			}
			_subqueries = new XPArrayList(10);
		}

		public virtual void addSubquery(IPTSQuery subQuery)
		{
			if (null == subQuery)
			{
				PTSearchHelper.ThrowNullArgument("subQuery", logger);
			}
			// Children keep insertion order, which becomes the clause order in
			// getUnmodifiedOKQuery; no duplicate check is made.
			_subqueries.Add(subQuery);
		}

		/// <summary>
		/// Unlike the IPTSQuery overload, the overloads below make no null check of their own and
		/// pass their arguments straight to the node constructors.
		/// </summary>
		public virtual void addSubquery(IPTFilter childFilter)
		{
			_subqueries.Add(new PropertyFilterQuery(_session, childFilter));
		}

		public virtual void addSubquery(IPTSField stringField, String queryString, PTSTextQueryParseMode parseMode)
		{
			_subqueries.Add(new TextQuery(_session, stringField, queryString, parseMode));
		}

		public virtual void addSubquery(IPTSField numericField, int comparisonOperator, int comparisonValue)
		{
			_subqueries.Add(new ComparisonQuery(numericField, comparisonOperator, comparisonValue));
		}

		/// <summary>
		/// C# picks among these overloads by argument type: an int argument binds to the int
		/// overload, a float to the float one, and only a long argument reaches this one.
		/// </summary>
		public virtual void addSubquery(IPTSField numericField, int comparisonOperator, long relativeValue)
		{
			_subqueries.Add(new ComparisonQuery(numericField, comparisonOperator, relativeValue));
		}

		public virtual void addSubquery(IPTSField numericField, int comparisonOperator, float comparisonValue)
		{
			_subqueries.Add(new ComparisonQuery(numericField, comparisonOperator, comparisonValue));
		}

		public virtual void addSubquery(IPTSField booleanField, bool comparisonValue)
		{
			_subqueries.Add(new ComparisonQuery(booleanField, comparisonValue));
		}

		public virtual void addSubquery(IPTSField dateField, int comparisonOperator, XPDateTime comparisonValue)
		{
			_subqueries.Add(new ComparisonQuery(dateField, comparisonOperator, comparisonValue));
		}

		/// <summary>
		/// Each child is cast to IInternalQuery, so any IPTSQuery added through addSubquery must
		/// also implement that interface or the cast throws InvalidCastException. With no children,
		/// the empty AND or OR query is returned as created.
		/// </summary>
		public override ISearchQuery getUnmodifiedOKQuery(ISearchService searchService, String language, bool isRelevanceRanked)
		{
			ISearchBooleanQuery okBool = null;
			if (_isAnd)
			{
				okBool = searchService.CreateAndQuery();
			}
			else
			{
				okBool = searchService.CreateOrQuery();
			}
			IXPEnumerator e = _subqueries.GetEnumerator();
			while (e.MoveNext())
			{
				IInternalQuery child = (IInternalQuery) e.GetCurrent();
				okBool.AddClause(child.getOKQuery(searchService, language, isRelevanceRanked));
			}
			return okBool;
		}

		/// <summary>
		/// Example: an AND over one child that returns only collab objects and one that returns
		/// everything gives false, while an OR over the same two gives true. With no children, AND
		/// gives true and OR gives false. The two methods below follow the same pattern.
		/// </summary>
		public virtual bool canReturnPortalObjects()
		{
			if (_isAnd)
			{
				IXPEnumerator e = _subqueries.GetEnumerator();
				while (e.MoveNext())
				{
					IInternalQuery child = (IInternalQuery) e.GetCurrent();
					if (!child.canReturnPortalObjects())
					{
						return false;
					}
				}
				return true;
			}
			else
			{
				IXPEnumerator e = _subqueries.GetEnumerator();
				while (e.MoveNext())
				{
					IInternalQuery child = (IInternalQuery) e.GetCurrent();
					if (child.canReturnPortalObjects())
					{
						return true;
					}
				}
				return false;
			}
		}

		public virtual bool canReturnCollabObjects()
		{
			if (_isAnd)
			{
				IXPEnumerator e = _subqueries.GetEnumerator();
				while (e.MoveNext())
				{
					IInternalQuery child = (IInternalQuery) e.GetCurrent();
					if (!child.canReturnCollabObjects())
					{
						return false;
					}
				}
				return true;
			}
			else
			{
				IXPEnumerator e = _subqueries.GetEnumerator();
				while (e.MoveNext())
				{
					IInternalQuery child = (IInternalQuery) e.GetCurrent();
					if (child.canReturnCollabObjects())
					{
						return true;
					}
				}
				return false;
			}
		}

		public virtual bool canReturnContentObjects()
		{
			if (_isAnd)
			{
				IXPEnumerator e = _subqueries.GetEnumerator();
				while (e.MoveNext())
				{
					IInternalQuery child = (IInternalQuery) e.GetCurrent();
					if (!child.canReturnContentObjects())
					{
						return false;
					}
				}
				return true;
			}
			else
			{
				IXPEnumerator e = _subqueries.GetEnumerator();
				while (e.MoveNext())
				{
					IInternalQuery child = (IInternalQuery) e.GetCurrent();
					if (child.canReturnContentObjects())
					{
						return true;
					}
				}
				return false;
			}
		}

		/// <summary>
		/// Only direct children are inspected; a nested BooleanQuery counts through its own
		/// usesTaggedOr answer. A second child that reports a tagged OR is passed to ThrowException
		/// with the explanatory message. The result is true only when exactly one child reports a
		/// tagged OR.
		/// </summary>
		public override bool unmodifiedQueryUsesTaggedOr()
		{
			bool hasSeenTaggedOr = false;
			IXPEnumerator e = _subqueries.GetEnumerator();
			while (e.MoveNext())
			{
				IInternalQuery child = (IInternalQuery) e.GetCurrent();
				if (child.usesTaggedOr())
				{
					if (hasSeenTaggedOr)
					{
						PTSearchHelper.ThrowException(new PTSInvalidSearchException("This IPTSQuery tree uses an invalid combination of elements.  For example, you may have used more than one Best Bet, or used the PREFER_PROXIMITY text query mode more than once.  These search features affect the global ranking of results, and only one may be used per query tree."), logger);
					}
					hasSeenTaggedOr = true;
				}
			}
			return hasSeenTaggedOr;
		}

		private bool _isAnd;
		private IXPList _subqueries;
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search,typeof(BooleanQuery));
	}
}
