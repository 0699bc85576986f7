using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// The HTTP client service: creates sessions, URLs, proxy servers and redirect spaces, and
	/// waits on requests.
	/// </summary>
	public interface IOKHttpService
	{
		IOKHttpSession CreateHttpSession();
		IOKUrl CreateUrl(String strUrl);
		IOKUrl CreateUrl(String strBasePath, String strRelativePath);
		IOKProxyServer CreateProxyServer();
		IOKRedirectSpace CreateRedirectSpace();
		void WaitForRequests(IXPCollection requests, int iTimeout);
		IOKRequestWaiter GetWaiterObject();
	}
}
