
/*
 * Declares one filter condition with an int operand and operator. Its value is set as int, string,
 * XPDateTime, float, double or object, and read back through matching typed getters.
 */
using openfoundation = com.dalrilia.openfoundation.util;

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTPropertyFilterStatement.
    /// </summary>
    public interface IPTPropertyFilterStatement : IPTPropertyFilterItem {
        void SetOperand(int Value);
        int GetOperand();
        void SetOperator(int Value);
        int GetOperator();
        void SetValue(int Value);
        void SetValue(string Value);
        void SetValue(com.dalrilia.openfoundation.util.XPDateTime Value);
        void SetValue(float Value);
        void SetValue(double Value);
        void SetValue(object Value);

        int GetValueAsInt();
        string GetValueAsString();
        com.dalrilia.openfoundation.util.XPDateTime GetValueAsXPDateTime();
        float GetValueAsFloat();
        double GetValueAsDouble();
        object GetValueAsObject();
    }
}
