using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search.ptapps;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.search
{
	/// <summary> This file contains all the subclasses of AInternalField used for specific fields.</summary>

	/// <summary> Used for the Portal AD best bets special field.</summary>
	public class IsBestBetField:AInternalField
	{
		public static readonly System.String FIELD_NAME;
		public const string BEST_BET_TAG = "bestbet";
		
		/// <summary>
		/// Boolean field derived from the document's tags; it names no index field of its own.
		/// </summary>
		public IsBestBetField():base(FIELD_NAME, false, true, com.dalrilia.server.search.PTSFieldType.BOOLEAN)
		{
		}

		public override bool getBooleanValue(ISearchDoc doc, ISearchQueryResponse response)
		{
			string[] tags=doc.GetTags();
			// A document with no tags, or an empty tag array, is never a best bet.
			if (tags == null || 0 == tags.Length)
			{
				return false;
			}
			for (int i = 0; i < tags.Length; i++)
			{
				// Exact, case-sensitive match; any one matching tag is enough, and later tags are
				// not checked.
				if (tags[i].Equals(BEST_BET_TAG))
				{
					return true;
				}
			}
			return false;
		}
		
		static IsBestBetField()
		{
			FIELD_NAME = "com.dalrilia.isBestBet";
		}
	}
	
	/// <summary> Used for generic string-type fields that have text- and analysis-versions and no language variants.
	/// This is, all ordinary Portal AD fields, such as title and URL.
	/// 
	/// Note that for Portal AD documents, the analysis version of the field doesn't have 
	/// a "_t" on the end; the text version does, and the analysis version is searchable
	/// only by the field name (e.g., "title", not "titlet").
	/// </summary>
	public class OrdinaryStringField:AInternalField
	{
		/// <summary> Concrete subclasses -must- set this string in the constructor.</summary>
		protected string _fieldName;
		
		/// <summary> Constructor for subclasses to call</summary>
		public OrdinaryStringField(string printableName, string fieldName):base(printableName, true, true, com.dalrilia.server.search.PTSFieldType.STRING)
		{
			/* Concrete subclasses -must- set the _fieldName string in their constructor */
			if (fieldName == null || 0 == fieldName.Length)
			{
				// An empty name would make every lookup below miss, so construction is refused
				// instead.
				PTSearchHelper.ThrowException(new PTSException("Internal error in OrdinaryStringField constructor: fieldName is null or empty", -2147467259), logger);
			}
			_fieldName = fieldName;
		}
		
		public override string getPrimaryTextQueryFieldName(string language)
		{
			return (_fieldName);
		}
		
		public override bool getValueExists(ISearchDoc doc, ISearchQueryResponse response, string language)
		{
			// Presence is checked only on the base field name, and language is ignored.
			return (doc.FieldExists(_fieldName));
		}
		
		public override string getStringValue(ISearchDoc doc, ISearchQueryResponse response, string language)
		{
			if (!doc.FieldExists(_fieldName))
			{
				// A missing field raises an error rather than returning null, so callers should
				// check getValueExists first.
				PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
			}
			return (doc.GetField(_fieldName));
		}
		public override bool supportsAnalysis()
		{
			return true;
		}
		public override ISearchGroupingAnalysis getAnalysis(ISearchService okSearch, int maxGroups)
		{
			// Grouping runs on the bare field name, which is the analysis version of the field.
			ISearchGroupingAnalysis analysis = okSearch.CreateRollupAnalysis(_fieldName, maxGroups);
			analysis.SetAllowSearchTokens(true);
			return analysis;
		}
		
		private static readonly OpenLogger logger;
		static OrdinaryStringField()
		{
			logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(OrdinaryStringField));
		}
	}
	
	/// <summary> Used for generic string-type fields that have text- and analysis-versions, and
	/// language variants.
	/// This is, all ordinary editorial metadata fields and keywords.
	/// 
	/// Note that for Portal AD documents, the analysis version of the field doesn't have 
	/// a "_t" on the end; the text version does, and the analysis version is searchable
	/// only by the field name (e.g., "author", not "auhort_t").
	/// </summary>
	public class LocalizedStringField:OrdinaryStringField
	{
		/// <summary>
		/// Reuses the base getValueExists, which checks only the unlocalized field. A document with
		/// only a language variant reports no value even though getStringValue could read it.
		/// </summary>
		public LocalizedStringField(string printableName, string fieldName):base(printableName, fieldName)
		{
		}
		
		public override string getSecondaryTextQueryFieldName(string language)
		{
			// With no language there is no variant to search, so null means no secondary field.
			if (language == null || language.Length == 0)
			{
				return (null);
			}
			else
			{
				// For example, "author" with language "de" gives "author_de".
				return (_fieldName + "_" + language);
			}
		}
		
		public override string getSecondaryReturnedTextFieldName(string language)
		{
			return (getSecondaryTextQueryFieldName(language));
		}
		
		/* Note that we actually rely on the superclass's getValueExists() implementation */
		public override string getStringValue(ISearchDoc doc, ISearchQueryResponse response, string language)
		{
			if (language != null && language.Length > 0)
			{
				// Try the language variant first. If it is absent, fall back to the unlocalized
				// field, and raise an error only when neither exists.
				string fieldName = _fieldName + "_" + language;
				if (doc.FieldExists(fieldName))
				{
					return (doc.GetField(fieldName));
				}
			}
			if (!doc.FieldExists(_fieldName))
			{
				PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
			}
			return (doc.GetField(_fieldName));
		}
		
		private static readonly OpenLogger logger;
		static LocalizedStringField()
		{
			logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(LocalizedStringField));
		}
	}
	
	/// <summary> Used for generic string-type fields that have only 1 version of the field.
	/// No text-version of the field exists, and no analysis is defined on the field.
	/// This is, all ordinary Portal AD URL fields, such as linkURL, imageURL, etc.
	/// </summary>
	public class NonsearchableStringField:AInternalField
	{
		/// <summary> Concrete subclasses -must- set this string in the constructor</summary>
		private string _fieldName;
		
		/// <summary> Constructor for subclasses to call</summary>
		public NonsearchableStringField(string printableName, string fieldName):base(printableName, false, true, com.dalrilia.server.search.PTSFieldType.STRING)
		{
			/* Concrete subclasses -must- set the _fieldName string in their constructor */
			if (fieldName == null || 0 == fieldName.Length)
			{
				PTSearchHelper.ThrowException(new PTSException("Internal error in NonsearchableStringField constructor: fieldName is null or empty", -2147467259), logger);
			}
			_fieldName = fieldName;
		}
		
		/// <summary>
		/// This type has only a returned field and no query field name, so it can be displayed but
		/// not searched.
		/// </summary>
		public override string getPrimaryReturnedTextFieldName(string language)
		{
			return (_fieldName);
		}
		
		public override bool getValueExists(ISearchDoc doc, ISearchQueryResponse response, string language)
		{
			return (doc.FieldExists(_fieldName));
		}
		
		public override string getStringValue(ISearchDoc doc, ISearchQueryResponse response, string language)
		{
			if (!doc.FieldExists(_fieldName))
			{
				PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
			}
			return (doc.GetField(_fieldName));
		}
		
		private static readonly OpenLogger logger;
		static NonsearchableStringField()
		{
			logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(NonsearchableStringField));
		}
	}
	
	/// <summary> This class holds information on the system field object type, a derived field that exists only for
	/// the PTS client.  In the case of Portal AD documents, we have to look at the PT56 field to see what type we've got.
	/// </summary>
	public class ObjectTypeField:AInternalField
	{
		public ObjectTypeField():base("com.dalrilia.objectType", false, true, com.dalrilia.server.search.PTSFieldType.STRING)
		{
		}
		
		public override string getPrimaryReturnedTextFieldName(string language)
		{
			/* for all documents to get the app, and for Portal AD docs to get the type */
			return ("PT56");
		}
		public override string getSecondaryReturnedTextFieldName(string language)
		{
			/* only for Collab to get the type of the document */
			return ("collab_type");
		}
		public override string getStringValue(ISearchDoc doc, ISearchQueryResponse response, string language)
		{
			string outVal = null;
			// The application value decides how the type string is built. Each branch below reads
			// a different raw field.
			string app = ApplicationField.getApplicationFieldValue(doc, response, _printableName, logger);
			/*
			application=ADPortal: why is this here and also in ApplicationField? Some clients were using the value of
			 this field for an issue you can learn about by reading the PTS external requirements.
			*/
			if (app.Equals(PTSConstants.PORTAL_PREFIX))
			{
				/* place it in the document by -object id- to make it easy to look by object type ID */
				string objType = doc.GetField("PT56");
				// Checked before Equals below, so an empty PT56 raises an error instead of
				// building a prefix with nothing after the dot.
				if (objType == null || 0 == objType.Length)
				{
					PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
				}
				// These two object type IDs get the KD prefix and all others get the AD prefix,
				// giving a value like prefix + "." + ID.
				if (objType.Equals(XPConvert.ToString(18)) || objType.Equals(XPConvert.ToString(17)))
				{
					outVal = PTSConstants.PORTAL_KD_PREFIX + "." + objType;
				}
				else
				{
					outVal = PTSConstants.PORTAL_AD_PREFIX + "." + objType;
				}
			}
			else if (app.Equals(PTSConstants.COLLAB_PREFIX))
			{
				/* the 'collab_type' field is only available when searching Collab, and it's not required
				for Collab documents, because it is always assumed to be 'file' for now.
				*/
				string collabType = doc.GetField("collab_type");
				// Although the comment above says the field is not required, an empty or missing
				// collab_type raises an error here.
				if (collabType == null || 0 == collabType.Length)
				{
					PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
				}
				// For example, the Collab prefix with a type of "file" gives prefix + ".file".
				outVal = PTSConstants.COLLAB_PREFIX + "." + collabType;
			}
			else if (app.Equals(PTSConstants.CONTENT_PREFIX))
			{
				/* the Collaboration Service returns us the 'content_items' string for the Content Repository */
				outVal = PTSConstants.TYPE_CONTENT_ITEMS;
			}
			
			// An application value matching none of the branches leaves outVal null and ends in an
			// error, never a null return.
			if (null == outVal)
			{
				PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
			}
			return (outVal);
		}
		
		private static readonly OpenLogger logger;
		static ObjectTypeField()
		{
			logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(ObjectTypeField));
		}
	}
	
	/// <summary> Used for instances of dates of kinds other than 'ordinary' Portal AD dates.
	/// 
	/// Note that you could conceivably have a subclass for -other- kinds of queryable
	/// dates (for sorting, grouping, comparison, etc.) and mix in PTSFieldSortable, etc.
	/// There's no need to introduce a subclass explicitly to hold special getDateValue()
	/// implementations, unless it's to tell people whether those dates are in UTC; so
	/// we define the 'isUTC()' method here, too.  This class replaces the ptsdoc_dates
	/// XMLs for fields in a PT Search index.
	/// </summary>
	public class OrdinaryDateField:AInternalField
	{
		/* Concrete subclasses -must- -set/append+modify- this in constructor (see OrdinaryStringField) */
		private string _fieldName;
		
		/* Concrete subclasses -must- -set/append+modify- this in constructor (see OrdinaryStringField) */
		private bool _isUTC;
		
		/// <summary> Constructor for subclasses to call</summary>
		public OrdinaryDateField(string printableName, string fieldName, bool isUTC):base(printableName, true, true, com.dalrilia.server.search.PTSFieldType.DATETIME)
		{
			/* Concrete subclasses -must- set the _fieldName string in their constructor */
			if (fieldName == null || 0 == fieldName.Length)
			{
				PTSearchHelper.ThrowException(new PTSException("Internal error in OrdinaryDateField constructor: fieldName is null or empty", -2147467259), logger);
			}
			_fieldName = fieldName;
			/* Concrete subclasses represent -specific fields-! Be careful when using this */
			_isUTC = isUTC;
		}
		
		public override string getNumericQueryFieldName()
		{
			return (_fieldName);
		}
		
		/* Given our built-in knowledge of how PT Search stores its dates, pass this off to a helper routine */
		public override XPDateTime getXPDateTimeValue(ISearchDoc doc, ISearchQueryResponse response)
		{
			// The value is stored as minutes from a fixed epoch as a float. The time zone argument
			// chooses UTC (null) or the local zone.
			float millenniumMinutes = doc.GetNumericField(_fieldName);
			if (_isUTC)
			{
				return (PTSearchHelper.MilleniumMinutesToXPDateTime(millenniumMinutes, null));
			}
			else
			{
				return (PTSearchHelper.MilleniumMinutesToXPDateTime(millenniumMinutes, new XPTimeZone()));
			}
		}
		public override double getDoubleValue(ISearchDoc doc, ISearchQueryResponse response)
		{
			// Raw numeric minutes are returned unconverted, so sorting and comparison work on the
			// stored number.
			if (!doc.FieldIsNumeric(_fieldName))
			{
				PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
			}
			return doc.GetNumericField(_fieldName);
		}
		
		public virtual bool isUTC()
		{
			return _isUTC;
		}
		
		private static readonly OpenLogger logger;
		static OrdinaryDateField()
		{
			logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(OrdinaryDateField));
		}
	}
	
	/// <summary> Used for float numeric fields (the majority of numeric search fields are ints, so see
	/// also OrdinaryIntField for that).
	/// </summary>
	public class OrdinaryFloatField:AInternalField
	{
		/// <summary> Concrete subclasses -must- set this string in the constructor</summary>
		private string _fieldName;
		
		/// <summary> Constructor for subclasses to call</summary>
		public OrdinaryFloatField(string printableName, string fieldName):base(printableName, true, true, com.dalrilia.server.search.PTSFieldType.FLOAT)
		{
			/* Concrete subclasses -must- set the _fieldName string in their constructor */
			if (fieldName == null || 0 == fieldName.Length)
			{
				PTSearchHelper.ThrowException(new PTSException("Internal error in OrdinaryFloatField constructor: fieldName is null or empty", -2147467259), logger);
			}
			_fieldName = fieldName;
		}
		
		public override string getNumericQueryFieldName()
		{
			return (_fieldName);
		}
		
		public override double getDoubleValue(ISearchDoc doc, ISearchQueryResponse response)
		{
			// Checks that the field is numeric, not merely present, so a text value in this field
			// counts as missing.
			if (!doc.FieldIsNumeric(_fieldName))
			{
				PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
			}
			return doc.GetNumericField(_fieldName);
		}
		
		private static readonly OpenLogger logger;
		static OrdinaryFloatField()
		{
			logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(OrdinaryFloatField));
		}
	}
	
	/// <summary> Used for int numeric fields (the majority of numeric search fields in Portal AD documents).
	/// 
	/// Note that this field assumes that the analyzed version of the field has no "t" on the end.
	/// </summary>
	public class OrdinaryIntField:AInternalField
	{
		/// <summary> Concrete subclasses -must- set this string in the constructor</summary>
		private string _fieldName;
		
		/// <summary> Some numeric fields have a string representation of their number in the index.  Concrete subclasses
		/// -must- set this to true or false in the constructor appropriately.
		/// </summary>
		private bool _hasTextVersion;
		
		/// <summary> Constructor for subclasses to call</summary>
		public OrdinaryIntField(string printableName, string fieldName, bool hasTextVersion):base(printableName, true, true, com.dalrilia.server.search.PTSFieldType.INT)
		{
			/* Concrete subclasses -must- set the _fieldName string in their constructor */
			if (fieldName == null || 0 == fieldName.Length)
			{
				PTSearchHelper.ThrowException(new PTSException("Internal error in OrdinaryIntField constructor: fieldName is null or empty", -2147467259), logger);
			}
			_fieldName = fieldName;
			_hasTextVersion = hasTextVersion;
		}
		
		public override string getNumericQueryFieldName()
		{
			return (_fieldName);
		}
		
		/// <summary>
		/// With a text version, text queries go to the name plus "t", for example "size" gives
		/// "sizet"; otherwise the base class default is used.
		/// </summary>
		public override string getPrimaryTextQueryFieldName(string language)
		{
			if (_hasTextVersion)
			{
				return (_fieldName + "t");
			}
			else
			{
				return (base.getPrimaryTextQueryFieldName(language));
			}
		}
		
		public override int getIntValue(ISearchDoc doc, ISearchQueryResponse response)
		{
			if (!doc.FieldIsNumeric(_fieldName))
			{
				PTSearchHelper.ThrowException(new PTSNoFieldValueException(_printableName), logger);
			}
			// Same rule as the float field: a non-numeric value raises an error instead of
			// returning 0.
			return (XPConvert.ToInteger(doc.GetInt32NumericField(_fieldName)));
		}
		
		private static readonly OpenLogger logger;
		static OrdinaryIntField()
		{
			logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(OrdinaryIntField));
		}
	}
}
