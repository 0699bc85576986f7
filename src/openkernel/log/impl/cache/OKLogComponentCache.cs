/*
 * Keeps one OKLogComponent per component name, all bound to the same OKLogService. Lookups,
 * definition and removal go through the base cache, which keeps a name-to-object table and a
 * sorted list under one lock. defineComponent creates a component through createNewObject only
 * when the name is absent, then adds it to both.
 */
using System;
using com.dalrilia.openlog.impl.util.cache;
using OLComponent=com.dalrilia.openlog.impl.OLComponent;
using com.dalrilia.openlog.impl;

namespace com.dalrilia.openkernel.log.impl.cache
{
	/// <summary> OKLogComponentCache </summary>
	public class OKLogComponentCache : SortedObjectCache
	{
		internal OKLogService m_service;

		/// <summary>
		/// Capacities under 20 are raised to 20 by the base constructor.
		/// </summary>
		public OKLogComponentCache(int capacity, OKLogService service) : base(capacity)
		{
			m_service = service;
		}

		public virtual OKLogComponent defineComponent(String componentName)
		{
			OKLogComponent component = (OKLogComponent) defineObjectOnly(componentName);
			return component;
		}

		protected override OLObject createNewObject(String componentName)
		{
			return new OKLogComponent(m_service, componentName);
		}

		public virtual OKLogComponent removeComponent(String componentName)
		{
			return (OKLogComponent) removeObject(componentName);
		}

		public virtual OKLogComponent getComponent(String componentName)
		{
			return (OKLogComponent) getObject(componentName);
		}

		public virtual OKLogComponent[] getComponents()
		{
			// The cast succeeds because getObjects fills the array from newObjectArray, which is
			// an OKLogComponent[].
			return (OKLogComponent[]) getObjects();
		}

		protected override OLObject[] newObjectArray(int numObjects)
		{
			return new OKLogComponent[numObjects];
		}
	}
}
