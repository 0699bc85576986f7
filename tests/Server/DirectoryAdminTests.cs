using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.server;
using com.dalrilia.server.crawlers;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Directory admin objects and document import (issue 20): data sources, crawlers, document types,
	/// filters, taxonomists, the web, dummy and SOAP providers, the crawl utilities and the submit helpers.</summary>
	[Collection("PT_HOME")]
	public class DirectoryAdminTests
	{
		private static string Unique(string name) { return name + " " + Guid.NewGuid().ToString("N").Substring(0, 8); }

		[Fact]
		public void CrawlerConfig()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			IPTCrawlerConfig config = ((IPTCrawlerManager)admin.GetCrawlers()).GetCrawlerConfig();
			Assert.Equal(100, config.getMaxBatchSize());
			Assert.Equal(6, config.getMaxFetchPoolSize());
			Assert.True(config.shouldDeleteTempFiles());
			IOKComponent crawlers = Server.Context.getComponentByType("http://www.dalrilia.com/config/component/types/crawlers");
			Assert.Equal(20, crawlers.getSettingValue("crawlers:web-file-timeout", -1));
			Assert.Equal(600, crawlers.getSettingValue("crawlers:searchable-timeout", -1));
			Assert.Equal(1000, crawlers.getSettingValue("crawlers:maximum-documents", -1));
		}
			private const int Unclassified = PT_INTRINSICS.PT_ADMIN_FOLDER_UNCLASSIFIEDOBJECTS;
		private const string WebProvider = "{C0DD5910-8ADA-11d2-A0C6-0060979C42D8}";

		/// <summary>Stores a new object made by manager, opens it by id and name, then deletes it.</summary>
		private static int StoreOpenQueryDelete(IPTObjectManager manager, object created, string name)
		{
			((IPTLocalizable)created).SetName(name);
			((IPTStorable)created).Store();
			((IPTServerContext)created).UnlockObject();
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
			IPTDataSource source = (IPTDataSource)admin.GetDataSources().Create(Unclassified);
			source.Initialize(WebProvider);
			IXPPropertyBag repository = PortalObjectsFactory.CreatePropertyBag();
			repository.Write("PTC_PBAGFORMAT", 1002); // the web provider's init format
			source.SetRepositoryInfo(repository);
			int sourceID = StoreOpenQueryDelete(admin.GetDataSources(), source, Unique("Data source"));

			IPTCrawler crawler = (IPTCrawler)admin.GetCrawlers().Create(Unclassified);
			crawler.Initialize(sourceID);
			int crawlerID = StoreOpenQueryDelete(admin.GetCrawlers(), crawler, Unique("Crawler"));
			Assert.Equal(sourceID, ((IPTCrawler)admin.GetCrawlers().Open(crawlerID, false)).GetDataSourceID());

			int typeID = StoreOpenQueryDelete(admin.GetDocumentTypes(), admin.GetDocumentTypes().Create(Unclassified), Unique("Document type"));

			IPTFilter filter = (IPTFilter)admin.GetFilters().Create(Unclassified);
			filter.SetSearchString("budget");
			int filterID = StoreOpenQueryDelete(admin.GetFilters(), filter, Unique("Filter"));
			Assert.Equal("budget", ((IPTFilter)admin.GetFilters().Open(filterID, false)).GetSearchString());
			// A catalog folder classifies by the filter.
			IPTFolder folder = admin.GetCatalog().CreateFolder(1);
			folder.SetName(Unique("Filtered"));
			folder.Store(); // a new folder stays locked by the Store that gives it its id
			folder.AddClassificationFilter(filterID);
			folder.UnlockObject();
			IPTQueryResult filters = admin.GetCatalog().OpenFolder(folder.GetObjectID(), false).QueryClassificationFilters();
			Assert.Equal(1, filters.RowCount());
			Assert.Equal(filterID, filters.ItemAsInt(0, PT_PROPIDS.PT_PROPID_FOLDER_CLASSIFICATIONFILTERID));
			admin.GetCatalog().DeleteFolder(folder.GetObjectID(), true);

			IPTTaxonomist taxonomist = (IPTTaxonomist)admin.GetTaxonomists().Create(Unclassified);
			int taxonomistID = StoreOpenQueryDelete(admin.GetTaxonomists(), taxonomist, Unique("Taxonomist"));

			admin.GetTaxonomists().Delete(taxonomistID);
			admin.GetFilters().Delete(filterID);
			admin.GetDocumentTypes().Delete(typeID);
			admin.GetCrawlers().Delete(crawlerID);
			admin.GetDataSources().Delete(sourceID);
			Assert.ThrowsAny<Exception>(() => admin.GetCrawlers().Open(crawlerID, false));
			Assert.ThrowsAny<Exception>(() => admin.GetDataSources().Open(sourceID, false));
		}
	}
}
