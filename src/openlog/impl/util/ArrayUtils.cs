using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openlog.impl.util
{
    /// <summary>
    /// List helpers for OLObject entries kept in case-insensitive name order.
    /// </summary>
    public class ArrayUtils
    {
        /////////////////////////////////////////////////

        /// <summary>This function adds an element to a sorted list - it's useful for sorting
        /// a list into alphabetic order when the list initially only contains one entry.
        /// Adding a new entry into the array will result in a sorted list.
        /// </summary>
        public static void addToSortedList(XPArrayList sortedList, OLObject newObject)
        {
            int listSize = sortedList.GetSize();

            if (0 == listSize)
            {
                sortedList.Add(newObject);
            }
            else
            {
                string newObjectName = newObject.GetName();

                // check to see if the name is smaller than the first element
                OLObject firstObjectInList = (OLObject)sortedList.GetElement(0);
                string firstObjectName = firstObjectInList.GetName();
                if (XPStringUtility.CompareIgnoreCase(newObjectName, firstObjectName) <= 0)
                {
                    sortedList.Insert(0, newObject);
                }
                else
                {
                    // check to see if the name is larger than the last element
                    OLObject lastObjectInList = (OLObject)sortedList.GetElement(listSize - 1);
                    string lastObjectName = lastObjectInList.GetName();
                    if (XPStringUtility.CompareIgnoreCase(newObjectName, lastObjectName) >= 0)
                    {
                        sortedList.Add(newObject);
                    }
                    else
                    {	// no special cases, brute force through all entries (excluding the first and last)

                        // The loop always ends before the last index, because the new name is
                        // known to sort below the last element.
                        int i = 1;
                        bool keepLooping = false;
                        do
                        {
                            OLObject thisObject = (OLObject)sortedList.GetElement(i);
                            string thisObjectName = thisObject.GetName();
                            if (XPStringUtility.CompareIgnoreCase(newObjectName, thisObjectName) <= 0)
                            {
                                sortedList.Insert(i, newObject);
                                keepLooping = true;
                            }
                            else
                                ++i;
                        }
                        while (!keepLooping);
                    } // if element to insert is not at the ends
                } // if element to insert is not first
            } // if list size is not zero
        }

        /// <summary>
        /// Removes only the first occurrence and reports whether one was found.
        /// </summary>
        public static bool removeElement(XPArrayList list, object o)
        {
            int i = list.IndexOf(o);
            if (0 > i)
                return false;
            list.RemoveAt(i);
            return true;
        }
    }
}
