namespace com.dalrilia.openlog.impl.messages
{
	/// <summary>
	/// IMessageHandler is used by the Receiver to process OpenLog messages.
	/// </summary>
	public interface IMessageHandler
	{
		/// <summary>
		/// The message arrives as raw bytes together with the address it came from, so an
		/// implementation has to parse the bytes itself.
		/// </summary>
		void OnMessageReceived(byte[] arrbMessage, string sourceAddress);
    }
}
