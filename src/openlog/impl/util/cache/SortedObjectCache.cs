using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openlog.impl.util.cache
{
	/// <summary>
	///  This is an Abstract class that is the CORE of the caching of OpenLog objects 
	///  The caching mechanism is an HashTable of the Objects, with a sorted version of the internal data 
	///  as a ArrayList
	///   <p>
	///   The class has no knowledge of what it is holding (OLComponents, OLLoggers etc)
	///   Mainly because OLComponent and OLLogger do NOT share and inheritance relationship
	///  </summary>
	///  <seealso cref="OKLogAppenderCache"/>
	///  <seealso cref="OKLogComponentCache"/>
	///  <seealso cref="OKLogGroupCache"/>
	///  <seealso cref="OKLoggerCache"/>

	public abstract class SortedObjectCache
	{
		/// <summary>
		/// The Hashtable of Objects
		/// </summary>
		protected XPHashtable m_nameToObjectMap;

		/// <summary>
		/// The ArrayList of Objects
		/// </summary>
		protected XPArrayList m_sortedArrayOfObjects;

		/// <summary>
		/// The object used for the synchronization between the Hashtable and the ArrayList 
		/// </summary>
		protected Object m_objectLock;

		/// <summary>
		/// This is an abstract method 
		/// </summary>
		/// <param name="numObjects">The number of objects to be created</param>
		/// <returns>An OLObject[] contianing the number of objects </returns>
		protected abstract OLObject[] newObjectArray(int numObjects);

		/// <summary>
		/// Constructs the SortedObjectCache class
		/// @param  capacity  the capacity of the Hashtable
		/// </summary>
		protected SortedObjectCache(int capacity)
		{
			// Capacities below 20 are raised to 20, so a caller passing 0 or a negative value
			// still gets a usable table and list.
			if (capacity < 20)
			{
				capacity = 20;
			}

			// Both stores start with the same capacity; the map keeps every entry, while the
			// sorted list only holds the objects that were defined with includeInArray.
			m_nameToObjectMap = new XPHashtable(capacity);
			m_sortedArrayOfObjects = new XPArrayList(capacity);

			// Every read and write of the map and the sorted list takes this lock, so the two stay
			// consistent with each other.
			m_objectLock = new Object();

		} // CacheObjects


		/// <summary>
		///  This method will define an OpenLog object.  
		///  <p>
		///  This will return an ObjectBooleanPair, if the object already existed, the boolean will be false
		///  otherwise it will be true
		///  </summary>
		///  <param name="objectName"> Name of the object to Define</param>

		protected virtual ObjectBooleanPair defineObject(String objectName)
		{
			// The name serves as both hash key and object name, with no second name, and the
			// object is always added to the sorted list.
			return defineObject(objectName, objectName, null, true);

		} // defineObject


		/// <summary>
		///  This method will define an OpenLog object.  
		///  <p>
		///  This will return an ObjectBooleanPair, if the object already existed, the boolean will be false
		///  otherwise it will be true
		///  </summary>
		///  <param name="objectName"> Name of the object to Define</param>
		///  <param name="objectSecondName"> Second name of the object to Define</param>
		///  <param name="includeInArray"> boolean flag to be used if the object is to be included in a sorted array of the Objects - generally true </param>

		protected virtual ObjectBooleanPair defineObject(String hashKey, String objectName, String objectSecondName, bool includeInArray)
		{
			// The cast holds because internalDefineObject returns a pair whenever
			// returnBooleanAlso is true.
			return (ObjectBooleanPair) internalDefineObject(true, hashKey, objectName, objectSecondName, includeInArray);

		} // defineObject

		
		/// <summary>
		///  This method will define an OpenLog object.  
		///  <p>
		///  This will return the OLObject   
		///  </summary>
		///  <param name="objectName"> Name of the object to Define</param>
		/// 
		protected virtual OLObject defineObjectOnly(String objectName)
		{
			return defineObjectOnly(objectName, objectName, null, true);

		} // defineObjectOnly


		/// <summary>
		///  This method will define an OpenLog object.  
		///  <p>
		///  This will return theOLObject   
		///  </summary>
		///  <param name="objectName"> Name of the object to Define</param>
		/// 
		protected virtual OLObject defineObjectOnly(String hashKey, String objectName, String objectSecondName, bool includeInArray)
		{
			// The cast holds because internalDefineObject returns the bare object whenever
			// returnBooleanAlso is false.
			return (OLObject) internalDefineObject(false, hashKey, objectName, objectSecondName, includeInArray);

		} // defineObjectOnly


		/// <summary>
		///  This method allows the caller to define an object in the cache
		///  </summary>
		///  <param name="objectName"> Name of the object to Define</param>
		///  <param name="location"> Location to be used for a second name </param>
		///  <param name="returnBooleanAlso"> Whether to return Boolean flag or not </param>
		///  <param name="includeInArray"> boolean flag to be used if the object is to be included in a sorted array of the Objects - generally true </param>
		/// 
		private Object internalDefineObject(bool returnBooleanAlso, String hashKey, String objectName, String objectSecondName, bool includeInArray)
		{
			OLObject
				cachedObj;
			Boolean
				created = false;
			// The lookup and the insert share one lock, so two threads defining the same key get
			// the same object and only one of them sees created as true.
			lock (m_objectLock)
			{
				// see if the component already exists
				cachedObj = (OLObject) m_nameToObjectMap.GetElement(hashKey);
				if (null == cachedObj)
				{
					// createNewObject is called while the lock is held, so an override must not
					// call back into this cache from another thread.
					cachedObj = createNewObject(objectName, objectSecondName);

					// add the object under this name to the hashtable so it can be found for future usage
					m_nameToObjectMap.PutElement(hashKey, cachedObj);

					// add it to the sorted list too
					if (includeInArray)
					{
						// Objects defined with includeInArray false stay in the map but never
						// reach getObjects.
						ArrayUtils.addToSortedList(m_sortedArrayOfObjects, cachedObj);
					}

					created = true;
				}
				
			}

			// The object is returned whether or not it was just created; only the pair reports
			// which case applied.
			if (returnBooleanAlso)
			{
				return new ObjectBooleanPair(cachedObj, created);
			}
			else
			{
				return cachedObj;
			}
		} // internalDefineObject


		/// <summary>
		/// This method should be over-ride by the derived classes that need to create an OLObject
		/// otherwise it will return a null
		/// </summary>
		/// <param name="objectName"> Name of the object to create</param>
		/// <returns>A new OLObject</returns>
		
		protected virtual OLObject createNewObject(String objectName)
		{
			// The base version returns null, and internalDefineObject then stores that null, so
			// subclasses must override one of the createNewObject overloads.
			return null;

		} // createNewObject


		/// <summary>
		/// This method should be over-ride by the derived classes that need to create an OLObject
		/// otherwise it will return a null
		/// </summary>
		/// <param name="objectName"> Name of the object to create</param>
		/// <param name="objectSecondName"> Name of the object to create for the second name</param>
		/// <returns>A new OLObject</returns>

		protected virtual OLObject createNewObject(String objectName, String ObjectSecondName)
		{
			// To keep the default behavior, call the old method and ignore the second name
			return createNewObject(objectName);

		} // createNewObject

		/// <summary>
		///   This method removes an OLObject with the specified key from the Cache
		///   </summary>
		///   <param name="hashKey"> The key of the object to be removed </param>
		protected virtual OLObject removeObject(String hashKey)
		{
			OLObject targetObject = null;

			lock (m_objectLock)
			{
				// see if the component already exists
				targetObject = (OLObject) m_nameToObjectMap.GetElement(hashKey);
				// An unknown key changes nothing and returns null.
				if (null != targetObject)
				{
					// remove the object under this name from the hashtable
					m_nameToObjectMap.RemoveElement(hashKey);

					// remove it from the sorted list too
					m_sortedArrayOfObjects.Remove(targetObject);
				}
			}

			return targetObject;

		} // removeObject

		/// <summary>
		///   This method gets an OLObject with the specified key from the Cache
		///   </summary>
		///   <param name="hashKey"> The key of the object to be returned </param>
		protected virtual OLObject getObject(String hashKey)
		{
			lock (m_objectLock)
			{
				// see if the object already exists
				return (OLObject) m_nameToObjectMap.GetElement(hashKey);
			}

		} // getObject


		/// <summary>
		///  This method returns an Array of objects of the appropriate type it is extended into
		/// </summary>
		/// <returns>The Sorted List of Objects as an array </returns>
		protected virtual OLObject[] getObjects()
		{
			int
				size;
			OLObject[]
				sortedObjects;
			lock (m_objectLock)
			{
				size = m_sortedArrayOfObjects.GetSize();
				// The subclass supplies a typed array, so callers can cast the result to
				// OKLogComponent[] or a similar array type.
				sortedObjects = newObjectArray(size);

				// With an empty list, a zero-length array is returned rather than null.
				if (size > 0)
				{
					m_sortedArrayOfObjects.ToArray(sortedObjects);
				}

				return sortedObjects;
				}
			} // getObjects


		/// <summary>
		/// This counts the map, so it also includes entries that are missing from the sorted list.
		/// </summary>
		public virtual int getCacheSize()
		{
			lock (m_objectLock)
			{
				return m_nameToObjectMap.GetSize();
			}
		} // getCacheSize
	} // SortedCacheObject
} // namespace
