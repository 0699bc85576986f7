/*
 * Presents one spelling correction from the native side: the original token, the corrected tokens
 * and their frequencies. Each getter returns the native property as it stands, with no conversion.
 * Free does nothing, so the native correction stays referenced while this proxy lives.
 */
using com.dalrilia.openkernel.search;
using com.dalrilia.openkernel.impl.search.searchinternal;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFSpellingCorrection = com.dalrilia.openkernel.IRFSpellingCorrection;
	
	/// <summary>
	/// Wraps a native spelling correction result.
	/// </summary>
	public class PRFSpellingCorrection : PRFProxy, ISearchSpellingCorrection
	{
		private IRFSpellingCorrection _peer;
		
		public PRFSpellingCorrection(IRFSpellingCorrection peerptr)
		{
			_peer = peerptr;
		}
		
		/* (non-Javadoc)
		* @see com.dalrilia.openkernel.search.PRFProxy#free()
		*/
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		override public void  Free()
		{
		}
		
		public virtual System.String GetOriginalToken()
		{
			return _peer.Original;
		}
		
		public virtual System.String[] GetCorrectedTokens()
		{
			return _peer.Corrected;
		}
		
		public virtual int[] GetCorrectionFrequencies()
		{
			return _peer.Frequencies;
		}
	}
}
