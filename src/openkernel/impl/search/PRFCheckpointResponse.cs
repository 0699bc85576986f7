/*
 * Reads checkpoint status from the client library's response by key. B reads flags, L reads
 * counts, S reads the coordinator, List reads the nodes in process and NodeBytes reads byte counts
 * per node. PRFCheckpointRequest replaces _peer after each run, so one wrapper always reads the
 * latest result.
 */
using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>How checkpointing stands on the server after the last checkpoint request.</summary>
	public class PRFCheckpointResponse : PRFProxy, ISearchCheckpointResponse
	{
		/// <summary>
		/// Internal so that PRFCheckpointRequest can swap the result without making a new wrapper.
		/// </summary>
		internal IRFCheckpointResponse _peer;

		public PRFCheckpointResponse(IRFCheckpointResponse peer)
		{
			_peer = peer;
		}

		/// <summary>
		/// Free does nothing here, and the peer stays set.
		/// </summary>
		override public void Free()
		{
		}

		public virtual bool CreateInProgress() { return _peer.B("creating"); }
		public virtual bool RestoreInProgress() { return _peer.B("restoring"); }
		public virtual bool AbortInProgress() { return _peer.B("aborting"); }
		/// <summary>
		/// The coordinate flags read the same keys as the plain ones, so CoordinateCreateInProgress
		/// returns the same value as CreateInProgress.
		/// </summary>
		public virtual bool CoordinateCreateInProgress() { return _peer.B("creating"); }
		public virtual bool CoordinateRestoreInProgress() { return _peer.B("restoring"); }
		public virtual bool LastRequestSuccess() { return _peer.B("success"); }
		public virtual long GetNumSuccessfulCreates() { return _peer.L("creates"); }
		public virtual long GetNumUnsuccessfulCreates() { return _peer.L("failedcreates"); }
		public virtual long GetNumSuccessfulRestores() { return _peer.L("restores"); }
		public virtual long GetNumUnsuccessfulRestores() { return _peer.L("failedrestores"); }
		/// <summary>
		/// The coordinate counts likewise read the same keys as the plain counts.
		/// </summary>
		public virtual long GetNumSuccessfulCoordinateCreates() { return _peer.L("creates"); }
		public virtual long GetNumUnsuccessfulCoordinateCreates() { return _peer.L("failedcreates"); }
		public virtual long GetNumSuccessfulCoordinateRestores() { return _peer.L("restores"); }
		public virtual long GetNumUnsuccessfulCoordinateRestores() { return _peer.L("failedrestores"); }
		public virtual String GetCoordinator() { return _peer.S("coordinator"); }
		public virtual String[] GetNodesInProcess() { return _peer.List("inprocess"); }
		public virtual long GetNumBytesCopiedForNode(String nodeName) { return _peer.NodeBytes(nodeName, "copied"); }
		public virtual long GetNumBytesTotalForNode(String nodeName) { return _peer.NodeBytes(nodeName, "total"); }
	}
}
