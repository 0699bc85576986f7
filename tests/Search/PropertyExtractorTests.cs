/*
 * Tests the property extractor, which reads document properties from a file and returns them keyed
 * by property id. One test reads title, author, size and creation date from an HTML page. The
 * other builds a compound file holding a hand-made SummaryInformation stream and reads its title
 * and author.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.search;
using OpenMcdf;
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
				// The &amp; entity comes back decoded.
				Assert.Equal("Travel & Expenses", props[OpenSearchConstants.SCCCA_TITLE]);
				Assert.Equal("J. Smith", props[OpenSearchConstants.SCCCA_PRIMARYAUTHOR]);
				// The size is the file's byte count as a decimal string, and the creation date is
				// 14 digits.
				Assert.Equal(new System.IO.FileInfo(x.GetFilePath()).Length.ToString(), props[OpenSearchConstants.SCCCA_COUNTBYTES]);
				Assert.Matches("^[0-9]{14}$", props[OpenSearchConstants.SCCCA_CREATIONDATE]);

				x.SetFilePath(f.Dir + "/absent.doc");
				// A missing file throws when the properties are read, not when the path is set.
				Assert.Throws<OpenSearchIOException>(() => x.GetProperties());
			}
		}

		[Fact]
		public void AnOlderOfficeFileGivesItsSummaryInformation()
		{
			// The SummaryInformation property set: its header, then one set of three properties, code page 1252
			// (VT_I2), title 2 and author 4 (VT_LPSTR, in that code page), each at its offset from the set's start.
			byte[] title = Encoding.GetEncoding(1252).GetBytes("Caf\u00e9 plans\0\0\0\0\0\0"), author = Encoding.ASCII.GetBytes("R. Roe\0\0");
			MemoryStream set = new MemoryStream();
			BinaryWriter w = new BinaryWriter(set);
			// Stream header fields, followed by the set's format id and offset. The header is
			// 2+2+4+16+4 = 28 bytes, and with the 16-byte id and 4-byte offset the set starts at
			// 48, the offset written.
			w.Write((ushort)0xFFFE); w.Write((ushort)0); w.Write(0x20006); w.Write(new byte[16]); w.Write(1);
			w.Write(new Guid("F29F85E0-4FF9-1068-AB91-08002B27B3D9").ToByteArray()); w.Write(48);
			// Set size: 8 for size and count, 24 for three id/offset pairs, 8 for the code page,
			// and 8 plus the bytes for each string. With 16 and 8 bytes that is 32+8+8+16+8+8 =
			// 80.
			w.Write(32 + 8 + 8 + title.Length + 8 + author.Length); w.Write(3);
			// Id/offset pairs: the code page at 32, the title at 40, and the author at 48 plus the
			// title length, i.e. 64.
			w.Write(1); w.Write(32); w.Write(2); w.Write(40); w.Write(4); w.Write(48 + title.Length);
			w.Write(2); w.Write(1252);
			w.Write(0x1E); w.Write(title.Length); w.Write(title);
			w.Write(0x1E); w.Write(author.Length); w.Write(author);
			using (SearchServerFixture f = new SearchServerFixture())
			{
				string path = Path.Combine(f.Dir, "plans.doc");
				using (RootStorage doc = RootStorage.Create(path, OpenMcdf.Version.V3, StorageModeFlags.None))
				using (CfbStream stream = doc.CreateStream("\u0005SummaryInformation"))
					stream.Write(set.ToArray(), 0, (int)set.Length);
				ISearchPropertyExtractor x = f.Search.CreatePropertyExtractor();
				x.SetFilePath(path);
				Dictionary<int, string> props = new Dictionary<int, string>();
				foreach (OpenSearchFileProperty p in x.GetProperties())
					props[p.propId] = p.propValue;
				Assert.Equal("Caf\u00e9 plans", props[OpenSearchConstants.SCCCA_TITLE]);
				Assert.Equal("R. Roe", props[OpenSearchConstants.SCCCA_PRIMARYAUTHOR]);
			}
		}
	}
}
