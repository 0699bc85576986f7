/*
 * Stands in for a server context that has no backing object. It holds an optional access list plus
 * owner, object and last-modified user IDs, which start at zero. Those IDs change only when
 * Serialize loads them from a property bag. GetObjectID, GetOwnerID, GetLastModifiedBy and GetACL
 * return the stored values, and GetLockState returns 0. Session, access level, lock, settings,
 * store and setter calls are passed to ThrowException with NOT_SUPPORTED instead of acting.
 */
namespace com.dalrilia.server.impl.core
{

	using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;

	/// <summary>
	/// An empty server context class that can be used null cast locked object. There is no magical
	/// logic in any of the methods such as locks etc. 
	/// @exclude
	/// </summary>
	public class NullServerContext : PTBasePersist, IInternalManagedObjectServerContext //Implements an empty server context
	{

	  /// <summary>
	  /// Result code passed to ThrowException by every unsupported operation in this class.
	  /// </summary>
	  private const int NOT_SUPPORTED = -2147467263;

	  private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(NullServerContext));
	  /// <summary>
	  /// Null is allowed, and GetACL returns it as given.
	  /// </summary>
	  private IPTAccessList m_ACL;
	  /// <summary>
	  /// These three IDs are written only by Serialize when loading; the setters never store a
	  /// value.
	  /// </summary>
	  private int m_nObjectID = 0;
	  private int m_nOwnerID = 0;
	  private int m_nLastModifiedByUserID = 0;

	  // ACL may be null for admin locks
	  public NullServerContext(IPTAccessList ACL)
	  {
		m_ACL = ACL;
	  }

	  public virtual IPTSession GetSession()
	  {
		throw ThrowException("NullServerContext doesn't support GetSession.", NOT_SUPPORTED);
	  }

	  public virtual int GetObjectID()
	  {
		return m_nObjectID;
	  }

	  public virtual void SetObjectID(int iObjectID)
	  {
		ThrowException("NullServerContext doesn't support SetObjectID.", NOT_SUPPORTED);
	  }

	  public virtual int GetOwnerID()
	  {
		return m_nOwnerID;
	  }

	  public virtual void SetOwnerID(int iOwnerID)
	  {
		ThrowException("NullServerContext doesn't support SetOwnerID.", NOT_SUPPORTED);
	  }

	  public virtual IPTAccessList GetACL()
	  {
		return m_ACL;
	  }

	  public virtual int GetAccessLevel()
	  {
		throw ThrowException("NullServerContext doesn't support GetAccessLevel.", NOT_SUPPORTED);
	  }

	  public virtual void UnlockObject()
	  {
		ThrowException("NullServerContext doesn't support UnlockObject.", NOT_SUPPORTED);
	  }

	  public virtual bool LockObject()
	  {
		throw ThrowException("NullServerContext doesn't support LockObject.", NOT_SUPPORTED);
	  }

	  public virtual int GetLockState()
	  {
		// Reports a fixed 0 rather than rejecting the call as LockObject does.
		return 0;
	  }

	  public virtual int GetSettings(int iSetting)
	  {
		throw ThrowException("NullServerContext doesn't support LockObject.", NOT_SUPPORTED);
	  }

	  public virtual int GetServerContextSettings(int iSetting)
	  {
		throw ThrowException("NullServerContext doesn't support GetServerContextSettings.", NOT_SUPPORTED);
	  }

	  public virtual void SetSettings(int iSetting, int iValue)
	  {
		ThrowException("NullServerContext doesn't support SetSettings.", NOT_SUPPORTED);
	  }

	  public virtual void SetServerContextSettings(int iSetting, int iValue)
	  {
		ThrowException("NullServerContext doesn't support SetServerContextSettings.", NOT_SUPPORTED);
	  }

	  public virtual int GetLastModifiedBy()
	  {
		return m_nLastModifiedByUserID;
	  }

	  public virtual void SetLastModifiedBy(int iUser)
	  {
		throw ThrowException("NullServerContext doesn't support SetLastModifiedBy.", NOT_SUPPORTED);
	  }

	  public virtual void Store()
	  {
		throw ThrowException("NullServerContext doesn't support Store.", NOT_SUPPORTED);
	  }

	  public virtual void Store(PTBaseObject baseObject)
	  {
		throw ThrowException("NullServerContext doesn't support Store.", NOT_SUPPORTED);
	  }

	  /// <summary>
	  /// When storing, writes the three IDs under OWNERID, OBJECTID and LASTMODIFIEDBY. When
	  /// loading, reads them back under the same keys, passing each current value as the third
	  /// argument. The access list is not part of the bag.
	  /// </summary>
	  override public void Serialize(IXPPropertyBag bag, bool storing)
	  {
		if (storing)
		{
		  PXINT_SAVE(bag, "OWNERID", m_nOwnerID);
		  PXINT_SAVE(bag, "OBJECTID", m_nObjectID);
		  PXINT_SAVE(bag, "LASTMODIFIEDBY", m_nLastModifiedByUserID);
		}
		else
		{
		  m_nOwnerID = PXINT_LOAD(bag, "OWNERID", m_nOwnerID);
		  m_nObjectID = PXINT_LOAD(bag, "OBJECTID", m_nObjectID);
		  m_nLastModifiedByUserID = PXINT_LOAD(bag, "LASTMODIFIEDBY", m_nLastModifiedByUserID);
		}
	  }
	}

}
