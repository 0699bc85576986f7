/*
 * Adds mapping helpers to a document set. Each two-argument Add*Doc overload forwards to its
 * three-argument form with null as the third argument. FreeChild by type, key field and namespace
 * builds a PRFDocKey from those three values and frees the child under that key.
 */
using System;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFDoc = com.dalrilia.openkernel.IRFDoc;
	using IRFDocSet = com.dalrilia.openkernel.IRFDocSet;
	
	public partial class PRFMappingDocSet : PRFDocSet, ISearchMappingDocSet
	{
		
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchMappingDocSet#addAliasDoc(java.lang.String)
		*/
		public virtual ISearchAliasDoc AddAliasDoc(System.String input, System.String nameSpace)
		{
			return AddAliasDoc(input, nameSpace, null);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchMappingDocSet#addRelatedDoc(java.lang.String)
		*/
		public virtual ISearchRelatedDoc AddRelatedDoc(System.String input, System.String nameSpace)
		{
			return AddRelatedDoc(input, nameSpace, null);
		}
		
		/*
		* (non-Javadoc)
		* 
		* @see com.dalrilia.openkernel.search.ISearchMappingDocSet#addBestBetDoc(java.lang.String)
		*/
      public virtual ISearchBestBetDoc AddBestBetDoc(String input, String nameSpace)
		 {
			 return AddBestBetDoc(input, nameSpace, null);
		 }

		/// <summary>
		/// The parts go to the PRFDocKey constructor in this order: type, key field, namespace, so
		/// callers must pass them in the same order.
		/// </summary>
		protected void FreeChild(String type, String keyfield, String nameSpace)
		 {
			 PRFDocKey key = new PRFDocKey(type, keyfield, nameSpace);
			 FreeChild(key);
		 }
	}
}
