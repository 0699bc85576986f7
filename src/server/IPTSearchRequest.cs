/*
 * Holds search settings keyed by integer ID, with typed getters and setters for int, string,
 * object and object arrays. It builds queries either from a search string plus a field list or
 * from a filter, and runs them into responses. A follow-up search takes its query array as a plain
 * object.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.search;

namespace com.dalrilia.server
{
	public interface IPTSearchRequest : IPTUnknown
	{
		int GetSettingsAsInt( int settingID );
		String GetSettingsAsString( int settingID );
		Object GetSettingsAsObject( int settingID );
		Object[] GetSettingsAsObject1DArray( int settingID );
		void SetSettings( int settingId, int settingValue );
		void SetSettings( int settingId, String settingValue );
		void SetSettings( int settingId, Object settingValue );
		void SetSettings( int settingId, Object[] settingValue );
		IPTSearchResponse Search( IPTSearchQuery pQuery );
		IPTSearchResponse FollowupSearch( System.Object queryArray );
		IPTSearchQuery CreateBasicQuery( String searchString, String fields );
		IPTSearchQuery CreateAdvancedQuery( IPTFilter filter );
	}
}
