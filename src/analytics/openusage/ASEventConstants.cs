/*
 * Holds the string and integer constants shared by the analytics event classes: event type names,
 * property keys, dimension names, event-source codes and configuration keys. All but one are
 * compile-time constants. EVENT_USERPROFILE is computed once by the static constructor, which
 * wraps a bare name in the analytics namespace. It uses the same brace format that
 * ManagedEventDelegate builds for namespaced events. The delegate and factory classes write many
 * of these values as string literals rather than referring to the constants, so a value changed
 * here must also be changed in those literals.
 */
using System;
namespace com.dalrilia.analytics.openusage
{
	public class ASEventConstants
	{
		/// <summary>
		/// Static readonly rather than const because its value comes from a method call. The static
		/// constructor fills it before any code can read it, so UserProfileEventDelegate receives
		/// the namespaced name.
		/// </summary>
		public static readonly String EVENT_USERPROFILE;
		public const String ANALYTICS_NAMESPACE = "http://www.analytics.example/analytics";
		/// <summary>
		/// Event type names passed to init by each portal delegate constructor; for example,
		/// DirViewEventDelegate passes the literal AS_EVENT_DIRVIEW.
		/// </summary>
		public const String EVENT_DIRVIEW = "AS_EVENT_DIRVIEW";
		public const String EVENT_DOCVIEW = "AS_EVENT_DOCVIEW";
		public const String EVENT_LOGIN = "AS_EVENT_LOGIN";
		public const String EVENT_LOGOFF = "AS_EVENT_LOGOFF";
		public const String EVENT_PAGEVIEW = "AS_EVENT_PAGEVIEW";
		public const String EVENT_PORTLETUSE = "AS_EVENT_PORTLETUSE";
		public const String EVENT_PORTLETVIEW = "AS_EVENT_PORTLETVIEW";
		public const String EVENT_SEARCH = "AS_EVENT_SEARCH";
		public const String EVENT_SEARCHRESULT = "AS_EVENT_SEARCHRESULT";
		public const String PROPERTY_USERID = "PROPERTY_USERID";
		public const String AS_DIMENSION_USERPROPERTY = "AS_DIMENSION_USERPROPERTY";
		public const String AS_DIMENSION_USER = "AS_DIMENSION_USER";
		/// <summary>
		/// Property key inside the AS_DIMENSION_USER table. It is distinct from PROPERTY_USERID,
		/// which is a top-level event value holding an int.
		/// </summary>
		public const String AS_PROPERTY_USERID = "USERID";
		public const String PROPERTY_EVENTSOURCE = "PROPERTY_EVENTSOURCE";
		public const String PROPERTY_BROWSER = "PROPERTY_BROWSER";
		public const String PROPERTY_CLIENTADDRESS = "PROPERTY_CLIENTADDRESS";
		public const String PROPERTY_COMMUNITYID = "PROPERTY_COMMUNITYID";
		public const String PROPERTY_PAGEID = "PROPERTY_PAGEID";
		public const String PROPERTY_PORTLETID = "PROPERTY_PORTLETID";
		public const String PROPERTY_REFERER = "PROPERTY_REFERER";
		public const String PROPERTY_RESPONSETIME = "PROPERTY_RESPONSETIME";
		public const String PROPERTY_URL = "PROPERTY_URL";
		public const String PROPERTY_FOLDERID = "PROPERTY_FOLDERID";
		public const String PROPERTY_DOCID = "PROPERTY_DOCID";
		public const String PROPERTY_ISCOLLABDOC = "PROPERTY_ISCOLLABDOC";
		public const String PROPERTY_ISERRPAGE = "PROPERTY_ISERRPAGE";
		public const String PROPERTY_ISGWPAGE = "PROPERTY_ISGWPAGE";
		public const String PROPERTY_TOTALMATCHES = "PROPERTY_TOTALMATCHES";
		public const String PROPERTY_STARTRANGE = "PROPERTY_STARTRANGE";
		public const String PROPERTY_ENDRANGE = "PROPERTY_ENDRANGE";
		public const String PROPERTY_CATEGORYFILTER = "PROPERTY_CATEGORYFILTER";
		public const String PROPERTY_QUERYID = "PROPERTY_QUERYID";
		public const String BASIC_SEARCH_TYPE = "BASIC_SEARCH_TYPE";
		public const String ADVANCED_SEARCH_TYPE = "ADVANCED_SEARCH_TYPE";
		public const String PROPERTY_SEARCHSTRING = "PROPERTY_SEARCHSTRING";
		public const String PROPERTY_SEARCHRANK = "PROPERTY_SEARCHRANK";
		public const String PROPERTY_SEARCHTYPE = "PROPERTY_SEARCHTYPE";
		/// <summary>
		/// Codes for the int stored by ASPortalEventDelegate.setEventSource; -1 is the undefined
		/// source.
		/// </summary>
		public const int EVENT_SOURCE_UNDEFINED = -1;
		public const int EVENT_SOURCE_PORTAL = 0;
		public const int EVENT_SOURCE_SERVLET_FILTER = 1;
		public const int EVENT_SOURCE_HTTP_MODULE = 2;
		public const int EVENT_SOURCE_PEI = 3;
		/// <summary>
		/// Configuration keys that ASEventFactory writes into its XPHashtable.
		/// PROP_CLUSTER_LISTEN_PORT holds CLUSTER_LISTENING_PORT, the same literal the factory
		/// uses.
		/// </summary>
		public const String PROP_UT_MODE = "UT_MODE";
		public const String PROP_UNICAST = "UNICAST_MODE";
		public const String PROP_UNICAST_IP = "UNICAST_IP";
		public const String PROP_UNICAST_PORT = "UNICAST_PORT";
		public const String PROP_LOGGING_LEVEL = "LOGGING_LEVEL";
		public const String PROP_CONSOLE_LOGGING = "CONSOLE_LOGGING";
		public const String PROP_CLUSTER_NAME = "CLUSTER_NAME";
		public const String PROP_CLUSTER_TIMEOUT_PERIOD = "CLUSTER_TIMEOUT_PERIOD";
		public const String PROP_CLUSTER_LISTEN_PORT = "CLUSTER_LISTENING_PORT";
		public const String LOGGING_LEVEL_DEBUG = "DEBUG";
		public const String LOGGING_LEVEL_INFO = "INFO";
		public const String LOGGING_LEVEL_WARN = "WARN";
		public const String LOGGING_LEVEL_ERROR = "ERROR";
		public const String MULTI_PROPERTY_DELIMITER = "||";
		public const String NAMESPACE_BEGIN = "{";
		public const String NAMESPACE_END = "}";
		public ASEventConstants()
		{
		}
		/// <summary>
		/// Builds the brace, the namespace, the closing brace and then the name; for namespace
		/// urn:a and name USER_PROFILE the result is {urn:a}USER_PROFILE.
		/// </summary>
		private static String getFullyQualifiedName(String eventName, String namespaceUri)
		{
			return NAMESPACE_BEGIN + namespaceUri + NAMESPACE_END + eventName;
		}
		static ASEventConstants()
		{
			EVENT_USERPROFILE = getFullyQualifiedName("USER_PROFILE", ANALYTICS_NAMESPACE);
		}
	}
}
