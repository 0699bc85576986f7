/*
 * Handles the SSL share of the main selector's requests. ShouldHandle accepts only requests that
 * IsSSLRequest approves. GetNewSelector wraps a load-balanced PTSocketSelector in a PTSSLSocket,
 * reusing a cached SSLChannel for the same endpoint when there is one. RemoveRequest returns a
 * request's channel to that cache. Start and Stop bracket the SSL_MS setup and shutdown around the
 * base class.
 */
using System;
using com.dalrilia.openkernel.http;
using opensslchannel;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public class PTSSLMainSelector : PTMainSelector
	{
		private PTSocketSelector _selector;

		public PTSSLMainSelector(PTOpenHttpService service, IOKSelector next, PTConnectionCache cache) : base(service, next, cache)
		{
		}

		public override void Start(PTSocketSelector[] selectors)
		{
			base.Start(selectors);

			// AWG - better way to do this?
			SSL_MS.SetValidateServerCertificate(Config.SSLValidateCertificate());

			SSL_MS.Init();
		}

		public override void Stop()
		{
			base.Stop();

			SSL_MS.Shutdown();
		}

		public override bool RemoveRequest(IOKNetworkEventProcessor request, bool bCloseConnection)
		{
			bool ret = base.RemoveRequest(request, bCloseConnection);

			// The channel is cached whatever bCloseConnection says, keyed on the same five
			// endpoint values that GetNewSelector looks it up by.
			SSLChannel chn = (SSLChannel) request.GetAttachment(ATTACHMENT_SSL_CHANNEL);

			if (chn != null)
			{
				PTIPEndPoint endPoint = new PTIPEndPoint(GetParentService(), request.GetRemoteIPAddress(), request.GetRemotePort(), request.GetRemoteHostName(), request.GetURLPort());
				
				_connectionCache.PutSslChannel(endPoint, chn);
			}

			return ret;
		}

		protected override IOKSelector GetNewSelector(IOKNetworkEventProcessor request)
		{
			Logger.Debug("Getting a new SSL selector.");
			PTIPEndPoint endPoint = new PTIPEndPoint(GetParentService(), request.GetRemoteIPAddress(), request.GetRemotePort(), request.GetRemoteHostName(), request.GetURLPort());

			SSLChannel sslChannel = (SSLChannel) _connectionCache.GetSslChannel(endPoint);

			// A cache miss (null) gives a fresh channel; a hit hands the cached one to the new
			// socket.
			if (sslChannel == null)
			{
				Logger.Debug("new ssl channel object.");
				sslChannel = new SSLChannel(GetParentService());
			}

			return new PTSSLSocket(GetParentService(), (PTSocketSelector)_loadBalancer.loadBalance(_selectors), sslChannel);
		}

		protected override Boolean ShouldHandle(IOKNetworkEventProcessor request)
		{
			return IsSSLRequest(request);
		}

	}
}
