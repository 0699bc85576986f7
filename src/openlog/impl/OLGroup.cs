/*
 * Models a named group of logging components and subgroups that belong to one SenderApplication.
 * Membership is held as two ID sets, each with its own lock. The sets become object arrays by
 * asking the owning application for the matching subset; the root group instead reports every
 * component and non-root group the application has. Enabling a level walks the group's components
 * and then its subgroups recursively, and on the receiver side it also sends a flag-set message to
 * the sender. On the receiver, reading members first sends a refresh request to the sender, at
 * most once every ten seconds.
 */
using System;
using OpenKernelLog = com.dalrilia.openkernel.log;
using OpenFoundationUtil = com.dalrilia.openfoundation.util;
using OpenLogUtil = com.dalrilia.openlog.impl.util;
using OpenLogMessages = com.dalrilia.openlog.impl.messages;
using OpenFoundationLog = com.dalrilia.openfoundation.log;

namespace com.dalrilia.openlog.impl
{
    public class OLGroup : OLCGObject, com.dalrilia.openlog.receiver.OpenLogServerGroup
    {
        /// <summary>
        /// Minimum gap in milliseconds since the last GET GROUP request before requestUpdate sends
        /// another. The comparison is strict, so a gap of exactly 10000 does not send.
        /// </summary>
        private const long ALLOWED_STALE_MILLISECONDS = 10000L;
        /// <summary>
        /// A non-root group with no member groups returns this one shared empty array rather than
        /// allocating a new array on each call.
        /// </summary>
        private readonly static OLGroup[] ZERO_LENGTH_ARRAY_OF_SUBGROUPS = new OLGroup[0];
        private readonly static OLComponent[] ZERO_LENGTH_ARRAY_OF_COMPONENTS = new OLComponent[0];
        /// <summary>
        /// Placeholder value stored under every key in the ID sets and in the processed-group set;
        /// only the keys carry meaning.
        /// </summary>
        private readonly static System.Object dummy = new System.Object();
        /// <summary>
        /// Fixed at construction from the owning application; Enable reads it to decide whether to
        /// message the sender.
        /// </summary>
        private bool m_runningOnReceiver;
        private bool m_isRootGroup;
        /// <summary>
        /// Member component IDs are the keys. The root group never reads this set, because its
        /// components come straight from the application. Guarded by m_componentSetLock.
        /// </summary>
        private OpenFoundationUtil.XPHashtable m_componentMemberIDSet = new OpenFoundationUtil.XPHashtable(100);
        /// <summary>
        /// Member group IDs are the keys. The root group never reads this set, because its groups
        /// come straight from the application. Guarded by m_groupSetLock.
        /// </summary>
        private OpenFoundationUtil.XPHashtable m_groupMemberIDSet = new OpenFoundationUtil.XPHashtable(50);
        /// <summary>
        /// Time in milliseconds of the last GET GROUP request, guarded by m_refreshTimeLock.
        /// Starting at 0 means the first refresh is sent unless the clock reads 10000 or less.
        /// </summary>
        private long m_lastRefreshRequest = 0;
        private readonly Object m_refreshTimeLock = new System.Object();

        private readonly Object m_componentSetLock = new System.Object();
        private readonly Object m_groupSetLock = new System.Object();


        /// <summary>
        /// The name is validated with throwing enabled, so an invalid name fails before any field
        /// is set. The owning application is resolved once through the handle and kept.
        /// </summary>
        public OLGroup(int objectID, System.String groupName, bool isRoot, IApplicationHandle owningApplicationHandle)
        {
            bool throwExceptionIfInvalid = true;

            OpenLogUtil.StringUtils.validateOpenLogName(groupName, throwExceptionIfInvalid);

            m_objectID = objectID;
            m_objectName = groupName;
            m_owningApplication = owningApplicationHandle.getApplication();

            m_isRootGroup = isRoot;
            m_runningOnReceiver = m_owningApplication.isRunningOnReceiver();
        }

        public override bool isComponent()
        {
            return false;
        }

        public override bool isGroup()
        {
            return true;
        }

        public virtual bool isRootGroup()
        {
            return m_isRootGroup;
        }

        public virtual com.dalrilia.openlog.receiver.OpenLogServer GetServer()
        {
            return getOwningApplication();
        }

        /// <summary>
        /// On the receiver this sends a throttled refresh request to the sender, then returns the
        /// membership held at the moment of return.
        /// </summary>
        public virtual com.dalrilia.openlog.receiver.OpenLogServerComponent[] GetServerComponents()
        {
            if (m_owningApplication.isRunningOnReceiver())
            {
                requestUpdate();
            }

            return getComponentArray();
        }

        public virtual com.dalrilia.openlog.receiver.OpenLogServerGroup[] GetServerGroups()
        {
            if (m_owningApplication.isRunningOnReceiver())
            {
                requestUpdate();
            }

            return getGroupArray();
        }

        public virtual bool addComponent(OLComponent component)
        {
            bool synchronize = true;

            return addComponent(component, synchronize);
        }

        /// <summary>
        /// The cast means only OLComponent instances are accepted; any other implementation of the
        /// interface raises InvalidCastException.
        /// </summary>
        public virtual bool AddServerComponent(com.dalrilia.openlog.receiver.OpenLogServerComponent component)
        {
            bool synchronize = true;

            return addComponent((OLComponent) component, synchronize);
        }

        public virtual bool addGroup(OLGroup group)
        {
            bool synchronize = true;

            return addGroup(group, synchronize);
        }

        public virtual bool AddServerGroup(com.dalrilia.openlog.receiver.OpenLogServerGroup group)
        {
            bool synchronize = true;

            return addGroup((OLGroup) group, synchronize);
        }

        /// <summary>
        /// The array cast succeeds only when the runtime array type is OLComponent[] or derived
        /// from it. An OpenLogServerComponent[] that merely holds OLComponent objects still raises
        /// InvalidCastException.
        /// </summary>
        public virtual bool AddServerComponents(com.dalrilia.openlog.receiver.OpenLogServerComponent[] arrObjects)
        {
            return addComponents((OLComponent[]) arrObjects);
        }

        public virtual bool AddServerGroups(com.dalrilia.openlog.receiver.OpenLogServerGroup[] arrObjects)
        {
            return addGroups((OLGroup[]) arrObjects);
        }

        public virtual void EnableDebug(bool bEnable)
        {
            Enable(OpenKernelLog.OKLogLevels.DEBUG, bEnable);
        }

        public virtual void EnableInfo(bool bEnable)
        {
            Enable(OpenKernelLog.OKLogLevels.INFO, bEnable);
        }

        public virtual void EnableWarn(bool bEnable)
        {
            Enable(OpenKernelLog.OKLogLevels.WARN, bEnable);
        }

        public virtual void EnableError(bool bEnable)
        {
            Enable(OpenKernelLog.OKLogLevels.ERROR, bEnable);
        }

        public virtual void EnableFatal(bool bEnable)
        {
            Enable(OpenKernelLog.OKLogLevels.FATAL, bEnable);
        }

        public virtual void EnableAction(bool bEnable)
        {
            Enable(OpenKernelLog.OKLogLevels.ACTION, bEnable);
        }

        public virtual void EnableFunction(bool bEnable)
        {
            Enable(OpenKernelLog.OKLogLevels.FUNCTION, bEnable);
        }

        public virtual void EnablePerformance(bool bEnable)
        {
            Enable(OpenKernelLog.OKLogLevels.PERFORMANCE, bEnable);
        }

        /// <summary>
        /// The string goes through defineFlag, which matches standard levels case-insensitively and
        /// otherwise gets or creates a custom flag. For example, "info" resolves to the standard
        /// INFO level.
        /// </summary>
        public virtual void Enable(System.String strLevel, bool bEnable)
        {
            OpenKernelLog.IOKLogLevel level = m_owningApplication.defineFlag(strLevel);
            Enable(level, bEnable);
        }

        /// <summary>
        /// The local change is applied first through the recursive walk. Only on the receiver, and
        /// only when enabling, is it forwarded to the sender; disabling is applied locally and not
        /// sent.
        /// </summary>
        public virtual void Enable(OpenKernelLog.IOKLogLevel level, bool enable)
        {
            enableLoggingLevel(level, enable);
            if (m_runningOnReceiver && enable)
            {
                if (OpenLogUtil.LogLogger.isDebugEnabled())
                {
                    System.String msg = "Sending SET GROUP message. App=" + m_owningApplication.GetApplicationName() + " group=" + GetName() + " flag=" + level.GetName();

                    OpenLogUtil.LogLogger.logMessage(OpenFoundationLog.LogLevel.DEBUG, msg);
                }

                OpenLogMessages.FilterMessageUtilities.sendFlagSetMessageToSender(this, level);
            }
        }

        /// <summary>
        /// Each level from OKLogLevels.GetLevels goes through Enable one at a time, and null
        /// entries are skipped. A null array does nothing. On the receiver, enabling sends one
        /// flag-set message per level.
        /// </summary>
        public virtual void EnableAllLevels(bool enable)
        {
            OpenKernelLog.IOKLogLevel[] levels = OpenKernelLog.OKLogLevels.GetLevels();
            int numLevels = levels == null ? 0 : levels.Length;

            for (int index = 0; index < numLevels; index++)
            {
                OpenKernelLog.IOKLogLevel level = levels[index];

                if (null != level)
                {
                    Enable(level, enable);
                }
            }
        }

        /// <summary>
        /// The root group returns all of the application's components whatever its ID set holds.
        /// Otherwise the IDs are resolved through the application while holding the set's lock, so
        /// a concurrent add cannot change the set during the lookup.
        /// </summary>
        public virtual OLComponent[] getComponentArray()
        {
            if (m_isRootGroup)
            {
                return m_owningApplication.getAllComponents();
            }

            // An empty set returns the shared empty array without taking the lock.
            if (0 == m_componentMemberIDSet.GetSize())
            {
                return ZERO_LENGTH_ARRAY_OF_COMPONENTS;
            }

            lock (m_componentSetLock)
            {
                return m_owningApplication.getComponentSubset(m_componentMemberIDSet);
            }
        }

        /// <summary>
        /// Same scheme as getComponentArray. The root group reports every non-root group, so the
        /// root never appears among anyone's subgroups.
        /// </summary>
        public virtual OLGroup[] getGroupArray()
        {
            if (m_isRootGroup)
            {
                return m_owningApplication.getAllNonRootGroups();
            }

            if (0 == m_groupMemberIDSet.GetSize())
            {
                return ZERO_LENGTH_ARRAY_OF_SUBGROUPS;
            }

            lock (m_groupSetLock)
            {
                return m_owningApplication.getGroupSubset(m_groupMemberIDSet);
            }
        }

        /// <summary>
        /// Rules for adding a member. A component from another application is refused with false
        /// and nothing is stored. The root group answers true without storing anything, since its
        /// members come from the application. Pass synchronize false only when the caller already
        /// holds m_componentSetLock, as the batch methods do.
        /// </summary>
        private bool addComponent(OLComponent component, bool synchronize)
        {
            com.dalrilia.openlog.impl.SenderApplication memberApplication = component.getOwningApplication();
            bool isMemberWithSameApplication;

            isMemberWithSameApplication = memberApplication.Equals(m_owningApplication);
            if (!isMemberWithSameApplication)
            {
                // Will never support adding a component of application X
                // to a group of application Y.
                return false;
            }

            if (m_isRootGroup)
            {
                // root group contains all components, and always does
                return true;
            }

            if (synchronize)
            {
                lock (m_componentSetLock)
                {
                    m_componentMemberIDSet.PutElement(component.getID(), dummy);
                }
            }
            else
            {
                m_componentMemberIDSet.PutElement(component.getID(), dummy);
            }

            return true;
        }

        /// <summary>
        /// Batch form taking kernel-level components: each is cast to OKLogComponent and unwrapped
        /// to its OLComponent. A null or empty array returns false. The whole batch runs under one
        /// hold of the lock. A rejected item does not stop the rest; with three items where the
        /// second belongs to another application, the first and third are added and false is
        /// returned.
        /// </summary>
        public virtual bool addComponents(OpenKernelLog.IOKLogComponent[] components)
        {
            bool success;
            bool synchronize;
            int componentCount = (components == null) ? 0 : components.Length;

            if (0 == componentCount)
            {
                return false;
            }

            success = true;
            synchronize = false;
            lock (m_componentSetLock)
            {
                for (int index = 0; index < componentCount; index++)
                {
                    com.dalrilia.openkernel.log.impl.OKLogComponent okComponent = (com.dalrilia.openkernel.log.impl.OKLogComponent) components[index];
                    OLComponent component = okComponent.getUnderlyingComponent();
                    success &= addComponent(component, synchronize);
                }
            }

            return success;
        }

        /// <summary>
        /// Same batch rules as the kernel-level overload: null or empty gives false, one lock hold,
        /// and true only if every item was accepted.
        /// </summary>
        public virtual bool addComponents(OLComponent[] components)
        {
            bool success;
            bool synchronize;

            int componentCount = (components == null) ? 0 : components.Length;

            if (0 == componentCount)
            {
                return false;
            }

            success = true;
            synchronize = false;
            lock (m_componentSetLock)
            {
                for (int index = 0; index < componentCount; index++)
                {
                    OLComponent component = components[index];

                    success &= addComponent(component, synchronize);
                }
            }

            return success;
        }

        /// <summary>
        /// Refuses a group from another application, the root group, and the group itself, so
        /// adding A to A returns false. Longer cycles such as A in B and B in A are not refused
        /// here; recursiveEnableLoggingLevel tolerates them.
        /// </summary>
        private bool addGroup(OLGroup group, bool synchronize)
        {
            bool isMemberWithSameApplication = group.getOwningApplication().Equals(m_owningApplication);
            if (!isMemberWithSameApplication)
            {
                // Will never support adding a group of application X
                // to a group of application Y.
                return false;
            }

            if (group.m_isRootGroup)
            {
                // Ignore attempts to add root group to another group.
                // Add attempts to add all groups to root group
                // are never sent because the root group does
                // a complete update whenever it is composed.
                return false;
            }

            if (group == this)
            {
                return false;
            }

            // Checked after the refusals, so the root still reports false for the cases above but
            // true for any other group of its application.
            if (m_isRootGroup)
            {
                // root group contains all groups, and always does
                return true;
            }

            if (synchronize)
            {
                lock (m_groupSetLock)
                {
                    m_groupMemberIDSet.PutElement(group.getID(), dummy);
                }
            }
            else
            {
                m_groupMemberIDSet.PutElement(group.getID(), dummy);
            }

            return true;
        }

        /// <summary>
        /// Batch add under one hold of m_groupSetLock. A null or empty array returns false, and the
        /// result is true only if every group was accepted.
        /// </summary>
        public virtual bool addGroups(OLGroup[] groups)
        {
            bool success;
            bool synchronize;
            int groupCount = (groups == null) ? 0 : groups.Length;

            if (0 == groupCount)
            {
                return false;
            }

            success = true;
            synchronize = false;
            lock (m_groupSetLock)
            {
                for (int index = 0; index < groupCount; index++)
                {
                    OLGroup group = groups[index];

                    success &= addGroup(group, synchronize);
                }
            }

            return success;
        }

        /// <summary>
        /// Kernel-level groups are cast to OKLogGroup and unwrapped to OLGroup before the same
        /// per-group rules apply.
        /// </summary>
        public virtual bool addGroups(OpenKernelLog.IOKLogGroup[] groups)
        {
            bool success;
            bool synchronize;
            int groupCount = (groups == null) ? 0 : groups.Length;

            if (0 == groupCount)
            {
                return false;
            }

            success = true;
            synchronize = false;
            lock (m_groupSetLock)
            {
                for (int index = 0; index < groupCount; index++)
                {
                    com.dalrilia.openkernel.log.impl.OKLogGroup okGroup = (com.dalrilia.openkernel.log.impl.OKLogGroup) groups[index];
                    OLGroup group = okGroup.getUnderlyingGroup();
                    success &= addGroup(group, synchronize);
                }
            }

            return success;
        }

        /// <summary>
        /// Sends GET GROUP only if more than ALLOWED_STALE_MILLISECONDS have passed since the last
        /// send. For example, with the last send at 50000, a call at 58000 (gap 8000) does nothing
        /// and a call at 60001 (gap 10001) sends and records 60001.
        /// </summary>
        private void requestUpdate()
        {
            long lastRefreshRequest;
            long currentTimeMillis;

            lock (m_refreshTimeLock)
            {
                lastRefreshRequest = m_lastRefreshRequest;
            }

            currentTimeMillis = com.dalrilia.openfoundation.util.XPSystem.GetCurrentTimeMilliSec();
            if ((currentTimeMillis - lastRefreshRequest) > ALLOWED_STALE_MILLISECONDS)
            {
                if (OpenLogUtil.LogLogger.isDebugEnabled())
                {
                    System.String msg = "Sending GET GROUP message. app=" + m_owningApplication.GetApplicationName() + " group=" + GetName();
                    OpenLogUtil.LogLogger.logMessage(OpenFoundationLog.LogLevel.DEBUG, msg);
                }

                OpenLogMessages.FilterMessageUtilities.sendGetGroupMessageToSender(this);

                lock (m_refreshTimeLock)
                {
                    m_lastRefreshRequest = currentTimeMillis;
                }
            }
        }

        /// <summary>
        /// A fresh processed-group set per call means every walk starts with nothing marked.
        /// </summary>
        public override void enableLoggingLevel(OpenKernelLog.IOKLogLevel level, bool enable)
        {
            OpenFoundationUtil.XPHashtable setOfProcessedGroups = new OpenFoundationUtil.XPHashtable();

            recursiveEnableLoggingLevel(level, enable, setOfProcessedGroups);
        }

        /// <summary>
        /// Enables or disables the level on each member component, marks this group processed, then
        /// descends into subgroups not yet marked. For example, with A containing B and B
        /// containing A, A marks itself and visits B; B marks itself and skips A, so the walk ends.
        /// </summary>
        private void recursiveEnableLoggingLevel(OpenKernelLog.IOKLogLevel traceLevel, bool enable, OpenFoundationUtil.XPHashtable setOfProcessedGroups)
        {
            OLComponent[] componentList = getComponentArray();
            int numComponents = (componentList == null) ? 0 : componentList.Length;

            for (int componentIndex = 0; componentIndex < numComponents; componentIndex++)
            {
                OLComponent component = componentList[componentIndex];

                component.enableLoggingLevel(traceLevel, enable);
            }

            // Marked before the children are visited, so any path that leads back here stops
            // instead of recursing forever.
            setOfProcessedGroups.PutElement(this, dummy);

            // The root's component list already covers every component of the application, so
            // visiting subgroups would only repeat the same work.
            if (m_isRootGroup)
            {
                return;
            }

            // recurse!

            OLGroup[] childGroups = getGroupArray();
            int numChildGroups = (childGroups == null) ? 0 : childGroups.Length;

            for (int groupIndex = 0; groupIndex < numChildGroups; groupIndex++)
            {
                OLGroup group = childGroups[groupIndex];

                if (!setOfProcessedGroups.ContainsKey(group))
                {
                    group.recursiveEnableLoggingLevel(traceLevel, enable, setOfProcessedGroups);
                }

            }
        }
    }
}
