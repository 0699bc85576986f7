/*
 * Represents one named logging application on either the sender or the receiver side, chosen once
 * from the app manager. Components, groups, custom flags and the root group live in a nested
 * container backed by sorted caches, and every define call returns the existing item or creates
 * it. On first creation, the sender side reports new components and non-root groups to the send
 * manager; the receiver side gives each new component the current default level settings. Turning
 * messaging on or off registers or unregisters the application with the send or receive manager.
 * Settings flags and defaults are read and written under a lock on the application object.
 */
using System;
using OpenFoundationUtil = com.dalrilia.openfoundation.util;
using OpenKernelLog = com.dalrilia.openkernel.log;
using OpenKernelImplLog = com.dalrilia.openkernel.log.impl;
using OpenLogUtil = com.dalrilia.openlog.impl.util;
using OpenLogLevels = com.dalrilia.openlog.impl.levels;
using OpenLogSender = com.dalrilia.openlog.impl.sender.OLSendManager;
using OpenLogReceiver = com.dalrilia.openlog.impl.receiver.OLReceiveManager;
using OpenKernelMetadata = com.dalrilia.openkernel.log.metadata;
using OpenFoundationLog = com.dalrilia.openfoundation.log;

namespace com.dalrilia.openlog.impl
{
    public class SenderApplication : OLObject, com.dalrilia.openlog.receiver.OpenLogServer
    {
        /// <summary>
        /// Owns the caches; every creation and lookup of components, groups and custom flags goes
        /// through this container.
        /// </summary>
        private class ApplicationComponents
        {
            private SenderApplication m_owningApplication;
            private OpenLogUtil.cache.SortedComponentCache m_componentCache;
            private OpenLogUtil.cache.SortedGroupCache m_groupCache;
            private OLGroup m_rootGroup;
            private OpenLogUtil.cache.SortedFlagCache m_customFlagCache;

            /// <summary>
            /// The caches must exist before defineGroup("") runs, because defineGroup uses the
            /// group cache. m_rootGroup is still null during that call, so the root check falls
            /// through and the cache creates the root group.
            /// </summary>
            internal ApplicationComponents(SenderApplication owningApplication)
            {
                m_componentCache = new OpenLogUtil.cache.SortedComponentCache(50, new ApplicationHandle(owningApplication));
                m_groupCache = new OpenLogUtil.cache.SortedGroupCache(50, new ApplicationHandle(owningApplication));
                m_customFlagCache = new OpenLogUtil.cache.SortedFlagCache(20);

                m_owningApplication = owningApplication;
                m_rootGroup = defineGroup("");
            }

            internal virtual OLGroup getRootGroup()
            {
                return m_rootGroup;
            }

            internal virtual OLComponent[] getComponentSubset(OpenFoundationUtil.XPHashtable setOfIDs)
            {
                return m_componentCache.getComponentSubset(setOfIDs);
            }

            internal virtual OLGroup[] getGroupSubset(OpenFoundationUtil.XPHashtable setOfIDs)
            {
                return (OLGroup[])m_groupCache.getGroupSubset(setOfIDs);
            }

            internal virtual OpenLogLevels.CustomLogLevel[] getCustomFlags()
            {
                return m_customFlagCache.getFlags();
            }

            /// <summary>
            /// Returns null for a null name. Otherwise the name is uppercased and first matched
            /// against the standard levels. A non-standard name is looked up or created in the
            /// custom cache under its uppercase key, with the original spelling also passed. For
            /// example, "myFlag" and "MYFLAG" share the key "MYFLAG".
            /// </summary>
            internal virtual OpenKernelLog.IOKLogLevel defineFlag(System.String flagName)
            {
                if (null == flagName)
                {
                    return null;
                }

                System.String uppercaseFlagName = OpenFoundationUtil.XPStringUtility.ToUpperCase(flagName);

                OpenKernelLog.IOKLogLevel standardLevel = OpenLogLevels.StandardLevelUtils.getStandardLevelByName(uppercaseFlagName);
                if (null != standardLevel)
                {
                	return standardLevel;
                }

                OpenLogUtil.cache.ObjectBooleanPair level;

                // create a custom level
                level = m_customFlagCache.defineFlag(uppercaseFlagName, flagName);
                standardLevel = ((OpenLogLevels.CustomLogLevel)level.getObject());

                return standardLevel;
            }

            /// <summary>
            /// The cache returns the component together with a flag telling whether it was just
            /// created. Only on creation does the side-specific work run: the sender notifies the
            /// send manager, and the receiver applies the eight default levels. An existing
            /// component is returned untouched.
            /// </summary>
            internal virtual OLComponent defineComponent(System.String componentName)
            {
                OpenLogUtil.cache.ObjectBooleanPair component;
                OLComponent newComponent;
                bool newlyCreated;

                component = m_componentCache.defineComponent(componentName);
                newComponent = ((OLComponent)component.getObject());
                newlyCreated = component.getBoolean();

                if (newlyCreated)
                {
                    if (m_owningApplication.m_runningOnSender)
                    {
						OpenLogSender.onComponentCreated(newComponent);
                    }
                    else
                    {
						// The defaults are read under the application's lock, so a concurrent
						// SetDefaultEnabled cannot change them partway through.
						lock (m_owningApplication)
                        {
                            newComponent.EnableDebug(m_owningApplication.m_defaultDebugEnabled);
                            newComponent.EnableInfo(m_owningApplication.m_defaultInfoEnabled);
                            newComponent.EnableWarn(m_owningApplication.m_defaultWarningEnabled);
                            newComponent.EnableError(m_owningApplication.m_defaultErrorEnabled);
                            newComponent.EnableFatal(m_owningApplication.m_defaultFatalEnabled);
                            newComponent.EnableAction(m_owningApplication.m_defaultActionEnabled);
                            newComponent.EnableFunction(m_owningApplication.m_defaultFunctionEnabled);
                            newComponent.EnablePerformance(m_owningApplication.m_defaultPerformanceEnabled);
                        }
                    }
                }

                return newComponent;
            }

            /// <summary>
            /// A null name is treated as "", the root group's name, and the stored root is returned
            /// once it exists. Creating a non-root group on the sender notifies the send manager;
            /// the root group never triggers that notice.
            /// </summary>
            internal virtual OLGroup defineGroup(System.String groupName)
            {
                OpenLogUtil.cache.ObjectBooleanPair group;
                OLGroup newGroup;
                bool newlyCreated;

                if (null == groupName)
                {
                    groupName = "";
                }

                bool isRootGroup = groupName.Equals("");
                if (isRootGroup && null != (System.Object) m_rootGroup)
                {
                    return m_rootGroup;
                }

                group = m_groupCache.defineGroup(groupName);
                newGroup = ((OLGroup)group.getObject());
                newlyCreated = group.getBoolean();

                if (newlyCreated && !isRootGroup && m_owningApplication.m_runningOnSender)
                {
					OpenLogSender.onGroupCreated(newGroup);
                }

                return newGroup;
            }

			/// <summary>
			/// Returns the sum of the counts reported by each component's clearExpiredFlags.
			/// </summary>
			internal virtual int clearExpiredFlags(int expiredSeconds)
            {
                OLComponent[] components = getAllComponents();
                int numComponents = components.Length;
                int totalNumFlagsRemoved = 0;

                for (int index = 0; index < numComponents; index++)
                {
                    OLComponent component = components[index];

                    totalNumFlagsRemoved += component.clearExpiredFlags(expiredSeconds);
                }

                return totalNumFlagsRemoved;
            }

            internal virtual OLComponent[] getAllComponents()
            {
                return m_componentCache.getcomponents();
            }

            internal virtual OLGroup[] getAllNonRootGroups()
            {
                return m_groupCache.getGroups();
            }
        }

        /// <summary>
        /// Wraps the application so caches and groups can reach it through IApplicationHandle.
        /// </summary>
        private class ApplicationHandle : IApplicationHandle
        {
            private SenderApplication m_application;

            internal ApplicationHandle(SenderApplication application)
            {
                m_application = application;
            }

            public virtual SenderApplication getApplication()
            {
                return m_application;
            }
        }
        /// <summary>
        /// Fixed at construction and never changed; isRunningOnReceiver is simply its negation.
        /// </summary>
        private bool m_runningOnSender;

        private ApplicationComponents m_componentContainer;
        private OpenFoundationUtil.XPArrayList m_metadataCallbackList;

        /// <summary>
        /// Receiver-side defaults applied to each newly created component. Warn, Error, Fatal and
        /// Action start on; Debug, Info, Function and Performance start off. Changing one affects
        /// only components created afterwards.
        /// </summary>
        private bool m_defaultDebugEnabled = false;
        private bool m_defaultInfoEnabled = false;
        private bool m_defaultWarningEnabled = true;
        private bool m_defaultErrorEnabled = true;
        private bool m_defaultFatalEnabled = true;
        private bool m_defaultActionEnabled = true;
        private bool m_defaultFunctionEnabled = false;
        private bool m_defaultPerformanceEnabled = false;
        /// <summary>
        /// Starts equal to m_runningOnSender, so flags expire by default only on the sender.
        /// </summary>
        private bool m_doFlagsExpire;
        private bool m_isMessagingEnabled;
        private bool m_isRestrictedToLocal;

        /// <summary>
        /// Rejects any name containing a forward slash with OKLogInvalidNameException; for example,
        /// "shop/web" throws. The container is built only after the name passes, and messaging
        /// starts enabled and not restricted to local.
        /// </summary>
        public SenderApplication(System.String applicationName, IAppManagerHandle appManager)
        {
            bool throwExceptionIfInvalid = false;
            bool validApplicationName;

            OpenLogUtil.StringUtils.validateOpenLogName(applicationName, throwExceptionIfInvalid);

            validApplicationName = -1 != OpenFoundationUtil.XPStringUtility.IndexOf(applicationName, '/');
            if (validApplicationName)
            {
                throw new OpenKernelLog.OKLogInvalidNameException("The name of an OpenLog application may not include the forward slash character.");
            }

            m_objectName = applicationName;
            m_runningOnSender = appManager.isRunningOnSender();

            m_componentContainer = new ApplicationComponents(this);
            m_doFlagsExpire = m_runningOnSender;
            m_isMessagingEnabled = true;
            m_isRestrictedToLocal = false;
            m_metadataCallbackList = new OpenFoundationUtil.XPArrayList(10);
        }

        public virtual bool doFlagsExpire()
        {
            lock(this)
            {
                return m_doFlagsExpire;
            }
        }

        public virtual void setFlagsExpire(bool b)
        {
            lock (this)
            {
                m_doFlagsExpire = b;
            }
        }

        public virtual bool isMessagingEnabled()
        {
            lock (this)
            {
                return m_isMessagingEnabled;
            }
        }

        /// <summary>
        /// The old value is swapped for the new one under the lock. The manager call runs outside
        /// the lock and only on a real change: true to false unregisters, false to true registers,
        /// and setting the same value does nothing.
        /// </summary>
        public virtual void setMessagingEnabled(bool b)
        {
            bool originalSetting;

			lock (this)
            {
				originalSetting = m_isMessagingEnabled;
				m_isMessagingEnabled = b;
            }

			// Any exception from the managers is logged at DEBUG and not rethrown, and the flag
			// keeps its new value.
			try
            {
                if (originalSetting && !b)
                {
                	if(m_runningOnSender)
					{
                        OpenLogSender.unregisterApplication(m_objectName);
					}
					else
					{
						OpenLogReceiver.unregisterApplication(m_objectName);
					}
                }

                if (!originalSetting && b)
                {
				    if(m_runningOnSender)
				    {
					    OpenLogSender.registerApplication(m_objectName);
				    }
				    else
				    {
					    OpenLogReceiver.registerApplication(m_objectName);
				    }
                }
            }
            catch (Exception e)
            {
                OpenLogUtil.LogLogger.printStackTrace(OpenFoundationLog.LogLevel.DEBUG, e);
            }
        }

        public virtual bool isRestrictedToLocal()
        {
            lock (this)
            {
                return m_isRestrictedToLocal;
            }
        }

        public virtual void setRestrictedToLocal(bool b)
        {
            lock (this)
            {
                m_isRestrictedToLocal = b;
            }
        }

        /// <summary>
        /// Ignored on the sender, where defaults are never applied.
        /// </summary>
        public virtual void SetDefaultEnabled(OpenKernelLog.IOKLogLevel level, bool enabled)
        {
            if (m_runningOnSender)
            {
                return;
            }

            lock (this)
            {
                // Levels are compared by reference against the standard level objects, so a custom
                // level matches no branch and changes nothing.
                if (OpenKernelLog.OKLogLevels.ACTION == level)
                {
                    m_defaultActionEnabled = enabled;
                }
                else if (OpenKernelLog.OKLogLevels.DEBUG == level)
                {
                    m_defaultDebugEnabled = enabled;
                }
                else if (OpenKernelLog.OKLogLevels.ERROR == level)
                {
                    m_defaultErrorEnabled = enabled;
                }
                else if (OpenKernelLog.OKLogLevels.FATAL == level)
                {
                    m_defaultFatalEnabled = enabled;
                }
                else if (OpenKernelLog.OKLogLevels.FUNCTION == level)
                {
                    m_defaultFunctionEnabled = enabled;
                }
                else if (OpenKernelLog.OKLogLevels.INFO == level)
                {
                    m_defaultInfoEnabled = enabled;
                }
                else if (OpenKernelLog.OKLogLevels.PERFORMANCE == level)
                {
                    m_defaultPerformanceEnabled = enabled;
                }
                else if (OpenKernelLog.OKLogLevels.WARN == level)
                {
                    m_defaultWarningEnabled = enabled;
                }
            }
        }

        /// <summary>
        /// Creates the component if it does not yet exist, so an unknown name never yields null
        /// here.
        /// </summary>
        public virtual com.dalrilia.openlog.receiver.OpenLogServerComponent GetServerComponent(System.String strComponentName)
        {
            return defineComponent(strComponentName);
        }

        public virtual System.String GetApplicationName()
        {
            return GetName();
        }

        /// <summary>
        /// Throws OpenLogException unless running on the sender. Returns the total number of flags
        /// removed across all components.
        /// </summary>
        public virtual int clearExpiredFlags(int expiredSeconds)
        {
            if (!m_runningOnSender)
            {
                throw new OpenLogException("This method may only be called on a SenderApplication that is running on a sender.");
            }

            return m_componentContainer.clearExpiredFlags(expiredSeconds);
        }

        public virtual com.dalrilia.openlog.receiver.OpenLogServerGroup GetServerRootGroup()
        {
            return getRootGroup();
        }

        /// <summary>
        /// Goes through the root group, so on the receiver this call may also send a throttled
        /// refresh request.
        /// </summary>
        public virtual com.dalrilia.openlog.receiver.OpenLogServerComponent[] GetComponents()
        {
            return getRootGroup().GetServerComponents();
        }

        public virtual bool isRunningOnSender()
        {
            return m_runningOnSender;
        }

        public virtual bool isRunningOnReceiver()
        {
            return !m_runningOnSender;
        }

        public virtual OLComponent defineComponent(System.String componentName)
        {
            return m_componentContainer.defineComponent(componentName);
        }

        public virtual OLGroup defineGroup(System.String groupName)
        {
            return m_componentContainer.defineGroup(groupName);
        }

        public virtual OpenKernelLog.IOKLogLevel defineFlag(System.String flagName)
        {
            return m_componentContainer.defineFlag(flagName);
        }

        public virtual OLGroup getRootGroup()
        {
            return m_componentContainer.getRootGroup();
        }

        public virtual OpenLogLevels.CustomLogLevel[] getCustomFlags()
        {
            return m_componentContainer.getCustomFlags();
        }

        public virtual OLComponent[] getAllComponents()
        {
            return (OLComponent[])m_componentContainer.getAllComponents();
        }

        public virtual OLGroup[] getAllNonRootGroups()
        {
            return (OLGroup[])m_componentContainer.getAllNonRootGroups();
        }

        public virtual void Enable(bool enable)
        {
            setMessagingEnabled(enable);
        }

        public virtual bool IsEnabled()
        {
            return isMessagingEnabled();
        }

        internal virtual OLComponent[] getComponentSubset(OpenFoundationUtil.XPHashtable setOfIDs)
        {
            return (OLComponent[])m_componentContainer.getComponentSubset(setOfIDs);
        }

        internal virtual OLGroup[] getGroupSubset(OpenFoundationUtil.XPHashtable setOfIDs)
        {
            return (OLGroup[])m_componentContainer.getGroupSubset(setOfIDs);
        }

        public virtual void addMetadataCallback(OpenKernelMetadata.IOKLogMetadataCallback callback)
        {
            if (null == (System.Object) callback)
            {
                throw new OpenKernelLog.OKLogBadParameterException("callback is null");
            }
            m_metadataCallbackList.Add(callback);
        }

        public virtual void removeMetadataCallback(OpenKernelMetadata.IOKLogMetadataCallback callback)
        {
            if (null == (System.Object) callback)
            {
                throw new OpenKernelLog.OKLogBadParameterException("callback is null");
            }
            m_metadataCallbackList.Remove(callback);
        }

        /// <summary>
        /// Returns the stored list itself, so changes made through it affect the registered
        /// callbacks.
        /// </summary>
        public virtual OpenFoundationUtil.XPArrayList getMetadataCallbacks()
        {
            return m_metadataCallbackList;
        }
    }
}
