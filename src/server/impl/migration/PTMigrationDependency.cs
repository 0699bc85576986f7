using System;

namespace com.dalrilia.server.impl.migration
{
	/// <summary> migration dependency class.
	/// </summary>
	public class PTMigrationDependency
	{
		/// <summary>
		/// Field documentation follows each declaration on the same line rather than preceding it.
		/// </summary>
		private int m_nDependencyType;			///<summary>Defines the type of the dependency as a number, enumerated by PTHome's Migration Dependency Type enumeration.</summary>
		private System.String m_strUUID;			///<summary>Defines the UUID of the object.</summary>
		private System.String m_strName;			///<summary>Defines the name of the object in the portal.</summary>
		private int m_nClassID;					///<summary>Defines the class id of the object.</summary>
		private System.String m_strAlternateID;	///<summary>Defines the alternate id of the object.</summary>
		/// <summary>Basic Public Constructor.</summary>
		public PTMigrationDependency()
		{
		}
		/// <summary>Explicit Public Constructor, which explicitly sets the components of the dependency.</summary>
		/// <param name="nDependencyType">the type of the dependency</param>
		/// <param name="strUUID">the UUID</param>
		/// <param name="strName">the name of the object</param>
		/// <param name="nClassID">the classid </param>
		/// <param name="strAlternateID">The alternateid of the object.  Required to be null by default, except in special cases.</param>		
		public PTMigrationDependency(int nDependencyType, System.String strUUID, System.String strName, int nClassID, System.String strAlternateID)
		{
			m_nDependencyType = nDependencyType;
			m_strUUID = strUUID;
			m_strName = strName;
			m_nClassID = nClassID;
			m_strAlternateID = strAlternateID;
		}


		/// <summary>Creates a deep and complete copy of a PTDependency. Note that this method will never return
		/// null.
		/// </summary>
		/// <returns> PTDependency</returns>
		public virtual PTMigrationDependency Clone()
		{
			// The strings are shared rather than duplicated; this is still an independent copy
			// because strings are immutable.
			return new PTMigrationDependency(m_nDependencyType, m_strUUID, m_strName, m_nClassID, m_strAlternateID);
		}

		// getters and setters
		public virtual int GetDependencyType()
		{
			return m_nDependencyType;
		}
		public virtual System.String GetUUID()
		{
			return m_strUUID;
		}
		public virtual System.String GetName()
		{
			return m_strName;
		}
		public virtual int GetClassID()
		{
			return m_nClassID;
		}
		public virtual System.String GetAlternateID()
		{
			return m_strAlternateID;
		}

		/// <summary>
		/// Class ID has no setter, so it can be set only through the explicit constructor.
		/// </summary>
		public virtual void  SetUUID(System.String strUUID)
		{
			m_strUUID = strUUID;
		}
		public virtual void  SetDependencyType(int nDependencyType)
		{
			m_nDependencyType = nDependencyType;
		}
		public virtual void  SetName(System.String strName)
		{
			m_strName = strName;
		}
		public virtual void  SetAlternateID(System.String strAlternateID)
		{
			m_strAlternateID = strAlternateID;
		}
	}
}
