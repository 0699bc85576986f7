/*
 * Wraps one query response from the search client library for callers of the search interface.
 * Counts and flags are read from the peer by key, and the doc set is wrapped once, when the
 * response is built. An analysis is identified to the peer by its position in the list of analyses
 * passed in. The documents of a group come back as positions in the doc set, and Docs turns those
 * positions into document proxies.
 */
using System;
using System.Collections.Generic;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// The answer to a query: the returned documents, the counts, keyword-in-context windows, spelling corrections
	/// and the groups of each analysis the request asked for.
	/// </summary>
	public class PRFQueryResponse : PRFProxy, ISearchQueryResponse
	{
		private IRFQueryResponse _peer;
		private PRFDocSet _docSet;
		private XPArrayList _analyses;

		public PRFQueryResponse(IRFQueryResponse peer, XPArrayList analyses)
		{
			_peer = peer;
			_analyses = analyses;
			IRFDocSet docs = peer.GetDocSet();
			// A peer doc set that is an IRFMappingDocSet gets the mapping proxy, so callers can
			// reach its mapping methods. Any other doc set gets the plain proxy.
			_docSet = docs is IRFMappingDocSet ? new PRFMappingDocSet((IRFMappingDocSet)docs) : new PRFDocSet(docs);
		}

		override public void Free()
		{
			// Only the doc set proxy is released here.
			_docSet.Free();
		}

		public virtual ISearchDocSet GetDocSet() { return _docSet; }

		/// <summary>Number of documents that matched the query.</summary>
		public virtual int GetTotal() { return _peer.I("total"); }

		/// <summary>Number of documents that matched the query, whatever the bounds returned of them.</summary>
		public virtual int GetMatches() { return _peer.I("matches"); }

		public virtual int GetFirst() { return _peer.I("first"); }
		public virtual int GetLast() { return _peer.I("last"); }
		public virtual bool QueryTimedOut() { return _peer.B("timedout"); }
		public virtual bool MaxExpansionsExceeded() { return _peer.B("maxexp"); }
		/// <summary>
		/// The duration text is parsed with the invariant culture, so "1.5" reads as 1.5 whatever
		/// the thread's locale is. Text that does not parse throws FormatException.
		/// </summary>
		public virtual float GetDuration() { return float.Parse(_peer.S("duration"), System.Globalization.CultureInfo.InvariantCulture); }
		public virtual String GetClient() { return _peer.S("client"); }
		public virtual int GetSteps() { return _peer.I("steps"); }
		public virtual bool QueryIsPartial() { return _peer.B("partial"); }

		private int IndexOf(ISearchAnalysis analysis)
		{
			// An analysis that is not in the request's list, or a response built with no list,
			// gives -1.
			return _analyses == null ? -1 : _analyses.IndexOf(analysis);
		}

		public virtual ISearchAnalysisGroup[] GetAnalysisResults(ISearchAnalysis analysis)
		{
			IRFAnalysisGroup[] groups = _peer.GetAnalysisResults(IndexOf(analysis));
			if (groups == null)
				return null;
			ISearchAnalysisGroup[] result = new ISearchAnalysisGroup[groups.Length];
			for (int i = 0; i < groups.Length; i++)
				result[i] = new PRFAnalysisGroup(groups[i]);
			return result;
		}

		public virtual String GetNumUncategorizedForAnalysis(ISearchAnalysis analysis)
		{
			return _peer.GetNumUncategorized(IndexOf(analysis));
		}

		public virtual bool AnalysisIsPartial(ISearchAnalysis analysis)
		{
			return _peer.AnalysisIsPartial(IndexOf(analysis));
		}

		private List<PRFDoc> Docs(int[] places)
		{
			// Each position indexes the doc set's list, so a position outside it throws
			// ArgumentOutOfRangeException.
			List<PRFDoc> all = _docSet.ToList(), l = new List<PRFDoc>();
			foreach (int i in places)
				l.Add(all[i]);
			return l;
		}

		public virtual int GetNumPrintedDocsInGroup(ISearchAnalysisGroup analysisGroup)
		{
			// The cast throws InvalidCastException for a group that is not a PRFAnalysisGroup,
			// such as one from another implementation.
			return ((PRFAnalysisGroup)analysisGroup)._peer.Docs.Length;
		}

		public virtual IXPEnumerator GetPrintedDocsInGroup(ISearchAnalysisGroup analysisGroup)
		{
			return new XPEnumerator(Docs(((PRFAnalysisGroup)analysisGroup)._peer.Docs));
		}

		/// <summary>Returned documents that are in no group of any analysis of the request.</summary>
		private int[] NotInAnyGroup()
		{
			// Every position is added once, so one Remove call takes it out for good, and removing
			// a position again does nothing. For example, with 5 documents and groups {0,2} and
			// {2,3}, the result is {1,4}.
			List<int> l = new List<int>();
			int count = _docSet.Size();
			for (int i = 0; i < count; i++)
				l.Add(i);
			int n = _analyses == null ? 0 : _analyses.Count;
			for (int a = 0; a < n; a++)
				foreach (IRFAnalysisGroup g in _peer.GetAnalysisResults(a) ?? new IRFAnalysisGroup[0])
					foreach (int d in g.Docs)
						l.Remove(d);
			return l.ToArray();
		}

		/// <summary>
		/// The list is rebuilt on each call, so the count and the enumerator each walk every group
		/// of every analysis.
		/// </summary>
		public virtual int GetNumPrintedDocsNotInAnyGroup() { return NotInAnyGroup().Length; }
		public virtual IXPEnumerator GetPrintedDocsNotInAnyGroup() { return new XPEnumerator(Docs(NotInAnyGroup())); }

		public virtual ISearchKWICSet GetKWICSet(ISearchDoc doc)
		{
			List<PRFDoc> all = _docSet.ToList();
			for (int i = 0; i < all.Count; i++)
				if (all[i].Equals(doc))
				{
					IRFKWICSet k = _peer.GetKWICSet(i);
					return k == null ? null : new PRFKWICSet(k);
				}
			return null;
		}

		public virtual ISearchSpellingCorrection[] GetSpellingCorrections()
		{
			IRFSpellingCorrection[] s = _peer.GetSpellingCorrections();
			// An empty array of corrections is returned as null, so callers check for null rather
			// than for length.
			if (s.Length == 0)
				return null;
			ISearchSpellingCorrection[] result = new ISearchSpellingCorrection[s.Length];
			for (int i = 0; i < s.Length; i++)
				result[i] = new PRFSpellingCorrection(s[i]);
			return result;
		}
	}
}
