/*
 * Models a usage-tracking event as an uppercased type name plus a table of named field values. It
 * turns the event into a length-prefixed byte array and back, and hands it to EventSender for
 * delivery. Static state shared by every instance records whether configuration was attempted or
 * loaded, and holds the UT_MODE and console-logging flags. The first sendEvent or isUtMode call
 * loads configuration from the resolved config directory unless setConfig already ran; setConfig
 * then passes the settings to EventSender.initialize. EventSender.sendEvent calls serialize, while
 * deserialize and readField rebuild an event, including nested table values that serialize
 * flattened into NAME||KEY fields.
 */
using System;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.analytics.openusage.impl
{
/**
 * <p>Implementation class for an openusage Analytics event.  This class contains
 * configuration data as well as the event itself.  Configuration is only loaded when
 * the first event is dispatched. If a configuration file is not found the default UT_MODE 
 * will be used.</p>
 */

public class ASEventImpl : IASEvent {
    /// <summary>
    /// Set by init on every new event, so it is written both into the header and as the
    /// PROPERTY_VERSION field. deserialize replaces it with the version read from the bytes.
    /// </summary>
    private const String SERIALIZER_VERSION = "3.0.XXXX";
    public const String PORTAL_PRODUCT = "portal";
    public const String PORTAL_VERSION5 = "5.0";
    public const String PORTAL_VERSION6 = "6.0";
    public const String PROPERTY_FILE = "PortalAnalyticsConfig.xml";
    public const int AS_SOURCE_UNDEFINED = -1;
    public const int AS_SOURCE_PORTAL = 0;
    public const int AS_SOURCE_SERVLET_FILTER = 1;
    public const int AS_SOURCE_HTTP_MODULE = 2;
    public const int AS_SOURCE_PEI = 3;
    
    public const String HEADER_REFERER = "referer";
    public const String HEADER_USERAGENT = "user-agent";
    
    public const String FILTER_GUEST_ID = "2";
    
    /// <summary>
    /// Each flag is a distinct power of two, so flags combine with | and are tested with &amp;. For
    /// example, GW_PAGE_BIT | COLLAB_DOC_BIT = 5.
    /// </summary>
    public const int GW_PAGE_BIT = 1;
    public const int ERR_PAGE_BIT = 2;
    public const int COLLAB_DOC_BIT = 4;    
    public const int SPELL_CORRECT_BIT = 8;
    public const int BEST_BETS_BIT = 16;
    
    // Used by this to package the event for transport
    public const String PROPERTY_TIMESTAMP = "PROPERTY_TIMESTAMP";
    /// <summary>
    /// This is the key under which setVersion stores the version inside fields, so the version also
    /// travels as an ordinary field besides the header.
    /// </summary>
    public const String PROPERTY_VERSION = "PROPERTY_VERSION";
    
    // Analytics configuration properties
    public const String PROP_UT_MODE = "UT_MODE";
    /// <summary>
    /// These keys are read from the configuration. loadConfig rejects a file in which UT_MODE,
    /// UNICAST_IP and UNICAST_MODE are all absent, whatever else it sets.
    /// </summary>
    public const String PROP_UNICAST = "UNICAST_MODE";
    public const String PROP_UNICAST_IP = "UNICAST_IP";
    public const String PROP_UNICAST_PORT = "UNICAST_PORT";
    public const String PROP_LOGGING_LEVEL = "LOGGING_LEVEL";
    public const String PROP_CONSOLE_LOGGING = "CONSOLE_LOGGING";
    public const String PROP_CLUSTER_NAME = "CLUSTER_NAME";
    public const String PROP_CLUSTER_TIMEOUT_PERIOD = "CLUSTER_TIMEOUT_PERIOD";
    public const String PROP_CLUSTER_LISTEN_PORT = "CLUSTER_LISTENING_PORT";
    /// <summary>
    /// These are the pieces of a cluster broadcast that ClusterBroadcastListener parses, as in
    /// "broadcast: cluster=web address=host1". The leading spaces in the two parameter prefixes are
    /// part of the match.
    /// </summary>
    public const String BROADCAST_BEGIN = "broadcast:";
    public const String BROADCAST_CLUSTER_BEGIN = " cluster=";
    public const String BROADCAST_ADDRESS_BEGIN = " address=";
    public const String BROADCAST_REQUEST_BEGIN = "broadcastRequest:";
    /// <summary>
    /// EventSender.initialize looks for these prefixes when the unicast IP starts with "cluster",
    /// as in "cluster|name=web|timeoutPeriod=60000|listeningPort=9000". Each value ends at the next
    /// | or at the end of the text.
    /// </summary>
    public const String CLUSTER_CONFIG_BEGIN = "cluster";
    public const String CLUSTER_NAME_PARAM_BEGIN = "name=";
    public const String CLUSTER_TIMEOUT_PARAM_BEGIN = "timeoutPeriod=";
    public const String CLUSTER_LISTENPORT_PARAM_BEGIN = "listeningPort=";
    public const String CLUSTER_PARAM_DELIMITER = "|";
    public const String PMB_APPNAME = "UsageTracking";
    public const String PMB_BROADCAST_GROUP = "broadcast";
    public const String PMB_GROUP = "openusage";
    public const String PMB_APP_GROUP_SEPARATOR = "@";
    public const String PMB_MSGTYPE ="BYTEARR";
    
    // Used for setting unicast address through listeners.conf file
    public const String PMB_PORT_PREFIX = "|port=";
    
    //Property types
    public const int PROPERTY_TYPE_INTEGER =1;
    public const int PROPERTY_TYPE_LONG =2;
    public const int PROPERTY_TYPE_STRING =3;
    public const int PROPERTY_TYPE_DATE =4;
    public const int PROPERTY_TYPE_FLOAT =5;
    public const int PROPERTY_TYPE_DOUBLE =6;
    public const int PROPERTY_TYPE_BOOLEAN =7;

    /// <summary>
    /// serialize uses this to join a nested table's field name and inner key, so field PAGE with
    /// inner key id becomes PAGE||id. readField splits on the first occurrence.
    /// </summary>
    public const String MULTI_PROPERTY_DELIMITER = "||";
   
    /// <summary>
    /// These flags are static, so configuration state is shared by all instances. isConfigAttempted
    /// stops repeated file lookups after the first try even if it failed, and only setConfig sets
    /// isConfigLoaded.
    /// </summary>
    private static bool isConfigLoaded = false;
    private static bool isConfigAttempted = false; 
    /// <summary>
    /// Both stay false unless the configuration sets them to YES, compared case-insensitively.
    /// </summary>
    private static bool UT_MODE = false;
    private static bool CONSOLE_LOGGING = false;
    
    protected String eventType = null;
    
    /// <summary>
    /// Field values keyed by name. setValue uppercases names, while setVersion and setTimestamp
    /// write their uppercase constant keys directly.
    /// </summary>
    protected XPHashtable fields = new XPHashtable() ;

    /// <summary>
    /// This form leaves eventType null and adds no version field. loadConfig uses it only to reach
    /// setConfig.
    /// </summary>
    public ASEventImpl() {}
    public ASEventImpl(String eventName) {
        init(eventName);
    }
    
    /////// Unique to this class --> NOT part of IASEvent interface ///////
    
    /**
     * Initializes the event with the specified name.
     *
     * @param eventName - the event name
     */
    
    public virtual void init(String eventName) {
        // Uppercasing makes "event_login" and "EVENT_LOGIN" the same type.
        setEventType(XPStringUtility.ToUpperCase(eventName));
        setVersion(SERIALIZER_VERSION);
    }
    
    /**
     * Serializes the event into a byte[] array and packages it for transport.
     *
     * The serialized format is:
     *
     * <VERSION LENGTH><VERSION><EVENT_LENGTH><EVENT><# of FIELDS><BEGIN WRITING FIELDS...>
     *
     * <FIELD_NAME LENGTH><FIELD_NAME><FIELD_LENGTH><FIELD><FIELD_TYPE>
     *
     * @return byte[]
     */
     
    public virtual byte[] serialize() {
        
        // The event type and version are written as header strings. Because the version is also in
        // fields, it is written a second time as a field.
        String eventType = getEventType();
        byte[] eventBytes = Util.stringToBytes(eventType);
        
        String version = getVersion();
        byte[] versionBytes = Util.stringToBytes(version);
        
        // Calculate size of new array
        int bufferSize =4+versionBytes.Length
                        +4+eventBytes.Length
                        +4;
        
        // First convert any multi values to properties with the structure:
        // FIELD_NAME + "||" + KEY_NAME
        if (getFields().GetSize() > 0) {
            // Flattened entries and the keys to remove are collected in separate tables and
            // applied after the loop, so fields is not changed while its keys are being
            // enumerated.
            XPHashtable copy = new XPHashtable();
            XPHashtable removal = new XPHashtable();
                        
            IXPEnumerator i = getFields().GetKeys();
            while(i.MoveNext()) {
                String key = (String) i.GetCurrent();
                Object obj = getFields().GetElement(key);
                
                // A nested table becomes one field per inner key: PAGE => {id: 5, name: x} yields
                // PAGE||id and PAGE||name, each sized on its own. Inner keys keep their case.
                if (obj is XPHashtable) {
                    removal.PutElement(key, obj);
                    
                    IXPEnumerator multikeys = ((XPHashtable) obj).GetKeys();
                    while (multikeys.MoveNext()) {
                        String multikey = (String) multikeys.GetCurrent();
                        Object multival = ((XPHashtable) obj).GetElement(multikey);
                        
                        // Properties having join keys will be included in the
                        // new hashtable and added to the available fields
                        // at the end of this loop
                        String newkey = key + MULTI_PROPERTY_DELIMITER + multikey;
                        bufferSize += Util.getFieldSize(newkey, multival);
                        copy.PutElement(newkey, multival);
                    }
                } else {
                    // The array is allocated once at this total, so the sizes from
                    // Util.getFieldSize have to cover everything Util.writeField writes below.
                    bufferSize += Util.getFieldSize(key, obj);
                }
            }
            
            // Remove old multi-pair dimensions..
            IXPEnumerator removalkeys = removal.GetKeys();
            // After this step serialize has changed the event itself: the nested tables are gone
            // from fields and the flattened entries replace them. A later serialize finds nothing
            // left to flatten, and ToString shows the flattened names.
            while (removalkeys.MoveNext()) {
                String removalkey = (String) removalkeys.GetCurrent();
                getFields().RemoveElement(removalkey);
            }
            
            // ..and merge in replacements back into the fields
            IXPEnumerator copykeys = copy.GetKeys();
            while (copykeys.MoveNext()) {
                String copykey = (String) copykeys.GetCurrent();
                Object copyval = copy.GetElement(copykey);
                getFields().PutElement(copykey, copyval);
            }       
        }
        
        // Create new byte array
        byte[] buffer = new byte[bufferSize];
        // Each Util write returns the offset just past what it wrote, so the writes must stay in
        // this order: version, event type, field count, then fields.
        int offset = 0;
        
        // Write version
        offset = Util.writeInteger(versionBytes.Length, buffer, offset);
        offset = Util.writeString(version, buffer, offset);
        
        // Write event type
        offset = Util.writeInteger(eventBytes.Length, buffer, offset);
        offset = Util.writeString(eventType, buffer, offset);
        
        // write # of fields in this event
        offset = Util.writeInteger(getFields().GetSize(), buffer, offset);
        
        // The count written above is taken after flattening, so it matches the number of fields
        // this loop writes. For the Main example it is 4: the three set values plus
        // PROPERTY_VERSION.
        if(getFields().GetSize() > 0) {
            IXPEnumerator i = getFields().GetKeys();
            while(i.MoveNext()) {
                String key = (String) i.GetCurrent();
                Object obj = getFields().GetElement(key);
                offset = Util.writeField(offset, key, obj, buffer);
            }
        }
        
        if(Logger.isDebugEnabled()) {
            Logger.log(Logger.DEBUG, "Serialized event --> length: " + buffer.Length + " bytes: " + Util.getBytes(buffer));
        }
    
        return buffer;
    }

    /// <summary>
    /// Applies a settings table to the shared static state and always ends by initializing
    /// EventSender and marking the configuration loaded, even when the table holds no sending
    /// settings. A null table changes nothing.
    /// </summary>
    public virtual void setConfig(XPHashtable properties) {
        if (properties == null) {
            Logger.log(Logger.ERROR, "Failed to load config properties.  properties is null.");
            return;
        }
        
        String utMode = (String) properties.GetElement(PROP_UT_MODE);
        // UT_MODE changes only when the key is present, so a table without it keeps the previous
        // value. Any value other than YES, in any case, turns it off.
        if(utMode != null) {
            UT_MODE = (utMode != null && XPStringUtility.EqualsIgnoreCase("YES", utMode));
        }
    
        String consoleLogging = (String) properties.GetElement(PROP_CONSOLE_LOGGING);
        // Logger.setConsoleLogging replaces the logger instance each time it runs.
        // EventSender.initialize sets it again from CONSOLE_LOGGING.
        if(consoleLogging != null) {
            CONSOLE_LOGGING = (consoleLogging != null && XPStringUtility.EqualsIgnoreCase("YES", consoleLogging));
            if (CONSOLE_LOGGING) {
                Logger.setConsoleLogging(true);
                if(Logger.isDebugEnabled()) {
                    Logger.log(Logger.DEBUG, "Console logging enabled");
                }
            } else {
                Logger.setConsoleLogging(false);
                if(Logger.isDebugEnabled()) {
                    Logger.log(Logger.DEBUG, "Console logging disabled");
                }
            }
        }
        
        String loggingLevel = (String) properties.GetElement(PROP_LOGGING_LEVEL);
        // The level text is parsed as an integer to match Logger's 1, 2, 4 and 8. Only 1 changes
        // what Logger.isDebugEnabled reports.
        if(loggingLevel != null) {
            Logger.setLoggingLevel(new XPBigInteger(loggingLevel).IntValue());
        }
        
        
        String unicastSet = (String) properties.GetElement(PROP_UNICAST);
        String unicastIP = (String) properties.GetElement(PROP_UNICAST_IP);
        String unicastPort = (String) properties.GetElement(PROP_UNICAST_PORT);
        
        String clusterName = (String) properties.GetElement(PROP_CLUSTER_NAME);
        String clusterPort = (String) properties.GetElement(PROP_CLUSTER_LISTEN_PORT);
        String clusterTimeout = (String) properties.GetElement(PROP_CLUSTER_TIMEOUT_PERIOD);
        
        // Unicast mode needs UNICAST_MODE set to YES. Otherwise EventSender skips the IP, port and
        // cluster settings and targets the multicast address *.
        bool isUnicast =(unicastSet != null && XPStringUtility.EqualsIgnoreCase("YES", unicastSet));
        
        initializeEventSender(unicastIP, unicastPort, isUnicast, CONSOLE_LOGGING, clusterName, clusterPort,clusterTimeout);
        isConfigLoaded = true;
    }
    
    /// <summary>
    /// A file property is built only when both parts are given. If either is null, loadConfig falls
    /// back to the standard config directory.
    /// </summary>
    public virtual void setConfig(String fileLocation, String fileName) {
        XPFileProperty configFile = null;
        if (fileLocation != null && fileName != null)
            configFile = new XPFileProperty(fileLocation, fileName);
    
        loadConfig(configFile);
    }

    
    public static void loadConfig() {
        loadConfig((XPFileProperty)null);
    }

    
    /// <summary>
    /// Resolves the configuration source, checks that it carries at least one key setting, copies
    /// the nine known keys into a table and applies it. On failure it logs and returns, leaving
    /// defaults and isConfigLoaded unchanged.
    /// </summary>
    private static void loadConfig(XPFileProperty propertyFile) {
        if(propertyFile == null) {
            // Check the portal 6.0 configuration directory
            String config60dir = getPortal6ConfigDir();
            if(Logger.isDebugEnabled()) {
                Logger.log(Logger.DEBUG, "6.0 configuration path = " + config60dir);
            }
            if(config60dir != null) {
                // Any exception while checking for the file is ignored. That leaves propertyFile
                // null and leads to the defaults message below.
                try {
                    XPFile F = new XPFile(config60dir +XPFileSystemObject.GetPathSeparator() + PROPERTY_FILE);
                    if (F.Exists()) {
                        propertyFile = new XPFileProperty(config60dir,
                                            PROPERTY_FILE);
                    }
                } catch(Exception) {
        
                }
            }
        }  
        if(propertyFile == null) {
            Logger.log(Logger.ERROR, "Failed to load property file through any means.  Using defaults");
            return;
        }

        // A file with none of UT_MODE, UNICAST_IP and UNICAST_MODE is treated as missing or
        // malformed, even if it sets other keys.
        if((propertyFile.GetProperty(PROP_UT_MODE) == null)&&
          (propertyFile.GetProperty(PROP_UNICAST_IP)==null)&&
          (propertyFile.GetProperty(PROP_UNICAST)==null)) {
            Logger.log(Logger.ERROR, "Failed to load property file.  Please check that it exists and is properly formed");
            return;
        }
        
        XPHashtable props = new XPHashtable();
        
        props.PutElement(PROP_UT_MODE, propertyFile.GetProperty(PROP_UT_MODE));
        props.PutElement(PROP_UNICAST_IP,
                                propertyFile.GetProperty(PROP_UNICAST_IP));
        props.PutElement(PROP_UNICAST_PORT,
                                propertyFile.GetProperty(PROP_UNICAST_PORT));
        props.PutElement(PROP_LOGGING_LEVEL,
                                propertyFile.GetProperty(PROP_LOGGING_LEVEL));
        props.PutElement(PROP_CONSOLE_LOGGING,
                                propertyFile.GetProperty(PROP_CONSOLE_LOGGING));
        props.PutElement(PROP_UNICAST,
                                propertyFile.GetProperty(PROP_UNICAST));
        props.PutElement(PROP_CLUSTER_NAME,
                                propertyFile.GetProperty(PROP_CLUSTER_NAME));
        props.PutElement(PROP_CLUSTER_TIMEOUT_PERIOD,
                                propertyFile.GetProperty(PROP_CLUSTER_TIMEOUT_PERIOD)); 
        props.PutElement(PROP_CLUSTER_LISTEN_PORT,
                                propertyFile.GetProperty(PROP_CLUSTER_LISTEN_PORT)); 
        
        // setConfig is an instance method but touches only static state, so a throwaway instance
        // is enough to apply the settings.
        new ASEventImpl().setConfig(props);
    }

    /**
     * Resolves the Portal 6.0 Analytics configuration directory.
     * 
     * @return      Portal 6.0 Analytics configuration path
     */
     
    private static String getPortal6ConfigDir() {
        // Returns the resolved config path with ptanalytics and a separator appended. It returns
        // null when resolving throws, which makes loadConfig skip the file check.
        String lookup = null;
        try {
            String ohlPath = xpshared.config.ConfigPathResolver.GetOpenConfigPath();
            //This is the path for Portal 6.0 and above versions.  
            lookup = ohlPath + "ptanalytics"+ XPFileSystemObject.GetPathSeparator() ;
            Logger.log(Logger.INFO, "Found config path location via 6.0 path at " + lookup);
        } catch(Exception) {
            Logger.log(Logger.WARN, "Exception in getPortal6ConfigDir()");
        }
        return lookup;
    }

    private static void initializeEventSender(String ip, String port, bool isUnicast, bool consoleLogging, String clusterName, String listeningPort, String timeout) {
        EventSender.initialize(ip, port, isUnicast, consoleLogging, clusterName, listeningPort, timeout);
    }


    //////// Test configuration attempts dynamically //////////
    public static bool isUtMode() {
        
        // Configure and initialize EventSender the first time if not provisioned already
        if(!isConfigAttempted && !isConfigLoaded) {
            // The attempt flag is set before loading, so a failed load is not retried and UT_MODE
            // keeps its default of false.
            isConfigAttempted = true;
            loadConfig();
        }
        
        return UT_MODE;
    }
    
    /**
     * Sends the event using the Portal PMB.
     */
    
    public virtual void sendEvent() {
        try {        
            // Configure and initialize EventSender the first time if not provisioned already
            if(!isConfigAttempted && !isConfigLoaded) {

                if(Logger.isDebugEnabled()) {
                    Logger.log(Logger.DEBUG, "Loading config file for Analytics");
                }
                
                // This is the same one-time load as in isUtMode; whichever of the two runs first
                // makes the only attempt.
                isConfigAttempted = true;
                loadConfig();
                
                if(isConfigLoaded && Logger.isDebugEnabled()) {
                    Logger.log(Logger.DEBUG, "Configuration file is loaded");
                }
            }
            
            // Send the event
            if(isConfigLoaded) {
                if(Logger.isDebugEnabled()) {
                    Logger.log(Logger.DEBUG, "==> Sending event: " + this ); 
                }
                // When configuration never loaded, events are dropped without a message, since
                // only a loaded configuration has initialized EventSender.
                EventSender.sendEvent(this);
            }
        } catch(Exception e) {
            // Any failure in loading or sending is printed and logged here rather than passed to
            // the caller.
            new XPException(e).PrintStackTrace();
            Logger.log(Logger.ERROR, e.ToString());           
        }
    }
    
    /**
     * Turns the serialized byte[] array back into an event instance.
     *
     * @param byteArr
     * @return IASEvent
     */
    
    public virtual IASEvent deserialize(byte[] byteArr) {
        if(Logger.isDebugEnabled()) {
            Logger.log(Logger.DEBUG, "Deserializing byte array --> length: " + byteArr.Length + " bytes: " + Util.getBytes(byteArr));
        }
        
        // The header is read in the order serialize writes it. checkRange runs before every read,
        // so truncated data or bad lengths throw ArgumentOutOfRangeException instead of reading
        // past the array.
        int offset = 0;
        checkRange(byteArr, offset, 4);
        int version_length = Util.readInteger(byteArr, offset);
        offset += 4;
        checkRange(byteArr, offset, version_length);
        String version = Util.readString(byteArr, offset, version_length);
        offset += version_length;
        checkRange(byteArr, offset, 4);
        int etype_length = Util.readInteger(byteArr, offset);
        offset += 4;
        checkRange(byteArr, offset, etype_length);
        String eventType = Util.readString(byteArr, offset, etype_length);
        offset += etype_length;
        
        checkRange(byteArr, offset, 4);
        int count = Util.readInteger(byteArr, offset);
        
        if(Logger.isDebugEnabled()) {
            Logger.log(Logger.DEBUG, "Event: " + eventType + " Version: " + version + " Fields: " + count);
        }
        
        offset += 4;
        // each field takes at least 12 bytes: name length, value type and value length
        if (count < 0 || count > (byteArr.Length - offset) / 12) {
            // With 30 bytes left the limit is 30 / 12 = 2, so a count of 3 throws here before any
            // field is read. Dividing the remaining bytes, rather than multiplying count by 12,
            // keeps large counts from overflowing.
            throw new ArgumentOutOfRangeException("byteArr", "Field count " + count + " exceeds the remaining " + (byteArr.Length - offset) + " bytes");
        }
        // The constructor uppercases the type and sets the current serializer version. setVersion
        // then puts back the version from the bytes.
        ASEventImpl evt = new ASEventImpl(eventType);
        // non-portal providers use their own serializer version, not 3.0
        evt.setVersion(version);
        
        for(int i=0; i<count; i++) {
            // Each readField returns the offset after its field, so fields are read strictly one
            // after another. Bytes left after the last field are ignored.
            offset = readField(offset, byteArr, evt);
        }
        return evt;
    }
    
    /// <summary>
    /// Throws unless length bytes starting at offset lie inside the buffer. Comparing offset with
    /// buffer.Length - length avoids the int overflow that offset + length could hit. For a 10-byte
    /// buffer, offset 8 with length 4 fails because 8 &gt; 6.
    /// </summary>
    private static void checkRange(byte[] buffer, int offset, int length) {
        if (length < 0 || offset < 0 || offset > buffer.Length - length) {
            throw new ArgumentOutOfRangeException("length", "Length " + length + " at offset " + offset + " exceeds buffer of " + buffer.Length + " bytes");
        }
    }
    
    /// <summary>
    /// Reads one field as name length, name, value type, value length and value, adds it to evt,
    /// and returns the offset after it. A null decoded value is skipped, but its bytes are still
    /// consumed.
    /// </summary>
    private static int readField(int offset, byte[] buffer, IASEvent evt) {
        checkRange(buffer, offset, 4);
        int nameLength = Util.readInteger(buffer, offset);
        offset += 4;
    
        checkRange(buffer, offset, nameLength);
        String name = Util.readString(buffer, offset, nameLength);
        offset += nameLength;
        
        if(Logger.isDebugEnabled()) {
            Logger.log(Logger.DEBUG, "Deserializing field --> name: " + name + " offset: " + offset);
        }
    
        // Read field
        checkRange(buffer, offset, 4);
        int valueType = Util.readInteger(buffer, offset);
        offset += 4;
        
        checkRange(buffer, offset, 4);
        int valueLength = Util.readInteger(buffer, offset);
        offset += 4;
        
        checkRange(buffer, offset, valueLength);
        Object obj = Util.readObject(buffer, offset, valueLength, valueType);
        offset += valueLength;
        
        if(obj != null) {
            // Check for multi-pair property dimension
            int token = XPStringUtility.IndexOf(name, MULTI_PROPERTY_DELIMITER);
            // Only a delimiter after the first character marks a nested entry. PAGE||id gives
            // field PAGE and inner key id, while a name starting with || is stored as it is.
            if (token > 0) {
                
                // Parse multi-property name and create key=value
                String newname = XPStringUtility.Substring(name, 0, token);
                String newkey = XPStringUtility.Substring(name, (token + MULTI_PROPERTY_DELIMITER.Length));
                // getValue and setValue both uppercase newname, so all entries of one nested table
                // collect under the same field.
                Object val = evt.getValue(newname);
                
                // if there's not currently a value for this field ...
                if (val == null) {
                    // .. add a new hashtable to be passed as the value of this field
                    // in the Analytics event
                    XPHashtable multihash = new XPHashtable();
                    multihash.PutElement(newkey, obj);
                    evt.setValue(newname, multihash);
                } else {
                    // just add new multi-value key = value pair to the existing
                    // hashtable for this event
                    try {
                        // If the field already holds a value that is not a table, the cast fails,
                        // the error is logged and this entry is dropped.
                        XPHashtable existing = (XPHashtable) val;
                        existing.PutElement(newkey, obj);
                    } catch (Exception e) {
                        Logger.log(Logger.ERROR, "Exception while parsing multi-property dimension: " + e);
                    }
                }
            } else{// not a multi value property so simply add it with its name
                evt.setValue(name, obj);
            }
        }
        
        if(Logger.isDebugEnabled()) {
            Logger.log(Logger.DEBUG, "Deserialized field value --> " + obj);
        }
        
        return offset;
    }
    
//
// override Object method toString
// 
public override String ToString() {
    // Lists the type, the version and each field on its own line. Nested tables print on their
    // field's line as .key: value pairs, for example PAGE.id: 5.name: x.
    XPStringBuilder sb = new XPStringBuilder();
    sb.Append("EVENT_TYPE: ");
    sb.Append(getEventType());
    sb.Append("\n");
    
    sb.Append("VERSION: ");
    sb.Append(getVersion());
    sb.Append("\n");
    
    
    if(getFields().GetSize() > 0) {
        IXPEnumerator i = getFields().GetKeys();
        while(i.MoveNext()) {
            String key = (String) i.GetCurrent();
            // getValue uppercases the key, so a key put into getFields() directly in lower case is
            // looked up under another name and shown as NULL.
            Object value = getValue(key);
            sb.Append(key);
            if(value != null) {
                // Handle multi-dimension values here - print out HashTable values
                if (value is XPHashtable) {
                    IXPEnumerator multikeys = ((XPHashtable) value).GetKeys();
                    while (multikeys.MoveNext()) {
                        String multikey = (String) multikeys.GetCurrent();
                        Object multival = ((XPHashtable) value).GetElement(multikey);
                        
                        sb.Append(".");
                        sb.Append(multikey);
                        sb.Append(": ");
                        sb.Append(multival);
                    }
                } else {
                    sb.Append(": ");
                    sb.Append(value);
                }
            }
            else {
                sb.Append(": NULL");
            }
            sb.Append("\n");
        }
    }
    
    
    return sb.ToString();
}

/// <summary>
/// Maps the AS_SOURCE codes to names. -1 and any other unlisted code give "Unknown".
/// </summary>
public virtual String getEventSourceName(int eventSource) {
    String type = "";
    switch(eventSource) {
        case AS_SOURCE_PORTAL:
            type = "Portal";
            break;
        case AS_SOURCE_SERVLET_FILTER:
            type = "ServletFilter";
            break;
        case AS_SOURCE_HTTP_MODULE:
            type = "HttpModule";
            break;
        case AS_SOURCE_PEI:
            type = "PEI";
            break;
        default:
            type = "Unknown";
            break;
    }
    return type;
}


//////////////////////////////////////
// Accessors
//////////////////////////////////////

public virtual long getTimestamp() {
    // The stored object is unboxed, so this throws when no timestamp was set or when the entry
    // holds something other than a long.
    return (long) fields.GetElement(PROPERTY_TIMESTAMP);
}
public virtual void setTimestamp(long l) {
    // The timestamp is stored in fields, so it is serialized like any other field.
    fields.PutElement(PROPERTY_TIMESTAMP, l);
}

public virtual String getEventType() {
    return eventType;
}
protected virtual void setEventType(String type) {
    eventType = type;
}

public virtual String getVersion() {
    // The version lives in fields rather than in a member, so this returns whatever
    // PROPERTY_VERSION holds, including a value set through getFields().
    return (String) fields.GetElement(PROPERTY_VERSION);
}
protected virtual void setVersion(String version) {
    fields.PutElement(PROPERTY_VERSION, version);
}


/// <summary>
/// Returns the live table, not a copy, so callers that change it change the event.
/// </summary>
public virtual XPHashtable getFields() {
    return fields;
}

public virtual Object getValue(String name) {
    // Lookups find only entries stored under uppercase keys, as setValue stores them.
    name = XPStringUtility.ToUpperCase(name);
    return fields.GetElement(name);
}

/**
 * Sets the named property in the Analytics event.  Null names or
 * values are skipped.
 *
 * @param name - name of the property
 * @param obj - the value
 * @see #getEventType
 */
public virtual void setValue(String name, Object obj) {
    if(name == null ||obj==null) {
        // Skip it
        if(Logger.isDebugEnabled()) {
            Logger.log(Logger.DEBUG, "WARNING - setValue called with null values.  Skipping this value...");
        }
        return;
    }
    
    // Because of uppercasing, "userId" and "USERID" name one field, and a later set replaces the
    // earlier value.
    name = XPStringUtility.ToUpperCase(name);
    
    fields.PutElement(name, obj);
}
//
// for unit tests only
//
public static void Main(String[] args) {
    
    // Round-trips an EVENT_LOGIN event: three values plus the version field give a field count of
    // 4, and deserialize builds a new event from the bytes.
    ASEventImpl evt = new ASEventImpl("EVENT_LOGIN");
    evt.setValue("PROPERTY_EVENT_SOURCE", 3);
    evt.setValue("PROPERTY_USERID", 1);
    evt.setValue("PROPERTY_ADDRESS", "address");
    
    byte[] byteArr = evt.serialize();
    evt = (ASEventImpl) evt.deserialize(byteArr);
}
}
}
