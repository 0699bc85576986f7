/*
 * Keeps the in-memory registry of contexts and components, each held in a table keyed by URN. Two
 * more tables record which URNs have been deleted or renamed away since they were last created. A
 * log service must be supplied through init or setLogService before anything is created, opened or
 * deleted, because those steps log through the shared ConfigLogger, which is also handed to every
 * Context and Component built here. load and save build an XML file provider and pass it this
 * object and a root path. Registered creation, reindexing and context deletion run under a lock on
 * this object, and Context.setName calls back into reindexContext to move its key.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.impl.config;
using com.dalrilia.openkernel.impl.config.providers;

namespace com.dalrilia.openkernel.impl.config
{
	public class Config : IOKConfig, IOKConfigProviderInfo
	{
		
		/// <summary>
		/// Live contexts keyed by URN; the duplicate checks in createContext and reindexContext
		/// rely on this table.
		/// </summary>
		private XPHashtable m_xphContexts;
		private XPHashtable m_xphComponents;
		/// <summary>
		/// Deleted context URNs, each stored as both key and value so the table acts as a set.
		/// deleteContext and reindexContext add to it and createContext takes a URN back out, so
		/// these methods keep a URN from being in this table and m_xphContexts at once.
		/// </summary>
		private XPHashtable m_xphtDeletedContexts;
		/// <summary>
		/// Same set role for component URNs, kept by createComponent, deleteComponent and
		/// reindexComponent.
		/// </summary>
		private XPHashtable m_xphtDeletedComponents;
		
		/// <summary>Identifier to uniquely resolve this object, even in the case of URN or session shared GUID collision.</summary>
		private System.String m_sUniqueID;
		/// <summary>
		/// Null until init or setLogService runs. The same instance is passed to each Context and
		/// Component created here, so a reset by setLogService can reach them.
		/// </summary>
		protected ConfigLogger m_log;
		
		/// <summary>
		/// Each instance gets a fresh UUID, which the null-logger exception message includes so two
		/// Config objects can be told apart.
		/// </summary>
		public Config()
		{
			m_xphContexts = new XPHashtable();
			m_xphComponents = new XPHashtable();
			m_xphtDeletedComponents = new XPHashtable();
			m_xphtDeletedContexts = new XPHashtable();
			m_sUniqueID = XPUUID.GenerateUUID();
		}
		
		/// <summary>
		/// Fetches a logger for the runtime type on every call, so subclasses log under their own
		/// type and a service swapped by setLogService takes effect at once.
		/// </summary>
		protected virtual IOKLogger getLogger()
		{
			return m_log.getLogger(GetType());
		}
		
		//begin IOKConfigProviderInfo
		public virtual void  init(System.String sRootPath, IOKLogService logservice)
		{
			// Checked first, so a call with no log service loads nothing; the message carries the
			// unique ID because no logger exists yet to report through.
			if (null == logservice)
			{
				throw new OKConfigNullValueException(CONFIG.MSG_NULL_LOGGER + m_sUniqueID);
			}
			
			// Must be set before load, because the XML provider is built from m_log.
			this.m_log = new ConfigLogger(logservice);

			
			// A null root path means init only sets up logging; the configuration can be loaded
			// later with load.
			if (!(null == sRootPath))
			{
				this.load(sRootPath);
			}
		}

		/// <summary>
		/// Logging-only setup, behaving like the two-argument init with a null root path.
		/// </summary>
		public virtual void  init(IOKLogService logservice)
		{
			if (null == logservice)
			{
				throw new OKConfigNullValueException(CONFIG.MSG_NULL_LOGGER + m_sUniqueID);
			}
			this.m_log = new ConfigLogger(logservice);

		}
		
		
		/// <summary> Sets the log service to be used by Config and other objects obtained by
		///this Config.
		///</summary>
		public virtual void  setLogService(IOKLogService logservice)
		{
			// Creates the wrapper on first use; later calls reset the existing instance in place
			// rather than replacing it, so objects already holding this ConfigLogger log to the
			// new service.
			if (null == m_log)
			{
				this.m_log = new ConfigLogger(logservice);
			}
			else
			{
				this.m_log.reset(logservice);
			}
		}
		
		public virtual void load(System.String sRootPath)
		{
			// A new provider is built on each call from m_log, so init or setLogService must have
			// run first.
			IOKConfigProvider cpProvider = new com.dalrilia.openkernel.impl.config.providers.ConfigXMLFileProvider(this.m_log);
			cpProvider.load(this, sRootPath);

		}
		
		public virtual void  save(System.String sRootPath)
		{
			IOKConfigProvider cpProvider = new com.dalrilia.openkernel.impl.config.providers.ConfigXMLFileProvider(this.m_log);
			cpProvider.save(this, sRootPath);
		}
		//end IOKConfigProviderInfo
		
		//begin IOKConfig
		public virtual IOKContext createContext(System.String sContextURN, System.String sSourceURI)
		{
            // Holding the lock makes the duplicate check and the insert a single step, so two
            // threads cannot both register the same URN.
            lock (this)
            {
                Context c;
                // Only a live URN is refused; a URN that was deleted may be created again and is
                // then dropped from the deletion record below.
                if (m_xphContexts.ContainsKey(sContextURN))
                {
                    throw new OKConfigInvalidNameException(CONFIG.MSG_REDUNDANT_NAME_CONTEXT + sContextURN);
                }
                
                c = new Context(this.m_log);
                // setConfig must come before setName. With a Config attached but no previous name,
                // Context.setName skips reindexing and finds no subscriptions, so this first
                // naming just stores the name.
                c.setConfig(this);
                c.setName(sContextURN);
                c.setSource(sSourceURI);
                
                m_xphContexts.PutElement(c.getName(), c);
                // Reviving a deleted URN takes it off the deletion record, so the URN does not sit
                // in both tables.
                if (m_xphtDeletedContexts.ContainsKey(sContextURN))
                {
                    m_xphtDeletedContexts.RemoveElement(sContextURN);
                }
                
                getLogger().Debug(CONFIG.MSG_CREATED_CONTEXT, c.getName(), c.getSource());
                return c;
            }
		}
		
		/// <summary>
		/// Same steps as the source overload, except the source is set to the element's default.
		/// </summary>
		public virtual IOKContext createContext(System.String sContextURN)
		{
            lock (this)
            {
                Context c;
                if (m_xphContexts.ContainsKey(sContextURN))
                {
                    throw new OKConfigInvalidNameException(CONFIG.MSG_REDUNDANT_NAME_CONTEXT + sContextURN);
                }
                
                c = new Context(this.m_log);
                c.setConfig(this);
                c.setName(sContextURN);
                c.setSourceToDefault();
                
                m_xphContexts.PutElement(c.getName(), c);
                if (m_xphtDeletedContexts.ContainsKey(sContextURN))
                {
                    m_xphtDeletedContexts.RemoveElement(sContextURN);
                }
                
                getLogger().Debug(CONFIG.MSG_CREATED_CONTEXT, c.getName(), c.getSource());
                return c;
            }
		}

		/// <summary>
		/// Like createContext(URN), with the persist flag also set on the new Context after it is
		/// named.
		/// </summary>
		public virtual IOKContext createContext(System.String sContextURN, bool bPersist)
		{
            lock (this)
            {
                Context c;
                if (m_xphContexts.ContainsKey(sContextURN))
                {
                    throw new OKConfigInvalidNameException(CONFIG.MSG_REDUNDANT_NAME_CONTEXT + sContextURN);
                }

                c = new Context(this.m_log);
                c.setConfig(this);
                c.setName(sContextURN);
                c.setSourceToDefault();
                c.setPersist(bPersist);

                m_xphContexts.PutElement(c.getName(), c);
                if (m_xphtDeletedContexts.ContainsKey(sContextURN))
                {
                    m_xphtDeletedContexts.RemoveElement(sContextURN);
                }

                getLogger().Debug(CONFIG.MSG_CREATED_CONTEXT, c.getName(), c.getSource());
                return c;
            }
		}
		
		public virtual void  deleteContext(System.String sContextURN)
		{
            lock (this)
            {
                // The Context is unsubscribed before it is removed so that no component keeps it
                // as a subscriber. unsubscribeAll finds those components through this Config's
                // queryComponents, whose lock this thread already holds and can re-enter.
                if (m_xphContexts.ContainsKey(sContextURN))
                {
                    IOKContext context = getContext(sContextURN);
                    context.unsubscribeAll();
                    m_xphContexts.RemoveElement(sContextURN);
                    if (!m_xphtDeletedContexts.ContainsKey(sContextURN))
                    {
                        m_xphtDeletedContexts.PutElement(sContextURN, sContextURN);
                    }
                    getLogger().Debug(CONFIG.MSG_DELETED_CONTEXT, sContextURN);
                }
                else
                {
                    // Deleting an unknown URN is an error, not a no-op.
                    throw new OKConfigItemNotFoundException(CONFIG.MSG_NOT_FOUND_DELETE_CONTEXT + sContextURN);
                }
            }
		}
		
		/// <summary>
		/// Builds a new array on each call, so callers can keep or change it without touching the
		/// table; the order is whatever GetArray returns, with no sorting here.
		/// </summary>
		public virtual IOKContext[] queryContexts()
		{
			// An empty registry yields a zero-length array rather than null.
			if (0 == m_xphContexts.GetSize())
			{
				return new IOKContext[]{};
			}
			Object[] obj_arr = m_xphContexts.GetArray(XPHashtable.ONLY_VALUES);
			IOKContext[] temp_arr = new IOKContext[obj_arr.Length];
			for (int i = 0; i < temp_arr.Length; i++)
			{
				temp_arr[i] = (IOKContext) obj_arr[i];
			}
			return temp_arr;
		}
		
		/// <summary>
		/// An unknown URN throws instead of returning null, so callers that may miss should check
		/// contextExists first.
		/// </summary>
		public virtual IOKContext getContext(System.String sContextURN)
		{
			if (m_xphContexts.ContainsKey(sContextURN))
			{
				IOKContext context = (IOKContext) m_xphContexts.GetElement(sContextURN);
				getLogger().Debug(CONFIG.MSG_OPENED_CONTEXT, context.getName());
				return context;
			}
			else
			{
				throw new OKConfigItemNotFoundException(CONFIG.MSG_NOT_FOUND_OPEN_CONTEXT + sContextURN);
			}
		}
		
		public virtual bool contextExists(System.String sContextURN)
		{
			if (m_xphContexts.ContainsKey(sContextURN))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// This overload holds the lock, like createContext, so the duplicate check and insert
		/// are atomic across threads.
		/// </summary>
		public virtual IOKComponent createComponent(System.String sComponentURN)
		{
			lock (this)
			{
			if (m_xphComponents.ContainsKey(sComponentURN))
			{
				throw new OKConfigInvalidNameException(CONFIG.MSG_REDUNDANT_NAME_COMPONENT + sComponentURN);
			}
			Component c = new Component(this.m_log);
			c.setConfig(this);
			c.setName(sComponentURN);
			c.setSourceToDefault();
			
			m_xphComponents.PutElement(c.getName(), c);
			if (m_xphtDeletedComponents.ContainsKey(sComponentURN))
			{
				m_xphtDeletedComponents.RemoveElement(sComponentURN);
			}
			
			getLogger().Debug(CONFIG.MSG_CREATED_COMPONENT, c.getName(), c.getSource());
			return c;
			}
		}

		public virtual IOKComponent createComponent(System.String sComponentURN, bool bPersist)
		{
			lock (this)
			{
			if (m_xphComponents.ContainsKey(sComponentURN))
			{
				throw new OKConfigInvalidNameException(CONFIG.MSG_REDUNDANT_NAME_COMPONENT + sComponentURN);
			}
            Component c = new Component(this.m_log);
            c.setConfig(this);
            c.setName(sComponentURN);
            c.setSourceToDefault();
            c.setPersist(bPersist);

            m_xphComponents.PutElement(c.getName(), c);
            if (m_xphtDeletedComponents.ContainsKey(sComponentURN))
            {
                m_xphtDeletedComponents.RemoveElement(sComponentURN);
            }

            getLogger().Debug(CONFIG.MSG_CREATED_COMPONENT, c.getName(), c.getSource());
            return c;
			}
		}


		public virtual IOKComponent createComponent(System.String sComponentURN, System.String sSourceURI)
		{
			lock (this)
			{
			if (m_xphComponents.ContainsKey(sComponentURN))
			{
				throw new OKConfigInvalidNameException(CONFIG.MSG_REDUNDANT_NAME_COMPONENT + sComponentURN);
			}
			Component c = new Component(this.m_log);
			c.setConfig(this);
			c.setName(sComponentURN);
			c.setSource(sSourceURI);
			
			m_xphComponents.PutElement(c.getName(), c);
			if (m_xphtDeletedComponents.ContainsKey(sComponentURN))
			{
				m_xphtDeletedComponents.RemoveElement(sComponentURN);
			}
			
			getLogger().Debug(CONFIG.MSG_CREATED_COMPONENT, c.getName(), c.getSource());
			return c;
			}
		}

		/// <summary>
		/// The returned component may carry a different URN from the one passed in, so callers
		/// should read its name back; with "X" taken, for example, the new component is "X (2)".
		/// </summary>
		public virtual IOKComponent createComponentWithRename(System.String sComponentURN)
		{
			//chop couple characters and look for integer...add one to the number
			System.String sNewName = getSuggestedURN(sComponentURN);
			return createComponent(sNewName);
		}
		
		/// <summary>
		/// Unlike deleteContext, this does not detach subscribers; it only removes the table entry
		/// and records the URN as deleted.
		/// </summary>
		public virtual void deleteComponent(String sComponentURN)
		{
			if (m_xphComponents.ContainsKey(sComponentURN))
			{
				m_xphComponents.RemoveElement(sComponentURN);
				if (!m_xphtDeletedComponents.ContainsKey(sComponentURN))
				{
					m_xphtDeletedComponents.PutElement(sComponentURN, sComponentURN);
				}
				getLogger().Debug(CONFIG.MSG_DELETED_COMPONENT, sComponentURN);
			}
			else
			{
				throw new OKConfigItemNotFoundException(CONFIG.MSG_NOT_FOUND_DELETE_COMPONENT + sComponentURN);
			}
		}
		
		/// <summary>
		/// Context.getSubscriptions calls this on every lookup, so it runs under the Config lock
		/// while that Context's own lock is already held.
		/// </summary>
		public virtual IOKComponent[] queryComponents()
		{
            lock (this)
            {
                if (0 == m_xphComponents.GetSize())
                {
                    return new IOKComponent[] { };
                }
                Object[] obj_arr = m_xphComponents.GetArray(XPHashtable.ONLY_VALUES);
                IOKComponent[] temp_arr = new IOKComponent[obj_arr.Length];
                for (int i = 0; i < temp_arr.Length; i++)
                {
                    temp_arr[i] = (IOKComponent)obj_arr[i];
                }
                return temp_arr;
            }
		}
		
		public virtual IOKComponent getComponent(System.String sComponentURN)
		{
			//this.getComponent() should be used from the
			//perspective of the entire repository, rather
			//than a Context, which will only return the
			//direct config values, rather than any inherited
			//values.
			if (m_xphComponents.ContainsKey(sComponentURN))
			{
				IOKComponent subscription = (IOKComponent) m_xphComponents.GetElement(sComponentURN);
				getLogger().Debug(CONFIG.MSG_OPENED_COMPONENT, subscription.getName());
				return subscription;
			}
			else
			{
				throw new OKConfigItemNotFoundException(CONFIG.MSG_NOT_FOUND_OPEN_COMPONENT + sComponentURN);
			}
		}
		
		public virtual bool componentExists(System.String sComponentURN)
		{
			if (m_xphComponents.ContainsKey(sComponentURN))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Builds a Component that is not registered: it has no Config, is absent from the tables
		/// and the source setter is not called, so getComponent, queryComponents and
		/// deleteComponent here do not see it.
		/// </summary>
		public virtual IOKComponent createComponentLocal(System.String sComponentURN)
		{
			Component c = new Component(this.m_log);
			c.setConfig(null);
			c.setName(sComponentURN);
			getLogger().Debug(CONFIG.MSG_CREATED_COMPONENT_LOCAL, c.getName());
			
			return c;
		}
		
		/// <summary>Returns the Unique ID for this Config object, used to uniquely distinguish
		/// this configuration, even in the case of URN or session shared GUID collision.
		/// 
		/// </summary>
		/// <returns> unique String id
		/// </returns>
		public virtual System.String getUniqueID()
		{
			return this.m_sUniqueID;
		}
		
		//end IOKConfig
		
		//begin IOKConfigCOMSupport
		public virtual void  reindexComponent(System.String sOldComponentURN, System.String sNewComponentURN)
		{
            // Both names are validated, then the old name must exist and the new one must be free,
            // all before anything changes, so a thrown exception leaves the tables as they were.
            lock (this)
            {
                checkName(sOldComponentURN);
                checkName(sNewComponentURN);

                if (!m_xphComponents.ContainsKey(sOldComponentURN))
                {
                    throw new OKConfigItemNotFoundException(CONFIG.MSG_ITEM_NOT_FOUND_COMPONENT_REINDEX + sOldComponentURN);
                }
                if (m_xphComponents.ContainsKey(sNewComponentURN))
                {
                    throw new OKConfigInvalidNameException(CONFIG.MSG_ITEM_ALREADY_EXISTS_COMPONENT_REINDEX + sNewComponentURN);
                }

                getLogger().Debug(CONFIG.MSG_LOG_REINDEX_COMPONENT, sOldComponentURN, sNewComponentURN);
                // Only the table key moves; the component object itself is not renamed here.
                IOKComponent c = (IOKComponent)m_xphComponents.GetElement(sOldComponentURN);
                m_xphComponents.RemoveElement(sOldComponentURN);
                m_xphComponents.PutElement(sNewComponentURN, c);
                // The old URN is recorded as deleted and the new one is cleared from the record,
                // as if the item had been deleted under its old name and created under its new
                // one.
                if (!m_xphtDeletedComponents.ContainsKey(sOldComponentURN))
                {
                    m_xphtDeletedComponents.PutElement(sOldComponentURN, sOldComponentURN);
                }
                if (m_xphtDeletedComponents.ContainsKey(sNewComponentURN))
                {
                    m_xphtDeletedComponents.RemoveElement(sNewComponentURN);
                }
            }
		}
		
		/// <summary>
		/// Returns a new array of deleted context URNs; an empty record gives a zero-length array.
		/// </summary>
		public virtual System.String[] getContextDeletionRecord()
		{
			if (0 == m_xphtDeletedContexts.GetSize())
			{
				return new System.String[]{};
			}
			else
			{
				Object[] obj_arr = m_xphtDeletedContexts.GetArray(XPHashtable.ONLY_VALUES);
				System.String[] str_arr = new System.String[obj_arr.Length];
				for (int i = 0; i < str_arr.Length; i++)
				{
					str_arr[i] = (System.String) obj_arr[i];
				}
				return str_arr;
			}
		}
		
		public virtual bool contextIsDeleted(System.String sContextURN)
		{
			if (m_xphtDeletedContexts.ContainsKey(sContextURN))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		public virtual System.String[] getComponentDeletionRecord()
		{
			if (0 == m_xphtDeletedComponents.GetSize())
			{
				return new System.String[]{};
			}
			else
			{
				Object[] obj_arr = m_xphtDeletedComponents.GetArray(XPHashtable.ONLY_VALUES);
				System.String[] str_arr = new System.String[obj_arr.Length];
				for (int i = 0; i < str_arr.Length; i++)
				{
					str_arr[i] = (System.String) obj_arr[i];
				}
				return str_arr;
			}
		}
		
		public virtual bool componentIsDeleted(System.String sComponentURN)
		{
			if (m_xphtDeletedComponents.ContainsKey(sComponentURN))
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		
		/// <summary>
		/// Context.setName calls this first, and the Context object keeps its old name until
		/// setName goes on to base.setName.
		/// </summary>
		public virtual void  reindexContext(System.String sOldContextURN, System.String sNewContextURN)
		{
            lock (this)
            {
                checkName(sOldContextURN);
                checkName(sNewContextURN);

                if (!m_xphContexts.ContainsKey(sOldContextURN))
                {
                    throw new OKConfigItemNotFoundException(CONFIG.MSG_ITEM_NOT_FOUND_CONTEXT_REINDEX + sOldContextURN);
                }
                if (m_xphContexts.ContainsKey(sNewContextURN))
                {
                    throw new OKConfigInvalidNameException(CONFIG.MSG_ITEM_ALREADY_EXISTS_CONTEXT_REINDEX + sNewContextURN);
                }

                getLogger().Debug(CONFIG.MSG_LOG_REINDEX_CONTEXT, sOldContextURN, sNewContextURN);
                // The same Context object is re-keyed. Its subscriptions are untouched here
                // because they are stored on components and matched by name.
                IOKContext c = (IOKContext)m_xphContexts.GetElement(sOldContextURN);
                m_xphContexts.RemoveElement(sOldContextURN);
                m_xphContexts.PutElement(sNewContextURN, c);
                if (!m_xphtDeletedContexts.ContainsKey(sOldContextURN))
                {
                    m_xphtDeletedContexts.PutElement(sOldContextURN, sOldContextURN);
                }
                if (m_xphtDeletedContexts.ContainsKey(sNewContextURN))
                {
                    m_xphtDeletedContexts.RemoveElement(sNewContextURN);
                }
            }
		}
		
		//end IOKConfigCOMSupport
		
		private void  checkName(System.String sName)
		{
			// Shared by both reindex methods, so context names are checked with the same
			// component-worded messages; null and zero-length names are rejected.
			if (null == sName)
			{
				throw new OKConfigInvalidNameException(CONFIG.MSG_INVALID_NAME_NULL_COMPONENT);
			}
			if (sName.Length < 1)
			{
				throw new OKConfigInvalidNameException(CONFIG.MSG_INVALID_NAME_EMPTY_COMPONENT);
			}
		}
		
		private System.String getSuggestedURN(System.String sURN)
		{
			// Loops until the candidate is free in the component table, so a URN that is already
			// free is returned unchanged.
			while (m_xphComponents.ContainsKey(sURN))
			{
				bool bSet = false;
				int nCloseIdx = XPStringUtility.LastIndexOf(sURN, CONFIG.TOKENS_RENAME_CLOSER);
				int nOpenIdx = XPStringUtility.LastIndexOf(sURN, CONFIG.TOKENS_RENAME_OPENER);
				// Only a name that ends in the closer can already carry a number to bump.
				if (nCloseIdx == sURN.Length - 1)
				{
					// The opener must sit past index 1, the spacer length, so a name like "X(2)",
					// with its opener at index 1, falls through and gets a new " (2)" suffix.
					if (nOpenIdx > CONFIG.TOKENS_RENAME_SPACER.Length)
					{
						// At least one character must lie between the brackets, so a name ending
						// in "()" falls through.
						if (nCloseIdx - nOpenIdx > 1)
						{
							// The text between opener and closer; for "X (2)" the opener is at 2
							// and the closer at 4, giving "2".
							System.String sOld = XPStringUtility.Substring(sURN, nOpenIdx + 1, nCloseIdx);
							try
							{
								// Non-numeric text makes this throw XPException, which the empty
								// catch swallows so the name falls through to the append branch;
								// zero and negative numbers fall through the same way.
								int nInt = XPConvert.ToInteger(sOld);
								if (nInt > 0)
								{
									bSet = true;
									System.String sNew = XPConvert.ToString(nInt + 1);
									// Keeps the text up to and including the opener. nOpenIdx plus
									// the spacer length lands one past the opener only because the
									// spacer and the opener are each one character, so "X (2)"
									// gives "X (" and then "X (3)".
									System.String sFirst = XPStringUtility.Substring(sURN, 0, nOpenIdx + CONFIG.TOKENS_RENAME_SPACER.Length);
									sURN = sFirst + sNew + CONFIG.TOKENS_RENAME_CLOSER;
								}
							}
							catch (XPException)
							{
							}
						}
					}
				}
				// Appends " (2)" when no number could be bumped, and the loop then checks the new
				// name: "X" becomes "X (2)", and if that is also taken, "X (3)".
				if (!bSet)
				{
					sURN += (CONFIG.TOKENS_RENAME_SPACER + CONFIG.TOKENS_RENAME_OPENER + CONFIG.TOKENS_RENAME_INITIAL + CONFIG.TOKENS_RENAME_CLOSER);
				}
			}
			return sURN;
		}

		/// <summary>
		/// Messages containing {0} or {1} are format patterns passed to Debug or Error; the others
		/// are prefixes that have the URN appended in exception text.
		/// </summary>
		private class CONFIG
		{
			
			//Constants for renaming a Contextor Component.  This is basically an example
			//of reasonable renaming rules that admins can override and implement.
			//Object X becomes X (2) if X is the unique name, X (2) becomes X (3), etc.
			internal const System.String TOKENS_RENAME_SPACER = " ";
			internal const System.String TOKENS_RENAME_OPENER = "(";
			internal const System.String TOKENS_RENAME_CLOSER = ")";
			/// <summary>
			/// The number given to a name the first time it is suffixed.
			/// </summary>
			internal const System.String TOKENS_RENAME_INITIAL = "2";
			
			internal const System.String MSG_REDUNDANT_NAME_CONTEXT = "An Context with this name already exists: ";
			internal const System.String MSG_NOT_FOUND_DELETE_CONTEXT = "The Context could not be deleted: ";
			internal const System.String MSG_NOT_FOUND_OPEN_CONTEXT = "The Context could not be opened: ";
			
			internal const System.String MSG_CREATED_CONTEXT = "The Context {0} was created from source {1}.";
			internal const System.String MSG_DELETED_CONTEXT = "The Context {0} was deleted.";
			internal const System.String MSG_OPENED_CONTEXT = "The Context {0} was opened.";
			
			internal const System.String MSG_REDUNDANT_NAME_COMPONENT = "A Component with this name already exists: ";
			internal const System.String MSG_NOT_FOUND_DELETE_COMPONENT = "The Component could not be deleted: ";
			internal const System.String MSG_NOT_FOUND_OPEN_COMPONENT = "The Component could not be opened: ";
			
			internal const System.String MSG_CREATED_COMPONENT = "The Component {0} was created from source {1}.";
			internal const System.String MSG_DELETED_COMPONENT = "The Component {0} was deleted.";
			internal const System.String MSG_OPENED_COMPONENT = "The Component {0} was opened.";
			internal const System.String MSG_CREATED_COMPONENT_LOCAL = "The Component {0} was created locally.";
			
			internal const System.String MSG_INVALID_NAME_NULL_COMPONENT = "Component URNs cannot be null.";
			internal const System.String MSG_INVALID_NAME_EMPTY_COMPONENT = "Component URNs cannot be zero-length ";
			
			internal const System.String MSG_LOG_REINDEX_COMPONENT = "Reindexed component {0} to component {1}";
			internal const System.String MSG_ITEM_NOT_FOUND_COMPONENT_REINDEX = "Could not find component to reindex: ";
			internal const System.String MSG_ITEM_ALREADY_EXISTS_COMPONENT_REINDEX = "Could reindex component.  Component already exists with name: ";
			
			internal const System.String MSG_LOG_REINDEX_CONTEXT = "Reindexed Context {0} to Context {1}";
			internal const System.String MSG_ITEM_NOT_FOUND_CONTEXT_REINDEX = "Could not find Context to reindex: ";
			internal const System.String MSG_ITEM_ALREADY_EXISTS_CONTEXT_REINDEX = "Could reindex Context.  Context already exists with name: ";
			
			internal const System.String MSG_NULL_LOGGER = "Null logger not allowed for Config initialization, ID: ";
		}
	}
}
