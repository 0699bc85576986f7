/*
 * Wraps the application's root group instead of a named one. OKLogGroup.getUnderlyingGroup calls
 * this override again whenever the service's application changes, so the wrapper keeps following
 * the root group.
 */
using System;
using com.dalrilia.openlog.impl;

namespace com.dalrilia.openkernel.log.impl
{
	
	public class OKLogRootGroup:OKLogGroup
	{
		internal OKLogRootGroup(OKLogService service):base(service, null)
		{}
		
		protected override void  initialize(SenderApplication application, System.String groupName)
		{
			m_applicationCached = application;
			m_groupCached = m_applicationCached.getRootGroup();
		}
	}
}
