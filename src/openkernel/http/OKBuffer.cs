/*
 * Wraps a byte array as a window of start index and length, keeping the array reference itself, so
 * GetData returns the caller's array. The constructor requires start + length to fit: a 10-byte
 * array with start 4 and length 8 needs 12 and throws XPIllegalArgumentException. SetLength takes
 * its value without a check, and reset widens the window to the whole array.
 */
using XPIllegalArgumentException = com.dalrilia.openfoundation.util.XPIllegalArgumentException;
namespace com.dalrilia.openkernel.http
{
	public class OKBuffer
	{
		private byte[] _arrData;
		private int _startIndex;
		private int _length;
		private int _capacity;

		private OKBuffer()
		{
		}

		private OKBuffer(byte[] arrData, int startIndex, int length)
		{
			if (arrData.Length < startIndex + length)
			{

				// Invalid parameter values
				throw new XPIllegalArgumentException();
			}
			_arrData = arrData;
			_startIndex = startIndex;
			_length = length;
			_capacity = arrData.Length;
		}

		public static OKBuffer wrap(byte[] arrData)
		{
			return new OKBuffer(arrData, 0, arrData.Length);
		}

		public static OKBuffer wrap(byte[] arrData, int iStart, int iLength)
		{
			return new OKBuffer(arrData, iStart, iLength);
		}

		/// <summary>
		/// **  NOTE  **  For internal use only
		/// </summary>
		public virtual int SetLength(int iNewLength)
		{
			_length = iNewLength;
			return _length;
		}

		public virtual int GetStartIndex()
		{
			return _startIndex;
		}

		public virtual int GetLength()
		{
			return _length;
		}

		public virtual byte[] GetData()
		{
			return _arrData;
		}

		public virtual void reset()
		{
			_startIndex = 0;
			_length = _capacity;
		}
	}
}
