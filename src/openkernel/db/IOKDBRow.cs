using System;
using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;


namespace com.dalrilia.openkernel.db
{
	/// <summary> Interface for a DBRow</summary>
	public interface IOKDBRow
	{
		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="index">The index of the column that we want information on.
		/// </param>
		int GetInt(int index);

		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="colName">The name of the column that we want information on.
		/// </param>
		int GetInt(System.String colName);


		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="index">The index of the column that we want information on.
		/// </param>
		System.String GetString(int index);

		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="colName">The name of the column that we want information on.
		/// </param>
		System.String GetString(System.String colName);


		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="index">The index of the column that we want information on.
		/// </param>
		float GetFloat(int index);
		
		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="colName">The name of the column that we want information on.
		/// </param>
		float GetFloat(System.String colName);
		
		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="index">The index of the column that we want information on.
		/// </param>
		XPDateTime GetDate(int index);
		
		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="colName">The name of the column that we want information on.
		/// </param>
		XPDateTime GetDate(System.String colName);

		
		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="colName">The name of the column that we want information on.
		/// </param>
		byte[] GetBlob(System.String colName);
		
		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="index">The index of the column that we want information on.
		/// </param>
		byte[] GetBlob(int index);
		

		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="colName">The name of the column that we want information on.
		/// </param>
		/// 
		/// OBSOLETE: char datatype is not used.
		System.Char[] GetClob(System.String colName);
		
		/// <summary>Get DBRow column information.
		/// </summary>
		/// <param name="index">The index of the column that we want information on.
		/// </param>
		/// 
		/// OBSOLETE: char datatype is not used.
		System.Char[] GetClob(int index);
		
		/// <summary>Get the number of columns.
		/// </summary>
		int GetNumColumns();

		
		/// <summary>
		/// Gets column value
		/// nullable column will be returned "NULL" in no value exists.
		/// </summary>
		/// <param name="index"></param>
		/// <returns></returns>
		System.Object GetColumn(int index);

		/// <summary>
		/// Gets column value
		/// nullable column will be returned "NULL" in no value exists.
		/// </summary>
		/// <param name="colName"></param>
		/// <returns></returns>
		System.Object GetColumn(System.String colName);
	} // IOKDBRow
}
