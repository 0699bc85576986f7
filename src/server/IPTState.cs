/*
 * A named item store in which each Add takes a name, a value of one of several types, a lifetime
 * in seconds and a refresh-on-access flag. Typed GetAs methods read items back by name. Items can
 * be removed one at a time or all at once, counted, tested for existence and enumerated. A state
 * can also hold other states as items.
 */
using System ;
using com.dalrilia.openfoundation.util ;
 

namespace com.dalrilia.server
{
	public interface IPTState
	{
		void Add(String strItemName, int vItem, int lSecs, bool bRefreshOnAccess);
		void Add(String strItemName, String strItem, int lSecs, bool bRefreshOnAccess);
		void Add(String strItemName, XPDateTime ptdtItem, int lSecs, bool bRefreshOnAccess);
		void Add(String strItemName, float fItem, int lSecs, bool bRefreshOnAccess);
		void Add(String bstrItemName, double dItem, int lSecs, bool bRefreshOnAccess);
		void Add(String bstrItemName, byte Item, int lSecs, bool bRefreshOnAccess);
		void Add(String bstrItemName, IPTState Item, int lSecs, bool bRefreshOnAccess);
		void Add(String bstrItemName, byte[] Item, int lSecs, bool bRefreshOnAccess);
		void Add(String bstrItemName, Object Item, int lSecs, bool bRefreshOnAccess);

		void Remove(String strItemName);

		int GetAsInt(String strItemName);
		String GetAsString(String strItemName);
		XPDateTime GetAsXPDateTime(String strItemName);
		float GetAsFloat(String strItemName);
		double GetAsDouble(String strItemName);
		byte GetAsByte(String strItemName);
		IPTState GetAsIPTState(String strItemName);
		byte[] GetAsByte1DArray(String strItemName);
		Object GetAsObject(String strItemName);

		void Clear() ;

		IXPEnumerator GetEnumerator();
		int GetCount();
		bool Exists(String strItemName);		
	}
}
