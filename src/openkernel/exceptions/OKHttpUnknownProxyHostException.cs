/*
 * Same shape as the host resolution exception but for a proxy name; it reports the same
 * RESOLVING_HOSTNAME stage, so the stage alone doesn't separate proxy from server lookups.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;

namespace  com.dalrilia.openkernel.exceptions
{
	/// <summary>This exception wraps the error from an attempt to resolve a proxy hostname.</summary>
	public class  OKHttpUnknownProxyHostException : OKHttpException
	{
		private string m_strHostname = null;

		public OKHttpUnknownProxyHostException(String strHostname, String strError) : base(OKHttpRequestState.RESOLVING_HOSTNAME, strError)
		{
			m_strHostname = strHostname;
		}
		public OKHttpUnknownProxyHostException(String strHostname, Exception ex) : base(OKHttpRequestState.RESOLVING_HOSTNAME, ex)
		{
			m_strHostname = strHostname;
		}

		public override String GetExceptionName()
		{
			return "OKHttpUnknownProxyHostException";
		}

		public override String GetMessage()
		{
			// The hostname is concatenated as is, so a null name prints as empty brackets.
			String strErrorMessage = GetExceptionName() + " - Exception occured resolving proxy server name [" + m_strHostname + "].\r\n" + "Error description:\r\n[" + base.GetMessage() + "]";

			return strErrorMessage;
		}
	}
}
