/*
 * Models a usage-tracking event as a type string plus a hashtable of named int, long, string or
 * date values, and converts it to and from a length-prefixed byte layout. utSerialize first sizes
 * and then fills a buffer from the fields. utDeserialize reads the same layout back, picks a
 * subclass from the type string and restores each field through readField, with checkRange
 * guarding every read. utSendEvent loads static configuration once from a property file found
 * through the 5.0 and then the 6.0 config paths, and hands the serialized bytes to a shared
 * PMBImpl only when that load or setConfig has succeeded.
 */
namespace com.dalrilia.usagetracker.openusage
{
	using ConfigPathResolver = com.dalrilia.xpshared.config.ConfigPathResolver;
	using PMBImpl = com.dalrilia.analytics.openusage.impl.PMBImpl;
	using XPFile = com.dalrilia.openfoundation.io.XPFile;
	using XPFileSystemObject = com.dalrilia.openfoundation.io.XPFileSystemObject;
	using IXPEnumerator = com.dalrilia.openfoundation.util.IXPEnumerator;
	using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;
	using XPFileProperty = com.dalrilia.openfoundation.util.XPFileProperty;
	using XPHashtable = com.dalrilia.openfoundation.util.XPHashtable;
	using XPStringBuilder = com.dalrilia.openfoundation.util.XPStringBuilder;
	using XPStringUtility = com.dalrilia.openfoundation.util.XPStringUtility;

	public abstract class UTEvent
	{
		/// <summary>
		/// utDeserialize compares the incoming type string against these values to choose the
		/// subclass, and check2send filters three of them for portal-sourced events.
		/// </summary>
		public static readonly string EVENT_LOGIN = "AS_EVENT_LOGIN";
		public static readonly string EVENT_LOGOFF = "AS_EVENT_LOGOFF";
		public static readonly string EVENT_DOCVIEW = "AS_EVENT_DOCVIEW";
		public static readonly string EVENT_PAGEVIEW = "AS_EVENT_PAGEVIEW";
		public static readonly string EVENT_SEARCH = "AS_EVENT_SEARCH";
		public static readonly string EVENT_PORTLETUSE = "AS_EVENT_PORTLETUSE";
		public static readonly string EVENT_PORTLETVIEW = "AS_EVENT_PORTLETVIEW";
		public static readonly string EVENT_SEARCH_RESULT = "AS_EVENT_SEARCHRESULT";
		/// <summary>
		/// utDeserialize matches none of these collab types, so such events come back as
		/// CustomEvent.
		/// </summary>
		public const string EVENT_COLLAB_DOCVIEW = "EVENT_COLLAB_DOCVIEW";
		public const string EVENT_COLLAB_DISCPOST = "EVENT_COLLAB_DISCPOST";
		public const string EVENT_COLLAB_UPLOAD = "EVENT_COLLAB_UPLOAD";
		public static readonly string EVENT_DIRVIEW = "AS_EVENT_DIRVIEW";
		/// <summary>
		/// Initial value of eventType until a constructor or setEventType replaces it.
		/// </summary>
		public const string EVENT_UNDEFINED = "EVENT_UNDEFINED";

		// Portal constants used to derive ConfigPath from ProductoConfigPath
		public const string PORTAL_PRODUCT = "portal";
		/// <summary>
		/// getPortal5ConfigDir passes this version to ConfigPathResolver for both of its lookups.
		/// </summary>
		public const string PORTAL_VERSION5 = "5.0";
		public const string PORTAL_VERSION6 = "6.0";
		/// <summary>
		/// File name looked for in each candidate config directory; it is joined to the directory
		/// with a path separator.
		/// </summary>
		public const string PROPERTY_FILE = "PortalAnalyticsConfig.xml";

		// Definitions for Usage Tracking source library
		public const int UT_SOURCE_UNDEFINED = (-1);
		/// <summary>
		/// getEventSourceName maps these codes to names, getEventSource falls back to
		/// UT_SOURCE_PORTAL, and check2send filters events only for UT_SOURCE_PORTAL.
		/// </summary>
		public const int UT_SOURCE_PORTAL = 0;
		public const int UT_SOURCE_SERVLET_FILTER = 1;
		public const int UT_SOURCE_HTTP_MODULE = 2;
		public const int UT_SOURCE_PEI = 3;

		// Property key names read from the Analytics PropertyFile
		public const string PROP_UT_MODE = "UT_MODE";
		/// <summary>
		/// loadConfig treats the file as unusable when UT_MODE, UNICAST_IP and UNICAST_MODE are all
		/// absent; the switch values count as on only when they equal YES, ignoring case.
		/// </summary>
		public const string PROP_UNICAST = "UNICAST_MODE";
		public const string PROP_UNICAST_IP = "UNICAST_IP";
		public const string PROP_CONSOLE_LOGGING = "CONSOLE_LOGGING";

		// Property Message Bus parameters
		public const string PMB_APPNAME = "UsageTracking";
		public const string PMB_GROUP = "openusage";
		public const string PMB_MSGTYPE = "BYTEARR";

		// Field key names (used only within event)
		public static readonly string FIELD_EVENTSOURCE = "PROPERTY_EVENTSOURCE";
		/// <summary>
		/// These strings are written verbatim as field names in the serialized bytes, so changing
		/// one means the getters no longer find fields read from bytes that carry the old name.
		/// </summary>
		public static readonly string FIELD_USERID = "PROPERTY_USERID";
		public static readonly string FIELD_BROWSER = "PROPERTY_BROWSER";
		public static readonly string FIELD_CLIENTADDRESS = "PROPERTY_CLIENTADDRESS";
		public static readonly string FIELD_COMMUNITYID = "PROPERTY_COMMUNITYID";
		public static readonly string FIELD_PAGEID = "PROPERTY_PAGEID";
		public static readonly string FIELD_PORTLETID = "PROPERTY_PORTLETID";
		public static readonly string FIELD_REFERER = "PROPERTY_REFERER";
		public static readonly string FIELD_RESPONSETIME = "PROPERTY_RESPONSETIME";
		public static readonly string FIELD_URL = "PROPERTY_URL";
		public const string HEADER_REFERER = "referer";
		public const string HEADER_USERAGENT = "user-agent";

		public const string FILTER_GUEST_ID = "2";

		// Field keys available in every event
		public const string FIELD_VERSION = "FIELD_VERSION";
		/// <summary>
		/// Stored in the same hashtable as every other field, so whenever they are set they are
		/// serialized like any other field.
		/// </summary>
		public const string FIELD_TIMESTAMP = "FIELD_TIMESTAMP";
		public const string FIELD_FLAGS = "FIELD_FLAGS";

		// Accepted values for the field types
		public const int FIELD_TYPE_INTEGER = 1;
		public const int FIELD_TYPE_LONG = 2;
		public const int FIELD_TYPE_STRING = 3;
		public const int FIELD_TYPE_DATE = 4;

		/// <summary>
		/// getVersion returns this when no usable integer version field is stored.
		/// </summary>
		public const int SERIALIZER_VERSION = 2;

		/// <summary>
		/// Each flag is a distinct power of two inside the single FIELD_FLAGS integer; for example,
		/// GW_PAGE_BIT plus BEST_BETS_BIT gives 17.
		/// </summary>
		public const int GW_PAGE_BIT = 1;
		public const int ERR_PAGE_BIT = 2;
		public const int COLLAB_DOC_BIT = 4;
		public const int SPELL_CORRECT_BIT = 8;
		public const int BEST_BETS_BIT = 16;

		/// <summary>
		/// isConfigLoaded is set only by setConfig or a successful loadConfig; isConfigAttempted
		/// makes the lazy load in isUtMode and utSendEvent run at most once.
		/// </summary>
		private static bool isConfigLoaded = false;
		private static bool isConfigAttempted = false;
		/// <summary>
		/// These defaults stay in force when no property file is loaded.
		/// </summary>
		private static bool UT_MODE = false;
		private static bool UNICAST_MODE = false;
		private static string UNICAST_IP = "localhost";
		private static bool CONSOLE_LOGGING = false;
		/// <summary>
		/// A single static instance that utSendEvent uses for every event.
		/// </summary>
		private static PMBImpl PMB = new PMBImpl();

		/// <summary>
		/// The getters for event source and version read the field hashtable rather than these
		/// members.
		/// </summary>
		protected int eventSource = UT_SOURCE_PORTAL;
		protected int version = SERIALIZER_VERSION;

		/// <summary>
		/// getEventType returns this member directly; it is not stored as a field, but utSerialize
		/// writes it into the header.
		/// </summary>
		public string eventType = EVENT_UNDEFINED;
		protected int fields_ = 5; // Just an estimate

		// Fields stores the event
		protected XPHashtable fields = new XPHashtable();

		public UTEvent()
		{
		}

		/// <summary>
		/// Makes two passes over the same field table, one to size the buffer and one to write it,
		/// so the table must not change between them.
		/// </summary>
		public virtual byte[] utSerialize()
		{
			// Serializes an event into a byte array:
			// version length, version, event type length, event type,
			// field count, then for each field:
			// name length, name, field type, data length, data

			string eventType = getEventType();
			// The length prefix is written from this byte count rather than from the character
			// count of the string.
			byte[] eventType_bytes = Util.stringToBytes(eventType);

			// Create a version string
			string vers = @"" + getVersion();
			// The header version is whatever getVersion returns: a stored integer version, or
			// SERIALIZER_VERSION otherwise.
			byte[] vers_bytes = Util.stringToBytes(vers);

			// Find out length of array we are going to allocate.
			int totalsize = 4 + vers_bytes.Length + 4 + eventType_bytes.Length + 4;

			// Figure out an size for array of fields
			if (getFields().GetSize() > 0)
			{
				IXPEnumerator keys = getFields().GetKeys();
				while (keys.MoveNext())
				{
					// Per field: a 4-byte name length, the name, 8 bytes for type and data length,
					// then the data; for example, an int under PROPERTY_USERID takes 4 + 15 + 8 +
					// 4 = 31 bytes.
					totalsize += 4;
					string key = (string)keys.GetCurrent();
					totalsize += key.Length;
					totalsize += 8;  // Both field type and data length are stored as 32 bit values
					object obj = getField(key);
					// Values of any other type add only the name and the 12 header bytes to the
					// size.
					if (obj is int)
					{
						totalsize += 4;
					}
					else if (obj is long || obj is XPDateTime)
					{
						totalsize += 8;
					}
					else if (obj is string)
					{
						byte[] bytes = Util.stringToBytes((string) obj);
						totalsize += bytes.Length;
					}
				}
			}

			// Sized exactly to totalsize; each Util write call returns the offset just past what
			// it wrote, and that offset feeds the next call.
			byte[] buffer = new byte[totalsize];

			int offset = 0;
			offset = Util.writeInteger(vers_bytes.Length, buffer, offset);
			offset = Util.writeString(vers, buffer, offset);
			offset = Util.writeInteger(eventType_bytes.Length, buffer, offset);
			offset = Util.writeString(eventType, buffer, offset);

			// The count written here is the table size, which matches the number of fields the
			// loop below writes.
			offset = Util.writeInteger(getFields().GetSize(), buffer, offset);
			// write fields
			if (getFields().GetSize() > 0)
			{
				IXPEnumerator keys = getFields().GetKeys();
				while (keys.MoveNext())
				{
					string key = (string)keys.GetCurrent();
					object obj = getField(key);
					// writeField encodes the name, type code, data length and data for one entry
					// and returns the next offset.
					offset = Util.writeField(offset, key, obj, buffer);
				}
			}

			return buffer;
		}

		/// <summary>
		/// Marks the configuration as loaded, so neither lazy path reads the property file
		/// afterwards; console logging is left as it is.
		/// </summary>
		public static void setConfig(bool udpMode, string ipPort, bool isUnicast)
		{
			UT_MODE = udpMode;
			UNICAST_IP = ipPort;
			UNICAST_MODE = isUnicast;

			isConfigLoaded = true;
		}

		/// <summary>
		/// Looks for PROPERTY_FILE first under the 5.0 config directory and then under the 6.0 one;
		/// isConfigLoaded becomes true only when a usable file is read.
		/// </summary>
		private static void loadConfig()
		{
			// setConfig, or an earlier successful load, has already set the values.
			if (isConfigLoaded)
			{
				Logger.log(Logger.DEBUG, "Configuration already set; no need to load");
				return;
			}

			string workingConfigDir = null;
			XPFileProperty prop = null;
			// A failure while checking or opening the 5.0 file is logged as a warning, and the
			// search then falls through to the 6.0 path.
			workingConfigDir = getPortal5ConfigDir();
			if (workingConfigDir != null)
			{
				Logger.log(Logger.DEBUG, "Loading config file: " + workingConfigDir + " " + PROPERTY_FILE);
				try
				{
					if (new XPFile(workingConfigDir + XPFileSystemObject.GetPathSeparator() + PROPERTY_FILE).Exists())
					{
						prop = new XPFileProperty(workingConfigDir, PROPERTY_FILE);
						Logger.log(Logger.DEBUG, "Found XP Property file");

					}
				}
				catch (System.Exception)
				{
					Logger.log(Logger.WARN, "Cannot load config file: " + workingConfigDir + " " + PROPERTY_FILE);
				}
			}
			// The 6.0 path is tried only when no property object came from the 5.0 directory;
			// errors on this path are silently ignored.
			if (prop == null)
			{
				workingConfigDir = getPortal6ConfigDir();
				Logger.log(Logger.DEBUG, "6.0 configuration path = " + workingConfigDir);
				if (workingConfigDir != null)
				{
					try
					{
						if (new XPFile(workingConfigDir + XPFileSystemObject.GetPathSeparator() + PROPERTY_FILE).Exists())
						{
							prop = new XPFileProperty(workingConfigDir, PROPERTY_FILE);
							Logger.log(Logger.DEBUG, "Found XP Property file");
						}
					}
					catch (System.Exception)
					{
					}
				}
			}

			if (prop != null)
			{
				// The file must contain at least one of the three keys, otherwise it is rejected
				// and the defaults remain.
				if (prop.GetProperty(PROP_UT_MODE) == null && prop.GetProperty(PROP_UNICAST_IP) == null && prop.GetProperty(PROP_UNICAST) == null)
				{
					Logger.log(Logger.ERROR, "Failed to load property file.  Please check that it exists and is properly formed");
				}
				else
				{
					string utModeStr = prop.GetProperty(PROP_UT_MODE);
					string consoleLoggingStr = prop.GetProperty(PROP_CONSOLE_LOGGING);
					string unicastModeStr = prop.GetProperty(PROP_UNICAST);

					// Only YES, in any case, turns a switch on; a missing key or any other value
					// leaves it off.
					UT_MODE = (utModeStr != null? XPStringUtility.EqualsIgnoreCase("YES", utModeStr) : false);
					UNICAST_IP = prop.GetProperty(PROP_UNICAST_IP);
					UNICAST_MODE = (unicastModeStr != null? XPStringUtility.EqualsIgnoreCase("YES", unicastModeStr) : false);
					CONSOLE_LOGGING = (consoleLoggingStr != null? XPStringUtility.EqualsIgnoreCase("YES", consoleLoggingStr) : false);

					// A missing UNICAST_IP key falls back to localhost.
					if (UNICAST_IP == null)
					{
						UNICAST_IP = "localhost";
					}

					// Console output from Logger follows the file's setting from here on.
					if (CONSOLE_LOGGING)
					{
						Logger.setConsoleLogging(true);
						Logger.log(Logger.DEBUG, "Console logging enabled");
					}
					else
					{
						Logger.setConsoleLogging(false);
						Logger.log(Logger.DEBUG, "Console logging disabled");
					}

					Logger.log(Logger.INFO, "UT_MODE   : " + (UT_MODE?"true":"false"));
					Logger.log(Logger.INFO, "UNICAST_IP: " + UNICAST_IP);
					Logger.log(Logger.INFO, "UNICAST_MODE: " + (UNICAST_MODE?"true":"false"));
					// Set only on this branch, so a rejected or missing file leaves utSendEvent
					// with nothing to send.
					isConfigLoaded = true;
				}
			}
			else
			{
				// Because callers set isConfigAttempted before calling, this failure is not
				// retried and the defaults stay in force.
				Logger.log(Logger.ERROR, "Failed to load property file through any means.  Using defaults");
			}
		}

		/// <summary>
		/// Returns an existing product config path; if that path does not exist, returns it
		/// prefixed by the product path; if there is no config path, returns the product path plus
		/// settings and config; returns null when neither lookup yields a value.
		/// </summary>
		private static string getPortal5ConfigDir()
		{
			Logger.log(Logger.DEBUG, "getPortal5ConfigDir()");
			string tempDir = null;

			try
			{
				tempDir = ConfigPathResolver.GetProductConfigPath(PORTAL_PRODUCT, PORTAL_VERSION5);
			}
			catch (System.Exception e)
			{
				Logger.log(Logger.WARN, "Exception from GetProductConfigPath = " + e.ToString());
			}

			if (tempDir != null)
			{
				Logger.log(Logger.DEBUG, "Found config path location via 5.0 path 1 at " + tempDir);
				Logger.log(Logger.DEBUG, "Try loading config path: " + tempDir);
				// An existing config path is used as it is.
				if (new XPFile(tempDir).Exists())
				{
					return tempDir;
				}
				else
				{
					try
					{
						// The config path is treated as relative and appended to the product path
						// by plain concatenation, and the result is returned without checking that
						// it exists.
						string pathTemp = ConfigPathResolver.GetProductPath(PORTAL_PRODUCT, PORTAL_VERSION5);
						if (pathTemp != null)
						{
							tempDir = pathTemp + tempDir;
						}
					}
					catch (System.Exception e)
					{
						Logger.log(Logger.WARN, "Exception from GetProductPath() = " + e.ToString());
					}
					return tempDir;
				}
			}
			else
			{
				try
				{
					string dir = ConfigPathResolver.GetProductPath(PORTAL_PRODUCT, PORTAL_VERSION5);
					if (dir != null)
					{
						// For a product path P this gives P, separator, settings, separator,
						// config.
						tempDir = dir + XPFileSystemObject.GetPathSeparator() + "settings" + XPFileSystemObject.GetPathSeparator() + "config";
					}
				}
				catch (System.Exception e)
				{
					Logger.log(Logger.WARN, "Exception from GetProductPath() = " + e.ToString());
				}

				if (tempDir != null)
				{
					Logger.log(Logger.INFO, "Found config path location via 5.0 path 2 at " + tempDir);
					return tempDir;
				}
				else
				{
					Logger.log(Logger.ERROR, "Could not build config path via 5.0 mechanisms");
					// null tells loadConfig to skip the 5.0 attempt.
					return null;
				}
			}
		}

		/// <summary>
		/// Appends ptanalytics and a trailing separator to the open config path; returns null only
		/// when the resolver throws.
		/// </summary>
		private static string getPortal6ConfigDir()
		{
			string tempDir = null;
			try
			{
				string resultPath = ConfigPathResolver.GetOpenConfigPath();
				tempDir = resultPath + "ptanalytics" + XPFileSystemObject.GetPathSeparator();
				Logger.log(Logger.INFO, "Found config path location via 6.0 path at " + tempDir);
			}
			catch (System.Exception)
			{
				Logger.log(Logger.WARN, "Exception in getPortal6ConfigDir()");
			}

			return tempDir;
		}

		/// <summary>
		/// Returns a flag indicating whether the usageTracker is running in
		/// UT_MODE, which specifies that events capture is to be activated.  If
		/// UT_MODE is set to off, the system should ignore any event capture and
		/// continue normal operation.  The Property file is used to load this file.
		/// If the file is not loaded, return false.
		/// </summary>
		/// <returns> 
		/// System.Boolean variable that indicates if the usage tracking mode is being turned on. 
		/// </returns>
		public static bool isUtMode()
		{
			// Only the first call loads; later calls return the cached flag even when the load
			// failed.
			if (!isConfigAttempted && !isConfigLoaded)
			{
				isConfigAttempted = true;
				loadConfig();
			}
			return UT_MODE;
		}

		/// <summary>
		/// Sets up some custom filter logic here.  For the 5.6 release, we will now only report
		/// analytic events that are explicitly declared.   
		/// </summary>
		/// <param name="eventType"> 
		/// String event that marks the type of user event 
		/// </param>
		/// <param name="utSource"> 
		/// The usage tracking source library that produced the event 
		/// </param>
		/// <returns> 
		/// System.Boolean variable that indicates if this event should be propagated to analytics 
		/// service 
		/// </returns>
		protected static bool check2send(string eventType, int utSource)
		{
			// Only portal-sourced events are filtered; for any other source, every type passes.
			if (utSource == UT_SOURCE_PORTAL)
			{
				if (eventType == EVENT_SEARCH)
				{
					return false;
				}

				if (eventType == EVENT_PORTLETUSE)
				{
					return false;
				}

				if (eventType == EVENT_SEARCH_RESULT)
				{
					return false;
				}
			}

			return true;
		}


		/// <summary>
		/// Sends the event to the proper location, which may be some form of remote server or
		/// services, as decided by config file.
		/// </summary>
		/// <param name="evt">
		///  - The UTEvent object containing all the possible fields 
		/// </param>
		public static void utSendEvent(UTEvent evt)
		{
			// Formats the whole event with ToString for the debug log before sending it.
			Logger.log(Logger.DEBUG, "==> Sending event: " + evt.ToString());

			try
			{
				// Shares the single-attempt guard with isUtMode, so whichever runs first makes the
				// only load attempt.
				if (!isConfigAttempted && !isConfigLoaded)
				{
					Logger.log(Logger.DEBUG, "Loading config file for Analytics");
					isConfigAttempted = true;
					loadConfig();
					if (isConfigLoaded)
					{
						Logger.log(Logger.DEBUG, "Configuration file is loaded");
					}
				}

				// External implementations may not have a config file
				if (isConfigLoaded)
				{
					// Sending depends only on isConfigLoaded; UT_MODE is not consulted here.
					byte[] buff = evt.utSerialize();
					PMB.sendEvent(UNICAST_IP, buff, UNICAST_MODE);
				}
			}
			catch (System.Exception e)
			{
				// Failures in loading, serializing or sending are logged and never rethrown to the
				// caller.
				Logger.log(Logger.ERROR, e.ToString());
			}
		}

		// UTEvent static methods that does the reverse.

		public static UTEvent utDeserialize(byte[] byteArr)
		{
			// pos advances through the buffer in the same order that utSerialize writes it.
			int pos = 0;

			// Every read is preceded by a checkRange call, so truncated or malformed input raises
			// ArgumentException instead of an out-of-range read.
			checkRange(byteArr, pos, 4);
			int length_version = Util.readInteger(byteArr, pos);
			pos += 4;

			Logger.log(Logger.DEBUG, "Version Length = " + length_version);

			checkRange(byteArr, pos, length_version);
			string version = Util.readString(byteArr, pos, length_version);
			pos += length_version;

			Logger.log(Logger.DEBUG, "Version = " + version);

			checkRange(byteArr, pos, 4);
			int length_evt_type = Util.readInteger(byteArr, pos);
			pos += 4;

			Logger.log(Logger.DEBUG, "Event Type Length = " + length_evt_type);

			checkRange(byteArr, pos, length_evt_type);
			string evt_type = Util.readString(byteArr, pos, length_evt_type);
			pos += length_evt_type;

			Logger.log(Logger.DEBUG, "Event Type = " + evt_type);

			checkRange(byteArr, pos, 4);
			int num_fields = Util.readInteger(byteArr, pos);
			pos += 4;

			// Every field takes at least 12 bytes (name length, field type, data length)
			if (num_fields < 0 || num_fields > (byteArr.Length - pos) / 12)
			{
				// Example: with 30 bytes left, at most 30 / 12 = 2 fields fit, so a count of 3
				// throws.
				throw new System.ArgumentException("Invalid field count in event data: " + num_fields);
			}

			UTEvent tmpEvt;
			// Any type string without a dedicated subclass becomes a CustomEvent that keeps that
			// string.
			if (evt_type.Equals(EVENT_LOGIN))
			{
				tmpEvt = new LoginEvent();
			}
			else if (evt_type.Equals(EVENT_LOGOFF))
			{
				tmpEvt = new LogoffEvent();
			}
			else if (evt_type.Equals(EVENT_DOCVIEW))
			{
				tmpEvt = new DocViewEvent();
			}
			else if (evt_type.Equals(EVENT_PAGEVIEW))
			{
				tmpEvt = new PageViewEvent();
			}
			else if (evt_type.Equals(EVENT_SEARCH))
			{
				tmpEvt = new SearchEvent();
			}
			else if (evt_type.Equals(EVENT_PORTLETUSE))
			{
				tmpEvt = new PortletUseEvent();
			}
			else if (evt_type.Equals(EVENT_PORTLETVIEW))
			{
				tmpEvt = new PortletViewEvent();
			}
			else if (evt_type.Equals(EVENT_SEARCH_RESULT))
			{
				tmpEvt = new SearchResultEvent();
			}
			else if (evt_type.Equals(EVENT_DIRVIEW))
			{
				tmpEvt = new DirViewEvent();
			}
			else
			{
				tmpEvt = new CustomEvent(evt_type);
			}
			// Stores the version as a string field, which getVersion cannot read back as an
			// integer.
			tmpEvt.setVersion(version);

			for (int x = 0; x < num_fields; x++)
			{
				// Each call returns the offset just past the field it read; any bytes after the
				// last field are ignored.
				pos = readField(pos, byteArr, tmpEvt);
			}

			return tmpEvt;
		}

		/// <summary>
		/// Reads one field laid out as name length, name, type code, data length and data, stores
		/// it on evt, and returns the offset after it.
		/// </summary>
		private static int readField(int offset, byte[] buffer, UTEvent evt)
		{
			checkRange(buffer, offset, 4);
			int keyLength = Util.readInteger(buffer, offset);
			offset += 4;
			checkRange(buffer, offset, keyLength);
			string keyName = Util.readString(buffer, offset, keyLength);
			offset += keyLength;
			// One check covers both 4-byte integers that follow.
			checkRange(buffer, offset, 8);
			int fieldType = Util.readInteger(buffer, offset);
			offset += 4;
			int dataLength = Util.readInteger(buffer, offset);
			offset += 4;

			checkRange(buffer, offset, dataLength);
			// Util.readObject decodes the data according to the type code; when it returns null,
			// the bytes are still skipped but no field is stored.
			object dataobj = Util.readObject(buffer, offset, dataLength, fieldType);
			offset += dataLength;
			if (dataobj != null)
			{
				evt.setField(keyName, dataobj);
			}
			return offset;
		}

		private static void checkRange(byte[] buffer, int offset, int length)
		{
			// Comparing against buffer.Length - offset avoids the int overflow that offset +
			// length could cause; for example, offset 10 and length 4 in a 12-byte buffer gives 4
			// > 2, which throws.
			if (buffer == null || offset < 0 || length < 0 || offset > buffer.Length || length > buffer.Length - offset)
			{
				throw new System.ArgumentException("Event data is truncated or malformed at offset " + offset);
			}
		}

		// Returns a string representation of the event
		public override string ToString()
		{
			// One line for the type, one for the version, then one key: value line per field in
			// the table's enumeration order, with NULL for null values.
			XPStringBuilder buff = new XPStringBuilder();

			buff.Append("EVENT_TYPE: ");
			buff.Append(getEventType());
			buff.Append("\n");

			buff.Append("VERSION: ");
			buff.Append(getVersion());
			buff.Append("\n");

			if (getFields().GetSize() > 0)
			{
				IXPEnumerator keys = getFields().GetKeys();
				while (keys.MoveNext())
				{
					string key = (string)keys.GetCurrent();
					object val = getField(key);
					buff.Append(key);
					buff.Append(": ");
					if (val != null)
					{
						buff.Append(val);
					}
					else
					{
						buff.Append("NULL");
					}
					buff.Append("\n");
				}
			}

			return buff.ToString();
		}

		/// <summary>
		/// Maps the argument, not this event's own source, and returns Unknown for any unrecognized
		/// code.
		/// </summary>
		public virtual string getEventSourceName(int eventSource)
		{
			string name = "";
			switch (eventSource)
			{
				case UT_SOURCE_PORTAL:
					name = "Portal";
					break;
				case UT_SOURCE_SERVLET_FILTER:
					name = "ServletFilter";
					break;
				case UT_SOURCE_HTTP_MODULE:
					name = "HttpModule";
					break;
				case UT_SOURCE_PEI:
					name = "PEI";
					break;
				default:
					name = "Unknown";
					break;
			}
			return name;
		}

		public virtual long getTimestamp()
		{
			// Returns -1 when no timestamp is stored.
			return getNonNullLongValue((long?) fields.GetElement(FIELD_TIMESTAMP));
		}

		public virtual int getUserId()
		{
			return getNonNullIntegerValue((int?) fields.GetElement(FIELD_USERID));
		}

		public virtual void setTimestamp(long l)
		{
			fields.PutElement(FIELD_TIMESTAMP, l);
		}

		public virtual void setUserId(int i)
		{
			fields.PutElement(FIELD_USERID, i);
		}

		public virtual string getEventType()
		{
			return eventType;
		}

		public virtual void setEventType(string type)
		{
			eventType = type;
		}

		public virtual bool isGwPage()
		{
			// Each flag accessor reads and rewrites the whole FIELD_FLAGS integer; for example,
			// setBestBets(true) on 1 gives 17, and setBestBets(false) then gives 17 & ~16 = 1.
			int flags = getFlags();
			return ((flags & GW_PAGE_BIT) == GW_PAGE_BIT);
		}

		public virtual void setGwPage(bool bGwPage)
		{
			int flags = getFlags();
			if (bGwPage)
			{
				flags |= GW_PAGE_BIT;
			}
			else
			{
				flags &= ~GW_PAGE_BIT;
			}
			// save updated flag value
			setFlags(flags);
		}

		public virtual bool isErrPage()
		{
			int flags = getFlags();
			return ((flags & ERR_PAGE_BIT) == ERR_PAGE_BIT);
		}

		public virtual void setErrPage(bool bErrPage)
		{
			int flags = getFlags();
			if (bErrPage)
			{
				flags |= ERR_PAGE_BIT;
			}
			else
			{
				flags &= ~ERR_PAGE_BIT;
			}
			// save updated flag value
			setFlags(flags);
		}

		public virtual bool isCollabDoc()
		{
			int flags = getFlags();
			return ((flags & COLLAB_DOC_BIT) == COLLAB_DOC_BIT);
		}

		public virtual void setCollabDoc(bool bCollabDoc)
		{
			int flags = getFlags();
			if (bCollabDoc)
			{
				flags |= COLLAB_DOC_BIT;
			}
			else
			{
				flags &= ~COLLAB_DOC_BIT;
			}
			// save updated flag value
			setFlags(flags);
		}

		public virtual bool isSpellCorrect()
		{
			int flags = getFlags();
			return ((flags & SPELL_CORRECT_BIT) == SPELL_CORRECT_BIT);
		}

		public virtual void setSpellCorrect(bool bSpellCorrect)
		{
			int flags = getFlags();
			if (bSpellCorrect)
			{
				flags |= SPELL_CORRECT_BIT;
			}
			else
			{
				flags &= ~SPELL_CORRECT_BIT;
			}
			// save updated flag value
			setFlags(flags);
		}

		public virtual bool isBestBets()
		{
			int flags = getFlags();
			return ((flags & BEST_BETS_BIT) == BEST_BETS_BIT);
		}

		public virtual void setBestBets(bool bBestBets)
		{
			int flags = getFlags();
			if (bBestBets)
			{
				flags |= BEST_BETS_BIT;
			}
			else
			{
				flags &= ~BEST_BETS_BIT;
			}
			// save updated flag value
			setFlags(flags);
		}

		public virtual int getFlags()
		{
			int iFlags = 0;
			try
			{
				// A missing or non-integer flags field is caught and treated as 0.
				iFlags = ((int?) fields.GetElement(FIELD_FLAGS)).Value;
			}
			catch (System.Exception)
			{
			}
			return iFlags;
		}

		public virtual void setFlags(int flags)
		{
			fields.PutElement(FIELD_FLAGS, flags);
		}

		public virtual int getEventSource()
		{
			int eventSource = UT_SOURCE_PORTAL;
			try
			{
				// A missing or non-integer source falls back to UT_SOURCE_PORTAL.
				eventSource = ((int?) fields.GetElement(FIELD_EVENTSOURCE)).Value;
			}
			catch (System.Exception)
			{
			}
			return eventSource;
		}

		public virtual void setEventSource(int eventSource)
		{
			fields.PutElement(FIELD_EVENTSOURCE, eventSource);
		}

		public virtual int getVersion()
		{
			int version = SERIALIZER_VERSION;
			try
			{
				// A missing version, or one stored as a string by setVersion(string), falls back
				// to SERIALIZER_VERSION.
				version = ((int?) fields.GetElement(FIELD_VERSION)).Value;
			}
			catch (System.Exception)
			{
			}
			return version;
		}

		public virtual void setVersion(int version)
		{
			fields.PutElement(FIELD_VERSION, version);
		}

		public virtual void setVersion(string version)
		{
			// Used by utDeserialize to keep the version text exactly as it was read.
			fields.PutElement(FIELD_VERSION, version);
		}

		public virtual string getBrowser()
		{
			// String getters return an empty string when the field is missing; setters ignore
			// null.
			return getNonNullStringValue((string) fields.GetElement(FIELD_BROWSER));
		}

		public virtual void setBrowser(string str)
		{
			if (str != null)
			{
				fields.PutElement(FIELD_BROWSER, str);
			}
		}

		public virtual string getClientAddress()
		{
			return getNonNullStringValue((string) fields.GetElement(FIELD_CLIENTADDRESS));
		}

		public virtual void setClientAddress(string str)
		{
			if (str != null)
			{
				fields.PutElement(FIELD_CLIENTADDRESS, str);
			}
		}

		public virtual int getCommunityId()
		{
			return getNonNullIntegerValue((int?) fields.GetElement(FIELD_COMMUNITYID));
		}

		public virtual void setCommunityId(int i)
		{
			fields.PutElement(FIELD_COMMUNITYID, i);
		}

		public virtual int getPageId()
		{
			return getNonNullIntegerValue((int?) fields.GetElement(FIELD_PAGEID));
		}

		public virtual void setPageId(int id)
		{
			fields.PutElement(FIELD_PAGEID, id);
		}

		public virtual int getPortletId()
		{
			return getNonNullIntegerValue((int?) fields.GetElement(FIELD_PORTLETID));
		}

		public virtual void setPortletId(int id)
		{
			fields.PutElement(FIELD_PORTLETID, id);
		}

		public virtual string getReferrer()
		{
			return getNonNullStringValue((string) fields.GetElement(FIELD_REFERER));
		}

		public virtual void setReferer(string str)
		{
			if (str != null)
			{
				fields.PutElement(FIELD_REFERER, str);
			}
		}

		public virtual int getResponseTime()
		{
			return getNonNullIntegerValue((int?) fields.GetElement(FIELD_RESPONSETIME));
		}

		public virtual void setResponseTime(int id)
		{
			fields.PutElement(FIELD_RESPONSETIME, id);
		}

		public virtual string getUrl()
		{
			// Unlike the other string getters, this returns null when no URL is stored.
			return (string) fields.GetElement(FIELD_URL);
		}

		public virtual void setUrl(string url)
		{
			fields.PutElement(FIELD_URL, url);
		}

		// Event specific setters and getters

		// Good for DocView
		public virtual int getDocId()
		{
			// Returns -1 when no document id is stored, as every integer getter here does.
			return getNonNullIntegerValue((int?) fields.GetElement("PROPERTY_DOCID"));
		}

		public virtual void setDocId(int id)
		{
			fields.PutElement("PROPERTY_DOCID", id);
		}

		public virtual string getQueryId()
		{
			// An empty string when missing; setQueryId stores its argument without the null check
			// that the other string setters apply.
			return getNonNullStringValue((string) fields.GetElement("PROPERTY_QUERYID"));
		}

		public virtual void setQueryId(string str)
		{
			fields.PutElement("PROPERTY_QUERYID", str);
		}

		// Good for Portlet Use
		// Portlet id taken from setPortletId()

		// Good for Portlet View
		// Portlet id taken from setPortletId()

			// Good for Search
			// total matches
		public virtual int getSearchRank()
		{
			// The event-specific keys are literal strings, and they become field names in the
			// serialized bytes.
			return getNonNullIntegerValue((int?) fields.GetElement("PROPERTY_SEARCHRANK"));
		}

		public virtual void setSearchRank(int searchRank)
		{
			fields.PutElement("PROPERTY_SEARCHRANK", searchRank);
		}

		public virtual string getSearchString()
		{
			return getNonNullStringValue((string) fields.GetElement("PROPERTY_SEARCHSTRING"));
		}

		public virtual void setSearchString(string str)
		{
			// A null argument stores an empty string, and a value longer than 256 characters is
			// cut to its first 256, so a 300-character query keeps 256.
			string searchStrTemp = "";
			if (str != null)
			{
				if (str.Length > 256)
				{
					searchStrTemp = XPStringUtility.Substring(str, 0, 256);
				}
				else
				{
					searchStrTemp = str;
				}
			}
			fields.PutElement("PROPERTY_SEARCHSTRING", searchStrTemp);
		}

		// good for Search Result
		public virtual int getEndRange()
		{
			return getNonNullIntegerValue((int?) fields.GetElement("PROPERTY_ENDRANGE"));
		}

		public virtual void setEndRange(int endRange)
		{
			fields.PutElement("PROPERTY_ENDRANGE", endRange);
		}

		public virtual int getStartRange()
		{
			return getNonNullIntegerValue((int?) fields.GetElement("PROPERTY_STARTRANGE"));
		}

		public virtual void setStartRange(int startRange)
		{
			fields.PutElement("PROPERTY_STARTRANGE", startRange);
		}

		public virtual int getTotalMatches()
		{
			return getNonNullIntegerValue((int?) fields.GetElement("PROPERTY_TOTALMATCHES"));
		}

		public virtual void setTotalMatches(int totalMatches)
		{
			fields.PutElement("PROPERTY_TOTALMATCHES", totalMatches);
		}

		public virtual string getCategoryFilter()
		{
			return getNonNullStringValue((string) fields.GetElement("PROPERTY_CATEGORYFILTER"));
		}

		public virtual void setCategoryFilter(string categoryFilter)
		{
			fields.PutElement("PROPERTY_CATEGORYFILTER", categoryFilter);
		}

		public virtual XPHashtable getFields()
		{
			// Returns the live table itself, so any change made through it is serialized with the
			// event.
			return fields;
		}

		public virtual object getField(string name)
		{
			return fields.GetElement(name);
		}

		/// <summary>
		/// readField uses this overload to store a decoded value of any type; a null value is
		/// ignored.
		/// </summary>
		protected virtual void setField(string name, object obj)
		{
			if (obj != null)
			{
				fields.PutElement(name, obj);
			}
		}

		/// <summary>
		/// Overload resolution picks these typed setters for int, long, string and XPDateTime
		/// arguments; null strings and dates are ignored.
		/// </summary>
		public virtual void setField(string name, int obj)
		{
			fields.PutElement(name, obj);

		}
		public virtual void setField(string name, long obj)
		{
			fields.PutElement(name, obj);

		}
		public virtual void setField(string name, string obj)
		{
			if (obj != null)
			{
				fields.PutElement(name, obj);
			}
		}
		public virtual void setField(string name, XPDateTime obj)
		{
			if (obj != null)
			{
				fields.PutElement(name, obj);
			}
		}

		protected virtual long getNonNullLongValue(long? lValue)
		{
			// Integer and long getters return -1 when the value is null, because the .Value access
			// throws and the exception is caught.
			long value = -1;
			try
			{
				value = lValue.Value;
			}
			catch (System.Exception)
			{

			}
			return value;
		}
		protected virtual int getNonNullIntegerValue(int? iValue)
		{
			int value = -1;
			try
			{
				value = iValue.Value;
			}
			catch (System.Exception)
			{
			}
			return value;
		}
		protected virtual string getNonNullStringValue(string value)
		{
			if (value == null)
			{
				// Missing strings become empty strings.
				return "";
			}
			return value;
		}

		public static void Main(string[] args)
		{
			// Triggers the single configuration load first, then serializes each of five event
			// types and reads the bytes back; checkRange throws if the layout does not match.
			isUtMode();
			UTEvent evt = new LoginEvent();
			evt.setEventSource(UT_SOURCE_PEI);
			evt.setUserId(1);
			evt.setClientAddress("address");
			byte[] buffer = evt.utSerialize();
			utDeserialize(buffer);

			evt = new PortletUseEvent();
			evt.setEventSource(UT_SOURCE_PEI);
			evt.setUserId(1);
			evt.setClientAddress("address");
			buffer = evt.utSerialize();
			utDeserialize(buffer);

			evt = new PageViewEvent();
			evt.setEventSource(UT_SOURCE_PEI);
			evt.setUserId(1);
			evt.setClientAddress("address");
			buffer = evt.utSerialize();
			utDeserialize(buffer);

			evt = new SearchEvent();
			evt.setEventSource(UT_SOURCE_PEI);
			evt.setUserId(1);
			evt.setClientAddress("address");
			evt.setBestBets(true);
			((SearchEvent) evt).setSearchString("sample query");
			buffer = evt.utSerialize();
			utDeserialize(buffer);

			evt = new DocViewEvent();
			evt.setEventSource(UT_SOURCE_PEI);
			evt.setCollabDoc(false);
			evt.setUserId(1);
			((DocViewEvent) evt).setDocId(1);
			((DocViewEvent) evt).setQueryId("234897s89e*&*(@&#@!!jkhsajkdfhi*8111");
			buffer = evt.utSerialize();
			utDeserialize(buffer);
		}
	}

}
