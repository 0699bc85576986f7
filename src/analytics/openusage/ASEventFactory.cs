/*
 * Static entry point that pushes transport configuration into the event layer and creates typed
 * event wrappers. Each setConfig overload builds an ASEventImpl only to call its setConfig, then
 * lets it go out of scope, so the factory keeps no configuration of its own. The key-value
 * overloads turn their arguments into an XPHashtable of strings whose keys equal the PROP_*
 * constants. The create methods return a fresh delegate on each call, already initialized with its
 * event type name.
 */
using com.dalrilia.analytics.openusage.impl;
using com.dalrilia.openfoundation.util;
using System;
namespace com.dalrilia.analytics.openusage
{
	public class ASEventFactory
	{
		public ASEventFactory()
		{
		}
		public static void setConfig()
		{
			IASEvent iASEvent = new ASEventImpl();
			// Passes null for both location and file name; what that selects is decided inside
			// ASEventImpl.setConfig.
			iASEvent.setConfig(null, null);
		}
		public static void setConfig(String fileLocation, String fileName)
		{
			IASEvent iASEvent = new ASEventImpl();
			iASEvent.setConfig(fileLocation, fileName);
		}
		public static void setConfig(String destinationHost, int destinationPort, bool isUnicast)
		{
			IASEvent iASEvent = new ASEventImpl();
			XPHashtable xPHashtable = new XPHashtable();
			xPHashtable.PutElement("UNICAST_IP", destinationHost);
			// Numbers are stored as decimal strings, so port 8080 becomes "8080"; boolean flags
			// become "YES" or "NO".
			xPHashtable.PutElement("UNICAST_PORT", "" + destinationPort);
			if (isUnicast)
			{
				xPHashtable.PutElement("UNICAST_MODE", "YES");
			}
			else
			{
				xPHashtable.PutElement("UNICAST_MODE", "NO");
			}
			iASEvent.setConfig(xPHashtable);
		}
		public static void setConfig(String destinationHost, int destinationPort, int loggingLevel, bool enableConsoleLogging, bool isUnicast)
		{
			IASEvent iASEvent = new ASEventImpl();
			XPHashtable xPHashtable = new XPHashtable();
			xPHashtable.PutElement("UNICAST_IP", destinationHost);
			xPHashtable.PutElement("UNICAST_PORT", "" + destinationPort);
			xPHashtable.PutElement("LOGGING_LEVEL", "" + loggingLevel);
			if (enableConsoleLogging)
			{
				xPHashtable.PutElement("CONSOLE_LOGGING", "YES");
			}
			else
			{
				xPHashtable.PutElement("CONSOLE_LOGGING", "NO");
			}
			if (isUnicast)
			{
				xPHashtable.PutElement("UNICAST_MODE", "YES");
			}
			else
			{
				xPHashtable.PutElement("UNICAST_MODE", "NO");
			}
			iASEvent.setConfig(xPHashtable);
		}
		public static void setConfig(String clusterName, long clusterNodeTimeoutPeriod, int clusterListeningPort, int loggingLevel, bool enableConsoleLogging)
		{
			IASEvent iASEvent = new ASEventImpl();
			XPHashtable xPHashtable = new XPHashtable();
			xPHashtable.PutElement("CLUSTER_NAME", clusterName);
			// The period is multiplied by 1000 in long arithmetic before it is stored; for
			// example, 30 becomes "30000".
			xPHashtable.PutElement("CLUSTER_TIMEOUT_PERIOD", "" + clusterNodeTimeoutPeriod * 1000L);
			// A port of zero or below leaves this key out of the table entirely.
			if (clusterListeningPort > 0)
			{
				xPHashtable.PutElement("CLUSTER_LISTENING_PORT", "" + clusterListeningPort);
			}
			xPHashtable.PutElement("LOGGING_LEVEL", "" + loggingLevel);
			if (enableConsoleLogging)
			{
				xPHashtable.PutElement("CONSOLE_LOGGING", "YES");
			}
			else
			{
				xPHashtable.PutElement("CONSOLE_LOGGING", "NO");
			}
			// This overload sets unicast mode to YES whatever arguments it receives.
			xPHashtable.PutElement("UNICAST_MODE", "YES");
			iASEvent.setConfig(xPHashtable);
		}
		public static IManagedEvent createManagedEvent(String eventName)
		{
			// A null namespace makes ManagedEventDelegate use the bare event name.
			return new ManagedEventDelegate(eventName, null);
		}
		public static IManagedEvent createManagedEvent(String eventName, String namespaceUri)
		{
			return new ManagedEventDelegate(eventName, namespaceUri);
		}
		public static IUserProfileEvent createUserProfileEvent(String userId)
		{
			return new UserProfileEventDelegate(userId);
		}
		public static IDirViewEvent createDirViewEvent()
		{
			return new DirViewEventDelegate();
		}
		public static IDocViewEvent createDocViewEvent()
		{
			return new DocViewEventDelegate();
		}
		public static ILoginEvent createLoginEvent()
		{
			return new LoginEventDelegate();
		}
		public static ILogoffEvent createLogoffEvent()
		{
			return new LogoffEventDelegate();
		}
		public static IPageViewEvent createPageViewEvent()
		{
			return new PageViewEventDelegate();
		}
		public static IPortletUseEvent createPortletUseEvent()
		{
			return new PortletUseEventDelegate();
		}
		public static IPortletViewEvent createPortletViewEvent()
		{
			return new PortletViewEventDelegate();
		}
		public static ISearchEvent createSearchEvent()
		{
			return new SearchEventDelegate();
		}
		public static ISearchResultEvent createSearchResultEvent()
		{
			return new SearchResultEventDelegate();
		}
	}
}
