/*
 * Puts one guard in front of the transport layer for sender applications: every method first
 * checks that the application reports running on a sender and throws OpenLogException otherwise.
 * Sending and unregistering then delegate directly to MessageTransport. Registration subscribes a
 * filter handler, announces the process as a sender and logs. Re-registration sends nothing and
 * only logs when the local-only setting has changed.
 */
using System;
using com.dalrilia.openlog.impl;
using com.dalrilia.openlog.impl.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog.impl.messages;
using com.dalrilia.openlog.impl.transport;

namespace com.dalrilia.openlog.impl.sender
{
    public class SenderMessageManager
    {
        public static void registerSenderApplication(SenderApplication application)
        {
            if (!application.isRunningOnSender())
            {
                throw new OpenLogException("This method may only be called with an applicaiton that is running on a sender.");
            }
            // Filter messages arriving for this application are delivered to this handler, which
            // is bound to the application.
            FilterMessageHandler handler = new FilterMessageHandler(application);
            MessageTransport.registerForFilterMessages(application, handler);
            // Runs after the filter subscription, so the process is already listening when it
            // announces itself as a sender.
            DiscoveryMessages.registerAsSender();
            // The suffix stays empty unless the application is restricted to the local machine.
            String s = "";
            if (application.isRestrictedToLocal())
                s = " (local machine only)";
            LogLogger.logMessage(2, "Registered application name: ", application.GetApplicationName(), s);
        }

        public static void unRegisterSenderApplication(SenderApplication application)
        {
            if (!application.isRunningOnSender())
            {
                throw new OpenLogException("This method may only be called with an applicaiton that is running on a sender.");
            }
            MessageTransport.unregisterForMessages(application);
            LogLogger.logMessage(2, "Un-Registered application name: ", application.GetApplicationName());
        }

        /// <summary>
        /// Nothing is re-subscribed here, and the transport is not touched; the caller has already
        /// stored the new setting on the application.
        /// </summary>
        public static void reRegisterSenderApplication(SenderApplication application, bool previouslyRestrictedToLocalHost)
        {
            if (!application.isRunningOnSender())
            {
                throw new OpenLogException("This method may only be called with an applicaiton that is running on a sender.");
            }
            // Example: previously false and now true logs the "(local machine only)" suffix; equal
            // values log nothing.
            if (previouslyRestrictedToLocalHost != application.isRestrictedToLocal())
            {
                String s = " (send to network)";
                if (application.isRestrictedToLocal())
                    s = " (local machine only)";
                LogLogger.logMessage(2, "Re-Registered application name: ", application.GetApplicationName(), s);
            }
        }

        public static void sendFilterMessage(SenderApplication application, byte[] arrbMessage, bool restrictToLocalMachine)
        {
            if (!application.isRunningOnSender())
            {
                throw new OpenLogException("This method may only be called with an applicaiton that is running on a sender.");
            }
            MessageTransport.sendFilterMessage(application, arrbMessage, restrictToLocalMachine);
        }

        public static void sendLogMessage(SenderApplication application, byte[] arrbMessage, bool restrictToLocalMachine)
        {
            if (!application.isRunningOnSender())
            {
                throw new OpenLogException("This method may only be called with an applicaiton that is running on a sender.");
            }
            MessageTransport.sendLogMessage(application, arrbMessage, restrictToLocalMachine);
        }
    }
} // SenderMessageManager
