/*
 * Polls the shared message queue on its own thread. It passes each message's source, destination
 * and payload to every handler registered for its application, group and message type, and drops
 * messages that have no handlers.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.sharedcache.util;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.openkernel.sharedcache;
using com.dalrilia.openkernel.sharedcache.messages;

namespace com.dalrilia.openkernel.impl.sharedcache.transport
{

	public class PmbMessageReceiverRunnable : IXPRunnable
	{
		private XPQueue m_messageQueue;
		private XPHashtable m_handlerTable;
		private int m_sleepDelayMS = 500;
		private bool m_run = true;
		
		public PmbMessageReceiverRunnable( XPHashtable handlerTable, XPQueue messageQueue )
		{
			m_handlerTable = handlerTable;
			m_messageQueue = messageQueue;
		}
		
		public virtual void run()
		{
			while( m_run )
			{
				IOKPmbMessage message = (IOKPmbMessage)m_messageQueue.Dequeue();
				
				if( message != null )
				{
					byte[] bytes	= message.GetMessage();
					String application	= message.GetApplication().GetApplicationName();
					String groupName	= message.GetGroup().GetGroupName();
					String messageType	= message.GetMessageType();
					String handlerKey	= MessageTransportPmb.GetHandlerKey( application, groupName, messageType );
		
					// Handlers are called while this lock is held, so a RegisterHandler call on
					// another thread waits until the dispatch ends.
					lock( m_handlerTable )
					{
						XPArrayList	handlerList	= (XPArrayList)m_handlerTable.GetElement( handlerKey );
						
						if( handlerList != null && !handlerList.IsEmpty() )
						{		
							IXPEnumerator enumerator = handlerList.GetEnumerator();
							
							while( enumerator.MoveNext() )
							{
								IOKMessageHandler handler = (IOKMessageHandler)enumerator.GetCurrent();
								if( handler != null )
								{
									handler.OnMessageReceived( message.GetSourceName(), message.GetDestinationName(), bytes );
								}
							}
						}
					}
				}
		
				// The sleep runs after every pass, including one that handled a message, so the
				// queue drains at about one message per 500 ms plus handler time.
				XPThread.Sleep( m_sleepDelayMS );
			}
		}
		  
	}
}
