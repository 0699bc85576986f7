/*
 * Holds process-wide settings for a binary upload gateway: an enable flag, a temporary directory,
 * minimum and maximum upload sizes, and whether the gateway filter has loaded. GetSingleton lazily
 * creates one shared instance, so every caller reads and writes the same mutable values.
 */
namespace com.dalrilia.server.impl.core {
    using System;
    using com.dalrilia.openfoundation.io;
    using com.dalrilia.openfoundation.util;

    public class GatewayConfig {
        private bool m_bEnabled = false;
        private string m_strTempDir = null;
        private int m_lMaxUploadSize = 0;
        private int m_lMinUploadSize = 0;
        private bool m_bGatewayFilterLoaded = false;
        private static GatewayConfig m_s_singleton = null;

        /// <summary>
        /// Builds the instance on the first call. The lock on the type object stops two callers
        /// racing on that first call from each creating a separate instance.
        /// </summary>
        public static GatewayConfig GetSingleton() {
            lock (typeof(GatewayConfig)) {
                if (m_s_singleton == null) {
                    m_s_singleton = new GatewayConfig();
                }

                return m_s_singleton;
            }
        }

        private GatewayConfig() {
        }

        /// <summary>
        /// Both flags must be true, so EnableBinaryGateway(true) alone still reports false until
        /// BinaryGatewayFilterLoaded(true) has also been called.
        /// </summary>
        public virtual bool IsBinaryGatewayEnabled() {
            return m_bEnabled && m_bGatewayFilterLoaded;
        }

        public virtual void EnableBinaryGateway(bool bEnabled) {
            m_bEnabled = bEnabled;
        }

        public virtual string GetTempDir() {
            return m_strTempDir;
        }

        /// <summary>
        /// A null argument leaves the previously stored directory unchanged.
        /// </summary>
        public virtual void SetTempDir(string strTempDir) {
            if (null != strTempDir) {
                m_strTempDir = NormalizeDirectoryName(strTempDir);
            }
        }


        public virtual int GetMinBinaryUploadSize() {
            return m_lMinUploadSize;
        }

        public virtual void SetMinBinaryUploadSize(int lMinUploadSize) {
            m_lMinUploadSize = lMinUploadSize;
        }

        public virtual int GetMaxBinaryUploadSize() {
            return m_lMaxUploadSize;
        }

        public virtual void SetMaxBinaryUploadSize(int lMaxUploadSize) {
            m_lMaxUploadSize = lMaxUploadSize;
        }


        public virtual bool IsBinaryGatewayFilterLoaded() {
            return m_bGatewayFilterLoaded;
        }

        public virtual void BinaryGatewayFilterLoaded(bool bLoaded) {
            m_bGatewayFilterLoaded = bLoaded;
        }


        /// <summary>
        /// Appends the platform path separator when it is missing. If the separator is "/", "tmp"
        /// becomes "tmp/" and "tmp/" is returned unchanged; null passes through as null.
        /// </summary>
        public static string NormalizeDirectoryName(string strDirName) {
            if (strDirName != null && !XPStringUtility.EndsWith(strDirName, XPFileSystemObject.GetPathSeparator())) {
                return strDirName + XPFileSystemObject.GetPathSeparator();
            } else {
                return strDirName;
            }
        }
    }
}
