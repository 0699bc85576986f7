using System;
using com.dalrilia.openlog.impl.util.cache;
using com.dalrilia.openkernel.log.synchronous;
using com.dalrilia.openlog.impl;

namespace com.dalrilia.openkernel.log.impl.cache
{
	/// <summary> This is a concrete class extending the SortedObjectCache for the caching of OKLogger's 
	/// </summary>
	/// <seealso cref="SortedObjectCache"/>
	public class OKLoggerCache:SortedObjectCache
	{
		/// <summary>
		/// The separator keeps a component name and a location joined into one key apart from plain
		/// names.
		/// </summary>
		private const String RANDOM_STRING = "!3506$817R304537#9143";
		internal OKLogService m_service;

		public OKLoggerCache(int capacity, OKLogService service):base(capacity)
		{
			m_service = service;
		}
		
		private String buildHashKey(String componentName, String location)
		{
			// this is used to create a unique entry in the component hashtable
			// it is super long to have limited (if non-existant) chance of interfearing with a valid logger path
			return componentName + RANDOM_STRING + location;
		}
/// <summary>
///  This method allows the caller to define an object in the cache
///  </summary>
///  <param name="objectName"> Name of the object to Define</param>
///  <param name="location"> Location to be used for a second name </param>
///  <returns> ObjectBooleanPair passing match/no match flag back with the object - used for  MGDL support  </returns>
		public virtual ObjectBooleanPair defineLogger(String componentName, String location)
		{
			// For example, component "A" at location "B" gives "A" + RANDOM_STRING + "B".
			String hashKey = buildHashKey(componentName, location);

			// Loggers are kept out of the sorted list, so getObjects always returns an empty array
			// for this cache.
			return defineObject(hashKey, componentName, location, false);
		}

		protected override OLObject createNewObject(String componentName, String location)
		{
			// The component is looked up through the service rather than through this cache.
			OKLogComponent
				component = (OKLogComponent) m_service.GetComponent(componentName);

			OKLogger
				logger = new OKLogger(component, location);

			return logger;
		}

		public virtual OKLogger removeLogger(String componentName, String location)
		{
			// The key has to be built the same way as in defineLogger, or the entry will not be
			// found.
			String hashKey = buildHashKey(componentName, location);
			return (OKLogger) removeObject(hashKey);
		}

		public virtual OKLogger getLogger(String componentName, String location)
		{
			String hashKey = buildHashKey(componentName, location);
			return (OKLogger) getObject(hashKey);
		}

		protected override OLObject[] newObjectArray(int numObjects)
		{
			return new OKLogger[numObjects];
		}
		
		/// <summary>
		/// Only loggers already in the cache receive the receiver; loggers defined later do not get
		/// it from this method.
		/// </summary>
		public virtual void addSynchronousReceiver(IOKLogSynchReceiver receiver)
		{
				// loop through the hashtable locking when we access it
			com.dalrilia.openfoundation.util.IXPDictionaryEnumerator enumerator;
			com.dalrilia.openfoundation.util.IXPDictionaryEntry entry;
			IOKLogger logger;
			
			// The lock is held for the whole walk, so no logger can be added or removed while
			// receivers are being attached.
			lock (m_objectLock)
			{                  
				enumerator = m_nameToObjectMap.GetEnumerator();
				while (enumerator.MoveNext())
				{
					entry = enumerator.GetCurrentDictionaryEntry();
					logger = (IOKLogger) entry.GetValue();
					logger.AddSynchronousReceiver(receiver);
				}
			}
		}
		
		public virtual void removeSynchronousReceiver(IOKLogSynchReceiver receiver)
		{
				// loop through the hashtable locking when we access it
			com.dalrilia.openfoundation.util.IXPDictionaryEnumerator enumerator;
			com.dalrilia.openfoundation.util.IXPDictionaryEntry entry;
			OKLogger logger;
			
			lock (m_objectLock)
			{                  
				enumerator = m_nameToObjectMap.GetEnumerator();
				while (enumerator.MoveNext())
				{
				entry = enumerator.GetCurrentDictionaryEntry();
					logger = (OKLogger) entry.GetValue();
					logger.RemoveSynchronousReceiver(receiver);
			}
		}
	}
} // OKLoggerCache
}
