/*
 * Static helpers for the search layer, with no shared state beyond constants. They convert between
 * XPDateTime values and minute counts measured from the start of 2000, optionally shifted by a
 * time zone's UTC offset. They copy a search server's status and a search cluster's status into
 * property bags, turning OpenSearchException into PTException. They also map class ids, field
 * types and state numbers to display strings, read an int server setting with a fallback, encode a
 * name's leading letters and digits as a base-37 number, and log a PTSException before throwing
 * it.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.search;
using com.dalrilia.server.search.exceptions;
using com.dalrilia.server.marshalers;
using com.dalrilia.openkernel.exceptions;

namespace com.dalrilia.server.impl.search
{
    /// 
    /// PTSearchHelper is class providing basic static utilities for use
    /// in the IMPL/search, Admin/search, and UI/search classes.
    /// 
    public class PTSearchHelper
    {
        
        /// 
        /// any property value may potentially save its value as property
        /// IDs that are less than this, no validation is needed when running
        /// validateXml for objects. this is because the kernel is saving
        /// them with a set list of IDs at the time and so will not be
        /// problematic. all new properties that are created are saved starting
        /// with IDs that are greater than this value or greater than 9999.
        /// 
        public const int MIN_PROPERTY_ID_REQUIRING_VALIDATION = 100;
        
        /// 
        /// the mximum value any custom object is registered at. all new
        /// custom properties are saved starting at 10000
        /// 
        public const int MAX_PROPERTY_ID_REQUIRING_VALIDATION = 9999;

         /// <summary>
         /// Milliseconds between the 1970 epoch that XPDateTime counts from and the 2000 base used
         /// for stored minutes; all three minute converters add or subtract it.
         /// </summary>
         public const long MSEC_1970_TO_2000_OFFSET = 946684800000L;
         /// <summary>
         /// ConvertNameToIntValue encodes at most this many kept characters; any later ones do not
         /// change the result.
         /// </summary>
         private const int MAX_NUM_NAMECHARACTERS = 4;
         /// <summary>
         /// Digit base for that encoding: 0 means no character, 1 to 10 stand for '0' to '9' and 11
         /// to 36 for 'a' to 'z', giving 37 values per position.
         /// </summary>
         private const int NUM_NAMECHARACTERS_RANGE = 37;
         
        /// <summary>
        /// Turns a date into whole minutes since the 2000 base, first moving it to wall-clock time
        /// in the given zone when one is passed; MilleniumMinutesToXPDateTime reverses it.
        /// </summary>
        public static float XPDateTimeToMilleniumMinutes(XPDateTime xpDate, XPTimeZone timeZoneToStoreIn)
        {
            // A null date is an error here, unlike ConvertToUTC, which returns null.
            if (null == xpDate)
            {
                throw new XPException("XPDateTime was null");
            }
            // get the date in milli seconds
            long dateInMilli = xpDate.GetTimeInMilliSeconds();

            // get the number of milli seconds since Jan 1, 2000
            long dateInMilliMinus2000 = dateInMilli - MSEC_1970_TO_2000_OFFSET;

            long utcOffsetMSec = 0;
            // With no zone the minutes stay on UTC; otherwise the zone's offset is added, so an
            // offset of +3,600,000 ms (one hour) raises the result by 60.
            if (null != timeZoneToStoreIn)
            {
                // get the utc time for the timezone
                utcOffsetMSec = timeZoneToStoreIn.GetUtcOffset(xpDate);
                dateInMilliMinus2000 += utcOffsetMSec;
            }

            // convert to minutes
            float divideSavedMSeconds = dateInMilliMinus2000 / 60000;

            // dateInMilliMinus2000 / 60000 divides two longs, so a partial minute is dropped
            // before the float conversion: 90,000 ms gives 1, not 1.5, and dates before 2000
            // truncate toward zero.
            return (divideSavedMSeconds);
        }

        /// <summary>
        /// The cast in (long)minutes applies before the multiplication, so any fraction of a minute
        /// is dropped and the product is in milliseconds; 60.7 becomes 3,600,000 ms after the 2000
        /// base.
        /// </summary>
        public static XPDateTime MilleniumMinutesToXPDateTime(float minutes, XPTimeZone timeZoneStoredIn)
        {
            // convert to seconds
            long convertFromMM = (long)minutes * 60000;

            // add back 1970 + 30 years for the conversion to XPDateTime
            long convertFromMMPlus1970 = convertFromMM + MSEC_1970_TO_2000_OFFSET;

            // With no zone the minutes are read as UTC, matching XPDateTimeToMilleniumMinutes
            // called with a null zone.
            if (null != timeZoneStoredIn)
            {
                // get the utc time for the timezone
                long utcOffsetMSec = timeZoneStoredIn.GetUtcOffset(new XPDateTime(convertFromMMPlus1970));
                // The offset is looked up at the shifted instant and subtracted, undoing the
                // addition made when the minutes were stored; near a daylight-saving change it can
                // differ from the offset used then.
                convertFromMMPlus1970 -= utcOffsetMSec;
            }

            // create the date object to return
            return (new XPDateTime(convertFromMMPlus1970));
        }

        /// 
        /// converts a date (in time zone provide by localZone) to a date in the UTC timezone.  
        /// 

        public static XPDateTime ConvertToUTC(XPTimeZone localZone, XPDateTime localDate)
        {
            // A null date passes through as null rather than throwing.
            if (null == localDate)
            {
                return null;
            }

            // A null zone is replaced by a default XPTimeZone, so the result still has that zone's
            // offset removed.
            if (null == localZone)
            {
                localZone = new XPTimeZone();
            }

            long offsetInMs = localZone.GetUtcOffset(localDate);

            // Subtracting the offset moves local time to UTC; with an offset of +2 hours, 12:00
            // local becomes 10:00.
            XPDateTime dtInUTC = new XPDateTime(localDate.GetTimeInMilliSeconds() - offsetInMs);
            return dtInUTC;
        }

        /// 
        /// detect if any element of int[] is duplicated
        /// 

        
        public static bool HasDuplicates(int[] ary)
        {
            // Null and empty arrays count as having no duplicates, as does any single-element
            // array, since the comparison loop never runs.
            if (null == ary)
            {
                return false;
            }
            if (0 == ary.Length)
            {
                return false;
            }

            // Sorting a copy leaves the caller's array in its original order.
            int[] clone = new int[ary.Length];
            for (int i = 0; i < clone.Length; i++)
            {
                clone[i] = ary[i];
            }

            XPArray.Sort(clone);

            // After sorting, equal values sit next to each other, so comparing neighbours finds
            // any repeat: {3, 1, 3} sorts to {1, 3, 3} and matches at index 2.
            for (int i = 1; i < clone.Length; i++)
            {
                if (clone[i] == clone[i - 1])
                {
                    return true;
                }
            }

            return false;
        }

        
        
        /// <summary>
        /// Runs a status request on the connection and writes the counts, directories, uptime,
        /// error list and connection host and port into statusBag under fixed upper-case keys.
        /// </summary>
        public static void InternalRetrieveStatus(IXPPropertyBag statusBag, com.dalrilia.openkernel.search.ISearchConnection connection, com.dalrilia.openkernel.search.ISearchService search)
        {
            try
            {
                ISearchStatusRequest statusRequest = search.CreateStatusRequest(connection);
                ISearchStatusResponse statusResponse = statusRequest.Execute();

                // The document and archive counts are cast to int, so the bag always stores int
                // values for them.
                int numTotalDocuments = (int)statusResponse.GetNumTotalDocuments();
                int numLiveDocuments = (int)statusResponse.GetNumLiveDocuments();
                int numDeadDocuments = (int)statusResponse.GetNumDeadDocuments();
                int numStaticArchives = (int)statusResponse.GetNumStaticArchives();
                int numDynamicArchives = (int)statusResponse.GetNumDynamicArchives();
                int numStaticDynamicMerges = (int)statusResponse.GetNumStaticDynamicMerges();
                int numStaticStaticMerges = (int)statusResponse.GetNumStaticStaticMerges();
                int totalErrors = statusResponse.GetTotalErrors();
                int portNumber = connection.GetPort();
                bool isReadonly = statusResponse.GetReadOnlyFlag();

                statusBag.Write("CURRENTDIRECTORY", statusResponse.GetCurrentDirectory());
                statusBag.Write("INDEXDIRECTORY", statusResponse.GetIndexDirectory());
                statusBag.Write("UPTIME", statusResponse.GetUptime());
                statusBag.Write("TOTALINDEXEDDOCS", numTotalDocuments);
                statusBag.Write("TOTALLIVEDOCS", numLiveDocuments);
                statusBag.Write("TOTALDEADDOCS", numDeadDocuments);
                statusBag.Write("STATICARCHIVES", numStaticArchives);
                statusBag.Write("DYNAMICARCHIVES", numDynamicArchives);
                statusBag.Write("STATICDYNMERGES", numStaticDynamicMerges);
                statusBag.Write("STATICMERGES", numStaticStaticMerges);
                statusBag.Write("TOTALERRORS", totalErrors);
                statusBag.Write("HOSTNAME", connection.GetHostName());
                statusBag.Write("PORTNUMBER", portNumber);
                // The read-only flag is stored as 1 or 0 rather than as a bool.
                statusBag.Write("READONLY", (isReadonly ? 1 : 0));

                // ERRORS is written only when errors exist, so readers must allow for the key
                // being absent.
                if (totalErrors > 0)
                {
                    string[] err_ary = statusResponse.GetErrorMessages();
                    com.dalrilia.openfoundation.util.IXPPropertyBag temp = PortalObjectsFactory.CreatePropertyBag();
                    // Keys are numbered from 1 (MSG_ID_1 to MSG_ID_n) while the array is read from
                    // 0, and the loop expects GetErrorMessages to hold at least totalErrors
                    // entries.
                    for (int i = 1; i <= totalErrors; i++)
                    {
                        temp.Write("MSG_ID_" + i.ToString(), err_ary[i - 1]);
                    }

                    statusBag.Write("ERRORS", temp);
                }
            }
            catch (OpenSearchException oSearch)
            {
                string msg = oSearch.GetMessage();
                // Only OpenSearchException is translated; its message is kept and the error code
                // is fixed, while any other exception propagates unchanged.
                throw new PTException(msg, -2147204351);
            }
        }
        
        
        /// <summary>
        /// Builds a cluster report in statusBag: the ids with string copies, the search and index
        /// states with names, node and partition counts, free and used space, one nested bag per
        /// node, and a list of readable problems.
        /// </summary>
        public static void InternalRetrieveClusterStatus(IXPPropertyBag statusBag, ISearchConnection connection, ISearchService search)
        {
            try
            {
                ISearchClusterStatusRequest clusterStatusRequest = search.CreateClusterStatusRequest(connection);
                ISearchClusterStatusResponse clusterStatusResponse = clusterStatusRequest.Execute();

                // Collects human-readable problems; it is written to ERRORS even when empty,
                // unlike the single-server status.
                XPArrayList errorStrings = new XPArrayList();

                statusBag.Write("CLUSTER_HOME", clusterStatusResponse.GetClusterHome());
                statusBag.Write("CLUSTER_DOCSET_TID", clusterStatusResponse.GetClusterDocsetTID());
                statusBag.Write("CLUSTER_DOCSET_TID_STRING", clusterStatusResponse.GetClusterDocsetTID().ToString());

                int clusterQueryState = clusterStatusResponse.GetClusterQueryState();
                // States below 2 (Unavailable, Partial, or any negative value, which names as
                // unknown) add two messages; Impaired (2) and higher add none.
                if (clusterQueryState < 2)
                {
                    errorStrings.Add("Cluster cannot fulfill search requests");
                    errorStrings.Add("Cluster Search State is \"" + stateNumToString(clusterQueryState) + "\"");
                }

                statusBag.Write("CLUSTER_SEARCH_STATE", clusterQueryState);
                statusBag.Write("CLUSTER_SEARCH_STATE_STRING", stateNumToString(clusterQueryState));

                int indexQueryState = clusterStatusResponse.GetClusterIndexState();
                if (indexQueryState < 2)
                {
                    errorStrings.Add("Cluster cannot fulfill index requests");
                    errorStrings.Add("Cluster Indexing State is \"" + stateNumToString(indexQueryState) + "\"");
                }

                statusBag.Write("CLUSTER_INDEX_STATE", indexQueryState);
                statusBag.Write("CLUSTER_INDEX_STATE_STRING", stateNumToString(indexQueryState));

                statusBag.Write("CLUSTER_LEXICON_TID", clusterStatusResponse.GetClusterLexiconTID());
                statusBag.Write("CLUSTER_LEXICON_TID_STRING", clusterStatusResponse.GetClusterLexiconTID().ToString());
                statusBag.Write("NUMBER_OF_NODES", clusterStatusResponse.GetNumNodes());
                statusBag.Write("NUMBER_OF_PARTITIONS", clusterStatusResponse.GetNumPartitions());
                // Kilobytes are divided by 1024 to report megabytes, so 5120 KB is written as 5.
                statusBag.Write("MB_FREE", (clusterStatusResponse.GetKbytesFree() / 1024));
                statusBag.Write("MB_USED", (clusterStatusResponse.GetKbytesUsed() / 1024));

                ISearchNode[] nodeInfo = clusterStatusResponse.GetNodeInfo();
                XPArrayList nodes = new XPArrayList();

                // Each node becomes its own property bag, with the ids stored as strings; the bags
                // are gathered and written as one array under NODES.
                for (int i = 0; i < nodeInfo.Length; i++)
                {
                    IXPPropertyBag nodeBag = PortalObjectsFactory.CreatePropertyBag();

                    nodeBag.Write("ADDRESS", nodeInfo[i].GetAddress());
                    nodeBag.Write("NAME", nodeInfo[i].GetName());
                    nodeBag.Write("PARTITION", nodeInfo[i].GetPartition());
                    nodeBag.Write("PORT", nodeInfo[i].GetPort());
                    nodeBag.Write("STATE", nodeInfo[i].GetState());
                    nodeBag.Write("DOCSET_TID", nodeInfo[i].GetDocsetTID().ToString());
                    nodeBag.Write("LEXICON_TID", nodeInfo[i].GetLexiconTID().ToString());

                    nodes.Add(nodeBag);
                }

                statusBag.Write("NODES", nodes.ToArray());
                statusBag.Write("ERRORS", errorStrings.ToArray());
                statusBag.Write("HOSTNAME", connection.GetHostName());
                statusBag.Write("PORTNUMBER", connection.GetPort());
            }
            catch (OpenSearchException oSearch)
            {
                string msg = oSearch.GetMessage();
                // Same translation as in InternalRetrieveStatus: the message is kept, the code is
                // fixed, and other exceptions pass through.
                throw new PTException(msg, -2147204351);
            }
        }

        /// <summary>
        /// Names the numeric states used by cluster status; any value outside 0 to 3 gets a generic
        /// label.
        /// </summary>
        public static String stateNumToString(int state)
        {
            switch (state)
            {
                case 0: return "Unavailable";
                case 1: return "Partial";
                case 2: return "Impaired";
                case 3: return "Complete";
                default: return "Unknown Search State";
            }
        }

        
        /// 
        /// converts a class id to a type string.  
        /// 

        public static string TypeStringFromClassID(int classId)
        {
            string typeStr = null;

            // Class ids with no case here leave typeStr null, so callers receive null for unknown
            // or unlisted types.
            switch (classId)
            {
                case (int) com.dalrilia.server.search.PTSSearchObjectType.USER:
                    typeStr = "PTUSER";
                    break;
                case (int) com.dalrilia.server.search.PTSSearchObjectType.GROUP:
                    typeStr = "PTGROUP";
                    break;
                case (int) com.dalrilia.server.search.PTSSearchObjectType.AUTH_SOURCE:
                    typeStr = "PTAUTHSOURCE";
                    break;
                case (int) com.dalrilia.server.search.PTSSearchObjectType.PROFILE_SOURCE:
                    typeStr = "PTPROFILESOURCE";
                    break;
                case (int) com.dalrilia.server.search.PTSSearchObjectType.SUBPORTAL:
                    typeStr = "PTSUBPORTAL";
                    break;
                case (int) com.dalrilia.server.search.PTSSearchObjectType.FOLDER:
                    typeStr = "PTFOLDER";
                    break;
                case (int) com.dalrilia.server.search.PTSSearchObjectType.CARD:
                    typeStr = "PTCARD";
                    break;
                case (int) com.dalrilia.server.search.PTSSearchObjectType.ADMINFOLDER:
                    typeStr = "PTADMINFOLDER";
                    break;
                case (int) com.dalrilia.server.search.PTSSearchObjectType.PAGE:
                    typeStr = "PTPAGE";
                    break;
                case (int) com.dalrilia.server.search.PTSSearchObjectType.FILTER:
                    typeStr = "PTFILTER";
                    break;
                case (int) com.dalrilia.server.search.PTSSearchObjectType.SAVED_SEARCH:
                    typeStr = "PTSAVEDSEARCH";
                    break;
                case (int)com.dalrilia.server.search.PTSSearchObjectType.WEBSERVICE:
                    typeStr = "PTWEBSERVICE";
                    break;
                case (int)com.dalrilia.server.search.PTSSearchObjectType.DATASOURCE:
                    typeStr = "PTDATASOURCE";
                    break;
                case (int)com.dalrilia.server.search.PTSSearchObjectType.PROPERTY:
                    typeStr = "PTCARDPROPERTY";
                    break;
                case (int)com.dalrilia.server.search.PTSSearchObjectType.DOCUMENTTYPE:
                    typeStr = "PTDOCUMENTTYPE";
                    break;
                case (int)com.dalrilia.server.search.PTSSearchObjectType.CRAWLER:
                    typeStr = "PTCRAWLER"; 
                    break;
                case (int)com.dalrilia.server.search.PTSSearchObjectType.FEDERATED_PORTAL:
                    typeStr = "PTFEDPORTAL";
                    break;
                case (int)com.dalrilia.server.search.PTSSearchObjectType.INVITATION:
                    typeStr = "PTINVITATION";
                    break;
                case (int)com.dalrilia.server.search.PTSSearchObjectType.JOB:
                    typeStr = "PTJOB";
                    break;

                case (int)com.dalrilia.server.search.PTSSearchObjectType.COMMUNITY:
                    typeStr = "PTCOMMUNITY";
                    break;

                case (int)com.dalrilia.server.search.PTSSearchObjectType.GADGET:
                    typeStr = "PTGADGET";
                    break;

                case (int)com.dalrilia.server.search.PTSSearchObjectType.GADGET_TEMPLATE:
                    typeStr = "PTGADGETTEMPLATE";
                    break;

                case (int)com.dalrilia.server.search.PTSSearchObjectType.EXT_OPERATION:
                    typeStr = "PTEXTOPERATION";
                    break;

                case (int)com.dalrilia.server.search.PTSSearchObjectType.GADGET_SERVER:
                    typeStr = "PTGADGETSERVER";
                    break;

                case (int)com.dalrilia.server.search.PTSSearchObjectType.PAGE_TEMPLATE:
                    typeStr = "PTPAGETEMPLATE";
                    break;

                case (int)com.dalrilia.server.search.PTSSearchObjectType.COMM_TEMPLATE:
                    typeStr = "PTCOMMTEMPLATE";
                    break;

                case (int)com.dalrilia.server.search.PTSSearchObjectType.GADGET_BUNDLE:
                    typeStr = "PTGADGETBUNDLE";
                    break;
            }
                    
            return typeStr;
        }

        
        /// 
        /// Get the value of a server configuration parameter as an int,
        /// falling back to the default value.
        /// 
        
        
        public static int GetServerConfigParameterAsInt(InternalSession session, int paramId, int defaultValue)
        {
            // Falls back to defaultValue both when the parameter is missing and when it cannot be
            // converted.
            Object value = session.GetServerConfigParameter(paramId);

            if (null != value)
            {
                int convertedValue = defaultValue;

                // Any exception thrown during conversion is swallowed, so a malformed setting
                // silently yields the default.
                try
                {
                    convertedValue = XPConvert.ToInteger(value);
                }
                catch (Exception)
                {
                    convertedValue = defaultValue;
                }

                return convertedValue;
            }

            return defaultValue;
        }

        /// 
        /// converts a string into an integer value. 
        /// 

        public static int ConvertNameToIntValue(String str)
        {
            // Builds a base-37 number from the first four letters or digits of the lower-cased,
            // transliterated name, most significant first: "ab" gives 11*50653 + 12*1369 = 573611.
            // Values order like the kept prefixes, with shorter prefixes first, and the largest
            // possible is 36*52060 = 1874160, well inside int.
            int value = 0;
            // Lower-casing first means only lower-case accented letters and 'a' to 'z' need
            // handling below.
            XPStringBuilder sbase = new XPStringBuilder(XPStringUtility.ToLowerCase(str));
            XPStringBuilder atemp = new XPStringBuilder(sbase.GetLength() * 2);
            int i;
            char cch;

            for (i = 0; i < sbase.GetLength(); i++)
            {
                cch = sbase.CharAt(i);
                // Each listed accented letter becomes its plain form ("ss" for sharp s); any other
                // character is copied as-is and is later skipped if it falls outside '0'-'9' and
                // 'a'-'z'.
                if (cch == (char)252)        atemp.Append("u");      //german u umlaut
                else if (cch == (char)228)   atemp.Append("a");      //german a umlaut
                else if (cch == (char)244)   atemp.Append("o");      //o circumflex
                else if (cch == (char)223)   atemp.Append("ss");     //german sharp s
                else if (cch == (char)241)   atemp.Append("n");      //spanish tilde n
                else if (cch == (char)237)   atemp.Append("i");      //spanish i accent
                else if (cch == (char)225)   atemp.Append("a");      //spanish a accent
                else if (cch == (char)243)   atemp.Append("o");      //spanish o accent
                else if (cch == (char)250)   atemp.Append("u");      //spanish u accent
                else if (cch == (char)233)   atemp.Append("e");      //spanish e accent
                else if (cch == (char)224)   atemp.Append("a");      //french a accent
                else if (cch == (char)232)   atemp.Append("e");      //french e grav accent
                else if (cch == (char)234)   atemp.Append("e");      //french e circumflex accent
                else if (cch == (char)231)   atemp.Append("c");      //french floating c
                else atemp.Append(cch);
            }

            // From here on the transliterated text is encoded; a name that shrinks or grows during
            // transliteration changes which four characters are counted.
            sbase = atemp;

            // mult starts at 37^3 = 50653, the weight of the first kept character, and is divided
            // by 37 for each following one.
            int mult = 1;
            int multiplier = MAX_NUM_NAMECHARACTERS - 1;
            while (multiplier-- > 0) mult = mult * NUM_NAMECHARACTERS_RANGE;

            for (i = 0; i < sbase.GetLength(); i++)
            {
                cch = sbase.CharAt(i);

                // Spaces, punctuation and anything above 'z' are skipped without using up a
                // position, so "a-b" encodes the same as "ab".
                if (cch > 'z' || (cch < '0' || (cch > '9' && cch < 'a')))
                {
                    continue;
                }

                // '/' sits just below '0', so '0' maps to 1 and '9' to 10, leaving 0 free to mean
                // no character.
                int firstDigitOffset = cch - '/';

                if (cch >= 'a')
                {
                    //the status number would end up for the character
                    //be 10 lower than we need it to be since the acsii
                    //value difference between the number 9 and the
                    //character 'a' is 10..we have to correct for this
                    firstDigitOffset = cch - 'V';
                }
                // Adds this character's value times its positional weight.
                value = value + mult * firstDigitOffset;
                // Stops once the fourth kept character, which has weight 1, has been added.
                if (mult == 1) break;
                mult = mult / NUM_NAMECHARACTERS_RANGE;
            }

            // An empty name, or one with no letters or digits, returns 0.
            return value;

        }

        public static String MakeExceptionMessage(Exception e)
        {
            // Returns only the message text; a null exception throws NullReferenceException.
            String message = e.Message;

            return message;
        }

        /// 
        /// converts a search date returned from the search engine to an XPDateTime value. 
        /// 

         public static XPDateTime ConvertSearchDateTimeToXPDateTime(double searchTime)
         {
             // multiply by 60,000 to get it into milliseconds
             long searchTimeInMsec = (long)(searchTime * 60000);

             // add Jan 1, 2000 to it to bring it to Jan 1, 1970
             long convertToMSecSinceEpoch = searchTimeInMsec + MSEC_1970_TO_2000_OFFSET;

             // create the XPDateTime object
             XPDateTime returnDate = new XPDateTime(convertToMSecSinceEpoch);

             // Unlike MilleniumMinutesToXPDateTime, the multiplication happens before the cast, so
             // fractions survive (1.5 gives 90,000 ms after 2000), and no time zone shift is
             // applied.
             return (returnDate);
         }
         
        /// <summary>
        /// Logs a warning with the error code and message when a logger is given, then throws the
        /// same exception object, so it never returns normally.
        /// </summary>
        public static void ThrowException(PTSException e, OpenLogger logger)
        {
            if (null != logger)
            {
                logger.Warn(
                    e, 
                    "*** PTSearchHelper.ThrowException *** ({0}) {1},",
                    XPConvert.ToString(e.GetErrorCode()),
                    e.GetMessage()
                );
            }

            throw (e);
        }
        
        /// <summary>
        /// The null-argument helpers differ only in message text; both throw
        /// PTSInvalidArgumentException through ThrowException.
        /// </summary>
        public static void ThrowNullArgument(string argName, OpenLogger logger)
        {
            ThrowException(new PTSInvalidArgumentException("Argument " + argName + " may not be null."), logger);
        }
        
        public static void ThrowNullArrayArgument(string argName, OpenLogger logger)
        {
            ThrowException(new PTSInvalidArgumentException("Argument " + argName + " may not be null or zero-length."), logger);
        }
        
        /// <summary>
        /// Names the field, its actual type and the required type in the message; the field must
        /// not be null, or building the message itself throws.
        /// </summary>
        public static void ThrowTypeMismatch(IPTSField field, PTSFieldType requiredType, OpenLogger logger)
        {
            ThrowException(
                new PTSInvalidArgumentException(
                    "Could not perform this operation using field "
                    + field.getName()
                    + ", which has type "
                    + nameForType(field.getType())
                    + ".  Required type is "
                    + nameForType(requiredType)
                    + "."
                ),
                logger
            );
        }
        
        /// <summary>
        /// Checks four types in turn; any other value, including DATETIME, falls through to the
        /// last return.
        /// </summary>
        private static string nameForType(PTSFieldType t)
        {
            if (PTSFieldType.STRING == t)
            {
                return "STRING";
            }
            
            if (PTSFieldType.INT == t)
            {
                return "INT";
            }
            
            if (PTSFieldType.FLOAT == t)
            {
                return "FLOAT";
            }
            
            if (PTSFieldType.BOOLEAN == t)
            {
                return "BOOLEAN";
            }
            
            return "DATETIME";
        }
    }
}
