/*
 * Wraps one stored object's server-side state: its owner, last modifier, object ID, the current
 * user's access level, its ACL and its edit lock. All storage goes through a PTBaseObjectManager,
 * with the lock token as the gate between reading and writing. A caller locks the object with
 * LockObject, makes changes, persists them with Store(baseObject) and releases the lock with
 * UnlockObject. Store writes the object's property bag, retries with new names when allowed,
 * writes a dirty ACL, audits the changes and updates search indexing. Nearly every public method
 * runs under the base synchronize lock and rethrows any failure as an XPException after logging a
 * warning that names the method and its arguments.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.util;
using com.dalrilia.server.impl.users;
using com.dalrilia.server.marshalers;
namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// Serves as the server context that a managed object aggregates. Store(baseObject) persists
	/// either the given object or, when that is null, this context's own three serialized fields.
	/// </summary>
	public class PTServerContext : PTBasePersist, IInternalManagedObjectServerContext
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(PTServerContext));
		private InternalSession m_InternalSession;
		private PTBaseObjectManager m_PTBaseObjectManager;
		/// <summary>
		/// When null, the lock state reads as 0. Otherwise the state comes from the token.
		/// LockObject, UnlockObject and Store replace or clear it.
		/// </summary>
		private PTObjectLock m_vLockToken;
		private int m_nOwnerID;
		private int m_nLastModifiedByUserID;
		private int m_nObjectID;
		/// <summary>
		/// Fixed at construction. LockObject, UnlockObject, SetOwnerID, SetServerContextSettings
		/// and Store(baseObject) all refuse any value below 7.
		/// </summary>
		private int m_nCurrentUserAccessLevel;
		/// <summary>
		/// May be null. GetACL then loads it lazily from the manager, and Store skips ACL handling
		/// while it stays null.
		/// </summary>
		private PTAccessList m_spACL;
		/// <summary>
		/// Starts true. With it set, Store may try up to 20 names for an object before giving up.
		/// </summary>
		private bool m_bAutoUniqueNaming;
		/// <summary>
		/// The owner and last-modified IDs both start as the session's current user. The session is
		/// asserted non-null before its first use. Passing a non-null ACL also requires a non-null
		/// manager, because the manager's EveryoneMustHaveReadAccess is consulted.
		/// </summary>
		public PTServerContext(InternalSession internalSession, PTBaseObjectManager pOM, int nObjectID, int nCurrentUserAccessLevel, PTAccessList spACL, PTObjectLock vLockToken)
		{
			this.m_InternalSession = internalSession;
			this.m_PTBaseObjectManager = pOM;
			XPAssert.AssertArgumentNotNull("Cannot use a null internal session.", this.m_InternalSession);
			this.m_nOwnerID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
			this.m_nLastModifiedByUserID = this.m_nOwnerID;
            this.m_nObjectID = nObjectID;
			this.m_vLockToken = vLockToken;
			this.m_nCurrentUserAccessLevel = nCurrentUserAccessLevel;
			this.m_spACL = spACL;
			this.m_bAutoUniqueNaming = true;
			// When the manager demands it, the ACL entry keyed by class 2 and object 51 must exist
			// and be read-only, and it is named with the Everyone group name.
			if (this.m_spACL != null && this.m_PTBaseObjectManager.EveryoneMustHaveReadAccess())
			{
                // Find returns only the first matching entry. The loop below locates the same
                // entry again by index so that it can be removed.
                IPTAccessListEntry entry = spACL.Find(2, 51);
                
				if (null==entry)
				{
					// No entry exists, so one is added at access level 1 with the final flag set
					// to true.
					this.m_spACL.Add(2, 51, 1, GlobalSysInfo.GetEveryoneGroupName(), -1, true);
				}
				else
				{
					// An entry that is already read-only is left untouched. Otherwise it is
					// removed and re-added with its access level kept and the final flag set to
					// true. The loop stops at the first match.
					if (!entry.GetReadOnly())
					{
						for (int i = 0; i < this.m_spACL.GetCount(); i++)
						{
							entry = this.m_spACL.GetItem(i);
							if (2 == entry.GetClassID() && 51 == entry.GetObjectID())
							{
								int accessLevel = entry.GetAccessLevel();
								this.m_spACL.Remove(i);
								this.m_spACL.Add(2, 51, accessLevel, GlobalSysInfo.GetEveryoneGroupName(), -1, true);
								break;
							}
						}
					}
				}
			}
		}
		/// <summary>
		/// Persists only the owner, object ID and last-modified user, under the keys OWNERID,
		/// OBJECTID and LASTMODIFIEDBY. Each load passes the field's current value as its fallback
		/// argument.
		/// </summary>
		public override void Serialize(IXPPropertyBag bag, bool bStoring)
		{
			if (bStoring)
			{
				PXINT_SAVE(bag, "OWNERID", this.m_nOwnerID);
				PXINT_SAVE(bag, "OBJECTID", this.m_nObjectID);
				PXINT_SAVE(bag, "LASTMODIFIEDBY", this.m_nLastModifiedByUserID);
			}
			else
			{
				this.m_nOwnerID = PXINT_LOAD(bag, "OWNERID", this.m_nOwnerID);
				this.m_nObjectID = PXINT_LOAD(bag, "OBJECTID", this.m_nObjectID);
				this.m_nLastModifiedByUserID = PXINT_LOAD(bag, "LASTMODIFIEDBY", this.m_nLastModifiedByUserID);
			}
		}
		/// <summary>
		/// Returns the public session that the internal session passed at construction exposes.
		/// </summary>
		public virtual IPTSession GetSession()
		{
			IPTSession result;
			try
			{
				result = this.m_InternalSession.GetSession();
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.GetSession"
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
			return result;
		}
		public virtual int GetObjectID()
		{
			int num;
			try
			{
				num = this.m_nObjectID;
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.GetObjectID"
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
			return num;
		}
		/// <summary>
		/// Always fails. The object ID can only be set through the constructor or loaded by
		/// Serialize.
		/// </summary>
		public virtual void SetObjectID(int iObjectID)
		{
			try
			{
				ThrowException("PTServerContext.SetObjectID() is not supported by this implementation.", -2147024891);
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.SetObjectID",
					"iObjectID",
					iObjectID
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
		}
		public virtual int GetOwnerID()
		{
			int nOwnerID;
			try
			{
				lock (base.GetSynchronizeLock())
				{
					nOwnerID = this.m_nOwnerID;
				}
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.GetOwnerID"
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
			return nOwnerID;
		}
		/// <summary>
		/// Requires two things. The caller must already be the owner or belong, hierarchically, to
		/// group 1, which the error text names as Administrators. The caller must also have access
		/// level 7 or more.
		/// </summary>
		public virtual void SetOwnerID(int idOwner)
		{
			try
			{
				lock (base.GetSynchronizeLock())
				{
					// The ownership test uses the current stored owner. Once ownership is handed
					// to someone else, the previous owner passes this check only through group
					// membership.
					if (this.m_nOwnerID != this.m_InternalSession.GetSessionInfo().GetCurrentUserID() && !PTUser.IsUserInGroupHierarchical(this.m_InternalSession, this.m_InternalSession.GetSessionInfo().GetCurrentUserID(), 1))
					{
						ThrowException("PTServerContext.SetOwnerID(): User is not the owner of this object and is not a member of the Administrators group.  Only adminstrators and the owner of the object may modify the owner of an object.", -2147024891);
					}
					if (this.m_nCurrentUserAccessLevel < 7)
					{
						ThrowException("PTServerContext.SetOwnerID(): User does not have sufficient access to change owner ID.", -2147024891);
					}
					this.m_nOwnerID = idOwner;
					// Marks this context dirty so that a later Store with no object still writes
					// the new owner.
					this.SetDirty(true);
				}
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.SetOwnerID",
					"idOwner",
					idOwner
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
		}
		/// <summary>
		/// Loads the ACL from the manager on first use and caches it. This can still return null
		/// when no manager was given.
		/// </summary>
		public virtual IPTAccessList GetACL()
		{
			IPTAccessList result;
			try
			{
				lock (base.GetSynchronizeLock())
				{
					if (this.m_spACL == null && this.m_PTBaseObjectManager != null)
					{
						this.m_spACL = this.m_PTBaseObjectManager.GetObjectACL(this.m_nObjectID);
					}
					result = this.m_spACL;
				}
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.GetACL"
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
			return result;
		}
		public virtual int GetAccessLevel()
		{
			int nCurrentUserAccessLevel;
			try
			{
				lock (base.GetSynchronizeLock())
				{
					nCurrentUserAccessLevel = this.m_nCurrentUserAccessLevel;
				}
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.GetAccessLevel"
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
			return nCurrentUserAccessLevel;
		}
		/// <summary>
		/// Can only release a lock held by this context (state 1). A newly created object (state 2)
		/// and an unlocked object (state 0) are both rejected.
		/// </summary>
		public virtual void UnlockObject()
		{
			try
			{
				XPAssert.AssertArgumentNotNull("m_BaseObjectManager is null.  Cannot unlock the object", this.m_PTBaseObjectManager);
				lock (base.GetSynchronizeLock())
				{
					if (this.m_nCurrentUserAccessLevel < 7)
					{
						ThrowException("PTServerContext.UnlockObject(): User does not have sufficient access to unlock object.", -2147024891);
					}
					// The new-object test comes first so that state 2 gets its own message instead
					// of the general "not locked" one.
					if (2 == this.GetLockState())
					{
						ThrowException("PTServerContext.UnlockObject(): Invalid action for newly created object.", -2147205112);
					}
					if (1 != this.GetLockState())
					{
						ThrowException("PTServerContext.UnlockObject(): Object is not locked.", -2147205112);
					}
					this.m_PTBaseObjectManager.UnlockObject(this.m_vLockToken);
					// Dropping the token makes GetLockState report 0 from now on.
					this.m_vLockToken = null;
				}
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.UnlockObject"
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
		}
		/// <summary>
		/// Only an object in state 0 can be locked. State 1 fails as already locked, and any other
		/// state, such as a new object in state 2, must be stored first.
		/// </summary>
		public virtual bool LockObject()
		{
			bool result;
			try
			{
				XPAssert.AssertArgumentNotNull("m_BaseObjectManager is null.  Cannot lock the object", this.m_PTBaseObjectManager);
				lock (base.GetSynchronizeLock())
				{
					if (this.m_nCurrentUserAccessLevel < 7)
					{
						ThrowException("PTServerContext.LockObject(): User does not have sufficient access to lock object.", -2147024891);
					}
					if (1 == this.GetLockState())
					{
						ThrowException("PTServerContext.LockObject(): Object already locked.", -2147205113);
					}
					else
					{
						if (0 != this.GetLockState())
						{
							ThrowException("PTServerContext.LockObject(): Cannot lock newly created object until it has first been saved.", -2147024891);
						}
					}
					this.m_vLockToken = this.m_PTBaseObjectManager.LockObject(this.m_nObjectID, false, true);
					// Returns true only when the manager handed back a token. A null token leaves
					// the state at 0.
					result = (this.m_vLockToken != null);
				}
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.LockObject"
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
			return result;
		}
		/// <summary>
		/// Returns 0 without a token, otherwise the token's own state. Elsewhere in this class, 1
		/// is treated as locked and 2 as newly created.
		/// </summary>
		public virtual int GetLockState()
		{
			int result;
			try
			{
				lock (base.GetSynchronizeLock())
				{
					if (this.m_vLockToken == null)
					{
						result = 0;
					}
					else
					{
						result = this.m_vLockToken.GetState();
					}
				}
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.GetLockState"
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
			return result;
		}
		public virtual int GetSettings(int iSetting)
		{
			return this.GetServerContextSettings(iSetting);
		}
		/// <summary>
		/// Supports only two readable settings: 1 for automatic unique naming and 3 for whether the
		/// ACL is dirty. Any other value throws.
		/// </summary>
		public virtual int GetServerContextSettings(int iSetting)
		{
			int result;
			try
			{
				lock (base.GetSynchronizeLock())
				{
						switch (iSetting)
						{
						case 1:
							result = (this.m_bAutoUniqueNaming ? 1 : 0);
							break;
						case 3:
							// With no ACL loaded, this reports 0 rather than loading one.
							result = ((this.m_spACL != null) ? (this.m_spACL.GetDirty() ? 1 : 0) : 0);
							break;
						default:
							throw this.ThrowException("Unsupported server context setting.", -2147467259);
						}
				}
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.GetServerContextSettings",
					"iSetting",
					iSetting
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
			return result;
		}
		public virtual void SetSettings(int iSetting, int iValue)
		{
			this.SetServerContextSettings(iSetting, iValue);
		}
		/// <summary>
		/// Only setting 1 can be written, and only by users with access level 7 or more. Setting 3
		/// is readable but rejected here.
		/// </summary>
		public virtual void SetServerContextSettings(int iSetting, int iValue)
		{
			try
			{
				lock (base.GetSynchronizeLock())
				{
					if (this.m_nCurrentUserAccessLevel < 7)
					{
						throw this.ThrowException("User does not have sufficient access to change settings object.", -2147024891);
					}
					switch (iSetting)
					{
					case 1:
						// Any nonzero value enables unique naming. For example, 5 sets it to true
						// and 0 sets it to false.
						this.m_bAutoUniqueNaming = ((iValue == 0) ? false : true);
						break;
					default:
						this.ThrowException("Unsupported server context setting.", -2147467259);
						break;
					}
				}
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.SetServerContextSettings",
					"iSetting",
					iSetting,
					"iValue",
					iValue
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
		}
		public virtual int GetLastModifiedBy()
		{
			int nLastModifiedByUserID;
			try
			{
				lock (base.GetSynchronizeLock())
				{
					nLastModifiedByUserID = this.m_nLastModifiedByUserID;
				}
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.GetLastModifiedBy"
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
			return nLastModifiedByUserID;
		}
		/// <summary>
		/// Always fails. The last-modified user is set only by Store(baseObject), to the session's
		/// current user.
		/// </summary>
		public virtual void SetLastModifiedBy(int iUser)
		{
			try
			{
				ThrowException("PTServerContext.SetLastModifiedBy() not implemented for this object.", -2147467263);
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.SetLastModifiedBy",
					"iUser",
					iUser
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
		}
		/// <summary>
		/// Always fails. Callers must use Store(baseObject) through the object that aggregates this
		/// context.
		/// </summary>
		public virtual void Store()
		{
			try
			{
				throw this.ThrowException("PTServerContext.Store(): Call Store() on the object this should be aggrageted with", -2147467263);
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.Store"
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
		}
		/// <summary>
		/// Requires access level 7 or more and a lock state other than 0. It writes the object when
		/// it, its state or its ACL calls for it, then the ACL, then refreshes the search status.
		/// Each step keys off flags computed before the write.
		/// </summary>
		public virtual void Store(PTBaseObject baseObject)
		{
			try
			{
				OpenCode.Assert(null != this.m_PTBaseObjectManager);
				lock (base.GetSynchronizeLock())
				{
					if (this.m_nCurrentUserAccessLevel < 7)
					{
						this.ThrowException("PTServerContext.Store(): User does not have sufficient access to store object.", -2147024891);
					}
					// Read once and reused throughout. A new object (state 2) moves to a fresh
					// lock token partway through the call, but later decisions still use this
					// value.
					int lockState = this.GetLockState();
					if (0 == lockState)
					{
						this.ThrowException("PTServerContext.Store(): Object not in locked state. Store not allowed.", -2147205112);
					}
					bool flag = false;
					bool flag2 = false;
					bool flag3 = true;
					// True means object-specific handling applies: renaming, class-specific
					// audits, ACL propagation and indexing. It is false for a null object or a
					// manager whose managed class ID is 0.
					if (baseObject == null || 0 == this.m_PTBaseObjectManager.GetManagedClassID())
					{
						flag3 = false;
					}
					// The ACL is written whenever the object is new or the ACL was edited,
					// provided an ACL is loaded.
					bool flag4 = this.m_spACL != null && (2 == lockState || this.m_spACL.GetDirty());
					// Records whether anything was stored, so that only then is the search status
					// refreshed.
					bool flag5 = false;
					// A null object falls back to this context, which persists the global
					// object's own fields.
					IPTPersist pTPersist = (baseObject != null) ? (IPTPersist)baseObject : this;
					// A new object, or one with a dirty ACL, is stored even when its own fields
					// are unchanged.
					if (pTPersist.GetDirty() || 2 == lockState || flag4)
					{
						flag5 = true;
						pTPersist.SetDirty(true);
						// The last-modified user is set before saving, so the saved bag carries it
						// for a null object, because this context's Serialize writes
						// LASTMODIFIEDBY.
						this.m_nLastModifiedByUserID = this.m_InternalSession.GetSessionInfo().GetCurrentUserID();
						string text = "";
						string text2 = "";
						// Unique naming allows 20 attempts, but only when object-specific handling
						// applies. Otherwise a single attempt is made.
						int num = this.m_bAutoUniqueNaming ? 20 : 1;
						if (!flag3)
						{
							num = 1;
						}
						for (int i = 0; i < num; i++)
						{
							string text3 = "";
							string text4 = "";
							IXPPropertyBag property = PortalObjectsFactory.CreatePropertyBag();
							pTPersist.Save(property);
							// The bag is rebuilt on every attempt. From the second attempt on, the
							// manager's OnRenameRetry proposes a new name from the name and
							// LOGINNAME captured at attempt 1 and the attempt number, and the
							// login name is read back from the bag afterwards.
							if (i > 0 && flag3)
							{
								if (i == 1)
								{
									text = baseObject.GetName();
									text2 = property.ReadAsString("LOGINNAME");
								}
								text3 = this.m_PTBaseObjectManager.OnRenameRetry(text, text2, i, baseObject, property);
								text4 = property.ReadAsString("LOGINNAME");
							}
							try
							{
								// A new object is stored in creation mode and then re-locked
								// through the manager, which replaces its provisional token.
								if (2 == lockState)
								{
									this.m_PTBaseObjectManager.StoreObject(this.m_nObjectID, property, true);
									this.m_vLockToken = this.m_PTBaseObjectManager.LockObject(this.m_nObjectID, true, false);
								}
								else
								{
									PTObjectLock pTObjectLock = this.m_vLockToken;
									OpenCode.Assert(null != pTObjectLock);
									// An existing object needs a live lock. A lock that fails
									// CheckLock is released and set to state 0 before the call
									// throws, so the object reads as unlocked afterwards.
									if (!pTObjectLock.CheckLock())
									{
										this.m_vLockToken.UnlockObject();
										this.m_vLockToken.SetState(0);
										this.ThrowException("PTServerContext.Store(): Lock has expired or been removed by a system administrator.", -2147205112);
									}
									this.m_PTBaseObjectManager.StoreObject(this.m_nObjectID, property, false);
								}
								// The proposed name, and for class 1 the login name, are applied
								// to the object only after a renamed store has succeeded.
								if (i > 0)
								{
									OpenCode.Assert(flag3);
									baseObject.SetName(text3);
									if (1 == baseObject.GetClassID())
									{
										IPTUser iPTUser = (IPTUser)baseObject;
										iPTUser.SetLoginName(text4);
									}
								}
								if (flag3)
								{
									IPTObject iPTObject = baseObject;
									// For class 38 (crawlers), the dirty flags of the document
									// type map and card ACL are captured here, before the object
									// is marked clean, so the audits below can report them.
									if (38 == iPTObject.GetClassID())
									{
										IPTCrawler iPTCrawler = (IPTCrawler)iPTObject;
										OpenCode.Assert(null != iPTCrawler);
										IPTPersist pTPersist2 = (IPTPersist)iPTCrawler.GetDocumentTypeMap();
										OpenCode.Assert(null != pTPersist2);
										IPTPersist pTPersist3 = (IPTPersist)iPTCrawler.GetCardACL();
										OpenCode.Assert(null != pTPersist3);
										flag = pTPersist2.GetDirty();
										flag2 = pTPersist3.GetDirty();
									}
									if (512 == iPTObject.GetClassID())
									{
										// For class 512, the stored bag's FOLDERID is copied back
										// to the object, falling back to its current admin folder
										// ID. When the object is localized, its language, names
										// and descriptions are also stored onto that admin folder,
										// which is unlocked in the finally block even if Store
										// fails.
										int num2 = PTServerContext.PXINT_LOAD(property, "FOLDERID", iPTObject.GetAdminFolderID());
										iPTObject.SetAdminFolderID(num2);
										if (((IPTLocalizable)iPTObject).GetIsLocalized())
										{
											IPTAdminCatalog adminCatalog = this.m_InternalSession.GetSession().GetAdminCatalog();
											IPTAdminFolder iPTAdminFolder = adminCatalog.OpenAdminFolder(num2, true);
											iPTAdminFolder.SetPrimaryLang(((IPTLocalizable)iPTObject).GetPrimaryLang());
											iPTAdminFolder.SetIsLocalized(true);
											iPTAdminFolder.SetLocalizedNames((object[][])((IPTLocalizable)iPTObject).GetLocalizedNames());
											iPTAdminFolder.SetLocalizedDescriptions((object[][])((IPTLocalizable)iPTObject).GetLocalizedDescriptions());
											IPTServerContext iPTServerContext = (IPTServerContext)iPTAdminFolder;
											try
											{
												iPTServerContext.Store();
											}
											finally
											{
												iPTServerContext.UnlockObject();
											}
										}
									}
								}
								pTPersist.SetDirty(false);
								// Setting i to num ends the loop after a successful attempt.
								i = num;
							}
							catch (PTException ex)
							{
								// Only the one retryable error code leads to another attempt, and
								// never on the last attempt. With 20 attempts, a failure at i = 19
								// is rethrown.
								if (ex.GetErrorCode() != -2147205108 || i + 1 >= num)
								{
									throw ex;
								}
							}
						}
						// Writes extra audit messages for data sources (class 35) and crawlers
						// (class 38). The generic "is being stored" audit below is written for
						// every store.
						if (flag3)
						{
							IPTObject iPTObject2 = baseObject;
							IPTServerContext iPTServerContext2 = (IPTServerContext)baseObject;
							switch (iPTObject2.GetClassID())
							{
							case 35:
							{
								IPTDataSource iPTDataSource = (IPTDataSource)iPTObject2;
								int objectID = iPTServerContext2.GetObjectID();
								if (null != this.m_InternalSession && 0 != objectID)
								{
									string description = ((IPTLocalizable)iPTDataSource).GetDescription();
									string message = Global.ReplaceTokens("Datasource Init: New description = '{0}'", description);
                                    this.m_InternalSession.AuditMsg(35, objectID, ((IPTLocalizable)iPTDataSource).GetName(), 1, message);
								}
								break;
							}
							case 38:
							{
								IPTCrawler iPTCrawler2 = (IPTCrawler)iPTObject2;
								if (flag && null != iPTCrawler2 && null != this.m_InternalSession)
								{
									int objectID2 = iPTServerContext2.GetObjectID();
                                    this.m_InternalSession.AuditMsg(38, objectID2, ((IPTLocalizable)iPTCrawler2).GetName(), 1, "Document Type Map has been changed.");
								}
								if (flag2 && null != iPTCrawler2 && null != this.m_InternalSession)
								{
									int objectID3 = iPTServerContext2.GetObjectID();
									this.m_InternalSession.AuditMsg(38, objectID3, ((IPTLocalizable)iPTCrawler2).GetName(), 1, "Imported card ACL has been changed.");
								}
								int objectID4 = iPTServerContext2.GetObjectID();
								string description2 = ((IPTLocalizable)iPTCrawler2).GetDescription();
								// The crawler's description is audited unless it is null or equals
								// "A new crawler." when compared without regard to case.
								if (null != this.m_InternalSession && 0 != objectID4 && null != description2 && 0 != XPStringUtility.CompareIgnoreCase(description2, "A new crawler."))
								{
									string message2 = Global.ReplaceTokens("Start Location Edit: New desciption = '{0}'", description2);
                                    this.m_InternalSession.AuditMsg(38, objectID4, ((IPTLocalizable)iPTCrawler2).GetName(), 1, message2);
								}
								break;
							}
							}
						}
						// Without object-specific handling, the audit uses class 0 and a name
						// built from the object ID, for example "Global Object with Object ID:
						// 42".
						int num3;
						string text5;
						if (flag3)
						{
							num3 = baseObject.GetClassID();
							text5 = baseObject.GetName();
						}
						else
						{
							num3 = 0;
							text5 = "Global Object with Object ID: " + this.m_nObjectID;
						}
						this.m_InternalSession.AuditMsg(num3, this.m_nObjectID, text5, 1, Global.ReplaceTokens("'{0}' is being stored.", text5));
					}
					// From here, pTPersist refers to the ACL, so the SetDirty(false) below clears
					// the ACL's dirty flag rather than the object's.
					pTPersist = this.m_spACL;
					if (flag4)
					{
						flag5 = true;
						// For class 512 (treated as IPTCommunity), the ACL is copied onto the
						// object's admin folder and its site map root. Each target's ACL is
						// cleared completely and merged from this ACL, then stored and unlocked in
						// a finally block.
						if (flag3 && 512 == baseObject.GetClassID())
						{
							int num4 = baseObject.GetAdminFolderID();
							IPTAdminCatalog adminCatalog2 = this.m_InternalSession.GetSession().GetAdminCatalog();
							IPTAdminFolder iPTAdminFolder2 = adminCatalog2.OpenAdminFolder(num4, true);
							IPTServerContext iPTServerContext3 = (IPTServerContext)iPTAdminFolder2;
							try
							{
								IPTAccessList acl = iPTServerContext3.GetACL();
								acl.ClearCompletely();
								acl.Merge(this.m_spACL);
								iPTServerContext3.Store();
							}
							finally
							{
								iPTServerContext3.UnlockObject();
							}
							IPTCommunity iPTCommunity = (IPTCommunity)baseObject;
							IPTSiteMapFolder siteMapRoot = iPTCommunity.GetSiteMapRoot();
							IPTServerContext iPTServerContext4 = (IPTServerContext)siteMapRoot;
							IPTAccessList acl2 = iPTServerContext4.GetACL();
							acl2.ClearCompletely();
							acl2.Merge(this.m_spACL);
							// The site map root is locked explicitly because its Store needs a
							// lock. The admin folder above gets no such LockObject call.
							iPTServerContext4.LockObject();
							try
							{
								iPTServerContext4.Store();
							}
							finally
							{
								iPTServerContext4.UnlockObject();
							}
						}
						// The object's own ACL is written only after the admin folder and site map
						// copies, so a failure in either one leaves it unwritten and still dirty.
						this.m_PTBaseObjectManager.StoreObjectACL(this.m_nObjectID, this.m_spACL);
						pTPersist.SetDirty(false);
						if (flag3)
						{
							IPTObject iPTObject3 = baseObject;
							PTAccessList.AuditACL(this.m_InternalSession, this.m_spACL, iPTObject3.GetClassID(), this.m_nObjectID, ((IPTLocalizable)iPTObject3).GetName());
						}
					}
					// Refreshes search indexing only after an actual store of a specific object.
					if (flag5 && flag3)
					{
						int classID = baseObject.GetClassID();
						int adminFolderID = baseObject.GetAdminFolderID();
						// Classes 17 and 18, unsearchable classes, unclassified objects and
						// objects that IsMyPage identifies are skipped entirely, and their search
						// status row is not touched.
						if (PTBaseObjectManager.IsSearchableClassID(classID) && 18 != classID && 17 != classID && !PTBaseObjectManager.IsUnclassifiedObject(this.m_InternalSession, this.m_nObjectID, classID, adminFolderID) && !PTBaseObjectManager.IsMyPage(this.m_nObjectID, classID, adminFolderID))
						{
							int valueToSet = 1;
							try
							{
								// Server config parameter 73 turns indexing on. When it is 0, or
								// indexing throws, the status is written as 1. Only a committed
								// index run writes 0.
								if (0 != XPConvert.ToInteger(this.m_InternalSession.GetServerConfigParameter(73)))
								{
									PTServerContext.logger.Info("PTServerContext.Store(): Attempting to add objectID {0}, classid {1}, to search index.", (long)this.m_nObjectID, (long)classID);
                                    IPTIndexer indexer = this.m_InternalSession.GetSession().GetSearchFactory().createIndexer();
                                    indexer.IndexAdminObject(classID, this.m_nObjectID);
                                    indexer.CommitAll();
                                    valueToSet = 0;
								}
							}
							catch (PTException ex2)
							{
                                valueToSet = 1;
                                PTServerContext.logger.Error("*** PTServerContext.Store(): PTException during object indexing: {" + ex2.GetMessage() + "} (" + ex2.GetErrorCode() + ")");
							}
							catch (System.Exception)
							{
								PTServerContext.logger.Error("*** PTServerContext.Store(): Unknown error during object indexing");
								valueToSet = 1;
							}
							// The status update runs whatever the indexing outcome, with
							// parameters in the order status, class ID, object ID.
							string query = CorePkgSQL.GetQuery("UPDATE_SEARCH_STATUS");
							IOKDBCommand iOKDBCommand = this.m_InternalSession.CreateCommand(query);
							iOKDBCommand.SetInt(0, valueToSet);
							iOKDBCommand.SetInt(1, classID);
							iOKDBCommand.SetInt(2, this.m_nObjectID);
							iOKDBCommand.Execute();
						}
					}
				}
			}
			catch (System.Exception e)
			{
				string str = Global.DescribeFuncForError(e, new object[]{
					"PTServerContext.Store",
					"baseObject",
					baseObject
				});
				logger.Warn(e, str);
                throw XPException.GetInstance(str, e);
			}
		}
	}
}
