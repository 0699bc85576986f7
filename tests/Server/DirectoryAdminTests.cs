using System;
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
	}
}
