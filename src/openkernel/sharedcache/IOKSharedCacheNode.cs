using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.sharedcache
{
	/// <summary>
	/// A node of a tree-shaped cache value: named elements, which may be nodes themselves.
	/// </summary>
	public interface IOKSharedCacheNode
	{
		void PutElement(System.String key, System.Object _value);
		System.Object GetElement(System.String key);
		void RemoveElement(System.String key);
		void Clear();
		IXPEnumerator GetKeys();
		IXPEnumerator GetElements();
		bool ContainsKey(System.String key);
		bool ContainsValue(System.Object cacheValue);
		int GetSize();
		bool IsEmpty();
	}
}
