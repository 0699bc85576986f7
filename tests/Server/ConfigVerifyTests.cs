using System;
using System.Diagnostics;
using System.IO;
using com.dalrilia.server;
using searchserver;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>
	/// The ConfigVerify program run as the README runs it: mono ConfigVerify.exe with the
	/// sample config folder and context "portal", against the database of ./netns-run and the search
	/// stand-in on the port the seed rows name (PTSERVERCONFIG 80).
	/// </summary>
	[Collection("PT_HOME")]
	public class ConfigVerifyTests
	{
		private static int Run(out string output, params string[] args)
		{
			string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ConfigVerify.exe");
			ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args))
			{
				UseShellExecute = false,
				RedirectStandardOutput = true,
				RedirectStandardError = true
			};
			using (Process p = Process.Start(psi))
			{
				System.Threading.Tasks.Task<string> err = p.StandardError.ReadToEndAsync();
				output = p.StandardOutput.ReadToEnd() + err.Result;
				p.WaitForExit();
				return p.ExitCode;
			}
		}

		[Fact]
		public void VerifiesTheSampleConfiguration()
		{
			string output;
			Assert.True(0 == Run(out output, Server.SampleConfig()), output);
			Assert.Contains("usage: ptverify.sh configfolder contextname", output);

			// No search server: the connection is refused, the program says so and exits 1.
			Assert.True(1 == Run(out output, Server.SampleConfig(), "portal"), output);
			Assert.Contains("Session connected!", output);
			Assert.Contains("Search Query Port: 15250", output);
			Assert.Contains("Winsock error code 10061 is WSAECONNREFUSED", output);

			string data = Path.Combine(Path.GetTempPath(), "cvsearch-" + Guid.NewGuid().ToString("N"));
			SearchServer server = new SearchServer("127.0.0.1", 15250, data, "node1").Start();
			try
			{
				// The index holds the Administrator and the Guest, both visible to the Guest.
				IPTIndexer indexer = Server.Connect("Administrator", Server.AdminPassword).GetSearchFactory().createIndexer();
				indexer.IndexAdminObject(PT_CLASSIDS.PT_USER_ID, 1);
				indexer.IndexAdminObject(PT_CLASSIDS.PT_USER_ID, 2);
				indexer.CommitAll();

				Assert.True(0 == Run(out output, Server.SampleConfig(), "portal"), output);
				Assert.Contains("Database Type: db2", output);
				Assert.Contains("Search Query Hostname: 127.0.0.1", output);
				Assert.Contains("Search query server is running!", output);
				Assert.Contains("Search was successful, got 2 matches", output);
				Assert.Contains("SUCCESS!", output);
			}
			finally
			{
				server.Stop();
				Directory.Delete(data, true);
			}
		}

		[Fact]
		public void GuestLoginFailuresPrintTheirHints()
		{
			IPTSession admin = Server.Connect("Administrator", Server.AdminPassword);
			string output, renamed = "Guest" + Guid.NewGuid().ToString("N").Substring(0, 8);
			int impostor = 0;
			try
			{
				Users.SetLoginName(admin, 2, renamed);
				Assert.NotEqual(0, Run(out output, Server.SampleConfig(), "portal"));
				Assert.Contains("Couldn't find Dalrilia username Guest", output);

				// Another user named Guest, with a password of its own; then locked.
				impostor = Users.Create(admin, "Guest", "secret");
				Assert.NotEqual(0, Run(out output, Server.SampleConfig(), "portal"));
				Assert.Contains("Password was invalid!", output);
				Users.Lock(admin, impostor);
				Assert.NotEqual(0, Run(out output, Server.SampleConfig(), "portal"));
				Assert.Contains("Account was locked!", output);
			}
			finally
			{
				if (impostor != 0)
					Users.SetLoginName(admin, impostor, "x" + renamed);
				Users.SetLoginName(admin, 2, "Guest");
			}
		}
	}
}
