using System;
using System.Diagnostics;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.log;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.cache
{
	/// <summary>LRU-capable Cache - can outperform the ordinary cache in the face of heavily contended
	/// writes, BUT has added book keeping overhead
	/// 
	/// This version uses multiple LRU data structures, one for each version of the cache (get, getString ...)
	/// this means the book keeping time for LRU is appx .04 ms on the getNoHashing invocation of the standard cache
	/// with LRU disablee, the test now runs .01 slower than the standard cache, which is better than the .025 MS with single
	/// LRU.
	/// 
	/// </summary>
	public class Cache : IOKCache
    {
        /// <summary>
        /// Logger component name; the constructor resolves the logger under this name.
        /// </summary>
        public const String LOG_COMPONENT_CACHE = "OpenKernel.Cache";
		/// <summary> Creates a new Cache - its max number of entries is set at size, and it is expected that
		/// over time it will fill up to 75% of its size, which will be the buckets (array entries) available
		/// for entry links.</summary>
		/// <param name="Size">Maximum number of entries
		/// </param>
		/// <param name="Name">a friendly name for the cache instance
		/// </param>
		/// <param name="SizeinByte">Maximum size(in bytes) of the cache.  0 to not use this and rely just on Size.
		/// </param>
		/// <param name="DisableLRU"> Disable LRU feature of the cache
		/// </param>
        /// <exception cref="com.dalrilia.openfoundation.util.XPException">
        /// </exception>
        public Cache(int Size, int SizeInBytes, System.String Name, bool DisableLRU, CachingService parent)
		{
			// The constructor allocates buckets sized from Size, so every instance costs memory at
			// once, even while empty.
			int i;

			// Size is both the item limit and the base for the bucket count; zero would give zero
			// buckets and a divide by zero in hashToIndex.
			if (!(Size > 0))
			{
                throw new XPException("Cache size <= 0");
			}
            m_factory = parent;
            // The parent must already have a working log service; a null parent fails here with no
            // cache built.
            m_logger = parent.GetLogService().GetLogger(parent.GetLogService().GetComponent(LOG_COMPONENT_CACHE), GetType());

			m_maxSize = Size;
			// Zero is meant to turn off the byte limit, yet InsertNew compares m_numBytes >
			// m_maxSizeInBytes without testing for zero, so any positive byte total then triggers
			// a CleanMap.
			m_maxSizeInBytes = SizeInBytes;
			m_numItems = 0;
			m_numBytes = 0;

			m_BookKeepingLock = new object();
			m_CacheName = Name;
			
			m_LoadFactor = 1.33f;
			// Buckets are about a third more than the item limit, so a full cache averages under
			// one entry per chain; for Size 1000 the count is 1330.
			m_numBuckets = (int) (Size * m_LoadFactor);
			
			// array of Entry(s) MANAGED BY LOCKING ON A DIFFERENT bookkeeping LOCK
			m_table = new HashEntry[m_numBuckets];
			// One lock object per bucket, so writers on different chains do not block each other.
			m_locks = new object[m_numBuckets];
			
			// MANAGED BY ANOTHER LOCK (Nugry programming) OK
			for (i = 0; i < m_numBuckets; i++)
				m_locks[i] = new object();
			
			// this always needs to be at _most_ the smallest value of any of the entries in
			// the table, so no need to worry about locking here really
			m_SoonestExpire = XPSystem.GetCurrentTimeMilliSec();
			// LRU state is built only when enabled; when disabled m_LRUlock, m_LRUHead and
			// m_LRUTail stay null, so every LRU helper call must stay behind an m_LRUIsActive
			// check.
			m_LRUIsActive = !DisableLRU;
			if(m_LRUIsActive)
			{
                m_LRUlock = new object();

				// Head and tail are sentinels with null entries, so inserts and unlinks never have
				// to special-case an empty list; the list is empty when Head.next is Tail.
				m_LRUHead = new LRUItem(null);
				m_LRUHead.next = m_LRUTail = new LRUItem(null);
				m_LRUTail.previous = m_LRUHead;
            }
        }

        /** Gets an item from the cache

        *  @param originalKey: the key for the item
        *  @return the item corresponding to the key, or null if none is found
        *
        * this version marks the item as "read"
        * @param orignalKey
        * @return
        * @throws XPException
        */
		public virtual System.Object Find(int originalKey)
		{
            return Find((object)originalKey);
		}

        public virtual System.Object Find(System.String originalKey)
		{
            return Find((object)originalKey);
        }

        /// <summary>
        /// The read path takes no bucket lock and walks the chain while writers may relink it, so a
        /// concurrent erase or insert can make a lookup miss; statistics are updated without
        /// synchronization.
        /// </summary>
        private System.Object Find(System.Object originalKey)
        {
            try
            {
                System.Object key = mapKeytoInternalKey(originalKey);
                var hash = key.GetHashCode();
                var keyFound = false; 
                
                long curtime = XPSystem.GetCurrentTimeMilliSec();
			
                System.Object returnValue = null;
			
                // Int and string keys share one table; a boxed int and a string never compare
                // equal, so the same digits in each form are separate entries.
                int index = hashToIndex(hash, m_numBuckets);
			
                // Stats
                m_numSearches++;
			
                var e = m_table[index];
			
                while (e != null)
                {
                    if (e.hash == hash && key.Equals(e.key))
                    {
                        keyFound = true;

                        // An expired entry counts as found but returns null; it stays in the table
                        // until CleanMap or Erase removes it.
                        if (e.expireTime <= curtime)
                            break;
				
                        returnValue = e.value;


                        if (m_LRUIsActive)
                            lruMarkAccess(e.item);

                        break;
                    }
                    e = e.next;
                }
			
                // not found, get out
                if (!keyFound)
                    return null;

                // might return null if it has expired
                if (returnValue == null) 
                {
                    // do not OR the keyfound - that is covered in the if above
                }
                else
                {

                    // it's got to be here or else waiting for lock isn't going to help much     
                    // not synchronized, but short of any atomic reads...
                    m_numHits++; // 
                }
			
                return returnValue;
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }
		
		/** Erases an item from the cache
		
		*  @param originalKey: the key to the item
		
		*  @return true if the item was successfully erased
		*
		 * erase by either intKey or string key (overloaded)
		 * @param originalKey
		 * @return
		 * @throws XPException
		 */
        public virtual bool Erase(int originalKey)
        {
            return Erase((object)originalKey);
        }

        public virtual bool Erase(System.String originalKey)
        {
            return Erase((object)originalKey);
        }
		
        /// <summary>
        /// Returns false both when the key is absent and when it was present but expired; in both
        /// cases the entry is gone afterwards.
        /// </summary>
        private bool Erase(System.Object originalKey)
		{
            try
            {
                System.Object key = mapKeytoInternalKey(originalKey);
                var hash = key.GetHashCode();
                var keyFound = false;
                bool wasValid = true;
			
                var curtime = XPSystem.GetCurrentTimeMilliSec();
			
                HashEntry e, pred;
			
                int index;
                
                var thisLock = indexToLock(index = hashToIndex(hash, m_numBuckets));
			
                // Unlinking happens under the bucket lock; the counters are updated afterwards
                // under the bookkeeping lock, so each lock is held alone here.
                lock (m_locks[thisLock])
                {
                    e = m_table[index];
                    pred = null;
                    while (e != null)
                    {
                        if (e.hash == hash && key.Equals(e.key))
                        {
                            keyFound = true;
                            wasValid = e.expireTime > curtime;

                            if (pred != null)
                                pred.next = e.next;
                            else
                                m_table[index] = e.next;

                            if (m_LRUIsActive)
                                lruRemove(e.item);
                            break;
                        }
                        pred = e;
                        e = e.next;
                    }
                }
			
                if (!keyFound)
                    return false;

                lock (m_BookKeepingLock)
                {
                    // If the erased entry held the soonest expiry, the bound is pulled back to
                    // now; the next CleanMap then runs a full scan and finds the true minimum
                    // again.
                    if (m_SoonestExpire == e.expireTime && e.expireTime != long.MaxValue)
                    {
                        m_SoonestExpire = curtime;
                    }
                    m_numItems--; // count of entries in the cache
                    m_numDeletes++;
                    // What if sizeof goes negative
                    m_numBytes -= e.sizeInBytes;
                }
			
                return wasValid;
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }
		
		
		/** Inserts a new item into the cache with a default positive
		*  KeyHashValue function.
		*
		*  @param key: the key of the item; must be a unique ID for the item in the cache
		*  @param value: the value of the item being add to the cache
		*
		*  based on its hashcode
		*  @throws XPException
		*/
		public virtual void InsertNew(int key, System.Object value)
		{
            try
            {
                // overwrite an "old" value
                InsertNew(key, value, 0, long.MaxValue, true);
			}
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }


        /**
         * insert a new item into hte cache with specified hashcode and overwrite behavior
         * @param key
         * @param value
         * @param overwrite
         * @throws XPException
         */
        public virtual void InsertNew(int key, System.Object value, bool overwrite)
        {
            try
            {
                InsertNew(key, value, 0, long.MaxValue, overwrite);
			}
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        /**
         * insert a new item into the cache with a custom TTL
         * @param key
         * @param value
         * @param TTLms
         * @throws XPException
         */
        public virtual void InsertNew(int key, System.Object value, long TTLms)
        {
            try
            {
                InsertNew(key, value, 0, TTLms, true);
			}
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }




		/** Inserts a new item into the cache with a custom KeyHashValue function
		
		*  @param key: the key of the item; must be a unique ID for the item in the cache
		*  @param value: the value of the item being add to the cache
		
		

		* @param TTLms: the amount of time the item should be expected to be live, in milisec - after this
		* time has elapsed the item's value will not be returned and the returned value will be null.

		 * with a custom hashcode
		 * @param originalKey
		 * @param value
		 * @param TTLms
		 * @param overwrite
		 * @throws XPException
		 */
        public virtual void InsertNew(int originalKey, System.Object value, long TTLms, bool overwrite)
        {
            try
            {
                InsertNew(originalKey, value, 0, TTLms, overwrite);
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        public virtual void InsertNew(System.String key, System.Object value)
        {
            try
            {
                InsertNew(key, value, 0, long.MaxValue, true);
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        public virtual void InsertNew(System.String key, System.Object value, bool overwrite)
        {
            try
            {
                InsertNew(key, value, 0, long.MaxValue, overwrite);
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        public virtual void InsertNew(System.String key, System.Object value, long TTLms)
        {
            try
            {
                InsertNew(key, value, 0, TTLms, true);
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        public virtual void InsertNew(System.String originalKey, System.Object value, long TTLms, bool overwrite)
        {
            try
            {
                InsertNew(originalKey, value, 0, TTLms, overwrite);
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }
		
		/** Inserts a new item into the cache with a custom KeyHashValue function
		
		*  @param key: the key of the item; must be a unique ID for the item in the cache
		*  @param value: the value of the item being add to the cache
		
		*  @param TTLms: the amount of time the item should be expected to be live, in milisec - after this
		*  time has elapsed the item's value will not be returned and the returned value will be null.
		*/
        private void InsertNew(object originalKey, object value, int sizeOfValueInBytes, long TTLms, bool overwrite)
		{
			bool EntryUsed = true;
			LRUItem LRUItem = null;
            try
            {
                object key = mapKeytoInternalKey(originalKey);
                var hash = key.GetHashCode();

                HashEntry e = null;

                var current_time = XPSystem.GetCurrentTimeMilliSec();
                    
                // long.MaxValue means never expires; any other TTL is added to now, so a huge TTL
                // can overflow to a negative expiry that counts as already expired.
                long expire = TTLms == long.MaxValue ? long.MaxValue : (long) (current_time + TTLms);
			

                int index;
			
                var thisLock = indexToLock(index = hashToIndex(hash, m_numBuckets));
                int sizeDiff = 0;

                lock (m_locks[thisLock])
                {
                    e = m_table[index];
                    while (e != null)
                    {
                        if (e.hash == hash && key.Equals(e.key))
                        {
                            if (overwrite == true)
                            {
                                sizeDiff -= e.sizeInBytes;
                                // Negative sizes are stored as zero, so the byte total can never
                                // be lowered by a bogus size; the same clamp applies in the
                                // HashEntry constructor.
                                e.sizeInBytes = sizeOfValueInBytes < 0 ? 0 : sizeOfValueInBytes;
                                e.value = value;
                                e.expireTime = expire;
                                sizeDiff += e.sizeInBytes;
                            }

                            if (m_LRUIsActive)
                                lruMarkAccess(e.item);

                            EntryUsed = false;
                            break;
                        }
                        e = e.next;
                    }
                
                    if (EntryUsed)
                    {
                        // New entries go at the head of the chain, so a lookup finds the newest
                        // entry first.
                        e = new HashEntry(hash, key, value, sizeOfValueInBytes, m_table[index], expire);

                        if (m_LRUIsActive)
                        {
                            LRUItem = e.item = new LRUItem(e);
                            // A new entry also goes to the LRU front, making it the last to be
                            // evicted.
                            lruInsertAtFront(LRUItem);
                        }

                        m_table[index] = e;
                    }
                }

                if (EntryUsed)
                {
                    lock (m_BookKeepingLock)
                    {
                        // Keeps m_SoonestExpire at or below every live expiry, so CleanMap can
                        // skip the table scan while now is still earlier than this value.
                        if (expire < m_SoonestExpire)
                        {
                            m_SoonestExpire = expire;
                        }
                        m_numInserts++;
                        m_numItems++;

                        m_numBytes += e.sizeInBytes;

                        // cleanmap will likely remove things from LRU that aren't in the cache
                        if ((m_numItems >= m_maxSize) || (m_numBytes > m_maxSizeInBytes))
                            CleanMap(current_time, true, false);

                    }
                }
                else
                {
                    // didn't insert an entry, need to udpdate the sizebytes if overwrote
                    if (overwrite)
                    {
                        lock (m_BookKeepingLock)
                        {
                            // An overwrite applies only the size difference; for 100 bytes
                            // replaced by 40, sizeDiff is -60.
                            m_numBytes += sizeDiff;
                            if (expire < m_SoonestExpire)
                            {
                                m_SoonestExpire = expire;
                            }
                        }
                    }
                }
                			
            }
            catch(System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }
		
		// returns the internal representation of the key actually used to map to the hashentry.  In this case it doesn't map at all
		// but naive clients don't have to know that otherwise
		private static object mapKeytoInternalKey(System.Object originalKey)
		{
			return originalKey;
		}
		
		/// <summary> the actual meat of the cache, this does what is actually supposed to happen when a cache is "cleaned"
		/// whether it be garbage collected, removed old enties, etc ... 
		/// </summary>
		public virtual void  CleanMap(long currentTime, bool removeLRU, bool agressiveCleanup)
		{
            int counter = 0;

            // The full scan runs only when forced or when some entry may have expired, so most
            // inserts avoid walking every bucket.
            if (agressiveCleanup || currentTime > m_SoonestExpire)
            {
                lock (m_BookKeepingLock)
                {
                    HashEntry tmpe;
                    int tmpl;
                    int longestChain;
					
                    // The bound is reset and rebuilt from the entries that survive; an empty table
                    // leaves long.MaxValue, so no scan runs until an expiring entry is added.
                    m_SoonestExpire = long.MaxValue;

                    tmpl = 0;
                    longestChain = 0;

                    for (int tmpI = 0; tmpI < m_numBuckets; tmpI++)
                    {
                        // Lock order is bookkeeping then bucket; any other path that holds a
                        // bucket lock and then asks for the bookkeeping lock could deadlock
                        // against this scan.
                        lock (m_locks[indexToLock(tmpI)])
                        {
                            tmpe = m_table[tmpI];
                            HashEntry pred = null;
                            int thisTmpL = 0;

                            while (tmpe != null)
                            {
                                if (tmpe.expireTime <= currentTime)
                                {
                                    counter++;
                                    if (pred != null)
                                    {
                                        pred.next = tmpe.next;
                                    }
                                    else
                                    {
                                        m_table[tmpI] = tmpe.next;
                                    }

                                    if (m_LRUIsActive)
                                    {
                                        lruRemove(tmpe.item);
                                    }

                                    m_numItems--;
                                    m_numBytes -= tmpe.sizeInBytes;
                                    // pred is not moved when an entry is removed, so a run of
                                    // removed neighbours unlinks correctly.
                                    tmpe = tmpe.next;
                                }
                                else
                                {
                                    if (tmpe.expireTime < m_SoonestExpire)
                                    {
                                        m_SoonestExpire = tmpe.expireTime;
                                    }
                                    pred = tmpe;
                                    tmpe = tmpe.next;
                                    thisTmpL++;
                                    tmpl++;
                                    if (thisTmpL > longestChain)
                                    {
                                        longestChain = thisTmpL;
                                    }
                                }
                            }
                        } 
                    } //for
                } //lock
            }

            // this is outside of the above lock m_BookKeeping since it locks other variables first, which will
            // cause a deadlock
            lock(m_BookKeepingLock)
            {
                // Evicts from the LRU tail until both limits hold. With LRU off, nothing is
                // evicted, so the cache can grow past Size. The byte limit applies only when
                // m_maxSizeInBytes is positive.
                while ((removeLRU && ((m_numItems > m_maxSize) || ((m_maxSizeInBytes > 0) && (m_numBytes > m_maxSizeInBytes)))) && m_LRUIsActive) 
                {
                    // The loop is entered only when m_numItems exceeds m_maxSize, or when the byte
                    // limit is on and exceeded.
                    LRUItem lruItem = lruGetLast();
				
                    HashEntry e = lruItem.entry;
				
                    // remove this hash entry from the LRU
				
                    int index;
                    var tmpno = indexToLock(index = hashToIndex(e.hash, m_numBuckets));
                    counter++;
                    lock(m_locks[tmpno])
                    {
                        HashEntry pred = null;
					
                        // Remove from the hashentry structure
                        var tmpe = m_table[index];
                        while (tmpe != null)
                        {
                            if (tmpe == e)
                            {
                                // Evicting the entry with the soonest expiry pulls the bound back
                                // to now, as in Erase.
                                if (m_SoonestExpire == tmpe.expireTime && tmpe.expireTime != long.MaxValue)
                                {
                                    m_SoonestExpire = currentTime;
                                }
                                if (pred != null)
                                {
                                    pred.next = tmpe.next;
                                }
                                else
                                {
                                    m_table[index] = tmpe.next;
                                }
						
                                lruRemove(tmpe.item);
						
                                m_numItems--;
                                m_numBytes -= tmpe.sizeInBytes;
                            }
                            // The walk goes on after the match, so pred moves onto the removed
                            // node; this is harmless only because a node appears at most once per
                            // chain.
                            pred = tmpe;
                            tmpe = tmpe.next;
                        }
                    }
                }
            }
			
            // counter covers both expired removals and LRU evictions.
            m_logger.Debug("Cache cleanup removed {0} items from Cache '" + m_CacheName + "'" , counter);
			
            LogCacheStats();
        }
		
		private void  LogCacheStats()
		{
            m_logger.Debug("Cache '" + m_CacheName + "' contains {0} items ", m_numItems);
            m_logger.Debug("Cache '" + m_CacheName + "' max items is {0} ", m_maxSize);
            m_logger.Debug("Cache '" + m_CacheName + "' current bytes is {0} ", m_numBytes);
            m_logger.Debug("Cache '" + m_CacheName + "' max bytes is {0} ", m_maxSizeInBytes);
            m_logger.Debug("Cache '" + m_CacheName + "' LRU_Enabled is {0} ", m_LRUIsActive);
		}

		
		/// <summary> Gets the maximum number of items for which room is or has
		/// been allocated for in the cache.<P>
		/// 
		/// Note that this number does not
		/// include elements that have been erased but not yet garbage collected.
		/// 
		/// </summary>
		
		public virtual int GetMaxSize()
		{
			return m_maxSize;
		}
		
		/// <summary> Get the number of items in the cache - not including
		/// expired or otherwise not counted elements
		/// </summary>		
		
		public virtual int GetSize()
		{
            try
            {
                long current_time = XPSystem.GetCurrentTimeMilliSec();

                // Clears expired entries first, so the count leaves out items that have already
                // expired; removeLRU is false, so this call never evicts.
                CleanMap(current_time, false, false);

                return m_numItems;
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }
		
		/// <summary> clear the content of a cache
		/// </summary>
		
		public virtual void  Clear()
		{
            try
            {
                // long.MaxValue as the current time makes every entry count as expired, including
                // those with no expiry, since their expireTime equals it and the test is <=.
                CleanMap(long.MaxValue, false, true);
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }
		
		/// <summary> determine whether LRU is active or not
		/// </summary>
		
		public virtual bool IsLRUEnabled()
		{
			return this.m_LRUIsActive;
		}


		// Custom container-level functions

		/// <summary> Create a copy of the cache with a different size
		/// </summary>
		
		public virtual IOKCache GetResized(int newSize)
		{
            // Builds a new cache with the same name and LRU setting and copies only live entries
            // into it, giving each its remaining TTL. Byte sizes are not copied, so the new cache
            // counts zero bytes. The source cache is left unchanged.
            try
            {
                long curtime = XPSystem.GetCurrentTimeMilliSec();
                
                Cache tmpc = (Cache) m_factory.CreateCache(newSize, m_CacheName, !this.m_LRUIsActive);
                
                // populate it
                lock (m_BookKeepingLock)
                {
                    for (int tmpI = 0; tmpI < m_numBuckets; tmpI++)
                    {
                        lock (m_locks[indexToLock(tmpI)])
                        {
                            HashEntry tmpe = m_table[tmpI];
                            while (tmpe != null)
                            {
                                if (tmpe.expireTime > curtime)
                                {
                                    // overwrite is false, and each key appears only once in the
                                    // source, so the copy has no duplicates. If newSize is
                                    // smaller, the new cache's own eviction trims it as entries
                                    // arrive.
                                    tmpc.InsertNew(tmpe.key, tmpe.value, 0, tmpe.expireTime == long.MaxValue ? long.MaxValue : tmpe.expireTime - curtime, false);
                                }
                                tmpe = tmpe.next;
                            }
                        } 
                    }
                }

                return tmpc;
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        /// <summary> Get max number of bytes in cache
		/// </summary>
		
		public virtual int GetMaxSizeInBytes()
		{
            try
            {
                return m_maxSizeInBytes;
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }
		
		/// <summary> Get number of bytes in cache.
		/// </summary>
		
		public virtual int GetSizeInBytes()
		{
            try
            {
                return m_numBytes;
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }



        /// <summary> Inserts a new item into the cache with specified size in bytes
        /// </summary>
		
        public virtual void InsertNew(int key, System.Object value, int size)
		{
            try
            {
                InsertNew(key, value, size, long.MaxValue, true);
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }
		
		/// <summary> Inserts a new item into the cache with specified size in bytes
		/// </summary>
		
        public virtual void InsertNew(System.String key, System.Object value, int size)
		{
            try
            {
                InsertNew(key, value, size, long.MaxValue, true);
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        /// <summary> Updates the recorded size in bytes of an existing entry
		/// </summary>

        public virtual void NotifyEntrySizeChanged(System.String originalKey, int nNewSizeInBytes)
        {
            try
            {
                object key = mapKeytoInternalKey(originalKey);
                var hash = key.GetHashCode();
                var keyFound = false;

                long currentTime = XPSystem.GetCurrentTimeMilliSec();

                int index;

                int thisLock = indexToLock(index = hashToIndex(hash, m_numBuckets));
                int sizeDiff = 0;

                lock (m_locks[thisLock])
                {
                    HashEntry e = m_table[index];
                    while (e != null)
                    {
                        if (e.hash == hash && key.Equals(e.key))
                        {
                            keyFound = true;

                            sizeDiff = nNewSizeInBytes - e.sizeInBytes;

                            e.sizeInBytes = nNewSizeInBytes;

                            if (m_LRUIsActive)
                                lruMarkAccess(e.item);

                            break;
                        }
                        e = e.next;
                    }
                }

                if (keyFound)
                {
                    lock (m_BookKeepingLock)
                    {
                        m_numBytes += sizeDiff;

                        // cleanmap will likely remove things from LRU that aren't in the cache
                        if (m_numBytes >= m_maxSizeInBytes)
                            CleanMap(currentTime, true, false);
                    }
                }
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }

        }


		
		/// <summary>Maps a hashcode to a number from 0 - (total-1) total represents the number
		/// of buckets that the storage space is divided into. 
		/// </summary>
		private static int hashToIndex(int hash, int total)
		{
			// Masking off the sign bit keeps the index non-negative even for negative hash codes;
			// for example a hash of -5 maps to 2147483643 before the modulo.
			return (hash & int.MaxValue) % total;
		}
		
		/// <summary>Maps an index in the storage space to the lock used by a given hashchain.
		/// As currently defined (identity function, there is a one to one mapping of indexes to lockids)
		/// </summary>
		private static int indexToLock(int index)
		{
			// Identity mapping; m_locks has exactly one lock per bucket, so this must stay within
			// 0 to m_numBuckets-1.
			return (index); // semi-arbitrary mapping to a lock (Calculated earlier, because might need lots of locks (flag for security in the future?)
		}

        //-------------------------------------------
		// LRU Datastructure helper functions
		
		private void  lruInsertAtFront(LRUItem item)
		{
			lock (m_LRUlock)
			{
				item.next = m_LRUHead.next;
				item.previous = m_LRUHead;
				m_LRUHead.next.previous = item;
				m_LRUHead.next = item;
			}
		}
		
		private void lruMarkAccess(LRUItem item)
		{
			lock (m_LRUlock)
			{
			    // A null link means the item has already been removed from the list. Skipping it
			    // stops a late hit from re-linking an erased entry.
			    if (item.previous == null || item.next == null)
			        return;

				item.previous.next = item.next;
				item.next.previous = item.previous;

				item.next = m_LRUHead.next;
				item.previous = m_LRUHead;
				m_LRUHead.next.previous = item;
				m_LRUHead.next = item;
			}
		}
		
		// removes item from lru, doesn't canabalize for other things
		private void  lruRemove(LRUItem item)
		{
			lock (m_LRUlock)
			{
				// The item must still be linked; a second removal would throw on its null links.
				item.previous.next = item.next;
				item.next.previous = item.previous;
				item.next = item.previous = null;
			}
		}
		
		// this operation destroys the integrity of the LRU, and assumes that the item will promptly be reinserted
		// at a new position
		private void  lruUnlink(LRUItem item)
		{
			lock (m_LRUlock)
			{
				item.previous.next = item.next;
				item.next.previous = item.previous;
				item.next = item.previous = item; //OK
			}
		}

		// returns last item in preparation for remmovability
		private LRUItem lruGetLast()
		{
		    LRUItem lastItem;
			lock (m_LRUlock)
			{
				// Returns null when the list is empty. The eviction loop reads .entry from the
				// result without a check, so it depends on a non-empty list whenever counters say
				// the cache is over its limits.
				if (m_LRUTail.previous == m_LRUHead)
				{
					return null;
				}
			    lastItem = m_LRUTail.previous;
			}
            return lastItem;
		}
		
		public virtual System.String GetName()
		{
			return this.m_CacheName; // name of the cache (for debugging purposes)
		}
		
		public virtual long GetNumDeletes()
		{
			return this.m_numDeletes; // amount of deletes since creation
		}
		
        public virtual long GetNumSearches()
        {
            return this.m_numSearches; // amount of searches since creation
        }

        public virtual long GetNumHits()
        {
            return this.m_numHits;
        }

        public virtual long GetNumInserts()
        {
            return this.m_numInserts; // amount of inserts since creation
        }


        internal virtual int GetCleaningCounter()
        {
            // The increment is not atomic, so concurrent callers can receive the same value.
            return (m_cleaningCounter = m_cleaningCounter + 1);
        }

        private class LRUItem
        {
            internal HashEntry entry;
            internal LRUItem next;
            internal LRUItem previous;

            /// <summary>
            /// New items point at themselves until they are linked. lruMarkAccess does not treat a
            /// self-link as unlinked; only lruRemove's nulls are seen as removed.
            /// </summary>
            internal LRUItem(HashEntry entry)
            {
                this.entry = entry;
                next = previous = this;
            }
        }

        /// <summary>
        /// Chain node; hash is stored so that most mismatches are rejected without calling Equals.
        /// </summary>
        private class HashEntry
        {
            internal int hash;

            // OPTIMIZATION -: the object key may be unecessary - based on profiling, this takes itme
            internal Object key;

            internal System.Object value;
            internal int sizeInBytes; // in bytes
            internal long expireTime; // in ms

            internal LRUItem item;

            internal HashEntry next;

            internal HashEntry(int hash, Object key, System.Object value, int sizeInBytes, HashEntry next, long expireTime)
            {
                this.hash = hash;
                this.key = key;
                this.value = value;
                this.sizeInBytes = sizeInBytes < 0 ? 0 : sizeInBytes;
                this.expireTime = expireTime;
                this.next = next;
            }
        }

        private float m_LoadFactor; //Load factor - should be < 1 (like .75, for example)

	    private int m_numBuckets; // total allotment for indexes in this cache
		private int m_maxSize; // Allotted size (in entries, not in items)
        private int m_maxSizeInBytes; // maximum size of the cache in bytes
        private int m_numItems; // Size (in non-expiration entries) of the cache - will actually probably be a few entries bigger maybe by garbage
                                //  (Generally within m_BookKeepingLock)
        private int m_numBytes; // size of the cache in bytes (Generally within m_BookKeepingLock)
		
		private object m_BookKeepingLock; // Name is pretty self-explanatory (Enough to protect against dirty reads/writes) - should do few things
		//  under this lock
		
		long m_SoonestExpire; // this is the soonest an entry is set to expire, or Long.MAX_VALUE if there isn't one
        // THIS IS "ALMOST BUT NOT NECESSARILY OPTIMIZATION LOL" - snag a cleanmap eventually, if possible
        // it might be when there's an empty slot in the hashmap temp row's linked list that could be used

		//LRU variables (begin)
		private bool m_LRUIsActive; // allows LRU to be disabled without the weird boolean flags everywhere
		
		/// <summary>
		/// Guards every change to the LRU links. It is taken while a bucket lock is held, so it
		/// must never be held while waiting on a bucket lock.
		/// </summary>
		private volatile object m_LRUlock; // DEFINE - but access doesn't have to wait on a lock and not all the elements of the linkedlist are really needed
        private volatile LRUItem m_LRUHead;
        private volatile LRUItem m_LRUTail;
		//LRU variables (end)

	    private volatile HashEntry[] m_table;
	    private volatile object[] m_locks;
	    
		private string m_CacheName;

        CachingService m_factory;

        // stats
        private long m_numDeletes = 0;
        private long m_numSearches = 0;
        private long m_numHits = 0;
        private long m_numInserts = 0;

        int m_cleaningCounter = 0;

        private IOKLogger m_logger;
    } 
}
