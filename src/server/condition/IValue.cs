/*
 * Pairs an integer type code with an untyped value.
 */
namespace com.dalrilia.server.condition
{
    public interface IValue
    {
        int GetType();
        void SetType(int nValueType);
        object GetValue();
        void SetValue(object objValue);
    }
}
