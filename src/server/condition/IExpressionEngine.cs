/*
 * Holds condition types, loaded from a hashtable, and expressions grouped by integer action type.
 * Expressions can be listed and reordered per action type, and Execute runs one action type's
 * expressions against a user environment, returns an integer and takes a builder for debug text.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.condition
{
    public interface IExpressionEngine
    {
        void LoadConditionTypes(XPHashtable objConditionTypes);
        void ReorderExpressions(int nActionType, XPArrayList xpExpressionsOrder);
        XPArrayList GetExpressionList(int nActionType);
        IConditionServerType GetConditionTypeObject(int nCondTypeID);
        int Execute(int nActionType, XPHashtable objUserEnvironment, XPStringBuilder sbDebugText);
        void LoadExpressions();
        XPArrayList LoadExpressionsLite(int nActionType);
    }
}
