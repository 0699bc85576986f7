/*
 * Managed event whose value names are chosen by the caller. Parameters, facts and the user id all
 * go through the same inner setValue and getValue, so a fact and a parameter with one name
 * overwrite each other. Dimension parameters are XPHashtable values wrapped in ManagedDimension,
 * which writes straight into the stored table.
 */
using com.dalrilia.openfoundation.util;
using System;
namespace com.dalrilia.analytics.openusage
{
	public class ManagedEventDelegate : ASEventDelegate, IManagedEvent, IASEvent
	{
		public ManagedEventDelegate(String eventName, String namespaceUri)
		{
			// A non-empty namespace is put in braces before the name, so ("Click", "urn:a") gives
			// {urn:a}Click; a null or empty namespace leaves the name bare.
			if (namespaceUri != null && namespaceUri.Length > 0)
			{
				init("{" + namespaceUri + "}" + eventName);
			}
			else
			{
				init(eventName);
			}
		}
		public virtual void setParameter(String parameterName, String value)
		{
			setDelegatorValue(parameterName, value);
		}
		public virtual void setParameter(String parameterName, int value)
		{
			setDelegatorValue(parameterName, value);
		}
		public virtual void setParameter(String parameterName, long value)
		{
			setDelegatorValue(parameterName, value);
		}
		public virtual void setParameter(String parameterName, float value)
		{
			setDelegatorValue(parameterName, value);
		}
		public virtual void setParameter(String parameterName, double value)
		{
			setDelegatorValue(parameterName, value);
		}
		public virtual void setParameter(String parameterName, bool value)
		{
			setDelegatorValue(parameterName, value);
		}
		public virtual void setParameter(String parameterName, XPDateTime value)
		{
			setDelegatorValue(parameterName, value);
		}
		public virtual void setUser(String userId)
		{
			// Goes through getDimensionParameter, so the AS_DIMENSION_USER table is created on
			// first use and later calls update that same table.
			getDimensionParameter("AS_DIMENSION_USER").setProperty("USERID", userId);
		}
		public virtual String getUser()
		{
			// Like setUser, this creates an empty user dimension if none exists yet.
			return (String)getDimensionParameter("AS_DIMENSION_USER").getProperty("USERID");
		}
		public virtual ManagedDimension getDimensionParameter(String parameterName)
		{
			Object value = eventDelegator.getValue(parameterName);
			// An existing table is reused; each call makes a new wrapper, but it shares the stored
			// table.
			if (value != null && value is XPHashtable)
			{
				return new ManagedDimension((XPHashtable)value);
			}
			// Any other value under this name, such as a string set by setParameter, is replaced
			// by the new empty table.
			value = new XPHashtable();
			setDelegatorValue(parameterName, value);
			ManagedDimension result = new ManagedDimension((XPHashtable)value);
			return result;
		}
		public virtual void setLongAsDateParameter(String parameterName, long value)
		{
			setDelegatorValue(parameterName, new XPDateTime(value));
		}
		public virtual Object getParameter(String parameterName)
		{
			return getDelegatorValue(parameterName);
		}
		public virtual void setFact(String factName, String value)
		{
			setDelegatorValue(factName, value);
		}
		public virtual void setFact(String factName, int value)
		{
			setDelegatorValue(factName, value);
		}
		public virtual void setFact(String factName, long value)
		{
			setDelegatorValue(factName, value);
		}
		public virtual void setFact(String factName, float value)
		{
			setDelegatorValue(factName, value);
		}
		public virtual void setFact(String factName, double value)
		{
			setDelegatorValue(factName, value);
		}
		public virtual void setFact(String factName, XPDateTime value)
		{
			setDelegatorValue(factName, value);
		}
		public virtual void setLongAsDateFact(String factName, long value)
		{
			setDelegatorValue(factName, new XPDateTime(value));
		}
		public virtual Object getFact(String factName)
		{
			return eventDelegator.getValue(factName);
		}
		public virtual int getUserId()
		{
			// Unboxes directly, so an unset or non-int user id throws.
			return (int)((int)getDelegatorValue("PROPERTY_USERID"));
		}
		public virtual void setUserId(int userId)
		{
			setDelegatorValue("PROPERTY_USERID", userId);
		}
		private void setDelegatorValue(String name, Object value)
		{
			eventDelegator.setValue(name, value);
		}
		private Object getDelegatorValue(String name)
		{
			return eventDelegator.getValue(name);
		}
	}
}
