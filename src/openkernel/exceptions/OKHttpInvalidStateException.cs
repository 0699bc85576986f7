/*
 * Reports that an HTTP request was in a different state than expected: the expected state goes to
 * the base as the processing stage, the actual one is kept here.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;

namespace  com.dalrilia.openkernel.exceptions
{
	public class  OKHttpInvalidStateException : OKHttpException
	{
		private OKHttpRequestState m_objRequestStateActual = null;
		/// <summary>
		/// Kept because GetMessage below replaces the base text and would lose the caller's error
		/// string; null for the two-state constructor, which leaves the error block empty.
		/// </summary>
		private string m_strError = null;

		public OKHttpInvalidStateException(OKHttpRequestState stateExpected, OKHttpRequestState stateActual) : base(stateExpected)
		{
			m_objRequestStateActual = stateActual;
		}
		public OKHttpInvalidStateException(OKHttpRequestState stateExpected, OKHttpRequestState stateActual, String strError) : base(stateExpected, strError)
		{
			m_objRequestStateActual = stateActual;
			m_strError = strError;
		}

		public override String GetExceptionName()
		{
			return "OKHttpInvalidStateException";
		}

		public override String GetMessage()
		{
			// With a null actual state the message falls back to OKHttpException's, which shows
			// only the expected stage.
			if (null != m_objRequestStateActual)
			{
				String strErrorBlock = (null == m_strError ? "" : "Error description: [" + m_strError + "]");
				String strErrorMessage = GetExceptionName() + " - Exception occured while processing HTTP request.\r\nExpected request state was [" + GetRequestProcessingStage().GetStatusID() + " - " + GetRequestProcessingStage().GetStatusDescription()
					+ "] while actual request state was [" + m_objRequestStateActual.GetStatusID() + " - " + m_objRequestStateActual.GetStatusDescription() + "]. " + strErrorBlock;

				return strErrorMessage;
			}
			else
				return base.GetMessage();
		}
	}
}
