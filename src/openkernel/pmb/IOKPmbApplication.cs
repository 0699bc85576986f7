namespace com.dalrilia.openkernel.pmb
{
	/// <summary>
	/// A named bus application: joins and leaves groups, registers handlers and sends.
	/// </summary>
	public interface IOKPmbApplication
	{
		string GetApplicationName();
		IOKPmbGroup Join(string strGroupName);
		IOKPmbGroup Join(string strGroupName, string strAddress);
		void Leave(string strGroupName);
		void RegisterHandler(string strGroupName, string strMessageType, IOKPmbMessageListener handler);
		void Send(string strGroupName, string strMessageType, byte[] arrbyteMessage);
		void SendToMachine(string strGroupName, string strMachineName, string strMessageType, byte[] arrbyteMessage);
		IOKPmbNaming GetNamingService();
	}
}
