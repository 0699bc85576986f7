/*
 * Forwards every performance-counter call to one helper installed through StaticInit and shared by
 * all instances, including INSTANCE. Until a helper is installed, counter calls do nothing and
 * queries return false or 0.
 */
using System.Web;

namespace com.dalrilia.uiinfrastructure.web {
    public class PerfCounters : IPerfCounterHelper {
        
        /// <summary>
        /// Static, so once StaticInit succeeds, every instance forwards.
        /// </summary>
        private static bool s_bInitialized = false;
        
        private static IPerfCounterHelper m_perfInstance = null;
        
        public static PerfCounters INSTANCE = new PerfCounters();
        
        public PerfCounters() {
        }
        
        // static initialization routine
        public static void StaticInit(IPerfCounterHelper perfCounter) {
            // Only the first call takes effect; later calls are ignored, even when they pass a
            // different helper.
            if ((s_bInitialized == false)) {
                m_perfInstance = perfCounter;
                s_bInitialized = true;
            }
        }
        
        /// <summary>
        /// Does nothing and does not forward to the installed helper.
        /// </summary>
        public virtual void Init() {
        }
        
        public virtual void IncrementCounter(int counterVal) {
            if (s_bInitialized) {
                m_perfInstance.IncrementCounter(counterVal);
            }
        }
        
        public virtual void DecrementCounter(int counterVal) {
            if (s_bInitialized) {
                m_perfInstance.DecrementCounter(counterVal);
            }
        }
        
        /// <summary>
        /// False both before StaticInit and when the installed helper reports that it is not
        /// initialized.
        /// </summary>
        public virtual bool IsInitialized() {
            if (s_bInitialized) {
                return m_perfInstance.IsInitialized();
            }
            return false;
        }
        
        public virtual bool IsDisabled() {
            if (s_bInitialized) {
                return m_perfInstance.IsDisabled();
            }
            return false;
        }
        
        public virtual int GetSessionCounterID() {
            if (s_bInitialized) {
                return m_perfInstance.GetSessionCounterID();
            }
            return 0;
        }
        
        public virtual int GetOpenSessions() {
            if (s_bInitialized) {
                return m_perfInstance.GetOpenSessions();
            }
            return 0;
        }
    }
}
