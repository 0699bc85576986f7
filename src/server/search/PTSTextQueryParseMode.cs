namespace com.dalrilia.server.search
{
	/// <summary>States whether query text should be parsed for operators.
	/// 
	/// </summary>
	public class PTSTextQueryParseMode
	{
		
		/// <summary>
		/// Private so these four modes are the only instances and can be compared by reference.
		/// </summary>
		private PTSTextQueryParseMode()
		{
		}
		
		/// <summary>Query text should be parsed for logical operators. </summary>
		public static readonly PTSTextQueryParseMode SIMPLE = new PTSTextQueryParseMode();
		
		/// <summary>Query text contains the entire contents of a specified text field. </summary>
		public static readonly PTSTextQueryParseMode ENTIRE_FIELD = new PTSTextQueryParseMode();
		
		/// <summary>Query text is from a single text box on a search page.  If the query 
		/// text begins with a well-known prefix (i.e. http:// or www), it will be
		/// treated as an url, otherwise it will be parsed as a simple
		/// query. </summary>
		public static readonly PTSTextQueryParseMode SEARCHBOX = new PTSTextQueryParseMode();
		
		/// <summary>Query provider should make its best effort to match words that occur
		/// near one another. </summary>
		public static readonly PTSTextQueryParseMode PREFER_PROXIMITY = new PTSTextQueryParseMode();
	}
}
