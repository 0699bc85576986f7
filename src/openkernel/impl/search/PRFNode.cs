/*
 * Reads one cluster node from the client library's node by key; the two transaction getters parse
 * their strings into a new PRFTransactionID on each call.
 */
using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>A node of the search cluster: where it listens, its partition, its state and its transactions.</summary>
	public class PRFNode : ISearchNode
	{
		private readonly IRFNode _peer;

		public PRFNode(IRFNode peer)
		{
			_peer = peer;
		}

		public virtual String GetName() { return _peer.S("name"); }
		public virtual String GetAddress() { return _peer.S("address"); }
		/// <summary>
		/// Port and partition are read as ints, while the other fields, state included, stay
		/// strings.
		/// </summary>
		public virtual int GetPort() { return _peer.I("port"); }
		public virtual int GetPartition() { return _peer.I("partition"); }
		public virtual String GetState() { return _peer.S("state"); }
		public virtual ISearchTransactionID GetLexiconTID() { return new PRFTransactionID(IRFTransactionID.Parse(_peer.S("lexicontid"))); }
		public virtual ISearchTransactionID GetDocsetTID() { return new PRFTransactionID(IRFTransactionID.Parse(_peer.S("docsettid"))); }
	}
}
