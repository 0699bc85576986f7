/*
 * Copies a list of three-slot attribute entries into three parallel columns, one per slot, and
 * reports a size of 32 per entry.
 */
using System;
using System.Resources;
using System.Runtime.CompilerServices;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.server.impl.portlet.transformers {


	public class PTXMLTag {

		private const int c_iAttributeSizeBytes = 32;

		// these are the attributes of the markup/xml
		private Object[][] m_arrXML;
		private int m_iSize = 0;

		public PTXMLTag(XPArrayList arAttributes) 
		{
			int iAttr = arAttributes.GetSize();
			// Three entries give a size of 96; an empty list gives 0 and three empty columns.
			m_iSize = iAttr * c_iAttributeSizeBytes;
			m_arrXML = new Object[3][];
			for (int x = 0; x < 3; ++x) 
			{
				m_arrXML[x] = new Object[iAttr];
			}
			for (int x = 0; x < iAttr; ++x) 
			{
				Object[] arAttr = (Object[])(arAttributes.GetElement(x));
				m_arrXML[1][x] = arAttr[1];
				m_arrXML[2][x] = arAttr[2];
				m_arrXML[0][x] = arAttr[0];

			}
		}

		public virtual Object ToObject()
		{
			return m_arrXML;
		}

		public virtual int GetSize()
		{
			return m_iSize;
		}
	 
	}
}
