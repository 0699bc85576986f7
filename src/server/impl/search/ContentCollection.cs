using System;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.openlog;
using com.dalrilia.server.search.ptapps;
using com.dalrilia.server.search;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.server.impl.search
{
    /// <summary>
    /// This class holds information about the contents of the collection of .L2C files that make up
    /// the dalrilia cluster search engine 
    /// </summary>
    public class ContentCollection : DalriliaCollection, IPTSContentCollection
    {
        /// <summary>
        /// Constant for the UUID of the "predefined" Published Content WS
        /// </summary>
        public const String CONTENT_WS_UUID = "{05D5DEBB-FFF1-4257-B776-7DCC4578483F}";

        /// <summary>
        /// The content web service ID and its refresh time are static and shared by all instances,
        /// guarded by the lock below.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Search, typeof(ContentCollection));
        private static String _contentWSID = "";
        /// <summary>
        /// Serialises refreshes of the static web service ID between constructors.
        /// </summary>
        private static Object _contentClickthroughLock = new Object();
        private static long _lastUpdateTime = 0;
        /// <summary>
        /// Per-instance copy taken under the lock, so WebServiceID stays the same for this instance
        /// even after a later refresh.
        /// </summary>
        private String _localWSIDCopy = "";

        /// <summary>
        /// Instantiates the new content collection.  Since this class is in Portal, we have session info
        /// </summary>
        /// <param name="session"></param>
        public ContentCollection(InternalSession session)
            : base(session)
        {
            lock (_contentClickthroughLock)
            {
                // Refresh and copy happen under one lock so that no other thread can change the ID
                // between the two steps.
                initContentClickthroughInfo(session);
                _localWSIDCopy = _contentWSID;
            }
        }

        /// <summary>
        /// Checks to see if the content clickthrough info has been loaded, and, if not, loads
        /// it up.  Looks a lot like initCollabClickthroughInfo.
        /// </summary>
        /// <param name="session"></param>
        public static void initContentClickthroughInfo(InternalSession session)
        {
            long curTime = XPSystem.GetCurrentTimeMilliSec();
            // Throttled to one lookup every ten minutes (10 * 60000 ms); a failed lookup also
            // waits ten minutes before it is retried.
            if (curTime - 10 * 60000 < _lastUpdateTime)
            {
                return;
            }
            // Updated before the lookup, so a lookup that throws is not retried until ten minutes
            // have passed.
            _lastUpdateTime = curTime;
            logger.Info("Looking up Content Server clickthrough info.");
            // The UUID resolves to a pair; this code accepts only a first element of 47 and takes
            // the object ID from the second.
            int[] uuidResult = PTMigrationManager.UUIDToObjectIDHelper(session, CONTENT_WS_UUID);
            if (null == uuidResult)
            {
                 logger.Info( "Published Content Web Service does not seem to be installed (failed to find UUID {05D5DEBB-FFF1-4257-B776-7DCC4578483F}).  Content Server clickthroughs will not be supported.");
                // An empty ID means content clickthroughs are disabled; WebServiceID then returns
                // an empty constant.
                _contentWSID = "";
            }
            else
            {
                // Any other length or first element is treated as if the service were missing.
                if (uuidResult.Length != 2 ||
                    uuidResult[0] != 47)
                {
                    logger.Warn("UUID lookup for the Published Content Web Service returned an unexpected result.  Make sure that there is a Web Service object installed with UUID {05D5DEBB-FFF1-4257-B776-7DCC4578483F}.  If so, and you still see this warning, report this problem to Dalrilia.");
                    _contentWSID = "";
                }
                else
                {
                    _contentWSID = XPConvert.ToString(uuidResult[1]);
                    logger.Info("Got Content Server clickthrough info: webservice ID " + _contentWSID);
                }
            }
        }
        #region IPTSContentCollection Members

        /// <summary>
        /// (Single-valued field) A string representing the .NET IDs of the portlets to which this content
        /// belongs.  Supported as of 7.0CF.  Content not in a portlet just has NULL set for this field.
        /// </summary>
        /// <remarks> <para>Note that for ranking, terms match the whole tokenized string; stemming is not
        /// performed on this field.  (It is on the "no stem" field, so if you add "Design" to a content and 
        /// search for "design" you will still find it.)</para>
        /// </remarks>
        public virtual IPTSField PortletIDs()
        {

            return new OrdinaryStringField(PTSConstants.CONTENT_PREFIX + ".portletIDs", "portletid");
        }

        /// <summary>
        /// (A pseudo-field that is derived from the @classdescription query term.) A string representing the ID of the 
        /// PT 4.5 "web service" (Dalrilia.Remote.Content object) that can display this content.  If this is 
        /// the localized name of a well-known function, that function will be called- otherwise, a standard 
        /// URL will be launched.
        /// </summary>
        /// <remarks>
        /// <para>Note that for ranking, terms match the whole tokenized string; stemming is not
        /// performed on this field.</para>
        /// </remarks>
        public virtual IPTSField WebServiceID()
        {
            //we must actually return the constant object ID of the "Published Content" web service for now.

            return new ConstantPseudoField(PTSConstants.CONTENT_PREFIX + ".webserviceID", _localWSIDCopy);
        }

        /// <summary>
        /// A string representing the user who last published this content.
        /// </summary>
        public virtual IPTSField LastPublishedUser()
        {
            return new OrdinaryStringField(PTSConstants.CONTENT_PREFIX + ".lastPublishedUser", "publisheduser");
        }

        /// <summary>
        /// This is a no-op/noindex/not-returned field which represents the ACL information for content
        /// instances.
        /// </summary>
        public virtual IPTSField ACL()
        {
            // Exposed only so the ACL data has a field name; it cannot be used for searching.
            return new NonsearchableStringField(PTSConstants.CONTENT_PREFIX + ".ACL", "ptacl");
        }

        /// <summary>
        /// (Derived from the @classdescription query term).  Content search result objects take on
        /// the description PTCONTENT.
        /// </summary>
        public virtual IPTSQuery ContentServer()
        {
            return new GenericContainerQuery("@type", "PTCONTENT", false, false, true);
        }

        /// <summary>
        /// (A convenience method which constructs a standard syntax tree.)
        /// Returns the basic content query object for finding all of the content in a given portlet.
        /// </summary>
        public virtual IPTSQuery ContentPortlet(int portletID)
        {
            return new GenericContainerQuery("portletid", XPConvert.ToString(portletID), false, false, true);
        }

        /// <summary>
        /// (A convenience method which constructs a standard syntax tree.)
        /// Returns the basic content query object for finding all of the content in a given community.
        /// </summary>
        public virtual IPTSQuery ContentInCommunity(int communityID)
        {
            IPTSBooleanQuery bq = new BooleanQuery(_session, PT_BOOLOPS.PT_BOOLOP_AND);
            bq.addSubquery(new GenericContainerQuery("@type", "PTCONTENT", false, false, true));
            // Adds the community constraint to the content-type filter with AND; the flag
            // arguments differ from those of the type query.
            bq.addSubquery(new GenericContainerQuery("community", XPConvert.ToString(communityID), true, true, true));
            return bq;
        }
        #endregion

    }
}
