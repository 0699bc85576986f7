using System;
using com.dalrilia.server;
using com.dalrilia.server.condition;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.marshalers;
using com.dalrilia.openkernel.cache;
using com.dalrilia.openkernel.log;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.web;
using com.dalrilia.openlog;
namespace com.dalrilia.server.impl.condition
{
	/// <summary>Generic Expression Engine <br>
	///  <br> Some guidelines:
	///  Each branch node returns an XPArrayList of two element int[] where the first element
	///  is the expression ID and the second element is the value that should be returned.
	/// </summary>
	public class ExpressionEngine : PTBase, IExpressionEngine
	{
		/// <summary>
		/// Private so that GetInstance is the only way to build the engine; both load flags start
		/// false, so Execute returns -1 until LoadConditionTypes and InitSingleton have each run
		/// once.
		/// </summary>
		private ExpressionEngine() : base()
		{
			
			m_bConditionTypesLoaded = false;
			m_bExpressionsLoaded = false;
			m_bMigrationOn = false;
			// The cache TTL is held in milliseconds, so the configured seconds value is multiplied
			// by 1000, e.g. 600 seconds gives 600000.
			m_lDefaultTTL_MS = com.dalrilia.server.impl.core.GlobalSysInfo.g_dtEndUserObjectCacheTimeoutSeconds * 1000;
			// The capacity is one slot per action type, because each cache entry holds the whole
			// ordered rule list for one action type.
			m_objCacheExpressions = InternalSession.GetCachingService().CreateCache(com.dalrilia.server.condition.ActionTypeEnum.types.Length, "Rules Order Cache");
			m_objHashedConditionTypes = new XPHashtable();
			m_objHashedOperators = new XPHashtable();
			// Operator IDs are stored under string keys, so GetOperator has to convert the ID to a
			// string the same way before the lookup.
			m_objHashedOperators.PutElement(XPConvert.ToString(1), new OperatorOR());
			m_objHashedOperators.PutElement(XPConvert.ToString(2), new OperatorAND());
			m_objHashedOperators.PutElement(XPConvert.ToString(3), new OperatorNOT());
		}

		private static ExpressionEngine INSTANCE;

		private static readonly object INSTANCE_LOCK = new object();
		
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Condition, typeof(ExpressionEngine));
		
		/// <summary>GetInstance - returns the unique instance of the Expression Engine</summary>
		/// <version>10.0.1</version>
		/// <returns>The Expression Engine instance</returns>
		public static ExpressionEngine GetInstance()
		{
			// The check and the assignment are locked, so two threads that make the first call
			// at the same moment share one instance.
			lock (INSTANCE_LOCK)
			{
				if (null == ExpressionEngine.INSTANCE)
				{
					ExpressionEngine.INSTANCE = new ExpressionEngine();
				}
				
				return ExpressionEngine.INSTANCE;
			}
		}
		
		/// <summary>
		/// These constants give the column layout of each int[] entry in the cached lists: [0] is
		/// the expression ID and [1] is the action value.
		/// </summary>
		public const int EXPRESSIONID_COLUMN = 0;

		public const int ACTIONVALUE_COLUMN = 1;

		public const int NUM_COLUMN = 2;

		/// <summary>m_objCacheExpressions - caches the expressions that will be evaluated, in order for each action type</summary>
		/// <version>10.0.1</version>
		private IOKCache m_objCacheExpressions;
		private long m_lDefaultTTL_MS;
		
		/// <summary>m_objHashedConditionTypes - caches the hashed condition types for easy execution of expressions (comparing env. variables with values)</summary>
		/// <version>10.0.1</version>
		private XPHashtable m_objHashedConditionTypes;
		
		/// <summary>m_objHashedOperators - caches the operators used in complex expressions</summary>
		/// <version>10.0.1</version>
		private XPHashtable m_objHashedOperators;
		
		/// <summary>m_bConditionTypesLoaded - says if the condition types are loaded into the expression engine or not</summary>
		/// <version>10.0.1</version>
		private bool m_bConditionTypesLoaded;
		
		/// <summary>m_bExpressionsLoaded - says if all expressions are loaded in the expression engine or not</summary>
		/// <version>10.0.1</version>
		private bool m_bExpressionsLoaded;
		
		/// <summary>m_bMigrationOn - says if the migration is on or not for Rules</summary>
		/// <version> 7.0 </version>
		private bool m_bMigrationOn;
		
		/// <summary>LoadConditionTypes - loads the given hashtable of condtion types into the Expression Engine</summary>
		/// <version>10.0.1</version>
		/// <param name="objConditionTypes">Hashtable with Name(integer) and IConditionServerType(object classes mapping)</param>
		public virtual void LoadConditionTypes(XPHashtable objConditionTypes)
		{
			// A second call is logged and ignored, so the first table loaded stays in use until
			// the process restarts.
			if (m_bConditionTypesLoaded)
			{
				logger.Error("Expression Engine::LoadConditionTypes Init called twice.");
			}
			else
			{
				m_bConditionTypesLoaded = true;
				m_objHashedConditionTypes = objConditionTypes;
			}
		}

		/// <summary>InitSingleton - loads all the expressions form the DB in a singleton, this needs to be called from the application server</summary>
		/// <version>10.0.1</version>
		public virtual void InitSingleton()
		{
			// Only the first call loads anything, and only that call sets the flag that
			// GetExpressionList and Execute check.
			if (m_bExpressionsLoaded)
			{
				logger.Error("Expression Engine::InitSingleton called twice.");
			}
			else
			{
				m_bExpressionsLoaded = true;
				LoadExpressions();
			}
		}
		
		/// <summary>LoadExpressionsLite - loads all the Expressions ids and action values for a certain action type</summary>
		/// <version>9.0.0</version>
		/// <param name="nActionType">They can be: EXP_DEFINITION</param>
		/// <returns>A two column table with [0] -> Expression ID, [1] -> action value</returns>
		/// <seealso cref="ActionTypeEnum">
		/// </seealso>
		public virtual XPArrayList LoadExpressionsLite(int nActionType)
		{
			// Holding the cache lock during the query means readers never see a list that is only
			// partly built for this action type.
			lock (m_objCacheExpressions)
			{
				XPArrayList newCache = new XPArrayList();
				object[][] queryFilter = new object[3][];
				int i = 0;
				// Each filter row holds one value, and all three rows are filled in just below.
				for (; i < 3; i++)
				{
					queryFilter[i] = new object[1];
				}
				/* filter by the action type */
				queryFilter[0][0] = 1048576;
				queryFilter[1][0] = 1;
				queryFilter[2][0] = nActionType;
				IPTQueryResult queryResult = GetExpressions(queryFilter);
				int rows = queryResult.RowCount();
				for (i = 0; i < rows; i++)
				{
					try
					{
						int nAT = queryResult.ItemAsInt(i, 1048576);
						// The query result is checked again, so a row whose action type does not
						// match is logged and left out instead of being cached under the wrong
						// type.
						if (nAT != nActionType)
						{
							logger.Error("ExpressionEngine::LoadExpressionsLite Unable to load the Expression with ID:" + queryResult.ItemAsInt(i, 1) + ". The Expression has an incorrect action type.");
							continue;
						}
						int nObjectID = queryResult.ItemAsInt(i, 1);
						int[] arEntry = new int[2];
						arEntry[0] = nObjectID;
						arEntry[1] = queryResult.ItemAsInt(i, 2097152);
						
						newCache.Add(arEntry);
					}
					catch (System.Exception e)
					{
                        logger.Error(e, "ExpressionEngine::LoadExpressionsLite Unable to load the Expression with ID:" + queryResult.ItemAsInt(i, 1) + ".");
					}
				}
				
				// The list is cached even when it is empty, so an action type with no rules
				// returns an empty list rather than querying again on every call.
				m_objCacheExpressions.InsertNew(nActionType, newCache, m_lDefaultTTL_MS);
				return newCache;
			}
		}

		/// <summary>Get expressions in runtime to load lite</summary>
		/// <param name="queryFilter">filter rule</param>
		private IPTQueryResult GetExpressions(object[][] queryFilter)
		{
			IPTObjectManager expressions = PTSession.GetGuestReadOnlySession().GetExpressions();
			
			// The result order set here is the order Execute tests rules in, and the first match
			// wins, so changing the sort changes which action value is returned.
			return expressions.Query(7340033, 2, new int[]{4194304, 1}, 0, - 1, queryFilter);
		}
		
		/// <summary>LoadExpressions - loads all the Expressions ids and action values</summary>
		/// <version>10.0.1</version>
		public virtual void  LoadExpressions()
		{
			lock (m_objCacheExpressions)
			{
				XPHashtable newCache = new XPHashtable();
				int i;
				// Every known action type starts with an empty list, so GetElement below never
				// returns null for a valid type.
				for (i = 0; i < com.dalrilia.server.condition.ActionTypeEnum.types.Length; i++)
				{
					newCache.PutElement(com.dalrilia.server.condition.ActionTypeEnum.types[i], new XPArrayList());
				}
				IPTQueryResult qresult = GetExpressions(null);
				for (i = 0; i < qresult.RowCount(); i++)
				{
					try
					{
						int nAT = qresult.ItemAsInt(i, 1048576);
						// Rows with action type -1 are kept out of the per-type lists but still go
						// into the info cache, so they can still be evaluated as subexpressions.
						if (nAT != - 1)
						{
							int nObjectID = qresult.ItemAsInt(i, 1);
							int[] arEntry = new int[2];
							arEntry[0] = nObjectID;
							arEntry[1] = qresult.ItemAsInt(i, 2097152);
							// An action type that is not in ActionTypeEnum.types gives null here,
							// and the resulting exception is caught and logged for that row only.
							XPArrayList arTemp = (XPArrayList) newCache.GetElement(nAT);
							arTemp.Add(arEntry);
						}
						/* add to the instance cache class */
						ExpressionInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(qresult.ItemAsInt(i, 1), PTSession.GetGuestReadOnlySession().GetInternalSession());
					}
					catch (System.Exception e)
					{
                        logger.Error(e, "ExpressionEngine::LoadExpressions Unable to load the Expression with ID:" + qresult.ItemAsInt(i, 1) + ".");
					}
				}
				
				for (i = 0; i < com.dalrilia.server.condition.ActionTypeEnum.types.Length; i++)
				{
					m_objCacheExpressions.InsertNew(com.dalrilia.server.condition.ActionTypeEnum.types[i], newCache.GetElement(com.dalrilia.server.condition.ActionTypeEnum.types[i]), m_lDefaultTTL_MS);
				}
			}
		}
		
		/// <summary>ReorderExpressions - replaces the cached expression order for an action type</summary>
		/// <version>7.0.0</version>
		public virtual void ReorderExpressions(int nActionType, XPArrayList xpExpressionsOrder)
		{lock (m_objCacheExpressions)
			{
				// The caller's list is cached as it is, so its entries have to be two-element
				// int[] arrays in evaluation order.
				m_objCacheExpressions.Erase(nActionType);
				m_objCacheExpressions.InsertNew(nActionType, xpExpressionsOrder, m_lDefaultTTL_MS);
			}
		}
		
		/// <summary>GetExpressionList - returns the expressions for a certain action type</summary>
		/// <version>9.0.1</version>
		/// <param name="nActionType">The action type (EXP_DEFINITION).</param>
		/// <returns>An array of Expressions</returns>
		/// <seealso cref="ActionTypeEnum">
		/// </seealso>
		public virtual XPArrayList GetExpressionList(int nActionType)
		{
			if (m_bExpressionsLoaded)
			{
				lock (m_objCacheExpressions)
				{
					object arToBeHandled = m_objCacheExpressions.Find(nActionType);
					
					// A cache miss happens once the TTL expires; only this action type is
					// reloaded, and the lookup is repeated so the cached object is what gets
					// returned.
					if (null == arToBeHandled)
					{
						/* reload all the lite rules upon cache miss */
						LoadExpressionsLite(nActionType);
						arToBeHandled = m_objCacheExpressions.Find(nActionType);
					}
					
					return (XPArrayList) arToBeHandled;
				}
			}
			else
			{
				logger.Error("GetExpressionList: Expression Engine needs to have the Expressions loaded first.");
				return null;
			}
		}
		
		/// <summary>GetConditionTypeObject - returns the condition type object</summary>
		/// <version>10.0.1</version>
		/// <param name="nCondTypeID">Id of the condition type</param>
		/// <returns>Object implementing the condition type</returns>
		public virtual IConditionServerType GetConditionTypeObject(int nCondTypeID)
		{
			if (m_bConditionTypesLoaded)
			{
				return (IConditionServerType) m_objHashedConditionTypes.GetElement(nCondTypeID);
			}
			else
			{
				logger.Error("GetConditionTypeObject: Expression Engine needs to have the Condition Types loaded first.");
				return null;
			}
		}
		
		/// <summary>Execute - executes the expressions defined in the engine using this enviroment (executes for a certain action type)</summary>
		/// <version>9.0.1</version>
		/// <param name="nActionType">The action type (EXP_DEFINITION). Uses the ActionType enum.</param>
		/// <param name="objUserEnvironment">A hashtable with String (Name) and object (Value) that will store the strings to be evaluated</param>
		/// <param name="sbDebugText">A StringBuffer that receives debugging information, null if no debugging information is requested</param>
		/// <returns>The action value of the first expression that matches the environment. -1 if no expression matches the environment, or if there were errors while executing these expressions.</returns>
		/// <seealso cref="ActionTypeEnum">
		/// </seealso>
		public virtual int Execute(int nActionType, XPHashtable objUserEnvironment, XPStringBuilder sbDebugText)
		{
			
			// The log and the -1 return only tell the caller nothing matched; no exception is
			// thrown.
			if (!m_bExpressionsLoaded || !m_bConditionTypesLoaded)
			{
				logger.Error("Execute: Expression Engine needs to have the Expressions and the Condition Types loaded first.");
				return - 1;
			}
			
			// While migration is on, every call returns -1 without reading the cache.
			if (m_bMigrationOn)
			{
				logger.Debug("Execute: Rules are currently being migrated.");
				return - 1;
			}
			
			int nReturnValue = - 1;
			XPArrayList experiences = GetExpressionList(nActionType);
			
			string sActionType = null;
			if (null != sbDebugText)
			{
				switch (nActionType)
				{
					case 1:  sActionType = "Experience Definition";  break;

					default:  sActionType = "Unknown Action Type";  break;
					
				}
				sbDebugText.Append("<br>Evaluating expressions for action type: ").Append(sActionType).Append("<br>");
				logger.Debug("Experience Rules - Evaluating expressions for action type: " + sActionType);
			}
			
			// Rules are tested in cached order and the loop stops at the first match; a rule that
			// throws is logged and counted as no match, so later rules are still tested.
			for (int i = 0; i < experiences.GetSize(); i++)
			{
				int[] arVals = (int[]) experiences.GetElement(i);
				int nExpressionID = arVals[0];
				try
				{
					if (EvaluateExpression(nExpressionID, objUserEnvironment, sbDebugText, 0))
					{
						nReturnValue = arVals[1];
						break;
					}
				}
				catch (System.Exception e)
				{
					logger.Error(e, "ExpressionEngine::Execute Unable to evaluate the Expression with ID:" + nExpressionID + ".");
				}
			}
			
			if (null != sbDebugText)
			{
				string sReturnValue;
				// Action values below zero are shown in the trace as no value found, the same as
				// the -1 returned when nothing matched.
				if (nReturnValue < 0)
				{
					sReturnValue = "No Action Value Found";
				}
				else
				{
					sReturnValue = XPConvert.ToString(nReturnValue);
				}
				sbDebugText.Append("Finished evaluating expressions for action type: ").Append(sActionType).Append(". Resulting action value: ").Append(sReturnValue).Append("<br>");
				logger.Debug("Experience Rules - Finished evaluating expressions for action type: " + sActionType + ". Resulting action value: " + sReturnValue);
			}
			
			return nReturnValue;
		}

		/// <summary>EvaluateExpression - evaluates a certain expression from a certain environment</summary>
		/// <version>9.0.1</version>
		/// <param name="nExpressionID">The ID of the expression we need to evaluate</param>
		/// <param name="objUserEnvironment">A hashtable with String (Name) and object (Value) that will store the strings to be evaluated</param>
		/// <param name="sbDebugText">A StringBuffer that receives debugging information, null if no debugging information is requested</param>
		/// <param name="nDepth">dept in the expression hierarchy</param>
		/// <returns>boolean value returns true the expression is valid and false if it's not</returns>
		public virtual bool EvaluateExpression(int nExpressionID, XPHashtable objUserEnvironment, XPStringBuilder sbDebugText, int nDepth)
		{
			ExpressionInfoCacheEntry objExpression = (ExpressionInfoCacheEntry) (ExpressionInfoCache.CACHE_INSTANCE.FindOrCreateObjectInsecure(nExpressionID, PTSession.GetGuestReadOnlySession().GetInternalSession()));
			if (null == objExpression)
			{
				logger.Error("EvaluateExpression: The expression with id:" + nExpressionID + " was not found in the cache.");
				// ThrowException ends the evaluation here, so objExpression is not null on the
				// lines below.
				ThrowException("EvaluateExpression: The expression with id:" + nExpressionID + " was not found in the cache.", -2147205114);
			}
			bool bReturnValue;
			
			XPStringBuilder sbTabs = new XPStringBuilder();
			if (null != sbDebugText)
			{
				int i = 0;
				// Indentation is one more step than the depth, so a top-level rule at depth 0
				// already gets one step.
				for (; i <= nDepth; i++)
				{
					sbTabs.Append("&nbsp&nbsp&nbsp");
				}
			}
			
			if (objExpression.IsCondition())
			{
				if (null != sbDebugText)
				{
					if (0 == nDepth)
					{
						// Names are HTML-encoded because the trace is HTML, and names are stored
						// text that could otherwise add markup to it.
						sbDebugText.Append(sbTabs.ToString()).Append(" Evaluating simple expression: ").Append(XPHttpUtility.HtmlEncode(objExpression.GetName(null))).Append(" - <br>").Append(sbTabs.ToString()).Append("&nbsp&nbsp ");
						logger.Debug("Experience Rules - Evaluating simple expression: " + XPHttpUtility.HtmlEncode(objExpression.GetName(null)) + " - ");
					}
					else
					{
						sbDebugText.Append(sbTabs.ToString()).Append(" Evaluating a simple subexpression - <br>").Append(sbTabs.ToString()).Append("&nbsp&nbsp ");
						logger.Debug("Experience Rules - Evaluating a simple subexpression - ");
					}
				}
				// The condition type object has to be registered; an unknown ID gives null and an
				// exception, which Execute catches and logs for that rule.
				bReturnValue = GetConditionTypeObject(objExpression.GetConditionTypeID()).Compare(objUserEnvironment, objExpression.GetConditionValue(), sbDebugText);
			}
			else
			{
				if (null != sbDebugText)
				{
					if (0 == nDepth)
					{
						sbDebugText.Append(sbTabs.ToString()).Append(" Evaluating complex expression: ").Append(XPHttpUtility.HtmlEncode(objExpression.GetName(null))).Append("<br>");
						logger.Debug("Experience Rules - Evaluating complex expression:  " + XPHttpUtility.HtmlEncode(objExpression.GetName(null)));
					}
					else
					{
						sbDebugText.Append(sbTabs.ToString()).Append(" Evaluating a complex subexpression<br>");
						logger.Debug("Experience Rules - Evaluating a complex subexpression");
					}
				}
				// Operators call back into EvaluateExpression with depth + 1, so a set of
				// subexpressions that refers back to itself recurses without limit.
				bReturnValue = GetOperator(objExpression.GetOperatorID()).Evaluate(objExpression.QuerySubExpressionIDs(), objUserEnvironment, sbDebugText, nDepth);
			}
			
			if (null != sbDebugText)
			{
				// Only the top level writes a result line, because each operator writes its own
				// result line for the nested levels.
				if (0 == nDepth)
				{
					sbDebugText.Append(sbTabs.ToString()).Append(" Expression: ").Append(XPHttpUtility.HtmlEncode(objExpression.GetName(null))).Append(" returning ").Append(bReturnValue).Append("<br>");
					logger.Debug("Experience Rules - Expression: " + XPHttpUtility.HtmlEncode(objExpression.GetName(null)) + " returning " + bReturnValue);
				}
			}
			
			return bReturnValue;
		}
		
		/// <summary>SetMigrationOn - sets the migration On to true so that the Expressions expressions cache wont be invalidated during migration</summary>
		/// <version>7.0.0</version>
		public virtual void  SetMigrationOn(bool bMigrationOn)
		{
			m_bMigrationOn = bMigrationOn;
		}
		
		/// <summary>IsMigrationOn - returns to true if migration on</summary>
		/// <version>7.0.0</version>
		/// <returns>if Rules migration is on</returns>
		public virtual bool  IsMigrationOn()
		{
			return m_bMigrationOn;
		}
		
		private IOperator GetOperator(int nOpID)
		{
			// An unknown operator ID gives null, and calling Evaluate on it throws.
			return (IOperator) m_objHashedOperators.GetElement(XPConvert.ToString(nOpID));
		}
	}
}
