namespace com.dalrilia.openkernel.pmb
{
	/// <summary>
	/// A received bus message.
	/// </summary>
	public interface IOKPmbMessage
	{
		IOKPmbApplication GetApplication();
		IOKPmbGroup GetGroup();
		System.String GetMessageType();
		byte[] GetMessage();
		System.String GetDestinationName();
		System.String GetSourceName();
	}
}
