using IXPHttpHeaders     = com.dalrilia.openkernel.http.IOKHttpHeaders										;
using OKHttpRequestState = com.dalrilia.openkernel.http.OKHttpRequestState;
using PTOpenHttpBaseObject = com.dalrilia.openkernel.impl.openhttp.core.PTOpenHttpBaseObject;
using PTOpenHttpService = com.dalrilia.openkernel.impl.openhttp.core.PTOpenHttpService;


namespace com.dalrilia.openkernel.impl.openhttp.util
{
	/// <summary>
	///Exposes the properties that describe the data to be sent by an
	/// HTTP request: which headers, what body, what data is currently
	/// pending, etc. 
	/// 
	/// This is useful when an HTTPRequest is getting ready to 
	/// send data - it can always call these methods to find out about 
	/// which set of data is pending.
	/// </summary>
	public class PTRequestData : PTOpenHttpBaseObject
	{
		public PTRequestData(PTOpenHttpService service) : this(service, null, null)
		{
		}

		private byte [] m_barrHeaders	= null;
		private byte [] m_barrBody		= null;
		/// <summary>
		/// One running count covers headers and then body. For example, with 100 header bytes and
		/// 50 sent so far, 50 header bytes remain; at 120 sent, the body offset is 20.
		/// </summary>
		private int    m_lBytesSent		= 0;

		public PTRequestData(PTOpenHttpService service, IXPHttpHeaders headers, byte [] barrBody) : base(service)
		{
			if (null != headers)
			{
				m_barrHeaders = headers.ToByteArray();
			}

			m_barrBody    = barrBody;

			m_lBytesSent  = 0;
		}

		private int GetBodyLength()
		{
			return (m_barrBody		!= null) ? m_barrBody.Length	: 0;
		}


		private int GetHeadersLength()
		{
			return (m_barrHeaders	!= null) ? m_barrHeaders.Length	: 0;
		}


		/// <summary>
		/// The body can be replaced only before the first byte is registered as sent. After that
		/// the call returns false, so the offsets already handed out stay valid.
		/// </summary>
		public virtual bool SetBody(byte [] barrBody)
		{
			if (m_lBytesSent < 1)
			{
				m_barrBody		= barrBody;
				return true;
			}

			return false;
		}


		public virtual bool SetHeaders(byte [] barrHeaders)
		{
			if (m_lBytesSent < 1)
			{
				m_barrHeaders		= barrHeaders;
				return true;
			}

			return false;
		}


		public virtual bool HaveDataToSend()
		{
			return m_lBytesSent < GetHeadersLength() + GetBodyLength();
		}


		/// <summary>
		/// Headers go first. The body array is returned only once the whole header array has been
		/// counted as sent.
		/// </summary>
		public virtual byte [] GetData()
		{
			if (m_lBytesSent < GetHeadersLength())
			{
				return m_barrHeaders;
			}

			return m_barrBody;
		}


		public virtual int GetDataOffset()
		{
			if (m_lBytesSent < GetHeadersLength())
			{
				return m_lBytesSent;
			}

			return m_lBytesSent - GetHeadersLength();
		}


		/// <summary>
		/// Nothing caps the count, so reporting more bytes than headers plus body leaves
		/// HaveDataToSend false and the offset past the end of the body.
		/// </summary>
		public virtual int RegisterDataSent(int lBytesSent)
		{
			m_lBytesSent += lBytesSent;
			return m_lBytesSent;
		}


		public virtual OKHttpRequestState GetSendingState()
		{
			if (m_lBytesSent < GetHeadersLength())
			{
				return OKHttpRequestState.SENDING_REQUEST_HEADERS;
			}

			return OKHttpRequestState.SENDING_REQUEST_BODY;
		}


		public virtual byte [] GetBody()
		{
			return m_barrBody;
		}


		public virtual byte [] GetHeaders()
		{
			return m_barrHeaders;
		}
	}
}
