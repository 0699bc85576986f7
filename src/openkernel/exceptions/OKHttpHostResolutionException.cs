/*
 * Reports a failed host name lookup: the request stage is fixed to RESOLVING_HOSTNAME, and the
 * hostname is kept for the message.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;

namespace  com.dalrilia.openkernel.exceptions
{
	public class  OKHttpHostResolutionException : OKHttpException
	{
		private string m_strHostname = null;

		public OKHttpHostResolutionException(String strHostname, String strError) : base(OKHttpRequestState.RESOLVING_HOSTNAME, strError)
		{
			m_strHostname = strHostname;
		}
		public OKHttpHostResolutionException(String strHostname, Exception ex) : base(OKHttpRequestState.RESOLVING_HOSTNAME, ex)
		{
			m_strHostname = strHostname;
		}

		public override String GetExceptionName()
		{
			return "OKHttpHostResolutionException";
		}

		/// <summary>
		/// base.GetMessage runs OKHttpException's version, which calls this overridden
		/// GetExceptionName, so when a stage is set the name appears again nested in the
		/// description.
		/// </summary>
		public override String GetMessage()
		{
			String strErrorMessage = GetExceptionName() + " - Exception occured resolving server name [" + m_strHostname + "].\r\n" + "Error description:\r\n[" + base.GetMessage() + "]";

			return strErrorMessage;
		}
	}
}
