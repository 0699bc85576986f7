/*
 * Holds the settings of one search, keyed by integer setting IDs, and turns them into a
 * search-server query request when a search runs. The constructor fills defaults, taking the
 * language from the session or the server configuration. SetSettings checks each value's type and
 * range before storing it, and the GetSettingsAs* methods read the same fields back.
 * CreateBasicQuery should run before Search, because it records the default query type, the
 * best-bet trigger and the weighted default fields that InternalDoSearch later reads. Search and
 * FollowupSearch pass a query to InternalDoSearch, which wraps it with the enabled options, adds
 * the ConstructRestriction filter and the GetResultFields list, executes it and wraps the reply in
 * a LegacySearchResponse. Public methods log any failure as a warning and rethrow it wrapped in an
 * XPException.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.search.legacy;
using com.dalrilia.server.search;
using com.dalrilia.server.search.ptapps;

namespace com.dalrilia.server.impl.search.legacy
{

	/// <summary>
	/// CPTSearchRequest implementation
	/// </summary>
	
	public class LegacySearchRequest : PTBase, IPTSearchRequest, IPTUnknown {

		/// <summary>
		/// Runs once, before the first instance is created or any static member is read, so
		/// LEGACY_ABSTRACT_TYPE_FIELD always exists before ConstructRestriction or GetResultFields
		/// uses it.
		/// </summary>
		static LegacySearchRequest()
		{
			// ConstructRestriction matches the text values DOCUMENT, CONTAINER and OTHER against
			// this field, and GetResultFields returns it among the usual fields.
			LEGACY_ABSTRACT_TYPE_FIELD = new OrdinaryStringField("com.dalrilia.legacy.abstractType", "abstracttype");
			LEGACY_BESTBETKEY_FIELD = new NonsearchableStringField("com.dalrilia.legacy.bestBetKey", "@id");
		}
		
		private const int DEFAULT_TERMS_RETURNED_PER_FIELD = 10000;
		/// <summary>
		/// Values written to _searchQueryType by CreateBasicQuery and CreateAdvancedQuery, but only
		/// when no query type is set yet.
		/// </summary>
		private const string SEARCH_QUERY_TYPE_BASIC = "basic";
		private const string SEARCH_QUERY_TYPE_ADVANCED = "advanced";
		/// <summary>
		/// The only two values accepted for the user-type constraint; ConstructRestriction reports
		/// any other non-empty value as an error.
		/// </summary>
		private const string USER_TYPE_REGULAR = "regular";
		private const string USER_TYPE_GUEST = "guest";

		/* Search setting IDs */
		private const int PT_SEARCHSETTING_LANGUAGE = 1;
		/// <summary>
		/// Setting IDs accepted by SetSettings and returned by GetSettingsAsObject; the two
		/// switches in SetSettings group them by value type (string, bool, int, int[]).
		/// </summary>
		private const int PT_SEARCHSETTING_LOCALE = 2;
		private const int PT_SEARCHSETTING_SKIPDOCS = 10;
		private const int PT_SEARCHSETTING_MAXDOCS = 11;
		private const int PT_SEARCHSETTING_APPLICATIONS = 15;
		private const int PT_SEARCHSETTING_ABSTYPES = 16;
		private const int PT_SEARCHSETTING_OBJTYPES = 17;
		private const int PT_SEARCHSETTING_DDFOLDERS = 20;
		private const int PT_SEARCHSETTING_ADMINFOLDERS = 21;
		private const int PT_SEARCHSETTING_ADMINOBJTYPES = 22;
		private const int PT_SEARCHSETTING_RECURSEALLSUBFOLDERS = 23;
		private const int PT_SEARCHSETTING_COMMUNITIES = 25;
		private const int PT_SEARCHSETTING_SHOWKWIC = 30;
		private const int PT_SEARCHSETTING_USESPELLCHECK = 31;
		private const int PT_SEARCHSETTING_USE_BESTBETS = 32;
		private const int PT_SEARCHSETTING_TIMEOUT = 33;
		private const int PT_SEARCHSETTING_QUERYTYPE = 34;
		private const int PT_SEARCHSETTING_SORTBY = 35;
		private const int PT_SEARCHSETTING_ACL_OPTION = 37;
		private const int PT_SEARCHSETTING_INITIALSTRING = 38;
		private const int PT_SEARCHSETTING_USE_THESAURUS = 39;
		private const int PT_SEARCHSETTING_RETURNPROPERTIES = 40;
		private const int PT_SEARCHSETTING_RETURNUSUALFIELDSASWELL = 41;
		private const int PT_SEARCHSETTING_GROUPBY = 50;
		private const int PT_SEARCHSETTING_MAXNUMGROUPS = 52;
		private const int PT_SEARCHSETTING_GADGET_FIELDS = 70;
		private const int PT_SEARCHSETTING_GADGET_TYPE = 71;
		private const int PT_SEARCHSETTING_GADGET_ALIGNMENT = 72;
		private const int PT_SEARCHSETTING_ASSOC_PORTLETID = 73;
		private const int PT_SEARCHSETTING_GADGET_SEARCH_TYPE = 74;
		private const int PT_SEARCHSETTING_ASSOC_PROJECTID = 75;
		private const int PT_SEARCHSETTING_USERTYPE = 76;
		private const int PT_SEARCHSETTING_USESHORTTIMEOUT = 80;
		private const int PT_SEARCHSETTING_DOCUMENTTYPEID = 82;

		/* Applications */
		private const int PT_APP_PORTAL = 1;
		/// <summary>
		/// Together with PT_APP_PORTAL these are single-bit flags combined in _applications; for
		/// example 5 selects portal and content, and 0 means no application was chosen.
		/// </summary>
		private const int PT_APP_COLLABORATION = 2;
		private const int PT_APP_CONTENT = 4;

		/* Object types and classes */
		private const int PT_CLASS_USER = 1;
		/// <summary>
		/// In ConstructRestriction, object types 17 and 18 route to the document directory, while
		/// every other class ID goes to the admin directory; classes 1 and 43 get a separate user
		/// or portlet clause only when the matching constraint is set.
		/// </summary>
		private const int PT_OT_FOLDER = 17;
		private const int PT_OT_DOCUMENT = 18;
		private const int PT_CLASS_PORTLET = 43;

		/* Abstract types */
		private const int PT_ABSTYPE_DOCUMENT = 1;
		/// <summary>
		/// Bit flags tested against _absTypes; each set bit adds one OR branch on
		/// LEGACY_ABSTRACT_TYPE_FIELD.
		/// </summary>
		private const int PT_ABSTYPE_CONTAINER = 2;
		private const int PT_ABSTYPE_OTHER = 0x40000000;

		/* Server config parameter holding the default language */
		private const int PS_LANGUAGE = 39;

		/* Normal relevancy access level */
		private const int PR_NORMAL = 1;
		
		/// <summary>
		/// Session that authorizes the request; it supplies the language, the server configuration
		/// fallback and the property-search rights checked for PT_SEARCHSETTING_RETURNPROPERTIES.
		/// </summary>
		protected internal InternalSession _session;
		/// <summary>
		/// Search factory taken from the session in the constructor; every query, field and
		/// collection object of this request is created through it.
		/// </summary>
		protected internal IPTSearchFactory _factory;
		
		protected internal bool _useShortTimeout;
		/// <summary>
		/// Number of hits to skip; InternalDoSearch turns it into a one-based start position.
		/// </summary>
		protected internal int _skipDocs;
		protected internal int _maxDocs;
		/// <summary>
		/// When not null, InternalDoSearch ANDs a document-type text query onto the user query.
		/// </summary>
		protected internal string _documentTypeId;
		protected internal int _maxNumGroups;
		protected internal bool _showKWIC;
		/// <summary>
		/// Assigned nowhere in the shown code, so it keeps its default of zero.
		/// </summary>
		protected internal int _kwicWindowSize;
		protected internal bool _useSpellchecking;
		protected internal bool _useThesaurus;
		/// <summary>
		/// Assigned nowhere in the shown code; only _useThesaurus and _useSpellchecking decide
		/// whether those features are applied.
		/// </summary>
		protected internal bool _globalAllowThesaurus;
		protected internal bool _globalAllowSpellchecking;
		protected internal bool _useBestBets;
		/// <summary>
		/// Text used for best-bet lookup; CreateBasicQuery fills it from the first basic search
		/// string, and best bets are applied only when both this and _useBestBets are set.
		/// </summary>
		protected internal string _bestBetTrigger;
		/// <summary>
		/// Null until set; "ptindexsearch" and "cardreport" route the query to the index server,
		/// "ptfailoversearch" is refused, and any other non-empty value is only passed on as log
		/// info.
		/// </summary>
		protected internal string _searchQueryType;
		protected internal string _language;
		protected internal bool _limitByLocale;
		
		/// <summary>
		/// Bit mask of PT_APP_* flags; 0 means every application, narrowed to portal alone when
		/// folder constraints are present.
		/// </summary>
		protected internal int _applications;
		/// <summary>
		/// Bit mask of PT_ABSTYPE_* flags; 0 adds no abstract-type filter.
		/// </summary>
		protected internal int _absTypes;
		protected internal int[] _objectTypes;
		protected internal int[] _ddFolders;
		protected internal int[] _adminFolders;
		protected internal int[] _communityIDs;
		/// <summary>
		/// Passed to every folder clause built for document and admin folders, so it decides
		/// whether subfolders are searched.
		/// </summary>
		protected internal bool _includeSubfolders;
		/// <summary>
		/// Access level handed to the query request; it starts at PR_NORMAL and SetSettings rejects
		/// negative values.
		/// </summary>
		protected internal int _accessLevel;
		protected internal int[] _gadgetTypeConstraint;
		protected internal int[] _gadgetAlignmentConstraint;
		protected internal string _gadgetSearchTypeConstraint;
		protected internal string _userTypeConstraint;
		protected internal int[] _assocPortletIDs;
		protected internal int[] _assocProjectIDs;
		
		/// <summary>
		/// Property ID to sort by; 0 means no sort, and the sign selects the boolean passed with
		/// the absolute ID to setResultsOrderBy.
		/// </summary>
		protected internal int _orderByProperty;
		/// <summary>
		/// Either one of the names "ancestors", "parentids", "subtype" and "collab_type" or "PT"
		/// followed by a property ID; any other value adds no grouping.
		/// </summary>
		protected internal string _groupByProperty;
		protected internal string _initialSearchString;
		
		protected internal int[] _propertiesToReturn;
		protected internal bool _returnUsualFieldsAsWell;
		protected internal bool _returnGadgetFields;
		
		/// <summary>
		/// -1 means no timeout is sent to the search server; any other value is passed on
		/// unchanged.
		/// </summary>
		protected internal int _serverTimeout;
		
		/// <summary>
		/// Weighted default fields for basic searches, built by parseSearchFieldString; it is sent
		/// only when it is non-empty.
		/// </summary>
		protected internal IPTSWeightedFieldList _defaultBasicSearch;
		
		/// <summary>
		/// Set true only as the last step of the constructor; Search refuses to run while it is
		/// false.
		/// </summary>
		protected internal bool _searchIsReady;
		
		/// <summary>
		/// Shared by all instances; logs under the search component of the portal log.
		/// </summary>
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(LegacySearchRequest));
		
		/// <summary>
		/// Legacy.abstractype metadata to distinguish between different abstract types
		/// index must return this metadata for findability
		/// </summary>
		public static IPTSField LEGACY_ABSTRACT_TYPE_FIELD;

		public static IPTSField LEGACY_BESTBETKEY_FIELD;
		
		/// <summary>
		/// Construct a new search request on the provided session.
		/// Defaults are:<ul>
		/// <li>Use long timeout
		/// <li>Starting document = 0 (i.e. first document)
		/// <li>Max documents = 10
		/// <li>Don't apply a document type filter
		/// <li>No group by
		/// <li>Highlight any key words or phrases in the document title or document description in the KeyWords In Context field
		/// <li>Don't use spell checking
		/// <li>Don't use a thesaurus
		/// <li>Don't use best bets
		/// <li>Max number of groups = 10
		/// <li>Don't limit the search by locale; the language is taken from the session (or the server configuration)
		/// <li>Search all applications
		/// <li>Don't limit by object type or abstract type
		/// <li>Don't sort by an object property
		/// <li>Recurse subfolders
		/// <li>Return the usual fields
		///</ul>
		///  </summary>
		/// <param name="internalSession"> the session authorizing this request.
		/// </param>
	    public LegacySearchRequest(InternalSession internalSession) : base() {
			// Cleared first and set again only once every default is in place.
			_searchIsReady = false;
			
			/* Validate args */
			if (null == internalSession) {
				// The null check comes before any use of the session, since the factory and the
				// language are both read from it.
				ThrowException("PTSearchRequest constructed with null InternalSession", unchecked((int) 0x80044301));
			}
			_session = internalSession;

			// get factory
		    _factory = _session.GetSession().GetSearchFactory();

		/* Initialize default settings */
		_useShortTimeout = false;
		_skipDocs = 0;
		_maxDocs = 10;
		_showKWIC = true;

		_useSpellchecking = false;
		_useThesaurus = false;
		_useBestBets = false;
		_bestBetTrigger = null;
		_includeSubfolders = true;
		//LANGUAGE
		string sLang = _session.GetIntlLanguage();
		// A missing language, or one shorter than two characters, falls back to the server's
		// default language parameter; for example an empty session language uses the PS_LANGUAGE
		// value instead.
		if (sLang == null || sLang.Length < 2) {
			sLang = (string) _session.GetServerConfigParameter(PS_LANGUAGE);
		}
		// The same trimming is applied when PT_SEARCHSETTING_LANGUAGE is set, so both paths store
		// the language in one form.
		_language = Global.TrimLanguage(sLang);
		
		// -1 is the marker InternalDoSearch tests before calling setQueryTimeout.
		_serverTimeout = -1;
		_searchQueryType = null;
		
		// Zero in both masks means no application narrowing and no abstract-type filter.
		_applications = 0;
		_absTypes = 0;
		_objectTypes = null;
		_ddFolders = null;
		_adminFolders = null;
		_communityIDs = null;
		
		// Zero disables sorting, because InternalDoSearch only sets an order when the value is
		// non-zero.
		_orderByProperty = 0;
		_groupByProperty = null;
		
		_maxNumGroups = 10;
		
		_propertiesToReturn = null;
		_returnUsualFieldsAsWell = true;
		_returnGadgetFields = false;
		
		_gadgetTypeConstraint = null;
		_gadgetAlignmentConstraint = null;
		_userTypeConstraint = null;
		_gadgetSearchTypeConstraint = null;
		_assocPortletIDs = null;
		_assocProjectIDs = null;
		
		// Normal relevancy access level unless PT_SEARCHSETTING_ACL_OPTION changes it.
		_accessLevel = PR_NORMAL;
		
		_defaultBasicSearch = null;
		_limitByLocale = false;
		
		_searchIsReady = true;
	    }

	    public virtual int GetSettingsAsInt(int settingID) {
		try {
			// Reads the raw setting through GetSettingsAsObject and converts it with the Global
			// helper; any conversion failure lands in the catch below.
			return Global.GetAPIMethodValueAsInt(GetSettingsAsObject(settingID));
		} catch (Exception e) {
			string message = Global.DescribeFuncForError(e, "PTSearchRequest.GetSettingsAsInt", "settingID", settingID);
			logger.Warn(e, message);
			throw XPException.GetInstance(message, e);
		}
	    }

	    
	    public virtual object[] GetSettingsAsObject1DArray(int settingID) {
		try {
			// Only the array settings hold object[] values; asking for a scalar setting fails the
			// cast, and an array setting that is null or empty returns null.
			return (object[]) GetSettingsAsObject(settingID);
		} catch (Exception e) {
			string message = Global.DescribeFuncForError(e, "PTSearchRequest.GetSettingsAsObject1DArray", "settingID", settingID);
			logger.Warn(e, message);
			throw XPException.GetInstance(message, e);
		}
	    }

	    
	    public virtual string GetSettingsAsString(int settingID) {
		try {
			// Converts whatever GetSettingsAsObject returns through the Global helper, so scalar
			// settings can also be read as strings.
			return Global.GetAPIMethodValueAsString(GetSettingsAsObject(settingID));
		} catch (Exception e) {
			string message = Global.DescribeFuncForError(e, "PTSearchRequest.GetSettingsAsString", "settingID", settingID);
			logger.Warn(e, message);
			throw XPException.GetInstance(message, e);
		}
	    }

	    
	    /// <summary>
	    /// Maps a setting ID to its field, boxing scalars and copying int arrays into object
	    /// arrays; unknown IDs return null instead of raising an error, unlike SetSettings.
	    /// </summary>
	    public virtual object GetSettingsAsObject(int settingID){
		try {
			
			object result = null;
			switch (settingID) {
				case PT_SEARCHSETTING_LOCALE:
					result = _limitByLocale;
					break;
				case PT_SEARCHSETTING_SKIPDOCS:
					result = _skipDocs;
					break;
				case PT_SEARCHSETTING_MAXDOCS:
					result = _maxDocs;
					break;
				case PT_SEARCHSETTING_MAXNUMGROUPS:
					result = _maxNumGroups;
					break;
				case PT_SEARCHSETTING_APPLICATIONS:
					result = _applications;
					break;
				case PT_SEARCHSETTING_ABSTYPES:
					result = _absTypes;
					break;
				case PT_SEARCHSETTING_SHOWKWIC:
					result = _showKWIC;
					break;
				case PT_SEARCHSETTING_USESPELLCHECK:
					result = _useSpellchecking;
					break;
				case PT_SEARCHSETTING_USE_THESAURUS:
					result = _useThesaurus;
					break;
				case PT_SEARCHSETTING_USE_BESTBETS:
					result = _useBestBets;
					break;
				case PT_SEARCHSETTING_TIMEOUT:
					result = _serverTimeout;
					break;
				case PT_SEARCHSETTING_QUERYTYPE:
					result = _searchQueryType;
					break;
				case PT_SEARCHSETTING_INITIALSTRING:
					result = _initialSearchString;
					break;
				case PT_SEARCHSETTING_SORTBY:
					result = _orderByProperty;
					break;
				case PT_SEARCHSETTING_GROUPBY:
					result = _groupByProperty;
					break;
				case PT_SEARCHSETTING_RECURSEALLSUBFOLDERS:
					result = _includeSubfolders;
					break;
				case PT_SEARCHSETTING_LANGUAGE:
					result = _language;
					break;
				case PT_SEARCHSETTING_OBJTYPES:
					result = IntArrayToObjectArray(_objectTypes);
					break;
				case PT_SEARCHSETTING_DDFOLDERS:
					result = IntArrayToObjectArray(_ddFolders);
					break;
				case PT_SEARCHSETTING_ADMINFOLDERS:
					result = IntArrayToObjectArray(_adminFolders);
					break;
				case PT_SEARCHSETTING_ADMINOBJTYPES:
					// This setting is refused by SetSettings, so it always reads back as null.
					result = null;
					break;
				case PT_SEARCHSETTING_COMMUNITIES:
					result = IntArrayToObjectArray(_communityIDs);
					break;
				case PT_SEARCHSETTING_RETURNPROPERTIES:
					result = IntArrayToObjectArray(_propertiesToReturn);
					break;
				case PT_SEARCHSETTING_RETURNUSUALFIELDSASWELL:
					result = _returnUsualFieldsAsWell;
					break;
				case PT_SEARCHSETTING_ACL_OPTION:
					result = _accessLevel;
					break;
				case PT_SEARCHSETTING_GADGET_FIELDS:
					result = _returnGadgetFields;
					break;
				case PT_SEARCHSETTING_GADGET_TYPE:
					result = IntArrayToObjectArray(_gadgetTypeConstraint);
					break;
				case PT_SEARCHSETTING_GADGET_ALIGNMENT:
					result = IntArrayToObjectArray(_gadgetAlignmentConstraint);
					break;
				case PT_SEARCHSETTING_GADGET_SEARCH_TYPE:
					result = _gadgetSearchTypeConstraint;
					break;
				case PT_SEARCHSETTING_ASSOC_PORTLETID:
					result = IntArrayToObjectArray(_assocPortletIDs);
					break;
				case PT_SEARCHSETTING_ASSOC_PROJECTID:
					result = IntArrayToObjectArray(_assocProjectIDs);
					break;
				case PT_SEARCHSETTING_USERTYPE:
					result = _userTypeConstraint;
					break;
				case PT_SEARCHSETTING_USESHORTTIMEOUT:
					result = _useShortTimeout;
					break;
				case PT_SEARCHSETTING_DOCUMENTTYPEID:
					result = _documentTypeId;
					break;
				default:
					break;
				
			}
			return result;
		
		} catch (Exception e) {
			string message = Global.DescribeFuncForError(e, "PTSearchRequest.GetSettingsAsObject", "settingID", settingID);
			logger.Warn(e, message);
			throw XPException.GetInstance(message, e);
		}
	    }

	    /// <summary>
	    /// Copies an int array into a boxed object array for the COM-style getter; both null and
	    /// empty input return null, so callers cannot tell the two apart. For example {17, 18}
	    /// becomes a two-element object array holding 17 and 18.
	    /// </summary>
	    private object[] IntArrayToObjectArray(int[] ia) {
		if (null == ia) {
			return null;
		}
		int iLen = ia.Length;

		if (0 == iLen) {
			return null;
		}
		object[] result = new object[iLen];
		for (int i = 0; i < iLen; i++) {
			result[i] = ia[i];
		}
		return result;
	    }

	    
	    public virtual void SetSettings(int settingID, object[] settingValue) {
		try {
			SetSettings(settingID, (object) settingValue);
			throw ThrowException("Not implemented", unchecked((int) 0x80004001));
		} catch (Exception e) {
			string message = Global.DescribeFuncForError(e, "PTSearchRequest.SetSettings", "settingID", settingID, "settingValue", settingValue);
			logger.Warn(e, message);
			throw XPException.GetInstance(message, e);
		}
	    }


	    public virtual void SetSettings(int settingID, string settingValue){
		try {
			// The cast to object selects the general overload; without it the call would resolve
			// to this same method.
			SetSettings(settingID, (object) settingValue);
			
		
		} catch (Exception e) {
			string message = Global.DescribeFuncForError(e, "PTSearchRequest.SetSettings", "settingID", settingID, "settingValue", settingValue);
			logger.Warn(e, message);
			throw XPException.GetInstance(message, e);
		}
	    }

	    
	    public virtual void SetSettings(int settingID, int settingValue){
		try {
			// The cast to object boxes the int and selects the general overload, whose type check
			// expects a boxed int.
			SetSettings(settingID, (object) settingValue);
			
		
		} catch (Exception e) {
			string message = Global.DescribeFuncForError(e, "PTSearchRequest.SetSettings", "settingID", settingID, "settingValue", settingValue);
			logger.Warn(e, message);
			throw XPException.GetInstance(message, e);
		}
	    }

	    /// <summary>
	    /// Throws an invalid argument error if the string setting is null or empty.
	    /// </summary>
	    private void ValidateStringSetting(string str, int settingID) {
		// Rejects both null and the empty string with the same invalid-argument code.
		if (null == str || 0 == str.Length) {
			ThrowException("Value of setting " + settingID + " may not be an empty string", unchecked((int) 0x80070057));
		}
	    }

	    /// <summary>
	    /// Throws an invalid argument error if the setting value is negative.
	    /// </summary>
	    private void ValidateIntSetting(long value, int settingID) {
		// Takes a long so int values widen into it without a cast; zero is allowed.
		if (value < 0) {
			ThrowException("Value of setting " + settingID + " may not be negative", unchecked((int) 0x80070057));
		}
	    }

	    /// <summary>
	    /// Throws an invalid argument error if any element of the array is negative.
	    /// A null array is accepted.
	    /// </summary>
	    private void ValidateIntArraySetting(int[] value, int settingID) {
		// Null arrays pass through unchanged; each element is otherwise checked on its own, so a
		// single negative value rejects the whole array.
		if (null == value) {
			return ;
		}
		for (int i = 0; i < value.Length; i++) {
			ValidateIntSetting(value[i], settingID);
		}
	    }

	    /// <summary>
	    /// Sets PT_SEARCHSETTING_* values
	    /// </summary>
	    public virtual void SetSettings(int lSettingID, object oValue) {
		
		// Works in two passes: the first switch checks the boxed value's type for the setting's
		// group and unboxes it into one of four locals, and the second switch stores and validates
		// it in the matching field.
		try {
		
			logger.Debug("CPTSearchRequest.put_Settings for setting id " + lSettingID);
			
			string strValue = null;
			int intValue = 0;
			int[] intArrayValue = null;
			bool boolValue = false;
			
			switch (lSettingID) {
			case PT_SEARCHSETTING_LANGUAGE:
			case PT_SEARCHSETTING_QUERYTYPE:
			case PT_SEARCHSETTING_INITIALSTRING:
			case PT_SEARCHSETTING_GROUPBY:
			case PT_SEARCHSETTING_GADGET_SEARCH_TYPE:
			case PT_SEARCHSETTING_USERTYPE:
			case PT_SEARCHSETTING_DOCUMENTTYPEID:
				
				
				// The is-test is false for null, so a null string is refused for every string
				// setting, not only for the language.
				if (!(oValue is string)) {
					logger.Warn("Invalid type for search setting " + lSettingID + ".  Expected type String.");
					ThrowException("Invalid type for search setting " + lSettingID + ".  Expected type String.", unchecked((int) 0x80070057));
				}
				strValue = (string) oValue;
				break;
				
			case PT_SEARCHSETTING_LOCALE:
			case PT_SEARCHSETTING_RECURSEALLSUBFOLDERS:
			case PT_SEARCHSETTING_SHOWKWIC:
			case PT_SEARCHSETTING_USESPELLCHECK:
			case PT_SEARCHSETTING_USE_BESTBETS:
			case PT_SEARCHSETTING_USE_THESAURUS:
			case PT_SEARCHSETTING_RETURNUSUALFIELDSASWELL:
			case PT_SEARCHSETTING_GADGET_FIELDS:
			case PT_SEARCHSETTING_USESHORTTIMEOUT:
				
				// Only a boxed bool passes; a string such as "true" or an integer 1 is refused.
				if (!(oValue is bool)) {
					logger.Warn("Invalid type for search setting " + lSettingID + ".  Expected type Boolean.");
					ThrowException("Invalid type for search setting " + lSettingID + ".  Expected type Boolean.", unchecked((int) 0x80070057));
				}
				boolValue = XPConvert.ToBoolean(oValue);
				break;
				
			case PT_SEARCHSETTING_SKIPDOCS:
			case PT_SEARCHSETTING_MAXDOCS:
			case PT_SEARCHSETTING_APPLICATIONS:
			case PT_SEARCHSETTING_ABSTYPES:
			case PT_SEARCHSETTING_TIMEOUT:
			case PT_SEARCHSETTING_SORTBY:
			case PT_SEARCHSETTING_ACL_OPTION:
			case PT_SEARCHSETTING_MAXNUMGROUPS:
				
				// Only a boxed int passes; a boxed long or short is refused even when its value
				// would fit.
				if (!(oValue is int)) {
					logger.Warn("Invalid type for search setting " + lSettingID + ".  Expected type Integer.");
					ThrowException("Invalid type for search setting " + lSettingID + ".  Expected type Integer.", unchecked((int) 0x80070057));
				}
				intValue = XPConvert.ToInteger(oValue);
				break;
				
			case PT_SEARCHSETTING_OBJTYPES:
			case PT_SEARCHSETTING_DDFOLDERS:
			case PT_SEARCHSETTING_ADMINFOLDERS:
			case PT_SEARCHSETTING_ADMINOBJTYPES:
			case PT_SEARCHSETTING_COMMUNITIES:
			case PT_SEARCHSETTING_RETURNPROPERTIES:
			case PT_SEARCHSETTING_GADGET_TYPE:
			case PT_SEARCHSETTING_GADGET_ALIGNMENT:
			case PT_SEARCHSETTING_ASSOC_PORTLETID:
			case PT_SEARCHSETTING_ASSOC_PROJECTID:
				
				// Only int[] passes; a null reference also fails this test, so an array setting
				// cannot be set to null through this method.
				if (!(oValue is int[])) {
					logger.Warn("Invalid type for search setting " + lSettingID + ".  Expected type int[].");
					ThrowException("Invalid type for search setting " + lSettingID + ".  Expected type int[].", unchecked((int) 0x80070057));
				}
				intArrayValue = (int[]) oValue;
				break;
				
			default:
				// Unknown IDs are reported here, before the second switch, so no field changes for
				// them.
				logger.Warn("Throwing exception: Unknown search setting ID " + lSettingID);
				ThrowException("Unknown search setting ID " + lSettingID + ".", unchecked((int) 0x80070057));
				break;
			
			}
			switch (lSettingID) {
				case PT_SEARCHSETTING_LANGUAGE:
				string str;
				
					str = strValue;
					// Unlike the other string settings, the language must be non-empty before it
					// is trimmed and stored.
					ValidateStringSetting(str, lSettingID);
					_language = Global.TrimLanguage(str);
					break;
				
				
				case PT_SEARCHSETTING_QUERYTYPE:
					
					// Stored without checks; InternalDoSearch ignores an empty value.
					_searchQueryType = strValue;
					break;
				
				case PT_SEARCHSETTING_LOCALE:
					_limitByLocale = boolValue;
					break;
				
				case PT_SEARCHSETTING_SHOWKWIC:
					_showKWIC = boolValue;
					break;
				
				case PT_SEARCHSETTING_USESPELLCHECK:
					_useSpellchecking = boolValue;
					break;
				
				case PT_SEARCHSETTING_USE_THESAURUS:
					_useThesaurus = boolValue;
					break;
					
				case PT_SEARCHSETTING_USE_BESTBETS:
					_useBestBets = boolValue;
					break;
				
				case PT_SEARCHSETTING_USESHORTTIMEOUT:
					_useShortTimeout = boolValue;
					break;
				
				case PT_SEARCHSETTING_RECURSEALLSUBFOLDERS:
					_includeSubfolders = boolValue;
					break;
				
				case PT_SEARCHSETTING_SKIPDOCS:
					_skipDocs = intValue;
					// Negative values are refused with an invalid-argument error; zero means start
					// at the first hit.
					ValidateIntSetting(_skipDocs, lSettingID);
					break;
				
				case PT_SEARCHSETTING_MAXDOCS:
					_maxDocs = intValue;
					// Zero is accepted here and is passed to the search request as the result
					// count.
					ValidateIntSetting(_maxDocs, lSettingID);
					break;
				
				case PT_SEARCHSETTING_MAXNUMGROUPS:
					_maxNumGroups = intValue;
					ValidateIntSetting(_maxNumGroups, lSettingID);
					break;
				
				case PT_SEARCHSETTING_APPLICATIONS:
					_applications = intValue;
					ValidateIntSetting(_applications, lSettingID);
					break;
				
				case PT_SEARCHSETTING_ABSTYPES:
					_absTypes = intValue;
					ValidateIntSetting(_absTypes, lSettingID);
					break;
				
				case PT_SEARCHSETTING_ACL_OPTION:
					_accessLevel = intValue;
					ValidateIntSetting(_accessLevel, lSettingID);
					break;
				
				case PT_SEARCHSETTING_ASSOC_PORTLETID:
					_assocPortletIDs = intArrayValue;
					ValidateIntArraySetting(_assocPortletIDs, lSettingID);
					break;
				
				case PT_SEARCHSETTING_ASSOC_PROJECTID:
					_assocProjectIDs = intArrayValue;
					ValidateIntArraySetting(_assocProjectIDs, lSettingID);
					break;
				
				case PT_SEARCHSETTING_TIMEOUT:
					_serverTimeout = intValue;
					// Negative values are refused, so -1, the "no timeout" marker, can only come
					// from the constructor default.
					ValidateIntSetting(_serverTimeout, lSettingID);
					break;
				
				case PT_SEARCHSETTING_SORTBY:
					// No sign check here, because a negative ID is how the sort direction is
					// chosen in InternalDoSearch.
					_orderByProperty = intValue;
					break;
				
				case PT_SEARCHSETTING_GROUPBY:
					_groupByProperty = strValue;
					break;
				
				case PT_SEARCHSETTING_INITIALSTRING:
					_initialSearchString = strValue;
					break;
				
				case PT_SEARCHSETTING_OBJTYPES:
					_objectTypes = intArrayValue;
					ValidateIntArraySetting(_objectTypes, lSettingID);
					break;
				
				case PT_SEARCHSETTING_DDFOLDERS:
					_ddFolders = intArrayValue;
					ValidateIntArraySetting(_ddFolders, lSettingID);
					break;
				
				case PT_SEARCHSETTING_ADMINFOLDERS:
					_adminFolders = intArrayValue;
					ValidateIntArraySetting(_adminFolders, lSettingID);
					break;
				
				case PT_SEARCHSETTING_ADMINOBJTYPES:
					// The type check in the first switch accepts an int array for this ID, but any
					// value is then refused here.
					ThrowException("This setting is no longer supported.", unchecked((int) 0x80070057));
					break;
				
				case PT_SEARCHSETTING_COMMUNITIES:
					_communityIDs = intArrayValue;
					ValidateIntArraySetting(_communityIDs, lSettingID);
					break;
				
				case PT_SEARCHSETTING_DOCUMENTTYPEID:
					_documentTypeId = strValue;
					break;
				
				case PT_SEARCHSETTING_RETURNPROPERTIES:
					_propertiesToReturn = intArrayValue;
					// Negative IDs are refused first, and only then are the remaining IDs checked
					// against the session's rights.
					ValidateIntArraySetting(_propertiesToReturn, lSettingID);
					
					/* Prevent inaccessible properties from being added to the internal help search */
					for (int i = 0; i < _propertiesToReturn.Length; i++) {
						/* Check only for custom MetaPropertyDefinitions, not for PTMeta properties */
						if (_propertiesToReturn[i] >= 100 && _propertiesToReturn[i] <= 9999) {
							// Only IDs from 100 to 9999 are checked; for {5, 150} the 5 is kept
							// without a check and 150 must pass the session's search-right test.
							if (!_session.GetSessionInfo().CheckPropertySearchRight(_propertiesToReturn[i])) {
								int offendingPropertyID = _propertiesToReturn[i];
								// The whole list is cleared before the error, so none of the
								// requested properties stay set after a refused ID.
								_propertiesToReturn = null;
								logger.Info("Throwing exception: Unknown, inaccessible, or nonsearchable property ID in search filter: " + offendingPropertyID);
								ThrowException("Unknown, inaccessible, or nonsearchable property ID in search filter: " + offendingPropertyID + ".", unchecked((int) 0x80044305));
							}
						}
					}
							
					break;
				
				case PT_SEARCHSETTING_RETURNUSUALFIELDSASWELL:
					
					_returnUsualFieldsAsWell = boolValue;
					break;
				
				case PT_SEARCHSETTING_GADGET_FIELDS:
					
					_returnGadgetFields = boolValue;
					break;
				
				case PT_SEARCHSETTING_GADGET_TYPE:
					
					_gadgetTypeConstraint = intArrayValue;
					ValidateIntArraySetting(_gadgetTypeConstraint, lSettingID);
					break;
				
				case PT_SEARCHSETTING_GADGET_ALIGNMENT:
					
					_gadgetAlignmentConstraint = intArrayValue;
					ValidateIntArraySetting(_gadgetAlignmentConstraint, lSettingID);
					break;
				
				case PT_SEARCHSETTING_GADGET_SEARCH_TYPE:
					
					_gadgetSearchTypeConstraint = strValue;
					break;
				
				case PT_SEARCHSETTING_USERTYPE:
					
					_userTypeConstraint = strValue;
					break;
				default:
					break;
			
			}
		
		} catch (Exception e) {
			string message = Global.DescribeFuncForError(e, "PTSearchRequest.SetSettings", "lSettingID", lSettingID, "oValue", oValue);
			logger.Warn(e, message);
			throw XPException.GetInstance(message, e);
		}
	    }

	    /// <summary>
	    /// Do the search. Return unified collection of search results.
	    /// </summary>
	    /// <param name="query"> Expressed with AND, OR and NOT operators, and quotation marks for
	    /// phrase searching. [[and] or [&amp;], [or] or [|], [not] or [!], ["].
	    /// If thesaurus use is enabled, the thesaurus is used to expand the query being sent to the search server.
	    /// </param>
	    public virtual IPTSearchResponse Search(IPTSearchQuery query){
		try {
			if (null == query) {
				// Both preconditions report with the same search error code.
				ThrowException("PTSearchRequest.Search (***ERROR***) query is null", unchecked((int) 0x80044305));
			}
			if (!_searchIsReady) {
				ThrowException("PTSearchRequest.Search (***ERROR***) SearchRequest object has not been initialized properly", unchecked((int) 0x80044305));
			}
			
			
			// The wrapped query must be modifiable, because InternalDoSearch switches spellcheck,
			// thesaurus and best bets on that object directly.
			IPTSModifiableQuery modifiableQuery = (IPTSModifiableQuery) query.GetRFQuery();
			
			
			return InternalDoSearch(modifiableQuery);
		
		} catch (Exception e) {
			string message = Global.DescribeFuncForError(e, "PTSearchRequest.Search", "query", query);
			logger.Warn(e, message);
			throw XPException.GetInstance(message, e);
		}
	    }

	    
	    /// <summary>
	    /// ANDs the underlying queries of several earlier search queries with boolean operator 1
	    /// and runs them as one search with this request's settings.
	    /// </summary>
	    public virtual IPTSearchResponse FollowupSearch(object queries) {
		try {
			//Validate input
			if (null == queries) {
				ThrowException("PTSearchRequest.Search (***ERROR***) query array is null", unchecked((int) 0x80044305));
			}
			// Operator 1 is the combination the code's own comments call an 'and' clause.
			IPTSBooleanQuery booleanQuery = _factory.createBooleanQuery(1);
			
			
			//Params for the query
			//Not all params are honored in a boolean 'and' clause (ex. language) so the user can only send IPTQuery objects
			if (!(queries is object[])) {
				// The argument must be an object array, and each element is checked separately
				// below, so one wrong element fails the whole call.
				ThrowException("Argument to PTSearchRequest.FollowupSearch needs to be an array of IPTSearchQuery objects", unchecked((int) 0x80070057));
			}
			object[] tempQueries = (object[]) queries;
			int locQuerySize = tempQueries.Length;
			// An empty array is reported with the same message as a null one.
			if (0 == locQuerySize) {
				ThrowException("PTSearchRequest.Search (***ERROR***) query array is null", unchecked((int) 0x80044305));
			}
			for (int i = 0; i < locQuerySize; i++) {
				if (!(tempQueries[i] is IPTSearchQuery)) {
					ThrowException("Argument to PTSearchRequest.FollowupSearch needs to be an array of IPTSearchQuery objects", unchecked((int) 0x80070057));
				}
				IPTSearchQuery tempQuery = (IPTSearchQuery) tempQueries[i];
				IPTSQuery locQuery = (IPTSQuery) tempQuery.GetRFQuery();
				booleanQuery.addSubquery(locQuery);
			}
			return InternalDoSearch(booleanQuery);
		
		} catch (Exception e) {
			string message = Global.DescribeFuncForError(e, "PTSearchRequest.FollowupSearch", "queries", queries);
			logger.Warn(e, message);
			throw XPException.GetInstance(message, e);
		}
	    }

	    /// <summary>
	    /// Applies the options to the user query, wraps it in any locale and document-type filters,
	    /// sets the request parameters, executes it and returns the reply wrapped in a
	    /// LegacySearchResponse.
	    /// </summary>
	    private IPTSearchResponse InternalDoSearch(IPTSModifiableQuery userQuery) {
		
		IPTSQueryRequest queryRequest = null;
		IPTSQueryResponse queryResponse = null;
		
		try {
			
			// These switches act on the user query itself, so they must run before the locale or
			// document-type wrapping replaces userQuery with a boolean query.
			if (_useSpellchecking) {
				userQuery.useSpellCorrection();
				
			}
			if (_useThesaurus) {
				userQuery.useThesaurus();
				
			}
			// Best bets need a trigger as well as the flag; the trigger comes from the first
			// CreateBasicQuery call.
			if (_useBestBets && null != _bestBetTrigger) {
				userQuery.useBestBets(_bestBetTrigger);
				
			}
			if (_limitByLocale){
				// ANDs the user query with a text query matching the stored language against the
				// collection's language field, then uses the boolean query from here on.
				IPTSBooleanQuery bool1 = _factory.createBooleanQuery(1);
				bool1.addSubquery((IPTSQuery) userQuery);
				bool1.addSubquery((IPTSQuery) _factory.createTextQuery(((IPTSDalriliaCollection) _factory.PortalCollection()).Language(), _language, PTSTextQueryParseMode.SIMPLE));
				
				userQuery = bool1;
				
			}
			// The restriction is built before the request object, so a settings error in
			// ConstructRestriction stops the search before anything is sent.
			IPTSQuery constraintRestrictQuery = ConstructRestriction();
			
			
			
			queryRequest = _factory.createQueryRequest();

			// Extra information for the search-server log; it may stay empty, but it is always
			// attached.
			IXPDictionary legacyInfoHash = new XPHashtable();

			//Index server and usage report queries go to the index server; other query types are passed on as log info
			if (null != _searchQueryType && _searchQueryType.Length > 0) { 
				// Only these two values change routing; the basic and advanced types set by the
				// Create*Query methods take the else branch and are only logged.
				if (_searchQueryType.Equals("ptindexsearch") || _searchQueryType.Equals("cardreport")){
					queryRequest.useIndexServerForQueries();
				} else if (_searchQueryType.Equals("ptfailoversearch")){
					ThrowException("Queries against the failover search server are not supported", unchecked((int) 0x80044301));
				} else {
					legacyInfoHash.PutElement("queryType", _searchQueryType);
				}
			}

			//Add initial string for initial query type if it's set
			if (null != _initialSearchString && _initialSearchString.Length > 0) {
				legacyInfoHash.PutElement("initialSearchString", _initialSearchString);
			}
			
			if (null != _language && 0 < _language.Length) {
				// Sent only when non-empty; the constructor and SetSettings both store trimmed
				// language values here.
				queryRequest.setLanguage(_language);
				
			}
			if (null != _defaultBasicSearch && 0 < _defaultBasicSearch.getSize()) {
				queryRequest.setTextQueryDefaultFields(_defaultBasicSearch);
				
			}
			
			//DocumentTypeId
			if(null != _documentTypeId){
				// Same wrapping as for the locale, but on the document type ID field, so both
				// filters can be stacked around the user query.
				IPTSBooleanQuery bool1 = _factory.createBooleanQuery(1);
				bool1.addSubquery((IPTSQuery) userQuery);
				bool1.addSubquery((IPTSQuery) _factory.createTextQuery(_factory.PortalCollection().DocumentTypeID(), _documentTypeId, PTSTextQueryParseMode.SIMPLE));
				
				userQuery = bool1;
				queryRequest.setQuery((IPTSQuery) userQuery);
			} else {
				
				queryRequest.setQuery((IPTSQuery) userQuery);
			}
			
			if (null != constraintRestrictQuery) {
				// Applied through restrictTo instead of being ANDed into the query; it is skipped
				// when ConstructRestriction returned null.
				queryRequest.restrictTo(constraintRestrictQuery);
				
			}
			// The start position is one-based, so skipping 20 documents with a maximum of 10 asks
			// for hits 21 to 30.
			queryRequest.setResultsCount(_skipDocs + 1, _maxDocs);
			
			queryRequest.setFieldsToReturn(GetResultFields(_propertiesToReturn, _returnUsualFieldsAsWell));
			
			queryRequest.setRequiredAccessLevel(_accessLevel);
			if (0 != _orderByProperty) {
				// _orderByProperty
				int propID = _orderByProperty;
				// The absolute value picks the property; for example -107 sorts by property 107
				// and passes false as the direction flag, while 107 passes true.
				if (propID < 0) {
					propID = -propID;
					
				}
				queryRequest.setResultsOrderBy(_factory.PortalCollection().Property(propID), _orderByProperty > 0);
			}
			if (_serverTimeout != -1){
				queryRequest.setQueryTimeout(_serverTimeout);
			}
			
			// Only a true value is sent, and the false default leaves the request's own setting
			// untouched.
			if (_useShortTimeout){
				queryRequest.setUseShortConnectionTimeout(true);
			}
			
			// Excerpts are switched off only when KWIC is disabled, otherwise the request keeps
			// its default.
			if (!_showKWIC) {
				queryRequest.setReturnMatchingExcerpts(false);
			}
			if(null != _groupByProperty && 0 != _groupByProperty.Length) {
				if (_groupByProperty.Equals("ancestors")) {
					queryRequest.setResultsGroupBy(_factory.PortalCollection().FolderPath(), _maxNumGroups);
				}
				else if (_groupByProperty.Equals("parentids")) {
					queryRequest.setResultsGroupBy(_factory.PortalCollection().ParentFolderIDs(), _maxNumGroups);
				}
				else if(_groupByProperty.Equals("subtype")) {
					queryRequest.setResultsGroupBy(((IPTSDalriliaCollection) _factory.PortalCollection()).CategorizableObjectType(), _maxNumGroups);
				}
				else if(_groupByProperty.Equals("collab_type")){
					queryRequest.setResultsGroupBy(_factory.CollabCollection().ObjectTypeCode(), _maxNumGroups);
				}
				else if(XPStringUtility.StartsWith(_groupByProperty,"PT") && _groupByProperty.Length > 2){
					
					// For "PT105" this yields "105" and groups by property 105; a non-numeric rest
					// such as "PTabc" fails to convert, falls back to 0 and adds no grouping.
					String propertyIDString = XPStringUtility.Substring(_groupByProperty,2);
					int propertyIDInt=0;
					try {
						propertyIDInt = XPConvert.ToInteger(propertyIDString);
					}catch(Exception){
						propertyIDInt = 0;
					}
					if(propertyIDInt>0){
						queryRequest.setResultsGroupBy(_factory.PortalCollection().Property(propertyIDInt),_maxNumGroups);
					}
					
				}
			}
			
			queryRequest.setSearchServerLogInfo(legacyInfoHash);

			
			logger.Debug("LegacySearchRequest.InternalDoSearch() calling IPTSQueryRequest.execute()");

			queryResponse = queryRequest.execute();

			
			logger.Debug("IPTSQueryRequest.execute() finished");

		
		} catch (XPException e) {
			// XPExceptions pass through unchanged; other exceptions are reported below as a search
			// server API error.
			throw e;
		} catch (Exception e) {
			// catch any API errors, wrap them in as a search API exception
			ThrowException("Unknown exception in Search Server API: " + PTSearchHelper.MakeExceptionMessage(e), unchecked((int) 0x80044305));
		}
		
		
		// The factory goes into the response along with the server reply.
		return new LegacySearchResponse(_factory, queryResponse);
	    }

	    
	    /// <summary>
	    /// Builds the filter applied through restrictTo: one clause per application, folder set or
	    /// community, ORed together, then ANDed with the abstract-type clause when one exists; null
	    /// means no filter.
	    /// </summary>
	    private IPTSQuery ConstructRestriction() {
		XPArrayList restrictions = new XPArrayList(10);

		
		
		// Each flag is true when its bit is set or when no bits are set; for example _applications
		// = 3 searches portal and collaboration but not content.
		bool bPortalApplication = _applications == 0 || !(0 == (_applications & PT_APP_PORTAL));
		bool bCollabApplication = _applications == 0 || !(0 == (_applications & PT_APP_COLLABORATION));
		bool bContentApplication = _applications == 0 || !(0 == (_applications & PT_APP_CONTENT));
		if (0 == _applications) {
			// With no application chosen, document or admin folder constraints narrow the search
			// to the portal only, since those folders exist only there.
			if ((null != _ddFolders && 0 < _ddFolders.Length) || (null != _adminFolders && 0 < _adminFolders.Length)) {
				bCollabApplication = false;
				bContentApplication = false;
			}
		}
		//If no other apps, throw exception
		if (!(bPortalApplication || bCollabApplication || bContentApplication)) {
			// Reachable only when _applications is non-zero but holds none of bits 1, 2 and 4, for
			// example 8.
			ThrowException("Must search at least Portal, Collab, or Content", unchecked((int) 0x80070057));
		}
		
		
		if (bPortalApplication) {
			
			
			IPTSPortalCollection portalCollection = _factory.PortalCollection();
			
			int[] objTypes = _objectTypes;
			int[] ddFolders = _ddFolders;
			int[] adminFolders = _adminFolders;
			int[] commIDs = _communityIDs;
			// Empty arrays are turned into null here, so the rest of this block only has to test
			// for null.
			if (null != objTypes && 0 == objTypes.Length) {
				objTypes = null;
			}
			if (null != ddFolders && 0 == ddFolders.Length) {
				ddFolders = null;
			}
			if (null != adminFolders && 0 == adminFolders.Length) {
				adminFolders = null;
			}
			if (null != commIDs && 0 == commIDs.Length) {
				commIDs = null;
			}
			
			
			
			bool bConstrainedByGadgetType = false;
			// Any gadget type or alignment, or a gadget search type containing "bannersearch" or
			// "noncommunityfolder", counts as a portlet constraint.
			if (_gadgetTypeConstraint != null && _gadgetTypeConstraint.Length > 0 || _gadgetAlignmentConstraint != null && _gadgetAlignmentConstraint.Length > 0 || null != _gadgetSearchTypeConstraint && (-1) != XPStringUtility.IndexOf(_gadgetSearchTypeConstraint, "bannersearch") || null != _gadgetSearchTypeConstraint && (-1) != XPStringUtility.IndexOf(_gadgetSearchTypeConstraint, "noncommunityfolder")) {
				bConstrainedByGadgetType = true;
			}
			
			bool bConstrainedByUserType = false;
			if (null != _userTypeConstraint && 0 < _userTypeConstraint.Length) {
				// Only "regular" and "guest" are allowed; other non-empty values are reported as
				// errors.
				if (_userTypeConstraint.Equals(USER_TYPE_REGULAR) || _userTypeConstraint.Equals(USER_TYPE_GUEST)) {
					bConstrainedByUserType = true;
					
				}
				else {
					ThrowException("Invalid value for PT_SEARCHSETTING_USER_IS_GUEST (" + _userTypeConstraint + ").  Use 'regular', 'guest', or null.", unchecked((int) 0x80044301));
				}
			}
			
			
			bool bPossibleDocumentsHit = false;
			bool bPossibleFoldersHit = false;
			bool bPossibleSpecialHit = false;
			bool bPossiblePortletHit = false;
			bool bPossibleUserHit = false;

			
			XPArrayList specialObjTypes = null;
			// With no object types given, documents, folders and all other admin objects are all
			// possible hits.
			if (null == objTypes) {
				bPossibleDocumentsHit = true;
				bPossibleFoldersHit = true;
				bPossibleSpecialHit = true;
				
				// Portlet and user constraints need an explicit object-type list, since they take
				// effect only through class IDs 43 and 1 in that list.
				if (bConstrainedByGadgetType || bConstrainedByUserType) {
					ThrowException("If you set PT_SEARCHSETTING_USERTYPE, GADGET_FIELDS, GADGET_TYPE, GADGET_ALIGNMENT, or GADGET_SEARCH_TYPE, you must also use PT_SEARCHSETTING_OBJTYPES to specify the object types you want to return", unchecked((int) 0x80044301));
				}
			} else {
				specialObjTypes = new XPArrayList(20);
				for (int i = 0; i < objTypes.Length; i++) {
					if (objTypes[i] == PT_OT_DOCUMENT) {
						bPossibleDocumentsHit = true;
					} else if (objTypes[i] == PT_OT_FOLDER) {
						bPossibleFoldersHit = true;
					} else {
						bPossibleSpecialHit = true;
						// Class 43 becomes a portlet clause only when a gadget constraint exists,
						// and class 1 a user clause only when a user type is set; otherwise both
						// go through the general type-string path.
						if (bConstrainedByGadgetType && PT_CLASS_PORTLET == objTypes[i]) {
							bPossiblePortletHit = true;
						} else if (bConstrainedByUserType && PT_CLASS_USER == objTypes[i]) {
							bPossibleUserHit = true;
						} else {
							// The looked-up string only validates the class ID; the value added is
							// the ad prefix plus the numeric ID.
							string typeString = PTSearchHelper.TypeStringFromClassID(objTypes[i]);
							if (null == typeString || 0 == typeString.Length) {
								ThrowException("Unsearchable object type, CLASSID " + objTypes[i], unchecked((int) 0x80070057));
							}
							specialObjTypes.Add(PTSConstants.PORTAL_AD_PREFIX + "." + objTypes[i]);
						}
					}
				}
				
				
				
				// If every listed type was a document, folder, portlet or user, no admin-directory
				// clause is needed; for example {18, 43} with a gadget constraint yields a
				// document clause and a portlet clause only.
				if (0 == specialObjTypes.GetSize()) {
					bPossibleSpecialHit = false;
				}
			}
			
			
			if (bPossibleDocumentsHit || bPossibleFoldersHit) {
				// When only admin folders are given, no document-directory clause is added, so
				// documents and folders are left out of the results.
				if (adminFolders != null && ddFolders == null) {
					
				} else if (ddFolders == null) {
					// Without document folders the whole document directory is searched, filtered
					// to documents, folders or both.
					if (bPossibleDocumentsHit && bPossibleFoldersHit) {
						restrictions.Add(portalCollection.DocDirectory());
					} else if (bPossibleDocumentsHit) {
						restrictions.Add(portalCollection.DocDirectory(PTSConstants.TYPE_KD_DOCUMENTS));
					} else {
						restrictions.Add(portalCollection.DocDirectory(PTSConstants.TYPE_KD_FOLDERS));
					}
				}
				else {
					String[] acceptableTypes = null;
					if (bPossibleDocumentsHit && bPossibleFoldersHit) {
						string[] tempString1 = new string[]{PTSConstants.TYPE_KD_DOCUMENTS, PTSConstants.TYPE_KD_FOLDERS};
						acceptableTypes = tempString1;
					} else if (bPossibleDocumentsHit) {
						string[] tempString2 = new string[]{PTSConstants.TYPE_KD_DOCUMENTS};
						acceptableTypes = tempString2;
					} else {
						string[] tempString3 = new string[]{PTSConstants.TYPE_KD_FOLDERS};
						acceptableTypes = tempString3;
					}
					// With document folders there is one clause per folder, each honoring
					// _includeSubfolders and the accepted kinds.
					for (int i = 0; i < ddFolders.Length; i++) {
						restrictions.Add(portalCollection.DocDirectory(ddFolders[i], _includeSubfolders, acceptableTypes));
					}
				}
			}
			
			
			if (bPossibleSpecialHit) {
				string[] objtypeStrings = null;
				// A null objtypeStrings leaves the admin-directory clauses unfiltered by type.
				if (null != specialObjTypes && 0 < specialObjTypes.GetSize()) {
					/* Translate to old IPT-style 'aux1' strings with which the search server XML is tagged, (ex. "portal.classid.N" ... */
					objtypeStrings = new string[specialObjTypes.GetSize()];
					for (int i = 0; i < objtypeStrings.Length; i++) {
						objtypeStrings[i] = (string) specialObjTypes.GetElement(i);
					}
					
				}
				
				// Document folders without admin folders confine the search to the document
				// directory, so no admin clause is added and the portlet and user clauses are also
				// turned off.
				if (null != ddFolders && null == adminFolders) {
					bPossiblePortletHit = false;
					bPossibleUserHit = false;
				} else if (null == adminFolders) {
						
					if (null == objtypeStrings) {
						restrictions.Add(portalCollection.AdminDirectory());
					} else {
						restrictions.Add(portalCollection.AdminDirectory(objtypeStrings));
					}
				}
				else {
					// One clause per admin folder, each filtered by the same type strings.
					for (int i = 0; i < adminFolders.Length; i++) {
						restrictions.Add(portalCollection.AdminDirectory(adminFolders[i], _includeSubfolders, objtypeStrings));
					}
				}
			}
			
			
			if (bPossiblePortletHit) {
				bool noCommunityFolders = false;
				bool bannerSearchOnly = false;
				if (null != _gadgetSearchTypeConstraint) {
					// Both flags come from substrings, so one value may contain both
					// "bannersearch" and "noncommunityfolder".
					if (-1 != XPStringUtility.IndexOf(_gadgetSearchTypeConstraint, "bannersearch")) {
						bannerSearchOnly = true;
					}
					if (-1 != XPStringUtility.IndexOf(_gadgetSearchTypeConstraint, "noncommunityfolder")) {
						noCommunityFolders = true;
					}
				}
		
				IPTSQuery portletTypeQuery = portalCollection.portletTypes(_gadgetTypeConstraint, _gadgetAlignmentConstraint, noCommunityFolders, bannerSearchOnly);
				
				if (null == adminFolders) {
					restrictions.Add(portletTypeQuery);
				} else {
					// With admin folders the portlet query is ANDed (operator 1) with an OR
					// (operator 2) of those folders, so portlets must match the type and lie in
					// one of them.
					IPTSBooleanQuery bool1 = _factory.createBooleanQuery(1);
					
					bool1.addSubquery(portletTypeQuery);
					IPTSBooleanQuery bool2 = _factory.createBooleanQuery(2);
					for (int i = 0; i < adminFolders.Length; i++) {
						//currently not supporting object type restrict on a portlet
						bool2.addSubquery(portalCollection.AdminDirectory(adminFolders[i], _includeSubfolders, null));
					}
					bool1.addSubquery(bool2);
					restrictions.Add(bool1);
				}
			}
			
			
			if (bPossibleUserHit) {
				IPTSQuery userTypeQuery = null;
				// Only "regular" or "guest" can reach this point, since any other value was
				// reported earlier; anything but "regular" selects guest users.
				if (_userTypeConstraint.Equals(USER_TYPE_REGULAR)) {
					userTypeQuery = portalCollection.userTypes(true, false);
				} else {
					userTypeQuery = portalCollection.userTypes(false, true);
				}
				
				if (null == adminFolders) {
					restrictions.Add(userTypeQuery);
				} else {
					// Same folder wrapping as for portlets: the user query ANDed with an OR of the
					// admin folders.
					IPTSBooleanQuery bool1 = _factory.createBooleanQuery(1);
					
					bool1.addSubquery(userTypeQuery);
					IPTSBooleanQuery bool2 = _factory.createBooleanQuery(2);
					for (int i = 0; i < adminFolders.Length; i++) {
						bool2.addSubquery(portalCollection.AdminDirectory(adminFolders[i], _includeSubfolders, null));
					}
					bool1.addSubquery((IPTSQuery) bool2);
					restrictions.Add(bool1);
				}
			}
			
			
			if (null != commIDs) {
				// The portal restrictions gathered so far are ANDed with an OR of the communities,
				// and the list is replaced by that single clause; collaboration and content
				// clauses are added afterwards and are not wrapped by it.
				IPTSBooleanQuery commBoolQuery = _factory.createBooleanQuery(2);
				for (int i = 0; i < commIDs.Length; i++) {
					commBoolQuery.addSubquery(portalCollection.Community(commIDs[i]));
				}
				
				IPTSBooleanQuery commAndClauseBool = _factory.createBooleanQuery(1);
				commAndClauseBool.addSubquery((IPTSQuery) commBoolQuery);
				//restrict all other restrictions to the communities
				if (restrictions.GetSize() > 0) {
					IPTSBooleanQuery otherBool = _factory.createBooleanQuery(2);
					for (int i = 0; i < restrictions.GetSize(); i++){
						IPTSQuery tempQ = (IPTSQuery) restrictions.GetElement(i);
						otherBool.addSubquery(tempQ);
					}
					commAndClauseBool.addSubquery((IPTSQuery) otherBool);
				}
				
				restrictions = new XPArrayList();
				restrictions.Add((IPTSQuery) commAndClauseBool);
			}
		}
		
		
		if (bCollabApplication) {
			
			IPTSCollabCollection collabCollection = _factory.CollabCollection();
			// Community IDs take precedence over project IDs; with neither, the whole
			// collaboration server is searched.
			if (null != _communityIDs && 0 < _communityIDs.Length) {
				for (int i = 0; i < _communityIDs.Length; i++) {
					restrictions.Add(collabCollection.ProjectsForCommunity(_communityIDs[i]));
				}
			}
			else if (null == _assocProjectIDs || 0 == _assocProjectIDs.Length) {
				restrictions.Add(collabCollection.CollabServer());
			}
			else {
				for (int i = 0; i < _assocProjectIDs.Length; i++) {
					restrictions.Add(collabCollection.Project(_assocProjectIDs[i]));
				}
			}
		}
		
		
		if (bContentApplication) {
			
			IPTSContentCollection contentCollection = _factory.ContentCollection();
			// Community IDs take precedence over portlet IDs; with neither, the whole content
			// server is searched.
			if (null != _communityIDs && 0 < _communityIDs.Length) {
				for (int i = 0; i < _communityIDs.Length; i++) {
					restrictions.Add(contentCollection.ContentInCommunity(_communityIDs[i]));
				}
			}
			else if (null == _assocPortletIDs || 0 == _assocPortletIDs.Length) {
				restrictions.Add(contentCollection.ContentServer());
			}
			else {
				for (int i = 0; i < _assocPortletIDs.Length; i++) {
					restrictions.Add(contentCollection.ContentPortlet(_assocPortletIDs[i]));
				}
			}
		}
		
		IPTSBooleanQuery other = null;
		// Only bits 1, 2 and 0x40000000 are looked at; for example _absTypes = 3 yields DOCUMENT
		// OR CONTAINER, and other bits are ignored.
		if(0 != (_absTypes & PT_ABSTYPE_DOCUMENT) || 0 != (_absTypes & PT_ABSTYPE_CONTAINER) || 0 != (_absTypes & PT_ABSTYPE_OTHER)) {
			other = _factory.createBooleanQuery(2);
			if (0 != (_absTypes & PT_ABSTYPE_DOCUMENT)) {
				other.addSubquery((IPTSQuery) _factory.createTextQuery(LEGACY_ABSTRACT_TYPE_FIELD, "DOCUMENT", PTSTextQueryParseMode.SIMPLE));
			}
			if (0 != (_absTypes & PT_ABSTYPE_CONTAINER)) {
				other.addSubquery((IPTSQuery) _factory.createTextQuery(LEGACY_ABSTRACT_TYPE_FIELD, "CONTAINER", PTSTextQueryParseMode.SIMPLE));
			}
			
			if (0 != (_absTypes & PT_ABSTYPE_OTHER)) {
				other.addSubquery((IPTSQuery) _factory.createTextQuery(LEGACY_ABSTRACT_TYPE_FIELD, "OTHER", PTSTextQueryParseMode.SIMPLE));
			}
			
		}
		
		// With no application clause the abstract-type clause stands alone, and with neither the
		// method returns null.
		if (0 == restrictions.GetSize()) {
			if (null == other) {
				return null;
			} else { 
				return other;
			}
		}

		// Operator 2 ORs the per-application clauses, so a hit needs to match only one of them.
		IPTSBooleanQuery betweenApps = _factory.createBooleanQuery(2);
		for (int i = 0; i < restrictions.GetSize(); i++) {
			IPTSQuery temp = (IPTSQuery) restrictions.GetElement(i);
			betweenApps.addSubquery(temp);
		}
		
		
		if (null == other) {
			return betweenApps;
		}
		
		// The abstract-type filter applies to every application through this final AND.
		IPTSBooleanQuery andClause = _factory.createBooleanQuery(1);
		andClause.addSubquery((IPTSQuery) betweenApps);
		andClause.addSubquery((IPTSQuery) other);
		return andClause;
	    }

	    
	    /// <summary>
	    /// Collects the fields the server returns for each hit: parent folder IDs always, then the
	    /// usual portal fields, the requested properties, the gadget fields and the usual
	    /// collaboration and content fields, in that order. Duplicates are not removed; for example
	    /// {150} with both flags false returns ParentFolderIDs and property 150.
	    /// </summary>
	    private IPTSField[] GetResultFields(int[] arPropIDs, bool bReturnUsualFieldsAsWell) {
		XPArrayList arFields = new XPArrayList(20);
		// at minimum the parent folder IDs are always returned
		arFields.Add(_factory.PortalCollection().ParentFolderIDs());
		
		if (bReturnUsualFieldsAsWell) {
			// The usual portal fields include the abstract-type field matched by
			// ConstructRestriction.
			arFields.Add(_factory.PortalCollection().ReadACL());

			arFields.Add(_factory.PortalCollection().FolderACL());
			arFields.Add(_factory.PortalCollection().ObjectID());
			arFields.Add(_factory.PortalCollection().ClassID());
			arFields.Add(((IPTSDalriliaCollection) _factory.PortalCollection()).Application());
			arFields.Add(((IPTSDalriliaCollection) _factory.PortalCollection()).CategorizableObjectType());
			arFields.Add(_factory.PortalCollection().AncestorFolderIDs());
			arFields.Add(_factory.PortalCollection().FolderPath());
			arFields.Add(((IPTSDalriliaCollection) _factory.PortalCollection()).IconUUID());
			arFields.Add(((IPTSDalriliaCollection) _factory.PortalCollection()).IconURL());
			arFields.Add(LEGACY_ABSTRACT_TYPE_FIELD);
			arFields.Add(((IPTSDalriliaCollection) _factory.PortalCollection()).Name());
			arFields.Add(((IPTSDalriliaCollection) _factory.PortalCollection()).Description());
			arFields.Add(((IPTSDalriliaCollection) _factory.PortalCollection()).Created());
			arFields.Add(((IPTSDalriliaCollection) _factory.PortalCollection()).LastModified());
			arFields.Add(((IPTSDalriliaCollection) _factory.PortalCollection()).URL());
			arFields.Add(_factory.PortalCollection().DocumentTypeID());

			arFields.Add(((IPTSDalriliaCollection) _factory.PortalCollection()).Language());
		}
		// Each requested ID becomes a portal property field; null or empty arrays add nothing.
		if (null != arPropIDs && 0 < (arPropIDs.Length)) {
			for (int i = 0; i < arPropIDs.Length; i++) {
				arFields.Add(_factory.PortalCollection().Property(arPropIDs[i]));
			}
		}
		
		// Read from the field directly rather than passed as an argument, unlike the other two
		// inputs.
		if (_returnGadgetFields) {
			arFields.Add(_factory.PortalCollection().PortletType());
			arFields.Add(_factory.PortalCollection().PortletAlignment());
			arFields.Add(_factory.PortalCollection().PortletUserInterfaces());
		}
		
		if (bReturnUsualFieldsAsWell) {
			arFields.Add(_factory.CollabCollection().PropertiesURLSuffix());
			arFields.Add(_factory.CollabCollection().ParentProjectURLSuffix());
			arFields.Add(_factory.CollabCollection().ParentProjectName());
			arFields.Add(_factory.CollabCollection().IconAltTextID());
			arFields.Add(_factory.CollabCollection().ACL());
			arFields.Add(_factory.ContentCollection().LastPublishedUser());
			arFields.Add(_factory.ContentCollection().PortletIDs());
		}
		
		// The list is copied into a typed array because setFieldsToReturn takes IPTSField[].
		IPTSField[] arResult = new IPTSField[arFields.GetSize()];
		
		for (int i = 0; i < arResult.Length; i++) {
			arResult[i] = (IPTSField) arFields.GetElement(i);
		}
		return arResult;
	    }
		
	    public virtual IPTSearchQuery CreateBasicQuery(string searchString, string fields) {
		try {
			logger.Debug("PTSearchRequest.CreateBasicQuery " + searchString + " " + fields);
			//Basic search by default (although not by default in query object)
			if (null == _searchQueryType) {
				_searchQueryType = SEARCH_QUERY_TYPE_BASIC;
			}

			bool bestBetTriggerSet = false;
			// The trigger is captured only once; the flag tells the new basic query whether this
			// call supplied it.
			if (null == _bestBetTrigger) {
				bestBetTriggerSet = true;
				_bestBetTrigger = searchString;
			}

			// An empty field string clears the stored list, which is the only way to let a later
			// call parse new fields.
			if (null == fields || 0 == fields.Length) {
				_defaultBasicSearch = null;
			} else {
				// If a non-empty list is already stored, parseSearchFieldString returns it
				// unchanged and this fields string is ignored.
				_defaultBasicSearch = parseSearchFieldString(fields);
			}

			return new LegacyBasicQuery(searchString, _factory, bestBetTriggerSet);

		} catch (Exception e) {
			string message = Global.DescribeFuncForError(e, "PTSearchRequest.CreateBasicQuery", "searchString", searchString, "fields",
					fields);
			logger.Warn(e, message);
			throw XPException.GetInstance(message, e);
		}
	    }

		/*
		 * parses a comma separated list of property fields ("PT<id>" with an optional "[weight]")
		 * returns a weighted field list, or null if no field could be parsed
		 */
	    private IPTSWeightedFieldList parseSearchFieldString(string searchFields) {
			// When fields were already parsed, the stored list is returned and kept.
			if(_defaultBasicSearch !=null && _defaultBasicSearch.getSize()>0){
				// Returning the stored list means later field strings have no effect until
				// CreateBasicQuery clears it.
				return _defaultBasicSearch;
			}

			IPTSPortalCollection portalCollection = _factory.PortalCollection();
			IPTSWeightedFieldList wfl = _factory.createWeightedFieldList();
			int matchCount = 0;
			logger.Info("LegacySearchRequest.parseSearchFieldString(): parsing string <" + searchFields + ">");
			// Tokens are split on commas; for "PT105[2.5],PT110" the first token gets weight 2.5
			// and the second the default 1.0.
			XPStringTokenizer tokenizer = new XPStringTokenizer(searchFields, ",", false);
			while (tokenizer.HasMoreTokens()) {
				string weightedField = tokenizer.GetNextToken();
				logger.Debug("LegacySearchRequest.parseSearchFieldString(): parsed weightedField <" + weightedField + ">");
				int openingBracket = XPStringUtility.IndexOf(weightedField, '[');
				int closingBracket = XPStringUtility.LastIndexOf(weightedField, ']');
				string field = weightedField;
				float weight = 1.0f;
				bool bSkip = false;
				if (openingBracket == -1) {
					field = weightedField; // no weight supplied
				} else {
					// An opening bracket without a closing one marks the token to be skipped, and
					// it is logged as a malformed weight.
					if (closingBracket == -1) {
						logger.Warn("LegacySearchRequest.parseSearchFieldString(): malformed field weight <" + XPStringUtility.Substring(weightedField, openingBracket) + ">");
						bSkip = true;
					} else {
						field = XPStringUtility.Substring(weightedField, 0, openingBracket);
						logger.Debug("LegacySearchRequest.parseSearchFieldString(): parsed field <" + field + ">");
						string weightString = XPStringUtility.Substring(weightedField, openingBracket + 1, closingBracket);
						logger.Debug("LegacySearchRequest.parseSearchFieldString(): parsed weight <" + weightString + ">");
						// A weight that cannot be converted is not caught here and fails the whole
						// CreateBasicQuery call.
						weight = XPConvert.ToFloat(weightString);
					}
				}
				
				// A field name must start with "PT" and have at least one more character; shorter
				// or other names are logged and left out.
				if (!XPStringUtility.StartsWith(field, "PT") || field.Length < 3) {
					logger.Warn("LegacySearchRequest.parseSearchFieldString(): malformed field name <" + field + ">");
				} else if (!bSkip) {
					int propID = 0;
					try {
						propID = XPConvert.ToInteger(XPStringUtility.Substring(field, 2));
					} catch (XPException) {
						logger.Warn("LegacySearchRequest.parseSearchFieldString(): malformed field name <" + field + ">");
					}
					// Property ID 0 is never added, so a token like "PT0" is dropped without a
					// warning.
					if (0 != propID) {
						wfl.addField(portalCollection.Property(propID), weight	);
						matchCount++;
					}
				}
			}
			
			// Returns null rather than an empty list, so InternalDoSearch sends no default fields.
			if (0 == matchCount) {	
				return null;
			}
			return wfl;
		}

		public virtual IPTSearchQuery CreateAdvancedQuery(IPTFilter filter) {
			
			try {
				//Advanced search by default (although not by default in query object)
				if (null == _searchQueryType) {
					// Only fills the query type when no earlier call or setting has chosen one.
					_searchQueryType = SEARCH_QUERY_TYPE_ADVANCED;
				}

				// The filter is passed on as given; any construction error is wrapped by the catch
				// below.
				return new LegacyAdvancedQuery(filter, _factory);
		
			} catch (Exception e) {
				string message = Global.DescribeFuncForError(e, "PTSearchRequest.CreateAdvancedQuery", "filter", filter);
				logger.Warn(e, message);
				throw XPException.GetInstance(message, e);
			}
		}

		
	}//end CPTSearchRequest

} //end search package
