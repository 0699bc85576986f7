using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server;
using com.dalrilia.server.search;
using searchserver;
using Xunit;

namespace Dalrilia.Tests
{
	/// <summary>
	/// Search from the server start (issue 21): indexing cards and folders, best bets, saved searches,
	/// federated portals and the outgoing federated search. The portal's search host and port are the
	/// seed's 127.0.0.1:15250; each test starts the stand-in search server there unless one runs already
	/// (./netns-run --search).
	/// </summary>
	[Collection("PT_HOME")]
	public class SearchServerTests
	{
		private sealed class SearchStandIn : IDisposable
		{
			private readonly SearchServer _server;
			private readonly string _dir;

			public SearchStandIn()
			{
				try
				{
					using (TcpClient c = new TcpClient("127.0.0.1", 15250)) { }
					return;
				}
				catch (SocketException) { }
				_dir = Path.Combine(Path.GetTempPath(), "srvsearch-" + Guid.NewGuid().ToString("N"));
				_server = new SearchServer("127.0.0.1", 15250, _dir, "node1").Start();
			}

			public void Dispose()
			{
				if (_server == null)
					return;
				_server.Stop();
				try { Directory.Delete(_dir, true); } catch (IOException) { }
			}
		}

		private static string Unique(string name) { return name + Guid.NewGuid().ToString("N").Substring(0, 8); }

		/// <summary>The object ids of the class the text query finds, with their folder paths.</summary>
		private static Dictionary<int, string> Find(IPTSession session, string text, int classID)
		{
			IPTSearchFactory f = session.GetSearchFactory();
			IPTSQueryRequest req = f.createQueryRequest();
			req.setQuery(text);
			req.setFieldsToReturn(new IPTSField[] { f.PortalCollection().ObjectID(), f.PortalCollection().ClassID(), f.PortalCollection().FolderPath() });
			IXPEnumerator e = req.execute().getResults();
			Dictionary<int, string> ids = new Dictionary<int, string>();
			while (e.MoveNext())
			{
				IPTSResult r = (IPTSResult)e.GetCurrent();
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
				IPTFolder folder = catalog.CreateFolder(1);
				folder.SetName("Folder " + word);
				folder.SetDescription("folder for the search tests");
				folder.SetSettings(PT_FOLDER_SETTINGS.PT_FOLDER_INDEXONSTORE, 1); // Store indexes it (IndexFolder)
				folder.Store();
				folder.UnlockObject();
				int folderID = folder.GetObjectID();

				IPTIndexer indexer = admin.GetSearchFactory().createIndexer();

				IPTCard card = catalog.CreateCard();
				IPTCardPropertyValues values = card.GetPropertyValues();
				values.GetItem(PT_INTRINSICS.PT_PROPERTY_OBJECTNAME).SetFieldValue("Card " + word);
				indexer.IndexCard(987650, values, ((IPTServerContext)folder).GetACL(), ((IPTServerContext)folder).GetACL(), new int[] { -folderID }, null, null, false);
				indexer.CommitAll();

				string path = catalog.OpenFolder(folderID, false).GetPath();
				Assert.Equal(new Dictionary<int, string> { { folderID, path } }, Find(admin, word, PT_CLASSIDS.PT_CATALOGFOLDER_ID));
				Assert.Equal(new Dictionary<int, string> { { 987650, path } }, Find(admin, word, PT_CLASSIDS.PT_CATALOGCARD_ID));
			}
		}
	}
}
