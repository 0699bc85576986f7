/*
 * Converts ints, longs, UTF-8 strings and typed name/value fields to and from big-endian bytes at
 * caller-given offsets in a byte array. Each write method returns the offset just past what it
 * wrote, so calls can be chained, which is how writeField lays out a record. readObject reads a
 * value back when given the type code and length that writeField stored before it. Callers must
 * size the buffer, because writing or reading past its end throws IndexOutOfRangeException.
 */
using System;
using com.dalrilia.openfoundation.util;
namespace com.dalrilia.usagetracker.openusage
{
    public class Util
    {
        public const string ENCODING_FORMAT = "UTF-8";
        public Util()
        {
        }

        public static void writeInt(int _integer, byte[] buffer, int offset) => writeInteger(_integer, buffer, offset);

        /// <summary>
        /// Writes the most significant byte first by filling backwards from offset+3, so 0x01020304
        /// at offset 0 becomes bytes 01 02 03 04, and the method returns 4.
        /// </summary>
        public static int writeInteger(int _integer, byte[] buffer, int offset)
        {
            int temp = _integer;
            offset += 3;
            for (int i = 0; i < 4; i++)
            {
                buffer[offset - i] = (byte)(temp & 255);
                temp >>= 8;
            }
            return offset + 1;
        }
        /// <summary>
        /// Uses the same backwards fill over 8 bytes and returns offset+8.
        /// </summary>
        public static int writeLong(long _long, byte[] buffer, int offset)
        {
            long temp = _long;
            offset += 7;
            for (int i = 0; i < 8; i++)
            {
                buffer[offset - i] = (byte)(temp & 255);
                temp >>= 8;
            }
            return offset + 1;
        }
        /// <summary>
        /// The returned offset advances by the encoded byte count, which can be larger than the
        /// string's character count.
        /// </summary>
        public static int writeString(String fValue, byte[] buffer, int offset)
        {
            byte[] temp = stringToBytes(fValue);
            for (int i = 0; i < temp.Length; i++)
                buffer[i + offset] = temp[i];
            return offset + temp.Length;
        }

        public static int readInt(byte[] buffer, int offset) => readInteger(buffer, offset);
        /// <summary>
        /// Rebuilds the value that writeInteger wrote, so bytes 01 02 03 04 give 0x01020304.
        /// Shifting the first byte by 24 restores the sign bit, so negative values round-trip.
        /// </summary>
        public static int readInteger(byte[] buffer, int offset)
        {
            int rv = 0;
            int shift = 24;
            for (int i = 0; i < 4; i++)
            {
                rv += (255 & buffer[offset + i]) << shift;
                shift -= 8;
            }
            return rv;
        }
        public static long readLong(byte[] buffer, int offset)
        {
            long rv = 0;
            int shift = 56;
            for (int i = 0; i < 8; i++)
            {
                // The byte is widened to long before shifting, because an int shifted by 56 would
                // only shift by 56 & 31 = 24.
                long tempbf = 255 & buffer[offset + i];
                rv += tempbf << shift;
                shift -= 8;
            }
            return rv;
        }
        public static String bytesToString(byte[] b, int offset, int length) => readString(b, offset, length);

        public static String readString(byte[] b, int offset, int length)
        {
            byte[] buf = new byte[length];
            for (int i = 0; i < length; i++)
                buf[i] = b[i + offset];
            return XPEncoding.GetString(buf, ENCODING_FORMAT);
        }
        /// <summary>
        /// The type codes match the ones writeField emits. length is used only for strings, and any
        /// other code returns null.
        /// </summary>
        public static Object readObject(byte[] b, int offset, int length, int type)
        {
            if (type == 1)
                return readInteger(b, offset);
            else if (type == 2)
                return readLong(b, offset);
            else if (type == 3)
                return readString(b, offset, length);
            else if (type == 4)
            {
                long millis = readLong(b, offset);
                return new XPDateTime(millis);
            }
            else
                return null;
        }

        public static Byte[] stringToBytes(String _str) => XPEncoding.GetBytes(_str, ENCODING_FORMAT);
        /// <summary>
        /// A record is the name length (4 bytes), the name bytes, the type code (4 bytes), the
        /// value length (4 bytes) and the value. A value of any other type, or null, writes only
        /// the name length and name.
        /// </summary>
        public static int writeField(int offset, String fName, Object fValue, byte[] buffer)
        {
            byte[] tempByteKey = stringToBytes(fName);
            offset = writeInteger(tempByteKey.Length, buffer, offset);
            offset = writeString(fName, buffer, offset);
            if (fValue is int)
            {
                offset = writeInteger(1, buffer, offset);
                offset = writeInteger(4, buffer, offset);
                offset = writeInteger((int)fValue, buffer, offset);
            }
            else if (fValue is long)
            {
                offset = writeInteger(2, buffer, offset);
                offset = writeInteger(8, buffer, offset);
                offset = writeLong((long)fValue, buffer, offset);
            }
            else if (fValue is XPDateTime)
            {
                // Dates take type code 4 and are stored as a long millisecond count, which
                // readObject turns back into an XPDateTime.
                offset = writeInteger(4, buffer, offset);
                offset = writeInteger(8, buffer, offset);
                offset = writeLong(((XPDateTime)fValue).GetTimeInMilliSeconds(), buffer, offset);
            }
            else if (fValue is String)
            {
                // The string is encoded first so the length prefix counts bytes, not characters.
                byte[] temp = stringToBytes((String)fValue);
                offset = writeInteger(3, buffer, offset);
                offset = writeInteger(temp.Length, buffer, offset);
                offset = writeString((String)fValue, buffer, offset);
            }
            return offset;
        }
    }
}
