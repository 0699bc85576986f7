/*
 * Maps document property IDs to lists of field names and uses those lists to turn a connected
 * document's named field values into typed property values. The local map is keyed by property ID;
 * an optional parent map, whose property IDs are copied in during Initialize, supplies field names
 * on demand for properties the local map did not match. MapFields upper-cases both sides before
 * matching and converts each value to the target property's type, trying several date formats for
 * dates. The same map can be persisted to a property bag through Serialize, or moved through
 * migration elements as a global map (Export/Import) or a local map
 * (ExportLocalMap/ImportLocalMap). Initialize must run once before mapping, because it sets the
 * session, the property manager and the type cache.
 */
using System;

using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.properties
{
	/// <summary>
	/// Public methods wrap any exception by logging a warning and rethrowing it as an XPException
	/// whose message is built by Global.DescribeFuncForError, so callers see XPException whatever
	/// the underlying failure was.
	/// </summary>
	public class PTPropertyMap : PTBaseObject, IPTPropertyMap, IPTMigratable, IPTUnknown
	{
		/// <summary>
		/// Used only as the initial capacity of the local map; it does not limit how many
		/// properties can be mapped.
		/// </summary>
		private const int PT_LARGEST_REASONABLE_NUMBER_OF_PROPERTIES = 4999;
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Property, typeof(PTPropertyMap));
		/// <summary>
		/// Local map from property ID to an XPArrayList of field-name strings, stored in the case
		/// the caller supplied; matching upper-cases them at lookup time.
		/// </summary>
		private XPHashtable m_mapPropertyMap;
		private bool m_bInitialized = false;
		private IPTSession m_spSession = null;
		private IPTObjectManager m_spPropertyManager = null;
		/// <summary>
		/// Kept parallel to typeNames: the same index gives the format style constant and the label
		/// used in debug logging.
		/// </summary>
		private static readonly int[] types = new int[] { XPDateFormat.SHORT, XPDateFormat.MEDIUM, XPDateFormat.LONG, XPDateFormat.FULL };
		private static readonly string[] typeNames = new string[] { "SHORT", "MEDIUM", "LONG", "FULL" };
		private IPTPropertyMap m_spParentMap = null;
		private bool m_bHaveParent = false;
		/// <summary>
		/// Parent property IDs copied in by Initialize; each value starts as an empty list and is
		/// replaced in MapFields by that property's upper-cased parent field names the first time
		/// they are fetched.
		/// </summary>
		private XPHashtable m_mapParentPropertyMap = null;
		private string m_strObjectUUID = "";
		private bool m_bUUIDInitialized = false;
		/// <summary>
		/// Property ID to value-type code, filled by GetValueType and created in Initialize;
		/// entries are never removed.
		/// </summary>
		private XPHashtable m_PropertyTypeCache;

		/// <summary>
		/// Written and read only by Serialize under the CLASSID key; it is independent of the
		/// constant returned by GetClassID.
		/// </summary>
		internal int m_lClassID = 0;

        public PTPropertyMap(com.dalrilia.server.impl.core.IInternalManagedObjectServerContext serverContext, com.dalrilia.server.impl.core.InternalSession session) : base(serverContext, session)
		{
			// The local map is created here rather than in Initialize, so the field-name getters
			// and setters work on a fresh object before Initialize has run.
			this.m_mapPropertyMap = new XPHashtable(PT_LARGEST_REASONABLE_NUMBER_OF_PROPERTIES);
		}

		public override int GetClassID()
		{
            try
            {
                return 40;
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.GetClassID");
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// Runs once per object: a second call throws, and GetMappedProperties and MapFields throw
		/// until it has completed, because they check m_bInitialized.
		/// </summary>
		public virtual void Initialize(IPTSession pSession, IPTPropertyMap spParentMap)
		{
            try
            {
                XPAssert.AssertArgumentNotNull("pSession should not be null", pSession);
                if (this.m_bInitialized)
                {
                    ThrowException("Property Map is already Initialized.", PT_RESULTCODES.PT_E_FAIL);
                }
                this.m_spSession = pSession;
                if (null == m_spSession)
                {
                    ThrowException("Not able to initialize property map due to an invalid session.", PT_RESULTCODES.PT_E_INVALIDARG);
                }

                // Get a pointer to the Parent Map, if any
                if (null != spParentMap)
                {
                    logger.Info("CPTPropertyMap::Initialize, we have a parent map.");
                    m_bHaveParent = true;
                    m_spParentMap = spParentMap;
                    // The parent must already be initialized, since its GetMappedProperties throws
                    // otherwise; row 0 of the returned array holds the parent's valid property
                    // IDs.
                    object[][] avGlobalIDs = ((object[][])(m_spParentMap.GetMappedProperties()));
                    int lGlobalSize = avGlobalIDs[0].Length;
                    // The parent cache is sized with 20% headroom over the parent's count; for 10
                    // parent properties, 10 * 1.2 = 12 is passed to GetPrimeLargerThan.
                    m_mapParentPropertyMap = new XPHashtable(Global.GetPrimeLargerThan(XPConvert.ToInteger(lGlobalSize * 1.2)));

                    // One empty list instance serves as the placeholder value for every parent
                    // key; MapFields never adds to it, and replaces an empty value with a new list
                    // when it fetches field names.
                    XPArrayList vecEmptyAL = new XPArrayList();
                    for (int i = 0; i < lGlobalSize; i++)
                    {
                        int lId = XPConvert.ToInteger(avGlobalIDs[0][i]);
                        m_mapParentPropertyMap.PutElement(lId, vecEmptyAL);
                    }
                    logger.Info("CPTPropertyMap::Initialize, there are " + lGlobalSize + " Properties in the Parent Map.");
                }
                else
                {
                    // we must be global.
                    this.m_bHaveParent = false;
                    logger.Info("CPTPropertyMap::Initialize, we don't have a parent map - we must be global.");
                }

                // Initialize
                this.m_spPropertyManager = this.m_spSession.GetProperties();
                // The type cache is created only here, so GetValueType, and therefore MapFields,
                // depends on Initialize having run.
                this.m_PropertyTypeCache = new XPHashtable();
                this.m_bInitialized = true;
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.Initialize", "pSession", pSession, "spParentMap", spParentMap);
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// Needs no prior Initialize; returns null when the property is not mapped, otherwise a
		/// one-row array whose row 0 copies the stored field names in their stored order.
		/// </summary>
		public virtual object[][] GetMappedFieldNames(int idProperty)
		{
            try
            {
                // Prepare the return arary
                bool bHasProperty = this.m_mapPropertyMap.ContainsKey(idProperty);
                if (!bHasProperty)
                {
                    return null;
                }
                XPArrayList pal = (XPArrayList)(this.m_mapPropertyMap.GetElement(idProperty));
                int nSize = pal.GetSize();

                object[][] safevarNames = new object[1][];
                for (int i = 0; i < 1; i++)
                {
                    safevarNames[i] = new object[nSize];
                }

                int j = 0;                for (int i = 0; i < nSize; i++)
                {
                    OpenCode.Assert(j < nSize);
                    string str = (string)(pal.GetElement(i));
                    safevarNames[0][j++] = str;
                }
                return safevarNames;
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.GetMappedFieldNames", "idProperty", idProperty);
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}
        		/// <summary>
        		/// Replaces the whole field-name list of the property rather than appending to it,
        		/// then marks the object dirty so the change is persisted.
        		/// </summary>
        		public virtual void SetMappedFieldNames(int idProperty, object[][] vSafeArrayFieldNames)
		{
            try
            {
                XPArrayList pal = new XPArrayList();

                bool bHasProperty = this.m_mapPropertyMap.ContainsKey(idProperty);
                if (!bHasProperty)
                {
                    // Add the mapping
                    this.MapProperty(idProperty);
                    bHasProperty = this.m_mapPropertyMap.ContainsKey(idProperty);
                    OpenCode.Assert(bHasProperty, "SetMappedFieldNames mapping error.");
                }

                // Only row 0 of the argument is read; each element must be a string, and an empty
                // row leaves the property mapped with no field names.
                int nSize = ((object[])(vSafeArrayFieldNames[0])).Length;
                for (int i = 0; i < nSize; i++)
                {
                    if (vSafeArrayFieldNames.Length != 0)
                    {
                        object obj = vSafeArrayFieldNames[0][i];
                        OpenCode.Assert(obj is string);
                        string bstrStr = (string)obj;

                        logger.Debug("CPTPropertyMap::put_MappedFieldNames, mapping Field name: " + bstrStr);

                        pal.Add(bstrStr);
                    }
                }

                // PutElement overwrites the list that MapProperty or an earlier call stored under
                // this ID.
                this.m_mapPropertyMap.PutElement(idProperty, pal);
                this.SetDirty(true);

                logger.Debug("CPTPropertyMap::put_MappedFieldNames, put " + nSize + " mappings for Property: " + idProperty);
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.SetMappedFieldNames", "idProperty", idProperty, "vSafeArrayFieldNames", vSafeArrayFieldNames);
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// Returns a one-row array of the mapped property IDs, leaving out any ID that
		/// PTPropertyManager no longer reports as valid.
		/// </summary>
		public virtual object GetMappedProperties()
		{
            try
            {
                if (!this.m_bInitialized)
                {
                    ThrowException("Property Map has not yet been initialized.", -2147205117);
                }
                // Prepare the return arary
                int nSize = this.m_mapPropertyMap.GetSize();
                logger.Info("CPTPropertyMap::get_MappedProperties, " + nSize + " mapped Properties in map.");

                XPArrayList pal = new XPArrayList();
                IXPEnumerator iter = m_mapPropertyMap.GetKeys();

                int j = 0;
                while (iter.MoveNext())
                {
                    OpenCode.Assert(j < nSize);
                    int nId = XPConvert.ToInteger(iter.GetCurrent());
                    // A stale ID stays in the table but is left out of the result, and the object
                    // is marked dirty so the next Store or export, which also skip invalid IDs,
                    // writes the map without it.
                    if (false == PTPropertyManager.IsValidProperty(this.GetInternalSession(), nId))
                    {
                        SetDirty(true);
                        continue;
                    }
                    pal.Add(nId);
                }

                object[][] safeArr = new object[1][];
                for (int i = 0; i < 1; i++)
                {
                    safeArr[i] = new object[pal.GetSize()];
                }

                for (int i = 0; i < pal.GetSize(); i++)
                {
                    safeArr[0][i] = pal.GetElement(i);
                }
                return safeArr;

            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.GetMappedProperties");
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// Throws PT_E_INVALIDARG, wrapped as an XPException by the catch below, when the ID is not
		/// mapped; removing an ID twice therefore fails the second time.
		/// </summary>
		public virtual void RemovePropertyFromMap(int idProperty)
		{
            try
            {
                bool bFound = this.m_mapPropertyMap.ContainsKey(idProperty);
                if (bFound)
                {
                    this.m_mapPropertyMap.RemoveElement(idProperty);
                    this.SetDirty(true);
                }
                else
                {
                    logger.Info("CPTPropertyMap::RemovePropertyFromMap, attempting to unmap a property that is not mapped, returning PT_RESULTCODES.PT_E_INVALIDARG");
                    ThrowException("idProperty " + idProperty + " is not a mapped property.", PT_RESULTCODES.PT_E_INVALIDARG);
                }
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.RemovePropertyFromMap", "idProperty", idProperty);
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}
        /// <summary>
        /// Empties both the local map and the parent cache; since only Initialize fills the parent
        /// cache, MapFields has no parent entries left to consult after this call.
        /// </summary>
        public virtual void Clear()
		{
            try
            {
                this.ClearMaps();
                this.SetDirty(true);
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.Clear");
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// safearrFields[0] holds field names and safearrFields[1] the values at the same indexes;
		/// the result is a two-row array of property IDs (row 0) and converted values (row 1), one
		/// column for each successful field-to-property mapping.
		/// </summary>
		public virtual object MapFields(object[][] safearrFields)
		{
            try
            {
                if (!this.m_bInitialized)
                {
                    ThrowException("Property Map has not yet been initialized.", -2147205117);
                }

                int nFields = ((object[])(safearrFields[0])).Length;
                logger.Debug("CPTPropertyMap::MapFields, number of fields available for maping: " + nFields + ".");

                // For each incoming field index, the property IDs that field maps to; a single
                // field can feed several properties, and a property can be fed by several fields.
                XPArrayList[] pmapPropIdsPerField = new XPArrayList[nFields];
                // Incoming names are upper-cased as keys, so matching is case-insensitive; if two
                // fields differ only in case, for example "Title" at index 0 and "TITLE" at index
                // 1, the later index overwrites the earlier and only index 1 receives mappings.
                XPHashtable mapIndexPerField = new XPHashtable(Global.GetPrimeLargerThan(XPConvert.ToInteger(nFields * 1.2)));                for (int i = 0; i < nFields; i++)
                {
                    pmapPropIdsPerField[i] = new XPArrayList();
                    object bstrField = safearrFields[0][i];
                    OpenCode.Assert(bstrField is string);
                    string field = (string)bstrField;
                    field = XPStringUtility.ToUpperCase(field);
                    mapIndexPerField.PutElement(field, i);
                }

                XPHashtable mapPropertiesWithMatches;
                // The table of locally matched properties is needed only to skip parent lookups,
                // so it gets a sized capacity only when there is a parent.
                if (m_bHaveParent)
                {
                    mapPropertiesWithMatches = new XPHashtable(Global.GetPrimeLargerThan(XPConvert.ToInteger(m_mapPropertyMap.GetSize() * 1.2)));
                }
                else
                {
                    mapPropertiesWithMatches = new XPHashtable();
                }

                int lCount = 0;

                IXPEnumerator fieldIter = m_mapPropertyMap.GetElements();
                IXPEnumerator propIdIter = m_mapPropertyMap.GetKeys();
                // The element and key enumerators of the same table are advanced together, so the
                // list and the property ID at each step belong to the same entry.
                while (fieldIter.MoveNext() && propIdIter.MoveNext())
                {
                    int nPropId = XPConvert.ToInteger(propIdIter.GetCurrent());
                    XPArrayList pal = (XPArrayList)fieldIter.GetCurrent();

                    bool bFoundMatchInLocalMap = false;

                    // Every stored field name of a local property is tried without a break, so one
                    // local property can map to several incoming fields.
                    for (int index = 0; index < pal.GetSize(); index++)
                    {
                        string field = (string)pal.GetElement(index);
                        field = XPStringUtility.ToUpperCase(field);
                        logger.Debug(Global.ReplaceTokens("PTPropertyMap::MapFields, checking to see if \"{0}\" might give us a mapping.", field));

                        bool bHasField = mapIndexPerField.ContainsKey(field);
                        if (bHasField)
                        {
                            int lIndex = XPConvert.ToInteger(mapIndexPerField.GetElement(field));
                            pmapPropIdsPerField[lIndex].Add(nPropId);
                            lCount++;
                            bFoundMatchInLocalMap = true;
                            logger.Debug("CPTPropertyMap::MapFields, found a maping for field name \"" + field + "\" to property " + nPropId + " from the local map.");
                        }
                    }

                    // Recording a property that matched locally stops the parent pass from mapping
                    // it a second time; a local property that matched nothing is still checked
                    // against the parent.
                    if (m_bHaveParent && bFoundMatchInLocalMap)
                    {
                        // this Property was checked, no need to check the global map
                        mapPropertiesWithMatches.PutElement(nPropId, null);
                    }
                }

                logger.Info("CPTPropertyMap::MapFields, mapped " + lCount + " fields from the local map.");

                // The parent pass looks at parent properties that have no local match, fetches
                // their field names on first use, and maps each one to at most one incoming field.
                if (m_bHaveParent)
                {
                    fieldIter = m_mapParentPropertyMap.GetElements();
                    propIdIter = m_mapParentPropertyMap.GetKeys();
                    XPHashtable mapNewProperties = new XPHashtable();

                    while (fieldIter.MoveNext() && propIdIter.MoveNext())
                    {
                        int nPropId = XPConvert.ToInteger(propIdIter.GetCurrent());
                        XPArrayList pal = (XPArrayList)fieldIter.GetCurrent();

                        logger.Debug("CPTPropertyMap::MapFields, checking to see if there might be a mapping for " + nPropId + " in the global map.");

                        bool bFoundProp = mapPropertiesWithMatches.ContainsKey(nPropId);
                        if (false == bFoundProp)
                        {

                            // it's null when in the stub document
                            if (null == pal || 0 == pal.GetSize())
                            {
                                // it's not mapped so get those fields
                                pal = new XPArrayList();
                                // A parent property whose cached list is empty has its field names
                                // fetched from the parent map and stored upper-cased, so later
                                // matches compare against the upper-cased incoming names directly.
                                object[][] safevarrGlobalFields = m_spParentMap.GetMappedFieldNames(nPropId);
                                if (null != safevarrGlobalFields)
                                {
                                    for (int index = 0; index < ((object[])safevarrGlobalFields[0]).Length; index++)
                                    {
                                        object bstrGlobalField = safevarrGlobalFields[0][index];
                                        OpenCode.Assert(bstrGlobalField is string);
                                        string field = (string)bstrGlobalField;
                                        string upper = field;
                                        upper = XPStringUtility.ToUpperCase(upper);
                                        pal.Add(upper);
                                    }
                                    // New field lists are collected in a separate table and copied
                                    // into the parent cache after the enumeration ends, so the
                                    // table being enumerated is not changed inside its own loop.
                                    mapNewProperties.PutElement(nPropId, pal);
                                }
                            }


                            // The break below stops at the first matching field, so a parent
                            // property gets at most one incoming field, unlike the local pass
                            // above.
                            for (int index = 0; index < pal.GetSize(); index++)
                            {
                                string field = (string)pal.GetElement(index);

                                logger.Debug("CPTPropertyMap::MapFields, checking to see if \"" + field + "\" (from the Parent Map) might give us a mapping.");

                                bool bHasField = mapIndexPerField.ContainsKey(field);
                                if (bHasField)
                                {
                                    int lIndex = XPConvert.ToInteger(mapIndexPerField.GetElement(field));
                                    pmapPropIdsPerField[lIndex].Add(nPropId);
                                    lCount++;
                                    logger.Debug("CPTPropertyMap::MapFields, found a maping for field name \"" + field + "\" to property " + nPropId + " from the Parent Map.");
                                    break;
                                }
                            }
                        }
                    }
                    IXPEnumerator iter = mapNewProperties.GetKeys();
                    while (iter.MoveNext())
                    {
                        object obj = iter.GetCurrent();
                        this.m_mapParentPropertyMap.PutElement(obj, mapNewProperties.GetElement(obj));
                    }
                }

                logger.Info("CPTPropertyMap::MapFields, mapped " + lCount + " fields from the local and global maps.");

                // Create the return arrays...
                XPArrayList pvecFields = new XPArrayList();
                XPArrayList pvecValues = new XPArrayList();

                // Builds the parallel output lists field by field, in incoming-field order and
                // then in the order the mappings were found for each field.
                int nInserts = 0;
                for (int i = 0; i < nFields; i++)
                {

                    object obj;
                    obj = safearrFields[1][i];

                    // A null incoming value is reported to the job log and skipped for every
                    // property mapped to that field.
                    if (null == obj)
                    {
                        GetInternalSession().JobLogMsg(2, "Error in property mapping: Field, '" + safearrFields[0][i] + "', gathered from connected document contained null value.");
                        continue;
                    }

                    int lMaps = pmapPropIdsPerField[i].GetSize();
                    for (int j = 0; j < lMaps; j++)
                    {
                        int nPropId = XPConvert.ToInteger(pmapPropIdsPerField[i].GetElement(j));
                        object vPropId = nPropId;
                        // GetValueType caches the type per property, so a property that several
                        // fields map to is opened only once.
                        int nType = this.GetValueType(nPropId);
                        // A type of 0 is treated as a missing property: the pair is skipped and
                        // nothing is added to the output.
                        if (0 == nType)
                        {
                            logger.Info("CPTPropertyMap::MapFields, Property we are mapping to is missing- skipping this mapping and continuing.");
                        }
                        else
                        {
                            // Only type codes 3, 5, 7 and 8 are expected; the switch converts them
                            // to integer, double, date and string, and any other code leaves the
                            // value unconverted.
                            OpenCode.Assert(8 == nType || 5 == nType || 7 == nType || 3 == nType, "Invalid type: " + nType);
                            string strConvert = null; // for logging purposes;
                            try
                            {
                                switch (nType)
                                {
                                    case 3:
                                        strConvert = "Integer";
                                        obj = XPConvert.ToInteger(obj);
                                        break;
                                    case 5:
                                        strConvert = "Double";
                                        obj = XPConvert.ToDouble(obj);
                                        break;
                                    case 7:
                                        strConvert = "Date";
                                        XPDateTime dt = null;

                                        // A combined date-and-time parse is tried first; only when
                                        // it yields null is a date-only parse tried.
                                        dt = ParseDateTime(obj);
                                        if (null == dt)
                                        {
                                            dt = ParseDate(obj);
                                        }
                                        obj = dt;

                                        break;
                                    case 8:
                                        strConvert = "String";
                                        obj = XPConvert.ToString(obj);
                                        break;
                                    default:
                                        break;
                                }
                                // We haven't gotten an exception, so we got it right;
                                strConvert = null;
                            }
                            catch (Exception e)
                            {
                                // A failed conversion is logged with the type name that was being
                                // attempted, and only this field-to-property pair is dropped; the
                                // remaining mappings continue.
                                LogMappingError((string)safearrFields[0][i], strConvert, obj, nPropId, e);
                                continue;
                            }
                            // A conversion that produces null, such as a date no format accepted,
                            // is logged and left out of the result.
                            if (null == obj)
                            {
                                LogMappingError((string)safearrFields[0][i], strConvert, obj, nPropId, null);
                            }
                            else
                            {
                                pvecFields.Add(vPropId);
                                pvecValues.Add(obj);
                                logger.Debug("CPTPropertyMap::MapFields, successfully mapped a Field value to the Dalrilia Property with ID: " + nPropId + ", will be the " + nInserts + "th Property");
                                nInserts++;
                            }
                        }
                    }
                }

                // Rows 0 and 1 of the result stay aligned: column i holds a property ID and the
                // value converted for it.
                int nElements = pvecFields.GetSize();
                object[][] safearrReturn = new object[2][];
                for (int i = 0; i < 2; i++)
                {
                    safearrReturn[i] = new object[nElements];
                }
                for (int i = 0; i < nElements; i++)
                {
                    safearrReturn[0][i] = pvecFields.GetElement(i);
                    safearrReturn[1][i] = pvecValues.GetElement(i);
                }
                return safearrReturn;
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.MapFields", "safearrFields", safearrFields);
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// Writes a single job-log line at level 2 describing a failed field-to-property
		/// conversion; a null type name becomes "Unknown Type" and a null value prints as "null".
		/// </summary>
		public virtual void LogMappingError(string FieldName, string strConvert, object vValue, int id, Exception e)
		{
			if (null == strConvert)
			{
				strConvert = "Unknown Type";
			}
			if (null == vValue)
			{
				vValue = "null";
			}

            // Turning the value into text is only for the message, so any failure here is ignored
            // and the message keeps the bare type name.
            try
            {
                strConvert = Global.ReplaceTokens("Value: {0} to {1}", XPConvert.ToString(vValue), strConvert);
            }
            catch (Exception)
            {
                // swallow it, we are just doing the convert for display.
            }
			String strMsg = "Error in mapping property ID (" + id + ") to field name, '" + FieldName + "', unsuccessful conversion of format: " + strConvert;
            if (null != e)
            {
                strMsg = strMsg + " " + e.Message;
            }
			GetInternalSession().JobLogMsg(2, strMsg);
		}

		/// <summary>
		/// Writes only the map section into the caller's element, marked local by ISGLOBAL 0,
		/// without the BASE block that Export adds.
		/// </summary>
		public virtual void ExportLocalMap(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag)
		{
            try
            {
                lock (GetSynchronizeLock())
                {
                    IPTMigrationElement spME = pMigrationElement;
                    IXPPropertyBag spMigrationConfigBag = pMigrationConfigBag;

                    // The config bag is cloned before ISGLOBAL is written, so the caller's bag is
                    // left unchanged.
                    IXPPropertyBag spLocalBag = spMigrationConfigBag.Clone();
                    spLocalBag.Write("ISGLOBAL", 0);

                    InternalExport(spME, spLocalBag);
                }
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.ExportLocalMap", "pMigrationElement", pMigrationElement, "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// Clears both maps before importing, so the imported local map replaces any existing
		/// content; the global Import does not clear first.
		/// </summary>
		public virtual void ImportLocalMap(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag)
		{
            try
            {
                lock (GetSynchronizeLock())
                {
                    IPTMigrationElement spME = pMigrationElement;
                    this.ClearMaps();
                    IXPPropertyBag spMigrationConfigBag = pMigrationConfigBag;

                    IXPPropertyBag spLocalBag = spMigrationConfigBag.Clone();
                    spLocalBag.Write("ISGLOBAL", 0);

                    InternalImport(spME, spLocalBag);
                }
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.ImportLocalMap", "pMigrationElement", pMigrationElement, "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		public override int GetObjectClass()
		{
            try
            {
                return 0;
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.GetObjectClass");
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// Builds a new migration element: a BASE block with UUID, class ID 0 and a fixed name,
		/// followed by the map section written with ISGLOBAL set to 1.
		/// </summary>
		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
            try
            {
                lock (GetSynchronizeLock())
                {
                    IPTMigrationElement spPropertyMapME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
                    const bool bReadOnly = true;
                    string strName = "Global Document Property Map";
                    spPropertyMapME.BeginComplexElement("BASE", bReadOnly);
                    {
                        // RetrieveUUID takes the same synchronize lock that is already held here.
                        string strUUID = RetrieveUUID();
                        MigrationHelpers.PXSTRING_SAVE(spPropertyMapME, "UUID", strUUID);
                        spPropertyMapME.SetClassID(0);
                        MigrationHelpers.PXSTRING_SAVE(spPropertyMapME, "NAME", strName);
                    }
                    spPropertyMapME.EndComplexElement("BASE");
                    IXPPropertyBag pspMigrationConfigBag = pMigrationConfigBag;

                    IXPPropertyBag spRecordBag = pspMigrationConfigBag.Clone();
                    spRecordBag.Write("ISGLOBAL", 1);

                    this.InternalExport(spPropertyMapME, spRecordBag);

                    return spPropertyMapME;
                }
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.Export", "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// Reads the BASE block written by Export, then merges the global map section into the
		/// current map without clearing it first.
		/// </summary>
		public override void Import(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag)
		{
            try
            {
                lock (GetSynchronizeLock())
                {

                    IPTMigrationElement spME = pMigrationElement;
                    const bool bReadOnly = false;
                    spME.BeginComplexElement("BASE", bReadOnly);
                    {
                        // Marking the UUID as loaded stops RetrieveUUID from later asking the
                        // migration manager for one.
                        m_strObjectUUID = MigrationHelpers.PXSTRING_LOAD(spME, "UUID", m_strObjectUUID);
                        this.m_bUUIDInitialized = true;
                        // The persisted class ID must be 0, matching the value Export writes; any
                        // other value aborts the import.
                        if (0 != spME.GetClassID())
                        {
                            ThrowException("PTPropertyMap.Import(): ClassID of instantiated object does not match persisted value!", PT_RESULTCODES.PT_E_FAIL);
                        }
                    }
                    spME.EndComplexElement("BASE");

                    IXPPropertyBag pspMigrationConfigBag = pMigrationConfigBag;

                    IXPPropertyBag spRecordBag = pspMigrationConfigBag.Clone();
                    spRecordBag.Write("ISGLOBAL", 1);

                    this.InternalImport(spME, spRecordBag);
                }
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.Import", "pMigrationElement", pMigrationElement, "pMigrationConfigBag", pMigrationConfigBag);
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// Locks the object only when the lock state is 0, stores it, then always unlocks it.
		/// </summary>
		public override void StoreObject()
		{
            try
            {
                if (0 == GetLockState())
                {
                    LockObject();
                }
                Store();
                UnlockObject();
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.StoreObject");
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		public override void SetObjectUUID(string arg0)
		{
            try
            {
                throw ThrowException("Not implemented", PT_RESULTCODES.PT_E_NOTIMPL);
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.SetObjectUUID", "arg0", arg0);
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// The UUID is fetched lazily and cached by RetrieveUUID.
		/// </summary>
		public override string GetObjectUUID()
		{
            try
            {
                string strUUID = this.RetrieveUUID();
                return strUUID;
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.GetObjectUUID");
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

		/// <summary>
		/// Writes or reads the map sub-bags first and then the CLASSID value in the same bag, so
		/// both directions handle the same keys.
		/// </summary>
		public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
            try
            {
                if (bStoring)
                {
                    Store(spBag);
                }
                else
                {
                    Restore(spBag);
                }

                if (bStoring)
                {
                    PTBasePersist.PXINT_SAVE(spBag, "CLASSID", m_lClassID);
                }
                else
                {
                    m_lClassID = PTBasePersist.PXINT_LOAD(spBag, "CLASSID", m_lClassID);
                }
            }
            catch (Exception e)
            {
                string strMsg = Global.DescribeFuncForError(e, "PTPropertyMap.Serialize", "spBag", spBag, "bStoring", bStoring);
                logger.Warn(e, strMsg);
                throw XPException.GetInstance(strMsg, e);
            }
		}

        /// <summary>
        /// Attempts to return a XPDateTime based on interpreting vValue as a date-time.
        /// 
        /// Tries all combinations of date and time.
        /// Returns null if the string is not a valid date-time representation.
        /// </summary>
        /// <param name="vValue">A string date-time representation</param>
        private static XPDateTime ParseDateTime(Object vValue)
        {
            // Tries each date style against each time style, 4 × 4 = 16 combinations, and returns
            // the first parse that does not throw; returns null when none succeeds.
            XPDateFormat pDateFormatConverter;
            XPDateTime dt = null;
            for (int i = 0; i < types.Length; i++)
            {
                for (int j = 0; j < types.Length; j++)
                {
                    string sType = typeNames[i] + " " + typeNames[j];
                    try
                    {
                        logger.Debug("CPTPROPERTYMAP::MapFields, Trying " + sType + " for date = "
                            + XPConvert.ToString(vValue));

                        pDateFormatConverter = XPDateFormat.GetDateTimeInstance(types[i], types[j]);

                        logger.Debug("CPTPROPERTYMAP::MapFields, Trying " + sType + ", got format: "
                            + XPConvert.ToString(vValue));

                        // Only XPException is caught per attempt; any other exception leaves this
                        // method and is handled by the conversion catch in MapFields.
                        dt = pDateFormatConverter.Parse(XPConvert.ToString(vValue));
                        logger.Debug("CPTPROPERTYMAP::MapFields, Trying " + sType + ", got dt = " + dt);

                        // The inner loop stops on the first Parse that returns without throwing;
                        // if that result is null, the outer loop moves on to the next date style.
                        break;
                    }
                    catch (XPException e)
                    {
                        logger.Info("ERROR in " + sType + ": " + e);
                    }
                }
                if (null != dt)
                {
                    break;
                }
            }
            return dt;
        }
        
        /// <summary>
        /// Attempts to return a XPDateTime based on interpreting vValue as a date.
        /// 
        /// Tries SHORT, MEDIUM, LONG, FULL in that order.
        /// Returns null if the string is not a valid date representation.
        /// </summary>
        private static XPDateTime ParseDate(Object vValue)
        {
            // Tries the four date-only styles in the order SHORT, MEDIUM, LONG, FULL, using the
            // default locale, and returns the first successful parse or null.
            XPDateFormat pDateFormatConverter;
            XPDateTime dt = null;
            for (int i = 0; i < types.Length; i++)
            {
                try
                {
                    logger.Debug("CPTPROPERTYMAP::MapFields, Trying " + typeNames[i] + " for date = "
                        + XPConvert.ToString(vValue));

                    // The time zone argument is passed as null, as the code shows.
                    pDateFormatConverter = XPDateFormat.GetDateInstance(types[i], XPLocale.GetDefault(), (XPTimeZone)null);

                    logger.Debug("CPTPROPERTYMAP::MapFields, Trying " + typeNames[i] + ", got format: "
                        + XPConvert.ToString(vValue));

                    dt = pDateFormatConverter.Parse(XPConvert.ToString(vValue));
                    logger.Debug("CPTPROPERTYMAP::MapFields, Trying " + typeNames[i] + ", got dt = " + dt);

                    break;
                }
                catch (XPException e)
                {
                    logger.Info("ERROR in SHORT: " + e);
                }
                if (null != dt)
                {
                    break;
                }
            }
            return dt;
        }

		/// <summary>
		/// Used by Clear, ImportLocalMap and Restore; each table is checked for null because the
		/// parent cache exists only after Initialize has been given a parent.
		/// </summary>
		private void ClearMaps()
		{
            if (this.m_mapPropertyMap != null)
            {
                this.m_mapPropertyMap.Clear();
            }

            if (this.m_mapParentPropertyMap != null)
            {
                this.m_mapParentPropertyMap.Clear();
            }
		}

		/// <summary>
		/// Returns 0 after adding an empty field list for a new ID, and 1 when the ID is already
		/// mapped (after a failing assert); neither case touches an existing list.
		/// </summary>
		private int MapProperty(int idProperty)
		{
			if (this.m_mapPropertyMap.ContainsKey(idProperty))
			{
                OpenCode.Assert(false);
				logger.Info("CPTPropertyMap::MapProperty, trying to add a Property that is already in the map, returning PT_S_false");
				return 1;
			}
			// The existence check runs only after Initialize has set the property manager; before
			// that any ID is accepted.
			if (null != m_spPropertyManager)
			{
				IPTQueryResult spQueryResult = m_spPropertyManager.QuerySingleObject(idProperty);
				// A query that returns anything other than exactly one row is treated as a deleted
				// property and throws.
				if (spQueryResult.RowCount() != 1)
				{
					ThrowException("Can not include this property in the map because it has been deleted.", PT_RESULTCODES.PT_E_FAIL);
				}
			}
			XPArrayList pal = new XPArrayList();
			this.m_mapPropertyMap.PutElement(idProperty, pal);
			this.SetDirty(true);
			return 0;
		}

		/// <summary>
		/// Writes one sub-bag per valid property, named PROPERTYMAPSUBBAG_0, _1 and so on; the
		/// counter advances only for properties actually written, so the names have no gaps, which
		/// Restore relies on.
		/// </summary>
		private void Store(IXPPropertyBag spBagPropMap)
		{
			int nSubBag = 0;
			IXPEnumerator iter = m_mapPropertyMap.GetElements();
			IXPEnumerator keyIter = m_mapPropertyMap.GetKeys();

            while (iter.MoveNext() && keyIter.MoveNext())
			{
                int nPropId = XPConvert.ToInteger(keyIter.GetCurrent());
				XPArrayList pal = (XPArrayList)iter.GetCurrent();

				// Stale IDs are left out of the persisted data without being removed from the
				// in-memory map.
				if (false == PTPropertyManager.IsValidProperty(this.GetInternalSession(), nPropId))
				{
					logger.Info("CPTPropertyMap::Store, removed Property " + nPropId + " from the Property Map because it no inter exists.");
					continue;
				}

				int nSize = pal.GetSize();
				object[][] safeArr = new object[1][];
				for (int i = 0; i < 1; i++)
				{
					safeArr[i] = new object[nSize];
				}

                int j = 0;
                for (int i = 0; i < nSize; i++)
                {
					string field = (string) pal.GetElement(i);
					logger.Info("CPTPropertyMap::Store, storing Field name: " + field);
					OpenCode.Assert(j < nSize);
					safeArr[0][j] = field;
					j++;
				}

                IXPPropertyBag propBag = PortalObjectsFactory.CreatePropertyBag();
				PTBasePersist.PXARRAY2D_SAVE(propBag, "FIELDNAMES", safeArr);
				PTBasePersist.PXINT_SAVE(propBag, "PROPERTYID", nPropId);
                String strSubBagName = "PROPERTYMAPSUBBAG_" + nSubBag;
                nSubBag++;

				PTBasePersist.PXPROPERTYBAG_SAVE(spBagPropMap, strSubBagName, propBag);

				logger.Info("CPTPropertyMap::Store, successfully stored, as sub bag: " + strSubBagName + ", " + nSize + " Field name mappings for Property: " + nPropId);
			}
			logger.Info("CPTPropertyMap::Store, successfully stored mappings for " + nSubBag + " Properties");
		}

		/// <summary>
		/// Clears the maps and then reads sub-bags in order until the first missing name, re-adding
		/// each property through MapProperty and SetMappedFieldNames.
		/// </summary>
		private void Restore(IXPPropertyBag spMainBag)
		{
			this.ClearMaps();
			bool bLoadSuccess = true;
			int nSubBag = 0;
			// The increment also runs after the failing read, so three sub-bags (0–2) leave
			// nSubBag at 4 and the final log reports 4 - 1 = 3.
			for (; bLoadSuccess; nSubBag++)
			{
				String strSubBagName = "PROPERTYMAPSUBBAG_" + nSubBag;
				IXPPropertyBag spPropsBag = PTBasePersist.PXPROPERTYBAG_LOAD(spMainBag, strSubBagName, null);
				if (null == spPropsBag)
				{
					bLoadSuccess = false;
				}
				if (bLoadSuccess)
				{
					int nPropId = PTBasePersist.PXINT_LOAD(spPropsBag, "PROPERTYID", 0);
                    // The maps were just cleared, so MapProperty is expected to return 0 unless
                    // the bag repeats a property ID.
                    int nMappedProp = this.MapProperty(nPropId);
					OpenCode.Assert(0 == nMappedProp);
					object[][] safeArrFields = PTBasePersist.PXARRAY2D_LOAD(spPropsBag, "FIELDNAMES", null);
					OpenCode.Assert(null != safeArrFields);
					this.SetMappedFieldNames(nPropId, safeArrFields);
					logger.Debug("CPTPropertyMap::Restore, successfully restored mappings for Property: " + nPropId);
				}
			}
			logger.Info("CPTPropertyMap::Restore, successfully restored mappings for " + (nSubBag - 1) + " Properties");
		}

		/// <summary>
		/// Fetches the UUID from the migration manager only once, under the synchronize lock, and
		/// caches it; a null result throws, and the flag stays unset so the next call tries again.
		/// </summary>
		private string RetrieveUUID()
		{
            lock (GetSynchronizeLock())
            {
                // Retrieve the UUID
                if (false == this.m_bUUIDInitialized)
                {
                    this.m_strObjectUUID = PTMigrationManager.RetrieveObjectUUID(GetInternalSession(), 0, 2);
                    if (null == m_strObjectUUID)
                    {
                        ThrowException("PTPropertyMap.RetrieveUUID(): Could not obtain UUID for Global Property Map.", -2147205120);
                    }
                    this.m_bUUIDInitialized = true;
                }
                return this.m_strObjectUUID;
            }
		}

		/// <summary>
		/// Writes a PTGLOBALPROPERTYMAP or PTLOCALPROPERTYMAP section depending on ISGLOBAL in the
		/// config bag, holding one numbered element per valid property plus a count.
		/// </summary>
		private void InternalExport(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			const bool bReadOnly = true;
			bool bIsGlobal = (0 != PTBasePersist.PXINT_LOAD(spMigrationConfigBag, "ISGLOBAL", 0));
			string strPropertyMap;
			if (bIsGlobal)
			{
				strPropertyMap = "PTGLOBALPROPERTYMAP";
			}
			else
			{
				strPropertyMap = "PTLOCALPROPERTYMAP";
			}

			// The same section name must be used by InternalImport for the same ISGLOBAL value, or
			// the import finds no elements.
			spME.BeginComplexElement(strPropertyMap, bReadOnly);
			int nMaxPropIndex = 0;

			IXPEnumerator iter = m_mapPropertyMap.GetElements();
			IXPEnumerator keyIter = m_mapPropertyMap.GetKeys();
			while (iter.MoveNext() && keyIter.MoveNext())
			{
				XPArrayList pal = (XPArrayList)iter.GetCurrent();
			    int nPropId = XPConvert.ToInteger(keyIter.GetCurrent());
				if (false == PTPropertyManager.IsValidProperty(this.GetInternalSession(), nPropId))
				{
					logger.Info("PTPropertyMap.InternalExport() removed Property " + nPropId + " from the Property Map because it no inter exists.");
					continue;
				}

				int nSize = pal.GetSize();
				object[][] safeArr = new object[1][];
				for (int i = 0; i < 1; i++)
				{
					safeArr[i] = new object[nSize];
				}

				for (int i = 0; i < nSize; i++)
				{
					string field = (string) pal.GetElement(i);
					logger.Info("PTPropertyMap.InternalExport(), storing Field name: " + field);
					OpenCode.Assert(i < nSize);
					safeArr[0][i] = field;
				}

                // Element indexes advance only for written properties, so MAXPROPERTYINDEX equals
                // the number of elements and they are numbered 0 to count-1 with no gaps.
                String strElementName = "PTPROPERTYMAPELEMENT_" + nMaxPropIndex;
                nMaxPropIndex++;
				spME.BeginComplexElement(strElementName, bReadOnly);
				{
					// The property is saved as a migration object reference built from the
					// property ID, not as a bare integer.
					MigrationReference spPropertyReference = new MigrationReference();
					spPropertyReference.SetDependencyType(1);
					spPropertyReference.SetClassID(36);
					spPropertyReference.SetObjectID(nPropId);
					MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "PROPERTYID", spPropertyReference);
				}
				{
					string[] strIterSubKeys = { "NAME" };
					MigrationHelpers.PXARRAY2D_SAVE(spME, "FIELDNAMEARRAY", "FIELDNAME", strIterSubKeys, safeArr);
				}
				spME.EndComplexElement(strElementName);
			}
			MigrationHelpers.PXINT_SAVE(spME, "MAXPROPERTYINDEX", nMaxPropIndex);
			spME.EndComplexElement(strPropertyMap);
		}

		/// <summary>
		/// Reads the section written by InternalExport for the same ISGLOBAL value and sets each
		/// property's field names, merging with existing names when the section is global.
		/// </summary>
		private void InternalImport(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			const bool bReadOnly = false;
			bool bIsGlobal = (0 != PTBasePersist.PXINT_LOAD(spMigrationConfigBag, "ISGLOBAL", 0));
			string strPropertyMap;
			if (bIsGlobal)
			{
				strPropertyMap = "PTGLOBALPROPERTYMAP";
			}
			else
			{
				strPropertyMap = "PTLOCALPROPERTYMAP";
			}
			spME.BeginComplexElement(strPropertyMap, bReadOnly);
			int nMaxPropIndex = MigrationHelpers.PXINT_LOAD(spME, "MAXPROPERTYINDEX", 0);
			for (int nPropIndex = 0; nPropIndex < nMaxPropIndex; nPropIndex++)
			{
				string strElementName = "PTPROPERTYMAPELEMENT_" + nPropIndex;
				// Missing element indexes below MAXPROPERTYINDEX are skipped rather than treated
				// as the end of the data.
				if (spME.ChildElementExists(strElementName) == false)
				{
					continue;
				}
				spME.BeginComplexElement(strElementName, bReadOnly);
				MigrationReference spPropertyReference = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "PROPERTYID");
				int nPropId = spPropertyReference.GetObjectID();

				// A reference whose object ID is 0 is ignored, so that element adds nothing to the
				// map.
				if (0 != nPropId)
				{
					// An unmapped property is added first, and MapProperty throws if the property
					// no longer exists once Initialize has set the manager.
					if (null == m_mapPropertyMap.GetElement(nPropId))
					{
					    MapProperty(nPropId);
					}

					string[] strIterSubKeys = { "NAME" };
				    object[][] safeArr = MigrationHelpers.PXARRAY2D_LOAD(spME, "FIELDNAMEARRAY", "FIELDNAME", strIterSubKeys);

                    XPArrayList strVec;
				    if (null != safeArr)
					{
                        int nFields = safeArr[0].Length;
						strVec = new XPArrayList(nFields);
						for (int i = 0; i < nFields; i++)
						{
							if (0 != safeArr.Length)
							{                              
								object obj = safeArr[0][i];
								strVec.Add(obj);
							}
						}
					}
					else
					{
						strVec = new XPArrayList();
					}

					// For a global import, field names already mapped for the property are
					// appended after the imported ones unless XPStringUtility.Compare finds them
					// equal; for example, existing [A, B] and imported [B, C] give [B, C, A].
					if (bIsGlobal)
					{
						object[][] currentIterSubKeys = GetMappedFieldNames(nPropId);
						XPArrayList withGlobalVec = new XPArrayList();
						if (null != currentIterSubKeys)
						{
                            int nFields = ((object[])currentIterSubKeys[0]).Length;
							for (int i = 0; i < nFields; i++)
							{
								object obj = currentIterSubKeys[0][i];
								withGlobalVec.Add(obj);
							}
						}
                        for (int i = 0; i < withGlobalVec.GetSize(); i++)
                        {
                            bool bFound = false;
                            for (int j = 0; j < strVec.GetSize(); j++)
                            {
                                if (0 == XPStringUtility.Compare((string)withGlobalVec.GetElement(i), (string)strVec.GetElement(j)))
                                {
                                    bFound = true;
                                    break;
                                }
                            }
                            if (false == bFound)
                            {
                                strVec.Add(withGlobalVec.GetElement(i));
                            }
                        }
					}

					// The merged list is copied into the one-row array shape that
					// SetMappedFieldNames expects, and that call replaces the property's whole
					// list.
					object[][] safeArrIter = new object[1][];
					for (int i = 0; i < 1; i++)
					{
						safeArrIter[i] = new object[strVec.GetSize()];
					}

                    for (int i = 0; i < strVec.GetSize(); i++)
					{
						object obj = strVec.GetElement(i);
						safeArrIter[0][i] = obj;
					}
					
					SetMappedFieldNames(nPropId, safeArrIter);
				}
				spME.EndComplexElement(strElementName);
			}
			spME.EndComplexElement(strPropertyMap);
		}

		/// <summary>
		/// Returns the property's type code from the cache, or opens the property through the
		/// session's property manager and caches the type it reports; Initialize must run first
		/// because it creates the cache and sets the session.
		/// </summary>
		public virtual int GetValueType(int nPropertyID)
		{
            Object cachedValueType = m_PropertyTypeCache.GetElement(nPropertyID);
            if (null != cachedValueType)
            {
                return XPConvert.ToInteger(cachedValueType);
            }

            // The cast assumes Open returns an IPTProperty for the given ID; a failure here
            // propagates to the caller, which in MapFields ends the whole call.
            IPTProperty pProperty = (IPTProperty)m_spSession.GetProperties().Open(nPropertyID, false);
            int type = pProperty.GetType();
            m_PropertyTypeCache.PutElement(nPropertyID, type);
            return type;
		}
	}
}
