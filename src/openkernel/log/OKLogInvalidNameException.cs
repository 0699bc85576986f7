/*
 * Logging error for an invalid name; it passes its message to OKLogException.
 */
namespace com.dalrilia.openkernel.log
{
	public class OKLogInvalidNameException : OKLogException
	{
		public const int MAXIMUM_SERVICE_NAME_LENGTH = 128;

		public OKLogInvalidNameException(System.String message) : base(message)
		{
		}
	}
}
