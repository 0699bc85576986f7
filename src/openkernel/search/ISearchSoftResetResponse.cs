/*
 * The outcome of a soft reset: a success flag and an error message.
 */
namespace com.dalrilia.openkernel.search
{
public interface ISearchSoftResetResponse
{
   void Free();

   bool WasSuccessful();

   string ErrorMessage();
}             
}
