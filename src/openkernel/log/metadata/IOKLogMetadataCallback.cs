namespace com.dalrilia.openkernel.log.metadata
{
	/// <summary>
	/// Asked for metadata to add to each log message.
	/// </summary>
	public interface IOKLogMetadataCallback
	{
		IOKLogMetadata GetMetadata();
	}
}
