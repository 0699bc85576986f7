// Stand-in for a remote XUI service (urn:dalrilia-com:XUIService), the wizard pages a web service's
// editor shows for its settings, which is outside this tree. It serves the pages described in
// DATA/xui/pages.xml:
//   <xui>
//     <page title="..." instructions="..." image="..." help="...">
//       <field name="Host" label="Host name" required="yes" type="int" default="..."/> ...
//     </page> ...
//   </xui>
// Initialize checks the locale and namespace it is given, GetPages lists the pages, GetPageContent
// gives a page's <page> element with each field's current value, Validate answers 0 or the code of
// the first field that fails (1: a required field is empty, 2: an int field is not a number), and
// Finalize gives back the settings with each field's default filled in where the setting is missing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;

namespace soapservices
{
	public sealed class XUIService : IService
	{
		public string Name { get { return "XUIService"; } }

		public void Call(SoapCall call)
		{
			XmlElement[] pages = Pages(call.DataDir);
			switch (call.Method)
			{
				case "Initialize":
					if (string.IsNullOrEmpty(call.Param("Locale")) || string.IsNullOrEmpty(call.Param("Namespace")))
						throw new SoapFault("SOAP-ENV:Client", "Initialize needs a Locale and a Namespace");
					break;
				case "GetPages":
					call.Reply.Append("<return>");
					foreach (XmlElement page in pages)
					{
						call.Reply.Append("<XUIPage>");
						call.Return("title", page.GetAttribute("title")).Return("instructions", page.GetAttribute("instructions"))
							.Return("imageURI", page.GetAttribute("image")).Return("helpURI", page.GetAttribute("help"));
						call.Reply.Append("</XUIPage>");
					}
					call.Reply.Append("</return>");
					break;
				case "GetPageContent":
				{
					int number;
					XmlElement page = Page(call, pages, out number);
					Dictionary<string, string> settings = Settings(call);
					call.Reply.Append("<return><page number=\"").Append(number).Append("\" title=\"").Append(SoapCall.Escape(page.GetAttribute("title")))
						.Append("\" error=\"").Append(SoapCall.Escape(call.Param("ErrorCode") ?? "0")).Append("\">");
					foreach (XmlElement field in Fields(page))
						call.Reply.Append("<field name=\"").Append(SoapCall.Escape(field.GetAttribute("name")))
							.Append("\" label=\"").Append(SoapCall.Escape(field.GetAttribute("label")))
							.Append("\" value=\"").Append(SoapCall.Escape(Value(field, settings))).Append("\"/>");
					call.Reply.Append("</page></return>");
					break;
				}
				case "Validate":
				{
					int number;
					XmlElement page = Page(call, pages, out number);
					Dictionary<string, string> settings = Settings(call);
					int code = 0;
					foreach (XmlElement field in Fields(page))
					{
						string value = Value(field, settings);
						int n;
						if (field.GetAttribute("required") == "yes" && value.Length == 0)
							code = 1;
						else if (field.GetAttribute("type") == "int" && value.Length > 0 && !int.TryParse(value, out n))
							code = 2;
						if (code != 0)
							break;
					}
					call.Return("return", code.ToString());
					break;
				}
				case "Finalize":
				{
					Dictionary<string, string> settings = Settings(call);
					foreach (XmlElement field in pages.SelectMany(Fields))
						if (!settings.ContainsKey(field.GetAttribute("name")))
							settings[field.GetAttribute("name")] = field.GetAttribute("default");
					call.Reply.Append("<return>");
					foreach (KeyValuePair<string, string> kv in settings)
						call.NamedValue(kv.Key, kv.Value);
					call.Reply.Append("</return>");
					break;
				}
				default:
					throw new SoapFault("SOAP-ENV:Client", "XUIService has no method " + call.Method);
			}
		}

		private static XmlElement[] Pages(string dataDir)
		{
			string file = Path.Combine(dataDir, "xui", "pages.xml");
			if (!File.Exists(file))
				throw new SoapFault("SOAP-ENV:Server", "No XUI pages in " + file);
			XmlDocument doc = new XmlDocument();
			doc.Load(file);
			return doc.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "page").ToArray();
		}

		private static IEnumerable<XmlElement> Fields(XmlElement page)
		{
			return page.ChildNodes.OfType<XmlElement>().Where(e => e.LocalName == "field");
		}

		private static XmlElement Page(SoapCall call, XmlElement[] pages, out int number)
		{
			if (!int.TryParse(call.Param("PageNumber"), out number) || number < 1 || number > pages.Length)
				throw new SoapFault("SOAP-ENV:Client", "No page " + call.Param("PageNumber") + " of " + pages.Length);
			return pages[number - 1];
		}

		private static string Value(XmlElement field, Dictionary<string, string> settings)
		{
			string value;
			return settings.TryGetValue(field.GetAttribute("name"), out value) ? value : field.GetAttribute("default");
		}

		/// <summary>The Settings array of NamedValue structs (name and value as elements or attributes).</summary>
		private static Dictionary<string, string> Settings(SoapCall call)
		{
			Dictionary<string, string> settings = new Dictionary<string, string>();
			XmlElement array = call.Element("Settings");
			if (array != null)
				foreach (XmlElement item in array.ChildNodes.OfType<XmlElement>())
				{
					string name = Part(item, "name");
					if (name != null)
						settings[name] = Part(item, "value") ?? "";
				}
			return settings;
		}

		private static string Part(XmlElement item, string name)
		{
			if (item.HasAttribute(name))
				return item.GetAttribute(name);
			XmlElement e = item.ChildNodes.OfType<XmlElement>().FirstOrDefault(c => c.LocalName == name);
			return e == null ? null : e.InnerText;
		}
	}
}
