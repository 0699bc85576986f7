namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// The read side of a streamed HTTP body.
	/// </summary>
	public interface IOKHttpInputStream
	{
		int Read(byte[] arrBuffer, int iOffset, int iLength, int iTimeout);
		int GetStreamBytesBuffered();
		byte[] Read(int iTimeout);
		bool Close();
		bool IsOpen();
	}
}
