using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.impl.community
{
	/// <summary>
	/// These objects are defined all together in a file, with the intention that the properties
	/// should be edited carefully while looking at the other objects, and the SQL statements
	/// that query these properties. Certain statements follow special formatting conventions that
	/// will be destroyed by Visual Studio's automatic formatting as well as java's automatic formatting.
	/// FOR SIMPLICITY WE'RE KEEPING ALL VARIABLES PUBLIC!
	/// THESE OBJECTS DO NOT BUILD THEMSELVES LIKE OTHER CACHE ENTRIES, THEY ARE BUILT EXTERNALLY USING DATABASE QUERIES
	/// and this is why they do not extend DalriliaObjectCacheEntry (the convention would be to
	/// create a "factory" object).
	/// </summary>
	public class GadgetLite
	{
        /// <summary>
        /// Plain record of gadget fields, filled from query results by other code rather than
        /// loaded by a cache.
        /// </summary>
        public int nGadgetID;
        public int nGadgetAlignment;
        public string strGadgetName;
        public bool bEnabled;
        public int nGadgetColumn;
        public int nTopicPos;
        public XPDateTime dtLastModified;
        public int nGadgetType;
        public string strDisabledMessage;
        public int nSupportsPersonalization;
        public string strUUID;
	}
}
