namespace com.dalrilia.server.impl.core
{

	using XPIllegalArgumentException = com.dalrilia.openfoundation.util.XPIllegalArgumentException;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;

	/// <summary>
	/// Holds a name key and the array of object IDs found for it. Initialize must return true
	/// before any getter is used, or the getters throw XPIllegalArgumentException. The entry keeps
	/// the array passed in, so later changes to that array by the caller show through GetObjectIds.
	/// </summary>
	public class ObjectIdFromNameCacheEntry : ObjectIdLookupCacheEntry
	{
	  private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(ObjectIdFromNameCacheEntry));

	  private int[] m_objectIds = null;

	  public ObjectIdFromNameCacheEntry()
	  {
	  }

	  public virtual bool Initialize(string objectName, int[] objectIds)
	  {
		// Rejects a null or empty name, then a null or empty ID array, and sets no fields either
		// way. A failed call therefore leaves the entry uninitialized.
		if (null == objectName || "".Equals(objectName))
		{
		  return false;
		}

		if (null == objectIds || objectIds.Length == 0)
		{
		  return false;
		}

		m_objectName = objectName;
		m_objectIds = objectIds;

		return true; //successfully initialized
	  }

	  /// <summary>
	  /// Returns the name associated with the cache entry.
	  /// </summary>
	  /// <returns> returns the name associated with the cache entry. </returns>
	  public override string GetName()
	  {
		if (null == m_objectName)
		{
		  throw new XPIllegalArgumentException("Attempted to use an uninitialized cache entry.");
		}
		return m_objectName;
	  }

	  public virtual bool IsSingleId()
	  {
		if (null == m_objectIds)
		{
		  throw new XPIllegalArgumentException("Attempted to use an uninitialized cache entry.");
		}

		// Counts array slots, not valid IDs: {42} gives true, but {42, 0} gives false even though
		// one slot is zero.
		return (1 == m_objectIds.Length);
	  }

	  public virtual int[] GetObjectIds()
	  {
		if (null == m_objectIds)
		{
		  throw new XPIllegalArgumentException("Attempted to use an uninitialized cache entry.");
		}
		return m_objectIds;
	  }

	}

}
