using System;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFPropertyExtractor = com.dalrilia.openkernel.IRFPropertyExtractor;
	using NStrVector = com.dalrilia.openkernel.utils.NStrVector;
	using SearchException = com.dalrilia.openkernel.search.SearchException;
	
	/// <summary>
	/// Managed holder of a file path with no native peer; the path stays null until it is set.
	/// </summary>
	public class PRFPropertyExtractor : ISearchPropertyExtractor
	{
		
		private System.String _filePath = null;
		
		/**
		* Constructor
		*/
		public PRFPropertyExtractor()
		{
         _filePath = null;
		}
		
      /* (non-Javadoc)
	 * @see com.dalrilia.openkernel.search.ISearchPropertyExtractor#setFilePath(java.lang.String)
	 */
      public virtual void SetFilePath(String filePath)
		 {
			 _filePath = filePath;
		 }
      
		/* (non-Javadoc)
	 * @see com.dalrilia.openkernel.search.ISearchPropertyExtractor#getFilePath()
	 */
      public virtual String GetFilePath()
		 {
			return _filePath; 
		 }
	}
}
