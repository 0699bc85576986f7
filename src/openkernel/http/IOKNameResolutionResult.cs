using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// Gets the result of an asynchronous host name resolution.
	/// </summary>
	public interface IOKNameResolutionResult
	{
		void OnResolve(String hostName, Object state, OKIPAddress address);
		void OnResolve(String hostName, Object state, XPException e);
	}
}
