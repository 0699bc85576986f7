/*
 * Static entry point for receiver-side code, forwarding each call to OLReceiveManager or to the
 * discovery messages. Server registration, removal, saving and loading settings, and global
 * enabling all pass through to the manager. SetReceiverInterface and SaveSettings log their
 * exceptions instead of throwing them.
 */
using System;
using OpenLogReceiver = com.dalrilia.openlog.impl.receiver.OLReceiveManager;
using OpenLogUtil = com.dalrilia.openlog.impl.util;
using OpenKernelLog = com.dalrilia.openkernel.log;
using OpenLogConfigFile = com.dalrilia.openlog.impl.receiver.ReceiverConfigFile;
using OpenFoundationUtil = com.dalrilia.openfoundation.util;
using OpenLogMessages = com.dalrilia.openlog.impl.messages;

using OpenFoundationLog = com.dalrilia.openfoundation.log;
using OpenFoundationXML = com.dalrilia.openfoundation.xml.dom;

namespace com.dalrilia.openlog.receiver
{
    public abstract class OpenLogClientService
    {
        /// <summary>
        /// An OpenLogException from the manager is logged at ERROR and swallowed.
        /// </summary>
        public static void SetReceiverInterface(OpenLogReceiverInterface receiver)
        {
            try
            {
                OpenLogReceiver.setReceiverInterface(receiver);

            }
            catch (impl.OpenLogException exception)
            {
                OpenLogUtil.LogLogger.printStackTrace(OpenFoundationLog.LogLevel.ERROR, exception);
            }
        }

        /// <summary>
        /// Rejects a null or empty name. The application is then defined as enabled and not limited
        /// to local.
        /// </summary>
        public static OpenLogServer AddServer(System.String applicationName)
        {
            if (null == applicationName || applicationName.Equals(""))
            {
                throw new OpenKernelLog.OKLogInvalidNameException("The application name parameter is null.");
            }

            bool enabled = true;
            bool limitedToLocal = false;

            OpenLogServer application = OpenLogReceiver.defineApplication(applicationName, enabled, limitedToLocal);
            return application;
        }

        public static void RemoveServer(System.String strOpenLogApplication)
        {
            OpenLogReceiver.removeApplication(strOpenLogApplication);
        }

        public static void RemoveAllServers()
        {
            OpenLogReceiver.removeAllApplications();
        }

        public static OpenLogServer[] GetServers()
        {
            OpenLogServer[] serverArray = OpenLogReceiver.getApplications();
            return serverArray;
        }

        /// <summary>
        /// Any exception while saving is logged at ERROR and swallowed, so the caller gets no
        /// failure signal.
        /// </summary>
        public static void SaveSettings(System.String strFileName)
        {
            try
            {
                OpenLogReceiver.saveToConfigFile(strFileName);
            }
            catch (System.Exception exception)
            {
                OpenLogUtil.LogLogger.logMessage(OpenFoundationLog.LogLevel.ERROR, "Exception while saving settings.", exception);
            }
        }

        public static bool LoadSettings(System.String strFileName, bool bMonitorForChanges)
        {
            return OpenLogReceiver.loadFromConfigFile(strFileName, bMonitorForChanges);
        }

        public static void Enable(bool enable)
        {
            OpenLogReceiver.globalOverrideEnable(enable);
        }

        public static bool IsEnabled()
        {
            bool enabled = OpenLogReceiver.isGloballyEnabled();
            return enabled;
        }

        /// <summary>
        /// Builds an application from an XML filters element with callbacks disabled. An
        /// invalid-name exception propagates unchanged; any other OpenLogException is wrapped in
        /// OKLogException.
        /// </summary>
        public static OpenLogServer constructDisabledServerInstance(OpenFoundationXML.XPElement filtersElement)
        {
            try
            {
                bool enableCallbacks = false;

                return OpenLogConfigFile.defineApplicationFromElement(filtersElement, enableCallbacks);
            }
            catch (OpenKernelLog.OKLogInvalidNameException exception)
            {
                // rethrow
                throw exception;
            }
            catch (impl.OpenLogException exception)
            {
                throw new OpenKernelLog.OKLogException(exception);
            }
        }
		public static void BroadcastDiscoveryMessage()
		{
			OpenLogMessages.DiscoveryMessages.broadcastDiscoveryMessage();
		}
		/// <summary>
		/// The staleness limit in milliseconds is passed unchanged to
		/// DiscoveryMessages.getDiscoveredNames, which returns the names.
		/// </summary>
		public static System.String[] GetDiscoveredNames(long allowedStaleMillis)
		{
			return OpenLogMessages.DiscoveryMessages.getDiscoveredNames(allowedStaleMillis);
		}
    }
}
