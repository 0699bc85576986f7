/*
 * Wraps an XPHashtable holding one dimension's properties and writes into it directly, so changes
 * appear in whatever event value holds the same table. Property names are upper-cased on both
 * write and read. Names that differ only in case therefore refer to one entry.
 */
using com.dalrilia.openfoundation.util;
using System;
namespace com.dalrilia.analytics.openusage
{
	public class ManagedDimension
	{
		/// <summary>
		/// Held by reference, as the event's stored table, not as a copy.
		/// </summary>
		internal XPHashtable properties = null;
		public ManagedDimension(XPHashtable properties)
		{
			this.properties = properties;
		}
		public virtual void setProperty(String propertyName, String value)
		{
			setDimensionProperty(propertyName, value);
		}
		public virtual void setProperty(String propertyName, int value)
		{
			setDimensionProperty(propertyName, value);
		}
		public virtual void setProperty(String propertyName, long value)
		{
			setDimensionProperty(propertyName, value);
		}
		public virtual void setProperty(String propertyName, double value)
		{
			setDimensionProperty(propertyName, value);
		}
		public virtual void setProperty(String propertyName, float value)
		{
			setDimensionProperty(propertyName, value);
		}
		public virtual void setProperty(String propertyName, XPDateTime value)
		{
			setDimensionProperty(propertyName, value);
		}
		public virtual void setProperty(String propertyName, bool value)
		{
			setDimensionProperty(propertyName, value);
		}
		public virtual void setLongAsDateProperty(String propertyName, long value)
		{
			setDimensionProperty(propertyName, new XPDateTime(value));
		}
		public virtual Object getProperty(String propertyName)
		{
			return properties.GetElement(XPStringUtility.ToUpperCase(propertyName));
		}
		public virtual XPHashtable getProperties()
		{
			return properties;
		}
		/// <summary>
		/// A null String or XPDateTime is ignored rather than stored; the value-type overloads
		/// arrive boxed and so are never null.
		/// </summary>
		internal virtual void setDimensionProperty(String propertyName, Object value)
		{
			if (value != null)
			{
				properties.PutElement(XPStringUtility.ToUpperCase(propertyName), value);
			}
		}
	}
}
