/*
 * Builds filter-control messages as NUL-terminated UTF-8 bytes and routes them. Group definitions
 * go from sender to receivers through OLSendManager, while group requests and flag changes go from
 * receiver to sender through OLReceiveManager. The message text comes from the DefineGroup,
 * GetGroup, SetComponent and SetGroup message classes; this class only encodes it. processMessage
 * is the incoming path: it decodes the bytes, lets FilterMessages act on the text, and encodes any
 * reply for the caller to send.
 */
namespace com.dalrilia.openlog.impl.messages {
	
	using IOKLogLevel = com.dalrilia.openkernel.log.IOKLogLevel;
	using OLReceiveManager = com.dalrilia.openlog.impl.receiver.OLReceiveManager;
	using OLSendManager = com.dalrilia.openlog.impl.sender.OLSendManager;
	using com.dalrilia.openfoundation.util;
	
	public class FilterMessageUtilities {
		public static void  sendDefineGroupMessageToReceivers(OLGroup group) {
			byte[] message = constructDefineGroupMessage(group);
			SenderApplication app = group.getOwningApplication();
			OLSendManager.sendFilterMessageToReceivers(app, message);
		}
		
		public static void  sendGetGroupMessageToSender(OLGroup group) {
			byte[] message = constructGetGroupMessage(group);
			OLReceiveManager.sendFilterMessageToSender(group.getOwningApplication(), message);
		}
		
		public static void  sendFlagSetMessageToSender(OLComponent component, IOKLogLevel level) {
			SenderApplication app = component.getOwningApplication();
			byte[] message = constructSetFlagMessage(component, level);
			OLReceiveManager.sendFilterMessageToSender(app, message);
		}
		
		public static void  sendFlagSetMessageToSender(OLGroup group, IOKLogLevel level) {
			byte[] message = constructSetFlagMessage(group, level);
			OLReceiveManager.sendFilterMessageToSender(group.getOwningApplication(), message);
		}
		
		/// <summary>
		/// Does nothing for a null application or for one with no components.
		/// </summary>
		public static void  sendAllFlagsMessageToSender(SenderApplication application) {
			if (null == application)
				return ;
            OLComponent[] allComponents = application.getAllComponents();
			IOKLogLevel[] customLevels = application.getCustomFlags();
			int numComponents = ((allComponents == null)?0:allComponents.Length);
			
			if (0 == numComponents)
				return ;
			int startIndex = 0;
			
			// Sends the components in slices of at most 100, each slice as its own message: 250
			// components go as 0–99, 100–199 and 200–249. If a slice's message comes back empty,
			// it is not sent, but the loop still moves on.
			do 
			{
                // message can be large so break into parts
                // this also gives detection of the end of the message
				int endIndex = startIndex + 99;
				if (endIndex >= numComponents)
					endIndex = numComponents - 1;
				
				byte[] message = constructSetAllFlagsMessage(allComponents, startIndex, endIndex, customLevels);
				if ((message != null) && (message.Length > 0))
				{
					OLReceiveManager.sendFilterMessageToSender(application, message);
				}
				startIndex = endIndex + 1;
			}
			while (startIndex < numComponents);
		}
		
		public static byte[] constructDefineGroupMessage(OLGroup group) {
            string message = DefineGroupMessages.constructMessage(group);
            byte[] bytes = serialize(message);
			return bytes;
		}
		
		public static byte[] constructGetGroupMessage(OLGroup group) {
			string message = GetGroupMessages.constructMessage(group.GetName());
            byte[] bytes = serialize(message);
			return bytes;
		}
		
		public static byte[] constructSetFlagMessage(OLComponent component, IOKLogLevel level) {
			string message = SetComponentMessages.constructMessage(component, level);
			byte[] bytes = serialize(message);
			return bytes;
		}
		
		public static byte[] constructSetFlagMessage(OLGroup group, IOKLogLevel level) {
			string message = SetGroupMessages.constructMessage(group, level);
			byte[] bytes = serialize(message);
			return bytes;
		}
		
		/// <summary>
		/// Puts every component into a single message, unlike sendAllFlagsMessageToSender, which
		/// splits them into slices of 100.
		/// </summary>
		public static byte[] constructSetAllFlagsMessage(SenderApplication application) {
			OLComponent[] allComponents = application.getAllComponents();
			IOKLogLevel[] customLevels = application.getCustomFlags();
			
			return constructSetAllFlagsMessage(allComponents, 0, allComponents.Length - 1, customLevels);
		}
		
		private static byte[] constructSetAllFlagsMessage(OLComponent[] components, int startIndex, int endIndex, IOKLogLevel[] customLevels) {
			string message = SetComponentMessages.constructMessage(components, startIndex, endIndex, customLevels);
			// Null or empty text returns a zero-length array rather than a lone terminator, which
			// is what lets sendAllFlagsMessageToSender skip it.
			if ((message == null) || (0 == message.Length))
                return new byte[0];
			
			byte[] bytes = serialize(message);
			return bytes;
		}
		
		public static byte[][] processMessage(SenderApplication application, byte[] arrbMessage) {
			string rawMessage = deSerialize(arrbMessage);
			string response = FilterMessages.processMessage(application, rawMessage);
            // some kind of message will fail to return a response, but will already have taken its action
            byte[][] responses = null;
            // A null response means FilterMessages has already acted and needs no reply. The null
            // array returned here is treated as zero messages by FilterMessageHandler.
            if ((response != null))
            {
                responses = new byte[1][];
                responses[0] = serialize(response);
            }
            return responses;
		}
		
		/// <summary>
		/// Appends one zero byte after the UTF-8 text, so "AB" becomes 65, 66, 0.
		/// </summary>
		private static byte[] serialize(string s) {
            byte[] bytes = XPEncoding.GetBytes(s, "UTF-8");
			int length = bytes.Length;
            byte[] nullTerminatedBytes = new byte[length + 1];
			for (int i = 0; i < length; i++)
			{
				nullTerminatedBytes[i] = bytes[i];
			}
			nullTerminatedBytes[length] = 0;
			
			return nullTerminatedBytes;
		}
		
		/// <summary>
		/// Reverses serialize by dropping the last byte, whatever its value, and decoding the rest
		/// as UTF-8. A one-byte input decodes zero bytes.
		/// </summary>
		private static string deSerialize(byte[] nullTerminatedMessageBytes) {
			if (null == nullTerminatedMessageBytes)
				return null;
			
			int size = nullTerminatedMessageBytes.Length;
			if (0 == size)
				return "";
			
			byte[] bytesWithoutNullTerminator = new byte[size - 1];
			
			for (int i = 0; i < size - 1; i++)
			{
				// The new array starts zeroed, so adding each byte copies it.
				bytesWithoutNullTerminator[i] += nullTerminatedMessageBytes[i];
			}
			string message = XPEncoding.GetString(bytesWithoutNullTerminator, "UTF-8");
			return message;
		}
	}
}
