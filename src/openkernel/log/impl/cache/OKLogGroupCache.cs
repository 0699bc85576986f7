/*
 * Caches OKLogGroup objects by group name for one OKLogService. defineGroup returns the existing
 * group, or creates one under the base cache's lock and adds it to the table and the sorted list.
 * removeGroup drops a group from both.
 */
using System;
using com.dalrilia.openlog.impl.util.cache;
using com.dalrilia.openlog.impl;

namespace com.dalrilia.openkernel.log.impl.cache
{
	/// <summary>
	/// This is a concrete class extending the SortedObjectCache for the caching of OKLogGroup's 
	/// </summary>
	/// <seealso cref="SortedObjectCache"/>
	public class OKLogGroupCache:SortedObjectCache
	{
		internal OKLogService m_service;

		public OKLogGroupCache(int capacity, OKLogService service):base(capacity)
		{
			m_service = service;
		}

		public virtual OKLogGroup defineGroup(String groupName)
		{
			return (OKLogGroup) defineObjectOnly(groupName);
		}

		protected override OLObject createNewObject(String groupName)
		{
			return new OKLogGroup(m_service, groupName);
		}

		public virtual OKLogGroup removeGroup(String groupName)
		{
			return (OKLogGroup) removeObject(groupName);
		}

		public virtual OKLogGroup getGroup(String groupName)
		{
			return (OKLogGroup) getObject(groupName);
		}

		public virtual OKLogGroup[] getGroups()
		{
			// Returns a snapshot as an OKLogGroup[]; an empty cache yields an empty array, not
			// null.
			return (OKLogGroup[]) getObjects();
		}

		protected override OLObject[] newObjectArray(int numObjects)
		{
			return new OKLogGroup[numObjects];
		}
	}
	// OLGroupCache
	
}
