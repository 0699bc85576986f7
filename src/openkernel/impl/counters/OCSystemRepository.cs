/*
 * Holds three lookup tables filled as counters register: counters by name, categories by category
 * name and category instances keyed by themselves. Cataloging locks the repository so the three
 * puts happen together, and categoryExists checks only the category table.
 */
using System;
using com.dalrilia.openkernel.counters;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.counters
{
	public class OCSystemRepository
	{
		internal IXPDictionary m_counters;
		internal IXPDictionary m_categories;
		internal IXPDictionary m_categoryInstances;
		
		public OCSystemRepository(CounterSystem parent)
		{
			m_counters = new XPHashtable();
			m_categories = new XPHashtable();
			m_categoryInstances = new XPHashtable();
		}

		public virtual void  catalogCounterAndCategoryInfo(OKIntegerCounter ctr)
		{
			lock (this)
			{
				IOKCounterCategoryInstance instance = ctr.getCategoryInstance();
				IOKCounterCategory category = ctr.getCategoryInstance().getCategory();
				
				m_counters.PutElement(ctr.getName(), ctr);
				m_categories.PutElement(category.getCategoryName(), category);
				m_categoryInstances.PutElement(instance, instance);
			}
		}
		
		public virtual bool categoryExists(System.String catName)
		{
			return m_categories.ContainsKey(catName);
		}
	}//OCSystemRepository
}
