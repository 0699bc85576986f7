using System;
using com.dalrilia.openfoundation.util;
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
			IPTQueryResult subs = root.QuerySubfolders(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, 0, PT_PROPIDS.PT_PROPID_NAME, 0, -1, null);
			Assert.True(subs.RowCount() >= 1);
			Assert.Equal(0, unclassified.QueryCards(PT_PROPIDS.PT_PROPID_OBJECTID, true, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, null).RowCount());
		}

		private static string Unique(string name) { return name + " " + Guid.NewGuid().ToString("N").Substring(0, 8); }

		private static IPTFolder NewFolder(IPTCatalog catalog, int parentID, string name)
		{
			IPTFolder folder = catalog.CreateFolder(parentID);
			folder.SetName(name);
			folder.SetDescription("made by the catalog tests");
			folder.Store();
			folder.UnlockObject(); // a new folder stays locked by the Store that gave it its id
			return folder;
		}

		private static int Subfolders(IPTFolder folder)
		{
			return folder.QuerySubfolders(PT_PROPIDS.PT_PROPID_OBJECTID, 0, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, null).RowCount();
		}

		[Fact]
		public void Folders()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTCatalog catalog = admin.GetCatalog();
			string name = Unique("Folder");
			IPTFolder a = NewFolder(catalog, 1, name);
			Assert.True(a.GetObjectID() >= 100);
			IPTFolder opened = catalog.OpenFolderByPath("\\Catalog\\" + name, false);
			Assert.Equal(a.GetObjectID(), opened.GetObjectID());
			Assert.Equal(1, opened.GetParentFolderID());
			Assert.Equal(2, opened.GetFolderLevel());

			// Rename: the path follows.
			IPTFolder locked = catalog.OpenFolder(a.GetObjectID(), true);
			locked.SetName(name + " renamed");
			locked.Store();
			locked.UnlockObject();
			Assert.Equal("\\Catalog\\" + name + " renamed", catalog.OpenFolder(a.GetObjectID(), false).GetPath());

			// Move b under a, then copy a (with b) under the unclassified folder.
			IPTFolder b = NewFolder(catalog, 1, Unique("Sub"));
			catalog.MoveFolder(b.GetObjectID(), a.GetObjectID());
			IPTFolder moved = catalog.OpenFolder(b.GetObjectID(), false);
			Assert.Equal(a.GetObjectID(), moved.GetParentFolderID());
			Assert.Equal(3, moved.GetFolderLevel());
			Assert.StartsWith("\\Catalog\\" + name + " renamed\\", moved.GetPath());
			Assert.Equal(1, Subfolders(catalog.OpenFolder(a.GetObjectID(), false)));

			IPTFolder target = NewFolder(catalog, 1, Unique("Target"));
			catalog.CopyFolder(a.GetObjectID(), target.GetObjectID(), true, false);
			IPTQueryResult copies = target.QuerySubfolders(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, 0, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, null);
			Assert.Equal(1, copies.RowCount());
			Assert.Equal(name + " renamed", copies.ItemAsString(0, PT_PROPIDS.PT_PROPID_NAME));
			Assert.Equal(1, Subfolders(catalog.OpenFolder(copies.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID), false)));

			// A folder with subfolders is deleted only recursively.
			Assert.ThrowsAny<Exception>(() => catalog.DeleteFolder(a.GetObjectID(), false));
			catalog.DeleteFolder(a.GetObjectID(), true);
			Assert.ThrowsAny<Exception>(() => catalog.OpenFolder(a.GetObjectID(), false));
			Assert.ThrowsAny<Exception>(() => catalog.OpenFolder(b.GetObjectID(), false));
			catalog.DeleteFolder(target.GetObjectID(), true);
		}

		private static IPTCard NewCard(IPTCatalog catalog, string name, int folderID, bool approved)
		{
			IPTCard card = catalog.CreateCard();
			card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_PARENTFOLDERIDS, folderID);
			card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_INSERTAPPROVED, approved ? 1 : 0);
			card.SetName(name);
			card.SetDescription("made by the catalog tests");
			// A card stands for a document: its location (PTC_UNIQUE) and URL.
			IXPPropertyBag location = PortalObjectsFactory.CreatePropertyBag();
			location.Write("PTC_UNIQUE", "doc:" + name);
			card.SetDocumentLocation(location);
			card.SetDocumentURL("http://127.0.0.1/" + Uri.EscapeDataString(name));
			card.Store();
			card.UnlockObject();
			return card;
		}

		private static int CardCount(IPTFolder folder, bool unapproved)
		{
			return folder.QueryCards(PT_PROPIDS.PT_PROPID_OBJECTID, unapproved, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, null).RowCount();
		}

		[Fact]
		public void Cards()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTCatalog catalog = admin.GetCatalog();
			IPTFolder a = NewFolder(catalog, 1, Unique("Cards A"));
			IPTFolder b = NewFolder(catalog, 1, Unique("Cards B"));
			string name = Unique("Card");
			IPTCard card = NewCard(catalog, name, a.GetObjectID(), true);
			int id = card.GetObjectID();
			Assert.True(id >= 100);
			Assert.Equal(name, catalog.OpenCard(id, false).GetName());

			// Edit with a property value.
			IPTCard edit = catalog.OpenCard(id, true);
			edit.SetDescription("edited");
			edit.GetPropertyValues().Add(100).SetOverrideValue("a value");
			edit.Store();
			edit.UnlockObject();
			IPTCard reopened = catalog.OpenCard(id, false);
			Assert.Equal("edited", reopened.GetDescription());
			Assert.Equal("a value", reopened.GetPropertyValues().GetItem(100).GetValueAsString());

			// Also in b, approved; moved from a to the unclassified folder; removed; deleted.
			catalog.AddCardToMultipleFolders(id, new[] { b.GetObjectID() }, PT_CARDREF_STATES.PT_APPROVED, false);
			Assert.Equal(1, CardCount(catalog.OpenFolder(a.GetObjectID(), false), false));
			Assert.Equal(1, CardCount(catalog.OpenFolder(b.GetObjectID(), false), false));
			catalog.MoveCards(a.GetObjectID(), new[] { id }, 2, PT_CARDREF_STATES.PT_APPROVED, false);
			Assert.Equal(0, CardCount(catalog.OpenFolder(a.GetObjectID(), false), true));
			Assert.Equal(1, CardCount(catalog.GetUnclassifiedCardsFolder(), false));
			catalog.RemoveCards(b.GetObjectID(), new[] { id });
			Assert.Equal(0, CardCount(catalog.OpenFolder(b.GetObjectID(), false), true));
			catalog.DeleteCards(new[] { id });
			Assert.ThrowsAny<Exception>(() => catalog.OpenCard(id, false));
			Assert.Equal(0, CardCount(catalog.GetUnclassifiedCardsFolder(), true));
			catalog.DeleteFolder(a.GetObjectID(), true);
			catalog.DeleteFolder(b.GetObjectID(), true);
		}
	}
}
