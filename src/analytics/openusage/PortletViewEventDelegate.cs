/*
 * Portlet-view event with two flags stored as int 1 or 0 under PROPERTY_ISERRPAGE and
 * PROPERTY_ISGWPAGE. Each flag reads back true only when its stored value is a positive int.
 */
using System;
namespace com.dalrilia.analytics.openusage
{
	public class PortletViewEventDelegate : ASPortalEventDelegate, IPortletViewEvent, IASPortalEvent, IASEvent
	{
		public PortletViewEventDelegate()
		{
			init("AS_EVENT_PORTLETVIEW");
		}
		public virtual bool isErrPage()
		{
			Object value = eventDelegator.getValue("PROPERTY_ISERRPAGE");
			// A missing or non-int value becomes -1 and reads false; 1 reads true and 0 reads
			// false.
			int num = getNonNullIntegerValue(value is int ? (int)value : -1);
			if (num > 0)
			{
				return true;
			}
			return false;
		}
		public virtual void setErrPage(bool errPage)
		{
			if (errPage)
			{
				eventDelegator.setValue("PROPERTY_ISERRPAGE", 1);
				return;
			}
			eventDelegator.setValue("PROPERTY_ISERRPAGE", 0);
		}
		public virtual bool isGwPage()
		{
			Object value = eventDelegator.getValue("PROPERTY_ISGWPAGE");
			int num = getNonNullIntegerValue(value is int ? (int)value : -1);
			if (num > 0)
			{
				return true;
			}
			return false;
		}
		public virtual void setGwPage(bool gwPage)
		{
			if (gwPage)
			{
				eventDelegator.setValue("PROPERTY_ISGWPAGE", 1);
				return;
			}
			eventDelegator.setValue("PROPERTY_ISGWPAGE", 0);
		}
		/// <summary>
		/// Returns iValue as given, so callers map missing or non-int values to -1 before calling.
		/// </summary>
		protected virtual int getNonNullIntegerValue(int iValue)
		{
			int result = -1;
			try
			{
				result = iValue;
			}
			catch (Exception)
			{
			}
			return result;
		}
	}
}
