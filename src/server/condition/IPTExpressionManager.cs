/*
 * Adds cached expression-info lookup, action-value names and a subportal typed-folder query to the
 * object manager.
 */
namespace com.dalrilia.server.condition
{
    public interface IPTExpressionManager : IPTObjectManager, IPTUnknown
    {
        IPTExpressionInfo CachedOpenExpressionInfo(int nExpressionID);
        string GetActionValueName(int nActionType, int nActionValue);
        IPTQueryResult QuerySubportalTypedFolders();
    }
}
