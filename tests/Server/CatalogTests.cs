/*
 * Runs the server catalog through an Administrator session, plus one session for a newly created
 * user. It covers seeded folders and paths, folder create, rename, move, copy and delete, card
 * filing and removal, approval, access lists, ranks, popularity statistics and card queries. Tests
 * build their own folders under the root (id 1) with NewFolder and their cards with NewCard, named
 * through Unique so runs against the shared database do not collide. An object opened with true is
 * the locked copy that Store writes, and each such open here is paired with UnlockObject so later
 * opens, moves and copies can lock it. Most tests delete the cards and folders they made before
 * returning.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>The directory catalog: folders, cards, approval, access lists, ranks and statistics.</summary>
	[Collection("PT_HOME")]
	public class CatalogTests
	{
		/// <summary>
		/// Checks the seeded ids: root 1 named Catalog, and the unclassified folder 2 under it,
		/// reached by id, by path and by GetUnclassifiedCardsFolder.
		/// </summary>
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
			// The false argument opens without locking, which is why no UnlockObject follows any
			// of these opens.
			Assert.Equal(2, catalog.OpenFolder(2, false).GetObjectID());
			// A path starts with a backslash and the root's name, with one backslash before each
			// folder name below it.
			Assert.Equal(2, catalog.OpenFolderByPath("\\Catalog\\Unclassified Documents", false).GetObjectID());
			Assert.Equal("\\Catalog\\Unclassified Documents", unclassified.GetPath());
			// Property ids are bit flags ORed into one column mask; the pair 0, -1 asks for all
			// rows from the first, and the trailing null passes no filter.
			IPTQueryResult subs = root.QuerySubfolders(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, 0, PT_PROPIDS.PT_PROPID_NAME, 0, -1, null);
			// Only a lower bound: the root holds the unclassified folder (its parent id is 1, as
			// asserted above), and folders made elsewhere may sit there too.
			Assert.True(subs.RowCount() >= 1);
			// Other tests may file cards there: the query lists as many as the folder counts.
			Assert.Equal(unclassified.QueryCardsCount(true), unclassified.QueryCards(PT_PROPIDS.PT_PROPID_OBJECTID, true, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, null).RowCount());
		}

		/// <summary>
		/// Appends the first 8 of the 32 hex digits a GUID gives in format N, so "Folder" becomes
		/// "Folder" plus a space and eight random hex characters.
		/// </summary>
		private static string Unique(string name) { return name + " " + Guid.NewGuid().ToString("N").Substring(0, 8); }

		/// <summary>
		/// Creates a folder under parentID and stores it, which assigns its object id; the returned
		/// folder is unlocked and reports that id through GetObjectID.
		/// </summary>
		private static IPTFolder NewFolder(IPTCatalog catalog, int parentID, string name)
		{
			IPTFolder folder = catalog.CreateFolder(parentID);
			folder.SetName(name);
			folder.SetDescription("made by the catalog tests");
			folder.Store();
			folder.UnlockObject(); // a new folder stays locked by the Store that gave it its id
			return folder;
		}

		/// <summary>
		/// Counts only direct subfolders, with a one-column query over all rows.
		/// </summary>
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
			// The test expects a user-made folder to get an id of 100 or more, clear of the seeded
			// ids 1 and 2.
			Assert.True(a.GetObjectID() >= 100);
			IPTFolder opened = catalog.OpenFolderByPath("\\Catalog\\" + name, false);
			Assert.Equal(a.GetObjectID(), opened.GetObjectID());
			Assert.Equal(1, opened.GetParentFolderID());
			// The root counts as level 1, so a folder directly under it is at level 2 and b, moved
			// under a below, is at level 3.
			Assert.Equal(2, opened.GetFolderLevel());

			// Rename: the path follows.
			IPTFolder locked = catalog.OpenFolder(a.GetObjectID(), true);
			// The rename is made on the locked copy; UnlockObject after Store frees the folder so
			// the move and copy below can lock it.
			locked.SetName(name + " renamed");
			locked.Store();
			locked.UnlockObject();
			Assert.Equal("\\Catalog\\" + name + " renamed", catalog.OpenFolder(a.GetObjectID(), false).GetPath());

			// Move b under a, then copy a (with b) under a third folder.
			IPTFolder b = NewFolder(catalog, 1, Unique("Sub"));
			// Moving b under a gives it a path that begins with a's renamed path, so a rename
			// shows in the paths of descendants as well.
			catalog.MoveFolder(b.GetObjectID(), a.GetObjectID());
			IPTFolder moved = catalog.OpenFolder(b.GetObjectID(), false);
			Assert.Equal(a.GetObjectID(), moved.GetParentFolderID());
			Assert.Equal(3, moved.GetFolderLevel());
			Assert.StartsWith("\\Catalog\\" + name + " renamed\\", moved.GetPath());
			// Exactly one because a was created empty for this test.
			Assert.Equal(1, Subfolders(catalog.OpenFolder(a.GetObjectID(), false)));

			IPTFolder target = NewFolder(catalog, 1, Unique("Target"));
			// A move that fails because the target is locked leaves b unlocked.
			IPTFolder held = catalog.OpenFolder(target.GetObjectID(), true);
			// target is still locked by the open just above, so the move into it throws.
			Assert.ThrowsAny<Exception>(() => catalog.MoveFolder(b.GetObjectID(), target.GetObjectID()));
			// The hold is released before the copy, since an operation into a locked folder
			// throws, as just shown.
			held.UnlockObject();
			// Locking and releasing b succeeds here, which shows the failed move left b free.
			catalog.OpenFolder(b.GetObjectID(), true).UnlockObject();
			// The copy keeps a's renamed name and carries b along: the copied folder has one
			// subfolder, as a does.
			catalog.CopyFolder(a.GetObjectID(), target.GetObjectID(), true, false);
			IPTQueryResult copies = target.QuerySubfolders(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, 0, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, null);
			// target was new, so the copy of a is its only subfolder.
			Assert.Equal(1, copies.RowCount());
			Assert.Equal(name + " renamed", copies.ItemAsString(0, PT_PROPIDS.PT_PROPID_NAME));
			Assert.Equal(1, Subfolders(catalog.OpenFolder(copies.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID), false)));

			// A folder with subfolders is deleted only recursively.
			Assert.ThrowsAny<Exception>(() => catalog.DeleteFolder(a.GetObjectID(), false));
			// The recursive delete takes b with a: opening either id afterwards throws.
			catalog.DeleteFolder(a.GetObjectID(), true);
			Assert.ThrowsAny<Exception>(() => catalog.OpenFolder(a.GetObjectID(), false));
			Assert.ThrowsAny<Exception>(() => catalog.OpenFolder(b.GetObjectID(), false));
			// Removes target together with the copied branch inside it.
			catalog.DeleteFolder(target.GetObjectID(), true);
		}

		[Fact]
		public void SiblingsOfOneNameAreRenamed()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTCatalog catalog = admin.GetCatalog();
			IPTFolder parent = NewFolder(catalog, 1, Unique("Parent"));
			// The second insert fails on the folder's unique name under its parent and is stored as "Reports (2)".
			IPTFolder first = NewFolder(catalog, parent.GetObjectID(), "Reports");
			IPTFolder second = NewFolder(catalog, parent.GetObjectID(), "Reports");
			// Only the second folder gets the suffix; the first keeps the name it was given.
			Assert.Equal("Reports", catalog.OpenFolder(first.GetObjectID(), false).GetName());
			Assert.Equal("Reports (2)", catalog.OpenFolder(second.GetObjectID(), false).GetName());
			// The path is built from the stored, suffixed name: the parent's path, a backslash,
			// then Reports (2).
			Assert.Equal(parent.GetPath() + "\\Reports (2)", catalog.OpenFolder(second.GetObjectID(), false).GetPath());
			// The recursive delete removes both Reports folders with their parent.
			catalog.DeleteFolder(parent.GetObjectID(), true);
		}

		/// <summary>
		/// Builds one card filed in folderID, approved or pending according to approved, then
		/// stores it and releases its lock. dataSourceID and crawlerID are always set, 0 by
		/// default; documentTypeID is set only when non-zero; url false leaves the card without a
		/// document URL.
		/// </summary>
		private static IPTCard NewCard(IPTCatalog catalog, string name, int folderID, bool approved, int dataSourceID = 0, int crawlerID = 0, int documentTypeID = 0, bool folderACL = true, bool url = true)
		{
			IPTCard card = catalog.CreateCard();
			card.SetDataSourceID(dataSourceID);
			card.SetCrawlerID(crawlerID);
			if (0 != documentTypeID)
				card.SetDocumentTypeID(documentTypeID);
			// The card is filed in this one folder; any other folders are added later through the
			// catalog calls.
			card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_PARENTFOLDERIDS, folderID);
			// 1 inserts the card approved and 0 leaves it pending, which the Approval test counts.
			card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_INSERTAPPROVED, approved ? 1 : 0);
			// The Administrator's catalog right gives it no entry of its own in a new card's ACL
			// (PTCatalog.GetNewObjectSecurityProfile): the card may take its folder's, as a crawl's do.
			card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_INHERITPARENTFOLDERPERMISSIONS, folderACL ? 1 : 0);
			card.SetName(name);
			card.SetDescription("made by the catalog tests");
			// A card stands for a document: its location (PTC_UNIQUE, and the document id a provider
			// gives, PTC_DOC_ID) and URL.
			IXPPropertyBag location = PortalObjectsFactory.CreatePropertyBag();
			// Both keys come from the name: a card named X gets doc:X and X.html.
			// LookupNameFromObjectId later returns the X.html value for a card.
			location.Write("PTC_UNIQUE", "doc:" + name);
			location.Write("PTC_DOC_ID", name + ".html");
			card.SetDocumentLocation(location);
			if (url)
				card.SetDocumentURL("http://127.0.0.1/" + Uri.EscapeDataString(name));
			card.Store();
			card.UnlockObject();
			return card;
		}

		/// <summary>
		/// Scans the folder's cards, pending ones included (true), for the given id; an empty
		/// folder gives false.
		/// </summary>
		private static bool HasCard(IPTFolder folder, int id)
		{
			IPTQueryResult cards = folder.QueryCards(PT_PROPIDS.PT_PROPID_OBJECTID, true, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1, null);
			for (int i = 0; i < cards.RowCount(); i++)
				if (cards.ItemAsInt(i, PT_PROPIDS.PT_PROPID_OBJECTID) == id)
					return true;
			return false;
		}

		/// <summary>
		/// unapproved true counts pending cards as well; false counts only approved ones, as
		/// Approval shows with 0 against 3.
		/// </summary>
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
			// Adds a value for property id 100 and sets its override; GetItem(100) reads the same
			// value back after the card is reopened.
			edit.GetPropertyValues().Add(100).SetOverrideValue("a value");
			edit.Store();
			edit.UnlockObject();
			IPTCard reopened = catalog.OpenCard(id, false);
			Assert.Equal("edited", reopened.GetDescription());
			Assert.Equal("a value", reopened.GetPropertyValues().GetItem(100).GetValueAsString());

			// An explicit last-modified date is kept, not replaced by the time of the edit.
			XPDateTime date = new XPDateTime(2040, 1, 2, 3, 4, 5);
			// The date is read back from the locked card before any Store. The card is then
			// released unstored, and the folder below gets the same check.
			IPTCard dated = catalog.OpenCard(id, true);
			dated.SetLastModified(date);
			Assert.Equal(date.GetTimeInMilliSeconds(), dated.GetLastModified().GetTimeInMilliSeconds());
			dated.UnlockObject();
			IPTFolder datedFolder = catalog.OpenFolder(a.GetObjectID(), true);
			datedFolder.SetLastModified(date);
			Assert.Equal(date.GetTimeInMilliSeconds(), datedFolder.GetLastModified().GetTimeInMilliSeconds());
			datedFolder.UnlockObject();

			// Also in b, approved; moved from a to the unclassified folder; removed; deleted.
			catalog.AddCardToMultipleFolders(id, new[] { b.GetObjectID() }, PT_CARDREF_STATES.PT_APPROVED, false);
			// With false only approved cards count: the card is approved in a, and in b through
			// the PT_APPROVED add above.
			Assert.Equal(1, CardCount(catalog.OpenFolder(a.GetObjectID(), false), false));
			Assert.Equal(1, CardCount(catalog.OpenFolder(b.GetObjectID(), false), false));
			// MoveCards takes the card out of a and files it approved in folder 2, the
			// unclassified folder. The true count then shows a holds no card at all.
			catalog.MoveCards(a.GetObjectID(), new[] { id }, 2, PT_CARDREF_STATES.PT_APPROVED, false);
			Assert.Equal(0, CardCount(catalog.OpenFolder(a.GetObjectID(), false), true));
			Assert.True(HasCard(catalog.GetUnclassifiedCardsFolder(), id));
			// RemoveCards only unfiles the card from b, and the card still exists; DeleteCards
			// below removes the card itself.
			catalog.RemoveCards(b.GetObjectID(), new[] { id });
			Assert.Equal(0, CardCount(catalog.OpenFolder(b.GetObjectID(), false), true));
			// After DeleteCards the card can no longer be opened, and the unclassified folder no
			// longer lists it.
			catalog.DeleteCards(new[] { id });
			Assert.ThrowsAny<Exception>(() => catalog.OpenCard(id, false));
			Assert.False(HasCard(catalog.GetUnclassifiedCardsFolder(), id));
			// A card whose ACL has only Everyone's read entry is deleted by the Administrator's override.
			int plain = NewCard(catalog, Unique("Plain card"), a.GetObjectID(), true, folderACL: false).GetObjectID();
			// DeleteCards returns an array, here holding a single 0 for the one id, and the card
			// can no longer be opened afterwards.
			Assert.Equal(new object[] { 0 }, catalog.DeleteCards(new[] { plain }));
			Assert.ThrowsAny<Exception>(() => catalog.OpenCard(plain, false));
			// Recursive deletes, although both folders are empty of subfolders by now.
			catalog.DeleteFolder(a.GetObjectID(), true);
			catalog.DeleteFolder(b.GetObjectID(), true);
		}

		// A card without a document URL (a dummy provider's) is edited and stored again, twice.
		[Fact]
		public void CardWithoutURLIsStoredAgain()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTCatalog catalog = admin.GetCatalog();
			string name = Unique("No URL");
			// Filed in the unclassified folder with url false, so SetDocumentURL is never called
			// for this card.
			int id = NewCard(catalog, name, 2, true, url: false).GetObjectID();
			// Two edit rounds in a row, each opening locked, storing and releasing, so the second
			// Store works on a card already stored once without a URL.
			foreach (string edited in new[] { name + " edited", name + " again" })
			{
				IPTCard edit = catalog.OpenCard(id, true);
				edit.SetName(edited);
				edit.Store();
				edit.UnlockObject();
			}
			IPTCard reopened = catalog.OpenCard(id, false);
			Assert.Equal(name + " again", reopened.GetName());
			// The absent URL reads back as an empty string.
			Assert.Equal("", reopened.GetDocumentURL());
			catalog.DeleteCards(new[] { id });
		}

		[Fact]
		public void Approval()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTCatalog catalog = admin.GetCatalog();
			IPTFolder f = NewFolder(catalog, 1, Unique("Approval"));
			IPTFolder g = NewFolder(catalog, 1, Unique("Approved"));
			// A random data source id from 100000 up lets the per-source queries below count only
			// these three cards.
			int source = new Random().Next(100000, int.MaxValue);
			IPTCard c1 = NewCard(catalog, Unique("Pending 1"), f.GetObjectID(), false, source);
			IPTCard c2 = NewCard(catalog, Unique("Pending 2"), f.GetObjectID(), false, source);
			IPTCard c3 = NewCard(catalog, Unique("Pending 3"), f.GetObjectID(), false, source);
			// c2 is also filed approved in g, so discarding it from f later leaves it in g.
			catalog.AddCardToMultipleFolders(c2.GetObjectID(), new[] { g.GetObjectID() }, PT_CARDREF_STATES.PT_APPROVED, false);

			Assert.Equal(3, catalog.QueryUnapprovedCardsCountByBranch(f.GetObjectID(), true));
			Assert.True(catalog.QueryUnapprovedCardsCountGlobal(true) >= 3);
			// The same three cards, found through the data source id they share.
			Assert.Equal(3, catalog.QueryUnapprovedCardsCount(35, source, true));
			Assert.Equal(3, catalog.QueryUnapprovedCardsByBranch(f.GetObjectID(), true, PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, PT_PROPIDS.PT_PROPID_NAME, 0, -1, null).RowCount());
			// Offset 1 skips the first of the three rows sorted by object id, and -1 takes the
			// rest, so 2 rows remain.
			Assert.Equal(2, catalog.QueryUnapprovedCards(35, source, true, PT_PROPIDS.PT_PROPID_OBJECTID, PT_PROPIDS.PT_PROPID_OBJECTID, 1, -1, null).RowCount());
			IPTFolder opened = catalog.OpenFolder(f.GetObjectID(), false);
			// While all three cards are pending, f has 0 approved cards and 3 when pending ones
			// count.
			Assert.Equal(0, opened.QueryCardsCount(false));
			Assert.Equal(3, opened.QueryCardsCount(true));

			// Approve c1 in f; discard c2 from f (it stays approved in g) and c3 (f was its only folder).
			catalog.ApproveCardWhereUnapproved(c1.GetObjectID());
			// After approval c1 is the one approved card in f.
			Assert.Equal(1, opened.QueryCardsCount(false));
			// Discarding c2 from f leaves its approved place in g, which still counts one card.
			catalog.DiscardCardWhereUnapproved(c2.GetObjectID());
			Assert.Equal(1, catalog.OpenFolder(g.GetObjectID(), false).QueryCardsCount(false));
			// f was the only folder of c3, so discarding it there deletes the card and opening it
			// throws.
			catalog.DiscardCardWhereUnapproved(c3.GetObjectID());
			Assert.ThrowsAny<Exception>(() => catalog.OpenCard(c3.GetObjectID(), false));
			// Only c1 is left in f, pending or approved.
			Assert.Equal(1, opened.QueryCardsCount(true));
			Assert.Equal(0, catalog.QueryUnapprovedCardsCountByBranch(f.GetObjectID(), true));
			// A card pending nowhere is left as it is.
			catalog.DiscardCardWhereUnapproved(c1.GetObjectID());
			Assert.Equal(c1.GetName(), catalog.OpenCard(c1.GetObjectID(), false).GetName());

			// c3 is already gone, so only c1 and c2 remain to delete.
			catalog.DeleteCards(new[] { c1.GetObjectID(), c2.GetObjectID() });
			catalog.DeleteFolder(f.GetObjectID(), true);
			catalog.DeleteFolder(g.GetObjectID(), true);
		}

		[Fact]
		public void AccessLists()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTCatalog catalog = admin.GetCatalog();
			// Spaces are removed to make a one-word login, e.g. "reader 1a2b3c4d" becomes
			// reader1a2b3c4d.
			string login = Unique("reader").Replace(" ", "");
			int userID = Users.Create(admin, login, "secret");
			IPTFolder f = NewFolder(catalog, 1, Unique("Secured"));
			IPTCard card = NewCard(catalog, Unique("Secured card"), f.GetObjectID(), true);
			int cardID = card.GetObjectID();

			// The folder lets the user read, the card lets the user edit.
			IPTFolder folder = catalog.OpenFolder(f.GetObjectID(), true);
			((IPTServerContext)folder).GetACL().Add(PT_CLASSIDS.PT_USER_ID, userID, 1, login, -1, false);
			// Store writes the added entry along with the folder; the reopen below reads level 1
			// back from it.
			folder.Store();
			folder.UnlockObject();
			IPTCard edit = catalog.OpenCard(cardID, true);
			((IPTServerContext)edit).GetACL().Add(PT_CLASSIDS.PT_USER_ID, userID, 7, login, -1, false);
			edit.Store();
			edit.UnlockObject();
			// Find looks an entry up by class id and object id; this one was stored with level 7.
			IPTAccessListEntry entry = ((IPTServerContext)catalog.OpenCard(cardID, false)).GetACL().Find(PT_CLASSIDS.PT_USER_ID, userID);
			Assert.Equal(7, entry.GetAccessLevel());
			Assert.Equal(1, ((IPTServerContext)catalog.OpenFolder(f.GetObjectID(), false)).GetACL().Find(PT_CLASSIDS.PT_USER_ID, userID).GetAccessLevel());

			// The Administrator has full access through its group.
			Assert.Equal(15, catalog.QueryCardAccess(cardID));
			Assert.True(catalog.IsCatalogObjectAccessible(18, cardID, 15));
			Assert.True(catalog.IsCatalogObjectAccessible(17, f.GetObjectID(), 15));

			// A second session, connected as the new user with its password, is used for the
			// checks below.
			IPTCatalog user = Server.Connect(login, "secret").GetCatalog();
			Assert.Equal(7, user.QueryCardAccess(cardID));
			// The user's card level 7 passes a check at 7 but not at 15, and its folder level 1
			// passes at 1 but not at 7.
			Assert.True(user.IsCatalogObjectAccessible(18, cardID, 7));
			Assert.False(user.IsCatalogObjectAccessible(18, cardID, 15));
			Assert.True(user.IsCatalogObjectAccessible(17, f.GetObjectID(), 1));
			Assert.False(user.IsCatalogObjectAccessible(17, f.GetObjectID(), 7));
			// A first argument of 1 is not accepted by IsCatalogObjectAccessible and throws.
			Assert.ThrowsAny<Exception>(() => user.IsCatalogObjectAccessible(1, cardID, 1));
			// With level 1 on the folder, the user's delete throws PTException itself, not just
			// any exception.
			Assert.Throws<com.dalrilia.server.marshalers.PTException>(() => user.DeleteFolder(f.GetObjectID(), true));

			// Without the folder grant the card is out of the user's reach.
			folder = catalog.OpenFolder(f.GetObjectID(), true);
			// The loop walks backwards so Remove(i) does not shift entries still to be visited. It
			// drops every user entry and any entry whose object id is 51.
			IPTAccessList acl = ((IPTServerContext)folder).GetACL();
			for (int i = acl.GetCount() - 1; i >= 0; i--)
				if (acl.GetItem(i).GetClassID() == PT_CLASSIDS.PT_USER_ID || acl.GetItem(i).GetObjectID() == 51)
					acl.Remove(i);
			folder.Store();
			folder.UnlockObject();
			// The card's own entry still grants the user 7, yet its access falls to 0 once the
			// folder entries are gone.
			Assert.Equal(0, user.QueryCardAccess(cardID));
			Assert.False(user.IsCatalogObjectAccessible(17, f.GetObjectID(), 1));

			catalog.DeleteCards(new[] { cardID });
			catalog.DeleteFolder(f.GetObjectID(), true);
		}

		private const int STAT_POPULARITY = 0x10000000; // PTCatalogStatistics: the popularity column

		[Fact]
		public void RanksStatisticsAndQueries()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTCatalog catalog = admin.GetCatalog();
			IPTFolder f = NewFolder(catalog, 1, Unique("Ranked"));
			IPTFolder g = NewFolder(catalog, f.GetObjectID(), Unique("Ranked sub"));
			Random random = new Random();
			// Random ids from 100000 up for the data source and the crawler, so queries keyed by
			// them see only the cards made here.
			int source = random.Next(100000, int.MaxValue), crawler = random.Next(100000, int.MaxValue);
			// A card's document type must exist.
			IPTObjectManager types = admin.GetObjectManagers(PT_CLASSIDS.PT_DOCUMENTTYPE_ID);
			// A document type is made in the unclassified admin folder and stored, and its id is
			// passed to the cards.
			IPTObject docType = (IPTObject)types.Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			docType.SetName(Unique("Type"));
			docType.Store();
			((IPTServerContext)docType).UnlockObject();
			int type = ((IPTServerContext)docType).GetObjectID();
			string prefix = Unique("Q");
			// c1 has the source, crawler and type; c2 the source and type; c3 the source only.
			// Queries below count 3 by source, 1 by crawler and 2 by type.
			IPTCard c1 = NewCard(catalog, prefix + " a", f.GetObjectID(), true, source, crawler, type);
			IPTCard c2 = NewCard(catalog, prefix + " b", f.GetObjectID(), true, source, 0, type);
			IPTCard c3 = NewCard(catalog, prefix + " c", f.GetObjectID(), true, source);
			int fid = f.GetObjectID();

			// Ranks.
			catalog.SetCardRank(c1.GetObjectID(), fid, 5);
			Assert.Equal(5, catalog.GetCardRank(c1.GetObjectID(), fid));
			// The test checks only that the rank is no longer 5, not what it becomes.
			catalog.ClearRankFromAllCardsInFolder(fid);
			Assert.NotEqual(5, catalog.GetCardRank(c1.GetObjectID(), fid));
			// Ranks pair with folders by position, so g, the only folder given, gets 7.
			catalog.AddCardToMultipleFoldersWithRank(c1.GetObjectID(), new[] { g.GetObjectID() }, new[] { 7 }, PT_CARDREF_STATES.PT_APPROVED, false);
			Assert.Equal(7, catalog.GetCardRank(c1.GetObjectID(), g.GetObjectID()));
			// One rank for several cards gives each card that rank.
			IPTFolder h = NewFolder(catalog, 1, Unique("Ranked other"));
			// A single rank, 4, applies to both cards in h.
			catalog.AddMultipleCardsToFolderWithRank(new[] { c2.GetObjectID(), c3.GetObjectID() }, 4, h.GetObjectID(), PT_CARDREF_STATES.PT_APPROVED, false);
			Assert.Equal(4, catalog.GetCardRank(c3.GetObjectID(), h.GetObjectID()));

			// Popularity: every access counts at a sampling rate of 1; halving leaves c2 at 1.
			IPTCatalogStatistics stats = catalog.GetStatistics();
			stats.SetPopularitySamplingRate(1);
			stats.ReportCardAccess(c2.GetObjectID());
			stats.ReportCardAccess(c2.GetObjectID());
			// Two reports bring c2 to 2; decreasing by 50 halves it to 1.0, compared to three
			// decimal places below.
			stats.DecreaseCardPopularityWeight(50, c2.GetObjectID());
			IPTQueryResult pop = stats.QueryCardPopularityStatistics(c2.GetObjectID());
			// The popularity column is read as an object and converted, so the assertion does not
			// depend on its stored numeric type.
			Assert.Equal(1.0, Convert.ToDouble(pop.ItemAsObject(0, STAT_POPULARITY)), 3);
			int mask = PT_PROPIDS.PT_PROPID_OBJECTID | STAT_POPULARITY;
			// All three cards in f come back, with c2 first because it is the only one with
			// reported accesses.
			IPTQueryResult popular = stats.QueryPopularCardsByFolder(fid, 0, -1, mask, null);
			Assert.Equal(3, popular.RowCount());
			Assert.Equal(c2.GetObjectID(), popular.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID));
			// The branch of f holds c1 twice (f and g), counted once.
			IPTQueryResult branch = stats.QueryPopularCardsByBranch(fid, 0, -1, PT_PROPIDS.PT_PROPID_OBJECTID, null);
			Assert.Equal(3, branch.RowCount());
			Assert.Equal(c2.GetObjectID(), branch.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID));
			XPDateTime longAgo = new XPDateTime(2000, 1, 1, 0, 0, 0);
			// Two of the three cards in f come back as unpopular; c2, the accessed one, is the
			// card left out.
			Assert.Equal(2, stats.QueryUnpopularCardsByFolder(fid, longAgo, 1, 0, -1, mask, null).RowCount());
			Assert.Equal(2, stats.QueryUnpopularCardsByBranch(fid, longAgo, 1, 0, -1, PT_PROPIDS.PT_PROPID_OBJECTID, null).RowCount());

			// Card queries by data source (35), crawler (38) and document type (37), with paging and a filter.
			int cols = PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME;
			Assert.Equal(3, catalog.QueryCards(35, source, false, false, cols, PT_PROPIDS.PT_PROPID_NAME, 0, -1, null).RowCount());
			// Offset 1 with count 1 over the names sorted as prefix a, b, c returns only the
			// middle one, prefix b.
			IPTQueryResult page = catalog.QueryCards(35, source, false, false, cols, PT_PROPIDS.PT_PROPID_NAME, 1, 1, null);
			Assert.Equal(1, page.RowCount());
			Assert.Equal(prefix + " b", page.ItemAsString(0, PT_PROPIDS.PT_PROPID_NAME));
			// A filter is three parallel arrays of property ids, operators and values; here the
			// one condition is that the name equals prefix c.
			object[][] byName = { new object[] { PT_PROPIDS.PT_PROPID_NAME }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { prefix + " c" } };
			IPTQueryResult filtered = catalog.QueryCards(35, source, false, false, cols, PT_PROPIDS.PT_PROPID_NAME, 0, -1, byName);
			Assert.Equal(1, filtered.RowCount());
			Assert.Equal(c3.GetObjectID(), filtered.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID));
			// The same filter also narrows the popularity query to c3.
			IPTQueryResult popularByName = stats.QueryPopularCardsByFolder(fid, 0, -1, mask, byName);
			Assert.Equal(1, popularByName.RowCount());
			Assert.Equal(c3.GetObjectID(), popularByName.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID));
			Assert.Equal(1, catalog.QueryCards(38, crawler, false, false, cols, PT_PROPIDS.PT_PROPID_NAME, 0, -1, null).RowCount());
			Assert.Equal(2, catalog.QueryCards(37, type, false, false, cols, PT_PROPIDS.PT_PROPID_NAME, 0, -1, null).RowCount());
			// Key type 1 is refused and the query throws.
			Assert.ThrowsAny<Exception>(() => catalog.QueryCards(1, source, false, false, cols, PT_PROPIDS.PT_PROPID_NAME, 0, -1, null));

			// Name lookups: names other than the root's are looked up through the search server (not started here).
			Assert.Equal(new[] { 1 }, catalog.LookupObjectIdFromName("catalog", 17));
			// A folder's name comes back by its id, and for a card the lookup gives the PTC_DOC_ID
			// value NewCard wrote.
			Assert.Equal(f.GetName(), catalog.LookupNameFromObjectId(fid, 17));
			Assert.Equal(prefix + " c.html", catalog.LookupNameFromObjectId(c3.GetObjectID(), 18));
			// This lookup of a card by name throws here.
			Assert.ThrowsAny<Exception>(() => catalog.LookupObjectIdFromName(prefix + " c", 1));

			catalog.DeleteCards(new[] { c1.GetObjectID(), c2.GetObjectID(), c3.GetObjectID() });
			catalog.DeleteFolder(fid, true);
			catalog.DeleteFolder(h.GetObjectID(), true);
			// The document type is deleted after the cards that referred to it.
			types.Delete(type);
		}
	}
}
