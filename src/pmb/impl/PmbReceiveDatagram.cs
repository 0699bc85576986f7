using System;

namespace com.dalrilia.pmb.impl
{

	/// <summary> 
	/// PmbReceiveDatagram This class codifies the structure of a
	/// Datagram + IP Address combination. It is used so
	/// that we can get the name of the sending machine which
	/// we need for SendTo's.
	/// </summary>
	public class PmbReceiveDatagram
	{
		internal byte[] _recvData;
		internal int _recvLen;
		internal System.String _fromAddress;
		
		internal PmbReceiveDatagram(int bufferSize)
		{
			// The buffer is sized as the caller asks; the receive socket then replaces it with one of the largest packet.
			_recvData = new byte[bufferSize];
		}
	}
}
