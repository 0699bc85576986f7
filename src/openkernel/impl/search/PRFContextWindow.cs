/*
 * Holds a context string and a flag for whether the phrase occurs in it; both are set in the
 * constructor and the getters return them unchanged.
 */
using System;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	
	public class PRFContextWindow : ISearchContextWindow
	{
		private System.String _contextString;
		private bool _containsPhrase;
		
		public PRFContextWindow(System.String context, bool containsPhrase)
		{
			_contextString = context;
			_containsPhrase = containsPhrase;
		}
		
		public virtual System.String GetContextString()
		{
			return _contextString;
		}
		
		public virtual bool ContainsPhrase()
		{
			return _containsPhrase;
		}
	}
}
