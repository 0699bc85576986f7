using System;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.xml.dom;

namespace com.dalrilia.openlog.impl.util
{
	/// <summary>
	/// Static helpers for the logging configuration XML: finding elements, writing a document as
	/// indented text, and reading element text and true/false attributes.
	/// </summary>
	public class XMLUtils
	{

		public static IXPList FindAllElements(string strElementName, XPElement rootElement)
		{

			// The 100 is only a starting capacity; the list grows past it.
			IXPList list = new XPArrayList(100);
			list = FindAllElementsRecursively(strElementName, rootElement, list);

			return list;
		}

		// This function performs a preorder search of the tree, starting at the given element, looking for 
		// all child elements of the specified name.  It will not search deeper into the tree once it finds
		// an element with the specified name.
		// Note that the list is passed in as an argument.
		private static IXPList FindAllElementsRecursively(string strElementName, XPElement element, IXPList list)
		{
			// If the current element is of the right type, add it to the list and do not search below it.

			string strCurElementName = element.GetNodeName();

			// Names match ignoring case. A matching element is added and its own subtree is not
			// searched, so nested elements of the same name under a match are never returned.
			if (XPStringUtility.EqualsIgnoreCase(strCurElementName, strElementName))
			{
				((IXPCollection) list).Add(element);
			}
			else
			{
				// Otherwise, find the first of the element's immediate child nodes that is an element
				// and call this function on it; that call also covers the later siblings.

				XPNodeList nl = element.GetChildNodes();

				for (int i = 0; i < nl.GetLength(); i++)
				{
					XPNode child = nl.Item(i);

					if (child is XPElement)
					{
						XPElement childElement = (XPElement) child;

						list = FindAllElementsRecursively(strElementName, childElement, list);
						break;
					}
				}
			}

			// Now we call this function on the next element sibling; that call covers the siblings after it.

			XPNode next = element.GetNextSibling();

			while (next != null)
			{
				if (next is XPElement)
				{
					XPElement child = (XPElement) next;
					list = FindAllElementsRecursively(strElementName, child, list);
					break;
				}

				next = next.GetNextSibling();
			}

			return list;

		}

		// This function writes the specified xml document to the given filename.

		public static void WriteDocumentToFile(string strFileName, XPDocument xmlDocument)
		{
			XPFile file = new XPFile(strFileName);
			XPOutputStreamWriter writer = null;

			// For a new file the parent directory is created first, so that CreateText has a
			// directory to write into.
			if (!file.Exists())
			{
				XPDirectory dir = file.GetParent();
				if (!dir.Exists()) dir.Create();
				writer = file.CreateText();
			}
			else
			{
				// No append on this one.

				bool append = false;
				// An existing file is truncated and rewritten, never appended to.
				XPFileOutputStream fos = new XPFileOutputStream(strFileName, append);
				writer = new XPOutputStreamWriter(fos);
			}

			if (null == writer)
			{
				Exception e = new Exception("Unable to open file " + strFileName + " for writing");
				LogLogger.printStackTrace(TraceLevels.ERROR, e);
				return;
			}

			// WriteDocumentToStream closes the writer, so the writer opened here must not be used
			// after this call.
			WriteDocumentToStream(writer, xmlDocument);
		}

		// This function writes the specified xml document to the given writer.
		// N.B.  This function closes the writer after it is done.

		public static void WriteDocumentToStream(XPOutputStreamWriter writer, XPDocument xmlDocument)
		{
			// Errors are logged and not rethrown, so a caller cannot tell a failed save from a
			// good one, and the file may be left partly written.
			try
			{
				writer.WriteLine("<?xml version=\"1.0\" encoding=\"UTF-8\" ?>");

				XPElement root = xmlDocument.GetDocumentElement();
				if (root != null)
				{
					WriteNodeToStream(writer, root, 0);
				}
			}
			catch (Exception e)
			{
				LogLogger.logMessage(TraceLevels.ERROR, "Error while saving DOM tree", e);
			}
			finally
			{
				// The writer is flushed and closed even after an error, so buffered output reaches
				// the file and the handle is released.
				if (null != writer)
				{
					writer.Flush();
					writer.Close();
				}
			}
		}

		// This function writes out a single node (including any children it might have) to the given writer.

		private static void WriteNodeToStream(XPOutputStreamWriter writer, XPNode node, int nIndentLevel)
		{
			// First we dump out the qualified name of the node (could be empty).

			if (node.IsElementNode())
			{
				XPElement element = (XPElement) node;

				for (int i = 0; i < nIndentLevel; i++)
				{
					writer.Write('\t');
				}
				writer.Write("<");
				string nodeName = element.GetNodeName();
				writer.Write(nodeName);

				// Then any attributes.

				XPNamedNodeMap attrs = element.GetAttributes();

				for (int i = 0; i < attrs.GetLength(); i++)
				{
					XPAttr attr = (XPAttr) attrs.Item(i);

					writer.Write(' ');
					string attrName = attr.GetNodeName();
					writer.Write(attrName);
					writer.Write("=\"");
					string attrValue = attr.GetValue();
					// Attribute values are written with XML special characters escaped.
					writer.Write(EscapeXml(attrValue));
					writer.Write('"');
				}

				// An element with no children is written self-closed; otherwise its end tag
				// follows the children at the same indent.
				if (null == node.GetFirstChild())
				{
					writer.WriteLine(" />");
				}
				else
				{
					writer.WriteLine(">");
				}
			}
			else if (node.IsCommentNode())
			{
				XPComment comment = (XPComment) node;

				for (int i = 0; i < nIndentLevel; i++)
				{
					writer.Write('\t');
				}
				writer.Write("<!--");
				string nodeValue = comment.GetNodeValue();
				writer.Write(nodeValue);
				writer.WriteLine("-->");
			}
			else if (node is XPText)
			{
				string textData = ((XPText) node).GetData();
				textData = (null == textData) ? "" : XPStringUtility.Trim(textData);

				if (textData.Length > 0)
				{
					for (int i = 0; i < nIndentLevel; i++)
					{
						writer.Write('\t');
					}
					writer.WriteLine(EscapeXml(textData));
				}
			}

			// Children go one tab deeper. Siblings are written by recursing at the same level, so
			// recursion depth grows with the number of siblings.
			XPNode child = node.GetFirstChild();

			if (null != child)
			{
				WriteNodeToStream(writer, child, nIndentLevel+1);

				if (node.IsElementNode())
				{
					//  If this is an element node, time to print the end marker.

					string nodeName = node.GetNodeName();

					for (int i = 0; i < nIndentLevel; i++)
					{
						writer.Write('\t');
					}
					writer.Write("</");
					writer.Write(nodeName);
					writer.WriteLine(">");
				}
			}

			XPNode next = node.GetNextSibling();

			if (null != next)
			{
				WriteNodeToStream(writer, next, nIndentLevel);
			}
		}

		private static string EscapeXml(string s)
		{
			if (null == s) return s;
			return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
		}

		// This function returns the character data of a text node that is a single child of the given element.

		public static String GetText(XPElement element)
		{
			XPNodeList nl = element.GetChildNodes();

			// Returns "" unless the element has exactly one child and that child is text. For
			// example, text followed by a comment gives "".
			if ((null == nl) || (nl.GetLength() != 1))
				return "";

			XPText text;

			XPNode child = nl.Item(0);
			if (child is XPText)
			{
				text = (XPText) child;
			}
			else
			{
				return "";
			}

			string data = text.GetData();
			data = XPStringUtility.Trim(data);

			return data;
		}

		// This function returns the value of the specified attribute for a given element, converted to a boolean.  
		// If the attribute is not present or doesn't convert (both of these are exceptions) we return the value of defaultValue.

		public static bool getBooleanAtrribute(XPElement element, string attributeName, bool defaultValue)
		{
			// A missing attribute and a value that fails to convert both give defaultValue.
			string attribString = null;

			try
			{
				attribString = element.GetAttribute(attributeName);
			}
			catch (Exception)
			{
				// Ignore this, we handle a null later on.
			}

			bool rc = defaultValue;

			if (null != attribString)
			{
				try
				{
					rc = XPConvert.ToBoolean(attribString);
				}
				catch (Exception)
				{
					// Ignore this.
				}
			}

			return rc;
		}
	}
}
