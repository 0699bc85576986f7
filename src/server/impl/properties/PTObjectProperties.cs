/*
 * Reads and writes the property values attached to one object, given by the class and object IDs
 * passed to the constructor, in two tables: one stores values as strings and the other stores
 * integer references to other objects. Reads go through InternalQueryData, which widens the
 * caller's column mask, binds the session user and required level into a stored query, and turns
 * the column-major result into typed values. Writes convert a two-column array of property IDs and
 * values with ValidatePropertyData and then apply it in one transaction through InternalSetData,
 * which handles per-property access checks, password encryption and single- versus multi-valued
 * storage. Export and Import move both tables to and from a migration element under the object's
 * synchronize lock, and Import writes back through the public setters.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.users;
using com.dalrilia.openfoundation.security;

namespace com.dalrilia.server.impl.properties
{
    /// <summary>
    /// The constructor is the only place that assigns m_classID, m_objectID, m_accessLevel, m_name
    /// and m_description, and they are private, so an instance always addresses the same object
    /// with the same access level for its whole life.
    /// </summary>
    public class PTObjectProperties
        : PTBase, IPTObjectProperties
    {
        /// <summary>
        /// Outer indexes into the column-major object[][] arrays used throughout: index 0 holds
        /// property IDs and index 1 holds values, so element i of each inner array together forms
        /// one property entry.
        /// </summary>
        private const int PROPDATA_OBJECTID_COL = 0;
        private const int PROPDATA_PROP_VALUE_COL = 1;
        /// <summary>
        /// Property IDs whose values UpdateNameAndDescriptionInPropData replaces with the object's
        /// own name and description.
        /// </summary>
        private const int PROP_OBJECTID_NAME = 1;
        private const int PROP_OBJECTID_DESCRIPTION = 2;

        /// <summary>
        /// Column positions of the name and localization flag when the mask asks for the name;
        /// LocalizeColumnInArray is given these indexes, and they match the order of
        /// g_arPropertyPropInfo once the name flag forces the localization flag in.
        /// </summary>
        private const int PROPDATA_NAME_COL = 2;
        private const int PROPDATA_ISLOCALIZED_COL = 3;

        /// <summary>
        /// Single-bit column flags that are combined with | into a mask, each matching one entry of
        /// g_arPropertyPropInfo. For example, Export's string mask PROPFLAG_OBJECTID |
        /// PROPFLAG_VALUE is 1 + 67108864 = 67108865.
        /// </summary>
        private const int PROPFLAG_OBJECTID = 1;
        private const int PROPFLAG_ISLOCALIZED = 8;
        private const int PROPFLAG_NAME = 16;
        private const int PROPFLAG_VALUETYPE = 65536;
        private const int PROPFLAG_HREF = 262144;
        private const int PROPFLAG_READONLYVALUE = 524288;
        private const int PROPFLAG_REFCLASS = 1048576;
        private const int PROPFLAG_MULTIVALUED = 2097152;
        private const int PROPFLAG_VISIBLE = 4194304;
        private const int PROPFLAG_MANDATORY = 8388608;
        private const int PROPFLAG_PICKTYPE = 16777216;
        private const int PROPFLAG_VALUE = 67108864;

        /// <summary>
        /// Class IDs compared with m_classID or passed to the cache and to migration references;
        /// CLASSID_PROPERTIES identifies the property objects themselves.
        /// </summary>
        private const int CLASSID_USERS = 1;
        private const int CLASSID_FOLDERS = 17;
        private const int CLASSID_PROPERTIES = 36;

        /// <summary>
        /// m_accessLevel must reach ACCESS_LEVEL_EDIT before either setter does anything. The two
        /// property levels are thresholds: one is bound into read queries and the other is compared
        /// with each property's cache entry on write. The lower one is used when a user edits their
        /// own user object.
        /// </summary>
        private const int ACCESS_LEVEL_EDIT = 7;
        private const int PROPERTY_LEVEL_USER_SELF = 1;
        private const int PROPERTY_LEVEL_PROPERTIES = 3;

        /// <summary>
        /// OWNER_ORDINAL is bound as a query parameter in InternalQueryData;
        /// PROPERTYID_SUBTYPES_SELF is the one property ID Export leaves out of the reference data.
        /// </summary>
        private const int OWNER_ORDINAL = 72;
        private const int PROPERTYID_SUBTYPES_SELF = 74;

        /// <summary>
        /// Values of the property value-type column that StandardizeDataTypeToPropertyType and
        /// InternalSetData branch on.
        /// </summary>
        private const int VALUETYPE_NUMERIC = 3;
        private const int VALUETYPE_DATE = 7;
        private const int VALUETYPE_PASSWORD = 9;

        private const int DEPENDENCY_TYPE_CONTAINED = 17;
        /// <summary>
        /// An imported migration reference whose object ID equals MIGRATION_OBJECTID_MISSING is
        /// treated as unresolved and dropped. DATABASE_TYPE_WITH_OBJECT_PARAMS selects the extra
        /// pair of parameters that InternalQueryData binds for that database type.
        /// </summary>
        private const int MIGRATION_OBJECTID_MISSING = 0;
        private const int DATABASE_TYPE_WITH_OBJECT_PARAMS = 3;

        /// <summary>
        /// Format selectors for PTObjectPropertiesDateFormatHelper.CreateDateFormat. Writes always
        /// use DATEFORMAT_MEDIUMMEDIUM, while reads try ISHORTDATE, MEDIUMMEDIUM, MEDIUMENGLISH,
        /// USERLOCALEMEDIUMMEDIUM and XML, in that order.
        /// </summary>
        private const int DATEFORMAT_MEDIUMMEDIUM = 1;
        private const int DATEFORMAT_MEDIUMENGLISH = 2;
        private const int DATEFORMAT_ISHORTDATE = 3;
        private const int DATEFORMAT_USERLOCALEMEDIUMMEDIUM = 4;
        private const int DATEFORMAT_XML = 5;

        private const int STATUS_ACCESS_DENIED = -2147024891;
        private const int STATUS_FAIL = -2147467259;
        private const int STATUS_INVALID_PARAMETER = -2147024809;

        /// <summary>
        /// Element names of the migration layout: EODDATA wraps EODSTRINGDATA and EODREFERENCEDATA,
        /// and each of those holds a NUMITEMS count plus its arrays. Export and Import must use the
        /// same names and nesting.
        /// </summary>
        private const string SECTION_DATA = "EODDATA";
        private const string SECTION_STRINGDATA = "EODSTRINGDATA";
        private const string SECTION_REFERENCEDATA = "EODREFERENCEDATA";
        private const string SECTION_NUM_ITEMS = "NUMITEMS";

        /// <summary>
        /// Table names that are substituted into query text and also compared with Equals to choose
        /// string or integer binding; any name other than SQL_TABLE_PROPERTY_DATA takes the
        /// reference-table path.
        /// </summary>
        public const string SQL_TABLE_PROPERTY_DATA = "PTPROPERTYDATA";
        public const string SQL_TABLE_PROPERTY_DATA_REF = "PTPROPERTYDATA_REF";

        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Property, typeof(PTObjectProperties));

        /// <summary>
        /// m_accessLevel is read only by the two setters; reads depend on the level bound into the
        /// query instead.
        /// </summary>
        private InternalSession m_InternalSession;
        private int m_classID;
        private int m_objectID;
        private int m_accessLevel;
        private string m_name;
        private string m_description;

        /// <summary>
        /// Queries every property of the object in the string table. A failure is logged at warning
        /// level and rethrown, wrapped with a description of the arguments; the other public
        /// methods handle failures the same way.
        /// </summary>
        public virtual IPTQueryResult GetPropertyData(int propIDMask)
        {
            try
            {
                return InternalQueryData(SQL_TABLE_PROPERTY_DATA, propIDMask, 0);
            }
            catch (System.Exception e)
            {
                String strError = Global.DescribeFuncForError(e, "PTObjectProperties.GetPropertyData",
                    "propIDMask", propIDMask);
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        /// <summary>
        /// Same as GetPropertyData, but against the reference table, whose values are integer
        /// object IDs.
        /// </summary>
        public virtual IPTQueryResult GetPropertyRefData(int propIDMask)
        {
            try
            {
                return InternalQueryData(SQL_TABLE_PROPERTY_DATA_REF, propIDMask, 0);
            }
            catch (System.Exception e)
            {
                String strError = Global.DescribeFuncForError(e, "PTObjectProperties.GetPropertyRefData",
                    "propIDMask", propIDMask);
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        /// <summary>
        /// Passes propertyID through, which switches InternalQueryData to the single-property query
        /// with its extra bindings. A propertyID of 0 falls into the all-properties branch, so this
        /// call cannot fetch a property with ID 0 alone.
        /// </summary>
        public virtual IPTQueryResult GetSinglePropertyData(int propertyID, int propIDMask)
        {
            try
            {
                return InternalQueryData(SQL_TABLE_PROPERTY_DATA, propIDMask, propertyID);
            }
            catch (System.Exception e)
            {
                String strError = Global.DescribeFuncForError(e, "PTObjectProperties.GetSinglePropertyData",
                    "propertyID", propertyID, "propIDMask", propIDMask);
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        public virtual IPTQueryResult GetSinglePropertyRefData(int propertyID, int propIDMask)
        {
            try
            {
                return InternalQueryData(SQL_TABLE_PROPERTY_DATA_REF, propIDMask, propertyID);
            }
            catch (System.Exception e)
            {
                String strError = Global.DescribeFuncForError(e, "PTObjectProperties.GetSinglePropertyRefData",
                    "propertyID", propertyID, "propIDMask", propIDMask);
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        /// <summary>
        /// Expects propertyData[0] to hold property IDs and propertyData[1] the matching values. A
        /// length other than two fails at the assert, and too low an object access level throws
        /// before any conversion. Properties the user lacks access to are logged and skipped inside
        /// InternalSetData rather than failing the call.
        /// </summary>
        public virtual void SetPropertyData(object[][] propertyData)
        {
            try
            {
                OpenCode.Assert(2 == propertyData.Length);
                int accessLevel;

                if (m_accessLevel < ACCESS_LEVEL_EDIT)
                {
                    throw ThrowException("Error in PTObjectProperties::SetPropertyData. " +
                    "User does not have access level required to modify the object's property data.", STATUS_ACCESS_DENIED);
                }

                // When users edit their own user object, the per-property threshold drops from 3
                // to 1.
                if (CurrentUserAccessingSelfUserObject())
                    accessLevel = PROPERTY_LEVEL_USER_SELF;
                else
                    accessLevel = PROPERTY_LEVEL_PROPERTIES;
                                
                // Conversion works on a new array, so the caller's values are left as passed. A
                // value that cannot be converted ends the call with an invalid-parameter error
                // before the transaction begins.
                object[][] validatedData = ValidatePropertyData(propertyData, false);
                InternalSetData(m_InternalSession, m_objectID, m_classID, SQL_TABLE_PROPERTY_DATA, validatedData, accessLevel);
            }
            catch (System.Exception e)
            {
                String strError = Global.DescribeFuncForError(e, "PTObjectProperties.SetPropertyData" ,
                    "propertyData", propertyData);
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        /// <summary>
        /// Mirrors SetPropertyData for the reference table: values are converted to int and written
        /// through the _REF insert query.
        /// </summary>
        public virtual void SetPropertyRefData(object[][] propertyData)
        {
            try
            {
                OpenCode.Assert(2 == propertyData.Length);
                int accessLevel;

                if (m_accessLevel < ACCESS_LEVEL_EDIT)
                {
                    throw ThrowException("Error in PTObjectProperties::SetPropertyRefData. " +
                    "User does not have access level required to modify the object's property data.", STATUS_ACCESS_DENIED);
                }

                if (CurrentUserAccessingSelfUserObject())
                    accessLevel = PROPERTY_LEVEL_USER_SELF;
                else
                    accessLevel = PROPERTY_LEVEL_PROPERTIES;
                
                object[][] validatedData = ValidatePropertyData(propertyData, true);
                InternalSetData(m_InternalSession, m_objectID, m_classID, SQL_TABLE_PROPERTY_DATA_REF, validatedData, accessLevel);
            }
            catch (System.Exception e)
            {
                String strError = Global.DescribeFuncForError(e, "PTObjectProperties.SetPropertyRefData",
                    "propertyData", propertyData);
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        /// <summary>
        /// Writes both tables while holding GetSynchronizeLock(), so Export, Import and any other
        /// code taking the same lock do not interleave.
        /// </summary>
        public virtual void Export(IPTMigrationElement migrationElement)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // start a complex structure to hold the property data
                    bool onlyChildOfParent = true;
                    // All three sections are opened with onlyChildOfParent set to true here, while
                    // Import opens them with false.
                    migrationElement.BeginComplexElement(SECTION_DATA, onlyChildOfParent);

                    /* export string data */
                    migrationElement.BeginComplexElement(SECTION_STRINGDATA, onlyChildOfParent);

                    {
                        int propIDMask = PROPFLAG_OBJECTID | PROPFLAG_VALUE;
                        // GetPropertyData widens this mask, so the result carries more columns
                        // than requested; only the ID and value are read back, by flag.
                        IPTQueryResult tableProperties = GetPropertyData(propIDMask);

                        int rowCount = tableProperties.RowCount();
                        if(rowCount > 0)
                        {
                            XPArrayList propertyRowsOut = new XPArrayList(rowCount);
                            XPArrayList propertyValuesOut = new XPArrayList(rowCount);
                            int doneCount;
                            for (doneCount = 0; doneCount < rowCount; ++doneCount)
                            {
                                object propValue = tableProperties.ItemAsObject(doneCount, PROPFLAG_VALUE);
                                // Null values are skipped, so NUMITEMS counts only exported rows:
                                // for example, 5 rows with 2 null values write a NUMITEMS of 3.
                                if (null == propValue)
                                    continue;
                                int propertyID = tableProperties.ItemAsInt(doneCount, PROPFLAG_OBJECTID);
                                
                                // Each property is saved as a contained reference to a property
                                // object, so the migration layer can map its ID; on import,
                                // ImportGetPropertyData drops entries whose ID comes back missing.
                                MigrationReference migrateRef = new MigrationReference();
                                migrateRef.SetDependencyType(DEPENDENCY_TYPE_CONTAINED);
                                migrateRef.SetClassID(CLASSID_PROPERTIES);
                                migrateRef.SetObjectID(propertyID);
                                
                                propertyRowsOut.Add(migrateRef);
                                propertyValuesOut.Add(propValue);
                            }

                            int resolvedRowCount = propertyRowsOut.GetSize();
                            if (!propertyRowsOut.IsEmpty())
                            {
                                // Values go into a one-column 2D array, savedData[0][n], matching
                                // the single column name EODPROPERTYVALUE; Import reads the value
                                // for entry i from propertyValuesArray[0][i].
                                object[][] savedData = new object[1][];
                                for (int i = 0; i < 1; ++i)
                                    savedData[i] = new object[resolvedRowCount];
                                for (doneCount = 0; doneCount < resolvedRowCount; ++doneCount)
                                {
                                    savedData[0][doneCount] = propertyValuesOut.GetElement(doneCount);
                                }
                                // The reference array and the value array are saved in the same
                                // order, so position n in one pairs with position n in the other.
                                MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(migrationElement, "EODPROPERTYOBJECTS", propertyRowsOut);
                                String[] propColumnNames = new String[] { "EODPROPERTYVALUE" };
                                MigrationHelpers.PXARRAY2D_SAVE(migrationElement, "EODPROPERTYVALUEARRAY", "VALUE", propColumnNames, savedData);
                            }

                            // NUMITEMS is written on every path, as 0 when there were no rows or
                            // every value was null, and Import uses it alone to decide whether to
                            // read the arrays.
                            MigrationHelpers.PXINT_SAVE(migrationElement, SECTION_NUM_ITEMS, resolvedRowCount);
                        }
                        else
                        {
                            rowCount = 0;
                            MigrationHelpers.PXINT_SAVE(migrationElement, SECTION_NUM_ITEMS, rowCount);
                        }                                    
                    }

                    migrationElement.EndComplexElement(SECTION_STRINGDATA);
                    
                    /* export reference data */
                    migrationElement.BeginComplexElement(SECTION_REFERENCEDATA, onlyChildOfParent);

                    {
                        // PROPFLAG_REFCLASS adds the class of the object that each reference value
                        // points to.
                        int propIDMask = PROPFLAG_OBJECTID | PROPFLAG_VALUE | PROPFLAG_REFCLASS;

                        IPTQueryResult tableProperties = GetPropertyRefData(propIDMask);

                        int rowCount = tableProperties.RowCount();
                        if (rowCount > 0)
                        {
                            XPArrayList propRowsOut = new XPArrayList(rowCount);
                            XPArrayList propRefsOut = new XPArrayList();

                            int doneCount;
                            for (doneCount = 0; doneCount < rowCount; ++doneCount)
                            {
                                object propValue = tableProperties.ItemAsObject(doneCount, PROPFLAG_VALUE);
                                int propertyID = tableProperties.ItemAsInt(doneCount, PROPFLAG_OBJECTID);
                                // Null values and the subtypes-self property are skipped before
                                // either list is appended, which keeps propRowsOut and propRefsOut
                                // the same length.
                                if (propValue == null || propertyID == PROPERTYID_SUBTYPES_SELF)
                                    continue;

                                MigrationReference migrateRef = new MigrationReference();
                                migrateRef.SetDependencyType(DEPENDENCY_TYPE_CONTAINED);
                                migrateRef.SetClassID(CLASSID_PROPERTIES);
                                migrateRef.SetObjectID(propertyID);
                                propRowsOut.Add(migrateRef);

                                // The stored value is an object ID of class refClassID, so it is
                                // exported as a second contained reference. For example, a value
                                // of 42 with REFCLASS 17 becomes a reference to folder 42.
                                int refClassID = tableProperties.ItemAsInt(
                                    doneCount, PROPFLAG_REFCLASS);

                                MigrationReference classRef = new MigrationReference();
                                classRef.SetDependencyType(DEPENDENCY_TYPE_CONTAINED);
                                classRef.SetClassID(refClassID);
                                classRef.SetObjectID(XPConvert.ToInteger(propValue));
                                propRefsOut.Add(classRef);
                            }

                            int resolvedRowCount = propRowsOut.GetSize();
                            if (!propRowsOut.IsEmpty())
                            {
                                // EODPROPERTYOBJECTS and EODPROPERTYREFERENCES are parallel
                                // arrays: entry n of the second is the value of property n of the
                                // first.
                                MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(migrationElement, "EODPROPERTYOBJECTS", propRowsOut);
                                MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(migrationElement, "EODPROPERTYREFERENCES", propRefsOut);
                            }

                            MigrationHelpers.PXINT_SAVE(migrationElement, SECTION_NUM_ITEMS, resolvedRowCount);
                        }
                        else
                        {
                            rowCount = 0;
                            MigrationHelpers.PXINT_SAVE(migrationElement, SECTION_NUM_ITEMS, rowCount);
                        }
                    }

                    migrationElement.EndComplexElement(SECTION_REFERENCEDATA);

                    // done exporting property data, end the complex structure
                    migrationElement.EndComplexElement(SECTION_DATA);
                }
            }
            catch (System.Exception e)
            {
                String strError = Global.DescribeFuncForError(e, "PTObjectProperties.Export", "migrationElement", migrationElement);
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }
        /// <summary>
        /// Counts the references whose object ID is not MIGRATION_OBJECTID_MISSING and logs a
        /// warning for each dropped one; a null array counts as 0. The count sizes the arrays that
        /// ImportGetPropertyData builds.
        /// </summary>
        private int ImportGetNumResolvedProperties(MigrationReference[] migrationReferenceArray)
        {
            if (migrationReferenceArray == null)
                return 0;

            int numResolved = 0;
            for (int i = 0; i < migrationReferenceArray.Length; i++)
            {
                int propertyObjectID = migrationReferenceArray[i].GetObjectID();
                if (propertyObjectID == MIGRATION_OBJECTID_MISSING)
                {
                    logger.Warn(Global.ReplaceTokens("PTObjectProperties.Import: Dropped missing property classID={0},objectID={1}", migrationReferenceArray[i].GetClassID(), migrationReferenceArray[i].GetObjectID()));
                }
                else
                {
                    numResolved++;
                }
            }
            return numResolved;
        }

        /// <summary>
        /// Packs the imported entries into the two-column layout the setters expect, dropping
        /// unresolved properties. The string import passes values and a null reference array; the
        /// reference import passes references and null values. A value is read at source position i
        /// and written at the packed position resultIndex, so property IDs [12, 0, 15] with values
        /// [a, b, c] give [[12, 15], [a, c]].
        /// </summary>
        private object[][] ImportGetPropertyData(MigrationReference[] migrationReferenceArray, object[][] propertyValuesArray, MigrationReference[] propertyReferenceArray)
        {
            int numResolved = ImportGetNumResolvedProperties(migrationReferenceArray);
            // With neither source present, two empty columns are returned, which InternalSetData
            // treats as zero rows.
            if(propertyValuesArray == null && propertyReferenceArray == null)
            {
                logger.Error("PTObjectProperties.Import: Internal error when attempting to GetPropertyData: both the property values and property references were null.");
                object[][] resultEmpty = new object[2][]; // propertyID, propertyValue
                for (int i = 0; i < 2; i++)
                    resultEmpty[i] = new object[0];
                return resultEmpty;
            }

            object[][] result = new object[2][]; // propertyID, propertyValue
            for (int i = 0; i < 2; i++)
                result[i] = new object[numResolved];
            int resultIndex = 0;
            for (int i = 0; i < migrationReferenceArray.Length; i++)
            {
                int propertyObjectID = migrationReferenceArray[i].GetObjectID();
                if (propertyObjectID == MIGRATION_OBJECTID_MISSING)
                {
                    /* ignore property values for missing properties */
                    continue;
                }
                // Keeps the packed index within the numResolved slots; both counts skip the same
                // entries, so this stops the loop only if they disagree.
                if (!(resultIndex < result[0].Length))
                {
                    logger.Error("PTObjectProperties.Import: Internal error while iterating over migration references: index exceeded number of resolved properties.");
                    break;
                }

                result[0][resultIndex] = propertyObjectID;
                if (propertyValuesArray != null)
                {
                    object propertyValue = propertyValuesArray[0][i];
                    result[1][resultIndex] = propertyValue;
                }
                else
                {
                    // For reference data, the new value is the object ID carried by the loaded
                    // reference at the same position, not the number read from the source table.
                    int propertyReference = propertyReferenceArray[i].GetObjectID();
                    result[1][resultIndex] = propertyReference;
                }
                resultIndex++;
            }
            return result;
        }

        /// <summary>
        /// Reads the layout Export writes and hands each section to SetPropertyData or
        /// SetPropertyRefData, so an import needs the same object and property access as a direct
        /// write, and each section commits in its own transaction. When there is no EODDATA child,
        /// the call does nothing.
        /// </summary>
        public virtual void Import(IPTMigrationElement migrationElement)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    bool onlyChildOfParent = false;
                    if (migrationElement.ChildElementExists(SECTION_DATA))
                    {
                        migrationElement.BeginComplexElement(SECTION_DATA, onlyChildOfParent);

                        /* import the string data */
                        migrationElement.BeginComplexElement(SECTION_STRINGDATA, onlyChildOfParent);
                        {
                            // A NUMITEMS of 0 skips the arrays entirely, so a section exported
                            // without entries is read without touching EODPROPERTYOBJECTS.
                            int numItems = MigrationHelpers.PXINT_LOAD(migrationElement, SECTION_NUM_ITEMS, 0);
                            if (numItems > 0)
                            {
                                MigrationReference[] propertyMigrationReferenceArray =
                                    MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(migrationElement, "EODPROPERTYOBJECTS");

                                String[] propertyColumnNames = new String[] { "EODPROPERTYVALUE" };
                                object[][] propertyValuesArray = MigrationHelpers.PXARRAY2D_LOAD(migrationElement, "EODPROPERTYVALUEARRAY", "VALUE", propertyColumnNames);
                                
                                // Passing null for the reference array selects the value path in
                                // ImportGetPropertyData.
                                object[][] propData = ImportGetPropertyData(propertyMigrationReferenceArray, propertyValuesArray, null);                                
                                SetPropertyData(propData);
                            }
                        }
                        migrationElement.EndComplexElement(SECTION_STRINGDATA);

                        /* import the reference data */
                        migrationElement.BeginComplexElement(SECTION_REFERENCEDATA, onlyChildOfParent);
                        {
                            int numItems = MigrationHelpers.PXINT_LOAD(migrationElement, SECTION_NUM_ITEMS, 0);
                            if(numItems > 0)
                            {
                                MigrationReference[] propertyMigrationReferenceArray =
                                    MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(migrationElement, "EODPROPERTYOBJECTS");
                                MigrationReference[] propertyReferenceArray =
                                    MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(migrationElement, "EODPROPERTYREFERENCES");
                                
                                // Passing null values selects the reference path, so each new
                                // value is the referenced object's ID.
                                object[][] propData = ImportGetPropertyData(propertyMigrationReferenceArray, null, propertyReferenceArray);                                
                                SetPropertyRefData(propData);
                            }
                        }
                        migrationElement.EndComplexElement(SECTION_REFERENCEDATA);

                        migrationElement.EndComplexElement(SECTION_DATA);
                    }
                }
            }
            catch (System.Exception e)
            {
                String strError = Global.DescribeFuncForError(e, "PTObjectProperties.Import", "migrationElement", migrationElement);
                logger.Warn(e, strError);
                throw XPException.GetInstance(strError, e);
            }
        }

        /// <summary>
        /// accessLevel is the caller's level on the object and is checked only by the setters; name
        /// and description later replace the values of property IDs 1 and 2 in query results.
        /// </summary>
        public PTObjectProperties(InternalSession internalSession, int classID, int objectID, int accessLevel, string name, string description)
        {
            m_InternalSession = internalSession;
            m_classID = classID;            
            m_objectID = objectID;
            m_accessLevel = accessLevel;
            m_name = name;
            m_description = description;
        }
        
        /// <summary>
        /// Returns true when the single-valued check query yields a row for propertyID;
        /// InternalSetData runs the same query inline because it also reads the value type from the
        /// first column.
        /// </summary>
        private static bool CheckForSingleValuedProperty(InternalSession internalSession, int propertyID)
        {
            IOKDBCursor cursor = internalSession.CreateCursor(PropertyPkgSQL.GetQuery("CHECK_FOR_SINGLE_VALUED_PROPERTY"));
            cursor.SetInt(0, propertyID);

            IOKDBResultSet resultSetCheck = cursor.Open(1);

            return (!resultSetCheck.IsEmpty());
        }

        /// <summary>
        /// True only when this instance addresses a user object (class 1) whose ID is the session's
        /// current user; that case lowers the required property level from 3 to 1 for both reads
        /// and writes.
        /// </summary>
        private bool CurrentUserAccessingSelfUserObject()
        {
            return ((m_classID == CLASSID_USERS) && (m_InternalSession.GetSessionInfo().GetCurrentUserID() == m_objectID));
        }

        /// <summary>
        /// The table name is substituted into the query text, while the IDs are bound in the order
        /// object, class, property. Returns whether any row was removed; InternalSetData ignores
        /// the result, so deleting a value that was never stored is not an error.
        /// </summary>
        private static bool InternalDeleteValue(InternalSession internalSession, string dataTable, int objectID, int nClassID, int propertyID, IOKDBTransaction transContext)
        {
            string deletePropertyDataSQL = Global.ReplaceTokens(PropertyPkgSQL.GetQuery("DELETE_PROPERTY_DATA"), dataTable);
            IOKDBCommand command = internalSession.CreateCommand(deletePropertyDataSQL);
            command.SetInt(0, objectID);
            command.SetInt(1, nClassID);
            command.SetInt(2, propertyID);

            int result = command.Execute(transContext);

            return (0 < result);
        }

        /// <summary>
        /// Binds the value as a string for PTPROPERTYDATA and as an integer otherwise, followed by
        /// object, class, property and page IDs. A false result means no row matched, which
        /// InternalSetData answers with an insert.
        /// </summary>
        private static bool InternalUpdateValue(InternalSession internalSession, string dataTable, int objectID, int classID, int propertyID, object propertyValue, int pageID, IOKDBTransaction transContext)
        {
            string updatePropertyDataSQL = Global.ReplaceTokens(PropertyPkgSQL.GetQuery("UPDATE_PROPERTY_DATA"), dataTable);
            IOKDBCommand command = internalSession.CreateCommand(updatePropertyDataSQL);
            if (SQL_TABLE_PROPERTY_DATA.Equals(dataTable))
            {
                command.SetString(0, XPConvert.ToString(propertyValue));
            }
            else
            {
                command.SetInt(0, XPConvert.ToInteger(propertyValue));
            }
            command.SetInt(1, objectID);
            command.SetInt(2, classID);
            command.SetInt(3, propertyID);
            command.SetInt(4, pageID);

            int result = command.Execute(transContext);

            return (0 < result);
        }

        /// <summary>
        /// Each table has its own insert query, and the binding order here is object, page, value,
        /// class, property, which differs from the update. InternalSetData ignores the result.
        /// </summary>
        private static bool InternalAddValue(InternalSession internalSession, string dataTable, int objectID, int classID, int propertyID, object propertyValue, int pageID, IOKDBTransaction transContext)
        {
            string insertPropertyDataSQL = null;
            if (SQL_TABLE_PROPERTY_DATA.Equals(dataTable))
            {
                insertPropertyDataSQL = Global.ReplaceTokens(PropertyPkgSQL.GetQuery("INSERT_PROPERTY_DATA"), dataTable);
            }
            else
            {
                insertPropertyDataSQL = Global.ReplaceTokens(PropertyPkgSQL.GetQuery("INSERT_PROPERTY_DATA_REF"), dataTable);
            }
            IOKDBCommand command = internalSession.CreateCommand(insertPropertyDataSQL);
            command.SetInt(0, objectID);
            command.SetInt(1, pageID);
            if (SQL_TABLE_PROPERTY_DATA.Equals(dataTable))
            {
                command.SetString(2, XPConvert.ToString(propertyValue));
            }
            else
            {
                command.SetInt(2, XPConvert.ToInteger(propertyValue));
            }
            command.SetInt(3, classID);
            command.SetInt(4, propertyID);

            int result = command.Execute(transContext);

            return (0 < result);
        }

        /// <summary>
        /// Folders use their own status query bound with the object ID only; every other class
        /// binds both object and class. Returns whether any row changed, and InternalSetData only
        /// logs a false result.
        /// </summary>
        private static bool UpdateSearchStatus(InternalSession internalSession, int objectID, int classID, IOKDBTransaction transContext)
        {
            IOKDBCommand command;
            if (CLASSID_FOLDERS == classID)
            {
                command = internalSession.CreateCommand(PropertyPkgSQL.GetQuery("UPDATE_FOLDER_STATUS"));
                command.SetInt(0, objectID);
            }
            else
            {
                command = internalSession.CreateCommand(PropertyPkgSQL.GetQuery("UPDATE_SEARCH_STATUS"));
                command.SetInt(0, objectID);
                command.SetInt(1, classID);
            }

            int result = command.Execute(transContext);

            return (0 < result);
        }

        /// <summary>
        /// Sets the property values of an object in a single transaction.
        /// </summary>
        /// <param name="objectID">The id of the object for which we are setting the data.</param>
        /// <param name="classID">The id of the class for which we are setting the data.</param>
        /// <param name="dataTable">The name of the table for which we are setting the data.</param>
        /// <param name="propertyData">A two dimentional array holding pairs of propertyIDs and property values. </param>
        /// <param name="requiredPropertyLevel">The level of access that the properties being set require.</param>
        public static void InternalSetData(InternalSession internalSession, int objectID, int classID, string dataTable, object[][] propertyData, int requiredPropertyLevel)
        {
            // Commit sits after the try block, so it is reached only when every row succeeded; any
            // exception rolls back all work done in transContext for this call, including the
            // search status update and user dirty marks.
            IOKDBTransaction transContext = null;			
			try
            {
                transContext = internalSession.BeginTrans();
                // prevPropertyID and pageID carry state across rows, so consecutive rows with the
                // same ID form one multi-valued property. Because prevPropertyID starts at 0, the
                // first row always counts as a new property unless its ID is 0.
                int prevPropertyID = 0;
                int pageID = 0;

                for (int i = 0; i < propertyData[0].Length; ++i)
                {
                    int propertyID = XPConvert.ToInteger(propertyData[PROPDATA_OBJECTID_COL][i]);
                    // The cache lookup checks the session's security on the property itself. Its
                    // access level is then compared with requiredPropertyLevel, and a property
                    // below it is only logged, so one call can apply some rows and skip others.
                    PTPropertyCacheEntry cacheEntry = (PTPropertyCacheEntry)Global.GetCache(CLASSID_PROPERTIES).FindOrCreateObjectCheckSecurity(propertyID, internalSession);

                    if (cacheEntry.GetAccessLevel(internalSession.GetSession()) >= requiredPropertyLevel)
                    {
                        object convertedValue = propertyData[PROPDATA_PROP_VALUE_COL][i];

                        // The single-valued check runs for every row, and its first column is read
                        // as the value type; an empty result takes the paged branch below.
                        IOKDBCursor cursor = internalSession.CreateCursor(PropertyPkgSQL.GetQuery("CHECK_FOR_SINGLE_VALUED_PROPERTY"));
                        cursor.SetInt(0, propertyID);
                        IOKDBResultSet resultSetCheck = cursor.Open(1);

                        if (!resultSetCheck.IsEmpty())
                        {
                            int propType = resultSetCheck.GetRow(0).GetInt(0);
                            // if it is password, encrypt it
                            if (propType == VALUETYPE_PASSWORD && convertedValue != null && !convertedValue.Equals("********"))
                            {
                                // A password is encrypted with AES-128 using the property's key
                                // from its cache entry, decoded from Base64. Reads return the mask
                                // string in place of stored passwords, so receiving the mask back
                                // means "unchanged": it is neither encrypted nor written.
                                IXPCrypto crypto = XPCrypto.GetInstance(XPCryptoType.AES_128);
                                byte[] key = XPBase64Coder.Decode(cacheEntry.GetEncryptionKey());
                                String encryptedStr = crypto.Encrypt(XPConvert.ToString(convertedValue), key);
                                convertedValue = encryptedStr;
                            }

                            // single valued properties always use page zero
                            pageID = 0;

                            // A null value, including an empty string that
                            // ConvertDataValueToDBType turned into null, removes the stored row
                            // rather than writing an empty one.
                            if (convertedValue == null)
                            {
                                // there is no value to insert, so clear it from the table. 
                                InternalDeleteValue(internalSession, dataTable, objectID, classID, propertyID, transContext);
                            }
                            else if (propType != VALUETYPE_PASSWORD || !convertedValue.Equals("********"))
                            {
                                // Update first, then insert when no row matched, so setting a
                                // property with no stored row creates it.
                                bool updated = InternalUpdateValue(internalSession, dataTable, objectID, classID, propertyID, convertedValue, pageID, transContext);
                                if (!updated)
                                {
                                    InternalAddValue(internalSession, dataTable, objectID, classID, propertyID, convertedValue, pageID, transContext);
                                }
                            }
                        }
                        else
                        {
                            // if new property id, reset the current pageID
                            if (propertyID != prevPropertyID)
                            {
                                // On the first row of a new ID, every stored page of that property
                                // is deleted; each non-null value is then inserted at the next
                                // page. For example, IDs [9, 9, 9] with values [x, null, y] store
                                // x at page 0 and y at page 1. Rows for one multi-valued property
                                // must be adjacent, because a later run of the same ID deletes the
                                // pages that the earlier run wrote.
                                pageID = 0;
                                InternalDeleteValue(internalSession, dataTable, objectID, classID, propertyID, transContext);
                            }

                            if (convertedValue != null)
                            {
                                InternalAddValue(internalSession, dataTable, objectID, classID, propertyID, convertedValue, pageID, transContext);
                                ++pageID;
                            }
                        }

                        // Changes on user objects also mark the property dirty through
                        // PTUserGroup, within the same transaction.
                        if (CLASSID_USERS == classID)
                            PTUserGroup.SetPropertyIsDirty(internalSession, transContext, propertyID);

                    }
                    else
                    {
                        logger.Warn("Error in PTObjectProperties::InternalSetData. " + "Unable to modify property data because user does not have access to property with ID " + propertyID);
                    }

                    // Set even for skipped rows, so a skipped row still counts as the previous ID
                    // in the paging check.
                    prevPropertyID = propertyID;
                }

                // Runs once after all rows, even when every row was skipped for lack of access.
                bool success = UpdateSearchStatus(internalSession, objectID, classID, transContext);
                if (!success)
                    logger.Warn("In PTObjectProperties::InternalSetData. Could not update search status for object with ID " + objectID + " and classID " + classID);

            }
            catch (System.Exception e)
            {
                internalSession.RollbackTrans(transContext);				
				throw XPException.GetInstance(e);
            }		
			internalSession.CommitTrans(transContext);
        }
        
        /// <summary>
        /// This method returns the data in PTPROPERTYDATA table or PTPROPERTYDATA_REF table, depending on dataTable value
        /// the return value will be in single column form which is compatible with client-side ptobject imple.</summary>
        /// <param name="dataTable">PTPROPERTYDATA OR PTPROPERTYDATA_REF</param>
        /// <param name="propIDMask">property mask value</param>
        /// <param name="propertyID">propertyid to get</param>
        /// <returns>Single column query results</returns>
        /// <exception cref="XPException"></exception>
        private IPTQueryResult InternalQueryData(string dataTable, int propIDMask, int propertyID)
        {
            // listOfProperties receives the column flags in result order and becomes the column
            // IDs of the returned PTQueryResult; the second list is filled by the NULL-value parse
            // and is not read afterward.
            XPArrayList listOfProperties = new XPArrayList();
            XPArrayList listOfPropertiesWithoutValueColumn = new XPArrayList();

            try
            {
                // objectid is mandatory for ParsePropertyPropIDMask
                propIDMask |= PROPFLAG_OBJECTID;
                
                // Always include the value type and value columns.
                propIDMask |= PROPFLAG_VALUETYPE;
                // Whatever the caller passes, the mask always includes object ID, value type and
                // value; for example, a mask of 0 becomes 1 | 65536 | 67108864 = 67174401.
                propIDMask |= PROPFLAG_VALUE;

                // if they ask for the name we require the localization flag too
                if ((propIDMask & PROPFLAG_NAME) == PROPFLAG_NAME)
                {
                    // This keeps the name at index 2 and the localization flag at index 3, where
                    // LocalizeColumnInArray and StandardizeDataTypeToPropertyType look for them.
                    propIDMask |= PROPFLAG_ISLOCALIZED;
                }

                // Both parses use the first array's length, so the second array must keep the same
                // length and order for the two select lists to have the same columns.
                int numPropArrayElts = g_arPropertyPropInfo.Length;
                String strSelectClause = Global.ParsePropertyPropIDMask(propIDMask, g_arPropertyPropInfo, numPropArrayElts, listOfProperties);
                String strSelectNullClause = Global.ParsePropertyPropIDMask(propIDMask, g_arPropertyPropInfoNullValueColumn, numPropArrayElts, listOfPropertiesWithoutValueColumn);

                int setAtLevel;
                if (CurrentUserAccessingSelfUserObject())
                    setAtLevel = PROPERTY_LEVEL_USER_SELF;
                else
                    setAtLevel = PROPERTY_LEVEL_PROPERTIES;

                // The reused variable ends up holding a comparison operator, not a table name:
                // "<>" for the string table and "=" for the reference table, substituted as the
                // third token of the query text.
                String propertyDataTable = dataTable;
                if (SQL_TABLE_PROPERTY_DATA.Equals(propertyDataTable))
                    // PTPROPERTYDATA CASE
                    propertyDataTable = "<>";
                else
                    propertyDataTable = "=";

                IOKDBCursor cursor;

                {
                    object[] substitutions = new object[] {
                        strSelectClause, dataTable, propertyDataTable, strSelectNullClause
                    };

                    string getPropertyDataSQL;
                    // A propertyID of 0 selects the all-properties query; any other value selects
                    // the single-property query, which takes three more parameters in each half.
                    if (0 == propertyID)
                    {
                        getPropertyDataSQL = PropertyPkgSQL.GetQuery("QUERY_ALL_PROPERTY_DATA", substitutions);
                    }
                    else
                    {
                        getPropertyDataSQL = PropertyPkgSQL.GetQuery("QUERY_SINGLE_PROPERTY_DATA", substitutions);
                    }

                    cursor = m_InternalSession.CreateCursor(getPropertyDataSQL);
                }

                // Bindings are positional and must follow the chosen query's placeholders exactly:
                // 7, then 3 for a single property, 2 for the object-parameter database type, 5,
                // another 3 for a single property, and 2. The all-properties query takes 14 or 16
                // values, and the single-property query 20 or 22.
                int currParm = 0;
                cursor.SetInt(currParm++, m_classID);
                cursor.SetInt(currParm++, this.m_InternalSession.GetSessionInfo().GetCurrentUserID());
                cursor.SetInt(currParm++, m_classID);
                cursor.SetInt(currParm++, m_objectID);
                cursor.SetInt(currParm++, m_classID);
                cursor.SetInt(currParm++, setAtLevel);
                cursor.SetInt(currParm++, OWNER_ORDINAL);
                if (0 != propertyID)
                {
                    cursor.SetInt(currParm++, propertyID);
                    cursor.SetInt(currParm++, propertyID);
                    cursor.SetInt(currParm++, propertyID);
                }

                int databaseType = InternalSession.GetDatabaseService().GetDatabaseType();
                if (DATABASE_TYPE_WITH_OBJECT_PARAMS == databaseType)
                {
                    cursor.SetInt(currParm++, m_objectID);
                    cursor.SetInt(currParm++, m_classID);
                }

                cursor.SetInt(currParm++, m_classID);
                cursor.SetInt(currParm++, m_InternalSession.GetSessionInfo().GetCurrentUserID());
                cursor.SetInt(currParm++, m_classID);
                cursor.SetInt(currParm++, setAtLevel);
                cursor.SetInt(currParm++, OWNER_ORDINAL);
                if (0 != propertyID)
                {
                    cursor.SetInt(currParm++, propertyID);
                    cursor.SetInt(currParm++, propertyID);
                    cursor.SetInt(currParm++, propertyID);
                }

                cursor.SetInt(currParm++, m_objectID);
                cursor.SetInt(currParm++, m_classID);

                IOKDBResultSet resultSet = cursor.Open(-1);

                // propertyData stays null when nothing matched, and the result is then built from
                // the column IDs and null data; the conversion steps below run only on a non-empty
                // result.
                object[][] propertyData = null;
                if (!resultSet.IsEmpty())
                {
                    // The result set is inverted to column-major form, propertyData[column][row],
                    // which is the layout every helper here indexes.
                    propertyData = Global.InvertToPortalResultSet(resultSet);

                    // cast property values to the expected type, if they are not null. 
                    StandardizeDataTypeToPropertyType(propIDMask, propertyData);

                    // Runs after type conversion, so the object's name and description overwrite
                    // whatever value was converted for property IDs 1 and 2.
                    UpdateNameAndDescriptionInPropData(propertyData);

                    if ((PROPFLAG_NAME & propIDMask) == PROPFLAG_NAME)
                    {
                        // Localizes the name column using the property ID and localization-flag
                        // columns; it runs only when the name was requested, which is also when
                        // the flag column exists.
                        PTLocalizedStrings.LocalizeColumnInArray(propertyData, CLASSID_PROPERTIES, 
                            PROPDATA_OBJECTID_COL, PROPDATA_ISLOCALIZED_COL, PROPDATA_NAME_COL, m_InternalSession);
                    }
                }

                IPTQueryResult results = new PTQueryResult(Global.ConvertToIntArray(listOfProperties), propertyData, true);
                return results;
            }
            catch (System.Exception e)
            {
                // Any failure, including one from the helpers above, is rethrown with the general
                // failure status.
                throw ThrowExceptionStatic(e, "Error in PTObjectProperties::InternalQueryData. Could not query property data.", STATUS_FAIL);
            }
        }

        /// <summary>
        /// Deletes property values for the given object, in the given transaction.
        /// </summary>
        /// <param name="objectID"></param>
        /// <param name="classID"></param>
        public static void DeleteObjectPropertyData(InternalSession internalSession, int objectID, int classID, IOKDBTransaction transContext)
        {
            // Removes the object's string values, reference values and, with the third query, its
            // property references, each bound by object and class ID in the caller's transaction.
            // It neither commits nor checks row counts, so an object without data is not an error.
            IOKDBCommand command = internalSession.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_ALL_PROPERTY_DATA_FOR_OBJECT"));
            command.SetInt(0, objectID);
            command.SetInt(1, classID);
            command.Execute(transContext);

            command = internalSession.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_ALL_PROPERTY_REFDATA_FOR_OBJECT"));
            command.SetInt(0, objectID);
            command.SetInt(1, classID);
            command.Execute(transContext);

            command = internalSession.CreateCommand(PropertyPkgSQL.GetQuery("DELETE_PROPERTY_REFERENCES"));
            command.SetInt(0, objectID);
            command.SetInt(1, classID);
            command.Execute(transContext);
        }

        /// <summary>
        /// Binds the current user, the property and the requested level, in that order; returns
        /// true when the check query yields any row.
        /// </summary>
        public static bool CheckAccessToProperty(InternalSession internalSession, int propertyID, int accessLevel)
        {
            IOKDBCursor cursor = internalSession.CreateCursor(PropertyPkgSQL.GetQuery("CHECK_ACCESS_TO_PROPERTY"));
            cursor.SetInt(0, internalSession.GetSessionInfo().GetCurrentUserID());
            cursor.SetInt(1, propertyID);
            cursor.SetInt(2, accessLevel);
            
            IOKDBResultSet resultSetCheck = cursor.Open(1);

            return (!resultSetCheck.IsEmpty());
        } 

        /// <summary>
        /// Validates the property data array.
        /// Copies the property IDs and converts the property values to their database types;
        /// produces an exception if a value cannot be converted.
        /// </summary>
        /// <param name="propertyData">Two-dimentional array of property IDs and values</param>
        /// <param name="isRefData">Whether the values are object references</param>
        private static object[][] ValidatePropertyData(object[][] propertyData, bool isRefData)
        {
            // Builds one output column per input column, each sized by propertyData[0].Length; for
            // example, two columns of three entries give two new arrays of three.
            object[][] outData = new object[propertyData.Length][];
            for (int c = 0; c < propertyData.Length; ++c)
            {
                outData[c] = new Object[propertyData[0].Length];
            }

            try
            {
                // Any exception while copying or converting, including from a value column shorter
                // than the ID column, becomes a single invalid-parameter error that does not name
                // the failing entry.
                for (int i = 0; i < propertyData[0].Length; ++i)
                {
                    object convertedValue = propertyData[1][i];
                    outData[PROPDATA_OBJECTID_COL][i] = propertyData[PROPDATA_OBJECTID_COL][i];
                    outData[PROPDATA_PROP_VALUE_COL][i] = ConvertDataValueToDBType(convertedValue, isRefData);
                }
            }
            catch (System.Exception)
            {
                throw ThrowExceptionStatic("Error in PTObjectProperties::ValidatePropertyData. " + "Array passed in for setting property data contains invalid values.", STATUS_INVALID_PARAMETER);
            }

            return outData;
        }

        /// <summary>
        /// Converts the client's data type(XPDATETIME, XPLONG...etc) to the correct db data type(String, int...etc)
        /// </summary>
        /// <param name="propertyValue">Value to be converted</param>
        public static object ConvertDataValueToDBType(object propertyValue, bool isRefData)
        {
            // Reference values become int unless they already are, and null stays null. For string
            // values, an XPDateTime is formatted with the medium-medium format, anything else that
            // is not a string goes through XPConvert.ToString, and an empty result becomes null.
            // For example, "" turns into null, which makes InternalSetData delete the stored
            // value.
            if (isRefData)
            {
                if (null != propertyValue && !(propertyValue is int))
                {
                    propertyValue = XPConvert.ToInteger(propertyValue);
                }
            }
            else
            {
                if (null != propertyValue)
                {
                    if (propertyValue is XPDateTime)
                    {
                        // This write format is also the second one that
                        // StandardizeDataTypeToPropertyType tries when reading a date back.
                        XPDateFormat format = PTObjectPropertiesDateFormatHelper.CreateDateFormat(DATEFORMAT_MEDIUMMEDIUM);
                        propertyValue = format.Format((XPDateTime)propertyValue);
                    }
                    else if (!(propertyValue is String))
                    {
                        propertyValue = XPConvert.ToString(propertyValue);
                    }

                    // last minute safety check so we don't store zero length strings in the
                    // database, which causes problems with Oracle storing '' as DB NULL
                    string stringVal = (string)propertyValue;
                    if (0 == stringVal.Length)
                    {
                        propertyValue = null;
                    }
                }
            }
            return propertyValue;
        }

        /// <summary>
        /// This method will go through the property value column and convert the string
        /// values read from the database into the type described by the property's value type.
        /// </summary>
        /// <param name="propIDMask"></param>
        /// <param name="propertyData">Two-dimentional array of porperty data</param>
        private bool StandardizeDataTypeToPropertyType(int propIDMask, object[][] propertyData)
        {
            // Value index 1 follows from the forced object ID and value flags being the first two
            // entries of g_arPropertyPropInfo.
            int propertyValueIndex = 1;
            int propertyTypeIndex;
            // The mask always includes the value type flag; when the name flag is set the
            // localization flag is added too, so name and islocalized sit at indexes 2 and 3 and
            // the value type moves to index 4; with only the localization flag it is at index 3,
            // otherwise at index 2.
            if ((propIDMask & PROPFLAG_NAME) == PROPFLAG_NAME)
            {
                // if they asked for no localization, the value type colum is not returned,
                // if they asked for localization, the value type column will be 4th.
                propertyTypeIndex = 4;
            }
            else
            {
                propertyTypeIndex = ((propIDMask & PROPFLAG_ISLOCALIZED) == PROPFLAG_ISLOCALIZED) ? 3 : 2;
            }

            bool success = true;
            // Each row is converted inside its own try, using that row's value type, so one bad
            // row does not stop the rest.
            for (int i = 0; i < propertyData[0].Length; ++i)
            {
                try
                {
                    object propertyValue = propertyData[propertyValueIndex][i];
                    // If the db property value is null leave as is. 
                    if (null != propertyValue)
                    {
                        // The row's value-type column decides the conversion; types not listed in
                        // the switch keep the string read from the database.
                        switch (XPConvert.ToInteger(propertyData[propertyTypeIndex][i]))
                        {
                            // PTPROPERTY.VALUETYPE
                            case VALUETYPE_NUMERIC:
                                propertyData[propertyValueIndex][i] = XPConvert.ToInteger(propertyValue);
                                break;

                            case 5: /* NUMBER WITH PRECISION */
                                propertyData[propertyValueIndex][i] = XPConvert.ToDouble(propertyValue);
                                break;

                            case VALUETYPE_DATE:
                                // try to parse the value as a valid date by various locale settings,
                                // falling back to the current date
                                try
                                {
                                    // Parsing tries five formats in a fixed order and keeps the
                                    // first that succeeds, catching only XPException. Only when
                                    // all five fail is the current date substituted and logged at
                                    // error level, so an unparsable stored date reads as the
                                    // present moment instead of failing.
                                    XPDateFormat format = PTObjectPropertiesDateFormatHelper.CreateDateFormat(DATEFORMAT_ISHORTDATE);
                                    propertyData[propertyValueIndex][i] = format.Parse((string)propertyValue);
                                }
                                catch (XPException)
                                {
                                    try
                                    {
                                        XPDateFormat format = PTObjectPropertiesDateFormatHelper.CreateDateFormat(DATEFORMAT_MEDIUMMEDIUM);
                                        propertyData[propertyValueIndex][i] = format.Parse((string)propertyValue);
                                    }
                                    catch (XPException)
                                    {
                                        try
                                        {
                                            XPDateFormat format = PTObjectPropertiesDateFormatHelper.CreateDateFormat(DATEFORMAT_MEDIUMENGLISH);
                                            propertyData[propertyValueIndex][i] = format.Parse((string)propertyValue);
                                        }
                                        catch (XPException)
                                        {
                                            try
                                            {
                                                XPDateFormat format = PTObjectPropertiesDateFormatHelper.CreateDateFormat(DATEFORMAT_USERLOCALEMEDIUMMEDIUM);
                                                propertyData[propertyValueIndex][i] = format.Parse((string)propertyValue);
                                            }
                                            catch (XPException)
                                            {
                                                try
                                                {
                                                    XPDateFormat format = PTObjectPropertiesDateFormatHelper.CreateDateFormat(DATEFORMAT_XML);
                                                    propertyData[propertyValueIndex][i] = format.Parse((string)propertyValue);
                                                }
                                                catch (XPException)
                                                {
                                                    logger.Error("Error in PTObjectProperties::StandardizeDataTypeToPropertyType. There was an error casting a value to the required type. " + (string)propertyValue + " defaulting to current date");
                                                    propertyData[propertyValueIndex][i] = new XPDateTime();
                                                }
                                            }
                                        }
                                    }
                                }
                                break;

                            case VALUETYPE_PASSWORD:
                                if (null != propertyValue)
                                {
                                    // Stored passwords are never returned to callers; the mask
                                    // takes their place, and InternalSetData treats the same mask
                                    // on write as "leave unchanged".
                                    propertyData[propertyValueIndex][i] = "********";
                                }
                                break;
                        }
                    }
                }
                catch (System.Exception e)
                {
                    // Any other conversion failure leaves that row's raw string, the remaining rows
                    // are still converted, and false is returned; the caller ignores the return
                    // value.
                    logger.Debug("Error in PTObjectProperties::StandardizeDataTypeToPropertyType. There was an error casting a value to the required type. " + e.Message);
                    success = false;
                }
            }

            return success;
        }

        /// <summary>
        /// Replaces the name and description values in the propertyData array with the
        /// object's name and description, if they are non-empty strings.
        /// </summary>
        /// <param name="propertyData">Two-dimontional array of object data</param>
        private void UpdateNameAndDescriptionInPropData(object[][] propertyData)
        {
            // Scans every row and matches on the property ID column; an empty m_name or
            // m_description leaves the database value in place.
            for (int i = 0; i < propertyData[0].Length; ++i)
            {
                switch (XPConvert.ToInteger(propertyData[PROPDATA_OBJECTID_COL][i]))
                {
                    case PROP_OBJECTID_NAME:
                        // m_name and m_description must be non-null whenever a query returns
                        // property ID 1 or 2, because their Length is read here.
                        if (0 < m_name.Length)
                        {
                            propertyData[PROPDATA_PROP_VALUE_COL][i] = m_name;
                        }
                        break;

                    case PROP_OBJECTID_DESCRIPTION:
                        if (0 < m_description.Length)
                        {
                            propertyData[PROPDATA_PROP_VALUE_COL][i] = m_description;
                        }
                        break;
                }
            }
        }

        /*=====================================================STATIC=====================================================*/

        private static readonly PropInfo[] g_arPropertyPropInfo = {
                                        new PropInfo(PROPFLAG_OBJECTID,	        "pcm.PROPERTYID AS PROPERTYID"),
				                        new PropInfo(PROPFLAG_VALUE,		    "pd.VALUE"),
				                        new PropInfo(PROPFLAG_NAME,		        "p.NAME"),
				                        new PropInfo(PROPFLAG_ISLOCALIZED,	    "p.ISLOCALIZED"),
                                        new PropInfo(PROPFLAG_VALUETYPE,	    "p.VALUETYPE"),
				                        new PropInfo(PROPFLAG_HREF,	            "p.HREF"),
				                        new PropInfo(PROPFLAG_READONLYVALUE,    "p.READONLYVALUE"),
				                        new PropInfo(PROPFLAG_REFCLASS,         "p.REFCLASS"),
                                        new PropInfo(PROPFLAG_MULTIVALUED,      "p.MULTIVALUED"),
				                        new PropInfo(PROPFLAG_VISIBLE,	        "p.VISIBLE"),
				                        new PropInfo(PROPFLAG_MANDATORY,        "p.MANDATORY"),
                                        new PropInfo(PROPFLAG_PICKTYPE,         "p.PICKTYPE")
                                      };
        
        /// <summary>
        /// Static field initializers run in textual order, so this array can reuse entries of
        /// g_arPropertyPropInfo only because it is declared after it. It matches that array index
        /// for index, with the value entry's expression replaced by NULL, so its parse yields the
        /// same columns with NULL in the value position, substituted as the fourth query token. Any
        /// entry added to one array needs a matching entry at the same index in the other.
        /// </summary>
        private static readonly PropInfo[] g_arPropertyPropInfoNullValueColumn = { 
                                        g_arPropertyPropInfo[0],
                                        // replace value column "pd.value" to "NULL"
                                        new PropInfo(PROPFLAG_VALUE,		    "NULL"),                                        
                                        g_arPropertyPropInfo[2],
				                        g_arPropertyPropInfo[3],
				                        g_arPropertyPropInfo[4],
				                        g_arPropertyPropInfo[5],
				                        g_arPropertyPropInfo[6],
				                        g_arPropertyPropInfo[7],
                                        g_arPropertyPropInfo[8],
				                        g_arPropertyPropInfo[9],
				                        g_arPropertyPropInfo[10],
                                        g_arPropertyPropInfo[11]
                                      };
    }
}
