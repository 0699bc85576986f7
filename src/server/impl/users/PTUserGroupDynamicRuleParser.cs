namespace com.dalrilia.server.impl.users {
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;
	using XPArrayList = com.dalrilia.openfoundation.util.XPArrayList;
	using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
	using XPException = com.dalrilia.openfoundation.util.XPException;
	using XPFormatException = com.dalrilia.openfoundation.util.XPFormatException;
	using XPHashtable = com.dalrilia.openfoundation.util.XPHashtable;
	using IXPDictionaryEnumerator = com.dalrilia.openfoundation.util.IXPDictionaryEnumerator;
	using IXPDictionaryEntry = com.dalrilia.openfoundation.util.IXPDictionaryEntry;
	using XPStringBuilder = com.dalrilia.openfoundation.util.XPStringBuilder;
	using XPSystem = com.dalrilia.openfoundation.util.XPSystem;
	using Global = com.dalrilia.server.impl.core.Global;
	using InternalSession = com.dalrilia.server.impl.core.InternalSession;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
	using PTBase = com.dalrilia.server.impl.core.PTBase;
	using IntMapping = com.dalrilia.server.impl.search.IntMapping;

	/// 
	///	Used by the datasource services to generate membership
	///	criteria for dynamic groups.
	/// 	 
	/// 

	public class PTUserGroupDynamicRuleParser : PTBase {

		// property filter item types
		private const int FILTER_ITEM_STATEMENT = 1;
		private const int FILTER_ITEM_CLAUSES = 2;

		// logical operators of property filter clauses
		private const int LOGICOP_AND = 1;
		private const int LOGICOP_OR = 2;

		// operand used for group membership clauses
		private const int ISMEMBEROF_PROPERTY = -1;

		// property value types
		internal const int NODE_TYPE_NONE = 0;
		internal const int NODE_TYPE_INT = 3;
		internal const int NODE_TYPE_FLOAT = 5;
		internal const int NODE_TYPE_DATE = 7;
		internal const int NODE_TYPE_STRING = 8;
		internal const int NODE_TYPE_ENCRYPTED = 9;
		internal const int NODE_TYPE_REFERENCE = 72;
		internal const int NODE_TYPE_MEMBERSHIP = 73;

		// database types
		internal const int DB_TYPE_ORACLE = 1;
		internal const int DB_TYPE_DB2 = 3;

		// user property map lookup
		private const int CLSID_USER_PROPERTY_MAP = 4;
		private const int CLASSID_USER = 1;
		private const int PROPERTY_MAPPING_QUERY_OPTIONS = 65537;
		private const int PROPERTYID_COLUMN = 1;
		private const int PROPERTYTYPE_COLUMN = 0x10000;
		private const long PROP_MAP_UPDATE_MS = 1800000L;

		private InternalSession _session;
		private XPHashtable htPropertiesSeen;
		private IPTFilter m_pFilter;
		internal int m_nOrdering;
		internal PTUserGroupDynamicRuleClause m_propQuery;

		/// 
		///	Sets up a PTDynamicMembershipParser object.  The
		///	Parser is used by the Users Datasource Service
		///	when executing dynamic membership rules.
		///	 
		///	 @param session internalsession of current user logged into the framework 
		///	 
		///	 @param pFilter Filter for the query.  The property filter PTDSSPropertyFilterClauses
		///	 included in this filter determines which Users will be returned based on their properties.
		/// 

		public PTUserGroupDynamicRuleParser(InternalSession session, IPTFilter pFilter) : this(session, pFilter, true) {
		}

        private bool _bCheckSecurity = true;

		/// 
		///	Sets up a PTDynamicMembershipParser object.  The
		///	Parser is used by the Users Datasource Service
		///	when executing dynamic membership rules.
		///	 
		///	 @param session internalsession of current user logged into the framework 
		///	 
		///	 @param pFilter Filter for the query.  The property filter PTDSSPropertyFilterClauses
		///	 included in this filter determines which Users will be returned based on their properties.
		///	 
		///	 @param bCheckPropertySecurity True to enforce property search rights.  If set to false, no 
		///	 security checking will be done on the properties used in the search filter.
		/// 
		public PTUserGroupDynamicRuleParser(InternalSession session, IPTFilter pFilter, bool bCheckPropertySecurity) {
			_session = session;
			m_nOrdering = 0;
			m_propQuery = null;
			m_pFilter = pFilter;
			htPropertiesSeen = new XPHashtable();
			_bCheckSecurity = bCheckPropertySecurity;
			ParseDynamicRulesFilter();
		}

		/// 
		///	Sets the property search rights checking on or off.
		///	@param bCheckSecurity True to enforce property search rights.  If set to false, no 
		///	 security checking will be done on the properties used in the search filter.
		/// 
		public virtual void SetCheckSecurity(bool bCheckSecurity){
			_bCheckSecurity = bCheckSecurity;
		}

		/// 
		///	Gets the property search rights checking on or off.
		/// 
		///	@return Returns the status of the property rights security checking.
		///	 true to enforce property search rights.  false if no 
		///	 security checking on the search filter properties.
		/// 
		public virtual bool GetCheckSecurity(){
			return _bCheckSecurity;
		}

		private void ParseDynamicRulesFilter()	{
			if(null == m_pFilter){
				return; 
			}

			IPTPropertyFilterItem pItem = m_pFilter.GetPropertyFilter(); 
			if (null != pItem)	{
				// Parsing reads the shared static property map, which may be rebuilt during a
				// parse, so the whole parse holds the map lock.
				lock (_propMapLock) {
					m_propQuery = ParsePropFilter(pItem);
				}
			}
			else {
				// A filter with no property filter is dropped, so IsFilterEmpty reports true and
				// the query methods return null.
				m_pFilter = null;
			}
		}

		/// 
		/// Returns true if the m_pFilter member variable contains no criteria defined, otherwise false
		/// NOTE: This is a Workaround fix bug #239812
		/// 
		public virtual bool IsFilterEmpty(){
			if (m_pFilter != null){
				IPTPropertyFilterItem pItem = m_pFilter.GetPropertyFilter(); 
				if (PropertyFilterContainsStatement(pItem)){
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Returns true if pFilterItem is a PTDSSPropertyFilterStatement, or is
		/// a PTDSSPropertyFilterClause which contains a PTDSSPropertyFilterStatement.
		///	native code counterpart in util.cpp
		/// </summary>
		/// <param name="pFilterItem"></param>
		/// <returns></returns>
		public static bool PropertyFilterContainsStatement(IPTPropertyFilterItem pFilterItem) {
			// Null or an unknown item type counts as holding no statement, and nested clause lists
			// are searched recursively.
			if (pFilterItem != null){
				int itype = pFilterItem.GetType();
				if (itype == FILTER_ITEM_CLAUSES){
					IPTPropertyFilterClauses filterClauses = (IPTPropertyFilterClauses) pFilterItem;
					int iCount = filterClauses.GetCount();
					for(int i=0;i<iCount;i++){
						IPTPropertyFilterItem filterItem = filterClauses.GetItem(i);
						if (PropertyFilterContainsStatement(filterItem)){
							return true;
						}
					}
				}
				else if (itype == FILTER_ITEM_STATEMENT){
					return true;
				}

			}
			return false;
		}

		/// 
		/// Notifies the property map that it needs to fully refresh.  Used by the MetaDataPropertyChanged() call
		/// all instances of core PTBase.  This is fired with a META_MODIFY_PROPERTY_CHANGED event.
		/// 
		public static void SetPropMapDirty(){
			_isPropMapDirty = true;
		}

		/// <summary>
		/// CALLED DIRECTLY BY THE USERS DATASOURCE SERVICE!!!!!!!!
		/// 
		/// This method returns a SQL Query string.  This string is used to generate
		/// a cursor (PTDSSBasicCursorBase) involved in dynamic group programming.
		/// 
		/// Gets a String representing a dynamic SQL SELECT query.
		/// 
		/// The select query built by this function corresponds to the following form:
		/// 
		/// SELECT DISTINCT ptu.objectid, ptu.name, ptu.description, ptu.islocalized,
		/// 	ptu.authuniquename, ptu.loginname
		/// FROM ptusers ptu
		/// WHERE ptu.loginname like '%'
		/// ORDER BY ptu.loginname
		/// </summary>
		/// <returns></returns>
		public virtual string GetSQLSelectQueryAsString(){
			string sSelect = "SELECT DISTINCT ptu.objectid, ptu.name, ptu.description, "
				+ "ptu.islocalized, ptu.authuniquename, ptu.loginname ";

			string sFrom = " ptusers ptu ";

			string sOrderBy = " ptu.loginname ";

			string sWhere = ConstructSQL(sSelect, sFrom, null, sOrderBy);

			return sWhere;
		}

		/// <summary>
		/// CALLED DIRECTLY BY THE USERS DATASOURCE SERVICE!!!!!!!!
		/// 
		/// 
		/// Allows for manual manipulation of the user objects to perform
		/// the post-query sorting and filtering required by IPTCursorDefinition.
		/// Any user object found in the query generated by GetSQLSelectQueryAsString
		/// which does not have a property in this group (as returned by this method)
		/// will need a manual comparison done against the property filter used to
		/// generate this parser.
		/// </summary>
		/// <returns></returns>
		public virtual int[] GetPropertiesIDsInQuery(){
			// The array follows the hashtable's enumeration order, not the order the statements
			// appear in; membership entries show up as negated group ids.
			int[] anPropsInFilter = new int[htPropertiesSeen.GetSize()];

			int i = 0;
			for(IXPDictionaryEnumerator en = htPropertiesSeen.GetEnumerator(); en.MoveNext();) {
				IXPDictionaryEntry de = en.GetCurrentDictionaryEntry();
				anPropsInFilter[i] = XPConvert.ToInteger(de.GetValue());
				i++;
			}
			return anPropsInFilter;
		}

		/// <summary>
		/// CALLED DIRECTLY BY THE USERS DATASOURCE SERVICE!!!!!!!!
		/// 
		/// This method returns a list of variable bindings that is used in conjunction with
		/// the SELECT query.  These variable bindings are used to map each value from the
		/// property filter to the proper argument expressed in GetSQLSelectQueryAsString().
		/// 
		/// This is used in cursor code, specifically PTDSSUsersCursor.
		/// </summary>
		/// <returns>Variable bindings, as an ArrayList of Objects</returns>
		public virtual XPArrayList GetSQLSelectQueryVarBinds(){
			// Null is returned for an empty filter, in step with ConstructSQL, so callers get no
			// query and no bindings together.
			if( IsFilterEmpty() || (null == m_propQuery) )
				return null;

			return m_propQuery.GetVarBindings();
		}

		/// <summary>
		/// CALLED DIRECTLY BY THE USERS DATASOURCE SERVICE!!!!!!!!
		/// 
		/// This method returns a SQL INSERT command, which is combined with 
		/// GetSQLSelectQueryVarBinds to create a PreparedStatement for the dynamic group operation.
		/// 
		/// Gets a SQL INSERT command in string form.  This is an 'Insert/Select', which
		/// inserts the results of the select query directly into the PTDGROUPLINKSCRATCH table.
		/// 
		/// This will have the following format:
		/// 
		/// INSERT INTO ptdgrouplinkscratch(userid, groupid) 
		/// 	SELECT DISTINCT ptu.objectid, <groupID>
		/// FROM ptusers ptu 
		///		WHERE ptu.loginname like '%'
		/// </summary>
		/// <param name="nGroupID"></param>
		/// <returns></returns>
		public virtual string GetSQLInsertCommandAsString(int nGroupID){
			string sSelect = "INSERT INTO PTDGROUPLINKSCRATCH(userid, groupid) "
				+ "\tSELECT DISTINCT ptu.objectid, " + nGroupID + "";

			string sFrom = " ptusers ptu ";

			string sWhere = ConstructSQL(sSelect, sFrom, null, null);

			return sWhere;
		}

		/// <summary>
		/// ConstructSQL
		/// This is mostly used to create all queries which will return external users
		/// <pre>
		/// SELECT 
		///		<DISTINCT ptu.objectID, ptu.name,...> 
		///	FROM 
		///		< FROM Statement > 
		///	WHERE 
		///		< where condition >  <extra subselect() if present from dynamic group>
		///	<ORDER BY 
		///		< sorting order > 
		/// </pre>
		/// </summary>
		/// <param name="sStatement"></param>
		/// <param name="sExtraFromClause"></param>
		/// <param name="sExtraWhereClause"></param>
		/// <param name="sExtraOrderByClause"></param>
		/// <returns></returns>
		private string ConstructSQL(string sStatement, string sExtraFromClause, string sExtraWhereClause, string sExtraOrderByClause) {
			// A filter that holds only empty clause lists counts as empty, so no SQL is produced
			// rather than a WHERE with nothing after it.
			if( IsFilterEmpty() || (null == m_propQuery) )
				return null;

			XPStringBuilder sb = m_propQuery.GetWhereClause();

			XPStringBuilder sbOut = new XPStringBuilder(1024);

			sbOut.Append(sStatement);

			sbOut.Append(" FROM ");
			sbOut.Append(sExtraFromClause);

			sbOut.Append(" WHERE ");

			sbOut.Append(sb);

			if( (null != sExtraOrderByClause) && !(sExtraOrderByClause.Equals("")) ){
				sbOut.Append(" ORDER BY ");
				sbOut.Append(sExtraOrderByClause);
			}

			string sFinal = sbOut.ToString();
			logger.Debug ("PTUserGroupDynamicRuleParser.GetCursor(): Constructed the following SQL query:\n{0}", sFinal);
			return sFinal;
		}

		/// <summary>
		/// Checks the time on a property map update, and updates the map
		/// if needed.
		/// </summary>
		private void CheckForPropMapUpdate(){	
			// A missing or dirty map is rebuilt at once; otherwise it is rebuilt only after
			// PROP_MAP_UPDATE_MS, which is 1800000 ms or 30 minutes, has passed.
			if (_isPropMapDirty || null == _propertyMap) {
				InitializePropertyMap(_session);
			} else {
				long current = XPSystem.GetCurrentTimeMilliSec();
				if (current > _propMapNextUpdateTime) {
					InitializePropertyMap(_session);
				}
			}
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User,
			typeof(PTUserGroupDynamicRuleParser));
		private static long _propMapNextUpdateTime = 0;
		private static bool _isPropMapDirty = false;
		private static readonly object _propMapLock = new object();
		private static IntMapping _propertyMap = null;

		/// <summary>
		/// Adds all external properties from the UsersProperyMap,
		/// 
		/// A note about performance: Initializing the map happens every 30 minutes which shouldn't slow down
		/// running queries, it is also forced to refresh whenever in SetPropMapDirty.
		/// The method itself should only take a few iterations to complete, so the overhead should be low for
		/// that. Locking is mainly for the one time initializations.
		/// </summary>
		/// <param name="session"></param>
		private static void InitializePropertyMap(InternalSession session) {
			logger.Info ("PTUserGroupDynamicRuleParser.InitializePropertyMap() performing initialization of property map");

			// The new map is published before it is filled, so a reader not holding _propMapLock
			// could see it only partly loaded.
			_propertyMap = new IntMapping();

			IPTObjectPropertyMap pMap = (IPTObjectPropertyMap) session.GetSession().OpenGlobalObject(CLSID_USER_PROPERTY_MAP, false);
			IPTQueryResult pQueryProps = pMap.QueryClassPropertyMappings(CLASSID_USER, PROPERTY_MAPPING_QUERY_OPTIONS);

			int nPropCount = pQueryProps.RowCount();
			for(int i = 0; i < nPropCount; ++i) {
				int nProp = pQueryProps.ItemAsInt(i, PROPERTYID_COLUMN);
				int nType = pQueryProps.ItemAsInt(i, PROPERTYTYPE_COLUMN);
                _propertyMap.PutElementAsInt(nProp, nType);
			}

			// Just in case this user doesn't have a user_type property: force the property AND operation
			// that is used in dynamic rules to be the membership type.  This is changed for JSLIB-427
			// so that the dynamic membership engines aren't specific to the users datasource, and could
			// have application later for channels (JSLIB-408 starts this and it might be handy there).
			_propertyMap.PutElementAsInt(ISMEMBEROF_PROPERTY, NODE_TYPE_MEMBERSHIP);

			// Set the next update time for this property map
			_propMapNextUpdateTime = XPSystem.GetCurrentTimeMilliSec() + PROP_MAP_UPDATE_MS;
			// The dirty flag is cleared only after the reload finishes, so an exception during the
			// load leaves the map marked for another rebuild.
			_isPropMapDirty = false;
		}

		/// <summary>
		/// MODIFIED for external extended properties!!  [2/3/2003]
		/// 
		/// Checks the operator and value type for compatibility.  
		/// (for example: disallows numeric values with LIKE/NOT LIKE operators)
		/// 
		/// Invalid, encrypted and reference properties are not supported in dynamic membership rules.
		/// 
		/// </summary>
		/// <param name="nPropertyID"></param>
		/// <param name="nFilterOperator"></param>
		/// <returns></returns>
        private int ValidatePropertyAndOperator(int nPropertyID, int nFilterOperator){
            int nPropertyType = GetOnePropertyTypeAndCheckSecurity(nPropertyID); // throws

            // now test "operator value" combination for validity based on the type of the property.
            int nNormalizedOperandTypeValue = 0;
            // Any type not listed, such as string, is treated as a string, and only string values
            // may use CONTAINS, DOESNOTCONTAINS, ISEMPTY and ISNOTEMPTY.
            switch(nPropertyType){
                case NODE_TYPE_NONE:
                case NODE_TYPE_ENCRYPTED:
                case NODE_TYPE_REFERENCE:
                    ThrowException("Dynamic Membership Rules do not support invalid, encrypted or reference properties.", -2147199476);
                    break;
                case NODE_TYPE_DATE:
                    nNormalizedOperandTypeValue = NODE_TYPE_DATE;
                    break;
                case NODE_TYPE_FLOAT:
                    nNormalizedOperandTypeValue = NODE_TYPE_FLOAT;
                    break;
                case NODE_TYPE_INT:
                    nNormalizedOperandTypeValue = NODE_TYPE_INT;
                    break;
                case NODE_TYPE_MEMBERSHIP:
                    nNormalizedOperandTypeValue = NODE_TYPE_MEMBERSHIP;
                    break;
                default:
                    nNormalizedOperandTypeValue = NODE_TYPE_STRING;
                    break;
            }

            switch(nFilterOperator){
                case PT_FILTEROPS.PT_FILTEROP_CONTAINS:
                    if(nNormalizedOperandTypeValue != NODE_TYPE_STRING)
                        ThrowException("Invalid comparison in property filter (PT_FILTEROP_CONTAINS).  Value is not a String.", -2147199477);
                    break;

                case PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAINS:
                    if(nNormalizedOperandTypeValue != NODE_TYPE_STRING)
                        ThrowException("Invalid comparison in property filter (PT_FILTEROP_DOESNOTCONTAINS).  Value is not a String.", -2147199477);
                    break;

                case PT_FILTEROPS.PT_FILTEROP_ISEMPTY:
                    if(nNormalizedOperandTypeValue != NODE_TYPE_STRING)
                        ThrowException("Invalid comparison in property filter (PT_FILTEROP_ISEMPTY).  Value is not a String.", -2147199477);
                    break;

                case PT_FILTEROPS.PT_FILTEROP_ISNOTEMPTY:
                    if(nNormalizedOperandTypeValue != NODE_TYPE_STRING)
                        ThrowException("Invalid comparison in property filter (PT_FILTEROP_ISNOTEMPTY).  Value is not a String.", -2147199477);
                    break;

                case PT_FILTEROPS.PT_FILTEROP_REGEXPMATCH:
                case PT_FILTEROPS.PT_FILTEROP_REGEXPNOTMATCH:
                    ThrowException("Dynamic Membership Rules do not support the REGEXPMATCH and REGEXPNOTMATCH filter operators.  Use a query with CONTAINS instead.", -2147199477);
                    break;

                case PT_FILTEROPS.PT_FILTEROP_IN:
                    ThrowException("Dynamic Membership Rules do not support the IN filter operator.", -2147199477);
                    break;

                case PT_FILTEROPS.PT_FILTEROP_EQ:
                case PT_FILTEROPS.PT_FILTEROP_EQWC:
                    // The normalized type is 0 only if the NODE_TYPE_NONE case above did not
                    // throw, so this test only matters if that case is changed.
                    if(0 == nNormalizedOperandTypeValue) // empty/null
                        ThrowException("Invalid comparison in property filter (PT_FILTEROP_EQ). Cannot be empty.", -2147199477);
                    break;
                case PT_FILTEROPS.PT_FILTEROP_NE:
                case PT_FILTEROPS.PT_FILTEROP_NEWC:
                    if(0 == nNormalizedOperandTypeValue) // empty/null
                        ThrowException("Invalid comparison in property filter (PT_FILTEROP_NE). Cannot be empty.", -2147199477);
                    break;
                case PT_FILTEROPS.PT_FILTEROP_LT:
                    // Ordering operators are allowed only for int, float and date; strings and
                    // membership are rejected here.
                    if((nNormalizedOperandTypeValue == 0) // empty/null
                        || (nNormalizedOperandTypeValue == NODE_TYPE_MEMBERSHIP)  // this is isMemberOf
                        || (nNormalizedOperandTypeValue == NODE_TYPE_STRING)
                        || (nNormalizedOperandTypeValue == NODE_TYPE_REFERENCE))
                        ThrowException("Invalid comparison in property filter (PT_FILTEROP_LT). Cannot be empty, String or Member Of.", -2147199477);
                    break;
                case PT_FILTEROPS.PT_FILTEROP_GT:
                    if((nNormalizedOperandTypeValue == 0) // empty/null
                        || (nNormalizedOperandTypeValue == NODE_TYPE_MEMBERSHIP)  // this is isMemberOf
                        || (nNormalizedOperandTypeValue == NODE_TYPE_STRING)
                        || (nNormalizedOperandTypeValue == NODE_TYPE_REFERENCE))
                        ThrowException("Invalid comparison in property filter (PT_FILTEROP_GT). Cannot be empty, String or Member Of.", -2147199477);
                    break;
                case PT_FILTEROPS.PT_FILTEROP_LTE:
                    if((nNormalizedOperandTypeValue == 0) // empty/null
                        || (nNormalizedOperandTypeValue == NODE_TYPE_MEMBERSHIP)  // this is isMemberOf
                        || (nNormalizedOperandTypeValue == NODE_TYPE_STRING)
                        || (nNormalizedOperandTypeValue == NODE_TYPE_REFERENCE))
                        ThrowException("Invalid comparison in property filter (PT_FILTEROP_LTE). Cannot be empty, String or Member Of.", -2147199477);
                    break;
                case PT_FILTEROPS.PT_FILTEROP_GTE:
                    if((nNormalizedOperandTypeValue == 0) // empty/null
                        || (nNormalizedOperandTypeValue == NODE_TYPE_MEMBERSHIP)  // this is isMemberOf
                        || (nNormalizedOperandTypeValue == NODE_TYPE_STRING)
                        || (nNormalizedOperandTypeValue == NODE_TYPE_REFERENCE))
                        ThrowException("Invalid comparison in property filter (PT_FILTEROP_GTE). Cannot be empty, String or Member Of.", -2147199477);
                    break;
                default:
                    // sanity
                    ThrowException("Error: unsupported property filter operator found (" + nFilterOperator + ")", -2147199477);
                    break;
            }
            return nNormalizedOperandTypeValue;
        }

		/// <summary>
		/// MODIFIED for external extended properties!! [2/3/2003]
		/// 
		/// This method will check to see if this a valid property, and throws a decent exception.
		/// It returns the property type from the user property map, refreshing the map once
		/// if the property is not found.
		/// 
		/// When security checking is on, the current user must have search rights on the property.
		/// </summary>
		/// <param name="nPropertyID"></param>
		/// <returns></returns>
		private int GetOnePropertyTypeAndCheckSecurity(int nPropertyID){
            CheckForPropMapUpdate();

            int nPropertyType = 0;

            try{
                nPropertyType = _propertyMap.GetElementAsInt(nPropertyID);
            }
            catch(XPException){
                // An unknown id forces one full reload before failing, so a property mapped since
                // the last refresh is still found without waiting 30 minutes.
                SetPropMapDirty();
                CheckForPropMapUpdate();
                try{
                    nPropertyType = _propertyMap.GetElementAsInt(nPropertyID);
                }
                catch(XPException){
                    ThrowException("Nonexistent property ID in dynamic membership rule: " + nPropertyID + ".  Please check that the property exists and that it is mapped to the User object in the Global Object Property Map.", -2147199463);
                }
            }
            
			if (_bCheckSecurity) {
				// If we allow any property filtering at all, we MUST also check corresponding property rights.
				// A failed right is not thrown as an error in these two situations:
				//		1)	Use of UserMembershipEntries
				//		2)	Admin Manage for dynamic groups
				// For #1, we have to go per page, and cannot return a potential empty/wrong number on a page just because
				//	I don't have property search rights.
				// For #2, if the admins don't have property rights, then they find nothing, which is what one
				//  would expect when selecting a filter without the rights to select it.
				if((nPropertyID >= 100 && nPropertyID <= 9999) && nPropertyID != ISMEMBEROF_PROPERTY) {
					if(!_session.GetSessionInfo().CheckPropertySearchRight(nPropertyID)){
						string error = "Current user does not have rights to search on this property within a dynamic membership rule: {0}";
						error = Global.ReplaceTokens(error,nPropertyID);
						logger.Info (error);
						ThrowException(error, -2147024891); 
					}
				}
			}
			return nPropertyType;
		}

		//--------------------------------------------------------
		// Essential Method to Dynamic Membership Rules
		//	This handles all the string parsing for Property Filters created in the
		//	uiformkit.  It leverages the Query Parser (kernel API) to parse expressions
		//	that the uiformkit qualifies accordingly.  The Query Parser is returning
		//	ad hoc, mixed Propeties for User objects.  What this method does is extract
		//	the appropriate parsing properties, including the passed in values, and
		//	create an appropriate SQL string fragment.  We can then serve up results
		//	as long as we select on the correct result set.
		//

		/// <summary>
		/// Generates an appropriate subquery, relavent to the numerous constraints
		/// currently in engineering.
		/// </summary>
		/// <param name="propFilter"></param>
		/// <returns></returns>
		private PTUserGroupDynamicRuleClause ParsePropFilter(IPTPropertyFilterItem propFilter) {
			if( null == propFilter)
				ThrowException("propFilter is null in PTUserGroupDynamicRuleParser.ParsePropFilter", -2147024809);

			int nType = propFilter.GetType();
			PTUserGroupDynamicRuleClause ret = null;

			// The database type is read once per parse call and passed to every clause, which uses
			// it to choose the Oracle date templates.
			bool bIsOracle = (InternalSession.GetDatabaseService().GetDatabaseType() == DB_TYPE_ORACLE);

			switch(nType) {
                case FILTER_ITEM_STATEMENT:
            	{
            		IPTPropertyFilterStatement stmt = (IPTPropertyFilterStatement)propFilter;
            		int nOperator = stmt.GetOperator();
            	    int nOperand = stmt.GetOperand();

            	    object value;

            	    XPStringBuilder sbSearchVal = new XPStringBuilder();

            	    // to convert the specific property type
            	    int piptype = ValidatePropertyAndOperator(nOperand, nOperator);
            	    switch(piptype){
            	        case NODE_TYPE_INT:
            	            value = stmt.GetValueAsInt();
            	            break;
            	        case NODE_TYPE_FLOAT:
            	            value = stmt.GetValueAsDouble();
            	            break;
            	        case NODE_TYPE_DATE:
            	            value = stmt.GetValueAsXPDateTime();
            	            break;
            	        default:
            	            value = stmt.GetValueAsObject();
            	            break;
            	    }

            	    int nEncOperand = nOperand;
            	    // A membership clause stores the negated group id in htPropertiesSeen, so it
            	    // cannot collide with a positive property id. For example, group 205 is
            	    // recorded as -205.
            	    if(nOperand == ISMEMBEROF_PROPERTY) {					
            	        try{
            	            // The value of a membership statement must convert to an integer group
            	            // id; a format failure is logged and rethrown as an invalid-group
            	            // error.
            	            int nEncGroupID = XPConvert.ToInteger(value);
            	            htPropertiesSeen.PutElement(-nEncGroupID, -nEncGroupID);
            	        }
            	        catch(XPFormatException be){
            	            logger.Error(be, "Unable to convert {0} to an integer.  This is not a valid group id for a membership clause.", value);
            	            ThrowException(be, "Invalid group id used for membership rule.", -2147199465);
            	        }
					
            	    } else {
            	        // Keyed by the id itself, so a property used in several statements is
            	        // recorded only once.
            	        htPropertiesSeen.PutElement(nEncOperand, nEncOperand);
            	    }

            	    logger.Info ("Creating query objects");
                
            	    int iClauseType;

            	    if(piptype == NODE_TYPE_MEMBERSHIP){
            	        iClauseType = PTUserGroupDynamicRuleClause.GROUP_CLAUSE_TYPE;
            	    } else {
            	        iClauseType = PTUserGroupDynamicRuleClause.PROPERTY_CLAUSE_TYPE;
            	    }
            			
            	    ret = new PTUserGroupDynamicRuleClause(this, bIsOracle);
            	    ret.AppendClause(iClauseType, piptype, nOperand, nOperator, value);

            	}
            	break;

            default:
            	{
            		if (FILTER_ITEM_CLAUSES == nType) {
						IPTPropertyFilterClauses clauses = (IPTPropertyFilterClauses) propFilter;
                
						// An empty clauses list yields no clause. The caller then holds a null
						// m_propQuery, and ConstructSQL returns null.
						if(0 == clauses.GetCount()) {
							return null;
						}

						int nLogicOp = clauses.GetOperator();
						string sOperator = null;

						switch(nLogicOp){
							case LOGICOP_OR:
								sOperator = PTUserGroupDynamicRuleClause.OR_CLAUSE;
								break;
							case LOGICOP_AND:
								sOperator = PTUserGroupDynamicRuleClause.AND_CLAUSE;
								break;
							default:
								// Domino query parser code currently allows for:
								//	PT_FILTERLOGICOP_OR, PT_FILTERLOGICOP_AND
								// users frame work only allows for
								//  PT_FILTERLOGICOP_OR, PT_FILTERLOGICOP_AND
                                ThrowException("Invalid logical operator found in dynamic membership rule filter.", -2147199477);
								break;
						}

						// I'm just going to use an OR/AND clause in an arraylist to
						//  try to normalize the querys as different addins come up
						ret = new PTUserGroupDynamicRuleClause(this, bIsOracle);
						for (int i = 0; i < clauses.GetCount(); i++) {
							// A child that is an empty clauses list returns null, and Merge
							// ignores it, so empty sub-groups add no SQL and no bindings.
							PTUserGroupDynamicRuleClause clause = ParsePropFilter(clauses.GetItem(i));
							ret.Merge(sOperator, clause);
						}
					} else {
                		ThrowException("Error: unknown filter item type (" + nType + ")", -2147199464);
            		}
            	}
              break;
            }
            return ret;

        }

	}

	internal class PTUserGroupDynamicRuleClause {

		// constants for AppendClause
		internal const int GROUP_CLAUSE_TYPE = 0;
		internal const int PROPERTY_CLAUSE_TYPE = 1;

		private const int INITIAL_STRING_SIZE = 100;
		private const int INITIAL_LIST_SIZE = 5;
    
		/// <summary>
		/// This clause is pretty much the same for all the operators
		/// 
		/// This value belongs in the where clause:
		///   ( ptu.OBJECTID IN
		/// 	(SELECT pd.OBJECTID
		/// 	 FROM PTPROPERTYDATA pd
		/// 	 WHERE pd.propertyID = ?
		/// 		AND pd.classid = 1
		/// 		AND pd.value {operator} ?
		/// 	)
		/// )
		/// </summary>
		internal const string sWherePropertyValueClause = "( ptu.OBJECTID IN \t"
			+ "(SELECT pd.OBJECTID \t" + " FROM PTPROPERTYDATA pd \t" + " WHERE pd.propertyID = ? \t"
			+ "\tAND pd.classid = 1 \t" + "\tAND pd.value {0} ? \t" + ") )";

		/// <summary>
		/// Constant snippet following Where clause (, if necessary)
		/// 
		/// This is added in addition to the query with the sWherePropertyValueClause:
		/// 
		/// AND NOT EXISTS
		/// 	(SELECT pd.OBJECTID
		/// 	 FROM PTPROPERTYDATA pd
		/// 	 WHERE pd.propertyID = ?
		/// 		AND pd.classid = 1
		/// 		AND pd.value {operator} ?
		/// 		AND pd.OBJECTID = ptu.OBJECTID
		/// 	)
		/// </summary>
		internal const string sWherePropertyNotValueClause = " ( NOT EXISTS \t" + "(SELECT pd.OBJECTID \t" + " FROM PTPROPERTYDATA pd \t"
			+ " WHERE pd.propertyID = ? \t" + "\tAND pd.classid = 1 \t" + "\tAND pd.value {0} ? \t" + "\tAND pd.OBJECTID = ptu.OBJECTID \t" + ") )";
		/// <summary>
		/// DATE properties on Oracle are broken.
		/// 
		/// This value belongs in the where clause:
		/// ( ptu.OBJECTID IN
		/// 	(SELECT pdd.OBJECTID
		/// 	 FROM PTVPROPERTYDATA_DATE pdd
		/// 	 WHERE pdd.propertyID = ?
		/// 		AND pdd.classid = 1
		/// 		AND to_date(pdd.dtvalue, 'MM/DD/YYYY HH:MI:SS AM') {operator} ?
		/// 	)
		/// )
		/// </summary>
		internal const string sWhereDatePropertyValueClauseOracle = "( ptu.OBJECTID IN \t"
			+ "(SELECT pdd.OBJECTID \t" + " FROM PTVPROPERTYDATA_DATE pdd \t" + " WHERE pdd.propertyID = ? \t" + "\tAND pdd.classid = 1 \t"
			+ "\tAND to_date(pdd.dtvalue, 'MM/DD/YYYY HH:MI:SS AM') {0} ? \t" + ") )";

		/// <summary>
		/// DATE properties on Oracle are broken.
		/// 
		/// Constant snippet following Where clause (, if necessary)
		///
		/// This is added in addition to the query with the sWhereDatePropertyValueClauseOracle:
		///  sWhereDatePropertyValueClauseOracle
		/// AND NOT EXISTS
		/// 	(SELECT pdd.OBJECTID
		/// 	 FROM PTVPROPERTYDATA_DATE pdd
		/// 	 WHERE pdd.propertyID = ?
		/// 		AND pdd.classid = 1
		/// 		AND to_date(pdd.dtvalue, 'MM/DD/YYYY HH:MI:SS AM') {operator} ?
		/// 		AND pdd.OBJECTID = ptu.OBJECTID
		/// 	)
		///    
		/// </summary>
		internal const string sWhereDatePropertyNotValueClauseOracle = " ( NOT EXISTS \t"
			+ "(SELECT pdd.OBJECTID \t" + " FROM PTVPROPERTYDATA_DATE pdd \t" + " WHERE pdd.propertyID = ? \t" + "\tAND pdd.classid = 1 \t"
			+ "\tAND to_date(pdd.dtvalue, 'MM/DD/YYYY HH:MI:SS AM') {0} ? \t" + "\tAND pdd.OBJECTID = ptu.OBJECTID\t" + ") )";

		/// <summary>
		/// This clause is typically used for operator CONTAINS, DOESNOTCONTAINS, LIKE, NOT LIKE
		/// 
		/// Constant for Where clause snippet of form:
		///   ( ptu.OBJECTID IN
		/// 	(SELECT pd.OBJECTID
		/// 	 FROM PTPROPERTYDATA pd
		/// 	 WHERE pd.propertyID = ?
		/// 		AND pd.classid = 1
		/// 		AND UPPER(pd.value) {0} (operator) UPPER(?)
		/// 	)
		/// )
		/// </summary>
		internal const string sWhereTextPropertyValueClause = "( ptu.OBJECTID IN \t"
			+ "(SELECT pd.OBJECTID \t" + " FROM PTPROPERTYDATA pd \t" + " WHERE pd.propertyID = ? \t" + "\tAND pd.classid = 1 \t"
			+ "\tAND UPPER(pd.value) {0} UPPER(?) \t" + ") )";

		/// <summary>
        /// This clause is typically used for operator CONTAINS, DOESNOTCONTAINS, LIKE, NOT LIKE
        /// DB2 version - JSLIB-3234.
        /// 
        /// Constant for Where clause snippet of form:
        ///   ( ptu.OBJECTID IN
        /// 	(SELECT pd.OBJECTID
        /// 	 FROM PTPROPERTYDATA pd
        /// 	 WHERE pd.propertyID = ?
        /// 		AND pd.classid = 1
        /// 		AND UPPER(pd.value) {0} (operator) UPPER(CAST (? AS VARGRAPHIC(1333)))
        /// 	)
        ///)
		/// </summary>
		internal const string sWhereTextPropertyValueClauseDB2 = "( ptu.OBJECTID IN \t"
			+ "(SELECT pd.OBJECTID \t" + " FROM PTPROPERTYDATA pd \t" + " WHERE pd.propertyID = ? \t" + "\tAND pd.classid = 1 \t"
			+ "\tAND UPPER(pd.value) {0} UPPER(CAST (? AS VARGRAPHIC(1333))) \t" + ") )";

		/// <summary>
		///	Where clause snippet, the negation of sWhereTextPropertyValueClause:
		/// 	
		///	NOT ( ptu.OBJECTID IN
		///	(SELECT pd.OBJECTID
		///	 FROM PTPROPERTYDATA pd
		///   	WHERE pd.propertyID = ?
		///	     	AND pd.classid = 1
		///	    	AND UPPER(pd.value) {operator} UPPER(?)
		///   	) )
		/// </summary>
		internal const string sWhereTextPropertyNotValueClause = " NOT ( ptu.OBJECTID IN \t"
			+ "(SELECT pd.OBJECTID \t" + " FROM PTPROPERTYDATA pd \t" + " WHERE pd.propertyID = ? \t" + "\tAND pd.classid = 1 \t"
			+ "\tAND UPPER(pd.value) {0} UPPER(?) \t" + ") )";

		/// <param>See sWhereTextPropertyNotValueClause for documentation.</param>
		internal const string sWhereTextPropertyNotValueClauseDB2 = " NOT ( ptu.OBJECTID IN \t"
			+ "(SELECT pd.OBJECTID \t" + " FROM PTPROPERTYDATA pd \t" + " WHERE pd.propertyID = ? \t" + "\tAND pd.classid = 1 \t"
			+ "\tAND UPPER(pd.value) {0} UPPER(CAST (? AS VARGRAPHIC(1333))) \t" + ") )";

		internal const int nWherePropertyValueClauseCount = 1;

		/// <summary>
		/// This clause is typically used for operators IsEmpty(), IsNotEmpty()
		/// Constant for Where clause snippet of form:
		///   ( ptu.OBJECTID IN
		/// 	(SELECT pd.OBJECTID
		/// 	 FROM PTPROPERTYDATA pd
		/// 	 WHERE pd.propertyID = ?
		/// 		AND pd.classid = 1
		/// 	)
		///  )
		/// </summary>
		internal const string sWhereTextPropertyExistsValueClause = "( ptu.OBJECTID IN \t" + "(SELECT pd.OBJECTID \t"
			+ " FROM PTPROPERTYDATA pd \t" + " WHERE pd.propertyID = ? \t" + "\tAND pd.classid = 1 \t" + ") )";

		/// <summary>
		/// Where clause snippet, the negation of sWhereTextPropertyExistsValueClause:
		///  
		/// NOT ( ptu.OBJECTID IN
		/// (SELECT pd.OBJECTID
		/// 	FROM PTPROPERTYDATA pd
		///		WHERE pd.propertyID = ?
		///			AND pd.classid = 1
		///	    ) )
		/// </summary>
		internal const string sWhereTextPropertyNotExistsValueClause = " NOT ( ptu.OBJECTID IN \t" + "(SELECT pd.OBJECTID \t"
			+ " FROM PTPROPERTYDATA pd \t" + " WHERE pd.propertyID = ? \t" + "\tAND pd.classid = 1 \t" + ") )";

		internal const int nWherePropertyValueExistsClauseCount = 0;

		/// <summary>
		/// This clause is typically used for operator isMemberOf
		/// 
		/// Constant for Where clause snippet of form:
		///     ( ptu.OBJECTID IN
		/// 	(SELECT USERID
		/// 	 FROM PTVGROUPMEMBERSHIP
		/// 	 WHERE GROUPID = ?)
		/// )
		/// </summary>
		internal const string sWhereGroupMemberOfClause = "( ptu.OBJECTID IN \t" + "(SELECT USERID \t" + " FROM PTVGROUPMEMBERSHIP \t"
			+ " WHERE GROUPID = ?) )";

		/// <summary>
		/// This clause is typically used for operator NOTisMemberOf
		/// 
		/// Constant for Where clause snippet of form:
		///     NOT ( ptu.OBJECTID IN
		/// 	(SELECT USERID
		/// 	 FROM PTVGROUPMEMBERSHIP
		/// 	 WHERE GROUPID = ?)
		/// )
		/// </summary>
		internal const string sWhereGroupMemberIsNotOfClause = " NOT ( ptu.OBJECTID IN \t" + "(SELECT USERID \t" + " FROM PTVGROUPMEMBERSHIP \t"
			+ " WHERE GROUPID = ?) )";

		internal const int nWhereGroupMemberOfClauseCount = 2;

		internal const string AND_CLAUSE = " AND ";
		internal const string OR_CLAUSE = " OR ";

		internal XPStringBuilder m_sbWhereValueClause;
		internal XPArrayList m_alClauseTypes, m_alVarBinds;
		internal int m_nJoinStartNumber;
		internal PTUserGroupDynamicRuleParser m_Parser;
		internal bool m_bIsOracle;

		// since we are referencing subqueries in strings internally,
		// this clause should only need a reference to a String, and not a copy of it
		internal PTUserGroupDynamicRuleClause(PTUserGroupDynamicRuleParser parser, bool bIsOracle) {
			m_sbWhereValueClause = new XPStringBuilder(INITIAL_STRING_SIZE);
			m_alClauseTypes = new XPArrayList(INITIAL_LIST_SIZE);
			m_alVarBinds = new XPArrayList(INITIAL_LIST_SIZE * 2);
			m_Parser = parser;
			// m_nOrdering counts criteria appended across the whole parser; the clause records the
			// count at the moment it is created.
			m_nJoinStartNumber = m_Parser.m_nOrdering;
			m_bIsOracle = bIsOracle;
		}

		/// <summary>
		/// This method encapsulates the append clause so that a usable
		/// string can be created and appended to the string contained here.
		/// Cache prefix number so that it doesn't have to be calculated
		/// later
		/// </summary>
		/// <param name="nClauseType"></param>
		/// <param name="nValueType"></param>
		/// <param name="nPropID"></param>
		/// <param name="nOp"></param>
		/// <param name="oValue"></param>
		internal virtual void AppendClause(int nClauseType, int nValueType, int nPropID, int nOp, object oValue) {
			// get the sql operator for kernel operator (throws PTException)
			string sOperator = ProcessOperator(nOp);
		
			// process value: for string types, replace * for % in the query and prepend/append * to trigger like behavior
			if (nValueType == PTUserGroupDynamicRuleParser.NODE_TYPE_STRING)
				oValue = ProcessValue(nOp, oValue);

			// determine if this operator is a "negative" operator (i.e. not equals, does not contain, is empty)
			bool isNegative = ProcessOperatorIsNegative(nOp);

			// generate SQL and args to execute SQL (via prepared statement)
			AppendCriteria(nClauseType, nValueType, nPropID, nOp, sOperator, oValue, isNegative);
		}

		internal virtual void Merge(string sConnector, PTUserGroupDynamicRuleClause clauseToMerge) {
			if (clauseToMerge == null)
				return;

			logger.Debug ("PTUserGroupDynamicRuleClause.Merge(): currently contain WHERE value '{0}'", m_sbWhereValueClause);
			logger.Debug ("PTUserGropuDynamicRuleClause.Merge(): merging WHERE value clause '{0}'", clauseToMerge.m_sbWhereValueClause);

			if (m_sbWhereValueClause.GetLength() > 0) {
				// Each side is wrapped in parentheses before the connector is added, so an OR
				// merged into an AND keeps its grouping. For example, merging "A" with "B" under
				// AND gives " ( A )  AND  ( B ) ".
				XPStringBuilder sb = new XPStringBuilder(m_sbWhereValueClause.GetLength() + clauseToMerge.m_sbWhereValueClause.GetLength() + 10);
				sb.Append(" ( ");
				sb.Append(m_sbWhereValueClause);
				sb.Append(" ) ");
				sb.Append(sConnector);
				sb.Append(" ( ");
				sb.Append(clauseToMerge.m_sbWhereValueClause);
				sb.Append(" ) ");
				m_sbWhereValueClause = sb;
			} else {
				// When this clause is still empty the merged text is copied in without a
				// connector, so the first child of an AND or OR list never gets a leading
				// operator.
				m_sbWhereValueClause.Append(clauseToMerge.m_sbWhereValueClause);
			}

			logger.Debug ("PTUserGropuDynamicRuleClause.Merge(): merge of WHERE value clauses created '{0}'",
				m_sbWhereValueClause);

			// Bind values are appended in the same order as the clause text is joined, so the "?"
			// placeholders and the bindings stay aligned through any depth of nesting.
			m_alClauseTypes.AddRange(clauseToMerge.m_alClauseTypes);
			m_alVarBinds.AddRange(clauseToMerge.m_alVarBinds);
		}

		internal virtual XPStringBuilder GetWhereClause() {
			// The result is wrapped in its own parentheses, so the rule's OR terms cannot bind
			// with anything the caller adds after the WHERE.
			XPStringBuilder sb = new XPStringBuilder(m_sbWhereValueClause.GetLength());
			sb.Append(" ( ");
			sb.Append(m_sbWhereValueClause);
			sb.Append(" ) ");
			return sb;
		}

		internal virtual XPArrayList GetVarBindings() {
			return m_alVarBinds;
		}

		/// <summary>
		/// This method appends a 'pair' to the where clause giving comparison
		/// of the property ID, the Operator, all of the contained data inside 
		/// <where currently contain> {operator} <currently adding>
		/// Will need to expand to encompass different constraints for normalized data
		/// </summary>
		/// <param name="oValue"></param>
		/// <param name="nPropID"></param>
		/// <param name="sOperator"></param>
		private void AppendCriteria(int nClauseType, int nValueType, int nPropID, int nOp, string sOperator, object oValue, bool bIsNegative) {
			m_alClauseTypes.Add(nClauseType);
			if(nClauseType == GROUP_CLAUSE_TYPE){
			    string sClause;
			    if(bIsNegative){
				    sClause = sWhereGroupMemberIsNotOfClause;
			    } else {
				    sClause = sWhereGroupMemberOfClause;
			    }
			    // Group templates hold a single placeholder, the group id, so exactly one value is
			    // bound and no property id is added.
			    m_sbWhereValueClause.Append(sClause); // the value of this is the group ID
			    m_alVarBinds.Add(oValue);
		    } else if(nClauseType == PROPERTY_CLAUSE_TYPE){
			    object[] strBind = new object[1];
                strBind[0] = sOperator;
			    string sClause;
			    if(nValueType == PTUserGroupDynamicRuleParser.NODE_TYPE_STRING){ // switch on operator only
				    if(nOp != PT_FILTEROPS.PT_FILTEROP_ISEMPTY && nOp != PT_FILTEROPS.PT_FILTEROP_ISNOTEMPTY){
					    int dbType = InternalSession.GetDatabaseService().GetDatabaseType();
					    if(bIsNegative){
						    // DB2 casts the bound text to VARGRAPHIC(1333) before UPPER, and every
						    // other database uses the plain UPPER(?) form.
						    if(dbType == PTUserGroupDynamicRuleParser.DB_TYPE_DB2){
							    sClause = Global.ReplaceTokens(sWhereTextPropertyNotValueClauseDB2, strBind);
						    } else {
							    sClause = Global.ReplaceTokens(sWhereTextPropertyNotValueClause, strBind);
						    }
					    } else {
						    if(dbType == PTUserGroupDynamicRuleParser.DB_TYPE_DB2){
							    sClause = Global.ReplaceTokens(sWhereTextPropertyValueClauseDB2, strBind);
						    } else {
							    sClause = Global.ReplaceTokens(sWhereTextPropertyValueClause, strBind);
						    }
					    }
				    } else {
					    if(bIsNegative){
						    sClause = sWhereTextPropertyNotExistsValueClause;
					    } else {
						    sClause = sWhereTextPropertyExistsValueClause;
					    }
				    }
			    } else if(nValueType == PTUserGroupDynamicRuleParser.NODE_TYPE_DATE && m_bIsOracle){
				    if(bIsNegative){
					    sClause = Global.ReplaceTokens(sWhereDatePropertyNotValueClauseOracle, strBind);
				    } else {
					    sClause = Global.ReplaceTokens(sWhereDatePropertyValueClauseOracle, strBind);
				    }
			    } else {
				    if(bIsNegative){
					    sClause = Global.ReplaceTokens(sWherePropertyNotValueClause, strBind);
				    } else {
					    sClause = Global.ReplaceTokens(sWherePropertyValueClause, strBind);
				    }
			    }

			    m_sbWhereValueClause.Append(sClause);
			    // The property id is always bound first because every property template places the
			    // propertyID placeholder before the value placeholder; ISEMPTY and ISNOTEMPTY use
			    // templates with only the propertyID placeholder, so no value is bound for them.
			    m_alVarBinds.Add(nPropID);
			    // Each bound value must line up with a "?" in the clause text, so the count added
			    // here has to match the template chosen above: one bind for the exists templates,
			    // two for the value templates.
			    if(!(nOp == PT_FILTEROPS.PT_FILTEROP_ISEMPTY || nOp == PT_FILTEROPS.PT_FILTEROP_ISNOTEMPTY))
				    m_alVarBinds.Add(oValue);
		    } else {
			    PTBase.ThrowExceptionStatic("Unable to generate SQL Search from given Search Filter due to invalid comparison types.", -2147205114);
		    }
		    // This increments the shared counter on the parser, not on the clause, so the
		    // numbering runs on across every clause the parser builds.
		    m_Parser.m_nOrdering++;
		}

		/// <summary>
		/// Processes the kernel operator to sql operator
		/// </summary>
		/// <param name="nOp"></param>
		private string ProcessOperator(int nOp){
            switch(nOp){
                case PT_FILTEROPS.PT_FILTEROP_EQ:
                case PT_FILTEROPS.PT_FILTEROP_NE:
                case PT_FILTEROPS.PT_FILTEROP_EQWC:
                case PT_FILTEROPS.PT_FILTEROP_NEWC:
                    // EQ and NE share "=", because NE's negation comes from the NOT template
                    // chosen by ProcessOperatorIsNegative.
                    return " = ";
                case PT_FILTEROPS.PT_FILTEROP_LT:
                    return " < ";
                case PT_FILTEROPS.PT_FILTEROP_GT:
                    return " > ";
                case PT_FILTEROPS.PT_FILTEROP_LTE:
                    return " <= ";
                case PT_FILTEROPS.PT_FILTEROP_GTE:
                    return " >= ";
                case PT_FILTEROPS.PT_FILTEROP_CONTAINS:
                case PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAINS:
                    return " LIKE ";
                case PT_FILTEROPS.PT_FILTEROP_ISEMPTY:
                case PT_FILTEROPS.PT_FILTEROP_ISNOTEMPTY:
                    // ISEMPTY and ISNOTEMPTY have no SQL operator; their templates contain no {0}
                    // token to fill.
                    return null;
            }

            throw PTBase.ThrowExceptionStatic("Invalid operator specified in Search filter when constructing SQL Search query",
                   -2147205114);
		}

		/// <summary>
		/// Introduced due the fact that NE was being used inappropriately as a negative operator because it was
		/// behaving that way all the time because AppendOperator was hard coded to NOT include the {operator}.
		/// So we should break the EQ/NE case apart to provide correct matching behavior until NE is removed as an operator in frameworksearchintegration
		///   
		/// see:frameworksearchintegration.cpp
		/// </summary>
		/// <param name="nOp"></param>
		/// <returns></returns>
		private bool ProcessOperatorIsNegative(int nOp) {
			switch(nOp){
				case PT_FILTEROPS.PT_FILTEROP_EQ:
				case PT_FILTEROPS.PT_FILTEROP_EQWC:
				case PT_FILTEROPS.PT_FILTEROP_GTE:
				case PT_FILTEROPS.PT_FILTEROP_GT:
				case PT_FILTEROPS.PT_FILTEROP_LT:
				case PT_FILTEROPS.PT_FILTEROP_LTE:
				case PT_FILTEROPS.PT_FILTEROP_CONTAINS:
				case PT_FILTEROPS.PT_FILTEROP_ISNOTEMPTY:
					return false;

				case PT_FILTEROPS.PT_FILTEROP_NE:
				// NEWC and DOESNOTCONTAINS are handled as negations: the positive operator is
				// built and the subquery is wrapped in NOT or NOT EXISTS.
				case PT_FILTEROPS.PT_FILTEROP_NEWC:
				case PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAINS:
				case PT_FILTEROPS.PT_FILTEROP_ISEMPTY:
					return true;
			}
			throw PTBase.ThrowExceptionStatic("Invalid operator specified in Search filter when constructing SQL Search query",
				-2147205114);
		}

		/// <summary>
		/// Processes a value based on the operator type it came up with.
		/// It uses a placeholder variable supplied to the method, and is unfriendly to 
		/// do it this way, but we need to make a distinction between fields with the LIKE operator.
		///  
		/// Example: user searches for report*.doc in fulltext search  -> report* is LIKE and *.doc has a contained operator
		/// 
		/// For CONTAINS and DOESNOTCONTAINS the value is wrapped in wildcards; for those and for
		/// EQ and NE any * wildcard is converted to the SQL % wildcard.
		/// </summary>
		/// <param name="nOp"></param>
		/// <param name="oValue"></param>
		private object ProcessValue(int nOp, object oValue) {
			string sVal = null;
            switch(nOp){
                case PT_FILTEROPS.PT_FILTEROP_LT:
                case PT_FILTEROPS.PT_FILTEROP_GT:
                case PT_FILTEROPS.PT_FILTEROP_LTE:
                case PT_FILTEROPS.PT_FILTEROP_GTE:
                case PT_FILTEROPS.PT_FILTEROP_ISEMPTY:
                case PT_FILTEROPS.PT_FILTEROP_ISNOTEMPTY:
                case PT_FILTEROPS.PT_FILTEROP_EQWC:
                case PT_FILTEROPS.PT_FILTEROP_NEWC:
                    // Return value unchanged for these operators
                    return oValue;
                case PT_FILTEROPS.PT_FILTEROP_CONTAINS:
                case PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAINS:
                {
                    string sTmp = XPConvert.ToString(oValue);
                    int nTempValueLen = (null == sTmp) ? 0 : sTmp.Length;
                    // A non-empty value gets a leading and a trailing "*" unless it already has
                    // one. For example, "smith" becomes "*smith*" and later "%smith%". An empty or
                    // null value is left as it is.
                    if(nTempValueLen > 0 && sTmp[0] != '*')
                    {
                        sTmp = "*" + sTmp;
                        nTempValueLen++;
                    }
                    if(nTempValueLen > 0 && sTmp[nTempValueLen-1] != '*')
                    {
                        sTmp += "*";
                    }
                    oValue = sTmp;
                    break;
                }
                case PT_FILTEROPS.PT_FILTEROP_EQ:
                case PT_FILTEROPS.PT_FILTEROP_NE:
                    break;
                default:
                    throw PTBase.ThrowExceptionStatic("Invalid operator specified in Search filter when constructing SQL Search query",
                        -2147205114);
            }
            // For EQ and NE every "*" is also turned into "%", even though these operators use "="
            // and not LIKE.
            sVal = XPConvert.ToString(oValue);
            // This query uses * for wildcard characters, the SQL engine uses %
            // so to prevent errors which would normally result from *'s we 
            // assume any *'s are wildcards and convert to %
            sVal = Global.Replace(sVal, '*', '%');
            return sVal;
		}

		private static readonly OpenLogger logger = (OpenLogger) OpenLogService.GetLogger(PortalLogComponents.User,
			typeof(PTUserGroupDynamicRuleClause));
    }
}
