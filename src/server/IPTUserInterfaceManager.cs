/*
 * Opens a user interface by its unique ID, with a flag for locking it initially.
 */
namespace com.dalrilia.server
{
    public interface IPTUserInterfaceManager
    {
        object OpenByUniqueID(string bstrUniqueID, bool bLockInitially);
    }
}
