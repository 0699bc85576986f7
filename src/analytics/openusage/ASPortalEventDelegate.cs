/*
 * Base for portal events that maps each typed getter and setter to a fixed PROPERTY_* key in the
 * inner event's value store. Setters box ints and store strings as given. The int getters unbox
 * with a direct cast, so reading a property that was never set or that holds a non-int throws. The
 * string getters pass a stored null through and throw only when the value is of another type.
 */
using System;
namespace com.dalrilia.analytics.openusage
{
	public abstract class ASPortalEventDelegate : ASEventDelegate, IASPortalEvent, IASEvent
	{
		/// <summary>
		/// This constructor does not call init; each subclass shown calls init in its own
		/// constructor before any accessor is used.
		/// </summary>
		public ASPortalEventDelegate()
		{
		}
		public ASPortalEventDelegate(String eventName)
		{
			init(eventName);
		}
		public virtual String getBrowser()
		{
			return (String)eventDelegator.getValue("PROPERTY_BROWSER");
		}
		public virtual void setBrowser(String str)
		{
			eventDelegator.setValue("PROPERTY_BROWSER", str);
		}
		public virtual String getClientAddress()
		{
			return (String)eventDelegator.getValue("PROPERTY_CLIENTADDRESS");
		}
		public virtual void setClientAddress(String str)
		{
			eventDelegator.setValue("PROPERTY_CLIENTADDRESS", str);
		}
		public virtual int getCommunityId()
		{
			return (int)((int)eventDelegator.getValue("PROPERTY_COMMUNITYID"));
		}
		public virtual void setCommunityId(int i)
		{
			eventDelegator.setValue("PROPERTY_COMMUNITYID", i);
		}
		public virtual int getEventSource()
		{
			return (int)((int)eventDelegator.getValue("PROPERTY_EVENTSOURCE"));
		}
		public virtual void setEventSource(int eventSource)
		{
			eventDelegator.setValue("PROPERTY_EVENTSOURCE", eventSource);
		}
		public virtual int getPageId()
		{
			return (int)((int)eventDelegator.getValue("PROPERTY_PAGEID"));
		}
		public virtual void setPageId(int id)
		{
			eventDelegator.setValue("PROPERTY_PAGEID", id);
		}
		public virtual int getPortletId()
		{
			return (int)((int)eventDelegator.getValue("PROPERTY_PORTLETID"));
		}
		public virtual void setPortletId(int id)
		{
			eventDelegator.setValue("PROPERTY_PORTLETID", id);
		}
		/// <summary>
		/// Reads PROPERTY_REFERER, the same key setReferer writes.
		/// </summary>
		public virtual String getReferrer()
		{
			return (String)eventDelegator.getValue("PROPERTY_REFERER");
		}
		public virtual void setReferer(String str)
		{
			eventDelegator.setValue("PROPERTY_REFERER", str);
		}
		public virtual int getResponseTime()
		{
			return (int)((int)eventDelegator.getValue("PROPERTY_RESPONSETIME"));
		}
		public virtual void setResponseTime(int id)
		{
			eventDelegator.setValue("PROPERTY_RESPONSETIME", id);
		}
		public virtual String getUrl()
		{
			return (String)eventDelegator.getValue("PROPERTY_URL");
		}
		public virtual void setUrl(String url)
		{
			eventDelegator.setValue("PROPERTY_URL", url);
		}
		/// <summary>
		/// Stored as an int under PROPERTY_USERID, a top-level value separate from any user
		/// dimension table.
		/// </summary>
		public virtual int getUserId()
		{
			return (int)((int)eventDelegator.getValue("PROPERTY_USERID"));
		}
		public virtual void setUserId(int userId)
		{
			eventDelegator.setValue("PROPERTY_USERID", userId);
		}
	}
}
