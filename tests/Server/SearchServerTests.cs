/*
 * Runs search end to end against the search host and port that the portal is configured with.
 * SearchStandIn probes that port and starts an in-process SearchServer, with a temporary index
 * directory, only when nothing is listening; disposing it stops only a server it started itself.
 * Folders are indexed on Store and cards through an indexer commit. They are then found through
 * the search factory (Find) or the basic search request, and best bets and saved searches are
 * built on top of them. The federated tests store portals backed by web services, and one of them
 * searches a SoapServer that reads a generated search.xml.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.search;
using com.dalrilia.server.search;
using com.dalrilia.server.search.admin;
using searchserver;
using soapservices;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>
	/// Search from the server start: indexing cards and folders, best bets, saved searches,
	/// federated portals and the outgoing federated search. The portal's search host and port are the
	/// seed's 127.0.0.1:15250; each test starts the stand-in search server there unless one runs already
	/// (./netns-run --search).
	/// </summary>
	[Collection("PT_HOME")]
	public class SearchServerTests
	{
		/// <summary>The search stand-in on the seed's 127.0.0.1:15250, started unless one runs (./netns-run --search).</summary>
		internal sealed class SearchStandIn : IDisposable
		{
			/// <summary>
			/// Stays null when a server was already listening; Dispose checks this.
			/// </summary>
			private readonly SearchServer _server;
			private readonly string _dir;

			/// <summary>
			/// A successful TCP connect means a search server already answers, so the constructor
			/// returns and leaves both fields null. A SocketException means nothing is listening,
			/// and a new server is started.
			/// </summary>
			public SearchStandIn()
			{
				try
				{
					using (TcpClient c = new TcpClient("127.0.0.1", 15250)) { }
					return;
				}
				catch (SocketException) { }
				// Each started server gets its own temporary directory, named with a GUID.
				_dir = Path.Combine(Path.GetTempPath(), "srvsearch-" + Guid.NewGuid().ToString("N"));
				_server = new SearchServer("127.0.0.1", 15250, _dir, "node1").Start();
			}

			public void Dispose()
			{
				// Stops and cleans up only a server this instance started. An IOException while
				// deleting the directory is ignored, so cleanup cannot fail the test.
				if (_server == null)
					return;
				_server.Stop();
				try { Directory.Delete(_dir, true); } catch (IOException) { }
			}
		}

		/// <summary>
		/// Unlike the scheduler's Unique, no space is inserted: the name and the first 8 GUID hex
		/// digits form one word, such as zebra plus eight digits.
		/// </summary>
		private static string Unique(string name) { return name + Guid.NewGuid().ToString("N").Substring(0, 8); }

		/// <summary>The object ids of the class the text query finds, with their folder paths.</summary>
		internal static Dictionary<int, string> Find(IPTSession session, string text, int classID)
		{
			// Asks only for object id, class id and folder path, which are the three fields read
			// from each result.
			IPTSearchFactory f = session.GetSearchFactory();
			IPTSQueryRequest req = f.createQueryRequest();
			req.setQuery(text);
			req.setFieldsToReturn(new IPTSField[] { f.PortalCollection().ObjectID(), f.PortalCollection().ClassID(), f.PortalCollection().FolderPath() });
			IXPEnumerator e = req.execute().getResults();
			Dictionary<int, string> ids = new Dictionary<int, string>();
			while (e.MoveNext())
			{
				IPTSResult r = (IPTSResult)e.GetCurrent();
				// The class id is compared as a string, so hits of other classes are skipped. A
				// repeated object id would make Dictionary.Add throw.
				if (r.getFieldAsString(f.PortalCollection().ClassID()) == classID.ToString())
					ids.Add(r.getFieldAsInt(f.PortalCollection().ObjectID()), r.getFieldAsString(f.PortalCollection().FolderPath()));
			}
			return ids;
		}

		[Fact]
		public void IndexesCardsAndFoldersAndFindsThem()
		{
			using (new SearchStandIn())
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTCatalog catalog = admin.GetCatalog();
				string word = Unique("zebra");
				// The folder sets index-on-store, so its Store already indexed it; no indexer call
				// is needed.
				int folderID = IndexedFolder(admin, "Folder " + word); // Store indexes it (IndexFolder)
				IPTFolder folder = catalog.OpenFolder(folderID, false);
				IPTIndexer indexer = admin.GetSearchFactory().createIndexer();
				IPTCard card = catalog.CreateCard();
				IPTCardPropertyValues values = card.GetPropertyValues();
				values.GetItem(PT_INTRINSICS.PT_PROPERTY_OBJECTNAME).SetFieldValue("Card " + word);
				// The card gets the fixed id 987650 and the folder's ACL for both ACL arguments.
				// The folder id goes in negated, just as IndexCard passes -1. Find then reports
				// the card under the folder's path.
				indexer.IndexCard(987650, values, ((IPTServerContext)folder).GetACL(), ((IPTServerContext)folder).GetACL(), new int[] { -folderID }, null, null, false);
				// The card is committed here, before the queries below run.
				indexer.CommitAll();

				string path = folder.GetPath();
				// Each class gives exactly one hit for the word, and both hits carry the folder's
				// path.
				Assert.Equal(new Dictionary<int, string> { { folderID, path } }, Find(admin, word, PT_CLASSIDS.PT_CATALOGFOLDER_ID));
				Assert.Equal(new Dictionary<int, string> { { 987650, path } }, Find(admin, word, PT_CLASSIDS.PT_CATALOGCARD_ID));

				// A relative time is minutes from now: the folder and card indexed just now were modified in the last five minutes.
				IPTSearchFactory f = admin.GetSearchFactory();
				// The same relative comparison is built once with a float and once with a long.
				// Both must match the folder and the card, so the total is 2.
				foreach (IPTSQuery recent in new[] { f.createComparisonQuery(f.PortalCollection().LastModified(), PT_FILTEROPS.PT_FILTEROP_RELATIVE_GT, -5f),
					f.createComparisonQuery(f.PortalCollection().LastModified(), PT_FILTEROPS.PT_FILTEROP_RELATIVE_GT, -5L) })
				{
					IPTSQueryRequest req = f.createQueryRequest();
					req.setQuery(word);
					req.restrictTo(recent);
					Assert.Equal(2, req.execute().getTotalCount());
				}

				// A second basic query on a request keeps its field list: the name field, not the description.
				string described = Unique("ibis");
				IndexedFolder(admin, "Folder " + Unique("ibis"), "About " + described);
				// With a null field argument, the basic query finds the description word in one
				// object.
				Assert.Equal(1, admin.GetSearchRequest().Search(admin.GetSearchRequest().CreateBasicQuery(described, null)).GetResultsReturned());
				IPTSearchRequest request = admin.GetSearchRequest();
				// The request object is reused, and with "PT1" the description word finds nothing.
				// The name word still gives one hit.
				Assert.Equal(1, request.Search(request.CreateBasicQuery(word, "PT1")).GetResultsReturned());
				Assert.Equal(0, request.Search(request.CreateBasicQuery(described, "PT1")).GetResultsReturned());

				// A query that runs, and one that fails on its syntax, both give back their connection
				// (one not given back stays open until the collector finalizes it).
				GC.Collect();
				GC.WaitForPendingFinalizers();
				long open = Connections();
				Find(admin, word, PT_CLASSIDS.PT_CATALOGFOLDER_ID);
				for (int i = 0; i < 3; i++)
				{
					IPTSQueryRequest bad = f.createQueryRequest();
					bad.setQuery(word + " )");
					// The trailing " )" makes each query fail on its syntax. All three failures
					// must still give back their connections.
					Assert.ThrowsAny<com.dalrilia.server.search.exceptions.PTSSyntaxException>(() => bad.execute());
				}
				// Polls at most 10 times, 20 ms apart (200 ms in all), for the count to fall back
				// to the baseline.
				for (int i = 0; i < 10 && Connections() > open; i++)
					System.Threading.Thread.Sleep(20);
				Assert.True(Connections() <= open);
			}
		}

		/// <summary>The connections the search server has open, besides the one that asks.</summary>
		private static long Connections()
		{
			// Opens its own connection to ask for the status, subtracts that one from the count,
			// and closes it in finally.
			com.dalrilia.openkernel.search.ISearchService s = InternalSession.GetSearchService();
			com.dalrilia.openkernel.search.ISearchConnection con = s.GetSingleHostConFactory("127.0.0.1", 15250).GetConnection();
			try { return s.CreateStatusRequest(con).Execute().GetConnections() - 1; }
			finally { con.Close(); }
		}

		private static void IndexCard(IPTSession admin, int cardID, string name)
		{
			// Indexes a card under the root folder's ACL and the folder list -1, committing it
			// straight away.
			IPTCardPropertyValues values = admin.GetCatalog().CreateCard().GetPropertyValues();
			values.GetItem(PT_INTRINSICS.PT_PROPERTY_OBJECTNAME).SetFieldValue(name);
			IPTAccessList acl = ((IPTServerContext)admin.GetCatalog().GetRootFolder()).GetACL();
			IPTIndexer indexer = admin.GetSearchFactory().createIndexer();
			indexer.IndexCard(cardID, values, acl, acl, new int[] { -1 }, null, null, false);
			indexer.CommitAll();
		}

		/// <summary>A new catalog folder, indexed as it is stored.</summary>
		private static int IndexedFolder(IPTSession admin, string name, string description = "folder for the search tests")
		{
			// Index-on-store is set before Store, so the new folder is searchable as soon as this
			// returns.
			IPTFolder folder = admin.GetCatalog().CreateFolder(1);
			folder.SetName(name);
			folder.SetDescription(description);
			folder.SetSettings(PT_FOLDER_SETTINGS.PT_FOLDER_INDEXONSTORE, 1);
			folder.Store();
			folder.UnlockObject();
			return folder.GetObjectID();
		}

		[Fact]
		public void AnIndexedFolderRenamedTwiceIsFoundByItsNewNameOnly()
		{
			using (new SearchStandIn())
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				string[] words = { Unique("otter"), Unique("otter"), Unique("otter") };
				int folderID = IndexedFolder(admin, "Folder " + words[0]);
				for (int i = 1; i < words.Length; i++)
				{
					// Each rename reopens the folder with a lock and sets index-on-store again
					// before Store. The asserts below show that the earlier names are no longer
					// found.
					IPTFolder folder = admin.GetCatalog().OpenFolder(folderID, true);
					folder.SetName("Folder " + words[i]);
					folder.SetSettings(PT_FOLDER_SETTINGS.PT_FOLDER_INDEXONSTORE, 1);
					folder.Store();
					folder.UnlockObject();
				}
				Assert.Empty(Find(admin, words[0], PT_CLASSIDS.PT_CATALOGFOLDER_ID));
				Assert.Empty(Find(admin, words[1], PT_CLASSIDS.PT_CATALOGFOLDER_ID));
				// Only the last name finds the folder, and Find returns just its id.
				Assert.Equal(new[] { folderID }, Find(admin, words[2], PT_CLASSIDS.PT_CATALOGFOLDER_ID).Keys);
			}
		}

		/// <summary>
		/// Target ids of displayed item i, in the enumerator's order.
		/// </summary>
		private static string[] Targets(IPTSearchBestBetMaintenance bbm, int i)
		{
			List<string> ids = new List<string>();
			IXPEnumerator e = bbm.GetDisplayedItemTargets(i).GetEnumerator();
			while (e.MoveNext())
				ids.Add(((IPTBestBetTarget)e.GetCurrent()).getId());
			return ids.ToArray();
		}

		[Fact]
		public void BestBetsAreAddedAppliedUpdatedAndDeleted()
		{
			using (new SearchStandIn())
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				string word = Unique("bet");
				// Target ids are the catalog card class id, a dot and the object id.
				string a = PT_CLASSIDS.PT_CATALOGCARD_ID + ".987660", b = PT_CLASSIDS.PT_CATALOGCARD_ID + ".987661";
				IndexCard(admin, 987660, "Card A " + word);
				IndexCard(admin, 987661, "Card B " + word);

				IPTSearchBestBetMaintenance bbm = admin.GetSearchFactory().createAdmin().createBestBetMaintenance();
				bbm.SetSearchString(word);
				XPArrayList targets = new XPArrayList();
				// B is listed before A, the reverse of the order they were indexed in. The
				// read-back below keeps B first.
				targets.Add(new PTBestBetTarget(b, "PTPORTAL", "Card B " + word)); // ranked against the index order
				targets.Add(new PTBestBetTarget(a, "PTPORTAL", "Card A " + word));
				bbm.AddBestBet(word, word, targets);
				// Before ApplyChanges the new best bet counts as added; after RefreshDisplayList
				// the added and deleted counts are both 0.
				Assert.Equal(1, bbm.GetAddedCount());
				bbm.ApplyChanges();

				// Read back from the database and checked against the index: unchanged, in rank order.
				bbm.RefreshDisplayList();
				Assert.Equal(0, bbm.GetAddedCount());
				Assert.Equal(0, bbm.GetDeletedCount());
				Assert.Equal(1, bbm.GetDisplayedCount());
				Assert.False(bbm.HasDisplayedItemBeenDeleted(0));
				Assert.False(bbm.HasDisplayedItemBeenNewlyAdded(0));
				Assert.Equal(new[] { b, a }, Targets(bbm, 0));

				// Applied to a query: the trigger finds its first target.
				IPTSearchFactory f = admin.GetSearchFactory();
				// The first target is B, so its object id is 987661.
				IPTSResult first = bbm.FindFirstTargetForTrigger(word, new IPTSField[] { f.PortalCollection().ObjectID() });
				Assert.Equal(987661, first.getFieldAsInt(f.PortalCollection().ObjectID()));

				// A change of the setup text alone is kept.
				bbm.UpdateBestBet(word, true, word, word + " setup", targets);
				bbm.ApplyChanges();
				Assert.Equal(word + " setup", bbm.GetDisplayedItemSetupString(0));

				// Update to one target, then delete.
				XPArrayList one = new XPArrayList();
				one.Add(new PTBestBetTarget(a, "PTPORTAL", "Card A " + word));
				// With A as the only target, the first target found becomes 987660.
				bbm.UpdateBestBet(word, true, word, word, one);
				bbm.ApplyChanges();
				Assert.Equal(new[] { a }, Targets(bbm, 0));
				Assert.Equal(987660, bbm.FindFirstTargetForTrigger(word, new IPTSField[] { f.PortalCollection().ObjectID() }).getFieldAsInt(f.PortalCollection().ObjectID()));

				// The delete is pending until ApplyChanges; HasBestBetBeenDeleted already reports
				// it. After applying, nothing is displayed and no target is found.
				bbm.DeleteByTriggerString(new[] { word });
				Assert.True(bbm.HasBestBetBeenDeleted(word));
				bbm.ApplyChanges();
				Assert.Equal(0, bbm.GetDisplayedCount());
				Assert.Null(bbm.FindFirstTargetForTrigger(word, null));
			}
		}

		[Fact]
		public void OnlyAnAdministratorAddsBestBets()
		{
			using (new SearchStandIn())
			{
				string word = Unique("guestbet");
				IPTSearchBestBetMaintenance bbm = Server.Connect("Guest", "").GetSearchFactory().createAdmin().createBestBetMaintenance();
				XPArrayList targets = new XPArrayList();
				targets.Add(new PTBestBetTarget(PT_CLASSIDS.PT_CATALOGCARD_ID + ".987670", "PTPORTAL", word));
				// For the guest, AddBestBet throws with this message, and so does ApplyChanges.
				Assert.Contains("Only an admin user can call this method.", Assert.ThrowsAny<Exception>(() => bbm.AddBestBet(word, word, targets)).Message);
				Assert.Contains("Only an admin user can call this method.", Assert.ThrowsAny<Exception>(() => bbm.ApplyChanges()).Message);
			}
		}

		/// <summary>
		/// Used both as the web service's provider CLSID and as the portal's search provider CLSID;
		/// the registry test expects it among the listed providers.
		/// </summary>
		private const string SearchProviderCLSID = "{4AB4F51D-FF6E-4157-8690-CD6BD2BDCF37}";

		/// <summary>A web service whose search URL is the given one, and an outgoing federated portal searching through it.</summary>
		private static IPTFederatedPortal NewFederatedPortal(IPTSession admin, string name, string searchURL, string password)
		{
			// The web service is stored and unlocked first, because the portal is initialised with
			// its object id.
			IPTWebService ws = (IPTWebService)admin.GetObjectManagers(PT_CLASSIDS.PT_WEBSERVICE_ID).Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)ws).SetName(name + " service");
			ws.SetProviderCLSID(SearchProviderCLSID);
			ws.SetEnabled(true);
			IXPPropertyBag info = PortalObjectsFactory.CreatePropertyBag();
			// The search URL and an encoded flag of 0 go into the provider info bag, which the web
			// service stores.
			info.Write("PTC_HTTPSWS_SEARCHURL", searchURL);
			info.Write("PTC_HTTPSOAP_ENCODED", 0);
			ws.SetProviderInfo(info);
			((IPTStorable)ws).Store();
			((IPTServerContext)ws).UnlockObject();

			IPTFederatedPortal portal = (IPTFederatedPortal)admin.GetFederatedPortals().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)portal).SetName(name);
			portal.Initialize(((IPTServerContext)ws).GetObjectID());
			portal.SetSearchProviderCLSID(SearchProviderCLSID);
			portal.SetThisPortalIdentity("This portal");
			// The password is stored on the portal. The outgoing search test succeeds only for the
			// portal whose password matches the one in search.xml.
			portal.SetPortalAuthPassword(password);
			portal.SetTimeoutSeconds(20);
			((IPTStorable)portal).Store();
			((IPTServerContext)portal).UnlockObject();
			return portal;
		}

		[Fact]
		public void FederatedPortalsAndTheirProviders()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string name = Unique("Federated ");
			// Here the URL is only stored; this test sends no search through it.
			int id = ((IPTServerContext)NewFederatedPortal(admin, name, "http://127.0.0.1:1/search", "pw")).GetObjectID();

			IPTQueryResult found = admin.GetFederatedPortals().Query(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1,
				new object[][] { new object[] { PT_PROPIDS.PT_PROPID_NAME }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { name } });
			Assert.Equal(1, found.RowCount());
			Assert.Equal(id, found.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID));
			IPTFederatedPortal opened = (IPTFederatedPortal)admin.GetFederatedPortals().Open(id, false);
			Assert.Equal(name, ((IPTLocalizable)opened).GetName());
			Assert.Equal(SearchProviderCLSID, opened.GetSearchProviderCLSID());
			// The identity was set in mixed case but reads back in upper case.
			Assert.Equal("THIS PORTAL", opened.GetThisPortalIdentity());
			Assert.Equal(20, opened.GetTimeoutSeconds());

			// The registry lists the providers the factory makes, one a row.
			IPTFederatedSearchProviderRegistry registry = (IPTFederatedSearchProviderRegistry)admin.OpenRegistry(7);
			IPTQueryResult providers = registry.GetRegisteredFederatedSearchProviders();
			// The registry is expected to hold two provider rows; column 1048576 of each row is a
			// CLSID that ProvidersFactory can turn into a provider.
			Assert.Equal(2, providers.RowCount());
			List<string> clsids = new List<string>();
			for (int i = 0; i < providers.RowCount(); i++)
			{
				clsids.Add(providers.ItemAsString(i, 1048576));
				Assert.NotNull(com.dalrilia.server.impl.core.ProvidersFactory.CreateSearchProvider(clsids[i]));
			}
			Assert.Contains(SearchProviderCLSID, clsids);
			// Column 2097152 of the provider info row is compared with the expected value. A CLSID
			// that is not registered makes GetFederatedSearchProviderInfo throw.
			Assert.Equal("Dalrilia", registry.GetFederatedSearchProviderInfo(SearchProviderCLSID).ItemAsString(0, 2097152));
			Assert.ThrowsAny<Exception>(() => registry.GetFederatedSearchProviderInfo("{610179B3-01FC-11d5-9731-00500424353E}"));
		}

		[Fact]
		public void OutgoingFederatedSearch()
		{
			string data = Path.Combine(Path.GetTempPath(), "fedsearch-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(data);
			// Of the three documents, only the two harbour ones contain the query words. The
			// portal element carries the name and password that the matching federated portal
			// sends.
			File.WriteAllText(Path.Combine(data, "search.xml"), "<search><portal name='This portal' password='secret'/>" +
				"<doc title='Harbour report' description='Ships in the harbour' url='http://127.0.0.1/doc/1' image='http://127.0.0.1/i.gif'/>" +
				"<doc title='Harbour fees' description='What ships pay' url='http://127.0.0.1/doc/2' image=''/>" +
				"<doc title='Garden' description='Flowers' url='http://127.0.0.1/doc/3' image=''/></search>");
			// Port 0 lets the OS choose a free port, and remote.Url gives the base that "search"
			// is appended to.
			SoapServer remote = new SoapServer(data).Start("127.0.0.1", 0);
			try
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				// Both portals search the same server; only their passwords differ.
				int good = ((IPTServerContext)NewFederatedPortal(admin, Unique("Remote "), remote.Url + "search", "secret")).GetObjectID();
				int bad = ((IPTServerContext)NewFederatedPortal(admin, Unique("Remote "), remote.Url + "search", "wrong")).GetObjectID();

				// The session state gets both gateway URIs and is passed to OpenFederatedSearch
				// and to GetSearchResult.
				IPTState state = admin.GetStates().Get(PT_STATEMODES.PT_STATEMODES_SESSION);
				state.Add("GATEWAY_URI", "http://127.0.0.1/gateway/", 0, false);
				state.Add("SECURE_GATEWAY_URI", "https://127.0.0.1/gateway/", 0, false);
				IPTFederatedSearch search = ((IPTFederatedPortalManager)admin.GetFederatedPortals()).OpenFederatedSearch(PT_FEDERATEDSEARCHMODES.PT_FEDERATEDSEARCHMODE_SIMPLE, state);
				search.Add(good);
				search.Add(bad);
				search.ExecuteSimpleSearch("harbour ships", 0, 10);

				IPTSearchResponse hits = search.GetSearchResult(good, state);
				Assert.Equal(0, search.GetLastErrorCode(good));
				// Both matches come back in document order. The description of the second match is
				// returned as its summary.
				Assert.Equal(2, hits.GetTotalMatches());
				Assert.Equal(2, hits.GetResultsReturned());
				Assert.Equal("Harbour report", hits.GetFieldsAsString(0, PT_INTRINSICS.PT_PROPERTY_OBJECTNAME));
				Assert.Equal("What ships pay", hits.GetFieldsAsString(1, PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY));

				// For the wrong password there is no result, and the error code says the password
				// is invalid.
				Assert.Null(search.GetSearchResult(bad, state));
				Assert.Equal(PT_RESULTCODES.PT_E_FED_INVALIDPASSWORD, search.GetLastErrorCode(bad));
			}
			finally
			{
				// Runs even when an assert fails, so the server is disposed and its data directory
				// removed.
				remote.Dispose();
				Directory.Delete(data, true);
			}
		}

		private static IPTSavedSearch NewSavedSearch(IPTSession admin, string name, string text)
		{
			// The search request is read, changed and set back before the query is built from it.
			// Results are ordered by name, and only name and summary are returned.
			IPTSavedSearch saved = (IPTSavedSearch)admin.GetSavedSearches().Create(PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS);
			((IPTLocalizable)saved).SetName(name);
			IPTSearchRequest request = saved.GetSearchRequest();
			request.SetSettings(PT_SEARCH_SETTING.PT_SEARCHSETTING_ORDERBY, PT_INTRINSICS.PT_PROPERTY_OBJECTNAME);
			saved.SetSearchRequest(request);
			saved.SetSearchQuery(request.CreateBasicQuery(text, null));
			saved.SetReturnProps(new[] { PT_INTRINSICS.PT_PROPERTY_OBJECTNAME, PT_INTRINSICS.PT_PROPERTY_OBJECTSUMMARY });
			saved.SetSubscriptionEnabled(true);
			((IPTStorable)saved).Store();
			((IPTServerContext)saved).UnlockObject();
			return saved;
		}

		private static List<string> Names(IPTSearchResponse response)
		{
			List<string> names = new List<string>();
			for (int i = 0; i < response.GetResultsReturned(); i++)
				names.Add(response.GetFieldsAsString(i, PT_INTRINSICS.PT_PROPERTY_OBJECTNAME));
			return names;
		}

		[Fact]
		public void SavedSearches()
		{
			using (new SearchStandIn())
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				string word = Unique("saved");
				IndexedFolder(admin, "Saved B " + word);
				IndexedFolder(admin, "Saved A " + word);
				string name = Unique("Saved search ");
				int other = ((IPTServerContext)NewSavedSearch(admin, Unique("Other search "), word)).GetObjectID();
				int id = ((IPTServerContext)NewSavedSearch(admin, name, word)).GetObjectID();

				IPTSavedSearchManager manager = (IPTSavedSearchManager)admin.GetSavedSearches();
				IPTQueryResult found = ((IPTObjectManager)manager).Query(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1,
					new object[][] { new object[] { PT_PROPIDS.PT_PROPID_NAME }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { name } });
				Assert.Equal(id, found.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID));
				IPTSavedSearch opened = (IPTSavedSearch)((IPTObjectManager)manager).Open(id, false);
				// The two return properties read back as the values 1 and 2.
				Assert.Equal(new object[] { 1, 2 }, opened.GetReturnProps());

				// The cached response, sorted by the name property. The cache worker (which the cache's first
				// entry starts once a process) loads every saved search into the cache.
				Assert.Equal(new[] { "Saved A " + word, "Saved B " + word }, Names(manager.GetCachedResponse(id)));
				// Removing the other search's entry and running the worker synchronously shows
				// that the worker puts every saved search back, not only the one just read.
				PTSnapshotQueryCache.CACHE_INSTANCE.RemoveObject(other);
				new PTSnapshotQueryCache.PTSavedSearchCacheWorker(((com.dalrilia.server.impl.core.PTSession)admin).GetInternalSession()).run();
				Assert.NotNull(PTSnapshotQueryCache.CACHE_INSTANCE.FindObjectInsecure(other));

				// The guest may not see it: the access error, not a null dereference.
				IPTSession guest = Server.Connect("Guest", "");
				// The guest gets a PTException carrying the access-denied code.
				Exception refused = Assert.ThrowsAny<Exception>(() => ((IPTSavedSearchManager)guest.GetSavedSearches()).GetCachedResponse(id));
				Assert.Equal(PT_RESULTCODES.PT_E_ACCESSDENIED, Assert.IsAssignableFrom<com.dalrilia.server.marshalers.PTException>(refused).GetErrorCode());

				// Follow-up results and SearchAsUser both find the two folders for user id 1.
				Assert.Equal(2, manager.GetFollowupResults(id, 1, PT_INTRINSICS.PT_PROPERTY_OBJECTNAME, 0, null).GetResultsReturned());
				Assert.Equal(2, opened.SearchAsUser(1).GetResultsReturned());

				// A user who may read the saved search follows it up as themself, not as another user.
				string login = Unique("follower");
				// The new user is given read access through the saved search's ACL. That user may
				// follow it up under their own id, but asking under user id 1 is refused with
				// access denied.
				int user = Users.Create(admin, login, "pw");
				IPTSavedSearch shared = (IPTSavedSearch)((IPTObjectManager)manager).Open(id, true);
				((IPTServerContext)shared).GetACL().Add(PT_CLASSIDS.PT_USER_ID, user, 1, login, -1, false);
				((IPTStorable)shared).Store();
				((IPTServerContext)shared).UnlockObject();
				IPTSavedSearchManager follower = (IPTSavedSearchManager)Server.Connect(login, "pw").GetSavedSearches();
				Assert.NotNull(follower.GetFollowupResults(id, user, PT_INTRINSICS.PT_PROPERTY_OBJECTNAME, 0, null));
				Exception impersonating = Assert.ThrowsAny<Exception>(() => follower.GetFollowupResults(id, 1, PT_INTRINSICS.PT_PROPERTY_OBJECTNAME, 0, null));
				Assert.Equal(PT_RESULTCODES.PT_E_ACCESSDENIED, Assert.IsAssignableFrom<com.dalrilia.server.marshalers.PTException>(impersonating).GetErrorCode());

				// Subscribing user 2 and unsubscribing again, each checked with IsSubscribed.
				manager.AddSubscription(id, 2);
				Assert.True(manager.IsSubscribed(id, 2));
				manager.RemoveSubscription(id, 2);
				Assert.False(manager.IsSubscribed(id, 2));

				IPTSavedSearch locked = (IPTSavedSearch)((IPTObjectManager)manager).Open(id, true);
				// The portlet id comes back from StoreResultPortlet; the gadget opened with that
				// id has template id 1.
				int portlet = locked.StoreResultPortlet("Results", PT_GADGET_TYPES.PT_GADGETTYPE_PERSONAL, true);
				((IPTServerContext)locked).UnlockObject();
				Assert.Equal(1, ((IPTGadget)admin.GetGadgets().Open(portlet, false)).GetGadgetTemplateID());
			}
		}
	}
}
