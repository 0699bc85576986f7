/*
 * Builds and parses the DEFINE GROUP filter message, which carries a group's name, its child group
 * names and its child component names. constructMessage writes a title line and then three parts
 * separated by newlines, with the names inside a part separated by tabs. processMessageBody is
 * reached through FilterMessages.processMessage. It splits the body back into those three parts
 * and defines the group and each child on the receiving application, linking the children to the
 * group.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog.impl.util;

namespace com.dalrilia.openlog.impl.messages
{
	
	public class DefineGroupMessages:FilterMessages
	{
		
		/// <summary>
		/// The single instance that FilterMessages.initializeMap registers under its title.
		/// </summary>
		private static readonly DefineGroupMessages m_singletonInstance = new DefineGroupMessages();
		
		/// <summary>
		/// Static factory function to access singleton instance
		/// </summary>
		public static DefineGroupMessages instanceOf()
		{
			return m_singletonInstance;
		}
		
		//hide the constructor
		private DefineGroupMessages():base()
		{
			// Sets the title that getTitle returns, which FilterMessages uses as the dispatch key.
			m_messageTitle = MESSAGE_TITLE;
		}
		private const System.String MESSAGE_TITLE = "DEFINE GROUP";

		public static System.String constructMessage(OLGroup theGroup)
		{
			XPStringBuilder buffer = new XPStringBuilder(512);
			
			// For a group "A" with child groups "B" and "C" and component "X", the result is
			// "DEFINE GROUP\nA\nB\tC\t\nX\t". Each name is followed by a tab, and the last part
			// has no closing newline.
			appendTitlePart(buffer, MESSAGE_TITLE);
			
			//1. write the name of the group on a line
			System.String groupName = theGroup.GetName();
			buffer.Append(groupName);
            buffer.Append(DELIMITER_NEWLINE);
			
			//2. write the shortnames of all child groups on a line seperated by a delimiter
			OLGroup[] childGroupArray = theGroup.getGroupArray();
			// A null child array is treated as empty, which produces an empty line between the
			// newlines.
			int numChildGroups = (null == childGroupArray)?0:childGroupArray.Length;
			for (int i = 0; i < numChildGroups; i++)
			{
				OLGroup child = childGroupArray[i];
				buffer.Append(child.GetName());
				buffer.Append(DELIMITER_TAB);
			}
            buffer.Append(DELIMITER_NEWLINE);
			
			//3. write the shortnames of all child components on a line seperated by a delimiter
			OLComponent[] childComponentArray = theGroup.getComponentArray();
			int numChildComponents = (null == childComponentArray)?0:childComponentArray.Length;
			for (int i = 0; i < numChildComponents; i++)
			{
				OLComponent child = childComponentArray[i];
				buffer.Append(child.GetName());
				buffer.Append(DELIMITER_TAB);
			}

			return buffer.ToString();
		}
		
		protected override System.String processMessageBody(SenderApplication application, System.String messageBody)
		{
            // The body must split into exactly three parts. Any other count throws
            // OpenLogException before anything is defined.
            System.String[] splitMessage = StringUtils.split(messageBody, DELIMITER_NEWLINE, 3);

            int numLines = splitMessage.Length;
            if (3 != numLines)
			{
				throw new OpenLogException("Malformed message body. Number of parts =" + numLines);
			}
			
			System.String groupName = splitMessage[0];
			System.String childGroupNames = splitMessage[1];
			System.String childComponentNames = splitMessage[2];
			
			//find/create group with matching name
			OLGroup group = application.defineGroup(groupName);
			
			//find/create child groups
			int numGroupNames = (null == childGroupNames)?0:childGroupNames.Length;
			// An empty part, such as a group with no children, skips the split and defines nothing
			// further.
			if (numGroupNames > 0)
			{
				System.String[] groupNames = StringUtils.split(childGroupNames, DELIMITER_TAB, 0);
				int numGroups = (null == groupNames)?0:groupNames.Length;
				for (int i = 0; i < numGroups; i++)
				{
					System.String name = groupNames[i];
					OLGroup childGroup = application.defineGroup(name);
					group.addGroup(childGroup);
				}
			}
			
			//find/create child components
			int numComponentNames = (null == childComponentNames)?0:childComponentNames.Length;
			if (numComponentNames > 0)
			{
                System.String[] componentNames = StringUtils.split(childComponentNames, DELIMITER_TAB, 0);
				int numComponents = (null == componentNames)?0:componentNames.Length;
				for (int i = 0; i < numComponents; i++)
				{
					System.String name = componentNames[i];
					OLComponent childComponent = application.defineComponent(name);
					group.addComponent(childComponent);
				}
			}
			// This message type sends no response text, so processMessage returns null for it.
			return null;
		}
	}
}
