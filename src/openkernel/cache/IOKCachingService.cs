using System;
using IOKConfig = com.dalrilia.openkernel.config.IOKConfig;

namespace com.dalrilia.openkernel.cache
{
	/// <summary> External Control Interface for Shared Caching Client Code. This interface
	/// provides a control interface for that part of the implementation that 
	/// is highly customizable. It doesn't set cache sizes or any other configurable
	/// values. That is all handled at the set-up stage. This interface provides
	/// calls for doing things like creating memory caches, clearing all caches, etc.
	/// </summary>
	public interface IOKCachingService
	{
		/// <summary> Create a shared bank of in-memory storage.
		/// 
		/// </summary>
		/// <param name="Size">of the memory cache in storage units
		/// </param>
		/// <returns> new shared memory cache
		/// </returns>
		IOKCache CreateCache(int Size);
		
		/// <summary> Create a shared bank of in-memory storage.
		/// 
		/// </summary>
		/// <param name="Size">of the memory cache in storage units
		/// </param>
		/// <param name="SizeInBytes">size of the cache in bytes
		/// </param>
		/// <param name="Name">this shared memory cache should be known as
		/// </param>
		/// <returns> new shared memory cache
		/// </returns>
		IOKCache CreateCache(int Size, int SizeInBytes, System.String Name);
		
		/// <summary> Create a shared bank of in-memory storage.
		/// 
		/// </summary>
		/// <param name="Size">of the memory cache in storage units
		/// </param>
		/// <param name="Name">this shared memory cache should be known as
		/// </param>
		/// <returns> new shared memory cache
		/// </returns>
		IOKCache CreateCache(int Size, System.String Name);
		
		/// <summary> Create a shared bank of in-memory storage.
		/// 
		/// </summary>
		/// <param name="Size">of the memory cache in storage units
		/// </param>
		/// <param name="Name">this shared memory cache should be known as
		/// </param>
		/// <param name="DisableLRU">if true LRU is disabled for this cache
		/// </param>
		/// <returns> new shared memory cache
		/// </returns>
		IOKCache CreateCache(int Size, System.String Name, bool DisableLRU);
		
		/// <summary> Create a shared bank of in-memory storage.
		/// 
		/// </summary>
		/// <param name="Size">of the memory cache in storage units
		/// </param>
		/// <param name="Name">this shared memory cache should be known as
		/// </param>
		/// <param name="SizeInBytes">size of the cache in bytes
		/// </param>
		/// <param name="DisableLRU">if true LRU is disabled for this cache
		/// </param>
		/// <returns> new shared memory cache
		/// </returns>
		IOKCache CreateCache(int Size, int SizeInBytes, System.String Name, bool DisableLRU);
		
		/// <summary> Clear all cache entries in this process.</summary>
		void  ClearAllCaches();
	}
}
