using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server
{
	/// <summary>
	/// Works with saved searches by ID, so callers do not have to open the saved-search object
	/// first.
	/// </summary>
	public interface IPTSavedSearchManager
	{
		// Methods for Federated Search
		IPTSearchResponse GetCachedResponse(int lSavedSearchID);
		/// <summary>
		/// Subscriptions here are keyed by the pair of saved search ID and user ID.
		/// </summary>
		bool IsSubscribed(int lSavedSearchID, int lUserID);
		void AddSubscription(int lSavedSearchID, int lUserID);
		void RemoveSubscription(int lSavedSearchID, int lUserID);
		/// <summary>
		/// Continues an unfinished search for one user; it takes the same sort property, skip count
		/// and filter as IPTSavedSearch.FollowupSearch.
		/// </summary>
		IPTSearchResponse GetFollowupResults(int _lSavedSearchID, int _lUserID, 
			int _lPropID, int _lSkipResults, IPTFilter _filter);

		// PURPOSE: return the property id list of a saved search 	
		Object[] GetReturnedPropertyIDs(int _lSavedSearchID);

		// PURPOSE: to enable portal search UI
		// RETURN: a list of reverse portlet to which would this 
		// saved search can participate.
		// NOTE: user rights, i.e. whether a user can see and use 
		// this saved search, hasn't been evaluted now. 
		int[] GetContentPortletIDs() ;

	}
}
