// Stand-in for another portal's search web service (urn:dalrilia-com:Search), which the portal's outgoing
// federated search (src/server/impl/search/providers/PTFederatedSearchProvider) calls with BasicSearch: it checks the
// requesting portal and its password against the portals its data folder names, then searches the documents
// of its data folder for the search string.
//
// Data folder: search.xml,
//   <search>
//     <portal name="REQUESTING PORTAL" password="ITS PASSWORD"/>
//     <doc title="..." description="..." url="..." image="..."/>
//   </search>
// Portal names are matched in any case (a portal sends its identity in capitals). A document matches when each word of the search string is in its title or description (any case); "*"
// matches every document. The reply's ResultCode is 0, or the remote portal's error code: 1 no portal name,
// 3 no search string, 4 unknown portal, 6 wrong password.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace soapservices
{
	public class PortalSearchService : IService
	{
		public string Name { get { return "Search"; } }

		public void Call(SoapCall call)
		{
			if (call.Method != "BasicSearch")
				throw new SoapFault("SOAP-ENV:Client", "Search has no method " + call.Method);
			XElement data = XElement.Load(Path.Combine(call.DataDir, "search.xml"));
			string portal = call.Param("RequestingPortal") ?? "", password = call.Param("RequestingPortalPassword") ?? "";
			string text = (call.Param("SearchString") ?? "").Trim().ToLowerInvariant();
			int skip = Math.Max(0, Int(call.Param("NumberToSkip"), 0)), max = Int(call.Param("MaximumReturn"), int.MaxValue);

			int code = 0;
			string message = "";
			XElement known = data.Elements("portal").FirstOrDefault(p => string.Equals((string)p.Attribute("name"), portal, StringComparison.OrdinalIgnoreCase));
			if (portal.Length == 0) { code = 1; message = "Please include a Portal Name"; }
			else if (text.Length == 0) { code = 3; message = "Please include a Search String"; }
			else if (known == null) { code = 4; message = "Unrecognized Portal Name " + portal; }
			else if ((string)known.Attribute("password") != password) { code = 6; message = "Invalid Password"; }

			XElement[] hits = new XElement[0];
			if (code == 0)
			{
				string[] words = text.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
				hits = data.Elements("doc").Where(d => text == "*" || words.All(w =>
					(((string)d.Attribute("title") ?? "") + " " + ((string)d.Attribute("description") ?? "")).ToLowerInvariant().Contains(w))).ToArray();
			}
			call.Reply.Append("<BasicSearchResult>");
			call.Return("TotalNumberOfHits", hits.Length.ToString()).Return("NumberSkipped", Math.Min(skip, hits.Length).ToString())
				.Return("ResultCode", code.ToString()).Return("ResultMessage", message);
			call.Reply.Append("<SearchResultList>");
			foreach (XElement d in hits.Skip(skip).Take(max))
			{
				call.Reply.Append("<SearchResult>");
				call.Return("title", (string)d.Attribute("title")).Return("description", (string)d.Attribute("description"))
					.Return("openDocumentURL", (string)d.Attribute("url")).Return("imageURL", (string)d.Attribute("image"));
				call.Reply.Append("</SearchResult>");
			}
			call.Reply.Append("</SearchResultList></BasicSearchResult>");
		}

		private static int Int(string s, int otherwise)
		{
			int i;
			return int.TryParse(s, out i) ? i : otherwise;
		}
	}
}
