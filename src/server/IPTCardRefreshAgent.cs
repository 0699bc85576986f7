/*
 * Declares reading a card's refresh info by card ID and writing it from a string for one card or
 * for an int array of cards.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTCardRefreshAgent : IPTUnknown
	{
		IPTCardRefreshInfo GetCardRefreshInfo(int nCardID);
		
		void  SetCardRefreshInfo(int nCardID, System.String ppRefreshInfo);
		
		void  SetCardRefreshInfo(int[] arCardIDs, System.String ppRefreshInfo);
	}
}
