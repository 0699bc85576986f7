using System;
using com.dalrilia.openkernel.search;
using com.dalrilia.openkernel.utils;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFStatusResponse = com.dalrilia.openkernel.IRFStatusResponse;
	using NStrVector = com.dalrilia.openkernel.utils.NStrVector;
	
	public partial class PRFStatusResponse : PRFProxy, ISearchStatusResponse
	{
		/// <summary>
		/// Native status response that this proxy reads from.
		/// </summary>
		unsafe private IRFStatusResponse * _peer;
		
		unsafe public PRFStatusResponse(IRFStatusResponse* peer)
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
			// Delegates to the internal accessor that reads the native response.
			return internalGetCurrentDirectory();
		}
	}
}
