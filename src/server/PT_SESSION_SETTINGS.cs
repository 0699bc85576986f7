/*
 * Assigns integer IDs to session settings in bands: logging at 1 and 6–9, data directory and URLs
 * at 20–23, relative document URLs at 30–31, locale, language, time zone, charset and current
 * server time at 40–43 and 50, numeric authentication at 60–61, content languages at 62, and
 * current job details at 63–66.
 */
using System;

namespace com.dalrilia.server
{
	public sealed class PT_SESSION_SETTINGS
	{
		public const Int32 PT_SESSION_LOG_LEVEL = 1;
		/// <summary>
		/// Log IDs are not in numeric order: file path is 7 while single-file mode, listed after
		/// it, is 6.
		/// </summary>
		public const Int32 PT_SESSION_LOG_FILEPATH = 7;
		public const Int32 PT_SESSION_LOG_SINGLEFILEMODE = 6;
		public const Int32 PT_SESSION_LOG_MAXFILESIZE = 8;
		public const Int32 PT_SESSION_LOG_MAXFILES = 9;

		public const Int32 PT_SESSION_ROOTDATADIRECTORY = 20;
		public const Int32 PT_SESSION_WEBSERVERURL = 21;
		public const Int32 PT_SESSION_DISPLAYFILESDIRECTORYURL = 22;
		public const Int32 PT_SESSION_OPENFEDERATEDSEARCHURL = 23;

		public const Int32 PT_SESSION_ENABLERELATIVEDOCURL = 30;
		public const Int32 PT_SESSION_RELATIVEDOCURLPREFIX = 31;

		public const Int32 PT_SESSION_LOCALE = 40;
		public const Int32 PT_SESSION_LANGUAGE = 41;
		public const Int32 PT_SESSION_TIMEZONE = 42;
		public const Int32 PT_SESSION_CHARSET = 43;
		public const Int32 PT_SESSION_CURRENTSERVERTIME = 50;

		public const Int32 PT_SESSION_NUMERICAUTH = 60;
		public const Int32 PT_SESSION_AUTOASSIGNNUMERICAUTH = 61;

		public const Int32 PT_SESSION_CONTENTLANGUAGES = 62;

		public const Int32 PT_SESSION_CURRENTJOBID = 63;
		public const Int32 PT_SESSION_JOBINSTANCEID = 64;
		public const Int32 PT_SESSION_JOBOPID = 65;
		public const Int32 PT_SESSION_JOBOPCLASSID = 66;

	}
}
