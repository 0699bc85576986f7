using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.util;

namespace com.dalrilia.server.impl.core
{
	public partial class PTQueryResult : PTBase, IPTQueryResult, IPTUnknown {
		/// <summary>
		/// Columns, Data and OrderedBy return the internal arrays themselves, not copies. Changing
		/// them changes this result, and changing the propIDs after the column mapping is built
		/// leaves the mapping stale.
		/// </summary>
		virtual public int[] Columns()  
		{
			try
			{
				return m_columnPropIDs;
			}
			catch(System.Exception ex)
			{
				// Each public accessor logs the failure and rethrows it wrapped in an XPException
				// whose message names the method and its arguments.
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.Columns"});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);
			}
		}

		virtual public object[][] Data()  
		{
			try
			{
				return m_resultSetData;
			}
			catch(System.Exception ex)
			{
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.Data"});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);
			}
		}

		virtual public int IsOrdered()  
		{
			try
			{
				// The flag is exposed as 1 or 0 rather than bool to match the interface's int
				// return type.
				return m_isOrdered ? 1 : 0;
			}
			catch(System.Exception ex)
			{
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.IsOrdered"});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);
			}
		}

		virtual public int[][] OrderedBy()  	// return the list of propids that this result is sorted by
		{
			try
			{
				return m_orderedBy;
			}
			catch(System.Exception ex)
			{
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.OrderedBy"});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);
			}
		}

		virtual public int RowCount()  
		{
			try
			{
				return m_rowCount;
			}
			catch(System.Exception ex)
			{
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.RowCount"});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);
			}
		}

		virtual public int ItemAsInt(int rowNum, int propID)  
		{
			try
			{
				//..eg,  convert from Double to int or from String to Int
				return(Global.GetAPIMethodValueAsInt(ItemAsObject(rowNum,propID)));
			}
			catch(System.Exception ex)
			{
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.ItemAsInt", "rowNum",rowNum, "propID",propID});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);
			}
		}

		virtual public string ItemAsString(int rowNum, int propID)  
		{
			try
			{
				object oItem = ItemAsObject(rowNum,propID);
				return(Global.GetAPIMethodValueAsString(oItem));
			}
			catch(System.Exception ex)
			{
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.ItemAsString", "rowNum",rowNum, "propID",propID});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);
			}
		}

		virtual public XPDateTime ItemAsXPDateTime(int rowNum, int propID)  
		{
			try
			{
				object oItem = ItemAsObject(rowNum,propID);
				return(Global.GetAPIMethodValueAsXPDateTime(oItem));
			}
			catch(System.Exception ex)
			{
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.ItemAsXPDateTime", "rowNum",rowNum, "propID",propID});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);
			}
		}

		virtual public float ItemAsFloat(int rowNum, int propID)  
		{
			try
			{
				return(Global.GetAPIMethodValueAsFloat(ItemAsObject(rowNum,propID)));
			}
			catch(System.Exception ex)
			{
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.ItemAsFloat", "rowNum",rowNum, "propID",propID});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);
			}
		}

		virtual public double ItemAsDouble(int rowNum, int propID)  
		{
			try
			{
				return(Global.GetAPIMethodValueAsDouble(ItemAsObject(rowNum,propID)));
			}
			catch(System.Exception ex)
			{
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.ItemAsDouble", "rowNum",rowNum, "propID",propID});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);
			}
		}

		virtual public object ItemAsObject(int rowNum, int propID)  
		{
			try
			{
				SetupColumnMappingIfNeeded();
				int propIDIndex = GetPropIDIndex(propID);
				int firstColOfResultSet = m_mapPropIDToRawColumn[propIDIndex];
				// A negative first column means the propID is not in this result. When the data
				// was null, m_rowCount is 0, so every call lands here.
				if (firstColOfResultSet < 0 || rowNum < 0 || rowNum >= m_rowCount)
				{
					throw ThrowException("Error in QueryResult::Item. Invalid row: " + rowNum + " or property ID: " + propID, com.dalrilia.openfoundation.util.FoundationHResults.E_INVALIDARG);
				}

				int colCount = m_mapPropIDColumnCount[propIDIndex];
				// A property spread over several columns is returned as the concatenation of its
				// string pieces in column order. Null pieces are skipped, so all-null pieces give
				// an empty string, not null.
				if (colCount > 1)
				{
					//..this PropID was spread across > 1 column.  The data is
					//  of type String.  'stitch' the data back together now.
					XPStringBuilder sbStitchedData = new XPStringBuilder();
					for (int cnt = 0; cnt < colCount; cnt++)
					{
						object oColData = GetDataAtRowAndColumn(rowNum, firstColOfResultSet + cnt);
						if (null == oColData)
						{
							continue;
						}
						else if (oColData is string)
						{
							sbStitchedData.Append((string)oColData);
						}
						else
						{
							throw ThrowException("Error in PTQueryResult::ItemAsObject. Invalid field data. Expected a string or null", com.dalrilia.openfoundation.util.FoundationHResults.E_FAIL);
						}
					}
					return(sbStitchedData.ToString());
				}
				else
				{
					// A count of 0 is impossible here, because a mapped first column always has
					// its count incremented in the same pass.
					OpenCode.Assert(colCount == 1);
					return(GetDataAtRowAndColumn(rowNum,firstColOfResultSet));
				}
			}
			catch (System.Exception ex)
			{
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.ItemAsObject", "rowNum",rowNum, "propID",propID});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);			
			}
		}

		virtual public bool ContainsPropID(int propID)
		{
			try
			{
				SetupColumnMappingIfNeeded();
				return(-1 != m_mapPropIDToRawColumn[GetPropIDIndex(propID)]);
			}
			catch(System.Exception ex)
			{
				string sErr = Global.DescribeFuncForError(ex, new object[]{"PTQueryResult.ContainsPropID", "propID",propID});
				logger.Warn(ex, sErr);
				throw com.dalrilia.openfoundation.util.XPException.GetInstance(sErr, ex);			
			}
		}

		public PTQueryResult(int[] propIDs, object[][] resultSetData) : this(propIDs, resultSetData, true) 
		{
		}

		/// <summary>
		/// Builds the propID-to-column maps once, on first use, from m_columnPropIDs. For example,
		/// columns {0, 4, 4, 8} give index 2 -&gt; first column 1 with count 2, and index 3 -&gt;
		/// column 3 with count 1.
		/// </summary>
		protected virtual void SetupColumnMappingIfNeeded()
		{
			if (m_colMappingInitialized)
				return;
			
			//..initialize the maps
			for (int x=0; x<MAX_NUM_PROPIDS; x++) 
			{ 
				m_mapPropIDToRawColumn[x] = -1; 
				m_mapPropIDColumnCount[x] = 0;
			}
			
			//..run through result set
			int cColInPropIDList = m_columnPropIDs.Length;
			int lastPropID = -1;

			for(int iTmp = 0; iTmp < cColInPropIDList; iTmp++) 
			{		
				//..ignore column if PropID==0  -- Row Info column
				int thisPropID = m_columnPropIDs[iTmp];
				// Columns whose propID is 0 are never mapped. They also leave lastPropID
				// unchanged, so {4, 0, 4} still counts as adjacent.
				if (0 == thisPropID)
					continue;

				//..first entry for this PropID
				int propIDIndex = GetPropIDIndex(thisPropID);
				int firstColumnForThisPropID = m_mapPropIDToRawColumn[propIDIndex];
				if (firstColumnForThisPropID < 0)
				{
					m_mapPropIDToRawColumn[propIDIndex] = iTmp;
				}
				else
				{
					//..this propID has spread to another column.  To be safe,
					//  confirm that the data is of type string, and that the preceding propID was the same
					if (lastPropID > 0 && thisPropID != lastPropID)
					{
						throw ThrowException("Found a repeat property id that was not immediately preceding previous one.", com.dalrilia.openfoundation.util.FoundationHResults.E_INVALIDARG);
					}
					// Only row 0 of the property's first column is checked for string type. Later
					// rows are checked when ItemAsObject stitches them.
					if (m_rowCount > 0)
					{
						int colInRawResultSet = m_mapPropIDToRawColumn[propIDIndex];
						object oColData = GetDataAtRowAndColumn(0, colInRawResultSet);
						if (oColData != null && !(oColData is string))
						{
							throw ThrowException("Multiple property IDs of non-string type found.", com.dalrilia.openfoundation.util.FoundationHResults.E_INVALIDARG);
						}
					}
				}

				//..track that another column was fond for this property
				m_mapPropIDColumnCount[propIDIndex]++;

				lastPropID = thisPropID;
			}

			//..done.
			m_colMappingInitialized = true;
		}

		/// <summary>
		/// The data is column-major: the outer index is the column and the inner index is the row.
		/// </summary>
		protected virtual object GetDataAtRowAndColumn(int rowIndex, int columnIndex)
		{
			return m_resultSetData[columnIndex][rowIndex];
		}

		/// <summary>
		/// The one-argument overload always passes true, so any propID that is not a single bit
		/// within the first MAX_NUM_PROPIDS positions throws here instead of returning -1.
		/// </summary>
		private int GetPropIDIndex(int index)
		{
			//..The ColumnPropIDs array contains the entire ancestor chain for a category, and
			//  this can have > MAX_NUM_PROPIDs.  Use a throwError flag here to avoid 
			//  returning an exception when the category's ancestor chain is large.
			return GetPropIDIndex(index, true);
		}

		/// <summary>
		/// A propID must be exactly one set bit, and its index is that bit's position. For example,
		/// propID 8 (1 &lt;&lt; 3) gives index 3. Zero, or a value with two bits set such as 12,
		/// never matches and ends in the error or -1.
		/// </summary>
		private int GetPropIDIndex(int index, bool throwError)
		{
			int iTmp = 0;
			while(1 << iTmp != index)
			{
				if(MAX_NUM_PROPIDS == iTmp)
				{
					if (throwError)
						throw ThrowException("Error in PTQueryResult::GetPropIDIndex: invalid propertyID " + index,
							com.dalrilia.openfoundation.util.FoundationHResults.E_INVALIDARG);
					else
						return -1;
				}
				iTmp++;
			}
			return iTmp;
		}

		/// <summary>
		/// resultSetData may have more columns than propIDs, but not fewer. The row count is taken
		/// from column 0, so every column is expected to have the same length.
		/// </summary>
		public PTQueryResult(int[] propIDs, int[] propIDsOrderBy, int[] sortOrderAscOrDesc, object[][] resultSetData, bool isOrdered)  
		{
			//..normalize resultset data content type, in the event that OpenDB fed the data as invalid types
			if (null != resultSetData)
			{
				//..confirm resultSetData has same number of columns as propIDs
				if (propIDs.Length > resultSetData.Length)
				{
					throw ThrowException(Global.ReplaceTokens("Number of property ids ({0}) > number of result set columns {{1})", propIDs.Length, resultSetData.Length),
							com.dalrilia.openfoundation.util.FoundationHResults.E_INVALIDARG);
				}

				//..normalize data types
				NormalizeResultSetDataTypes(resultSetData);
				OpenCode.Assert(null != resultSetData[0]);
				m_rowCount = resultSetData[0].Length;
				m_resultSetData = resultSetData;
			}
			else
			{
				m_rowCount = 0;
				m_resultSetData = null;
			}

			//..confirm args
			if (propIDsOrderBy.Length != sortOrderAscOrDesc.Length)
				throw ThrowException("number of property ids in order by != sort order columns",
							com.dalrilia.openfoundation.util.FoundationHResults.E_INVALIDARG);

			//..save args
			m_columnPropIDs = propIDs;

			// At least one order-by entry is expected, and every sort flag must be 0 or 1. Each
			// entry becomes a two-slot row of {propID, flag}.
			OpenCode.Assert(propIDsOrderBy.Length != 0);
			m_orderedBy = new int[propIDsOrderBy.Length][];
			for (int i=0; i < propIDsOrderBy.Length; i++)
			{
				m_orderedBy[i] = new int[ORDERBY_ARRAY_COL_MAX];
			}

			for (int iTmp=0; iTmp < propIDsOrderBy.Length; iTmp++)
			{
				int iOrderByVal = propIDsOrderBy[iTmp];
				int iDescendingAscendingVal = sortOrderAscOrDesc[iTmp];
				OpenCode.Assert(1==iDescendingAscendingVal || 0==iDescendingAscendingVal);
				m_orderedBy[iTmp][ORDERBY_ARRAY_COL_PROPID] = iOrderByVal;
				m_orderedBy[iTmp][ORDERBY_ARRAY_COL_ASC_OR_DESC] = iDescendingAscendingVal;
			}
			m_isOrdered = isOrdered;
		}

		private void NormalizeResultSetDataTypes(object[][] resultSet)
		{
			int numberRows = resultSet[0].Length;
			int numberColumns = resultSet.Length;
			for(int x = 0; x < numberRows; x++)
			{
				for(int y = 0; y < numberColumns; y++)
				{
					object oldObject = resultSet[y][x];
					object newObject = StandardizeResultSetValueType(oldObject);
					resultSet[y][x] = newObject;
				}
			}
		}

		/// <summary>
		/// An XPDateTime at or before Global.INVALID_DATE becomes null, so callers see a missing
		/// date rather than a sentinel value. All other values pass through unchanged.
		/// </summary>
		private object StandardizeResultSetValueType(object resultSetValue)
		{
			//..convert an invalid XPDateTime to null.
			//  A date is considered invalid if it is at or before the invalid date.
			if (resultSetValue is XPDateTime)
			{
				if (((XPDateTime)resultSetValue).GetTimeInMilliSeconds() <= Global.INVALID_DATE.GetTimeInMilliSeconds())
				{
					return null;
				}
			}
			return resultSetValue;
		}
		
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(PTQueryResult));

		private static int ORDERBY_ARRAY_COL_MAX = 2;		//..number of columns in the m_orderedBy array
		private static int ORDERBY_ARRAY_COL_PROPID = 0;	//..index of PropID column
		private static int ORDERBY_ARRAY_COL_ASC_OR_DESC = 1;	//..index of Asc/Desc column

		/// <summary>
		/// Both maps are indexed by bit position, not by propID. Entries are -1 and 0 until
		/// SetupColumnMappingIfNeeded fills them.
		/// </summary>
		private readonly int[] m_mapPropIDToRawColumn = new int[MAX_NUM_PROPIDS];	//..maps from PropID index to the column or columns in the raw OpenDB resultset
		private readonly int[] m_mapPropIDColumnCount = new int[MAX_NUM_PROPIDS];	//..number of columns in the raw OpenDB resultset for each PropID index
		private static int MAX_NUM_PROPIDS = 32;			//..maximum number of PropIDs in a result.
		private bool m_isOrdered = false;					//..true if results were sorted by ORDERBY

		private int[] m_columnPropIDs;						//..Array of size(results columns), containing the propid that corresponds to each column
		private int[][] m_orderedBy;						//..Array [num columns being ordered by][ORDERBY_ARRAY_COL_MAX], containing
															//  the PropID, and Asc/Desc flag in each respective column of each row
		private object[][] m_resultSetData;					//..the data itself, an Array of columns (Object arrays whose length = row count)
		private bool m_colMappingInitialized = false;
		/// <summary>
		/// This stays -1 only until a constructor sets it. It is 0 when there is no data.
		/// </summary>
		private int m_rowCount = -1;
	}//..end of PTQueryResult
}
