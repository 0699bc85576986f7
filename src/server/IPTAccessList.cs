/*
 * Declares an indexed, enumerable collection of IPTAccessListEntry items that can also be looked
 * up by class ID and object ID together. Copy, merge and comparison operations each take a second
 * IPTAccessList, and GetAdminACLs returns another list.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTAccessList : IPTUnknown
	{
		IPTAccessListEntry GetItem(int nIndex);
		
		com.dalrilia.openfoundation.util.IXPEnumerator GetEnumerator();
		
		int GetCount();
		
		void  Remove(int nIndex);
		
		IPTAccessListEntry Add(int nClassID, int nObjectID, int AccessLevel, System.String bstrName, int nIndex, bool bReadonly);
		
		void  Clear();
		
		IPTAccessList Clone();
		
		IPTAccessListEntry Find(int nClassID, int nObjectID);
		
		void  Merge(IPTAccessList pACL);
		
		void  AggressiveMerge(IPTAccessList pACL);
		
		void  ClearCompletely();
		
		bool IsDifferent(IPTAccessList spACL);
		
		bool IsAdminModified(IPTAccessList spOldACL);
		
		IPTAccessList GetAdminACLs();
	}
}
