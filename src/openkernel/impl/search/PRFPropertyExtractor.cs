using System;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	using IRFPropertyExtractor = com.dalrilia.openkernel.IRFPropertyExtractor;
	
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

      /// <summary>
      /// Reads the properties the file carries: its size and dates, and for HTML, PDF and Office files the title, author,
      /// subject, keywords and the like. A file that cannot be read raises OpenSearchIOException.
      /// </summary>
      public virtual OpenSearchFileProperty[] GetProperties()
		 {
			 System.Collections.Generic.List<com.dalrilia.openkernel.IRFDocProperty> props =
				 PRFProxy.Call(() => com.dalrilia.openkernel.IRFPropertyExtractor.ExtractProperties(_filePath));
			 OpenSearchFileProperty[] result = new OpenSearchFileProperty[props.Count];
			 for (int i = 0; i < props.Count; i++)
			 {
				 result[i] = new OpenSearchFileProperty();
				 result[i].propId = props[i].Id;
				 result[i].propName = props[i].Name;
				 result[i].propValue = props[i].Value;
			 }
			 return result;
		 }
	}
}
