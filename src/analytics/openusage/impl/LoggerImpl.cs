using System;

using com.dalrilia.openkernel.log;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;

namespace com.dalrilia.analytics.openusage.impl
{
	/// <summary>
	/// This is the logging singleton used by most OpenUsage classes to log messages.  These
	/// messages actually get logged by the OpenLogger in the OpenFoundation component
	/// </summary>
	public class LoggerImpl
	{
		public const string COMPONENT_NAME = "Wrapper";
		private static OpenLogger logger = null;

		//If the consoleLog boolean is true then all log messages will also be printed
		//to the console (System.out.println)
		private bool consoleLog = false;

		/// <summary>
		/// The logger field is static, so each new instance replaces the OpenLogger that every
		/// instance uses.
		/// </summary>
		public LoggerImpl(bool consoleLog)
		{
			this.consoleLog = consoleLog;

			try
			{
                logger = OpenLogService.GetLogger(OpenLogService.GetComponent(COMPONENT_NAME), typeof(LoggerImpl));
			}
			catch (Exception e)
			{
				// If GetLogger throws, logger stays null and every later Debug, Info, Warn, Error
				// or isDebugEnabled call will fail on the null cast target.
				if (consoleLog)
					logConsole(("Exception while initializing Logger! " + e), "ERROR");
			}
		}

		public virtual void Debug(string message)
		{
			((IOKLogger)logger).Debug(message);
			if (consoleLog)
				// log to console as well as back to the logger
				logConsole(message, "DEBUG");
		}

		public virtual void Info(string message)
		{
			((IOKLogger)logger).Info(message);
			if (consoleLog)
				// log to console as well as back to the logger
				logConsole(message, "INFO");
		}

		public virtual void Warn(string message)
		{
			((IOKLogger)logger).Warn(message);
			if (consoleLog)
				// log to console as well as back to the logger
				logConsole(message, "WARN");
		}

		public virtual void Error(string message)
		{
			((IOKLogger)logger).Error(message);
			if (consoleLog)
				// log to console as well as back to the logger
				logConsole(message, "ERROR");
		}

		/// <summary>
		/// Output looks like "OPENUSAGE(WARN ): message", with a space before the closing bracket.
		/// </summary>
		public virtual void logConsole(string message, string level)
		{
			XPSystem.Out.WriteLine("OPENUSAGE(" + level + " ): " + message);
		}

		public virtual bool isDebugEnabled()
		{
			return ((IOKLogger)logger).IsDebugEnabled();
		}
	}
}
