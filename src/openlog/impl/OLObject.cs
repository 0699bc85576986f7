using System;

namespace com.dalrilia.openlog.impl
{
	/// <summary> This is a class that defines the basic structure of a Log object 
	/// </summary>
	public abstract class OLObject
	{
		
		/// <summary>
		/// This value is never assigned here; subclasses are responsible for setting it.
		/// </summary>
		protected int m_objectID;
		
		protected String m_objectName;

		/// <returns> a String representation of the name
		/// 
		/// </returns>
		public virtual String GetName()
		{
			return m_objectName;
		}
		/// <returns> the ID of the object
		/// 
		/// </returns>
		public virtual int getID()
		{
			return m_objectID;
		}
	}
}
