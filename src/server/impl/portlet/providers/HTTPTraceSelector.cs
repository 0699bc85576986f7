using com.dalrilia.openkernel.http;
using com.dalrilia.openlog;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.portlet.providers
{
	/// <summary>
	/// Wraps a network selector to log HTTP requests and responses.
	/// </summary>
	public class HTTPTraceSelector : IOKSelector
	{
		internal IOKSelector m_selector = null;

		/// <summary>
		/// Maps each caller's processor to its tracing wrapper, so later calls with the same caller
		/// object reach the wrapper the inner selector knows.
		/// </summary>
		internal XPHashtable m_hashProcessors = null;

		private bool m_bTraceHTTPRequest = false;
		private bool m_bTraceHTTPResponse = false;
		private int m_iUserID = 0;
		private int m_iPortletID = 0;

		private static OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.HTTPTrace, typeof(HTTPTraceSelector));

		private HTTPTraceSelector() {}

		/// <summary>
		/// Initializes a new tracing wrapper around a network selector.
		/// </summary>
		/// <param name="selector">The network selector to be wrapped.</param>
		/// <param name="bTraceHTTPRequest">If true, log the HTTP requests.</param>
		/// <param name="bTraceHTTPResponse">If true, log the HTTP responses.</param>
		/// <param name="iUserID">The User ID.</param>
		/// <param name="iPortletID">The Portlet ID.</param>
		public HTTPTraceSelector(IOKSelector selector, bool bTraceHTTPRequest, bool bTraceHTTPResponse, int iUserID, int iPortletID)
		{
			m_selector = selector;
			m_hashProcessors = new XPHashtable();
			m_bTraceHTTPRequest = bTraceHTTPRequest;
			m_bTraceHTTPResponse = bTraceHTTPResponse;
			m_iUserID = iUserID;
			m_iPortletID = iPortletID;
		}

		/// <summary>
		/// Get existing request processor.
		/// </summary>
		/// <param name="processor">The network event processor (request)</param>
		/// <returns>The network event processor found.</returns>
		private IOKNetworkEventProcessor GetProcessor(IOKNetworkEventProcessor processor)
		{
			return GetProcessor(processor, false);
		}

		/// <summary>
		/// Get a request processor.  Create one, if necessary.
		/// </summary>
		/// <param name="processor">The request object.</param>
		/// <param name="bCreate">If true, create a new processor object if one doesn't exist.</param>
		/// <returns>The processor object.</returns>
		private IOKNetworkEventProcessor GetProcessor(IOKNetworkEventProcessor processor, bool bCreate)
		{
			IOKNetworkEventProcessor localProcessor = null;
			// Lookup and insert happen under one lock, so concurrent AddRequest calls for one
			// processor create only one wrapper.
			lock (m_hashProcessors)
			{
				localProcessor = (IOKNetworkEventProcessor)m_hashProcessors.GetElement(processor);
				if (null == localProcessor)
				{
					if (bCreate)
					{
						localProcessor = new HTTPTraceNetworkEventProcessor(processor, m_bTraceHTTPRequest, m_bTraceHTTPResponse, m_iUserID, m_iPortletID);
						m_hashProcessors.PutElement(processor, localProcessor);
					}
					else
					{
						logger.Error("HTTPTraceSelector: Could not find request!");
						// An unknown processor is reported to it through OnError, and null is
						// returned to the caller, who passes it on to the inner selector.
						processor.OnError(new XPException("HTTPTraceSelector: Could not find request!"));
					}
				}
			}
			return localProcessor;
		}

		/// <summary>
		/// Remove request processor from the hash table.
		/// </summary>
		/// <param name="processor">The request whose tracing processor is removed.</param>
		/// <returns>True if the object was found, false otherwise.</returns>
		private bool RemoveProcessor(IOKNetworkEventProcessor processor)
		{
			lock (m_hashProcessors)
			{
				return null != m_hashProcessors.RemoveElement(processor);
			}
		}

		/// <summary>
		/// Adds processor and associated input and output streams to selector.
		/// </summary>
		/// <param name="request">The request to be added.</param>
		/// <returns>True if successful false otherwise.</returns>
		public virtual bool AddRequest(IOKNetworkEventProcessor request)
		{
			// The inner selector only ever sees the wrapper, never the caller's processor.
			return m_selector.AddRequest(GetProcessor(request, true));
		}


		/// <summary>
		/// Removes processor and associated input and output streams from the selector.
		/// </summary>
		/// <param name="request">The request object to be removed.</param>
		/// <param name="bCloseConnection">Whether or not to close the connection.</param>
		/// <returns>True if successful, false if otherwise.</returns>
		public virtual bool RemoveRequest(IOKNetworkEventProcessor request, bool bCloseConnection)
		{
			// A missing entry has already triggered OnError in GetProcessor; the removal below
			// then returns false.
			HTTPTraceNetworkEventProcessor localProcessor = (HTTPTraceNetworkEventProcessor)GetProcessor(request);
			if (null != localProcessor)
				return m_selector.RemoveRequest(localProcessor, bCloseConnection) && RemoveProcessor(request);
			else
				return RemoveProcessor(request);

		}


		/// <summary>
		/// Discontinues notification for the read event for the specified object.
		/// </summary>
		/// <param name="request">The request to discontinue notification.</param>
		/// <returns>True if successful, false if otherwise.</returns>
		public virtual bool TurnOffReadNotification(IOKNetworkEventProcessor request)
		{
			return m_selector.TurnOffReadNotification(GetProcessor(request));
		}

		/// <summary>
		/// Discontinues notification for the write event for the specified object.
		/// </summary>
		/// <param name="request">The request to discontinue notification.</param>
		/// <returns>True if successful, false if otherwise.</returns>
		public virtual bool TurnOffWriteNotification(IOKNetworkEventProcessor request)
		{
			return m_selector.TurnOffWriteNotification(GetProcessor(request));
		}
		
		/// <summary>
		/// Causes notification for the read event for the specified object to commence.
		/// </summary>
		/// <param name="request">The request to commence notification.</param>
		/// <returns>True if successful, false if otherwise.</returns>
		public virtual bool TurnOnReadNotification(IOKNetworkEventProcessor request)
		{
			return m_selector.TurnOnReadNotification(GetProcessor(request));
		}

		/// <summary>
		/// Causes notification for the write event for the specified object to commence.
		/// </summary>
		/// <param name="request">The request to commence notification.</param>
		/// <returns>True if successful, false if otherwise.</returns>
		public virtual bool TurnOnWriteNotification(IOKNetworkEventProcessor request)
		{
			return m_selector.TurnOnWriteNotification(GetProcessor(request));
		}
	}
}
