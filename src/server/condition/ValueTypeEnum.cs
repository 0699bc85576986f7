/*
 * Integer codes for string, integer and IP address values, with -1 as INVALID; types lists the
 * three valid codes, matching NUMTYPES.
 */
using System.Xml.Serialization;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.condition
{
	public class ValueTypeEnum
	{
		public const int INVALID = -1;
		public const int STRING = 1;
		public const int INTEGER = 2;
		public const int IPADDRESS = 3;
		public const int NUMTYPES = 3;

		public static readonly int[]types = {STRING, INTEGER, IPADDRESS};
    }
}
