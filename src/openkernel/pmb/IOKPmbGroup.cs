/*
 * Declares the operations on one joined bus group: naming it, leaving it, registering a handler
 * per message type, and sending messages by type.
 */
namespace com.dalrilia.openkernel.pmb
{
	/// <summary>
	/// A group an application has joined.
	/// </summary>
	public interface IOKPmbGroup
	{
		System.String GetGroupName();
		void Leave();
		void RegisterHandler(System.String strMessageType, IOKPmbMessageListener handler);
		void Send(System.String strMessageType, byte[] arrbyteMessage);
		void SendToMachine(System.String strMachineName, System.String strMessageType, byte[] arrbyteMessage);
	}
}
