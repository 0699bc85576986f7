/*
 * A read-only view of an expression's fields, with object ID, name and description added and no
 * setters.
 */
namespace com.dalrilia.server.condition
{
    public interface IPTExpressionInfo
    {
        int GetObjectID();
        string GetName();
        string GetDescription();
        bool IsCondition();
        int[] QuerySubExpressionIDs();
        int GetOperatorID();
        int GetConditionTypeID();
        IValue GetConditionValue();
        int GetActionType();
        int GetActionValue();
        int GetTopicPos();
    }
}
