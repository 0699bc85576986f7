using System;
using XPSystem = com.dalrilia.openfoundation.util.XPSystem;
namespace com.dalrilia.openkernel.impl.openhttp.core
{
	 

	/// <summary>
	/// This object holds all the configuration information for the OpenHttp
	/// service.
	/// </summary>
	public class PTHttpConfig : PTOpenHttpBaseObject
	{
		//openhttp raw config settings.
		private const string SETTING_HTTP_CACHE_SIZE = "openhttp:HttpCacheSizeMb";
		/// <summary>
		/// Key names must match the entries in the shared configuration exactly. A mismatch
		/// silently yields the default.
		/// </summary>
		private const string SETTING_HTTP_PROXY_DNS_RERESOLVE = "openhttp:ProxyDNSResolvePeriodSec";
		private const string SETTING_HTTP_PROXY_URL = "openhttp:ProxyURL";
		private const string SETTING_HTTP_PROXY_BYPASS = "openhttp:ProxyBypass";
		private const string SETTING_HTTP_PROXY_BYPASS_LOCAL_ADDRESSES = "openhttp:ProxyBypassLocal";
		private const string SETTING_HTTP_PROXY_USERNAME = "openhttp:ProxyUsername";
		private const string SETTING_HTTP_PROXY_PASSWORD = "openhttp:ProxyPassword";
		private const string SETTING_HTTP_MAX_RETRIES = "openhttp:MaxRetryCount";
		private const string SETTING_CONNECTION_CACHE_TIMEOUT = "openhttp:ConnectionCacheTimeoutSec";
		private const string SETTING_TCP_RECEIVE_BUFFER_SIZE = "openhttp:TCPWindowSize";
		private const string SETTING_TCP_SEND_BUFFER_SIZE = "openhttp:TCPSendBufferSize";
		private const string SETTING_SSL_CONNECTION_CACHE_TIMEOUT = "openhttp:SSLConnectionCacheTimeoutSec";
		private const string SETTING_SSL_VALIDATE_SERVER_CERTIFICATE = "openhttp:SSLValidateServerCertificates";
		private const string SETTING_SSL_FORCE_MUTUAL_AUTHENTICATION = "openhttp:SSLForceMutualAuthentication";
		private const string SETTING_SSL_KEYSTORE_ENCRYPTED_PASSWORD = "openhttp:JavaSSLKeyStoreEncryptedPassword";
		private const string SETTING_SSL_TRUSTSTORE_ENCRYPTED_PASSWORD = "openhttp:JavaSSLTrustStoreEncryptedPassword";
		private const string SETTING_SECURE_PROTOCOL = "openhttp:SecureProtocolName";
		private const string SETTING_SSL_MIN_THREAD_COUNT = "openhttp:MinimumSSLThreads";
		private const string SETTING_SSL_MAX_THREAD_COUNT = "openhttp:MaximumSSLThreads";
		private const string SETTING_DNS_MIN_THREAD_COUNT = "openhttp:MinimumDNSThreads";
		private const string SETTING_DNS_MAX_THREAD_COUNT = "openhttp:MaximumDNSThreads";
		private const string SETTING_SELECTOR_THREAD_COUNT = "openhttp:SelectorThreads";
		private const string SETTING_DOTNET_MIN_WORKER_THREAD_COUNT = "openhttp:DOTNETMinimumWorkerThreadCount";
		private const string SETTING_DOTNET_MIN_IO_THREAD_COUNT = "openhttp:DOTNETMinimumIOThreadCount";
		private const string SETTING_TRACE_BODY_AND_HEADERS = "openhttp:TraceBodyAndHeaders";
		private const string SETTING_STRIP_PORT_FROMHOST_HDR = "openhttp:StripPortFromHostHeader";
		private const string SETTING_FORCE_HTTP_1_0 = "openhttp:ForceHttp10";
		private const string SETTING_LB_FAILURES_TO_DOWN = "openhttp:FailuresToDown";
		private const string SETTING_LB_FAILURES_TIME_TO_CLEAR = "openhttp:FailuresTimeToClear";
		/// <summary>
		/// Cache lifetime for every setting, in milliseconds: 5 × 1000 = 5000, i.e. five seconds.
		/// </summary>
		private const long SETTING_TTL_MS = 5L * 1000;

		//member variables
		private int m_iMaxRetryCount = 4;
		/// <summary>
		/// Expiry stamps start at construction time. The first call therefore always reads config,
		/// unless the clock has moved back by up to five seconds since construction. In that case
		/// the initial field value below is returned until the stamp is reached.
		/// </summary>
		private long m_ltoMaxRetryCount = XPSystem.GetCurrentTimeMilliSec();
		/// <summary>
		/// Kept equal to the default in TCPWindow so the value agrees before and after the first
		/// reload.
		/// </summary>
		private int m_iTCPWindow = 373760; //use windows scaling as default, UI default value too.
		private long m_ltoTCPWindow = XPSystem.GetCurrentTimeMilliSec();
		private int m_iTCPBuffer = 0;
		private long m_ltoTCPBuffer = XPSystem.GetCurrentTimeMilliSec();
		private int m_iLBFailureLimit = 2;
		private long m_ltoLBFailureLimit = XPSystem.GetCurrentTimeMilliSec();
		private int m_iLBFailureClearTimeSec = 3600;
		private long m_ltoLBFailureClearTimeSec = XPSystem.GetCurrentTimeMilliSec();
		/// <summary>
		/// Initial value in megabytes. HttpCacheSize returns bytes after its first reload.
		/// </summary>
		private int m_iHttpCacheSize = 50; // 50MB.
		private long m_ltoHttpCacheSize = XPSystem.GetCurrentTimeMilliSec();
		/// <summary>
		/// Initial value in seconds. HttpProxyDNSResolvePeriodMs returns milliseconds after its
		/// first reload.
		/// </summary>
		private int m_iHttpProxyDNSResolvePeriodMs = 5; //5 sec.
		private long m_ltoHttpProxyDNSResolvePeriodMs = XPSystem.GetCurrentTimeMilliSec();
		private int m_iSSLMinThreads = 8;
		private long m_ltoSSLMinThreads = XPSystem.GetCurrentTimeMilliSec();
		private int m_iSSLMaxThreads = 50;
		private long m_ltoSSLMaxThreads = XPSystem.GetCurrentTimeMilliSec();
		private int m_iSSLConnectionTimeoutSec = 86400; //24 hrs.
		private long m_ltoSSLConnectionTimeoutSec = XPSystem.GetCurrentTimeMilliSec();
		private int m_iConnectionTimeoutSec = 300;
		private long m_ltoConnectionTimeoutSec = XPSystem.GetCurrentTimeMilliSec();
		private int m_iSelectorThreads = 1;
		private long m_ltoSelectorThreads = XPSystem.GetCurrentTimeMilliSec();
		private int m_iDNSMinThreads = 4;
		private long m_ltoDNSMinThreads = XPSystem.GetCurrentTimeMilliSec();
		private int m_iDNSMaxThreads = 32;
		private long m_ltoDNSMaxThreads = XPSystem.GetCurrentTimeMilliSec();
		private int m_iDotNetWorkerThreadCount = 8;
		private long m_ltoDotNetWorkerThreadCount = XPSystem.GetCurrentTimeMilliSec();
		private int m_iDotNetIOThreadCount = 8;
		private long m_ltoDotNetIOThreadCount = XPSystem.GetCurrentTimeMilliSec();
		private bool m_fForceHttp10 = false;
		private long m_ltoForceHttp10 = XPSystem.GetCurrentTimeMilliSec();
		private bool m_fHttpProxyBypassLocal = false;
		private long m_ltoHttpProxyBypassLocal = XPSystem.GetCurrentTimeMilliSec();
		private bool m_fHttpTraceBodyAndHeaders = false;
		private long m_ltoHttpTraceBodyAndHeaders = XPSystem.GetCurrentTimeMilliSec();
		private bool m_fHttpStripPortFromHostHeader = false;
		private long m_ltoHttpStripPortFromHostHeader = XPSystem.GetCurrentTimeMilliSec();
		private bool m_fSSLValidateCertificate = true;
		private long m_ltoSSLValidateCertificate = XPSystem.GetCurrentTimeMilliSec();
		private bool m_fSSLForceMutualAuthentication = false;
		private long m_ltoSSLForceMutualAuthentication = XPSystem.GetCurrentTimeMilliSec();
		private String m_sHttpProxyURL = null;
		private long m_ltoHttpProxyURL = XPSystem.GetCurrentTimeMilliSec();
		private String m_sHttpProxyBypassAddresses = null;
		private long m_ltoHttpProxyBypassAddresses = XPSystem.GetCurrentTimeMilliSec();
		private String m_sHttpProxyUsername = null;
		private long m_ltoHttpProxyUsername = XPSystem.GetCurrentTimeMilliSec();
		private String m_sHttpProxyPassword = null;
		private long m_ltoHttpProxyPassword = XPSystem.GetCurrentTimeMilliSec();
		private String m_sSSLKeyStoreEncryptedPassword = null;
		private long m_ltoSSLKeyStoreEncryptedPassword = XPSystem.GetCurrentTimeMilliSec();
		private String m_sSSLTrustStoreEncryptedPassword = null;
		private long m_ltoSSLTrustStoreEncryptedPassword = XPSystem.GetCurrentTimeMilliSec();
		private String m_sSecureProtocolName = "SSL";
		private long m_ltoSecureProtocolName = XPSystem.GetCurrentTimeMilliSec();

		/// <summary>
		/// Constructor. </summary>
		/// <param name="service">OpenHttp Service.</param>
		public PTHttpConfig(PTOpenHttpService service) : base(service)
		{
		}

		/// <summary>
		/// returns the MaxRetryCount setting for the given system. </summary>
		/// <returns>the max number of times to retry failed http requests.</returns>
		/// <exception cref="System.Exception" />
		public virtual int MaxRetryCount()
		{
		  // Every getter below follows this pattern. Each setting has its own expiry stamp, so
		  // settings refresh independently and each call reads config at most once per TTL per
		  // setting.
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  // Reload when the cached value has expired, or when its expiry lies more than one TTL
		  // ahead of now. The second test only holds if the clock has moved backwards. Without it,
		  // a clock set back by an hour would keep the old value for an hour instead of five
		  // seconds.
		  if (ltocur >= this.m_ltoMaxRetryCount || this.m_ltoMaxRetryCount - ltocur > SETTING_TTL_MS)
		  {
			// The expiry uses a fresh clock read rather than ltocur. The TTL therefore starts from
			// the moment of reload, e.g. a reload at 10,000 ms sets expiry to 15,000 ms.
			this.m_ltoMaxRetryCount = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The default passed here is what callers get when the setting is absent. Keep it
			// equal to the field's initial value so the first read and later reads agree.
			this.m_iMaxRetryCount = this.RawConfig.getSettingValue(SETTING_HTTP_MAX_RETRIES, 4);
		  }
		  return this.m_iMaxRetryCount;
		}

		/// <summary>
		/// returns the TCPWindow for the given system. </summary>
		/// <returns>the TCP receive window size.</returns>
		/// <exception cref="System.Exception" />
		public virtual int TCPWindow()
		{
		  // Same expiry test as MaxRetryCount. It refreshes after five seconds, or at once if the
		  // clock has moved back more than five seconds.
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoTCPWindow || this.m_ltoTCPWindow - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoTCPWindow = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The default receive window is 373760 bytes, the same as the field's initial value.
			this.m_iTCPWindow = this.RawConfig.getSettingValue(SETTING_TCP_RECEIVE_BUFFER_SIZE, 373760);
		  }
		  return this.m_iTCPWindow;
		}

		/// <summary>
		/// returns the TCPBuffer for the given system. </summary>
		/// <returns>the TCP send buffer size for sockets</returns>
		/// <exception cref="System.Exception" />
		public virtual int TCPBuffer()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoTCPBuffer || this.m_ltoTCPBuffer - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoTCPBuffer = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Zero is the default send buffer size when the setting is absent.
			this.m_iTCPBuffer = this.RawConfig.getSettingValue(SETTING_TCP_SEND_BUFFER_SIZE, 0);
		  }
		  return this.m_iTCPBuffer;
		}

		/// <summary>
		/// If true, then use HTTP 1.0 for outgoing HTTP 1.1 requests.
		/// </summary>
		/// <returns> true if 1.0 should be used for 1.1 requests, false if server version is to be used
		///  </returns>
		/// <exception cref="System.Exception"> </exception>
		public virtual bool ForceHttp10()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoForceHttp10 || this.m_ltoForceHttp10 - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoForceHttp10 = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// False by default, so the outgoing request version is left unchanged unless the
			// setting is on.
			this.m_fForceHttp10 = RawConfig.getSettingValue(SETTING_FORCE_HTTP_1_0, false);
		  }
		  return this.m_fForceHttp10;
		}

		/// <summary>
		///  Returns the number of failures before load balancer moves the server to down state
		///
		/// </summary>
		/// <returns> the number of failures to allow before marking down servers
		/// </returns>
		/// <exception cref="Exception"> </exception>
		public virtual int LBFailureLimit()
		{

		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoLBFailureLimit || this.m_ltoLBFailureLimit - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoLBFailureLimit = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Two failures by default before a server is marked down.
			this.m_iLBFailureLimit = this.RawConfig.getSettingValue(SETTING_LB_FAILURES_TO_DOWN, 2);
		  }
		  return this.m_iLBFailureLimit;
		}

		/// <summary>
		/// Returns the number of seconds after last server failure the server is removed from
		/// the marked down list.
		/// </summary>
		/// <returns> number of seconds to wait after failure to clear downed server status
		///  </returns>
		/// <exception cref="Exception"> </exception>
		public virtual int LBFailureClearTimeSec()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoLBFailureClearTimeSec || this.m_ltoLBFailureClearTimeSec - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoLBFailureClearTimeSec = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The default is 3600 seconds, one hour, after the last failure before a downed server
			// is cleared.
			this.m_iLBFailureClearTimeSec = this.RawConfig.getSettingValue(SETTING_LB_FAILURES_TIME_TO_CLEAR, 3600);
		  }
		  return this.m_iLBFailureClearTimeSec;
		}

		/// <summary>
		/// Returns true iff we should trace the body and headers in the debug logs. Only use for debugging
		/// as there are potential security implications with too much exposure of body and headers.
		/// </summary>
		/// <returns> true iff we should trace the body and headers
		///  </returns>
		/// <exception cref="System.Exception"> </exception>
		public virtual bool HttpTraceBodyAndHeaders()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoHttpTraceBodyAndHeaders || this.m_ltoHttpTraceBodyAndHeaders - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoHttpTraceBodyAndHeaders = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Off by default. Enabling it writes request bodies and headers to the debug logs.
			this.m_fHttpTraceBodyAndHeaders = this.RawConfig.getSettingValue(SETTING_TRACE_BODY_AND_HEADERS, false);
		  }
		  return this.m_fHttpTraceBodyAndHeaders;
		}

		/// <summary>
		///  Returns true iff we should strip the port from the host header for outgoing requests </summary>
		/// <returns> true iff we should strip the port from the host header for outgoing requests
		/// </returns>
		/// <exception cref="Exception"> </exception>
		public virtual bool HttpStripPortFromHostHeader()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoHttpStripPortFromHostHeader || this.m_ltoHttpStripPortFromHostHeader - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoHttpStripPortFromHostHeader = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Off by default, so the Host header keeps its port unless enabled.
			this.m_fHttpStripPortFromHostHeader = this.RawConfig.getSettingValue(SETTING_STRIP_PORT_FROMHOST_HDR, false);
		  }
		  return this.m_fHttpStripPortFromHostHeader;
		}

		/// <summary>
		/// returns the HttpCacheSize for the given system. </summary>
		/// <returns> the size of the HTTP cache in bytes.</returns>
		/// <exception cref="System.Exception" />
		public virtual int HttpCacheSize()
		{
		  // Same expiry test as the other getters. Only the stored value is scaled, not the stamp.
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoHttpCacheSize || this.m_ltoHttpCacheSize - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoHttpCacheSize = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The setting is in megabytes and the result in bytes, e.g. the default 50 gives 50 ×
			// 1,048,576 = 52,428,800. The product is int arithmetic. It fits only for settings up
			// to 2047, since 2048 × 1,048,576 = 2^31.
			this.m_iHttpCacheSize = 1024 * 1024 * this.RawConfig.getSettingValue(SETTING_HTTP_CACHE_SIZE, 50);
		  }
		  return this.m_iHttpCacheSize;
		}



		/// <summary>
		/// returns the HttpProxyDNSResolvePeriodMs for the given system. </summary>
		/// <returns> HTTP proxy dns resolve period in milliseconds</returns>
		/// <exception cref="System.Exception" />
		public virtual int HttpProxyDNSResolvePeriodMs()
		{
		  // Same expiry test as the other getters. The cached value is already in milliseconds.
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoHttpProxyDNSResolvePeriodMs || this.m_ltoHttpProxyDNSResolvePeriodMs - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoHttpProxyDNSResolvePeriodMs = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The setting is in seconds and the result in milliseconds, e.g. the default 5 gives
			// 5000. Int arithmetic limits the setting to 2,147,483 seconds.
			this.m_iHttpProxyDNSResolvePeriodMs = 1000 * this.RawConfig.getSettingValue(SETTING_HTTP_PROXY_DNS_RERESOLVE, 5);
		  }
		  return this.m_iHttpProxyDNSResolvePeriodMs;
		}

		/// <summary>
		/// returns the HttpProxyURL for the given system. </summary>
		/// <returns> the http proxy url.</returns>
		/// <exception cref="System.Exception" />
		public virtual String HttpProxyURL()
		{
		  // Same expiry test as the other getters. A cached null is kept for the full TTL like any
		  // other value.
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoHttpProxyURL || this.m_ltoHttpProxyURL - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoHttpProxyURL = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Null when no proxy URL is configured, so callers must treat null as "no proxy set".
			this.m_sHttpProxyURL = this.RawConfig.getSettingValue(SETTING_HTTP_PROXY_URL, (String)null);
		  }
		  return this.m_sHttpProxyURL;
		}

		/// <summary>
		/// returns the HttpProxyBypassAddresses for the given system. </summary>
		/// <returns> the http proxy bypass info.</returns>
		/// <exception cref="System.Exception" />
		public virtual String HttpProxyBypassAddresses()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoHttpProxyBypassAddresses || this.m_ltoHttpProxyBypassAddresses - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoHttpProxyBypassAddresses = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Null when no bypass list is configured.
			this.m_sHttpProxyBypassAddresses = this.RawConfig.getSettingValue(SETTING_HTTP_PROXY_BYPASS, (String)null);
		  }
		  return this.m_sHttpProxyBypassAddresses;
		}
		/// <summary>
		/// returns whether to bypass the proxy for local addresses.  </summary>
		/// <returns> true if bypass is on for local addresses, false otw. </returns>
		/// <exception cref="System.Exception" />
		public virtual bool HttpProxyBypassLocal()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoHttpProxyBypassLocal || this.m_ltoHttpProxyBypassLocal - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoHttpProxyBypassLocal = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Off by default, so local addresses go through the proxy unless enabled.
			this.m_fHttpProxyBypassLocal = this.RawConfig.getSettingValue(SETTING_HTTP_PROXY_BYPASS_LOCAL_ADDRESSES, false);
		  }
		  return this.m_fHttpProxyBypassLocal;
		}
		/// <summary>
		/// returns the HttpProxyUsername for the given system.
		/// </summary>
		/// <returns> the http proxy Username.</returns>
		/// <exception cref="System.Exception" />
		public virtual String HttpProxyUsername()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoHttpProxyUsername || this.m_ltoHttpProxyUsername - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoHttpProxyUsername = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Null when no proxy username is configured.
			this.m_sHttpProxyUsername = this.RawConfig.getSettingValue(SETTING_HTTP_PROXY_USERNAME, (String)null);
		  }
		  return this.m_sHttpProxyUsername;
		}
		/// <summary>
		/// returns the HTTP Proxy password for the given system. </summary>
		/// <returns> the http proxy password.</returns>
		/// <exception cref="System.Exception" />
		public virtual String HttpProxyPassword()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoHttpProxyPassword || this.m_ltoHttpProxyPassword - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoHttpProxyPassword = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Null when no proxy password is configured. The value is returned as read from
			// config.
			this.m_sHttpProxyPassword = this.RawConfig.getSettingValue(SETTING_HTTP_PROXY_PASSWORD, (String)null);
		  }
		  return this.m_sHttpProxyPassword;
		}

		/// <summary>
		/// returns the Minimum number of SSL threads to use for the given system. </summary>
		/// <returns> the minimum number of threads to use for SSL traffic.</returns>
		/// <exception cref="System.Exception" />
		public virtual int SSLMinThreads()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoSSLMinThreads || this.m_ltoSSLMinThreads - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoSSLMinThreads = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The default minimum is 8 SSL threads.
			this.m_iSSLMinThreads = this.RawConfig.getSettingValue(SETTING_SSL_MIN_THREAD_COUNT, 8);
		  }
		  return this.m_iSSLMinThreads;
		}

		/// <summary>
		/// returns the Maximum number of SSL threads to use for the given system. </summary>
		/// <returns> the maximum number of threads to use for SSL traffic.</returns>
		/// <exception cref="System.Exception" />
		public virtual int SSLMaxThreads()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoSSLMaxThreads || this.m_ltoSSLMaxThreads - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoSSLMaxThreads = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The default maximum is 50 SSL threads. Nothing here checks that the minimum does not
			// exceed the maximum.
			this.m_iSSLMaxThreads = this.RawConfig.getSettingValue(SETTING_SSL_MAX_THREAD_COUNT, 50);
		  }
		  return this.m_iSSLMaxThreads;
		}

		/// <summary>
		///  Should server side certificates be validated (if security is on)
		///  </summary>
		///  <returns> <code>true</code> if server side certificates should be validated
		///  </returns>
		///  <exception cref="Exception"> </exception>
		public virtual bool SSLValidateCertificate()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoSSLValidateCertificate || this.m_ltoSSLValidateCertificate - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoSSLValidateCertificate = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// On by default, so server certificates are validated unless the setting is off.
			this.m_fSSLValidateCertificate = RawConfig.getSettingValue(SETTING_SSL_VALIDATE_SERVER_CERTIFICATE, true);
		  }
		  return this.m_fSSLValidateCertificate;
		}

		/// <summary>
		/// Should mutual authentication be forced for secure connections
		/// </summary>
		/// <returns> <code>true</code> if mutual authentication should be forced
		///  </returns>
		/// <exception cref="Exception"> </exception>
		public virtual bool SSLForceMutualAuthentication()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  // Same expiry test as the other getters, including the clock-moved-back case.
		  if(ltocur >= this.m_ltoSSLForceMutualAuthentication || this.m_ltoSSLForceMutualAuthentication - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoSSLForceMutualAuthentication = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Off by default, so mutual authentication is not forced unless the setting is on.
			this.m_fSSLForceMutualAuthentication = RawConfig.getSettingValue(SETTING_SSL_FORCE_MUTUAL_AUTHENTICATION, false);
		  }
		  return this.m_fSSLForceMutualAuthentication;
		}

		/// <summary>
		/// returns the SSLKeyStoreEncryptedPassword for the given system. </summary>
		/// <returns> the SSLKeyStore Encrypted password string. </returns>
		/// <exception cref="System.Exception" />
		public virtual String SSLKeyStoreEncryptedPassword()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoSSLKeyStoreEncryptedPassword || this.m_ltoSSLKeyStoreEncryptedPassword - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoSSLKeyStoreEncryptedPassword = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Null when the setting is absent. The string is returned as stored, without
			// decryption here.
			this.m_sSSLKeyStoreEncryptedPassword = this.RawConfig.getSettingValue(SETTING_SSL_KEYSTORE_ENCRYPTED_PASSWORD, (String)null);
		  }
		  return this.m_sSSLKeyStoreEncryptedPassword;
		}
		/// <summary>
		/// returns the SSLTrustStoreEncryptedPassword for the given system. </summary>
		/// <returns> the SSLTrustStore Encrypted password string. </returns>
		/// <exception cref="System.Exception" />
		public virtual String SSLTrustStoreEncryptedPassword()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if(ltocur >= this.m_ltoSSLTrustStoreEncryptedPassword || this.m_ltoSSLTrustStoreEncryptedPassword - ltocur > SETTING_TTL_MS)
		  {
		  // Same stamp update as the other getters. The TTL starts from this read of the clock.
		  this.m_ltoSSLTrustStoreEncryptedPassword = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Null when the setting is absent. The string is returned as stored, without
			// decryption here.
			this.m_sSSLTrustStoreEncryptedPassword = RawConfig.getSettingValue(SETTING_SSL_TRUSTSTORE_ENCRYPTED_PASSWORD, (String)null);
		  }
		  return this.m_sSSLTrustStoreEncryptedPassword;
		}

		/// <summary>
		/// returns the secure protocol name to use.
		/// </summary>
		/// <returns> the secure protocol name to use.</returns>
		/// <exception cref="System.Exception" />
		public virtual String SecureProtocolName()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoSecureProtocolName || this.m_ltoSecureProtocolName - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoSecureProtocolName = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Falls back to "SSL" when the setting is absent, matching the field's initial value.
			this.m_sSecureProtocolName = this.RawConfig.getSettingValue(SETTING_SECURE_PROTOCOL, "SSL");
		  }
		  return this.m_sSecureProtocolName;
		}

		/// <summary>
		/// returns the SSL connection cache timeout for the given system. </summary>
		/// <returns> the ssl connection cache timeout in seconds.</returns>
		/// <exception cref="System.Exception" />
		public virtual int SSLConnectionTimeoutSec()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoSSLConnectionTimeoutSec || this.m_ltoSSLConnectionTimeoutSec - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoSSLConnectionTimeoutSec = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The default is 86400 seconds, i.e. 24 × 60 × 60, one day.
			this.m_iSSLConnectionTimeoutSec = this.RawConfig.getSettingValue(SETTING_SSL_CONNECTION_CACHE_TIMEOUT, 86400);
		  }
		  return this.m_iSSLConnectionTimeoutSec;
		}

		/// <summary>
		/// returns HTTP connection timeout.
		/// </summary>
		/// <returns> the number of seconds before the idle connection should be timed out </returns>
		/// <exception cref="Exception"> </exception>
		public virtual int ConnectionTimeoutSec()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoConnectionTimeoutSec || this.m_ltoConnectionTimeoutSec - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoConnectionTimeoutSec = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// Read from the connection cache timeout key. The default is 300 seconds, five
			// minutes, of idleness.
			this.m_iConnectionTimeoutSec = this.RawConfig.getSettingValue(SETTING_CONNECTION_CACHE_TIMEOUT, 300);
		  }
		  return this.m_iConnectionTimeoutSec;
		}
		/// <summary>
		/// returns the number of selector threads to use for the given system. </summary>
		/// <returns> the number of selector threads. If this is 0 then there are no selectors.</returns>
		/// <exception cref="System.Exception" />
		public virtual int SelectorThreads()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoSelectorThreads || this.m_ltoSelectorThreads - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoSelectorThreads = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The default is one selector thread. Zero is returned as read, meaning no selectors.
			this.m_iSelectorThreads = this.RawConfig.getSettingValue(SETTING_SELECTOR_THREAD_COUNT, 1);
		  }
		  return this.m_iSelectorThreads;
		}

		/// <summary>
		/// returns the DNS Thread Pool Min number of threads to use for the given system. </summary>
		/// <returns> the number of threads to use for Resolution.</returns>
		/// <exception cref="System.Exception" />
		public virtual int DNSMinThreads()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoDNSMinThreads || this.m_ltoDNSMinThreads - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoDNSMinThreads = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// When the setting is absent this yields 8, which differs from the field's initial
			// value.
			this.m_iDNSMinThreads = this.RawConfig.getSettingValue(SETTING_DNS_MIN_THREAD_COUNT, 8);
		  }
		  return this.m_iDNSMinThreads;
		}

		/// <summary>
		/// returns the DNS Thread Pool Max number of threads to use for the given system. </summary>
		/// <returns> the number of threads to use for Resolution.</returns>
		/// <exception cref="System.Exception" />
		public virtual int DNSMaxThreads()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoDNSMaxThreads || this.m_ltoDNSMaxThreads - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoDNSMaxThreads = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The default maximum is 32 DNS threads. Nothing here checks it against the minimum.
			this.m_iDNSMaxThreads = this.RawConfig.getSettingValue(SETTING_DNS_MAX_THREAD_COUNT, 32);
		  }
		  return this.m_iDNSMaxThreads;
		}

		/// <summary>
		/// returns the Minimum number of threads to use in the .NET thread pool for 
		/// connections made by the OpenHTTP. </summary>
		/// <returns> the minimum number of threads to use for the .NET thread pool connections made by the OpenHTTP
		/// connections.</returns>
		/// <exception cref="System.Exception" />
		public virtual int DotNetWorkerThreadCount()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoDotNetWorkerThreadCount || this.m_ltoDotNetWorkerThreadCount - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoDotNetWorkerThreadCount = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The default minimum is 8 worker threads for the .NET thread pool.
			this.m_iDotNetWorkerThreadCount = this.RawConfig.getSettingValue(SETTING_DOTNET_MIN_WORKER_THREAD_COUNT, 8);
		  }
		  return this.m_iDotNetWorkerThreadCount;
		}
		
		/// <summary>
		/// returns the Minimum number of threads to use for IO completion port threads
		/// connections made by the OpenHTTP. </summary>
		/// <returns> the minimum number of threads to use for for IO completion port threads connections made by the OpenHTTP
		/// connections.</returns>
		/// <exception cref="System.Exception" />
		public virtual int DotNetIOThreadCount()
		{
		  long ltocur = XPSystem.GetCurrentTimeMilliSec();
		  if (ltocur >= this.m_ltoDotNetIOThreadCount || this.m_ltoDotNetIOThreadCount - ltocur > SETTING_TTL_MS)
		  {
			this.m_ltoDotNetIOThreadCount = XPSystem.GetCurrentTimeMilliSec() + SETTING_TTL_MS;
			// The default minimum is 8 IO completion port threads.
			this.m_iDotNetIOThreadCount = this.RawConfig.getSettingValue(SETTING_DOTNET_MIN_IO_THREAD_COUNT, 8);
		  }
		  return this.m_iDotNetIOThreadCount;
		}
	}
}
