namespace com.dalrilia.openkernel.impl.openhttp.core
{
    /*
    From the HTTP/1.1 specification:

    The information required to satisfy fields that are considered fresh:

       fresh = (freshness_lifetime > current_age)

       freshness_lifetime =
          if (max-age) use it;
          else if (Expires) use it;
          else use heuristic (LM-factor)

       if (freshness_lifetime <= current_age) consider stale
    */

    /**
     * Stores an OpenHttp response object to serve as the cached http response object.
     */
    public class PTHttpCacheEntry : PTOpenHttpBaseObject
    {
        /// <summary>
        /// HTTP header names and Cache-Control directive names used for validation and working out
        /// lifetimes.
        /// </summary>
        private const string HEADER_NAME_IF_MODIFIED_SINCE = "If-Modified-Since";
        private const string HEADER_NAME_IF_NONE_MATCH = "If-None-Match";
        private const string HEADER_NAME_AGE = "Age";
        private const string HEADER_NAME_CACHE_CONTROL = "Cache-Control";
        private const string HEADER_NAME_CONTENT_TYPE = "Content-Type";
        private const string HEADER_NAME_DATE = "Date";
        private const string HEADER_NAME_ETAG = "ETag";
        private const string HEADER_NAME_EXPIRES = "Expires";
        private const string HEADER_NAME_LAST_MODIFIED = "Last-Modified";
        private const string HEADER_NAME_VARY = "Vary";
        private const string HEADER_NAME_PRAGME = "Pragma";
        private const string HEADER_VALUE_MUST_REVALIDATE = "must-revalidate";
        private const string HEADER_VALUE_PROXY_REVALIDATE = "proxy-revalidate";
        private const string HEADER_VALUE_MAX_AGE = "max-age";
        private const string HEADER_VALUE_S_MAXAGE = "s-maxage";
        private const string HEADER_VALUE_PRIVATE = "private";
        private const string HEADER_VALUE_NO_CACHE = "no-cache";

        internal string                                       m_strETag;
        internal string                                       m_strLastModified;
        internal com.dalrilia.openfoundation.util.XPDateTime  m_dtResponseGenerated;
        internal com.dalrilia.openfoundation.util.XPDateTime  m_dtEntryGenerated;
        internal int                                          m_iEntryValidFor;
        internal bool                                         m_bMustRevalidate;
        internal PTResponse                                   m_response;
        internal PTHttpCache                                  m_cache;
        internal string                                       m_key;

        /// <summary>
        /// Before Initialize, m_dtResponseGenerated is the epoch, so any real Date is accepted as
        /// newer. m_bMustRevalidate starts as true and is cleared by Initialize.
        /// </summary>
        public PTHttpCacheEntry(PTOpenHttpService service, PTHttpCache cache)
            : base(service, "OpenKernel.OpenHttp.Cache")
        {
            m_strETag = null;
            m_strLastModified = null;
            m_response = null;
            m_dtResponseGenerated = new com.dalrilia.openfoundation.util.XPDateTime(0L);
            m_dtEntryGenerated = new com.dalrilia.openfoundation.util.XPDateTime();
            m_iEntryValidFor = 0;
            m_bMustRevalidate = true;
            m_cache = cache;
        }

        public virtual PTResponse GetResponse()
        {
            return m_response;
        }

        public virtual com.dalrilia.openfoundation.util.XPDateTime GetDateGenerated()
        {
            return m_dtEntryGenerated;
        }
        //
        // Determination of lifetime can not be updated by a 304 response from the server. This method
        // updates the m_dtResponseGenerated and m_strLastModified fields on the entry and then
        // re-calculates the lifetime with DetermineLifetime.
        //
        public virtual void ExtendValidity(PTResponse response)
        {
            if (response.GetResponseCode() != 304)
            {
                throw new com.dalrilia.openfoundation.util.XPException("This is an OpenHttp bug and should never happen.  Update() was called with a non-304 response for " + response.GetUrl());
            }

            Logger.Debug("Update() - Updating a cache entry with new information from a 304 (Not Modified) response for response from {0}", response.GetUrl());
            long lMaxAgeSecs = ProcessCacheControlHeader(response);
            com.dalrilia.openfoundation.util.XPDateTime dtResponseGenerationDate = GetResponseGenerationDate(response);
            string strLastModified = response.GetResponseHeaders().GetHeader(HEADER_NAME_LAST_MODIFIED);

            lock (this)
            {
                m_dtResponseGenerated = dtResponseGenerationDate;
                m_strLastModified = strLastModified;
                DetermineLifetime(response, lMaxAgeSecs);
            }
        }

        /**
         * Initialize the cache entry based on an http response
         *
         * @param response The new response the entry should be initialized with
         * @return true if inserted, false if not. only inserted when the response is not 304
         */
        public virtual bool Initialize(PTResponse response, string strKey)
        {
            //
            // First, plug all these unique identifier fields into the cache entry in proper
            // ordered preference.
            //
            if (response.GetResponseCode() == 304)
            {
                Logger.Warn("Initialize() - Trying to store a 304 (Not Modified) response in the cache for {0}.  But we don't know the original so it is not modified from what?  Either the web server is buggy or OpenHttp is.", response.GetUrl());
                return false;
            }

            Logger.Debug("Initialize() - Initializing new cache entry for response from {0}", response.GetUrl());
            // This is cleared before ProcessCacheControlHeader runs, because that call may set it
            // back to true.
            m_bMustRevalidate = false;
            long lMaxAgeSecs = ProcessCacheControlHeader(response);
            // This must be set before DetermineLifetime runs, because that method measures Expires
            // against it.
            m_dtResponseGenerated = GetResponseGenerationDate(response);
            m_strETag = response.GetResponseHeaders().GetHeader(HEADER_NAME_ETAG);
            m_strLastModified = response.GetResponseHeaders().GetHeader(HEADER_NAME_LAST_MODIFIED);
            DetermineLifetime(response, lMaxAgeSecs);
            m_response = response;
            m_key = strKey;

            return true;
        }

        //
        // This method follows the "validation model" specified in the HTTP 1.1 specification.
        //
        // Implementation notes:
        // - Note that we DO NOT handle heuristics; the cache time of the entry is clamped to
        // the given minimum and maximum cache times.
        //
        public virtual bool IsFresh(int nMinCacheTime, int nMaxCacheSeconds)
        {
            Logger.Debug("IsFresh() - Min Cache Time = {0} sec; Max Cache Time = {1} sec; Cache header time = {2} sec", nMinCacheTime, nMaxCacheSeconds, m_iEntryValidFor);

            // First we calculate the cache time of the entry
            int nEntryCacheTime = m_iEntryValidFor;

            // If the calculated cache time is less than nMinCacheTime, set it to the nMinCacheTime
            if (nEntryCacheTime < nMinCacheTime)
            {
                nEntryCacheTime = nMinCacheTime;
            }

            // If the calculated cache time is more than nMaxCacheSeconds, set it to the nMaxCacheSeconds
            if (nEntryCacheTime > nMaxCacheSeconds)
            {
                nEntryCacheTime = nMaxCacheSeconds;
            }

            // Come up with the difference between time now and entry generation time
            long lNow = com.dalrilia.openfoundation.util.XPSystem.GetCurrentTimeMilliSec();
            // Whole seconds, truncated; entries younger than one second have a delta of 0.
            int nDelta = (int)((lNow - m_dtEntryGenerated.GetTimeInMilliSeconds()) / 1000);
            Logger.Debug("IsFresh() - Entry generated on {0} and has been cached for {1} sec", m_dtEntryGenerated.ToString(), nDelta);

            // Compare the difference between the cache time and the time when the entry was stored
            // in the cache and return the result.

            return nDelta < nEntryCacheTime;
        }

        /// <summary>
        /// Adds If-Modified-Since and/or If-None-Match when the entry holds those validators. If it
        /// holds neither, the request is left unchanged and a full response follows.
        /// </summary>
        public virtual void PrepareRequest(PTRequest request)
        {
            if (m_strLastModified != null)
            {
                Logger.Debug("PrepareRequest() - Adding header <{0}: {1}> to request for {2}", HEADER_NAME_IF_MODIFIED_SINCE, m_strLastModified, request.GetRequestURL());
                request.GetRequestHeaders().SetHeader(HEADER_NAME_IF_MODIFIED_SINCE, m_strLastModified);
            }

            if (m_strETag != null)
            {
                Logger.Debug("PrepareRequest() - Adding header <{0}: {1}> to request for {2}", HEADER_NAME_IF_NONE_MATCH, m_strETag, request.GetRequestURL());
                request.GetRequestHeaders().SetHeader(HEADER_NAME_IF_NONE_MATCH, m_strETag);
            }
        }

        public virtual int GetEntrySize()
        {
            if (m_response != null)
            {
                return (int)m_response.GetResponseSizeInBytes();
            }
            else
            {
                return 0;
            }
        }

        public virtual void OnContentChange(PTResponse response)
        {
            if (m_cache != null)
            {
                m_cache.NotifyEntrySizeChange(m_key, (int)response.GetResponseSizeInBytes());
            }
        }

        //
        //  Private methods
        //

        // A valid Cache-Control header will look something like this:
        // Cache-Control: max-age=x, must-revalidate, private
        // The syntax of this information is defined by BNF in the specification, but we don't
        // parse it that exactly here.  We just look for substrings.
        // The x in max-age=x tells us that this cached response is only valid for x seconds.
        private long ProcessCacheControlHeader(PTResponse response)
        {
            long rv = -1;

            string strCacheControl = response.GetResponseHeaders().GetHeader(HEADER_NAME_CACHE_CONTROL);
            if (strCacheControl == null)
            {
                return rv;
            }

            Logger.Debug("ProcessCacheControlHeader() - Found <Cache-Control: {0}> header", strCacheControl);
            strCacheControl = com.dalrilia.openfoundation.util.XPStringUtility.ToLowerCase(strCacheControl);

            if (com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strCacheControl, HEADER_VALUE_MUST_REVALIDATE) >= 0 ||
                com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strCacheControl, HEADER_VALUE_PROXY_REVALIDATE) >= 0)
            {
                Logger.Debug("ProcessCacheControlHeader() - Found Must-Revalidate or Proxy-Revalidate directive.");
                m_bMustRevalidate = true;
            }

            string strCacheTime = response.GetResponseHeaders().GetHeaderAttribute(HEADER_NAME_CACHE_CONTROL, HEADER_VALUE_MAX_AGE);
            if (strCacheTime != null)
            {
                rv = com.dalrilia.openfoundation.util.XPConvert.ToInteger(strCacheTime);
            }

            strCacheTime = response.GetResponseHeaders().GetHeaderAttribute(HEADER_NAME_CACHE_CONTROL, HEADER_VALUE_S_MAXAGE);
            if (strCacheTime != null)
            {
                rv = com.dalrilia.openfoundation.util.XPConvert.ToLong(strCacheTime);
            }

            Logger.Debug("ProcessCacheControlHeader() - The maximum age for the response, in seconds, is {0}", rv);
            return rv;
        }

        private com.dalrilia.openfoundation.util.XPDateTime GetResponseGenerationDate(PTResponse response)
        {
            com.dalrilia.openfoundation.util.XPDateTime dtGenerationDate = response.GetResponseHeaders().GetHeaderAsDate(HEADER_NAME_DATE);

            if (dtGenerationDate == null)
            {
                Logger.Debug("GetResponseGenerationDate() - The Date header was not present so the current time is being used instead.");
                dtGenerationDate = new com.dalrilia.openfoundation.util.XPDateTime();
            }

            // The generation date never moves backwards: an older Date header from a later 304
            // keeps the previous date.
            if (dtGenerationDate.Before(m_dtResponseGenerated))
            {
                dtGenerationDate = m_dtResponseGenerated;
            }

            Logger.Debug("GetResponseGenerationDate() - returning [{0}]", dtGenerationDate);
            return dtGenerationDate;
        }

        /// <summary>
        /// Lifetime is max-age (or s-maxage) when present, otherwise Expires minus the generation
        /// date, floored at 0, otherwise 0. The Age header is then subtracted. For example, Expires
        /// 120 s after Date with Age 30 gives 90 seconds.
        /// </summary>
        private void DetermineLifetime(PTResponse response, long lMaxAgeSecs)
        {
            string strAge = response.GetResponseHeaders().GetHeader(HEADER_NAME_AGE);
            long lAge = 0;

            if (strAge != null)
            {
                lAge = com.dalrilia.openfoundation.util.XPConvert.ToLong(strAge);
            }

            // A max-age of 0 counts as present, so Expires is ignored in that case.
            if (lMaxAgeSecs >= 0)
            {
                m_iEntryValidFor = (int)lMaxAgeSecs;
            }
            else
            {
                com.dalrilia.openfoundation.util.XPDateTime dtExpires = response.GetResponseHeaders().GetHeaderAsDate(HEADER_NAME_EXPIRES);

                if (dtExpires == null)
                {
                    m_iEntryValidFor = 0;
                }
                else
                {
                    if (dtExpires.Before(m_dtResponseGenerated))
                    {
                        m_iEntryValidFor = 0;
                    }
                    else
                    {
                        m_iEntryValidFor = (int)((dtExpires.GetTimeInMilliSeconds() - m_dtResponseGenerated.GetTimeInMilliSeconds()) / 1000);
                    }
                }
            }

            // The age the response already had when it was received is subtracted from its
            // lifetime.  The m_iEntryValidFor can now be negative.
            m_iEntryValidFor -= (int)lAge;
            // Resetting the storage time here means every refresh by a 304 restarts the freshness
            // clock used by IsFresh.
            m_dtEntryGenerated = new com.dalrilia.openfoundation.util.XPDateTime();
        }
    }
}
