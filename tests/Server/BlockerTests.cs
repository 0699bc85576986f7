using System;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>The faults that every object-model job met first (issue 14): activity rights, property-bag
	/// names, SOAP reply values, admin folder paths and text compared without case.</summary>
	[Collection("PT_HOME")]
	public class BlockerTests
	{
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
