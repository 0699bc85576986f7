using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.core
{
	public partial class PTQueryResult
	{
		/// <summary>
		/// A result that is not sorted by any property; isOrdered only tells callers whether the
		/// rows came back in a meaningful order.
		/// </summary>
		public PTQueryResult(int[] propIDs, object[][] resultSetData, bool isOrdered)
		{
			if (null != resultSetData)
			{
				if (propIDs.Length > resultSetData.Length)
				{
					throw ThrowException(Global.ReplaceTokens("Number of property ids ({0}) > number of result set columns ({1})", propIDs.Length, resultSetData.Length),
							FoundationHResults.E_INVALIDARG);
				}
				if (0 < resultSetData.Length)
					NormalizeResultSetDataTypes(resultSetData);
				m_rowCount = (0 == resultSetData.Length) ? 0 : resultSetData[0].Length;
				m_resultSetData = resultSetData;
			}
			else
			{
				m_rowCount = 0;
				m_resultSetData = null;
			}
			m_columnPropIDs = propIDs;
			m_orderedBy = new int[0][];
			m_isOrdered = isOrdered;
		}

		/// <summary>
		/// A result sorted ascending by one property.
		/// </summary>
		public PTQueryResult(int[] propIDs, int propIDOrderBy, object[][] resultSetData, bool isOrdered)
			: this(propIDs, new int[]{propIDOrderBy}, new int[]{1}, resultSetData, isOrdered)
		{
		}
	}
}
