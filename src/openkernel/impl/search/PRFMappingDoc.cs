/*
 * Serves one document as alias, related, best-bet and parameter document at once. Adding an alias
 * target and adding a related target both go to the same AddSynonym call, with or without a
 * weight, so this class stores the two kinds the same way.
 */
using System;
using com.dalrilia.openkernel.search;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFMappingDoc = com.dalrilia.openkernel.IRFMappingDoc;
	
	public partial class PRFMappingDoc : PRFDoc, ISearchMappingDoc, ISearchAliasDoc, ISearchRelatedDoc, ISearchBestBetDoc, ISearchParameterDoc
	{
		/// <summary>
		/// Overrides Free with an empty body and does not call the base Free, so freeing this
		/// document runs no release code here.
		/// </summary>
		[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
		override public void  Free()
		{
		}
		
		/* (non-Javadoc)
		* @see com.dalrilia.openkernel.search.ISearchAliasDoc#addAliasTarget(java.lang.String)
		*/
		public virtual void  AddAliasTarget(System.String target)
		{
			AddSynonym(target);
		}
		
		/* (non-Javadoc)
		* @see com.dalrilia.openkernel.search.ISearchAliasDoc#addAliasTarget(java.lang.String, float)
		*/
		public virtual void  AddAliasTarget(System.String target, float weight)
		{
			AddSynonym(target, weight);
		}
		
      /* (non-Javadoc)
	 * @see com.dalrilia.openkernel.search.ISearchRelatedDoc#addRelatedTarget(java.lang.String)
	 */
      public virtual void AddRelatedTarget(String target)
		 {
			 AddSynonym(target);
		 }
      
      /* (non-Javadoc)
	 * @see com.dalrilia.openkernel.search.ISearchRelatedDoc#addRelatedTarget(java.lang.String, float)
	 */
      public virtual void AddRelatedTarget(String target, float weight)
		 {
			 AddSynonym(target, weight);
		 }
	}
}
