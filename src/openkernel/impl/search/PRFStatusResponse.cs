/*
 * Wraps a status response peer. GetCurrentDirectory does not read the peer itself but returns what
 * internalGetCurrentDirectory gives.
 */
using System;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFStatusResponse = com.dalrilia.openkernel.IRFStatusResponse;
	
	public partial class PRFStatusResponse : PRFProxy, ISearchStatusResponse
	{
		/// <summary>
		/// Set only in the constructor.
		/// </summary>
		private IRFStatusResponse _peer;
		
		public PRFStatusResponse(IRFStatusResponse peer)
		{
			_peer = peer;
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchStatusResponse#getCurrentDirectory()
		*/
		public virtual System.String GetCurrentDirectory()
		{
			return internalGetCurrentDirectory();
		}
	}
}
