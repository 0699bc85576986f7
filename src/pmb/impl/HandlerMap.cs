/*
 * Keeps a process-wide, three-level lookup that goes from application to group to message type and
 * ends in a message listener. Registration creates the intermediate tables on first use. Both
 * registration and lookup hold the lock on the shared root table, so a lookup never walks a table
 * while another thread is adding to it.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.pmb;

namespace com.dalrilia.pmb.impl
{
    public class HandlerMap
    {
        /// <summary>
        /// Root table: application name → group table → message type → IOKPmbMessageListener. The
        /// static constructor creates it once.
        /// </summary>
        private static XPHashtable ms_mapHandlers;

        static HandlerMap()
        {
            ms_mapHandlers = new XPHashtable();
        }

        public static void RegisterHandler(string strApplication,
                                           string strGroup,
                                           string strMessageType,
                                           IOKPmbMessageListener handler)
        {
            XPHashtable hashGroup;
            lock (ms_mapHandlers)
            {
                XPHashtable hashAppl =
                    (XPHashtable)ms_mapHandlers.GetElement(strApplication);
                if (null == hashAppl)
                {
                    hashAppl = new XPHashtable();
                    ms_mapHandlers.PutElement(strApplication, hashAppl);
                }

                hashGroup = (XPHashtable)hashAppl.GetElement(strGroup);
                if (null == hashGroup)
                {
                    hashGroup = new XPHashtable();
                    hashAppl.PutElement(strGroup, hashGroup);
                }

                // Only the innermost level holds the handler; the application and group levels
                // hold tables.
                hashGroup.PutElement(strMessageType, handler);
            }
        }

        public static IOKPmbMessageListener LookupHandler(string strApplication,
                                                          string strGroup,
                                                          string strMessageType)
        {
            // Takes the type lock first and then the root-table lock; RegisterHandler takes only
            // the root-table lock.
            lock (typeof(HandlerMap))
            {
                lock (ms_mapHandlers)
                {
                    XPHashtable hashAppl =
                        (XPHashtable)ms_mapHandlers.GetElement(strApplication);
                    if (null != hashAppl)
                    {
                        XPHashtable hashGroup = (XPHashtable)hashAppl.GetElement(strGroup);

                        if (null != hashGroup)
                        {
                            IOKPmbMessageListener handler = (IOKPmbMessageListener)hashGroup.GetElement(strMessageType);

                            if (null != handler)
                            {
                                return handler;
                            }
                        }
                    }
                }

                // Reached when the application, group or message type is absent, so callers get
                // null rather than an exception.
                return null;
            }
        }
    }
}
