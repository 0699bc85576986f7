/*
 * Narrows the sorted cache to OLGroup entries, giving each new group an ID from a counter that
 * starts at 1. The one group whose name equals ROOT_GROUP_NAME is treated specially. It is created
 * with the root marker set, and its define call does not ask for extra values from an existing
 * entry. The subset lookup returns the cached groups whose IDs are in a given set.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog.impl.sender;

namespace com.dalrilia.openlog.impl.util.cache
{
	public class SortedGroupCache : SortedOLCGObjectCache
	{
		public const string ROOT_GROUP_NAME = "";

		private IApplicationHandle m_applicationHandle;
		private int m_maxGroupID;

		///<summary> applicationHandle snapshot message sender - an interface callback so that this implementation can send messages to the appropriate application.</summary>
		public SortedGroupCache(int capacity, IApplicationHandle applicationHandle) : base(capacity)
		{
			m_applicationHandle = applicationHandle;
			m_maxGroupID = 0;
		}

		/// <summary>
		/// The lookup key is the group name itself, and the parent value is null.
		/// </summary>
		public virtual ObjectBooleanPair defineGroup(string groupName)
		{
			bool isRootGroup = ROOT_GROUP_NAME.Equals(groupName);

			// The extra-values option is true for every group except the root group.
			bool extraValsFromExisting = !isRootGroup;
			string parentPack = null;
			string intKey = groupName;

			return defineObject(intKey, groupName, parentPack, extraValsFromExisting);
		}

		protected override OLObject createNewObject(string groupName)
		{
			// Pre-increment, so IDs start at 1; the root flag is recomputed here because
			// createNewObject receives only the name.
			int id = ++m_maxGroupID;
			bool isRootGroup = ROOT_GROUP_NAME.Equals(groupName);
			return new OLGroup(id, groupName, isRootGroup, m_applicationHandle);
		}

        public virtual OLGroup removeGroup(string GroupName)
        {
            return (OLGroup)removeObject(GroupName);
        }
        public virtual OLGroup getGroup(string GroupName)
        {
            return (OLGroup)getObject(GroupName);
        }
        public virtual OLGroup[] getGroups()
        {
            return (OLGroup[])getObjects();
        }

        protected override OLObject[] newObjectArray(int numObjects)
        {
            return new OLGroup[numObjects];
        }

		// useful for getting updated subset of group
		public virtual OLGroup[] getGroupSubset(XPHashtable setOfIDs)
		{
			return (OLGroup[]) getObjectSubset(setOfIDs);
		}
	}
}
