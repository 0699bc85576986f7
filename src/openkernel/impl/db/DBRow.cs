using System;

using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.util;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.db
{	
	/// <summary>  Simple database row.  It implements all of the IOKDBRow methods, in addition
	/// to allowing its state to be modified.  Therefore, it is useful both for query
	/// results and for a kernel cache.  Furthermore, all getXXXX() methods work
	/// in terms of column names, as well as column indexes.
	/// 
	/// Presently, this class stores only the "essential" column data.  For more extended
	/// support, metadata should also be available to clients via the IOKDBRow interface.
	/// 
	/// Implementation: To support both name and index-based getXXXX() methods from the IOKDBRow
	/// interface, we store two collections into the DBRow instance.  We store a list of 
	/// Columns and map strings (column names) to indexes in the column list.
	/// 
	/// Note: The implementation uses column lists to extract and set columns in a row for
	/// two reasons.  One, it keeps the amount of code to maintain small and reduces the
	/// temptation of one method to dupicate part of the code of another in this class.
	/// Two, it makes the code more easily reusable for a possible derived class of DBRow.
	/// Furthermore, the programs for setting and getting a column by index value are almost
	/// identical owing to the fact that the underlying collection is in index-order.
	/// That is, since the column list is itself in index-order, we could directly add/get
	/// the columns using the index; however, this wouldn't work in a derived class of dbrow
	/// where we don't want the derived class to have to call a super-class constructor and
	/// add columns in a particular order.
	/// 	
	///</summary>
	public class DBRow:IOKDBRow
	{				
		/// <summary> To minimize memory usage, the capacity of the name->index map should
		/// probably be 1 pct higher than its load factor.  (Namely, for a load factor of
		/// 20, we should give an initial capacity of 21.  Otherwise, the map wastes space.
		/// In particular, .Net seems to resize the map to 89%, effectively wiping out
		/// all our previous saving.)
		/// </summary>
		private const int INITIAL_MAP_CAPACITY = 20;
		
		
		/// <summary> constructor </summary>
		public DBRow(DatabaseService dbMgr)
		{
            // The row keeps the service only to ask which database it came from; GetInt converts
            // differently for SQL Server.
            this.dbMgr = dbMgr;
		}

		

		
		/////////////////////////////////////////////////////////////////////////////////////////////
		//              
		// DATA ACCESSORS: string or integer lookups of column information
		//
		/////////////////////////////////////////////////////////////////////////////////////////////
		
		public int GetInt(int index)
		{			
			// Index lookup goes straight to the column list, so an index outside
			// 0..GetNumColumns()-1 fails in the list rather than with an OKSQLException.
			System.Object obj = ((Column) row.GetElement(index)).GetValue();
            if (obj is System.DBNull)
            {
                // A database NULL reads as 0, so callers cannot tell NULL from a stored zero
                // through this method.
                return 0;
            }
            else if (dbMgr.IsMSSQL())
            {
                // SQL Server values go through XPConvert rather than Convert.ToInt32; both
                // branches must stay in step with the by-name overload below.
                return com.dalrilia.openfoundation.util.XPConvert.ToInteger(obj);
            }
            else
            {
                return (System.Int32)System.Convert.ToInt32(obj);
            }            						
		}
		public int GetInt(System.String colName)
		{
			// Name lookup is case-insensitive because both the stored names and the requested name
			// are upper-cased.
			System.Object obj = InternalGetColumn(colName);
            if (obj is System.DBNull)
            {
                return 0;
            }
            else if (dbMgr.IsMSSQL())
            {
                return com.dalrilia.openfoundation.util.XPConvert.ToInteger(obj);
            }
            else
            {
                return (System.Int32)System.Convert.ToInt32(obj);
            }            						
		}
		public System.String GetString(int index)
		{			
			System.Object obj = InternalGetColumn(index);
			if (obj is System.DBNull)
				return null;
			// The cast throws InvalidCastException if the column holds anything but a string; no
			// conversion is attempted.
			return (System.String)obj;
		}
		public System.String GetString(System.String colName)
		{
			System.Object obj = InternalGetColumn(colName);
			if (obj is System.DBNull)
				return null;
			return (System.String)obj;
		}
		public float GetFloat(int index)
		{
			System.Object obj = InternalGetColumn(index);
			if (obj is System.DBNull)
				return 0.0f;
			// NULL reads as 0.0f; only Double, Single and Decimal values are accepted by
			// FloatConvert.
			return FloatConvert(obj);
		}
		public float GetFloat(System.String colName)
		{
			System.Object obj = InternalGetColumn(colName);
			if (obj is System.DBNull)
				return 0.0f;
			return FloatConvert(obj);
		}
		public XPDateTime GetDate(int index)
		{			
			System.Object obj = InternalGetColumn(index);
			if (obj is System.DBNull)
				return null;
            // NULL gives a null date rather than a default value; a non-DateTime value throws on
            // the cast.
            return OpenDBUtils.NormalizeDate(new XPDateTime((System.DateTime) obj));
		}
		public XPDateTime GetDate(System.String colName)
		{			
			System.Object obj = InternalGetColumn(colName);
			if (obj is System.DBNull)
				return null;
            return OpenDBUtils.NormalizeDate(new XPDateTime((System.DateTime) obj));
		}
		public byte[] GetBlob(System.String colName)
		{
			try
			{				
				System.Object aBlob = InternalGetColumn(colName);
				if (aBlob is System.DBNull)
					return null;
				return (byte[]) aBlob;
			}
			catch (System.Exception e)
			{
				// Rethrowing with "throw e" resets the stack trace to this method.
				throw e;
			}
		}

		public byte[] GetBlob(int index)
		{			
			System.Object aBlob = InternalGetColumn(index);
			if (aBlob is System.DBNull)
				return null;
			
			return (byte[]) InternalGetColumn(index);
		}
		
		public char[] GetClob(System.String colName)
		{
			System.Object aClob = InternalGetColumn(colName);
			return InternalGetClob(aClob);
		}
		
		public char[] GetClob(int index)
		{
			System.Object aClob = InternalGetColumn(index);
			return InternalGetClob(aClob);
		}
		
		/// <summary>
		/// Shared by both GetClob overloads so the by-name and by-index reads accept the same
		/// representations.
		/// </summary>
		private char[] InternalGetClob(System.Object theClob)
		{			
			if (theClob is System.DBNull)
				return null;
			
			// MS SQL Server stores clob-types (particularly Text)
			// as strings.  So we must handle both import representations
			// of char[] and System.String.
			if (theClob is System.String)
			{
				System.String s = (System.String) theClob;
				if (s == null)
					return null;
				return s.ToCharArray();
			}
			else if (theClob is System.Char[])
			{
				return (char[]) theClob;
			}
			else
			{
                // Any value that is neither string nor char[] is rejected rather than converted.
                throw new OKSQLException("Unrecognized clob data type");
			}
		}
		
		/////////////////////////////////////////////////////////////////////////////////////////////
		//              
		// COLUMN INFORMATION
		//
		/////////////////////////////////////////////////////////////////////////////////////////////
		
		public int GetNumColumns()
		{						
            return this.row.GetSize();
		}
		public System.Object GetColumn(int index)
		{
			// GetColumn returns converted values, not the raw stored object: see ColHelper.
			return ColHelper(InternalGetColumn(index));
		}
		
		public System.Object GetColumn(System.String colName)
		{			
			return ColHelper(InternalGetColumn(colName));
		}
				
		
		
		
		

		
		/////////////////////////////////////////////////////////////////////////////////////////////
		//              
		// SETTERS: Modifying state of a row
        //  Used to be public, and then package-scoped.  Now, they're set as virtual
        //  public in order to be able to test whether setting a column value to DBNull
        //  works when getting the column back using one of the GetXXXX() methods.
		/////////////////////////////////////////////////////////////////////////////////////////////
		

		public virtual void AddInt(int index, System.String colName, System.Object val)
		{
			// Every Add method stores the value as given and does not check its type; the GetXXXX
			// methods do the casting. A repeated name overwrites the map entry, so lookups by that
			// name reach the last column added with it.
			row.Add(new Column(nameToIndex, index, colName, val));
		}
		
		public virtual void AddString(int index, System.String colName, System.String val)
		{
			row.Add(new Column(nameToIndex, index, colName, val));
		}
		
		public virtual void AddString(int index, System.String colName, System.Object val)
		{
			row.Add(new Column(nameToIndex, index, colName, val));
		}
		
		public virtual void AddFloat(int index, System.String colName, float val)
		{
			row.Add(new Column(nameToIndex, index, colName, val));
		}
		
		public virtual void AddFloat(int index, System.String colName, System.Object val)
		{
			row.Add(new Column(nameToIndex, index, colName, val));
		}
		
		public virtual void AddBlob(int index, System.String colName, System.Object val)
		{
			row.Add(new Column(nameToIndex, index, colName, val));
		}
		
		public virtual void AddClob(int index, System.String colName, System.Object val)
		{
			row.Add(new Column(nameToIndex, index, colName, val));
		}
		
		public virtual void AddDate(int index, System.String colName, System.DateTime val)
		{
			row.Add(new Column(nameToIndex, index, colName, val));
		}
		
		public virtual void AddDate(int index, System.String colName, System.Object val)
		{
			row.Add(new Column(nameToIndex, index, colName, val));
		}

		public virtual void AddDouble(int index, System.String colName, double val)
		{
			row.Add(new Column(nameToIndex, index, colName, val));
		}
		
		public virtual void AddDecimal(int index, System.String colName, System.Object val)
		{
			row.Add(new Column(nameToIndex, index, colName, val));
		}
		
		
		/////////////////////////////////////////////////////////////////////////////////////////////
		//              
		// UTILITY METHODS
		/////////////////////////////////////////////////////////////////////////////////////////////
				
		private float FloatConvert(System.Object obj)
		{
			// Stays 0 when the type is unsupported and the assertion does not throw.
			float val = 0;
			if (obj is System.Double)
				val = (System.Single) System.Convert.ToSingle(obj);
			else if (obj is System.Single)
				val = (float) obj;
			else if (obj is System.Decimal)
				val = (System.Single) System.Convert.ToSingle(obj);			
			else
				OpenCode.Assert(false,"Unsupported float encoding");
			return val;
		}
		
		private System.Object ColHelper(System.Object val)
		{
			// DateTime is wrapped in XPDateTime without the NormalizeDate step that GetDate
			// applies.
			if (val is System.DateTime)
				return new XPDateTime((System.DateTime) val);
			
			if (val is System.Decimal)
			{
				System.Decimal bigDec = (System.Decimal) val;
				// Decimal is turned into Int32, so fractional parts are lost (Convert.ToInt32
				// rounds to even: 2.5 gives 2, 3.5 gives 4) and values outside the Int32 range
				// throw OverflowException.
				return (System.Int32)System.Convert.ToInt32(bigDec);
			}
			
			if (val is System.DBNull)
				return null;
			
			return val;
		}
		
		/// <summary> gets column value
		/// 
		/// </summary>
		/// <param name="index">index of column
		/// </param>
		private System.Object InternalGetColumn(int index)
		{			
			return ((Column) row.GetElement(index)).GetValue();
		}
		
		/// <summary> gets column value
		/// 
		/// </summary>
		/// <param name="colName">name of column
		/// </param>
		/// <throws> OKSQLException if name invalid </throws> 
		internal virtual System.Object InternalGetColumn(System.String colName)
		{
			// Hashtable returns null for a missing key instead of throwing, which is what the null
			// check below relies on.
			System.Object valIndex = nameToIndex[colName.ToUpper()];
			if (valIndex == null)
				throw new OKSQLException("Column name " + colName + " not found");
			// The map holds the index given to Add, which is then used as a position in the list;
			// this only works while columns are added in index order 0, 1, 2 and so on.
			Column c = (Column) row.GetElement((System.Int32) valIndex);
			return c.GetValue();			
		}
		
		// private members

		private DatabaseService dbMgr = null;
		
		private readonly com.dalrilia.openfoundation.util.IXPList row = new XPArrayList();
		/// <summary>
		/// Map keys are upper-cased column names; values are the boxed column indexes.
		/// </summary>
		private readonly System.Collections.Hashtable nameToIndex = new System.Collections.Hashtable(INITIAL_MAP_CAPACITY);
			/// <summary> struct to caputure a single column state, consists of all the info
			/// </summary>
			internal class Column
			{								
				/// <summary> constructor </summary>
				internal Column(System.Collections.Hashtable nameToIndex, int index, System.String name, System.Object value)
				{
					// Registers itself in the shared name map as a side effect, so constructing a
					// Column is enough to make it findable by name.
					this.index = index;
					// Upper-cased to match the ToUpper() done on lookup; a null name throws
					// NullReferenceException here.
					this.colName = name.ToUpper();
					this.colValue = value;	
					nameToIndex[colName] = index;
				}
				
				
				
				/// <summary>temporal accessor method </summary>
				internal virtual int GetIndex()
				{
					return index;
				}
				
				/// <summary>temporal accessor method </summary>
				internal virtual System.String GetName()
				{
					return colName;
				}
				
				/// <summary>temporal accessor method </summary>
				internal virtual System.Object GetValue()
				{
					return colValue;
				}
				
				// members
				private int index;
				private System.String colName;
				private System.Object colValue;
			}
	}	
}
