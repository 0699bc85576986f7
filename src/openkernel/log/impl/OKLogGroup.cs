using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.openlog.impl;
using com.dalrilia.openlog.impl.util;

namespace com.dalrilia.openkernel.log.impl
{
	
	public class OKLogGroup:OLObject, OpenLogGroup, IOKLogGroup
	{
		/// <summary>
		/// Re-resolves the cached group whenever the service has switched application, so a
		/// reconfigured service never hands out a group from the old application.
		/// </summary>
		public virtual OLGroup getUnderlyingGroup()
		{
			SenderApplication app = m_service.getApplication();
			// Despite its name, this flag is true when the cached application differs from the
			// current one.
			bool igualApp = !((System.Object) m_applicationCached == (System.Object) app);
			if (igualApp)
			{
				// Reuses the cached group's own name; a root group reaches its override of
				// initialize instead.
				initialize(app, m_groupCached.GetName());
			}
			return m_groupCached;
		}
		protected OLGroup m_groupCached;
		protected SenderApplication m_applicationCached;
		protected OKLogService m_service;
		
		protected virtual void  initialize(SenderApplication application, System.String groupName)
		{
			m_applicationCached = application;
			m_groupCached = m_applicationCached.defineGroup(groupName);
		}
		
		public OKLogGroup(OKLogService service, System.String groupName)
		{
			m_service = service;
			initialize(service.getApplication(), groupName);
		}
		
		public override System.String GetName()
		{
			// Never throws; on failure it logs the stack trace and returns a fixed marker string.
			try
			{
				return getUnderlyingGroup().GetName();
			}
			catch (System.Exception e)
			{
				LogLogger.printStackTrace(2, e);
				return "EXCEPTION OCURRED";
			}
		}

		public virtual bool AddComponent(IOKLogComponent component)
		{
			if (null == component)
			{
				throw new OKLogBadParameterException("component is null");
			}
			try
			{
				// Throws, and so gets wrapped as OKLogException, if the component is not an
				// OKLogComponent.
				OKLogComponent comp = (OKLogComponent) component;
				return getUnderlyingGroup().addComponent(comp.getUnderlyingComponent());
			}
			catch (OKLogException e)
			{
				// Rethrows OKLogException unchanged so that only foreign exceptions get wrapped
				// below.
				throw e;
			}
			catch (System.Exception e)
			{
				throw new OKLogException(e);
			}
		}
		
		public virtual bool AddComponents(IOKLogComponent[] components)
		{
			if (null == components)
			{
				throw new OKLogBadParameterException("components is null");
			}
			try
			{
				return getUnderlyingGroup().addComponents(components);
			}
			catch (OKLogException e)
			{
				throw e;
			}
			catch (System.Exception e)
			{
				throw new OKLogException(e);
			}
		}
		
		public virtual bool AddGroup(IOKLogGroup group)
		{
			if (null == group)
			{
				throw new OKLogBadParameterException("group is null");
			}
			try
			{
				// Only OKLogGroup instances are accepted; other IOKLogGroup implementations fail
				// the cast and are wrapped as OKLogException.
				OKLogGroup grp = (OKLogGroup) group;
				return getUnderlyingGroup().addGroup(grp.getUnderlyingGroup());
			}
			catch (OKLogException e)
			{
				throw e;
			}
			catch (System.Exception e)
			{
				throw new OKLogException(e);
			}
		}
		
		public virtual bool AddGroups(IOKLogGroup[] groups)
		{
			if (null == groups)
			{
				throw new OKLogBadParameterException("groups is null");
			}
			try
			{
				return getUnderlyingGroup().addGroups(groups);
			}
			catch (OKLogException e)
			{
				throw e;
			}
			catch (System.Exception e)
			{
				throw new OKLogException(e);
			}
		}
		
		public virtual void  Enable(IOKLogLevel level, bool enable)
		{
			try
			{
				getUnderlyingGroup().Enable(level, enable);
			}
			catch (OKLogException e)
			{
				throw e;
			}
			catch (System.Exception e)
			{
				throw new OKLogException(e);
			}
		}
		
		public virtual void  EnableAllLevels(bool enable)
		{
			try
			{
				getUnderlyingGroup().EnableAllLevels(enable);
			}
			catch (OKLogException e)
			{
				throw e;
			}
			catch (System.Exception e)
			{
				throw new OKLogException(e);
			}
		}
		
		/// <summary> Same as Enable(Debug, bEnable)
		/// 
		/// </summary>
		/// <param name="bEnable">if true, the group will allow messages logged at debug level, otherwise it will not
		/// 
		/// </param>
		public virtual void  EnableDebug(bool bEnable)
		{
			getUnderlyingGroup().EnableDebug(bEnable);
		}
		
		/// <summary> Same as Enable(Info, bEnable)
		/// 
		/// </summary>
		/// <param name="bEnable">if true, the group will allow messages logged at Info level, otherwise it will not
		/// 
		/// </param>
		public virtual void  EnableInfo(bool bEnable)
		{
			getUnderlyingGroup().EnableInfo(bEnable);
		}
		
		/// <summary> Same as Enable(Warn, bEnable)
		/// 
		/// </summary>
		/// <param name="bEnable">if true, the group will allow messages logged at Warn level, otherwise it will not
		/// 
		/// </param>
		public virtual void  EnableWarn(bool bEnable)
		{
			getUnderlyingGroup().EnableWarn(bEnable);
		}
		
		/// <summary> Same as Enable(Error, bEnable)
		/// 
		/// </summary>
		/// <param name="bEnable">if true, the group will allow messages logged at Error level, otherwise it will not
		/// 
		/// </param>
		public virtual void  EnableError(bool bEnable)
		{
			getUnderlyingGroup().EnableError(bEnable);
		}
		
		/// <summary> Same as Enable(Fatal, bEnable)
		/// 
		/// </summary>
		/// <param name="bEnable">if true, the group will allow messages logged at Fatal level, otherwise it will not
		/// 
		/// </param>
		public virtual void  EnableFatal(bool bEnable)
		{
			getUnderlyingGroup().EnableFatal(bEnable);
		}
		
		/// <summary> Same as Enable(Action, bEnable)
		/// 
		/// </summary>
		/// <param name="bEnable">if true, the group will allow messages logged at Action level, otherwise it will not
		/// 
		/// </param>
		public virtual void  EnableAction(bool bEnable)
		{
			getUnderlyingGroup().EnableAction(bEnable);
		}
		
		/// <summary> Same as enable(Function, bEnable)
		/// 
		/// </summary>
		/// <param name="bEnable">if true, the group will allow message logged at function level, otherwise it will not
		/// 
		/// </param>
		public virtual void  EnableFunction(bool bEnable)
		{
			getUnderlyingGroup().EnableFunction(bEnable);
		}
		
		/// <summary> Same as Enable(Performance, bEnable)
		/// 
		/// </summary>
		/// <param name="bEnable">if true, the group will allow messages logged at performance level, otherwise it will not
		/// 
		/// </param>
		public virtual void  EnablePerformance(bool bEnable)
		{
			getUnderlyingGroup().EnablePerformance(bEnable);
		}
		
		/// <summary>
		/// Unlike the overloads above, this one and the single-level Enable shortcuts let
		/// exceptions pass through unwrapped.
		/// </summary>
		public virtual void  Enable(System.String strTraceLevel, bool bEnable)
		{
			getUnderlyingGroup().Enable(strTraceLevel, bEnable);
		}
	}
}
