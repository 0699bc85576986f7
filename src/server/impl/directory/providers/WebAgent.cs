using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory.providers
{
    /// <summary>
    /// Fetches one web document for the web provider and the robots.txt check: opens the URL over
    /// the portal's HTTP service, keeps the response, and answers the header fields, content type,
    /// character set and suggested file name, saves the body to a temp file, and parses robots.txt.
    /// Extra request headers come from the data source's repository info (PTC_WEB_HDRS, one
    /// "Name: value" per line).
    /// </summary>
    public class WebAgent
    {
        protected static readonly OpenLogger logger = OpenLogService.GetLogger
                (PortalLogComponents.Directory, typeof(WebAgent));

        private const string PT_PROPBAG_WEB_HEADERS = "PTC_WEB_HDRS";
        private const string USER_AGENT = "Dalrilia Portal Web Crawler";

        /// <summary>A MIME type the web provider suggests for document type mapping.</summary>
        public class MIMEMapping
        {
            public string sType;
            public string sExtension;

            public MIMEMapping(string type, string extension)
            {
                sType = type;
                sExtension = extension;
            }
        }

        /// <summary>An HTTP response header that is reported as a document field.</summary>
        public class HeaderField
        {
            public string sHeader;
            public string uiName;
            public string uiDescription;

            public HeaderField(string header, string name, string description)
            {
                sHeader = header;
                uiName = name;
                uiDescription = description;
            }
        }

        /// <summary>
        /// MIME types known to the web provider, with the file extension that a document of that
        /// type gets when the URL does not name a file.
        /// </summary>
        public static readonly MIMEMapping[] MIME_Mappings = new MIMEMapping[]
        {
            new MIMEMapping("text/html", ".html"),
            new MIMEMapping("text/plain", ".txt"),
            new MIMEMapping("text/xml", ".xml"),
            new MIMEMapping("application/pdf", ".pdf"),
            new MIMEMapping("application/msword", ".doc"),
            new MIMEMapping("application/vnd.ms-excel", ".xls"),
            new MIMEMapping("application/vnd.ms-powerpoint", ".ppt"),
            new MIMEMapping("application/rtf", ".rtf"),
            new MIMEMapping("image/gif", ".gif"),
            new MIMEMapping("image/jpeg", ".jpg")
        };

        /// <summary>
        /// Response headers reported as document fields, under the field names given here.
        /// </summary>
        public static readonly HeaderField[] HeaderFields = new HeaderField[]
        {
            new HeaderField("Content-Type", "Content-Type", "The MIME type of the document, as the web server reports it."),
            new HeaderField("Content-Length", "Content-Length", "The size of the document in bytes."),
            new HeaderField("Content-Language", "Content-Language", "The language of the document."),
            new HeaderField("Last-Modified", "Last-Modified", "The date the document was last changed on the web server."),
            new HeaderField("Expires", "Expires", "The date after which the document is out of date."),
            new HeaderField("Server", "Server", "The software of the web server.")
        };

        /// <summary>Timeout of one request, in milliseconds.</summary>
        public int m_lTimeoutMS = 90000;

        private IXPPropertyBag m_spRepositoryInfo;
        private IOKHttpSession m_spHttpSession;
        private IOKHttpResponse m_spResponse;
        private string m_sURL;

        /// <summary>
        /// Takes the timeout in seconds and the data source's repository info, whose extra
        /// headers are sent with every request.
        /// </summary>
        public virtual void Initialize(int lTimeoutS, IXPPropertyBag spRepositoryInfo)
        {
            m_lTimeoutMS = lTimeoutS * 1000;
            m_spRepositoryInfo = spRepositoryInfo;
            m_spHttpSession = null;
            m_spResponse = null;
        }

        /// <summary>Sets the timeout of later requests, in seconds.</summary>
        public virtual void setTimeout(int lTimeoutS)
        {
            m_lTimeoutMS = lTimeoutS * 1000;
        }

        public virtual bool IsHttpURL(string sURL)
        {
            return null != sURL && (sURL.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || sURL.StartsWith("https://", StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Requests the URL (HEAD when bHeadOnly, else GET) and keeps the response. A reply of 400
        /// or more, or no reply within the timeout, throws. sPostURL is not used here.
        /// </summary>
        public virtual void OpenHttpFile(string sURL, bool bHeadOnly, string sPostURL)
        {
            if (!IsHttpURL(sURL))
            {
                throw new XPException("WebAgent.OpenHttpFile: not an http or https URL: " + sURL);
            }
            IOKHttpService spHttpService = InternalSession.GetHttpService();
            if (null == m_spHttpSession)
            {
                m_spHttpSession = spHttpService.CreateHttpSession();
            }
            m_spResponse = null;
            m_sURL = sURL;

            IOKHttpRequest spRequest = m_spHttpSession.CreateRequest(spHttpService.CreateUrl(sURL));
            spRequest.SetHttpMethod(bHeadOnly ? "HEAD" : "GET");
            spRequest.SetTimeout(m_lTimeoutMS);
            spRequest.EnableCookieManagement(true);
            IOKHttpHeaders spHeaders = spRequest.GetRequestHeaders();
            spHeaders.SetHeader("User-Agent", USER_AGENT);
            spHeaders.SetHeader("Accept", "*/*");
            string sExtraHeaders = (null == m_spRepositoryInfo) ? null : m_spRepositoryInfo.ReadAsString(PT_PROPBAG_WEB_HEADERS);
            if (null != sExtraHeaders)
            {
                string[] lines = sExtraHeaders.Split(new char[] {'\r', '\n'}, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < lines.Length; i++)
                {
                    spHeaders.SetRawHeader(lines[i]);
                }
            }

            IOKRequestWaiter spWaiter = spHttpService.GetWaiterObject();
            spWaiter.AddRequest(spRequest);
            spRequest.Submit();
            spWaiter.Wait(m_lTimeoutMS);

            IOKHttpResponse spResponse = spRequest.GetResponse();
            if (null == spResponse)
            {
                throw new XPException("WebAgent.OpenHttpFile: no response from " + sURL + " within " + m_lTimeoutMS + " ms.");
            }
            int nCode = spResponse.GetResponseCode();
            if (nCode >= 400)
            {
                throw new XPException("WebAgent.OpenHttpFile: " + sURL + " answered with HTTP status " + nCode + ".");
            }
            if (null != spResponse.GetUrl())
            {
                m_sURL = spResponse.GetUrl().ToString();
            }
            m_spResponse = spResponse;
            logger.Debug("WebAgent.OpenHttpFile: {0} answered with HTTP status {1}.", sURL, XPConvert.ToString(nCode));
        }

        private IOKHttpResponse GetOpenResponse()
        {
            if (null == m_spResponse)
            {
                throw new XPException("WebAgent: no document has been opened.");
            }
            return m_spResponse;
        }

        /// <summary>Writes the body of the opened document into the temp file.</summary>
        public virtual void SaveToTempFile(IPTTempfile spTempFile)
        {
            GetOpenResponse().WriteBodyToFile(spTempFile.GetFullPath());
        }

        /// <summary>
        /// Fills varValues with two rows, field names and values: "URL" with the document URL
        /// first, then every HeaderFields entry the response carries. Returns false when no
        /// document is open.
        /// </summary>
        public virtual bool GetHeaderFields(ObjectHolder varValues, string sURL, string sPostURL)
        {
            if (null == m_spResponse)
            {
                varValues.value = null;
                return false;
            }
            IOKHttpHeaders spHeaders = m_spResponse.GetResponseHeaders();
            XPArrayList names = new XPArrayList();
            XPArrayList values = new XPArrayList();
            names.Add("URL");
            values.Add(sURL);
            for (int i = 0; i < HeaderFields.Length; i++)
            {
                string sValue = spHeaders.GetHeader(HeaderFields[i].sHeader);
                if (null != sValue && sValue.Length > 0)
                {
                    names.Add(HeaderFields[i].uiName);
                    values.Add(sValue);
                }
            }
            object[][] saValues = new object[2][];
            saValues[0] = names.ToArray();
            saValues[1] = values.ToArray();
            varValues.value = saValues;
            return true;
        }

        /// <summary>
        /// The Content-Type of the opened document, without its parameters unless bWithParameters.
        /// </summary>
        public virtual string GetContentType(bool bWithParameters)
        {
            string sContentType = GetOpenResponse().GetResponseHeaders().GetHeader("Content-Type");
            if (null == sContentType || bWithParameters)
            {
                return sContentType;
            }
            int nSemicolon = sContentType.IndexOf(';');
            return XPStringUtility.Trim((nSemicolon < 0) ? sContentType : sContentType.Substring(0, nSemicolon));
        }

        public virtual string GetCharSet()
        {
            return GetOpenResponse().GetCharset();
        }

        /// <summary>
        /// The file name of the opened document: the Content-Disposition file name, else the last
        /// part of the URL path, else "index" plus the extension of its MIME type.
        /// </summary>
        public virtual string GetSuggestedFileName()
        {
            if (null == m_spResponse)
            {
                return null;
            }
            string sDisposition = m_spResponse.GetResponseHeaders().GetHeaderAttribute("Content-Disposition", "filename");
            if (null != sDisposition && sDisposition.Length > 0)
            {
                return sDisposition.Trim('"');
            }
            string sPath = m_sURL;
            int nEnd = sPath.IndexOfAny(new char[] {'?', '#'});
            if (nEnd >= 0)
            {
                sPath = sPath.Substring(0, nEnd);
            }
            int nSchemeEnd = sPath.IndexOf("://");
            int nSlash = sPath.LastIndexOf('/');
            if (nSlash > nSchemeEnd + 2 && nSlash < sPath.Length - 1)
            {
                return sPath.Substring(nSlash + 1);
            }
            string sType = GetContentType(false);
            for (int i = 0; i < MIME_Mappings.Length; i++)
            {
                if (XPStringUtility.EqualsIgnoreCase(MIME_Mappings[i].sType, sType))
                {
                    return "index" + MIME_Mappings[i].sExtension;
                }
            }
            return "index.html";
        }

        /// <summary>
        /// Collects the Disallow paths of the records of the opened robots.txt that apply to every
        /// robot ("User-agent: *"). Returns false when no document is open.
        /// </summary>
        public virtual bool ParseRobotsTxt(XPArrayList pasExclusions)
        {
            if (null == m_spResponse)
            {
                return false;
            }
            string sBody = m_spResponse.GetBodyAsString();
            if (null == sBody)
            {
                return false;
            }
            bool bInAgents = false;
            bool bApplies = false;
            string[] lines = sBody.Split(new char[] {'\r', '\n'});
            for (int i = 0; i < lines.Length; i++)
            {
                string sLine = lines[i];
                int nComment = sLine.IndexOf('#');
                if (nComment >= 0)
                {
                    sLine = sLine.Substring(0, nComment);
                }
                int nColon = sLine.IndexOf(':');
                if (nColon < 0)
                {
                    continue;
                }
                string sField = XPStringUtility.Trim(sLine.Substring(0, nColon));
                string sValue = XPStringUtility.Trim(sLine.Substring(nColon + 1));
                if (XPStringUtility.EqualsIgnoreCase(sField, "User-agent"))
                {
                    // A User-agent line after rules starts a new record.
                    if (!bInAgents)
                    {
                        bApplies = false;
                    }
                    bInAgents = true;
                    if ("*".Equals(sValue))
                    {
                        bApplies = true;
                    }
                }
                else
                {
                    bInAgents = false;
                    if (bApplies && XPStringUtility.EqualsIgnoreCase(sField, "Disallow") && sValue.Length > 0)
                    {
                        pasExclusions.Add(sValue);
                    }
                }
            }
            return true;
        }
    }
}
