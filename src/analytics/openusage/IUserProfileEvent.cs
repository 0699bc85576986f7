/*
 * User-profile event contract. In UserProfileEventDelegate, its typed setters write named entries
 * into the user-property dimension table rather than into the event's top-level values.
 */
using com.dalrilia.openfoundation.util;
using System;
namespace com.dalrilia.analytics.openusage
{
	public interface IUserProfileEvent : IManagedEvent, IASEvent
	{
		void setUserProperty(String name, String value);
		void setUserProperty(String name, int value);
		void setUserProperty(String name, long value);
		void setUserProperty(String name, float value);
		void setUserProperty(String name, double value);
		void setUserProperty(String name, XPDateTime value);
		void setUserProperty(String name, bool value);
		void setLongAsDateUserProperty(String name, XPDateTime value);
	}
}
