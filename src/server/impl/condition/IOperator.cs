using System.Text;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.condition
{
    #region Interface IOperator

    /// <summary>
    /// Abstract interface that represents an Operator.
    /// 
    /// An Operator represents the set of operations as defined by the set of
    /// primitives ( see Expression and Expression.Builder ) that are allowed as
    /// components in an expression tree.  These Operators map to their string
    /// counterparts that are represented in the database
    /// </summary>
    public interface IOperator
    {
        #region Evaluate
        /// <summary>
        /// Abstract method for deciding the truth or falsity of an expression
        /// depending on the inner implementation of each operator.
        /// </summary>
        /// <param name="arExpressionIDs"> An array of expression IDs; generally
        /// more than one expression ID will not exist in this
        /// </param>
        /// <param name="objEnvironment"> A variable defined as having role-player syntax
        /// in the expression
        /// </param>
        /// <param name="sbDebugText"> A StringBuilder object. If we are debugging, then the
        /// expression evaluation trace is put in here.
        /// </param>
        /// <param name="nDepth"> The depth at which this operator is allowed to evaluate.
        /// If this is unspecified, then the recursion can run infinitely
        /// deep.
        /// </param>
        /// <returns> Returns true if the expression 'evaluates to true', false otherwise
        /// </returns>
        bool Evaluate(int[] arExpressionIDs, XPHashtable objEnvironment, XPStringBuilder sbDebugText, int nDepth);
        #endregion
    }
    #endregion
}
