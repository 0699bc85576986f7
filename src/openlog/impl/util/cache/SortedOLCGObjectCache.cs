/*
 * Base for component and group caches whose entries carry numeric IDs. It adds a subset lookup
 * that walks the sorted list under the shared object lock. Subclasses must return typed arrays
 * from newObjectArray so the result casts succeed.
 */
using System;
using com.dalrilia.openlog.impl.sender;

namespace com.dalrilia.openlog.impl.util.cache
{

	using XPHashtable = com.dalrilia.openfoundation.util.XPHashtable;
	public abstract class SortedOLCGObjectCache : SortedObjectCache
	{
		protected SortedOLCGObjectCache(int capacity) : base(capacity)
		{
		}

		/// <summary>
		/// The result array is sized by the number of requested IDs, not by the number of matches.
		/// For example, IDs {3, 7, 9} with only 3 and 9 cached yield two objects, in sorted order,
		/// followed by one null. A null or empty set returns an empty array without taking the
		/// lock.
		/// </summary>
		protected virtual OLCGObject[] getObjectSubset(XPHashtable setOfIDs)
		{
			int numReqObjects = (setOfIDs == null) ? 0 : setOfIDs.GetSize();
			OLCGObject[] retArray = (OLCGObject[]) newObjectArray(numReqObjects);

			if (numReqObjects > 0)
			{
				System.Object tempObject;
				tempObject = m_objectLock;
				// The lock keeps the sorted list from changing while it is scanned.
				System.Threading.Monitor.Enter(tempObject);

				try
				{
					int numObjects = (m_sortedArrayOfObjects == null) ? 0 : m_sortedArrayOfObjects.GetSize();
					int cptr = 0;
					for (int i = 0; i < numObjects; ++i)
					{
						OLCGObject obj = (OLCGObject) m_sortedArrayOfObjects.GetElement(i);
						if (setOfIDs.ContainsKey(obj.getID()))
						{
							retArray[cptr++] = obj;
						}
					}
				}
				finally
				{
                    System.Threading.Monitor.Exit(tempObject);
				}
			}
			return retArray;
		}
	}
}
