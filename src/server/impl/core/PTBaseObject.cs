/*
 * Abstract base for server objects that holds shared metadata: created and last-modified times,
 * admin folder ID, object UUID, image UUID and a read-only flag. Name, description and language
 * data are handed to a PTLocalizable built in the constructor. Serialize moves this state to and
 * from a property bag, Store and StoreObject hand the object to its server context, and
 * ExportBasic and ImportBasic write and read the common BASE part of a migration element,
 * including owner, localization, ACLs and extended properties. Accessors and mutators share the
 * lock from GetSynchronizeLock, and most mutators end in SetDirty(true), which restamps the
 * last-modified time. Most public methods catch any exception, log it as a warning with the method
 * name and arguments, and rethrow it wrapped in an XPException.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.properties;
using System.Threading;
namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// Concrete subclasses supply GetClassID, Export and Import. The class ID is written by
	/// Serialize and ExportBasic, and ImportBasic compares it against the migration element.
	/// </summary>
	public abstract class PTBaseObject : PTBaseContext, IPTObject, IPTServerContext, IPTStorable, IPTMigratable, IPTLocalizable, IPTUnknown
	{
		public const string PT_OBJECT_NO_IMAGE = "";
		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Core, typeof(PTBaseObject));
		/// <summary>
		/// Starts as the same instance as m_CreatedDateTime and is replaced with a new XPDateTime
		/// each time SetDirty(true) runs.
		/// </summary>
		private XPDateTime m_LastModifiedDateTime;
		private readonly InternalSession m_InternalSession;
		private string m_strObjectUUID = null;
		private string m_ImageUUID = null;
		/// <summary>
		/// Default folder 2 is also the fallback Serialize uses when a loaded bag has no FOLDERID
		/// entry.
		/// </summary>
		private int m_AdminFolderID = 2;
		private XPDateTime m_CreatedDateTime = new XPDateTime();
		/// <summary>
		/// Created on the first GetObjectProperties call and reused afterwards; stays null while
		/// SupportsEOD returns false.
		/// </summary>
		private PTObjectProperties m_PTObjectProperties = null;
		/// <summary>
		/// Holds name, description, primary language and per-language strings; the wrappers below
		/// lock and forward to it.
		/// </summary>
		private PTLocalizable m_LocalizedObject = null;
		private bool m_ReadOnly = false;
		public abstract int GetClassID();
		/// <summary>
		/// GetClassID and SupportsLocalization are virtual calls made here, before any subclass
		/// constructor body runs, so overrides must not depend on state a subclass constructor
		/// sets.
		/// </summary>
		public PTBaseObject(IInternalManagedObjectServerContext serverContext, InternalSession session) : base(serverContext)
		{
			this.m_InternalSession = session;
			// Shares the created instance, so a new object reports equal created and last-modified
			// times until it is first marked dirty.
			this.m_LastModifiedDateTime = this.m_CreatedDateTime;
			this.m_LocalizedObject = new PTLocalizable(session, this.GetClassID(), serverContext, this.SupportsLocalization());
		}
		/// <summary>
		/// Both branches handle base state first, then localized state, then this class's keys, so
		/// the storing and loading paths read and write in the same sequence.
		/// </summary>
		public override void Serialize(IXPPropertyBag bag, bool storing)
		{
			if (storing)
			{
				base.Serialize(bag, storing);
				this.m_LocalizedObject.Serialize(bag, storing);
				PTBasePersist.PXDATE_SAVE(bag, "LASTMODIFIED", this.m_LastModifiedDateTime);
				PTBasePersist.PXDATE_SAVE(bag, "CREATED", this.m_CreatedDateTime);
				PTBasePersist.PXINT_SAVE(bag, "FOLDERID", this.m_AdminFolderID);
				PTBasePersist.PXINT_SAVE(bag, "CLASSID", this.GetClassID());
				PTBasePersist.PXSTRING_SAVE(bag, "UUID", this.m_strObjectUUID);
				return;
			}
			// Only the loading branch calls CheckReadOnly, because it overwrites fields; the
			// storing branch only reads them.
			this.CheckReadOnly();
			base.Serialize(bag, storing);
			this.m_LocalizedObject.Serialize(bag, storing);
			// A missing LASTMODIFIED or CREATED key keeps the value already held rather than
			// resetting it.
			this.m_LastModifiedDateTime = PTBasePersist.PXDATE_LOAD(bag, "LASTMODIFIED", this.m_LastModifiedDateTime);
			this.m_CreatedDateTime = PTBasePersist.PXDATE_LOAD(bag, "CREATED", this.m_CreatedDateTime);
			this.m_AdminFolderID = PTBasePersist.PXINT_LOAD(bag, "FOLDERID", 2);
			this.m_strObjectUUID = PTBasePersist.PXSTRING_LOAD(bag, "UUID", "");
			int num = this.GetClassID();
			num = PTBasePersist.PXINT_LOAD(bag, "CLASSID", num);
		}
		/// <summary>
		/// SetDirty(false) clears the flag but leaves the timestamp alone; only true restamps it,
		/// which is how every mutator that calls it records a modification time.
		/// </summary>
		public override void SetDirty(bool value)
		{
			lock (this.GetSynchronizeLock())
			{
				base.SetDirty(value);
				if (value)
				{
					this.m_LastModifiedDateTime = new XPDateTime();
				}
			}
		}
		/// <summary>
		/// Stores only through the server context; the assert stops a null context before the Store
		/// call, and any failure is logged and rethrown as an XPException.
		/// </summary>
		public override void Store()
		{
			try
			{
				XPAssert.AssertArgumentNotNull("Server Context is null.  Must override Store in PTBaseObject or pass in a non null PTServerContext", this.GetServerContext());
				this.GetServerContext().Store(this);
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.Store"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		/// <summary>
		/// Always ends in an XPException: the exception built by ThrowException is thrown inside
		/// the try, caught below, logged with the Value argument and rewrapped.
		/// </summary>
		public override void SetLastModifiedBy(int Value)
		{
			try
			{
				throw this.ThrowException("This implementation of server context does not support SetLastModifiedBy()", -2147467263);
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetLastModifiedBy",
					"Value",
					Value
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		/// <summary>
		/// Same pattern as SetLastModifiedBy: the exception from ThrowException is caught by this
		/// method's own handler and rethrown wrapped.
		/// </summary>
		public override void SetObjectID(int Value)
		{
			try
			{
				throw this.ThrowException("This implementation of server context does not support SetObjectID()", -2147467263);
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetObjectID",
					"Value",
					Value
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual XPDateTime GetLastModified()
		{
			try
			{
				XPDateTime result;
				// Read under the shared lock so the value cannot be observed halfway through a
				// SetDirty or SetLastModified on another thread.
				lock (this.GetSynchronizeLock())
				{
					result = this.m_LastModifiedDateTime;
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetLastModified"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual void SetLastModified(XPDateTime value)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					this.CheckReadOnly();
					this.m_LastModifiedDateTime = value;
					// Calls base.SetDirty directly; this class's SetDirty(true) would overwrite
					// the value just assigned with a new XPDateTime.
					base.SetDirty(true);
				}
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetLastModified",
					"value",
					value
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual XPDateTime GetCreated()
		{
			try
			{
				XPDateTime result;
				lock (this.GetSynchronizeLock())
				{
					result = this.m_CreatedDateTime;
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetCreated"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual string GetImageUUID()
		{
			try
			{
				string result;
				lock (this.GetSynchronizeLock())
				{
					result = this.m_ImageUUID;
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetImageUUID"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		/// <summary>
		/// Marks the object dirty, which also restamps the last-modified time; the two-argument
		/// overload with false changes only the field.
		/// </summary>
		public virtual void SetImageUUID(string value)
		{
			try
			{
				this.SetImageUUID(value, true);
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetImageUUID",
					"value",
					value
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual void SetImageUUID(string value, bool bSetDirty)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					this.CheckReadOnly();
					this.m_ImageUUID = value;
					if (bSetDirty)
					{
						this.SetDirty(true);
					}
				}
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetImageUUID",
					"value",
					value,
					"bSetDirty",
					bSetDirty
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual int GetAdminFolderID()
		{
			try
			{
				int result;
				lock (this.GetSynchronizeLock())
				{
					result = this.m_AdminFolderID;
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetAdminFolderID"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual void SetAdminFolderID(int lNewAdminFolderID)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					// An unchanged ID does nothing: no ACL merge and no dirty flag.
					if (this.m_AdminFolderID != lNewAdminFolderID)
					{
						// Assigned before the merge so the catalog lookup below reads the new
						// folder ID.
						this.m_AdminFolderID = lNewAdminFolderID;
						// The merge is skipped only when the new ID is negative and the class ID
						// is 514; for example -1 on class 514 skips it, while -1 on any other
						// class, or 5 on class 514, merges.
						if (0 <= lNewAdminFolderID || 514 != this.GetClassID())
						{
							// Admin entries from the new folder's ACL are merged into the object's
							// own ACL; if this throws, the new ID is already stored and SetDirty
							// below is not reached.
							IPTAccessList iPTAccessList = this.GetServerContext().GetACL();
							PTAdminCatalog pTAdminCatalog = new PTAdminCatalog(this.GetInternalSession());
							IPTAccessList acl = pTAdminCatalog.GetACL(this.m_AdminFolderID);
							iPTAccessList.Merge(acl.GetAdminACLs());
						}
						this.SetDirty(true);
					}
				}
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetAdminFolderID",
					"lNewAdminFolderID",
					lNewAdminFolderID
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual IPTObjectProperties GetObjectProperties()
		{
			try
			{
				IPTObjectProperties result;
				lock (this.GetSynchronizeLock())
				{
					// Objects whose SupportsEOD override returns false have no property set and
					// get null here.
					if (!this.SupportsEOD())
					{
						result = null;
					}
					else
					{
						if (null == this.m_PTObjectProperties)
						{
							// Built from the object ID, access level, name and description as they
							// are at the first call; later changes to name or description do not
							// rebuild this cached instance.
							this.m_PTObjectProperties = new PTObjectProperties(this.GetInternalSession(), this.GetClassID(), this.GetObjectID(), this.GetAccessLevel(), this.m_LocalizedObject.GetName(), this.m_LocalizedObject.GetDescription());
						}
						result = this.m_PTObjectProperties;
					}
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetObjectProperties"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual string GetName()
		{
			try
			{
				string result;
				lock (this.GetSynchronizeLock())
				{
					result = this.m_LocalizedObject.GetName();
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetName"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual void SetName(string name)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					// CheckReadOnly runs inside the lock before the localized name changes and
					// before the dirty stamp.
					this.CheckReadOnly();
					this.m_LocalizedObject.SetName(name);
					this.SetDirty(true);
				}
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetName",
					"name",
					name
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual string GetDescription()
		{
			try
			{
				string result;
				lock (this.GetSynchronizeLock())
				{
					result = this.m_LocalizedObject.GetDescription();
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetDescription"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual void SetDescription(string description)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					this.CheckReadOnly();
					this.m_LocalizedObject.SetDescription(description);
					this.SetDirty(true);
				}
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetDescription",
					"description",
					description
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual object[][] GetLocalizedNames()
		{
			try
			{
				object[][] result;
				lock (this.GetSynchronizeLock())
				{
					result = this.m_LocalizedObject.GetLocalizedNames();
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetLocalizedNames"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual void SetLocalizedNames(object[][] arrLocalizedNames)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					// The whole array goes to PTLocalizable as given; ImportBasic passes null here
					// when the migration element has no NAMES child.
					this.m_LocalizedObject.SetLocalizedNames(arrLocalizedNames);
					this.SetDirty(true);
				}
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetLocalizedNames",
					"arrLocalizedNames",
					arrLocalizedNames
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual string GetLocalizedName()
		{
			try
			{
				string result;
				lock (this.GetSynchronizeLock())
				{
					result = this.m_LocalizedObject.GetLocalizedName();
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetLocalizedName"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual object[][] GetLocalizedDescriptions()
		{
			try
			{
				object[][] result;
				lock (this.GetSynchronizeLock())
				{
					result = this.m_LocalizedObject.GetLocalizedDescriptions();
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetLocalizedDescriptions"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual void SetLocalizedDescriptions(object[][] arrLocalizedDescriptions)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					// Like SetLocalizedNames, this marks the object dirty but makes no
					// CheckReadOnly call of its own.
					this.m_LocalizedObject.SetLocalizedDescriptions(arrLocalizedDescriptions);
					this.SetDirty(true);
				}
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetLocalizedDescriptions",
					"arrLocalizedDescriptions",
					arrLocalizedDescriptions
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual string GetLocalizedDescription()
		{
			try
			{
				string result;
				lock (this.GetSynchronizeLock())
				{
					result = this.m_LocalizedObject.GetLocalizedDescription();
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetLocalizedDescription"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual bool GetIsLocalized()
		{
			bool result;
			try
			{
				result = this.m_LocalizedObject.GetIsLocalized();
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetIsLocalized"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
			return result;
		}
		public virtual void SetIsLocalized(bool bIsLocalized)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					// ImportBasic calls this before its localization block, whose condition reads
					// GetIsLocalized.
					this.m_LocalizedObject.SetIsLocalized(bIsLocalized);
					this.SetDirty(true);
				}
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetIsLocalized",
					"bIsLocalized",
					bIsLocalized
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual string GetPrimaryLang()
		{
			try
			{
				string result;
				lock (this.GetSynchronizeLock())
				{
					result = this.m_LocalizedObject.GetPrimaryLang();
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetPrimaryLang"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual void SetPrimaryLang(string bstrNewPrimaryLang)
		{
			try
			{
				lock (this.GetSynchronizeLock())
				{
					// Exported as LANG by ExportBasic and restored through this setter by
					// ImportBasic.
					this.m_LocalizedObject.SetPrimaryLang(bstrNewPrimaryLang);
					this.SetDirty(true);
				}
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetPrimaryLang",
					"bstrNewPrimaryLang",
					bstrNewPrimaryLang
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual bool GetSupportsLocalization()
		{
			bool result;
			try
			{
				result = this.m_LocalizedObject.GetSupportsLocalization();
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetSupportsLocalization"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
			return result;
		}
		public virtual string GetObjectUUID()
		{
			try
			{
				string result;
				lock (this.GetSynchronizeLock())
				{
					result = this.m_strObjectUUID;
				}
				return result;
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetObjectUUID"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		public virtual void SetObjectUUID(string strObjectUUID)
		{
			try
			{
				// Besides Serialize's load path and ImportBasic's direct field write, this is the
				// route by which the UUID changes.
				lock (this.GetSynchronizeLock())
				{
					this.CheckReadOnly();
					this.m_strObjectUUID = strObjectUUID;
					this.SetDirty(true);
				}
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.SetObjectUUID",
					"strObjectUUID",
					strObjectUUID
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		/// <summary>
		/// Returns the same value as GetClassID, wrapped in the usual logging handler.
		/// </summary>
		public virtual int GetObjectClass()
		{
			int result;
			try
			{
				result = this.GetClassID();
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.GetObjectClass"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
			return result;
		}
		/// <summary>
		/// Takes the object lock around the store when the context reports lock state 0.
		/// </summary>
		public virtual void StoreObject()
		{
			try
			{
				IInternalManagedObjectServerContext serverContext = this.GetServerContext();
				if (0 == serverContext.GetLockState())
				{
					serverContext.LockObject();
				}
				try
				{
					serverContext.Store(this);
				}
				finally
				{
					// Runs in finally so a failing Store still reaches the unlock; the test is
					// lock state 1 after the store, not whether this call took the lock, so a lock
					// held before the call is released as well.
					if (1 == serverContext.GetLockState())
					{
						serverContext.UnlockObject();
					}
				}
			}
			catch (System.Exception ex)
			{
				string info = Global.DescribeFuncForError(ex, new object[]
				{
					"PTBaseObject.StoreObject"
				});
				PTBaseObject.logger.Warn(ex, info);
				throw XPException.GetInstance(info, ex);
			}
		}
		/// <summary>
		/// May be null; CheckSessionAvailable tests for that case.
		/// </summary>
		public virtual InternalSession GetInternalSession()
		{
			return this.m_InternalSession;
		}
		public virtual bool IsReadOnly()
		{
			bool result;
			lock (this.GetSynchronizeLock())
			{
				result = this.m_ReadOnly;
			}
			return result;
		}
		/// <summary>
		/// Affects only later calls that go through CheckReadOnly; it does not mark the object
		/// dirty.
		/// </summary>
		public virtual void SetReadOnly(bool readOnly)
		{
			lock (this.GetSynchronizeLock())
			{
				this.m_ReadOnly = readOnly;
			}
		}
		/// <summary>
		/// Called by Serialize's load path, SetLastModified, SetImageUUID, SetName, SetDescription
		/// and SetObjectUUID.
		/// </summary>
		public virtual void CheckReadOnly()
		{
			if (this.IsReadOnly())
			{
				this.ThrowException("Cannot modify read-only object.", -2147024891);
			}
		}
		/// <summary>
		/// Read by the constructor and passed to PTLocalizable, and read again in migration to
		/// decide whether the LOCALIZATION element is written or read.
		/// </summary>
		public virtual bool SupportsLocalization()
		{
			return true;
		}
		/// <summary>
		/// Controls GetObjectProperties and the extended-property step of ExportBasic and
		/// ImportBasic.
		/// </summary>
		public virtual bool SupportsEOD()
		{
			return true;
		}
		public virtual void CheckSessionAvailable()
		{
			if (this.GetInternalSession() == null)
			{
				this.ThrowException("Session not available.", -2147205109);
			}
		}
		/// <summary>
		/// Writes the BASE element; the server context must be in lock state 1 before this is
		/// called.
		/// </summary>
		protected virtual void ExportBasic(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			bool isParent = true;
			spME.SetMigrationConfigBagSettings(spMigrationConfigBag);
			// A missing flag defaults to 1, and any value above 0 enables the step, so 0 or a
			// negative value turns ACL or property export off.
			int value = PTBasePersist.PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_EXPORT_ACLS", 1);
			int value2 = PTBasePersist.PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_EXPORT_EOD", 1);
			bool flag = value > 0;
			bool flag2 = value2 > 0;
			if (1 != this.GetServerContext().GetLockState())
			{
				this.ThrowException("PTBaseObject.ExportBasic(): Lock the object before exporting it.", -2147024891);
			}
			// isParent is true here and false in ImportBasic.
			spME.BeginComplexElement("BASE", isParent);
			MigrationHelpers.PXSTRING_SAVE(spME, "UUID", this.m_strObjectUUID);
			int num = this.GetClassID();
			spME.SetClassID(num);
			MigrationHelpers.PXSTRING_SAVE(spME, "NAME", this.GetName());
			MigrationHelpers.PXSTRING_SAVE(spME, "DESCRIPTION", this.GetDescription());
			MigrationHelpers.PXDATE_SAVE(spME, "CREATED", this.m_CreatedDateTime);
			// Written as 1 or 0; ImportBasic treats any value above 0 as true.
			MigrationHelpers.PXINT_SAVE(spME, "ISLOCALIZED", this.GetIsLocalized() ? 1 : 0);
			MigrationHelpers.PXSTRING_SAVE(spME, "LANG", this.GetPrimaryLang());
			int ownerID = this.GetServerContext().GetOwnerID();
			int classID = 9;
			// The owner is written as a MigrationReference with class ID 9 and the owner's ID, and
			// ImportBasic reads back only its object ID.
			MigrationReference value3 = new MigrationReference(classID, 1, ownerID);
			MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "OWNERID", value3);
			// Localized strings are written only when the object both supports localization and is
			// currently localized.
			if (this.SupportsLocalization() && this.GetIsLocalized())
			{
				object[][] localizedNames = this.GetLocalizedNames();
				object[][] localizedDescriptions = this.GetLocalizedDescriptions();
				spME.BeginComplexElement("LOCALIZATION", isParent);
				// Each row of the two-dimensional arrays is saved under the column names LANG and
				// LOCALSTRING, the same names ImportBasic reads.
				string[] data = new string[]
				{
					"LANG",
					"LOCALSTRING"
				};
				// A null array is skipped, so the LOCALIZATION element can end up with no
				// children.
				if (null != localizedNames)
				{
					MigrationHelpers.PXARRAY2D_SAVE(spME, "NAMES", "ITEM", data, localizedNames);
				}
				if (null != localizedDescriptions)
				{
					MigrationHelpers.PXARRAY2D_SAVE(spME, "DESCRIPTIONS", "ITEM", data, localizedDescriptions);
				}
				spME.EndComplexElement("LOCALIZATION");
			}
			int adminFolderID = this.GetAdminFolderID();
			// The folder ID is set on the element itself through SetFolderID rather than saved as
			// a child value.
			spME.SetFolderID(adminFolderID);
			if (flag)
			{
				IPTAccessList aCL = this.GetServerContext().GetACL();
				// The cast needs the context's ACL to be a PTAccessList; any other IPTAccessList
				// implementation causes an InvalidCastException.
				PTAccessList pTAccessList = (PTAccessList)aCL;
				pTAccessList.Export(spME);
			}
			if (this.SupportsEOD() && flag2)
			{
				// Same cast requirement: GetObjectProperties must return a PTObjectProperties,
				// which it does for the cached instance created in this class.
				PTObjectProperties pTObjectProperties = (PTObjectProperties)this.GetObjectProperties();
				pTObjectProperties.Export(spME);
			}
			spME.EndComplexElement("BASE");
		}
		/// <summary>
		/// Reads the BASE element and applies it, accepting lock state 1 or 2, whereas ExportBasic
		/// accepts only 1.
		/// </summary>
		protected virtual void ImportBasic(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			bool isParent = false;
			int value = PTBasePersist.PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_IMPORT_ACLS", 1);
			int value2 = PTBasePersist.PXINT_LOAD(spMigrationConfigBag, "PT_MIGRATEFLAG_IMPORT_EOD", 1);
			bool flag = value > 0;
			bool flag2 = value2 > 0;
			if (1 != this.GetServerContext().GetLockState() && 2 != this.GetServerContext().GetLockState())
			{
				this.ThrowException("ImportBasic(): Lock the object before importing it.", -2147024891);
			}
			if (flag)
			{
				int accessLevel = this.GetServerContext().GetAccessLevel();
				// ACL import needs access level 15 or more; a level of 10, for example, reaches
				// ThrowException before any element is read.
				if (15 > accessLevel)
				{
					this.ThrowException("Error in ImportBasic(). User does not have admin access on object id = " + this.GetObjectID() + " to import ACLs.", -2147024891);
				}
			}
			spME.BeginComplexElement("BASE", isParent);
			// Assigned directly to the field, so this step skips CheckReadOnly and SetDirty; a
			// missing UUID keeps the current value.
			this.m_strObjectUUID = MigrationHelpers.PXSTRING_LOAD(spME, "UUID", this.m_strObjectUUID);
			int classID = this.GetClassID();
			// The class ID in the element must equal this type's GetClassID.
			if (classID != spME.GetClassID())
			{
				this.ThrowException("CPTObjectImpl::ImportBasic(): ClassID of instantiated object does not match persisted value!", -2147467259);
			}
			string name = MigrationHelpers.PXSTRING_LOAD(spME, "NAME", this.GetName());
			// Name and description go through the public setters, so the read-only check and dirty
			// stamping apply to them.
			this.SetName(name);
			string description = MigrationHelpers.PXSTRING_LOAD(spME, "DESCRIPTION", this.GetDescription());
			this.SetDescription(description);
			// A missing CREATED value gives a new XPDateTime, not the object's existing created
			// time.
			this.m_CreatedDateTime = MigrationHelpers.PXDATE_LOAD(spME, "CREATED", new XPDateTime());
			if (this.SupportsLocalization())
			{
				int num = MigrationHelpers.PXINT_LOAD(spME, "ISLOCALIZED", this.GetIsLocalized() ? 1 : 0);
				this.SetIsLocalized(num > 0);
			}
			string primaryLang = MigrationHelpers.PXSTRING_LOAD(spME, "LANG", this.GetPrimaryLang());
			this.SetPrimaryLang(primaryLang);
			MigrationReference mR = MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "OWNERID");
			int num2 = mR.GetObjectID();
			// An owner reference with object ID 0 falls back to the importing session's current
			// user.
			if (0 == num2)
			{
				num2 = this.GetInternalSession().GetSessionInfo().GetCurrentUserID();
			}
			this.GetServerContext().SetOwnerID(num2);
			if (this.SupportsLocalization() && this.GetIsLocalized())
			{
				// These start as null, so a missing NAMES or DESCRIPTIONS child means null is
				// passed to the matching setter instead of keeping the old values.
				object[][] arrLocalizedNames = null;
				object[][] arrLocalizedDescriptions = null;
				spME.BeginComplexElement("LOCALIZATION", isParent);
				string[] data = new string[]
				{
					"LANG",
					"LOCALSTRING"
				};
				if (spME.ChildElementExists("NAMES"))
				{
					arrLocalizedNames = MigrationHelpers.PXARRAY2D_LOAD(spME, "NAMES", "ITEM", data);
				}
				if (spME.ChildElementExists("DESCRIPTIONS"))
				{
					arrLocalizedDescriptions = MigrationHelpers.PXARRAY2D_LOAD(spME, "DESCRIPTIONS", "ITEM", data);
				}
				this.SetLocalizedNames(arrLocalizedNames);
				this.SetLocalizedDescriptions(arrLocalizedDescriptions);
				spME.EndComplexElement("LOCALIZATION");
			}
			// Uses the same PTAccessList cast as ExportBasic; the session is passed along with the
			// element.
			if (flag)
			{
				IPTAccessList aCL = this.GetServerContext().GetACL();
				PTAccessList pTAccessList = (PTAccessList)aCL;
				pTAccessList.Import(spME, this.GetInternalSession());
			}
			if (this.SupportsEOD() && flag2)
			{
				PTObjectProperties pTObjectProperties = (PTObjectProperties)this.GetObjectProperties();
				pTObjectProperties.Import(spME);
			}
			spME.EndComplexElement("BASE");
			// The final SetDirty(true) stamps last-modified with a new XPDateTime; LASTMODIFIED is
			// not among the values this migration element carries.
			this.SetDirty(true);
		}
		/// <summary>
		/// Each concrete class provides whole-object migration; ExportBasic and ImportBasic are the
		/// protected helpers it can use for the shared BASE part.
		/// </summary>
		public abstract IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag);
		public abstract void Import(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag);
	}
}
