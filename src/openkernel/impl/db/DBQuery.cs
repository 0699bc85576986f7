/*
 * Collects the parts of one parameterised SQL query: the text, an optional timeout and an ordered
 * list of bound arguments. Each Set method appends a QueryColumn holding the parameter index, a
 * fixed numeric type code and the value, then logs it when debug logging is on. GetArgs hands that
 * same list to whoever builds the command.
 */
using System;

using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.impl.db;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.db
{  
  public class DBQuery
  {
    private const int MAX_TIMEOUT = 54000;
    
    private string queryText;
    private DatabaseService dbMgr;
    /// <summary>
    /// Arguments are kept in call order; setting the same index twice adds a second entry rather
    /// than replacing the first.
    /// </summary>
    private readonly IXPList args = new XPArrayList();
    private int timeout = -1;

    private IOKLogger logger = null;

    public DBQuery(DatabaseService dbMgr, string queryText, int timeout)
    {
      this.dbMgr = dbMgr;
      IOKLogService logService = dbMgr.GetLogService();
      this.logger = logService.GetLogger(
                          logService.GetComponent("OpenKernel.Database"),
                          typeof(DBQuery));

      if (logger.IsDebugEnabled())
       logger.Debug("Create query: '{0}'" , queryText);

      // The whole text is uppercased, including anything inside it; SetQueryText later stores its
      // argument as given.
      this.queryText = queryText.ToUpper(); // for case insensitive DB support

      // Only 1 to 53999 or exactly -1 is kept; anything else leaves the default -1. For example,
      // 54000 or 0 gives -1 and 30 gives 30.
      if ((timeout > 0 && timeout < MAX_TIMEOUT) || timeout == -1)
      {
        this.timeout = timeout;
      }
    }

    virtual internal void SetNull(int index, int x)
    {
      // The value stored is the SQL type code x itself, which the debug line turns into a name.
      args.Add(new QueryColumn(index, 8, x));
      
      if (logger.IsDebugEnabled())
      {
        logger.Debug("setNull, index: " + index + ", type: " +   
                     DBSQLTypes.GetStringForDBSQLType(x));
      }
    }

    virtual internal void SetInt(int index, int x)
    {
      args.Add(new QueryColumn(index, 7, x));

      if (logger.IsDebugEnabled())
      {
        logger.Debug("setInt, index: " + index + ", value: " + x + ".");
      }
    }

    virtual internal void SetFloat(int index, float x)
    {
      QueryColumn qc = new QueryColumn(index, 6, x);

      args.Add(qc);

      if (logger.IsDebugEnabled())
      {
        logger.Debug("setFloat, index:" + index + ", value: " + x + ".");
      }
    }

    virtual internal void SetString(int index, string x)
    {
      args.Add(new QueryColumn(index, 14, x));

      if (logger.IsDebugEnabled())
      {
        logger.Debug("setString, index: " + index + ", len: " + x.Length +
                     ", value: " + x + ".");
      }
    }

    virtual internal void SetDate(int index, XPDateTime x)
    {
      // Stores the object wrapped by the XPDateTime rather than the wrapper.
      args.Add(new QueryColumn(index, 3, x.GetUnderlyingObject()));
      
      if (logger.IsDebugEnabled())
      {
        logger.Debug("setDate, index: {0}, value: {1}.", index, x.GetUnderlyingObject().ToString());
      }
    }

    virtual internal void SetBlob(int index, byte[] x)
    {
      args.Add(new QueryColumn(index, 10, x));

      if (logger.IsDebugEnabled())
      {
        logger.Debug("setBlob, index: {0}.", index);
      }
    }

    virtual internal void SetClob(int index, char[] x)
    {
      args.Add(new QueryColumn(index, 11, x));

      if (logger.IsDebugEnabled())
      {
        logger.Debug("setClob, index: {0}.", index);
      }
    }

    virtual internal void SetNClob(int index, char[] x)
    {
      args.Add(new QueryColumn(index, 12, x));

      if (logger.IsDebugEnabled())
      {
        logger.Debug("setNClob, index: {0}.", index);
      }
    }

    virtual public int GetTimeout()
    {
      return timeout;
    }

    virtual public string GetQueryText()
    {
      return queryText;
    }

    virtual public void SetQueryText(string queryText)
    {
      this.queryText = queryText;
    }

    virtual public IXPList GetArgs()
    {
      // This is the live list the setters append to, so later Set calls still show up in it.
      return args;
    }
  }
}
