namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// The write side of a streamed HTTP body.
	/// </summary>
	public interface IOKHttpOutputStream
	{
		int Write(byte[] arrBuffer, int iOffset, int iLength);
		bool Put(byte[] arrBuffer);
		bool Push(byte[] arrBuffer);
		int GetStreamBytesBuffered();
		bool IsOpen();
	}
}
