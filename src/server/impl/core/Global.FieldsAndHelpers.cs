/*
 * Shared constants, static tables and helpers for the partial Global class: error codes, a "no
 * date" marker, SOAP fault codes, state modes, and a stream table that hands objects out by
 * integer ID. Failure text is built by DescribeFuncForError, which uses DescribeValue to expand
 * array arguments. ReplaceTokens fills numbered placeholders in one left-to-right pass. Value
 * converters turn API results into primitives or dates. GetCache, GetJoinTable and
 * GetObjectIDColumn map a numeric class ID to its cache, table and key column; an unknown ID makes
 * GetCache throw but makes GetJoinTable return null.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.admin;
using com.dalrilia.server.impl.community;
using com.dalrilia.server.impl.condition;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.portlet;
using com.dalrilia.server.impl.properties;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.impl.webservice;

namespace com.dalrilia.server.impl.core
{
    /// <summary>
    /// The shared fields, error text, token and value helpers the other pieces of Global and the
    /// server classes use.
    /// </summary>
    public partial class Global
    {
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(Global));
        /// <summary>
        /// Being static, this one table is shared by every thread in the process, which is why it
        /// is built as the synchronized hashtable.
        /// </summary>
        private static readonly XPHashtable APPLICATION_SCOPE_DATA = new XPSynchronizedHashtable();
        private static readonly ReferenceTable g_mapReferenceTable = new ReferenceTable();

        /// <summary>
        /// These re-export the foundation result codes so callers can pass them through Global, as
        /// GetCache does with PT_E_INVALIDARG.
        /// </summary>
        public const int E_FAIL = FoundationHResults.E_FAIL;
        public const int PT_E_INVALIDARG = FoundationHResults.E_INVALIDARG;
        public const int ADMINISTRATORS_GROUP_ID = 1;

        /// <summary>Stands for "no date": database dates at or before it read as null.</summary>
        public static readonly XPDateTime INVALID_DATE = new XPDateTime(1900, 1, 1);
        public static readonly Type INTEGER_CLASS = typeof(int);

        /// <summary>Keep the group-to-property map and the group signatures up to date.</summary>
        public static readonly bool PT_UPDATE_USERGROUPPROPMAP = true;
        public static readonly bool PT_CLEAR_GROUP_SIGNATURE = true;

        /// <summary>Streams handed from the portlet response to the binary gateway, by ID.</summary>
        public static readonly StreamManager GATEWAY_STREAM_MANAGER = new StreamManager();

        /// <summary>The SOAP fault types (their SOAPConst.strFaultTypes index) and the portal's own faults.</summary>
        public enum eSOAPFaultCodes
        {
            SOAPFAULT_VERSIONMISMATCH = 0,
            SOAPFAULT_MUSTUNDERSTAND = 1,
            SOAPFAULT_CLIENTERROR = 2,
            SOAPFAULT_SERVERERROR = 3,
            SOAPFAULT_NOTPORTAL7 = 4,
            SOAPFAULT_TRANSFORMERROR = 5,
            SOAPFAULT_QUERYERROR = 6,
            SOAPFAULT_SEARCHINGNOTENABLED = 7,
            /// <summary>
            /// This value is negative and so is not an index like the codes above; it must not be
            /// used to look up SOAPConst.strFaultTypes.
            /// </summary>
            SOAPFAULT_HTTPERROR = -2147199479
        }

        public enum SearchMode
        {
            PTSEARCHMODEUNIFIED = PT_FEDERATEDSEARCHMODES.PT_FEDERATEDSEARCHMODE_SIMPLE
        }

        public enum State
        {
            /// <summary>
            /// Each value is taken straight from PT_STATEMODES, so casting between the two enums
            /// keeps the meaning.
            /// </summary>
            APPLICATION = PT_STATEMODES.PT_STATEMODES_APPLICATION,
            SESSION = PT_STATEMODES.PT_STATEMODES_SESSION,
            REQUEST = PT_STATEMODES.PT_STATEMODES_REQUEST
        }

        /// <summary>
        /// Pairs a producer that calls Put with a consumer that calls Get using the returned ID.
        /// The table and the counter are both per instance.
        /// </summary>
        public class StreamManager
        {
            private readonly XPHashtable m_streams = new XPSynchronizedHashtable();
            private int m_nLastID = 0;

            public int Put(object stream)
            {
                // Interlocked.Increment returns the new value atomically, so the first Put gets 1
                // and two concurrent Puts never share an ID. Past int.MaxValue it wraps to
                // int.MinValue.
                int nID = System.Threading.Interlocked.Increment(ref m_nLastID);
                m_streams.PutElement(nID, stream);
                return nID;
            }

            /// <summary>Takes the stream out: each ID is read once.</summary>
            public object Get(int nID)
            {
                // Removing instead of reading keeps the table from growing, but a stream that is
                // put and never fetched stays in the table.
                return m_streams.RemoveElement(nID);
            }
        }

        /// <summary>
        /// The text logged and rethrown when a call fails: the function, its named arguments and
        /// the error, e.g. "PTUser.Lock(nUserID=5) failed: no such user".
        /// args[0] is the function name, then name, value pairs.
        /// </summary>
        public static string DescribeFuncForError(Exception e, params object[] args)
        {
            XPStringBuilder sb = new XPStringBuilder();
            // With no arguments at all the function part is empty and the result starts with "()
            // failed: ".
            sb.Append(args.Length > 0 ? XPConvert.ToString(args[0]) : "");
            sb.Append("(");
            // i starts at 1 and steps by 2, so it always points at a name. A trailing name without
            // a value prints alone, e.g. {"F","a",1,"b"} gives "F(a=1, b) failed: ".
            for (int i = 1; i < args.Length; i += 2)
            {
                if (i > 1)
                    sb.Append(", ");
                sb.Append(XPConvert.ToString(args[i]));
                if (i + 1 < args.Length)
                    sb.Append("=").Append(DescribeValue(args[i + 1]));
            }
            sb.Append(") failed: ");
            // A null exception leaves nothing after "failed: ".
            sb.Append(null == e ? "" : e.Message);
            return sb.ToString();
        }

        private static string DescribeValue(object o)
        {
            if (null == o)
                return "null";
            // Anything that is not an array, strings included, is converted directly. Only arrays
            // are expanded, recursively, so new int[]{1,2} prints "{1, 2}" and a jagged array
            // prints "{{1}, {2, 3}}".
            if (o is string || !(o is Array))
                return XPConvert.ToString(o);
            XPStringBuilder sb = new XPStringBuilder("{");
            int n = 0;
            foreach (object item in (Array)o)
            {
                if (n++ > 0)
                    sb.Append(", ");
                sb.Append(DescribeValue(item));
            }
            return sb.Append("}").ToString();
        }

        /// <summary>
        /// Fills the "{n}" tokens of a template with the n-th argument, in one pass, so text put
        /// in is never scanned again. Other braces ({oj ...}, {fn ...}) and tokens without an
        /// argument are left as they are.
        /// </summary>
        public static string ReplaceTokens(string strTemplate, params object[] args)
        {
            // A null template or a null args array returns the template untouched.
            if (null == strTemplate || null == args)
                return strTemplate;
            XPStringBuilder sb = new XPStringBuilder();
            int i = 0;
            while (i < strTemplate.Length)
            {
                char c = strTemplate[i];
                if ('{' == c)
                {
                    int j = i + 1;
                    // j walks past the digits right after the brace. The token counts only when
                    // there is at least one digit, the next character is '}', and j - i <= 10.
                    // That allows at most 9 digits, which keeps the number inside int range. For
                    // "{12}", i=0 and j=3.
                    while (j < strTemplate.Length && Char.IsDigit(strTemplate[j]))
                        j++;
                    if (j > i + 1 && j < strTemplate.Length && '}' == strTemplate[j] && j - i <= 10)
                    {
                        int n = XPConvert.ToInteger(strTemplate.Substring(i + 1, j - i - 1));
                        // An index past the arguments leaves the token as literal text, e.g. "{3}"
                        // with two arguments stays "{3}". Only digits are read, so n is never
                        // negative.
                        if (n < args.Length)
                        {
                            sb.Append(XPConvert.ToString(args[n]));
                            // Jumping past the closing brace means the inserted text is never
                            // rescanned, so an argument containing "{0}" stays literal.
                            i = j + 1;
                            continue;
                        }
                    }
                }
                // A brace that does not start a valid token is copied and scanning resumes at the
                // next character, so "{{0}" becomes "{" followed by argument 0.
                sb.Append(c);
                i++;
            }
            return sb.ToString();
        }

        // Values handed out by the API methods: null reads as 0 or null, anything else is converted.
        public static int GetAPIMethodValueAsInt(object o)
        {
            return XPConvert.ToInteger(o);
        }

        public static string GetAPIMethodValueAsString(object o)
        {
            return XPConvert.ToString(o);
        }

        public static double GetAPIMethodValueAsDouble(object o)
        {
            // The null check returns 0 before XPConvert is called. The float and byte versions
            // below do the same.
            return null == o ? 0 : XPConvert.ToDouble(o);
        }

        public static float GetAPIMethodValueAsFloat(object o)
        {
            return null == o ? 0 : XPConvert.ToFloat(o);
        }

        public static byte GetAPIMethodValueAsByte(object o)
        {
            return null == o ? (byte)0 : XPConvert.ToByte(o);
        }

        public static XPDateTime GetAPIMethodValueAsXPDateTime(object o)
        {
            // A null object casts to a null XPDateTime, and a DateTime is wrapped. Anything else
            // is turned into text and parsed with XPDateFormat's date-time instance.
            if (null == o || o is XPDateTime)
                return (XPDateTime)o;
            if (o is DateTime)
                return new XPDateTime((DateTime)o);
            return XPDateFormat.GetDateTimeInstance(1, 1).Parse(XPConvert.ToString(o));
        }

        /// <summary>
        /// Escapes text for XML: &amp;, &lt; and &gt; always, the quotes too when the text goes
        /// into an attribute value.
        /// </summary>
        public static string XMLEncode(string str, bool bAttribute)
        {
            // Null input gives null rather than an empty string.
            if (null == str)
                return null;
            XPStringBuilder sb = new XPStringBuilder();
            foreach (char c in str)
            {
                switch (c)
                {
                    case '&': sb.Append("&amp;"); break;
                    case '<': sb.Append("&lt;"); break;
                    case '>': sb.Append("&gt;"); break;
                    // Quotes are legal in element text, so they are escaped only when bBttribute
                    // is set, where they would otherwise end the attribute value.
                    case '"': sb.Append(bAttribute ? "&quot;" : "\""); break;
                    case '\'': sb.Append(bAttribute ? "&apos;" : "'"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Shortens text to at most nMaxLen characters, ending at a word break with "..." when it
        /// had to be cut.
        /// </summary>
        public static string FancyTrimString(string str, int nMaxLen)
        {
            if (null == str || str.Length <= nMaxLen)
                return str;
            // With three or fewer characters there is no room for "...", so the text is cut hard.
            // A negative nMaxLen reaches this Substring and makes it throw.
            if (nMaxLen <= 3)
                return str.Substring(0, nMaxLen);
            // Three characters are reserved for the ellipsis. For "hello wonderful world" with
            // nMaxLen 12, strCut is "hello won".
            string strCut = str.Substring(0, nMaxLen - 3);
            int nBreak = strCut.LastIndexOf(' ');
            // The cut backs up to a space only when that space lies in the second half of the cut
            // text, so a long first word is not reduced to almost nothing. In the example, the
            // space at index 5 is greater than 9 / 2 = 4, so strCut becomes "hello".
            if (nBreak > strCut.Length / 2)
                strCut = strCut.Substring(0, nBreak);
            // TrimEnd drops spaces before the ellipsis, keeping the result at or under nMaxLen.
            // The example gives "hello..." (8 characters).
            return strCut.TrimEnd() + "...";
        }

        /// <summary>The object cache of a class, as the caches' InitSingletons set them up.</summary>
        public static DalriliaObjectCache GetCache(int nClassID)
        {
            switch (nClassID)
            {
                case 1: return ObjectManagedObjectCache.USER_CACHE;
                case 2: return ObjectManagedObjectCache.USERGROUP_CACHE;
                case 3: return ObjectManagedObjectCache.AUTHSOURCE_CACHE;
                case 7: return ObjectManagedObjectCache.PROFILESOURCE_CACHE;
                case 8: return ObjectManagedObjectCache.SUBPORTAL_CACHE;
                case 17: return PTFolderCache.CACHE_INSTANCE;
                case 18: return PTCardCache.CACHE_INSTANCE;
                case 20: return PTAdminFolderCache.CACHE_INSTANCE;
                case 32: return ObjectManagedObjectCache.FILTER_CACHE;
                case 33: return PTSnapshotQueryCache.CACHE_INSTANCE;
                case 35: return ObjectManagedObjectCache.DATASOURCE_CACHE;
                case 36: return PTPropertyCache.CACHE_INSTANCE;
                case 37: return PTDocumentTypeCache.CACHE_INSTANCE;
                case 38: return ObjectManagedObjectCache.CRAWLER_CACHE;
                case 42: return ObjectManagedObjectCache.TAXONOMIST_CACHE;
                case 43: return GadgetCache.CACHE_INSTANCE;
                case 44: return ObjectManagedObjectCache.INVITATION_CACHE;
                case 46: return FederatedPortalCache.CACHE_INSTANCE;
                case 47: return WebServiceCache.CACHE_INSTANCE;
                case 48: return ObjectManagedObjectCache.GADGETCONTENTSERVER_CACHE;
                case 54: return ObjectManagedObjectCache.COMMUNITYTEMPLATE_CACHE;
                case 55: return ObjectManagedObjectCache.GADGETBUNDLE_CACHE;
                case 56: return ObjectManagedObjectCache.PAGETEMPLATE_CACHE;
                case 58: return ObjectManagedObjectCache.EXTOPERATION_CACHE;
                case 61: return ObjectManagedObjectCache.GADGETTEMPLATE_CACHE;
                case 512: return CommunityInfoCache.CACHE_INSTANCE;
                case 514: return PageInfoCache.CACHE_INSTANCE;
                case 515: return SiteMapFolderInfoCache.CACHE_INSTANCE;
                case 519: return ExpressionInfoCache.CACHE_INSTANCE;
                case 520: return GuestLoginInfoCache.CACHE_INSTANCE;
                // Case labels must be distinct constants, so the three ExternalInfoCache IDs
                // cannot equal any numbered case above without a compile error.
                case ExternalInfoCache.PT_COLLAB_CLASSID: return CollabInfoCache.CACHE_INSTANCE;
                case ExternalInfoCache.PT_CONTENT_CLASSID: return ExternalInfoCache.CONTENT_CACHE;
                case ExternalInfoCache.PT_CONTENTTEMPLATE_CLASSID: return ExternalInfoCache.CONTENTTEMPLATE_CACHE;
            }
            // Unlike GetJoinTable, an unknown class ID here ends in an exception carrying
            // PT_E_INVALIDARG.
            throw PTBase.ThrowExceptionStatic("Global.GetCache: no object cache for class " + nClassID, PT_E_INVALIDARG);
        }

        /// <summary>The table that holds the objects of a class (as its manager's schema names it), or null.</summary>
        public static string GetJoinTable(int nClassID)
        {
            // This covers some IDs GetCache does not (6, 53, 59, 60, 256) and lacks the three
            // external class IDs, so a class can have a table but no cache, or the reverse.
            switch (nClassID)
            {
                case 1: return "PTUSERS";
                case 2: return "PTUSERGROUPS";
                case 3: return "PTAUTHSOURCES";
                case 6: return "PTACTIVITIES";
                case 7: return "PTPROFILESOURCES";
                case 8: return "PTSUBPORTALS";
                case 17: return "PTFOLDERS";
                case 18: return "PTCARDS";
                case 20: return "PTADMINFOLDERS";
                case 32: return "PTFILTERS";
                case 33: return "PTSAVEDSEARCHES";
                case 35: return "PTDATASOURCES";
                case 36: return "PTPROPERTIES";
                case 37: return "PTDOCUMENTTYPES";
                case 38: return "PTCRAWLERS";
                case 42: return "PTTAXONOMISTS";
                case 43: return "PTGADGETS";
                case 44: return "PTINVITATIONS";
                case 46: return "PTFEDPORTALS";
                case 47: return "PTWEBSERVICES";
                case 48: return "PTGCSERVERS";
                case 53: return "PTUSERINTERFACES";
                case 54: return "PTCOMMTEMPLATES";
                case 55: return "PTGADGETBUNDLES";
                case 56: return "PTPAGETEMPLATES";
                case 58: return "PTEXTOPERATIONS";
                case 59: return "PTPROFILEPAGES";
                case 60: return "PTPROFILESECTIONS";
                // Class 61 shares PTGADGETS with class 43, so both kinds of object are read from
                // the same table.
                case 61: return "PTGADGETS";
                case 256: return "PTJOBS";
                case 512: return "PTCOMMUNITIES";
                case 514: return "PTPAGES";
                case 515: return "PTSITEMAPFOLDERS";
                case 519: return "PTEXPRESSIONS";
                case 520: return "PTGUESTLOGINS";
            }
            // Callers must handle null for any class not listed.
            return null;
        }

        /// <summary>The ID column of a class's table: admin folders are keyed by FOLDERID.</summary>
        public static string GetObjectIDColumn(int nClassID)
        {
            // Class 20 is the only ID with a different key column; every other ID, listed in
            // GetJoinTable or not, gets OBJECTID.
            return 20 == nClassID ? "FOLDERID" : "OBJECTID";
        }
    }
}
