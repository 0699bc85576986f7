/*
 * Gives each test its own search server and a new temp folder for the index and test files. The
 * constructor starts the server before it initialises the search service. Connect opens a
 * single-host connection to the server's bound port. Dispose stops the server and then removes the
 * folder.
 */
using System;
using System.IO;
using com.dalrilia.openkernel.impl.search;
using com.dalrilia.openkernel.search;
using searchserver;

namespace Dalrilia.Tests
{
	/// <summary>A stand-in search server on a free 127.0.0.1 port with its index in a new temp folder, and the search service.</summary>
	public sealed class SearchServerFixture : IDisposable
	{
		public readonly string Dir;
		public readonly SearchServer Server;
		public readonly ISearchService Search;

		public SearchServerFixture()
		{
			Dir = Path.Combine(Path.GetTempPath(), "searchtest-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(Dir);
			Server = new SearchServer("127.0.0.1", 0, Path.Combine(Dir, "index"), "node1").Start();
			SearchService.Init(Dir, "", true, "search-tests", true);
			Search = SearchService.GetInstance();
		}

		public ISearchConnection Connect()
		{
			return Search.GetSingleHostConFactory("127.0.0.1", Server.Port).GetConnection();
		}

		public string File(string name, string text)
		{
			string path = Path.Combine(Dir, name);
			System.IO.File.WriteAllText(path, text);
			return path;
		}

		public void Dispose()
		{
			Server.Stop();
			// An IOException from removing the folder is ignored, so disposal still finishes.
			try { Directory.Delete(Dir, true); } catch (IOException) { }
		}
	}
}
