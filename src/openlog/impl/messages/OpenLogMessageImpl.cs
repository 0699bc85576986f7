/*
 * Represents one log entry as it travels over PMB. The sending side builds it from a level,
 * component, location and message, optionally attaches metadata, and calls Serialize to get UTF-8
 * text: tab-separated fields preceded by a one-character format version. The receiving side calls
 * Extract on those bytes, which picks the parser by version and fills the same fields through the
 * private constructor; the getters then expose them. Metadata travels as URL-encoded text and is
 * turned back into an object only when asked for.
 */
namespace com.dalrilia.openlog.impl.messages {
	
	using IOKLogMetadata = com.dalrilia.openkernel.log.metadata.IOKLogMetadata;
	using IOKLogSynchMessage = com.dalrilia.openkernel.log.synchronous.IOKLogSynchMessage;
	using OLMetadata = com.dalrilia.openlog.impl.metadata.OLMetadata;
	using OLCalendar = com.dalrilia.openlog.impl.util.OLCalendar;
	using StringUtils = com.dalrilia.openlog.impl.util.StringUtils;
	using XPUtils = com.dalrilia.openlog.impl.util.XPUtils;
	using com.dalrilia.openfoundation.util;
    /// <summary>This class is implementation of the <see cref="com.dalrilia.openlog.receiver.OpenLogMessage"/>
    /// interface to handle the log entries coming off PMB.
    /// </summary>
    /// <remarks>
    /// <para> This class is used to wrap the actual OpenDeveloper log entries coming 
    /// off PMB, so that the log entries are easily parsed by the Receiver.</para>
    /// </remarks>
	public class OpenLogMessageImpl:com.dalrilia.openlog.receiver.OpenLogMessage, IOKLogSynchMessage {
		
		//***********************************************************************
		//
		// The actual log entry backed by this class which is modelled as an *SMS
		// entry is as follows
		//
		// <PTServerName>\t<PTLogDate>\t<PTLogTime>\t<PTLogThread>\t<PTLogLocation>\t<PTLogComponent>\t<PTLogLevel>\t<PTLogMessage>
		//
		// 
		// Each field is a string and they are seperated by \t characters for 
		// easy parsing by the receiver
		//
		//***********************************************************************
		
		private const char MESSAGE_FIELD_SEPERATOR_CHAR = '\t';
		/// <summary>
		/// The string form is used when splitting on the receiving side; the char form is used when
		/// building.
		/// </summary>
		private const string MESSAGE_FIELD_SEPERATOR_STRING = "\t";
		
		private OLMetadata m_metadata;
		/// <summary>
		/// Raw metadata text from a version-2 message, parsed into m_metadata only when GetMetadata
		/// is first called.
		/// </summary>
		private System.String m_metadataStringValue;
		

		private System.String m_strServer;
		private System.String m_strDate;
		private System.String m_strTime;
		private System.String m_strThreadName;
		private System.String m_strLocation;
		private System.String m_strComponentFullName;
		private System.String m_strTraceLevel;
		private System.String m_strMessage;
		
		private OpenLogMessageImpl() {
		}
		
		/// <summary>
		/// Stamps the server name, date, time and thread from the current moment and thread. A null
		/// location or message becomes the literal text "null", so these two fields are never null
		/// when serialized.
		/// </summary>
		public OpenLogMessageImpl(com.dalrilia.openkernel.log.IOKLogLevel level, OLComponent component, System.String strLocation,System.String strMessage) {
			m_strServer = component.getOwningApplication().GetApplicationName();
			
			
			OLCalendar cal = XPUtils.getNow();
			
			m_strDate = StringUtils.buildDateString(cal);
			m_strTime = StringUtils.buildTimeString(cal);
			
			m_strThreadName = XPUtils.GetThreadName();
			
			m_strTraceLevel = level.GetName();
			m_strComponentFullName = component.GetName();
			
			if (null != strLocation)
				m_strLocation = strLocation;
			else
				m_strLocation = "null";
			
			if (null != strMessage)
				m_strMessage = strMessage;
			else
				m_strMessage = "null";
		}

		/// <summary>
		/// The first metadata object is kept by reference and later ones are merged into it, so
		/// later calls change the object that was passed first.
		/// </summary>
		public virtual void addMetadata(OLMetadata metadata) {
			if (null == m_metadata)
				m_metadata = metadata;
			else
				m_metadata.Merge(metadata);
		}
		
		public virtual byte[] Serialize() {
			// Version '2' is used only when the metadata holds at least one property; otherwise
			// the shorter version '1' form carries no metadata field.
			int numProperties = ((m_metadata == null)?0:m_metadata.GetNumProperties());
			if (numProperties > 0) {
				return serialize2();
			}
			else {
				return serialize1();
			}
		}
		
		private byte[] serialize1() {
			char serializationVersion = '1';
			XPStringBuilder result = new XPStringBuilder(m_strMessage.Length + 256);
            result.Append(serializationVersion);
            appendStandardMessageParts(result);
			
            string resultString = result.ToString();
			byte[] asBytes = XPEncoding.GetBytes(resultString, "UTF-8");
			return asBytes;
		}
		
		/// <summary>
		/// Writes '2', the URL-encoded properties, a tab, then the eight standard fields, so the
		/// metadata is the first of nine tab-separated parts after the version character.
		/// </summary>
		private byte[] serialize2() {
			char serializationVersion = '2';
			string encodedProperties = m_metadata.toURLEncodedString();
			int encodedPropertiesSize = ((encodedProperties == null)?0:encodedProperties.Length);
			// The capacity is an estimate: the message and metadata lengths plus 256 for the other
			// fields.
			int expectedResultSize = m_strMessage.Length + encodedPropertiesSize + 256;
            XPStringBuilder result = new XPStringBuilder(expectedResultSize);
            result.Append(serializationVersion);
			result.Append(encodedProperties);
			result.Append(MESSAGE_FIELD_SEPERATOR_CHAR);
            appendStandardMessageParts(result);
			
            string resultString = result.ToString();
			byte[] asBytes = XPEncoding.GetBytes(resultString, "UTF-8");
			return asBytes;
		}
		
		/// <summary>
		/// The field order here must match the indexes read in deserialize1 and deserialize2. A
		/// version-1 body such as "S\tD\tT\tTh\tL\tC\tLv\tM" splits into exactly eight parts.
		/// </summary>
		private void  appendStandardMessageParts(XPStringBuilder messageBuffer) {
            // do not use String.Format - expensive
            messageBuffer.Append(m_strServer);
            messageBuffer.Append(MESSAGE_FIELD_SEPERATOR_CHAR);
            messageBuffer.Append(m_strDate);
            messageBuffer.Append(MESSAGE_FIELD_SEPERATOR_CHAR);
            messageBuffer.Append(m_strTime);
            messageBuffer.Append(MESSAGE_FIELD_SEPERATOR_CHAR);
            messageBuffer.Append(m_strThreadName);
            messageBuffer.Append(MESSAGE_FIELD_SEPERATOR_CHAR);
            messageBuffer.Append(m_strLocation);
            messageBuffer.Append(MESSAGE_FIELD_SEPERATOR_CHAR);
            messageBuffer.Append(m_strComponentFullName);
            messageBuffer.Append(MESSAGE_FIELD_SEPERATOR_CHAR);
            messageBuffer.Append(m_strTraceLevel);
            messageBuffer.Append(MESSAGE_FIELD_SEPERATOR_CHAR);
            messageBuffer.Append(m_strMessage);
		}
		
		/// <summary>
		/// Reads the first character as the format version and passes the rest to the matching
		/// parser. Null or empty input returns null, and an unknown version prints a stack trace
		/// and returns null.
		/// </summary>
		public static OpenLogMessageImpl Extract(byte[] arrbyteMessage) {
			if ((arrbyteMessage != null) && (arrbyteMessage.Length > 0)) {
                string messageString = XPEncoding.GetString(arrbyteMessage, "UTF-8");
                if ((null == messageString) || (0 == messageString.Length))
                    return null;
                char serializationVersion = XPStringUtility.CharAt(messageString, 0);
                string strippedMessageString = XPStringUtility.Substring(messageString, 1);
				if (serializationVersion == '1') {
					return deserialize1(strippedMessageString);
				}
				else if (serializationVersion == '2') {
					return deserialize2(strippedMessageString);
				}
                XPException e = new XPException("Received unknown message serialization version: " + serializationVersion);
                e.PrintStackTrace();
            }
			return null;
		}

        private static OpenLogMessageImpl deserialize1(string messageString)
        {
            OpenLogMessageImpl olm = new OpenLogMessageImpl();

            int maxParts = 8;
            string[] messageParts = StringUtils.split(messageString, MESSAGE_FIELD_SEPERATOR_STRING, maxParts);
            // Fewer than eight parts is treated as a malformed entry and gives null rather than a
            // partly filled message.
            if ((messageParts == null) || (messageParts.Length < maxParts))
                return null;

            olm.m_strServer = messageParts[0];
            olm.m_strDate = messageParts[1];
            olm.m_strTime = messageParts[2];
            olm.m_strThreadName = messageParts[3];
            olm.m_strLocation = messageParts[4];
            olm.m_strComponentFullName = messageParts[5];
            olm.m_strTraceLevel = messageParts[6];
            olm.m_strMessage = messageParts[7];

            return olm;
        }
		
		private static OpenLogMessageImpl deserialize2(string messageString) {
			OpenLogMessageImpl olm = new OpenLogMessageImpl();
			
			// Nine parts: the metadata text first, then the same eight fields as version 1, each
			// shifted by one index.
			int maxParts = 9;
			string[] messageParts = StringUtils.split(messageString, MESSAGE_FIELD_SEPERATOR_STRING, maxParts);
			if ((messageParts == null) || (messageParts.Length < maxParts))
				return null;
			
			olm.m_metadataStringValue = messageParts[0];
			olm.m_strServer = messageParts[1];
			olm.m_strDate = messageParts[2];
			olm.m_strTime = messageParts[3];
			olm.m_strThreadName = messageParts[4];
			olm.m_strLocation = messageParts[5];
			olm.m_strComponentFullName = messageParts[6];
			olm.m_strTraceLevel = messageParts[7];
			olm.m_strMessage = messageParts[8];
			
			return olm;
        }

        #region OpenLogMessage Members

        public virtual string GetComponent()
        {
            return m_strComponentFullName;
        }
		
		public virtual string GetDate()
		{
			return m_strDate;
		}
		
		public virtual  string GetLevel()
		{
			return m_strTraceLevel;
		}
		
		public virtual string GetLocation()
		{
			return m_strLocation;
		}
		
		public virtual string GetMessage()
		{
			return m_strMessage;
		}
		
		public virtual string GetServer()
		{
			return m_strServer;
		}
		
		public virtual string GetThreadName()
		{
			return m_strThreadName;
		}
		
		public virtual string GetTime()
		{
			return m_strTime;
		}
		
        /// <summary>
        /// Parses the stored metadata text once and caches the result. A message built by the
        /// public constructor has no such text, so it returns whatever addMetadata supplied, or
        /// null.
        /// </summary>
        public virtual IOKLogMetadata GetMetadata()
        {
            if ((m_metadata == null) && (null != m_metadataStringValue))
            {
                m_metadata = new OLMetadata(m_metadataStringValue);
            }
            return m_metadata;
        }

        #endregion
    }
}
