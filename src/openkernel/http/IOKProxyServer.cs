using System;

namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// A forward proxy: its URL, login, and the addresses that bypass it.
	/// </summary>
	public interface IOKProxyServer
	{
		void SetProxyServer(IOKUrl url);
		void SetProxyServer(IOKUrl url, int iResolutionTimeoutMs);
		IOKUrl GetProxyServer();
		void SetBypassProxyServerForLocalAddress(bool bBypass);
		bool GetBypassProxyServerForLocalAddress();
		void SetLocalAddresses(String strAddresses);
		String GetLocalAddresses();
		void SetProxyLoginName(String strUserName);
		String GetProxyLoginName();
		void SetProxyLoginPassword(String strPassword);
		bool UseProxyToAccess(IOKUrl url);
	}
}
