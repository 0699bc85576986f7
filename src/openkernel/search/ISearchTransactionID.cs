namespace com.dalrilia.openkernel.search
{
/// <summary>
/// Transaction ids are comparable, so a later id compares as greater.
/// </summary>
public interface ISearchTransactionID : System.IComparable
{
   string ToString();

   /// <summary>
   /// Check isValid before comparing or using the id.
   /// </summary>
   bool isValid();
}             
}
