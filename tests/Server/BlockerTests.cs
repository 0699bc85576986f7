/*
 * Runs one server-side scenario per test, each connecting as Administrator: group creation and its
 * access check, admin-folder lookup by path, the content-portlet query over a UUID stored in lower
 * case, and a SOAP call answered by a local HTTP endpoint. Most created objects get a GUID-based
 * name suffix so repeated runs do not collide. Each created object is named, stored and unlocked
 * before it is read again.
 */
using System;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.impl.soap;
using com.dalrilia.server.marshalers;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>The faults that every object-model job met first: activity rights, property-bag
	/// names, SOAP reply values, admin folder paths and text compared with a literal.</summary>
	[Collection("PT_HOME")]
	public class BlockerTests
	{
		[Fact]
		public void AdministratorCreatesAGroupAndAPlainUserMayNot()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = "Group" + Guid.NewGuid().ToString("N").Substring(0, 8);
			IPTObjectManager groups = admin.GetObjectManagers(PT_CLASSIDS.PT_USERGROUP_ID);
			IPTUserGroup group = (IPTUserGroup)groups.Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)group).SetName(name);
			((IPTStorable)group).Store();
			((IPTServerContext)group).UnlockObject();
			int id = ((IPTServerContext)group).GetObjectID();
			Assert.Equal(name, ((IPTLocalizable)groups.Open(id, false)).GetName());

			// Only Administrators hold the activity rights.
			string user = "plain" + Guid.NewGuid().ToString("N").Substring(0, 8);
			// The plain user connects in its own session. Record.Exception captures whatever
			// Create throws, so the test can require a PTException carrying PT_E_ACCESSDENIED
			// rather than any failure.
			Users.Create(admin, user, "pw");
			IPTSession plain = Server.Connect(user, "pw");
			PTException e = Assert.IsAssignableFrom<PTException>(Record.Exception(() =>
				plain.GetObjectManagers(PT_CLASSIDS.PT_USERGROUP_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS)));
			Assert.Equal(PT_RESULTCODES.PT_E_ACCESSDENIED, e.GetErrorCode());
		}

		[Fact]
		public void AdminFolderOpensByPathWithItsName()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			InternalSession session = ((PTSession)admin).GetInternalSession();
			// OpenAdminFolderByPath resolves a backslash-separated path from the Admin Objects
			// root to a folder ID through the internal session; the built-in Unclassified Objects
			// folder must resolve to its intrinsic ID.
			int id = PTMigrationElement.OpenAdminFolderByPath("\\Admin Objects\\Unclassified Objects", session);
			Assert.Equal(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, id);
			IPTAdminFolder folder = admin.GetAdminCatalog().OpenAdminFolder(id, false);
			Assert.Equal("Unclassified Objects", ((IPTLocalizable)folder).GetName());
			Assert.Equal("\\Admin Objects\\Unclassified Objects", folder.GetPath());

			// A new folder is stored with its name and found again below it.
			string name = "Folder" + Guid.NewGuid().ToString("N").Substring(0, 8);
			IPTAdminFolder created = admin.GetAdminCatalog().CreateAdminFolder(id, PT_ADMIN_FOLDER_TYPES.PT_ADMIN_FOLDER_TYPE_REGULARFOLDER);
			((IPTLocalizable)created).SetName(name);
			((IPTStorable)created).Store();
			((IPTServerContext)created).UnlockObject();
			// The new folder's path is its parent's path plus a backslash and its name, so
			// resolving that path must give the created ID.
			int createdID = PTMigrationElement.OpenAdminFolderByPath("\\Admin Objects\\Unclassified Objects\\" + name, session);
			Assert.Equal(((IPTServerContext)created).GetObjectID(), createdID);
			IPTAdminFolder opened = admin.GetAdminCatalog().OpenAdminFolder(createdID, false);
			Assert.Equal(name, ((IPTLocalizable)opened).GetName());
			Assert.Equal("\\Admin Objects\\Unclassified Objects\\" + name, opened.GetPath());
			// A path that names no folder resolves to 0 rather than throwing.
			Assert.Equal(0, PTMigrationElement.OpenAdminFolderByPath("\\Admin Objects\\Unclassified Objects\\" + name + "x", session));
		}

		[Fact]
		public void LiteralInGivenSqlMatchesAStoredValueOfOtherCase()
		{
			// The content portlets are those whose web service's remote server has the migration UUID that
			// the saved-search query names as an upper-case literal; here it is stored in lower case.
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = "Content" + Guid.NewGuid().ToString("N").Substring(0, 8);
			// The chain runs from content server to web service (through SetRemoteServerID) to
			// remote portlet (through SetWebServiceID). GetContentPortletIDs must reach the
			// portlet through all three links.
			IPTServerContext server = (IPTServerContext)admin.GetGadgetContentServers().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)server).SetName(name + "Server");
			((IPTStorable)server).Store();
			server.UnlockObject();
			PTMigrationManager.AddObjectUUID(((PTSession)admin).GetInternalSession(), null, PT_CLASSIDS.PT_GADGETCONTENTSERVER_ID, server.GetObjectID(), "{cb003b29-aa89-4f29-ac61-b67aa80d0c2d}", false);
			IPTWebService service = (IPTWebService)admin.GetWebServices().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)service).SetName(name + "Service");
			service.SetProviderCLSID(PT_PROVIDER_CLSIDS.PT_REMOTEPORTLET_PROVIDER);
			service.SetRemoteServerID(server.GetObjectID());
			((IPTStorable)service).Store();
			((IPTServerContext)service).UnlockObject();
			IPTGadget portlet = (IPTGadget)admin.GetGadgets().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			portlet.Initialize(PT_PROVIDER_CLSIDS.PT_REMOTEPORTLET_PROVIDER);
			portlet.SetWebServiceID(((IPTServerContext)service).GetObjectID());
			((IPTLocalizable)portlet).SetName(name);
			((IPTStorable)portlet).Store();
			((IPTServerContext)portlet).UnlockObject();
			int id = ((IPTServerContext)portlet).GetObjectID();
			try
			{
				Assert.Contains(id, ((IPTSavedSearchManager)admin.GetSavedSearches()).GetContentPortletIDs());
			}
			finally
			{
				// Cleanup deletes in reverse order of creation, so each object goes before the one
				// it points to.
				admin.GetGadgets().Delete(id);
				admin.GetWebServices().Delete(((IPTServerContext)service).GetObjectID());
				admin.GetGadgetContentServers().Delete(server.GetObjectID());
			}
		}

		[Fact]
		public void SoapReplyFromALocalEndpointIsReadBackWithItsValues()
		{
			// The reply mixes typed scalars, SOAP-encoded arrays and an array of NamedValue
			// structs whose Name appears once as an element and once as an attribute. The &amp;
			// entity checks that entities are decoded.
			const string reply = "<?xml version=\"1.0\" encoding=\"utf-8\"?>" +
				"<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\"" +
				" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\"><SOAP-ENV:Body>" +
				"<m:LookupResponse xmlns:m=\"urn:dalrilia-com:Test\">" +
				"<Name xsi:type=\"xsd:string\">Ada &amp; Co</Name><Count xsi:type=\"xsd:int\">42</Count>" +
				"<Tags SOAP-ENC:arrayType=\"xsd:string[2]\"><Item>red</Item><Item>blue</Item></Tags>" +
				"<Sizes SOAP-ENC:arrayType=\"xsd:int[3]\"><Item>1</Item><Item>-2</Item><Item>30</Item></Sizes>" +
				"<Pairs><NamedValue><Name>a</Name><Value>1</Value></NamedValue><NamedValue Name=\"b\"><Value>2</Value></NamedValue></Pairs>" +
				"</m:LookupResponse></SOAP-ENV:Body></SOAP-ENV:Envelope>";
			string request = null;
			// The handler records the SOAPAction header and the request body, so the sent call can
			// be checked afterwards. It answers every request with the fixed reply as text/xml.
			using (TestHttpServer endpoint = new TestHttpServer((r, s) =>
			{
				request = r.Header("SOAPAction") + " " + r.BodyText;
				return TestHttpServer.Send(s, 200, reply, "Content-Type: text/xml; charset=utf-8");
			}))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTWebService ws = (IPTWebService)admin.GetObjectManagers(PT_CLASSIDS.PT_WEBSERVICE_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
				SOAPEnvelope env = new SOAPEnvelope();
				env.SetNamespace("urn:dalrilia-com:Test");
				env.SetMethod("Lookup");
				env.WriteStringParameter("Key", "k1");
				// Invoke posts the envelope to the endpoint's /soap path with the given SOAPAction
				// and a timeout of 10000. The envelope then holds the reply's values for the Read
				// calls below.
				Assert.True(ws.Invoke(env, endpoint.Url("/soap"), "urn:dalrilia-com:Test#Lookup", InternalSession.GetHttpService().CreateHttpSession(), 10000));
				Assert.Contains("urn:dalrilia-com:Test#Lookup", request);
				Assert.Contains(">k1</Key>", request);

				Assert.Equal("Ada & Co", env.ReadStringParameter("Name"));
				Assert.Equal(42, env.ReadIntegerParameter("Count"));
				Assert.Equal(new[] { "red", "blue" }, env.ReadStringArrayParameter("Tags"));
				Assert.Equal(new[] { 1, -2, 30 }, env.ReadIntArrayParameter("Sizes"));
				// ReadArrayOfStruct returns one string array per struct, with its fields in the
				// order requested. The second pair shows that a Name given as an attribute is read
				// the same as one given as an element.
				string[][] pairs = env.ReadArrayOfStruct("Pairs", new[] { "Name", "Value" });
				Assert.Equal(new[] { "a", "1" }, pairs[0]);
				Assert.Equal(new[] { "b", "2" }, pairs[1]);
			}
		}
	}
}
