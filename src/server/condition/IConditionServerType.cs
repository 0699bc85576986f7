/*
 * Compares a condition value against a user-environment table; each type has an integer ID.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.condition
{
    public interface IConditionServerType
    {
        int GetTypeID();
        bool Compare(XPHashtable htUserEnvironment, IValue conditionValue, XPStringBuilder sbDebugText);
    }
}
