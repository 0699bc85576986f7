using System;
using com.dalrilia.openkernel.http;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.portlet.providers
{
	/// <summary>
	/// A network event processor designed to log all event processed.  This class is useful for
	/// debugging.
	/// </summary>
	public class HTTPTraceNetworkEventProcessor : IOKNetworkEventProcessor
	{
		private IOKNetworkEventProcessor m_processor = null;

		private bool m_bTraceHTTPRequest = false;
		private bool m_bTraceHTTPResponse = false;
		
		private string m_strUserID = null;

		private string m_strPortletID = null;
		private int m_iPortletID = 0;

		private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.HTTPTrace, typeof(HTTPTraceNetworkEventProcessor));

		private const string strTraceString = "{0}UserID {1} = HTTP {2}: {3}";
		private const string strPortlet = "Portlet ID {0}, ";
		private const string strRequest = "Request";
		private const string strResponse = "Response";
		private const string strEmptyString = "";

		private HTTPTraceNetworkEventProcessor() {}

		/// <summary>
		/// Initializes a new tracing wrapper around a network event processor.
		/// </summary>
		/// <param name="processor">The network event processor to actually process the event.</param>
		/// <param name="bTraceHTTPRequest">If true, log the HTTP requests.</param>
		/// <param name="bTraceHTTPResponse">If true, log the HTTP responses.</param>
		/// <param name="iUserID">The User ID.</param>
		/// <param name="iPortletID">The Portlet ID.</param>
		public HTTPTraceNetworkEventProcessor(IOKNetworkEventProcessor processor, bool bTraceHTTPRequest, bool bTraceHTTPResponse, int iUserID, int iPortletID)
		{
			m_processor = processor;
			m_bTraceHTTPRequest = bTraceHTTPRequest;
			m_bTraceHTTPResponse = bTraceHTTPResponse;
			m_strUserID = XPConvert.ToString(iUserID);
			m_iPortletID = iPortletID;
			m_strPortletID = XPConvert.ToString(iPortletID);
		}


		/// <summary>
		/// Copies only the valid region of the buffer; it throws if iStart + iLength goes past the
		/// end of src.
		/// </summary>
		private byte[] GetSubarray(byte[] src, int iStart, int iLength)
		{
			byte[] dest = new byte[iLength];
			for(int i=0; i<iLength; i++){
				dest[i] = src[iStart + i];
			}
			return dest;
		}

		public virtual bool OnReadData(OKBuffer byteBuffer)
		{
			// The copy is made even when response tracing is off; only the decoding and logging
			// are skipped.
			byte[] arrData = GetSubarray(byteBuffer.GetData(), byteBuffer.GetStartIndex(), byteBuffer.GetLength());
			if (m_bTraceHTTPResponse == true)
			{
				// Bytes are decoded as windows-1252 for the log only; the buffer handed on below
				// is unchanged.
				String strData = XPEncoding.GetString(arrData, "windows-1252");
				logger.Info(FormatTraceString(false, strData));
			}
			return m_processor.OnReadData(byteBuffer);
		}

		public virtual OKBuffer OnWriteData()
		{
			return m_processor.OnWriteData();
		}

		public virtual int OnDataWritten(OKBuffer byteBuffer, int iBytesWritten)
		{
			if (m_bTraceHTTPRequest == true)
			{
				// Only the iBytesWritten bytes actually sent are logged, not the whole pending
				// buffer.
				byte[] arrData = GetSubarray(byteBuffer.GetData(), byteBuffer.GetStartIndex(), iBytesWritten);
				String strData = XPEncoding.GetString(arrData, "windows-1252");
				logger.Info(FormatTraceString(true, strData));
			}
			return m_processor.OnDataWritten(byteBuffer, iBytesWritten);
		}

		private String FormatTraceString(bool bRequest, String strData)
		{
			String[] args = new String[4];

			// A portlet ID of 0 leaves out the portlet prefix, giving "UserID 5 = HTTP Request:
			// ..."; otherwise "Portlet ID 7, UserID 5 = HTTP Request: ...".
			if (m_iPortletID == 0)
				args[0] = strEmptyString;
			else
			{
				String[] args2 = new String[1];
				args2[0] = m_strPortletID;
				String strPortletID = XPFormat.Format(strPortlet, args2);
				args[0] = strPortletID;
			}

			args[1] = m_strUserID;
			if (bRequest == true)
				args[2] = strRequest;
			else
				args[2] = strResponse;

			args[3] = strData;

			return XPFormat.Format(strTraceString, args);
		}

		public virtual int OnConnect(bool bSuccessful)
		{
			return m_processor.OnConnect(bSuccessful);
		}

		public virtual OKBuffer GetByteBuffer(bool bForReading)
		{
			return m_processor.GetByteBuffer(bForReading);
		}

		public virtual OKIPAddress GetRemoteIPAddress()
		{
			return m_processor.GetRemoteIPAddress();
		}
	
		public virtual String GetRemoteHostName()
		{
			return m_processor.GetRemoteHostName();
		}

		public virtual int GetRemotePort()
		{
			return m_processor.GetRemotePort();
		}

		public virtual int GetURLPort()
		{
			return m_processor.GetURLPort();
		}

		public virtual void SetAttachment(Object key, Object sc)
		{
			m_processor.SetAttachment(key, sc);
		}

		public virtual Object GetAttachment(Object key)
		{
			return m_processor.GetAttachment(key);
		}

		public virtual bool IsSecure()
		{
			return m_processor.IsSecure();
		}

		/**
   * Called when the current processor is setting up the SSL tunnel.
   */
		public virtual bool IsSettingUpTunnel()
		{
			return m_processor.IsSettingUpTunnel();
		}
		
		/**
   * Do any clean-up of processor internal state and return error
   * to attachment.
   */
		public virtual void OnError(XPException e)
		{
			m_processor.OnError(e);
		}
		
		public virtual void OnClose()
		{
			m_processor.OnClose();
		}

		/**
   * Does the caller of OKSelector.addRequest() prohibit putTunnelData(), or should
   * be responsible for calling putTunnelData() after the callback returns?
   */
		public virtual bool ShouldBeTunnelled()
		{
			return m_processor.ShouldBeTunnelled();
		}

		/**
   * Method to get data from the Network Selector; Must be no-bloc (when the thread pool
   * invokes this method)
   */
		public virtual Object GetTunnelData()
		{
			return m_processor.GetTunnelData();
		}

		/**
   * Method to set data to the Network Selector; Must be no-block (When the thread pool
   * invoked this method)
   */
		public virtual void SetTunnelData(Object data)
		{
			m_processor.SetTunnelData(data);
		}
	}
}
