using com.dalrilia.openkernel.config;

namespace com.dalrilia.openkernel.pmb
{
	/// <summary>
	/// The low-level message bus: handlers and sends on full channel names
	/// ("//app@group/host/type").
	/// </summary>
	public interface IOKPmb : IOKPmbService
	{
		bool RegisterHandler(string strName, IOKPmbListener handler, object param);
		bool UnRegisterHandler(string strName, IOKPmbListener handler, object param);
		bool SendTo(string strDest, byte[] arrbyteMessage);
		bool SendTo(string strDest, byte[] arrbyteMessage, int nTtl);
		string GenCompName(IOKComponent cConfig, string strAppName, string strGroupName, string strMessageType);
		string GenUniqName(string strPrefix);
		IOKPmbNaming GetNamingService();
		string GetErrorInfo();
	}
}
