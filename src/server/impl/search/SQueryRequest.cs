using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.search;
using com.dalrilia.openkernel.log;
using com.dalrilia.server;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.search.ptapps;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.search.spi;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.config;

namespace com.dalrilia.server.impl.search
{
    public class SQueryRequest : IPTSQueryRequest
    {
	//setting used to load the tokens each field outputs for lexicographic sorting
	private const String LEX_SORT_TOKENS_CONFIG_SETTING = "search:lexicographic-sort-tokens";
	//component type with the search configuration parameters under it
	private const String SEARCH_CONFIG_COMPONENT_TYPE = "http://www.dalrilia.com/config/component/types/search";
	//prefix of the portal property field names in the default field list setting
	private const String FIELD_NAME_PREFIX = "PT";
	//HRESULT used for generic failures
	private const int E_FAIL = -2147467259;

	    /// <summary>Object to lock the static Connection info objects</summary>
	private static Object _connectionLock = new Object();
            /// <summary>Marks that the static Connection info has changed</summary>
	 private static bool _connectionFactoryDirty = true;
            /// <summary>server host connection info </summary>
            private static string _queryHost = null;
            /// <summary>server port connection info </summary>
            private static int _queryPort = 0;

	 /// <summary>String that clients may pass to setTextQueryDefaultFields, which indicates that
         /// the OpenKernelSearch default fields should be used.  Value is "ptsearch".</summary> 
         public const String DEFAULT_FIELD_ALIAS = "ptsearch";
        /// <summary> Name of the secured field that stores the portal object type values</summary>
        public const String TYPE_FIELD = "@type";
        /// <summary> Name of the secured field that stores the read level of a portal object</summary>
        public const String READ_ACL_FIELD = "ptacl";
        /// <summary> Name of the secured field that stores the select level of a portal object</summary>
        public const String SELECT_ACL_FIELD = "ptselectacl";
        /// <summary> Name of the secured field that stores the edit level of a portal object</summary>
        public const String EDIT_ACL_FIELD = "pteditacl";
        /// <summary> Name of the secured field that stores admin level of a portal object</summary>
        public const String ADMIN_ACL_FIELD = "ptadminacl";
        /// <summary> Name of the secured field that stores the Folder acl list of a portal object</summary>
        public const String FACL_FIELD = "ptfacl";
        /// <summary> Name of the secured field that stores the collab acl list of a collab object</summary>
        public const String COLLAB_ACL_FIELD = "collab_acl";
        /// <summary> Name of the secured field that stores the template flag of a collab object</summary>
        public const String COLLAB_IS_TEMPLATE_FIELD = "istemplate";
        /// <summary>Value of the type field that indicates a portal object (portal, page, or pagelet) </summary>
        public const String PORTAL_DOCTYPE = "PTPORTAL";
        /// <summary>Value of the type field that indicates a collab-tools-pers object (site or workspace) </summary>
        public const String COLLAB_DOCTYPE = "PTCOLLAB";
        /// <summary>Value of the type field that indicates an content object </summary>
        public const String CONTENT_DOCTYPE = "PTCONTENT";
        /// <summary>Value of the type field that indicates an global branding object </summary>
        public const String BRANDING_DOCTYPE = "PTCONTENTTEMPLATE";
        /// <summary> Language code used to indicate NO LANGAUGE </summary>
        public const String DEFAULT_LANGUAGE_CODE = "--";
        /// <summary> Maximum number of terms to return per restricted field </summary>
        private const int DEFAULT_TERMS_RETURNED_PER_FIELD = 10000;
        /// <summary> Default KWIC window size in words </summary>
        private const int DEFAULT_KWIC_WINDOW_SIZE = 15;
        /// <summary> Pseudo-code used by IPTSQueryRequest.setQueryTimeout to indicate that the search server's
        /// default timeout should be used instead of any client-specified one</summary>
        private const int DEFAULT_QUERY_TIMEOUT_CODE = -1;
        /// <summary> Reference to the log service. </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(SQueryRequest));
        /// <summary> Reference to the event dispatcher </summary>
        private static readonly PTSEventDispatcher eventDispatcher = PTSEventDispatcher.getInstance();

	/// <summary> Internal session used to make this request.</summary>
	private InternalSession _session;
        /// <summary> Factory used to create this request.</summary>
	private SearchFactory _factory = null;
        /// <summary> optional logging info for the portal server</summary>
        private IXPDictionary _logInfo = null;
        /// <summary> 1-based index of first returned result (client arguments), from setResultsCount.</summary>
	private int _firstResult = 1;
        /// <summary> Max number of returned results (client arguments), from setResultsCount.</summary>
	private int _maxResults = 10;
        /// <summary> Language code</summary>
	private String _language = null;
        /// <summary> Fields to return from this query</summary>
        private IPTSField[] _fieldsToReturn = null;
        /// <summary> Option for returning query-relevant summaries of the documents</summary>
        private bool _returnMatchingExcerpts = true;
        /// <summary> Field used to order results, from setResultsOrderBy.</summary>
        private IPTSField _orderByField = new RankField();
        /// <summary> Marks whether results are to be returned in ascending order</summary>
        private bool _isAscending = false;
        /// <summary> Field used to group results, from setResultsGroupBy.</summary>
        private IPTSField _groupByField = null;
        /// <summary> Maximum number of groups to return</summary>
        private int _maxGroups = 10;
        /// <summary> Query for this request</summary>
        private IPTSQuery _query = null;
        /// <summary> Restriction combined with the query of this request</summary>
        private IPTSQuery _restriction = null;

        /// <summary> Default text query fields</summary>
        private IPTSWeightedFieldList _textQueryDefaultFields = null; // Field lookup already tried if null.
        /// <summary> Minimum access level required for results</summary>
        private int _accessLevel = (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ;
        /// <summary> Optional short connection timeout flag</summary>
        private bool _useShortConnectionTimeout = false;
        /// <summary> Optional server-side query timeout in seconds</summary>
        private int _queryTimeout = DEFAULT_QUERY_TIMEOUT_CODE;
        /// <summary> number of tokens used while sorting on a lexicographic field </summary>
        private int _numLexTokens;
        /// <summary><c>true</c> if this SQueryRequest is set to use the UF Index Server instead of
        /// using the search bridge.</summary>
        private bool _useIndexServer = false;
        /// <summary> Marks whether the constructor completed successfully. </summary>
        private bool _successfullyInit = false;
	/// <summary>
        /// Constructor, who owns this SQueryRequest
        /// </summary>
        /// <param name="factory"></param>
        /// <param name="session"></param>
        public SQueryRequest(SearchFactory factory, InternalSession session)
	{
	    // Every field is reset here to its declared default. _successfullyInit stays false until
	    // the end, so an exception partway through leaves a request that execute refuses to run.
	    _successfullyInit = false;
	    _factory = factory;
	    _session = session;
	    _useIndexServer = false;
	    _logInfo = null;
	    _firstResult = 1;
	    _maxResults = 10;
            _returnMatchingExcerpts = true;
            _orderByField = new RankField();
            _isAscending = false;
            _groupByField = null;
            _maxGroups = 10;
	    _query = null;
	    _restriction = null;
            _accessLevel = (int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ;
	    _useShortConnectionTimeout = false;

            // Query timeout -1 tells the search server to use its own configured default
            _queryTimeout = DEFAULT_QUERY_TIMEOUT_CODE;

	    // Initialize the language to a best guess from the user's language and/or portal-wide
	    // defaults
	    String userLanguage = _session.GetIntlLanguage();
	    // A language shorter than two characters cannot be trimmed to a locale code, so the
	    // portal-wide locale setting is used instead.
	    if (null == userLanguage || userLanguage.Length < 2)
            {
		logger.Info("User's session language looks invalid; using portalwide default instead.");
		userLanguage = (String)_session.GetServerConfigParameter((int)PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_DEFAULT_LOCALE);
            }
	    _language = Global.TrimLanguage(userLanguage);
            
            // Securely read the default field alias
	    _textQueryDefaultFields = lookupDefaultFieldAlias();

            // load the secured search configuration settings.
            IOKContext context = InternalSession.GetConfigContext();
            IOKComponent searchSettings = context.getComponentByType(SEARCH_CONFIG_COMPONENT_TYPE);

            // When the setting is missing, 10 tokens are used for lexicographic sorting.
            _numLexTokens = searchSettings.getSettingValue(LEX_SORT_TOKENS_CONFIG_SETTING, 10);

            // Create a connection factory from the connection cluster info
            connectionFactory = InternalSession.GetSearchService().GetClusterFailoverConFactory();
            // The field is assigned the line before, then ValidateConnectionFactory replaces it
            // when the shared settings are marked dirty.
            ValidateConnectionFactory();
	    
	    // if we got this far, everything is OK
	    _successfullyInit = true;
	}
 
        /// <summary>
        /// Sets the query to execute, passing special values in from the portal/client.
        /// </summary>
        /// <param name="textQuery">user-entered text query</param>
        /// <param name="useBestBets">if true, use best bets</param>
        /// <param name="useSpellCorrection">if true, use spell correction</param>
        /// <param name="useThesaurus">if true, use thesaurus</param>
	public void setQuery( 
	    String textQuery,
	    bool useBestBets, 
	    bool useSpellCorrection, 
	    bool useThesaurus )
	{
            // The text query uses the default field placeholder, which execute maps to the alias
            // built from _textQueryDefaultFields.
            IPTSModifiableQuery query = _factory.createTextQuery(
                new TextQueryDefaultField(),
                textQuery);
	    // Best bets get the raw text again, separate from the parsed query.
	    if (useBestBets) query.useBestBets(textQuery);
	    if (useSpellCorrection) query.useSpellCorrection();
	    if (useThesaurus) query.useThesaurus();
	    _query = query;
	}

        /// <summary>
        /// Sets the query, using a single arbitrary string
        /// </summary>
        /// <param name="textQuery">user-entered text query</param>
        public void setQuery(String textQuery)
	{
	    setQuery(textQuery, false, false, false);	    
	}

        /// <summary>
        /// Sets the query to execute from a property filter.
        /// </summary>
        /// <param name="propertyFilter"></param>
        public void setQuery(IPTFilter propertyFilter)
        {
            _query = _factory.createPropertyFilterQuery(propertyFilter);
        }

        /// <summary>
        /// Sets the query to execute, passing IPTSQuery that created through SearchFactory.createboolean, createnumberquery, createtextquery or createfunctionquery 
        /// </summary>
        /// <param name="query"></param>
	public void setQuery(IPTSQuery query)
	{
	    if (null == (Object)query)
	    {
                PTSearchHelper.ThrowNullArgument("query", logger);
	    }
	    _query = query;
	}

        /// <summary>
        /// Gets the query assigned to this request (e.g., by setQuery)
        /// </summary>
        /// <returns></returns>
        public IPTSQuery getQuery()
	{
	    return _query;
	}

        /// <summary>
        /// Sets the restriction of this request, where the search results set is limited to only contain hits that match both the
        /// current query and the specified restriction.  A later call replaces the restriction set before.
        /// </summary>
        /// <param name="restriction"></param>
	public void restrictTo(IPTSQuery restriction)
	{
	    if (null == (Object)restriction)
	    {
                PTSearchHelper.ThrowNullArgument("restriction",logger);
	    }
            _restriction = restriction;
	}

        /// <summary>
        /// Sets a restriction list to any of them , where the search results set is limited to only contain hits that match the
        /// current query and any of the restrictions passed in.
        /// </summary>
        /// <param name="restrictions">non-empty list of restrictions</param>
        public void restrictToAnyOf(IPTSQuery[] restrictions)
	{
            if (null == restrictions || 0 == restrictions.Length)
            {
                PTSearchHelper.ThrowNullArrayArgument("restrictions", logger);
            }
	    // Since we need a boolean query to implement an any-of restriction, create a new
	    // one, throwing an exception if we find anything wrong with the subqueries.
            IPTSBooleanQuery combinedRestrictionList = _factory.createBooleanQuery((int)PT_BOOLOPS.PT_BOOLOP_OR);
	    // A null entry throws, leaving any earlier restriction in place, because _restriction is
	    // only assigned after the loop ends.
	    for (int i = 0; i < restrictions.Length; ++i)
	    {
		if (null == (Object)restrictions[i])
		{
		    PTSearchHelper.ThrowException(
			new PTSInvalidArgumentException("Argument " + i + " of restrictions array is null."),
			logger);
		}
		combinedRestrictionList.addSubquery(restrictions[i]);
	    }
	    _restriction = combinedRestrictionList;
	}


        /// <summary>
        /// Runs the query set through setQuery/or restrictTo/restrictToAnyOf, using the result
        /// parameters set on this object.
        /// </summary>
        /// <exception cref="PTSEmptyQueryException">If no queries were set, or the query is empty. </exception>
        /// <exception cref="PTSSearchServerConnectionException">Returned if the connection failed</exception>
        /// <exception cref="PTSInvalidSearchException">Various cases.</exception>
	/// <returns>result -
	/// <code>IPTSQueryResponse</code> object. </returns>
	public IPTSQueryResponse execute()
	{
	    
	    // A constructor that threw left _successfullyInit false. This check stops a half-built
	    // request from running.
	    if (!_successfullyInit)
	    {
		PTSearchHelper.ThrowException(
		    new PTSException("This IPTSQueryRequest did not initialize correctly and may not be used to run queries", E_FAIL),
		    logger);
	    }

	    // A query or a restriction must be set; getCompleteQuery combines whichever are present.
	    if (null == (Object)_query && null == (Object)_restriction)
	    {
		PTSearchHelper.ThrowException(
		    new PTSEmptyQueryException(null, "At least one of IPTSQueryRequest.setQuery, restrictTo, or restrictToAnyOf must be called before executing this query request."),
		    logger);
           }
	    IPTSQueryResponse results = null;        
            ISearchService okSearch = null;
            try
            {
                okSearch = InternalSession.GetSearchService();
            }
            catch (System.Exception e)
            {
                PTSearchHelper.ThrowException(
                    new PTSException(e, "Failed to initialize OpenKernelSearch", E_FAIL),
                    logger);
            }
            if (null == okSearch)
            {
                PTSearchHelper.ThrowException(
                    new PTSException("Failed to initialize OpenKernelSearch", E_FAIL),
                    logger);
            }
            ISearchConnection connection = null;
            ISearchQueryRequest queryRequest = null;
	    try
	    {
                // Create a connection
                connection = connectionFactory.GetConnection();
		
                // If the user wants a short connection timeout, set one on the connection
		if (_useShortConnectionTimeout)
		{
		    // The value is in milliseconds, so 30000 is 30 seconds.
		    connection.SetSoTimeout(30000); // 30 seconds
		}
		// Create a submittable query object and an empty query request object, then populate
		// the request with the various bits of query information
                ISearchQuery query = makeSecuredQuery(okSearch);
                queryRequest = okSearch.CreateQueryRequest(connection, query);

		// A null list means lookup found no usable fields, so no field alias is set and the
		// server's own default fields apply.
		if (null != _textQueryDefaultFields && 0 < _textQueryDefaultFields.getSize())
		{
		    queryRequest.SetFieldAlias(DEFAULT_FIELD_ALIAS);
		  
		    // Add all fields
		    // The weight for every ("field", weight) pair
		    for (int i = 0; i < _textQueryDefaultFields.getSize(); ++i)
		    {
			IInternalField field = (IInternalField)_textQueryDefaultFields.getFieldAt(i);
			float weight = _textQueryDefaultFields.getWeightAt(i);

			// getPrimaryTextQueryFieldName and secondaryText can return NULL if there is no
			// default value for that required or optional language.  If this happens, we need to
			// continue instead of putting a null name in the array.
			String primaryTextFieldName = field.getPrimaryTextQueryFieldName(_language);
			// Each field may have no name for the current language; only names that exist are
			// added, and both use the same weight.
			if (null != primaryTextFieldName)
			{
			    queryRequest.AddFieldAliasEntry(primaryTextFieldName, weight);
			}
                        
			// Use the secondary name where it exists.
			String secondaryTextFieldName = field.getSecondaryTextQueryFieldName(_language);
			if (null != secondaryTextFieldName)
			{
			    queryRequest.AddFieldAliasEntry(secondaryTextFieldName, weight);
			}
		    }
		}

		// Add all the requested fields to return
		if (null != _fieldsToReturn)
		{
		    for (int i = 0; i < _fieldsToReturn.Length; ++i)
		    {
			if (null == (Object)_fieldsToReturn[i])
			{
			    continue;
			}
                        // The rank and best bet fields are not requested from the index; skip them.
                        if (_fieldsToReturn[i].getName().Equals(RankField.FIELD_NAME) ||
                            _fieldsToReturn[i].getName().Equals(IsBestBetField.FIELD_NAME))
                        {
                            continue;
                        }

			IInternalField internalField = (IInternalField)_fieldsToReturn[i];
			
			PTSFieldType fieldType = _fieldsToReturn[i].getType();
			// String and boolean fields are returned by their text names for the language, primary
			// and secondary. All other types use a single numeric field name.
			if (PTSFieldType.STRING == fieldType ||
                            PTSFieldType.BOOLEAN == fieldType)
			{
			    String primaryTextFieldName = internalField.getPrimaryReturnedTextFieldName(_language);
			    if (null != primaryTextFieldName)
			    {
				queryRequest.AddResultField(primaryTextFieldName);
			    }
			    String secondaryTextFieldName = internalField.getSecondaryReturnedTextFieldName(_language);
			    if (null != secondaryTextFieldName)
			    {
				queryRequest.AddResultField(secondaryTextFieldName);
			    }
			}
			else
			{
			    queryRequest.AddResultField(internalField.getReturnedNumericFieldName());
			}
		    }
		}

		queryRequest.SetResultLowerBound(_firstResult);
		// The bounds are inclusive and 1-based. For example, first 11 and max 10 give results 11
		// to 20. With max 0 the upper bound is one less than the lower, so the page is empty.
		queryRequest.SetResultUpperBound(_firstResult + _maxResults - 1);

                // Non-negative value (including 0) means the user set the timeout, so we tell the
                // server about it; -1 means we should use the search server's default.
                if (DEFAULT_QUERY_TIMEOUT_CODE != _queryTimeout)
                {
                    queryRequest.SetServerTimeout(_queryTimeout);
                }

		if (_returnMatchingExcerpts)
		{
                    // Set the keyword-in-context window size from the server configuration
                    int KWICWindowSize = PTSearchHelper.GetServerConfigParameterAsInt(
                        _session,
                        (int)PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_DOCUMENT_SUMMARY_SIZE,
                        DEFAULT_KWIC_WINDOW_SIZE);
                    // A setting of zero or less would give an empty excerpt window, so the default
                    // of 15 words is used.
                    if (KWICWindowSize <= 0)
                    {
                        logger.Warn("KWIC window size listed in PTSERVERCONFIG table is not positive.  Using a default instead.");
                        KWICWindowSize = DEFAULT_KWIC_WINDOW_SIZE;
                    }
                    if (logger.IsDebugEnabled())
                    {
                        logger.Debug("KWIC window size = " + KWICWindowSize);
                    }

                    queryRequest.ShowKWICs(KWICWindowSize);
 
                    // Set the maximum number of terms retrieved per document.
                    int maxReturnedDocTermsPerDoc = PTSearchHelper.GetServerConfigParameterAsInt(
                        _session, 
                        (int)PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_CONTENT_TERM_LIMIT,
                        3);
                    // A setting of zero or less falls back to 10000 terms per field.
                    if (maxReturnedDocTermsPerDoc > 0)
                    {
                        if (logger.IsDebugEnabled())
                        {
                            logger.Debug("Maximum number of terms retrieved per document = " + maxReturnedDocTermsPerDoc);
                        }
                    }
                    else
                    {
                        maxReturnedDocTermsPerDoc = DEFAULT_TERMS_RETURNED_PER_FIELD;
                    }
                    queryRequest.SetMaxTermsPerField(maxReturnedDocTermsPerDoc);
		}

		if (null != (Object)_logInfo)
		{
		    // Add all the logging information received from the portal.
		    IXPDictionaryEnumerator logInfoEnumerator = _logInfo.GetEnumerator();

		    while (logInfoEnumerator.MoveNext())
		    {

			IXPDictionaryEntry curr = logInfoEnumerator.GetCurrentDictionaryEntry();
	      
			Object logKeyObj = curr.GetKey();
			Object logValObj = curr.GetValue();
	      
			// Pairs with a null key or value, a conversion failure, or an empty string are dropped
			// one at a time, and the rest of the log info is still sent.
			if (null != logKeyObj && null != logValObj)
			{
			    String logKey = null;
			    String logVal = null;
			    try
			    {
				logKey = XPConvert.ToString(logKeyObj);
				logVal = XPConvert.ToString(logValObj);
			    }
			    catch (System.Exception)
			    {
				logKey = null;
				logVal = null;
			    }
			    if (null != logKey && 0 < logKey.Length && null != logVal && 0 < logVal.Length)
			    {
				queryRequest.AddLogInfo(logKey, logVal);
			    }
			}

		    }
		}

		// Define group-by parameters (if requested)
		IInternalField internalGroupByField = null;
		ISearchGroupingAnalysis groupingAnalysis = null;
		if (null != _groupByField)
		{
		    // This cast fails for a field that does not implement IInternalField.
		    // setResultsGroupBy does the same cast, so fields stored there have already passed it.
		    internalGroupByField = (IInternalField)_groupByField;
		    if (null != internalGroupByField)
		    {
			groupingAnalysis = internalGroupByField.getAnalysis(okSearch, _maxGroups);
		    }
		    if (null != groupingAnalysis)
		    {
                        queryRequest.AddAnalysis(groupingAnalysis);
		    }
		}

		
		// Not sorted if we're getting the results ranked by relevance.
                // Otherwise, determine the sort key and the order and assign it to the main query
		if (isRelevanceRanked())
		{
                    query.SetScoringMethod((int)OpenSearchConstants.TFIDF_METHOD);
		}
		else
		{
		    IInternalField internalSortByField = (IInternalField)_orderByField;
		    String numericSortKey = internalSortByField.getNumericQueryFieldName();
		    String stringSortKey = internalSortByField.getPrimaryReturnedTextFieldName(_language);

                    PTSFieldType sortFieldType = _orderByField.getType();

                    // If the field has no usable key for its type, or its type is not string,
                    // date, int or float, no order is set and the server's order applies.
                    if (null != numericSortKey || null != stringSortKey)
                    {
                        if (PTSFieldType.STRING == sortFieldType)
                        {
                            // String sorts go on the request and use the language and token count.
                            // Numeric and date sorts go on the query itself.
                            queryRequest.SetLexicographicalOrderBy(stringSortKey, _language, _numLexTokens,
                                _isAscending);
                        }
                        else if (PTSFieldType.DATETIME == sortFieldType ||
                            PTSFieldType.INT == sortFieldType ||
                            PTSFieldType.FLOAT == sortFieldType)
                        {
                            query.SetOrderBy(numericSortKey, _isAscending);
                        }
                    }
		}

		logger.Info("SQueryRequest.execute() executing query: \"" + query.GetQueryString()+ "\"");
                eventDispatcher.onBeforeQuery(new PTSQueryEvent(this, queryRequest, null));
		ISearchQueryResponse okResponse = queryRequest.Execute();
                eventDispatcher.onAfterQuery(new PTSQueryEvent(this, queryRequest, okResponse));
		logger.Info("SQueryRequest.execute() completed query execution");

		results = new SQueryResponse(_session, okSearch,
		    okResponse, _language, internalGroupByField, groupingAnalysis, 
		    this);
	    }
	    catch (OpenSearchIOException e)
	    {
		String message = e.GetMessage();
		PTSearchHelper.ThrowException(
		    new PTSSearchServerConnectionException(e, 
                        message),
		    logger);
	    }
	    catch (OpenSearchSyntaxException e)
	    {
		String message = e.GetMessage();
		// Check the returned message and convert it to a reasonable portal exception
		// type if possible.
		if (-1 != XPStringUtility.IndexOf(message, "Empty query"))
		{
		    PTSearchHelper.ThrowException(
			new PTSEmptyQueryException(e, message),
			logger);
		}
		else if (-1 != XPStringUtility.IndexOf(message, "Midstring wildcard"))
		{
		    PTSearchHelper.ThrowException(
			new PTSUnsupportedWildcardException(e, message),
			logger);
		}
		else if (-1 != XPStringUtility.IndexOf(message, "Query ends with an operator"))
		{
		    PTSearchHelper.ThrowException(
			new PTSEndsInOperatorException(e, message),
			logger);
		}
		else if (-1 != XPStringUtility.IndexOf(message, "inappropriate operator"))
		{
		    PTSearchHelper.ThrowException(
			new PTSInappropriateOperatorException(e, message),
			logger);
		}
		else if (-1 != XPStringUtility.IndexOf(message, "too many right"))
		{
		    PTSearchHelper.ThrowException(
			new PTSUnbalancedParenthesesException(e, message),
			logger);
		}
                else if (-1 != XPStringUtility.IndexOf(message, "Query contains two operators in a row"))
                {
                    PTSearchHelper.ThrowException(
                        new PTSAdjacentOperatorsException(e, message),
                        logger);
                }
		else
		{
		    PTSearchHelper.ThrowException(
			new PTSSyntaxException(e, message),
			logger);
		}
	    }
	    catch (OpenSearchException e)
	    {
		String message = e.GetMessage();
		PTSearchHelper.ThrowException(
		    new PTSInvalidSearchException(e, message),
		    logger);
	    }
            catch (XPException e)
            {
                // Portal XP exceptions, including those raised above, are rethrown as they are, so
                // the catch-all below does not wrap them again.
                throw e;
            }
	    catch (System.Exception e)
	    {
		
		PTSearchHelper.ThrowException(
		    new PTSInvalidSearchException(e, "Unknown exception in OpenKernelSearch: " +
			PTSearchHelper.MakeExceptionMessage(e)),
		    logger);
	    }
	    finally
	    {
		// We're done with the query object and the connection, so free them now, whether the
		// query ran or failed, so we don't accumulate memory stuck in the system.
		if (null != queryRequest)
		{
		    queryRequest.Free();
		}
		if (null != connection)
		{
		    connection.Close();
		}
	    }

	    return results;
	}

        /// <summary>Set the subset of results that will be returned from the server.  By default, the
        /// search server returns results 1-10.
        /// </summary>
        /// <param name="firstResult">1-based index of first result to return</param>
        /// <param name="maxResults">Number of successive results to return</param>
        /// <exception cref="PTSInvalidArgumentException"/>
	public void setResultsCount(int firstResult, int maxResults)
	{
	    // These conditions look a litttle weird because they are deliberately the
	    // inverse case: we want to throw an exception on wrong values, but 
	    // it's not incorrect mathematically to have maxResults == 0;
	    // it only means that the results are empty.
	    if (!(firstResult > 0))
	    {
		PTSearchHelper.ThrowException(
                    new PTSInvalidArgumentException("IPTSQueryResult.setResultsCount: first result requested must be > 0 (was " +
		    firstResult + ")"),
		    logger);
	    }
	    if (maxResults < 0)
	    {
		PTSearchHelper.ThrowException(
                    new PTSInvalidArgumentException("IPTSQueryResult.setResultsCount: max results requested must be >= 0 (was " +
		    maxResults + ")"),
		    logger);
	    }
	    _firstResult = firstResult;
	    _maxResults = maxResults;
	}

        /// <summary>
        /// Returns the maximum number of returned results
        /// </summary>
        /// <returns></returns>
	public int getReturnedCount()
	{
	    return _maxResults;
	}

        /// <summary>
        /// Returns the first result index
        /// </summary>
        /// <returns></returns>
	public int getFirstResultIndex()
	{
	    return _firstResult;
	}

        /// <summary>
        /// Determines the sort key and results ordering of the retrieved hits.
        /// </summary>
        /// <param name="field">desired sort key. If <c>null</c> or the rank field, sorts by relevance.</param>
	/// <param name="isAscending">ordering</param>
	public void setResultsOrderBy(IPTSField field, bool isAscending)
	{
	    // A null field and the rank field both reset to relevance order, which is always
	    // descending, and isAscending is ignored.
	    if (null == (Object)field || field.getName().Equals(RankField.FIELD_NAME))
	    {
		_orderByField = new RankField();
		_isAscending = false;
	    }
	    else
	    {
		_orderByField = field;
		_isAscending = isAscending;
	    }
	}
        /// <summary>
        /// Returns a field used for sorting
        /// </summary>
	/// <returns>Either the field or a rank field if not specified. </returns>
        public IPTSField getResultsOrderByField()
        {
            if (null == _orderByField)
            {
                return new RankField();
            }
            else
            {
                return _orderByField;
            }
        }

	/// <summary>
	/// Determines if results are relevance-ranked.
	/// </summary>	
	/// <returns><c>true</c> if no sort field is set or the sort field is the rank field. </returns>
	private bool isRelevanceRanked()
	{
	    return (null == (Object)_orderByField 
		    // The rank field has to be treated as not having a sort
		    // specification at all, since it can't be sorted on.
		    || _orderByField.getName().Equals(RankField.FIELD_NAME));
	}

        /// <summary>
        /// Determines if results are ordered in ascending or descending order. If
        /// the results are relevance-ranked, then this function
        /// returns false.
        /// </summary>
	/// <returns>The order that the search results are ordered in. </returns>
        public bool getResultsOrderByAscending()
        {
            if (null == _orderByField ||
                _orderByField.getName().Equals(RankField.FIELD_NAME))
            {
                return false;
            }
            else
            {
                return _isAscending;
            }
        }

	/// <summary>Returns results grouped by a specified field, with at most 10 groups.</summary>
	/// <param name="field"></param>
        public void setResultsGroupBy(IPTSField field)
        {
            setResultsGroupBy(field, 10);
        }

	/// <summary>Returns results grouped by a specified field.
	/// Must be a field on returned documents (not on the query or on the user).
	/// Results are returned as an array of strings containing the values of the field </summary>
	/// <param name="field"></param>
	/// <param name="maxGroupCount"></param>
        public void setResultsGroupBy(IPTSField field, int maxGroupCount)
        {
	    if (null == (Object)field)
	    {
		// A null field turns off grouping and resets the limit to 10.
		_groupByField = null;
		_maxGroups = 10;
	    }
	    else
	    {
		IInternalField internalField = (IInternalField)field;

		// Only certain fields can be grouped by, and the supportsAnalysis flag lets users
		// ask for this information.
		if (!internalField.supportsAnalysis())
		{
		    PTSearchHelper.ThrowException(
                        new PTSInvalidArgumentException("IPTSQueryResult.setResultsGroupBy: field " +
			field.getName() + " does not support group-by"),
			logger);
		}

		// The group count must be between 2 and 20, inclusive.
		if (2 > maxGroupCount || 20 < maxGroupCount)
		{
		    PTSearchHelper.ThrowException(
                        new PTSInvalidArgumentException("IPTSQueryResult.setResultsGroupBy: maxGroupCount must be between 2 and 20, inclusive (was " +
			maxGroupCount + ")"),
			logger);
		}

		_groupByField = field;
		_maxGroups = maxGroupCount;
	    }
	}
        /// <summary>
        /// Returns the results group by field
        /// </summary>
        /// <returns></returns>
        public IPTSField getResultsGroupByField()
	{
	    return _groupByField;
	}
        /// <summary>
        /// Returns the maximum group count
        /// </summary>
        /// <returns></returns>
        public int getMaxGroupCount()
	{
	    return _maxGroups;
	}

        /// <summary>
        /// Sets query's default field list
        /// </summary>
        /// <param name="fieldList"></param>
	public void setTextQueryDefaultFields(IPTSWeightedFieldList fieldList)
	{
	    // Passing null sets us back to default behavior (checking the default fields setting)
	    if (null == (Object)fieldList)
	    {
		// Null restores the configured default list. That may itself be null when no setting field
		// is recognized.
		_textQueryDefaultFields = lookupDefaultFieldAlias();
	    }
	    else
	    {
		// An empty list would make every search return no results, so reject it.
		if (0 == fieldList.getSize())
		{
		    PTSearchHelper.ThrowException(
			new PTSInvalidArgumentException("IPTSQueryResult.setTextQueryDefaultFields: field list has zero length (to reset to the default, pass null)"),
			logger);
		}

		// Check that each field is a searchable text field and not NULL
		for (int i = 0; i < fieldList.getSize(); ++i)
		{
		    IPTSField currentField = fieldList.getFieldAt(i);
		    if (null == (Object)currentField)
		    {
			PTSearchHelper.ThrowException(
                            new PTSInvalidArgumentException("IPTSQueryResult.setTextQueryDefaultFields: field at position " +
			    i + " on the field list is null"),
			    logger);
		    }
		    
		    // Only searchable string fields may be default text fields.
		    if (!currentField.isSearchable() || PTSFieldType.STRING != currentField.getType())
		    {
			PTSearchHelper.ThrowException(
                            new PTSInvalidArgumentException("IPTSQueryResult.setTextQueryDefaultFields: field at position " +
			    i + " on the field list (" + currentField.getName() +
			    ") is not a searchable text field"),
			    logger);
		    }
		}
		_textQueryDefaultFields = fieldList;
	    }

	}
        /// <summary>
        /// Parses the default field list setting into a weighted field list.
        /// </summary>
        /// <returns>the weighted field list, or <c>null</c> if no field was recognized</returns>
        private IPTSWeightedFieldList lookupDefaultFieldAlias()
        {
            String defaultFieldList = (String)_session.GetServerConfigParameter((int)PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_DEFAULT_FIELD_ALIAS);
            
            IPTSPortalCollection portalFields = _factory.PortalCollection();
 	    IPTSWeightedFieldList weightedList = new SWeightedFieldList();

            int numRecognizedFields = 0;
            if (logger.IsDebugEnabled())
            {
                logger.Debug("SQueryRequest.lookupDefaultFieldAlias(): parsing string <" + defaultFieldList
                    + ">");
            }
            // The setting is a comma list of items like "PT12[2.5]". The weight is the text
            // between the first '[' and the last ']', and it is 1.0 when there are no brackets.
            XPStringTokenizer tokenizer = new XPStringTokenizer(defaultFieldList, ",", false);
            while (tokenizer.HasMoreTokens())
            {
                String currentWeightedField = tokenizer.GetNextToken();
                if (logger.IsDebugEnabled())
                {
                    logger.Debug("SQueryRequest.lookupDefaultFieldAlias(): parsed weightedField <"
                        + currentWeightedField + ">");
                }
                int openWeightedFieldBracketIndex = XPStringUtility.IndexOf(currentWeightedField, '[');
                int closeWeightedFieldBracketIndex = XPStringUtility.LastIndexOf(currentWeightedField, ']');

                String fieldName = currentWeightedField; // default to word w/o weight
                float fieldWeight = 1.0F; // default weight
                bool skipField = false;

                if (-1 == openWeightedFieldBracketIndex)
                {
                    fieldName = currentWeightedField;
                }
                else
                {
                    // An opening bracket with no closing one skips the item but still logs its
                    // name.
                    if (-1 == closeWeightedFieldBracketIndex)
                    {
                        logger.Warn("SQueryRequest.lookupDefaultFieldAlias(): malformed field weight <"
                            + XPStringUtility.Substring(currentWeightedField, openWeightedFieldBracketIndex) + ">");
                        skipField = true;
                    }
                    else
                    {
                        fieldName = XPStringUtility.Substring(currentWeightedField, 0,
                            openWeightedFieldBracketIndex);
                        logger.Debug("SQueryRequest.lookupDefaultFieldAlias(): parsed field <"
                            + fieldName + ">");
                        String weightString = XPStringUtility.Substring(currentWeightedField,
                            openWeightedFieldBracketIndex + 1, closeWeightedFieldBracketIndex);
                        logger.Debug("SQueryRequest.lookupDefaultFieldAlias(): parsed weight <"
                            + weightString + ">");
                        // A weight that fails to parse throws out of this method. The method is
                        // called from the constructor, so such a setting would stop construction.
                        fieldWeight = XPConvert.ToFloat(weightString);
                    }
                }

                // The name must be the prefix followed by at least one character. The rest is read
                // as the property number, so "PT12" gives property 12.
                if (!XPStringUtility.StartsWith(fieldName, FIELD_NAME_PREFIX) ||
                    fieldName.Length < FIELD_NAME_PREFIX.Length + 1)
                {
                    logger.Warn("SQueryRequest.lookupDefaultFieldAlias(): malformed field name <"
                        + fieldName + ">");
                }
                else
                {
                    if (false == skipField)
                    {
                        int fieldNum = 0;

                        try
                        {
                            fieldNum = XPConvert.ToInteger(XPStringUtility.Substring(fieldName,
                                FIELD_NAME_PREFIX.Length));
                        }
                        catch (XPException)
                        {
                            logger.Warn("SQueryRequest.lookupDefaultFieldAlias(): malformed field name <"
                                + fieldName + ">");

                        }
                        // 0 means the number was missing or did not parse, so the item is skipped.
                        if (0 != fieldNum)
                        {
                            weightedList.addField(portalFields.Property(fieldNum), fieldWeight);
                            ++numRecognizedFields;
                        }
                    }
                }
            }
            
            // Return null if we didn't find anything, so that callers fall back to the
            // server's default fields instead of searching on no fields.
            if (0 == numRecognizedFields)
            {
                return null;
            }
            else
            {
                return weightedList;
            }
        }

        /// <summary>
        /// Sets the fields that will be retrieved for each result
        /// </summary>
        /// <param name="fields"></param>
	public void setFieldsToReturn(IPTSField[] fields)
	{
	    if (null == fields || 0 == fields.Length)
            {
                PTSearchHelper.ThrowNullArrayArgument("fields", logger);
            }

            // Throw an exception if any of the fields are null or not retrievable.
            for (int i = 0; i < fields.Length; ++i)
            {
                if (null == (Object)fields[i])
                {
                    PTSearchHelper.ThrowException(
                        new PTSInvalidArgumentException("Argument " + i + " of fields array is null."),
                        logger);
                }

                if (!fields[i].isRetrievable())
                {
                    PTSearchHelper.ThrowException(
                        new PTSInvalidArgumentException("Field " + fields[i].getName() + " is not retrievable."),
                        logger);
                }
            }
            _fieldsToReturn = fields;

	}
        /// <summary>
        /// Returns the fields that will be retrieved for each result
        /// </summary>
        /// <returns></returns>
        public IPTSField[] getFieldsToReturn()
	{
	    return _fieldsToReturn;
	}

        /// <summary>
        /// Sets the 2- (or 5-) character language code used with textual queries on multi-lingual search collections
        /// </summary>
        /// <param name="language"></param>
	public void setLanguage(String language)
	{
	    // A language code must have at least two characters before it is trimmed.
	    if (null == language || language.Length < 2)
	    {
		PTSearchHelper.ThrowException(
                    new PTSInvalidArgumentException("IPTSQueryResult.setLanguage: invalid language; use a locale code of at least 2 characters"),
		    logger);
	    }
	    _language = Global.TrimLanguage(language);
	}

        /// <summary>
        /// Returns the language code this query request was set to use (though individual results
        /// may be tagged with fields in other languages).
        /// </summary>
        /// <returns></returns>
        public String getLanguage()
	{
	    return _language;
	}

        /// <summary>
        /// Tells the server to use the UF Index Server for queries, which are normally performed using
        /// the search bridge.
        /// </summary>
	public void useIndexServerForQueries()
	{
	    _useIndexServer = true;
	}

        /// <summary>
        /// Enables or disables query-relevant matching excerpts
        /// </summary>
        /// <param name="returnMatchingExcerpts"></param>
	public void setReturnMatchingExcerpts(bool returnMatchingExcerpts)
	{
	    _returnMatchingExcerpts = returnMatchingExcerpts;
	}
        /// <summary>
        /// Query-relevant matching excerpt enable flag.  Set per query.  Default is <c>true</c>.
        /// </summary>
        /// <returns></returns>
        public bool getReturnMatchingExcerpts()
	{
	    return _returnMatchingExcerpts;
	}

        /// <summary>
        /// Sets the server-side query timeout in seconds.
        /// </summary>
        /// <param name="timeoutInSecs">0 disables the timeout; -1 tells the server to use its own internal timeout setting.  
        /// </param>
	public void setQueryTimeout(int timeoutInSecs)
	{
            // Valid timeouts are 0 and up, or -1 for the server default. Any other negative value
            // is rejected.
            if (timeoutInSecs < 0 && timeoutInSecs != DEFAULT_QUERY_TIMEOUT_CODE)
	    {
                PTSearchHelper.ThrowException(new PTSInvalidArgumentException(
                    "IPTSQueryResult.setQueryTimeout: invalid timeout (" + timeoutInSecs +
                    "); must be > 0, equal to 0 to disable the timeout, or -1 to use the search server default"),
                    logger);
	    }
            _queryTimeout = timeoutInSecs;
	}

        /// <summary>
        /// Returns the server-side query timeout in seconds.
        /// </summary>
        /// <returns></returns>
	public int getQueryTimeout()
	{
	    return _queryTimeout;
	}

        /// <summary>
        /// Sets extra debugging information to be logged on the Main Search Server when
        /// the query is performed.
        /// </summary>
	/// <param name="logInfo">an XPDictionary filled with key-value pairs to be logged</param>
	public void setSearchServerLogInfo(IXPDictionary logInfo)
	{
	    _logInfo = logInfo;
	}

        /// <summary>
        /// Sets whether the query uses a short (30 second) connection timeout.
        /// </summary>
        /// <param name="shortConnectionTimeout"></param>
	public void setUseShortConnectionTimeout(bool  shortConnectionTimeout)
	{
	    _useShortConnectionTimeout = shortConnectionTimeout;
	}

        /// <summary>
        /// True if query will timeout in 30 seconds instead of the default. Default is false.
        /// </summary>
        /// <returns></returns>
	public bool getUseShortConnectionTimeout()
	{
	    return _useShortConnectionTimeout;
	}

        /// <summary>
        /// Sets the minimum access level required for results.
        /// </summary>
	/// <param name="accessLevel">One of PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT,
	/// or PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN; corresponding to the request for "documents you have read, or selected, or could edit, or could
	/// administer" </param>
        public void setRequiredAccessLevel(int accessLevel)
	{
	    // Verify that the passed value is one of the known access levels.
	    if (((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_READ) == accessLevel ||
		((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT) == accessLevel ||
		((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT) == accessLevel ||
		((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN) == accessLevel)
	    {
		_accessLevel = accessLevel;
	    }
	    else
	    {
                PTSearchHelper.ThrowException(
                    new PTSInvalidArgumentException("IPTSQueryResult.setRequiredAccessLevel: unknown access level " +
                    accessLevel + "; use a value from PT_ACCESS_LEVELS"),
                    logger);
	    }
	}

        /// <summary>
        /// Returns the minimum access level required for results.
        /// </summary>
        /// <returns></returns>
        public int getRequiredAccessLevel()
	{
	    return _accessLevel;
	}

        /// <summary>
        /// Gets the complete query, as set by setQuery and/or restrictions.
        /// </summary>
        /// <returns></returns>
        public IPTSQuery getCompleteQuery()
        {
            // With no restriction the query is used alone; with no query the restriction is used
            // alone. When both are set they are joined in a new AND query on each call.
            if (null == _query)
            {
                return _restriction;
            }
            else
            {
                IPTSQuery queryObj = _query;
                if (null != _restriction)
                {
                    IPTSBooleanQuery booleanObj = _factory.createBooleanQuery((int)PT_BOOLOPS.PT_BOOLOP_AND);
                    booleanObj.addSubquery(_query);
                    booleanObj.addSubquery(_restriction);
                    queryObj = booleanObj;
                }

                return queryObj;
            }
        }

        /// <summary>
        /// Marks the cached connection information as outdated; the next query request will reload
        /// the configured host and port of the search server.
        /// </summary>
        public static void DirtySearchServerConnectionParameters()
        {
            // The flag is shared by all requests. Only requests built after this call pick up the
            // new host and port, because the check runs in the constructor.
            lock(_connectionLock)
            {
                _connectionFactoryDirty = true;
            }
        }

        /// <summary>
        /// Accessor of the connection parameters
        /// </summary>
        ISearchPooledConnectionFactory connectionFactory;
        /// <summary>
        /// Builds the complete query, combined with the security filters for the current user.
        /// </summary>
        /// <param name="okSearch"></param>
        /// <returns></returns>
        private ISearchQuery makeSecuredQuery(ISearchService okSearch)
        {
            IPTSQuery leftQuery = getCompleteQuery();

            bool includePortalObjects = ((IInternalQuery)leftQuery).canReturnPortalObjects();
            bool includeCollabObjects = ((IInternalQuery)leftQuery).canReturnCollabObjects();
            bool includeContentObjects = ((IInternalQuery)leftQuery).canReturnContentObjects();

            // If the combined query can return no portal, collab or content objects, the security
            // root would have no branches and could match nothing, so the request fails here
            // instead of running an empty search.
            if (!(includePortalObjects || includeCollabObjects || includeContentObjects))
            {
                PTSearchHelper.ThrowException(
                    new PTSIncompatibleRestrictionException("Your query contained a set of restrictions that could never return any items (for example, searching for documents within an administrative folder."),
                    logger);
            }

            // The secured root is an OR of one AND branch for portal and content types and one AND
            // branch for collab objects. The user query is later ANDed with this root, so a hit
            // must match the query and at least one branch it is allowed by.
            ISearchBooleanQuery securedSearchRoot = okSearch.CreateOrQuery();

            // If we need portal search, AND it with an OR of portal types
            if (includePortalObjects || includeContentObjects)
            {
                ISearchBooleanQuery typeFilter = okSearch.CreateAndQuery();
                securedSearchRoot.AddClause(typeFilter);
    
                ISearchBooleanQuery typeChoices = okSearch.CreateOrQuery();
                typeFilter.AddClause(typeChoices);

                if (includePortalObjects)
                {
                    ISearchQuery portalTypeFilter = okSearch.CreateTermQuery(TYPE_FIELD, PORTAL_DOCTYPE, DEFAULT_LANGUAGE_CODE);
                    // The type and ACL filter clauses get weight 0 so they only filter hits and
                    // add nothing to the relevance score of the user query.
                    portalTypeFilter.SetWeight(0F);
                    typeChoices.AddClause(portalTypeFilter);

                    ISearchQuery brandingTypeFilter = okSearch.CreateTermQuery(TYPE_FIELD, BRANDING_DOCTYPE, DEFAULT_LANGUAGE_CODE);
                    brandingTypeFilter.SetWeight(0F);
                    typeChoices.AddClause(brandingTypeFilter);
                }

                if (includeContentObjects)
                {
                    ISearchQuery contentTypeFilter = okSearch.CreateTermQuery(TYPE_FIELD, CONTENT_DOCTYPE, DEFAULT_LANGUAGE_CODE);
                    contentTypeFilter.SetWeight(0F);
                    typeChoices.AddClause(contentTypeFilter);
                }
            
                // The ACL field follows the access level from setRequiredAccessLevel. Read level,
                // or any other value, uses the read ACL field.
                String userPermissionFieldName = READ_ACL_FIELD;
                if ((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_SELECT == _accessLevel)
                {
                    userPermissionFieldName = SELECT_ACL_FIELD;
                }
                else if ((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT == _accessLevel)
                {
                    userPermissionFieldName = EDIT_ACL_FIELD;
                }
                else if ((int)PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN == _accessLevel)
                {
                    userPermissionFieldName = ADMIN_ACL_FIELD;
                }
    
                // The document must be allowed by the item ACL for the requested access level,
                // and by the folder ACL.
                ISearchBooleanQuery itemLevelAllow = okSearch.CreateOrQuery();
                itemLevelAllow.SetWeight(0F);
                // Both ACL groups are clauses of the same AND, so a portal or content item must
                // list the user or one of the user's groups in the level ACL field and also in the
                // folder ACL field. An empty OR here would match no item.
                typeFilter.AddClause(itemLevelAllow);
				ISearchBooleanQuery fAclItemLevelAllow = okSearch.CreateOrQuery();
				fAclItemLevelAllow.SetWeight(0F);
				typeFilter.AddClause(fAclItemLevelAllow);
                        
                // Now add the user's own ID and all of the user's group memberships in floating clauses
				int userId = this._session.GetSessionInfo().GetCurrentUserID();
                // User IDs are stored with a "u" prefix in the ACL fields, for example user 200
                // becomes the term "u200". Group IDs are added below without a prefix, so users
                // and groups do not collide.
                itemLevelAllow.AddClause(okSearch.CreateTermQuery(userPermissionFieldName, "u" + XPConvert.ToString(userId), DEFAULT_LANGUAGE_CODE));
				fAclItemLevelAllow.AddClause(okSearch.CreateTermQuery(FACL_FIELD, "u" + XPConvert.ToString(userId), DEFAULT_LANGUAGE_CODE));

                object[] userGroups = (object[])this._session.GetSessionInfo().GetCurrentUserGroupIDs();
                if (null != userGroups)
                {
                    for (int i = 0; i < userGroups.Length; ++i)
                    {
                        itemLevelAllow.AddClause(okSearch.CreateTermQuery(userPermissionFieldName, XPConvert.ToString(userGroups[i]), DEFAULT_LANGUAGE_CODE));
						fAclItemLevelAllow.AddClause(okSearch.CreateTermQuery(FACL_FIELD, XPConvert.ToString(userGroups[i]), DEFAULT_LANGUAGE_CODE));
                    }
                }
            }

            // If we need collab results, OR the results with a clause that requires the COLLAB_DOCTYPE,
            // a non-template object, and one of the user's collaborative role memberships
            if (includeCollabObjects)
            {
                ISearchBooleanQuery secondaryTypeFilter = okSearch.CreateAndQuery();
                securedSearchRoot.AddClause(secondaryTypeFilter);

                ISearchQuery collabTypeFilter = okSearch.CreateTermQuery(TYPE_FIELD, COLLAB_DOCTYPE, DEFAULT_LANGUAGE_CODE);
                collabTypeFilter.SetWeight(0F);
                secondaryTypeFilter.AddClause(collabTypeFilter);

                // Only collab objects whose template flag term is "0" are returned, so templates
                // are kept out of results.
                ISearchQuery collabTemplateKeywordFilter = okSearch.CreateTermQuery(COLLAB_IS_TEMPLATE_FIELD, "0", DEFAULT_LANGUAGE_CODE);
                collabTemplateKeywordFilter.SetWeight(0F);
                secondaryTypeFilter.AddClause(collabTemplateKeywordFilter);

                ISearchBooleanQuery collabItemLevelAllow = okSearch.CreateOrQuery();
                collabItemLevelAllow.SetWeight(0F);
                secondaryTypeFilter.AddClause(collabItemLevelAllow);

                // Now add one collab acl term per role held
                object[] collabRolesHeld = (object[])this._session.GetSessionInfo().GetCurrentCollabRoleMemberships();
                // With no collab roles the OR below stays empty, so the collab branch can match no
                // collab object.
                if (null != collabRolesHeld)
                {
                    for (int i = 0; i < collabRolesHeld.Length; ++i)
                    {
                        collabItemLevelAllow.AddClause(okSearch.CreateTermQuery(COLLAB_ACL_FIELD, XPConvert.ToString(collabRolesHeld[i]), DEFAULT_LANGUAGE_CODE));
                    }
                }
            }

	        ((IInternalQuery)leftQuery).usesTaggedOr();
            // The relevance flag is passed so the built query matches the sort chosen in execute.
            ISearchQuery fullQuery = ((IInternalQuery)leftQuery).getOKQuery(okSearch, this._language, isRelevanceRanked());

            // The user query and the security root are joined with AND at the top, so no branch of
            // the user query can bypass the ACL filters.
            ISearchBooleanQuery securedQuery = okSearch.CreateAndQuery();
            securedQuery.AddClause(fullQuery);
            securedQuery.AddClause(securedSearchRoot);
            return securedQuery;
        }

        /// <summary>
        /// Validates the search server connection parameters.  If they are marked as outdated, reloads
        /// the configured server host and port into a new connection factory.
        /// </summary>
        private void ValidateConnectionFactory()
        {
            // Double-checked lock: the first test skips the lock when nothing has changed, and the
            // second test inside the lock stops two threads from both rebuilding after one marked
            // the settings dirty.
            if (_connectionFactoryDirty)
            {
                lock (_connectionLock)
                {
                    if (_connectionFactoryDirty)
                    {
                        // The factory is rebuilt and the configured host and port are read again.
                        // The dirty flag is cleared only after both are read, so a failure leaves it
                        // set and the next request tries again.
                        connectionFactory = InternalSession.GetSearchService().GetClusterFailoverConFactory();
    
                        // Read the search server host and port from the server configuration
                        _queryHost = (String)this._session.GetServerConfigParameter((int)PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_HOST_NAME);
                        // A missing port setting gives 0.
                        _queryPort = PTSearchHelper.GetServerConfigParameterAsInt(this._session, (int)PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_PORT_NUMBER, 0);
                        _connectionFactoryDirty = false;
                    }
                }
            }
            // Every request has a factory of its own (see the constructor): it gets the shared host and port.
            connectionFactory.AddServer(_queryHost, _queryPort);
        }        
    }
}
