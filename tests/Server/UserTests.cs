using System;
using System.Linq;
using com.dalrilia.server;
using com.dalrilia.server.marshalers;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Users, groups, auth sources and profile sources (issue 16), from the server start.</summary>
	[Collection("PT_HOME")]
	public class UserTests
	{
		private static string Unique(string prefix)
		{
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		private static int Code(Action a)
		{
			return Assert.IsAssignableFrom<PTException>(Record.Exception(a)).GetErrorCode();
		}

		private static int[] Ids(IPTQueryResult r)
		{
			return Enumerable.Range(0, r.RowCount()).Select(i => r.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID)).ToArray();
		}

		private static IPTUserGroup NewGroup(IPTSession admin, string name)
		{
			IPTUserGroup group = (IPTUserGroup)admin.GetObjectManagers(PT_CLASSIDS.PT_USERGROUP_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			group.SetName(name);
			group.Store();
			return group;
		}

		private static IPTUserGroup OpenGroup(IPTSession admin, int id)
		{
			return (IPTUserGroup)admin.GetObjectManagers(PT_CLASSIDS.PT_USERGROUP_ID).Open(id, false);
		}

		[Fact]
		public void UserLifeCycle()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager users = admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID);
			string name = Unique("life");
			int id = Users.Create(admin, name, "first");

			IPTUser user = (IPTUser)users.Open(id, true);
			((IPTLocalizable)user).SetDescription("edited");
			user.SetPassword("second");
			((IPTStorable)user).Store();
			((IPTServerContext)user).UnlockObject();
			Assert.Equal("edited", ((IPTObject)users.Open(id, false)).GetDescription());
			IPTQueryResult found = users.Query(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1,
				new object[][] { new object[] { PT_PROPIDS.PT_PROPID_NAME }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { name } });
			Assert.Equal(new[] { id }, Ids(found));

			// The changed password logs in, the old one no longer.
			Assert.Equal(id, Server.Connect(name, "second").GetSessionInfo().GetCurrentUserID());
			Assert.Equal(PT_RESULTCODES.PT_E_PASSWORDINVALID, Code(() => Server.Connect(name, "first")));
			Assert.Contains(51, Ids(((IPTUser)users.Open(id, false)).QueryFlattenedGroups()));

			users.Delete(id);
			Assert.ThrowsAny<Exception>(() => users.Open(id, false));
			Assert.Equal(PT_RESULTCODES.PT_E_USERNAMENOTFOUND, Code(() => Server.Connect(name, "second")));
			Assert.DoesNotContain(id, Ids(OpenGroup(admin, 51).QueryUsers()));
		}

		[Fact]
		public void GroupsInGroups()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager groups = admin.GetObjectManagers(PT_CLASSIDS.PT_USERGROUP_ID);
			IPTUserGroup top = NewGroup(admin, Unique("top")), middle = NewGroup(admin, Unique("middle")), bottom = NewGroup(admin, Unique("bottom"));
			int t = top.GetObjectID(), m = middle.GetObjectID(), b = bottom.GetObjectID();
			string name = Unique("member");
			int u = Users.Create(admin, name, "pw");
			bottom.AddUsers(u);
			middle.AddChildGroups(b);
			top.AddChildGroups(m);
			// Adding a link twice changes nothing.
			top.AddChildGroups(m);

			Assert.Equal(new[] { m }, Ids(top.QueryDirectChildGroups()));
			Assert.Equal(1, top.QueryDirectChildGroupsCount());
			Assert.Equal(new[] { m }, Ids(bottom.QueryDirectParentGroups()));
			Assert.Equal(new[] { m, t }.OrderBy(x => x), Ids(bottom.QueryFlattenedParentGroups()).OrderBy(x => x));
			Assert.Contains(t, Ids(((IPTUser)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Open(u, false)).QueryFlattenedGroups()));
			Assert.True(((object[])Server.Connect(name, "pw").GetSessionInfo().GetCurrentUserGroupIDs()).Contains(t));

			// A link that closes a circle is refused.
			Assert.Equal(PT_RESULTCODES.PT_E_CIRCULAR_GROUP_STRUCTURE, Code(() => bottom.AddChildGroups(t)));
			Assert.ThrowsAny<Exception>(() => bottom.AddChildGroups(b));

			// A clone takes the members and child groups.
			int copy = groups.Clone(m, Unique("copy"));
			Assert.Equal(new[] { b }, Ids(OpenGroup(admin, copy).QueryDirectChildGroups()));
			Assert.Contains(copy, Ids(bottom.QueryFlattenedParentGroups()));
			groups.Delete(copy);
			Assert.Equal(new[] { m, t }.OrderBy(x => x), Ids(bottom.QueryFlattenedParentGroups()).OrderBy(x => x));

			top.RemoveChildGroups(m);
			Assert.Empty(Ids(top.QueryDirectChildGroups()));
			Assert.Equal(new[] { m }, Ids(bottom.QueryFlattenedParentGroups()));
			top.AddChildGroups(m);

			// Deleting the middle group takes it out of the hierarchy.
			groups.Delete(m);
			Assert.Empty(Ids(bottom.QueryFlattenedParentGroups()));
			Assert.Empty(Ids(top.QueryDirectChildGroups()));
			groups.Delete(t);
			groups.Delete(b);
			admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Delete(u);
		}

		[Fact]
		public void SameLoginNameIsRenamedAndSameGroupNameRefused()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = Unique("twin");
			int first = Users.Create(admin, name, "one");
			int second = Users.Create(admin, name, "two");
			Assert.NotEqual(first, second);
			IPTUser renamed = (IPTUser)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Open(second, false);
			Assert.Equal(name + " (2)", renamed.GetLoginName());
			Assert.Equal(second, Server.Connect(name + " (2)", "two").GetSessionInfo().GetCurrentUserID());
			Assert.Equal(first, Server.Connect(name, "one").GetSessionInfo().GetCurrentUserID());

			// Without automatic renaming the database refuses the duplicate.
			IPTServerContext twin = (IPTServerContext)admin.GetObjectManagers(PT_CLASSIDS.PT_USER_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			twin.SetServerContextSettings(PT_SERVERCONTEXT_SETTINGS.PT_SERVERCONTEXT_AUTOUNIQUENAMING, 0);
			((IPTLocalizable)twin).SetName(name);
			Assert.Equal(PT_RESULTCODES.PT_E_NAMENOTUNIQUE, Code(() => ((IPTStorable)twin).Store()));
		}
	}
}
