/*
 * Contract for portal events: typed get and set pairs for browser, client address, community,
 * page, portlet, referrer, response time, user id, URL and event source, which
 * ASPortalEventDelegate stores under PROPERTY_* keys.
 */
using System;
namespace com.dalrilia.analytics.openusage
{
	public interface IASPortalEvent : IASEvent
	{
		int getEventSource();
		void setEventSource(int eventSource);
		String getBrowser();
		void setBrowser(String browser);
		String getClientAddress();
		void setClientAddress(String clientAddress);
		int getCommunityId();
		void setCommunityId(int communityID);
		int getPageId();
		void setPageId(int pageID);
		int getPortletId();
		void setPortletId(int portletID);
		String getReferrer();
		void setReferer(String referer);
		int getResponseTime();
		void setResponseTime(int responseTime);
		int getUserId();
		void setUserId(int userId);
		String getUrl();
		void setUrl(String url);
	}
}
