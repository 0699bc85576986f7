using System;
using System.Resources;
using System.Runtime.CompilerServices;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.portlet.transformers {
	public class MarkupTagIdentifier : PTBase
	{
		public sealed class TAG
		{
			// the tag is unknown, or it isn't important
			public const int UNKNOWN = 0;
			// the tag will be transformed as generic XHTML/HTML
			public const int XHTML = 1;
			// the tag will be transformed as a script tag
			public const int SCRIPT = 2;
			// the tag is a Dalrilia UI custom tag [pt:*]
			public const int PT_XML = 4;
			// the tag is an A anchor tag
			public const int ANCHOR = 5;
			public const int TITLE = 6;
			public const int BOLD = 7;
			public const int H1 = 8;
			public const int H2 = 9;
			public const int H3 = 10;
			public const int H4 = 11;
			public const int H5 = 12;
			public const int H6 = 13;
			public const int SELECT = 14;
			public const int STYLE = 15;
			public const int FORM = 16;
			public const int HEAD = 17;
			public const int HTML = 18;
		}


		public sealed class ATTRIBUTE
		{
			// current attribute is unknown or just doesn't matter
			public const int UNKNOWN = 0;
			// current attribute has no particular significance
			public const int OTHER = 1;
			// the attribute contains a URL
			public const int URL = 2;
			// the attribute contains a base URL
			public const int BASE_URL = 3;
			// the attribute defines a meta-content
			public const int META_CONTENT = 4;
			// the attribute contains a commma delimited list of URLs
			public const int URL_LIST_COMMA = 5;
			// the attribute contains a space delimited list of URLs
			public const int URL_LIST_SPACE = 6;
			// the attribute is an external scripting event
			public const int EVENT = 7;
			// the attribute is a Dalrilia UI custom attribute [fixurl]
			public const int PT_FIXURL = 8;
			// the attribute is a Dalrilia UI custom attribute
			public const int PT_TOKEN = 9;
			// the attribute is a Dalrilia UI custom attribute
			public const int PT_URL = 10;
			// the attribute is a namespace declaration
			public const int XMLNS = 11;
			// the attribute is a tag name defn
			public const int A_NAME = 12;
			// the attribute is a meta name
			public const int META_NAME = 13;
			// the attribute contains a MM resource URL
			public const int RESOURCE_URL = 14;
			// the attribute contains the form submit javascript or URL
			public const int ONSUBMIT = 15;
			// the attribute is the special http-equiv:REFREH attribute in a META tag
			public const int REFRESH_URL = 16;
		}

		public sealed class NAME_TYPE
		{
			// we're not in a name
			public const int NONE = 0;
			// we're in a tag name
			public const int TAG = 1;
			// we're in a close tag name
			public const int CLOSE_TAG = 2;
			// we're in an attribute name
			public const int ATTRIBUTE = 3;
		}


		/// <summary>
		/// FoundIt matches these prefixes with StartsWith, so any prefix that starts with "pt" or
		/// "xmlns" is accepted, not only the exact word.
		/// </summary>
		private const string c_lpctstrXMLNS = "xmlns";
		private const string c_lpctstrPTPrefix = "pt";
		private const string c_lpctstrPTUINamespace = "http://www.dalrilia.com/xmlschemas/ptui/";

		// a name with an xmlns prefix or with a prefix that is not recognized
		private const int c_iNamespacePrefix = 5;
		private const int c_iErrorGeneric = -2147467259;

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Transformers, typeof(MarkupTagIdentifier));
		
		/// <summary>
		/// Element 0 is the tag name and the rest are attribute names. BeginValue treats an empty
		/// tag name as "any tag", and only g_events uses that.
		/// </summary>
		private static readonly string[] g_tag0 = new string[]{  "a", "href" };
		private static readonly string[] g_tag32 = new string[]{  "a", "name" };
		private static readonly string[] g_tag1 = new string[]{  "area", "href" };
		private static readonly string[] g_tag2 = new string[]{  "applet", "codebase" };
		private static readonly string[] g_tag26 = new string[]{  "applet", "archive", "code", "object" };
		private static readonly string[] g_tag33 = new string[]{  "b" };
		private static readonly string[] g_tag3 = new string[]{  "base", "href" };
		private static readonly string[] g_tag28 = new string[]{  "embed", "codebase", "pluginspage", "src" };
		private static readonly string[] g_tag29 = new string[]{  "embed", "archive", "cabinets", "code", "object" };
		private static readonly string[] g_tagForm = new string[]{  "form", "action" };
		private static readonly string[] g_tag5 = new string[]{  "frame", "src" };
		private static readonly string[] g_tagH1 = new string[]{  "h1" };
		private static readonly string[] g_tagH2 = new string[]{  "h2" };
		private static readonly string[] g_tagH3 = new string[]{  "h3" };
		private static readonly string[] g_tagH4 = new string[]{  "h4" };
		private static readonly string[] g_tagH5 = new string[]{  "h5" };
		private static readonly string[] g_tagH6 = new string[]{  "h6" };
		private static readonly string[] g_tagHead = new string[]{  "head" };
		private static readonly string[] g_tagHtml = new string[]{  "html" };
		private static readonly string[] g_tag6 = new string[]{  "iframe", "src" };
		private static readonly string[] g_tag7 = new string[]{  "img", "src", "longdesc", "lowsrc", "usemap" };
		private static readonly string[] g_tag8 = new string[]{  "image", "src" };
		private static readonly string[] g_tag9 = new string[]{  "input", "src", "usemap" };
		private static readonly string[] g_tag10 = new string[]{  "layer", "background", "src" };
		private static readonly string[] g_tag11 = new string[]{  "link", "href" };
		private static readonly string[] g_tag12 = new string[]{  "meta", "content" };
		private static readonly string[] g_tag31 = new string[]{  "meta", "http-equiv", "name" };
		private static readonly string[] g_tag13 = new string[]{  "object", "codebase", "usemap" };
		private static readonly string[] g_tag27 = new string[]{  "object", "archive", "classid", "data" };
		private static readonly string[] g_tag14 = new string[]{  "param", "value" };
		private static readonly string[] g_tag15 = new string[]{  "script", "src" };
		private static readonly string[] g_tag34 = new string[]{  "select" };
		private static readonly string[] g_tagStyle = new string[]{  "style" };
		private static readonly string[] g_tag16 = new string[]{  "table", "background" };
		private static readonly string[] g_tag17 = new string[]{  "td", "background" };
		private static readonly string[] g_tag30 = new string[]{  "title" };
		private static readonly string[] g_tag18 = new string[]{  "tr", "background" };
		private static readonly string[] g_tag19 = new string[]{  "transformer", "fixurl" };
		private static readonly string[] g_tag19a = new string[]{  "common.transformer", "fixurl" };
		private static readonly string[] g_tag20 = new string[]{  "namespace", "token" };
		private static readonly string[] g_tag20a = new string[]{  "common.namespace", "token" };
		private static readonly string[] g_tag21 = new string[]{  "url", "href" };
		private static readonly string[] g_tag21a = new string[]{  "common.url", "href" };
		private static readonly string[] g_tag22 = new string[]{  "body", "onload", "onunload" };
		private static readonly string[] g_tag23 = new string[]{  "frameset", "onload", "onunload" };
		private static readonly string[] g_tagOnReset = new string[]{  "form", "onreset" };
		private static readonly string[] g_tagOnSubmit = new string[]{  "form", "onsubmit" };
		private static readonly string[] g_tag25 = new string[]{  "img", "onabort", "onerror", "onload" };
	 
		/// <summary>
		/// The leading empty string is the wildcard tag name, so these event attributes match on
		/// every tag.
		/// </summary>
		private static readonly string[] g_events = new string[]{  "", "onblur", "onchange", "onclick", "ondblclick", "onfocus", "onkeydown", "onkeypress", "onkeyup", "onmousedown", "onmousemove", "onmouseout", "onmouseover", "onmouseup", "onselect" };
	 
		// this array holds all the attributes and it will be used to guide decisions
		// about the tag and the attribute we find.
		private static readonly MarkupTag[] g_arrTags = new MarkupTag[] {
			new MarkupTag(g_tag0, ATTRIBUTE.REFRESH_URL, TAG.ANCHOR),
			new MarkupTag(g_tag32, ATTRIBUTE.A_NAME, TAG.ANCHOR),

			new MarkupTag(g_tag1, ATTRIBUTE.REFRESH_URL, TAG.XHTML),

			new MarkupTag(g_tag2, ATTRIBUTE.RESOURCE_URL, TAG.XHTML),

			new MarkupTag(g_tag3, ATTRIBUTE.BASE_URL, TAG.XHTML),

			new MarkupTag(g_tagForm, ATTRIBUTE.URL, TAG.FORM),

			new MarkupTag(g_tag5, ATTRIBUTE.URL, TAG.XHTML),

			new MarkupTag(g_tag6, ATTRIBUTE.URL, TAG.XHTML),

			new MarkupTag(g_tag7, ATTRIBUTE.RESOURCE_URL, TAG.XHTML),
			new MarkupTag(g_tag8, ATTRIBUTE.RESOURCE_URL, TAG.XHTML),

			new MarkupTag(g_tag9, ATTRIBUTE.RESOURCE_URL, TAG.XHTML),
  
			new MarkupTag(g_tag10, ATTRIBUTE.URL, TAG.XHTML),

			new MarkupTag(g_tag11, ATTRIBUTE.URL, TAG.XHTML),

			new MarkupTag(g_tag12, ATTRIBUTE.META_CONTENT, TAG.XHTML),
			new MarkupTag(g_tag31, ATTRIBUTE.META_NAME, TAG.XHTML),
			
			new MarkupTag(g_tag13, ATTRIBUTE.RESOURCE_URL, TAG.XHTML),

			new MarkupTag(g_tag14, ATTRIBUTE.URL_LIST_COMMA, TAG.XHTML),

			new MarkupTag(g_tag15, ATTRIBUTE.RESOURCE_URL, TAG.SCRIPT),
		
			new MarkupTag(g_tag16, ATTRIBUTE.RESOURCE_URL, TAG.XHTML),

			new MarkupTag(g_tag17, ATTRIBUTE.RESOURCE_URL, TAG.XHTML),

			new MarkupTag(g_tag18, ATTRIBUTE.RESOURCE_URL, TAG.XHTML),

			new MarkupTag(g_tag19, ATTRIBUTE.PT_FIXURL, TAG.UNKNOWN),
			new MarkupTag(g_tag19a, ATTRIBUTE.PT_FIXURL, TAG.UNKNOWN),

			new MarkupTag(g_tag20, ATTRIBUTE.PT_TOKEN, TAG.UNKNOWN),
			new MarkupTag(g_tag20a, ATTRIBUTE.PT_TOKEN, TAG.UNKNOWN),
		
			new MarkupTag(g_tag21, ATTRIBUTE.PT_URL, TAG.UNKNOWN),
			new MarkupTag(g_tag21a, ATTRIBUTE.PT_URL, TAG.UNKNOWN),

			new MarkupTag(g_tag22, ATTRIBUTE.EVENT, TAG.XHTML),

			new MarkupTag(g_tag23, ATTRIBUTE.EVENT, TAG.XHTML),

	        new MarkupTag(g_tagOnSubmit, ATTRIBUTE.ONSUBMIT, TAG.XHTML),

			new MarkupTag(g_tagOnReset, ATTRIBUTE.EVENT, TAG.XHTML),

			new MarkupTag(g_tag25, ATTRIBUTE.EVENT, TAG.XHTML),
			new MarkupTag(g_tag26, ATTRIBUTE.URL_LIST_COMMA, TAG.XHTML),
			new MarkupTag(g_tag27, ATTRIBUTE.URL_LIST_SPACE, TAG.XHTML),

			new MarkupTag(g_tag28, ATTRIBUTE.RESOURCE_URL, TAG.XHTML),
			new MarkupTag(g_tag29, ATTRIBUTE.URL_LIST_COMMA, TAG.XHTML),

			new MarkupTag(g_tag30, ATTRIBUTE.UNKNOWN, TAG.TITLE),

			new MarkupTag(g_tag33, ATTRIBUTE.UNKNOWN, TAG.BOLD),

	  		new MarkupTag(g_tag34, ATTRIBUTE.UNKNOWN, TAG.SELECT),

			new MarkupTag(g_tagH1, ATTRIBUTE.UNKNOWN, TAG.H1),
			new MarkupTag(g_tagH2, ATTRIBUTE.UNKNOWN, TAG.H2),
			new MarkupTag(g_tagH3, ATTRIBUTE.UNKNOWN, TAG.H3),
			new MarkupTag(g_tagH4, ATTRIBUTE.UNKNOWN, TAG.H4),
			new MarkupTag(g_tagH5, ATTRIBUTE.UNKNOWN, TAG.H5),
			new MarkupTag(g_tagH6, ATTRIBUTE.UNKNOWN, TAG.H6),
	 
			new MarkupTag(g_tagStyle, ATTRIBUTE.UNKNOWN, TAG.STYLE),

			new MarkupTag(g_tagHead, ATTRIBUTE.UNKNOWN, TAG.HEAD),

			new MarkupTag(g_tagHtml, ATTRIBUTE.UNKNOWN, TAG.HTML),

			// ALWAYS KEEP THIS LAST!  It's for events that can apply
			// to any tag, but only occur as singletons!
			new MarkupTag(g_events, ATTRIBUTE.EVENT, TAG.XHTML)
		};
	
		// this contains the markup tag being parsed
		private int m_iStart;
		// these are the different types of things we found
		private int m_typeName = NAME_TYPE.NONE;
		private int m_typeAttrib = ATTRIBUTE.UNKNOWN;
		private int m_typeTag = TAG.UNKNOWN;
		// the flag is set if it is an endtag  e.g. </xml>
		private bool m_bIsClose = false;
		private string m_sTagName = "";
		private string m_sLastAttribute;
		
		// this is passed back to our client
		private XPArrayList m_arAttributes;

		private bool m_bNeedsXMLNS;
		private bool m_bFoundPTNamespace;
		private string m_sIt;
		private String m_sMainBuffer;
		public MarkupTagIdentifier(String sMainBuffer)
		{
			m_sMainBuffer = sMainBuffer;
			m_arAttributes = new XPArrayList();
			m_bNeedsXMLNS = false;
			m_bFoundPTNamespace = false;
			Reset();
		}
	
		private void Reset()
		{
			Reset(null, -1);
		}

		/// <summary>
		/// Clears per-tag state. If the previous open tag used a pt: name and no xmlns:pt
		/// declaration with the exact PTUI namespace was seen, it throws, quoting up to 30
		/// characters of the buffer from the given position.
		/// </summary>
		private void Reset(String _strContext, int _nBeginContext)
		{
			m_iStart = 0;
			m_typeName = NAME_TYPE.NONE;
			m_typeAttrib = ATTRIBUTE.UNKNOWN;
			m_typeTag = TAG.UNKNOWN;
			m_bIsClose = false;
			m_sTagName = "";
			m_arAttributes.Clear();

			// m_bFoundPTNamespace is never cleared, so one correct declaration anywhere earlier in
			// the buffer satisfies every later pt tag.
			if (m_bNeedsXMLNS && (!m_bFoundPTNamespace))
			{
				if (_strContext != null)
				{
					// Clamps the excerpt window, e.g. a begin of 100 in an 110-char buffer gives
					// characters 100 to 110 instead of 100 to 130.
					if (_nBeginContext < 0) _nBeginContext = 0;
					int _nEndContext = _nBeginContext + 30;
					if (_nEndContext > _strContext.Length)
						_nEndContext = _strContext.Length;
					String sTag = XPStringUtility.Substring(_strContext, _nBeginContext, _nEndContext);
					ThrowException("Error in MarkupTagIdentifier.Reset, undefined namespace prefix 'pt'.  Add xmlns:pt='http://www.dalrilia.com/xmlschemas/ptui/' to the XML tag near here [" + sTag + "]", c_iErrorGeneric);
				}
				else
				{
					ThrowException("Error in MarkupTagIdentifier.Reset, undefined namespace prefix 'pt'.  Add xmlns:pt='http://www.dalrilia.com/xmlschemas/ptui/' to this XML tag.", c_iErrorGeneric);
				}
			}
		}

		/// <summary>
		/// Calls that arrive while a name is still open are ignored; Close or CloseSingleton must
		/// end the name first.
		/// </summary>
		public virtual void InTagName(int iPos) {
			if (NAME_TYPE.NONE == m_typeName) {
				// iPos - 1 aims the error excerpt at the character before the name, which is
				// normally the '<'.
				Reset(m_sMainBuffer, iPos - 1);
				m_iStart = iPos;
				m_typeName = NAME_TYPE.TAG;
			}
		}
		public virtual void InCloseTagName(int iPos) {
			if (NAME_TYPE.NONE == m_typeName) {
				Reset();
				// The +1 skips one character before the close tag name, so the stored name starts
				// after it.
				m_iStart = iPos + 1;
				m_typeName = NAME_TYPE.CLOSE_TAG;
				m_bIsClose = true;
			}
		}
		public virtual void InAttributeName(int iPos) {
			if (NAME_TYPE.NONE == m_typeName) {
				m_iStart = iPos;
				m_typeName = NAME_TYPE.ATTRIBUTE;
				m_typeAttrib = ATTRIBUTE.UNKNOWN;
			}
		}
		/// <summary>
		/// The attribute type is resolved once per value. The first matching row in g_arrTags wins,
		/// so the table order decides the result when a tag and attribute appear in more than one
		/// row.
		/// </summary>
		public virtual int BeginValue(int iPos) {
			m_iStart = iPos;

			if (ATTRIBUTE.UNKNOWN == m_typeAttrib){
				// look through our list of tags and attributes to see if this is an important attribute
				for (int i = 0; i < g_arrTags.Length; ++i){
					String sTagName = g_arrTags[i].pAttributes[0];
	  
					// Matching uses the lowercased tag and attribute names that FoundName and
					// FoundAttribute store.
					if ((sTagName == null) || (sTagName.Length == 0) || (0 == XPStringUtility.Compare(m_sTagName, sTagName))){
						for (int j = 1; j < g_arrTags[i].pAttributes.Length; ++j){
							if (0 == XPStringUtility.Compare(m_sLastAttribute, g_arrTags[i].pAttributes[j])){
								m_typeAttrib = g_arrTags[i].lType;
								return m_typeAttrib;
							}
						}
					}
				}
				// if we didn't find anything then just mark this as OTHER, we don't really care
				m_typeAttrib = ATTRIBUTE.OTHER;
			}
			return m_typeAttrib;
		}
		/// <summary>
		/// For an xmlns attribute the value only decides whether the pt namespace was declared.
		/// Otherwise the value goes into the last collected attribute triple, but only when a
		/// triple exists.
		/// </summary>
		public virtual int EndValue(int iPos) {
			if (ATTRIBUTE.XMLNS == m_typeAttrib) {
				String sValue = XPStringUtility.Substring(m_sMainBuffer, m_iStart, iPos);

				logger.Debug("found namespace declaration {0}={1}", m_sLastAttribute, sValue);

				bool bPrefix = (0 == XPStringUtility.Compare(m_sLastAttribute, c_lpctstrPTPrefix));

				// Both the prefix "pt" and the exact URI are needed. The value is compared as
				// written, so a trailing space or a missing final slash does not count.
				if (0 == XPStringUtility.Compare(sValue, c_lpctstrPTUINamespace)) {
					if (bPrefix) {
						m_bFoundPTNamespace = true;
					} else {
						logger.Warn("you are required to use the namespace prefix '{0}' for the namespace '{1}'", c_lpctstrPTPrefix, c_lpctstrPTUINamespace);
					}
				} else {
					if (bPrefix) {
						logger.Warn("expected '{0}' instead of '{1}', namespace prefix '{2}' will be ignored", c_lpctstrPTUINamespace, sValue, c_lpctstrPTPrefix);
					}
				}
			} else {
				int iAttr = m_arAttributes.GetSize();
				if (iAttr > 0) {
					object[] arAttr = (object[])m_arAttributes.GetElement(iAttr - 1);
					arAttr[2] = XPStringUtility.Substring(m_sMainBuffer, m_iStart, iPos);
				}
			}

			return m_typeAttrib;
		}
		public virtual int GetTagType() {
			return m_typeTag;
		}
		public virtual bool IsClose() {
			return m_bIsClose;
		}
		public virtual PTXMLTag GetPTXML() {
			return new PTXMLTag(m_arAttributes);
		}
  
		/// <summary>
		/// Ends the current name and hands it to the right handler by the kind of name that was
		/// open. A call with no name open only resets m_typeName.
		/// </summary>
		public virtual void Close(int iPos) {
			switch (m_typeName) {
				case NAME_TYPE.TAG:
					FoundName("tag", iPos);
					break;
		
				case NAME_TYPE.CLOSE_TAG:
					FoundName("close tag", iPos);
					break;
		
				case NAME_TYPE.ATTRIBUTE:
					FoundAttribute(iPos);
					break;
		
				default:
					break;
			}

			m_typeName = NAME_TYPE.NONE;
		}
  
		/// <summary>
		/// Always appends a terminator triple whose kind is CLOSE_TAG, even for non-pt tags, so
		/// consumers can tell where a self-closing tag ends.
		/// </summary>
		public virtual void CloseSingleton(int iPos) {
			switch (m_typeName) {
				case NAME_TYPE.TAG:
					FoundName("singleton tag", iPos);
					break;
		
				case NAME_TYPE.CLOSE_TAG:
					FoundName("invalid tag", iPos);
					break;
			}

			object[] arAttr = new object[3];
			arAttr[0] = NAME_TYPE.CLOSE_TAG;
			m_arAttributes.Add(arAttr);
			logger.Debug("tag: this tag is a singleton");
			m_typeName = NAME_TYPE.NONE;
			m_typeAttrib = ATTRIBUTE.UNKNOWN;
		}

		private void FoundName(String sType, int iEnd) {
			int _iType = this.FoundIt(sType, iEnd);
			m_sTagName = this.m_sIt;

			// Only pt-prefixed tags record their name in the attribute list. The name is kept in
			// its original case, before it is lowercased below.
			if (_iType == NAME_TYPE.ATTRIBUTE) {
				object[] arAttr = new object[3];
				arAttr[1] = m_sTagName;
				arAttr[0] = m_typeName == NAME_TYPE.CLOSE_TAG ? NAME_TYPE.CLOSE_TAG : NAME_TYPE.TAG;
				m_arAttributes.Add(arAttr);
			}

	 		m_sTagName = XPStringUtility.ToLowerCase(m_sTagName);

			if (NAME_TYPE.ATTRIBUTE == _iType){
				//	this is a generic XML tag
				this.m_typeTag = TAG.PT_XML;
				// Only opening pt tags demand the namespace. The check runs at the next Reset,
				// which happens on the next opening tag.
				m_bNeedsXMLNS = m_typeName == NAME_TYPE.TAG;

				// pt tags are matched only against the UNKNOWN-typed rows such as transformer or
				// url. On a match the type becomes UNKNOWN, not PT_XML.
				for (int i = 0; i < g_arrTags.Length; ++i){
					int iTagType    = g_arrTags[i].lTagType;
					if (iTagType == TAG.UNKNOWN)
					{
						String sTagName = g_arrTags[i].pAttributes[0];
						if (0 == XPStringUtility.Compare(m_sTagName, sTagName))
						{
							m_typeTag = iTagType;
							break;
						}
					}
				}
			}else{
				//	this is an XML, script, or xhtml tag
				this.m_typeTag = TAG.XHTML;
				//	determine which tag type it is
				for (int i = 0; i < g_arrTags.Length; ++i){
					int iTagType    = g_arrTags[i].lTagType;
					// Rows typed XHTML carry no tag-specific type, so they are skipped, and the
					// tag keeps the XHTML default.
					if ((iTagType != TAG.UNKNOWN) && (iTagType != TAG.XHTML)){
						String sTagName = g_arrTags[i].pAttributes[0];
						if (0 == XPStringUtility.Compare(m_sTagName, sTagName)){
							m_typeTag = iTagType;
							break;
						}
					}
				}
			}
		}
		private void FoundAttribute(int iEnd) {
			int _iType = this.FoundIt("attribute", iEnd);
			m_sLastAttribute = this.m_sIt;

			// Both xmlns: names and unrecognised prefixes come here. Their value is then read only
			// for the namespace check and is never collected.
			if (_iType == c_iNamespacePrefix) {
				//  this is an XML namespace tag - put the attribute name in the 1st portion 
				//  we'll wait until we get the value later
				m_typeAttrib = ATTRIBUTE.XMLNS;
			} else {
				m_typeAttrib = ATTRIBUTE.UNKNOWN;

				//	the last attribute was found, so if the current tag is XML
				//	then add the attribute name 
				if (TAG.PT_XML == m_typeTag) {
					object[] arAttr = new object[3];
					arAttr[1] = m_sLastAttribute;
					arAttr[0] = _iType;
					//	the value hasn't been found yet, so make sure it is empty
					arAttr[2] = "";
					m_arAttributes.Add(arAttr);
				}

				// now make sure it's lowercase
				m_sLastAttribute = XPStringUtility.ToLowerCase(m_sLastAttribute);
			}
		}
  
		/// <summary>
		/// The prefix is tested against the whole name, so "ptx:a" also counts as pt. The returned
		/// m_sIt is the part after the first ':'.
		/// </summary>
		private int FoundIt(String sType, int iEnd) {
			//	get the value of this name from the buffer
			m_sIt = XPStringUtility.Substring(m_sMainBuffer, m_iStart, iEnd);

			// PT_XML (4) doubles as the "no prefix" result here; callers only test for ATTRIBUTE
			// (3) and c_iNamespacePrefix (5).
			int _iType = TAG.PT_XML;

			//	does the tag have a prefix?
			int iPrefix = XPStringUtility.IndexOf(m_sIt, ':');
			if (-1 != iPrefix) {
				if (XPStringUtility.StartsWith(m_sIt, c_lpctstrPTPrefix)) {
					_iType = NAME_TYPE.ATTRIBUTE;
				} else if (XPStringUtility.StartsWith(m_sIt, c_lpctstrXMLNS)) {
					_iType = c_iNamespacePrefix;
				} else {
					logger.Info("unrecognized namespace prefix '{0}' will be ignored", m_sIt);
					_iType = c_iNamespacePrefix;
				}
				// get the value of this name without the prefix
				m_sIt = XPStringUtility.Substring(m_sIt, iPrefix + 1);
			} else {
				if (0 == XPStringUtility.Compare(m_sIt, c_lpctstrXMLNS)) {
					logger.Info("default namespace declarations (xmlns='uri') are not supported and will be ignored, you must declare a namespace prefix (xmlns:pt='uri')");
				}
			}

			if (logger.IsDebugEnabled()) {
				logger.Debug("tag: found {0}: '{1}' type={2}", sType, m_sIt,
					com.dalrilia.openfoundation.util.XPConvert.ToString(_iType));
			}
			return _iType;
		}
	}
}
