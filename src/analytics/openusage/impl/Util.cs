using System;
using System.Text;
using System.Globalization;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.analytics.openusage.impl
{
	/// <summary>
	/// Utility methods and constants to be used by the OpenUsage package
	/// </summary>
	public class Util
	{
		/*
		 * Types: 
		 * integer = 1
		 * long = 2
		 * string = 3
		 * date = 4
		 * float = 5
		 * double = 6
		 * bool = 7 */
		public const string ENCODING_FORMAT = "UTF-8";

		/// <summary>
		/// Public methods.
		/// Writes a given integer to a buffer, returns length after write.
		/// </summary>
		public static int writeInteger(int anInteger, byte[] buffer, int offset)
		{
			// Big-endian: the low byte goes to offset+3 and the high byte to offset. 258
			// (0x00000102) is written as 0,0,1,2. The return value is the next free offset
			// (offset+4), not a length.
			int value = anInteger;

			offset = offset + 3;
			for (int i = 0; i < 4; ++i)
			{
				buffer[offset - i] = (byte)(value & 0xff);
				value >>= 8;
			}

			return offset + 1;
		}

		/// <summary>
		/// Writes a given float to a buffer, returns length after write.
		/// </summary>
		public static int writeFloat(float aFloat, byte[] buffer, int offset)
		{
			// Floats and doubles are sent as text in the invariant culture, not raw bits, so the
			// byte count varies with the value.
			string value = aFloat.ToString(CultureInfo.InvariantCulture);
			return writeString(value, buffer, offset);
		}

		/// <summary>
		/// Writes a given double to a buffer, returns length after write.
		/// </summary>
		public static int writeDouble(double aDouble, byte[] buffer, int offset)
		{
			string value = aDouble.ToString(CultureInfo.InvariantCulture);
			return writeString(value, buffer, offset);
		}

		/// <summary>
		/// Writes a given long to a buffer, returns length after write.
		/// </summary>
		public static int writeLong(long aLong, byte[] buffer, int offset)
		{
			long value = aLong;

			// Same big-endian layout as writeInteger, over 8 bytes; returns offset+8.
			offset = offset + 7;
			for (int i = 0; i < 8; ++i)
			{
				buffer[offset - i] = (byte)(value & 0xff);
				value >>= 8;
			}

			return offset + 1;
		}

		/// <summary>
		/// Writes a given String to a buffer, returns length after write.
		/// </summary>
		public static int writeString(string fValue, byte[] buffer, int offset)
		{
			// The buffer must already hold temp.Length bytes from offset; nothing grows it.
			// getFieldSize gives the size to allocate.
			byte[] temp = Util.stringToBytes(fValue);
			for (int i = 0; i < temp.Length; i++)
			{
				buffer[i + offset] = temp[i];
			}

			return offset + temp.Length;
		}

		/// <summary>
		/// Writes a given boolean to a buffer, returns length after write.
		/// </summary>
		public static int writeBoolean(bool aBoolean, byte[] buffer, int offset)
		{
			// true is stored as the 4-byte integer 1 and false as 0.
			int c = 0;
			if (aBoolean.Equals(true))
			{
				c = 1;
			}

			return writeInteger(c, buffer, offset);
		}

		/// <summary>
		/// ** More public methods -- read methods ** *
		/// </summary>
		public static int readInteger(byte[] buffer, int offset)
		{
			//first test for array out of bounds - ie = invalid bytes received fromremote service
			if (buffer.Length < offset + 4)
			{
                // This only logs. The loop below still throws IndexOutOfRangeException on a short
                // buffer.
                Logger.log(8, "Throwing ArrayIndexOutOfBoundsException: byte array is shorter than expected! needs to be at least " + (offset + 4) + " long, but was only " + buffer.Length);
			}

			int number = 0;
			int shift = 24;

			for (int i = 0; i < 4; i++)
			{
				// Bytes are masked to 0..255 before shifting, and the 24-bit shift lets a top byte
				// of 0x80 or above yield a negative int, so 255,255,255,255 reads as -1.
				number += ((0xff) & buffer[i + offset]) << shift;
				shift = shift - 8;
			} // End of for...

			return number;
		}


		/// <summary>
		/// Reads a float out of a buffer, using the specified offset and length.
		/// </summary>
		public static ASFloat readFloat(byte[] buffer, int offset, int length)
		{
			string str = readString(buffer, offset, length);
			return new ASFloat(str);
		}

		/// <summary>
		/// Reads a double out of a buffer, using the specified offset and length.
		/// </summary>
		public static ASFloat readDouble(byte[] buffer, int offset, int length)
		{
			string str = readString(buffer, offset, length);
			return new ASFloat(str);
		}

		/// <summary>
		/// Reads a long out of a buffer, using the given offset
		/// </summary>
		public static long readLong(byte[] buffer, int offset)
		{
            if (buffer.Length < offset + 8)
            {
                Logger.log(8, "Throwing ArrayIndexOutOfBoundsException: byte array is shorter than expected! needs to be at least " + (offset + 8) + " long, but was only " + buffer.Length);
            }
			long number = 0;
			int shift = 56;

			for (int i = 0; i < 8; i++)
			{
				long part = 0;
				// Widening to long before the shift keeps shifts of 32 and above from wrapping as
				// they would on an int.
				part = ((0xff) & buffer[i + offset]);
			    number += part << shift;
				shift = shift - 8;
			} // End of for...

			return number;
		}
		// End of read...

		/// <summary>
		/// Reads a string out of a buffer, using the specified offset and length
		/// </summary>
		public static string readString(byte[] b, int offset, int length)
		{
            if (b.Length < offset + length)
            {
                Logger.log(8, "Throwing ArrayIndexOutOfBoundsException: byte array is shorter than expected! needs to be at least " + (offset + length) + " long, but was only " + b.Length);
            }
			// If b is too short, the copy throws despite the log above. A length of 0 returns an
			// empty string.
			byte[] sb = new byte[length];
			for (int j = 0; j < length; j++)
			{
				sb[j] = b[j + offset];
			}

			return XPEncoding.GetString(sb, ENCODING_FORMAT);
		}

		/// <summary>
		/// Reads a boolean out of a buffer, using the specified offset
		/// </summary>
		public static bool readBoolean(byte[] buffer, int offset)
		{
			int value = readInteger(buffer, offset);

			// Any value below 1, including negatives, reads as false; any positive value reads as
			// true.
			if (value < 1)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Reads an arbitrary object from a buffer, using the specified offset and length
		/// </summary>
		public static object readObject(byte[] b, int offset, int length, int type)
		{
			// Type codes match the writer: 1 int, 2 long, 3 string, 4 date, 5 float, 6 double, 7
			// bool. length is used only for 3, 5 and 6.
			if (type == 1)
			{
				return readInteger(b, offset);
			} // End of if ...
			else if (type == 2)
			{
				return readLong(b, offset);
			}
			else if (type == 5)
			{
				return readFloat(b, offset, length);
			}
			else if (type == 6)
			{
				return readDouble(b, offset, length);
			}
			else if (type == 3)
			{
				return readString(b, offset, length);
			}
			else if (type == 4)
			{
				// A date travels as milliseconds in 8 big-endian bytes.
				long time = readLong(b, offset);
				return new XPDateTime(time);
			}
			else if (type == 7)
			{
				return readBoolean(b, offset);
			}
			else
			{
                Logger.log(8, "Could not read object!  Type invalid: " + type);
				return null;
			} // End of if ...
		}

		/// <summary>
		/// Converts a string into a byte[] using the encoding constant.
		/// </summary>
		public static byte[] stringToBytes(string _str)
		{
			return XPEncoding.GetBytes(_str, ENCODING_FORMAT);
		}

		/// <summary>
		/// Writes a field (name and type) and the field's value into a buffer.
		/// Returns the length after the write to the bytes.
		/// </summary>
		public static int writeField(int offset, string fName, object fValue, byte[] buffer)
		{
			// first, write the field's name
			byte[] nameBytes = Util.stringToBytes(fName);

			// Field layout: name length (4), name bytes, type code (4), value length (4), value
			// bytes. The name "id" with int 7 takes 4+2+4+4+4 = 18 bytes.
			offset = Util.writeInteger(nameBytes.Length, buffer, offset);
			offset = Util.writeString(fName, buffer, offset);

			// second, write the field's value type
			// need to differentiate between int, long or string
			if (fValue is int)
			{
				offset = Util.writeInteger(1, buffer, offset);
				offset = Util.writeInteger(4, buffer, offset);
				offset = Util.writeInteger(((int)fValue), buffer, offset);
			} // End of if ...
			else if (fValue is long)
			{
				offset = Util.writeInteger(2, buffer, offset);
				offset = Util.writeInteger(8, buffer, offset);
				offset = Util.writeLong(((long)fValue), buffer, offset);
			} // End of if ...
			else if (fValue is float)
			{
				// The length written first must match the bytes writeFloat emits. Both use the
				// same string conversion, so the lengths agree.
				byte[] valueBytes = Util.stringToBytes(((float)fValue).ToString(CultureInfo.InvariantCulture));
				offset = Util.writeInteger(5, buffer, offset);
				offset = Util.writeInteger(valueBytes.Length, buffer, offset);
				offset = Util.writeFloat(((float)fValue), buffer, offset);
			} // End of if ...
			else if (fValue is double)
			{
				byte[] valueBytes = Util.stringToBytes(((double)fValue).ToString(CultureInfo.InvariantCulture));
				offset = Util.writeInteger(6, buffer, offset);
				offset = Util.writeInteger(valueBytes.Length, buffer, offset);
				offset = Util.writeDouble(((double)fValue), buffer, offset);
			} // End of if ...
			else if (fValue is XPDateTime)
			{
				offset = Util.writeInteger(4, buffer, offset);
				offset = Util.writeInteger(8, buffer, offset);
				offset = Util.writeLong(((XPDateTime)fValue).GetTimeInMilliSeconds(), buffer, offset);
			} // End of if ...
			else if (fValue is string)
			{
				byte[] valueBytes = Util.stringToBytes(((string)fValue));
				offset = Util.writeInteger(3, buffer, offset);
				offset = Util.writeInteger(valueBytes.Length, buffer, offset);
				offset = Util.writeString(((string)fValue), buffer, offset);
			} // End of if ...
			else if (fValue is bool)
			{
				offset = Util.writeInteger(7, buffer, offset);
				offset = Util.writeInteger(4, buffer, offset);
				offset = Util.writeBoolean(((bool)fValue), buffer, offset);
			} // End of if ...
			else
			{
                // An unsupported type writes the name but no type or value, which leaves the
                // stream out of step for readers. A null fValue throws here on GetType.
                Logger.log(8, "Could not write field: " + fName + ". Invalid type: " + fValue.GetType());
			} // End of if ...

			return offset;
		} // End of writeField...

		/// <summary>
		/// Returns the number of bytes the given value should take.
		/// </summary>
		/// <param name="key">name of this value.
		/// 		</param>
		/// <param name="value">an integer, long, or string object.
		/// 
		/// @return </param>
		public static int getFieldSize(string key, object value)
		{
			int size = 0;

			// the dataname is a series of bytes, preceded by the name size length...
			size += 4;
			size += stringToBytes(key).Length;

			// data type local is an integer... valueLength
			size += 8;

			// now save the object...
			if (value is int || value is bool)
			{
				size += 4;
			}
			else if (value is long || value is XPDateTime)
			{
				size += 8;
			}
			else if (value is string)
			{
				byte[] bytes = stringToBytes((string)value);
				size += bytes.Length;
			}
			else if (value is float || value is double)
			{
				// Must format numbers exactly as writeField does, or the buffer is sized wrong.
				byte[] bytes = stringToBytes(Convert.ToString(value, CultureInfo.InvariantCulture));
				size += bytes.Length;
			} // End of if ...
			else
			{
                // The size still counts the name and header, unlike what writeField emits for this
                // case.
                Logger.log(8, "Error serializing event!  Invalid parameter type: " + value.GetType());
			} // End of if ...
			return size;
		} // End of getFieldSize...

		/// <summary>
		/// Debug dump: decimal byte values, with "|| " after every fourth so 4-byte integers line
		/// up.
		/// </summary>
		public static string getBytes(byte[] bytes)
		{
			XPStringBuilder sb = new XPStringBuilder();
			for (int i = 0; i < bytes.Length; i++)
			{
				sb.Append((int)bytes[i]);
				sb.Append(' ');
                if ((i + 1) % 4 == 0) sb.Append("|| ");
			}
			return sb.ToString();
		}

	}
}
