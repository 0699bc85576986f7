using System;
using System.Data;

using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;

namespace com.dalrilia.openkernel.impl.db
{
  /// <summary>  Forward only database results as IOKDBRow types
  /// </summary>
  public class DBForwardOnlyResultSet : IOKDBForwardOnlyResultSet
  {
    /// <summary>
    /// Starts as the open query context and is set to null once the reader is closed.
    /// </summary>
    private QueryResultSetContext rsc;

    private int rowsToSkip;
    private int numRowsInResultSet;
    private bool rsClosed;

    /// <summary>  Create a forward-only result set
    /// </summary>
    /// <param name="rsc"> -
    /// </param>
    /// <param name="rowsToSkip"> -
    /// </param>
    public DBForwardOnlyResultSet(QueryResultSetContext rsc, int rowsToSkip)
    {
      this.rsc            = rsc;
      this.rowsToSkip     = rowsToSkip;
      numRowsInResultSet  = 0;
      rsClosed            = false;
    }

    /// <summary>  retrieve the next row in forward-only sequence - returns null if no more rows, auto closes
    /// when the last row is fetched.
    /// 
    /// </summary>
    /// <returns> IOKDBRow - the next row in the result set
    /// </returns>
    public IOKDBRow GetNextRow()
    {
      if (rsClosed)
      {
        return null;
      }

      DBRow row = null;
      IDataReader dr = rsc.GetDataReader();

      OpenCode.Assert(dr != null, "GetNextRow() IDataReader == null");

      try
      {
        while (dr.Read())
        {
          // The counter includes skipped rows. With rowsToSkip 2, the first two rows read are
          // discarded and the third is returned.
          if (numRowsInResultSet++ < rowsToSkip)
            continue;

          row = DBCmdBase.BuildDBRow(rsc.GetDatabaseService(), dr);
          break; // row found, bail out of while
        }
      }
      catch (Exception e)
      {
        try
        {
          dr.Close();
          dr = null;
        }
        catch (Exception)
        {
        }

        // After an error the set counts as closed, so later calls return null rather than touching
        // the reader again.
        rsClosed = true;

        if (e is OKSQLException)
          throw (OKSQLException) e;
        else
          throw new OKSQLException(e, rsc.GetQueryText());
      }
      finally
      {
        // A null row means the end of the data or an error. The reader is closed and the context
        // dropped, so the set closes itself after the last row.
        if (row == null)
        {
          if (dr != null)
          {
            try
            {
              dr.Close();
            }
            catch (Exception)
            {
            }

            dr = null;
          }

          rsc = null;
          rsClosed = true;
        }
      }

      return row;
    }


    /// <summary>  Use for cases where you explicitly closed a forward only resultset
    /// 
    /// </summary>
    /// <returns> - true if closed, false otherwise
    /// </returns>
    public bool IsClosed()
    {
      return rsClosed;
    }

    /// <summary>  close the forward only result
    /// 
    /// </summary>
    public void Close()
    {
      // Can be called more than once, and also after the set has closed itself. Errors from
      // closing the reader are ignored.
      if (rsc != null &&
        rsc.GetDataReader() != null)
      {
        try
        {
          rsc.GetDataReader().Close();
        }
        catch (Exception) {}
      }

      rsc = null;
      rsClosed = true;
    }
  }
}
