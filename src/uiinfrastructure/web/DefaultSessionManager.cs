using System;
using System.Collections;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.log;

namespace com.dalrilia.uiinfrastructure.web
{
	/// <summary>
	/// Session manager that keeps its attributes in a CachingManager
	/// and holds named subsessions.
	/// </summary>
	public class DefaultSessionManager : ISessionManager
	{
		/// <summary>
		/// The key name is stored but never read within this class.
		/// </summary>
		private String m_KeyName;
        private CachingManager m_CachingManager = new CachingManager();
        private Hashtable m_SubSessions = new Hashtable(10);
        private bool m_IsNewSession = true;
        private bool m_AbandonSession = false;

        /// <summary>
        /// Constructor to create a new generic session manager with the specified key name
        /// </summary>
        /// <param name="keyName">the search name for the session manager in request or session</param>
        public DefaultSessionManager(String keyName) {
            m_KeyName = keyName;
        }
        /// <summary>
        /// Dumps the attribute manager
        /// </summary>
        public virtual void Clear() {
            // Subsessions are dropped from the table, not cleared themselves.
            m_CachingManager.Clear();

            lock (m_SubSessions) {
                m_SubSessions.Clear();
            }
        }

        /// <summary>
        /// Gets the attribute with the specified name.
        /// </summary>
        /// <param name="key">the attribute name</param>
        /// <returns>the attribute object based on the key.</returns>
		public virtual Object GetAttribute(String key) {
            return m_CachingManager.GetEntry(key);
        }

        /// <summary>
        /// Retrieves an enumeration of all the keys inside the object
        /// </summary>
        /// <returns>the enumeration object</returns>
        public virtual IXPEnumerator GetKeys() {
            return m_CachingManager.GetKeys();
        }

        /// <summary>
        /// Gets the maximum number of attributes that can be held.
        /// </summary>
        /// <returns>the maximum number of attributes</returns>
        public virtual int GetMaxCount() {
            return m_CachingManager.GetMaxCount();
        }

        /// <summary>
        /// Gets the maximum interval the session has, when no activity is
        /// on the session.
        /// </summary>
        /// <returns>the maximum inactive interval in seconds</returns>
        public virtual int GetMaxInactiveInterval() {
            return m_CachingManager.GetMaxInactiveInterval();
        }

        /// <summary>
        /// Gets the most recently accessed object (utilized to dispatch JobContent utilizing an LRU algorithm)
        /// </summary>
        /// <returns>The object that was most recently accessed</returns>
        public virtual Object GetMostRecentlyAccessedObject() {
            return m_CachingManager.GetMostRecentlyAccessedObject();
        }

        /// <summary>
        /// Gets the subsession based on a specified name.
        /// </summary>
        /// <param name="key">name of the subsession</param>
        /// <returns>the subsession object</returns>
        public virtual ISessionManager GetSubSession(String key) {
            lock (m_SubSessions) {
                DefaultSessionManager subsession = (DefaultSessionManager)m_SubSessions[key];
                if (subsession == null) {
                    // A new subsession starts with the new-session flag set, default caching
                    // settings and no limits inherited from this session.
                    subsession = new DefaultSessionManager(key);
                    m_SubSessions[key] = subsession;
                } else {
                    // The flag is cleared on a repeat lookup only, so the first caller sees true
                    // and every later caller false.
                    subsession.SetNewSession(false);
                }
                return subsession;
            }
        }

        /// <summary>
        /// Returns a boolean to indicate whether or not contain the subsession object based
        /// on a specified name.
        /// </summary>
        /// <param name="key">name of the subsession</param>
        /// <returns>the subsession exists or not</returns>
        public virtual bool ContainsSubSession(String key) {
            // Read without the lock that guards the table.
            return m_SubSessions.ContainsKey(key);
        }

        /// <summary>
        /// Returns the last access time for the object with the
        /// specified name
        /// </summary>
        /// <param name="key">the attributes name</param>
        /// <returns>the last access time</returns>
        public virtual long GetTimeStamp(String key) {
            return m_CachingManager.GetTimeStamp(key);
        }

        /// <summary>
        /// Indicates whether or not the session manager was new at request time.
        /// </summary>
        /// <returns>true if the session was new, false if it was previously used.</returns>
        public virtual bool IsNewSession() {
            return m_IsNewSession;
        }

        /// <summary>
        /// Removes the attribute with the specified name.
        /// </summary>
        /// <param name="key">the attributes name</param>
        public virtual void RemoveAttribute(String key) {
            m_CachingManager.RemoveEntry(key);
        }

        /// <summary>
        /// Removes the subsession with the specified name.
        /// </summary>
        /// <param name="subSessionName">the subsessions name</param>
        public virtual void RemoveSubSession(String subSessionName) {
            lock (m_SubSessions) {
                m_SubSessions.Remove(subSessionName);
            }
        }

        /// <summary>
        /// Accessor to set the new session flag.
        /// </summary>
        /// <param name="flag">boolean value to set new session flag</param>
        public virtual void SetNewSession(bool flag) {
            m_IsNewSession = flag;
        }

        /// <summary>
        /// Sets the attribute with the specified value under a generated name
        /// </summary>
        /// <param name="value">the value of the attribute</param>
        /// <returns>the object's key name</returns>
        /// 
        public virtual String SetAttribute(Object value)
        {
            // The key is generated by the caching manager and must be kept to read the value back.
            return m_CachingManager.SetEntry(value);
        }

        /// <summary>
        /// Sets the attribute of the object with the specified name and value
        /// </summary>
        /// <param name="key">the attributes name</param>
        /// <param name="value">the value of the attribute</param>
        public virtual void SetAttribute(String key, Object value) {
            m_CachingManager.SetEntry(key, value);
        }

		/// <summary>
		/// Sets the entry according to the key and allows a callback that fetches the object
		/// </summary>
		/// <param name="key">The key to associate with the value</param>
		/// <param name="value">The value to associate with the key</param>
		/// <param name="callback">the callback to fetch the data when the object is outdated (This callback object must also be IDA serializable)</param>
		/// <param name="timeout">the interval between check of the IDA instance. Is recommended that this interval is smaller than the "time-to-live" interval of the IDA instance</param>
        public virtual void SetAttribute(String key, Object value,
            ICacheUpdateListener callback,
            int timeout) {
            // Timeout is in seconds and is the gap between update callbacks for this entry.
            m_CachingManager.SetEntry(key, value, callback, timeout);
        }

        /// <summary>
        /// Sets the maximum attributes that this session holds.
        /// </summary>
        /// <param name="maxCount">the maximum count</param>
        public virtual void SetMaxCount(int maxCount) {
            m_CachingManager.SetMaxCount(maxCount);
        }

        /// <summary>
        /// Sets the maximum inactive interval time before the session
        /// is removed from the system.
        /// </summary>
        /// <param name="timeOut">the maximum inactive interval time</param>
        public virtual void SetMaxInactiveInterval(int timeOut) {
            m_CachingManager.SetMaxInactiveInterval(timeOut);
        }

        /// <summary>
        /// This method abandons the session, which invalidates all outstanding
        /// attributes on this session.
        /// </summary>
        public virtual void Abandon() {
            // Only sets the flag; attributes and subsessions stay until Clear is called.
            m_AbandonSession = true;
        }

        /// <summary>
        /// This method queries whether or not the session was abandoned.
        /// </summary>
        /// <returns>true if the session was abandoned</returns>
        public virtual bool IsAbandoned() {
            return m_AbandonSession;
        }
	}
}
