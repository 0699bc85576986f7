/*
 * Wraps a named logging component so callers keep one stable object while the underlying
 * OLComponent can be replaced. Every query or setting first goes through getUnderlyingComponent.
 * That method compares the service's current SenderApplication with the one cached at the last
 * definition, and if they differ it redefines the component by the same name on the new
 * application. Level checks and the level-object Enable calls catch any exception, print it and
 * fall back to false or no effect.
 */
using System;
using com.dalrilia.openlog;
using com.dalrilia.openlog.impl;
using com.dalrilia.openlog.impl.util;

namespace com.dalrilia.openkernel.log.impl
{
	/// <summary> 
	/// OKLogComponent </summary>
	public class OKLogComponent:OLObject, OpenLogComponent, IOKLogComponent
	{
		/// <summary>
		/// Component defined on m_applicationCached and the source of the name used when
		/// redefining; only initialize assigns either field, and it assigns both together.
		/// </summary>
		private OLComponent m_componentCached;
		private SenderApplication m_applicationCached;
		private OKLogService m_service;
		
		public virtual OLComponent getUnderlyingComponent()
		{
				// only initialize object if OLComponent has gone away!
				// This mostly happens during testing.
			SenderApplication application = m_service.getApplication();
			// A different application means the cached component belongs to a stale one, so a
			// component with the same name is defined on the current application.
			if (m_applicationCached != application)
			{
				initialize(application, m_componentCached.GetName());
			}
			return m_componentCached;
		}

		/// <summary>
		/// Stores the application before defining on it, so later calls match and skip redefinition
		/// until the service's application changes again.
		/// </summary>
		private void initialize(SenderApplication application, String componentName)
		{
				m_applicationCached = application;
				m_componentCached = m_applicationCached.defineComponent(componentName);
		}
		
		public OKLogComponent(OKLogService service, String componentName)
		{
				m_service = service;
				// m_service must be set before any access, since getUnderlyingComponent reads it;
				// OLObject's m_objectName stays unset, so GetName reads from the underlying
				// component instead.
				initialize(service.getApplication(), componentName);
		}
		
		
		public override String GetName()
		{
			try
			{
				return getUnderlyingComponent().GetName();
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
			// Returned only when getting or redefining the underlying component, or reading its
			// name, threw.
			return "EXCEPTION OCURRED";
		}
		
		public virtual bool IsDebugEnabled()
		{
			try
			{
				return getUnderlyingComponent().IsDebugEnabled();
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
			// A failure makes the level read as disabled, so the caller skips logging rather than
			// fails; each level check below uses the same false fallback.
			return false;
		}
		
		public virtual bool IsInfoEnabled()
		{
			try
			{
				return getUnderlyingComponent().IsInfoEnabled();
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
			return false;
		}
		
		public virtual bool IsWarnEnabled()
		{
			try
			{
				return getUnderlyingComponent().IsWarnEnabled();
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
			return false;
		}
		
		public virtual bool IsErrorEnabled()
		{
			try
			{
				return getUnderlyingComponent().IsErrorEnabled();
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
			return false;
		}
		
		public virtual bool IsFatalEnabled()
		{
			try
			{
				return getUnderlyingComponent().IsFatalEnabled();
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
			return false;
		}
		
		public virtual bool IsActionEnabled()
		{
			try
			{
				return getUnderlyingComponent().IsActionEnabled();
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
			return false;
		}
		
		public virtual bool IsFunctionEnabled()
		{
			try
			{
				return getUnderlyingComponent().IsFunctionEnabled();
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
			return false;
		}
		
		public virtual bool IsPerformanceEnabled()
		{
			try
			{
				return getUnderlyingComponent().IsPerformanceEnabled();
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
			return false;
		}
		
		public virtual bool IsEnabled(IOKLogLevel level)
		{
			try
			{
				return getUnderlyingComponent().IsEnabled(level);
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
			return false;
		}
		
		public virtual void Enable(IOKLogLevel level, bool enable)
		{
			try
			{
				getUnderlyingComponent().Enable(level, enable);
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
		}
		
    public virtual void EnableAllLevels(bool enable)
		{
			try
			{
				getUnderlyingComponent().EnableAllLevels(enable);
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
			}
		}
		
		/// <summary>
		/// Unlike the IOKLogLevel overload, this and the Enable methods below have no try block, so
		/// an exception from redefinition or the component reaches the caller.
		/// </summary>
		public virtual bool IsEnabled(String strTraceLevel)
		{
			return getUnderlyingComponent().IsEnabled(strTraceLevel);
		}

		public virtual void EnableDebug(bool bEnable)
		{
				getUnderlyingComponent().EnableDebug(bEnable);
		}

		public virtual void EnableInfo(bool bEnable)
		{
				getUnderlyingComponent().EnableInfo(bEnable);
		}

		public virtual void EnableWarn(bool bEnable)
		{
				getUnderlyingComponent().EnableWarn(bEnable);
		}

		public virtual void EnableError(bool bEnable)
		{
				getUnderlyingComponent().EnableError(bEnable);
		}

		public virtual void EnableFatal(bool bEnable)
		{
				getUnderlyingComponent().EnableFatal(bEnable);
		}

		public virtual void EnableAction(bool bEnable)
		{
				getUnderlyingComponent().EnableAction(bEnable);
		}

		public virtual void EnableFunction(bool bEnable)
		{
				getUnderlyingComponent().EnableFunction(bEnable);
		}

		public virtual void EnablePerformance(bool bEnable)
		{
				getUnderlyingComponent().EnablePerformance(bEnable);
		}

		public virtual void Enable(String strTraceLevel, bool bEnable)
		{
				getUnderlyingComponent().Enable(strTraceLevel, bEnable);
		}
	}
	// OKLogComponent
}
