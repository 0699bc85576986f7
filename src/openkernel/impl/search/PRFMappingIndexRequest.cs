/*
 * Sends mapping documents to the index over a connection. Define and Delete differ only in the
 * verb string passed to the native Index call, and each wraps the native reply in a
 * PRFIndexResponse. The wait-time settings go straight to the native request.
 */
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFDocSet = com.dalrilia.openkernel.IRFDocSet;
	using IRFMappingIndexRequest = com.dalrilia.openkernel.IRFMappingIndexRequest;
	
	/// <summary>
	/// Mapping index request; the connection and native peer are public fields.
	/// </summary>
	public class PRFMappingIndexRequest : PRFProxy, ISearchMappingIndexRequest
	{
      public  PRFConnection                        _con;
      public IRFMappingIndexRequest                _peer;

		public PRFMappingIndexRequest(ISearchConnection con)
		{
			_con = con as PRFConnection;
			_peer = Call(() => new IRFMappingIndexRequest(PRFConnection.Peer(con)));
		}

		override public void Free()
		{
		}

		/// <summary>Stores the mapping documents, replacing those with the same kind, input and namespace.</summary>
		public virtual ISearchIndexResponse Define(ISearchMappingDocSet docset)
		{
			// The doc set must be a PRFDocSet whose peer is an IRFMappingDocSet; otherwise
			// InvalidCastException is raised inside the lambda passed to Call.
			return new PRFIndexResponse(Call(() => _peer.Index("define", (IRFMappingDocSet)((PRFDocSet)docset)._peer)));
		}

		public virtual ISearchIndexResponse Delete(ISearchMappingDocSet docset)
		{
			return new PRFIndexResponse(Call(() => _peer.Index("delete", (IRFMappingDocSet)((PRFDocSet)docset)._peer)));
		}

		public virtual void SetTimeToWaitUntilCompleted(int seconds) { _peer.SetTimeToWaitUntilCompleted(seconds); }
		public virtual int GetTimeToWaitUntilCompleted() { return _peer.GetTimeToWaitUntilCompleted(); }
	}
}
