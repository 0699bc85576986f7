namespace com.dalrilia.openkernel.log
{
	/// <summary>
	/// A log level: its name and its numeric ID (see OKLogLevels).
	/// </summary>
	public interface IOKLogLevel
	{
		System.String GetName();
		int GetID();
	}
}
