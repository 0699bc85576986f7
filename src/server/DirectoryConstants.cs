//---- CONSTANT TABLES used by the directory objects of the server (catalog, folders, cards, data sources)

namespace com.dalrilia.server
{
   /// <summary>
   /// Result-set arguments of the data source upgrade queries: -1 asks the database layer for its
   /// default timeout (CreateCursor) and for every row (Open).
   /// </summary>
   public sealed class PT
   {
      public const int RS_GET_THESE_COLUMNS = -1;
      public const int RS_MAX_ROWS_UNLIMITED = -1;
   } // PT

   /// <summary>
   /// Names under which a data source keeps its settings in its property bag. The upgrade code
   /// reads the repository info back under the same "DSREPOSITORYINFO" name.
   /// </summary>
   public sealed class D
   {
      public const string DIR_PROP_URLTYPE = "URLTYPE";
      public const string DIR_PROP_WEBSERVICEID = "WEBSERVICEID";
      public const string DIR_PROP_DSBROWSERCLSID = "DSBROWSERCLSID";
      public const string DIR_PROP_DSPROVIDERCLSID = "DSPROVIDERCLSID";
      public const string DIR_PROP_IMAGEUUID = "IMAGEUUID";
      public const string DIR_PROP_URLPREFIX = "URLPREFIX";
      public const string DIR_PROP_DSREPOSITORYINFO = "DSREPOSITORYINFO";
   } // D

   /// <summary>
   /// Values a data source writes into card settings while importing a document, and the
   /// relative prefix of gateway URLs ("_", as the upgrade code passes to AssembleGatewayURI).
   /// </summary>
   public sealed class TIEXPConstants
   {
      public const int USE_GIVEN_VALUE = 1;
      public const string RELATIVE_GATEWAY_URL_PREFIX = "_";
   } // TIEXPConstants

   /// <summary>
   /// Dependency types of the references a card writes into a migration package, built from the
   /// PT_OBJECT_DEPENDENCY_TYPES bits the same way the other objects build theirs: the owner as
   /// the admin folders write theirs (9), plain references as optional (5), and the folders the
   /// card is filed in with the INFOLDER bit that marks a parent folder on import (3).
   /// </summary>
   public sealed class PT_MIGRATEDEPENDENCY
   {
      public const int PT_MIGRATEDEPENDENCY_CONTAINEDBY = PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_BY_UUID | PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_ACL;
      public const int PT_MIGRATEDEPENDENCY_REF = PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_BY_UUID | PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_OPTIONAL;
      public const int PT_MIGRATEDEPENDENCY_SUBSCRIBES = PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_BY_UUID | PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_INFOLDER;
   } // PT_MIGRATEDEPENDENCY

   /// <summary>
   /// Dependency types of the references a folder writes into a migration package (see
   /// PT_MIGRATEDEPENDENCY): its owner, its default subfolder and its classification filters.
   /// </summary>
   public sealed class MigrationClassDependency
   {
      public const int USER_VIA_SYSOBJOWNERID = PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_BY_UUID | PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_ACL;
      public const int FOLDER_EXTRAS = PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_BY_UUID | PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_OPTIONAL;
      public const int CLASSIFICATION_FILTER_FOLDER = PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_BY_UUID | PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_OPTIONAL;
   } // MigrationClassDependency

   /// <summary>
   /// Element names of a folder in a migration package. The base part uses the same names as the
   /// other objects (BASE, NAME, LOCALIZATION, NAMES/DESCRIPTIONS with ITEM rows ...).
   /// </summary>
   public sealed class PTSerializeTagNames
   {
      public const string BASE = "BASE";
      public const string UUID = "UUID";
      public const string NAME = "NAME";
      public const string DESCRIPTION = "DESCRIPTION";
      public const string CREATED = "CREATED";
      public const string ISLOCALIZED = "ISLOCALIZED";
      public const string LANG = "LANG";
      public const string OWNERID = "OWNERID";
      public const string LOCALIZATION = "LOCALIZATION";
      public const string NAMES = "NAMES";
      public const string DESCRIPTIONS = "DESCRIPTIONS";
      public const string ITEM = "ITEM";
      public const string PTFOLDER = "PTFOLDER";
      public const string PTFOLDER_FOLDERLEVEL = "FOLDERLEVEL";
      public const string PTFOLDER_PRESENTATION_HINT = "PRESENTATIONHINT";
      public const string PTFOLDER_CLASSIFICATION_SETTINGS = "CLASSFNSETTINGS";
      public const string PTFOLDER_DEFAULT_SUB_FOLDERID = "DEFAULTSUBFOLDERID";
      public const string PTFOLDER_PATH = "PATH";
      public const string PTFOLDER_DEFAULT_ORDER_BY = "DEFAULTORDERBY";
      public const string PTFOLDER_DEFAULT_SEARCH_ORDER_BY = "DEFAULTSEARCHORDERBY";
      public const string PTFOLDER_EXIST_RR = "EXISTRR";
      public const string PTFOLDER_FOLDERFILTERS = "FOLDERFILTERS";
   } // PTSerializeTagNames

   /// <summary>
   /// Column names of a localized-string row in a migration package, as the cards write them.
   /// </summary>
   public sealed class PTLocalizedStringMigration
   {
      public const string LANG = "LANG";
      public const string LOCALSTRING = "LOCALSTRING";
   } // PTLocalizedStringMigration

   /// <summary>
   /// Folder settings that have no PT_FOLDER_SETTINGS entry. Like the flag settings there, each is
   /// both a setting ID and its bit in the folder's classification flags, on bits not used there.
   /// </summary>
   public sealed class PTFolderSettings
   {
      public const int SUBFOLDER_SECURITY_INHERITANCE = 16;
      public const int ENFORCE_EXACT_SEC_ON_CARD_CR = 32;
      public const int ENFORCE_EXACT_SEC_ON_FOLDER_CR = 128;
   } // PTFolderSettings

   /// <summary>
   /// Operator of a folder's classification filters: none, or a PT_BOOLOPS value.
   /// </summary>
   public sealed class PTFolderClassificationFilterOperator
   {
      public const int NONE = 0;
   } // PTFolderClassificationFilterOperator

   /// <summary>
   /// Row counts passed to IOKDBCursor.Open: one row, or every row (a negative count).
   /// </summary>
   public sealed class IOKDBCursor_Fields
   {
      public const int FO_SINGLE_ROW = 1;
      public const int FO_ZERO_SIZE_VARYING = -1;
      public const int FO_STATIC = -1;
   } // IOKDBCursor_Fields

   /// <summary>
   /// Index argument of IPTAccessList.Add for an entry read back unchanged: -1 appends it.
   /// </summary>
   public sealed class PTObjACLEntryStatus
   {
      public const int UNCHANGED = -1;
   } // PTObjACLEntryStatus

   /// <summary>
   /// Number of PT_FILTEROPS operators (0 to 19); a filter operator of this value is reserved.
   /// </summary>
   public sealed class FilterTypes
   {
      public const int PT_FILTEROP_RESERVED_NUM_FILTEROPS = 20;
   } // FilterTypes
} // namespace
