/*
 * Combines the results of several sub-expressions with logical AND. It calls
 * ExpressionEngine.EvaluateExpression for each one at one level deeper, and that call may reach
 * another operator, so nested expressions recurse back and forth between the two. Exceptions from
 * a sub-expression are not caught here and rise to the caller.
 */
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.server.impl.condition
{
	/// <summary>Generic AND Operator</summary>
	/// <version> 10.0.1 </version>
	public class OperatorAND:IOperator
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Condition, typeof(OperatorAND));
		
		public virtual bool Evaluate(int[] arExpressionIDs, XPHashtable objEnvironment, XPStringBuilder sbDebugText, int nDepth)
		{
			bool bResult = true;
			XPStringBuilder sbTabs = new XPStringBuilder();
			if (null != sbDebugText)
			{
				int i = 0;
				for (; i <= nDepth; i++)
				{
					sbTabs.Append("&nbsp&nbsp&nbsp");
				}
				sbDebugText.Append(sbTabs.ToString()).Append(" Applying AND on:<br>");
				logger.Debug("Experience Rules - Applying AND on:");
			}
			// Evaluation stops at the first false result. For IDs [5, 7, 9] where 7 is false, 9 is
			// never evaluated and false is returned. An empty array returns true.
			for (int i = 0; i < arExpressionIDs.Length; i++)
			{
				bResult = bResult && ExpressionEngine.GetInstance().EvaluateExpression(arExpressionIDs[i], objEnvironment, sbDebugText, nDepth + 1);
				if (!bResult)
				{
					if (null != sbDebugText)
					{
						sbDebugText.Append(sbTabs.ToString()).Append("&nbsp&nbsp&nbsp Subexpression above returned ").Append(bResult).Append(", no need to evaluate further<br>");
						logger.Debug("Experience Rules - Subexpression above returned " + bResult + ", no need to evaluate further");
					}
					break;
				}
			}
			if (null != sbDebugText)
			{
				sbDebugText.Append(sbTabs.ToString()).Append(" Operator AND returning ").Append(bResult).Append("<br>");
				logger.Debug("Experience Rules - Operator AND returning " + bResult);
			}
			return bResult;
		}
	}
}
