using System;
using System.IO;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;

using com.dalrilia.openkernel.log;

namespace opensslchannel
{
	/// <summary>
	/// The TLS client side of one socket, in managed code over System.Net.Security.SslStream. The
	/// socket stays non-blocking and owned by the caller; every call waits on it for at most the
	/// timeout it is given. One SSL_MS is reused for socket after socket, so Authenticate starts
	/// each one afresh.
	/// </summary>
	public partial class SSL_MS
	{
		/// <summary>
		/// A TLS record carries at most 16 KiB of data, so one read of this size takes a whole
		/// record out of the stream and leaves nothing decrypted behind in it.
		/// </summary>
		private const uint SSL_MAX_MESSAGE = 16 * 1024;

		/// <summary>
		/// Must run once before the first Authenticate; Shutdown undoes it.
		/// </summary>
		public static void Init()
		{
			SslGlobals.hLib = new RemoteCertificateValidationCallback(SslGlobals.ValidateServerCertificate);
		}

		public SSL_MS(IOKLogger logger)
		{
			m_pLogger = logger;
			m_cbMaxMessage = SSL_MAX_MESSAGE;
			m_cbIoBuf = (int)m_cbMaxMessage;
			m_bClosePossible = false;
		}

		/// <summary>
		/// Runs the TLS handshake on a connected socket, naming strServerName to the server.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public Boolean Authenticate(Socket socket, String strServerName, uint dwTimeout)
		{
			// State left from the previous socket of this channel is dropped first.
			Finalize();
			if (SslGlobals.hLib == null)
			{
				m_pLogger.Error("Authenticate() - the SSL channel is not initialized.");
				return false;
			}
			try
			{
				SSL_DATA data = new SSL_DATA(socket, dwTimeout, m_cbIoBuf);
				data.m_stream = new SslStream(data.m_socketStream, true, SslGlobals.hLib);
				data.m_stream.AuthenticateAsClient(strServerName, null, SslProtocols.Tls12 | SslProtocols.Tls11 | SslProtocols.Tls, false);
				m_pData = data;
				m_bClosePossible = true;
				m_pLogger.Debug("Authenticate() - handshake with [{0}] done, protocol {1}.", strServerName, data.m_stream.SslProtocol);
				return true;
			}
			catch (Exception e)
			{
				m_pLogger.Warn(e, "Authenticate() - handshake with [{0}] failed.", strServerName);
				return false;
			}
		}

		/// <summary>
		/// Encrypts and sends iLength bytes of arrData from iOffset; true once all are sent.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public Boolean Send(Socket socket, byte[] arrData, int iOffset, int iLength, uint dwTimeout)
		{
			if (m_pData == null)
			{
				return false;
			}
			try
			{
				m_pData.m_socketStream.m_dwTimeout = dwTimeout;
				m_pData.m_stream.Write(arrData, iOffset, iLength);
				return true;
			}
			catch (Exception e)
			{
				m_pLogger.Warn(e, "Send() - sending {0} bytes failed.", (long)iLength);
				return false;
			}
		}

		/// <summary>
		/// Reads decrypted data into the buffer and sets its m_receivedLen. Data left over from an
		/// earlier record is handed out first (IsDataWaiting tells of it). Returns false with
		/// m_receivedLen 0 when the server has closed the connection.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public Boolean Recv(Socket socket, SSL_Recv_Buffer buffer, uint dwTimeout)
		{
			buffer.m_receivedLen = 0;
			if (m_pData == null)
			{
				return false;
			}
			if (m_pExtraData == null)
			{
				int cbRead;
				try
				{
					m_pData.m_socketStream.m_dwTimeout = dwTimeout;
					cbRead = m_pData.m_stream.Read(m_pData.m_pbIoBuffer, 0, m_pData.m_pbIoBuffer.Length);
				}
				catch (Exception e)
				{
					m_pLogger.Debug(e, "Recv() - reading failed.");
					return false;
				}
				if (cbRead <= 0)
				{
					return false;
				}
				m_pExtraData = new SSL_BUF(m_pData.m_pbIoBuffer, 0, cbRead);
			}

			int cbCopy = Math.Min(buffer.m_length, m_pExtraData.cbBuffer);
			Buffer.BlockCopy(m_pExtraData.pvBuffer, m_pExtraData.iOffset, buffer.m_buffer, buffer.m_offset, cbCopy);
			m_pExtraData.iOffset += cbCopy;
			m_pExtraData.cbBuffer -= cbCopy;
			if (m_pExtraData.cbBuffer == 0)
			{
				m_pExtraData = null;
			}
			buffer.m_receivedLen = cbCopy;
			return true;
		}

		/// <summary>
		/// Ends the TLS session on the socket; the socket itself is closed by the caller. With
		/// fShutdown the stream is closed, otherwise its state is only dropped.
		/// </summary>
		[return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
		public Boolean Close(Socket socket, [System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)] Boolean fShutdown)
		{
			if (fShutdown && m_bClosePossible && m_pData != null)
			{
				try
				{
					m_pData.m_stream.Close();
				}
				catch (Exception e)
				{
					m_pLogger.Debug(e, "Close() - closing the SSL stream failed.");
				}
			}
			Finalize();
			return true;
		}

		/// <summary>
		/// Releases the state of the current socket (called by hh and before each handshake).
		/// </summary>
#pragma warning disable 465
		private void Finalize()
#pragma warning restore 465
		{
			m_bClosePossible = false;
			m_pExtraData = null;
			m_pData = null;
		}
	}

	/// <summary>
	/// The caller's buffer for Recv: Recv writes at most m_length bytes from m_offset and sets
	/// m_receivedLen.
	/// </summary>
	public class SSL_Recv_Buffer
	{
		public byte[] m_buffer;
		public int m_offset;
		public int m_length;
		public int m_receivedLen;

		public SSL_Recv_Buffer(byte[] buffer, int offset, int length)
		{
			m_buffer = buffer;
			m_offset = offset;
			m_length = length;
			m_receivedLen = 0;
		}
	}

	/// <summary>
	/// Settings shared by all channels. hLib holds the certificate check the channels use; it is
	/// set by SSL_MS.Init and cleared by SSL_MS.Shutdown.
	/// </summary>
	internal static class SslGlobals
	{
		internal static volatile bool g_fValidateServerCertificates = false;
		internal static RemoteCertificateValidationCallback hLib = null;

		/// <summary>
		/// Nothing is loaded in managed code, so nothing is freed; Shutdown clears hLib after this.
		/// </summary>
		internal static void FreeLibrary(RemoteCertificateValidationCallback lib)
		{
		}

		/// <summary>
		/// Any server certificate is taken unless validation is on; then only one with no errors.
		/// </summary>
		internal static bool ValidateServerCertificate(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors errors)
		{
			return !g_fValidateServerCertificates || errors == SslPolicyErrors.None;
		}
	}

	/// <summary>
	/// Decrypted bytes not yet handed to the caller: cbBuffer bytes of pvBuffer from iOffset.
	/// </summary>
	internal class SSL_BUF
	{
		internal byte[] pvBuffer;
		internal int iOffset;
		internal int cbBuffer;

		internal SSL_BUF(byte[] buffer, int offset, int count)
		{
			pvBuffer = buffer;
			iOffset = offset;
			cbBuffer = count;
		}
	}

	/// <summary>
	/// The TLS session of one socket: the SslStream, the socket stream under it and the buffer
	/// records are decrypted into.
	/// </summary>
	internal class SSL_DATA
	{
		internal SslStream m_stream;
		internal SslSocketStream m_socketStream;
		internal byte[] m_pbIoBuffer;

		internal SSL_DATA(Socket socket, uint dwTimeout, int cbIoBuffer)
		{
			m_socketStream = new SslSocketStream(socket, dwTimeout);
			m_pbIoBuffer = new byte[cbIoBuffer];
		}
	}

	/// <summary>
	/// The raw bytes of a non-blocking socket as a blocking stream for SslStream: each read or
	/// write waits until the socket is ready, for at most m_dwTimeout milliseconds.
	/// </summary>
	internal class SslSocketStream : Stream
	{
		private Socket m_socket;
		internal uint m_dwTimeout;

		internal SslSocketStream(Socket socket, uint dwTimeout)
		{
			m_socket = socket;
			m_dwTimeout = dwTimeout;
		}

		private int TimeoutMicroSec()
		{
			return m_dwTimeout >= int.MaxValue / 1000 ? -1 : (int)m_dwTimeout * 1000;
		}

		public override int Read(byte[] buffer, int offset, int count)
		{
			while (true)
			{
				if (!m_socket.Poll(TimeoutMicroSec(), SelectMode.SelectRead))
				{
					throw new IOException("Timed out waiting for data from the server.");
				}
				try
				{
					// A closed connection polls readable and reads 0 bytes.
					return m_socket.Receive(buffer, offset, count, SocketFlags.None);
				}
				catch (SocketException e)
				{
					if (e.SocketErrorCode != SocketError.WouldBlock)
					{
						throw;
					}
				}
			}
		}

		public override void Write(byte[] buffer, int offset, int count)
		{
			while (count > 0)
			{
				if (!m_socket.Poll(TimeoutMicroSec(), SelectMode.SelectWrite))
				{
					throw new IOException("Timed out sending data to the server.");
				}
				try
				{
					int sent = m_socket.Send(buffer, offset, count, SocketFlags.None);
					offset += sent;
					count -= sent;
				}
				catch (SocketException e)
				{
					if (e.SocketErrorCode != SocketError.WouldBlock)
					{
						throw;
					}
				}
			}
		}

		public override void Flush()
		{
		}

		public override bool CanRead { get { return true; } }
		public override bool CanWrite { get { return true; } }
		public override bool CanSeek { get { return false; } }
		public override long Length { get { throw new NotSupportedException(); } }
		public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
		public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
		public override void SetLength(long value) { throw new NotSupportedException(); }
	}
}
