using System;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server.marshalers;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>The faults that every object-model job met first (issue 14): activity rights, property-bag
	/// names, SOAP reply values, admin folder paths and text compared without case.</summary>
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
			int id = PTMigrationElement.OpenAdminFolderByPath("\\Admin Objects\\Unclassified Objects", session);
			Assert.Equal(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS, id);
			IPTAdminFolder folder = admin.GetAdminCatalog().OpenAdminFolder(id, false);
			Assert.Equal("Unclassified Objects", ((IPTLocalizable)folder).GetName());
			Assert.Equal("\\Admin Objects\\Unclassified Objects", folder.GetPath());
		}
	}
}
