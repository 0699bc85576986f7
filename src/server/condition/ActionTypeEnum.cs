/*
 * Integer codes for action types: SUBPORTAL is the only valid code, listed alone in types to match
 * NUMTYPES.
 */
using System.Xml.Serialization;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.condition
{
	public class ActionTypeEnum
	{
		public const int INVALID = -1;
		public const int SUBPORTAL = 1;
		public const int NUMTYPES = 1;

		public static readonly int[] types = {SUBPORTAL};
	}
}
