using System.Collections.Generic;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.search;
using Xunit;

namespace Dalrilia.Tests
{
	public class PropertyExtractorTests
	{
		[Fact]
		public void PropertiesComeFromTheFileItself()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchPropertyExtractor x = f.Search.CreatePropertyExtractor();
				x.SetFilePath(f.File("page.html", "<html><head><title>Travel &amp; Expenses</title><meta name=\"author\" content=\"J. Smith\"></head><body>x</body></html>"));
				Dictionary<int, string> props = new Dictionary<int, string>();
				foreach (OpenSearchFileProperty p in x.GetProperties())
					props[p.propId] = p.propValue;
				Assert.Equal("Travel & Expenses", props[OpenSearchConstants.SCCCA_TITLE]);
				Assert.Equal("J. Smith", props[OpenSearchConstants.SCCCA_PRIMARYAUTHOR]);
				Assert.Equal(new System.IO.FileInfo(x.GetFilePath()).Length.ToString(), props[OpenSearchConstants.SCCCA_COUNTBYTES]);
				Assert.Matches("^[0-9]{14}$", props[OpenSearchConstants.SCCCA_CREATIONDATE]);

				x.SetFilePath(f.Dir + "/absent.doc");
				Assert.Throws<OpenSearchIOException>(() => x.GetProperties());
			}
		}
	}
}
