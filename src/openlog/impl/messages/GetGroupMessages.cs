/*
 * Handles the GET GROUP request, which a receiver sends to ask the sender for a group's
 * definition. constructMessage writes the title part followed by the group name and a newline. On
 * receipt, processMessageBody takes the first line as the name, defines the group through the
 * application and returns a DEFINE GROUP message as the reply.
 */
namespace com.dalrilia.openlog.impl.messages {
	
	using com.dalrilia.openlog.impl.util;
	using com.dalrilia.openfoundation.util;
	
    public class GetGroupMessages : FilterMessages {
		private const string MESSAGE_TITLE = "GET GROUP";
		
		private static readonly GetGroupMessages m_singletonInstance = new GetGroupMessages();
		
		private GetGroupMessages():base() {
			m_messageTitle = MESSAGE_TITLE;
		}
		
		public static GetGroupMessages instanceOf() {
			return m_singletonInstance;
		}
		
		public static string constructMessage(string groupName) {
            int lengthGuess = MESSAGE_TITLE.Length + groupName.Length + 10;
			System.String tempString;
            XPStringBuilder messageBuffer = new XPStringBuilder(lengthGuess);
			appendTitlePart(messageBuffer, MESSAGE_TITLE);
			messageBuffer.Append(groupName);
			messageBuffer.Append("\n");
            tempString = messageBuffer.ToString();
			
			return tempString;
		}
		
		protected override string processMessageBody(SenderApplication application, string messageBody) {
			string[] messageParts = StringUtils.split(messageBody, "\n", 0);
			int length = ((messageParts == null)?0:messageParts.Length);
            string groupName;
			// A body with no lines gives an empty group name, which is still passed to
			// defineGroup.
			if (length < 1)
				groupName = "";
			else
				groupName = messageParts[0];
			
			OLGroup group = application.defineGroup(groupName);
			string message = DefineGroupMessages.constructMessage(group);
			return message;
		}
	}
}
