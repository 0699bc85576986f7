/*
 * Reads the bus settings from environment variables each time an instance is constructed. It
 * exposes them to subclasses together with fixed limits and log levels, and a missing variable
 * falls back to the listed default.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.pmb.impl
{
    public class OKPmbConfig
    {
        public const int NUM_WORKER_THREADS = 4;
        public const int MAX_NUM_NAMES = 128;
        public const int DEFAULT_TTL = 2;
        public const int DEFAULT_PORT = 31313;
        /// <summary>
        /// SendTo checks this against the whole packet, including the header and the name field.
        /// </summary>
        public const int MAX_MSG_SIZE = 61440; //60 * 1024

        /// <summary>
        /// A message prints when DebugLevel is at least its level, so the default of 0 suppresses
        /// even LOG_ERROR output and 4 prints everything.
        /// </summary>
        public const int LOG_FATAL = 0;
        public const int LOG_ERROR = 1;
        public const int LOG_WARN = 2;
        public const int LOG_INFO = 3;
        public const int LOG_DEBUG = 4;

        protected int DebugLevel;
        protected int UDPPort;
        protected int DefaultRecvTo = 0;
        protected int ttl;
        protected string CryptoKey;
        protected string MCInterface;
        protected string BNDInterface;

        /// <summary>
        /// Returns the default when the variable is unset; otherwise parsing is left to
        /// PmbUtility.parseInt, which is handed the same default.
        /// </summary>
        private static int GetIntegerProperty(string propertyKey,
                                              int defaultValue)
        {
            int retVal = defaultValue;
            string Value = XPEnvironment.GetEnvironmentVariable(propertyKey);
            if (null != Value)
            {
                retVal = PmbUtility.parseInt(Value, defaultValue);
            }
            return retVal;
        }

        private static string GetStringProperty(string propertyKey,
                                                string defaultValue)
        {
            string Value = XPEnvironment.GetEnvironmentVariable(propertyKey);
            return (null != Value) ? Value : defaultValue;
        }

        protected OKPmbConfig()
        {
            // PT_PMB_SCOPE sets the TTL of the socket that OKPmb creates up front.
            ttl = GetIntegerProperty("PT_PMB_SCOPE", DEFAULT_TTL);
            UDPPort = GetIntegerProperty("PT_PMB_PORT", PmbUtility.GetEnvPort());
            DebugLevel = GetIntegerProperty("PT_PMB_DEBUG", LOG_FATAL);
            CryptoKey = GetStringProperty("PT_PMB_CRYPT", "CRYPTO_KEY_PLACEHOLDER");
            MCInterface = GetStringProperty("PT_PMB_MCIF", "");
            BNDInterface = GetStringProperty("PT_PMB_BNDIF", "");
        }
    }

    internal class sig_config : OKPmbConfig
    {
        public sig_config()
            : base()
        {
        }

        /// <summary>
        /// Exposes the configured port so namesignature can use it as the default for names without
        /// port=.
        /// </summary>
        public virtual int GetDefaultPort()
        {
            return UDPPort;
        }
    }
}
