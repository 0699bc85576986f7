using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.db
{
	/// <summary>
	/// Told the text and arguments of each SQL statement the database service runs.
	/// </summary>
	public interface IOKSQLCallbackListener
	{
		void SetQueryInfo(string sSQL, IXPList queryArgs);
	}
}
