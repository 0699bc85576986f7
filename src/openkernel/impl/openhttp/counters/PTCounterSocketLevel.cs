/*
 * Reads low-level network statistics for one instance of the fixed category "OpenHTTP: Low-Level
 * Network Counter", with separate plain and SSL figures for cached and active connections, bytes
 * sent and received, and errors. Each getter passes one counter name to the inherited
 * GetCounterValue, which looks the counter up by this category, the instance name given to the
 * constructor and that counter name, then returns its value. The two open-connection getters
 * instead add two such reads.
 */
using com.dalrilia.openkernel.impl.openhttp.counters;
using System;
using com.dalrilia.openkernel.impl.openhttp.core;
namespace com.dalrilia.openkernel.impl.openhttp.counters
{
	/// <summary> Provides access to Performance Counters
	/// <code>OpenHTTP: Low-Level Network Counter</code></summary>
	public class PTCounterSocketLevel:PTCounterBase
	{
		
		/// <summary>sole constructor </summary>
		/// <param name="parentService"> the parent service</param>
		/// <param name="strInstanceName"> name of the Instance</param>
		/// <param name="strInstanceDescription"> description of the instance</param>
		public PTCounterSocketLevel(PTOpenHttpService parentService, System.String strInstanceName, System.String strInstanceDescription):base(parentService, "OpenHTTP: Low-Level Network Counter", "Provides low-level network statistics", strInstanceName, strInstanceDescription)
		{
		}



		public virtual long GetCounterCachedConnections()
		{
			return GetCounterValue(COUNTER_CACHED_SOCKETS_PLAIN);
		}

		public virtual long GetCounterActiveConnections()
		{
			return GetCounterValue(COUNTER_ACTIVE_SOCKETS_PLAIN);
		}

		public virtual long GetCounterCachedSSLConnections()
		{
			return GetCounterValue(COUNTER_CACHED_SOCKETS_SSL);
		}

		public virtual long GetCounterActiveSSLConnections()
		{
			return GetCounterValue(COUNTER_ACTIVE_SOCKETS_SSL);
		}

		/// <summary>
		/// Plain open connections are cached plus active, for example 3 cached and 5 active give 8.
		/// </summary>
		public virtual long GetCounterOpenConnections()
		{
			return GetCounterCachedConnections() + GetCounterActiveConnections();
		}

		/// <summary>
		/// This is the same sum over the SSL counters only, and no plain-socket counter is
		/// included.
		/// </summary>
		public virtual long GetCounterOpenSSLConnections()
		{
			return GetCounterCachedSSLConnections() + GetCounterActiveSSLConnections();
		}

		public virtual long GetCounterBytesSent()
		{
			return GetCounterValue(COUNTER_SOCKET_BYTES_SENT);
		}

		public virtual long GetCounterBytesReceived()
		{
			return GetCounterValue(COUNTER_SOCKET_BYTES_RECEIVED);
		}

		public virtual long GetCounterSSLBytesSent()
		{
			return GetCounterValue(COUNTER_SOCKET_BYTES_SENT_SSL);
		}

		public virtual long GetCounterSSLBytesReceived()
		{
			return GetCounterValue(COUNTER_SOCKET_BYTES_RECEIVED_SSL);
		}

		public virtual long GetCounterErrors()
		{
			return GetCounterValue(COUNTER_SOCKET_ERRORS);
		}

		public virtual long GetCounterSSLErrors()
		{
			return GetCounterValue(COUNTER_SOCKET_ERRORS_SSL);
		}
	}
}
