/*
 * Declares a card's refresh schedule: last-refreshed date, next refresh and expiration dates,
 * refresh rate, delay before missing documents are deleted, other settings by ID, and a
 * check-link-only flag.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTCardRefreshInfo : IPTUnknown
	{
		com.dalrilia.openfoundation.util.XPDateTime GetCardLastRefreshedDate();
		
		void  SetCardLastRefreshedDate(com.dalrilia.openfoundation.util.XPDateTime Value);
		
		/// <summary>
		/// Next refresh and expiration dates are read as XPDateTime or as object, and set from
		/// either type.
		/// </summary>
		com.dalrilia.openfoundation.util.XPDateTime GetCardNextRefreshDateAsXPDateTime();
		
		System.Object GetCardNextRefreshDateAsObject();
		
		void  SetCardNextRefreshDate(com.dalrilia.openfoundation.util.XPDateTime Value);
		
		void  SetCardNextRefreshDate(System.Object Value);
		
		/// <summary>
		/// These two getters return their two values through object parameters instead of a return
		/// value. The int getters at the end return units and number separately for the rate and
		/// the deletion delay.
		/// </summary>
		void  GetCardRefreshRate(System.Object plTimeUnits, System.Object plNumber);
		
		/// <summary>
		/// Rate and delay are set as a time-unit code plus a count, for example units and number
		/// passed as two ints.
		/// </summary>
		void  SetCardRefreshRate(int lTimeUnits, int lNumber);
		
		void  GetCardMissingDocumentDeletionDelay(System.Object plTimeUnits, System.Object plNumber);
		
		void  SetCardMissingDocumentDeletionDelay(int lTimeUnits, int lNumber);
		
		System.Object GetCardRefreshSetting(int lRefreshSetting);
		
		com.dalrilia.openfoundation.util.XPDateTime GetCardExpirationDateAsXPDateTime();
		
		System.Object GetCardExpirationDateAsObject();
		
		void  SetCardExpirationDate(com.dalrilia.openfoundation.util.XPDateTime Value);
		
		void  SetCardExpirationDate(System.Object Value);
		
		bool GetCheckLinkOnly();
		
		void  SetCheckLinkOnly(bool Value);
		
		int GetCardRefreshRateUnits();
		
		int GetCardRefreshRateValue();
		
		int GetCardMissingDocumentDeletionDelayUnits();
		
		int GetCardMissingDocumentDeletionDelayValue();
	}
}
