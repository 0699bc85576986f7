using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog.receiver;
using com.dalrilia.openlog.impl.util;

namespace com.dalrilia.openlog.impl.messages
{
	/// <summary>
	/// Backwards compatible message received from the sender application
	/// to request or set a group to be enabled.
	/// Used to be SetComponentLoggingMessage.
	/// </summary>
	public class SetGroupMessages: FilterMessages
    {
		/// <summary>
		/// Private so the only instance is the static singleton; the title set here identifies this
		/// message type in the base class.
		/// </summary>
		private SetGroupMessages() 
		{
			m_messageTitle = MESSAGE_TITLE;
		}

		/// <summary>
		/// Get the singleton instance of the SetGroupMessages class.
		/// </summary>
		/// <returns>The singleton instance of the SetGroupMessages class.</returns>
		public static SetGroupMessages instanceOf() 
		{ 
			return m_singletonInstance;
		}

		/// <summary>
		/// Construct a message to set the level on a group.
		/// </summary>
		/// <param name="group">The group whose log levels to set.</param>
		/// <param name="level">The level to turn on (or off) for the specified group.</param>
		/// <returns></returns>
		public static string constructMessage(OLGroup group, IOKLogLevel level) 
		{
			XPStringBuilder sb = new XPStringBuilder(512);
			FilterMessages.appendTitlePart(sb, MESSAGE_TITLE);

			// Construct component info part
			IOKLogLevel[] someLevels = new IOKLogLevel[] {  level };
			IOKLogLevel[] someMoreLevels = null;
			bool checkIfEnabled  = false;
			// Reuses the component encoder with checkIfEnabled false, so the level is written
			// whether or not the group has it enabled.
			string componentInfo = SetComponentMessages.constructObjectInfoPart(group, someLevels, someMoreLevels, checkIfEnabled);
			sb.Append(componentInfo);
			return sb.ToString();
		}

		protected override string processMessageBody(SenderApplication application, string messageBody) 
		{
			// The whole body is treated as a single group part with no newline splitting, so one
			// message carries exactly one group.
			SetComponentMessages.processGroupInfoPart(application, messageBody);
			
			// Don't need to send back a message to the sender application.
			// At this time, we're not receiving back any messages from the sender.
			// In the future, we can elect to send a message, but at this time the messaging
			//  protocol is simple and there isn't any way to receive logged data across
			//  the firewall.
			return null;
		}

		private static readonly SetGroupMessages m_singletonInstance = new SetGroupMessages();
		private const string MESSAGE_TITLE = "SET GROUP";
	}
}
