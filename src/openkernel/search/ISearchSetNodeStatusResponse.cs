/*
 * The outcome of a node status change: a success flag, error text and a state string.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchSetNodeStatusResponse
{
   void Free();

   bool WasSuccessful();

   string ErrorMessage();

   string State();
}             
}
