/*
 * Assertion helpers: on a false flag, each dumps the current stack via XPThread, then throws
 * OKAssertError, carrying the message when one is given.
 */
using System;
using OKAssertError = com.dalrilia.openkernel.exceptions.OKAssertError;
using XPThread = com.dalrilia.openfoundation.util.XPThread;
namespace com.dalrilia.openkernel.util
{
	public class OpenCode
	{
		public const bool assertEnabled = true;

		public static void  Assert(bool flag)
		{
			if (!flag)
			{
				com.dalrilia.openfoundation.util.XPThread.DumpStack();
				throw new OKAssertError();
			}
		}

		public static void  Assert(bool flag, System.String msg)
		{
			if (!flag)
			{
				com.dalrilia.openfoundation.util.XPThread.DumpStack();
				throw new OKAssertError(msg);
			}
		}
	}
}
