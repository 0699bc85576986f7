/*
 * Declares item storage by int ID. It can add an item from a jagged property array, returning an
 * int, and can set, delete, and run paged filtered queries.
 */
namespace com.dalrilia.server
{
	public interface IPTListManager
	{
		void SetItem(int itemID, object itemProperties);
		int AddItem(object[][] itemProperties);
		void DeleteItem(int itemID);
		IPTQueryResult QueryItems(int propIDMask, int skipRows, int maxRows, object[][] queryFilter);
	}
}
