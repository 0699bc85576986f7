using System;
using System.IO;
using System.Linq;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.server;
using com.dalrilia.server.crawlers;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Directory admin objects and document import: data sources, crawlers, document types,
	/// filters, taxonomists, the web, dummy and SOAP providers, the crawl utilities and the submit helpers.</summary>
	[Collection("PT_HOME")]
	public class DirectoryAdminTests
	{
		private static string Unique(string name) { return name + " " + Guid.NewGuid().ToString("N").Substring(0, 8); }

		[Fact]
		public void CrawlerConfig()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			// The crawler config is reached through the crawler manager interface, so the object
			// GetCrawlers returns is cast to it first.
			IPTCrawlerConfig config = ((IPTCrawlerManager)admin.GetCrawlers()).GetCrawlerConfig();
			Assert.Equal(100, config.getMaxBatchSize());
			Assert.Equal(6, config.getMaxFetchPoolSize());
			Assert.True(config.shouldDeleteTempFiles());
			IOKComponent crawlers = Server.Context.getComponentByType("http://www.dalrilia.com/config/component/types/crawlers");
			// Each setting is read by its prefixed name from the crawlers component, with -1
			// passed as the second argument; the expected values are 20, 600 and 1000.
			Assert.Equal(20, crawlers.getSettingValue("crawlers:web-file-timeout", -1));
			Assert.Equal(600, crawlers.getSettingValue("crawlers:searchable-timeout", -1));
			Assert.Equal(1000, crawlers.getSettingValue("crawlers:maximum-documents", -1));
		}

		private const int Unclassified = PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS;
		/// <summary>
		/// Class id of the web provider, given to Initialize on the web data sources and to the
		/// taxonomist's bulk profile.
		/// </summary>
		private const string WebProvider = "{C0DD5910-8ADA-11d2-A0C6-0060979C42D8}";
		/// <summary>
		/// Class id of the SOAP provider, set on both the web service and the data source that uses
		/// it.
		/// </summary>
		private const string SoapProvider = "{E9C41937-42FB-41DC-B6C6-59A118F8E9CA}";

		/// <summary>Stores a new object made by manager, opens it by id and name, then deletes it.</summary>
		private static int StoreOpenQueryDelete(IPTObjectManager manager, object created, string name)
		{
			((IPTLocalizable)created).SetName(name);
			((IPTStorable)created).Store();
			((IPTServerContext)created).UnlockObject();
			// The id exists only once Store has run. The method then checks that the object
			// reopens by id under the same name, and that a name-equals filter finds exactly that
			// id.
			int id = ((IPTServerContext)created).GetObjectID();
			Assert.True(id > 0, name);
			Assert.Equal(name, ((IPTLocalizable)manager.Open(id, false)).GetName());
			IPTQueryResult found = manager.Query(PT_PROPIDS.PT_PROPID_OBJECTID | PT_PROPIDS.PT_PROPID_NAME, -1, PT_PROPIDS.PT_PROPID_OBJECTID, 0, -1,
				new object[][] { new object[] { PT_PROPIDS.PT_PROPID_NAME }, new object[] { PT_FILTEROPS.PT_FILTEROP_EQ }, new object[] { name } });
			Assert.Equal(1, found.RowCount());
			Assert.Equal(id, found.ItemAsInt(0, PT_PROPIDS.PT_PROPID_OBJECTID));
			return id;
		}

		[Fact]
		public void AdminObjects()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			// Every admin object here is created in the unclassified admin folder.
			IPTDataSource source = (IPTDataSource)admin.GetDataSources().Create(Unclassified);
			// The provider is chosen by Initialize before the repository bag is set.
			source.Initialize(WebProvider);
			IXPPropertyBag repository = PortalObjectsFactory.CreatePropertyBag();
			repository.Write("PTC_PBAGFORMAT", 1002); // the web provider's init format
			source.SetRepositoryInfo(repository);
			int sourceID = StoreOpenQueryDelete(admin.GetDataSources(), source, Unique("Data source"));

			IPTCrawler crawler = (IPTCrawler)admin.GetCrawlers().Create(Unclassified);
			// Initialize binds the crawler to the stored data source; the bare crawler below,
			// never initialized, cannot be stored.
			crawler.Initialize(sourceID);
			int crawlerID = StoreOpenQueryDelete(admin.GetCrawlers(), crawler, Unique("Crawler"));
			// A crawler is stored only with its data source.
			IPTCrawler bare = (IPTCrawler)admin.GetCrawlers().Create(Unclassified);
			bare.SetName(Unique("Bare crawler"));
			// The failed Store leaves nothing to delete for the bare crawler.
			Assert.ThrowsAny<Exception>(() => bare.Store());
			Assert.Equal(sourceID, ((IPTCrawler)admin.GetCrawlers().Open(crawlerID, false)).GetDataSourceID());

			// Document types need nothing beyond a name to be stored.
			int typeID = StoreOpenQueryDelete(admin.GetDocumentTypes(), admin.GetDocumentTypes().Create(Unclassified), Unique("Document type"));

			IPTFilter filter = (IPTFilter)admin.GetFilters().Create(Unclassified);
			filter.SetSearchString("budget");
			int filterID = StoreOpenQueryDelete(admin.GetFilters(), filter, Unique("Filter"));
			Assert.Equal("budget", ((IPTFilter)admin.GetFilters().Open(filterID, false)).GetSearchString());
			// A catalog folder classifies by the filter.
			IPTFolder folder = admin.GetCatalog().CreateFolder(1);
			folder.SetName(Unique("Filtered"));
			folder.Store(); // a new folder stays locked by the Store that gives it its id
			// The filter is added while the folder still holds the lock from its first Store; no
			// further Store follows, yet the reopened folder lists it.
			folder.AddClassificationFilter(filterID);
			folder.UnlockObject();
			IPTQueryResult filters = admin.GetCatalog().OpenFolder(folder.GetObjectID(), false).QueryClassificationFilters();
			Assert.Equal(1, filters.RowCount());
			// The filter id is read from its own column, PT_PROPID_FOLDER_CLASSIFICATIONFILTERID.
			Assert.Equal(filterID, filters.ItemAsInt(0, PT_PROPIDS.PT_PROPID_FOLDER_CLASSIFICATIONFILTERID));
			admin.GetCatalog().DeleteFolder(folder.GetObjectID(), true);

			IPTTaxonomist taxonomist = (IPTTaxonomist)admin.GetTaxonomists().Create(Unclassified);
			int taxonomistID = StoreOpenQueryDelete(admin.GetTaxonomists(), taxonomist, Unique("Taxonomist"));

			// Objects are deleted in reverse order of creation, the crawler before its data
			// source; opening either one afterwards throws.
			admin.GetTaxonomists().Delete(taxonomistID);
			admin.GetFilters().Delete(filterID);
			admin.GetDocumentTypes().Delete(typeID);
			admin.GetCrawlers().Delete(crawlerID);
			admin.GetDataSources().Delete(sourceID);
			Assert.ThrowsAny<Exception>(() => admin.GetCrawlers().Open(crawlerID, false));
			Assert.ThrowsAny<Exception>(() => admin.GetDataSources().Open(sourceID, false));
		}

		/// <summary>
		/// entries must come in name, value pairs: index i is a name and i + 1 its value, so
		/// "PTC_INDEX_FILE", path, "PTC_INDEX_EXTENSION", "txt" writes two entries.
		/// </summary>
		private static IPTDataSource NewDataSource(IPTSession admin, string clsid, int format, params string[] entries)
		{
			IPTDataSource source = (IPTDataSource)admin.GetDataSources().Create(Unclassified);
			source.Initialize(clsid);
			IXPPropertyBag repository = PortalObjectsFactory.CreatePropertyBag();
			repository.Write("PTC_PBAGFORMAT", format);
			for (int i = 0; i < entries.Length; i += 2)
				repository.Write(entries[i], entries[i + 1]);
			source.SetRepositoryInfo(repository);
			source.SetName(Unique("Source"));
			source.Store();
			source.UnlockObject();
			return source;
		}

		/// <summary>
		/// The accessor class id decides how the document type reads a fetched document.
		/// </summary>
		private static IPTDocumentType NewDocumentType(IPTSession admin, string accessor)
		{
			IPTDocumentType type = (IPTDocumentType)admin.GetDocumentTypes().Create(Unclassified);
			type.SetAccessorCLSID(accessor);
			type.SetName(Unique("Type"));
			type.Store();
			type.UnlockObject();
			return type;
		}

		/// <summary>
		/// A web location carries its own format number, 2002, and the URL as PTC_UNIQUE.
		/// </summary>
		private static IXPPropertyBag WebLocation(string url)
		{
			IXPPropertyBag location = PortalObjectsFactory.CreatePropertyBag();
			location.Write("PTC_PBAGFORMAT", 2002);
			location.Write("PTC_UNIQUE", url);
			return location;
		}

		[Fact]
		public void ImportOverHttp()
		{
			string page = "<html><head><title>First title</title><meta name=\"description\" content=\"About budgets\"></head><body>Budget text</body></html>";
			string pdf = "%PDF-1.4\n1 0 obj << /Title (Travel report) /Author (J. Smith) >> endobj\ntrailer << /Info 1 0 R >>\n%%EOF\n";
			// The reply depends on how the path ends: .pdf, .txt and .doc get their content types,
			// /gone a 404, and anything else the HTML page. The lambda reads page on each request,
			// so the title change made later is served.
			using (TestHttpServer web = new TestHttpServer((r, s) =>
				r.Path.EndsWith(".pdf") ? TestHttpServer.Send(s, 200, pdf, "Content-Type: application/pdf")
				: r.Path.EndsWith(".txt") ? TestHttpServer.Send(s, 200, "plain notes", "Content-Type: text/plain")
				: r.Path.EndsWith(".doc") ? TestHttpServer.Send(s, 200, "not really word", "Content-Type: application/msword")
				: r.Path.EndsWith("/gone") ? TestHttpServer.Send(s, 404, "gone", "Content-Type: text/plain")
				: TestHttpServer.Send(s, 200, page, "Content-Type: text/html; charset=utf-8")))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTDataSource source = NewDataSource(admin, WebProvider, 1002);
				IPTCatalog catalog = admin.GetCatalog();
				// A filter id of 0 gives a plain folder to file the imported cards in.
				int inbox = FilteredFolder(catalog, 1, Unique("Imported"), 0).GetObjectID();
				// Each import files a new card approved in inbox, creates a new document type for
				// the accessor, fills the card from the fetched document, stores it and returns it
				// reopened unlocked.
				Func<string, string, IPTCard> import = (accessor, path) =>
				{
					IPTCard card = catalog.CreateCard();
					card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_PARENTFOLDERIDS, inbox);
					card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_INSERTAPPROVED, 1);
					source.ImportDocument(WebLocation(web.Url(path)), NewDocumentType(admin, accessor).GetObjectID(), card, true, null);
					card.Store();
					card.UnlockObject();
					return catalog.OpenCard(card.GetObjectID(), false);
				};
				IPTCard html = import("{D2E2D5E0-84C9-11D2-A0C5-0060979C42D8}", "/doc.html");
				// Name and description come from the page's title and its description meta tag.
				Assert.Equal("First title", html.GetName());
				Assert.Equal("About budgets", html.GetDescription());
				Assert.Equal("Travel report", import("{64FED895-D031-11D2-8909-006008168DE5}", "/travel.pdf").GetName());
				// The plain text and this .doc body carry no title, so the card takes the last
				// path segment: /notes.txt gives notes.txt.
				Assert.Equal("notes.txt", import("{F8F6B82F-53C6-11D2-88B7-006008168DE5}", "/notes.txt").GetName());
				Assert.Equal("memo.doc", import("{4A013C03-6394-11D2-88C2-006008168DE5}", "/memo.doc").GetName());

				// A page the server lacks, or a document type that no longer exists, fails the import.
				Assert.ThrowsAny<Exception>(() => import("{D2E2D5E0-84C9-11D2-A0C5-0060979C42D8}", "/gone"));
				// int.MaxValue is used as an id no document type has.
				Assert.ThrowsAny<Exception>(() => source.ImportDocument(WebLocation(web.Url("/doc.html")), int.MaxValue, catalog.CreateCard(), true, null));

				// The page changes; a refresh reads it again.
				page = page.Replace("First title", "Second title");
				// RefreshCard fetches the page again through the data source, and the new title
				// reaches the stored card without a Store here.
				source.RefreshCard(html.GetObjectID(), true, null);
				Assert.Equal("Second title", catalog.OpenCard(html.GetObjectID(), false).GetName());
				catalog.DeleteCards(new[] { html.GetObjectID() });
			}
		}

		[Fact]
		public void ImportWithTheDummyProvider()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string indexFile = Path.GetTempFileName();
			File.WriteAllText(indexFile, "dummy document text");
			// A dummy-provider data source whose bag names the temporary index file and its
			// extension.
			IPTDataSource source = NewDataSource(admin, "{DUMMY}", 1008, "PTC_INDEX_FILE", indexFile, "PTC_INDEX_EXTENSION", "txt");
			IPTCatalog catalog = admin.GetCatalog();
			int inbox = FilteredFolder(catalog, 1, Unique("Imported"), 0).GetObjectID();
			IPTCard card = catalog.CreateCard();
			card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_PARENTFOLDERIDS, inbox);
			string name = Unique("dummy-doc");
			IXPPropertyBag location = PortalObjectsFactory.CreatePropertyBag();
			location.Write("PTC_UNIQUE", name);
			// No approval setting is made here, and the fourth argument is false; the card's name
			// comes back equal to the PTC_UNIQUE value written above.
			source.ImportDocument(location, NewDocumentType(admin, "{F8F6B82F-53C6-11D2-88B7-006008168DE5}").GetObjectID(), card, false, null);
			card.Store();
			card.UnlockObject();
			Assert.Equal(name, catalog.OpenCard(card.GetObjectID(), false).GetName());
			catalog.DeleteCards(new[] { card.GetObjectID() });
			// The index file is removed only after the card is deleted.
			File.Delete(indexFile);
		}

		/// <summary>A SOAP data source for the document repository at url: its remote server (class 48) holds
		/// the base URL, its web service the document provider's path.</summary>
		private static IPTDataSource SoapSource(IPTSession admin, string url)
		{
			IPTGadgetContentServer remote = (IPTGadgetContentServer)admin.GetObjectManagers(PT_CLASSIDS.PT_GADGETCONTENTSERVER_ID).Create(Unclassified);
			remote.SetName(Unique("Repository"));
			remote.SetURL(url);
			remote.Store();
			remote.UnlockObject();
			IPTWebService service = (IPTWebService)admin.GetWebServices().Create(Unclassified);
			((IPTLocalizable)service).SetName(Unique("Document service"));
			service.SetProviderCLSID(SoapProvider);
			IXPPropertyBag config = PortalObjectsFactory.CreatePropertyBag();
			config.Write("PTC_HTTPCWS_DOCUMENTURL", "documents/soap");
			service.SetProviderInfo(config);
			// The remote server was stored first, so its id exists to be linked here.
			service.SetRemoteServerID(remote.GetObjectID());
			((IPTStorable)service).Store();
			((IPTServerContext)service).UnlockObject();

			IPTDataSource source = (IPTDataSource)admin.GetDataSources().Create(Unclassified);
			source.Initialize(SoapProvider);
			IXPPropertyBag info = PortalObjectsFactory.CreatePropertyBag();
			info.Write("PTC_PBAGFORMAT", 1007);
			source.SetRepositoryInfo(info);
			// The data source reaches the repository only through the web service id it stores.
			source.SetWebServiceID(((IPTServerContext)service).GetObjectID());
			source.SetName(Unique("SOAP source"));
			source.Store();
			source.UnlockObject();
			return source;
		}

		[Fact]
		public void ImportOverSoap()
		{
			// The file lands at documents/reports/q1.html under a new temp folder; the location
			// below names it as reports/q1.html.
			string data = Path.Combine(Path.GetTempPath(), "i20-documents-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(data, "documents", "reports"));
			string page = Path.Combine(data, "documents", "reports", "q1.html");
			File.WriteAllText(page, "<html><head><title>Quarter one</title><meta name=\"description\" content=\"The first quarter\"></head><body>Sales</body></html>");
			// Port 0 lets the system pick a free port; repository.Url gives the address actually
			// bound.
			using (soapservices.SoapServer repository = new soapservices.SoapServer(data).Start("127.0.0.1", 0))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTDataSource source = SoapSource(admin, repository.Url);
				IPTCatalog catalog = admin.GetCatalog();
				int inbox = FilteredFolder(catalog, 1, Unique("Imported"), 0).GetObjectID();
				IPTCard card = catalog.CreateCard();
				card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_PARENTFOLDERIDS, inbox);
				IXPPropertyBag location = PortalObjectsFactory.CreatePropertyBag();
				location.Write("PTC_UNIQUE", "reports/q1.html");
				int type = NewDocumentType(admin, "{D2E2D5E0-84C9-11D2-A0C5-0060979C42D8}").GetObjectID();
				source.ImportDocument(location, type, card, true, null);
				card.Store();
				card.UnlockObject();
				IPTCard stored = catalog.OpenCard(card.GetObjectID(), false);
				Assert.Equal("Quarter one", stored.GetName());
				Assert.Equal("The first quarter", stored.GetDescription());

				// The document changes in the repository; a refresh reads it again.
				File.WriteAllText(page, "<html><head><title>Quarter one, revised</title></head><body>Sales</body></html>");
				// The rewritten page has no description meta tag; the refresh brings in the new
				// title.
				source.RefreshCard(card.GetObjectID(), true, null);
				Assert.Equal("Quarter one, revised", catalog.OpenCard(card.GetObjectID(), false).GetName());
				// Unchanged since then, it is not modified: a refresh with the card's signature keeps the card as it is.
				IPTCard same = catalog.OpenCard(card.GetObjectID(), true);
				// Refresh(false, false) on the locked card leaves the revised name as it was.
				same.Refresh(false, false);
				Assert.Equal("Quarter one, revised", same.GetName());
				same.UnlockObject();

				// A document the repository lacks fails with the repository's own log entry.
				location.Write("PTC_UNIQUE", "reports/absent.html");
				// The error message names the path that was asked for.
				Exception missing = Assert.ThrowsAny<Exception>(() => source.ImportDocument(location, type, catalog.CreateCard(), true, null));
				Assert.Contains("'reports/absent.html' does not exist", missing.Message);
				// A document whose signature the caller already holds is not modified: the provider stops there.
				location.Write("PTC_UNIQUE", "reports/q1.html");
				// The signature is the SHA-1 of the file's bytes in uppercase hex: BitConverter
				// gives pairs joined by dashes and Replace drops them, leaving 40 characters.
				using (System.Security.Cryptography.SHA1 sha = System.Security.Cryptography.SHA1.Create())
					location.Write("PTC_SIGNATURE", BitConverter.ToString(sha.ComputeHash(File.ReadAllBytes(page))).Replace("-", ""));
				Assert.Contains("Not Modified status code", Assert.ThrowsAny<Exception>(() => source.ImportDocument(location, type, catalog.CreateCard(), true, null)).Message);
				// A repository that cannot be reached fails every try: the import fails with the connection error.
				IPTDataSource down = SoapSource(admin, "http://127.0.0.1:1/");
				Assert.Contains("SOAP call failed", Assert.ThrowsAny<Exception>(() => down.ImportDocument(location, type, catalog.CreateCard(), true, null)).Message);
				// The failed imports left their cards unstored, so only the imported card is
				// deleted.
				catalog.DeleteCards(new[] { card.GetObjectID() });
			}
			// The temp tree is deleted after the using block has disposed the SOAP server.
			Directory.Delete(data, true);
		}

		/// <summary>
		/// A filterID of 0 adds no filter, giving a plain folder. The second Store runs in either
		/// case before the lock is released.
		/// </summary>
		private static IPTFolder FilteredFolder(IPTCatalog catalog, int parentID, string name, int filterID)
		{
			IPTFolder folder = catalog.CreateFolder(parentID);
			folder.SetName(name);
			folder.Store(); // a new folder stays locked by the Store that gives it its id
			if (filterID != 0)
				folder.AddClassificationFilter(filterID);
			folder.Store();
			folder.UnlockObject();
			return folder;
		}

		/// <summary>
		/// Makes a filter whose search string is text and returns its id; the name gets a unique
		/// suffix.
		/// </summary>
		private static int NewFilter(IPTSession admin, string text)
		{
			IPTFilter filter = (IPTFilter)admin.GetFilters().Create(Unclassified);
			filter.SetName(Unique("Filter " + text));
			filter.SetSearchString(text);
			filter.Store();
			filter.UnlockObject();
			return filter.GetObjectID();
		}

		[Fact]
		public void TaxonomizeByFilters()
		{
			SearchServerTests.SearchStandIn search = new SearchServerTests.SearchStandIn();
			try
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTCatalog catalog = admin.GetCatalog();
				int inbox = FilteredFolder(catalog, 1, Unique("Imported"), 0).GetObjectID();
				IPTFolder top = FilteredFolder(catalog, 1, Unique("Sorted"), 0);
				// Budgets and Travel each carry one filter; top carries none.
				IPTFolder budgets = FilteredFolder(catalog, top.GetObjectID(), "Budgets", NewFilter(admin, "budget"));
				IPTFolder travel = FilteredFolder(catalog, top.GetObjectID(), "Travel", NewFilter(admin, "travel"));

				Func<string, IPTCard> newCard = description =>
				{
					IPTCard c = catalog.CreateCard();
					c.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_PARENTFOLDERIDS, inbox);
					c.SetName(Unique("Plan"));
					c.SetDescription(description);
					IXPPropertyBag location = PortalObjectsFactory.CreatePropertyBag();
					// PTC_UNIQUE is made from the card's own unique name, so the two cards have
					// different locations.
					location.Write("PTC_UNIQUE", "doc:" + c.GetName());
					c.SetDocumentLocation(location);
					c.Store();
					c.UnlockObject();
					return c;
				};
				IPTCard card = newCard("the budget for next year");
				IPTCard other = newCard("a picnic by the lake");

				IPTTaxonomist taxonomist = (IPTTaxonomist)admin.GetTaxonomists().Create(Unclassified);
				taxonomist.Initialize(admin);
				taxonomist.AddDestinationFolder(top.GetObjectID());
				taxonomist.SetSettings(PT_TAXONOMIST_SETTINGS.PT_TAXONOMIST_TAXONOMIZE_FOLDER_BRANCH | PT_TAXONOMIST_SETTINGS.PT_TAXONOMIST_ONLY_APPLY_SUBFOLDER_FILTERS);
				// Two filters count, one from each subfolder of top, which has none of its own.
				Assert.Equal(2, taxonomist.GetFilterCount());
				taxonomist.AddToBulkProfile(card, WebProvider);
				taxonomist.AddToBulkProfile(other, WebProvider);
				// Both cards are added to the bulk profile and committed with a count of 2 before
				// TaxonomizeCard is asked about either.
				taxonomist.CommitBulkProfile(2);
				// The budget card's description passes only the Budgets filter, so that folder
				// alone comes back.
				Assert.Equal(new[] { budgets.GetObjectID() }, taxonomist.TaxonomizeCard(card));
				// A card no subfolder's filter passes stays in the branch's top folder.
				Assert.Equal(new[] { top.GetObjectID() }, taxonomist.TaxonomizeCard(other));
				catalog.DeleteCards(new[] { card.GetObjectID(), other.GetObjectID() });
				// The recursive delete takes Budgets and Travel with top.
				catalog.DeleteFolder(top.GetObjectID(), true);
			}
			finally
			{
				search.Dispose();
			}
		}

		/// <summary>
		/// The crawl engine's part, with the least code: the crawl utilities subclassed with the crawl's
		/// crawler, data source and counters (the automation server's engine is not in this tree).
		/// </summary>
		private sealed class CrawlEngine : com.dalrilia.server.impl.directory.utils.PTCrawlUtils, com.dalrilia.server.impl.directory.utils.IPTCrawlInfo
		{
			private readonly IPTCrawler m_crawler;
			private readonly IPTDataSource m_source;
			/// <summary>
			/// One slot per counter id up to PT_CS_COUNT_TOTAL_COUNTERS; IncrementCounter indexes
			/// the array directly.
			/// </summary>
			public readonly int[] Counters = new int[com.dalrilia.server.impl.directory.utils.PTCrawlUtils.PT_CS_COUNT_TOTAL_COUNTERS];

			/// <summary>
			/// The base class takes the internal session, so the session passed in must implement
			/// IInternalPTSession.
			/// </summary>
			public CrawlEngine(IPTSession session, IPTCrawler crawler, IPTDataSource source)
				: base(((com.dalrilia.server.impl.core.IInternalPTSession)session).GetInternalSession())
			{
				m_crawler = crawler;
				m_source = source;
			}

			/// <summary>A web crawl, its cards sorted into the branch of top by its subfolders' filters.</summary>
			public static CrawlEngine Into(IPTSession admin, IPTFolder top)
			{
				// Each call builds a fresh web data source and a crawler bound to it, whose
				// taxonomist files into the branch of top by the subfolders' filters only.
				IPTDataSource source = NewDataSource(admin, WebProvider, 1002);
				IPTCrawler crawler = (IPTCrawler)admin.GetCrawlers().Create(Unclassified);
				crawler.Initialize(source.GetObjectID());
				crawler.GetTaxonomist().AddDestinationFolder(top.GetObjectID());
				crawler.GetTaxonomist().SetSettings(PT_TAXONOMIST_SETTINGS.PT_TAXONOMIST_TAXONOMIZE_FOLDER_BRANCH | PT_TAXONOMIST_SETTINGS.PT_TAXONOMIST_ONLY_APPLY_SUBFOLDER_FILTERS);
				return new CrawlEngine(admin, crawler, source);
			}

			public IPTCrawler Crawler() { return m_crawler; }
			public IPTDataSource DataSource() { return m_source; }
			public int UnclassifiedFolderID() { return 0; }
			/// <summary>
			/// Counts are plain increments, so after two cards are committed
			/// PT_CS_COUNT_CARDS_IMPORTED reads 2.
			/// </summary>
			public void IncrementCounter(int counterID) { Counters[counterID]++; }
		}

		/// <summary>
		/// Card setting ids and values for SetCardSettings: CreatorFlags takes NewCard or another
		/// flag value, and IndexContent takes 1.
		/// </summary>
		private const int CreatorFlags = 199, NewCard = 1, IndexContent = 8;

		[Fact]
		public void CrawlUtilitiesStoreFileAndIndexACrawl()
		{
			SearchServerTests.SearchStandIn search = new SearchServerTests.SearchStandIn();
			string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
			// The title is the path without slashes plus tag, so /budget gives "budget" and the
			// tag. The body, "All about budget", is what the filter matches.
			using (TestHttpServer web = new TestHttpServer((r, s) => TestHttpServer.Send(s, 200,
				"<html><head><title>" + r.Path.Trim('/') + " " + tag + "</title></head><body>All about " + r.Path.Trim('/') + "</body></html>", "Content-Type: text/html")))
			try
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTCatalog catalog = admin.GetCatalog();
				IPTFolder top = FilteredFolder(catalog, 1, Unique("Crawled"), 0);
				IPTFolder budgets = FilteredFolder(catalog, top.GetObjectID(), "Budgets", NewFilter(admin, "budget"));
				IPTFolder travel = FilteredFolder(catalog, top.GetObjectID(), "Travel", NewFilter(admin, "travel"));
				int type = NewDocumentType(admin, "{D2E2D5E0-84C9-11D2-A0C5-0060979C42D8}").GetObjectID();

				// Indexing reads the cards' document URLs, made from the display files URL (server setting 3) of the seed.
				CrawlEngine engine = CrawlEngine.Into(admin, top);
				IPTDataSource source = engine.DataSource();
				// These cards get no parent folder; after Commit they are found in the subfolders
				// the crawler's taxonomist chose.
				com.dalrilia.server.impl.directory.utils.IPTCardBulkSubmit submit = engine.CreateCardBulkSubmit(0);
				foreach (string path in new[] { "/budget", "/travel" })
				{
					IPTCard card = catalog.CreateCard();
					source.ImportDocument(WebLocation(web.Url(path)), type, card, true, null);
					// Marked as new and to have their content indexed before they go into the
					// batch.
					card.SetCardSettings(CreatorFlags, NewCard);
					card.SetCardSettings(IndexContent, 1);
					submit.Submit(card);
				}
				// Commit stores the whole batch; on failure the assertion shows the result's
				// description.
				com.dalrilia.server.impl.directory.utils.PTCardBulkSubmitResult result = submit.Commit();
				Assert.True(com.dalrilia.server.impl.directory.utils.PTCardBulkSubmitResult.SUCCESS == result.Code(), result.Description());
				Assert.Equal(2, result.numCardsSuccessfullyStored);
				Assert.Equal(2, engine.Counters[com.dalrilia.server.impl.directory.utils.PTCrawlUtils.PT_CS_COUNT_CARDS_IMPORTED]);

				// Filed: each card in the subfolder whose filter it passes, pending approval there.
				int[] ids = result.cardIDsStored;
				// No insert-approved setting was made, so the query includes pending cards, and
				// exactly one card is expected in each filtered folder.
				Func<int, string> filed = folderID =>
				{
					IPTQueryResult pending = catalog.OpenFolder(folderID, false).QueryCards(PT_PROPIDS.PT_PROPID_NAME, true, PT_PROPIDS.PT_PROPID_NAME, 0, -1, null);
					Assert.Equal(1, pending.RowCount());
					return pending.ItemAsString(0, PT_PROPIDS.PT_PROPID_NAME);
				};
				Assert.Equal("budget " + tag, filed(budgets.GetObjectID()));
				Assert.Equal("travel " + tag, filed(travel.GetObjectID()));

				// Bulk open of the stored cards and their folders; status marks.
				com.dalrilia.server.impl.directory.utils.PTBulkOpenCardsResult[] opened = engine.BulkOpenCards(catalog, ids, false);
				// One result per id asked for, and the budget card is among them.
				Assert.Equal(ids.Length, opened.Length);
				Assert.Contains(opened, o => o.card.GetName() == "budget " + tag);
				Assert.Equal(budgets.GetObjectID(), engine.BulkOpenFolders(catalog, new[] { budgets.GetObjectID() })[0].folder.GetObjectID());
				engine.MarkCardsStatus(ids, 4);

				// Indexed: the search server holds both cards.
				int[] indexed = admin.GetSearchFactory().createAdmin().getSearchableObjectIDsInRange(PT_CLASSIDS.PT_CATALOGCARD_ID, ids.Min(), false, ids.Max(), false, false);
				// Both sides are sorted before comparing, so the order the search admin returns is
				// not relied on.
				Assert.Equal(ids.OrderBy(i => i), indexed.OrderBy(i => i));
			}
			finally
			{
				search.Dispose();
			}
		}

		[Fact]
		public void ChangedPagesAreIndexedAgainWhenCrawledAgain()
		{
			SearchServerTests.SearchStandIn search = new SearchServerTests.SearchStandIn();
			// version starts as before and the handler reads it on each request, so setting it to
			// after changes every page served from then on. Titles carry "t" plus the tag and
			// bodies "b" plus the tag, so a search can tell old content from new.
			string before = Guid.NewGuid().ToString("N").Substring(0, 8), after = Guid.NewGuid().ToString("N").Substring(0, 8), version = before;
			using (TestHttpServer web = new TestHttpServer((r, s) => TestHttpServer.Send(s, 200,
				"<html><head><title>" + r.Path.Trim('/') + " t" + version + "</title></head><body>All about " + r.Path.Trim('/') + " b" + version + "</body></html>", "Content-Type: text/html")))
			try
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTCatalog catalog = admin.GetCatalog();
				IPTFolder top = FilteredFolder(catalog, 1, Unique("Crawled"), 0);
				FilteredFolder(catalog, top.GetObjectID(), "Budgets", NewFilter(admin, "budget"));
				FilteredFolder(catalog, top.GetObjectID(), "Travel", NewFilter(admin, "travel"));
				int type = NewDocumentType(admin, "{D2E2D5E0-84C9-11D2-A0C5-0060979C42D8}").GetObjectID();
				CrawlEngine engine = CrawlEngine.Into(admin, top);

				// A crawl as the host runs it: each page imported into its card (a stored one opened locked), one batch.
				Func<string[], int[], int[], int[]> crawl = (paths, ids, flags) =>
				{
					com.dalrilia.server.impl.directory.utils.IPTCardBulkSubmit submit = engine.CreateCardBulkSubmit(0);
					for (int i = 0; i < paths.Length; i++)
					{
						IPTCard card = ids[i] == 0 ? catalog.CreateCard() : catalog.OpenCard(ids[i], true);
						engine.DataSource().ImportDocument(WebLocation(web.Url(paths[i])), type, card, true, null);
						if (flags[i] >= 0)
							card.SetCardSettings(CreatorFlags, flags[i]);
						card.SetCardSettings(IndexContent, 1);
						card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_INSERTAPPROVED, 1);
						submit.Submit(card);
					}
					com.dalrilia.server.impl.directory.utils.PTCardBulkSubmitResult result = submit.Commit();
					Assert.True(com.dalrilia.server.impl.directory.utils.PTCardBulkSubmitResult.SUCCESS == result.Code(), result.Description());
					return result.cardIDsStored;
				};
				// The first crawl makes both cards new.
				int[] first = crawl(new[] { "/budget", "/travel" }, new int[2], new[] { NewCard, NewCard });
				// The body tag of the first version finds exactly the two new cards.
				Assert.Equal(first.OrderBy(i => i), SearchServerTests.Find(admin, "b" + before, PT_CLASSIDS.PT_CATALOGCARD_ID).Keys.OrderBy(i => i));
				// Maps each page to its card by title, giving ids[0] for budget and ids[1] for
				// travel, without relying on the order of cardIDsStored.
				int[] ids = new[] { "budget", "travel" }.Select(page => first.Single(id => catalog.OpenCard(id, false).GetName() == page + " t" + before)).ToArray();

				// Both pages change. The budget card keeps its creator flags; the travel card is marked to be imported and sorted again.
				version = after;
				// Budget passes -1 and keeps its flags, travel gets 4 | 8, which is 12, and the
				// new /budget-new page is a new card.
				int[] second = crawl(new[] { "/budget", "/travel", "/budget-new" }, new[] { ids[0], ids[1], 0 }, new[] { -1, 4 | 8, NewCard });
				// The same ids now carry the new titles, so the stored cards were updated in
				// place.
				Assert.Equal(new[] { "budget t" + after, "travel t" + after }, ids.Select(id => catalog.OpenCard(id, false).GetName()));
				// The body tag of the second version finds every card of the second batch, the new
				// one included.
				Assert.Equal(second.OrderBy(i => i), SearchServerTests.Find(admin, "b" + after, PT_CLASSIDS.PT_CATALOGCARD_ID).Keys.OrderBy(i => i));
				// No card is found by the old title tag, so the index entries were replaced, not
				// added to.
				Assert.Empty(SearchServerTests.Find(admin, "t" + before, PT_CLASSIDS.PT_CATALOGCARD_ID));
			}
			finally
			{
				search.Dispose();
			}
		}

		private static byte[] Pdf(string title, string author, params string[] lines)
		{
			// PdfPig writes its page content as a Flate stream, as PDF writers do
			UglyToad.PdfPig.Writer.PdfDocumentBuilder pdf = new UglyToad.PdfPig.Writer.PdfDocumentBuilder();
			pdf.DocumentInformation.Title = title;
			pdf.DocumentInformation.Author = author;
			UglyToad.PdfPig.Writer.PdfPageBuilder page = pdf.AddPage(UglyToad.PdfPig.Content.PageSize.A4);
			for (int i = 0; i < lines.Length; i++)
				page.AddText(lines[i], 8, new UglyToad.PdfPig.Core.PdfPoint(25, 700 - 20 * i), pdf.AddStandard14Font(UglyToad.PdfPig.Fonts.Standard14Fonts.Standard14Font.Helvetica));
			return pdf.Build();
		}

		/// <summary>A .docx with its summary properties and a paragraph a line, the first word split over two runs.</summary>
		private static byte[] Docx(string title, string author, params string[] lines)
		{
			// The body's first run holds the first 3 characters of lines[0]. The rest comes from
			// joining all lines with paragraph breaks and dropping those same 3 characters, so
			// "Wombats..." is split as "Wom" and "bats...". lines[0] must have at least 3
			// characters.
			MemoryStream data = new MemoryStream();
			using (ICSharpCode.SharpZipLib.Zip.ZipOutputStream zip = new ICSharpCode.SharpZipLib.Zip.ZipOutputStream(data))
				foreach (string[] part in new[] {
					new[] { "docProps/core.xml", "<cp:coreProperties xmlns:cp=\"http://schemas.openxmlformats.org/package/2006/metadata/core-properties\" xmlns:dc=\"http://purl.org/dc/elements/1.1/\"><dc:title>" + title + "</dc:title><dc:creator>" + author + "</dc:creator></cp:coreProperties>" },
					new[] { "word/document.xml", "<w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>" + lines[0].Substring(0, 3) + "</w:t></w:r><w:r><w:t>"
						+ string.Join("</w:t></w:r></w:p><w:p><w:r><w:t>", lines).Substring(3) + "</w:t></w:r></w:p></w:body></w:document>" } })
				{
					// Each part becomes a zip entry named part[0] that holds part[1] as UTF-8
					// bytes.
					zip.PutNextEntry(new ICSharpCode.SharpZipLib.Zip.ZipEntry(part[0]));
					byte[] b = System.Text.Encoding.UTF8.GetBytes(part[1]);
					zip.Write(b, 0, b.Length);
				}
			// Disposing the zip stream has finished the archive, and ToArray still works on the
			// closed MemoryStream.
			return data.ToArray();
		}

		[Fact]
		public void ImportPdfAndOfficeDocuments()
		{
			SearchServerTests.SearchStandIn search = new SearchServerTests.SearchStandIn();
			string tag = Guid.NewGuid().ToString("N").Substring(0, 8);
			// the last word of each body comes after the 30 words of the summary
			string more = string.Join(" ", Enumerable.Repeat("and so on", 11));
			var documents = new System.Collections.Generic.Dictionary<string, byte[]> {
				{ "/report.pdf", Pdf("Travel report " + tag, "J. Smith", "Quokkas" + tag + " crossed the river", more, "platypus" + tag) },
				{ "/plan.docx", Docx("Budget plan " + tag, "A. Jones", "Wombats" + tag + " dig the budget", more, "echidna" + tag) } };
			using (TestHttpServer web = new TestHttpServer((r, s) =>
			{
				// Every document goes out as application/octet-stream; the handler writes the
				// whole response itself and returns true.
				byte[] b = TestHttpServer.Response(200, "OK", documents[r.Path], "Content-Type: application/octet-stream");
				s.Write(b, 0, b.Length);
				return true;
			}))
			try
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTCatalog catalog = admin.GetCatalog();
				IPTFolder top = FilteredFolder(catalog, 1, Unique("Documents"), 0);
				IPTDataSource source = NewDataSource(admin, WebProvider, 1002);
				IPTCrawler crawler = (IPTCrawler)admin.GetCrawlers().Create(Unclassified);
				crawler.Initialize(source.GetObjectID());
				crawler.GetTaxonomist().AddDestinationFolder(top.GetObjectID());
				crawler.GetTaxonomist().SetSettings(PT_TAXONOMIST_SETTINGS.PT_TAXONOMIST_TAXONOMIZE_FOLDER_BRANCH | PT_TAXONOMIST_SETTINGS.PT_TAXONOMIST_ONLY_APPLY_SUBFOLDER_FILTERS);
				// The display files URL is set only when it is empty, so a value already present
				// is kept.
				IPTServerConfigSettings settings = (IPTServerConfigSettings)admin.OpenGlobalObject(53, false);
				if (string.IsNullOrEmpty(settings.GetSettingAsString(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_DALRILIA_DISPLAYFILESDIRECTORY_URL)))
					settings.SetSetting(PT_SERVER_CONFIG_SETTINGNAME.PT_SETTINGNAME_DALRILIA_DISPLAYFILESDIRECTORY_URL, "/portal/docs");
				// the document types map the accessors' Author field to a property of their own
				IPTProperty author = (IPTProperty)admin.GetObjectManagers(PT_CLASSIDS.PT_PROPERTY_ID).Create(Unclassified);
				// A string property that receives the Author field through each document type's
				// property map.
				author.Initialize(PT_PROPERTY_TYPES.PT_PROPTYPE_STRING);
				((IPTLocalizable)author).SetName(Unique("Author"));
				((IPTStorable)author).Store();
				((IPTServerContext)author).UnlockObject();
				int authorID = ((IPTServerContext)author).GetObjectID();

				// The engine is built directly around this crawler rather than through Into, with
				// one batch for both documents.
				com.dalrilia.server.impl.directory.utils.IPTCardBulkSubmit submit = new CrawlEngine(admin, crawler, source).CreateCardBulkSubmit(0);
				foreach (string[] doc in new[] { new[] { "/report.pdf", "{64FED895-D031-11D2-8909-006008168DE5}" }, new[] { "/plan.docx", "{4A013C03-6394-11D2-88C2-006008168DE5}" } })
				{
					IPTDocumentType type = (IPTDocumentType)admin.GetDocumentTypes().Create(Unclassified);
					type.SetAccessorCLSID(doc[1]);
					type.SetName(Unique("Type"));
					// Maps authorID to the single field name Author.
					type.GetPropertyMap().SetMappedFieldNames(authorID, new[] { new object[] { "Author" } });
					type.Store();
					type.UnlockObject();
					IPTCard card = catalog.CreateCard();
					// Cards are inserted approved; like the crawl tests, they get no parent folder
					// of their own.
					card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_INSERTAPPROVED, 1);
					source.ImportDocument(WebLocation(web.Url(doc[0])), type.GetObjectID(), card, true, null);
					card.SetCardSettings(CreatorFlags, NewCard);
					card.SetCardSettings(IndexContent, 1);
					submit.Submit(card);
				}
				com.dalrilia.server.impl.directory.utils.PTCardBulkSubmitResult result = submit.Commit();
				Assert.True(com.dalrilia.server.impl.directory.utils.PTCardBulkSubmitResult.SUCCESS == result.Code(), result.Description());

				// Each card is named by its document's title, holds its author and a summary of its first words,
				// and a search for the last word of its body finds it.
				string[][] expected = { new[] { "Travel report " + tag, "J. Smith", "Quokkas" + tag, "platypus" + tag }, new[] { "Budget plan " + tag, "A. Jones", "Wombats" + tag, "echidna" + tag } };
				// Indexes 0 and 1 pair the stored ids with the expected rows in submit order.
				for (int i = 0; i < 2; i++)
				{
					IPTCard card = catalog.OpenCard(result.cardIDsStored[i], false);
					Assert.Equal(expected[i][0], card.GetName());
					Assert.Equal(expected[i][1], card.GetPropertyValues().GetItem(authorID).GetValueAsString());
					// The description begins with the first word and a space, and it stops before
					// the body's last word.
					Assert.StartsWith(expected[i][2] + " ", card.GetDescription());
					Assert.DoesNotContain(expected[i][3], card.GetDescription());
					// Find returns a dictionary keyed by object id; the card must be among the
					// hits for its last word.
					Assert.Contains(card.GetObjectID(), SearchServerTests.Find(admin, expected[i][3], PT_CLASSIDS.PT_CATALOGCARD_ID).Keys);
				}
			}
			finally
			{
				search.Dispose();
			}
		}

		[Fact]
		public void SubmitHelpers()
		{
			string data = Path.Combine(Path.GetTempPath(), "i20-documents-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(data, "documents"));
			// The memo sits directly under documents, so the SOAP helper below is given just
			// memo.html.
			File.WriteAllText(Path.Combine(data, "documents", "memo.html"), "<html><head><title>Submitted memo</title></head><body>memo</body></html>");
			using (soapservices.SoapServer repository = new soapservices.SoapServer(data).Start("127.0.0.1", 0))
			using (TestHttpServer web = new TestHttpServer((r, s) => TestHttpServer.Send(s, 200, "<html><head><title>Submitted page</title></head><body>page</body></html>", "Content-Type: text/html")))
			{
				IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
				IPTCatalog catalog = admin.GetCatalog();
				int inbox = FilteredFolder(catalog, 1, Unique("Imported"), 0).GetObjectID();
				int type = NewDocumentType(admin, "{D2E2D5E0-84C9-11D2-A0C5-0060979C42D8}").GetObjectID();
				// A user submits a document by its address: the helper (253 SOAP, 254 web) makes its location
				// and reads it for the data source.
				Func<int, IPTDataSource, string, string> submit = (helperID, source, address) =>
				{
					// The helper is opened by its global id and set up with the source's
					// repository bag, the session and the source's web service id.
					IPTDataSourceProvider helper = (IPTDataSourceProvider)admin.OpenGlobalObject(helperID, false);
					helper.Initialize(source.GetRepositoryInfo(), admin, source.GetWebServiceID());
					// GenerateState turns the address the user gave into a location bag for the
					// import.
					IXPPropertyBag location = ((IPTGenerateState)helper).GenerateState(address);
					IPTCard card = catalog.CreateCard();
					card.SetCardSettings(PT_CARD_SETTINGS.PT_CARD_PARENTFOLDERIDS, inbox);
					// The helper is passed as the last argument, so the import reads through it.
					source.ImportDocument(location, type, card, true, helper);
					card.Store();
					card.UnlockObject();
					// The name is read before the card is deleted, so each call removes its own
					// card.
					string name = catalog.OpenCard(card.GetObjectID(), false).GetName();
					catalog.DeleteCards(new[] { card.GetObjectID() });
					return name;
				};
				Assert.Equal("Submitted page", submit(254, NewDataSource(admin, WebProvider, 1002), web.Url("/page.html")));
				Assert.Equal("Submitted memo", submit(253, SoapSource(admin, repository.Url), "memo.html"));
				// The web helper refuses a data source bag of another format.
				Assert.ThrowsAny<Exception>(() => ((IPTDataSourceProvider)admin.OpenGlobalObject(254, false)).Initialize(PortalObjectsFactory.CreatePropertyBag(), admin, 0));
			}
			// The temp tree is removed after both servers are disposed by their using blocks.
			Directory.Delete(data, true);
		}
	}
}
