using System;
using com.dalrilia.openkernel.impl.openhttp.core;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.impl.openhttp.counters;
namespace com.dalrilia.openkernel.impl.openhttp.counters
{
	/// <summary> A base class for performance counter instances. </summary>
	public class PTCounterBase:PTOpenHttpBaseObject
	{

		private string m_strCatName;//category name
		private string m_strCatDesc;//category description
		private string m_strInstanceName;//category instance name
		private string m_strInstanceDesc;//category instance description

		/// <summary> Counter constructor. </summary>
		/// <param name="service"> The parent OpenHttp service that will own this counter</param>
		/// <param name="strCatName"> The name of the performance counter category</param>
		/// <param name="strCatDesc"> A description of the performance counter category</param>
		/// <param name="strInstanceName">The name of the category instance these counters are monitoring</param>
		/// <param name="strInstanceDesc"> A description of the category instance</param>
		public PTCounterBase(PTOpenHttpService service, String strCatName, String strCatDesc,
			String strInstanceName, String strInstanceDesc):base(service, "OpenKernel.OpenHttp.Counters")
		{
			// The values are stored exactly as given, with no null or empty check. The four
			// getters below return them unchanged.
			m_strCatDesc=strCatDesc;
			m_strCatName=strCatName;
			m_strInstanceName=strInstanceName;
			m_strInstanceDesc=strInstanceDesc;
		}



		/// <summary> Asks this counter object for the name of the
		/// category it is monitoring.</summary>
		public virtual String GetCategoryName()
		{
			return m_strCatName;
		}

		/// <summary> Asks this counter object for a description of the
		/// category it is monitoring.</summary>
		public virtual String GetCategoryDescription()
		{
			return m_strCatDesc;
		}

		/// <summary>Asks this counter object for the name of the category instance
		/// it is monitoring. Multiple counter objects can monitor the same instance.</summary>
		public virtual String GetCategoryInstanceName()
		{
			return m_strInstanceName;
		}

		/// <summary> Asks for a description of this counter's category
		/// instance.</summary>
		public virtual String GetCategoryInstanceDescription()
		{
			return m_strInstanceDesc;
		}

		/// <summary>
		/// Subclasses pass only the counter name. The category and instance are the ones fixed at
		/// construction, so every read from one object hits the same category instance.
		/// </summary>
		public virtual long GetCounterValue(String strName)
		{
			// Nothing is cached here. Each call reads the counter's value at that moment, so two
			// calls in a row may return different numbers.
			return GetCounter(m_strCatName, m_strInstanceName, strName).GetValue();
		}
	}
}
