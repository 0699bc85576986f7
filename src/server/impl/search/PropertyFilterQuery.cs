using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.search
{
	/// <summary>
	/// A query composed of PT_FILTERITEM s used in Smart Category definitions,
	/// plus an optional search string (like the Portal Search box text). 
	/// </summary>
	public class PropertyFilterQuery : AModifiableQuery, IPTSModifiableQuery, IInternalQuery
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(PropertyFilterQuery));

		/// <summary>
		/// The filter is never null once constructed; the constructor rejects null before assigning
		/// it.
		/// </summary>
		private IPTFilter _filter;

		/// <summary>
		/// Represents a complex, embedded query of the form built by an XML filter.
		/// </summary>
		public PropertyFilterQuery(InternalSession session, IPTFilter filter) : base(session)
		{
			// A null filter is rejected here so later calls can read it without checks.
			if (null == filter)
			{
				PTSearchHelper.ThrowNullArgument("filter", logger);
			}
			_filter = filter;
		}

		public override ISearchQuery getUnmodifiedOKQuery(ISearchService searchService, String language, bool isRelevanceRanked)
		{
			IPTSQuery parsedFilterStatement = null;
			IPTSQuery parsedSearchString = null;

			IPTPropertyFilterItem filterItem = _filter.GetPropertyFilter();
			if (null != filterItem)
			{
				parsedFilterStatement = parseFilterItem(filterItem);
			}
			String searchString = _filter.GetSearchString();
			// An empty search string counts as absent, so only the filter part is used.
			if (null != searchString && 0 < searchString.Length)
			{
				parsedSearchString = new TextQuery(_session, new TextQueryDefaultField(), searchString, PTSTextQueryParseMode.SEARCHBOX);
			}
			IPTSQuery resultingQuery = null;
			// if both a search string and filter statement were specified, combine them with the filter's operator
			if (null != parsedFilterStatement && null != parsedSearchString)
			{
				// The filter's own operator joins the search text and the filter, so an AND filter
				// narrows the text search while an OR filter widens it.
				IPTSBooleanQuery filterWithSearchString = new BooleanQuery(_session, _filter.GetOperator());
				filterWithSearchString.addSubquery(parsedSearchString);
				filterWithSearchString.addSubquery(parsedFilterStatement);
				resultingQuery = filterWithSearchString;
			}
			else if (null != parsedFilterStatement)
			{
				resultingQuery = parsedFilterStatement;
			}
			else if (null != parsedSearchString)
			{
				resultingQuery = parsedSearchString;
			}
			else
			{
				// don't throw this: this exception will be ignored since the underlying code that 
				// calls getUnmodifiedOKQuery() checks to see whether canCreateOKQuery() returns false first, which will 
				// be the case since nothing will be filled in
				PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Empty filter."), logger);
			}
			// If the throw above returns instead of raising, the null result fails at this cast,
			// so callers must check canCreateOKQuery() first.
			return ((IInternalQuery) resultingQuery).getOKQuery(searchService, language, isRelevanceRanked);
		}

		private IPTSQuery parseFilterItem(IPTPropertyFilterItem filterItem)
		{
			if (null == filterItem)
			{
				PTSearchHelper.ThrowException(new PTSInvalidSearchException("Null statement or clause within filter."), logger);
			}
			IPTSQuery parsedQuery = null;
			// Type 1 is a single statement and type 2 a group of clauses; any other value is
			// rejected as unknown.
			int filterTypeConstant = filterItem.GetType();
			switch (filterTypeConstant)
			{
				case 1:
                    IPTPropertyFilterStatement filterStatement = (IPTPropertyFilterStatement)filterItem;
					int operand = filterStatement.GetOperand();
					int filterOperator = filterStatement.GetOperator();
					IPTSField propertyField = new PortalCollection(_session).Property(operand);
					// Operators 9 and 10 test only whether the property has a value, so the
					// comparison value is never read for them.
					if (9 == filterOperator)
					{
						// MySQL store empty string as the property value in the index for null values, which causes the null query to fail
						// To fix: since MySQL does not distinguish empty string from null values, search for where it exists and not empty string value 
						// Limitation: cannot search index for single null values by themselves (null query results will be consistent across databases) 
						// nullable query will have same behaviour across DBs only if nullable query has 2 or more clauses
						parsedQuery = new FieldExistsQuery(propertyField, false);
					}
					else if (10 == filterOperator)
					{
						// gets tricky: portal objects store empty string when a value is null. Searching for null equals searching for nothing (empty string)
						parsedQuery = new FieldExistsQuery(propertyField, true);
					}
					else
					{
						Object comparisonValue = filterStatement.GetValueAsObject();

						// if we are looking at a string field, wrap the appropriate query so that it gets
						// parsed with the correct logic of tokenized, quoted, etc.  Very similar to a TextQuery,
						// but without asking for a search string.  A bit of a hack; would be nice to figure out
						// a good refactoring, but difficult with all the subtlety involved.
						if (PTSFieldType.STRING == propertyField.getType())
						{
							// The optimal way of handling both quoted/unquoted searches and substring (i.e. contains) searches is to track 
							// which type of wrappings (determined by PT_FILTER_OP type) happen in the same query (AND/OR/NOT), then issue them as a PTTaggedInfo 
							// (The main difference between PTTaggedInfo and FieldInRangeQuery/TermQuery is that the former can span multiple fields, 
							// and the latter two are unique to a single term)
							// Unfortunately, since we are building a complex queryish structure and dealing with abstracted query wrappers, 
							// we don't know the subquery level capabilities before the query wrapper is applied, and by that point,
							// we have already wrapped the wrappers within another query (e.g. a TermQuery)
							// If this information is required before the query wrapper is applied, it requires re-architecting PropertyFilterQuery
							// to perform the filter/query evaluation itself
							// The solution for now is to issue separate schema partial/complete match queries w/o tracking subquery level mixed conditions

							PTSTextQueryParseMode mode = null;
							// Operators 7 and 8 parse the value like search-box text, while 1 and
							// 2 match the entire field; 8 and 2 are the negated forms.
							if (7 == filterOperator || 8 == filterOperator)
							{
								mode = PTSTextQueryParseMode.SEARCHBOX;
							}
							else if (1 == filterOperator || 2 == filterOperator)
							{
								mode = PTSTextQueryParseMode.ENTIRE_FIELD;
							}
							else
							{
								// Any other operator on a text property is rejected, so the mode
								// is never left null when the query is built.
								PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Operator " + filterOperator + " (from PT_FILTEROPS) is invalid or may not be used with text fields."), logger);
							}
							TextQuery tempParsedQuery  = new TextQuery(_session, propertyField, XPConvert.ToString(comparisonValue), mode);
							
							// The negation is applied after the TextQuery is built, so it covers
							// the whole parsed subquery and not just single terms.
							if (filterOperator == 8 || filterOperator == 2)
							{
								tempParsedQuery.wrapWithNot(); //not() the whole subquery (TextQuery handles wrapping based on other conditions)
							}
							parsedQuery = tempParsedQuery;
						}
						else if (PTSFieldType.INT == propertyField.getType() || PTSFieldType.FLOAT == propertyField.getType())
						{
							parsedQuery = makeNumericComparison(propertyField, filterOperator, comparisonValue);
						}
						else if (PTSFieldType.BOOLEAN == propertyField.getType())
						{
							Boolean comparisonBoolean = false;
							try
							{
								// A value that will not convert becomes an invalid-argument error
								// naming the value, not a raw conversion failure.
								comparisonBoolean = XPConvert.ToBoolean(comparisonValue);
							}
                            catch (Exception)
							{
								PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Filter contained incompatible comparison value: \"" + XPConvert.ToString(comparisonValue) + "\" could not be converted to Boolean."), logger);
							}
							// Yes/no properties always take an equality comparison; the
							// statement's operator is not passed on.
							parsedQuery = new ComparisonQuery(propertyField, comparisonBoolean);
						}
						else if (PTSFieldType.DATETIME == propertyField.getType())
						{
							// Operators 16 to 19 on a date property go through the numeric path,
							// so their value need not be an XPDateTime.
							if (17 == filterOperator || 19 == filterOperator || 16 == filterOperator || 18 == filterOperator)
							{
								parsedQuery = makeNumericComparison(propertyField, filterOperator, comparisonValue);
							}
							else
							{
								// is appropriate for compare to appropriate XPDateTime field type
								XPDateTime comparisonDate = null;
								try
								{
									// A direct cast is used, so the value must already be an
									// XPDateTime; strings or numbers fail here.
									comparisonDate = (XPDateTime) comparisonValue;
								}
								catch (Exception)
								{
									PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Filter contained incompatible comparison value: \"" + XPConvert.ToString(comparisonValue) + "\" was not of type XPDateTime."), logger);
								}
								parsedQuery = new ComparisonQuery(propertyField, filterOperator, comparisonDate);
							}
						}
					}
					break;
				case 2:
					IPTPropertyFilterClauses filterClauses = (IPTPropertyFilterClauses)filterItem;
					int count = filterClauses.GetCount();
					// An empty clause group yields null, and the caller skips null subqueries, so
					// it adds nothing to the parent.
					if (0 == count)
					{
						// it is sometimes acceptable to have a PT_FILTERCLAUSES item with no items contained within.
						// See filterGenerator.js for how this may occur.
						return null;
					}
					int op = filterClauses.GetOperator();
					IPTSBooleanQuery booleanQuery = new BooleanQuery(_session, op);
					for (int i = 0; i < count; i++)
					{
						// Nested groups recurse here; a group whose children are all empty still
						// yields a boolean query with no subqueries.
						IPTSQuery subQuery = parseFilterItem(filterClauses.GetItem(i));
						if (null != subQuery)
						{
							booleanQuery.addSubquery(subQuery);
						}
					}
					parsedQuery = booleanQuery;
					break;
				default:
					PTSearchHelper.ThrowException(new PTSInvalidSearchException("Error: unknown filter item type (" + filterTypeConstant + ") within filter."), logger);
					break;
			}
			return parsedQuery;
		}

		/// <summary>
		/// For any numeric comparison type (Int, Float, Datetime, etc.), this method determines the specific map field that should be compared
		/// This method accounts for heterogenous datatypes (i.e. comparing a Float field type to an Int)
		/// </summary>
		/// <param name="field"> property field under comparison </param>
		/// <param name="op"> comparison operator </param>
		/// <param name="comparisonValue"> value to compare with </param>
		/// <returns> A ComparisonQuery suitable for querying the index </returns>
		private IPTSQuery makeNumericComparison(IPTSField field, int op, Object comparisonValue)
		{
			/* 
			 * always send float, long, and int separately even though float handles long and int conversion automatically
			 * just to provide a standard place where this logic is controlled in the event necessary changes are required in statement
			 * passing to the underlying schemas
			*/
			if (comparisonValue is float)
			{
				return new ComparisonQuery(field, op, XPConvert.ToFloat(comparisonValue));
			}
			else if (comparisonValue is long)
			{
				return new ComparisonQuery(field, op, XPConvert.ToLong(comparisonValue));
			} 
			else if (comparisonValue is int)
			{
				return new ComparisonQuery(field, op, XPConvert.ToInteger(comparisonValue));
			}
			else
			{
				// Any other type, such as a double or a numeric string like "3.5", is converted to
				// float; values that cannot convert raise an invalid-argument error.
				float val = 0;
				try
				{
					val = XPConvert.ToFloat(comparisonValue);
				}
                catch (Exception)
				{
					PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Filter contained incompatible comparison value: \"" + XPConvert.ToString(comparisonValue) + "\" could not be converted to float or any other numeric type."), logger);
				}
				return new ComparisonQuery(field, op, val);
			}
		}

		public virtual bool canReturnPortalObjects()
		{
			return true;
		}

		public virtual bool canReturnCollabObjects()
		{
			return true;
		}

		public virtual bool canReturnContentObjects()
		{
			return true;
		}

		/// <summary>
		/// Filter statements should always be composed w/ subquery level as to preserve the meaning of each subquery level.
		/// The search engine's default parsing mode would 'blur' these boundaries if left as is.
		/// </summary>
		public override bool unmodifiedQueryUsesTaggedOr()
		{
			// Returning false keeps each nested level of the filter as its own grouped subquery,
			// so the engine does not flatten AND and OR boundaries.
			return false;
		}
	}
}
