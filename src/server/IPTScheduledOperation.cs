/*
 * Declares an operation that can be queued as an immediate job or run directly within a session,
 * returning its results in a property bag.
 */
using System;
using com.dalrilia.openfoundation.util; 

namespace com.dalrilia.server
{

	public interface IPTScheduledOperation
	{
		// methods
		int ScheduleImmediateJob();
		IXPPropertyBag PerformOperationEx(String bstrOperationUUID, IPTSession pSession);
	}
}
