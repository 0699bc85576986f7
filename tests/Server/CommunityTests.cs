using System;
using com.dalrilia.server;
using com.dalrilia.server.marshalers;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Communities, pages, My Pages, site map, sub-portals, guest logins, invitations (issue 18).</summary>
	[Collection("PT_HOME")]
	public class CommunityTests
	{
		private static string Unique(string prefix)
		{
			return prefix + Guid.NewGuid().ToString("N").Substring(0, 8);
		}

		private static T Store<T>(T o)
		{
			((IPTStorable)o).Store();
			((IPTServerContext)o).UnlockObject();
			return o;
		}

		private static int Id(object o)
		{
			return ((IPTServerContext)o).GetObjectID();
		}

		internal static int CreateTemplate(IPTSession admin, string name)
		{
			object t = admin.GetCommunityTemplates().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)t).SetName(name);
			return Id(Store(t));
		}

		internal static IPTCommunity CreateCommunity(IPTSession admin, int folderID, int templateID, string name)
		{
			IPTCommunity c = (IPTCommunity)admin.GetCommunities().Create(folderID);
			c.SetName(name);
			c.SetCommunityTemplateID(templateID);
			return Store(c);
		}

		[Fact]
		public void UsersOfPlainFoldersGetTheDefaultSubPortal()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTSubPortalInfo info = admin.GetSessionInfo().GetCurrentUserCachedSubPortalInfo();
			Assert.Equal(PT_ADMIN_FOLDER_TYPES.PT_ADMIN_FOLDER_TYPE_DEFAULTSUBPORTALFOLDER, info.GetObjectID());
			Assert.Equal("Default Subportal", info.GetName());
			Assert.Equal(100, Server.Connect("Guest", "").GetSessionInfo().GetCurrentUserCachedSubPortalInfo().GetObjectID());
		}

		[Fact]
		public void CommunitiesAreCreatedEditedClonedAndDeleted()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTObjectManager communities = admin.GetCommunities();
			string name = Unique("Comm");
			int template = CreateTemplate(admin, name + "Template");
			IPTCommunity c = CreateCommunity(admin, PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, template, name);
			int id = Id(c);
			// The community lives in an admin folder of its own, made inside the folder it was created in.
			int folder = c.GetAdminFolderID();
			Assert.Equal(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, admin.GetAdminCatalog().OpenAdminFolder(folder, false).GetParentFolderID());

			c = (IPTCommunity)communities.Open(id, true);
			c.SetDescription("edited");
			Store(c);
			c = (IPTCommunity)communities.Open(id, false);
			Assert.Equal("edited", c.GetDescription());
			Assert.Equal(template, c.GetCommunityTemplateID());

			IPTCommunity sub = CreateCommunity(admin, folder, template, name + "Sub");
			Assert.Equal(1, c.QuerySubcommunities().RowCount());

			// A clone under a new name stands beside its source, with a copy of the sub-community.
			int cloneID = communities.Clone(id, name + "Copy");
			IPTCommunity clone = (IPTCommunity)communities.Open(cloneID, false);
			Assert.Equal(name + "Copy", clone.GetName());
			Assert.Equal(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, admin.GetAdminCatalog().OpenAdminFolder(clone.GetAdminFolderID(), false).GetParentFolderID());
			Assert.Equal(1, c.QuerySubcommunities().RowCount());
			Assert.Equal(1, clone.QuerySubcommunities().RowCount());

			communities.Delete(cloneID);
			Assert.ThrowsAny<Exception>(() => communities.Open(cloneID, false));
			Assert.Equal(name, ((IPTLocalizable)communities.Open(id, false)).GetName());
		}
	}
}
