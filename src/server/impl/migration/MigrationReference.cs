using com.dalrilia.server.impl.core;
using InternalSession = com.dalrilia.server.impl.core.InternalSession;

namespace com.dalrilia.server.impl.migration
{
	/// <summary> Container for object identifier references for migration.  While not a PTObject per se, is used 
	/// in similar ways so we include the PTBase object here.  Since this object occurs <em>only</em>
	/// in the context of PortalObjects we are fine with this arrangement.
	/// </summary>
	public class MigrationReference:PTBase
	{
		private int m_nDependencyType;
		private int m_nClassID;
		private int m_nObjectID;
		/// <summary> Constructs a default MigrationReference with a <code>-1</code> dependency type, 
		/// class ID, and object ID.
		/// 
		/// </summary>
		public MigrationReference()
		{
			m_nDependencyType = - 1;
			m_nClassID = - 1;
			m_nObjectID = - 1;
		}
		
		/// <summary> Constructs a constant MigrationReference</summary>
		public MigrationReference(int nDependencyType, int nClassID, int nObjectID)
		{
			m_nDependencyType = nDependencyType;
			m_nClassID = nClassID;
			m_nObjectID = nObjectID;
		}
		/// <summary> Sets the member<code>m_nDependencyType</code> with new dependency type, as specified
		/// in the method by <code>nDependencyType</code>.
		/// 
		/// </summary>
		/// <param name="nDependencyType">The given dependency type of this reference
		/// </param>
		public virtual void  SetDependencyType(int nDependencyType)
		{
			m_nDependencyType = nDependencyType;
		}
		
		/// <summary> Sets the member<code>m_nClassID</code> with new class ID, as specified
		/// in the method by <code>nClassID</code>.
		/// 
		/// </summary>
		/// <param name="nClassID">The given class ID for this reference
		/// </param>
		public virtual void  SetClassID(int nClassID)
		{
			m_nClassID = nClassID;
		}
		
		/// <summary> Sets the member<code>m_nObjectID</code> with new object ID, as specified
		/// in the method by <code>nObjectID</code>.
		/// 
		/// </summary>
		/// <param name="nObjectID">The given object ID for this reference
		/// </param>
		public virtual void  SetObjectID(int nObjectID)
		{
			m_nObjectID = nObjectID;
		}
		
		/// <summary> Gets the member<code>m_nDependencyType</code>.
		/// 
		/// </summary>
		/// <returns>The dependency type of this reference
		/// </returns>
		public virtual int GetDependencyType()
		{
			return m_nDependencyType;
		}
		
		/// <summary> Gets the member<code>m_nClassID</code>.
		/// 
		/// </summary>
		/// <returns>The class ID for this reference
		/// </returns>
		public virtual int GetClassID()
		{
			return m_nClassID;
		}
		
		/// <summary> Gets the member<code>m_nObjectID</code>.
		/// 
		/// </summary>
		/// <returns>The object ID for this reference
		/// </returns>
		public virtual int GetObjectID()
		{
			return m_nObjectID;
		}
	}
}
