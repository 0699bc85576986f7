/*
 * Declares the key/value store that SharedCache wraps: lookup, put, remove, size, clearing and
 * enumeration of keys and elements. SharedCache locks on the instance around each call it makes.
 */
using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.sharedcache
{	

	///<summary>
	/// Internal Cache interface used by SharedCache. 
	///</summary>
	public interface IInternalCache
	{
		bool IsEmpty();
		bool ContainsKey(Object key);
		bool ContainsValue(Object cacheValue);
		Object GetElement(Object key);
		void PutElement(Object key, Object cacheValue);
		void RemoveElement(Object key);
		int GetSize();
		void Clear();
		IXPEnumerator GetKeys();
		IXPEnumerator GetElements();
    }
}
