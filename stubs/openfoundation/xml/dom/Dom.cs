// Stand-in for the foundation library, written from its callers: a DOM (Java-style accessors)
// over System.Xml. Each System.Xml node has one wrapper, so wrappers compare by identity.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openfoundation.xml.dom
{
	public class XPNode
	{
		public const short ELEMENT_NODE = 1;
		public const short ATTRIBUTE_NODE = 2;
		public const short TEXT_NODE = 3;
		public const short CDATA_SECTION_NODE = 4;
		public const short ENTITY_REFERENCE_NODE = 5;
		public const short ENTITY_NODE = 6;
		public const short PROCESSING_INSTRUCTION_NODE = 7;
		public const short COMMENT_NODE = 8;
		public const short DOCUMENT_NODE = 9;
		public const short DOCUMENT_TYPE_NODE = 10;
		public const short DOCUMENT_FRAGMENT_NODE = 11;
		public const short NOTATION_NODE = 12;

		private static readonly ConditionalWeakTable<XmlNode, XPNode> s_wrappers = new ConditionalWeakTable<XmlNode, XPNode>();

		protected readonly XmlNode m_node;

		protected XPNode(XmlNode node)
		{
			m_node = node;
		}

		/// <summary>The wrapper of a System.Xml node (null for null).</summary>
		public static XPNode Wrap(XmlNode node)
		{
			if (node == null) return null;
			return s_wrappers.GetValue(node, Create);
		}

		private static XPNode Create(XmlNode n)
		{
			if (n is XmlDocument) return new XPDocument((XmlDocument)n);
			if (n is XmlElement) return new XPElement((XmlElement)n);
			if (n is XmlAttribute) return new XPAttr((XmlAttribute)n);
			if (n is XmlCDataSection) return new XPCDATASection((XmlCDataSection)n);
			if (n is XmlText || n is XmlWhitespace || n is XmlSignificantWhitespace) return new XPText((XmlCharacterData)n);
			if (n is XmlComment) return new XPComment((XmlComment)n);
			if (n is XmlCharacterData) return new XPCharacterData((XmlCharacterData)n);
			return new XPNode(n);
		}

		public virtual XmlNode GetUnderlyingObject() { return m_node; }

		public virtual string GetNodeName() { return m_node.Name; }

		/// <summary>The DOM node type (ELEMENT_NODE, TEXT_NODE, …); white space counts as text.</summary>
		public virtual short GetNodeType()
		{
			switch (m_node.NodeType)
			{
				case XmlNodeType.Whitespace:
				case XmlNodeType.SignificantWhitespace: return TEXT_NODE;
				case XmlNodeType.XmlDeclaration: return PROCESSING_INSTRUCTION_NODE;
				default: return (short)m_node.NodeType;
			}
		}

		public virtual string GetNodeValue() { return m_node.Value; }
		public virtual void SetNodeValue(string value) { m_node.Value = value; }

		public virtual XPNode GetParentNode() { return Wrap(m_node is XmlAttribute ? null : m_node.ParentNode); }
		public virtual XPNode GetFirstChild() { return Wrap(m_node.FirstChild); }
		public virtual XPNode GetNextSibling() { return Wrap(m_node.NextSibling); }
		public virtual XPNodeList GetChildNodes() { return new XPNodeList(m_node.ChildNodes); }
		public virtual bool HasChildNodes() { return m_node.HasChildNodes; }
		public virtual XPNamedNodeMap GetAttributes() { return m_node.Attributes == null ? null : new XPNamedNodeMap(m_node.Attributes); }

		public virtual XPDocument GetOwnerDocument()
		{
			return (XPDocument)Wrap(m_node is XmlDocument ? m_node : m_node.OwnerDocument);
		}

		public virtual bool IsElementNode() { return m_node.NodeType == XmlNodeType.Element; }
		public virtual bool IsTextNode() { short t = GetNodeType(); return t == TEXT_NODE; }
		public virtual bool IsCommentNode() { return m_node.NodeType == XmlNodeType.Comment; }
		public virtual bool IsCDATASectionNode() { return m_node.NodeType == XmlNodeType.CDATA; }

		public virtual XPNode AppendChild(XPNode child) { return Wrap(m_node.AppendChild(Adopt(child))); }
		public virtual XPNode RemoveChild(XPNode child) { return Wrap(m_node.RemoveChild(child.m_node)); }
		public virtual XPNode InsertBefore(XPNode newChild, XPNode refChild) { return Wrap(m_node.InsertBefore(Adopt(newChild), refChild == null ? null : refChild.m_node)); }

		/// <summary>A node from another document is imported (deeply) first.</summary>
		private XmlNode Adopt(XPNode child)
		{
			XmlDocument owner = m_node as XmlDocument ?? m_node.OwnerDocument;
			XmlNode n = child.m_node;
			if (owner != null && n.OwnerDocument != owner && !(n is XmlDocument)) n = owner.ImportNode(n, true);
			return n;
		}

		/// <summary>The node as XML text.</summary>
		public override string ToString()
		{
			return m_node.OuterXml;
		}
	}

	public class XPCharacterData : XPNode
	{
		internal XPCharacterData(XmlCharacterData node) : base(node) { }
		public virtual string GetData() { return ((XmlCharacterData)m_node).Data; }
	}

	public class XPText : XPCharacterData
	{
		internal XPText(XmlCharacterData node) : base(node) { }
	}

	public class XPCDATASection : XPText
	{
		internal XPCDATASection(XmlCDataSection node) : base(node) { }
	}

	public class XPComment : XPCharacterData
	{
		internal XPComment(XmlComment node) : base(node) { }
	}

	public class XPAttr : XPNode
	{
		internal XPAttr(XmlAttribute node) : base(node) { }
		public virtual string GetValue() { return m_node.Value; }
		public virtual void SetValue(string value) { m_node.Value = value; }
	}

	public class XPElement : XPNode
	{
		internal XPElement(XmlElement node) : base(node) { }

		private XmlElement E { get { return (XmlElement)m_node; } }

		public virtual string GetTagName() { return E.Name; }

		/// <summary>The attribute's value, or "" when it is not there.</summary>
		public virtual string GetAttribute(string name) { return E.GetAttribute(name); }
		/// <summary>Sets (or updates in place) the attribute. A prefixed name ("xsi:type") takes the
		/// namespace its prefix has in scope at this element.</summary>
		public virtual void SetAttribute(string name, string value)
		{
			int colon = name.IndexOf(':');
			if (colon > 0)
			{
				string prefix = name.Substring(0, colon);
				if (prefix != "xmlns" && prefix != "xml")
				{
					string ns = E.GetNamespaceOfPrefix(prefix);
					if (!string.IsNullOrEmpty(ns))
					{
						string local = name.Substring(colon + 1);
						XmlAttribute a = E.GetAttributeNode(local, ns);
						if (a == null)
						{
							a = E.OwnerDocument.CreateAttribute(prefix, local, ns);
							E.SetAttributeNode(a);
						}
						a.Value = value;
						return;
					}
				}
			}
			E.SetAttribute(name, value);
		}
		public virtual XPAttr GetAttributeNode(string name) { return (XPAttr)Wrap(E.GetAttributeNode(name)); }
		public virtual XPAttr GetAttributeNodeNS(string ns, string localName) { return (XPAttr)Wrap(E.GetAttributeNode(localName, ns)); }
		public virtual XPAttr SetAttributeNode(XPAttr attr) { return (XPAttr)Wrap(E.SetAttributeNode((XmlAttribute)attr.GetUnderlyingObject())); }

		/// <summary>Descendant elements with that name ("*" for all), in document order.</summary>
		public virtual XPNodeList GetElementsByTagName(string name) { return new XPNodeList(E.GetElementsByTagName(name)); }
		public virtual XPNodeList GetElementsByTagNameNS(string ns, string localName) { return new XPNodeList(E.GetElementsByTagName(localName, ns)); }
	}

	public class XPNodeList
	{
		private readonly XmlNodeList m_list;

		public XPNodeList(XmlNodeList list)
		{
			m_list = list;
		}

		public virtual int GetLength() { return m_list.Count; }
		public virtual XPNode Item(int index) { return XPNode.Wrap(m_list.Item(index)); }
	}

	public class XPNamedNodeMap
	{
		private readonly XmlNamedNodeMap m_map;

		public XPNamedNodeMap(XmlNamedNodeMap map)
		{
			m_map = map;
		}

		public virtual int GetLength() { return m_map.Count; }
		public virtual XPNode Item(int index) { return XPNode.Wrap(m_map.Item(index)); }
		public virtual XPNode GetNamedItem(string name) { return XPNode.Wrap(m_map.GetNamedItem(name)); }
	}

	public class XPDocument : XPNode
	{
		private string m_encoding = "UTF-8";
		private string m_validationErrors;

		/// <summary>An empty document.</summary>
		public XPDocument() : this(new XmlDocument()) { }

		internal XPDocument(XmlDocument doc) : base(doc)
		{
			XmlDeclaration decl = doc.FirstChild as XmlDeclaration;
			if (decl != null && !string.IsNullOrEmpty(decl.Encoding)) m_encoding = decl.Encoding;
		}

		private XmlDocument D { get { return (XmlDocument)m_node; } }

		public virtual XmlDocument GetXmlDocument() { return D; }

		public virtual XPElement GetDocumentElement() { return (XPElement)Wrap(D.DocumentElement); }

		public virtual XPElement CreateElement(string name) { return (XPElement)Wrap(D.CreateElement(name)); }

		/// <summary>An element in a namespace; the name may carry a prefix ("p:name").</summary>
		public virtual XPElement CreateElementNS(string ns, string qualifiedName) { return (XPElement)Wrap(D.CreateElement(qualifiedName, ns)); }

		public virtual XPAttr CreateAttribute(string name) { return (XPAttr)Wrap(D.CreateAttribute(name)); }
		public virtual XPText CreateTextNode(string data) { return (XPText)Wrap(D.CreateTextNode(data)); }
		public virtual XPNode ImportNode(XPNode node, bool deep) { return Wrap(D.ImportNode(node.GetUnderlyingObject(), deep)); }
		public virtual XPNodeList GetElementsByTagName(string name) { return new XPNodeList(D.GetElementsByTagName(name)); }

		/// <summary>The encoding the document is written in by XPBuilder.SaveDocument.</summary>
		public virtual void SetEncoding(string encoding) { m_encoding = encoding; }
		public virtual string GetEncoding() { return m_encoding; }

		/// <summary>Messages of a DTD validation made while loading (null when none was made or it passed).</summary>
		public virtual string GetValidationErrors() { return m_validationErrors; }
		internal void SetValidationErrors(string errors) { m_validationErrors = errors; }

		/// <summary>The document as XML text (no declaration).</summary>
		public override string ToString()
		{
			return D.DocumentElement == null ? "" : D.DocumentElement.OuterXml;
		}
	}

	/// <summary>Reads and writes documents.</summary>
	public sealed class XPBuilder
	{
		private static XmlReaderSettings ReaderSettings()
		{
			XmlReaderSettings s = new XmlReaderSettings();
			s.DtdProcessing = DtdProcessing.Ignore;
			s.XmlResolver = null;
			return s;
		}

		private static XPDocument Load(XmlReader reader)
		{
			XmlDocument doc = new XmlDocument();
			doc.PreserveWhitespace = false;
			try
			{
				doc.Load(reader);
			}
			catch (XmlException e)
			{
				throw new XPXMLParseException(e.Message, e);
			}
			return (XPDocument)XPNode.Wrap(doc);
		}

		public static XPDocument LoadDocument(string path)
		{
			try
			{
				using (XmlReader r = XmlReader.Create(path, ReaderSettings()))
					return Load(r);
			}
			catch (FileNotFoundException e)
			{
				throw new XPIOException("File not found: " + path, e);
			}
			catch (DirectoryNotFoundException e)
			{
				throw new XPIOException("File not found: " + path, e);
			}
		}

		/// <summary>Loads the file; when validate is set it is also checked against the DTD text
		/// (a DOCTYPE declaration). A failed check is not fatal: the document is returned and
		/// the messages are kept in XPDocument.GetValidationErrors().</summary>
		public static XPDocument LoadDocument(string path, string dtd, bool validate)
		{
			XPDocument doc = LoadDocument(path);
			if (validate && !string.IsNullOrEmpty(dtd)) doc.SetValidationErrors(Validate(doc, dtd));
			return doc;
		}

		private static string Validate(XPDocument doc, string dtd)
		{
			StringBuilder errors = new StringBuilder();
			try
			{
				XmlElement root = doc.GetXmlDocument().DocumentElement;
				string text = dtd + (root == null ? "" : root.OuterXml);
				XmlReaderSettings s = new XmlReaderSettings();
				s.DtdProcessing = DtdProcessing.Parse;
				s.ValidationType = ValidationType.DTD;
				s.XmlResolver = null;
				s.ValidationEventHandler += delegate(object sender, System.Xml.Schema.ValidationEventArgs e) { errors.AppendLine(e.Message); };
				using (XmlReader r = XmlReader.Create(new StringReader(text), s))
					while (r.Read()) { }
			}
			catch (Exception e)
			{
				errors.AppendLine(e.Message);
			}
			return errors.Length == 0 ? null : errors.ToString();
		}

		public static XPDocument LoadDocumentFromString(string xml)
		{
			string text = xml.TrimStart();
			// the declaration of a string's encoding means nothing once it is a string
			if (text.StartsWith("<?xml", StringComparison.Ordinal))
			{
				int end = text.IndexOf("?>", StringComparison.Ordinal);
				if (end > 0) text = text.Substring(end + 2);
			}
			using (XmlReader r = XmlReader.Create(new StringReader(text), ReaderSettings()))
				return Load(r);
		}

		/// <summary>Parses XML bytes; the encoding comes from the byte-order mark or the declaration.</summary>
		public static XPDocument LoadDocumentFromByteArray(byte[] data)
		{
			using (XmlReader r = XmlReader.Create(new MemoryStream(data), ReaderSettings()))
				return Load(r);
		}

		/// <summary>Writes the document in its encoding (XPDocument.SetEncoding; UTF-8 by default,
		/// without byte-order mark), indented when indent is set.</summary>
		public static void SaveDocument(string path, XPDocument doc, bool indent)
		{
			using (FileStream fs = new FileStream(path, FileMode.Create, FileAccess.Write))
				SaveDocument(fs, doc, indent);
		}

		public static void SaveDocument(Stream stream, XPDocument doc, bool indent)
		{
			Encoding enc = XPEncoding.GetEncoding(doc.GetEncoding());
			XmlWriterSettings s = new XmlWriterSettings();
			s.Encoding = enc;
			s.Indent = indent;
			XmlDocument d = doc.GetXmlDocument();
			using (XmlWriter w = XmlWriter.Create(stream, s))
			{
				foreach (XmlNode n in d.ChildNodes)
					if (!(n is XmlDeclaration)) n.WriteTo(w);
			}
		}
	}
}
