/*
 * Callbacks for socket events: connect, connect failure, readable, writable and exceptions.
 */
using System					;

namespace com.dalrilia.openkernel.impl.openhttp.core.network
{
	public interface IPTAsyncSocketEvent
	{
		bool Connected()			;
		void Readable()				;
		void Writable()				;
		void ConnectFailure()		;
		void Exception(Exception e)	;
	}
}
