/*
 * Negative result codes for a failed SOAP connection and for unsupported manual import, one apart.
 */
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.xui
{
	public sealed class PT_SOAP_CONNECTION_RESULTCODES
	{
		public const int PT_E_SOAP_CONNECTION_FAIL = -2147201112;

		public const int PT_E_SOAP_MANUALIMPORTNOTSUPPORTED = -2147201111; 
	}
}
