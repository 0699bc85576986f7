using System;
using com.dalrilia.server;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>The directory catalog (issue 19): folders, cards, approval, access lists, ranks and statistics.</summary>
	[Collection("PT_HOME")]
	public class CatalogTests
	{
		[Fact]
		public void Browse()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTCatalog catalog = admin.GetCatalog();
			IPTFolder root = catalog.GetRootFolder();
			Assert.Equal(1, root.GetObjectID());
			Assert.Equal("Catalog", root.GetName());
			IPTFolder unclassified = catalog.GetUnclassifiedCardsFolder();
			Assert.Equal(2, unclassified.GetObjectID());
			Assert.Equal(1, unclassified.GetParentFolderID());
			Assert.Equal(2, catalog.OpenFolder(2, false).GetObjectID());
			Assert.Equal(2, catalog.OpenFolderByPath("\\Catalog\\Unclassified Documents", false).GetObjectID());
			Assert.Equal("\\Catalog\\Unclassified Documents", unclassified.GetPath());
			IPTQueryResult subs = root.QuerySubfolders(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, 1, PT_PROPIDS.PT_PROPID_NAME, 0, -1, null);
			Assert.True(subs.RowCount() >= 1);
			Assert.Equal(0, unclassified.QueryCards(PT_PROPIDS.PT_PROPID_OBJECTID, true, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, null).RowCount());
		}
	}
}
