/*
 * Plain data holders for the upgrade logic: most classes are nested in the partial
 * PTUpgradeManager, and PTUpgradeSeedItemInfo sits at namespace level. Nearly every constructor
 * copies its arguments into fields unchanged and does no validation, so null strings and zero
 * numbers are kept as given. Only three places add logic: NewTableInfo's shorter constructor
 * reuses the table name as the primary key suffix, NewViewInfo's shorter constructor fills in the
 * Oracle database type, and PTUpgradeSeedItemInfo keeps its version-to-update from falling below
 * its own version. Many types carry a double version number, and the Defunct types carry two, one
 * for when the item existed and one for when it was dropped.
 */
using System;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.admin {
    /// <summary> This class is used to gather information about, and determine what changes
    /// need to be made in the database and dalrilia home directories.  It
    /// also makes the changes (after getting consent from the user, or from the
    /// upgrader program itself) to the database and dalrilia home directory
    /// structure.
    /// </summary>
    public partial class PTUpgradeManager:PTBase, IPTUpgradeManager {

        // *********************************************************************************
        //									INFO CLASSES
        // *********************************************************************************

        public class PTUpgradeParameter:PTBase {

            /// <summary>
            /// The constructor assigns these four public fields directly; callers may also change
            /// them afterwards, since nothing here is read-only.
            /// </summary>
            public string m_sKey;
            public string m_sPrompt;
            public string m_sValue;
            /// <summary>
            /// An int code chosen by the caller; this class gives the number no meaning of its own.
            /// </summary>
            public int m_iDatatype;

            /// <summary>
            /// Arguments are stored exactly as passed, so a null prompt or value stays null.
            /// </summary>
            public PTUpgradeParameter(string sKey, string sPrompt, string sValue, int iDatatype) {
                m_sKey = sKey;
                m_sPrompt = sPrompt;
                m_sValue = sValue;
                m_iDatatype = iDatatype;
            }
        }

        //this class is used to store information about an (object that was stored by
        //5.0 but not allowed in 4.5 folder) that will be deleted by the 5.0 -> 4.5 ugprader
        public class DisallowedDupNameInfo {

            public string sObjectType;
            public XPArrayList alObjectNames; //arraylist of strings
            public string sPath;

            /// <summary>
            /// Nothing is initialised here, so all three fields start as null until the caller
            /// assigns them.
            /// </summary>
            public DisallowedDupNameInfo() {
            }
        }

        /// <summary>
        /// Describes a column to add to an existing table when upgrading to fDalriliaVersion, with
        /// its default value and nullability.
        /// </summary>
        public class InsertedColInfo {

            /// <summary>
            /// The summary names fDalriliaVersion as the upgrade target; the remaining fields give
            /// the column's type code, width, default and how NULL and date handling are set.
            /// </summary>
            public string pchTableName;
            public string pchColumnName;
            public int Datatype;
            public int lWidth;
            /// <summary>
            /// pchDefaultVal and bSetDateNow are stored independently; this class does not check
            /// that only one of them is used.
            /// </summary>
            public string pchDefaultVal;
            public bool bAllowNULL;
            public bool bSetDateNow;
            public double fDalriliaVersion;


            /// <summary>
            /// iDatatype comes before iWidth and both are int, so passing them in the wrong order
            /// still compiles and only shows up as a wrong column definition; the same holds for
            /// the two adjacent bool flags.
            /// </summary>
            public InsertedColInfo(string sTableName, string sColumnName, int iDatatype, int iWidth, string sDefaultVal, bool bAllowNULLarg, bool bSetDateNowarg, double fDalriliaVersionArg) {
                pchTableName = sTableName;
                pchColumnName = sColumnName;
                Datatype = iDatatype;
                lWidth = iWidth;
                pchDefaultVal = sDefaultVal;
                bAllowNULL = bAllowNULLarg;
                bSetDateNow = bSetDateNowarg;
                fDalriliaVersion = fDalriliaVersionArg;
            }
        }

        /// <summary>
        /// Describes a column to remove from a table as of fDalriliaVersion.
        /// </summary>
        public class DeletedColInfo {

            /// <summary>
            /// fDalriliaVersion is a double despite its prefix, and the constructor copies the
            /// dbl-named argument into it with no conversion.
            /// </summary>
            public string pchTableName;
            public string pchColumnName;
            public double fDalriliaVersion;

            public DeletedColInfo(string sTableName, string sColumnName, double dblDalriliaVersion) {
                pchTableName = sTableName;
                pchColumnName = sColumnName;
                fDalriliaVersion = dblDalriliaVersion;
            }
        }

        /// <summary>
        /// Describes one column of a NewTableInfo; the internal constructor limits creation to code
        /// in the same assembly.
        /// </summary>
        public class NewColInfo {

            internal string pchColumnName;
            internal int Datatype;
            internal int lWidth;
            internal bool bAllowNULL;
            /// <summary>
            /// bPartOfPrimaryKey and bAllowNULL are set independently; the constructor does not
            /// reject a key column that allows NULL.
            /// </summary>
            internal bool bPartOfPrimaryKey;

            /// <summary>
            /// Datatype and width are adjacent int parameters, and NULL and key flags are adjacent
            /// bools, so argument order must be kept when adding entries.
            /// </summary>
            internal NewColInfo(string sColNameArg, int iDatatypeArg, int iWidthArg, bool bAllowNULLArg, bool bPartOfPrimaryKeyArg) {
                pchColumnName = sColNameArg;
                Datatype = iDatatypeArg;
                lWidth = iWidthArg;
                bAllowNULL = bAllowNULLArg;
                bPartOfPrimaryKey = bPartOfPrimaryKeyArg;
            }
        }

        /// <summary>
        /// Describes a whole table to create as of fDalriliaVersion, with its columns in order.
        /// </summary>
        public class NewTableInfo {

            internal string pchTableName;
            internal string pchPrimaryKeySuffix;// Primary key name do not have to match with the table name. It can
            // be different. truncated version of table name.
            internal bool bHasPrimaryKey;
            /// <summary>
            /// Stored as given alongside bHasPrimaryKey; neither constructor checks how the two
            /// flags combine.
            /// </summary>
            internal bool bIndexOrganized;
            internal double fDalriliaVersion;
            /// <summary>
            /// The array reference is stored as is, so later changes to the caller's array are
            /// visible through this field; its order is the column order.
            /// </summary>
            internal PTUpgradeManager.NewColInfo[] pColumns;

            /// <summary>
            /// This overload sets pchPrimaryKeySuffix to the table name, so the key name follows
            /// the table name by default.
            /// </summary>
            internal NewTableInfo(string sTableNameArg, bool bHasPrimaryKeyArg, bool bIndexOrganizedArg, double fDalriliaVersionArg, PTUpgradeManager.NewColInfo[] pColumnsArg) {
                pchTableName = sTableNameArg;
                pchPrimaryKeySuffix = sTableNameArg;
                bHasPrimaryKey = bHasPrimaryKeyArg;
                bIndexOrganized = bIndexOrganizedArg;
                fDalriliaVersion = fDalriliaVersionArg;
                pColumns = pColumnsArg;
            }


            /// <summary>
            /// Use this overload when the primary key name must differ from the table name; the
            /// suffix argument comes before the column array.
            /// </summary>
            internal NewTableInfo(string sTableNameArg, bool bHasPrimaryKeyArg, bool bIndexOrganizedArg, double fDalriliaVersionArg, string sPrimaryKeySuffix, PTUpgradeManager.NewColInfo[] pColumnsArg) {
                pchTableName = sTableNameArg;
                pchPrimaryKeySuffix = sPrimaryKeySuffix;
                bHasPrimaryKey = bHasPrimaryKeyArg;
                bIndexOrganized = bIndexOrganizedArg;
                fDalriliaVersion = fDalriliaVersionArg;
                pColumns = pColumnsArg;
            }
        }

        /// <summary>
        /// Describes an index to create on a table as of fDalriliaVersion.
        /// </summary>
        public class NewIndexInfo {

            internal string pchTableName;
            internal string pchIndexName;
            /// <summary>
            /// All indexed columns are held in one string; this class sets no separator or format
            /// for them.
            /// </summary>
            internal string pchColumnNames;
            internal bool bUnique;
            internal bool bPrimaryKey;
            internal bool bPrimaryKeyAlreadyExists;
            internal double fDalriliaVersion;

            /// <summary>
            /// Three bools in a row (unique, primary key, primary key already exists) are easy to
            /// swap by mistake, since any order compiles.
            /// </summary>
            internal NewIndexInfo(string sTableNameArg, string sIndexNameArg, string sColumnNamesArg, bool bUniqueArg, bool bPrimaryKeyArg, bool bPrimaryKeyAlreadyExistsArg, double fDalriliaVersionArg) {
                pchTableName = sTableNameArg;
                pchIndexName = sIndexNameArg;
                pchColumnNames = sColumnNamesArg;
                bUnique = bUniqueArg;
                bPrimaryKey = bPrimaryKeyArg;
                bPrimaryKeyAlreadyExists = bPrimaryKeyAlreadyExistsArg;
                fDalriliaVersion = fDalriliaVersionArg;
            }
        }

        /// <summary>
        /// The fields are public but the constructor is internal, so outside the assembly these can
        /// be read but not created.
        /// </summary>
        public class ServerConfigInfo {
            public int lSettingID;
            public string pchSettingName;

            internal ServerConfigInfo(int iSettingIDArg, string sSettingNameArg) {
                lSettingID = iSettingIDArg;
                pchSettingName = sSettingNameArg;
            }
        }

        /// <summary>
        /// Tracks both the version a view was created in and the version it was last altered in,
        /// along with the database type its text is meant for.
        /// </summary>
        public class NewViewInfo {

            internal string pchViewName;
            internal string pchViewText;
            internal double fCreatedInDalriliaVersion;
            internal double fAlteredInDalriliaVersion;
            internal int nDBType;

            /// <summary>
            /// Without an explicit database type, the view is tagged with the Oracle constant from
            /// OKDBConstants.
            /// </summary>
            public NewViewInfo(string sViewNameArg, string sViewTextArg, double fCreatedInDalriliaVersionArg, double fAlteredInDalriliaVersionArg) {
                pchViewName = sViewNameArg;
                pchViewText = sViewTextArg;
                fCreatedInDalriliaVersion = fCreatedInDalriliaVersionArg;
                fAlteredInDalriliaVersion = fAlteredInDalriliaVersionArg;
                nDBType = com.dalrilia.openkernel.db.OKDBConstants.DB_TYPE_ORACLE;
            }


            /// <summary>
            /// The nDBType parameter has the same name as the field, so the this. qualifier is
            /// needed; without it the parameter would be assigned to itself and the field would
            /// stay 0.
            /// </summary>
            public NewViewInfo(string sViewNameArg, string sViewTextArg, double fCreatedInDalriliaVersionArg, double fAlteredInDalriliaVersionArg, int nDBType) {
                pchViewName = sViewNameArg;
                pchViewText = sViewTextArg;
                fCreatedInDalriliaVersion = fCreatedInDalriliaVersionArg;
                fAlteredInDalriliaVersion = fAlteredInDalriliaVersionArg;
                this.nDBType = nDBType;
            }
        }

        /// <summary>
        /// Holds only a class ID.
        /// </summary>
        public class DefunctClassInfo {

            internal int lClassID;

            public DefunctClassInfo(int iClassIDArg) {
                lClassID = iClassIDArg;
            }
        }

        /// <summary>
        /// Pairs an object name with an int type code; the meaning of the code is not defined in
        /// this class.
        /// </summary>
        public class OracleMaterializationObjectInfo {

            internal string sObjectName;
            internal int iObjectType;

            public OracleMaterializationObjectInfo(string sName, int iType) {
                sObjectName = sName ;
                iObjectType = iType;
            }
            
        }


        /// <summary>
        /// One row of class metadata: its ID, description, backing table and the three column names
        /// used for object ID, name and folder ID.
        /// </summary>
        public class ClassInfo {

            internal int lClassID;
            internal string pchClassDesc;
            internal string pchTableName;
            internal string pchObjectIDCol;
            internal string pchNameCol;
            internal string pchFolderIDCol;
            /// <summary>
            /// fCounterVersion and fDescVersion are two separate versions, stored from the
            /// d-prefixed double arguments.
            /// </summary>
            internal double fCounterVersion;
            internal double fDescVersion;
            internal bool bRequiresUniqueNames;

            /// <summary>
            /// Three string column arguments follow the table name in a fixed order (object ID,
            /// name, folder ID); swapping them compiles but points at the wrong columns.
            /// </summary>
            public ClassInfo(int iClassIDArg, string sDescArg, string sTableArg, string sObjIDColArg, string sNameColArg, string sFolderIDColArg, double dCounterVersionArg, double dDescVersionArg, bool bRequiresUniqueNamesArg) {
                lClassID = iClassIDArg;
                pchClassDesc = sDescArg;
                pchTableName = sTableArg;
                pchObjectIDCol = sObjIDColArg;
                pchNameCol = sNameColArg;
                pchFolderIDCol = sFolderIDColArg;
                fCounterVersion = dCounterVersionArg;
                fDescVersion = dDescVersionArg;
                bRequiresUniqueNames = bRequiresUniqueNamesArg;
            }
        }

        /// <summary>
        /// Records a rename from pchOldName to pchNewName within one table.
        /// </summary>
        public class ObjectNameChangeInfo {

            internal string pchTableName;
            internal string pchOldName;
            internal string pchNewName;

            public ObjectNameChangeInfo(string sTableNameArg, string sOldNameArg, string sNewNameArg) {
                pchTableName = sTableNameArg;
                pchOldName = sOldNameArg;
                pchNewName = sNewNameArg;
            }
        }

        /// <summary>
        /// Maps each 4.5 security level (None, Read, Write, Approve) to an int value for the table
        /// named in pchTableName and the class in lClassID.
        /// </summary>
        public class strSecurityMapping {

            public string pchTableName;
            public int l50ValueFor45None;
            public int l50ValueFor45Read;
            public int l50ValueFor45Write;
            public int l50ValueFor45Approve;
            public int lClassID;

            /// <summary>
            /// The four level values must be passed in the order None, Read, Write, Approve,
            /// followed by the class ID; all five are int, so a wrong order is not caught at
            /// compile time.
            /// </summary>
            public strSecurityMapping(string pchTableNameArg,
                                       int l50ValueFor45NoneArg,
                                       int l50ValueFor45ReadArg,
                                       int l50ValueFor45WriteArg,
                                       int l50ValueFor45ApproveArg,
                                       int lClassIDArg) {

                pchTableName = pchTableNameArg;
                l50ValueFor45None = l50ValueFor45NoneArg;
                l50ValueFor45Read = l50ValueFor45ReadArg;
                l50ValueFor45Write = l50ValueFor45WriteArg;
                l50ValueFor45Approve = l50ValueFor45ApproveArg;
                lClassID = lClassIDArg;
            }
        }

        /// <summary>
        /// Holds one device record; lObjectID is an int despite its prefix, and the five strings
        /// are stored unchanged, null included.
        /// </summary>
        public class DevicesInfo {

            internal int lObjectID;
            internal string sName;
            internal string sDesc;
            internal string sUniqueID;
            internal string sObjectProperties;
            internal string sGUID;

            public DevicesInfo(int lObjectIDArg, string sNameArg, string sDescArg, string sUniqueIDArg, string sObjectPropertiesArg, string sGUIDArg) {
                lObjectID = lObjectIDArg;
                sName = sNameArg;
                sDesc = sDescArg;
                sUniqueID = sUniqueIDArg;
                sObjectProperties = sObjectPropertiesArg;
                sGUID = sGUIDArg;
            }
        }

        /// <summary>
        /// A column whose NULLs must be filled, either with m_sDefaultValue or with the current
        /// time when m_bIsDateThatShouldBeNow is set. Applies from m_dblNewInDalriliaVersion
        /// onward.
        /// </summary>
        public class ColThatShouldNotBeNull {

            public string m_sTableName;
            public string m_sColName;
            public string m_sDefaultValue;
            public bool m_bIsDateThatShouldBeNow;
            /// <summary>
            /// Unlike the other fields this one is internal, so code outside the assembly can set
            /// the column details but cannot read the version.
            /// </summary>
            internal double m_dblNewInDalriliaVersion;

            /// <summary>
            /// Stores the arguments unchanged; a null default value together with
            /// bIsDateThatShouldBeNow false is not rejected here.
            /// </summary>
            public ColThatShouldNotBeNull(string sTableName, string sColName, string sDefaultValue, bool bIsDateThatShouldBeNow, double dblNewInDalriliaVersion) {
                m_sTableName = sTableName;
                m_sColName = sColName;
                m_sDefaultValue = sDefaultValue;
                m_bIsDateThatShouldBeNow = bIsDateThatShouldBeNow;
                m_dblNewInDalriliaVersion = dblNewInDalriliaVersion;
            }
        }

        /// <summary>
        /// Links a table and a folder name to a class ID; the constructor is internal.
        /// </summary>
        public class AdminFolderInfo {

            internal string pchTableName;
            internal string pchFolderName;
            internal int lClassID;

            internal AdminFolderInfo(string sTableNameArg, string sFolderNameArg, int iClassIDArg) {
                pchTableName = sTableNameArg;
                pchFolderName = sFolderNameArg;
                lClassID = iClassIDArg;
            }
        }

        /// <summary>
        /// Names an index on a table together with the version range it covered, from
        /// dblExistedInDalriliaVersion up to dblDroppedInDalriliaVersion.
        /// </summary>
        public class DefunctIndexInfo {

            internal string pchTableName;
            internal string pchIndexName;
            internal double dblExistedInDalriliaVersion;
            internal double dblDroppedInDalriliaVersion;

            /// <summary>
            /// The two version arguments are adjacent doubles, existed first and dropped second;
            /// the constructor does not check that the first is lower.
            /// </summary>
            internal DefunctIndexInfo(string sTableNameArg,
                                       string sIndexNameArg,
                                       double dblExistedInDalriliaVersionArg,
                                       double dblDroppedInDalriliaVersionArg) {
                pchTableName = sTableNameArg;
                pchIndexName = sIndexNameArg;
                dblExistedInDalriliaVersion = dblExistedInDalriliaVersionArg;
                dblDroppedInDalriliaVersion = dblDroppedInDalriliaVersionArg;
            }
        }

        /// <summary>
        /// Same version pair as DefunctIndexInfo, but for a whole table.
        /// </summary>
        public class DefunctTableInfo {

            internal string pchTableName;
            internal double dblExistedInDalriliaVersion;
            internal double dblDroppedInDalriliaVersion;

            /// <summary>
            /// Takes existed first, then dropped, with no check on how the two compare.
            /// </summary>
            internal DefunctTableInfo(string sTableNameArg,
                                       double dblExistedInDalriliaVersionArg,
                                       double dblDroppedInDalriliaVersionArg) {
                pchTableName = sTableNameArg;
                dblExistedInDalriliaVersion = dblExistedInDalriliaVersionArg;
                dblDroppedInDalriliaVersion = dblDroppedInDalriliaVersionArg;
            }
        }

        /// <summary>
        /// Same version pair, for one column of a table.
        /// </summary>
        public class DefunctColInfo {

            internal string pchTableName;
            internal string pchColumnName;
            internal double dblExistedInDalriliaVersion;
            internal double dblDroppedInDalriliaVersion;

            /// <summary>
            /// Column name follows table name; both version doubles come in the order existed,
            /// dropped.
            /// </summary>
            internal DefunctColInfo(string sTableNameArg,
                                     string sColumnNameArg,
                                     double dblExistedInDalriliaVersionArg,
                                     double dblDroppedInDalriliaVersionArg) {
                pchTableName = sTableNameArg;
                pchColumnName = sColumnNameArg;
                dblExistedInDalriliaVersion = dblExistedInDalriliaVersionArg;
                dblDroppedInDalriliaVersion = dblDroppedInDalriliaVersionArg;
            }

        }

        /// <summary>
        /// Same version pair, for a view identified only by name.
        /// </summary>
        public class DefunctViewInfo {

            internal string sViewName;
            internal double dblExistedInDalriliaVersion;
            internal double dblDroppedInDalriliaVersion;

            internal DefunctViewInfo(string sViewNameArg,
                                      double dblExistedInDalriliaVersionArg,
                                      double dblDroppedInDalriliaVersionArg) {
                sViewName = sViewNameArg;
                dblExistedInDalriliaVersion = dblExistedInDalriliaVersionArg;
                dblDroppedInDalriliaVersion = dblDroppedInDalriliaVersionArg;
            }

        }
        /// <summary>
        /// Pairs a gadget URL with its help URL; both strings are stored unchanged.
        /// </summary>
        public class CollabHelpURLInfo {
            internal string pchGadgetURL;
            internal string pchHelpURL;

            internal CollabHelpURLInfo(string sGadgetURLArg, string sHelpURLArg) {
                pchGadgetURL = sGadgetURLArg;
                pchHelpURL = sHelpURLArg;
            }
        }
    }

    /// <summary> This is another Info Object.  It is used to seed the
    /// database with initial data.
    /// </summary>  
	public class PTUpgradeSeedItemInfo{

        /// <summary>
        /// Declared at namespace level rather than inside PTUpgradeManager, so it is referred to
        /// without the outer class name.
        /// </summary>
        public string			pchColumnName;      //Column name for which the this value should be seeded
        public double           fDalriliaVersion;        //Portal version in which this column ws created
        public string			pchColumnValue;     //The value that gets seeded in to the coln. NULLL if this column is to be set to Now
        /// <summary>
        /// Stored separately from pchColumnValue; the constructor does not check that the value is
        /// null when this flag is true.
        /// </summary>
        public bool				bSetToNow;
        public int              Datatype;
        public bool             bInPrimaryKey;      // indicates whether the column that is getting seeded is part of the primary key.
        public double           fVersionToUpdateValue;  //Version of the column whose value this function is replacing. 5.7 Upgrades have effects on 5.6 colums. This will hold the older version value.

        /// <summary>
        /// Chains to the full constructor with the column's own version as the version to update,
        /// so fVersionToUpdateValue ends up equal to fDalriliaVersion.
        /// </summary>
        public PTUpgradeSeedItemInfo(string sColNameArg, double dDalriliaVersionArg, string sColumnValueArg, bool bSetToNowArg, int iDatatypeArg, bool bInPrimaryKeyArg) : this(sColNameArg, dDalriliaVersionArg, sColumnValueArg, bSetToNowArg, iDatatypeArg, bInPrimaryKeyArg, dDalriliaVersionArg){
        }

        public PTUpgradeSeedItemInfo(string sColNameArg, double dDalriliaVersionArg, string sColumnValueArg, bool bSetToNowArg, int iDatatypeArg, bool bInPrimaryKeyArg, double dVersionToUpdateValue) {
            pchColumnName = sColNameArg;
            fDalriliaVersion = dDalriliaVersionArg;
            pchColumnValue = sColumnValueArg;
            bSetToNow = bSetToNowArg;
            Datatype = iDatatypeArg;
            bInPrimaryKey = bInPrimaryKeyArg;                                                                         
            // Keeps fVersionToUpdateValue from going below fDalriliaVersion: with version 5.6 and
            // 5.5 passed, the field becomes 5.6; with 5.7 passed it stays 5.7; an equal value
            // takes the else branch and is kept as is.
            if (dVersionToUpdateValue < dDalriliaVersionArg) {
                fVersionToUpdateValue = dDalriliaVersionArg;
            } else {
                fVersionToUpdateValue = dVersionToUpdateValue;
            }
        }
	}
}
