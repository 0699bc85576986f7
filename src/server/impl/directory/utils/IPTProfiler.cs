using System;

namespace com.dalrilia.server.impl.directory.utils
{
	/// <summary>
	/// Crawl profiler. Provides a simple profiling service for code blocks that need profiling for performance reasons.
	/// Clients that wish to profile call "Begin" and "End" around their code block surrounding the item to profile.
	/// Each profile item is put in a bucket, the name of which is defined in the overall
	/// encompassing "Begin". When a Begin is called for an already Begun profile, then the prior
	/// profile is put onto a stack and the next profile record replaces it. As the stack ascends,
	/// the profiles for each completed item are munged, as they are all output as one string on
	/// the "End" of the outermost profiled item.
	/// Having outer/inner profile items is not a problem, so long as the inner profile items have the
	/// same name as the outer profile items, which allows you to use the same set of exports to
	/// profile all of your inner code.
	/// The general approach for using the profiler is multi-step:
	/// 1) Create the overall profile bucket, assign the name and start time of the profile
	/// 2) Assign the end processing step, in the form of a end processor. There are three parts
	/// to this processor:
	///      a) an output bucket
	///      b) a processor type
	///      c) compute step for when the profiler saves the end result of the calculation
	/// 3) Identify the internal calculations per profile type
	/// </summary>
	[System.CLSCompliant(false)]
	public interface IPTProfiler
	{
		#region ${METHODS}
		#region IPTProfiler.IsProfiling
		/// <summary>
		/// Returns whether profiling is on; callers can check this before doing the work of Begin
		/// and End.
		/// </summary>
		bool IsProfiling();
		#endregion
		#region IPTProfiler.Begin
        /// <summary>
        /// starts a profiling block
        /// </summary>
        /// <param name="blockname">the block name</param>
		void Begin(string blockname);
		#endregion
		#region IPTProfiler.End
        /// <summary>
        /// ends a profiling block
        /// </summary>
        /// <param name="blockname">the block name - must match the start for which this
        /// is the end!</param>
		void End(string blockname);
		#endregion
		#endregion
	}
}
