/*
 * Declares a stored expression. IsCondition tells condition nodes apart from nodes built from
 * sub-expression IDs under an operator ID, and every expression carries an action type, an action
 * value and a topic position.
 */
namespace com.dalrilia.server.condition
{
    public interface IPTExpression : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
    {
        bool IsCondition();
        int[] QuerySubExpressionIDs();
        void AddSubExpressions(int[] arExpressionIDs);
        void RemoveSubExpressions(int[] arExpressionIDs);
        int GetOperatorID();
        void SetOperatorID(int nOpID);
        int GetConditionTypeID();
        void SetConditionTypeID(int nCondTypeID);
        IValue GetConditionValue();
        /// <summary>
        /// The value is set from a type code plus a raw object and is read back as one IValue.
        /// </summary>
        void SetConditionValue(int nValueType, object objValue);
        int GetActionType();
        void SetActionType(int nActionType);
        int GetActionValue();
        void SetActionValue(int nActionValue);
        int GetTopicPos();
        void SetTopicPos(int nTopicPos);
    }
}
