/*
 * Holds one card's data from a bulk open: its ID, property values, card and catalog access lists,
 * and approval flag.
 */
namespace com.dalrilia.server.impl.directory.utils
{
	using IPTAccessList = com.dalrilia.server.IPTAccessList;
	
	public class PTBulkOpenCardsResult
	{
		public int cardID;
		public IPTCardPropertyValues propertyValues;
		public IPTAccessList cardACL;
		public IPTAccessList catalogACL;
		public IPTCard card;
		public bool approvedInAtLeastOneFolder;
		
		public PTBulkOpenCardsResult()
		{
		}
	}
}
