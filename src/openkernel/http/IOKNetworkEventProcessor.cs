using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openkernel.http
{
	/// <summary>
	/// Gets the network events of one connection from a selector: connect, read, write, error and
	/// close, and carries the connection's endpoint, attachments and tunnel state.
	/// </summary>
	public interface IOKNetworkEventProcessor
	{
		bool OnReadData(OKBuffer byteBuffer);
		OKBuffer OnWriteData();
		int OnDataWritten(OKBuffer byteBuffer, int iBytesWritten);
		int OnConnect(bool bSuccessful);
		OKBuffer GetByteBuffer(bool bForReading);
		OKIPAddress GetRemoteIPAddress();
		int GetRemotePort();
		int GetURLPort();
		String GetRemoteHostName();
		void SetAttachment(Object key, Object sc);
		Object GetAttachment(Object key);
		bool IsSettingUpTunnel();
		bool ShouldBeTunnelled();
		Object GetTunnelData();
		void SetTunnelData(Object data);
		bool IsSecure();
		void OnError(XPException e);
		void OnClose();
	}
}
