	/*
	 * Describes a managed class for an object manager: its class ID, its database table, view and
	 * security names, and its properties. Subclasses call OMCLASS_BEGIN, then the OM_SCHEMAPROP_*
	 * methods, then OMCLASS_END. Each property goes into both an ordered list and an ID-keyed
	 * table, and OMCLASS_END copies the list into m_SchemaProps.
	 */
	using System;
	using com.dalrilia.openfoundation.util;
	
	namespace com.dalrilia.server.impl.core 
	{
		public class OMSchema 
		{

			public int m_ManagedClassID;
			public string m_DBTable;
			public string m_DBView;
			public string m_DBSecurity;
			public OMPropInfo[] m_SchemaProps;
			public IXPList m_propsList = new XPArrayList();
			public XPHashtable m_propsTable = new XPHashtable();
		
			public OMSchema() 
			{
			}
		
			public virtual int GetManagedClassID() 
			{
				return m_ManagedClassID;
			}
			public virtual string GetDBTableName() 
			{
				return m_DBTable;
			}
			public virtual string GetDBViewName() 
			{
				return m_DBView;
			}
			public virtual string GetDBSecurityeName() 
			{
				return m_DBSecurity;
			}
			public virtual OMPropInfo GetPropInfo(int id) 
			{
				// Looks up the property ID in the table filled by AddRow.
				return (OMPropInfo)m_propsTable.GetElement(id);
			}
		
			public virtual void OMCLASS_BEGIN(int user,string dbtable,string dbview,string security) 
			{
				m_ManagedClassID = user;
				m_DBSecurity = security;
				m_DBTable = dbtable;
				m_DBView = dbview;
				// Every schema therefore starts with OBJECTID as property ID 1.
				OM_SCHEMAPROP_LONG(1,"OBJECTID");
			}
		
			public virtual void OMCLASS_END() 
			{
				// Must come after all properties are added; later additions reach the list and
				// table but not m_SchemaProps.
				m_SchemaProps = new OMPropInfo[m_propsList.GetSize()];
				m_propsList.ToArray(m_SchemaProps);
			}
		
			private void AddRow(OMPropInfo row) 
			{
				m_propsList.Add(row);
				m_propsTable.PutElement(row.nPropID, row);
			}
		
			public virtual void OM_SCHEMAPROP_LONG(int id,string name) 
			{
				OMPropInfo r = new OMPropInfo(name,id,Global.INTEGER_CLASS,4);
				AddRow(r);
			}
		
			public virtual void OM_SCHEMAPROP_STRING(int id,string name) 
			{
				OMPropInfo r = new OMPropInfo(name,id,typeof(string),255);
				AddRow(r);
			}
		
			public virtual void OM_SCHEMAPROP_STRING(int id,String name, int size) 
			{
				OMPropInfo r = new OMPropInfo(name,id,typeof(String),size);
				AddRow(r);
			}		
			
			public virtual void OM_SCHEMAPROP_DATE(int id,string name) 
			{
                OMPropInfo r = new OMPropInfo(name, id, typeof(XPDateTime), 32);
				AddRow(r);
			}
		
			public virtual void OM_SCHEMAPROP_ARRAY_STRING(int id,string name,int size) 
			{
				OMPropInfo r = new OMPropInfo(name,id,typeof(string[]),size);
				AddRow(r);
			}
		}

	}
