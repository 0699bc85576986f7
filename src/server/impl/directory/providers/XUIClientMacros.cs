/*
 * Flattens a property bag into rows of {name, value}, each value turned into text by
 * XPConvert.ToString; a null or empty bag yields null rather than an empty array.
 */
using System;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.server.impl.directory.providers
{
	public class XUIClientMacros
	{
	    public XUIClientMacros()
		{
		}

		public static String[][] PropertyBagToArray(IXPPropertyBag Bag)
		{
			if (Bag == null || 0 == Bag.GetCount())
			{
				return null;
			}
			
			String[][] strResultArray = new String[Bag.GetCount()][];
			
			//Initialize array
			//------------------
			int iLupe;
			for (iLupe = 0; iLupe < Bag.GetCount(); iLupe++)
			{
				strResultArray[iLupe] = new String[2];
			}
			
			IXPEnumerator Iter = Bag.GetEnumerator();
			int iArrayIndex = 0;
			while(Iter.MoveNext())
			{
				//copy our property name and value into the array.
				//---------------
				
				String strPropertyName = (String) Iter.GetCurrent();
				
				// Null or empty names are skipped without using a row, so the trailing rows stay
				// as two-element arrays of nulls.
				if (null != strPropertyName && 0 < strPropertyName.Length)
				{
					Object v = Bag.ReadAsObject(strPropertyName);
					String strPropertyValue = XPConvert.ToString(v);
				
					strResultArray[iArrayIndex][0] = strPropertyName;
					strResultArray[iArrayIndex][1] = strPropertyValue;
					
					iArrayIndex++;
				}
			}
			
			return strResultArray;
		}

	}
}
