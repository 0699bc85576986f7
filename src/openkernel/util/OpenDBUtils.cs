/*
 * Truncates an XPDateTime to whole seconds by rounding its millisecond value down to a multiple of
 * 1000.
 */
using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;
using OKSQLException = com.dalrilia.openkernel.exceptions.OKSQLException;

namespace com.dalrilia.openkernel.util
{
	using System;
	using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;
	using XPException = com.dalrilia.openfoundation.util.XPException;


	public class OpenDBUtils
	{
		public static XPDateTime NormalizeDate(XPDateTime xpd)
		{
			try
			{
				OpenCode.Assert(!(xpd == null), "Null XPDateTime passed to NormalizeDate()");
                // With integer arithmetic, 1234567 ms gives 1234, then 1234000, so the 567 ms are
                // dropped.
                return new XPDateTime((xpd.GetTimeInMilliSeconds() / 1000) * 1000);
            }
			catch (System.Exception e)
			{
				// Failures from the null check or the conversion leave as an XPException.
				throw XPException.GetInstance(e);
			}
		}
	}
} 
