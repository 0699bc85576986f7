namespace com.dalrilia.openkernel.log.metadata
{
	/// <summary>
	/// Name/value metadata sent along with a log message.
	/// </summary>
	public interface IOKLogMetadata
	{
		string GetProperty(string name);
		int GetIntProperty(string name, int defaultValue);
	}
}
