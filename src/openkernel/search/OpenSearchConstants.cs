/*
 * Named codes for scoring methods, parse modes, fallback strategies, document property IDs,
 * cluster states, node states and durability. The file's own comments tie each group to the search
 * server's values, so renumbering any constant changes what the server receives. The int groups
 * reuse the same numbers: DEFAULT_METHOD, INTERNET_STYLE_MODE, FALL_BACK_STRATEGY_TAGGED_OR and
 * CLUSTER_UNAVAILABLE are all 0. Because of this, the compiler cannot catch a code from one group
 * being passed where another is expected.
 */
namespace com.dalrilia.openkernel.search
{
/// <summary>
/// Holds only const members, which callers read as OpenSearchConstants.NAME without an instance.
/// </summary>
public class OpenSearchConstants
{
   // correspond to scoring methods in search server        
   public const int DEFAULT_METHOD       = 0; //   Text score (default) (previously DEFAULT_SCORING)
   /// <summary>
   /// Scoring codes 0 to 8 feed SetScoringMethod and the int overloads of AddScoringMethod on
   /// ISearchQuery. Per ISearchQuery, boolean queries accept only the default and the boolean-count
   /// style methods.
   /// </summary>
   public const int BOOL_METHOD          = 1; //   Boolean scoring method
   public const int TF_METHOD            = 2; //   Term Frequency
   public const int LOGTF_METHOD         = 3; //   log(Term Frequency)    (previously LOG_SCORING)
   public const int FLAT_METHOD          = 4; //   Text score (same as BOOL_COUNT_SCORING)
   public const int BM25_METHOD          = 5;
   public const int IDF_METHOD           = 6; //   IDF = inverted doc freq
   public const int TFIDF_METHOD         = 7; //   TFIDF=tf*idf
   public const int LOGTFIDF_METHOD      = 8;

   // correspond to parse mode in search server        
   public const int INTERNET_STYLE_MODE   = 0; // Internet style parsing
   /// <summary>
   /// Parse modes 0 to 2 are passed to ISearchSearchBoxQuery.SetParseMode. Mode 0 is the one where
   /// NEAR is the default operator, with its spacing set by SetDefaultNearSpacing.
   /// </summary>
   public const int QUERY_OPERATORS_MODE  = 1; // Query style parsing (operators)
   public const int BAG_OF_WORDS_MODE     = 2; // Bag of words style parsing

   // correspond to fallback strategies in search server
   public const int FALL_BACK_STRATEGY_TAGGED_OR  = 0;
   /// <summary>
   /// Strategies 0 and 1 are passed to ISearchFallbackQuery.SetFallbackStrategy.
   /// </summary>
   public const int FALL_BACK_STRATEGY_WEIGHTED_OR = 1;

   // these integers should be as defined in the Search server
   /******************************************************/
   // BEGIN - summaryinfo.propid enumeration [SUMMARYINFO]
   /******************************************************/

   public const int SCCCA_DOCCOMMENT              = 1;
   /// <summary>
   /// Property IDs form one unbroken run of unique values from 1 to 77: 1 to 6 here, 7 to 59 in the
   /// next block, and 60 to 77 after that. A new ID should take 78 rather than reuse a number.
   /// </summary>
   public const int SCCCA_KEYWORD                 = 2;
   public const int SCCCA_LASTSAVEDBY             = 3;
   public const int SCCCA_PRIMARYAUTHOR           = 4;
   public const int SCCCA_SUBJECT                 = 5;
   public const int SCCCA_TITLE                   = 6;
   /*******************************************************/
   // BEGIN - docsummaryinfo.propid enumeration [DOCSUMINFO]
   /*******************************************************/

   public const int SCCCA_ABSTRACT                = 7;
   public const int SCCCA_ACCOUNT                 = 8;
   public const int SCCCA_ADDRESS                 = 9;
   public const int SCCCA_ATTACHMENTS             = 10;
   public const int SCCCA_AUTHORIZATION           = 11;
   public const int SCCCA_BACKUPDATE              = 12;
   public const int SCCCA_BILLTO                  = 13;
   public const int SCCCA_BLINDCOPY               = 14;
   public const int SCCCA_CARBONCOPY              = 15;
   public const int SCCCA_CATEGORY                = 16;
   public const int SCCCA_CHECKEDBY               = 17;
   public const int SCCCA_CLIENT                  = 18;
   public const int SCCCA_COMPLETEDDATE           = 19;
   public const int SCCCA_COUNTCHARS              = 20;
   public const int SCCCA_COUNTPAGES              = 21;
   public const int SCCCA_COUNTWORDS              = 22;
   public const int SCCCA_CREATIONDATE            = 23;
   public const int SCCCA_DEPARTMENT              = 24;
   public const int SCCCA_DESTINATION             = 25;
   public const int SCCCA_DISPOSITION             = 26;
   public const int SCCCA_DIVISION                = 27;
   public const int SCCCA_EDITMINUTES             = 28;
   public const int SCCCA_EDITOR                  = 29;
   public const int SCCCA_FORWARDTO               = 30;
   public const int SCCCA_GROUP                   = 31;
   public const int SCCCA_LANGUAGE                = 32;
   public const int SCCCA_LASTPRINTDATE           = 33;
   public const int SCCCA_MAILSTOP                = 34;
   public const int SCCCA_MATTER                  = 35;
   public const int SCCCA_OFFICE                  = 36;
   public const int SCCCA_OPERATOR                = 37;
   public const int SCCCA_OWNER                   = 38;
   public const int SCCCA_PROJECT                 = 39;
   public const int SCCCA_PUBLISHER               = 40;
   public const int SCCCA_PURPOSE                 = 41;
   public const int SCCCA_RECEIVEDFROM            = 42;
   public const int SCCCA_RECORDEDBY              = 43;
   public const int SCCCA_RECORDEDDATE            = 44;
   public const int SCCCA_REFERENCE               = 45;
   public const int SCCCA_REVISIONDATE            = 46;
   public const int SCCCA_REVISIONNOTES           = 47;
   public const int SCCCA_REVISIONNUMBER          = 48;
   public const int SCCCA_SECONDARYAUTHOR         = 49;
   public const int SCCCA_SECTION                 = 50;
   public const int SCCCA_SECURITY                = 51;
   public const int SCCCA_SOURCE                  = 52;
   public const int SCCCA_STATUS                  = 53;
   public const int SCCCA_DOCTYPE                 = 54;
   public const int SCCCA_TYPIST                  = 55;
   public const int SCCCA_VERSIONDATE             = 56;
   public const int SCCCA_VERSIONNOTES            = 57;
   public const int SCCCA_VERSIONNUMBER           = 58;
   public const int SCCCA_BASEFILELOCATION        = 59;

   /// <summary>
   /// Continues the numbering straight after 59, with no gap and no block heading of its own.
   /// </summary>
   public const int SCCCA_MANAGER                 = 60;
   public const int SCCCA_COMPANY                 = 61;
   public const int SCCCA_LASTSAVEDATE            = 62;
   public const int SCCCA_PRESENTATIONFORMAT      = 63;
   public const int SCCCA_COUNTBYTES              = 64;
   public const int SCCCA_COUNTLINES              = 65;
   public const int SCCCA_COUNTPARAS              = 66;
   public const int SCCCA_COUNTSLIDES             = 67;
   public const int SCCCA_COUNTSLIDESHIDDEN       = 68;
   public const int SCCCA_COUNTNOTES              = 69;
   public const int SCCCA_COUNTMMCLIPS            = 70;
   public const int SCCCA_COUNTCHARSWITHSPACES    = 71;
   public const int SCCCA_SCALECROP               = 72;
   public const int SCCCA_LINKSDIRTY              = 73;
   public const int SCCCA_TITLEOFPARTS            = 74;
   public const int SCCCA_HEADINGPAIRS            = 75;
   public const int SCCCA_DOCNUMBER               = 76;
   public const int SCCCA_USERDEFINEDPROP         = 77;

   // Possible Cluster states
   public const int CLUSTER_UNAVAILABLE = 0;
   /// <summary>
   /// Codes run from 0, unavailable, up to 3, complete, and match the int states reported by
   /// ISearchClusterStatusResponse.
   /// </summary>
   public const int CLUSTER_PARTIAL = 1;
   public const int CLUSTER_IMPAIRED = 2;
   public const int CLUSTER_COMPLETE = 3;

   // Possible Node and partition states.
   public const string NODE_OFFLINE  = "offline";
   /// <summary>
   /// Node states are lowercase strings, not ints, and == compares them ordinally and
   /// case-sensitively. Use them to check ISearchNode.GetState or
   /// ISearchStatusResponse.GetNodeState, and as the state argument of CreateSetNodeStatusRequest.
   /// </summary>
   public const string NODE_STANDBY  = "standby";
   public const string NODE_RECOVER  = "recover";
   public const string NODE_READONLY  = "readonly";
   public const string NODE_STALL  = "stall";
   public const string NODE_RUN  = "run";

   // Possible durability states for a node
   public const string NODE_STATE_DURABLE = "durable";
   /// <summary>
   /// Durability values are the durability argument of CreateSetNodeStatusRequest, passed alongside
   /// a node state.
   /// </summary>
   public const string NODE_STATE_NONDURABLE = "nondurable";

}
}
