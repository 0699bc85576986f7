/*
 * Callback interface that is told when a session preference is added or removed.
 */
using System;
namespace com.dalrilia.server
{
	public interface IPTSessionPrefChangeNotification
	{
		void OnSessionPrefAdd(String strSessionPreference, String strValue);
		void OnSessionPrefRemove(String strSessionPreference);
	}
}
