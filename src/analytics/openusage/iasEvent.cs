/*
 * Declares the contract for a named usage event that stores values by name, converts itself to and
 * from bytes, accepts configuration, and sends itself.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.analytics.openusage
{
	public interface IASEvent
	{
		void init(string eventName);
		byte[] serialize();
		IASEvent deserialize(byte[] bytes);

		void setValue(string name, object value);
		object getValue(string name);
		string getEventType();

		void sendEvent();

		void setConfig(XPHashtable properties);

		void setConfig(string fileLocation, string fileName);

        string getVersion();
	}
}
