/*
 * Parameter error raised by the logging package; it passes its message to OKInvalidParamException.
 */
using OKInvalidParamException = com.dalrilia.openkernel.exceptions.OKInvalidParamException;
namespace com.dalrilia.openkernel.log
{

	public class OKLogBadParameterException : OKInvalidParamException
	{
		public OKLogBadParameterException(System.String message) : base(message)
		{
		}
	}
}
