/*
 * Document-view event with an int document id, a string query id and a collaboration flag. The
 * flag is stored as int 1 or 0 and reads back as true only when the stored value is a positive
 * int.
 */
using System;
namespace com.dalrilia.analytics.openusage
{
	public class DocViewEventDelegate : ASPortalEventDelegate, IDocViewEvent, IASPortalEvent, IASEvent
	{
		public DocViewEventDelegate()
		{
			init("AS_EVENT_DOCVIEW");
		}
		public virtual int getDocId()
		{
			return (int)((int)eventDelegator.getValue("PROPERTY_DOCID"));
		}
		public virtual void setDocId(int id)
		{
			eventDelegator.setValue("PROPERTY_DOCID", id);
		}
		public virtual String getQueryId()
		{
			return (String)eventDelegator.getValue("PROPERTY_QUERYID");
		}
		public virtual void setQueryId(String str)
		{
			eventDelegator.setValue("PROPERTY_QUERYID", str);
		}
		public virtual bool isCollabDoc()
		{
			Object value = eventDelegator.getValue("PROPERTY_ISCOLLABDOC");
			// A value that is not a boxed int, including an unset one, becomes -1 and so reads as
			// false; a stored 1 gives true and a stored 0 gives false.
			int num = getNonNullIntegerValue(value is int ? (int)value : -1);
			if (num > 0)
			{
				return true;
			}
			return false;
		}
		public virtual void setCollabDoc(bool bCollabDoc)
		{
			if (bCollabDoc)
			{
				eventDelegator.setValue("PROPERTY_ISCOLLABDOC", 1);
				return;
			}
			eventDelegator.setValue("PROPERTY_ISCOLLABDOC", 0);
		}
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
