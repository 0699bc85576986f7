using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.xml.dom;
using com.dalrilia.server.impl.core;
using com.dalrilia.openlog;
namespace com.dalrilia.server.impl.migration
{
	/// <summary> This object contains several utility methods having to do with the manipulation of DOMs.
	/// </summary>
	public class PTDomHelper
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Migration, typeof(PTDomHelper));
		/// <summary> This method converts a DOM rooted at curNode into a string and returns the string.</summary>
		/// <param name="curNode">The node of the DOM to convert into a string.</param>
		/// <returns>It returns a string representing the specified DOM (rooted at curNode).</returns>
		public static XPStringBuilder ConvertDOMToString(XPNode curNode)
		{
			// A new builder is made for every node and appended into the caller's, so output is
			// assembled bottom-up through the recursion.
			XPStringBuilder outString = new XPStringBuilder();
			String strNodeName = curNode.GetNodeName();
			String strNodeValue = curNode.GetNodeValue();
			// Node kinds other than element, attribute, text, CDATA and document (comments,
			// processing instructions) fall through every branch and contribute nothing.
			if (curNode is XPElement)
			{
				// Add the opening tag
				outString.Append("<").Append(strNodeName);
				// now get and write out all the attributes without their close angle bracket
				// this will leave open all open tags unless we have no children
				XPNamedNodeMap childNodeMap = curNode.GetAttributes();
				// Each attribute is rendered by the XPAttr branch below, which supplies its own
				// leading space, giving for example <NAME a="1" b="2".
				int nNumNodes = childNodeMap.GetLength();
				for (int i = 0; i < nNumNodes; i++)
				{
					outString.Append(ConvertDOMToString(childNodeMap.Item(i)));
				}
				// An element with no children is written self-closed, so an empty element and one
				// holding only an empty text node serialize differently.
				if (curNode.HasChildNodes())
				{
					// Then we need to do all children in the order that they come
					// in the appropriate nodeMap
					outString.Append(">");
					XPNode child = curNode.GetFirstChild();
					while ((null != child))
					{
						outString.Append(ConvertDOMToString(child));
						child = child.GetNextSibling();
					}
					// And finally append the closing tag
					outString.Append("</").Append(strNodeName).Append(">");
				}
				else
				{
					// If this node hassn't already been closed by a child, then it
					// hasn't been closed in any other case, so close it now.
					outString.Append("/>");
				}
			}
			else if (curNode is XPAttr)
			{
				// Attribute values are escaped including the double quote, which keeps the value
				// from ending the quoted attribute early.
				outString.Append(" ").Append(strNodeName).Append("=\"").Append(OutputSafeXMLText(strNodeValue)).Append("\"");
			}
			else if (curNode is XPText)
			{
				outString.Append(OutputSafeXMLText(strNodeValue));
			}
			else if (curNode is XPCDATASection)
			{
				// CDATA content is escaped like ordinary text rather than wrapped in a CDATA
				// section, so the markers are not kept but the text reads back the same.
				outString.Append(OutputSafeXMLText(strNodeValue));
			}
			else if (curNode is XPDocument)
			{
				// We got passed the document node -- handle accordingly.
				XPNode child = curNode.GetFirstChild();
				// A document node has no tag of its own; only its children are written, and no XML
				// declaration is added here.
				while ((null != child))
				{
					outString.Append(ConvertDOMToString(child));
					child = child.GetNextSibling();
				}
			}
			return outString;
		}
		/// <summary> This method takes a String and transforms all forbidden characters (&amp;, &lt;, &gt;, and &quot;) to their textually safe counterparts (&amp;amp;, &amp;lt;, &amp;gt;, and &amp;quot;).
		/// 
		/// </summary>
		/// <param name="strToWrite">The string to convert
		/// </param>
		/// <returns>It returns an XPStringBuilder with the "safe" version of the passed in String.
		/// </returns>
		public static XPStringBuilder OutputSafeXMLText(String strToWrite)
		{
			XPStringBuilder outString = new XPStringBuilder();
			// A null input string throws here; callers must pass a non-null value, and an empty
			// string yields an empty builder.
			int nLength = strToWrite.Length;
			for (int i = 0; i < nLength; i++)
			{
				// Apostrophes are not in the switch and pass through unchanged, which holds only
				// because attribute values are always quoted with double quotes above.
				char c = System.Convert.ToChar(XPStringUtility.CharAt(strToWrite, i));
				switch (c)
				{
					
					// Example: a<b & "c" becomes a&lt;b &amp; &quot;c&quot;.
					case '&': 
						outString.Append("&amp;");
						break;
					
					case '<': 
						outString.Append("&lt;");
						break;
					
					case '>': 
						outString.Append("&gt;");
						break;
					
					case '\"': 
						outString.Append("&quot;");
						break;
					
					default: 
						outString.Append(c);
						break;
					
				}
			}
			return outString;
		}
		/// <summary>This method takes a parent node and an xPath to a specified node which is
		///  a descendant of the parent object, and returns the node specified by the xPath.
		/// </summary>
		/// <param name="xDEParent">The parent node of the node to find.
		/// </param>
		/// <param name="strXPath">The xpath which specifies the child node to find.
		/// </param>
		/// <returns>It returns the first node it finds that matches the specified xpath.
		/// </returns>
		public static XPNode GetChildNodeXPath(XPElement xDEParent, String strXPath)
		{
			// The path is consumed one segment per call; each recursion drops the segment before
			// the first slash.
			if (null == xDEParent)
			{
				logger.Warn("PTDomHelper.GetChildNodeXPath: NULL parent node passed in.");
				return null;
			}
			String strNodeName = "";
			String strChildXPath = "";
			// Example: for A/B/@id the first call looks up A with remainder B/@id, then B, then
			// attribute id.
			int nSlash = XPStringUtility.IndexOf(strXPath, '/');
			if (0 <= nSlash)
			{
				strNodeName = XPStringUtility.Substring(strXPath, 0, nSlash);
				strChildXPath = XPStringUtility.Substring(strXPath, nSlash + 1);
			}
			else
			{
				// No more slashes.
				strNodeName = strXPath;
			}
			// We now have the node name for this iteration
			if (!strNodeName.Equals(""))
			{
				// An attribute segment ends the walk at once; any segments after it are ignored.
				if ('@' == XPStringUtility.CharAt(strNodeName, 0))
				{
					// We're looking for an attribute, so do that
					// the xpath should have a single attribute at the end only
					String strAttrName = XPStringUtility.Substring(strNodeName, 1);
					return (xDEParent.GetAttributeNode(strAttrName));
				}
				else
				{
					// otherwise, we treat this as a node name
					String strNewNode = strNodeName;
					// GetElementsByTagName searches all descendants, not only direct children, so
					// the first match may lie deeper than one level.
					XPNodeList matchList = xDEParent.GetElementsByTagName(strNewNode);
					if (0 >= matchList.GetLength())
					{
						// no children matched, return
						return null;
					}
					else
					{
						XPNode matchingChild = matchList.Item(0);
						// And figure out what we need to do next
						if (strChildXPath.Equals(""))
						{
							return matchingChild;
						}
						else
						{
							// The cast assumes the tag match is an element, which holds for any
							// node returned by a tag-name search.
							return GetChildNodeXPath((XPElement) matchingChild, strChildXPath);
						}
					}
				}
			}
			// An empty segment, as with an empty path or a trailing slash, returns the parent
			// itself.
			return xDEParent;
		}
		/// <summary>This method returns the value of the Child stored at the end of the specified xpath.
		/// </summary>
		/// <param name="xDEParent">The node who is the parent of the child whose value is to be returned.
		/// </param>
		/// <param name="strXPath">The xpath to the child whose value is to be returned.
		/// </param>
		/// <returns>a String representing the value of the child at the end of the specified xpath from the specified parent.
		/// </returns>
		public static String GetChildValueXPath(XPElement xDEParent, String strXPath)
		{
			// A path that matches nothing yields null here, after a warning logged by
			// GetNodeValue.
			return GetNodeValue(GetChildNodeXPath(xDEParent, strXPath));
		}
		/// <summary>This method returns the value of the passed in node as a String.
		/// </summary>
		/// <param name="xDNInput">The node whose value is to be returned.
		/// </param>
		/// <returns>a String representing the value of the specified node.
		/// </returns>
		public static String GetNodeValue(XPNode xDNInput)
		{
			if (null == xDNInput)
			{
				logger.Warn("PTDomHelper.GetNodeValue(): Null Node passed in.");
				return null;
			}
			if (xDNInput is XPElement)
			{
				// Only the first child's value is returned, so an element whose text is split
				// across several nodes or starts with a child element gives a partial or null
				// result.
				XPNode textNode = xDNInput.GetFirstChild();
				if (null == textNode)
				{
					// An element with no children reads as the empty string, which differs from
					// the null returned for a missing node.
					return "";
				}
				else
				{
					return textNode.GetNodeValue();
				}
			}
			else if (xDNInput is XPAttr)
			{
				return ((XPAttr) xDNInput).GetValue();
			}
			else
			{
				return xDNInput.GetNodeValue();
			}
		}
		/// <summary>This method sets an attribute value on an element.
		/// </summary>
		/// <param name="xDEParent">The node (already in the DOM) to set the attribute on.
		/// </param>
		/// <param name="strAttrName">The name of the attribute to set.
		/// </param>
		/// <param name="strValue">The value of the specified attribute.
		/// </param>
		/// <returns>the attribute node (in the DOM).
		/// </returns>
		public static XPNode SetAttribute(XPElement xDEParent, String strAttrName, String strValue)
		{
			if (null == xDEParent)
			{
				logger.Warn("PTDomHelper.SetAttribute: Null Node passed in.");
				return null;
			}
			xDEParent.SetAttribute(strAttrName, strValue);
			// The node is fetched back by path so the caller gets the live attribute held in the
			// DOM.
			return GetChildNodeXPath(xDEParent, "@" + strAttrName);
		}
		/// <summary>This method sets a child element value on a parent element.  It does this by adding the child element to the parent
		/// </summary>
		/// <param name="xDEParent">The node (already in the DOM) to add the child to.
		/// </param>
		/// <param name="strElementName">The name of the child element to add.
		/// </param>
		/// <returns>the newly created element (in the DOM), or null if there was an error.  The
		///          programmer is expected to add a text node to the newly created element, but need not add a child element
		///          because the method implicitly places the element in the specified node.</returns>
		public static XPElement AddChildElement(XPElement xDEParent, String strElementName)
		{
			if (null == xDEParent)
			{
				logger.Warn("PTDomHelper.AddChildElement: Null node passed in.");
				return null;
			}
			XPDocument parentDoc = xDEParent.GetOwnerDocument();
			// The element is created from the parent's own document so it can be appended without
			// importing it.
			XPElement newChild = (XPElement) parentDoc.CreateElement(strElementName);
			newChild = (XPElement) xDEParent.AppendChild(newChild);
			return newChild;
		}
		/// <summary>This method takes a String, checks to see if it is empty (deep trim), and if not then
		/// it inserts it as a new text node in the passed in element.
		/// 
		/// </summary>
		/// 
		/// <param name="xDEParent">The element node to which to add (append) the text node.
		/// Returns null if xDEParent is null.
		/// </param>
		/// <param name="strValue">The value of the text node to insert into the element.
		/// </param>
		/// <returns>The newly added text node (in the DOM), or null if there
		/// was an error.  The Programmer need not use the returned object,
		/// because the operation is implicit in calling this method.
		/// </returns>
		public static XPNode SetTEXTSection(XPElement xDEParent, String strValue)
		{
			if (null == xDEParent)
			{
				logger.Warn("PTDomHelper.HasAttributeValue: Null element passed in.");
				return null;
			}
			String strWorkingValue = strValue;
			// Trimming is used only to test for blank input; the untrimmed value is what gets
			// stored.
			strWorkingValue = XPStringUtility.Trim(strWorkingValue);
			// Blank input leaves any existing text in place and returns null.
			if (strWorkingValue.Equals(""))
			{
				// no actual string to add
				return null;
			}
			// Old text children are removed first so the element ends up with exactly one text
			// node, which GetNodeValue reads as its first child.
			RemoveAllCharacterSections(xDEParent);
			XPDocument xNewDoc = xDEParent.GetOwnerDocument();
			XPText newTEXT = xNewDoc.CreateTextNode(strValue);
			XPNode outNode = xDEParent.AppendChild(newTEXT);
			return outNode;
		}
		/// <summary> This method removes all text nodes directly beneath the passed in element.
		/// 
		/// </summary>
		/// <param name="xDEParent">The node whose text children to remove.
		/// </param>
		private static void RemoveAllCharacterSections(XPElement xDEParent)
		{
			if (xDEParent.HasChildNodes())
			{
				XPNodeList allKids = xDEParent.GetChildNodes();
				// Walking backwards keeps the indexes of unvisited children valid while earlier
				// ones are removed from the live list.
				for (int i = allKids.GetLength() - 1; 0 <= i; i--)
				{
					XPNode kid = allKids.Item(i);
					if (kid is XPText)
					{
						xDEParent.RemoveChild(kid);
					}
				}
			}
		}
	}
}
