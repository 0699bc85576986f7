using System;
using com.dalrilia.openkernel.impl.sharedcache.messages;

namespace com.dalrilia.openkernel.impl.sharedcache.replication
{	
	///<summary>
	/// Defines the necessary interface in a ReplicationManager for queing and
	///  dequeing operations, as well as creating an UpdateCacheMessage
	///</summary>
	public interface IReplicationManager
	{
		/// <summary>
		/// Only the key is queued; CreateMessageForSend builds the message from the key when it is
		/// sent.
		/// </summary>
		void	   QueueMessage		  (Object key);
		Object	  DequeueMessage	   ();
		UpdateCacheMessage  CreateMessageForSend(Object key);
	}
}
