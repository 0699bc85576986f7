namespace com.dalrilia.server.impl.webservice {
	using System;

	using AppDataState = com.dalrilia.server.impl.portlet.providers.AppDataState;
	using CSPPortletProvider = com.dalrilia.server.impl.portlet.providers.CSPPortletProvider;
	using CSPPortletProviderConfig = com.dalrilia.server.impl.portlet.providers.CSPPortletProviderConfig;
	using CSPResponse = com.dalrilia.server.impl.portlet.providers.CSPResponse;
	using ITransformer = com.dalrilia.server.impl.portlet.transformers.ITransformer;
	using MarkupFragment = com.dalrilia.server.impl.portlet.transformers.MarkupFragment;
	using PTXMLTag = com.dalrilia.server.impl.portlet.transformers.PTXMLTag;
	using TransformerMap = com.dalrilia.server.impl.portlet.transformers.TransformerMap;
	using IServiceContent = com.dalrilia.server.xui.IServiceContent;
	using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;
	using XPArrayList = com.dalrilia.openfoundation.util.XPArrayList;
	using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
	using XPException = com.dalrilia.openfoundation.util.XPException;
	using XPFormat = com.dalrilia.openfoundation.util.XPFormat;
	using XPStringBuilder = com.dalrilia.openfoundation.util.XPStringBuilder;
	using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;
	using IOKHttpService = com.dalrilia.openkernel.http.IOKHttpService;
	using IOKRedirectSpace = com.dalrilia.openkernel.http.IOKRedirectSpace;
	using IOKUrl = com.dalrilia.openkernel.http.IOKUrl;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;

	using IPTGadgetContentServer = com.dalrilia.server.IPTGadgetContentServer;
	using IPTGadgetInfo = com.dalrilia.server.IPTGadgetInfo;
	using IPTMigratable = com.dalrilia.server.IPTMigratable;
	using IPTServerContext = com.dalrilia.server.IPTServerContext;
	using IPTSessionInfo = com.dalrilia.server.IPTSessionInfo;
	using IPTSession = com.dalrilia.server.IPTSession;
	using IPTState = com.dalrilia.server.IPTState;
	using IPTUserInfo = com.dalrilia.server.IPTUserInfo;
	using IPTWebService = com.dalrilia.server.IPTWebService;
	using Global = com.dalrilia.server.impl.core.Global;
	using InternalSession = com.dalrilia.server.impl.core.InternalSession;
	using PTBase = com.dalrilia.server.impl.core.PTBase;
	using PTSession = com.dalrilia.server.impl.core.PTSession;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;

	/// <summary>
	/// XUIContent represent a string buffer for XUI page or an ArrayList
	/// of Markup fragments.  The user of the class knows that if the
	/// the underlying value of the depository is an Array to call
	/// GetMarkupFragment or else the user will get an Exception..
	/// </summary>
	public class XUIContent : IServiceContent {

		private string m_sContent = null;

		private XPArrayList m_xpContentArrayList = null;

		private bool m_bRequiresHTMLTransformer = false;

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.XUI, typeof(XUIContent));

		private IPTSession m_pSession = null;

		private IXPPropertyBag m_privoMexPropBag = null;

		private string m_sBaseUrl = null;

		private string m_sRequestUrl = null;

		private string m_sWebServiceID = null;

		private string m_sWebServiceUUID = null;

		/// <summary>
		/// Default Constructor
		/// </summary>
		private XUIContent() {
		}

		/// <summary>
		/// Constructs an XUIContent with just standard markup
		/// </summary>
		/// <param name="sContent"> </param>
		public XUIContent(string sContent) {

			if (sContent == null) {
				throw PTBase.ThrowExceptionStatic("Illegal argument - XUIContent's constructor only accepts non-null content references.", -2147205114);
			}
			m_sContent = sContent;
			m_bRequiresHTMLTransformer = false; // The XUI Page is fully transformed and ready.
		}

		/// <summary>
		/// Constructs an XUIContent from an XUI Provider.
		/// </summary>
		/// <param name="sRequestUrl">   </param>
		/// <param name="pSession"> </param>
		/// <param name="pWebService"> </param>
		public XUIContent(string sRequestUrl, IPTSession pSession, IPTWebService pWebService) {
			m_sRequestUrl = sRequestUrl;
			m_sContent = null;
			m_xpContentArrayList = new XPArrayList(4);
			m_pSession = pSession;
			m_bRequiresHTMLTransformer = true;  // XUI Transformation is certain
			m_sWebServiceID = XPConvert.ToString(((IPTServerContext)pWebService).GetObjectID());
			m_sWebServiceUUID = ((IPTMigratable)pWebService).GetObjectUUID();
			m_privoMexPropBag = pWebService.GetProviderInfo();
			int nRemoteServerID = pWebService.GetRemoteServerID();
			// A remote server ID of zero or less leaves m_sBaseUrl null. Relative gateway prefixes
			// are then resolved without a base.
			if (nRemoteServerID > 0) {
				IPTGadgetContentServer pGadgetContentServer = (IPTGadgetContentServer)((IPTSession)pSession).GetGadgetContentServers().Open(nRemoteServerID, false);
				m_sBaseUrl = pGadgetContentServer.GetURL();
			}
		}

		/// <summary>
		/// The flag also decides the content form. True means a list of chunks that
		/// GetMarkupFragment and the Add methods use. False means a finished page that only
		/// GetXUIPage returns.
		/// </summary>
		public virtual bool ContentIsMarkupArray() {
			try {
				return m_bRequiresHTMLTransformer;
			}
			catch (Exception t) {
				string sMsg = Global.DescribeFuncForError(t, "XUIContent.ContentIsMarkupArray");
				logger.Warn(t, sMsg);
				throw XPException.GetInstance(sMsg, t);
			}
		}

		/// <summary>
		/// Retrieve the underlying XUI Page content. This method is used
		/// when the XUI pages are not passed through the portlet transformation
		/// AND when caching of content is actually occurring so subsequenet
		/// rendering leverage the cache.  Otherwise, the <link>GetMarkupFrangment</link>
		/// method is far more efficient with XUI delegated transformations. </summary>
		/// <returns> XUI Page content
		///  </returns>
		/// <exception cref="XPException"> </exception>
		/// <seealso cref= #GetMarkupFragmentgets </seealso>
		public virtual string GetXUIPage() {
			try {
				// A page built for transformation holds no page string, so this call is refused
				// instead of returning null.
				if (ContentIsMarkupArray())
					throw PTBase.ThrowExceptionStatic("Cannot retrieve XUI Page content, the content is a Markup Fragment array.", -2147205116);
				return m_sContent;
			}
			catch (Exception t) {
				string sMsg = Global.DescribeFuncForError(t, "XUIContent.GetXUIPage");
				logger.Warn(t, sMsg);
				throw XPException.GetInstance(sMsg, t);
			}
		}

		/// <summary>
		/// Retrieves the underlying ArrayList for the XUI Page and
		/// and takes advantage of the Portlet Provider / Transformer
		/// classes to transform all appropriate XUI tags, links, and
		/// gateway space.  Two XPArrayLists will also be checked to
		/// for usage -- Prefixes and IDs. </summary>
		/// <returns> - array of hot spot location arrays as specified in OKHttpService
		///  </returns> 
		/// <seealso cref= IOKHttpService#TransformHTML(String, String, IOKRedirectSpace, XPArrayList)  </seealso>
		/// <seealso cref= IOKHttpService#TransformHTML(String, String, IOKRedirectSpace, XPArrayList, XPArrayList) </seealso>
		public virtual object[][] GetMarkupFragment(IPTState pState) {
			try {
				if (!ContentIsMarkupArray())
					throw PTBase.ThrowExceptionStatic("Cannot retrieve Markup Fragment array, the content is an XUI Page.", -2147205116);
				ITransformer xper = TransformerMap.GetTransformer(1);
				object[] objArgs = new object[1];
				objArgs[0] = m_sWebServiceID;
				// The prefix names the per-service script object. A web service ID of 42 gives
				// "pt_42.transformURL(".
				string prefix = XPFormat.Format("pt_{0}.transformURL(", objArgs);
				// The gateway space is built once per call and shared by every markup chunk, so
				// all chunks are rewritten against the same prefixes.
				IOKRedirectSpace gateway = BuildGatewaySpace();
				// Parse the xpContentArrayList to transform appropriate chunks.
				XPArrayList resolvedContent = new XPArrayList();
				com.dalrilia.openfoundation.util.IXPEnumerator itrContentArray = m_xpContentArrayList.GetEnumerator();
				// Chunks are handled in the order they were added, so the output keeps the same
				// order as the input markup.
				while (itrContentArray.MoveNext()) {
					XUIContentWrapper xHolder = (XUIContentWrapper)itrContentArray.GetCurrent();
					string sContentChunk = xHolder.GetContent();
					switch (xHolder.GetContentType()) {
					  case XUIContentWrapper.CONTENT_TYPE_MARKUP:
						  logger.Info("Transforming content of markup block in XUIContent MarkupArray for {0}", m_sRequestUrl);
						  XPArrayList xpListChunk = xper.Transform(sContentChunk, m_sRequestUrl, m_sWebServiceID, prefix, gateway, null);
						  // The first pass leaves placeholder fragments for gateway links, tags
						  // and constructors. The second pass must run before the fragments are
						  // merged, or those placeholders would reach the output unchanged.
						  PerformSecondPassTransformations(xpListChunk, pState);
						  // Add these chunks back into ArrayList
						  resolvedContent.AddRange(xpListChunk);
						  break;
					  case XUIContentWrapper.CONTENT_TYPE_SCI:
						  logger.Info("Inserting pre-transformed content of SCI block in XUIContent MarkupArray for {0}", m_sRequestUrl);
						  // SCI chunks are already transformed, so they go in as one plain
						  // fragment and skip both passes.
						  resolvedContent.Add(new MarkupFragment(sContentChunk));
						  break;
					  default:
						  // A chunk of unknown type is logged and dropped from the result rather
						  // than failing the whole page.
						  logger.Info("Found unknown XUIContentWrapper type in Content Arraylist.  Content type was: {0}", (long)xHolder.GetContentType());
						  break;
					}
				}
				return MarkupFragment.ConvertListToObjectArray(resolvedContent);
			}
			catch (Exception t) {
				string sMsg = Global.DescribeFuncForError(t, "XUIContent.GetMarkupFragment", "pState", pState);
				logger.Warn(t, sMsg);
				throw XPException.GetInstance(sMsg, t);
			}
		}

		/// <summary>
		/// Helper for GetMarkupFragment
		/// </summary>
		private IOKRedirectSpace BuildGatewaySpace() {
			IOKHttpService OKHTTP = InternalSession.GetHttpService();
			IOKRedirectSpace gateway = OKHTTP.CreateRedirectSpace();
			IOKUrl[] urlArray = CSPPortletProviderConfig.LoadURLArrayFromBag(m_privoMexPropBag, "PTC_HTTPGADGET_PROXYSPACE", m_sBaseUrl, m_sWebServiceID);
			int nSize = 0;
			// When the property bag has no proxy space, the array is null. The gateway is then
			// returned with no prefixes.
			if (null != urlArray) {
				nSize = urlArray.Length;
				logger.Debug("Found {0} prefixes in gateway space for XUIContent of {1}", (long)nSize, m_sRequestUrl);
			}
			for (int nIndex = 0; nIndex < nSize; nIndex++) {
				// Null entries in the URL array are skipped, so one unreadable prefix does not
				// stop the others from being added.
				if (null != urlArray[nIndex]) {
					gateway.AddPrefix(urlArray[nIndex]);
				}
			}
			return gateway;
		}

		/// <summary>
		/// Helper for GetMarkupFragment which parses the remaining open tags
		/// and performs their transformation. </summary>
		/// <param name="arChunks"> </param>
		/// <param name="pState"> </param>
		private void PerformSecondPassTransformations(XPArrayList arChunks, IPTState pState) {
			logger.Info("Performing second pass transformation for XUIContent of {0}", m_sRequestUrl);
			AppDataState pAppState = new AppDataState(pState);
			// The web service ID stored as a string is converted back to an integer, because
			// gateway assembly and gadget info take the numeric form.
			int nWSID = XPConvert.ToInteger(m_sWebServiceID);

			InternalSession pISession = ((PTSession)m_pSession).GetInternalSession();

			IPTGadgetInfo pGadgetInfo = new WebServiceGadgetInfo(pISession, 0, 0, 0, m_privoMexPropBag, nWSID, 47);

			// Retrieve current user's ID
			string sUserID = XPConvert.ToString(((IPTSession)m_pSession).GetSessionInfo().GetCurrentUserID());
			IOKHttpService OKHTTP = InternalSession.GetHttpService();
			IOKUrl pUrl = OKHTTP.CreateUrl(m_sRequestUrl);
			// Only the scheme and authority of the request URL are kept. The portlet constructor
			// gets these as its base.
			string sBaseUrl = pUrl.GetProtocolAndAuthority();
			int nTags = arChunks.GetSize();

			// Both arrays start as null and are filled on first use. A page with no user tags
			// never triggers the user info or personal setting lookups, and pages with many tags
			// look them up only once.
			object[][] userInfoArray = null;
			object[][] userSettingsArray = null;

			// Fragments are replaced in place by index, so the list keeps its size and order
			// throughout the loop.
			for (int nX = 0; nX < nTags; nX++) {
				MarkupFragment tempPart = (MarkupFragment)arChunks.GetElement(nX);
				int nType = tempPart.GetType();
				object oValue = tempPart.GetFragment();
				string sValue = "";
				if (6 == nType || 8 == nType) {
					sValue = XPConvert.ToString(oValue);
					// Type 6 uses the plain gateway URI and type 8 uses the secure one. Everything
					// else about the assembled URI is the same.
					sValue = Global.AssembleGatewayURI((6 == nType ? pAppState.GetGatewayURI() : pAppState.GetSecureGatewayURI()), nWSID, 47, 0, 0, sValue);
					arChunks.SetElement(nX, new MarkupFragment(sValue));
				} else if (10 == nType) {
					// An in-place refresh tag stops the whole transformation. The caller gets this
					// as an exception from GetMarkupFragment.
					throw PTBase.ThrowExceptionStatic("XUI Transformation does not support inplace refresh.", -2147467259);
				} else if (9 == nType) {
					sValue = XPConvert.ToString(oValue);
					sValue = CSPPortletProvider.GetDalriliaURI(sValue, pAppState);
					arChunks.SetElement(nX, new MarkupFragment(sValue));
				} else if (7 == nType) {
					string sPortletConstructor = CSPResponse.GetPTPortletConstructor(pAppState, pGadgetInfo, m_sWebServiceUUID, nWSID, false, sBaseUrl, m_sRequestUrl, false);
					arChunks.SetElement(nX, new MarkupFragment(sPortletConstructor));
				} else if (2 == nType) {
					logger.Info("WS ID {0}, User ID {1} = found PT XML at row {2}", m_sWebServiceID, sUserID, XPConvert.ToString(nX));
					object[][] xmlTag = (object[][])((PTXMLTag)oValue).ToObject();
					XPStringBuilder sValueReplacement = new XPStringBuilder();
					bool bWasSettingTagProcessed = false;
					// The tag array must have more than one column before the name in row one is
					// read. Shorter tags are left unchanged.
					if (xmlTag[0].Length > 1) {

						string sTagName = XPConvert.ToString(xmlTag[1][0]);
						if (0 == sTagName.CompareTo("userInfo")) {
							bWasSettingTagProcessed = true;
							string sUserInfoAttribute = CSPResponse.GetNameAttribute(xmlTag);
							// A tag with a missing or empty name attribute is only logged, and no
							// value is looked up for it.
							if (null == sUserInfoAttribute || 0 == sUserInfoAttribute.Length) {
								logger.Info("WS ID {0}, User ID {1} => no pt:name attribute found for pt:userInfo tag at row {2}", m_sWebServiceID, sUserID, XPConvert.ToString(nX));
							} else {
								logger.Info("WS ID {0}, User ID {1} => found pt:userInfo tag at row {2}, pt:name={3}", m_sWebServiceID, sUserID, XPConvert.ToString(nX), sUserInfoAttribute);
								if (null == userInfoArray) {
									IPTUserInfo userInfo = m_pSession.GetUserInfo();
									userInfoArray = userInfo.LookupUserInfoSettings(GetUserInfoArray());
								}
								if (!CSPResponse.GetAndDecodeValue(userInfoArray, sUserInfoAttribute, sValueReplacement, false)) {
									logger.Info("WS ID {0}, User ID {1} => No value found for {2}.  Did you configure the web service to send this UserInfo setting?", m_sWebServiceID, sUserID, sUserInfoAttribute);
								}
							}
						} else if (0 == sTagName.CompareTo("userSetting")) {
							bWasSettingTagProcessed = true;
							string sUserSettingAttribute = CSPResponse.GetNameAttribute(xmlTag);
							if (null == sUserSettingAttribute || 0 == sUserSettingAttribute.Length) {
								logger.Info("WS ID {0}, User ID {1} => no pt:name attribute found for pt:userSetting tag at row {2}", m_sWebServiceID, sUserID, XPConvert.ToString(nX));
							} else {
								logger.Info("WS ID {0}, User ID {1} => found pt:userSetting tag at row {2}, name={3}", m_sWebServiceID, sUserID, XPConvert.ToString(nX), sUserSettingAttribute);
								if (null == userSettingsArray) {
									userSettingsArray = pGadgetInfo.LookupPersonalSettings(GetUserPrefsArray());
								}
								// The true flag asks for the value to be decoded, because personal
								// settings come back in their stored encoding.
								if (!CSPResponse.GetAndDecodeValue(userSettingsArray, sUserSettingAttribute, sValueReplacement, true)) {
									logger.Info("WS ID {0}, User ID {1} => No value found for {2}.  Did you configure the web service to send this personal setting?", m_sWebServiceID, sUserID, sUserSettingAttribute);
								}
							}
						} else if (0 == sTagName.CompareTo("communitySetting")) {
							logger.Warn("WS ID {0}, User ID {1} => XUI Transformation does not support communitySettings tags.", m_sWebServiceID, sUserID);
						}
					}
					// The fragment is replaced only when this flag is set. If no value was found,
					// the tag becomes an empty string.
					if (bWasSettingTagProcessed) {
						string sTempVal = sValueReplacement.ToString();
						arChunks.SetElement(nX, new MarkupFragment(sTempVal));
						logger.Info("WS ID {0}, User ID {1} = replaced tag at row {2} with value={3}", m_sWebServiceID, sUserID, XPConvert.ToString(nX), sTempVal);
					}
				}
			}
			logger.Info("Completed second pass transformation for XUIContent of {0}", m_sRequestUrl);
		}

		/// <summary>
		/// Returns a base 64 encoded string array of the UserInfo Settings needed by a particular web service. </summary>
		/// <returns> </returns>
		private string[] GetUserInfoArray() {
			return CSPPortletProviderConfig.LoadStringArrayFromBag(m_privoMexPropBag, "PTC_HTTPGADGET_USERINFOSETTINGS");
		}

		/// <summary>
		/// Returns a base 64 encoded string array of the User Prefs needed by a particular web service. </summary>
		/// <returns> </returns>
		private string[] GetUserPrefsArray() {
			// This code snippet deals with decoding the user prefs from their storage format to their dyanmic format.
			// The Lookup methodology does not deal with decoding the values as it does with UserInfo.
			string[] userprefsArray = CSPPortletProviderConfig.LoadStringArrayFromBag(m_privoMexPropBag, "PTC_HTTPGADGET_USERPREFS");
			// The preference names are encoded here before the lookup, since the personal settings
			// lookup does not handle that step itself.
			return CSPPortletProviderConfig.CSPEncodeStringArray(userprefsArray);
		}

		//
		// Mutator Methods
		//
		/// <summary>
		/// Adds chunks of XUI Markup to the content for parsing and transforming by
		/// the gadget provider framework.  This operation requires that the GetMarkupFragment
		/// method be used to leverage the processed content.  An Exception will be thrown
		/// if not. </summary>
		/// <param name="sMarkup"> the text to be added
		///  </param>
		/// <exception cref="Exception"> </exception>
		/// <seealso cref= #GetMarkupFragment </seealso>
		public virtual void AddMarkupToTransform(string sMarkup) {
			if (!ContentIsMarkupArray())
				throw PTBase.ThrowExceptionStatic("Cannot insert markup section, the content is an XUI Page.", -2147205116);
			logger.Debug("Adding a markup block to XUIContent for {0}.", m_sRequestUrl);
			// Markup chunks are only stored at this point. The transformation runs later, when
			// GetMarkupFragment is called.
			m_xpContentArrayList.Add(new XUIContentWrapper(sMarkup, XUIContentWrapper.CONTENT_TYPE_MARKUP));
		}

		/// <summary>
		/// Adds an SCI (PTC) based transformed chunk of content.  SCI is doing all transformations
		/// appropriate and provides a single result per invocation.  Therefore, we want to insert
		/// that portion of the content without falling itno the transformation framework.  This operation
		/// requires that the GetMarkupFragment method be used to leverage the processed content.  An Exception will be thrown
		/// if not. </summary>
		/// <param name="sContent"> SCI based content to be added
		///  </param>
		/// <exception cref="Exception"> </exception>
		/// <seealso cref= #GetMarkupFragment </seealso>
		public virtual void AddTransformedSCI(string sContent) {
			if (!ContentIsMarkupArray())
				throw PTBase.ThrowExceptionStatic("Cannot insert transformed sci section, the content is an XUI Page.", -2147205116);
			logger.Debug("Adding a pre-transformed SCI block to XUIContent for {0}.", m_sRequestUrl);
			m_xpContentArrayList.Add(new XUIContentWrapper(sContent, XUIContentWrapper.CONTENT_TYPE_SCI));
		}
	}
}
