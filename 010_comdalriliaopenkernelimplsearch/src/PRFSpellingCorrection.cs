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
		unsafe private IRFSpellingCorrection * _peer;
		
		unsafe public PRFSpellingCorrection(IRFSpellingCorrection* peerptr)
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
	}
}
