using System;
using System.Threading;
using System.Timers;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.log;

namespace com.dalrilia.uiinfrastructure.web
{
	/// <summary><p>
    /// Title: BaseVarPack</p>
    /// <p>Description: Abstract base class for IVarPacks.</p>
    /// <p>
    /// Each VarPack could potentially be loaded from varying sources,
    /// and may be loaded/reloaded at different times. To facilitate 
    /// consistant implementation, the Base VarPack provides all the 
    /// basic set/get/update logic and error handling. Specific VarPacks
    /// must implement the "abstract" load, reload, and retrieve methods.</p>
    /// </summary>
    public abstract class BaseVarPack : IVarPack
    {
        /// <summary>   
        /// Constructor simply marks the BaseVarPack as NOT loaded.
        /// </summary>
        public BaseVarPack() 
        {
            m_IsLoaded = false;
        }

        /// <summary>
        /// Determines if the VarPack is loaded.
        /// </summary>
        /// <returns>true if the varPack is loaded</returns>
        public virtual bool IsLoaded() 
        {
            return m_IsLoaded;
        }

        // Sets the VarPack state to loaded or not.
        private void SetLoaded(bool flag) 
        {
            m_IsLoaded = flag;
        }
        
        /// <summary>
        /// Returns the complete config path.
        /// </summary>
        /// <returns>If the IVarPack was loaded with a config file name, it's returned, otherwise null.</returns>
        public virtual String GetConfigPath() 
        {
            return m_strConfigPath;
        }

        /// <summary>
        /// This method reports the current reload interval.
        /// </summary>
        /// <returns>the time in seconds when content is reloaded from source. A
        /// number less than 0 will indicate no automated reloading.
        /// </returns>
        public virtual int GetReloadInterval()
        {
            return m_ReloadInterval;
        }

        /// <summary>
        /// This method sets the reload interval to the specified number of seconds.
        /// </summary>
        /// <param name="numberOfSeconds">an integer value that represents the intended number of seconds. 
        /// 0 or less indicates no automated reloading</param>
        public virtual void SetReloadInterval(int numberOfSeconds)
        {
            // Shares one timer with the expire timeout, so setting either starts that timer and
            // stops the other; 0 or less only stops it.
            m_ReloadInterval = numberOfSeconds;
            
            if (numberOfSeconds > 0) 
            {
                // Start the timer.
                StartTimer( new ElapsedEventHandler(this.OnReloadEvent), 
                    m_ReloadInterval*1000L);
            }
            else
            {
                StopTimer();
            }
        }
        
        //updates the access timestamp to the current time
        private void UpdateAccessTimeStamp() {
		    // Milliseconds since 1970-01-01: the tick count of that date is subtracted and ticks
		    // of 100 ns are divided by 10000. The time is local, not UTC.
		    m_AccessTimeStamp = new XPDateTime(( DateTime.Now.Ticks - 621355968000000000 ) / 10000);
		}
        
        //updates the last update timestamp to the current time
        private void UpdateLastUpdateTimeStamp() {
            m_UpdateTimeStamp = new XPDateTime(( DateTime.Now.Ticks - 621355968000000000 ) / 10000 );
        }
        
        /// <summary>
        /// This method reports the current Expire interval.
        /// </summary>
        /// <returns>the time in seconds when content is expired from memory. A
        /// number less than 0 will indicate no automated expiration.
        /// </returns>
        public virtual int GetExpireTimeout()
        {
            return m_ExpireTimeout;
        }

        /// <summary>
        /// This method sets the expire timeout to the specified time.
        /// </summary>
        /// <param name="time">an integer value that represents the intended number of seconds. 
        /// 0 or less indicates no automated expiration</param>
        public virtual void SetExpireTimeout(int time)
        {
            // Replaces any reload timer, as the two settings share one timer.
            m_ExpireTimeout = time;
            if (time > 0) {
                // Start the timer.
                StartTimer( new ElapsedEventHandler(this.OnExpireEvent), 
                    m_ExpireTimeout * 1000L);
            }
            else {
                StopTimer();
            }
        }

        /// <summary>
        /// This retrieves the variable indicated by the "key" variable. 
        /// </summary>
        /// <param name="key">the variables "key" or name.</param>
        /// <returns>the variable or null of no variable matching key exists.</returns>
        public Object GetVarPackValue(String key) 
        {
            // Throws once the content has expired, until it is loaded again.
            if (!IsLoaded())
            {
                throw new XPException ("Attempting to access VarPack " + GetVarPackID() 
                    + " before it has been loaded.");
            }
            // Reading a value postpones expiry; reloads do not count as access.
            UpdateAccessTimeStamp();
            return GetValue(key);
        }

        
        /// <summary>
        /// This method will tell the IVarPack to load its contents from its
        /// designated source.
        /// </summary>
        public void LoadVarPack(String strConfigPath)
        {
            // Only one thread can load or reload content at the same time.
            lock (this) 
            {
                // Sets the config path
                m_strConfigPath = strConfigPath;
                // If Load throws, the timestamp and loaded flag stay as they were.
                Load();
                UpdateLastUpdateTimeStamp();
                SetLoaded(true);
            }
        }

        /// <summary>
        /// This method will reload contents from its persistent source.
        /// </summary>
        public void ReloadVarPack()
        {
            // Only one thread can load or reload content at the same time.
            lock (this) 
            {
                Reload();
                UpdateLastUpdateTimeStamp();
                SetLoaded(true);
            }
        }

        /// <summary>
        /// Indicates whether the VarPack can be reloaded from the UI.
        /// </summary>
        public virtual bool CanReloadVarPackFromUI()
        {
            return false;
        }

        /// <summary>
        /// This method will cause the varpack to expire its contents.
        /// </summary>
        public void ExpireVarPackContent()
        {
            // Only one thread can load or reload content at the same time.
            lock (this) 
            {
                ExpireContent();
                // The timer stops too, so after expiry nothing reloads the pack on its own; it
                // stays unloaded until it is loaded again.
                SetLoaded(false);
                StopTimer();
            }
        }

        // Starts the internal timer with the specified listener (source) and interval time(time);
        // units are in milliseconds.
        private void StartTimer(ElapsedEventHandler source, long time) 
        {
            // Only one timer exists at a time; starting a new one closes the old.
            StopTimer();
            
            m_Timer = new System.Timers.Timer(time);
            
            // Hook up the Elapsed event for the timer.
            m_Timer.Elapsed +=source;
            // Fires repeatedly, every interval, until stopped.
            m_Timer.AutoReset = true;

            // Start the timer
            m_Timer.Start();
        }

        // Stops the timer
        private void StopTimer()
        {
            if (m_Timer != null) 
            {
                m_Timer.Stop ();

                m_Timer.Close();
                m_Timer = null;
            }
        }

        /// <summary>
        /// This method is called by the timer when the reload timer has expired.  It
        /// indicates that the Varpack should reload it's contents from its source.
        /// </summary>
        /// <param name="source">source of the event.</param>
        /// <param name="e">the event data</param>
        public void OnReloadEvent(System.Object source, ElapsedEventArgs e)
        {
            // Each tick reloads only if a full interval has passed since the last update, so a
            // manual reload pushes the next one back.
            long sleepTime = m_ReloadInterval*1000;

            lock (this)
            {
                long currentTime = (DateTime.Now.Ticks - 621355968000000000) / 10000;
                // For example, with a 60 s interval and a last update at t, a tick at t+59 s does
                // nothing and one at t+60 s reloads.
                if (sleepTime+m_UpdateTimeStamp.GetTimeInMilliSeconds() <= currentTime)
                {
                    // The lock on this is re-entrant, so nesting ReloadVarPack's own lock here is
                    // fine.
                    this.ReloadVarPack();
                }
            }
        }

        /// <summary>
        /// This method is called by the timer when the expire timer has expired.  It
        /// indicates that the Varpack should empty its contents.
        /// </summary>
        /// <param name="source">source of the event.</param>
        /// <param name="e">the event data</param>
        public void OnExpireEvent(System.Object source, ElapsedEventArgs e)
        {
            long sleepTime = m_ExpireTimeout*1000;
            
            lock (this)
            {
                long currentTime = (DateTime.Now.Ticks - 621355968000000000)/10000;
                // Content expires only after the timeout has passed with no GetVarPackValue call.
                if (sleepTime+m_AccessTimeStamp.GetTimeInMilliSeconds() <= currentTime)
                {
                    // This stops and closes the timer that raised this very event.
                    this.ExpireVarPackContent();
                }
            }
        }
		
        //abstract method, retrieves value for given key
        protected abstract Object GetValue(String key);

        //abstract method, loads VarPack
        protected abstract void Load();

        //abstract method, reloads VarPack
        protected abstract void Reload();

        //abstract method, expires VarPack
        protected abstract void ExpireContent();

        /// <summary>
        /// Returns the VarPack identifier.
        /// </summary>
        /// <returns>The key or identifier that is assigned to the varpack.</returns>
        public abstract String GetVarPackID();

        /// <summary>
        /// Returns the enumerated list of variables in the IVarPack.
        /// </summary>
        /// <returns>an IXPEnumerator over all the values in the VarPack.</returns>
        public abstract IXPEnumerator GetVarPackKeys();

        // Private data
        private System.Timers.Timer m_Timer = new System.Timers.Timer();
        private String m_strConfigPath = null;
        private bool m_IsLoaded = false;
        private int m_ReloadInterval = 0;
        private int m_ExpireTimeout = 0;
        private XPDateTime m_AccessTimeStamp = new XPDateTime();
        private XPDateTime m_UpdateTimeStamp = new XPDateTime();
    }
}
