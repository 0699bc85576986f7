/*
 * Runs checkpoint actions through the client library's checkpoint request, which is built from the
 * connection's node via PRFConnection.Peer. Each action method calls Run with an action name, a
 * read-only flag and an optional path. The first Run makes the response wrapper, and each later
 * Run points that same wrapper at the new result, so a response kept from an earlier call shows
 * the latest result.
 */
using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Creates checkpoints (copies of the index), restores the index from one, commits changes, and reports how
	/// checkpointing stands. Each call returns the same response object, updated.
	/// </summary>
	public class PRFCheckpointRequest : PRFProxy, ISearchCheckpointRequest
	{
		private PRFConnection _con;
		private IRFCheckpointRequest _peer;
		private PRFCheckpointResponse _response;

		public PRFCheckpointRequest(ISearchConnection con)
		{
			_con = con as PRFConnection;
			_peer = Call(() => new IRFCheckpointRequest(PRFConnection.Peer(con)));
		}

		override public void Free()
		{
			// Drops the shared wrapper, so the next Run makes a new one, while a wrapper handed
			// out earlier keeps its last result.
			_response = null;
		}

		private ISearchCheckpointResponse Run(String action, bool readOnly, String path)
		{
			IRFCheckpointResponse r = Call(() => _peer.Run(action, readOnly, path));
			// Only the first call allocates; later calls overwrite _peer inside the object that
			// was already returned.
			if (_response == null)
				_response = new PRFCheckpointResponse(r);
			else
				_response._peer = r;
			return _response;
		}

		public virtual ISearchCheckpointResponse Create() { return Create(false); }
		public virtual ISearchCheckpointResponse Create(bool readOnly) { return Run("create", readOnly, null); }
		public virtual ISearchCheckpointResponse Restore() { return Run("restore", false, null); }
		public virtual ISearchCheckpointResponse Restore(String path) { return Run("restore", false, path); }
		public virtual ISearchCheckpointResponse Commit() { return Run("commit", false, null); }
		public virtual ISearchCheckpointResponse Abort() { return Run("abort", false, null); }
		public virtual ISearchCheckpointResponse Status() { return Run("status", false, null); }
	}
}
