/*
 * Declares bulk subscription of groups, given as an int array, to one object identified by class
 * and object ID, and scheduling of an immediate job that returns an int.
 */
namespace com.dalrilia.server
{
	public interface IPTBulkSubscriber : IPTUnknown
	{
		void  SetBulkSubscription(int nClassID, int nObjectID, int[] anGroupIDs);
		
		int ScheduleImmediateJob();
	}
}
