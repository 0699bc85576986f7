using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core;

namespace com.dalrilia.openkernel.impl.openhttp.processors
{
	/// <summary>
	/// Sends requests through the forward proxy when the proxy is to be used for their URL. A
	/// plain request goes to the proxy with the whole URL in its request line. A secure request
	/// is tunnelled: with no open tunnel to reuse, the request links a CONNECT request to the
	/// proxy (PTRequest.OnError), and once the proxy answers it with 200 this processor links the
	/// original request again, to run over the tunnel's socket.
	/// </summary>
	public class PTProxyProcessor : PTBaseProcessor
	{
		private PTProxyServer m_proxy = null;

		/// <summary>
		/// The last request submitted other than a CONNECT: the one a tunnel is opened for, and
		/// the one copied into the tunnel.
		/// </summary>
		private PTRequest m_requestTunnelled = null;

		/// <summary>
		/// The request line and headers of the request to tunnel, taken when it is submitted: when the
		/// tunnel opens, the selector thread holds the CONNECT request, and taking the original
		/// request's lock then would deadlock with a waiter that holds it.
		/// </summary>
		private string m_strTunnelledHeaders = null;

		public PTProxyProcessor(PTOpenHttpService service) : base(service)
		{
		}

		public override string GetName()
		{
			return "PTProxyProcessor";
		}

		public virtual void SetProxyServer(PTProxyServer proxy)
		{
			m_proxy = proxy;
		}

		public override bool OnRequestSubmitted(PTRequest req)
		{
			if (!req.IsSettingUpTunnel())
			{
				m_requestTunnelled = req;
			}
			if (null == m_proxy || !m_proxy.UseProxyToAccess(req.GetRequestURL()))
			{
				return true;
			}

			OKIPAddress addrProxy = m_proxy.GetProxyIP();
			req.SetRemoteIPAddress(addrProxy);
			req.SetRemotePort(m_proxy.GetProxyServer().GetPort());

			if (req.IsSettingUpTunnel())
			{
				Logger.Debug("OnRequestSubmitted() - sending CONNECT for [{0}] to proxy [{1}].", req.GetRequestURL(), addrProxy);
				AddProxyAuthorization(req);
			}
			else if (req.IsSecure())
			{
				// The request itself goes inside the tunnel, so it carries nothing for the proxy.
				Logger.Debug("OnRequestSubmitted() - tunnelling [{0}] through proxy [{1}].", req.GetRequestURL(), addrProxy);
				req.ShouldBeTunneled(true);
				m_strTunnelledHeaders = req.GetRequestHeaders().TOString();
			}
			else
			{
				Logger.Debug("OnRequestSubmitted() - sending [{0}] through proxy [{1}].", req.GetRequestURL(), addrProxy);
				req.GetRequestHeaders().SetPath(req.GetRequestURL().ToString());
				AddProxyAuthorization(req);
			}
			return true;
		}

		/// <summary>
		/// When the proxy has opened a tunnel, the original request is linked to the CONNECT
		/// request and submitted with the tunnel's socket.
		/// </summary>
		public override bool OnRequestFinished(PTRequest req)
		{
			if (!req.IsSettingUpTunnel() || null == req.GetTunnelData() || null != req.GetChildRequest()
				|| OKHttpRequestState.DONE != req.GetRequestState())
			{
				return true;
			}
			IOKHttpResponse response = req.GetResponse();
			if (null == response || 200 != response.GetResponseCode())
			{
				return true;
			}

			Logger.Debug("OnRequestFinished() - tunnel to [{0}] is open. Sending the request through it.", req.GetRequestURL());
			PTRequest tunnelled = req.CreateLinkedRequest(m_requestTunnelled.GetRequestURL());
			// The copy takes the request line and headers but not its cookies, which the
			// cookie processor adds again at submit.
			tunnelled.GetRequestHeaders().RemoveHeader("Host");
			tunnelled.GetRequestHeaders().SetRawHeader(m_strTunnelledHeaders);
			tunnelled.GetRequestHeaders().ClearCookies();
			tunnelled.SetRequestBody(m_requestTunnelled.GetRequestBody());
			tunnelled.SetRequestStream(m_requestTunnelled.GetRequestStream());
			tunnelled.StreamingEnabled(m_requestTunnelled.StreamingEnabled());
			tunnelled.SetTunnelData(req.GetTunnelData());
			tunnelled.Submit();
			return true;
		}

		private void AddProxyAuthorization(PTRequest req)
		{
			string strAuthorization = m_proxy.GetProxyAuthorizationHeader();
			if (null != strAuthorization)
			{
				req.GetRequestHeaders().RemoveHeader("Proxy-Authorization");
				req.GetRequestHeaders().SetRawHeader(strAuthorization);
			}
		}
	}
}
