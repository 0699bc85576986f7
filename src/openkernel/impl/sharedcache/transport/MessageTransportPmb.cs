/*
 * Connects the shared cache to a pmb application. Incoming messages reach one
 * CachePmbMessageListener, which only enqueues them. A receiver thread started in the constructor
 * takes them off the queue and calls the handlers stored in m_handlerTable. RegisterHandler
 * subscribes that listener for a group and message type and records the handler under the key from
 * GetHandlerKey. The receiver rebuilds the same key from each message to find its handlers.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.sharedcache.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.pmb;
using com.dalrilia.openkernel.sharedcache.messages;
using com.dalrilia.openkernel.sharedcache.transport;

namespace com.dalrilia.openkernel.impl.sharedcache.transport
{
	public class MessageTransportPmb : IOKMessageTransport 
	{
	    
	    private IOKLogger m_logger;
	    private IOKPmbApplication m_pmbApplication;
	    private IOKPmbMessageListener m_pmbListener;
	    /// <summary>
	    /// Maps handler keys to lists of IOKMessageHandler. It is shared with the receiver thread,
	    /// and both sides lock this object before using it.
	    /// </summary>
	    private XPHashtable m_handlerTable;
	    private XPThread m_receiverThread;
	    private XPQueue m_messageQueue;
	    
			public MessageTransportPmb( IOKPmbService pmbserv, IOKLogService logService, String applicationName )
			{ 	
				m_pmbApplication = pmbserv.createApplication( applicationName );
				m_handlerTable = new XPHashtable();
				m_messageQueue = new XPQueue();
				m_logger = logService.GetLogger( logService.GetComponent( "OpenKernel.SharedCache" ), this.GetType() );
				
				m_pmbListener = new CachePmbMessageListener( m_messageQueue );
				m_receiverThread = new XPThread( new PmbMessageReceiverRunnable( m_handlerTable, m_messageQueue ) );
				m_receiverThread.SetName( "MessageTransportPmb Receiver" );
				m_receiverThread.Start();
			}
				
			public virtual void JoinGroup( String groupName )
			{
				m_pmbApplication.Join( groupName );
			}
				
			public virtual void LeaveGroup( String groupName )
			{
				m_pmbApplication.Leave( groupName );
			}
			
			public virtual void Send( String groupName, String messageType, byte[] bytes )
			{
				m_pmbApplication.Send( groupName, messageType, bytes );
			}
				
			public virtual void Send( String groupName, String destination, String messageType, byte[] bytes )
			{
				m_pmbApplication.Send( groupName, messageType, bytes );
			}
			
			/// <summary>
			/// Example: application "app", group "g" and type "update" give the key "app/g/update".
			/// </summary>
			public static String GetHandlerKey( String applicationName, String groupName, String messageType )
			{
				return applicationName + "/" + groupName + "/" + messageType;
			}
			
			public virtual void RegisterHandler( String groupName, String messageType, IOKMessageHandler cacheUpdateHandler )
			{
				m_pmbApplication.RegisterHandler( groupName, messageType, m_pmbListener );
				
				String handlerKey = GetHandlerKey( m_pmbApplication.GetApplicationName(), groupName, messageType );
				
				lock( m_handlerTable )
				{
					XPArrayList handlerList;
					
					// A handler is added once per key; registering the same instance again for the
					// same group and type changes nothing.
					if( !m_handlerTable.ContainsKey( handlerKey ) )
					{
						handlerList	= new XPArrayList();
						m_handlerTable.PutElement( handlerKey, handlerList );
					}
					else
					{
						handlerList	= (XPArrayList)m_handlerTable.GetElement( handlerKey );
					}
					
					if( !handlerList.Contains( cacheUpdateHandler ) )
					{
						handlerList.Add( cacheUpdateHandler );
					}
				}
			}
			
		private class CachePmbMessageListener : IOKPmbMessageListener
		{
			private XPQueue m_messageQueue;
			
			internal CachePmbMessageListener( XPQueue messageQueue )
			{
				m_messageQueue = messageQueue;
			}

			/// <summary>
			/// Only enqueues; the handlers run later on the receiver thread.
			/// </summary>
			public virtual void OnMessageReceived( IOKPmbMessage message )
			{
				m_messageQueue.Enqueue( message );
			}
		}
		
	}
}
