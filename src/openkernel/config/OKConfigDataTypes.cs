/*
 * Integer codes for the kinds of value a configuration item can hold: -1 marks an invalid type,
 * and the valid codes run from 0 to 5.
 */
using com.dalrilia.openkernel.config;
using com.dalrilia.openfoundation.util;
using System.Runtime.InteropServices;

namespace com.dalrilia.openkernel.config
{
    [Guid("953DA8D9-0CCC-4ddf-8EB4-41620DFCD5CF")]
    public class OKConfigDataTypes
	{
		public const int TYPE_INVALID = -1;
		public const int TYPE_BOOLEAN = 0;
		public const int TYPE_INTEGER = 1;
		public const int TYPE_FLOAT = 2;
		public const int TYPE_STRING = 3;
		public const int TYPE_DATE = 4;
		public const int TYPE_ENCRYPTEDSTRING = 5;
	}
}
