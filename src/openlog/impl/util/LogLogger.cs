namespace com.dalrilia.openlog.impl.util {
using System;
    using XPOutputStreamWriter = com.dalrilia.openfoundation.io.XPOutputStreamWriter;
    using XPException = com.dalrilia.openfoundation.util.XPException;
    using XPFile = com.dalrilia.openfoundation.io.XPFile;
    using XPFileOutputStream = com.dalrilia.openfoundation.io.XPFileOutputStream;
    using XPDirectory = com.dalrilia.openfoundation.io.XPDirectory;
    using XPSystem = com.dalrilia.openfoundation.util.XPSystem;
    using OpenLogMessageImpl = com.dalrilia.openlog.impl.messages.OpenLogMessageImpl;

	/// <summary>
	/// LogLogger is a static class whose methods externally emit
	/// log messages. Developers should never allow their calling
	/// code to call LogLogger methods directly, but should convert
	/// all calls to OpenLog calls. Since these are static, taking
	/// the time to delegate seems pointless.
	/// </summary>
	public class LogLogger {

		//
		// The log verbosity ranges from 1 (silent) to 5 (full).
		// It must be set to >1 to enable:
		//		messages
		//		exceptions
		//		stack traces
		//
		public const int VERBOSITY_LEVEL_SILENT = 1;
		/// <summary>
		/// Levels are compared with &gt;= and &lt;=, so raising a message's minimum level makes it
		/// rarer; any int is accepted and nothing clamps it to 1..5.
		/// </summary>
		public const int VERBOSITY_LEVEL_NORMAL = 2;
		public const int VERBOSITY_LEVEL_INFO = 3;
		public const int VERBOSITY_LEVEL_DEBUG = 4;
		public const int VERBOSITY_LEVEL_FULL = 5;

		/// <summary>
		/// This initial value is overwritten by the static constructor before any message can be
		/// written.
		/// </summary>
		private static int m_verbosityLevel = VERBOSITY_LEVEL_DEBUG;
		private static XPOutputStreamWriter m_writer = null;

		//
		// IMPLEMENTATION NOTE:
		// when an output file is configured, messages are written
		// through an XPOutputStreamWriter, otherwise to standard output.
		//

		static LogLogger() {
			// The verbosity must be known before the file is opened, since a silent logger never
			// creates a file.
			resetVerbosityLevel();
			String strFileName = EnvironmentUtil.getInternalOutfileName();
			// A missing file name or a silent level leaves m_writer null, so every line goes to
			// standard output instead.
			if ((m_verbosityLevel > VERBOSITY_LEVEL_SILENT) && (null != strFileName)) {
				// open the output log
				try {
					XPFile objFile = new XPFile(strFileName);
					XPOutputStreamWriter objWriter = null;
					// An existing file is never reused; the millisecond count is appended
					// directly, so "log.txt" may become "log.txt1700000000000".
					if (objFile.Exists()) {
						// handle duplicates by appending current timestamp to filename
						strFileName += Convert.ToString(XPSystem.GetCurrentTimeMilliSec());
						objFile = new XPFile(strFileName);
					}

					// After renaming this normally succeeds; the append branch is reached only if
					// the timestamped name also exists.
					if (!objFile.Exists()) {
						// file does not exist, create it
						XPDirectory objDir = objFile.GetParent();
						if (!objDir.Exists()) {
							// directory does not exist, create it, and all parent directories
							objDir.Create();
						}
						// create a new file
						objWriter = objFile.CreateText();
					}
					else {
						// fiile exists, open for appending (2nd param = true)
						XPFileOutputStream objStream = new XPFileOutputStream(strFileName, true);
						objWriter = new XPOutputStreamWriter(objStream);
					}

					// A null writer is reported through writeline, which then falls back to the
					// console because m_writer is still null.
					if (null != objWriter) {
						m_writer = objWriter;
					}
					else {
						writeline("Unable to open file: " + strFileName);
					}
				} 
				catch (Exception e) {
					// Failures while opening are reported rather than thrown, so a bad path never
					// stops type initialization.
					writeline("Exception while opening file: " + strFileName);
					XPException x = new XPException(e);
					x.PrintStackTrace();
				}
			}
			if (m_verbosityLevel > VERBOSITY_LEVEL_SILENT) {
				writeline("verbosity level = " + m_verbosityLevel);
			}
		}
		/// <summary>
		/// Replaces the destination for all later messages; passing null sends output back to the
		/// console.
		/// </summary>
		public static void setOutputStreamWriter(XPOutputStreamWriter writer) {
			m_writer = writer;
		}

		/// <summary>
		/// Affects only later checks; the file decision made in the static constructor is not
		/// repeated.
		/// </summary>
		public static void setVerbosityLevel(int level) {
			m_verbosityLevel = level;
		}
		public static void resetVerbosityLevel() {
			// Zero from the environment means "not set" and becomes NORMAL; any other value is
			// kept as is, even outside 1..5.
			m_verbosityLevel = EnvironmentUtil.getVerbosityLevel();
			if (0 == m_verbosityLevel) {
				// default to NORMAL
				m_verbosityLevel = VERBOSITY_LEVEL_NORMAL;
			}
		}
		public static Boolean isDebugEnabled() {
            return m_verbosityLevel >= VERBOSITY_LEVEL_DEBUG;
		}
		public static Boolean isFullyEnabled() {
            return m_verbosityLevel >= VERBOSITY_LEVEL_FULL;
		}
		public static Boolean isInfoEnabled() {
            return m_verbosityLevel >= VERBOSITY_LEVEL_INFO;
		}
		public static Boolean isSilent() {
            return m_verbosityLevel <= VERBOSITY_LEVEL_SILENT;
		}

		/// <summary>
		/// The exception is wrapped so its trace can be written to the same destination as the
		/// messages.
		/// </summary>
		public static void printStackTrace(int minVerbosity, Exception e) {
			if (m_verbosityLevel >= minVerbosity) {
				XPException x = new XPException(e);
				writeStackTrace(x);
			}
		}
		public static void logMessage(int minVerbosity, String message, Exception e) {
			if (m_verbosityLevel >= minVerbosity) {
				writeline(message);
				// The same minimum applies, so the trace appears exactly when the message does.
				printStackTrace(minVerbosity, e);
			}
		}
		public static void logMessage(int minVerbosity, String message1) {
			if (m_verbosityLevel >= minVerbosity) {
				writeline(message1);
			}
		}
		public static void logMessage(int minVerbosity, String message1, String message2) {
			if (m_verbosityLevel >= minVerbosity) {
				writeline(message1 + message2);
			}
		}
		public static void logMessage(int minVerbosity, String message1, String message2, String message3) {
			if (m_verbosityLevel >= minVerbosity) {
				writeline(message1 + message2 + message3);
			}
		}
		public static void logMessage(int minVerbosity, String message1, String message2, String message3, String message4) {
			if (m_verbosityLevel >= minVerbosity) {
				writeline(message1 + message2 + message3 + message4);
			}
		}
		/// <summary>
		/// msg must not be null when the level passes, since GetMessage is called on it.
		/// </summary>
		public static void logMessage(int minVerbosity, OpenLogMessageImpl msg) {
			if (m_verbosityLevel >= minVerbosity) {
				writeline("Log Message: " + msg.GetMessage());
			}
		}

		private static void writeline(String s) {
			if (null != m_writer) {
				m_writer.WriteLine(s);
				// Flushing after every line keeps the file complete if the process ends abruptly.
				m_writer.Flush();
			}
			else {
				// The prefix marks console lines as coming from this logger; file lines get no
				// prefix.
				XPSystem.Out.WriteLine("OpenLog: " + s);
			}
		}

		private static void writeStackTrace(XPException e) {
			String stack = e.GetStackTrace();
			writeline(stack);
		}
	}

}
