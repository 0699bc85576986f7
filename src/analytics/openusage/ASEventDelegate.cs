/*
 * Base wrapper that forwards every event operation to an ASEventImpl created by init, so
 * subclasses only add typed accessors over named values. init must run before any other method.
 * Until then the inner event reference is null, and each forwarding call would throw
 * NullReferenceException.
 */
using com.dalrilia.analytics.openusage.impl;
using com.dalrilia.openfoundation.util;
using System;
namespace com.dalrilia.analytics.openusage
{
	public abstract class ASEventDelegate
	{
		protected IASEvent eventDelegator;
		public ASEventDelegate()
		{
		}
		/// <summary>
		/// Calling init again replaces the inner event object with a new one for the given name.
		/// </summary>
		public virtual void init(String eventName)
		{
			eventDelegator = new ASEventImpl(eventName);
		}
		public virtual byte[] serialize()
		{
			return eventDelegator.serialize();
		}
		public virtual IASEvent deserialize(byte[] bytes)
		{
			return eventDelegator.deserialize(bytes);
		}
		public virtual void setValue(String name, Object value)
		{
			eventDelegator.setValue(name, value);
		}
		public virtual Object getValue(String name)
		{
			return eventDelegator.getValue(name);
		}
		public virtual void sendEvent()
		{
			eventDelegator.sendEvent();
		}
		public virtual String getEventType()
		{
			return eventDelegator.getEventType();
		}
		public virtual String getVersion()
		{
			return eventDelegator.getVersion();
		}
		public virtual void setConfig(XPHashtable properties)
		{
			eventDelegator.setConfig(properties);
		}
		public virtual void setConfig(String fileLocation, String fileName)
		{
			eventDelegator.setConfig(fileLocation, fileName);
		}
	}
}
