/*
 * Exception type with no message or data of its own, told apart only by its type.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.openhttp.core;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public class PTCachedConnectionClosedException : XPException
	{
		public PTCachedConnectionClosedException()	{}
	}

}
