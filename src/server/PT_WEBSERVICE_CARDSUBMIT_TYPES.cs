/*
 * Defines card submit types. NONE is 0 and the others are distinct powers of two, so they can be
 * combined with bitwise OR, for example SIMPLE | UPLOAD = 1 | 4 = 5.
 */
namespace com.dalrilia.server
{
	public sealed class PT_WEBSERVICE_CARDSUBMIT_TYPES
	{
		public const int PT_WEBSERVICE_CARDSUBMIT_NONE = 0;
		public const int PT_WEBSERVICE_CARDSUBMIT_SIMPLE = 1;
		public const int PT_WEBSERVICE_CARDSUBMIT_ADVANCED = 2;
		public const int PT_WEBSERVICE_CARDSUBMIT_UPLOAD = 4;
	}
}
