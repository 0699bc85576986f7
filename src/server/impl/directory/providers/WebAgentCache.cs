/*
 * Keeps up to ten URL-to-response pairs in two parallel arrays. Add, Lookup and Flush each hold
 * the lock from GetSynchronizeLock, so the arrays and counters change together. Add writes
 * round-robin at m_lLRU, so once all ten slots are filled the earliest-written entry is
 * overwritten, however often it was read.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
namespace com.dalrilia.server.impl.directory.providers
{

	internal class WebAgentCache : PTBase
	{
	    #region Static Fields
	    protected static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(WebAgentCache));
	    #endregion

		#region Instance Fields and Properties
		public const int g_lWebAgentCacheSize = 10;

		/// <summary>
		/// Next slot Add writes to, always in 0..9. Example: after twelve Adds, slots 0 and 1 hold
		/// the eleventh and twelfth entries and this is 2.
		/// </summary>
		protected int m_lLRU;
		/// <summary>
		/// Lookup and hit counts, used only in the log line written on a hit.
		/// </summary>
		protected int m_lLooks;
		protected int m_lHits;

		protected IOKHttpResponse[] m_spResponse = new IOKHttpResponse[g_lWebAgentCacheSize];
		protected String[] m_sURL = new String[g_lWebAgentCacheSize];
		#endregion

	    public WebAgentCache()
		{
			m_lLRU = 0;
			m_lLooks = 0;
			m_lHits = 0;
		}

		internal virtual void Flush()
		{
			System.Threading.Monitor.Enter(GetSynchronizeLock());
			try
			{
                for (int i = g_lWebAgentCacheSize - 1; i >= 0; i--)
				{
					m_sURL[i] = null;
					m_spResponse[i] = null;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(GetSynchronizeLock());
			}
		}

		internal virtual void Add(String sURL, IOKHttpResponse spResponse)
		{
			System.Threading.Monitor.Enter(GetSynchronizeLock());
			try
			{
				m_spResponse[m_lLRU] = spResponse;
				m_sURL[m_lLRU] = sURL;
				if (!((m_lLRU = m_lLRU + 1) < g_lWebAgentCacheSize))
				{
					m_lLRU = 0;
				}
			}
			finally
			{
				System.Threading.Monitor.Exit(GetSynchronizeLock());
			}
		}

		internal virtual IOKHttpResponse Lookup(String sURL)
		{
			System.Threading.Monitor.Enter(GetSynchronizeLock());
			try
			{
				m_lLooks++;
                // Scans from slot 9 down and returns the first match, so a URL added twice returns
                // the copy in the higher slot; sURL must be non-null because Equals is called on
                // it.
                for (int i = g_lWebAgentCacheSize - 1; i >= 0; i--)
				{
					if (sURL.Equals(m_sURL[i]))
					{
						m_lHits++;
					    logger.Info(
					        "CWebAgentCache::Lookup cache hit (" +
					        XPConvert.ToString(m_lHits) + "/" +
					        XPConvert.ToString(m_lLooks) + ") : " + sURL
					        );
                        return m_spResponse[i];
					}
				}
				return null;
			}
			finally
			{
				System.Threading.Monitor.Exit(GetSynchronizeLock());
			}
		}
	}
}
