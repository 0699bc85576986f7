/*
 * Declares setting refresh info for objects of one class, given as an int array of IDs or as a
 * single int.
 */
namespace com.dalrilia.server
{
	public interface IPTCardRefreshAdmin : IPTUnknown
	{
		void  SetRefreshInfo(int lClassID, int[] vsaObjectIDs, IPTCardRefreshInfo pICardRefreshInfo);
		
		void  SetRefreshInfo(int lClassID, int vsaObjectIDs, IPTCardRefreshInfo pICardRefreshInfo);
	}
}
