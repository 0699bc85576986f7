namespace com.dalrilia.openkernel.sharedcache.serialization
{
	/// <summary>
	/// Turns cache messages into bytes and back.
	/// </summary>
	public interface IOKSerializer
	{
		byte[] Serialize(System.Object val);
		System.Object Deserialize(byte[] val);
	}
}
