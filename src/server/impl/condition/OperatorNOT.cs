/*
 * Negates a single sub-expression, evaluated through ExpressionEngine.EvaluateExpression at one
 * level deeper, and appends indented trace text when a debug buffer is given.
 */
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.server.impl.condition
{
	/// <summary>Generic NOT Operator</summary>
	/// <version> 10.0.1 </version>
	public class OperatorNOT:IOperator
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Condition, typeof(OperatorNOT));
		
		public virtual bool Evaluate(int[] arExpressionIDs, XPHashtable objEnvironment, XPStringBuilder sbDebugText, int nDepth)
		{
			XPStringBuilder sbTabs = new XPStringBuilder();
			if (null != sbDebugText)
			{
				int i = 0;
				// One indent group per level: nDepth 0 gives one group and nDepth 2 gives three.
				for (; i <= nDepth; i++)
				{
					sbTabs.Append("&nbsp&nbsp&nbsp");
				}
				sbDebugText.Append(sbTabs.ToString()).Append(" Applying NOT on:<br>");
				logger.Debug("Experience Rules - Applying NOT on:");
			}
			// Only the first ID is read and any further IDs are ignored. An empty array throws
			// IndexOutOfRangeException, which rises to the caller uncaught.
			bool bResult = ! ExpressionEngine.GetInstance().EvaluateExpression(arExpressionIDs[0], objEnvironment, sbDebugText, nDepth + 1);
			if (null != sbDebugText)
			{
				sbDebugText.Append(sbTabs.ToString()).Append(" Operator NOT returning ").Append(bResult).Append("<br>");
				logger.Debug("Experience Rules - Operator NOT returning " + bResult);
			}
			return bResult;
		}
	}
}
