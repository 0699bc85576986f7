using System;
using System.Threading;
using System.Collections;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.log;
using System.Timers;
using System.Runtime.InteropServices;

using com.dalrilia.uiinfrastructure.util;

namespace com.dalrilia.uiinfrastructure.web {
    /// <summary><p>
    /// Title: CachingManager</p>
    /// <p>Description: Cache that supports call backs and expire interval. A Caching
    /// Manager consists of a list of entries, with the following specification:
    /// <ul>
    ///    <li>if we try to add a new entry past the max size, the entry
    ///     that was accessed the Longest time ago is removed.</li>
    ///     <li>expiration is based on the last access time. (Note that
    ///     this means last access from GetEntry, not SetEntry)</li>
    /// </ul></p>
    /// </summary>
    public class CachingManager {
        /// <summary>
        /// Clears all of the entries in the manager
        /// </summary>
        public virtual void Clear() {
            // Timer settings stay; with no entries left, the next tick stops the timer.
            lock (this) {
                m_Entries.Clear();
            }
        }//-----------------------------------------------------------

        /// <summary>
        /// Returns an entry based upon the key.  If the entry has a callback
        /// and the cache is outdated, it will re-request the item from the
        /// callback.
        /// </summary>
        /// <param name="key">the name of the entry being requested</param>
        /// <returns>an item if the object exists</returns>
        public virtual Object GetEntry(String key) {
            lock (this) {
                // A null key returns null instead of letting the hashtable throw.
                if (null == key)
                    return null;
                DataHolder dh = (DataHolder)m_Entries[key];
                // Reading counts as access: it refreshes the entry's time and may run its update
                // callback.
                Object ret = dh == null ? null : dh.GetValue();
                return ret;
            }
        }//--------------------------------------------------

        /// <summary>
        /// Returns an IXPEnumerator of all of the keys in the table
        /// </summary>
        /// <returns>an enumerator over the keys</returns>
        public virtual IXPEnumerator GetKeys() {
            lock (this) {
                // The enumerator walks the live key collection, so it becomes invalid after any
                // change to the cache.
                ICollection col = m_Entries.Keys;
                return new XPEnumerator(col.GetEnumerator());
            }
        }

        /// <summary>
        /// Returns the max number of entries this CachingManager object can
        /// hold.
        /// </summary>
        /// <returns>the maximum count for this cache.</returns>
        public virtual int GetMaxCount() {
            return m_MaxCount;
        }//------------------------------------

        /// <summary>
        /// Returns the elements MaximumInactiveInterval time. </summary>
        /// <returns> the maximum time, in seconds, between client requests
        /// before the elements will invalidate this session. </returns>
        public virtual int GetMaxInactiveInterval() {
            return m_MaxInactiveInterval;
        }//------------------------------------

        /// <summary>
        /// Returns the most recently accessed object (utilized to dispatch JobContent utilizing an LRU algorithm)
        /// </summary>
        /// <returns>the Object that was recently accessed</returns>
        public virtual Object GetMostRecentlyAccessedObject() {
            // Returns null when the cache is empty. With equal times, the first entry the
            // hashtable enumerates wins.
            lock (this) {
                String tokenForRecentObject = null;
                long recentTime = 0;
                IDictionaryEnumerator enumeration = m_Entries.GetEnumerator();

                while (enumeration.MoveNext()) {
                    long dhLastAccessTime = ((DataHolder)enumeration.Value).GetLastAccessTime();
                    if (tokenForRecentObject == null || dhLastAccessTime > recentTime) {
                        tokenForRecentObject = (String)enumeration.Key;
                        recentTime = dhLastAccessTime;
                    }
                }
                // Fetching the entry updates its access time and may run its callback.
                Object recentObject = GetEntry(tokenForRecentObject);
                return recentObject;
            }
        }

        /// <summary>
        /// This method indicates when the associated object was last accessed.
        /// </summary>
        /// <param name="key">the associated object's attribute name, or key.</param>
        /// <returns>the time associated with the last access, or -1 if the key is invalid.</returns>
        public virtual long GetTimeStamp(String key) {
            lock (this) {
                DataHolder dh = (DataHolder)m_Entries[key];
                // Returns -1 for a missing key; the stored time is in milliseconds since 1970.
                long ret = dh == null ? -1L : dh.GetLastAccessTime();
                return ret;
            }
        }//-----------------------------------------------------------

        /// <summary>
        /// Removes the entry from the caching manager.
        /// </summary>
        /// <param name="key">the entry to remove</param>
        public virtual void RemoveEntry(String key) {
            lock (this) {
                m_Entries.Remove(key);
            }
        }//----------------------------------------------------------

        /// <summary>
        /// Stores the value under a newly generated key.
        /// </summary>
        /// <param name="value">the attributes value</param>
        /// <returns>the key for this object</returns>
        public virtual String SetEntry(Object value) {
            lock (this) {
                String tokenForValuedObject = null;

                //When you push the attribute into the cachemanager with a token=null, 
                //the name of the token for each new attribute is 
                //the concatenation of "" and the unique counter m_ObjectNumberUniqueKey++
                tokenForValuedObject = "" + m_ObjectNumberUniqueKey;
                //while there is already an entry listed with the current m_ObjectNumberUniqueKey increase m_ObjectNumberUniqueKey and recreate the name of the new key
                //This is performed for the eventuallity that the user manually inserts keys in the cachemanager
                while (GetEntry(tokenForValuedObject) != null) {
                    m_ObjectNumberUniqueKey++;
                    tokenForValuedObject = "" + m_ObjectNumberUniqueKey;
                }

                // The generated entry gets no callback and no update interval.
                SetEntry(tokenForValuedObject, value, null, 0);
                m_ObjectNumberUniqueKey++;
                return tokenForValuedObject;
            }
        }//------------------------------------------------

        /// <summary>
        /// Overloaded version of the SetEntry.  Associates a key with a
        /// value, but without any callbacks or timeout.
        /// </summary>
        /// <param name="key">the entry's key</param>
        /// <param name="value">the value associated with the key</param>
        public virtual void SetEntry(String key, Object value) {
            SetEntry(key, value, null, 0);
        }

        /// <summary>
        /// Sets the entry according to the key.  This object will
        /// exist within the caching manager until it either expires,
        /// is removed by the owner, or the configured max size is 
        /// reached (in which case the LRU will be removed).
        /// </summary>
        /// <param name="key">the key to associate with the value</param>
        /// <param name="value">the value to associated with the key</param>
        /// <param name="callback">the callback to fetch the data when the cache is outdated.</param>
        /// <param name="timeout">the interval when the object is stale and needs to be re-requested</param>
        public virtual void SetEntry(String key, Object value,
            ICacheUpdateListener callback,
            int timeout) {
            //wrap the object in a DataHolder that contains callback info,
            //creation time, and last use information
            DataHolder data = new DataHolder(this, value, callback, timeout);

            lock (this) {
                //pull off the appropriate number of old items
                if (m_MaxCount > 0 && m_Entries.Count >= m_MaxCount) {
                    removeOldestAttribute();
                }

                //add attribute
                m_Entries[key] = data;

                //need to start the timer
                if (m_Entries.Count > 0 && m_MaxInactiveInterval > 0
                    && (m_Timer == null || !m_Timer.Enabled)) {
                    StartTimer();
                }
            }
        }//--------------------------------------------------------

        /// <summary>
        /// Sets the maximum number of items that this CachingManager will hold.
        /// If 0 or less, there is no limit.  Once the limit has been reached, 
        /// each new item added will cause another item to be removed (using LRU).
        /// </summary>
        /// <param name="maxCount">the maximum count for the attributes</param>
        public virtual void SetMaxCount(int maxCount) {
            lock (this) {
                m_MaxCount = maxCount;
            }
        }//----------------------------------

        /// <summary>
        /// Sets the CachingManager's MaximumInactiveInterval time. </summary>
        /// <param name="updateInterval"> the maximum time, in seconds, between client requests
        /// before the elements will invalidate this session. 0 or less
        /// establishes an infinite timeout </param>
        public virtual void SetMaxInactiveInterval(int updateInterval) {
            lock (this) {
                StopTimer();
                m_MaxInactiveInterval = updateInterval;
                //if the number is greater than 0 and we have entries then
                //start the timer over
                if (m_MaxInactiveInterval > 0 && m_Entries.Count > 0) {
                    StartTimer();
                }
            }
        }//---------------------------------------

        /*---------------------------Private-----------------------------------*/
        /// <summary>
        /// This method removes the key for the entry that was accessed
        /// the longest time ago.
        /// </summary>
        private void removeOldestAttribute() {
            // Caller must hold the lock. Evicts the entry with the oldest access time; on an empty
            // table it passes a null key to Remove, which throws.
            String tokenForRecent = null;
            long recentTime = 0;
            IDictionaryEnumerator enumeration =
                m_Entries.GetEnumerator();
            while (enumeration.MoveNext()) {
                long dhLastAccessTime =
                    ((DataHolder)enumeration.Value).GetLastAccessTime();
                if (tokenForRecent == null || dhLastAccessTime < recentTime) {
                    tokenForRecent = (String)enumeration.Key;
                    recentTime = dhLastAccessTime;
                }
            }
            RemoveEntry(tokenForRecent);
        }//---------------------------------------------

        //Starts the internal timer and attaches the callback
        private void StartTimer() {
            StopTimer();
            //initialize the callback timer to 1/3 of the expire time
            long firstTimeInterval = m_MaxInactiveInterval * 1000 / 3;
            m_Timer = new System.Timers.Timer(firstTimeInterval);

            // Hook up the Elapsed event for the timer.
            m_Timer.Elapsed += new ElapsedEventHandler(this.OnTimedEvent);
            m_Timer.AutoReset = true;

            // Start the timer
            m_Timer.Start();
        }

        // Stops the timer
        private void StopTimer() {
            if (m_Timer != null) {
                m_Timer.Stop();

                m_Timer.Close();
                m_Timer = null;
            }
        }


        //Removes every entry whose last access is longer ago than the
        //max inactive interval, and stops the timer when no entries remain.
        public void OnTimedEvent(System.Object source, ElapsedEventArgs e) {
            long sleepTime = m_MaxInactiveInterval * 1000;
            lock (this) {
                // Same milliseconds-since-1970 scale as the stored access times.
                long currentTime = CurrentTimeInMillis;

                //this is a copy of the hashtable to avoid the concurrent modification exception
                IDictionaryEnumerator enumeration = ((Hashtable)m_Entries.Clone()).GetEnumerator();

                while (enumeration.MoveNext()) {
                    long dhLastAccessTime = ((DataHolder)enumeration.Value).GetLastAccessTime();

                    // Strictly older than the timeout: an entry idle for exactly the timeout
                    // survives this tick.
                    if ((dhLastAccessTime + sleepTime) < currentTime) {
                        String key = (String)enumeration.Key;
                        RemoveEntry(key);
                    }
                }
                if (m_Entries.Count == 0) {
                    // Stopping from inside its own Elapsed handler; SetEntry starts the timer
                    // again.
                    StopTimer();
                }
            }

        }//---------------------------------------

        private Hashtable m_Entries = new Hashtable(10);
        private int m_MaxCount = 0;

        /// <summary>
        /// Replaced by StartTimer before use; this first instance is never started.
        /// </summary>
        private System.Timers.Timer m_Timer = new System.Timers.Timer();
        //timeout is in seconds
        private int m_MaxInactiveInterval = 0;

        //this is the key for objects saved on the caching manager
        //whenever a object is saved into the cache manager if no key is provided
        //the caching manager class calculates one by concatenating the string ""
        //with the contents of this integer with this variable is incremented
        //therefore, no key is ever duplicated
        private int m_ObjectNumberUniqueKey = 0;

        /*-----------------------Internal Classes------------------------------*/
        /// <summary>
        /// Data structure to hold the value, callback, and timestamps. In addition,
        /// I have saved the callTimeInterval to help shorten the length of the
        /// object instacne when thousands are built up.
        /// </summary>
        [Serializable]
        private class DataHolder {
            private CachingManager enclosingInstance;
            private ICacheUpdateListener m_Callback;
            private Object m_Value;
            private long m_CallbackTimeInterval;
            private long m_LastAccessed;
            private long m_LastCallback;

            public CachingManager Enclosing_Instance {
                get {
                    return enclosingInstance;
                }

            }
            /*---------------------------Constructors----------------------------*/
            ///<summary> Constructor to initialize
            ///</summary>
            public DataHolder(CachingManager enclosingInstance, Object value, ICacheUpdateListener callback,
                int seconds) {
                this.enclosingInstance = enclosingInstance;
                m_Value = value;
                m_Callback = callback;
                m_LastAccessed = CurrentTimeInMillis;
                m_LastCallback = m_LastAccessed;
                // The interval is stored in milliseconds; a zero timeout makes the callback run on
                // any read in a later millisecond.
                m_CallbackTimeInterval = seconds * 1000;
            }

            ///<summary> Constructor to initialize
            ///</summary>
            public DataHolder(CachingManager enclosingInstance, Object value)
                : this(enclosingInstance, value, null, 0) {
                this.enclosingInstance = enclosingInstance;
            }

            /*--------------------------Methods------------------------------*/
            /// <summary>
            /// Returns the last access time.
            /// </summary>
            /// <returns>last access time</returns>
            public virtual long GetLastAccessTime() {
                return m_LastAccessed;
            }//-------------------------------------------------------


            /// <summary>
            /// Returns the value, calling the callback first if the value is outdated.
            /// </summary>
            /// <returns>the held value</returns>
            public virtual Object GetValue() {
                lock (this) {
                    // The access time is refreshed before the staleness check, so the callback
                    // time compares against this read.
                    m_LastAccessed = CurrentTimeInMillis;
                    if (null != m_Callback) {
                        if (m_LastCallback + m_CallbackTimeInterval < m_LastAccessed) {
                            // Callback gets the held value and must update it in place; the
                            // reference here is never replaced. An exception leaves m_LastCallback
                            // unchanged, so the next read tries again.
                            m_Callback.Update(m_Value);
                            m_LastCallback = m_LastAccessed;
                        }
                    }
                    return m_Value;
                }
            }//-----------------------------------------------------
        }

        private static long CurrentTimeInMillis {
            get {
                // Local time is used, so a clock change can expire entries early or keep them too
                // long.
                return (DateTime.Now.Ticks - 621355968000000000) / 10000;
            }
        }
    }
}
