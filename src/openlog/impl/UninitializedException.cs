/*
 * Exception raised when OpenLog is used before initialization.
 */
namespace com.dalrilia.openlog.impl
{
    public class UninitializedException : OpenLogException
    {
        public UninitializedException():base("OpenLog has not been properly initialized.")
        {
        }
    }
}
