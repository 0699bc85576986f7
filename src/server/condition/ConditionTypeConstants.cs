/*
 * Integer ids for condition types: INVALID is -1 and the named kinds run from 1 through 6.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.condition
{
	public class ConditionTypeConstants
	{
		public const int CONDITIONTYPE_ID_INVALID = -1;
		public const int CONDITIONTYPE_ID_COMMUNITY = 1;
		public const int CONDITIONTYPE_ID_URLDOMAIN = 2;
		public const int CONDITIONTYPE_ID_IPADDRESS = 3;
		public const int CONDITIONTYPE_ID_GROUP = 4;
		public const int CONDITIONTYPE_ID_ADMIN_FOLDER = 5;
		public const int CONDITIONTYPE_ID_USER_AGENT = 6;
		/// <summary>
		/// Set at 100, well above the named ids 1 through 6.
		/// </summary>
		public const int CONDITIONTYPE_ID_BASE = 100;

	}
}
