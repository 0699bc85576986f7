using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.sharedcache
{
	/// <summary>
	/// A cache whose changes are replicated to the other members of its group.
	/// </summary>
	public interface IOKSharedCache
	{
		bool IsEmpty();
		bool ContainsKey(System.Object key);
		bool ContainsValue(System.Object cacheValue);
		System.Object GetElement(System.Object key);
		void PutElement(System.Object key, System.Object cacheValue);
		void PutElement(System.Object key, System.Object cacheValue, bool replicateChange);
		void RemoveElement(System.Object key);
		void RemoveElement(System.Object key, bool replicateChange);
		int GetSize();
		void Clear();
		IXPEnumerator GetKeys();
		IXPEnumerator GetElements();
		IOKSharedCacheNode CreateNode();
		void LeaveGroup();
	}
}
