/*
 * Shared base for the SOAP container and document providers. It holds the protocol names
 * (namespaces, action URIs, method and argument names), property-bag keys, defaults, display
 * strings and the doc-type map tables, plus helpers that drive a remote crawler web service. The
 * instance helpers share one envelope, service, HTTP session and crawl URL, which must all be set
 * before they run. Each helper writes a method and its arguments into the envelope, sends it
 * through ProviderUtilities.TryTryAgain, and reads the reply element named by PT_SOAP_WSDL_RETVAL.
 * GetDTMSectionID turns a namespace into one of the section IDs (1000 to 1005) that the two static
 * map tables use as keys.
 */
using System;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.log;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.directory;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.webservice;
using com.dalrilia.server.impl.soap;
namespace com.dalrilia.server.impl.directory.providers {
	/// <summary>
	/// The constants are public, so related providers can share one set of names. The helpers
	/// rewrite the same envelope field, so two calls on one instance must not overlap.
	/// </summary>
	public class SOAPProviderCommon : PTBase {

		public const string CRAWLERS = "Crawlers.";
		public const string c_lpctstrContentType = "Content-Type";
		/// <summary>
		/// Computed from the same text as c_lpctstrCRLF, so it is 2.
		/// </summary>
		public static readonly int c_lCRLFLength = "\r\n".Length;
		public const string c_lpctstrCRLF = "\r\n";
		public const string c_lpctstrContentDispositionHeader = "Content-Disposition: inline; fileName=";
		/// <summary>
		/// Multipart boundary lines start with this two-dash prefix, followed by the boundary text.
		/// </summary>
		public const string c_lpctstrMultipartMessageBoundary = "--";
		// SCS Property bag items for Container Providers
		public const string PT_PROPBAG_SOAP_OPEN = "PTC_SOAP_OPEN";
		public const string PT_PROPBAG_SOAP_OPEN_FILE = "FILE";
		public const string PT_PROPBAG_SOAP_USE = "PTC_SOAP_USE";
		public const string PT_SOAP_USE_REMOTE = "REMOTE";
		public const string PT_SOAP_USE_LOCAL = "LOCAL";
		public const string PT_PROPBAG_SOAP_DESC = "PTC_DESCRIPTION";
		// Attributes in Provider
		public const string PT_SOAP_NAMESPACE_SCHEMA = "http://www.dalrilia.com/xmlschemas/xui/";
		public const string PT_SOAP_NAMESPACE_CONTAINER = "urn:dalrilia-com:ContainerProvider";
		public const string PT_SOAP_NAMESPACE_DOCUMENT = "urn:dalrilia-com:DocumentProvider";
		/// <summary>
		/// Common prefix of PT_SOAP_NAMESPACE_CONTAINER and PT_SOAP_NAMESPACE_DOCUMENT.
		/// </summary>
		public const string PT_SOAP_ACTION = "urn:dalrilia-com:";
		// WSDL Method Names
		public const string PT_SOAP_WSDL_METHODS_INITIALIZE = "Initialize";
		public const string PT_SOAP_WSDL_METHODS_ATTACHTOCONTAINER = "AttachToContainer";
		public const string PT_SOAP_WSDL_METHODS_GETCHILDCONTAINERS = "GetChildContainers";
		public const string PT_SOAP_WSDL_METHODS_GETCHILDDOCUMENTS = "GetChildDocuments";
		public const string PT_SOAP_WSDL_METHODS_GETACCESSLIST = "GetAccessList";
		public const string PT_SOAP_WSDL_METHODS_SHUTDOWN = "Shutdown";
		public const string PT_SOAP_WSDL_METHODS_ATTACHTODOCUMENT = "AttachToDocument";
		public const string PT_SOAP_WSDL_METHODS_GETMETADATA = "GetMetaData";
		public const string PT_SOAP_WSDL_METHODS_GETLOGENTRIES = "GetLogEntries";
		public const string PT_SOAP_WSDL_METHODS_GETDOCUMENTSIGNATURE = "GetDocumentSignature";
		public const string PT_SOAP_WSDL_METHODS_GETDOCUMENT = "GetDocument";
		public const string PT_SOAP_WSDL_METHODS_LISTGROUPS = "ListGroups";
		public const string PT_SOAP_WSDL_METHODS_LISTUSERS = "ListUsers";
		// Common argument names used by the SOAPContainerProvider and the SOAPDocumentProvider
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_DOCUMENTLOCATION = "DocumentLocation";
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_LOCALE = "Locale";
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_NAMESFILTER = "NamesFilter";
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_NAME = "Name";
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_SUMMARY = "Summary";
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_SIGNATURE = "Signature";
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_DOCUMENTFORMAT = "Format";
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_MAXUSERS = "MaxUsers";
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_MAXGROUPS = "MaxGroups";
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_GROUPS = "Groups";
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_NAMES = "Names";
		public const string PT_SOAP_DS_PROVIDER_WSDL_ARGS_DONE = "Done";
		// config arguments for DS
		public const string PT_SOAP_DS_PROVIDER_MAXUSERS_CONFIG = "crawlers:maximum-users";
		public const string PT_SOAP_DS_PROVIDER_MAXGROUPS_CONFIG = "crawlers:maximum-groups";
		public const string PT_SOAP_DS_PROVIDER_MAXDOCUMENTS_CONFIG = "crawlers:maximum-documents";
		public const string PT_SOAP_DS_PROVIDER_MAXCONTAINERS_CONFIG = "crawlers:maximum-containers";
		// WSDL Method arguments for Container Provider methods
		public const string PT_SOAP_WSDL_ARGS_DATASOURCEINFO = "DataSourceInfo";
		public const string PT_SOAP_WSDL_ARGS_CRAWLINFO = "CrawlInfo";
		public const string PT_SOAP_WSDL_ARGS_CONTAINERLOCATION = "ContainerLocation";
		public const string PT_SOAP_WSDL_ARGS_CHILDREQUESTHINT = "ChildRequestHint";
		public const string PT_SOAP_WSDL_ARGS_MAXCONTAINERS = "MaxContainers";
		public const string PT_SOAP_WSDL_ARGS_STARTATINDEX = "StartAtIndex";
		public const string PT_SOAP_WSDL_ARGS_MAXDOCUMENTS = "MaxDocuments";
		public const string PT_SOAP_WSDL_ARGS_ACCESSLISTTYPE = "AccessListType";
		/// <summary>
		/// Each action URI is the namespace, a '.', and the method name, for example
		/// "urn:dalrilia-com:DocumentProvider.Initialize".
		/// </summary>
		public static readonly string PT_SOAP_ACTIONURIS_DOCUMENT_INITIALIZE = PT_SOAP_NAMESPACE_DOCUMENT + "." + PT_SOAP_WSDL_METHODS_INITIALIZE;
		public static readonly string PT_SOAP_ACTIONURIS_DOCUMENT_GETMETADATA = PT_SOAP_NAMESPACE_DOCUMENT + "." + PT_SOAP_WSDL_METHODS_GETMETADATA;
		public static readonly string PT_SOAP_ACTIONURIS_DOCUMENT_GETLOGENTRIES = PT_SOAP_NAMESPACE_DOCUMENT + "." + PT_SOAP_WSDL_METHODS_GETLOGENTRIES;
		public static readonly string PT_SOAP_ACTIONURIS_DOCUMENT_ATTACHTODOCUMENT = PT_SOAP_NAMESPACE_DOCUMENT + "." + PT_SOAP_WSDL_METHODS_ATTACHTODOCUMENT;
		public static readonly string PT_SOAP_ACTIONURIS_DOCUMENT_GETDOCUMENTSIGNATURE = PT_SOAP_NAMESPACE_DOCUMENT + "." + PT_SOAP_WSDL_METHODS_GETDOCUMENTSIGNATURE;
		public static readonly string PT_SOAP_ACTIONURIS_DOCUMENT_GETDOCUMENT = PT_SOAP_NAMESPACE_DOCUMENT + "." + PT_SOAP_WSDL_METHODS_GETDOCUMENT;
		public static readonly string PT_SOAP_ACTIONURIS_DOCUMENT_LISTGROUPS = PT_SOAP_NAMESPACE_DOCUMENT + "." + PT_SOAP_WSDL_METHODS_LISTGROUPS;
		public static readonly string PT_SOAP_ACTIONURIS_DOCUMENT_LISTUSERS = PT_SOAP_NAMESPACE_DOCUMENT + "." + PT_SOAP_WSDL_METHODS_LISTUSERS;
		public static readonly string PT_SOAP_ACTIONURIS_DOCUMENT_SHUTDOWN = PT_SOAP_NAMESPACE_DOCUMENT + "." + PT_SOAP_WSDL_METHODS_SHUTDOWN;
		public static readonly string PT_SOAP_ACTIONURIS_CONTAINER_INITIALIZE = PT_SOAP_NAMESPACE_CONTAINER + "." + PT_SOAP_WSDL_METHODS_INITIALIZE;
		public static readonly string PT_SOAP_ACTIONURIS_CONTAINER_ATTACHTOCONTAINER = PT_SOAP_NAMESPACE_CONTAINER + "." + PT_SOAP_WSDL_METHODS_ATTACHTOCONTAINER;
		public static readonly string PT_SOAP_ACTIONURIS_CONTAINER_GETCHILDDOCUMENTS = PT_SOAP_NAMESPACE_CONTAINER + "." + PT_SOAP_WSDL_METHODS_GETCHILDDOCUMENTS;
		public static readonly string PT_SOAP_ACTIONURIS_CONTAINER_GETCHILDCONTAINERS = PT_SOAP_NAMESPACE_CONTAINER + "." + PT_SOAP_WSDL_METHODS_GETCHILDCONTAINERS;
		public static readonly string PT_SOAP_ACTIONURIS_CONTAINER_GETLOGENTRIES = PT_SOAP_NAMESPACE_CONTAINER + "." + PT_SOAP_WSDL_METHODS_GETLOGENTRIES;
		public static readonly string PT_SOAP_ACTIONURIS_CONTAINER_SHUTDOWN = PT_SOAP_NAMESPACE_CONTAINER + "." + PT_SOAP_WSDL_METHODS_SHUTDOWN;
		public static readonly string PT_SOAP_ACTIONURIS_CONTAINER_GETMETADATA = PT_SOAP_NAMESPACE_CONTAINER + "." + PT_SOAP_WSDL_METHODS_GETMETADATA;
		public static readonly string PT_SOAP_ACTIONURIS_CONTAINER_LISTGROUPS = PT_SOAP_NAMESPACE_CONTAINER + "." + PT_SOAP_WSDL_METHODS_LISTGROUPS;
		public static readonly string PT_SOAP_ACTIONURIS_CONTAINER_LISTUSERS = PT_SOAP_NAMESPACE_CONTAINER + "." + PT_SOAP_WSDL_METHODS_LISTUSERS;
		public const string PT_PROPBAG_SOAP_CRAWLER_INFO_THREADCOUNT = "PTC_SOAP_C_NUM_THREADS";
		public const string PT_PROPBAG_SOAP_CRAWLER_INFO_DEPTH = "PTC_SOAP_C_CRAWL_DEPTH";
		public const string PT_PROPBAG_SOAP_CRAWLER_INFO_DESCRIPTION = "PTC_SOAP_C_DESCRIPTION";
		/// <summary>
		/// Element name read for the reply of every call made here, both by ReadArrayOfStruct and
		/// by ReadStringArrayParameter.
		/// </summary>
		public const string PT_SOAP_WSDL_RETVAL = "return";
		// Crawler Registry Locations
		public const string c_StringSettingsKey = @"SOFTWARE\Dalrilia\5.0\SOAPCrawler";
		public const string c_StringNumThreads = "Threads";
		public const string c_StringFileTimeout = "FileTimeout";
		public const string WEB_FILE_TIMEOUT = "crawlers:web-file-timeout";
		public const int START_INDEX = 0;
		// Default Values
		public const int c_lNumThreads = 2;
		public const int c_lFileTimeout = 240;
		/// <summary>
		/// Page-size threshold for GetUsersOrGroups: a reply with at least this many entries makes
		/// it ask again. A reply with fewer entries ends the loop.
		/// </summary>
		public const int c_lMaxReturns = 50;
		public const int c_lPctIncrease = 50;
		public const int c_lRetryCount = 1;
		// PropBag Locations
		public const string PT_PROPBAG_WEB_URL = "PTC_WEB_URL";
		public const string PT_PROPBAG_WEB_CONTENT_TYPE = "PTC_WEB_CT";
		// labels and messages for SOAPCrawlerFactory and SOAPCrawler.

		// Names
		public const string IDS_PROJNAME = "SOAPProvider";
		public const string IDS_SOAP_PROVIDER_NAME = "Crawler Web Service";
		public const string IDS_SOAP_PROVIDER_DESCRIPTION = "Uses SOAP over HTTP to import documents from a Crawler Web Service.";
		public const string IDS_SOAP_PROVIDER_ASP_PAGE = "soapopen.asp";

		public const string IDS_DOCTYPEMAP_SECTION_FILE_NAME = "File";
		public const string IDS_DOCTYPEMAP_SECTION_FILE_DESC = "The File section is used to map documents by File Extension or Name.";
		public const string IDS_DOCTYPEMAP_SECTION_EXCHANGE_NAME = "Exchange";
		public const string IDS_DOCTYPEMAP_SECTION_EXCHANGE_DESC = "This Exchange section is used to map documents by IPM type.";
		public const string IDS_DOCTYPEMAP_SECTION_MIME_NAME = "MIME";
		public const string IDS_DOCTYPEMAP_SECTION_MIME_DESC = "The MIME section is used to map documents by Multipart Internet Mail Extension type.";
		public const string IDS_DOCTYPEMAP_SECTION_NOTES_NAME = "Lotus Notes";
		public const string IDS_DOCTYPEMAP_SECTION_NOTES_DESC = "The Lotus Notes section is used to map documents to Lotus Notes Document Types.";
		public const string IDS_DOCTYPEMAP_SECTION_DOCUMENTUM_NAME = "Documentum";
		public const string IDS_DOCTYPEMAP_SECTION_DOCUMENTUM_DESC = "The Documentum section is used to map documents by a_content_type property in Documentum.";
		/// <summary>
		/// Same text as the Lotus Notes section name and as the pattern of the last
		/// SOAPDocTypeMapEntries item.
		/// </summary>
		public const string IDS_LOTUS_NOTE_DOC_ID = "Lotus Notes";

		public const string IDS_SOAP_PROVIDER_JSP_PAGE = "soapopen.jsp";

		public const string IDS_SOAP_CRAWL_DEPTH_DESC_ALL = "  It will import documents from all child containers.\r\n";
		public const string IDS_SOAP_CRAWL_DEPTH_DESC_0 = "  It will import only the starting container.\r\n";
		public const string IDS_SOAP_CRAWL_DEPTH_DESC_1 = "  It will import documents from 1 level of child containers.\r\n";
		/// <summary>
		/// MANY1 and MANY2 surround a level count, so joining them with 3 gives "  It will import
		/// documents from 3 levels of child containers." plus CRLF.
		/// </summary>
		public const string IDS_SOAP_CRAWL_DEPTH_DESC_MANY1 = "  It will import documents from ";
		public const string IDS_SOAP_CRAWL_DEPTH_DESC_MANY2 = " levels of child containers.\r\n";
		public const string IDS_SOAP_CRAWL_DESC = "This crawler uses a remote data source.";

		public const string IDS_DOCTYPEMAP_SECTION_OTHER_NAME = "Other";

		public const string IDS_SOAP_DS_DESC = "This data source imports documents from a crawler web service.";
		public const string IDS_DOCTYPEMAP_SECTION_OTHER_DESC = "The Other section is used to map documents by Uniform Resource Identifiers.";
		// PTC_SOAP_DS properties
		public const string IDS_SOAP_DS_USE_REMOTE = "  Meta data fields from the CWS override fields of the same name found in the document.";
		public const string IDS_SOAP_DS_USE_LOCAL = "  Meta data fields found in the document override fields of the same name from the CWS.";
		/// <summary>
		/// One static logger serves every instance.
		/// </summary>
		protected static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(com.dalrilia.server.impl.directory.providers.SOAPProviderCommon ));
		protected PTWebService m_spService;
		protected IOKHttpSession m_pHttpSession;
		/// <summary>
		/// Reused by every helper. GetUsersOrGroups restores it to a saved request after each call,
		/// and LogMessages clears it first, so no helper leaves the previous request intact.
		/// </summary>
		protected ISOAPEnvelope m_spEnvelope;
		protected string m_crawlURL; 

		/// <summary>
		/// Fetches users (lAclImportType 1) or groups (2) from the service page by page and appends
		/// them to arExisting. The result has three parallel rows: row 0 holds the entry names, row
		/// 1 the entry values, and row 2 the import type for each column. arExisting may be null;
		/// if it is given, all three rows must be at least as long as row 0. Any other import type
		/// throws before anything is sent.
		/// </summary>
		public virtual object[][] GetUsersOrGroups(object[][] arExisting, int lAclImportType, string bstrtAction, int lMax) {
			// Boxed once, so every appended column in row 2 refers to this single boxed value.
			object m_lAclImportType = (int)lAclImportType;
			object[][] arACLs = null;
			object[][] ret_val = null;
			string bstrtMethodName;
			string bstrtMaxArg;
			switch ((int)lAclImportType) {
				case 2:
					bstrtMethodName = PT_SOAP_WSDL_METHODS_LISTGROUPS;
					bstrtMaxArg = PT_SOAP_DS_PROVIDER_WSDL_ARGS_MAXGROUPS;
					break;
				case 1:
					bstrtMethodName = PT_SOAP_WSDL_METHODS_LISTUSERS;
					bstrtMaxArg = PT_SOAP_DS_PROVIDER_WSDL_ARGS_MAXUSERS;
					break;
				default:
					// The type value is appended to the message text with no separator.
					throw ThrowExceptionStatic("Error in GetUsersOrGroups, invalid lAclImportType" + XPConvert.ToString(lAclImportType), -2147024809);
			}
			int lReturned = 0;
			m_spEnvelope.SetMethod(bstrtMethodName);
			m_spEnvelope.WriteIntegerParameter(bstrtMaxArg, lMax);
			// The serialized request is the reset point. After each page the envelope is restored
			// to exactly these bytes, so the next iteration resends the same method and maximum.
			byte[] bufResetPoint = m_spEnvelope.Serialize();
			string method_name;
			string[][] arGrpOrUsr;
			int lOrigLen, x;
			// The resent request carries no index, so progress across pages depends on the service
			// returning new entries on each call. Example: replies of 50, 50 and 12 entries give
			// three calls and 112 appended columns.
			do {
				method_name = bstrtAction;
				// bstrtAction is passed as the action for the call, while the envelope carries the
				// method name chosen above.
				ProviderUtilities.TryTryAgain(m_spService, m_spEnvelope, m_crawlURL, method_name, m_pHttpSession);
				// Each returned struct yields a name at [0] and a value at [1].
				arGrpOrUsr = m_spEnvelope.ReadArrayOfStruct(PT_SOAP_WSDL_RETVAL, PT_SOAP_STRUCTS.GetInstance().m_vtACLEntry);
				if (null != arGrpOrUsr) {
					lOrigLen = 0;
					lReturned = arGrpOrUsr.Length;
					// Existing length is taken from row 0 only. An empty outer array counts as
					// zero existing columns.
					if (arExisting != null && arExisting.Length > 0) {
						lOrigLen = arExisting[0].Length;
					}
					// A fresh, larger set of rows is built for each page: old columns first, then
					// the new ones. Example: 5 existing and 50 returned give 55 columns, with the
					// new entries at indices 5 to 54.
					arACLs = new object[3][];
					for (x = 0; x < 3; x++) {
						arACLs[x] = new object[lReturned + lOrigLen];
					}
					for (int i = 0; i < lOrigLen; i++) {
						arACLs[0][i] = arExisting[0][i];
						arACLs[1][i] = arExisting[1][i];
						arACLs[2][i] = arExisting[2][i];
					}
					for (int i = 0; i < lReturned; i++) {
						string sVal = arGrpOrUsr[i][0];
						object vVal = arGrpOrUsr[i][1];
						arACLs[0][i + lOrigLen] = sVal;
						arACLs[1][i + lOrigLen] = vVal;
						arACLs[2][i + lOrigLen] = m_lAclImportType;
					}
					// The merged rows become the base for the next page, so later pages append
					// after this one.
					arExisting = arACLs;
				} else {
					// A null reply counts as zero entries, which is below c_lMaxReturns and ends
					// the loop.
					lReturned = 0;
				}
				// Puts the envelope back to the saved request, whatever the reply contained.
				m_spEnvelope.Restore(bufResetPoint);
			} while (lReturned >= c_lMaxReturns);
			// With no input and no entries returned, three empty rows are returned instead of
			// null, so callers can index rows 0 to 2 safely.
			if (null == arExisting) {
				logger.Debug("No current ACLs and no old ACL array, returning empty array.");
				ret_val = new object[3][];
				for (x = 0; x < 3; x++) {
					ret_val[x] = new object[0];
				}
			} else {
				logger.Debug("No current ACLs, returning old ACL array.");
				ret_val = arExisting;
			}
			return ret_val;
		}

		/// <summary>
		/// Asks the service at NameSpace for its log entries using Action, and returns them joined
		/// with newlines. Each line is also forwarded to the server logger, or to the session's job
		/// log when a session is given. Clearing the envelope discards any request already built in
		/// it. An XPException is logged and the text gathered so far is returned, which may be
		/// empty.
		/// </summary>
		protected virtual string LogMessages(string NameSpace, string Action, IPTSession session) {
			XPStringBuilder sb = new XPStringBuilder();
			m_spEnvelope.Clear();
			m_spEnvelope.SetNamespace(NameSpace);
			try {
				m_spEnvelope.SetMethod(SOAPProviderCommon.PT_SOAP_WSDL_METHODS_GETLOGENTRIES);
				ProviderUtilities.TryTryAgain(m_spService, m_spEnvelope, m_crawlURL, Action, m_pHttpSession);
				// A null or empty array leaves the builder empty, so an empty string is returned.
				string[] sLogMsgs = m_spEnvelope.ReadStringArrayParameter(SOAPProviderCommon.PT_SOAP_WSDL_RETVAL);
				if (sLogMsgs != null && sLogMsgs.Length > 0) {
					long lsLen = sLogMsgs.Length;
					for (int i = 0; i < lsLen; i++) {
						sb.Append(sLogMsgs[i]);
						sb.Append(XPSystem.NewLine());
						// The builder is logged on each pass, so it carries all lines so far. With
						// three messages, the log receives one line, then two, then three.
						if (null == session) {
							logger.Info("CWS Log: " + sb);
						} else {
							((IInternalPTSession)session).GetInternalSession().JobLogMsg(1, sb.ToString());
						}
					}
				}
			} catch (XPException xpe) {
				// Errors are not rethrown; the caller only sees the shorter returned text.
				logger.Error("Error getting log messages: " + xpe.GetMessage());
			}
			return sb.ToString();
		}

		/// <summary>
		/// Compares sNamespace, ignoring case, with the default prefix plus each entry of
		/// CWSConstants.c_DTM_Map_ID_URI. The first match at index i returns 1000 + i. Example: a
		/// match on entry 3 returns 1003, the Exchange section ID below. A namespace with no match
		/// returns 0, which no section here uses.
		/// </summary>
		public static int GetDTMSectionID(string sNamespace) {
			string sDefaultDTMURI = "http://www.dalrilia.com/dtm/";
			int nRetVal = 0;
			for (int i = 0; i < CWSConstants.c_lNumSections_DTM_Map; ++i) {
				if (0 == XPStringUtility.CompareIgnoreCase(sNamespace, sDefaultDTMURI + CWSConstants.c_DTM_Map_ID_URI[i])) {
					nRetVal = 1000 + i;
					break;
				}
			}
			return nRetVal;
		}


		/// <summary>
		/// Returns the text after the last dot, but only when that dot comes after the last slash
		/// or backslash. Example: "C:\docs\report.pdf" gives "pdf", while "/a.b/file" and "name"
		/// give null. A null path throws when its length is read.
		/// </summary>
		protected virtual string GetExtension(string sFullPath) {
			int lPtLen = sFullPath.Length;
			int lslshidx = XPStringUtility.LastIndexOf(sFullPath, "\\", lPtLen);
			int lflshidx = XPStringUtility.LastIndexOf(sFullPath, "/", lPtLen);
			// The later of the two separators counts, so mixed slash styles are both handled.
			int lMax = lslshidx > lflshidx ? lslshidx : lflshidx;
			int lextidx = XPStringUtility.LastIndexOf(sFullPath, ".", lPtLen);

			// The dot lies inside a directory name, so the file itself has no extension.
			if (-1 != lMax && -1 != lextidx && lMax >= lextidx) {
				return null;
			}

			if (-1 != lextidx) {
				return XPStringUtility.Substring(sFullPath, lextidx + 1);
			}

			return null;
		}


		/// <summary>
		/// Turns rows of [name, value] pairs into a dictionary keyed by row[0]. Every row must have
		/// at least two elements. A null or empty array yields an empty dictionary. Rows here run
		/// one per pair, unlike the three parallel rows built by GetUsersOrGroups.
		/// </summary>
		protected virtual IXPDictionary MakeDictionaryFromMetaDataArray(object[][] objArray) {
			IXPDictionary mdDict = new XPHashtable();
			if (objArray == null || objArray.Length < 1) {
				return mdDict;
			}
			for (int x = 0; x < objArray.Length; x++) {
				mdDict.PutElement(objArray[x][0], objArray[x][1]);
			}
			return mdDict;
		}

		/// <summary>
		/// The first argument is the section ID, 1000 to 1005, matching the 1000 + i range of
		/// GetDTMSectionID and the first argument of each SOAPDocTypeMapEntries item. The Lotus
		/// Notes section differs from the others in both its second and last arguments.
		/// </summary>
		public static readonly FileDocTypeMapSection[] FileDocTypeMapSections = {
			new FileDocTypeMapSection(1000, 4000, 
									IDS_DOCTYPEMAP_SECTION_FILE_NAME, 
									IDS_DOCTYPEMAP_SECTION_FILE_DESC, 
									0),
			new FileDocTypeMapSection(1001, 4000, 
									IDS_DOCTYPEMAP_SECTION_MIME_NAME, 
									IDS_DOCTYPEMAP_SECTION_MIME_DESC, 
									0),
			new FileDocTypeMapSection(1002, 4001,
									IDS_DOCTYPEMAP_SECTION_NOTES_NAME, 
									IDS_DOCTYPEMAP_SECTION_NOTES_DESC, 
									1),
			new FileDocTypeMapSection(1003, 4002, 
									IDS_DOCTYPEMAP_SECTION_EXCHANGE_NAME, 
									IDS_DOCTYPEMAP_SECTION_EXCHANGE_DESC,
									0),
			new FileDocTypeMapSection(1004, 4000,
									IDS_DOCTYPEMAP_SECTION_DOCUMENTUM_NAME, 
									IDS_DOCTYPEMAP_SECTION_DOCUMENTUM_DESC,
									0),
			new FileDocTypeMapSection(1005, 4000, 
									IDS_DOCTYPEMAP_SECTION_OTHER_NAME, 
									IDS_DOCTYPEMAP_SECTION_OTHER_DESC, 
									0)};

		/// <summary>
		/// Each entry pairs a section ID from FileDocTypeMapSections with a pattern. File patterns
		/// have the form "*.ext", some Documentum patterns end in "*", and "*" alone is the last
		/// Documentum entry. MIME and Exchange entries are exact type names.
		/// </summary>
		public static readonly SOAPDocTypeMapEntry[] SOAPDocTypeMapEntries = {
			// exchange
			new SOAPDocTypeMapEntry(1003, "IPM.Activity"),
			new SOAPDocTypeMapEntry(1003, "IPM.Attach"),
			new SOAPDocTypeMapEntry(1003, "IPM.Appointment"),
			new SOAPDocTypeMapEntry(1003, "IPM.Calendar"),
			new SOAPDocTypeMapEntry(1003, "IPM.Contact"),
			new SOAPDocTypeMapEntry(1003, "IPM.Note"),
			new SOAPDocTypeMapEntry(1003, "IPM.Post"),
			new SOAPDocTypeMapEntry(1003, "IPM.Schedule"),
			new SOAPDocTypeMapEntry(1003, "IPM.StickyNote"),
			new SOAPDocTypeMapEntry(1003, "IPM.Task"),
			// Documentum
			new SOAPDocTypeMapEntry(1004, "vsd*"),
			new SOAPDocTypeMapEntry(1004, "excel*"),
			new SOAPDocTypeMapEntry(1004, "ppt*"),
			new SOAPDocTypeMapEntry(1004, "powerpoint"),
			new SOAPDocTypeMapEntry(1004, "msproject*"),
			new SOAPDocTypeMapEntry(1004, "msw*"),
			new SOAPDocTypeMapEntry(1004, "rtf"),
			new SOAPDocTypeMapEntry(1004, "pdf*"),
			new SOAPDocTypeMapEntry(1004, "crtext"),
			new SOAPDocTypeMapEntry(1004, "mactext"),
			new SOAPDocTypeMapEntry(1004, "text"),
			new SOAPDocTypeMapEntry(1004, "html"),
			new SOAPDocTypeMapEntry(1004, "*"),
			// mime
			new SOAPDocTypeMapEntry(1001, "application/msword"),
			new SOAPDocTypeMapEntry(1001, "application/octet-stream"),
			new SOAPDocTypeMapEntry(1001, "application/pdf"),
			new SOAPDocTypeMapEntry(1001, "application/postscript"),
			new SOAPDocTypeMapEntry(1001, "application/rtf"),
			new SOAPDocTypeMapEntry(1001, "application/vnd.ms-excel"),
			new SOAPDocTypeMapEntry(1001, "application/vnd.ms-powerpoint"),
			new SOAPDocTypeMapEntry(1001, "application/vnd.ms-project"),
			new SOAPDocTypeMapEntry(1001, "application/x-gzip"),
			new SOAPDocTypeMapEntry(1001, "application/x-tar"),
			new SOAPDocTypeMapEntry(1001, "application/zip"),
			new SOAPDocTypeMapEntry(1001, "audio/basic"),
			new SOAPDocTypeMapEntry(1001, "audio/x-midi"),
			new SOAPDocTypeMapEntry(1001, "audio/x-wav"),
			new SOAPDocTypeMapEntry(1001, "image/bmp"),
			new SOAPDocTypeMapEntry(1001, "image/gif"),
			new SOAPDocTypeMapEntry(1001, "image/jpeg"),
			new SOAPDocTypeMapEntry(1001, "image/tiff"),
			new SOAPDocTypeMapEntry(1001, "text/html"),
			new SOAPDocTypeMapEntry(1001, "text/plain"),
			new SOAPDocTypeMapEntry(1001, "text/richtext"),
			new SOAPDocTypeMapEntry(1001, "text/xml"),
			new SOAPDocTypeMapEntry(1001, "video/mpeg"),
			new SOAPDocTypeMapEntry(1001, "video/quicktime"),
			new SOAPDocTypeMapEntry(1001, "video/x-msvideo"),
			// file
			new SOAPDocTypeMapEntry(1000, "*.txt"),
			new SOAPDocTypeMapEntry(1000, "*.log"),
			new SOAPDocTypeMapEntry(1000, "*.doc"),
			new SOAPDocTypeMapEntry(1000, "*.xls"),
			new SOAPDocTypeMapEntry(1000, "*.ppt"),
			new SOAPDocTypeMapEntry(1000, "*.pps"),
			new SOAPDocTypeMapEntry(1000, "*.dot"),
			new SOAPDocTypeMapEntry(1000, "*.pot"),
			new SOAPDocTypeMapEntry(1000, "*.xlt"),
			new SOAPDocTypeMapEntry(1000, "*.obd"),
			new SOAPDocTypeMapEntry(1000, "*.docx"),
			new SOAPDocTypeMapEntry(1000, "*.docm"),
			new SOAPDocTypeMapEntry(1000, "*.dotx"),
			new SOAPDocTypeMapEntry(1000, "*.dotm"),
			new SOAPDocTypeMapEntry(1000, "*.xlsx"),
			new SOAPDocTypeMapEntry(1000, "*.xlsm"),
			new SOAPDocTypeMapEntry(1000, "*.xltx"),
			new SOAPDocTypeMapEntry(1000, "*.xltm"),
			new SOAPDocTypeMapEntry(1000, "*.xlsb"),
			new SOAPDocTypeMapEntry(1000, "*.xlam"),
			new SOAPDocTypeMapEntry(1000, "*.pptx"),
			new SOAPDocTypeMapEntry(1000, "*.pptm"),
			new SOAPDocTypeMapEntry(1000, "*.potx"),
			new SOAPDocTypeMapEntry(1000, "*.potm"),
			new SOAPDocTypeMapEntry(1000, "*.ppam"),
			new SOAPDocTypeMapEntry(1000, "*.ppsx"),
			new SOAPDocTypeMapEntry(1000, "*.ppsm"),
			new SOAPDocTypeMapEntry(1001, "application/msword"),
			new SOAPDocTypeMapEntry(1001, "application/vnd.ms-excel"),
			new SOAPDocTypeMapEntry(1001, "application/vnd.ms-powerpoint"),
			new SOAPDocTypeMapEntry(1000, "*.pdf"),
			new SOAPDocTypeMapEntry(1001, "application/pdf"),
			new SOAPDocTypeMapEntry(1002, "Lotus Notes") };

	}
}
