using System;
using System.Runtime.InteropServices;

using com.dalrilia.openkernel.log;



namespace opensslchannel
{
#pragma warning disable 1591

	public partial class SSL_MS
	{

		/// <summary>
		/// Stores the flag in a static global, so the setting applies to every instance rather than
		/// to one connection.
		/// </summary>
		public static void SetValidateServerCertificate([MarshalAs(UnmanagedType.U1)] Boolean flag)
		{
			SslGlobals.g_fValidateServerCertificates = flag;
		}

		public static unsafe void Shutdown()
		{
			if (SslGlobals.hLib != null)
			{
				SslGlobals.FreeLibrary(SslGlobals.hLib);
				// Clearing the handle means a second Shutdown call skips FreeLibrary instead of
				// freeing the same library twice.
				SslGlobals.hLib = null;
			}
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public unsafe Boolean IsDataWaiting()
		{
			// Only checks that a leftover buffer exists, not how many bytes it holds.
			Boolean bResult = ((m_pExtraData != null) ? true : false);
			return bResult;
		}

		public void hh()
		{
			// The runtime finalizer is suppressed first, so Finalize runs here directly and not
			// again during garbage collection.
			GC.SuppressFinalize(this);
			Finalize();
		}

		private int m_cbIoBuf;
		private IntPtr m_hCertStore;
		private uint m_cbMaxMessage;
		private uint m_dwSSPIFlags;
		private Boolean m_bClosePossible;

		private SSL_BUF m_pExtraData;
		private SSL_DATA m_pData;

		//   Logging functions specific to the SSL DLL.
		private IOKLogger m_pLogger;

	}   // end class SSL_MS

#pragma warning restore 1591

}  // end namespace opensslchannel
