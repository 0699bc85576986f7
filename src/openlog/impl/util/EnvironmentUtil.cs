/*
 * Reads three environment variables once, in the static constructor, and caches them. The getters
 * return the cached values, so later changes to the environment are not seen. The two integer
 * settings fall back to 0 when reading or converting fails.
 */
using com.dalrilia.openfoundation.util ;
namespace com.dalrilia.openlog.impl.util
{
	public abstract class EnvironmentUtil
	{
		public const int DEFAULT_INT_VALUE = 0;

        private const string VERBOSITY_LEVEL_ENVIRONMENT_VARIABLE = "openlog_verbosity";
        private const string INTERNAL_OUTFILE_NAME_ENVIRONMENT_VARIABLE = "openlog_internal_outfile";
        private const string DEBUGGING_MODE_ENVIRONMENT_VARIABLE = "openlog_debugging_mode";

        private static int m_verbosityLevel;
		private static string m_internalOutfileName;
		private static int m_debuggingMode;

		static EnvironmentUtil()
		{
			// The verbosity level and debugging mode use DEFAULT_INT_VALUE as their fallback; the
			// outfile name has no fallback besides null.
			m_verbosityLevel       = getIntValue(VERBOSITY_LEVEL_ENVIRONMENT_VARIABLE      , DEFAULT_INT_VALUE);
			m_internalOutfileName  = getStringValue(INTERNAL_OUTFILE_NAME_ENVIRONMENT_VARIABLE);
			m_debuggingMode        = getIntValue(DEBUGGING_MODE_ENVIRONMENT_VARIABLE      , DEFAULT_INT_VALUE);
		}

		public static string getInternalOutfileName()
		{
			return m_internalOutfileName;
		}

		public static int getVerbosityLevel()
		{
			return m_verbosityLevel;
		}

		public static int getDebuggingMode()
		{
			return m_debuggingMode;
		}

		private static string getStringValue(string variableName)
		{
			try
			{
				return XPEnvironment.GetEnvironmentVariable(variableName);
			}
			catch (System.Exception)
			{
				// A failed lookup yields null rather than an exception.
				return null;
			}
		}

		private static int getIntValue(string variableName, int defaultValue)
		{
			int value = defaultValue;
			try
			{
				string text = XPEnvironment.GetEnvironmentVariable(variableName);
				// If either the lookup or the conversion throws, the catch below restores
				// defaultValue.
				value = XPConvert.ToInteger(text);
			}
			catch (System.Exception)
			{
				value = defaultValue;
			}
			return value;
		}
	}
}
