using System;
using System.Collections.Generic;
using System.IO;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.factory;
using com.dalrilia.openkernel.impl.resource;
using com.dalrilia.openkernel.resource;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>Temp files (src/openkernel/impl/resource) as the server gets them: OKTempFileFactory with a temp folder path.</summary>
	public class TempFileTests
	{
		private static long Now() { return XPSystem.GetCurrentTimeMilliSec(); }

		private static string NewRoot()
		{
			string root = Path.Combine(Path.GetTempPath(), "dalrilia-tempfiles-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Path.Combine(root, "tmp"));
			return root;
		}

		private static List<string> Keys(IOKResourceMgmtService svc)
		{
			List<string> keys = new List<string>();
			IXPEnumerator e = svc.GetTempFiles();
			while (e.MoveNext())
				keys.Add((string)e.GetCurrent());
			keys.Sort();
			return keys;
		}

		[Fact]
		public void TempFilesAreCreatedImportedRenamedExpiredAndDeleted()
		{
			string root = NewRoot();
			long later = Now() + 3600000;
			// Left from an earlier run: one expired, one still live.
			string old = Path.Combine(root, "tmp", "old~~~1000.txt");
			File.WriteAllText(old, "x");
			File.WriteAllText(Path.Combine(root, "tmp", "kept~~~" + later + ".txt"), "y");
			// Not one of ours (no '.' after the separator): left alone, not indexed.
			string odd = Path.Combine(root, "tmp", "notes~~~1000");
			File.WriteAllText(odd, "z");

			IOKResourceMgmtService svc = OKTempFileFactory.getInstance(root);
			Assert.False(File.Exists(old));
			Assert.True(File.Exists(odd));
			Assert.Equal(later, svc.GetTempFile("kept", "txt").GetExpirationTime());

			// A new file gets a day from now, and lives through the daemon's next scan.
			IOKTempFile made = svc.CreateTempFile();
			File.WriteAllText(made.GetFile().GetFullPath(), "data");
			Assert.InRange(made.GetExpirationTime() - Now(), 86400000L - 60000, 86400000L);
			((ResourceMgmtService)svc).ScanTempfileRepository();
			Assert.True(File.Exists(made.GetFile().GetFullPath()));

			string source = Path.Combine(root, "source.bin");
			File.WriteAllBytes(source, new byte[] { 1, 2, 3 });
			IOKTempFile report = svc.ImportTempFile(source, "report", "pdf", later);
			Assert.Equal(3L, report.GetSize());
			Assert.True(report.Rename("summary", "pdf"));
			Assert.Null(svc.GetTempFile("report", "pdf"));
			Assert.Equal(later, svc.GetTempFile("summary", "pdf").GetExpirationTime());
			List<string> expected = new List<string> { "kept.txt", "summary.pdf", made.GetFileName() + ".tmp" };
			expected.Sort();
			Assert.Equal(expected, Keys(svc));

			// Moved into the past, the file goes at the next scan.
			Assert.True(report.SetExpirationTime(Now() - 1000));
			string expired = report.GetFile().GetFullPath();
			Assert.True(File.Exists(expired));
			((ResourceMgmtService)svc).ScanTempfileRepository();
			Assert.False(File.Exists(expired));
			Assert.Null(svc.GetTempFile("summary", "pdf"));

			string madePath = made.GetFile().GetFullPath();
			made.Delete();
			Assert.False(File.Exists(madePath));
			Assert.Equal(1, svc.GetNumberOfTempFiles());
			svc.Shutdown();
		}

		[Fact]
		public void BadNamesAndTakenNamesAreRefused()
		{
			IOKResourceMgmtService svc = OKTempFileFactory.getInstance(NewRoot());
			long later = Now() + 3600000;
			Assert.ThrowsAny<OKException>(() => svc.CreateTempFile("a~~~b", "txt", later));
			// A directory can't be imported; nothing is indexed.
			Assert.ThrowsAny<OKException>(() => svc.ImportTempFile(Path.GetTempPath(), "dir", "bin", later));
			Assert.Null(svc.GetTempFile("dir", "bin"));

			IOKTempFile first = svc.CreateTempFile("page", "html", later);
			// Until the first one is written, the name may be handed out again.
			IOKTempFile again = svc.CreateTempFile("page", "html", later);
			File.WriteAllText(again.GetFile().GetFullPath(), "<p/>");
			Assert.ThrowsAny<OKException>(() => svc.CreateTempFile("page", "html", later));
			Assert.ThrowsAny<OKException>(() => svc.CreateTempFile("page", "html", later + 1000));
			svc.Shutdown();
		}

		[Fact]
		public void ContextWithoutTempFileComponentIsRefused()
		{
			Assert.ThrowsAny<Exception>(() => OKTempFileFactory.getInstance(OKConfigFactory.createEmptyInstance("no-tempfile")));
		}
	}
}
