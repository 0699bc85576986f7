// Stand-in for the foundation library, written from its callers: XSLT over System.Xml.Xsl.
using System;
using System.Collections;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.xml.dom;

namespace com.dalrilia.openfoundation.xml.xsl
{
	public class XPXslTransform
	{
		private XslCompiledTransform m_transform;
		private string m_path;

		/// <summary>Loads and compiles the style sheet file.</summary>
		public virtual void Load(string path)
		{
			XslCompiledTransform t = new XslCompiledTransform();
			XmlReaderSettings s = new XmlReaderSettings();
			s.DtdProcessing = DtdProcessing.Ignore;
			using (XmlReader r = XmlReader.Create(path, s))
				t.Load(r, XsltSettings.Default, new XmlUrlResolver());
			m_transform = t;
			m_path = path;
		}

		public virtual string GetXSLFilePath()
		{
			return m_path;
		}

		/// <summary>Transforms the document with the parameters (name to value) and appends the
		/// output text to the builder.</summary>
		public virtual void Transform(XPDocument input, IXPDictionary parameters, XPStringBuilder output)
		{
			if (m_transform == null) throw new XPIllegalStateException("No style sheet loaded");
			XsltArgumentList args = new XsltArgumentList();
			if (parameters != null)
			{
				IXPEnumerator keys = parameters.GetKeys();
				while (keys.MoveNext())
				{
					string name = XPConvert.ToString(keys.GetCurrent());
					object value = parameters.GetElement(name);
					if (args.GetParam(name, "") == null) args.AddParam(name, "", value == null ? "" : (value is string || value is double || value is bool) ? value : (object)XPConvert.ToString(value));
				}
			}
			StringWriter sw = new StringWriter();
			XmlWriterSettings ws = m_transform.OutputSettings.Clone();
			ws.OmitXmlDeclaration = true;
			using (XmlWriter w = XmlWriter.Create(sw, ws))
				m_transform.Transform(input.GetXmlDocument(), args, w);
			output.Append(sw.ToString());
		}
	}
}
