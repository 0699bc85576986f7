/*
 * A logger that is bound to an OKLogComponent. The base receives a null component, and the
 * component is resolved through the wrapper on every getComponent call.
 */
using com.dalrilia.openlog.impl;

namespace com.dalrilia.openkernel.log.impl
{
	public class OKLogger : OpenLoggerImpl
	{

		internal OKLogComponent m_component;

		public OKLogger(OKLogComponent component, string location):base(null, location)
		{
			m_component = component;
		}

		protected override OLComponent getComponent()
		{
			return m_component.getUnderlyingComponent();
		}
	}
}
