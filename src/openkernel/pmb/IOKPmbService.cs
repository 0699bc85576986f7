using com.dalrilia.openkernel.config;

namespace com.dalrilia.openkernel.pmb
{
	/// <summary>
	/// The message bus service: creates the applications that join groups and send messages.
	/// </summary>
	public interface IOKPmbService
	{
		void init(IOKComponent configComponent);
		void init();
		IOKPmbApplication createApplication(System.String strApplicationName);
		double getVersion();
	}
}
