/*
 * Joins and leaves groups, sends cache messages by group and message type, and routes messages
 * received to handlers registered per group and type.
 */
using com.dalrilia.openkernel.sharedcache.messages;

namespace com.dalrilia.openkernel.sharedcache.transport
{
	/// <summary>
	/// Carries cache messages between the members of a group.
	/// </summary>
	public interface IOKMessageTransport
	{
		void JoinGroup(System.String groupName);
		void LeaveGroup(System.String groupName);
		void Send(System.String groupName, System.String messageType, byte[] bytes);
		/// <summary>
		/// Unlike the overload above, this one also takes a destination.
		/// </summary>
		void Send(System.String groupName, System.String destination, System.String messageType, byte[] bytes);
		/// <summary>
		/// The handler receives the messages of this group and message type.
		/// </summary>
		void RegisterHandler(System.String groupName, System.String messageType, IOKMessageHandler cacheUpdateHandler);
	}
}
