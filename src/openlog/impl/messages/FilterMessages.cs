/*
 * Base class for filter messages. Each message is a title followed by a newline and a body.
 * processMessage looks up the singleton handler registered for the title, passes it the body and
 * returns that handler's response. The title-to-handler table is built lazily, on the first
 * non-empty message, and holds the four handler singletons.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog.impl.util;

namespace com.dalrilia.openlog.impl.messages
{
	
	public abstract class FilterMessages
	{
		
		protected const System.String DELIMITER_TAB = "\t";
		protected const System.String DELIMITER_NEWLINE = "\n";
		protected const System.String DELIMITER_CR = "\r";
        protected const System.String TITLE_DELIMITER = "\n";
        //we promote a hashtable from title to FilterMessage handler that lets us globalize the
		//entry point to any FilterMessage implementation
		private static XPHashtable titleToHandlerMap = null;
		
		protected System.String m_messageTitle;
		
		/// <summary>
		/// A null or empty message, or a title with no registered handler, returns null without
		/// calling any handler.
		/// </summary>
		public static System.String processMessage(SenderApplication application, System.String message)
		{
			if (LogLogger.isDebugEnabled())
			{
				LogLogger.logMessage(4, "Received filter message: '", StringUtils.encodeWhiteSpaceAsVisible(message), "'");
			}
			System.String messageTitle, messageBody, response;
			
			//Guard against null or empty message
			if (null == message)
			{
				return null;
			}
			if (0 == message.Length)
			{
				return null;
			}
			
			//strip title part from message
			System.String[] splitMessage = extractTitlePart(message);
			messageTitle = splitMessage[0];
			messageBody = splitMessage[1];
			
			//lazily update titleToHandler map
			if (null == titleToHandlerMap)
			{
				// The map is filled from the handlers' own titles, so each handler must have set
				// m_messageTitle in its constructor before this runs.
				initializeMap();
			}
			
			//get the handler            
			FilterMessages handler = (FilterMessages) titleToHandlerMap.GetElement(messageTitle);
			if (null == handler)
			{
				LogLogger.logMessage(4, "No handler found for filter message.");
				return null;
			}
            response = handler.processMessageBody(application, messageBody);
			
			if (LogLogger.isDebugEnabled())
			{
				LogLogger.logMessage(4, "Response filter message: '", StringUtils.encodeWhiteSpaceAsVisible(response), "'");
			}
			return response;
		}
		/// <summary>
		/// Takes elements 0 and 2 of the split result as the title and the body.
		/// </summary>
		private static System.String[] extractTitlePart(System.String message)
		{
            System.String[] splitup = StringUtils.splitOnOneDelimiter(message, TITLE_DELIMITER, false);
            System.String[] result = new System.String[2];
            result[0] = splitup[0];
            result[1] = splitup[2];
			return result;
		}
		/// <summary>
		/// Writes the title followed by TITLE_DELIMITER, which is the same delimiter that
		/// extractTitlePart splits on.
		/// </summary>
		protected static void  appendTitlePart(XPStringBuilder buffer, System.String title)
		{
            buffer.Append(title + TITLE_DELIMITER);
		}
		
		private static void  initializeMap()
		{
			titleToHandlerMap = new XPHashtable(20);
			GetGroupMessages get = GetGroupMessages.instanceOf();
			titleToHandlerMap.PutElement(get.getTitle(), get);
			DefineGroupMessages define = DefineGroupMessages.instanceOf();
			titleToHandlerMap.PutElement(define.getTitle(), define);
			SetComponentMessages comp = SetComponentMessages.instanceOf();
			titleToHandlerMap.PutElement(comp.getTitle(), comp);
			SetGroupMessages set = SetGroupMessages.instanceOf();
			titleToHandlerMap.PutElement(set.getTitle(), set);
		}
		
		public virtual System.String getTitle()
		{
			return m_messageTitle;
		}
		/// <summary>
		/// Receives the body with the title already removed. The returned string, which may be
		/// null, becomes the response of processMessage.
		/// </summary>
		protected abstract System.String processMessageBody(SenderApplication application, System.String message);
	}
}
