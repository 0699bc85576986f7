/*
 * Narrows the sorted cache to OLComponent entries and gives each new component a numeric ID from a
 * per-cache counter. All created components share the one application handle. Typed arrays from
 * newObjectArray let the getters and subset lookup cast their results.
 */
using com.dalrilia.openlog.impl.sender;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openlog.impl.util.cache
{
	public class SortedComponentCache : SortedOLCGObjectCache
	{
		private IApplicationHandle m_applicationHandle;
		/// <summary>
		/// Highest ID handed out so far; it only ever increases in this class.
		/// </summary>
		private int m_maxComponentID;

		///<summary>
		///parameter applicationHandle snapshot message sender
		///an interface callback so that this implementation can send messages to the appropriate application.
		///</summary>
		public SortedComponentCache(int capacity, IApplicationHandle applicationHandle) : base(capacity)
		{
			m_applicationHandle = applicationHandle;
			m_maxComponentID = 0;
		}

		public virtual ObjectBooleanPair defineComponent(string componentName)
		{
			return defineObject(componentName);
		}

		protected override OLObject createNewObject(string componentName)
		{
			// Pre-increment, so the first component gets ID 1 and the second gets 2; removal does
			// not lower the counter.
			int id = ++m_maxComponentID;

			return new OLComponent(id, componentName, m_applicationHandle);
		}

		public virtual OLComponent removecomponent(string componentName)
		{
			return (OLComponent) removeObject(componentName);
		}

		public virtual OLComponent getcomponent(string componentName)
		{
			return (OLComponent) getObject(componentName);
		}

		public virtual OLComponent[] getcomponents()
		{
			return (OLComponent[]) getObjects();
		}

		protected override OLObject[] newObjectArray(int numObjects)
		{
			return new OLComponent[numObjects];
		}

		// useful for getting updated subset of group
		public virtual OLComponent[] getComponentSubset(XPHashtable setOfIDs)
		{
			return (OLComponent[]) getObjectSubset(setOfIDs);
		}
	}
}
