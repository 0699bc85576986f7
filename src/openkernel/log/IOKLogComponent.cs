namespace com.dalrilia.openkernel.log
{
	/// <summary>
	/// A named log component whose levels can be checked and switched on or off.
	/// </summary>
	public interface IOKLogComponent
	{
		System.String GetName();
		bool IsDebugEnabled();
		bool IsInfoEnabled();
		bool IsWarnEnabled();
		bool IsErrorEnabled();
		bool IsFatalEnabled();
		bool IsActionEnabled();
		bool IsFunctionEnabled();
		bool IsPerformanceEnabled();
		bool IsEnabled(IOKLogLevel level);
		void Enable(IOKLogLevel level, bool enable);
		void EnableAllLevels(bool enable);
	}
}
