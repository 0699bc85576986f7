/*
 * Holds a card's refresh and expiration settings as public fields, starting with null dates, zero
 * rates and delays, and link-only checking off.
 */
namespace com.dalrilia.server.impl.directory.utils
{
	using com.dalrilia.openfoundation.util;
	public class PTCardRefreshInfo
	{
		public XPDateTime refreshDate = null;
		public XPDateTime expirationDate = null;
		public int refreshRateUnits = 0;
		public int refreshRateNum = 0;
		public int deletionDelayUnits = 0;
		public int deletionDelayNum = 0;
		public bool checkLinkOnly = false;
		
		public PTCardRefreshInfo()
		{
		}
	}
}
