/*
 * A named log level with an integer ID. The name is checked by validateOpenLogName with empty
 * names disallowed, and the name and ID are stored in the OLObject fields.
 */
using System;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog.impl.util;

namespace com.dalrilia.openlog.impl.levels
{
	
	public class CustomLogLevel:OLObject, IOKLogLevel
	{
		private int m_id;
		
		public CustomLogLevel(int id, System.String name)
		{
			
			bool allowEmpty = false;
			StringUtils.validateOpenLogName(name, allowEmpty);
			
			m_id = id;
			
			m_objectName = name;
			m_objectID = m_id;
		}
		
		public virtual int GetID()
		{
			return m_id;
		}
	}
}
