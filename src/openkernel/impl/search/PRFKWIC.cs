/*
 * Wraps one library keyword-in-context entry and forwards each call to it, holding no state of its
 * own beyond the peer.
 */
using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>One keyword-in-context window of a result document's field.</summary>
	public class PRFKWIC : ISearchKWIC
	{
		internal readonly IRFKWIC _peer;

		public PRFKWIC(IRFKWIC peer)
		{
			_peer = peer;
		}

		public virtual void SetHighlightTags(String startTag, String endTag) { _peer.SetHighlightTags(startTag, endTag); }
		public virtual String[] GetTokens() { return _peer.GetTokens(); }
		public virtual String GetContext() { return _peer.GetContext(); }
		public virtual String GetField() { return _peer.GetField(); }

		public virtual ISearchContextWindow GetContextWindow()
		{
			// Builds a new PRFContextWindow on each call from the context text and whether the
			// entry holds a phrase.
			return new PRFContextWindow(_peer.GetContext(), _peer.ContainsPhrase());
		}
	}
}
