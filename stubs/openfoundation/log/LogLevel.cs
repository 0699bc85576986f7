// Stand-in for the foundation library, written from its callers: verbosity levels of the
// foundation's own diagnostics (a message shows when the verbosity is at least its level).
namespace com.dalrilia.openfoundation.log
{
	public sealed class LogLevel
	{
		public const int FATAL = 2;
		public const int ERROR = 2;
		public const int WARN = 2;
		public const int INFO = 3;
		public const int DEBUG = 4;
		public const int FULL = 5;
	}
}
