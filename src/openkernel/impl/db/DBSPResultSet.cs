using System;

using DDTek.Oracle;

using OKDBConstants=com.dalrilia.openkernel.db.OKDBConstants;
using IOKDBRow=com.dalrilia.openkernel.db.IOKDBRow;
using IOKDBResultSet=com.dalrilia.openkernel.db.IOKDBResultSet;
using IOKDBSPResultSet=com.dalrilia.openkernel.db.IOKDBSPResultSet;
using OpenDBUtils=com.dalrilia.openkernel.util.OpenDBUtils;
using OpenCode=com.dalrilia.openkernel.util.OpenCode;
using IOKLogger=com.dalrilia.openkernel.log.IOKLogger;
using IOKLogService=com.dalrilia.openkernel.log.IOKLogService;

using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.db
{
	/// <summary> Provides access to the result of a DBStoredProcedureCommand.  It provides
	/// the implementation of all approved methods declared in IOKDBSPResultSet.
	/// This class wraps a DBResultSet, providing connectivity to all methods
	/// available for IOKDBResultSets.
	/// </summary>
	public class DBSPResultSet:IOKDBSPResultSet, IOKDBResultSet
	{        
        private DatabaseService dbMgr;
        /// <summary>
        /// Out param values keyed by their registered index, filled only by the SetOP methods
        /// below.
        /// </summary>
        private readonly XPHashtable spOutParams = new XPHashtable();
        DBResultSet ptrs = null;
        IOKLogger logger = null;
		
		/// <summary> convenience constructor for no out params and no result set.  This
		/// is used when the query being executed contains neither (eg. an insert).
		/// </summary>
		internal DBSPResultSet(DatabaseService dbMgr)
		{
			this.dbMgr = dbMgr;
			InitLogger();
			this.ptrs = new DBResultSet();
		}
		
		/// <summary> Constructor for a DBSPResultSet.
		/// 
		/// </summary>
		/// <param name="dbMgr">converts out params to proscribed SQL types
		/// 
		/// </param>
		/// <param name="xprs">result set following stored procedure execution
		/// </param>
		internal DBSPResultSet(DatabaseService dbMgr, DBResultSet xprs)
		{
			this.dbMgr = dbMgr;
			InitLogger();
			// A null result set is replaced by an empty one so IsEmpty() and GetNumRows() always
			// work on the returned object.
			if (xprs == null)
			{
				this.ptrs = new DBResultSet();
			}
			else
			{
				this.ptrs = xprs;
			}
		}
		
		/// <summary> init helper
		/// 
		/// </summary>
		private void  InitLogger()
		{
			IOKLogService logService = dbMgr.GetLogService();
			logger = logService.GetLogger(logService.GetComponent("OpenKernel.Database"), typeof(DBSPResultSet));			
		}

		/// <summary> Takes the native registered param index value of a registered out param and returns
		/// its (int) value.
		/// 
		/// </summary>
		/// <param name="index">     value of registered out parameter
		/// 
		/// </param>
		/// <returns> integer representation of the proscribed SQL type of a registered out param
		/// 
		/// </returns>
		public int GetOPInt(int index)
		{						
			// The unboxing cast requires the stored value to be exactly an int; a value stored
			// through another setter throws InvalidCastException.
			return (int) spOutParams.GetElement(index);
		}

		/// <summary> Takes a registered out param value and returns its (float) value.
		/// 
		/// </summary>
		/// <param name="index">     value of registered out parameter
		/// 
		/// </param>
		/// <returns> float representation of the proscribed SQL type of a registered out param
		/// 
		/// </returns>
		public float GetOPFloat(int index)
		{						
			// Unboxing needs an exact float; SetOPFloat is the only setter that stores one.
			return (float) spOutParams.GetElement(index);
		}
		
		/// <summary> Takes a native registered param index value and returns its (String) value.
		/// 
		/// </summary>
		/// <param name="index">     value of registered out param
		/// 
		/// </param>
		/// <returns> String value representation of the proscribed SQL type of a registered out param
		/// 
		/// </returns>
		public System.String GetOPString(int index)
		{						
			return (System.String) spOutParams.GetElement(index);
		}
		
		/// <summary> Takes a native registered param index value and returns its (XPDate) value.
		/// 
		/// </summary>
		/// <param name="index">     value of registered out param
		/// 
		/// </param>
		/// <returns> XPDate value representation of the proscribed SQL type of a registered out param
		/// 
		/// </returns>
		public XPDateTime GetOPDate(int index)
		{						
            return (XPDateTime) spOutParams.GetElement(index);			
		}

		/// <summary> the IOKDBResultSet can be obtained from the IOKDBSPResultSet for methods
		/// such as: GetRow(index) etc.
		/// 
		/// </summary>
		/// <returns> DBResultSet row element
		/// </returns>
		public IOKDBResultSet GetDBResultSet()
		{			
			return ptrs;
		}

		/// <summary> returns a row result set.
		/// 
		/// </summary>
		/// <param name="index">the ordinal index of the row
		/// </param>
		/// <returns> DBRow within the result set
		/// </returns>
		public IOKDBRow GetRow(int index)
		{			
			return ptrs.GetRow(index);
		}
	
		/// <summary> method to tell if the DB result set is empty or not
		/// 
		/// </summary>
		/// <returns> whether result set is empty
		/// </returns>
		public bool IsEmpty()
		{			
			return ptrs.IsEmpty();
		}
		
		/// <summary> tells the num of rows in DB result set
		/// 
		/// </summary>
		/// <returns> num of rows in result set
		/// 
		/// </returns>
		public int GetNumRows()
		{			
			return ptrs.GetNumRows();
		}

		/// <summary> Stores the int value of a registered out parameter.
		/// 
		/// </summary>
		/// <param name="index">    index of the registered parameter
		/// </param>
		/// <param name="val">value of the registered parameter
		///
		/// </param>		
		internal virtual void  SetOPInt(int index, int val)
		{			
			spOutParams.PutElement(index, val);
			logger.Debug("SetOPInt, index: {0}, value: {1}.", index, val);
		}
		
		internal virtual void  SetOPString(int index, System.String val)
		{
			spOutParams.PutElement(index, val);
			logger.Debug("SetOPString, index: {0}, value: {1}.", index, val);
		}
		
		internal virtual void  SetOPDate(int index, XPDateTime val)
		{
			spOutParams.PutElement(index, val);
			// A null date throws here because GetUnderlyingObject is called for the log message
			// even when debug is off.
			logger.Debug("SetOPTime, index: {0}, value: {1}.", index, val.GetUnderlyingObject());
		}
		
		internal virtual void  SetOPFloat(int index, float val)
		{
			spOutParams.PutElement(index, val);
			logger.Debug("SetOPFloat, index: {0}, value: {1}.", index, val);
		}
	}
}
