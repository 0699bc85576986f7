/*
 * Carries the stage an HTTP request had reached when it failed, plus optional sent and received
 * byte counts, and folds them into GetMessage's text. Subclasses override GetExceptionName so this
 * shared message names the concrete exception type.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;

namespace  com.dalrilia.openkernel.exceptions
{
	public class OKHttpException : OKException
	{
		private OKHttpRequestState m_objRequestState = null;
		/// <summary>
		/// -1 marks a count as not supplied; only the two count-taking constructors change these.
		/// </summary>
		private long m_lBytesReceived = -1;
		private long m_lBytesSent = -1;

		private OKHttpException()	{}  // Private constructor prevents use outside of class

		public OKHttpException(OKHttpRequestState requestState) : base()
		{
			m_objRequestState = requestState;
		}

		public OKHttpException(OKHttpRequestState requestState, String strError) : base(strError)
		{
			m_objRequestState = requestState;
		}

		public OKHttpException(OKHttpRequestState requestState, String strError, Exception ex) : base(strError, ex)
		{
			m_objRequestState = requestState;
		}

		public OKHttpException(OKHttpRequestState requestState, Exception ex) : base(ex)
		{
			m_objRequestState = requestState;
		}

		/// <summary>
		/// No message or inner exception is passed here, so the base is built with its
		/// parameterless constructor and GetMessage's error description comes from that.
		/// </summary>
		public OKHttpException(OKHttpRequestState requestState, int lBytesReceived, int lBytesSent)
		{
			m_objRequestState = requestState;
			m_lBytesReceived = lBytesReceived;
			m_lBytesSent = lBytesSent;
		}

		public OKHttpException(OKHttpRequestState requestState, long lBytesReceived, long lBytesSent, Exception ex) : base(ex)
		{
			m_objRequestState = requestState;
			m_lBytesReceived = lBytesReceived;
			m_lBytesSent = lBytesSent;
		}

		public virtual OKHttpRequestState GetRequestProcessingStage()
		{
			return m_objRequestState;
		}

		public virtual String GetExceptionName()
		{
			return "OKHttpException";
		}

		public override String GetMessage()
		{
			if (null != m_objRequestState)
			{
				String strMessage = "Request processing stage was [" + m_objRequestState.GetStatusID() + " - " + m_objRequestState.GetStatusDescription() + "]\r\n";

				// The byte line appears when either count was supplied; with 10 sent and received
				// left at -1 it reads "Bytes sent: [10]; Bytes received: [-1]".
				if (-1 != m_lBytesSent || -1 != m_lBytesReceived)
					strMessage += "Bytes sent: [" + m_lBytesSent + "]; Bytes received: [" + m_lBytesReceived + "]\r\n";

				String strErrorMessage = GetExceptionName() + " - Exception occured while processing HTTP request.\r\n" + strMessage + "Error description:\r\n[" + base.GetMessage() + "]";

				return strErrorMessage;
			}
			else
				return base.GetMessage();
		}
	}
}
