/*
 * Connects the portal directory to documents kept by a remote SOAP web service, fetches their
 * metadata and content, and serves them to crawling, browsing and content-conversion callers.
 * Initialize stores the repository property bag, opens the web service and creates an HTTP
 * session. The first AttachToDocument then sends the service's initialize call, and each later
 * SOAP call reuses one shared envelope and the crawl URL captured during that call.
 * AttachToDocument gets the document's status from the service. ProcessDocument runs at once for
 * click-through, or later when a getter first needs it. It pulls metadata and downloads the body
 * over HTTP, and on the crawl path it runs a local accessor whose fields and indexing file are
 * merged in. AttachToDocument, the getters and GetACL run under the synchronize lock, so each
 * envelope write stays paired with its read.
 */
using System;

namespace com.dalrilia.server.impl.directory.providers
{
	using IXPDictionary                     =  com.dalrilia.openfoundation.util.IXPDictionary           ;
	using IXPPropertyBag                    =  com.dalrilia.openfoundation.util.IXPPropertyBag          ;
	using OpenLogger                        =  com.dalrilia.openlog.OpenLogger                          ;
	using OpenLogService                    =  com.dalrilia.openlog.OpenLogService                      ;
	using IOKHttpRequest                    =  com.dalrilia.openkernel.http.IOKHttpRequest              ;
	using IOKHttpResponse                   =  com.dalrilia.openkernel.http.IOKHttpResponse             ;
	using IOKRequestWaiter                  =  com.dalrilia.openkernel.http.IOKRequestWaiter            ;
	using IOKUrl                            =  com.dalrilia.openkernel.http.IOKUrl                      ;
	using IOKLogger                         =  com.dalrilia.openkernel.log.IOKLogger                    ;
	using InternalSession                   =  com.dalrilia.server.impl.core.InternalSession            ;
	using PortalLogComponents               =  com.dalrilia.server.impl.core.PortalLogComponents        ;
	using Global                            =  com.dalrilia.server.impl.core.Global                     ;
	using URIComparator                     =  com.dalrilia.server.impl.core.common.URIComparator       ;
	using PortalObjectsFactory              =  com.dalrilia.server.PortalObjectsFactory  ;
	using PTAccessorRegistry                =  com.dalrilia.server.impl.directory.accessors.PTAccessorRegistry;
	using SOAPEnvelope                      =  com.dalrilia.server.impl.soap.SOAPEnvelope               ;
	using PTWebService                      =  com.dalrilia.server.impl.webservice.PTWebService         ;
	using XPAssert                          =  com.dalrilia.openfoundation.util.XPAssert                ;
	using XPConvert                         =  com.dalrilia.openfoundation.util.XPConvert               ;
	using XPException                       =  com.dalrilia.openfoundation.util.XPException             ;
	using XPStringBuilder                   =  com.dalrilia.openfoundation.util.XPStringBuilder         ;
	using XPStringUtility                   =  com.dalrilia.openfoundation.util.XPStringUtility         ;

	/// <summary>
	/// Several flags gate the call order. m_bSOAPInitialized controls whether the service
	/// initialize must be sent. m_bAttachToDocumentCalled must be set before the content getters
	/// work. m_bDocumentProcessed triggers lazy processing. m_bNotModified forbids processing a
	/// document the service reported unchanged.
	/// </summary>
	public class PTSoapProvider : SOAPProviderCommon, IPTDataSourceProvider, IPTDataSourceACLSyncProvider, IPTGenerateState, IPTContent, IPTUnknown
	{
		//---------------------------------------------------------------------------
		//Constructors / Destructor
		//---------------------------------------------------------------------------
		public PTSoapProvider()
		{
			m_bSOAPInitialized = false;
			// The download timeout is in seconds and is multiplied by 1000 before the wait, so the
			// default wait is 240000 ms.
			m_lFileTimeout = 240;
			// These limits are passed to GetUsersOrGroups when GetACL lists groups and users.
			m_lMaxGroups = 50;
			m_lMaxUsers = 50;
			// One envelope is shared by every SOAP call in the class. Each call clears it, writes
			// its arguments, sends it and reads its reply from the same object.
			m_spEnvelope = new SOAPEnvelope();
			m_bAttachToDocumentCalled = false;
		}
		

		//---------------------------------------------------------------------------
		//IPTDataSourceProvider methods
		//---------------------------------------------------------------------------
				
		public virtual void Shutdown()
		{
			// Nothing is sent and the temp file is not deleted unless SOAPInitialize has completed
			// since the last Initialize.
			if (m_bSOAPInitialized)
			{
				m_spEnvelope.Clear();
				m_spEnvelope.SetNamespace(PT_SOAP_NAMESPACE_DOCUMENT);
				m_spEnvelope.SetMethod(PT_SOAP_WSDL_METHODS_SHUTDOWN);
				if (m_spService == null)
				{
					ThrowException("SOAP provider not initialized with repository info and web service class id", unchecked((int)0x80044003));
				}
				// The request goes to m_crawlURL, which SOAPInitialize captured.
				ProviderUtilities.TryTryAgain(m_spService, m_spEnvelope, m_crawlURL, PT_SOAP_ACTIONURIS_DOCUMENT_SHUTDOWN, m_pHttpSession);
				if (null != m_spTempFile)
				{
					// The downloaded or indexing temp file is removed only after the shutdown call
					// has been sent.
					m_spTempFile.Delete(true);
				}
			}
		}

		public virtual void Initialize(IXPPropertyBag pBagRepositoryInfo, IPTSession pSession, int lWebServiceID)
		{
			XPAssert.AssertArgumentNotNull("Error: Null parameter!", pBagRepositoryInfo);
			// A zero web service id is rejected before the lock is taken and before any state
			// changes.
			if (lWebServiceID == 0)
			{
				throw ThrowException("Error in CPTSOAPProvider::Initialize, lWebServiceID must be specified for remote data sources.", unchecked((int)0x80070057));
			}

			lock (GetSynchronizeLock())
			{
				// Clearing the flag makes the next AttachToDocument resend the service initialize
				// with this new repository info.
				m_bSOAPInitialized = false;
				m_spSession = pSession;
				m_spIPBagRepositoryInfo = pBagRepositoryInfo;
				m_sSOAPOpenModel = m_spIPBagRepositoryInfo.ReadAsString(PT_PROPBAG_SOAP_OPEN);

				//Coming from a portal browse repository, there may not be a specific use preference.
				string bstrUsePtServices = m_spIPBagRepositoryInfo.ReadAsString(PT_PROPBAG_SOAP_USE);
				// A missing use value selects local. A value equal to the remote constant, in any
				// letter case, selects remote. Any other value selects local.
				m_bUseLocal = (bstrUsePtServices == null || ((XPStringUtility.CompareIgnoreCase(bstrUsePtServices, PT_SOAP_USE_REMOTE) != 0)));
				IPTObjectManager spObjMan = m_spSession.GetWebServices();
				m_spService = (PTWebService)spObjMan.Open(lWebServiceID, false);
				// A new HTTP session is created on each Initialize. Every later SOAP call and the
				// document download use it.
				m_pHttpSession = InternalSession.GetHttpService().CreateHttpSession();
			}
		}

		/// <summary>
		/// Sends the repository info to the service and records the crawl URL. Every other SOAP
		/// method depends on that URL, so this must succeed before they run.
		/// </summary>
		internal virtual void SOAPInitialize()
		{
			m_spEnvelope.Clear();
			IXPPropertyBag spProviderInfo = m_spService.GetProviderInfo();
			// A zero or absent encoding flag in the provider info gives 3, and any nonzero value
			// gives 0. The result is handed to the envelope as is.
			int lSOAPEncoded =
			   (0 == spProviderInfo.ReadAsInt("PTC_HTTPSOAP_ENCODED"))
				   ? 3
				   : 0;
			m_spEnvelope.SetRPCEncoded(lSOAPEncoded);

			//Build and send SOAP Request
			m_spEnvelope.SetNamespace(PT_SOAP_NAMESPACE_DOCUMENT);
			m_spEnvelope.SetMethod(PT_SOAP_WSDL_METHODS_INITIALIZE);
			// The whole repository bag is flattened and sent as an array of NamedValue structs.
			string[][] vtData = XUIClientMacros.PropertyBagToArray(m_spIPBagRepositoryInfo);
			m_spEnvelope.WriteArrayOfStruct(PT_SOAP_WSDL_ARGS_DATASOURCEINFO, "NamedValue", PT_SOAP_NAMESPACE_SCHEMA, PT_SOAP_STRUCTS.GetInstance().m_vtNamedValue, vtData);
			if (m_spService == null)
			{
				ThrowException("SOAP provider not initialized with repository info and web service class id", unchecked((int)0x80044003));
			}
			// The crawl URL is read here and reused by every later SOAP call until the next
			// SOAPInitialize.
			m_crawlURL = m_spService.GetAbsoluteURL("PTC_HTTPCWS_DOCUMENTURL");
			ProviderUtilities.TryTryAgain(m_spService, m_spEnvelope, m_crawlURL, PT_SOAP_ACTIONURIS_DOCUMENT_INITIALIZE, m_pHttpSession);
			// The flag is set only after the send returns. If the send throws, the flag stays
			// false and the next AttachToDocument tries the initialize again.
			m_bSOAPInitialized = true;
		}

		/// <summary>
		/// Sends the location, locale and signature, then reads the integer status from the reply
		/// in the same envelope. AttachToDocument interprets that status.
		/// </summary>
		private int SOAPAttach(string bstrtDocumentLocation, string bstrtLocale, string bstrtSignature)
		{
			m_spEnvelope.Clear();
			m_spEnvelope.SetNamespace(PT_SOAP_NAMESPACE_DOCUMENT);
			m_spEnvelope.SetMethod(PT_SOAP_WSDL_METHODS_ATTACHTODOCUMENT);
			m_spEnvelope.WriteStringParameter(PT_SOAP_DS_PROVIDER_WSDL_ARGS_DOCUMENTLOCATION, bstrtDocumentLocation);
			m_spEnvelope.WriteStringParameter(PT_SOAP_DS_PROVIDER_WSDL_ARGS_LOCALE, bstrtLocale);
			m_spEnvelope.WriteStringParameter(PT_SOAP_DS_PROVIDER_WSDL_ARGS_SIGNATURE, bstrtSignature);

			if (m_spService == null)
			{
				ThrowException("SOAP provider not initialized with repository info and web service class id", unchecked((int)0x80044003));
			}
			ProviderUtilities.TryTryAgain(m_spService, m_spEnvelope, m_crawlURL, PT_SOAP_ACTIONURIS_DOCUMENT_ATTACHTODOCUMENT, m_pHttpSession);

			// The reply must be read before the next Clear, which the caller's lock keeps from
			// happening in between.
			return m_spEnvelope.ReadIntegerParameter(PT_SOAP_WSDL_RETVAL);
		}

		/// <summary>
		/// Attaches to one document. It initializes the service if needed, asks for the document's
		/// status, records whether it is unmodified, and then either processes it at once for
		/// click-through or marks it for lazy processing.
		/// </summary>
		public virtual void AttachToDocument(IXPPropertyBag pBagDocumentLocation, string AccessorID)
		{
			XPAssert.AssertArgumentNotNull("Error: Null parameter!", pBagDocumentLocation);

			lock (GetSynchronizeLock())
			{
				//Send the SOAP request to implementor
				if (!m_bSOAPInitialized)
				{
					SOAPInitialize();
				}

				//Must have a datasource signature and a document signature.
				IXPPropertyBag spIPDataSourceInfo = pBagDocumentLocation;
				// The location, language and signature come from the caller's bag under the PTC_
				// keys.
				string bstrtDocumentLocation = spIPDataSourceInfo.ReadAsString("PTC_UNIQUE");
				string bstrtLocale = "";
				bstrtLocale = spIPDataSourceInfo.ReadAsString("PTC_CDLANG");
				string bstrtSignature = "";
				bstrtSignature = spIPDataSourceInfo.ReadAsString("PTC_SIGNATURE");
				// The accessor id is kept because it decides click-through versus crawl here and
				// in ProcessDocument.
				m_bstrtAccessorID = AccessorID;

				string bstrDocumentLocation = bstrtDocumentLocation;
				string bstrLocale = bstrtLocale;
				string bstrSignature = bstrtSignature;
				int lResult = SOAPAttach(bstrDocumentLocation, bstrLocale, bstrSignature);
				// Status 4 triggers one re-initialize and one retry. For example, 4 then 0
				// continues normally, while 4 then 4 throws. Any other second result falls through
				// to the checks below.
				if (4 == lResult)
				{
					logger.Info("CPTSOAPProvider::AttachToDocument, service is not initialized, the session may have expired.  Reinit and retry...");
					SOAPInitialize();
					lResult = SOAPAttach(bstrDocumentLocation, bstrLocale, bstrSignature);
					if (4 == lResult)
					{
						throw ThrowException("CPTSOAPProvider::AttachToDocument, service is not initialized and reinit failed.", unchecked((int)0x80044003));
					}
				}
				// With status 5 the caller's signature is kept, so GetDocumentSignature returns it
				// without a SOAP call. ProcessDocument will refuse to run.
				m_bNotModified = (5 == lResult);
				if (m_bNotModified)
				{
					logger.Info("The document has not been modified.");
					m_bstrtSignature = bstrtSignature;
				}
				else
				{
					// For any other status the signature is cleared, and GetDocumentSignature then
					// asks the service for it.
					m_bstrtSignature = "";
				}

				// Status 5 is excluded here, so a not-modified document completes the attach
				// with the flag and signature recorded.
				if (0 != lResult && !m_bNotModified)
				{
					// The service's log entries are fetched before throwing and added to the
					// exception message.
					string szErrorMsg = LogMessages(PT_SOAP_NAMESPACE_DOCUMENT, PT_SOAP_ACTIONURIS_DOCUMENT_GETLOGENTRIES, m_spSession);
					switch (lResult)
					{
					case 1:
						throw ThrowException("CPTSOAPProvider::AttachToDocument, the document no longer exists: " + szErrorMsg, unchecked((int)0x80044500));
					case 2:
						throw ThrowException("CPTSOAPProvider::AttachToDocument, the document is temporarily unavailable: " + szErrorMsg, unchecked((int)0x80004005));
					case 3:
						throw ThrowException("CPTSOAPProvider::AttachToDocument, access denied: " + szErrorMsg, unchecked((int)0x80070005));
					default:
						throw ThrowException("Error in CPTSOAPProvider::AttachToDocument, the service returned an unrecognized status code: " + szErrorMsg, unchecked((int)0x80004005));
					}
				}

				// The click-through test ignores letter case.
				bool bClickThrough = (0 == XPStringUtility.CompareIgnoreCase("CLICK_THROUGH", m_bstrtAccessorID));

				//Call external providers to perform a sideways call for each document.
				if (bClickThrough)
				{
					// Click-through processes right away. If the status was 5, ProcessDocument
					// throws here.
					ProcessDocument();
				}
				else
				{
					// Resetting the flag makes the getters reprocess this newly attached document
					// rather than reuse data from a previous one.
					m_bDocumentProcessed = false;
				}
				// The flag is set last, so if anything above throws it keeps its previous value.
				m_bAttachToDocumentCalled = true;
			}
		}


		/// <summary>
		/// Called only from methods that hold the synchronize lock. It throws if the document was
		/// reported unmodified.
		/// </summary>
		internal virtual void ProcessDocument()
		{
			if (m_bNotModified)
			{
				throw ThrowException("Error, this document returned Not Modified status code, further SOAP method calls are illegal.", unchecked((int)0x80004005));
			}
			bool bClickThrough = (0 == XPStringUtility.CompareIgnoreCase("CLICK_THROUGH", m_bstrtAccessorID));
			if (bClickThrough)
			{
				// Click-through requires the open model to exactly match the FILE model, using a
				// case-sensitive comparison.
				if (0 != m_sSOAPOpenModel.CompareTo(PT_PROPBAG_SOAP_OPEN_FILE))
				{
					throw ThrowException("This data source uses the '%' click-through model, you must change to the FILE model to use this method.", unchecked((int)0x80070005));
				}
			}

			// get meta data
			m_spEnvelope.Clear();
			m_spEnvelope.SetNamespace(PT_SOAP_NAMESPACE_DOCUMENT);
			m_spEnvelope.SetMethod(PT_SOAP_WSDL_METHODS_GETMETADATA);
			// An empty names filter is sent with the metadata request.
			string[] vtDummy = new string[0];
			m_spEnvelope.WriteStringArrayParameter(PT_SOAP_DS_PROVIDER_WSDL_ARGS_NAMESFILTER, vtDummy);
			if (m_spService == null)
			{
				ThrowException("SOAP provider not initialized with repository info and web service class id", unchecked((int)0x80044003));
			}
			ProviderUtilities.TryTryAgain(m_spService, m_spEnvelope, m_crawlURL, PT_SOAP_ACTIONURIS_DOCUMENT_GETMETADATA, m_pHttpSession);
			// Entries with null data are removed before the reply is used.
			object[][] vtMetaData = ProviderUtilities.FilterOutNullData(m_spEnvelope.ReadArrayOfStruct(PT_SOAP_WSDL_RETVAL, PT_SOAP_STRUCTS.GetInstance().m_vtNamedValue));
			{
				//legacy code to detecting missing title/description/file & URL
				m_sName = "";
				m_sSummary = "";
				m_sFileName = "";
				m_sURL = "";
				m_sContentType = "";
				m_sImageUUID = "";

				if (vtMetaData != null && vtMetaData.Length > 0)
				{
					m_vtMetaData = vtMetaData;
					// The metadata is looked up by name and each value is cast to string. The file
					// name stays an empty string when absent, while the other fields become
					// whatever the dictionary returns for a missing key.
					IXPDictionary spDict = MakeDictionaryFromMetaDataArray(vtMetaData);
					m_sName = (string)spDict.GetElement(PT_SOAP_DS_PROVIDER_WSDL_ARGS_NAME);
					m_sSummary = (string)spDict.GetElement("Description");
					string szTmp = (string)spDict.GetElement("File Name");
					if (null != szTmp)
					{
						m_sFileName = szTmp;
					}
					m_sImageUUID = (string)spDict.GetElement("Image UUID");
					m_sURL = (string)spDict.GetElement("URL");
					m_sContentType = (string)spDict.GetElement("Content Type");
				}
			}

			// get doc binary
			m_spEnvelope.Clear();
			m_spEnvelope.SetNamespace(PT_SOAP_NAMESPACE_DOCUMENT);
			m_spEnvelope.SetMethod(PT_SOAP_WSDL_METHODS_GETDOCUMENT);
			// Format 1 is requested for click-through and 0 for a crawl.
			int lDocumentFormat = (bClickThrough) ? 1 : 0;
			m_spEnvelope.WriteIntegerParameter(PT_SOAP_DS_PROVIDER_WSDL_ARGS_DOCUMENTFORMAT, lDocumentFormat);
			if (m_spService == null)
			{
				ThrowException("SOAP provider not initialized with repository info and web service class id", unchecked((int)0x80044003));
			}
			ProviderUtilities.TryTryAgain(m_spService, m_spEnvelope, m_crawlURL, PT_SOAP_ACTIONURIS_DOCUMENT_GETDOCUMENT, m_pHttpSession);
			// Any earlier temp file is deleted, and a new one is created on each processing run.
			if (null == m_spTempFile)
			{
				m_spTempFile = PortalObjectsFactory.CreateTempfile();
			}
			else
			{
				m_spTempFile.Delete(true);
				m_spTempFile = PortalObjectsFactory.CreateTempfile();
			}
			// The temp file's extension comes from the file name metadata, with "tmp" used when
			// none can be derived.
			string tempExt = GetExtension(m_sFileName);
			if (null == tempExt)
			{
				tempExt = "tmp";
			}
			m_bstrtExtension = tempExt;
			m_spTempFile.SetFileExtension(m_bstrtExtension);
			string szTempFileFullPath = m_spTempFile.GetFullPath();
			// The GETDOCUMENT reply is a URL relative to the service's document URL.
			string szUrlDataRelative = m_spEnvelope.ReadStringParameter(PT_SOAP_WSDL_RETVAL);
			string strUrlDataRelative = szUrlDataRelative;
			// Only spaces are encoded before combining. For example, "docs/a b.pdf" becomes
			// "docs/a%20b.pdf".
			strUrlDataRelative = Global.StringReplace(strUrlDataRelative, " ", "%20");
			string szBaseURL;
			szBaseURL = m_spService.GetAbsoluteURL("PTC_HTTPCWS_DOCUMENTURL");
			XPStringBuilder bstrReldata = new XPStringBuilder();
			// The combined absolute URL is kept in bstrReldata. It is used both for the download
			// and as the fallback document URL.
			URIComparator.CombineURIs(szBaseURL, strUrlDataRelative, bstrReldata);
			string pData = bstrReldata.ToString();

			IOKUrl pCanUrl2 = InternalSession.GetHttpService().CreateUrl(pData);
			IOKRequestWaiter waiter = InternalSession.GetHttpService().GetWaiterObject();
			// The request is registered with the waiter before it is submitted, so the wait below
			// covers it.
			IOKHttpRequest pRequest = (IOKHttpRequest)(m_spService.CreateHTTPRequest(m_pHttpSession, pCanUrl2));
			waiter.AddRequest(pRequest);
			pRequest.GetRequestHeaders().SetHeader("User-Agent", "Dalrilia Portal Directory Services");
			pRequest.GetRequestHeaders().SetHeader("Accept", "*/*");
			pRequest.EnableCookieManagement(true);
			// The web service applies its own request setup, with no SSO info passed.
			m_spService.SetupHTTPRequest(pRequest, (IPTSSOInfo)null);
			logger.Info("Using timeout in seconds to download the file: " + XPConvert.ToString(m_lFileTimeout));
			pRequest.Submit();
			// The wait is given in milliseconds. With the default 240 seconds it waits up to
			// 240000 ms.
			waiter.Wait(m_lFileTimeout*1000);

			IOKHttpResponse pResponse = pRequest.GetResponse();
			m_lResponseCode = pResponse.GetResponseCode();
			// Only 200, 201, 203, 205 and 206 count as success. Codes 301, 303 and 407 are all
			// reported as authentication required, and every other code throws.
			switch (m_lResponseCode)
			{
			case 200:
			case 201:
			case 203:
			case 205:
			case 206:
				{
					if (bClickThrough)
					{
						// Click-through keeps the body in memory and takes the content type from
						// the response header. The crawl path writes the body to the temp file
						// instead.
						m_vtAttachment = pResponse.GetBodyAsBinary();
						m_sContentType = pResponse.GetResponseHeaders().GetHeader(c_lpctstrContentType);
					}
					else
					{
						logger.Debug("CPTSOAPProvider writes tempfile " + szTempFileFullPath + " via WriteBodyToFile {crawl trace}");
						try
						{
							pResponse.WriteBodyToFile(szTempFileFullPath);
						}
						catch (XPException pXPE)
						{
							logger.Warn("CPTSOAPProvider WriteBodyToFile failed {crawl trace} " + szTempFileFullPath);
							// A failure to write the body is rethrown, with the stack trace text
							// as the message.
							throw ThrowException(pXPE.GetStackTrace(), unchecked((int)0x8004420A));
						}
					}
				}
				break;
			case 301:
			case 303:
			case 407:
				{
					throw ThrowException("Unable to download the file: Authentication is required", unchecked((int)0x80004005));
				}
			case 401:
				{
					throw ThrowException("Unable to download the file: Access is denied", unchecked((int)0x80004005));
				}
			case 404:
				{
					throw ThrowException("Unable to download the file: File not found", unchecked((int)0x80004005));
				}
			case 503:
				{
					throw ThrowException("Unable to download the file: Service is unavailable", unchecked((int)0x80004005));
				}
			case 504:
				{
					throw ThrowException("Unable to download the file: Gateway timeout.", unchecked((int)0x80004005));
				}
			default:
				{
					throw ThrowException("Unable to download the file: HTTP response code " + XPConvert.ToString(m_lResponseCode), unchecked((int)0x80004005));
				}
			}

			//Remote documents don't provide URLs, so create one out of the BaseURL and the relative URL
			if (null == m_sURL || 0 == m_sURL.Length)
			{
				// When the metadata gave no URL, the document URL becomes the combined download
				// URL.
				m_sURL = bstrReldata.ToString();
			}

			if (!bClickThrough)
			{
				IPTAccessor spAccessor = null;
				try
				{
					// If no accessor is registered for the id, the file accessor is used. The
					// stored id is overwritten too, so the image UUID fallback below uses the file
					// accessor's id.
					spAccessor = PTAccessorRegistry.CreateAccessor(m_bstrtAccessorID);
				}
				catch (XPException)
				{
					//Remote documents from these datasource will have this accessor ID.  In this case we should
					//call the file accessor directly so that metadata will be extracted if possible.
					m_bstrtAccessorID = PTAccessorRegistry.CLSID_ACCESSOR_FILE;
					spAccessor = PTAccessorRegistry.CreateAccessor(m_bstrtAccessorID);
				}
				int lDocumentLocationFormatID = spAccessor.GetDocumentLocationFormatID();
				// Only accessors whose location format ID is 4000 receive the downloaded file. Any
				// other format keeps the remote metadata unchanged.
				if (4000 == lDocumentLocationFormatID)
				{
					IXPPropertyBag pBagDocumentLocation = PortalObjectsFactory.CreatePropertyBag();
					pBagDocumentLocation.Write("PTC_PBAGFORMAT", 4000);
					if (szTempFileFullPath != null)
					{
						pBagDocumentLocation.Write("PTC_FILE", szTempFileFullPath);
					}
					if ((object)m_sURL != null)
					{
						pBagDocumentLocation.Write(PT_PROPBAG_WEB_URL, m_sURL);
					}
					string szHttpAssumedEncoding = pResponse.GetCharset();
					if ((object)szHttpAssumedEncoding != null)
					{
						pBagDocumentLocation.Write(PT_PROPBAG_WEB_CONTENT_TYPE, szHttpAssumedEncoding);
					}
					try
					{
						// The flag is set before the attach and cleared on any exception, so an
						// accessor failure is logged, not thrown. Every later accessor call checks
						// this flag.
						m_bAccessorSuccessfullyAttached = true;
						spAccessor.AttachToDocument(pBagDocumentLocation, m_spSession);
					}
					catch (Exception ex)
					{
						logger.Info("Accessor could not attach to document: " + ex.Message);
						m_bAccessorSuccessfullyAttached = false;
					}


					object[][] vtAccessorData = null;
					if (m_bAccessorSuccessfullyAttached)
					{
						//filter out any null data
						vtAccessorData = ProviderUtilities.FilterOutNullData((object[][])spAccessor.GetFields());
					}
					// An image UUID from the remote metadata takes precedence. The accessor's
					// value is used only when it is empty, and the accessor id is used when the
					// accessor failed.
					if ((m_sImageUUID == null) || (0 == m_sImageUUID.Length))
					{
						if (m_bAccessorSuccessfullyAttached)
						{
							m_sImageUUID = spAccessor.GetDocumentImageUUID();
						}
						else
						{
							//If the accessor failed, just show this as an office document.
							m_sImageUUID = m_bstrtAccessorID;
						}
					}

					//Get the suggested card name
					if (m_bUseLocal || (m_sName == null || 0 == m_sName.Length))
					{
						if (m_bAccessorSuccessfullyAttached && 0 != spAccessor.QueryCapability(2))
						{
							string sSuggestedCardName = spAccessor.GetSuggestedCardName();
							if (sSuggestedCardName != null && sSuggestedCardName.Length > 0)
							{
								int lSuggestedTitleLength = sSuggestedCardName.Length;
								lSuggestedTitleLength = (lSuggestedTitleLength > 38) ? 38 : lSuggestedTitleLength - 1;
								string sTitleTemp = XPStringUtility.Substring(sSuggestedCardName, 0, lSuggestedTitleLength);
								// If the truncated suggestion equals the temp file's own name, the
								// suggestion is not used. The file name metadata fills the name
								// only when the name is still empty.
								if (0 == sTitleTemp.CompareTo(m_spTempFile.GetFileName()))
								{
									if (m_sName == null || 0 == m_sName.Length)
									{
										m_sName = m_sFileName;
									}
								}
								else
								{
									m_sName = sSuggestedCardName;
								}
							}
						}
					}

					//Get document summary.
					if (m_bUseLocal || (m_sSummary == null || 0 == m_sSummary.Length))
					{
						if (m_bAccessorSuccessfullyAttached && 0 != spAccessor.QueryCapability(0))
						{
							string sDocumentSummary = spAccessor.DocumentSummary();
							if (sDocumentSummary != null && sDocumentSummary.Length > 0)
							{
								m_sSummary = sDocumentSummary;
							}
						}
					}

					// When the accessor reports capability 1, it writes an indexing file with its
					// own extension. That file replaces the downloaded temp file, which is
					// deleted. GetFileExtension and WriteIndexingFile then see the accessor's file
					// and extension.
					if (m_bAccessorSuccessfullyAttached && 0 != spAccessor.QueryCapability(1))
					{
						//create new temp file.
						IPTTempfile spIndexingFile = PortalObjectsFactory.CreateTempfile();
						m_bstrtExtension = spAccessor.GetFileExtension();
						spIndexingFile.SetFileExtension(m_bstrtExtension);
						string szIndexingFileFullPath = spIndexingFile.GetFullPath();
						logger.Debug("CPTSOAPProvider writes tempfile " + szIndexingFileFullPath + " via WriteIndexingFile {crawl trace}");
						spAccessor.WriteIndexingFile(szIndexingFileFullPath);
						spAccessor = null; // all accessors should always be released

						//restore m_spTempFile according to accessor's tempfile
						logger.Debug("CPTSOAPProvider swaps tempfiles " + m_spTempFile.GetFullPath() + " --> " + szIndexingFileFullPath + " {crawl trace}");
						m_spTempFile.Delete(true);
						m_spTempFile = spIndexingFile;
					}

					// A null side is replaced by an empty array, so its count is 0 in the merge
					// below.
					object[][] vtAccessorMetaData = new object[0][];
					object[][] vtRemoteMetaData = new object[0][];
					if (!(null == vtAccessorData))
					{
						vtAccessorMetaData = vtAccessorData;
					}
					if (!(null == vtMetaData))
					{
						vtRemoteMetaData = vtMetaData;
					}

					object[][] vtFirstData;
					int lNumLocalProps;
					object[][] vtSecondData;
					int lNumRemoteProps;
					// With local use the accessor's fields come first, otherwise the remote ones
					// come first. lNumLocalProps always counts whichever array is first.
					if (m_bUseLocal)
					{
						vtFirstData = vtAccessorMetaData;
						lNumLocalProps = vtFirstData.Length;
						vtSecondData = vtRemoteMetaData;
						lNumRemoteProps = vtSecondData.Length;
					}
					else
					{
						vtFirstData = vtRemoteMetaData;
						lNumLocalProps = vtFirstData.Length;
						vtSecondData = vtAccessorMetaData;
						lNumRemoteProps = vtSecondData.Length;
					}
					// The merge turns per-property pairs into two rows, row 0 for names and row 1
					// for values. For example, 3 first and 2 second properties give 5 columns,
					// with the first set at 0 to 2 and the second at 3 to 4.
					m_vtMetaData = new object[2][];
					for (int i = 0; i < 2; i++)
					{
						m_vtMetaData[i] = new object[lNumLocalProps + lNumRemoteProps];
					}
					for (int i = 0; i < lNumLocalProps; i++)
					{
						m_vtMetaData[0][i] = vtFirstData[i][0]; //property name
						m_vtMetaData[1][i] = vtFirstData[i][1]; //property value
					}
					for (int i = 0; i < lNumRemoteProps; i++)
					{
						m_vtMetaData[0][i + lNumLocalProps] = vtSecondData[i][0];
						m_vtMetaData[1][i + lNumLocalProps] = vtSecondData[i][1];
					}
				}
				else
				{
					// For non-4000 accessors the image UUID falls back to the accessor id, and the
					// remote metadata is stored as received.
					if ((m_sImageUUID == null) || (0 == m_sImageUUID.Length))
					{
						//Assume it's an office document if no UUID could be determined
						m_sImageUUID = m_bstrtAccessorID;
					}
					//set the metadata
					m_vtMetaData = vtMetaData;
				}
			}
			// The flag is reached only when nothing above threw, so a failed run is retried by the
			// next getter.
			m_bDocumentProcessed = true;
		}

		public virtual string SpecificDataSourceDescription(IXPPropertyBag spIPBagRepositoryInfo)
		{
			// Builds the description by appending a local or remote use label to the configured
			// description, or to the default description when none is configured. A use value
			// equal to the remote constant in any letter case gives the remote label, and any
			// other or missing value gives the local one.
			XPAssert.AssertArgumentNotNull("Error: Null parameter!", spIPBagRepositoryInfo);
			string szDataSourceURL = spIPBagRepositoryInfo.ReadAsString(PT_PROPBAG_SOAP_DESC);
			if (szDataSourceURL == null || 0 == szDataSourceURL.Length)
			{
				szDataSourceURL = IDS_SOAP_DS_DESC;
			}

			string szDataSourceUse = spIPBagRepositoryInfo.ReadAsString(PT_PROPBAG_SOAP_USE);
			if ((szDataSourceUse != null && (0 == XPStringUtility.CompareIgnoreCase(szDataSourceUse, PT_SOAP_USE_REMOTE))))
			{
				szDataSourceUse = IDS_SOAP_DS_USE_REMOTE;
			}
			else
			{
				szDataSourceUse = IDS_SOAP_DS_USE_LOCAL;
			}
			szDataSourceURL += szDataSourceUse;
			return szDataSourceURL;
		}

		//---------------------------------------------------------------------------
		//IPTDataSourceBrowser methods
		//---------------------------------------------------------------------------
		
		public virtual object[][] GetFields()
		{
			// Processes the document on first use, then returns the stored metadata. Its shape
			// depends on which ProcessDocument path set it.
			lock (GetSynchronizeLock())
			{
				
				if (false == m_bDocumentProcessed)
				{
					ProcessDocument();
				}
				return m_vtMetaData;
			}
		}

		//---------------------------------------------------------------------------
		//IPTDataSourceCrawlProvider methods
		//---------------------------------------------------------------------------	

		public virtual string GetSuggestedCardName()
		{
			// Like the other lazy getters, it processes the document once, then returns the field
			// set during processing.
			lock (GetSynchronizeLock())
			{
				
				if (false == m_bDocumentProcessed)
				{
					ProcessDocument();
				}
				return m_sName;
			}
		}

		public virtual string DocumentSummary()
		{
			lock (GetSynchronizeLock())
			{
				
				if (false == m_bDocumentProcessed)
				{
					ProcessDocument();
				}
				return m_sSummary;
			}
		}

		public virtual string GetDocumentSignature()
		{
			// An unmodified document returns the signature recorded at attach time. Otherwise the
			// service is asked each time, and its reply overwrites the stored signature.
			lock (GetSynchronizeLock())
			{
				
				if (!m_bNotModified)
				{
					//Send the SOAP request to implementor
					m_spEnvelope.Clear();
					m_spEnvelope.SetNamespace(PT_SOAP_NAMESPACE_DOCUMENT);
					m_spEnvelope.SetMethod(PT_SOAP_WSDL_METHODS_GETDOCUMENTSIGNATURE);
					if (m_spService == null)
					{
						ThrowException("SOAP provider not initialized with repository info and web service class id", unchecked((int)0x80044003));
					}
					ProviderUtilities.TryTryAgain(m_spService, m_spEnvelope, m_crawlURL, PT_SOAP_ACTIONURIS_DOCUMENT_GETDOCUMENTSIGNATURE, m_pHttpSession);
					m_bstrtSignature = m_spEnvelope.ReadStringParameter(PT_SOAP_WSDL_RETVAL);
				}
				return m_bstrtSignature;
			}
		}

		public virtual string GetDocumentImageUUID()
		{
			lock (GetSynchronizeLock())
			{
				
				if (false == m_bDocumentProcessed)
				{
					ProcessDocument();
				}
				return m_sImageUUID;
			}
		}

		public virtual string GetFileExtension()
		{
			lock (GetSynchronizeLock())
			{
				
				if (false == m_bDocumentProcessed)
				{
					ProcessDocument();
				}
				return m_bstrtExtension;
			}
		}

		public virtual void WriteIndexingFile(string bstrFullFilePath)
		{
			// Copies the current temp file to the caller's path. This is the accessor's indexing
			// file if one was written, otherwise the downloaded body. The mode value 2 is passed
			// through to CopyFile.
			lock (GetSynchronizeLock())
			{
				
				if (false == m_bDocumentProcessed)
				{
					ProcessDocument();
				}
				string szSrcFileFullPath = m_spTempFile.GetFullPath();
				logger.Debug("CPTSOAPProvider copies tempfile " + szSrcFileFullPath + " --> " + bstrFullFilePath + " {crawl trace}");
				ProviderUtilities.CopyFile(szSrcFileFullPath, bstrFullFilePath, 2);
			}
		}
		
        public virtual string GetGatewayURL()
		{

			//Build a valid URL by prepending something that looks like a protocol and hostname and port.
			//Then replacethe protocol, hostname and port with a simple slash.
			string szProtocolAndHostname = "http://blah:80/";
			// The file name is put behind a fixed 15-character scheme-and-host prefix so it can be
			// canonicalized as a URL. The same 15 characters are then cut from the canonical form,
			// leaving the file name part.
			lock (GetSynchronizeLock())
			{
				if (false == m_bDocumentProcessed)
				{
					ProcessDocument();
				}
				IOKUrl pURL = InternalSession.GetHttpService().CreateUrl(szProtocolAndHostname + m_sFileName);
				string retVal = XPStringUtility.Substring(pURL.GetCanonicalForm(), szProtocolAndHostname.Length);
				return retVal;
			}
		}

		public virtual int GetGatewayClassID()
		{
	
			lock (GetSynchronizeLock())
			{
				if (false == m_bDocumentProcessed)
				{
					ProcessDocument();
				}
				// After processing, a fixed gateway class id of 18 is returned.
				return 18;
			}
		}

		//---------------------------------------------------------------------------
		//IPTContentConverter methods
		//---------------------------------------------------------------------------
		
		public virtual string GetName()
		{
			return IDS_SOAP_PROVIDER_NAME;
		}

		public virtual string GetDescription()
		{
			return IDS_SOAP_PROVIDER_DESCRIPTION;
		}

		public virtual string GetDataSourceProviderCLSID()
		{
			return SOAP_PROV_CLSID_IDENTIFIER;
		}
        public virtual string GetDataSourceBrowserCLSID()
		{
			return SOAP_PROV_CLSID_IDENTIFIER;
		}
		public virtual string GetDataSourceCrawlProviderCLSID()
		{
			return SOAP_PROV_CLSID_IDENTIFIER;
		}

		public virtual int QueryCapability(int QueryCapability)
		{
			// Only capabilities 0 and 1 are reported as supported, and every other value returns
			// 0.
			int Result;
			switch (QueryCapability)
			{
			case 0:
				{
					Result = 1;
					break;
				}
			case 1:
				{
					Result = 1;
					break;
				}
			default:
				{
					Result = 0;
					break;
				}
			}

			return Result;
		}


		public virtual object[][] GetCommonFields()
		{
			// Returns two rows of five columns each. Both rows hold the same common field names in
			// the same order.
			object[][] vReturn = new object[2][];
			for (int i = 0; i < 2; i++)
			{
				vReturn[i] = new object[5];
			}

			vReturn[0][0] = PT_SOAP_DS_PROVIDER_WSDL_ARGS_NAME;
			vReturn[1][0] = PT_SOAP_DS_PROVIDER_WSDL_ARGS_NAME;

			vReturn[0][1] = "Description";
			vReturn[1][1] = "Description";

			vReturn[0][2] = "File Name";
			vReturn[1][2] = "File Name";

			vReturn[0][3] = "Content Type";
			vReturn[1][3] = "Content Type";

			vReturn[0][4] = "URL";
			vReturn[1][4] = "URL";
			return vReturn;
		}

		public virtual string GetImageUUID()
		{
			return SOAP_PROV_CLSID_IDENTIFIER;
		}

		public virtual object[][] GetDocumentTypeMapSections()
		{
			// Builds five rows with one column per section. Each row holds one property of the
			// section table, so 3 sections give 5 arrays of length 3.
			int lNumberOfSections = SOAPProviderCommon.FileDocTypeMapSections.Length;
			object[][] vReturn = new object[5][];
			for (int i = 0; i < 5; i++)
			{
				vReturn[i] = new object[lNumberOfSections];
			}
			for (int i = 0; i < lNumberOfSections; i++)
			{
				vReturn[0][i] = (SOAPProviderCommon.FileDocTypeMapSections[i].lSection);
				vReturn[1][i] = (SOAPProviderCommon.FileDocTypeMapSections[i].lPropBagFormatID);
				vReturn[2][i] = (SOAPProviderCommon.FileDocTypeMapSections[i].uiSectionName);
				vReturn[3][i] = (SOAPProviderCommon.FileDocTypeMapSections[i].uiSectionDesc);
				vReturn[4][i] = (SOAPProviderCommon.FileDocTypeMapSections[i].lFixedDocumentIdentifierList);
			}
			return vReturn;
		}


		public virtual object[][] GetSuggestedDocumentTypeMapEntries()
		{
			// Builds two rows, section ids and entry strings, with one column per entry in the
			// suggested entry table.
			int lNumberOfEntries = SOAPProviderCommon.SOAPDocTypeMapEntries.Length;
			object[][] vReturn = new object[2][];
			for (int i = 0; i < 2; i++)
			{
				vReturn[i] = new object[lNumberOfEntries];
			}
			for (int i = 0; i < lNumberOfEntries; i++)
			{
				vReturn[0][i] = SOAPProviderCommon.SOAPDocTypeMapEntries[i].lSection;
				vReturn[1][i] = SOAPProviderCommon.SOAPDocTypeMapEntries[i].szEntry;
			}
			return vReturn;
		}

		//---------------------------------------------------------------------------
		//IPTDataSourceCrawlProvider methods
		//---------------------------------------------------------------------------
		public virtual object[][] GetACL(int lAclImportType)
		{
			// The import type is a bit mask. Bit 2 lists groups and bit 1 lists users. For
			// example, a mask of 3 does groups first and then users, and each call receives and
			// replaces the accumulated result. A mask with neither bit returns null.
			lock (GetSynchronizeLock())
			{

				object[][] ret = null;

				if (2 == (lAclImportType & 2))
				{
					m_spEnvelope.Clear();
					m_spEnvelope.SetNamespace(PT_SOAP_NAMESPACE_DOCUMENT);
					ret = GetUsersOrGroups(ret, 2, PT_SOAP_ACTIONURIS_DOCUMENT_LISTGROUPS, m_lMaxGroups);
				}

				if (1 == (lAclImportType & 1))
				{
					m_spEnvelope.Clear();
					m_spEnvelope.SetNamespace(PT_SOAP_NAMESPACE_DOCUMENT);
					ret = GetUsersOrGroups(ret, 1, PT_SOAP_ACTIONURIS_DOCUMENT_LISTUSERS, m_lMaxUsers);
				}
				return ret;
			}
		}
		//---------------------------------------------------------------------------
		//IPTDataSourceAclQueryProvider
		//---------------------------------------------------------------------------
		public virtual int QueryACLCapabilityAsInt(int lAclCapabilities)
		{
			// Reports support for exactly values 1 and 2, the same bits GetACL acts on.
			int ret;
			switch (lAclCapabilities)
			{
			case 1:
				{
					ret = 1;
					break;
				}
			case 2:
				{
					ret = 1;
					break;
				}
			default:
				{
					ret = 0;
					break;
				}
			}
			return ret;
		}

		public virtual object QueryACLCapabilityAsObject(int lAclCapabilities)
		{
			// Boxes the integer answer for callers that need an object.
			return QueryACLCapabilityAsInt(lAclCapabilities);
		}


		//---------------------------------------------------------------------------
		//IPTContentConverter methods
		//---------------------------------------------------------------------------
		public virtual string GetMIMEType()
		{
			// Requires a prior attach. The content type comes from the metadata on the crawl path,
			// or from the response header in click-through.
			lock (GetSynchronizeLock())
			{
				
				if (false == m_bAttachToDocumentCalled)
				{
					throw ThrowException("CPTSOAPProvider::get_MIMEType: the header does not exist yet. AttachToDocument must be called first", unchecked((int)0x80004005));
				}
				logger.Info("CPTSOAPProvider::get_MIMEType returning " + m_sContentType);
				return m_sContentType;
			}
		}
        
		public virtual object[][] GetBody()
		{
			// Always throws. Only the binary body is offered.
			throw ThrowException("CPTSOAPProvider::GetBody: Not Implemented", unchecked((int)0x80004005));
		}

		public virtual byte[] GetBinaryBody()
		{
			// Requires a prior attach. The attachment is filled only by click-through processing,
			// so on the crawl path this returns whatever was held before, or null.
			lock (GetSynchronizeLock())
			{
				
				if (false == m_bAttachToDocumentCalled)
				{
					throw ThrowException("CPTSOAPProvider::getBinaryBody: the binary body does not exist yet. AttachToDocument must be called first", unchecked((int)0x80004005));
				}
				return m_vtAttachment;
			}
		}
        
		public virtual string GetHeaders()
		{
			lock (GetSynchronizeLock())
			{
				if (false == m_bAttachToDocumentCalled)
				{
					throw ThrowException("CPTSOAPProvider::get_Headers: the binary body does not exist yet. AttachToDocument must be called first", unchecked((int)0x80004005));
				}
				// Builds CRLF-terminated header lines. For example, a content type plus an ASCII
				// file name gives a Content-Type line followed by the Content-Disposition prefix,
				// the file name and a CRLF. A file name with any non-ASCII character leaves out
				// the second line.
				string szRetVal = "";

				if (null != m_sContentType && m_sContentType.Length > 0)
				{
					szRetVal = "Content-Type: " + m_sContentType + c_lpctstrCRLF;
				}
				if (null != m_sFileName && m_sFileName.Length > 0 && IsAllAscii(m_sFileName))
				{
					szRetVal += c_lpctstrContentDispositionHeader;
					szRetVal += m_sFileName;
					szRetVal += c_lpctstrCRLF;
				}
				else
				{
					logger.Info("CPTSOAPProvider::get_Headers: Omit Content-Disposition header");
				}
				logger.Info("CPTSOAPProvider::get_Headers returning : " + szRetVal);
				return szRetVal;
			}
		}
		
		/// <summary>
		/// Returns true for an empty string. It stops at the first character whose code is above
		/// 127.
		/// </summary>
		private bool IsAllAscii(string sInput)
		{
			bool isAllAscii = true;
			for (int i = 0; i < sInput.Length; i++)
			{
				int currChar = XPStringUtility.CharAt(sInput, i);
				if (currChar > 127)
				{
					isAllAscii = false;
					break;
				}
			}
			return isAllAscii;
		}

		public virtual byte[] GetBinaryHeaders()
		{
			// Always throws.
			throw ThrowException("CPTSOAPProvider::GetBinaryHeaders(): Not Implemented", unchecked((int)0x80004005));
		}

		public virtual int GetStatusCode()
		{
			// Returns the last download's HTTP code, which is 0 before any download, and takes no
			// lock.
			logger.Info("CPTSOAPProvider::get_StatusCode returning : " + XPConvert.ToString(m_lResponseCode));
			return m_lResponseCode;
		}

		public virtual bool GetIsText()
		{
			return false;
		}

		public virtual bool IsHostedDisplayMode()
		{
			return false;
		}

		//---------------------------------------------------------------------------
		//IPTGenerateState methods
		//---------------------------------------------------------------------------
	   public virtual IXPPropertyBag GenerateState(object varSourceDoc)
		{
			// Builds a state bag from either a path string or an array of id, identifier and
			// section name. Any other argument type throws.
			IXPPropertyBag spState = PortalObjectsFactory.CreatePropertyBag();
			string szDocID;
			string szDocIdentifier;
			int lSectionID;
			if (varSourceDoc is string)
			{
				szDocID = (string)varSourceDoc;
				// When the path cannot be parsed, the whole id is used as the identifier.
				// Otherwise parts 1 and 2 are joined, so "report" and "pdf" give "report.pdf".
				string[] vParsedPath = ProviderUtilities.ParseFilePath(szDocID);
				if (null == vParsedPath)
				{
					szDocIdentifier = szDocID;
				}
				else
				{
					string bstrFilename = vParsedPath[1];
					string bstrExtension = vParsedPath[2];
					szDocIdentifier = bstrFilename + "." + bstrExtension;
				}
				// Only the string form writes a bag format. Both forms write the section id.
				lSectionID = 1000;
				int lPropBagFormat = 2000;
				spState.Write("PTC_PBAGFORMAT", lPropBagFormat);
			}
			else if (varSourceDoc is object[])
			{
				// A short array, a non-string element or a failing section lookup is rethrown as
				// an invalid argument.
				try
				{
					object[] vStateArray = (object[])varSourceDoc;
					szDocID = (string)vStateArray[0];
					szDocIdentifier = (string)vStateArray[1];
					lSectionID = GetDTMSectionID((string)vStateArray[2]);
				}
				catch (Exception)
				{
					throw ThrowException("PTSoapProvider.GenerateState() invalid argument type", unchecked((int)0x80070057));
				}
			}
			else
			{
				throw ThrowException("PTSoapProvider.GenerateState() invalid argument type", unchecked((int)0x80070057));
			}
			// The unique id and document id are written only when non-null. The section id is
			// always written.
			if (szDocID != null)
			{
				spState.Write("PTC_UNIQUE", szDocID);
			}
			if (szDocIdentifier != null)
			{
				spState.Write("PTC_DOC_ID", szDocIdentifier);
			}
			spState.Write("PTC_DTM_SECT", lSectionID);
			return spState;
		}

		// Private members

		private bool m_bSOAPInitialized;
		private IPTSession m_spSession;
		private IXPPropertyBag m_spIPBagRepositoryInfo;
		/// <summary>
		/// Compared with the FILE model in ProcessDocument when the accessor is click-through.
		/// </summary>
		private string m_sSOAPOpenModel;
		/// <summary>
		/// Owned by this object. It is replaced on each processing run, and deleted on replacement
		/// and on Shutdown.
		/// </summary>
		private IPTTempfile m_spTempFile;
		private string m_sSummary;
		private string m_sName;
		private string m_sURL;
		private string m_sFileName;
		private string m_sContentType;
		private string m_sImageUUID;
		private int m_lResponseCode;
		private string m_bstrtExtension;
		private string m_bstrtSignature;
		private string m_bstrtAccessorID;
		/// <summary>
		/// Either the remote reply as received or the merged two-row name and value layout,
		/// depending on the processing path.
		/// </summary>
		private object[][] m_vtMetaData;
		private byte[] m_vtAttachment;
		private bool m_bAttachToDocumentCalled;
		/// <summary>
		/// When true, accessor values are preferred over remote metadata for the name and summary
		/// and come first in the merge.
		/// </summary>
		private bool m_bUseLocal;
		private bool m_bDocumentProcessed;
		private bool m_bNotModified;
		private int m_lFileTimeout;
		private int m_lMaxGroups;
		private int m_lMaxUsers;
		/// <summary>
		/// Set only while an accessor attach is attempted. Later accessor calls in the same run
		/// check it.
		/// </summary>
		private bool m_bAccessorSuccessfullyAttached;
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTSoapProvider));
		/// <summary>
		/// Returned by the three CLSID getters and by GetImageUUID.
		/// </summary>
		public static string SOAP_PROV_CLSID_IDENTIFIER = "{E9C41937-42FB-41DC-B6C6-59A118F8E9CA}";
		private const string c_lpctstrPercent = "%";
		private const string c_lpctstrURLEncodedPercent = "%25";
	}
}
