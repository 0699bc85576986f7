namespace com.dalrilia.openkernel.search
{
/** interface to spot the location of true hits in the results
 */
public interface ISearchKWIC
{
   /// <summary>
   /// The tags are put around each hit in the context text.
   /// </summary>
   void SetHighlightTags(string startTag, string endTag);

   string[] GetTokens();

   string GetContext();
   
   ISearchContextWindow GetContextWindow();
   
   string GetField();
} 
}
