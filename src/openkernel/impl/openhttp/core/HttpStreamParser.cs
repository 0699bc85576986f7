/*
 * Parses an HTTP response incrementally as it arrives in byte buffers, one Parse call per buffer.
 * Header bytes are collected in a list until a blank-line terminator is found. They are then
 * parsed into PTHttpHeaders and reported through the callback, and any bytes left in the same
 * buffer go straight to the body stage. The body is bounded either by a Content-Length count or by
 * a chunked-encoding state machine whose state and remaining chunk size live in fields, so one
 * chunk can span many buffers. Body pieces go to the callback as they arrive and, unless ClearBody
 * was called, are also kept so GetBody can join them.
 */
using System;
using System.Text;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.interfaces;

namespace com.dalrilia.openkernel.impl.openhttp.core
{
	/// <summary>
	/// Stores information about an instance of a HTTP data stream.
	/// </summary>
	public class HttpStreamParser : PTOpenHttpBaseObject
	{
		/// <summary>
		/// States of the chunked decoder held in m_iChunkState: reading the hex size, skipping to
		/// the end of the size line, copying chunk data, skipping trailers after the zero-size
		/// chunk, skipping the CRLF after a chunk, and finished.
		/// </summary>
		private const int PARSING_SIZE = 0;
		private const int SKIP_EXT = 1;
		private const int SKIP_DATA = 2;
		private const int SKIP_FOOTER = 3;
		private const int SKIP_PAD = 4;
		private const int DECODED = 5;
		private const int NOT_APL = 6;

		// The state of this Parser.
		private OKHttpRequestState m_objState = OKHttpRequestState.RECEIVING_RESPONSE_HEADERS; 

		// Array list to hold headers (initially) and chunks of the BODY.
		private XPArrayList m_listResponseHeaderChunks = new XPArrayList(); // contains byte[]
		/// <summary>
		/// Body pieces in arrival order; m_iStoredBodyLength is the sum of their lengths, which
		/// GetBody uses to size the joined array.
		/// </summary>
		private XPArrayList m_listResponseBodyChunked = new XPArrayList();  // contains byte[]
		private int m_iStoredBodyLength = 0;
		// If false, the body is not stored in this object.
		private bool m_bStoreBody = true;

		// The complete (done reading) headers will be stored in here.
		private PTHttpHeaders m_httpHeaders = null;

		// Callback object to receive all the events.
		private IHttpParsingCallbacks m_callback = null;

		// The url of the request; used to get default headers like host
		private IOKUrl m_RequestUrl = null;

		// For Partial Chunking
		private int m_iChunkState = PARSING_SIZE;
		/// <summary>
		/// In PARSING_SIZE this accumulates the hex size; while copying data it holds the bytes
		/// still owed for the current chunk, and it is back to zero once that chunk is fully read.
		/// </summary>
		private int m_iChunkSize = 0;
		/// <summary>
		/// Counts body bytes seen by the non-chunked path and is compared with Content-Length to
		/// decide completion; the chunked path does not update it.
		/// </summary>
		private int m_iBodyBytesProcessed = 0;
				
		/// <summary>
		/// Constructor - Called when we first create a new connection.
		/// </summary>
		public HttpStreamParser(PTOpenHttpService service, IHttpParsingCallbacks callback, IOKUrl url)
			: base(service, "OpenKernel.OpenHttp.Parsing")
		{
			m_callback = callback;
			m_RequestUrl = url;
			m_objState = OKHttpRequestState.RECEIVING_RESPONSE_HEADERS;
		}


		/// <summary>
		/// Returns the parser to reading a fresh header block, as Parse does after a 100 status;
		/// collected header and body pieces are dropped, but a previous ClearBody setting is kept.
		/// </summary>
		public virtual bool ResetState()
		{
			Logger.Debug("ResetState() - resetting parser's state for URL [{0}]", m_RequestUrl.ToString());

			m_iChunkState = PARSING_SIZE;
			m_iChunkSize = 0;
			m_iBodyBytesProcessed = 0;
			m_listResponseHeaderChunks = new XPArrayList();
			m_listResponseBodyChunked = new XPArrayList();
			m_iStoredBodyLength = 0;

			m_objState = OKHttpRequestState.RECEIVING_RESPONSE_HEADERS;
	
			return true;
		}

		/// <summary>
		/// Adds a piece of the header from the given start index to the given end index. If
		/// end index is -1, then to the end of the piece.
		/// </summary>
		private int AddHeaderChunk(byte[] arrData, int iStartIndex, int iEndIndex)
		{
			// The end index is the position of the terminator's final newline, so that byte is not
			// copied; -1 means no terminator was found and everything from the start index is
			// kept. For example, start 0 and end 40 copy bytes 0 to 39.
			int iLen = iEndIndex >= 0 ? iEndIndex - iStartIndex : arrData.Length - iStartIndex;

			byte[] chunk = new byte[iLen];
			XPArray.Copy(arrData, iStartIndex, chunk, 0, chunk.Length);
			m_listResponseHeaderChunks.Add(chunk);

			return m_listResponseHeaderChunks.GetSize();
		}

		/// <summary>
		/// Used to get the headers as a string which can be used to
		/// create the headers framework.
		/// </summary>
		internal virtual string GetHeadersAsString()
		{
			XPStringBuilder xpS = new XPStringBuilder();

			IXPEnumerator iter = m_listResponseHeaderChunks.GetEnumerator();
			while (iter.MoveNext())
			{
				byte[] part = (byte[]) iter.GetCurrent();
				// Each stored piece is decoded separately and appended in arrival order.
				xpS.Append(XPEncoding.GetString(part, "UTF-8"));
			}

			if (Config.HttpTraceBodyAndHeaders())
			{
				Logger.Debug("GetHeadersAsString() - returning [{0}]", xpS.ToString());
			}

			return xpS.ToString();
		}

		private bool ParseBody(byte[] arrData, int iStartIndex)
		{
			if (m_httpHeaders.IsChunked() == true)
			{
				return this.ProcessChunkedData(arrData, iStartIndex);
			}

			return this.ProcessNonChunkedData(arrData, iStartIndex);
		}

		private bool ProcessNonChunkedData(byte[] arrData, int iStartIndex)
		{
			Logger.Debug("ProcessNonChunkedData() - called with {0} bytes of data, start index is {1}.", arrData.Length, iStartIndex);

			// A nonzero start index means the headers ended in this same buffer, so only the bytes
			// after them are body; at zero the caller's array itself is stored and passed on.
			if (iStartIndex > 0)
			{
				byte[] barrBodyChunk = new byte[arrData.Length - iStartIndex];
				XPArray.Copy(arrData, iStartIndex, barrBodyChunk, 0, barrBodyChunk.Length);
				if (m_bStoreBody)
				{
					m_listResponseBodyChunked.Add(barrBodyChunk);
					m_iStoredBodyLength += barrBodyChunk.Length;
				}

				m_callback.OnBodyDataReceived(barrBodyChunk);
				m_iBodyBytesProcessed += barrBodyChunk.Length;
			}
			else
			{
				if (m_bStoreBody)
				{
					m_listResponseBodyChunked.Add(arrData);
					m_iStoredBodyLength += arrData.Length;
				}

				m_callback.OnBodyDataReceived(arrData);
				m_iBodyBytesProcessed += arrData.Length;
			}

			// A Content-Length of -1 never completes here. For example, with Content-Length 100, a
			// first buffer of 60 bytes returns false, and a second buffer of 40 brings the count
			// to 100 and returns true.
			if (m_httpHeaders.GetContentLength() == -1 ||
				m_iBodyBytesProcessed < m_httpHeaders.GetContentLength())
			{
				Logger.Debug("ProcessNonChunkedData() - Got partial response. Waiting for more data.");
				return false;
			}

			Logger.Debug("ProcessNonChunkedData() - Got full response of size [{0}] bytes.", m_iBodyBytesProcessed);
			return true;
		}

		/// <summary>
		/// Returns the value of one ASCII hex digit in either case, or -1 for any other byte; for
		/// example, 'b' gives 11.
		/// </summary>
		private int GetHexDigit(byte bChar)
		{
			if (bChar >= '0' && bChar <= '9')
			{
				return (((int) bChar) - ((int) '0'));
			}
			else if (bChar >= 'a' && bChar <= 'f')
			{
				return 10 + (((int) bChar) - ((int) 'a'));
			}
			else if (bChar >= 'A' && bChar <= 'F')
			{
				return 10 + (((int) bChar) - ((int) 'A'));
			}

			return -1;
		}

		/// <summary>
		/// Decodes chunked encoding byte by byte, resuming in whatever state the previous buffer
		/// left. Trace of "5\r\nhello\r\n0\r\n\r\n": '5' sets size 5, CR moves to SKIP_EXT, LF
		/// moves to SKIP_DATA, "hello" is copied in one step, its CRLF is skipped in SKIP_PAD, '0'
		/// gives size 0, its CRLF leads to SKIP_DATA, the next CR moves to SKIP_FOOTER, and the
		/// final LF returns true.
		/// </summary>
		private bool ProcessChunkedData(byte[] barrStreamData, int iDataStartIndex)
		{
			Logger.Debug("ProcessChunkedData() - called with {0} bytes of data, start index is {1}.", 
				barrStreamData.Length, iDataStartIndex);

			for (int iCount = iDataStartIndex; iCount < barrStreamData.Length; iCount++)
			{
				switch (m_iChunkState)
				{
					case PARSING_SIZE: 
						Logger.Debug("ProcessChunkedData() - Parsing size: [{0}]", m_iChunkSize);
						// The first non-hex byte, such as the CR or the ';' of an extension, ends
						// the size; for example, "1a" gives 1*16+10 = 26.
						int iHexDigit = GetHexDigit(barrStreamData[iCount]);
						if (iHexDigit == -1)
						{
							m_iChunkState = SKIP_EXT;
						}
						else
						{
							m_iChunkSize = (m_iChunkSize * 16) + iHexDigit;
						}
						break;
					case SKIP_EXT:
						// Skipping CRLF.
						Logger.Debug("ProcessChunkedData() - Looking for NL. Chunk size is [{0}]", m_iChunkSize);
						if (barrStreamData[iCount] == '\n') 
						{
							m_iChunkState = SKIP_DATA;
						}
						break;
					case SKIP_DATA:
						// process chunk.
					{
						// Skipping Data.
						Logger.Debug("ProcessChunkedData() - Processing Data. Chunk size is [{0}]", m_iChunkSize);

						// A zero size marks the last chunk; the byte at this position is consumed
						// without being examined.
						if (m_iChunkSize == 0) 
						{
							m_iChunkState = SKIP_FOOTER;					
						} 
						else 
						{
							int iBytesLeft = barrStreamData.Length - iCount;
							// The whole rest of the chunk is in this buffer: copy it, then move
							// the index so that the loop's increment lands on the byte just after
							// it.
							if (iBytesLeft > m_iChunkSize)
							{
								byte[] barrBodyChunk = new byte[m_iChunkSize];
								XPArray.Copy(barrStreamData, iCount, barrBodyChunk, 0, m_iChunkSize);
								if (m_bStoreBody)
								{
									m_listResponseBodyChunked.Add(barrBodyChunk);
									m_iStoredBodyLength += barrBodyChunk.Length;
								}

								m_callback.OnBodyDataReceived(barrBodyChunk);
								iCount += m_iChunkSize - 1;
								m_iChunkSize = 0;
							}
							else
							{
								// Otherwise take everything left and carry the shortfall to the
								// next buffer in m_iChunkSize; an exact fit also comes here and
								// leaves zero.
								byte[] barrBodyChunk = new byte[iBytesLeft];
								XPArray.Copy(barrStreamData, iCount, barrBodyChunk, 0, iBytesLeft);
								if (m_bStoreBody)
								{
									m_listResponseBodyChunked.Add(barrBodyChunk);
									m_iStoredBodyLength += barrBodyChunk.Length;
								}

								m_callback.OnBodyDataReceived(barrBodyChunk);
								iCount += iBytesLeft - 1;
								m_iChunkSize -= iBytesLeft;
							}

							// Once the chunk is finished, the CRLF after it is skipped before the
							// next size line.
							if (0 == m_iChunkSize)
							{
								m_iChunkState = SKIP_PAD;
							}
						}
						break;
					}
					case SKIP_PAD:
						// Skipping CRLF at end of chunk.
						Logger.Debug("ProcessChunkedData() - Skipping padding. Chunk size is [{0}]", m_iChunkSize);

						if ('\n' == barrStreamData[iCount]) 
						{
							m_iChunkState = PARSING_SIZE;
						}
						break;
					case SKIP_FOOTER:
						// Skipping trailing footers.
						Logger.Debug("ProcessChunkedData() - Skipping footer. Chunk size is [{0}]", m_iChunkSize);

						// Looking for '\n'
						if ('\n' == barrStreamData[iCount])
						{
							m_iChunkState = DECODED;							
						}
						else
						{
							// This continue advances the enclosing for loop, passing over every
							// trailer byte that is not a newline.
							continue;
						}
						goto case DECODED; // FALL THROUGH !!
					case DECODED:
						Logger.Debug("ProcessChunkedData() - Decoded. Chunk size is [{0}]", m_iChunkSize);
						return true;
					default:
						throw new XPException("Unexpected chunking parser state.");
				}
			}

			// Got only partial last chunk.
			return false;
		}

		/// <summary>
		/// Joins the stored pieces into one array of m_iStoredBodyLength bytes in arrival order;
		/// after ClearBody it returns null, since nothing is stored then.
		/// </summary>
		public virtual byte[] GetBody()
		{
			byte[] barrResult = null;

			if (m_bStoreBody)
			{
				barrResult = new byte[m_iStoredBodyLength];
				int iOffSet = 0;
				IXPEnumerator iter = m_listResponseBodyChunked.GetEnumerator();
				while (iter.MoveNext())
				{
					byte[] chunk = (byte[]) iter.GetCurrent();
					XPArray.Copy(chunk, 0, barrResult, iOffSet, chunk.Length);
					iOffSet += chunk.Length;
				}
			}

			return barrResult;
		}

		/// <summary>
		/// Drops the collected body pieces and stops storing later ones, which leaves the callback
		/// as the only consumer of body data.
		/// </summary>
		public virtual bool ClearBody()
		{
			m_listResponseBodyChunked = new XPArrayList();
			m_bStoreBody = false;

			return true;
		}

		/// <summary>
		/// Runs one received buffer through the header and body stages, possibly both in one call,
		/// and returns the resulting state; a RECEIVING_* state means more data is expected.
		/// </summary>
		public virtual OKHttpRequestState Parse(byte[] arrData)
		{
			bool bDone = false;
			int iStartIndex = 0;
			while(bDone == false)
			{
				if (OKHttpRequestState.RECEIVING_RESPONSE_HEADERS == m_objState)
				{
					
					// Gives the index in arrData of the terminator's last byte, or -1; the piece
					// up to that point is stored either way, so a terminator split across buffers
					// can be found on the next call.
					int iEndIndex = this.FindResponseHeadersEnd(arrData, iStartIndex);
					AddHeaderChunk(arrData, iStartIndex, iEndIndex);

					bDone = true;
					if (iEndIndex > -1)
					{
						// The Marker for headers-end has been found.
						m_httpHeaders = new PTHttpHeaders(GetParentService(), GetHeadersAsString(), false, m_RequestUrl);
						m_callback.OnResponseHeadersReceived(m_httpHeaders);
						// A 100 interim response is discarded by resetting, so the status line and
						// headers that follow are parsed as a new header block.
						if (100 == m_httpHeaders.GetStatusCode())
						{
							ResetState();
						}
						else
						{
							// A Content-Length of zero means there is no body, so parsing ends
							// without entering the body stage.
							if(0 == m_httpHeaders.GetContentLength())
							{
								m_objState = OKHttpRequestState.DONE;
								break;
								
							}
							else
								m_objState = OKHttpRequestState.RECEIVING_RESPONSE_BODY;
						}

						// Check if the response has more data. This is possible when the
						// receive buffer is larger than the response.
						if (iEndIndex < arrData.Length -1)
						{
							// Bytes after the terminator in this buffer are body, or after a 100
							// the next headers; restarting the loop at the next index hands them
							// to the right stage.
							iStartIndex = iEndIndex + 1;
							bDone = false;
						}
					}
				}
				else if (OKHttpRequestState.RECEIVING_RESPONSE_BODY == m_objState)
				{

					bool bStatus = ParseBody(arrData, iStartIndex);
					if (true == bStatus)
					{
						m_objState = OKHttpRequestState.DONE;
						break;
					}
					else
					{

					// The body is not yet complete; the decoder's position is kept in fields for
					// the next buffer.
					bDone = true;
					}
				}
				else if (OKHttpRequestState.DONE == m_objState)
				{
					break;
				}
			}
				
			// If not done, it's premature case. So, there is more data to come; so, return receiving..
			return m_objState;
		}

		/// <summary>
		/// Searches for LF LF or CR LF CR LF, prefixing the last three stored header bytes so that
		/// a split terminator is still seen, then shifts the index back by the tail length. For
		/// example, tail "a\r\n" and data "\r\nX" match at joined index 1 and return 1 + 3 - 3 + 0
		/// = 1, the LF in arrData.
		/// </summary>
		internal virtual int FindResponseHeadersEnd(byte[] arrData, int iStartIndex)
		{
			byte[] arrTail = GetStoredHeaderTail(3);
			byte[] arrSearch = new byte[arrTail.Length + arrData.Length - iStartIndex];
			XPArray.Copy(arrTail, 0, arrSearch, 0, arrTail.Length);
			XPArray.Copy(arrData, iStartIndex, arrSearch, arrTail.Length, arrData.Length - iStartIndex);

			// The LF LF test comes first at each position, and the four-byte test is bounded so
			// that iCount+3 stays in range.
			for (int iCount = 0; iCount < arrSearch.Length - 1; iCount++)
			{
				if ((arrSearch[iCount] == '\n') && (arrSearch[iCount+1] == '\n'))
				{
					return (iCount + 1) - arrTail.Length + iStartIndex;
				}
				else if ((iCount < arrSearch.Length - 3) && (arrSearch[iCount] == '\r') &&
					(arrSearch[iCount+2] == '\r') && (arrSearch[iCount+1] == '\n') &&
					(arrSearch[iCount+3] == '\n'))
				{
					return (iCount + 3) - arrTail.Length + iStartIndex;
				}
			}

			return -1;
		}

		/// <summary>
		/// Keeps a rolling tail of at most iMaxLength bytes across all stored pieces in order; with
		/// a maximum of 3, pieces "abc" then "d" give "bc" plus "d" = "bcd".
		/// </summary>
		private byte[] GetStoredHeaderTail(int iMaxLength)
		{
			byte[] arrTail = new byte[0];
			IXPEnumerator iter = m_listResponseHeaderChunks.GetEnumerator();
			while (iter.MoveNext())
			{
				byte[] part = (byte[]) iter.GetCurrent();
				int iKeep = Math.Min(iMaxLength, arrTail.Length + part.Length);
				int iFromPart = Math.Min(iKeep, part.Length);
				int iFromTail = iKeep - iFromPart;
				byte[] arrNew = new byte[iKeep];
				XPArray.Copy(arrTail, arrTail.Length - iFromTail, arrNew, 0, iFromTail);
				XPArray.Copy(part, part.Length - iFromPart, arrNew, iFromTail, iFromPart);
				arrTail = arrNew;
			}

			return arrTail;
		}

	}
}
