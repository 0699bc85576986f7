/*
 * Narrows the generic sorted object cache to SenderApplication entries. New entries are built in
 * createNewObject with the single handle given at construction. newObjectArray returns a
 * SenderApplication array, so the casts in getApplications succeed.
 */
using com.dalrilia.openlog.impl.util;
using com.dalrilia.openlog.impl.sender;

namespace com.dalrilia.openlog.impl.util.cache
{
	public class SortedApplicationCache : SortedObjectCache
	{
		private IAppManagerHandle m_handle;

		public SortedApplicationCache(int capacity, IAppManagerHandle handle) : base(capacity)
		{
			m_handle = handle;
		}

		public virtual ObjectBooleanPair defineApplication(string applicationName)
		{
			return defineObject(applicationName);
		}

		protected override OLObject createNewObject(string applicationName)
		{
			// Every application created by this cache shares the same handle instance.
			return new SenderApplication(applicationName, m_handle);
		}

		public virtual SenderApplication removeApplication(string applicationName)
		{
			return (SenderApplication) removeObject(applicationName);
		}

		public virtual SenderApplication getApplication(string applicationName)
		{
			return (SenderApplication) getObject(applicationName);
		}

		public virtual SenderApplication[] getApplications()
		{
			return (SenderApplication[]) getObjects();
		}

		protected override OLObject[] newObjectArray(int numObjects)
		{
			return new SenderApplication[numObjects];
		}
	}
}
