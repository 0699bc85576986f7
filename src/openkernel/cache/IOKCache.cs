using System;
	
namespace com.dalrilia.openkernel.cache
{
	/// <summary> Common functions for shared cache objects. This object is returned to the 
	/// external client.
	/// </summary>
	
	public interface IOKCache
	{
		/// <summary>Find an object in the shared cache </summary>
		/// <returns> pointer to the object in the cache or null if no object was found.
		/// </returns>
		/// <param name="key">the key to use for look up
		/// 
		/// </param>
		System.Object Find(int key);
		
		/// <summary>Erase an object from the shared cache </summary>
		/// <returns> true if object was successfully erased, false if no object
		/// was found
		/// </returns>
		/// <param name="key">the key to use for look up
		/// 
		/// </param>
		bool Erase(int key);
		
		/// <summary>Store a new object in the shared cache </summary>
		/// <param name="key">the key to use for look up
		/// </param>
		void  InsertNew(int key, System.Object value);
		
		/// <summary>Store a new object in the shared cache with a specified size</summary>
		/// <param name="key">the key to use for look up
		/// </param>
		void  InsertNew(int key, System.Object value, int size);


		/// <summary>Store a new object in the shared cache to overwrite existing entry </summary>
		/// <param name="key">the key to use for look up
		/// </param>
		void  InsertNew(int key, System.Object value, bool overwrite);
		
		/// <summary>Store a new object in the shared cache with a specified Time To Live</summary>
		/// <param name="key">the key to use for look up
		/// </param>
		void  InsertNew(int key, System.Object value, long TTLms);

		/// <summary>Store a new object in the shared cache with a specified Time To Live</summary>
		/// <param name="key">the key to use for look up
		/// </param>
		void  InsertNew(int key, System.Object value, long TTLms, bool overwrite);

		/// <summary>Find an object in the shared cache with the given key </summary>
		/// <returns> pointer to the object in the cache or null if no object was found.
		/// </returns>
		/// <param name="key">the key to use for look up
		/// 
		/// </param>
		System.Object Find(System.String key);
		
		/// <summary>Erase an object from the shared cache </summary>
		/// <returns> true if object was successfully erased, false if no object
		/// was found
		/// </returns>
		/// <param name="key">the key to use for look up
		/// 
		/// </param>
		bool Erase(System.String key);
		
		/// <summary>Store a new object in the shared cache </summary>
		/// <param name="key">the key to use for look up
		/// </param>
		void  InsertNew(System.String key, System.Object value);
		
		/// <summary>Store a new object in the shared cache with a specified size </summary>
		/// <param name="key">the key to use for look up
		/// </param>
		void  InsertNew(System.String key, System.Object value, int size);

		/// <summary>Store a new object in the shared cache </summary>
		/// <param name="key">the key to use for look up
		/// </param>
		void  InsertNew(System.String key, System.Object value, bool overwrite);
		
		/// <summary>Store a new object in the shared cache with a specified Time To Live</summary>
		/// <param name="key">the key to use for look up
		/// </param>
		void  InsertNew(System.String key, System.Object value, long TTLms);
		
		/// <summary>Store a new object in the shared cache with a specified Time To Live</summary>
		/// <param name="key">the key to use for look up
		/// </param>
		void  InsertNew(System.String key, System.Object value, long TTLms, bool overwrite);
		
		/// <summary>Returns the maximum number of items in this cache.</summary>
		/// <returns> the maximum number of items in this cache.
		/// </returns>
		int  GetMaxSize();
		
		/// <summary>Returns the maximum size in bytes for this cache. </summary>
		/// <returns> the maximum size in bytes for this cache.
		/// </returns>
		int  GetMaxSizeInBytes();
		
		/// <summary>Returns the number of items currently in this cache.</summary>
		/// <returns> the number of items currently in this cache.
		/// </returns>
		int  GetSize();
		
		/// <returns> The current size of this cache in bytes.</returns>
		int  GetSizeInBytes();
		
		/// <summary>Clears all entries in this cache</summary>
		void  Clear();
		
		/// <summary>Returns true if the cache is using the LRU model.</summary>
		/// <returns> <code>true</code> if cache is using the LRU model.
		/// </returns>
		bool IsLRUEnabled();
		
		/// <summary>Resizes this cache. </summary>
		/// <param name="newSize">the new size for the cache
		/// </param>
		/// <returns> the cache resized to accommodate the new size.
		/// </returns>
		IOKCache GetResized(int newSize);

		/// <summary>
		/// Lets the cache re-account its byte size when a stored entry grows or shrinks.
		/// </summary>
		void  NotifyEntrySizeChanged(System.String key, int nNewSizeInBytes);
	}  // IOKCache
}
