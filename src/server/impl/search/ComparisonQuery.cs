using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.openfoundation;
using com.dalrilia.openlog;

//UTF-8 marker
namespace com.dalrilia.server.impl.search
{
    /// <summary>
    /// Implements <see cref="IPTSQuery"/> and provides a facility for
    /// retrieving documents where a field value matches the specified value.
    /// </summary>
    /// <remarks>
    /// <para>Note: There are several different comparison operators that the
    /// server supports.  See the PT_FILTEROPS enumeration for all
    /// possible constants.</para> 
    /// <para>For now, here are the ones that are always supported for all 
    /// supported field types:  <code>PT_FILTER_EQ</code>, <code>PT_FILTER_NEQ</code>,
    /// <code>PT_FILTER_LT</code>, <code>PT_FILTER_LE</code>, <code>PT_FILTER_GT</code>,
    /// and <code>PT_FILTER_GE</code></para>
    /// <para>The following operators only apply to range-searchable (numeric and DateTime)
    /// fields: <code>PT_FILTER_BB</code>, <code>PT_FILTER_BE</code>,
    /// <code>PT_FILTER_EB</code>, and <code>PT_FILTER_EE</code>.</para>
    /// <para><b><i>Please see PT_FILTEROPS for more information.</i></b></para>
    /// <para>Also, please note that there are two ways one can perform a search on a date/time field.
    /// 1) Create a query comparing a specific date and time.  These times are in GMT,
    /// and <see cref="System.DateTime"/> already takes the user's local time zone into 
    /// account (i.e. no further conversions are required).
    /// 2) Create a query comparing against the number of minutes from <u>now</u>.  This number can be
    /// negative if you create a range of time in the future, or you want things that had
    /// higher values for the "last modified" time (in the past).  These times are not 
    /// affected by the GMT vs. local time zone calculations at all (i.e. they are all GMT).</para>
    /// </remarks>
    /// <seealso cref="IPTSQuery"/>
    /// <seealso cref="PT_FILTEROPS"/>
    public class ComparisonQuery : IPTSQuery, IInternalQuery
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(ComparisonQuery));
        private IPTSField _field;
        private PTSFieldType _type;
        private int _operator;
        private bool _boolValue;
        private float _floatValue;
        private int _intValue;
        private XPDateTime _dateValue;

        /// <summary>
        /// A boolean comparison query.  The only comparison supported for boolean fields is
        /// "=="; <c>true</c> means only show documents with this field set to "true", and <c>false</c>
        /// means only show documents that have the field set to "false".
        /// </summary>
        /// <param name="booleanField">The field to compare.</param>
        /// <param name="comparisonValue">The boolean value to compare to (<c>true</c> or <c>false</c>)</param>
        public ComparisonQuery(IPTSField booleanField, bool comparisonValue)
        {
            if (null == booleanField)
            {
                // A null field stops here before its type is checked.
                PTSearchHelper.ThrowNullArgument("booleanField", logger);
            }
            // Only BOOLEAN fields are accepted; the operator is left unset because getOKQuery
            // always builds an equality term.
            if (!PTSFieldType.BOOLEAN.Equals(booleanField.getType()))
            {
                PTSearchHelper.ThrowTypeMismatch(booleanField, PTSFieldType.BOOLEAN, logger);
            }

            _field = booleanField;
            _type = PTSFieldType.BOOLEAN;
            _boolValue = comparisonValue;
        }

        /// <summary>
        /// An integer comparison query.
        /// </summary>
        /// <exception cref="PTSInvalidArgumentException">Data type mismatch between field and parameter or the operator is of the
        /// wrong type (range searchable or only applicable to boolean fields)</exception>
        /// <param name="numericField">The integer-type field to compare.</param>
        /// <param name="comparisonOperator">The comparison operator to use in the comparison.</param>
        /// <param name="comparisonValue">The int primitive value representing the right-hand side of
        /// the comparison.</param>
        public ComparisonQuery(IPTSField numericField, int comparisonOperator, int comparisonValue)
            : this(numericField, comparisonOperator, (long)comparisonValue)
        {
        }

        /// <summary>
        /// A floating-point comparison query.
        /// </summary>
        /// <exception cref="PTSInvalidArgumentException">Data type mismatch between field and parameter or the operator is of the
        /// wrong type (range searchable or only applicable to boolean fields)</exception>
        /// <param name="numericField">The floating-point-type field to compare.</param>
        /// <param name="comparisonOperator">The comparison operator to use in the comparison.</param>
        /// <param name="comparisonValue">The float primitive value representing the right-hand side of
        /// the comparison.</param>
        public ComparisonQuery(IPTSField numericField, int comparisonOperator, float comparisonValue)
        {
            if (null == numericField)
            {
                PTSearchHelper.ThrowNullArgument("numericField", logger);
            }
            // BB, BE, EB and EE are relative-time operators; comparisonValue becomes an offset
            // from the current time.
            if (PT_FILTEROPS.PT_FILTEROP_RELATIVE_LT == comparisonOperator ||
                PT_FILTEROPS.PT_FILTEROP_RELATIVE_GT == comparisonOperator ||
                PT_FILTEROPS.PT_FILTEROP_RELATIVE_LTE == comparisonOperator ||
                PT_FILTEROPS.PT_FILTEROP_RELATIVE_GTE == comparisonOperator)
            {
                //we have a date value.
                if (!PTSFieldType.DATETIME.Equals(numericField.getType()))
                {
                    PTSearchHelper.ThrowTypeMismatch(numericField, PTSFieldType.DATETIME, logger);
                }

                _field = numericField;
                _type = PTSFieldType.DATETIME;
                // Each relative operator is mapped to a plain comparison: BE to LT, BB to GT, EE
                // to LE and EB to GE.
                if (PT_FILTEROPS.PT_FILTEROP_RELATIVE_LT == comparisonOperator)
                {
                    _operator = (int)PT_FILTEROPS.PT_FILTEROP_LT;
                }
                else if (PT_FILTEROPS.PT_FILTEROP_RELATIVE_GT == comparisonOperator)
                {
                    _operator = (int)PT_FILTEROPS.PT_FILTEROP_GT;
                }
                else if (PT_FILTEROPS.PT_FILTEROP_RELATIVE_LTE == comparisonOperator)
                {
                    _operator = (int)PT_FILTEROPS.PT_FILTEROP_LTE;
                }
                else if (PT_FILTEROPS.PT_FILTEROP_RELATIVE_GTE == comparisonOperator)
                {
                    _operator = (int)PT_FILTEROPS.PT_FILTEROP_GTE;
                }

                long nowInMillis = new XPDateTime().GetTimeInMilliSeconds();

                // The float offset in minutes is converted to milliseconds and added to the current
                // millisecond time. For example, now plus -1 gives a point one minute earlier.
                _dateValue = new XPDateTime(nowInMillis + XPConvert.ToLong(comparisonValue * 60000));
            }
            else
            {
                // Any other operator is rejected, including the relative-time ones, which were
                // handled above.
                if (PT_FILTEROPS.PT_FILTEROP_LT != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_GT != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_LTE != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_GTE != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_EQ != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_CONTAINS != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_NE != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAIN != comparisonOperator)
                {
                    PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Operator " + comparisonOperator + " (from PT_FILTEROPS) is invalid or may not be used for floating-point comparison."), logger);
                }
                // The field's own type decides the storage: the value is converted to int for INT
                // fields and to float for FLOAT fields.
                if (PTSFieldType.INT.Equals(numericField.getType()))
                {
                    this._type = PTSFieldType.INT;
                    this._intValue = XPConvert.ToInteger(comparisonValue);
                }
                else if (PTSFieldType.FLOAT.Equals(numericField.getType()))
                {
                    this._type = PTSFieldType.FLOAT;
                    this._floatValue = XPConvert.ToFloat(comparisonValue);
                }
                else
                {
                    // Any other field type, including DATETIME, is rejected for a plain numeric
                    // comparison.
                    PTSearchHelper.ThrowTypeMismatch(numericField, PTSFieldType.FLOAT, logger);
                }

                _field = numericField;
                _operator = comparisonOperator;
            }
        }

        /// <summary>
        /// A comparison against the <u>number of minutes away from current time</u>.
        /// </summary>
        /// <param name="numericField"></param>
        /// <param name="comparisonOperator"></param>
        /// <param name="comparisonValue"></param>
        /// <exception cref="PTSInvalidArgumentException">Data type mismatch between field and parameter or the operator is of the
        /// wrong type.</exception>
        public ComparisonQuery(IPTSField numericField, int comparisonOperator, long comparisonValue)
        {
            // The int constructor forwards here, widening its value to long first.
            if (null == numericField)
            {
                PTSearchHelper.ThrowNullArgument("numericField", logger);
            }
            if (PT_FILTEROPS.PT_FILTEROP_RELATIVE_LT == comparisonOperator ||
                PT_FILTEROPS.PT_FILTEROP_RELATIVE_GT == comparisonOperator ||
                PT_FILTEROPS.PT_FILTEROP_RELATIVE_LTE == comparisonOperator ||
                PT_FILTEROPS.PT_FILTEROP_RELATIVE_GTE == comparisonOperator)
            {
                //we have a date value.
                if (!PTSFieldType.DATETIME.Equals(numericField.getType()))
                {
                    PTSearchHelper.ThrowTypeMismatch(numericField, PTSFieldType.DATETIME, logger);
                }

                _field = numericField;
                _type = PTSFieldType.DATETIME;
                if (PT_FILTEROPS.PT_FILTEROP_RELATIVE_LT == comparisonOperator)
                {
                    _operator = (int)PT_FILTEROPS.PT_FILTEROP_LT;
                }
                else if (PT_FILTEROPS.PT_FILTEROP_RELATIVE_GT == comparisonOperator)
                {
                    _operator = (int)PT_FILTEROPS.PT_FILTEROP_GT;
                }
                else if (PT_FILTEROPS.PT_FILTEROP_RELATIVE_LTE == comparisonOperator)
                {
                    _operator = (int)PT_FILTEROPS.PT_FILTEROP_LTE;
                }
                else if (PT_FILTEROPS.PT_FILTEROP_RELATIVE_GTE == comparisonOperator)
                {
                    _operator = (int)PT_FILTEROPS.PT_FILTEROP_GTE;
                }

                long nowInMillis = new XPDateTime().GetTimeInMilliSeconds();

                // The offset in minutes is added to the current time in milliseconds, so the date
                // is fixed when the query is built rather than when it runs.
                _dateValue = new XPDateTime(nowInMillis + comparisonValue * 60000);
            }
            else
            {
                if (PT_FILTEROPS.PT_FILTEROP_LT != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_GT != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_LTE != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_GTE != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_EQ != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_CONTAINS != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_NE != comparisonOperator &&
                    PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAIN != comparisonOperator)
                {
                    PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Operator " + comparisonOperator + " (from PT_FILTEROPS) is invalid or may not be used for floating-point comparison."), logger);
                }
                if (PTSFieldType.INT.Equals(numericField.getType()))
                {
                    this._type = PTSFieldType.INT;
                    // For INT fields a long value is narrowed to int by XPConvert.ToInteger.
                    this._intValue = XPConvert.ToInteger(comparisonValue);
                }
                else if (PTSFieldType.FLOAT.Equals(numericField.getType()))
                {
                    this._type = PTSFieldType.FLOAT;
                    this._floatValue = XPConvert.ToFloat(comparisonValue);
                }
                else
                {
                    PTSearchHelper.ThrowTypeMismatch(numericField, PTSFieldType.FLOAT, logger);
                }

                _field = numericField;
                _operator = comparisonOperator;
            }
        }

        /// <summary>
        /// Comparison query for a date-time field.
        /// 
        /// </summary>                          
        /// <param name="dateField">The date-time field to compare.</param>
        /// <param name="comparisonOperator">The comparison operator to use in the comparison.</param>
        /// <param name="comparisonValue">The DateTime value representing the right-hand side of
        /// the comparison.   Note: If this object is not DateTime UTC, then the user's assumed 
        /// local time zone must be taken into account- all such dates are local to system default time zone!</param>
        public ComparisonQuery(IPTSField dateField, int comparisonOperator,
            XPDateTime comparisonValue)
        {
            if (null == dateField)
            {
                PTSearchHelper.ThrowNullArgument("dateField", logger);
            }
            if (!PTSFieldType.DATETIME.Equals(dateField.getType()))
            {
                PTSearchHelper.ThrowTypeMismatch(dateField, PTSFieldType.DATETIME, logger);
            }
            // Field type is checked before the value, so a null value on a non-date field is
            // reported as a type mismatch.
            if (null == comparisonValue)
            {
                PTSearchHelper.ThrowNullArgument("comparisonValue", logger);
            }
            // Relative-time operators are not accepted with an absolute date.
            if (PT_FILTEROPS.PT_FILTEROP_LT != comparisonOperator &&
                PT_FILTEROPS.PT_FILTEROP_GT != comparisonOperator &&
                PT_FILTEROPS.PT_FILTEROP_LTE != comparisonOperator &&
                PT_FILTEROPS.PT_FILTEROP_GTE != comparisonOperator &&
                PT_FILTEROPS.PT_FILTEROP_EQ != comparisonOperator &&
                PT_FILTEROPS.PT_FILTEROP_CONTAINS != comparisonOperator &&
                PT_FILTEROPS.PT_FILTEROP_NE != comparisonOperator &&
                PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAIN != comparisonOperator)
            {
                PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Operator " + comparisonOperator + " (from PT_FILTEROPS) is invalid or may not be used for date-time comparison."), logger);
            }

            this._field = dateField;
            this._type = PTSFieldType.DATETIME;
            this._operator = comparisonOperator;
            this._dateValue = comparisonValue;
        }

        /// <summary>
        /// Get the OpenKernel representation of this query.
        /// </summary>
        /// <remarks>The resulting query depends on the operation being performed.
        /// Note that while OpenKernel supports some string comparison operations, at 
        /// this API point it is unlikely those operations will be relevant, so no support
        /// exists for them.
        /// </remarks>
        /// <param name="searchService"></param>
        /// <param name="language"></param>
        /// <param name="isRelevanceRanked">This parameter is not used</param>
        /// <returns>The OpenKernel representation of the comparison query.</returns>
        public virtual ISearchQuery getOKQuery(ISearchService searchService,
            String language, bool isRelevanceRanked)
        {
            ISearchQuery rval = null;
            IInternalField field = (IInternalField)_field;
            if (PTSFieldType.BOOLEAN.Equals(_type))
            {
                // A boolean field must have a primary text query field name, otherwise the query
                // cannot be built.
                String boolField = field.getPrimaryTextQueryFieldName(null);
                if (null == boolField)
                {
                    PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field " + field.getName() + " may not be used in a boolean comparison."), logger);
                }

                //yield a true/false comparison query on the specified field
                rval = searchService.CreateTermQuery(boolField, _boolValue ? "1" : "0", "--");
            }
            else if (PTSFieldType.FLOAT.Equals(_type))
            {
                rval = makeNumericFieldComparison(searchService, field, this._operator, this._floatValue);
            }
            else if (PTSFieldType.INT.Equals(_type))
            {
                rval = makeNumericFieldComparison(searchService, field, this._operator, this._intValue);
            }
            else if (PTSFieldType.DATETIME.Equals(_type))
            {
                //check and see if we're UTC-based or local-time based.
                float totalMinutes = 0f;
                // The date is converted to minutes, either as UTC or in the server's current time
                // zone, and then compared as a number.
                if (((OrdinaryDateField)_field).isUTC())
                {
                    totalMinutes = PTSearchHelper.XPDateTimeToMilleniumMinutes(this._dateValue, null);
                }
                else
                {
                    totalMinutes = PTSearchHelper.XPDateTimeToMilleniumMinutes(this._dateValue, XPTimeZone.GetCurrentTimeZone());
                }
                rval = makeNumericFieldComparison(searchService, field, this._operator, totalMinutes);

            }

            // Null if the field type matched none of the branches.
            return rval;
        }

        private ISearchQuery makeNumericFieldComparison(ISearchService searchService,
            IInternalField internalField, int op, float value)
        {
            ISearchQuery rval = null;
            String numField = internalField.getNumericQueryFieldName();
            if (null == numField)
            {
                PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field " + internalField.getName() + " may not be used in a numeric query."), logger);
            }

            // SUBSTRING is treated as equality, because numeric fields have no substring match.
            if ((op == (int)PT_FILTEROPS.PT_FILTEROP_EQ) ||
                (op == (int)PT_FILTEROPS.PT_FILTEROP_CONTAINS))
            {
                //field = value
                rval = searchService.CreateEqualsQuery(numField, value);
            }
            else if ((op == (int)PT_FILTEROPS.PT_FILTEROP_NE) ||
                (op == (int)PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAIN))
            {
                //field != value
                ISearchQuery equalsQ = searchService.CreateEqualsQuery(numField, value);
                // A NOT on its own would also match documents without the field, so the AND below
                // requires the field to be present.
                equalsQ = searchService.CreateNotQuery(equalsQ);
                //must require the presence of the field.
                ISearchBooleanQuery outerq = searchService.CreateAndQuery();
                outerq.AddClause(searchService.CreateFieldNameQuery(numField));
                outerq.AddClause(equalsQ);
                rval = outerq;
            }
            else if ((op == (int)PT_FILTEROPS.PT_FILTEROP_LT))
            {
                //field < value
                rval = searchService.CreateLessThanQuery(numField, value, false);
            }
            else if ((op == (int)PT_FILTEROPS.PT_FILTEROP_LTE))
            {
                //field <= value
                rval = searchService.CreateLessThanQuery(numField, value, true);
            }
            else if ((op == (int)PT_FILTEROPS.PT_FILTEROP_GT))
            {
                //field > value
                rval = searchService.CreateGreaterThanQuery(numField, value, false);
            }
            else if ((op == (int)PT_FILTEROPS.PT_FILTEROP_GTE))
            {
                //field >= value
                rval = searchService.CreateGreaterThanQuery(numField, value, true);
            }
            // Null if op matched no branch; the constructors reject other operators before this
            // point.
            return rval;
        }

        /// <summary>
        /// Int overload of the float method above, so integer values are passed on without
        /// conversion to float.
        /// </summary>
        private ISearchQuery makeNumericFieldComparison(ISearchService searchService,
            IInternalField internalField, int op, int value)
        {
            ISearchQuery rval = null;
            String numField = internalField.getNumericQueryFieldName();
            if (null == numField)
            {
                PTSearchHelper.ThrowException(new PTSInvalidArgumentException("Field " + internalField.getName() + " may not be used in a numeric query."), logger);
            }

            if ((op == (int)PT_FILTEROPS.PT_FILTEROP_EQ) ||
                (op == (int)PT_FILTEROPS.PT_FILTEROP_CONTAINS))
            {
                //field = value
                rval = searchService.CreateEqualsQuery(numField, value);
            }
            else if ((op == (int)PT_FILTEROPS.PT_FILTEROP_NE) ||
                (op == (int)PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAIN))
            {
                //field != value
                ISearchQuery equalsQ = searchService.CreateEqualsQuery(numField, value);
                equalsQ = searchService.CreateNotQuery(equalsQ);
                //must require the presence of the field.
                ISearchBooleanQuery outerq = searchService.CreateAndQuery();
                outerq.AddClause(searchService.CreateFieldNameQuery(numField));
                outerq.AddClause(equalsQ);
                rval = outerq;
            }
            else if ((op == (int)PT_FILTEROPS.PT_FILTEROP_LT))
            {
                //field < value
                rval = searchService.CreateLessThanQuery(numField, value, false);
            }
            else if ((op == (int)PT_FILTEROPS.PT_FILTEROP_LTE))
            {
                //field <= value
                rval = searchService.CreateLessThanQuery(numField, value, true);
            }
            else if ((op == (int)PT_FILTEROPS.PT_FILTEROP_GT))
            {
                //field > value
                rval = searchService.CreateGreaterThanQuery(numField, value, false);
            }
            else if ((op == (int)PT_FILTEROPS.PT_FILTEROP_GTE))
            {
                //field >= value
                rval = searchService.CreateGreaterThanQuery(numField, value, true);
            }
            return rval;
        }

        /// <summary>
        /// Comparisons can match portal, collab and content objects alike.
        /// </summary>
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

        public virtual bool usesTaggedOr()
        {
            return false;
        }
    }

}
