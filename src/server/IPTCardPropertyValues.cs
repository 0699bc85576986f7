/*
 * Declares a collection of IPTCardPropertyValue items keyed by property ID, with add, remove,
 * clear, field-value clearing, cloning, enumeration and a list of property IDs as an object array.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTCardPropertyValues : IPTUnknown
	{
		IPTCardPropertyValue GetItem(int nPropertyID);
		
		com.dalrilia.openfoundation.util.IXPEnumerator GetEnumerator();
		
		IPTCardPropertyValue Add(int nPropertyID);
		
		void  Remove(int nPropertyID);
		
		void  Clear();
		
		void  ClearFieldValues();
		
		IPTCardPropertyValues Clone();
		
		System.Object[] GetPropertyIDs();
	}
}
