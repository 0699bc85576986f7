using com.dalrilia.openkernel.log;

namespace com.dalrilia.openlog
{
	/// <summary>
	/// The logger OpenLogService hands out (implemented by OpenLoggerImpl).
	/// </summary>
	public interface OpenLogger : IOKLogger
	{
	}
}
