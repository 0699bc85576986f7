using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog.receiver;
using com.dalrilia.openlog.impl.util;

namespace com.dalrilia.openlog.impl.messages
{
	/// <summary>
	/// Backwards compatible message received from the sender application
	/// to request or set a filter component to be enabled.
	/// Used to be SetComponentLoggingMessage.
	/// </summary>
	public class SetComponentMessages : FilterMessages
	{
		/// <summary>
		/// Private so the only instance is the static singleton; the title set here is what
		/// identifies this message type in the base class.
		/// </summary>
		private SetComponentMessages()
		{
			m_messageTitle = MESSAGE_TITLE;
		}

		/// <summary>
		/// Get the singleton instance of the SetComponentMessages class.
		/// </summary>
		/// <returns>The singleton instance of the SetComponentMessages class.</returns>
		public static SetComponentMessages instanceOf()
		{
			return m_singletonInstance;
		}

		/// <summary>
		/// Construct a message to set the level on one component.
		/// </summary>
		/// <param name="component">The component whose log levels to set.</param>
		/// <param name="level">The level to turn on (or off) for the specified component.</param>
		/// <returns></returns>
		public static string constructMessage(OLComponent component, IOKLogLevel level)
		{
			XPStringBuilder sb = new XPStringBuilder(512);
			FilterMessages.appendTitlePart(sb, MESSAGE_TITLE);

			// Construct component info part
			IOKLogLevel[] someLevels = new IOKLogLevel[] { level };
			IOKLogLevel[] someMoreLevels = null;
			bool checkIfEnabled = false;
			// checkIfEnabled is false, so the given level is written even if the component does
			// not have it enabled; the result is empty only if the level array has no entries.
			string componentInfo = constructComponentInfoPart(component, someLevels, someMoreLevels, checkIfEnabled);
			sb.Append(componentInfo);
			return sb.ToString();
		}

		/// <summary>
		/// Construct a message to set the levels on one or more components.
		/// </summary>
		/// <param name="components">The components whose log levels to set.</param>
		/// <param name="startIndex">The start index of the components array to use (inclusive).</param>
		/// <param name="endIndex">The end index of the components array to use (inclusive).</param>
		/// <param name="customFlags">The levels to turn on (or off) for the specified component.</param>
		/// <returns></returns>
		public static string constructMessage(OLComponent[] components, int startIndex, int endIndex, IOKLogLevel[] customFlags)
		{
			int numComponents = ((null == components) ? 0 : components.Length);
			// Capacity grows with the whole array, not the selected range: 3 components give 512 *
			// 4 = 2048 characters.
			XPStringBuilder sb = new XPStringBuilder(512 * ((numComponents) + 1));
			FilterMessages.appendTitlePart(sb, MESSAGE_TITLE);

			// Get Complete List of Levels and build message.
			IOKLogLevel[] someLevels = OKLogLevels.GetLevels();
			bool checkIfEnabled = true;
			bool sendMessage = false;
			// Indexes are clamped rather than rejected: with 5 components, start -2 and end 9
			// become 0 and 4. An empty or null array makes endIndex -1, so the loop never runs.
			if (startIndex < 0) startIndex = 0;
			if (startIndex > numComponents) startIndex = numComponents;
			if (endIndex >= numComponents) endIndex = numComponents-1;
			for (int i=startIndex; i<=endIndex; i++)
			{
				OLComponent tmpComponent = components[i];
				// Every known level is checked against the component and only enabled ones are
				// written; customFlags are checked the same way, so a component with nothing
				// enabled contributes nothing.
				string tmpComponentInfo = constructComponentInfoPart(tmpComponent, someLevels, customFlags, checkIfEnabled);
				if ((null != tmpComponentInfo) && (tmpComponentInfo.Length > 0))
				{
					sb.Append(tmpComponentInfo);
					// Each component part ends in a newline, which is the separator
					// processMessageBody splits on.
					sb.Append("\n");
					sendMessage = true;
				} 
			}

			// An empty string, not a bare title, tells the caller there is nothing worth sending.
			if (!sendMessage) return "";
			return sb.ToString();
		}

		/// <summary>
		/// Wire format is the object name followed by one carriage-return-terminated level name per
		/// level, e.g. "app.db\rDEBUG\rINFO\r". Returns an empty string when no level was written.
		/// </summary>
		internal static string constructObjectInfoPart(OLCGObject olObject, IOKLogLevel[] someLevels, IOKLogLevel[] someMoreLevels, bool checkIfEnabled)
		{
			// Do not send component info unless it has at least one level set.
			int numFlagsSet = 0;

			// Get Component Name
			XPStringBuilder sbComponentInfo = new XPStringBuilder(512);
			sbComponentInfo.Append(olObject.GetName());
			sbComponentInfo.Append("\r");

			// There are two options here--
			//  1) Build a message showing ALL enabled flags for the component
			//  2) The caller passed a list of flags, and wants a message made up
			//     of those flags only.
			// In either case, we have to use a custom log level array.
			// Option #1 is provided for backwards compatibility only.
			OLComponent component = null;
			// The enabled check applies only to components; groups always get every level passed
			// in, even when checkIfEnabled is true.
			bool isComponent = olObject.isComponent();
			if (isComponent) component = (OLComponent)olObject;
			// Null arrays are treated as empty so both loops below can run unconditionally.
			if (null == someLevels) someLevels = new IOKLogLevel[0];
			if (null == someMoreLevels) someMoreLevels = new IOKLogLevel[0];

			IOKLogLevel tmpLevel;

			foreach (IOKLogLevel notTheAboveStackLevelNameC in someLevels)
			{
				tmpLevel = notTheAboveStackLevelNameC;
				bool shouldAppend = true;
				if (isComponent && checkIfEnabled)
				{
					shouldAppend = component.IsEnabled(tmpLevel);
				}
				// What if we have a custom list of log levels, but the component doesn't have
				//  them?  Do we truly want to send the flag and turn it off, or should we
				//  just not send the message?  Here we turn it off.
				if (shouldAppend)
				{
					numFlagsSet++;
					sbComponentInfo.Append(tmpLevel.GetName());
					sbComponentInfo.Append("\r");
				}
			}

			foreach (var notTheAboveStackLevelNameC in someMoreLevels)
			{
				tmpLevel = notTheAboveStackLevelNameC;
				bool shouldAppend = true;
				if (isComponent && checkIfEnabled)
				{
					shouldAppend = component.IsEnabled(tmpLevel);
				}
				// What if we have a custom list of log levels, but the component doesn't have
				//  them?  Do we truly want to send the flag and turn it off, or should we
				//  just not send the message?  Here we turn it off.
				if (shouldAppend)
				{
					numFlagsSet++;
					sbComponentInfo.Append(tmpLevel.GetName());
					sbComponentInfo.Append("\r");
				}
			}

			// A name with no levels is dropped entirely, because a receiver treats a name-only
			// part as a malformed message and ignores it.
			if (0 == numFlagsSet) return "";
			return sbComponentInfo.ToString();
		}

		private static string constructComponentInfoPart(OLComponent component, IOKLogLevel[] someLevels, IOKLogLevel[] someMoreLevels, bool checkIfEnabled)
		{
			return constructObjectInfoPart(component, someLevels, someMoreLevels, checkIfEnabled);
		}

		protected override string processMessageBody(SenderApplication application, string messageBody)
		{
			// Validate inputs
			int len = ((null == messageBody) ? 0 : messageBody.Length);
			// An empty or null body is ignored; this message type never produces a reply, so the
			// return is always null.
			if (0 == len) return null;

			// Split each individual component
			string[] componentInfoParts = StringUtils.split(messageBody, "\n", 0);
			int numComponents = (null == componentInfoParts ? 0 : componentInfoParts.Length);
			for (int i = 0; i < numComponents; i++)
			{
				string componentInfoPart = componentInfoParts[i];

				// ComponentInfoPart is ComponentName FLAG...
				processComponentInfoPart(application, componentInfoPart);
			}

			return null;
		}

		private void processComponentInfoPart(SenderApplication application, string componentInfoPart)
		{
			bool isComponent = true;
			processObjectInfoPart(application, componentInfoPart, isComponent);
		}

		internal static void processGroupInfoPart(SenderApplication application, string groupInfoPart)
		{
			bool isComponent = false;
			processObjectInfoPart(application, groupInfoPart, isComponent);
		}

		/// <summary>
		/// Shared by component and group messages: the first carriage-return token is the object
		/// name, every further token is a level to enable.
		/// </summary>
		private static void processObjectInfoPart(SenderApplication application, string objectInfoPart, bool isComponent)
		{
			string[] tokens = StringUtils.split(objectInfoPart, "\r", 0);
			int numTokens = (null == tokens ? 0 : tokens.Length);
			// A part with no tokens at all is a protocol error and throws, unlike a name-only
			// part, which is just ignored.
			if (numTokens < 1) throw new OpenLogException("Unrecognized message format. Received ObjectInfoPart with no sub-parts."); 
			
			string componentName = tokens[0];
			// If no flag is specified, we just ignore the message.
			if (1 == numTokens)
			{
                bool isDebugEnabled = LogLogger.isDebugEnabled();
                if (isDebugEnabled)
                {
                    LogLogger.logMessage(LogLogger.VERBOSITY_LEVEL_NORMAL, "WARNING: Received unexpected SetComponent message format. objectName=" + componentName); 
                }
				return;
			}

		    OLCGObject spComponent;
		    if (isComponent)
		    {
		        // define* calls are used rather than lookups, so unknown components, groups and
		        // level names are created on demand.
		        spComponent = application.defineComponent(componentName);
		    }
		    else
		    {
		        spComponent = application.defineGroup(componentName);
		    }
		    for (int i=1; i<numTokens; i++)
			{
				// SetComponentLogging messages enables the flags, nothing else.			
				string flagName = tokens[i];
				IOKLogLevel newFlag = application.defineFlag(flagName);
				// Levels are only ever switched on here; this message cannot switch a level off.
				spComponent.enableLoggingLevel(newFlag, true);
			}
			
			// Don't need to send back a message to the sender application.
			// At this time, we're not receiving back any messages from the sender.
			// In the future, we can elect to send a message, but at this time the messaging
			//  protocol is simple and there isn't any way to receive logged data across
			//  the firewall.
		}

		private static readonly SetComponentMessages m_singletonInstance = new SetComponentMessages();
		private const string MESSAGE_TITLE = "SET COMPONENT";
    }
}
