using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
	/// <summary>
	/// Not using any thing from PTOpenHttpBaseException as we need 
	/// Class name to check in PTSocketSelector()
	/// </summary>
	public class NoCachedSelectorException : XPException
	{
		/// <summary>
		/// Has no message or cause; callers tell it apart by its type alone.
		/// </summary>
		public NoCachedSelectorException()
		{
		}

	}
}
