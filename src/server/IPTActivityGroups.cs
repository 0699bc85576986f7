/*
 * Declares paged queries of groups for an activity ID, using skip and max row counts. Whole arrays
 * of group IDs can be granted or revoked that activity's right.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTActivityGroups : IPTUnknown
	{
		IPTQueryResult QueryGroups(int activityID, int propIDMask, int skipRows, int maxRows);
		
		IPTQueryResult QueryAllGroups(int activityID);
		
		void  GrantRightToGroups(int activityID, System.Object[] groupIDs);
		
		void  RevokeRightFromGroups(int activityID, System.Object[] groupIDs);
		
		IPTMigratable GetActivityRight(int activityID);
	}
}
