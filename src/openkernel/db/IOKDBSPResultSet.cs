using System;
using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;


namespace com.dalrilia.openkernel.db
{
	/// <summary> Interface for a DBSPResultSet. This is the same as the DBResultSet/Row combination, only
	/// it allows getting the output parameters</summary>
	public interface IOKDBSPResultSet:IOKDBResultSet
	{
		// Get the output parameters from the SP
		
		/// <summary>Get stored procedure output parameter.
		/// 
		/// The index of the desired parameters is satisfied and should be of Type OUT, OUTPUT, or INPUT_OUTPUT.</summary>
		/// <param name="index">The index of the parameter that we want information on.
		/// </param>
		int GetOPInt(int index);
		
		
		/// <summary>Get stored procedure output parameter.
		/// 
		/// The index of the desired parameters is satisfied and should be of Type OUT, OUTPUT, or INPUT_OUTPUT.</summary>
		/// <param name="index">The index of the parameter that we want information on.
		/// </param>
		float GetOPFloat(int index);

		
		/// <summary>Get stored procedure output parameter.
		/// 
		/// The index of the desired parameters is satisfied and should be of Type OUT, OUTPUT, or INPUT_OUTPUT.</summary>
		/// <param name="index">The index of the parameter that we want information on.
		/// </param>
		System.String GetOPString(int index);

		
		/// <summary>Get stored procedure output parameter.
		/// 
		/// The index of the desired parameters is satisfied and should be of Type OUT, OUTPUT, or INPUT_OUTPUT.</summary>
		/// <param name="index">The index of the parameter that we want information on.
		/// </param>
		XPDateTime GetOPDate(int index);
		
		/// <summary>Get DBResultSet.</summary>
		IOKDBResultSet GetDBResultSet();
	} // IOKDBSPResultSet
}
