namespace com.dalrilia.openkernel.search
{
/** interface to extended kwic window
 */
public interface ISearchContextWindow
{
   string GetContextString();
   bool ContainsPhrase();
} 
}
