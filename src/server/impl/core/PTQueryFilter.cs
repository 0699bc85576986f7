/*
 * Holds a query filter as three parallel arrays, for operand, operator and value, all indexed by
 * clause position. One constructor allocates numClauses empty slots in each array. The other wraps
 * a caller's jagged array as it is, and ToArray hands back that same array, so changes made
 * through either side are shared.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log; 
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.core
{
	public class PTQueryFilter:PTBase
	{
	    private static readonly OpenLogger logger = OpenLogService.GetLogger( PortalLogComponents.Core, typeof( PTQueryFilter ) );

		public const int PT_QFI_OPERAND = 0;
		public const int PT_QFI_OPERATOR = 1;
		public const int PT_QFI_VALUE = 2;
		public const int PT_QFI_NUM_VALID_INDICES = 3;
		/// <summary>
		/// Indexed as m_data[role][clause], where role is PT_QFI_OPERAND, PT_QFI_OPERATOR or
		/// PT_QFI_VALUE.
		/// </summary>
		private Object[][] m_data;

		public PTQueryFilter(int numClauses)
		{
			OpenCode.Assert((0 < numClauses));
			m_data = new Object[PT_QFI_NUM_VALID_INDICES][];
			for (int i = 0; i < PT_QFI_NUM_VALID_INDICES; i++)
			{
				m_data[i] = new Object[numClauses];
			}
		}
		public PTQueryFilter(Object[][] queryFilterData)
		{
			OpenCode.Assert((null != queryFilterData));
			// Only the outer length is checked. The three inner arrays are not checked to have
			// equal lengths.
			OpenCode.Assert((queryFilterData.Length == PT_QFI_NUM_VALID_INDICES));
			m_data = queryFilterData;
		}
		public virtual int ClausesCount()
		{
			// The count comes from the operand array alone.
			return m_data[0].Length; //all the elements of m_data should be the same size.
		}
		public virtual Object GetValue(int clause)
		{
			return m_data[PT_QFI_VALUE][clause];
		}
		public virtual void SetValue(int clause, Object filterValue)
		{
			m_data[PT_QFI_VALUE][clause] = filterValue;
		}
		public virtual int GetOperator(int clause)
		{
			return XPConvert.ToInteger(m_data[PT_QFI_OPERATOR][clause]);
		}
		public virtual void SetOperator(int clause, int filterOperator)
		{
			// Operators and operands are stored boxed and read back through XPConvert.ToInteger.
			m_data[PT_QFI_OPERATOR][clause] = (System.Int32) filterOperator;
		}
		public virtual int GetOperand(int clause)
		{
			return XPConvert.ToInteger(m_data[PT_QFI_OPERAND][clause]);
		}
		public virtual void SetOperand(int clause, int filterOperand)
		{
			m_data[PT_QFI_OPERAND][clause] = (System.Int32) filterOperand;
		}
		public virtual Object[][] ToArray()
		{
			return m_data;
		}
	}
} //namespace
