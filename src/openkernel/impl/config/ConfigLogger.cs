/*
 * Pairs a log service with its log component named "OpenKernel.Config", so that Config and the
 * objects it builds share one instance to obtain per-type loggers from. reset swaps both fields
 * under a lock, and later getLogger calls use the new service.
 */
using System;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.openkernel.impl.config{
	
	public class ConfigLogger{

		protected const System.String LOG_COMPONENT_CONFIG  = "OpenKernel.Config";
		
		private IOKLogService m_logService;
		private IOKLogComponent m_logComponent;
		
		internal ConfigLogger(IOKLogService logService){
			m_logService = logService;
			m_logComponent = logService.GetComponent(LOG_COMPONENT_CONFIG);
		}
		
		public virtual void  reset(IOKLogService logService)
		{
            lock (this)
            {
                m_logService = logService;
                m_logComponent = logService.GetComponent(LOG_COMPONENT_CONFIG);
            }
		}
		
		public virtual IOKLogger getLogger(System.Type clazz)
		{
			return m_logService.GetLogger(m_logComponent,clazz);
		}
	}	
}
