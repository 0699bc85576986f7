namespace com.dalrilia.server.impl.core
{

	/// <summary>
	/// Base cache entry for cache usage.
	/// </summary>
	public abstract class ObjectIdLookupCacheEntry : PTBase
	{
	  /// <summary>
	  /// Null means the entry is uninitialized; ObjectIdFromNameCacheEntry getters throw in that
	  /// state.
	  /// </summary>
	  protected string m_objectName = null;

	  /// <summary>
	  /// Returns the name associated with the cache entry.
	  /// </summary>
	  /// <returns> returns the name associated with the cache entry. </returns>
	  public abstract string GetName();

	  protected ObjectIdLookupCacheEntry()
	  {
	  }
	}

}
