/*
 * Runs the portal's migration manager end to end against a live server. Objects are created and
 * described, exported into an XML package, altered, and imported again, and the tests then check
 * that the package's state came back. Every test uses the same call order on a manager opened as a
 * global object. Export runs InitializeForExport, then ExportObject and StoreObjectInExportPackage
 * for each object, then EndExport. Import runs InitializeForImport,
 * RetrieveObjectFromImportPackage into one list per class, PerformImport and EndImport. Two tests
 * start a local SOAP server over a temporary data directory, so remote migration calls read and
 * write files there.
 */
using System;
using System.IO;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Migration: a package exported and imported again, status queries, and the
	/// remote migration web service.</summary>
	[Collection("PT_HOME")]
	public class MigrationTests
	{
		/// <summary>
		/// Global-object ID passed to OpenGlobalObject to get the migration manager; tests open a
		/// separate manager for export and for import.
		/// </summary>
		private const int PT_GLOBALOBJECTS_MIGRATIONMANAGER = 56;
		/// <summary>
		/// Passed as the first argument to every Create and CreateAdminFolder call in this class.
		/// </summary>
		private const int Unclassified = 2;

		/// <summary>
		/// Appends the first 12 of the 32 hex digits of a new GUID in "N" form, so "user" becomes
		/// "user" plus twelve hex characters and reruns against the same portal never reuse a name.
		/// </summary>
		private static string Unique(string what) { return what + Guid.NewGuid().ToString("N").Substring(0, 12); }

		private static int Store(IPTSession admin, int classID, string name)
		{
			// Creates, names, stores and unlocks one object, then returns its new ID; only
			// properties get Initialize(8) before naming.
			object o = admin.GetObjectManagers(classID).Create(Unclassified);
			if (o is IPTProperty)
				((IPTProperty)o).Initialize(8);
			((IPTLocalizable)o).SetName(name);
			((IPTStorable)o).Store();
			((IPTServerContext)o).UnlockObject();
			return ((IPTServerContext)o).GetObjectID();
		}

		private static void SetDescription(IPTSession admin, int classID, int id, string description)
		{
			// Admin folders are not reached through GetObjectManagers but through the admin
			// catalog, so the class ID picks the path; true opens for writing, paired with Store
			// and UnlockObject, while Description passes false to read.
			object o = classID == PT_CLASSIDS.PT_ADMIN_FOLDER_ID ? admin.GetAdminCatalog().OpenAdminFolder(id, true) : admin.GetObjectManagers(classID).Open(id, true);
			((IPTLocalizable)o).SetDescription(description);
			((IPTStorable)o).Store();
			((IPTServerContext)o).UnlockObject();
		}

		private static string Description(IPTSession admin, int classID, int id)
		{
			object o = classID == PT_CLASSIDS.PT_ADMIN_FOLDER_ID ? admin.GetAdminCatalog().OpenAdminFolder(id, false) : admin.GetObjectManagers(classID).Open(id, false);
			return ((IPTLocalizable)o).GetDescription();
		}

		[Fact]
		public void PackageExportsAndImportsAgain()
		{
			// Exports one object of each of several classes, changes them, imports the package
			// over the same portal and checks that descriptions, pages, the user data item and
			// UUID mapping match the package.
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTAdminFolder folder = admin.GetAdminCatalog().CreateAdminFolder(Unclassified, 0);
			((IPTLocalizable)folder).SetName(Unique("Folder"));
			((IPTStorable)folder).Store();
			((IPTServerContext)folder).UnlockObject();
			int folderID = ((IPTServerContext)folder).GetObjectID();
			string userName = Unique("user");
			int userID = Users.Create(admin, userName, "pw");
			// The user's own session adds two pages before export; their IDs are compared with
			// what remains after import.
			IPTMyPages myPages = Server.Connect(userName, "pw").GetMyPages();
			int page1 = myPages.AddPage("one", 1);
			int page2 = myPages.AddPage("two", 1);
			// Each row is {class ID, object ID}; the auth source and global object rows use fixed
			// existing IDs, and row 5 is the external operation used for the UUID checks at the
			// end.
			int[][] objects =
			{
				new[] { PT_CLASSIDS.PT_ADMIN_FOLDER_ID, folderID },
				new[] { PT_CLASSIDS.PT_USERGROUP_ID, Store(admin, PT_CLASSIDS.PT_USERGROUP_ID, Unique("group")) },
				new[] { PT_CLASSIDS.PT_USER_ID, userID },
				new[] { PT_CLASSIDS.PT_AUTHSOURCE_ID, 1 },
				new[] { PT_CLASSIDS.PT_PROPERTY_ID, Store(admin, PT_CLASSIDS.PT_PROPERTY_ID, Unique("property")) },
				new[] { PT_CLASSIDS.PT_EXTOPERATION_ID, Store(admin, PT_CLASSIDS.PT_EXTOPERATION_ID, Unique("operation")) },
				new[] { PT_CLASSIDS.PT_JOB_ID, Store(admin, PT_CLASSIDS.PT_JOB_ID, Unique("job")) },
				new[] { PT_CLASSIDS.PT_GLOBALOBJECT_ID, 2 },
			};
			// Global objects get no description, so this loop and the later ones skip them; every
			// other object reads "exported" in the package.
			foreach (int[] o in objects)
				if (o[0] != PT_CLASSIDS.PT_GLOBALOBJECT_ID)
					SetDescription(admin, o[0], o[1], "exported");

			string package = Path.Combine(Path.GetTempPath(), Unique("package") + ".xml");
			IPTMigrationManager export = (IPTMigrationManager)admin.OpenGlobalObject(PT_GLOBALOBJECTS_MIGRATIONMANAGER, false);
			// The package is written to this file, and each ExportObject result only reaches it
			// through StoreObjectInExportPackage.
			export.InitializeForExport(package);
			foreach (int[] o in objects)
				export.StoreObjectInExportPackage(export.ExportObject(o[0], o[1], PortalObjectsFactory.CreatePropertyBag()));
			// Checked after InitializeForImport to show free-form data rides along in the package.
			export.WriteUserDataItemToPackage("note", "from the test");
			export.EndExport();

			// Descriptions become "changed" and two pages are added after export, so the import
			// has to undo both.
			foreach (int[] o in objects)
				if (o[0] != PT_CLASSIDS.PT_GLOBALOBJECT_ID)
					SetDescription(admin, o[0], o[1], "changed");
			myPages.AddPage("three", 1);
			myPages.AddPage("four", 1);

			// Imported over the same portal, each object takes back what the package holds.
			IPTMigrationManager import = (IPTMigrationManager)admin.OpenGlobalObject(PT_GLOBALOBJECTS_MIGRATIONMANAGER, false);
			import.InitializeForImport(package);
			Assert.Equal("from the test", import.ReadUserDataItemFromPackage("note"));
			// One list per row, in the same order as objects; each class has exactly one object in
			// the package, so index 0 retrieves it.
			XPArrayList[] lists = new XPArrayList[objects.Length];
			for (int i = 0; i < objects.Length; i++)
			{
				lists[i] = new XPArrayList();
				Assert.Equal(1, import.GetObjectCount(objects[i][0]));
				lists[i].Add(import.RetrieveObjectFromImportPackage(0, objects[i][0]));
			}
			import.PerformImport(lists, false, true, false, false);
			import.EndImport();
			// The package file can go once EndImport is done; the import manager is still used
			// below for UUID queries.
			File.Delete(package);
			foreach (int[] o in objects)
				if (o[0] != PT_CLASSIDS.PT_GLOBALOBJECT_ID)
					Assert.Equal("exported", Description(admin, o[0], o[1]));
			// The user's pages beyond the package's two are deleted; the first two stay.
			IPTQueryResult pages = myPages.QueryPages(0);
			// Rows come back in the order the pages were added, with the page ID in column 1.
			Assert.Equal(2, pages.RowCount());
			Assert.Equal(page1, pages.ItemAsInt(0, 1));
			Assert.Equal(page2, pages.ItemAsInt(1, 1));

			// UUIDs and the status of the imported objects.
			int op = objects[5][1];
			// ObjectIDToUUID and UUIDToObjectID are inverses; the returned array holds the class
			// ID at index 0 and the object ID at index 1, as objects, hence Convert.ToInt32.
			string uuid = import.ObjectIDToUUID(PT_CLASSIDS.PT_EXTOPERATION_ID, op);
			object[] ids = import.UUIDToObjectID(uuid);
			Assert.Equal(PT_CLASSIDS.PT_EXTOPERATION_ID, Convert.ToInt32(ids[0]));
			Assert.Equal(op, Convert.ToInt32(ids[1]));
			Assert.True(import.QueryMigrationHistory(PT_CLASSIDS.PT_EXTOPERATION_ID, op).RowCount() >= 1);
		}

		// A stored job with two operations in its list, exported alone to a new package.
		private static int ExportedJobWithTwoOperations(IPTSession admin, out int op1, out int op2, out string package)
		{
			// Two operations are stored first so the job's list can refer to them.
			op1 = Store(admin, PT_CLASSIDS.PT_EXTOPERATION_ID, Unique("operation"));
			op2 = Store(admin, PT_CLASSIDS.PT_EXTOPERATION_ID, Unique("operation"));
			IPTObjectManager jobs = admin.GetObjectManagers(PT_CLASSIDS.PT_JOB_ID);
			IPTJob job = (IPTJob)jobs.Create(Unclassified);
			((IPTLocalizable)job).SetName(Unique("job"));
			((IPTStorable)job).Store();
			// Both entries pass -1 as the first argument; the tests expect op1 then op2 in that
			// order afterwards.
			job.AddJobListEntry(-1, PT_CLASSIDS.PT_EXTOPERATION_ID, op1);
			job.AddJobListEntry(-1, PT_CLASSIDS.PT_EXTOPERATION_ID, op2);
			((IPTServerContext)job).UnlockObject();
			int id = ((IPTServerContext)job).GetObjectID();

			package = Path.Combine(Path.GetTempPath(), Unique("package") + ".xml");
			IPTMigrationManager export = (IPTMigrationManager)admin.OpenGlobalObject(PT_GLOBALOBJECTS_MIGRATIONMANAGER, false);
			export.InitializeForExport(package);
			export.StoreObjectInExportPackage(export.ExportObject(PT_CLASSIDS.PT_JOB_ID, id, PortalObjectsFactory.CreatePropertyBag()));
			export.EndExport();
			// The job's ID is returned; the two operation IDs and the package path come back
			// through the out parameters.
			return id;
		}

		// Imports the job of a package, as a new job where it is gone, and deletes the package file.
		private static IPTMigrationManager ImportJob(IPTSession admin, string package)
		{
			// The package holds only the job, so it is at index 0; the manager is returned so
			// callers can still map UUIDs after EndImport.
			IPTMigrationManager import = (IPTMigrationManager)admin.OpenGlobalObject(PT_GLOBALOBJECTS_MIGRATIONMANAGER, false);
			import.InitializeForImport(package);
			XPArrayList list = new XPArrayList();
			list.Add(import.RetrieveObjectFromImportPackage(0, PT_CLASSIDS.PT_JOB_ID));
			import.PerformImport(new[] { list }, false, true, false, false);
			import.EndImport();
			File.Delete(package);
			return import;
		}

		// A job the import creates takes its operation list along, in order.
		[Fact]
		public void ImportedJobKeepsItsOperations()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager jobs = admin.GetObjectManagers(PT_CLASSIDS.PT_JOB_ID);
			int op1, op2;
			string package;
			int id = ExportedJobWithTwoOperations(admin, out op1, out op2, out package);
			// The UUID is read before the job is deleted, since it is the only key left for
			// finding the recreated job.
			string uuid = ((IPTMigrationManager)admin.OpenGlobalObject(PT_GLOBALOBJECTS_MIGRATIONMANAGER, false)).ObjectIDToUUID(PT_CLASSIDS.PT_JOB_ID, id);
			jobs.Delete(id);

			// The job is gone, so the import creates it again.
			IPTMigrationManager import = ImportJob(admin, package);
			// Index 1 of the mapping is the object ID the import gave the recreated job, which
			// differs from the deleted one.
			int imported = Convert.ToInt32(import.UUIDToObjectID(uuid)[1]);
			Assert.NotEqual(id, imported);
			// List rows are read by the operation object ID column; row order must match the
			// export order.
			IPTQueryResult operations = ((IPTJob)jobs.Open(imported, false)).QueryJobList();
			Assert.Equal(2, operations.RowCount());
			Assert.Equal(op1, operations.ItemAsInt(0, PT_PROPIDS.PT_PROPID_JOB_OPERATIONOBJECTID));
			Assert.Equal(op2, operations.ItemAsInt(1, PT_PROPIDS.PT_PROPID_JOB_OPERATIONOBJECTID));
			jobs.Delete(imported);
		}

		// An operation that is gone from the portal is left out, and the ones after it still come along.
		[Fact]
		public void ImportedJobSkipsAMissingOperation()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager jobs = admin.GetObjectManagers(PT_CLASSIDS.PT_JOB_ID);
			int op1, op2;
			string package;
			int id = ExportedJobWithTwoOperations(admin, out op1, out op2, out package);
			// Only the operation is deleted, so the job still exists and the import updates it
			// under the same ID.
			admin.GetObjectManagers(PT_CLASSIDS.PT_EXTOPERATION_ID).Delete(op1);

			IPTMigrationManager import = ImportJob(admin, package);
			IPTQueryResult operations = ((IPTJob)jobs.Open(id, false)).QueryJobList();
			// op1 no longer exists, so one row is left, holding op2.
			Assert.Equal(1, operations.RowCount());
			Assert.Equal(op2, operations.ItemAsInt(0, PT_PROPIDS.PT_PROPID_JOB_OPERATIONOBJECTID));
			jobs.Delete(id);
		}

		/// <summary>
		/// Sets a migration status on one operation and queries it back, then filters objects by
		/// status with integer, text and date columns and checks that bad filters throw.
		/// </summary>
		[Fact]
		public void StatusQueriesTakeTypedFilters()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTMigrationManager migration = (IPTMigrationManager)admin.OpenGlobalObject(PT_GLOBALOBJECTS_MIGRATIONMANAGER, false);
			string name = Unique("operation");
			int op = Store(admin, PT_CLASSIDS.PT_EXTOPERATION_ID, name);
			// Sets status 1 with a note for every ID in the array; QueryMigrationStatus then
			// returns that status.
			migration.BulkSetMigrationStatus(PT_CLASSIDS.PT_EXTOPERATION_ID, new[] { op }, 1, "to migrate");
			Assert.Equal(1, migration.QueryMigrationStatus(PT_CLASSIDS.PT_EXTOPERATION_ID, op));

			// An integer column takes an integer, a text column a string, a date column a date.
			object[][] byID = { new object[] { PT_PROPIDS.PT_PROPID_OBJECTID }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { op } };
			// Status 1 selects the object marked above; filtering on its own ID leaves exactly one
			// row.
			IPTQueryResult found = migration.QueryObjectsByStatus(PT_CLASSIDS.PT_EXTOPERATION_ID, 1, 0, -1, byID);
			Assert.Equal(1, found.RowCount());
			Assert.Equal(name, found.ItemAsString(0, PT_PROPIDS.PT_PROPID_NAME));
			// Substring(4) drops the first four letters, so "operation" plus suffix becomes
			// "ation" plus suffix; the random suffix keeps the match to one row.
			object[][] byName = { new object[] { PT_PROPIDS.PT_PROPID_NAME }, new object[] { PT_FILTEROPS.PT_FILTEROP_CONTAINS }, new object[] { name.Substring(4) } };
			Assert.Equal(1, migration.QueryObjectsByStatus(PT_CLASSIDS.PT_EXTOPERATION_ID, 1, 0, -1, byName).RowCount());
			// Other objects may also have dates after this one, so only membership of op is
			// checked.
			object[][] byDate = { new object[] { PT_PROPIDS.PT_PROPID_MIGRATION_DATE }, new object[] { PT_FILTEROPS.PT_FILTEROP_GT }, new object[] { new XPDateTime(2000, 1, 1) } };
			Assert.Contains(op, Ids(migration.QueryObjectsByStatus(PT_CLASSIDS.PT_EXTOPERATION_ID, 1, 0, -1, byDate)));
			// Unknown columns and a folder filter outside cards are refused.
			Assert.ThrowsAny<Exception>(() => migration.QueryObjectsByStatus(PT_CLASSIDS.PT_EXTOPERATION_ID, 1, 0, -1,
				new object[][] { new object[] { PT_PROPIDS.PT_PROPID_JOB_LISTINDEX }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { 1 } }));
			// The catalog folder column is refused for this class, as is the job list index column
			// above.
			Assert.ThrowsAny<Exception>(() => migration.QueryObjectsByStatus(PT_CLASSIDS.PT_EXTOPERATION_ID, 1, 0, -1,
				new object[][] { new object[] { PT_PROPIDS.PT_PROPID_MIGRATION_CATALOGFOLDER_ID }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { 1 } }));
		}

		[Fact]
		public void RemoteMigrationThroughTheWebService()
		{
			// Builds a temporary data directory the SOAP server serves from: migration/objects for
			// exported packages and migration/portlets for portlet data.
			string data = Path.Combine(Path.GetTempPath(), Unique("soapdata"));
			Directory.CreateDirectory(Path.Combine(data, "migration", "objects"));
			Directory.CreateDirectory(Path.Combine(data, "migration", "portlets"));
			// The test pairs this file with ExportPackage for {512} and {7} and expects its
			// content back.
			string held = Path.Combine(data, "migration", "objects", "512-7.xml");
			File.WriteAllText(held, "<project>Plans</project>");
			File.WriteAllText(Path.Combine(data, "migration", "portlets", "{A}.txt"), "portlet data");
			// Port 0 lets the system choose a free port, read back through soap.Url; the using
			// block stops the server.
			using (soapservices.SoapServer soap = new soapservices.SoapServer(data).Start("127.0.0.1", 0))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTWebService ws = SoapService(admin, "migration service", 0, "PTC_HTTPMWS_MWSURL", soap.Url);
				int wsID = ws.GetObjectID();

				// The remote portal's service exports what it holds; the package travels in a portal package.
				IPTMigrationManager export = (IPTMigrationManager)admin.OpenGlobalObject(PT_GLOBALOBJECTS_MIGRATIONMANAGER, false);
				IXPPropertyBag migrationInfo = PortalObjectsFactory.CreatePropertyBag();
				migrationInfo.Write("requestor", "test");
				// The remote export returns the held file's content; with 8 in place of 7 no file
				// matches and the call throws.
				string remote = export.GetProvider(wsID).ExportPackage(migrationInfo, new[] { 512 }, new[] { 7 });
				Assert.Contains("Plans", remote);
				Assert.ThrowsAny<Exception>(() => export.GetProvider(wsID).ExportPackage(migrationInfo, new[] { 512 }, new[] { 8 }));
				string package = Path.Combine(data, "package.xml");
				export.InitializeForExport(package);
				// The remote package is stored in the portal package under the web service's ID.
				export.WriteMWSDataItemToPackage(wsID, remote);
				export.EndExport();

				// Imported, the package goes back to the service, which holds its objects again.
				File.Delete(held);
				IPTMigrationManager import = (IPTMigrationManager)admin.OpenGlobalObject(PT_GLOBALOBJECTS_MIGRATIONMANAGER, false);
				import.InitializeForImport(package);
				import.ImportMigrationWebServices();
				import.EndImport();
				Assert.Equal("<project>Plans</project>", File.ReadAllText(held));
				// A direct ImportPackage call on the provider returns 1.
				Assert.Equal(1, import.GetProvider(wsID).ImportPackage(migrationInfo, remote));

				// A remote portlet hands over its data at the source and takes it at the destination, call after call.
				IPTRemoteMigrationContext context = new com.dalrilia.server.impl.migration.PTRemoteMigrationContext(ws);
				object[][] prefs = { new object[] { "color", "blue" } };
				string portletData = context.BeginMigrationAtSource(soap.Url, "{PORTAL}", "{A}", prefs);
				Assert.Equal("portlet data", portletData);
				context.EndMigrationAtDestination(soap.Url, "{PORTAL}", "{B}", prefs, portletData);
				Assert.Equal("portlet data", context.BeginMigrationAtSource(soap.Url, "{PORTAL}", "{B}", prefs));
				Assert.ThrowsAny<Exception>(() => context.BeginMigrationAtSource(soap.Url, "{PORTAL}", "{C}", prefs));
				// The web service is deleted inside the block, before the server stops.
				admin.GetObjectManagers(PT_CLASSIDS.PT_WEBSERVICE_ID).Delete(wsID);
			}
			// Runs after the server is disposed, removing every file the tests and the server
			// wrote.
			Directory.Delete(data, true);
		}

		/// <summary>A stored web service that calls the SOAP stand-in at url, named by the setting, with literal encoding.</summary>
		private static IPTWebService SoapService(IPTSession admin, string name, int personalization, string setting, string url)
		{
			// Each service gets a fresh provider CLSID in braced, uppercase "B" form, and the
			// setting key carries the server URL.
			IPTWebService ws = (IPTWebService)admin.GetObjectManagers(PT_CLASSIDS.PT_WEBSERVICE_ID).Create(Unclassified);
			ws.SetName(Unique(name));
			ws.SetProviderCLSID(Guid.NewGuid().ToString("B").ToUpperInvariant());
			ws.SetSupportsPersonalization(personalization);
			IXPPropertyBag info = PortalObjectsFactory.CreatePropertyBag();
			info.Write(setting, url);
			info.Write("PTC_HTTPSOAP_ENCODED", 0);
			ws.SetProviderInfo(info);
			ws.Store();
			ws.UnlockObject();
			return ws;
		}

		/// <summary>
		/// Collects the object ID column of every row so Assert.Contains can look for one ID.
		/// </summary>
		private static int[] Ids(IPTQueryResult result)
		{
			int[] ids = new int[result.RowCount()];
			for (int i = 0; i < ids.Length; i++)
				ids[i] = result.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID);
			return ids;
		}

		// A remote portlet's data travels with its portlet, through PTGadget's export (BeginMigrationAtSource)
		// and import (EndMigrationAtDestination).
		[Fact]
		public void RemotePortletDataTravelsWithItsPortlet()
		{
			// Only the portlets folder is needed; the portlet's data file is named by its UUID.
			string data = Path.Combine(Path.GetTempPath(), Unique("soapdata"));
			string portlets = Path.Combine(data, "migration", "portlets");
			Directory.CreateDirectory(portlets);
			using (soapservices.SoapServer soap = new soapservices.SoapServer(data).Start("127.0.0.1", 0))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				// This service takes 32 for personalization and the gadget migration URL setting,
				// unlike the migration service test.
				IPTWebService ws = SoapService(admin, "remote portlet service", 32, "PTC_HTTPGADGET_MIGRATIONURL", soap.Url);
				IPTGadget portlet = (IPTGadget)admin.GetObjectManagers(PT_CLASSIDS.PT_GADGET_ID).Create(Unclassified);
				portlet.Initialize("{61266621-F525-11D3-9BE3-0050DAC4C6FA}");
				((IPTLocalizable)portlet).SetName(Unique("remote portlet"));
				portlet.SetWebServiceID(ws.GetObjectID());
				((IPTStorable)portlet).Store();
				((IPTServerContext)portlet).UnlockObject();
				int id = ((IPTServerContext)portlet).GetObjectID();
				// The data file name is the portlet's UUID plus ".txt".
				string held = Path.Combine(portlets, ((IPTMigratable)portlet).GetObjectUUID() + ".txt");
				File.WriteAllText(held, "portlet data");

				string package = Path.Combine(data, "package.xml");
				IPTMigrationManager export = (IPTMigrationManager)admin.OpenGlobalObject(PT_GLOBALOBJECTS_MIGRATIONMANAGER, false);
				export.InitializeForExport(package);
				export.StoreObjectInExportPackage(export.ExportObject(PT_CLASSIDS.PT_GADGET_ID, id, PortalObjectsFactory.CreatePropertyBag()));
				export.EndExport();
				// The data changes after export, so reading "portlet data" after import shows the
				// package carried the exported data to the server.
				File.WriteAllText(held, "changed");

				IPTMigrationManager import = (IPTMigrationManager)admin.OpenGlobalObject(PT_GLOBALOBJECTS_MIGRATIONMANAGER, false);
				import.InitializeForImport(package);
				XPArrayList list = new XPArrayList();
				list.Add(import.RetrieveObjectFromImportPackage(0, PT_CLASSIDS.PT_GADGET_ID));
				import.PerformImport(new[] { list }, false, true, false, false);
				import.EndImport();
				Assert.Equal("portlet data", File.ReadAllText(held));
				// The portlet is deleted before the web service it refers to.
				admin.GetObjectManagers(PT_CLASSIDS.PT_GADGET_ID).Delete(id);
				admin.GetObjectManagers(PT_CLASSIDS.PT_WEBSERVICE_ID).Delete(ws.GetObjectID());
			}
			Directory.Delete(data, true);
		}

	}
}
