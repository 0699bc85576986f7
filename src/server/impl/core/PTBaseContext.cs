using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// Context-backed base: persistence, dirty tracking and all server-context queries are handed
	/// on to one server context object. That same object is also the lock for every synchronized
	/// operation here and in PTBasePersist.
	/// </summary>
	public abstract class PTBaseContext : PTBasePersist, IPTServerContext, IPTStorable
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger (PortalLogComponents.Core, typeof(PTBaseContext));

		/// <summary>
		/// the object of IInternalManagedObjectServerContext to delegating 
		/// IServerContext, IDirtyTrackable, IStorable, IPersist methods.
		/// </summary>
		private readonly IInternalManagedObjectServerContext m_PTServerContext;
		
		/// <summary>
		/// PTBaseContext constructor with one parameter.
		/// It holds the reference of IInternalManagedObjectServerContext object.
		/// It call same function in PTBase, just remove the parameter.
		/// </summary>
		/// <param name="serverContext">an <code>IInternalManagedObjectServerContext</code> object</param>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public PTBaseContext (IInternalManagedObjectServerContext serverContext) : base()
		{
			// store server context
			m_PTServerContext = serverContext;
			// The field is assigned before the null check, but the check throws for null, so a
			// successfully built instance always holds a non-null context.
			XPAssert.AssertArgumentNotNull ("IInternalManagedObjectServerContext cannot be null", serverContext);
		}

		/// <summary>
		/// Stores the object.
		/// </summary>
		public abstract void Store ();

		#region PTBasePersist related Methods

		/// <summary>
		/// Delegation member function to serialize object status using PropertyBag
		/// </summary>
		/// <param name="bag">a <code>PTPropertyBag</code> object for save() and load().</param>
		/// <param name="storing">Specify this operation is saving or loading.</param>	
		public override void Serialize (IXPPropertyBag bag, bool storing)
		{
			// All persisted state lives in the server context. Save and Load in the base class
			// reach it through this method.
			if (storing)
				m_PTServerContext.Save (bag);
			else
				m_PTServerContext.Load (bag);
		}

		/// <summary>
		/// The shared context object is used as the monitor, so every wrapper over the same context
		/// serializes against the others, and also against any code that locks the context itself.
		/// </summary>
		public override object GetSynchronizeLock ()
		{
			return m_PTServerContext;
		}

		/// <summary>
		/// Override SetDirty function for synchronizing PTBaseContext and
		/// IServerContext dirty flag. At first, it call the PTBasePersist's class.
		/// Then calls the IServerContext object's SetDirty function to set new
		/// value in sync.
		/// It call the base.SetDirty(value) function not SetDirty(value) to avoid
		/// infinite recursive loop in the case that PTBasePersist's SetDirty function
		/// calls PTBaseContext's SetDirty function.
		/// </summary>
		/// <param name="value">Boolean value of the new dirty flag set by the caller.	
		/// </param>
		public override void SetDirty (bool value)
		{
			// The monitor is reentrant, so the nested lock taken by base.SetDirty on the same
			// context is allowed. Calling base.SetDirty rather than SetDirty avoids recursing back
			// into this override. Both flags are set under one lock so readers never see them
			// disagree.
			try {
				lock (GetSynchronizeLock()) {
					// synchronize the dirty flag
					base.SetDirty (value);
					// synchronize the dirty flag with IServerContext object.
					m_PTServerContext.SetDirty (value);
				}
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.SetDirty", "value", value);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}
		
		/// <summary>
		/// Override GetDirty function to return true if PTBaseContext dirty flag is true
		/// or IServerContext object's dirty flag is true.
		/// </summary>
		/// <returns>
		/// 	<b>true</b> if PTBaseContext dirty flag is true or 
		/// 	IServerContext object's dirty flag is true.
		/// <b>false</b> if PTBaseContext dirty flag and 
		/// IServerContext dirty flag are both false.
		/// </returns>
		public override bool GetDirty ()
		{
			// The object counts as dirty if either the local flag or the context's flag is set.
			// The context is consulted only when the local flag is false.
			try {
				lock (GetSynchronizeLock()) {
					if (base.GetDirty ()) {
						// if PTBaseContext object's dirty flag is true, just return true.
						return (base.GetDirty ());
					}
				
					// return IServerContext object's dirty flag as the return value.	
					return (m_PTServerContext.GetDirty ());
				}
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.GetDirty");
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		#endregion
		
		#region IPTServerContext methods
		// Delegation of IServerContext Object
		//////////////////////////////////////
		
		/// <summary>
		/// Implementation of IServerContext.GetSession() method.
		/// </summary>
		/// <returns>
		/// 	an <code>IPTSession</code> object. 
		/// </returns>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual IPTSession GetSession ()
		{
			try {
				// These accessors take no lock of their own. Each call is handed to the context,
				// and any failure is logged and rethrown as an XPException.
				return ((IPTServerContext) m_PTServerContext).GetSession ();
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.GetSession");
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Implementation of IServerContext.GetObjectID() method.
		/// </summary>
		/// <returns>
		/// 	an <code>int</code> value.
		/// </returns>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual int GetObjectID ()
		{
			try {
				return ((IPTServerContext) m_PTServerContext).GetObjectID ();
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.GetObjectID");
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Implementation of IServerContext.SetObjectID() method.
		/// </summary>
		/// <param name="Value">an <code>int</code> value.
		/// </param>
		/// <exception cref="System.Exception"> if any exception occurs.</exception>
		public virtual void SetObjectID (int Value)
		{
			try {
				((IPTServerContext) m_PTServerContext).SetObjectID (Value);
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.SetObjectID", "Value", Value);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}
		
		/// <summary>
		/// Implementation of IServerContext.GetOwnerID() method.
		/// </summary>
		/// <returns>
		/// 	an <code>int</code> value.
		/// </returns>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual int GetOwnerID ()
		{
			try {
				return ((IPTServerContext) m_PTServerContext).GetOwnerID ();
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.GetOwnerID");
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Implementation of IServerContext.SetOwnerID() method.
		/// </summary>
		/// <param name="Value">an <code>int</code> value.
		/// </param>
		/// <exception cref="System.Exception"> if any exception occurs.</exception>
		public virtual void SetOwnerID (int Value)
		{
			try {
				((IPTServerContext) m_PTServerContext).SetOwnerID (Value);
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.SetOwnerID", "Value", Value);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Implementation of IServerContext.GetACL() method.
		/// </summary>
		/// <returns>
		/// 	an <code>IPTAccessList</code> object.
		/// </returns>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual IPTAccessList GetACL ()
		{
			try {
				return ((IPTServerContext) m_PTServerContext).GetACL ();
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.GetACL");
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Implementation of IServerContext.GetAccessLevel() method.
		/// </summary>
		/// <returns>
		/// 	an <code>int</code> value.
		/// </returns>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual int GetAccessLevel ()
		{
			try {
				return ((IPTServerContext) m_PTServerContext).GetAccessLevel ();
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.GetAccessLevel");
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}
		
		/// <summary>
		/// Implementation of IServerContext.Unlock() method.
		/// </summary>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual void UnlockObject ()
		{
			try {
				((IPTServerContext) m_PTServerContext).UnlockObject ();
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.UnlockObject");
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Implementation of IServerContext.Lock() method.
		/// </summary>
		/// <returns>
		/// 	an <code>bool</code> value.
		/// </returns>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual bool LockObject ()
		{
			try {
				return ((IPTServerContext) m_PTServerContext).LockObject ();
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.LockObject");
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Implementation of IServerContext.GetLockState() method.
		/// </summary>
		/// <returns>
		/// 	an <code>int</code> value.
		/// </returns>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual int GetLockState ()
		{
			try {
				return ((IPTServerContext) m_PTServerContext).GetLockState ();
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.GetLockState");
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Overrided GetSettings() method.
		/// The name of this abstract method in PTBasePTObject.GetSettings() is same as 
		/// this method and its functionality is not same as this method.
		/// So I call it other name as GetServerContextSettings() to delegate.
		/// to IServerContext.GetSettings().
		/// </summary>
		/// <param name="Setting">an int value to specify the setting to get.
		/// </param>
		/// <returns>an int value.</returns>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual int GetSettings (int Setting)
		{
			try {
				// Kept apart from the other GetSettings of the same name: this one forwards to the
				// server-context settings.
				return GetServerContextSettings (Setting);
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.GetSettings", "Setting", Setting);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Overrided SetSettings() method.
		/// The name of this abstract method in PTBasePTObject.SetSettings() is same as 
		/// this method and its functionality is not same as this method.
		/// So I call it other name as SetServerContextSettings() to delegate.
		/// to IServerContext.SetSettings().
		/// </summary>
		/// <param name="Value">an <code>int</code> value.
		/// </param>
		/// <param name="pvValue">an <code>int</code> value.
		/// </param>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual void SetSettings (int Value, int pvValue)
		{
			try {
				// Forwards to SetServerContextSettings with the arguments unchanged and in the
				// same order.
				SetServerContextSettings (Value, pvValue);
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.SetSettings", "Value", Value, "pvValue", pvValue);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Implementation of IServerContext.GetServerContextSettings() method.
		/// </summary>
		/// <returns>
		/// 	an <code>int</code> value.
		/// </returns>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual int GetServerContextSettings (int Setting)
		{
			try {
				return ((IPTServerContext) m_PTServerContext).GetServerContextSettings (Setting);
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.GetServerContextSettings", "Setting", Setting);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Implementation of IServerContext.SetServerContextSettings() method.
		/// </summary>
		/// <param name="Value">an <code>int</code> value.
		/// </param>
		/// <param name="pvValue">an <code>int</code> value.
		/// </param>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual void SetServerContextSettings (int Value, int pvValue)
		{
			try {
				((IPTServerContext) m_PTServerContext).SetServerContextSettings (Value, pvValue);
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.SetServerContextSettings", "Value", Value, "pvValue", pvValue);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}
		
		/// <summary>
		/// Implementation of IServerContext.GetLastModifiedBy() method.
		/// </summary>
		/// <returns>
		/// 	an <code>int</code> value.
		/// </returns>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual int GetLastModifiedBy ()
		{
			try {
				return ((IPTServerContext) m_PTServerContext).GetLastModifiedBy ();
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.GetLastModifiedBy");
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Implementation of IServerContext.SetLastModifedBy() method.
		/// </summary>
		/// <param name="value">an <code>int</code> value.
		/// </param>
		/// <exception cref="System.Exception"> if any exception occurs.</exception>
		public virtual void SetLastModifiedBy (int value)
		{
			try {
				((IPTServerContext) m_PTServerContext).SetLastModifiedBy (value);
			} catch (System.Exception e) {
				string trace = Global.DescribeFuncForError (e, "PTBaseContext.SetLastModifiedBy", "value", value);
				logger.Warn (e, trace);
				throw XPException.GetInstance (trace, e);
			}
		}

		/// <summary>
		/// Gives out the shared context itself, and that object is also the lock used by this
		/// class.
		/// </summary>
		public virtual IInternalManagedObjectServerContext GetServerContext ()
		{
			return m_PTServerContext;
		}

		/// <summary>
		/// Implementation of IServerContext.IServerContext.CheckForNoWriteLock() method.
		/// </summary>
		/// <param name="bTreatNewAsLocked">bTreateNewAsLocked.
		/// </param>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual void CheckForNoWriteLock (bool bTreatNewAsLocked)
		{
			// Passes when the lock state is Locked. When bTreatNewAsLocked is true, a state of
			// Local also passes. Anything else throws the given error code. The lock state is read
			// up to twice without holding the synchronize lock.
			if (((IPTServerContext) m_PTServerContext).GetLockState () != PT_LOCKSTATES.PT_LOCKED &&
				(!bTreatNewAsLocked ||
				 ((IPTServerContext) m_PTServerContext).GetLockState () != PT_LOCKSTATES.PT_NEWLYCREATED))
				ThrowException ("Access denied: invalid action without an object lock.", -2147205112);
		}

		/// <summary>
		/// Implementation of IServerContext.CheckForNewlyCreated() method.
		/// </summary>
		/// <exception cref="System.Exception">if any exception occurs.</exception>
		public virtual void CheckForNewlyCreated ()
		{
			// Rejects objects in the Local lock state. CheckForNoWriteLock(true) also uses that
			// state to stand for a newly created object.
			if (((IPTServerContext) m_PTServerContext).GetLockState () == PT_LOCKSTATES.PT_NEWLYCREATED)
				ThrowException ("Access denied: invalid action for a newly created object.", -2147024891);
		}
		#endregion
	}
}
