/*
 * Writes trace messages and reports whether tracing is enabled.
 */
using System ;

namespace com.dalrilia.server
{
	public interface IPTTrace
	{
		bool GetEnabled();
		void Trace(String bstrMessage);
	}
}
