using System;
using System.IO;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>
	/// Administration from the server start: admin folders, audit, the document type map,
	/// activity rights and the upgrade manager's start.
	/// </summary>
	[Collection("PT_HOME")]
	public class AdministrationTests
	{
		private const int Root = PT_INTRINSICS.PT_ADMIN_FOLDER_ROOTFOLDER;
		private const int Unclassified = PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS;
		private const int NameID = PT_PROPIDS.PT_PROPID_NAME;
		private const int ObjectID = PT_PROPIDS.PT_PROPID_OBJECTID;

		private static int NewFolder(IPTAdminCatalog catalog, int parentID, string name)
		{
			IPTAdminFolder folder = catalog.CreateAdminFolder(parentID, 0);
			folder.SetName(name);
			folder.Store();
			folder.UnlockObject();
			return folder.GetObjectID();
		}

		private static bool HasSubfolder(IPTAdminCatalog catalog, int parentID, string name)
		{
			IPTQueryResult sub = catalog.OpenAdminFolder(parentID, false).QuerySubfolders(ObjectID | NameID, 1, null, 0, -1, null);
			for (int i = 0; i < sub.RowCount(); i++)
				if (name == sub.ItemAsString(i, NameID))
					return true;
			return false;
		}

		[Fact]
		public void AdminFolders()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTAdminCatalog catalog = admin.GetAdminCatalog();
			string tag = Guid.NewGuid().ToString("N").Substring(0, 12);
			int a = NewFolder(catalog, Root, "A " + tag);
			int b = NewFolder(catalog, Root, "B " + tag);
			Assert.True(HasSubfolder(catalog, Root, "A " + tag));

			// Rename, and read the name and path back from a fresh open.
			IPTAdminFolder folder = catalog.OpenAdminFolder(a, true);
			folder.SetName("Renamed " + tag);
			folder.Store();
			folder.UnlockObject();
			Assert.Equal("Renamed " + tag, catalog.OpenAdminFolder(a, false).GetName());

			// Move B under A; move a user from Unclassified Objects into B.
			catalog.MoveAdminFolder(b, a);
			IPTAdminFolder moved = catalog.OpenAdminFolder(b, false);
			Assert.Equal(a, moved.GetParentFolderID());
			Assert.EndsWith("Renamed " + tag + "\\B " + tag, moved.GetPath());
			int user = Users.Create(admin, "Folder user " + tag, "pw");
			Assert.Equal(0, Convert.ToInt32(catalog.MoveObjectsBetweenAdminFolders(new object[][] { new object[] { PT_CLASSIDS.PT_USER_ID }, new object[] { user } }, Unclassified, b)[0]));
			Assert.Equal(b, ((IPTObject)admin.GetUsers().Open(user, false)).GetAdminFolderID());

			// Copy B (with its name) to the root.
			catalog.CopyAdminFolder(b, Root);
			Assert.True(HasSubfolder(catalog, Root, "B " + tag));

			// The user goes back (deleting users is the users part's job); then delete A with B under it.
			catalog.MoveObjectsBetweenAdminFolders(new object[][] { new object[] { PT_CLASSIDS.PT_USER_ID }, new object[] { user } }, b, Unclassified);
			Assert.Equal(Unclassified, ((IPTObject)admin.GetUsers().Open(user, false)).GetAdminFolderID());
			catalog.DeleteAdminFolder(a);
			Assert.False(HasSubfolder(catalog, Root, "Renamed " + tag));
			Assert.ThrowsAny<Exception>(() => catalog.OpenAdminFolder(b, false));
			// Built-in folders stay.
			Assert.ThrowsAny<Exception>(() => catalog.DeleteAdminFolder(Unclassified));
		}

		[Fact]
		public void SiblingsOfOneNameAreRenamed()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTAdminCatalog catalog = admin.GetAdminCatalog();
			int parent = NewFolder(catalog, Root, "Parent " + Guid.NewGuid().ToString("N").Substring(0, 12));
			// The second insert fails on IX_PTADMINFOLDERNAMES' key and is stored as "Reports (2)".
			int first = NewFolder(catalog, parent, "Reports");
			int second = NewFolder(catalog, parent, "Reports");
			Assert.Equal("Reports", catalog.OpenAdminFolder(first, false).GetName());
			Assert.Equal("Reports (2)", catalog.OpenAdminFolder(second, false).GetName());
			catalog.DeleteAdminFolder(parent);
		}

		[Fact]
		public void Audit()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTAuditManager audit = (IPTAuditManager)admin.OpenGlobalObject(103, false);
			IPTAdminCatalog catalog = admin.GetAdminCatalog();
			int state = audit.GetAuditingState();
			string path = audit.GetArchivePath();
			int daysInDB = audit.GetDaysInDB(), daysInArchive = audit.GetDaysInArchive();
			string archive = Path.Combine(Path.GetTempPath(), "audit-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(archive);
			try
			{
				// Archive settings.
				audit.SetArchivePath(archive);
				audit.SetDaysInDB(7);
				audit.SetDaysInArchive(30);
				Assert.Equal(archive, audit.GetArchivePath());
				Assert.Equal(7, audit.GetDaysInDB());
				Assert.Equal(30, audit.GetDaysInArchive());

				// Auditing of stores (type 1) on: storing a folder leaves a message in its history.
				audit.TurnOnAuditing(1);
				Assert.Equal(1, audit.GetAuditingState());
				string name = "Audited " + Guid.NewGuid().ToString("N").Substring(0, 12);
				int folder = NewFolder(catalog, Root, name);
				int mask = PT_PROPIDS.PT_PROPID_OBJECTID | 2 | 8388608 | 524288 | 2097152;
				IPTQueryResult history = audit.QueryChangedHistory(mask, -1, PT_CLASSIDS.PT_ADMIN_FOLDER_ID, new[] { folder }, 0, -1);
				Assert.True(history.RowCount() >= 1);
				Assert.Equal("Admin Folder", history.ItemAsString(0, 8388608));
				Assert.Equal("Administrator", history.ItemAsString(0, 2097152));
				Assert.Contains(name, history.ItemAsString(0, 524288));
				// The same message among all messages of type 1, filtered by object ID.
				object[][] filter = { new object[] { PT_PROPIDS.PT_PROPID_OBJECTID, 2 }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ, PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { folder, PT_CLASSIDS.PT_ADMIN_FOLDER_ID } };
				Assert.Equal(history.RowCount(), audit.QueryAuditMsgs(mask, 1, 0, -1, filter, 0).RowCount());
				Assert.Equal(0, audit.QueryAuditMsgs(mask, 2, 0, -1, filter, 0).RowCount());
				// A filter on a column the messages lack is refused.
				Assert.ThrowsAny<Exception>(() => audit.QueryAuditMsgs(mask, -1, 0, -1, new object[][] { new object[] { 4 }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { 1 } }, 0));

				// Off: the next store leaves nothing.
				audit.TurnOffAuditing();
				Assert.Equal(0, audit.GetAuditingState());
				IPTAdminFolder f = catalog.OpenAdminFolder(folder, true);
				f.SetName(name + " 2");
				f.Store();
				f.UnlockObject();
				Assert.Equal(history.RowCount(), audit.QueryChangedHistory(mask, -1, PT_CLASSIDS.PT_ADMIN_FOLDER_ID, new[] { folder }, 0, -1).RowCount());

				// Discarding old messages: those of type 1 up to now go, and so do the archive's
				// audit files older than their own cut-off; other files stay.
				string oldLog = Path.Combine(archive, "audit old.log"), newLog = Path.Combine(archive, "audit new.log"), other = Path.Combine(archive, "other.log");
				foreach (string file in new[] { oldLog, newLog, other })
					File.WriteAllText(file, "x");
				File.SetLastWriteTimeUtc(oldLog, DateTime.UtcNow.AddDays(-40));
				File.SetLastWriteTimeUtc(other, DateTime.UtcNow.AddDays(-40));
				Assert.True(audit.DiscardOldAuditMsgs(1, new XPDateTime(DateTime.UtcNow.AddHours(1)), new XPDateTime(DateTime.UtcNow.AddDays(-30))) >= 1);
				Assert.Equal(0, audit.QueryChangedHistory(mask, -1, PT_CLASSIDS.PT_ADMIN_FOLDER_ID, new[] { folder }, 0, -1).RowCount());
				Assert.False(File.Exists(oldLog));
				Assert.True(File.Exists(newLog) && File.Exists(other));
				catalog.DeleteAdminFolder(folder);
			}
			finally
			{
				audit.TurnOnAuditing(state);
				audit.SetArchivePath(path);
				audit.SetDaysInDB(daysInDB);
				audit.SetDaysInArchive(daysInArchive);
				Directory.Delete(archive, true);
			}
		}

		[Fact]
		public void AuditLevelChangeIsReadBack()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTAuditManager audit = (IPTAuditManager)admin.OpenGlobalObject(103, false);
			int state = audit.GetAuditingState();
			try
			{
				// The change is written as a message of class 0, the global objects.
				audit.TurnOnGlobalAuditing(3);
				object[][] global = { new object[] { 2 }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { PT_CLASSIDS.PT_GLOBALOBJECT_ID } };
				IPTQueryResult msgs = audit.QueryAuditMsgs(8388608 | 524288, 2, 0, -1, global, 0);
				Assert.True(msgs.RowCount() >= 1);
				Assert.Equal("Audit level changed, lAuditMask=3", msgs.ItemAsString(0, 524288));
				Assert.Equal("Global Object", msgs.ItemAsString(0, 8388608));
			}
			finally
			{
				audit.TurnOnAuditing(state);
			}
		}

		[Fact]
		public void DocumentTypeMap()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			const int Mime = 1001;
			// A document type to map to.
			IPTObjectManager types = admin.GetDocumentTypes();
			IPTObject type = (IPTObject)types.Create(Unclassified);
			((IPTLocalizable)type).SetName("Map type " + Guid.NewGuid().ToString("N").Substring(0, 12));
			((IPTStorable)type).Store();
			((IPTServerContext)type).UnlockObject();
			int typeID = ((IPTServerContext)type).GetObjectID();

			IPTDocumentTypeMap map = (IPTDocumentTypeMap)admin.OpenGlobalObject(1, true);
			// The registered sections, with their names; an unregistered one is refused.
			map.AddSection(Mime);
			IPTQueryResult sections = map.GetSections();
			bool found = false;
			for (int i = 0; i < sections.RowCount(); i++)
				found |= Mime == sections.ItemAsInt(i, 65536) && "MIME" == sections.ItemAsString(i, 131072);
			Assert.True(found);
			Assert.ThrowsAny<Exception>(() => map.AddSection(4242));
			Assert.Contains("text/plain", map.GetSuggestedIdentifiers(Mime)[0]);

			// Mappings and lookups: the first pattern that matches wins.
			map.SetMappings(Mime, new object[][] { new object[] { "text/x-test-*", "*" }, new object[] { typeID, typeID } });
			Assert.Equal(typeID, map.LookupSuggested(Mime, "text/x-test-one"));
			Assert.Equal(typeID, ((IPTServerContext)map.GetSuggestedDocumentType(Mime, "text/x-test-one")).GetObjectID());
			((IPTStorable)map).Store();
			((IPTServerContext)map).UnlockObject();

			// Reopened, the map holds what was stored.
			IPTDocumentTypeMap again = (IPTDocumentTypeMap)admin.OpenGlobalObject(1, true);
			object[][] mappings = again.GetMappings(Mime);
			Assert.Equal(new object[] { "text/x-test-*", "*" }, mappings[0]);
			Assert.Equal(typeID, Convert.ToInt32(mappings[1][0]));
			again.RemoveSection(Mime);
			Assert.ThrowsAny<Exception>(() => again.GetMappings(Mime));
			((IPTStorable)again).Store();
			((IPTServerContext)again).UnlockObject();
		}

		[Fact]
		public void ActivityRightOfAnAddedItem()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTListManager activities = (IPTListManager)admin.OpenGlobalObject(55, false);
			string uri = "urn:test:" + Guid.NewGuid().ToString("N");
			int id = activities.AddItem(new object[][] { new object[] { 16, 32, 65536 }, new object[] { "Right " + uri, "added", uri } });
			IPTMigratable right = ((IPTActivityGroups)activities).GetActivityRight(id);
			Assert.False(string.IsNullOrEmpty(right.GetObjectUUID()));
			Assert.Equal(6, right.GetObjectClass());
			activities.DeleteItem(id);
			Assert.ThrowsAny<Exception>(() => ((IPTActivityGroups)activities).GetActivityRight(id));
		}

		[Fact]
		public void UpgradeManagerStart()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTServerConfigSettings settings = (IPTServerConfigSettings)admin.OpenGlobalObject(53, false);
			IPTUpgradeManager upgrade = PortalObjectsFactory.CreateUpgradeManager();
			// Nothing before a Connect; this database is at 6.50.000 already and is refused.
			Assert.ThrowsAny<Exception>(() => upgrade.QueryParametersRequiredForUpgrade());
			Exception refused = Assert.ThrowsAny<Exception>(() => upgrade.Connect("Administrator", Server.AdminPassword));
			Assert.Contains("already on latest version (6.50.000)", refused.Message);

			// A database of an older schema: the Administrator's name and password are checked, then the
			// upgrade names the parameters it needs.
			settings.SetSetting(PT_SERVER_CONFIG_SETTINGNAME.PT_SCHEMA_VERSION, "5.01.004");
			try
			{
				Assert.ThrowsAny<Exception>(() => upgrade.Connect("Administrator", "wrong"));
				Assert.ThrowsAny<Exception>(() => upgrade.Connect("Guest", Server.AdminPassword));
				upgrade.Connect("administrator", Server.AdminPassword);
				// Columns key, prompt, data type, default; the search settings default to the database's values.
				object[][] parameters = upgrade.QueryParametersRequiredForUpgrade();
				Assert.Equal(4, parameters.Length);
				int host = Array.IndexOf(parameters[0], "PT_SEARCH_QUERY_HOST_NAME");
				Assert.Equal("127.0.0.1", parameters[3][host]);
				Assert.Equal("Y", parameters[3][Array.IndexOf(parameters[0], "PTSM_Clear_Status")]);
			}
			finally
			{
				settings.SetSetting(PT_SERVER_CONFIG_SETTINGNAME.PT_SCHEMA_VERSION, "6.50.000");
			}
		}
	}
}
