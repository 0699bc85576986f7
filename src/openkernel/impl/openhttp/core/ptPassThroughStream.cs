/*
 * Carries byte chunks from a writer to a reader through an in-memory queue. Put and Write append
 * at the tail, while Push and the partial-read path put chunks back at the head. Read takes whole
 * chunks from the head, waiting on the list's monitor until one arrives or the timeout passes. The
 * list is both the lock for the queue and its byte count and the monitor that writers pulse. After
 * each read, and on Close, the optional callback is told that space may be free.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.impl.openhttp.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.interfaces;
using System.Threading;
namespace com.dalrilia.openkernel.impl.openhttp.core
{
	/// <summary>
	/// PTPassThroughStream - buffers written chunks until they are read back.
	/// </summary>
	public class PTPassThroughStream : PTOpenHttpBaseObject, IOKHttpInputStream, IOKHttpOutputStream
	{
		/// <summary>
		/// Oldest chunk first; every change to it happens under its own lock together with
		/// m_iBytesBuffered, which holds the sum of the chunk lengths.
		/// </summary>
		XPArrayList m_arrWrittenChunks = new XPArrayList();
		int m_iBytesBuffered = 0;//In bytes;
		/// <summary>
		/// Cleared only by Close; afterwards Put throws, but chunks already buffered can still be
		/// read.
		/// </summary>
		bool m_bOpened = true;
		IHttpStreamingCallback m_callback = null;

		public PTPassThroughStream(PTOpenHttpService parentService, IHttpStreamingCallback callback):base(parentService){
			m_callback = callback;
		}
		/**
		 * IOKHttpInputStream another form of "Read"
		 */
		public virtual int Read(byte[] arrBuffer, int iOffset, int iLength, int iTimeout)
		{
			byte[] arrRead = Read(iTimeout);
			if (null == arrRead) {
				return 0;
			}
			if (iLength > arrRead.Length) {
				iLength = arrRead.Length;
			}
			XPArray.Copy(arrRead, 0, arrBuffer, iOffset, iLength);
			// A chunk longer than the caller's room is split: a 10-byte chunk with iLength 4
			// copies 4 bytes and puts the other 6 back at the head, so they are read next.
			if (iLength < arrRead.Length) {
				byte[] arrPushBack = new byte[arrRead.Length - iLength];
				XPArray.Copy(arrRead, iLength, arrPushBack, 0, arrRead.Length - iLength);
                
				lock (m_arrWrittenChunks) 
				{
					m_arrWrittenChunks.Insert(0, arrPushBack);
					m_iBytesBuffered += arrPushBack.Length;
				}
			}
			return iLength;
		}

		/**
		 * IOKHttpInputStream
    	 * Gets info on the number of bytes available without blocking. * 
		 */
		public virtual int GetStreamBytesBuffered()
		{
			int iRet = 0;
			lock (m_arrWrittenChunks) 
			{
				iRet = m_iBytesBuffered;
			}
			return iRet;
		}
		/**
		 * IOKHttpInputStream 
		 */
		public virtual byte[] Read(int iTimeout) 
		{
			byte[] objRetBuffer = null;
			// The deadline is fixed once, so each wake-up waits only for the time left; with a
			// timeout of zero or less, an empty queue returns null at once.
			long lTimeoutTick = XPSystem.GetCurrentTimeMilliSec() + iTimeout;
			lock(m_arrWrittenChunks)
			{
				while (m_arrWrittenChunks.IsEmpty()) 
				{
					try 
					{
						long lCurrentTime = lTimeoutTick - XPSystem.GetCurrentTimeMilliSec();
						if (lCurrentTime > 0) 
						{
							Monitor.Wait(m_arrWrittenChunks, (int)lCurrentTime);
						} 
						else 
						{
							break;
						}
					} 
					catch (Exception) 
					{
					}
				}
				if (!m_arrWrittenChunks.IsEmpty()) 
				{
					objRetBuffer = (byte[]) m_arrWrittenChunks.RemoveAt(0);
					m_iBytesBuffered -= objRetBuffer.Length;
					Monitor.Pulse(m_arrWrittenChunks);
				}
			}
			// Runs outside the lock, and also when the wait timed out with nothing read.
			if (null != m_callback) 
			{
				m_callback.OnStreamSpaceAvailable(this);
			}
			return objRetBuffer;
		}

		/**
		 * IOKHttpInputStream
		 * Closes the read side of the bit bucket
		 */
		public virtual bool Close() 
		{
			m_bOpened = false;
			if (null != m_callback) 
			{
				m_callback.OnStreamSpaceAvailable(this);
			}
			return false;
		}

		/**
		 * IOKHttpInputStream
		 */
		public virtual bool IsOpen() 
		{
			bool retBool=false;
			lock (m_arrWrittenChunks) 
			{
				retBool = (m_iBytesBuffered > 0);
			}
			// After Close the stream still reports open while unread bytes remain.
			return m_bOpened ? true : retBool ;
		}

		/**
		 * IOKHttpOutputStream
		 */
		public virtual int Write(byte[] arrBuffer, int iOffset, int iLength) 
		{
			// The slice is copied, so later changes to the caller's buffer do not reach the queue.
			byte[] arrTemp = new byte[iLength];
			XPArray.Copy(arrBuffer, iOffset, arrTemp, 0, iLength);
			Put(arrTemp);
			return arrTemp.Length;
		}
		
		/**
		 * IOKHttpOutputStream
		 */
		public virtual bool Put(byte[] arrBuffer) 
		{
			if (null == arrBuffer) {
				return false;
			}
			if (!m_bOpened) {
				throw new XPException();
			}
			lock (m_arrWrittenChunks) 
			{
				m_arrWrittenChunks.Add(arrBuffer);
				m_iBytesBuffered += arrBuffer.Length;
				Monitor.Pulse(m_arrWrittenChunks);
			}
			return true;
		}
        
		/**
		 * IOKHttpOutputStream
		 */
		public virtual bool Push(byte[] arrBuffer) 
		{
			if (null == arrBuffer) {
				return false;
			}
			lock (m_arrWrittenChunks) 
			{
				m_arrWrittenChunks.Insert(0, arrBuffer);
				m_iBytesBuffered += arrBuffer.Length;
				Monitor.Pulse(m_arrWrittenChunks);
			}
			return true;
		}
	}
} // namespace com.dalrilia.openkernel.impl.openhttp.core
