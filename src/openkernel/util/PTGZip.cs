/*
 * Gzip compression and decompression of whole byte arrays with SharpZipLib. Unzip decompresses
 * twice. The first pass only counts output bytes through a scratch buffer the size of the input.
 * The stream is then rewound and decompressed again into an array of exactly that size, and a
 * short second read throws XPException.
 */
using XPException = com.dalrilia.openfoundation.util.XPException;
using GZipInputStream = ICSharpCode.SharpZipLib.GZip.GZipInputStream;
using GZipOutputStream = ICSharpCode.SharpZipLib.GZip.GZipOutputStream;
namespace com.dalrilia.openkernel.util
{
	public class PTGZip
	{
		//
		// Unzips the data with GZIPInputStream and returns the uncompressed data.
		//
		public static byte[] Unzip(byte[] data)
		{
			int dataReadCount = 0;
			System.IO.MemoryStream bis = new System.IO.MemoryStream(data);
			GZipInputStream gis = new GZipInputStream(bis);
			byte[] tempbuff = new byte[data.Length];

			int counter;
			while((counter = gis.Read(tempbuff, 0, tempbuff.Length)) > 0)
			{
				dataReadCount += counter;
			}
			
			tempbuff = new byte[dataReadCount];
			bis.Seek(0, System.IO.SeekOrigin.Begin);
			gis = new GZipInputStream(bis);

			int dataRead = 0;
			int r = 0;

			while(dataReadCount > dataRead)
			{
				r = gis.Read(tempbuff, dataRead, dataReadCount - dataRead);
				dataRead += r;

				if(r <= 0)
				{
					break;
				}
			}

			if(dataRead != dataReadCount)
			{
				throw new XPException("PTGZip internal error: expected size: " + dataReadCount 
					+ ". Read size: " + dataRead);
			}

			return tempbuff;
		}

		public static byte[] Zip (byte[] data)
		{
			// The capacity is only a starting size; the stream grows as needed.
			System.IO.MemoryStream bos = new System.IO.MemoryStream(data.Length * 3); // Initial capacity
			GZipOutputStream gos = new GZipOutputStream(bos);

			gos.Write(data, 0, data.Length);
			gos.Flush();
			// Finish writes the gzip trailer; without it, ToArray would return an incomplete
			// stream.
			gos.Finish();

			return bos.ToArray();
		}

		private PTGZip ()
		{
			//not intended to be instantiated
		}
	}
}
