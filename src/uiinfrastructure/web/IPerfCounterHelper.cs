/*
 * Contract for performance-counter back ends: setup, increments and decrements by counter id,
 * state checks and a session count.
 */
using System.Web;

namespace com.dalrilia.uiinfrastructure.web {
    
    
    public interface IPerfCounterHelper {
        
        void Init();

        void IncrementCounter(int counterVal);

        void DecrementCounter(int counterVal);

        bool IsInitialized();

        bool IsDisabled();

        int GetSessionCounterID();

        int GetOpenSessions();
    }
}
