/*
 * Wraps the client library's index request for one connection. The five document set operations
 * all go through Index, which sends the set's library peer under an operation name and turns
 * per-document conversion failures into one PRFConvertException; delete by query and profiling
 * wrap their replies directly.
 */
using System;
using System.Collections.Generic;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>Adds, updates and deletes documents of the index, and profiles documents against stored queries.</summary>
	public class PRFIndexRequest : PRFProxy, ISearchIndexRequest
	{
		private PRFConnection _con;
		private IRFIndexRequest _peer;

		public PRFIndexRequest(ISearchConnection con)
		{
			_con = con as PRFConnection;
			_peer = Call(() => new IRFIndexRequest(PRFConnection.Peer(con)));
		}

		override public void Free()
		{
		}

		/// <summary>
		/// Sends the documents; documents the server could not convert raise PRFConvertException, which carries
		/// them and the response of the rest.
		/// </summary>
		private ISearchIndexResponse Index(String op, ISearchDocSet docset)
		{
			// The cast requires a PRFDocSet; any other ISearchDocSet throws InvalidCastException.
			PRFDocSet set = (PRFDocSet)docset;
			IRFIndexResponse r = Call(() => _peer.Index(op, set._peer));
			PRFIndexResponse response = new PRFIndexResponse(r);
			// Each failed entry is read as id, type and message.
			List<String[]> failed = r.GetFailed();
			if (failed.Count > 0)
			{
				List<ISearchDoc> docs = new List<ISearchDoc>();
				String msg = "";
				foreach (String[] f in failed)
				{
					// A failure whose document is not found in the set is left out of the carried
					// documents but is still named in the message.
					ISearchDoc d = set.Get(f[0], f[1]);
					if (d != null)
						docs.Add(d);
					// Entries are joined with "; ", so two failures give "a: bad; b: bad".
					msg += (msg.Length > 0 ? "; " : "") + f[0] + ": " + f[2];
				}
				// The response is built before the throw, so the caller can still read the
				// transaction of the documents that were indexed.
				throw new PRFConvertException(msg, docs.ToArray(), response);
			}
			return response;
		}

		public virtual ISearchIndexResponse Add(ISearchDocSet docset) { return Index("add", docset); }
		public virtual ISearchIndexResponse Update(ISearchDocSet docset) { return Index("update", docset); }
		public virtual ISearchIndexResponse UpdateAddAll(ISearchDocSet docset) { return Index("updateaddall", docset); }
		public virtual ISearchIndexResponse UpdateExisting(ISearchDocSet docset) { return Index("updateexisting", docset); }
		public virtual ISearchIndexResponse Delete(ISearchDocSet docset) { return Index("delete", docset); }

		public virtual ISearchIndexResponse DeleteByQuery(ISearchQuery q)
		{
			return new PRFIndexResponse(Call(() => _peer.DeleteByQuery(PRFBaseQuery.Peer(q))));
		}

		public virtual ISearchProfileResponse ProfileExisting(ISearchDocSet docset, ISearchProfileQuery profileQuery)
		{
			return new PRFProfileResponse(Call(() => _peer.ProfileExisting(((PRFDocSet)docset)._peer, PRFBaseQuery.Peer(profileQuery))));
		}

		public virtual void SetTimeToWaitUntilCompleted(int seconds) { _peer.SetTimeToWaitUntilCompleted(seconds); }
		public virtual int GetTimeToWaitUntilCompleted() { return _peer.GetTimeToWaitUntilCompleted(); }
	}
}
