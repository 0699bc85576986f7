/*
 * Supplies SQL text for property data, property-to-class mappings, managed pick lists and two
 * status tables, looked up by string id. The static constructor fills a table of rows, each
 * holding a T or F flag, a dialect tag, an id and the SQL; every T row is a SELECT and every F row
 * writes. On the first GetQuery call, under a lock on the type, an OpenQueryHelper is built from
 * the database service and that table and initialised, and later calls reuse it. Texts keep ?
 * markers for bound parameters and {n} tokens, which the two-argument overload passes through
 * Global.ReplaceTokens.
 */
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.core;
namespace com.dalrilia.server.impl.properties
{
	/// <summary>
	/// RegisterQueries is the only instance member; the single object in the instance field also
	/// carries the helper that both static GetQuery overloads share.
	/// </summary>
	public class PropertyPkgSQL : IPkgSQL
	{
		/// <summary>
		/// Each constant is the id in the third slot of table rows; an id has either one ANSI row
		/// or one row each for MSSQL, ORCL and DB2, and the value given to GetQuery must equal one
		/// of these strings.
		/// </summary>
		public const System.String BULK_UPDATE_PROPERTY_VALUES = "BULK_UPDATE_PROPERTY_VALUES";
		public const System.String CHECK_ACCESS_TO_PROPERTY = "CHECK_ACCESS_TO_PROPERTY";
		public const System.String CHECK_IS_VALID_PROPERTY = "CHECK_IS_VALID_PROPERTY";
		public const System.String CHECK_FOR_SINGLE_VALUED_PROPERTY = "CHECK_FOR_SINGLE_VALUED_PROPERTY";
		public const System.String COPY_MANAGED_PICKLIST = "COPY_MANAGED_PICKLIST";
		public const System.String DELETE_ALL_MANAGED_PICKLIST_ITEMS = "DELETE_ALL_MANAGED_PICKLIST_ITEMS";
		public const System.String DELETE_ALL_PROPERTY_DATA_FOR_OBJECT = "DELETE_ALL_PROPERTY_DATA_FOR_OBJECT";
		public const System.String DELETE_ALL_PROPERTY_DATA_WITH_PROPERTYID = "DELETE_ALL_PROPERTY_DATA_WITH_PROPERTYID";
		public const System.String DELETE_ALL_PROPERTY_REFDATA_WITH_PROPERTYID = "DELETE_ALL_PROPERTY_REFDATA_WITH_PROPERTYID";
		public const System.String DELETE_ALL_PROPERTY_REFDATA_FOR_OBJECT = "DELETE_ALL_PROPERTY_REFDATA_FOR_OBJECT";
		public const System.String DELETE_CLASS_MAPPINGS_FOR_PROPERTY = "DELETE_CLASS_MAPPINGS_FOR_PROPERTY";
		public const System.String DELETE_MANAGED_PICKLIST_ITEM = "DELETE_MANAGED_PICKLIST_ITEM";
		public const System.String DELETE_PROPERTY_DATA = "DELETE_PROPERTY_DATA";
		public const System.String DELETE_PROPERTY_MAPPING_FOR_CLASS = "DELETE_PROPERTY_MAPPING_FOR_CLASS";
		public const System.String DELETE_PROPERTY_REFERENCES = "DELETE_PROPERTY_REFERENCES";
		public const System.String DELETE_UNMAPPED_PROPERTY_DATA = "DELETE_UNMAPPED_PROPERTY_DATA";
		public const System.String DELETE_USER_INFO_PROP_MAP_ENTRIES = "DELETE_USER_INFO_PROP_MAP_ENTRIES";
		public const System.String INSERT_MANAGED_PICKLIST_ITEM = "INSERT_MANAGED_PICKLIST_ITEM";
		public const System.String INSERT_PROPERTY_CLASS_MAPPING = "INSERT_PROPERTY_CLASS_MAPPING";
		public const System.String INSERT_PROPERTY_DATA = "INSERT_PROPERTY_DATA";
		public const System.String INSERT_PROPERTY_DATA_REF = "INSERT_PROPERTY_DATA_REF";
		public const System.String QUERY_ALL_PROPERTY_DATA = "QUERY_ALL_PROPERTY_DATA";
		public const System.String QUERY_ALL_PROPERTY_MAPPINGS_FOR_CLASS = "QUERY_ALL_PROPERTY_MAPPINGS_FOR_CLASS";
		public const System.String QUERY_CLASS_MAPPINGS_FOR_PROPERTY = "QUERY_CLASS_MAPPINGS_FOR_PROPERTY";
		public const System.String QUERY_MANAGED_PICKLIST_DATA = "QUERY_MANAGED_PICKLIST_DATA";
		public const System.String QUERY_PICKTREE_DATA = "QUERY_PICKTREE_DATA";
		public const System.String QUERY_PROPERTY_MAPPING_FOR_CLASS = "QUERY_PROPERTY_MAPPING_FOR_CLASS";
		public const System.String QUERY_SINGLE_PROPERTY_DATA = "QUERY_SINGLE_PROPERTY_DATA";
		public const System.String UPDATE_FOLDER_STATUS = "UPDATE_FOLDER_STATUS";
		public const System.String UPDATE_PROPERTY_DATA = "UPDATE_PROPERTY_DATA";
		public const System.String UPDATE_SEARCH_STATUS = "UPDATE_SEARCH_STATUS";
		/// <summary>
		/// Filled once by the static constructor with 43 rows of four strings; adding a query means
		/// growing the array size given there as well as adding its row.
		/// </summary>
		private static readonly System.String[][] dbQueries;
		/// <summary>
		/// Created by its field initializer, which runs before the static constructor body, so it
		/// exists before dbQueries is set; its implicit constructor does not touch dbQueries.
		/// </summary>
		private static PropertyPkgSQL instance = new PropertyPkgSQL();
		/// <summary>
		/// Null until the first GetQuery call; read and written only inside the lock on the type.
		/// </summary>
		private OpenQueryHelper helper;

		/// <summary>
		/// Returns the raw text for id with ? markers and any {n} tokens left in place, so it suits
		/// queries without tokens. The null check, construction and Init all run inside the lock,
		/// so concurrent first calls build one helper and no other thread reaches helper.GetQuery
		/// while Init is still running.
		/// </summary>
		public static System.String GetQuery(System.String id)
		{
			lock (typeof(PropertyPkgSQL))
			{
				if (instance.helper == null)
				{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.properties");
					instance.helper.Init();
				}
				return instance.helper.GetQuery(id);
			}
		}
		
		/// <summary>
		/// Same lookup and lazy setup as the one-argument overload, then returns what
		/// Global.ReplaceTokens makes of the text and formattingArgs; the texts use {0} to {4} as
		/// tokens, while the ? markers stay for parameter binding.
		/// </summary>
		public static System.String GetQuery(System.String id, System.Object[] formattingArgs)
		{
			System.String s;
			lock (typeof(PropertyPkgSQL))
			{
				if (instance.helper == null)
				{
					instance.helper = new OpenQueryHelper(InternalSession.GetDatabaseService(), dbQueries, "com.dalrilia.server.impl.properties");
					instance.helper.Init();
				}
				s = instance.helper.GetQuery(id);
				// ReplaceTokens also runs while the lock is held, because the return sits inside
				// the locked block.
				return com.dalrilia.server.impl.core.Global.ReplaceTokens(s, formattingArgs);
			}
		}
		
		/// <summary>
		/// Hands back the same array the helper is built from, not a copy.
		/// </summary>
		public virtual System.String[][] RegisterQueries()
		{
			return dbQueries;
		}
		/// <summary>
		/// Runs once before any static member is used, so dbQueries is filled before GetQuery can
		/// pass it to the helper.
		/// </summary>
		static PropertyPkgSQL()
		{
			{
				System.String[][] tempQuery = new System.String[43][];
				// Parameters in order: new value, class id, property id, old value; every row of
				// the {0} table for that class and property whose value equals the old one gets
				// the new value and a fresh timestamp. The three rows differ only in the
				// current-time expression.
				tempQuery[0] = new System.String[]{"F", "MSSQL", BULK_UPDATE_PROPERTY_VALUES, "UPDATE {0} SET VALUE=?, LASTMODIFIED_T=GETDATE() WHERE CLASSID=? AND PROPERTYID=? AND VALUE=?"};
				tempQuery[1] = new System.String[]{"F", "ORCL", BULK_UPDATE_PROPERTY_VALUES, "UPDATE {0} SET VALUE=?, LASTMODIFIED_T=SYSDATE WHERE CLASSID=? AND PROPERTYID=? AND VALUE=?"};
				tempQuery[2] = new System.String[]{"F", "DB2", BULK_UPDATE_PROPERTY_VALUES, "UPDATE {0} SET VALUE=?, LASTMODIFIED_T=CURRENT TIMESTAMP WHERE CLASSID=? AND PROPERTYID=? AND VALUE=?"};
				// Binds user id, property id and minimum access level; a row comes back only if
				// one of the user's groups has a security entry for that object, with CLASSID
				// fixed at 36, at or above the level, so an empty result means no access and
				// several qualifying groups give several rows.
				tempQuery[3] = new System.String[]{"T", "ANSI", CHECK_ACCESS_TO_PROPERTY, "SELECT os.OBJECTID AS PROPERTYID FROM PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm WHERE gm.USERID=? AND os.OBJECTID=? AND os.CLASSID=36 AND os.ACCESSLEVEL >= ? AND os.GROUPID=gm.GROUPID"};
				tempQuery[4] = new System.String[]{"T", "ANSI", CHECK_IS_VALID_PROPERTY, "SELECT ObjectID FROM PTProperties WHERE ObjectID = ?"};
				// Returns VALUETYPE only for a property with MULTIVALUED=0; a multi-valued or
				// unknown property id gives no row.
				tempQuery[5] = new System.String[]{"T", "ANSI", CHECK_FOR_SINGLE_VALUED_PROPERTY, "SELECT VALUETYPE FROM PTPROPERTIES p WHERE p.MULTIVALUED=0 AND p.OBJECTID=?"};
				// {0} is spliced into the select list as the target property id, while ? binds the
				// source property id; every pick item is copied with its sort data.
				tempQuery[6] = new System.String[]{"F", "ANSI", COPY_MANAGED_PICKLIST, "INSERT INTO PTPICKLISTDATA (PROPERTYID, PICKDATA, SORTDATA) SELECT {0} AS PROPERTYID, p.PICKDATA, p.SORTDATA FROM PTPICKLISTDATA p WHERE p.PROPERTYID=?"};
				tempQuery[7] = new System.String[]{"F", "ANSI", DELETE_ALL_MANAGED_PICKLIST_ITEMS, "DELETE FROM PTPICKLISTDATA WHERE PROPERTYID=?"};
				// Data and ref values live in separate tables, and these four deletes clear either
				// of them per object and class or per property.
				tempQuery[8] = new System.String[]{"F", "ANSI", DELETE_ALL_PROPERTY_DATA_FOR_OBJECT, "DELETE FROM PTPROPERTYDATA WHERE OBJECTID=? AND CLASSID=?"};
				tempQuery[9] = new System.String[]{"F", "ANSI", DELETE_ALL_PROPERTY_DATA_WITH_PROPERTYID, "DELETE FROM PTPROPERTYDATA WHERE PROPERTYID=?"};
				tempQuery[10] = new System.String[]{"F", "ANSI", DELETE_ALL_PROPERTY_REFDATA_FOR_OBJECT, "DELETE FROM PTPROPERTYDATA_REF WHERE OBJECTID=? AND CLASSID=?"};
				tempQuery[11] = new System.String[]{"F", "ANSI", DELETE_ALL_PROPERTY_REFDATA_WITH_PROPERTYID, "DELETE FROM PTPROPERTYDATA_REF WHERE PROPERTYID=?"};
				// Removes every class mapping of one property; DELETE_PROPERTY_MAPPING_FOR_CLASS
				// removes every property mapping of one class instead.
				tempQuery[12] = new System.String[]{"F", "ANSI", DELETE_CLASS_MAPPINGS_FOR_PROPERTY, "DELETE FROM PTPROPCLASSMAP WHERE PROPERTYID=?"};
				tempQuery[13] = new System.String[]{"F", "ANSI", DELETE_MANAGED_PICKLIST_ITEM, "DELETE FROM PTPICKLISTDATA WHERE PROPERTYID=? AND PICKDATA=?"};
				// {0} names the data table, so the same text serves whichever table the caller
				// picks.
				tempQuery[14] = new System.String[]{"F", "ANSI", DELETE_PROPERTY_DATA, "DELETE FROM {0} WHERE OBJECTID=? AND CLASSID=? AND PROPERTYID=?"};
				tempQuery[15] = new System.String[]{"F", "ANSI", DELETE_PROPERTY_MAPPING_FOR_CLASS, "DELETE FROM PTPROPCLASSMAP WHERE CLASSID=?"};
				// Binds a referenced value and a class; only ref rows whose property has REFCLASS
				// equal to that class are removed, so equal values under properties of other
				// reference classes stay.
				tempQuery[16] = new System.String[]{"F", "ANSI", DELETE_PROPERTY_REFERENCES, "DELETE FROM PTPROPERTYDATA_REF WHERE VALUE=? AND EXISTS (" + "  SELECT OBJECTID FROM PTPROPERTIES p" + "  WHERE p.REFCLASS=?" + "  AND PROPERTYID=p.OBJECTID )"};
				// A row is removed when its PROPERTYID and CLASSID pair appears in some unmapped
				// row of {1}; the two ids are matched together as a pair. {0} and {1} are
				// normally the same table name.
				tempQuery[17] = new System.String[]{"F", "ANSI", DELETE_UNMAPPED_PROPERTY_DATA, "DELETE FROM {0} WHERE EXISTS (" + "  SELECT PROPERTYID FROM {1} pd" + "  WHERE pd.PROPERTYID={0}.PROPERTYID" + "  AND pd.CLASSID={0}.CLASSID" + "  AND NOT EXISTS" + "  (" + "   SELECT PROPERTYID FROM PTPROPCLASSMAP PCM" + "   WHERE PCM.CLASSID=pd.CLASSID" + "   AND PCM.PROPERTYID=pd.PROPERTYID" + "  ) )"};
				tempQuery[18] = new System.String[]{"F", "ANSI", DELETE_USER_INFO_PROP_MAP_ENTRIES, "DELETE FROM PTUSERINFOMAP WHERE PROPERTYID=?"};
				tempQuery[19] = new System.String[]{"F", "ANSI", INSERT_MANAGED_PICKLIST_ITEM, "INSERT INTO PTPICKLISTDATA(PROPERTYID, PICKDATA, SORTDATA) VALUES(?,?,?)"};
				tempQuery[20] = new System.String[]{"F", "ANSI", INSERT_PROPERTY_CLASS_MAPPING, "INSERT INTO PTPROPCLASSMAP(PROPERTYID, CLASSID) VALUES(?,?)"};
				// Inserts through a SELECT on PTPROPCLASSMAP rather than VALUES, so a row is
				// written only if the property is mapped to the class; an unmapped pair inserts
				// zero rows without an error, and DISTINCT keeps duplicate mappings to one row.
				// Parameters: object id, page id, value, class id, property id.
				tempQuery[21] = new System.String[]{"F", "MSSQL", INSERT_PROPERTY_DATA, "INSERT INTO {0} (OBJECTID, CLASSID, PROPERTYID, PAGEID, VALUE, LASTMODIFIED_T) " + " SELECT DISTINCT ? AS OBJECTID, pcm.CLASSID, pcm.PROPERTYID, ? AS PAGEID, ? AS VALUE, GETDATE() " + " FROM PTPROPCLASSMAP pcm " + " WHERE pcm.CLASSID=? " + " AND pcm.PROPERTYID=?"};
				tempQuery[22] = new System.String[]{"F", "ORCL", INSERT_PROPERTY_DATA, "INSERT INTO {0} (OBJECTID, CLASSID, PROPERTYID, PAGEID, VALUE, LASTMODIFIED_T) " + " SELECT DISTINCT ? AS OBJECTID, pcm.CLASSID, pcm.PROPERTYID, ? AS PAGEID, ? AS VALUE, SYSDATE " + " FROM PTPROPCLASSMAP pcm " + " WHERE pcm.CLASSID=? " + " AND pcm.PROPERTYID=?"};
				// DB2 rows cast the ? markers in the select list so each has a type; the value
				// becomes VARGRAPHIC(1333) here but INTEGER in the ref variant.
				tempQuery[23] = new System.String[]{"F", "DB2", INSERT_PROPERTY_DATA, "INSERT INTO {0} (OBJECTID, CLASSID, PROPERTYID, PAGEID, VALUE, LASTMODIFIED_T) " + " SELECT DISTINCT CAST(? AS INTEGER) AS OBJECTID, pcm.CLASSID, pcm.PROPERTYID, " + " CAST(? AS INTEGER) AS PAGEID, CAST(? AS VARGRAPHIC(1333)) AS VALUE, CURRENT TIMESTAMP AS LASTMODIFIED_T " + " FROM PTPROPCLASSMAP pcm " + " WHERE pcm.CLASSID=? " + " AND pcm.PROPERTYID=?"};
				// Same text as the MSSQL INSERT_PROPERTY_DATA row; only the table passed as {0}
				// tells them apart.
				tempQuery[24] = new System.String[]{"F", "MSSQL", INSERT_PROPERTY_DATA_REF, "INSERT INTO {0} (OBJECTID, CLASSID, PROPERTYID, PAGEID, VALUE, LASTMODIFIED_T) " + " SELECT DISTINCT ? AS OBJECTID, pcm.CLASSID, pcm.PROPERTYID, ? AS PAGEID, ? AS VALUE, GETDATE() " + " FROM PTPROPCLASSMAP pcm " + " WHERE pcm.CLASSID=? " + " AND pcm.PROPERTYID=?"};
				tempQuery[25] = new System.String[]{"F", "ORCL", INSERT_PROPERTY_DATA_REF, "INSERT INTO {0} (OBJECTID, CLASSID, PROPERTYID, PAGEID, VALUE, LASTMODIFIED_T) " + " SELECT DISTINCT ? AS OBJECTID, pcm.CLASSID, pcm.PROPERTYID, ? AS PAGEID, ? AS VALUE, SYSDATE " + " FROM PTPROPCLASSMAP pcm " + " WHERE pcm.CLASSID=? " + " AND pcm.PROPERTYID=?"};
				tempQuery[26] = new System.String[]{"F", "DB2", INSERT_PROPERTY_DATA_REF, "INSERT INTO {0} (OBJECTID, CLASSID, PROPERTYID, PAGEID, VALUE, LASTMODIFIED_T) " + " SELECT DISTINCT CAST(? AS INTEGER) AS OBJECTID, pcm.CLASSID, pcm.PROPERTYID, " + " CAST(? AS INTEGER) AS PAGEID, CAST(? AS INTEGER) AS VALUE, CURRENT TIMESTAMP AS LASTMODIFIED_T " + " FROM PTPROPCLASSMAP pcm " + " WHERE pcm.CLASSID=? " + " AND pcm.PROPERTYID=?"};
				// Union of two branches over properties mapped to the class, each filtered by the
				// user's group access at or above a level and by VALUETYPE compared through the
				// operator in {2}: the first joins stored data in {1} for the object, the second
				// takes mapped properties with no such data. This form binds 14 markers, seven per
				// branch, with the class id three times in each. ORDER BY PROPERTYID covers the
				// whole union, so {0} and {3} must list the same number of columns and each yield
				// PROPERTYID.
				tempQuery[27] = new System.String[]{"T", "ORCL", QUERY_ALL_PROPERTY_DATA, "SELECT DISTINCT {0} FROM PTPROPCLASSMAP pcm, {1} pd, PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm WHERE " + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " AND os.CLASSID=36 AND " + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND os.OBJECTID=pcm.PROPERTYID AND p.OBJECTID=pcm.PROPERTYID AND os.GROUPID=gm.GROUPID" + " UNION " + "SELECT DISTINCT {3} FROM PTPROPCLASSMAP pcm, PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm WHERE" + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND os.CLASSID=36 AND" + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND os.OBJECTID=pcm.PROPERTYID AND p.OBJECTID=pcm.PROPERTYID AND os.GROUPID=gm.GROUPID" + " AND NOT EXISTS (" + " SELECT * FROM {1} pd WHERE pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " ) ORDER BY PROPERTYID"};
				tempQuery[28] = new System.String[]{"T", "MSSQL", QUERY_ALL_PROPERTY_DATA, "SELECT DISTINCT {0} FROM PTPROPCLASSMAP pcm, {1} pd, PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm WHERE " + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " AND os.CLASSID=36 AND " + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND os.OBJECTID=pcm.PROPERTYID AND p.OBJECTID=pcm.PROPERTYID AND os.GROUPID=gm.GROUPID" + " UNION " + "SELECT DISTINCT {3} FROM PTPROPCLASSMAP pcm, PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm WHERE" + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND os.CLASSID=36 AND" + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND os.OBJECTID=pcm.PROPERTYID AND p.OBJECTID=pcm.PROPERTYID AND os.GROUPID=gm.GROUPID" + " AND NOT EXISTS (" + " SELECT * FROM {1} pd WHERE pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " ) ORDER BY PROPERTYID"};
				// DB2 reuses {0} in the second branch and supplies its pd columns through a LEFT
				// OUTER JOIN on the same test as the NOT EXISTS, so they come back null there; the
				// join adds two markers, object id and class id, ahead of that branch's class id,
				// for 16 in all.
				tempQuery[29] = new System.String[]{"T", "DB2", QUERY_ALL_PROPERTY_DATA, "SELECT DISTINCT {0} FROM PTPROPCLASSMAP pcm, {1} pd, PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm WHERE " + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " AND os.CLASSID=36 AND " + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND os.OBJECTID=pcm.PROPERTYID AND p.OBJECTID=pcm.PROPERTYID AND os.GROUPID=gm.GROUPID" + " UNION " + "SELECT DISTINCT {0} FROM PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm, PTPROPCLASSMAP pcm LEFT OUTER JOIN {1} pd on pcm.PROPERTYID=pd.PROPERTYID AND pd.OBJECTID=? AND pd.CLASSID=? WHERE" + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND os.CLASSID=36 AND" + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND os.OBJECTID=pcm.PROPERTYID AND p.OBJECTID=pcm.PROPERTYID AND os.GROUPID=gm.GROUPID" + " AND NOT EXISTS (" + " SELECT * FROM {1} pd WHERE pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " ) ORDER BY PROPERTYID"};
				// Has no ? markers: it returns the mappings of every class, with {0} choosing the
				// columns.
				tempQuery[30] = new System.String[]{"T", "ANSI", QUERY_ALL_PROPERTY_MAPPINGS_FOR_CLASS, "SELECT DISTINCT {0} FROM PTPROPCLASSMAP pcm, PTPROPERTIES p WHERE pcm.PROPERTYID=p.OBJECTID"};
				tempQuery[31] = new System.String[]{"T", "ANSI", QUERY_CLASS_MAPPINGS_FOR_PROPERTY, "SELECT CLASSID FROM PTPROPCLASSMAP WHERE PROPERTYID=?"};
				// DISTINCT drops repeated pick and sort pairs, and the list comes back ordered by
				// SORTDATA.
				tempQuery[32] = new System.String[]{"T", "ANSI", QUERY_MANAGED_PICKLIST_DATA, "SELECT DISTINCT PICKDATA, SORTDATA FROM PTPICKLISTDATA WHERE PROPERTYID=? ORDER BY SORTDATA"};
				// Built wholly from tokens: two columns, a source in {2}, a trailing clause in {3}
				// and the order in {4}; with no ? markers, every value arrives through the
				// formatting overload.
				tempQuery[33] = new System.String[]{"T", "ANSI", QUERY_PICKTREE_DATA, "SELECT DISTINCT {0}, {1} FROM {2} {3} ORDER BY {4}"};
				tempQuery[34] = new System.String[]{"T", "ANSI", QUERY_PROPERTY_MAPPING_FOR_CLASS, "SELECT DISTINCT {0} FROM PTPROPCLASSMAP pcm, PTPROPERTIES p WHERE pcm.CLASSID=? AND pcm.PROPERTYID=p.OBJECTID"};
				// Same union as QUERY_ALL_PROPERTY_DATA narrowed to one property: each branch
				// binds the property id three more times, giving 20 markers here and on MSSQL and
				// 22 on DB2.
				tempQuery[35] = new System.String[]{"T", "ORCL", QUERY_SINGLE_PROPERTY_DATA, "SELECT DISTINCT {0} FROM PTPROPCLASSMAP pcm, {1} pd, PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm WHERE " + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " AND os.CLASSID=36 AND " + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND pcm.PROPERTYID=? AND os.OBJECTID=? AND p.OBJECTID=? AND os.GROUPID=gm.GROUPID" + " UNION " + "SELECT DISTINCT {3} FROM PTPROPCLASSMAP pcm, PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm WHERE" + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND os.CLASSID=36 AND" + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND pcm.PROPERTYID=? AND os.OBJECTID=? AND p.OBJECTID=? AND os.GROUPID=gm.GROUPID" + " AND NOT EXISTS (" + " SELECT * FROM {1} pd WHERE pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " ) ORDER BY PROPERTYID"};
				tempQuery[36] = new System.String[]{"T", "MSSQL", QUERY_SINGLE_PROPERTY_DATA, "SELECT DISTINCT {0} FROM PTPROPCLASSMAP pcm, {1} pd, PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm WHERE " + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " AND os.CLASSID=36 AND " + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND pcm.PROPERTYID=? AND os.OBJECTID=? AND p.OBJECTID=? AND os.GROUPID=gm.GROUPID" + " UNION " + "SELECT DISTINCT {3} FROM PTPROPCLASSMAP pcm, PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm WHERE" + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND os.CLASSID=36 AND" + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND pcm.PROPERTYID=? AND os.OBJECTID=? AND p.OBJECTID=? AND os.GROUPID=gm.GROUPID" + " AND NOT EXISTS (" + " SELECT * FROM {1} pd WHERE pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " ) ORDER BY PROPERTYID"};
				tempQuery[37] = new System.String[]{"T", "DB2", QUERY_SINGLE_PROPERTY_DATA, "SELECT DISTINCT {0} FROM PTPROPCLASSMAP pcm, {1} pd, PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm WHERE " + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " AND os.CLASSID=36 AND " + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND pcm.PROPERTYID=? AND os.OBJECTID=? AND p.OBJECTID=? AND os.GROUPID=gm.GROUPID" + " UNION " + "SELECT DISTINCT {0} FROM PTPROPERTIES p, PTOBJECTSECURITY os, PTVGROUPMEMBERSHIP gm, PTPROPCLASSMAP pcm LEFT OUTER JOIN {1} pd on pcm.PROPERTYID=pd.PROPERTYID AND pd.OBJECTID=? AND pd.CLASSID=? WHERE" + " pcm.CLASSID=? AND gm.USERID=? AND pcm.CLASSID=? AND os.CLASSID=36 AND" + " os.ACCESSLEVEL >= ? AND p.VALUETYPE {2} ? AND pcm.PROPERTYID=? AND os.OBJECTID=? AND p.OBJECTID=? AND os.GROUPID=gm.GROUPID" + " AND NOT EXISTS (" + " SELECT * FROM {1} pd WHERE pd.OBJECTID=? AND pd.CLASSID=? AND pcm.PROPERTYID=pd.PROPERTYID" + " ) ORDER BY PROPERTYID"};
				// Sets STATUS to 1 for one folder id; UPDATE_SEARCH_STATUS does the same for an
				// object and class pair.
				tempQuery[38] = new System.String[]{"F", "ANSI", UPDATE_FOLDER_STATUS, "UPDATE PTFOLDERSTATUS SET STATUS = 1 WHERE OBJECTID=?"};
				// Parameters: value, object id, class id, property id, page id; only the row with
				// that page id changes, so each page of a property keeps its own value.
				tempQuery[39] = new System.String[]{"F", "MSSQL", UPDATE_PROPERTY_DATA, "UPDATE {0} SET VALUE=?, LASTMODIFIED_T=GETDATE() WHERE OBJECTID=? AND CLASSID=? AND PROPERTYID=? AND PAGEID=?"};
				tempQuery[40] = new System.String[]{"F", "ORCL", UPDATE_PROPERTY_DATA, "UPDATE {0} SET VALUE=?, LASTMODIFIED_T=SYSDATE WHERE OBJECTID=? AND CLASSID=? AND PROPERTYID=? AND PAGEID=?"};
				tempQuery[41] = new System.String[]{"F", "DB2", UPDATE_PROPERTY_DATA, "UPDATE {0} SET VALUE=?, LASTMODIFIED_T=current timestamp WHERE OBJECTID=? AND CLASSID=? AND PROPERTYID=? AND PAGEID=?"};
				tempQuery[42] = new System.String[]{"F", "ANSI", UPDATE_SEARCH_STATUS, "UPDATE PTSEARCHSTATUS SET STATUS = 1 WHERE OBJECTID=? AND CLASSID=?"};
				// Assigned only after all 43 rows are filled, so dbQueries never refers to a
				// partly built table.
				dbQueries = tempQuery;
			}
		}
	}
}
