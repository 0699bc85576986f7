// Stand-in for the remote migration services that src/server/impl calls (migration/providers/MWSProvider and
// migration/PTRemoteMigrationContext), which are another portal's or a remote portlet's, outside this tree:
// - the migration web service (urn:dalrilia-com:MigrationProvider): ExportPackage makes a package of the
//   objects it holds, ImportPackage takes a package and holds its objects;
// - a remote portlet's migration service (SOAPAction com.dalrilia.remote.services.migration.METHOD):
//   OnBeginMigrationAtSource hands out the data it keeps for a portlet, OnEndMigrationAtDestination keeps
//   the data it is given.
// The data folder holds migration/objects/CLASSID-OBJECTID.xml (the text of each object the service holds)
// and migration/portlets/PORTLETUUID.txt (the data of each portlet).
using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;

namespace soapservices
{
	public sealed class MigrationProvider : IService
	{
		public string Name { get { return "MigrationProvider"; } }

		public void Call(SoapCall call)
		{
			string dir = Path.Combine(call.DataDir, "migration", "objects");
			if (call.Method == "ExportPackage")
			{
				int[] classIDs = Ints(call.Element("ClassIDs")), objectIDs = Ints(call.Element("ObjectIDs"));
				if (classIDs.Length != objectIDs.Length)
					throw new SoapFault("SOAP-ENV:Client", "ClassIDs and ObjectIDs differ in length");
				StringBuilder package = new StringBuilder("<MWSPACKAGE>");
				XmlElement info = call.Element("MigrationInfo");
				if (info != null)
					foreach (XmlElement pair in info.ChildNodes.OfType<XmlElement>())
					{
						XmlElement[] fields = pair.ChildNodes.OfType<XmlElement>().ToArray();
						if (fields.Length == 2)
							package.Append("<INFO NAME=\"").Append(SoapCall.Escape(fields[0].InnerText)).Append("\">").Append(SoapCall.Escape(fields[1].InnerText)).Append("</INFO>");
					}
				for (int i = 0; i < classIDs.Length; i++)
				{
					string file = Path.Combine(dir, classIDs[i] + "-" + objectIDs[i] + ".xml");
					if (!File.Exists(file))
						throw new SoapFault("SOAP-ENV:Client", "No object " + objectIDs[i] + " of class " + classIDs[i]);
					package.Append("<OBJECT CLASSID=\"").Append(classIDs[i]).Append("\" OBJECTID=\"").Append(objectIDs[i]).Append("\">")
						.Append(SoapCall.Escape(File.ReadAllText(file))).Append("</OBJECT>");
				}
				call.Return("exportPackageReturn", package.Append("</MWSPACKAGE>").ToString());
			}
			else if (call.Method == "ImportPackage")
			{
				XmlDocument package = new XmlDocument();
				try { package.LoadXml(call.Param("PackageData") ?? ""); }
				catch (XmlException e) { throw new SoapFault("SOAP-ENV:Client", "PackageData is no package: " + e.Message); }
				if (package.DocumentElement.Name != "MWSPACKAGE")
					throw new SoapFault("SOAP-ENV:Client", "PackageData is no package");
				Directory.CreateDirectory(dir);
				int count = 0;
				foreach (XmlElement o in package.DocumentElement.ChildNodes.OfType<XmlElement>().Where(e => e.Name == "OBJECT"))
				{
					File.WriteAllText(Path.Combine(dir, int.Parse(o.GetAttribute("CLASSID")) + "-" + int.Parse(o.GetAttribute("OBJECTID")) + ".xml"), o.InnerText);
					count++;
				}
				call.Return("importPackageReturn", count.ToString());
			}
			else
				throw new SoapFault("SOAP-ENV:Client", "No method " + call.Method);
		}

		private static int[] Ints(XmlElement array)
		{
			return array == null ? new int[0] : array.ChildNodes.OfType<XmlElement>().Select(e => int.Parse(e.InnerText.Trim())).ToArray();
		}
	}

	public sealed class PortletMigration : IService
	{
		public string Name { get { return "com.dalrilia.remote.services.migration"; } }

		public void Call(SoapCall call)
		{
			string uuid = call.Param("PortletUUID") ?? "";
			if (uuid.Length == 0 || Path.GetFileName(uuid) != uuid)
				throw new SoapFault("SOAP-ENV:Client", "Bad PortletUUID '" + uuid + "'");
			string dir = Path.Combine(call.DataDir, "migration", "portlets"), file = Path.Combine(dir, uuid + ".txt");
			if (call.Method == "OnBeginMigrationAtSource")
			{
				if (!File.Exists(file))
					throw new SoapFault("SOAP-ENV:Client", "No data for portlet " + uuid);
				call.Return("OnBeginMigrationAtSourceResponse", File.ReadAllText(file));
			}
			else if (call.Method == "OnEndMigrationAtDestination")
			{
				Directory.CreateDirectory(dir);
				File.WriteAllText(file, call.Param("PortletData") ?? "");
				call.Return("OnEndMigrationAtDestinationResponse", "");
			}
			else
				throw new SoapFault("SOAP-ENV:Client", "No method " + call.Method);
		}
	}
}
