/*
 * Reads a cluster status reply by key from the client library's response: counts and states come
 * back as ints, disk use as longs, and transaction ids are parsed from strings into
 * PRFTransactionID. Nodes are wrapped one by one in PRFNode, and IsSearchable compares a given
 * transaction with the document set transaction.
 */
using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>The cluster's nodes, partitions, query and index states, transactions and disk use.</summary>
	public class PRFClusterStatusResponse : PRFProxy, ISearchClusterStatusResponse
	{
		private IRFClusterStatusResponse _peer;

		public PRFClusterStatusResponse(IRFClusterStatusResponse peer)
		{
			_peer = peer;
		}

		override public void Free()
		{
		}

		public virtual int GetNumNodes() { return _peer.I("nodes"); }
		public virtual int GetNumPartitions() { return _peer.I("partitions"); }

		public virtual ISearchNode[] GetNodeInfo()
		{
			// Builds a new array on each call, with one PRFNode per library node, in the same
			// order.
			IRFNode[] nodes = _peer.GetNodes();
			ISearchNode[] result = new ISearchNode[nodes.Length];
			for (int i = 0; i < nodes.Length; i++)
				result[i] = new PRFNode(nodes[i]);
			return result;
		}

		public virtual int GetClusterQueryState() { return _peer.I("querystate"); }
		public virtual int GetClusterIndexState() { return _peer.I("indexstate"); }
		public virtual int[] GetPartitionQueryStates() { return _peer.Ints("pquerystate"); }
		public virtual int[] GetPartitionIndexStates() { return _peer.Ints("pindexstate"); }

		/// <summary>True when the cluster's documents include the given transaction.</summary>
		public virtual bool IsSearchable(ISearchTransactionID testTID)
		{
			// A CompareTo result at or below zero means the tested transaction orders at or before
			// the one the document set has reached, so it counts as searchable; an equal id gives
			// 0 and true.
			return testTID.CompareTo(GetClusterDocsetTID()) <= 0;
		}

		/// <summary>
		/// Every transaction getter reads its key as a string and parses it here, making a new
		/// wrapper on each call.
		/// </summary>
		private static ISearchTransactionID Tid(String s)
		{
			return new PRFTransactionID(IRFTransactionID.Parse(s));
		}

		public virtual ISearchTransactionID GetClusterLexiconTID() { return Tid(_peer.S("lexicontid")); }
		public virtual ISearchTransactionID GetClusterDocsetTID() { return Tid(_peer.S("docsettid")); }
		public virtual ISearchTransactionID GetLatestCheckpointTID() { return Tid(_peer.S("checkpointtid")); }
		public virtual long GetKbytesUsed() { return _peer.L("kbused"); }
		public virtual long GetKbytesFree() { return _peer.L("kbfree"); }
		public virtual String GetClusterHome() { return _peer.S("home"); }
		public virtual String GetNamedRestoreToPath() { return _peer.S("restorepath"); }
		public virtual String GetNamedRestoreProgress() { return _peer.S("restoreprogress"); }
	}
}
