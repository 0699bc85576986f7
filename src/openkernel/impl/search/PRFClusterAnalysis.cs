using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Clusters the hits: each hit goes to the one group of its strongest token; hits close to no other stay
	/// uncategorized.
	/// </summary>
	public class PRFClusterAnalysis : PRFGroupingAnalysis
	{
		public PRFClusterAnalysis(String[] fields, int numGroups) : base(new IRFClusterAnalysis(fields, numGroups))
		{
		}

		/// <summary>Tokens rarer than this share of the hits are taken as background and not grouped on.</summary>
		public virtual void SetBackgroundProb(float backgroundProb)
		{
			_peer.Set("background", backgroundProb);
		}

		/// <summary>Tokens in more than this share of the hits are too common to group on.</summary>
		public virtual void SetMaxFrequency(float maxFrequency)
		{
			_peer.Set("maxfreq", maxFrequency);
		}
	}
}
