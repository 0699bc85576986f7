namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// How long the phases of a request took, in milliseconds.
	/// </summary>
	public interface IOKHttpRequestTimingInfo
	{
		long GetTotalRequestTime();
		long GetNameResolutionTime();
		long GetTransmissionTime();
		long GetReceptionTime();
		bool IsResponseFromCache();
		long GetResponseReceiveStartTime();
	}
}
