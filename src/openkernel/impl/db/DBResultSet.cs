using System.Data.Common;

using DBConnection = System.Data.Common.DbConnection;

using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.db;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.db
{
  /// <summary> Iterface for providing random read only access to database query results.
  /// </summary>
  public class DBResultSet : IOKDBResultSet 
  {
    private const int RESULT_SET_INITIAL_CAPACITY = 50;

    private readonly IXPList rows;

    public DBResultSet() : base()
    {
      rows = new XPArrayList(RESULT_SET_INITIAL_CAPACITY);
    }

    /// <param name="index">
    /// </param>
    /// <returns> IOKDBRow - the row or null if index is bad
    /// </returns>
    /// <seealso cref="IOKDBRow">
    /// </seealso>    
    public IOKDBRow GetRow(int index)
    {
      // An index at or past the end returns null instead of throwing.
      return (index < rows.GetSize()) ? (IOKDBRow) rows.GetElement(index) : null;
    }

    /// <returns> boolean
    /// </returns>
    public bool IsEmpty()
    {
      return rows.IsEmpty();
    }

    /// <returns> int
    /// </returns>
    public int GetNumRows()
    {
      return rows.GetSize();
    }

    /// <returns> IXPList(IOKDBRow)
    /// </returns>
    public virtual IXPList GetRowsAsList()
    {
      // This returns the internal list itself, so any change to it alters this result set.
      return rows;
    }
       
    internal virtual void AddRow(IOKDBRow row)
    {
      rows.Add(row);
    }
  }
}
