/*
 * Zero-based indices 0 to 2 for three generate entries.
 */
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.datasource.soap
{
	public sealed class PT_SOAPPROVIDER_GENERATE_ENTRIES
	{
		
		public const int PT_SOAPPROVIDER_GENERATE_UNIQUE = 0;
		public const int PT_SOAPPROVIDER_GENERATE_DOC_ID = 1;
		public const int PT_SOAPPROVIDER_GENERATE_DTM_NAMESPACE = 2;
		/// <summary>
		/// Equals 3, one past the last index and the count of entries.
		/// </summary>
		public const int PT_SOAPPROVIDER_GENERATE_NUM_ENTRIES = 3;
	}
}
