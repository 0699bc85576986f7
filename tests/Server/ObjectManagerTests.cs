using System;
using com.dalrilia.server;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>The session's object managers and global objects of the users, community, admin and core parts.</summary>
	[Collection("PT_HOME")]
	public class ObjectManagerTests
	{
		// users: 1 user, 2 group, 3 auth source, 7 profile source, 59/60 profile page/section;
		// community: 8 subportal, 44 invitation, 54 community template, 56 page template,
		// 512 community, 514 page, 515 site map folder, 520 guest login.
		private static readonly int[] Classes = { 1, 2, 3, 7, 8, 44, 54, 56, 59, 60, 512, 514, 515, 520 };

		[Fact]
		public void ManagersAndGlobalObjectsWork()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			int mask = PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME;
			foreach (int classID in Classes)
				Assert.True(admin.GetObjectManagers(classID).Query(mask, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, null).RowCount() >= 0, "class " + classID);
			IPTQueryResult users = admin.GetObjectManagers(1).Query(mask, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, null);
			Assert.Equal("Administrator", users.ItemAsString(0, PT_PROPIDS.PT_PROPID_NAME));
			Assert.ThrowsAny<Exception>(() => admin.GetObjectManagers(9999));

			foreach (int id in new[] { 3, 51, 52, 53, 55, 57, 58, 102, 103 })
				Assert.NotNull(admin.OpenGlobalObject(id, false));
			Assert.ThrowsAny<Exception>(() => admin.OpenGlobalObject(20, false));
			// Some global objects are for Administrators only.
			Assert.ThrowsAny<Exception>(() => Server.Connect("Guest", "").OpenGlobalObject(102, false));

			// The server config settings (53) as the seed rows hold them; a write is shown by the lock-out test.
			IPTServerConfigSettings settings = (IPTServerConfigSettings)admin.OpenGlobalObject(53, false);
			Assert.Equal("6.50.000", settings.GetSettingAsString(PT_SERVER_CONFIG_SETTINGNAME.PT_SCHEMA_VERSION));
			Assert.Equal(15250, settings.GetSettingAsInt(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_PORT_NUMBER));
		}

		[Fact]
		public void ActivityRights()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTListManager activities = (IPTListManager)admin.OpenGlobalObject(PT_GLOBALOBJECTS_ACTIVITY, false);
			string uri = "urn:test:" + Guid.NewGuid().ToString("N");
			int id = activities.AddItem(new object[][] { new object[] { 16, 32, 65536 }, new object[] { "Test right", "for the tests", uri } });
			((IPTActivityGroups)activities).GrantRightToGroups(id, new object[] { 51 });
			// Everyone holds it now, the guest too.
			Assert.True(Server.Connect("Guest", "").GetSessionInfo().CheckForActivityRight(uri));
			Assert.Equal(1, ((IPTActivityGroups)activities).QueryAllGroups(id).RowCount());
			((IPTActivityGroups)activities).RevokeRightFromGroups(id, new object[] { 51 });
			Assert.Equal(0, ((IPTActivityGroups)activities).QueryAllGroups(id).RowCount());
			activities.DeleteItem(id);
			Assert.Equal(0, activities.QueryItems(-1, 0, -1, new object[][] { new object[] { 65536 }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { uri } }).RowCount());
		}

		[Fact]
		public void AnAdministratorAsksForAnotherUsersRealAccess()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			int template = CommunityTests.CreateTemplate(admin, "Access" + Guid.NewGuid().ToString("N").Substring(0, 8));
			IPTObjectManager templates = admin.GetCommunityTemplates();
			Assert.True(templates.IsObjectAccessible(template, 1, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_ADMIN));
			// The Guest's own rights, not the asking Administrator's.
			Assert.False(templates.IsObjectAccessible(template, 2, PT_ACCESS_LEVELS.PT_ACCESS_LEVEL_EDIT));
		}

		[Fact]
		public void LocalizedStringsOfIdsWithTheSameDigitsStayApart()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			var session = ((com.dalrilia.server.impl.core.PTSession)admin).GetInternalSession();
			var strings = com.dalrilia.server.impl.core.PTLocalizedStrings.g_cacheLocalizedStrings;
			try
			{
				// Class 1 item 23 and class 12 item 3.
				Assert.True(strings.SetString(session, 1, 23, 1, "de", "Eins"));
				Assert.True(strings.SetString(session, 12, 3, 1, "de", "Zwei"));
				Assert.Equal("Eins", strings.LookupString(session, 1, 23, 1, "de"));
				Assert.Equal("Zwei", strings.LookupString(session, 12, 3, 1, "de"));
			}
			finally
			{
				strings.DeleteString(session, 1, 23, 1, "de");
				strings.DeleteString(session, 12, 3, 1, "de");
			}
		}

		private const int PT_GLOBALOBJECTS_ACTIVITY = 55;
	}
}
