/*
 * Declares an indexed list of filter rows, each holding a property ID, an int operator and an
 * untyped operand. Rows are read and written per index, inserted at a position, removed, and
 * cloned as a whole.
 */
using com.dalrilia.openfoundation.util;

using xp = com.dalrilia.openfoundation.util; 

namespace com.dalrilia.server {
    /// <summary>
    /// Summary description for IPTQueryFilter.
    /// </summary>
    public interface IPTQueryFilter : IPTUnknown {
        int GetCount();
        int GetPropID(int index);
        void SetPropID(int index, int propID);
        int GetOperator(int index);
        void SetOperator(int index, int filterOperator);
        object GetOperand(int index);
        void SetOperand(int index, object filterValue);
        void Insert(int insertAtIndex, int propID, int filterOperator, object filterValue);
        void Remove(int index);
        IPTQueryFilter Clone();

    }
}
