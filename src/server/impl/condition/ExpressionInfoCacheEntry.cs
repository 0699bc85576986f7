/*
 * Holds an in-memory copy of one stored expression, so evaluation reads its fields from here
 * instead of reopening the object each time. ExpressionInfoCache creates an entry and calls
 * Initialize once; after that only the getters are used. IsCondition decides which fields matter.
 * A condition uses the condition type ID and value. An operator node uses the operator ID and the
 * sub-expression IDs.
 */
using System;
using com.dalrilia.server;
using com.dalrilia.server.condition;
using com.dalrilia.server.impl.core;
namespace com.dalrilia.server.impl.condition
{
	
	/// <summary>Title: ExpressionInfo Cache Entry<p>
	/// Description: ExpressionInfo objects<p>
	/// </p></summary>
	/// <version> 10.0.1 </version>
	public class ExpressionInfoCacheEntry:DalriliaObjectCacheEntry
	{
		/// <summary>
		/// -1 marks an entry that is not yet filled; Initialize sets the real ID and rejects any
		/// second call.
		/// </summary>
		private int m_nExpressionID = - 1;
		private System.String m_strExpressionName;
		private System.String m_strExpressionDesc;
		private bool m_bIsCondtion = true;
		private int m_nCondTypeID = - 1;
		private IValue m_objCondValue = null;
		/// <summary>
		/// ExpressionEngine maps 1, 2 and 3 to OR, AND and NOT; any other ID finds no operator
		/// there.
		/// </summary>
		private int m_nOpID = - 1;
		private int[] m_arSubExpressionIDs = null;
		private int m_nActionType = - 1;
		private int m_nActionValue = 0;
		private int m_nTopicPos = 0;
		
		public ExpressionInfoCacheEntry()
		{
		}
		
		public virtual bool Initialize(int nExpressionID, InternalSession internalsession)
		{
			if (- 1 != m_nExpressionID)
			{
				throw ThrowException("Error initializing cache entry: entry already initialized", -2147418113);
			}
			/* impersonate the root user to open the expression */
			IPTSession objRootSession = internalsession.DangerousImpersonateUserLight(1);
			IPTExpression objExpression = (IPTExpression) (objRootSession.GetExpressions().Open(nExpressionID, false));
			/* copy over fields */
			m_nExpressionID = nExpressionID;
			m_strExpressionName = objExpression.GetName();
			m_strExpressionDesc = objExpression.GetDescription();
			m_bIsCondtion = objExpression.IsCondition();
			m_nCondTypeID = objExpression.GetConditionTypeID();
			m_objCondValue = objExpression.GetConditionValue();
			m_nOpID = objExpression.GetOperatorID();
			m_arSubExpressionIDs = objExpression.QuerySubExpressionIDs();
			m_nActionType = objExpression.GetActionType();
			m_nActionValue = objExpression.GetActionValue();
			m_nTopicPos = objExpression.GetTopicPos();
			return true;
		}

		public override int GetObjectID()
		{
			return m_nExpressionID;
		}
		
		public override System.String GetName(InternalSession internalsession)
		{
			return m_strExpressionName;
		}

		public override System.String GetDescription(InternalSession internalsession)
		{
			return m_strExpressionDesc;
		}

		public override IPTAccessList GetACL()
		{
			/* default ACLs are not part of the info cache */
			/* will always return null */
			return null;
		}
		
		public virtual bool IsCondition()
		{
			return m_bIsCondtion;
		}

		/// <summary>
		/// Returns the stored array itself, so callers share it with this entry.
		/// </summary>
		public virtual int[] QuerySubExpressionIDs()
		{
			return m_arSubExpressionIDs;
		}

		public virtual int GetOperatorID()
		{
			return m_nOpID;
		}
		
		public virtual int GetConditionTypeID()
		{
			return m_nCondTypeID;
		}

		public virtual IValue GetConditionValue()
		{
			return m_objCondValue;
		}

		public virtual int GetActionType()
		{
			return m_nActionType;
		}

		public virtual int GetActionValue()
		{
			return m_nActionValue;
		}
		
		public virtual int GetTopicPos()
		{
			return m_nTopicPos;
		}
		
		public override string GetPrimaryName()
		{
			return m_strExpressionName;
		}
	}
}
