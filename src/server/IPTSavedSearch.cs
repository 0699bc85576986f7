using System;
using com.dalrilia.openfoundation.util;


namespace com.dalrilia.server
{
 	
	/// <summary>
	/// A stored search that can be run again for a given user and that users can subscribe to.
	/// </summary>
	public interface IPTSavedSearch : IPTObject
	{
		// Operations
		IPTSearchRequest GetSearchRequest();
		void SetSearchRequest(IPTSearchRequest Value);
		IPTSearchQuery GetSearchQuery();
		void SetSearchQuery(IPTSearchQuery Value);
		/// <summary>
		/// The results depend on the user passed in, so two users can get different responses from
		/// the same saved search.
		/// </summary>
		IPTSearchResponse SearchAsUser(int lUserID);
		/// <summary>
		/// Stores the results as a portlet and returns an int identifying what was stored.
		/// </summary>
		int StoreResultPortlet(String bstrTitle, int Type, bool bSimple);
		/// <summary>
		/// Subscribe and unsubscribe are keyed by user ID; IsSubscribed and RetrieveSubscribedUsers
		/// read back the same set.
		/// </summary>
		void SubscribeUser(int lUserID);
		void UnSubscribeUser(int lUserID);
		int[] RetrieveSubscribedUsers();
		bool IsSubscribed(int lUserID);
		/// <summary>
		/// This flag is separate from the subscriber list, so subscriptions can remain stored while
		/// the flag is off.
		/// </summary>
		bool GetSubscriptionEnabled();
		void SetSubscriptionEnabled(bool Value);

		// PURPOSE: get which props the search will return to the search client
		Object[] GetReturnProps();
		// PURPOSE: set which props return to the client. The caller must
		// specify at least all "prtlsrch" internal props and displayMetadata 
		// prop. 
		// REMARKS: Why don't we just give the caller caption props as well as key props
		// as part of returned props, so that we reduce the stress that the client has to
		// bear? We don't do it because this will put limitations on portal's selection of 
		// caption props. In other words, caption props can be any thing the user wants. They
		// don't have to be a part of returned props.
		void SetReturnProps(int[] _aReturnProps);

		// PURPOSE: This API follow up a search that has not finished.
		// PARAMS:
		// 		* _iUserID: The user under whose name this operation is performed.
		// 	  * _lPropertyID: The property used for sorting of the saved search.
		// 	  * _lSkipResults: Number of results to skip in the result list.
		// 	  * pSearchRequest: This holds query's filter parameters and its index info.
		// RETURNS:
		//    * IPTSearchResponse(com.dalrilia.server.search.PTSearchResponseImpl): 
		//    the query results.
		// REMARKS: This API is added primarily for caching some global objects so that
		// client -server communication time is greatly saved.		  
		IPTSearchResponse FollowupSearch(int _iUserID, int _lPropertyID,
			int _lSkipResults, IPTFilter _spFollowupFilter);

		// PURPOSE: Content Provider javascript calls the api which returns a query result containing
		// 'eternal portlet' , also called 'reverse portlet' , which are all content portlets that have
		// one or more regions selected as scope for this saved search content provier.
		// RETURN: IPTQueryResult
		// REMARKS: in the returned IPTQueryResult<Row>, the field pzn_security is instead used as 
		// 'pzn_blob' to store the corresponding data stored in prtl_col_regn_ent_pzn.serialized_blob
		// REMARKS: it does not check whether user has rights to search sc
		IPTQueryResult QueryPortletList() ;


	}
}
