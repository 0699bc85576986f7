/*
 * Writes usage-tracking messages to the console and, once load60Logger has succeeded, also to an
 * openkernel logger obtained from OKLogFactory. Both switches are static and shared by every
 * caller. Console output stays on until setConsoleLogging turns it off, which UTEvent's loadConfig
 * does from its CONSOLE_LOGGING property.
 */
namespace com.dalrilia.usagetracker.openusage
{
	using OKLogFactory = com.dalrilia.openkernel.factory.OKLogFactory;
	using IOKLogComponent = com.dalrilia.openkernel.log.IOKLogComponent;
	using IOKLogService = com.dalrilia.openkernel.log.IOKLogService;
	using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;
	using XPSystem = com.dalrilia.openfoundation.util.XPSystem;

	public class Logger
	{
		/// <summary>
		/// The levels are distinct bits, but log matches each value exactly, so a combined value
		/// such as 3 reaches only the console.
		/// </summary>
		public const int DEBUG = 1;
		public const int INFO = 2;
		public const int WARN = 4;
		public const int ERROR = 8;
		public Logger()
		{
		}

		private static bool logging60Enabled = false;
		private static IOKLogger logger = null;
		private static bool consoleLog = true;

		public static void log(int level, string msg)
		{
			if (logging60Enabled)
			{
				// Failures in the kernel logger are swallowed, so the console line below is still
				// written.
				try
				{
					switch (level)
					{
							case DEBUG:
								logger.Debug(msg);
								break;
							case INFO:
								logger.Info(msg);
								break;
							case WARN:
								logger.Warn(msg);
								break;
							case ERROR:
								logger.Error(msg);
								break;
							default:
								break;
					}
				}
				catch (System.Exception)
				{
				}
			}

			if (consoleLog)
			{
				// Example: log(4, "x") prints OPENUSAGE(4): x.
				XPSystem.Out.WriteLine("OPENUSAGE(" + level + "): " + msg);
			}
		}

		public static void setConsoleLogging(bool on)
		{
			consoleLog = on;
		}

		/// <summary>
		/// On success this stores the logger and sets logging60Enabled, so log writes to it.
		/// </summary>
		protected static bool load60Logger()
		{
			try
			{
				// The same name selects both the log service and the component inside it.
				string log60Service = "OpenUsage";
				IOKLogService aks_service = OKLogFactory.getInstance(log60Service, true);
				IOKLogComponent component = aks_service.GetComponent(log60Service);
				logger = aks_service.GetLogger(component, typeof(Logger));
				logging60Enabled = true;
			}
			catch (System.Exception)
			{
				XPSystem.Out.WriteLine("OPENUSAGE(1) Exiting gracefully"); //nothing much to do but let this drop on the floor
				return false;
			}
			XPSystem.Out.WriteLine("OPENUSAGE(2) Exiting gracefully"); //nothing much to do but let this drop on the floor
			return true;
		}

		protected static bool load504Logger()
		{
			try
			{
			}
			catch (System.Exception)
			{
				return false;
			}
			return false;
		}
	}

}
