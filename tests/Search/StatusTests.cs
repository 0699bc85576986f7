/*
 * Exercises status, cluster-status, ping and node-state requests against the one-node server from
 * SearchServerFixture, and checks that connection failures surface as OpenSearchIOException. Each
 * test builds its own fixture in a using block, so it starts on a new index folder and the server
 * is stopped on exit.
 */
using System.Net;
using System.Net.Sockets;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.search;
using Xunit;

namespace Dalrilia.Tests
{
	public class StatusTests
	{
		[Fact]
		public void StatusAndClusterStatusReportTheOneNodeAndItsDocuments()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchService s = f.Search;
				ISearchPooledConnectionFactory factory = s.GetClusterFailoverConFactory();
				factory.AddServer("127.0.0.1", f.Server.Port);
				ISearchConnection con = factory.GetConnection();
				ISearchDocSet docs = s.CreateDocSet();
				docs.Add("a", "T").AddTokens("title", "one");
				docs.Add("b", "T").AddTokens("title", "two");
				ISearchIndexResponse added = s.CreateIndexRequest(con).Add(docs);
				ISearchDocSet gone = s.CreateDocSet();
				gone.Add("b", "T");
				s.CreateIndexRequest(con).Delete(gone);

				// After a and b are added and b is deleted, one live document remains; total minus
				// dead must equal live, whatever total the server reports.
				ISearchStatusResponse status = s.CreateStatusRequest(con).Execute();
				Assert.Equal(1, status.GetNumLiveDocuments());
				Assert.Equal(status.GetNumTotalDocuments() - status.GetNumDeadDocuments(), status.GetNumLiveDocuments());
				Assert.Equal(OpenSearchConstants.NODE_RUN, status.GetNodeState());
				Assert.False(status.GetReadOnlyFlag());
				Assert.Equal("node1", status.GetNodeName());
				Assert.Equal(0, status.GetTotalErrors());

				ISearchClusterStatusResponse cluster = s.CreateClusterStatusRequest(con).Execute();
				Assert.Equal(1, cluster.GetNumNodes());
				Assert.Equal(OpenSearchConstants.CLUSTER_COMPLETE, cluster.GetClusterQueryState());
				ISearchNode node = cluster.GetNodeInfo()[0];
				Assert.Equal(f.Server.Port, node.GetPort());
				Assert.Equal(OpenSearchConstants.NODE_RUN, node.GetState());
				Assert.True(cluster.IsSearchable(added.GetTransactionID()));
				// Transaction IDs are compared with CompareTo: the add, made before the delete,
				// must rank below the cluster's current docset TID.
				Assert.True(added.GetTransactionID().CompareTo(cluster.GetClusterDocsetTID()) < 0);
				s.CreatePingRequest(con).Execute();
			}
		}

		[Fact]
		public void AReadOnlyNodeRefusesIndexingButAnswersQueries()
		{
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchService s = f.Search;
				ISearchConnection con = f.Connect();
				ISearchSetNodeStatusResponse set = s.CreateSetNodeStatusRequest(con, OpenSearchConstants.NODE_READONLY, OpenSearchConstants.NODE_STATE_DURABLE).Execute();
				Assert.True(set.WasSuccessful());
				Assert.Equal(OpenSearchConstants.NODE_READONLY, set.State());
				ISearchDocSet docs = s.CreateDocSet();
				docs.Add("a", "T").AddTokens("title", "one");
				// While the node is read-only, indexing is rejected and the cluster reports its
				// index state as unavailable. A query still runs and finds nothing, since nothing
				// was indexed.
				Assert.Throws<OpenSearchRequestRejectedException>(() => s.CreateIndexRequest(con).Add(docs));
				Assert.Equal(OpenSearchConstants.CLUSTER_UNAVAILABLE, s.CreateClusterStatusRequest(con).Execute().GetClusterIndexState());
				Assert.Equal(0, s.CreateQueryRequest(con, s.CreateFieldNameQuery("title")).Execute().GetMatches());
				// An unknown state name is answered with an unsuccessful response rather than an
				// exception.
				Assert.False(s.CreateSetNodeStatusRequest(con, "sleeping", "").Execute().WasSuccessful());
			}
		}

		[Fact]
		public void ConnectingToAServerThatIsNotRunningFailsWithAnIOException()
		{
			// Binding a listener to port 0 and then stopping it yields a port that now has no
			// listener, so connecting to it is refused.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			using (SearchServerFixture f = new SearchServerFixture())
			{
				ISearchPooledConnectionFactory factory = f.Search.GetClusterFailoverConFactory();
				factory.AddServer("127.0.0.1", port);
				OpenSearchIOException e = Assert.ThrowsAny<OpenSearchIOException>(() => factory.GetConnection());
				// ThrowsAny accepts any subclass; IsType then pins the exact type to
				// OpenSearchConnectException.
				Assert.IsType<OpenSearchConnectException>(e);
				// the failover factory takes the next server that answers
				factory.AddServer("127.0.0.1", f.Server.Port);
				Assert.Equal(f.Server.Port, factory.GetConnection().GetPort());

				ISearchConnection con = f.Connect();
				// Stopping the server under an open connection makes the next request fail with an
				// OpenSearchIOException subtype.
				f.Server.Stop();
				Assert.ThrowsAny<OpenSearchIOException>(() => f.Search.CreateStatusRequest(con).Execute());
			}
		}
	}
}
