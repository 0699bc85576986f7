namespace com.dalrilia.openkernel.impl.openhttp.core
{
    /** 
    * A cache of HTTP responses, following the RFC 2616 caching model.
    *
    * Supports Validation of stale entries.
    *
    */
    public class PTHttpCache : PTOpenHttpBaseObject
    {
        /// <summary>
        /// Cache modes returned by GetCacheMode. They are only compared with each other, and Insert
        /// treats any value other than PUBLIC or PRIVATE like NO_CACHE.
        /// </summary>
        private const int PRIVATE = -1;
        private const int NO_CACHE = 0;
        private const int PUBLIC = 1;

        /// <summary>
        /// One store holds both public and private entries, told apart only by the prefix
        /// GenerateKey puts on each key. Every value read back is cast to PTHttpCacheEntry.
        /// </summary>
        private com.dalrilia.openkernel.cache.IOKCache m_cache;

        public PTHttpCache(PTOpenHttpService service, com.dalrilia.openkernel.cache.IOKCache cacheInstance)
            : base(service, "OpenKernel.OpenHttp.Cache")
        {
            m_cache = cacheInstance;
        }

        /// <summary>
        /// IsFresh clamps the entry's own lifetime between nMinCacheTime and nMaxCacheTimeSecs. For
        /// example, if the headers give 30 seconds, the minimum is 60 and the maximum is 3600, the
        /// entry stays fresh for 60 seconds after it was stored or last revalidated.
        /// </summary>
        public virtual PTResponse Lookup(string strPublicCacheKey, string strPrivateCacheKey, int nMinCacheTime,
                                 int nMaxCacheTimeSecs, PTRequest request, bool bReturnStaleResponses)
        {
            PTHttpCacheEntry rv = null;
            // Both keys come from the same request URL, so a response stored in either mode for
            // this URL can be found here.
            string strRealPublicKey = GenerateKey(true, strPublicCacheKey, request.GetRequestURL());
            string strRealPrivateKey = GenerateKey(false, strPrivateCacheKey, request.GetRequestURL());

            Logger.Debug("Lookup() - Looking up response with Public Key <{0}> and Private Key <{1}> for {2}",
                         strRealPublicKey, strRealPrivateKey, request.GetRequestURL());

            // PickNewerOne may erase the private entry as a side effect when both copies exist and
            // the public one wins.
            rv = PickNewerOne(strRealPublicKey, strRealPrivateKey);

            if (rv != null)
            {
                // Staleness is measured from when the entry was created or last revalidated, not
                // from the response's Date header.
                if (rv.IsFresh(nMinCacheTime, nMaxCacheTimeSecs) == false)
                {
                    // With stale responses allowed, the request is left without conditional
                    // headers and the stale response is returned as it is.
                    if (bReturnStaleResponses == true)
                    {
                        Logger.Debug("Lookup() - The cached response was stale, but it is being returned because the bUseStale parameter was true.");
                    }
                    else
                    {
                        Logger.Debug("Lookup() - The cached response was stale so it cannot be used. Preparing validation request.");
                        // Copies If-Modified-Since and If-None-Match from the stale entry onto the
                        // caller's request, which makes it a conditional request. A 304 reply to
                        // it lets Insert renew this entry, which stays in the cache meanwhile.
                        rv.PrepareRequest(request);
                        rv = null;
                    }
                }
            }

            if (rv == null)
            {
                Logger.Debug("Lookup() - Not returning a cached response.");
                return null;
            }
            else
            {
                Logger.Debug("Lookup() - Returning a cached response.");
                return rv.GetResponse();
            }
        }

        /// <summary>
        /// Returns the response to use: the newly stored response, or the cached response renewed
        /// by a 304. It returns null when nothing was stored, including a 304 that has no cached
        /// original.
        /// </summary>
        public virtual PTResponse Insert(string strPublicCacheKey, string strPrivateCacheKey, PTResponse response)
        {
            string strRealCacheKey;
            int nMode = GetCacheMode(response);
            switch (nMode)
            {
                case PUBLIC:
                    strRealCacheKey = GenerateKey(true, strPublicCacheKey, response.GetUrl());
                    break;

                case PRIVATE:
                    strRealCacheKey = GenerateKey(false, strPrivateCacheKey, response.GetUrl());
                    break;

                default:
                case NO_CACHE:
                    Logger.Debug("Insert() - Response is not cachable for {0}", response.GetUrl().ToString());
                    return null;
            }

            Logger.Debug("Insert() - Response will be cached using cache key {0}", strRealCacheKey);

            // Looked up for every response but used only by the 304 branch. Other responses go
            // straight to DoInsert under this key.
            PTHttpCacheEntry cacheEntry = (PTHttpCacheEntry)(m_cache.Find(strRealCacheKey));
            int nResponseCode = response.GetResponseCode();
            if (nResponseCode == 304)
            {
                if (cacheEntry == null)
                {
                    // A 304 marked private is first looked up under the private key. Its original
                    // may have been stored publicly, because the earlier response carried no
                    // private directive.
                    if (GetCacheMode(response) == PRIVATE)
                    {
                        // The response being inserted can be a 304 Not Modified response to a 
                        // public validated cached response.  If we do not find a resource to back this
                        // 304 Not Modified response in the private cache, go look for it in the public
                        // cache.  If is sitting there, then we then insert the cached response into
                        // the private cache, and then update the entry.

                        Logger.Debug("Insert() - Found a 304 (Not Modified) response that is marked as private cache only, but the private cache contains no entry for the original response. This can mean that the original response should be in the public cache.");
                        string strPublicKey = GenerateKey(true, strPublicCacheKey, response.GetUrl());
                        PTHttpCacheEntry pubOriginal = (PTHttpCacheEntry)(m_cache.Find(strPublicKey));

                        if (pubOriginal != null)
                        {
                            Logger.Debug("Insert() - Found a public cache entry for the original response that this 304 (Not Modified) response refers to. We will go ahead and copy it to the private cache.");
                            // Builds a new private entry from the public response, so its
                            // lifetime, ETag and Last-Modified come from the original headers
                            // before the 304 is applied. The public entry is left in place.
                            DoInsert(strRealCacheKey, pubOriginal.GetResponse());
                            cacheEntry = (PTHttpCacheEntry)(m_cache.Find(strRealCacheKey));
                            // Applies the 304's Date, Last-Modified and Cache-Control to the
                            // private copy and resets its creation time. Because it was created
                            // after the public entry, PickNewerOne can prefer it on later lookups.
                            cacheEntry.ExtendValidity(response);
                            Logger.Debug("Insert() - We copied the public cache entry to the private cache, and then updated the cache timestamp of the private cache entry. We will now return this entry, enjoy.");
                            return cacheEntry.GetResponse();
                        }
                        else
                        {
                            Logger.Debug("Insert() - Corresponding cache entry was not found in the public cache for the 304 (Not Modified) response.  Will not insert 304 (Not Modified) response into the cache.");
                            return null;
                        }
                    }
                    else
                    {
                        Logger.Debug("Insert() - Corresponding cache entry was not found for the 304 (Not Modified) response.  Will not insert 304 (Not Modified) response into the cache.");
                        return null;
                    }
                }
                else
                {
                    Logger.Debug("Insert() - Updating cache entry based on the 304 (Not Modified) response");
                    // The 304 itself is never stored. The existing entry keeps its body and ETag,
                    // and only its lifetime and timestamps are renewed.
                    cacheEntry.ExtendValidity(response);
                    return cacheEntry.GetResponse();
                }
            }
            // Only 200 and 206 responses get here, because IsCachable rejects every other code
            // except 304, which is handled above.
            return DoInsert(strRealCacheKey, response);
        }

        /// <summary>
        /// A cache entry calls this when its response content changes, passing the key it was
        /// stored under, so the store records the new byte size for that key.
        /// </summary>
        public virtual void NotifyEntrySizeChange(string key, int nNewSizeInBytes)
        {
            Logger.Debug("Updating size of cache entry with key {0} to size {1} bytes.", key, nNewSizeInBytes);
            m_cache.NotifyEntrySizeChanged(key, nNewSizeInBytes);
        }

        //
        //  Private methods
        //
        private PTResponse DoInsert(string strCacheKey, PTResponse response)
        {
            // A new entry is built on every call rather than updating an existing one. For a 304,
            // Initialize returns false, so this method returns null without touching the store.
            PTHttpCacheEntry newEntry = new PTHttpCacheEntry(GetParentService(), this);

            if (newEntry.Initialize(response, strCacheKey) == true)
            {
                Logger.Debug("DoInsert() - Inserting/Updating response with key <{0}> for URL {1}", strCacheKey, response.GetUrl());
                // The size handed to the store is the response size in bytes, cast to int.
                m_cache.InsertNew(strCacheKey, newEntry, (int)response.GetResponseSizeInBytes());
            }
            else
            {
                return null;
            }

            return newEntry.GetResponse();
        }

        /// <summary>
        /// Joins the marker, then the signature if there is one, then the URL text, with no
        /// separators. For example, signature S1 and URL text U give "Private S1U" in private mode,
        /// and a null signature in public mode gives "Public U".
        /// </summary>
        private string GenerateKey(bool bPubliclyCached, string strSignature,
                                   com.dalrilia.openkernel.http.IOKUrl url)
        {
            string strRealKey;

            // The marker of Public or Private gets prepended to the key so that
            // the same URL can be cached differently for publicly and privately cached resources.
            if (bPubliclyCached == true)
            {
                strRealKey = "Public ";
            }
            else
            {
                strRealKey = "Private ";
            }

            //
            // The strSignature is passed to this method only for sessions.  This is hopefully
            // unique for every session.
            //
            if (strSignature != null)
            {
                strRealKey += strSignature;
            }

            string strUrl = url.ToString();
            strRealKey += strUrl;
            return strRealKey;
        }

        /// <summary>
        /// Cacheable responses are 200 and 206 responses with no MIME type or one that contains
        /// text/ anywhere, plus every 304. For example, text/html passes and image/png is rejected.
        /// </summary>
        private bool IsCachable(PTResponse response)
        {
            int nResponseCode = response.GetResponseCode();

            switch (nResponseCode)
            {
                case 200:
                case 206:
                    string strMimeType = response.GetResponseHeaders().GetMimeType();

                    // Only responses without a MIME type or with a textual
                    // MIME type are cached.
                    if (strMimeType == null || com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strMimeType, "text/") >= 0)
                    {
                        Logger.Debug("Response with code <{0}> and content-type <{1}> is cachable.", nResponseCode, strMimeType);
                        return true;
                    }
                    else
                    {
                        Logger.Debug("Binary response is <{0}> with content-type <{1}> is not cachable.", nResponseCode, strMimeType);
                        return false;
                    }

                // A 304 is accepted here so that Insert can use it to revalidate an existing
                // entry. DoInsert never stores it.
                case 304:
                    Logger.Debug("Response with code 304 is cachable.");
                    return true;

                default:
                    Logger.Debug("Response with HTTP code <{0} - {1}> is not cachable.", nResponseCode, response.GetResponseHeaders().GetStatusString());
                    return false;
            }
        }

        private int GetCacheMode(PTResponse response)
        {
            if (IsCachable(response) == false)
            {
                return NO_CACHE;
            }

            int rv = PUBLIC;

            string strCacheControl = response.GetResponseHeaders().GetHeader("Cache-Control");
            int nIndex;
            if (strCacheControl != null)
            {
                strCacheControl = com.dalrilia.openfoundation.util.XPStringUtility.ToLowerCase(strCacheControl);

                nIndex = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strCacheControl, "private");
                if (nIndex >= 0)
                {
                    Logger.Debug("GetCacheMode() - Found <Cache-Control: private> header.");
                    rv = PRIVATE;
                }

                nIndex = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strCacheControl, "no-cache");
                if (nIndex >= 0 && response.GetResponseCode() != 304)
                {
                    Logger.Debug("GetCacheMode() - Found <Cache-Control: no-cache> header.");
                    return NO_CACHE;
                }
            }
            else
            {
                Logger.Debug("GetCacheMode() - No Cache-Control header present.");
            }

            string strPragma = response.GetResponseHeaders().GetHeader("Pragma");
            if (strPragma != null)
            {
                strPragma = com.dalrilia.openfoundation.util.XPStringUtility.ToLowerCase(strPragma);
                nIndex = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(strPragma, "no-cache");
                if (nIndex >= 0)
                {
                    Logger.Debug("GetCacheMode() - Found <Pragma: no-cache> header.");
                    return NO_CACHE;
                }
            }

            return rv;
        }

        /**
         * Find the entries in the cache associated with the public and the private cache keys.
         * Where both exist, return the newer one; where one of them is null, return the other, and where both are null return null.
         */
        private PTHttpCacheEntry PickNewerOne(string strRealPublicKey, string strRealPrivateKey)
        {
            PTHttpCacheEntry rv = null;
            PTHttpCacheEntry pubOne = (PTHttpCacheEntry)(m_cache.Find(strRealPublicKey));
            PTHttpCacheEntry privOne = (PTHttpCacheEntry)(m_cache.Find(strRealPrivateKey));

            if (pubOne == null && privOne == null)
            {
                Logger.Debug("Lookup() - Could not find an entry in the cache.");
            }
            else if (pubOne != null && privOne != null)
            {
                Logger.Debug("Lookup() - Found entry in both private and public caches.");

                // Unless the private entry's creation time comes after the public one's, the
                // public entry is returned and the private one is erased. A later lookup then
                // finds only the public copy.
                if (privOne.GetDateGenerated().After(pubOne.GetDateGenerated()))
                {
                    Logger.Debug("Lookup() - Using privately cached response because it is newer than the public one.");
                    rv = privOne;
                }
                else
                {
                    Logger.Debug("Lookup() - Using publicly cached response because it is newer than the private one.");
                    rv = pubOne;
                    // When the public entry wins over an existing private one, the older private
                    // entry is removed from the cache.
                    m_cache.Erase(privOne.m_key);
                }
            }
            else if (pubOne != null)
            {
                Logger.Debug("Lookup() - Found a publicly cached response.");
                rv = pubOne;
            }
            else //privOne != null
            {
                Logger.Debug("Lookup() - Found a privately cached response.");
                rv = privOne;
            }

            return rv;
        }
    }
}
