/*
 * Describes one lock by object ID, class ID, locking user ID, machine name, and acquired and
 * expiration XPDateTime values. It offers unlock, renew and a bool check.
 */
using com.dalrilia.openfoundation.util;

using openfoundation = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTObjectLock.
    /// </summary>
    public interface IPTObjectLock {
        int GetObjectID();
        int GetClassID();
        int GetLockingUserID();
        string GetLockingMachine();
        XPDateTime GetAcquiredDate();
        XPDateTime GetExpirationDate();
        void UnlockObject();
        void RenewLock();
        bool CheckLock();
    }
}
