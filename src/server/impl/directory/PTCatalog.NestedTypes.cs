/*
 * Declares two nested data holders of PTCatalog: a private access-control entry pairing a group ID
 * with an access level, a name and a read-only flag, and a public record describing one catalog
 * object property. That record holds the property's database and table column names, its ID,
 * whether it is the object ID, whether insert and update are allowed, and its name, .NET type,
 * maximum size and column count. Both take every value through their constructors.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using System;

namespace com.dalrilia.server.impl.directory
{
	//------------
	public partial class PTCatalog: PTBase, IPTCatalog
	{
		#region Member variables

		/// <summary>
		/// All fields are internal, so any code in the assembly can read or change them after
		/// construction.
		/// </summary>
		private class CAT_ACLEntry
		{
			internal int nGroupID;
			internal int nAccessLevel;
			internal string pszName;
			internal bool bReadOnly;

			public CAT_ACLEntry(int id, int level, string name, bool flag)
			{
                nGroupID=id; nAccessLevel=level; pszName=name; bReadOnly=flag;
            }
		
		}

		#endregion
		
		//------------
		public class CatalogObjPropInfo
		{
			public string strDBColumn;
			public string strTableColumn;
			public int nPropID;
			public bool bIsObjectID;
			public bool bAllowIns;
			public bool bAllowUpd;
			public string strPropName;
			public Type vtPropType;
			public int nMaxSize;
			public int nColumns;

			/// <summary>
			/// Copies each argument into the field of the same name, checking none of them, so a
			/// null column name or null type is stored as given.
			/// </summary>
			public CatalogObjPropInfo(String _strDBColumn, String _strTableColumn, int _nPropID, bool _bIsObjectID, bool _bAllowIns, bool _bAllowUpd, string _strPropName, Type _vtPropType, int _nMaxSize, int _nColumns)
			{
				strDBColumn = _strDBColumn;
                strDBColumn = _strDBColumn;
				strTableColumn = _strTableColumn;
				nPropID = _nPropID;
				bIsObjectID = _bIsObjectID;
				bAllowIns = _bAllowIns;
				bAllowUpd = _bAllowUpd;
				strPropName = _strPropName;
				vtPropType = _vtPropType;
				nMaxSize = _nMaxSize;
				nColumns = _nColumns;
			}

		}

	}
}
