// Stand-in for the foundation library, written from its callers: string helpers (Java-style
// indexes: Substring takes an end index), string builder, tokenizer, conversions and encodings.
using System;
using System.Globalization;
using System.Text;
using com.dalrilia.openfoundation.internationalization;

namespace com.dalrilia.openfoundation.util
{
	public sealed class XPStringUtility
	{
		public const string DEFAULT_ENCODING = "UTF-8";

		public static char CharAt(string s, int index) { return s[index]; }
		public static int Length(string s) { return s.Length; }

		/// <summary>Ordinal comparison: negative, zero or positive.</summary>
		public static int Compare(string a, string b) { return string.CompareOrdinal(a, b); }
		public static int CompareIgnoreCase(string a, string b) { return string.Compare(a, b, StringComparison.OrdinalIgnoreCase); }
		public static bool EqualsIgnoreCase(string a, string b) { return string.Equals(a, b, StringComparison.OrdinalIgnoreCase); }

		public static bool StartsWith(string s, string prefix) { return s.StartsWith(prefix, StringComparison.Ordinal); }
		public static bool EndsWith(string s, string suffix) { return s.EndsWith(suffix, StringComparison.Ordinal); }

		/// <summary>s with suffix appended unless it already ends with it.</summary>
		public static string ForceEndsWith(string s, string suffix)
		{
			if (s == null) return suffix;
			return EndsWith(s, suffix) ? s : s + suffix;
		}

		public static int IndexOf(string s, string sub) { return s.IndexOf(sub, StringComparison.Ordinal); }
		public static int IndexOf(string s, char c) { return s.IndexOf(c); }
		public static int IndexOf(string s, string sub, int from)
		{
			if (from < 0) from = 0;
			if (from > s.Length) return -1;
			return s.IndexOf(sub, from, StringComparison.Ordinal);
		}
		public static int IndexOf(string s, char c, int from)
		{
			if (from < 0) from = 0;
			if (from >= s.Length) return -1;
			return s.IndexOf(c, from);
		}
		public static int LastIndexOf(string s, string sub) { return s.LastIndexOf(sub, StringComparison.Ordinal); }
		public static int LastIndexOf(string s, char c) { return s.LastIndexOf(c); }
		/// <summary>Last occurrence starting at or before from.</summary>
		public static int LastIndexOf(string s, string sub, int from)
		{
			if (from < 0) return -1;
			if (from > s.Length - sub.Length) from = s.Length - sub.Length;
			for (int i = from; i >= 0; i--)
				if (string.CompareOrdinal(s, i, sub, 0, sub.Length) == 0) return i;
			return -1;
		}

		/// <summary>From start to the end of s.</summary>
		public static string Substring(string s, int start) { return s.Substring(start); }
		/// <summary>From start up to (not including) end.</summary>
		public static string Substring(string s, int start, int end) { return s.Substring(start, end - start); }

		public static string ToLowerCase(string s) { return s.ToLower(CultureInfo.InvariantCulture); }
		public static string ToLowerCase(string s, XPLocale locale) { return s.ToLower(locale == null ? CultureInfo.InvariantCulture : locale.GetCultureInfo()); }
		public static string ToUpperCase(string s) { return s.ToUpper(CultureInfo.InvariantCulture); }
		public static string Trim(string s) { return s.Trim(); }

		public static char[] GetChars(string s) { return s.ToCharArray(); }
		public static byte[] GetBytes(string s) { return Encoding.UTF8.GetBytes(s); }
	}

	/// <summary>Mutable string (a StringBuilder with Java-style accessors).</summary>
	[Serializable]
	public class XPStringBuilder
	{
		private readonly StringBuilder m_sb;

		public XPStringBuilder() { m_sb = new StringBuilder(); }
		public XPStringBuilder(int capacity) { m_sb = new StringBuilder(capacity < 0 ? 16 : capacity); }
		public XPStringBuilder(string s) { m_sb = new StringBuilder(s); }

		public virtual XPStringBuilder Append(string s) { m_sb.Append(s); return this; }
		public virtual XPStringBuilder Append(char c) { m_sb.Append(c); return this; }
		public virtual XPStringBuilder Append(char[] c) { m_sb.Append(c); return this; }
		public virtual XPStringBuilder Append(int i) { m_sb.Append(i); return this; }
		public virtual XPStringBuilder Append(bool b) { m_sb.Append(XPConvert.ToString(b)); return this; }
		public virtual XPStringBuilder Append(object o) { m_sb.Append(o is XPStringBuilder ? o.ToString() : XPConvert.ToString(o)); return this; }
		public virtual XPStringBuilder Append(string s, int start, int count) { m_sb.Append(s, start, count); return this; }

		public virtual XPStringBuilder Insert(int index, string s) { m_sb.Insert(index, s); return this; }
		public virtual XPStringBuilder Insert(int index, char c) { m_sb.Insert(index, c); return this; }

		/// <summary>Removes length characters from start.</summary>
		public virtual XPStringBuilder Remove(int start, int length) { m_sb.Remove(start, length); return this; }
		public virtual XPStringBuilder RemoveCharAt(int index) { m_sb.Remove(index, 1); return this; }
		/// <summary>Replaces the characters from start up to (not including) end with str.</summary>
		public virtual XPStringBuilder Replace(int start, int end, string str)
		{
			if (end > m_sb.Length) end = m_sb.Length;
			m_sb.Remove(start, end - start).Insert(start, str);
			return this;
		}

		public virtual char CharAt(int index) { return m_sb[index]; }
		public virtual int GetLength() { return m_sb.Length; }
		public virtual void SetLength(int length) { m_sb.Length = length; }
		public virtual string Substring(int start, int end) { return m_sb.ToString(start, end - start); }

		public override string ToString() { return m_sb.ToString(); }
	}

	/// <summary>Splits a string into tokens at any of the delimiter characters.</summary>
	public class XPStringTokenizer
	{
		private readonly string m_str;
		private readonly string m_delims;
		private readonly bool m_returnDelims;
		private int m_pos;

		public XPStringTokenizer(string str) : this(str, " \t\n\r\f", false) { }
		public XPStringTokenizer(string str, string delims) : this(str, delims, false) { }
		public XPStringTokenizer(string str, string delims, bool returnDelims)
		{
			m_str = str ?? "";
			m_delims = delims ?? "";
			m_returnDelims = returnDelims;
		}

		private bool IsDelim(char c) { return m_delims.IndexOf(c) >= 0; }

		private int SkipDelims(int pos)
		{
			if (!m_returnDelims)
				while (pos < m_str.Length && IsDelim(m_str[pos])) pos++;
			return pos;
		}

		public virtual bool HasMoreTokens()
		{
			return SkipDelims(m_pos) < m_str.Length;
		}

		public virtual string GetNextToken()
		{
			m_pos = SkipDelims(m_pos);
			if (m_pos >= m_str.Length) throw new XPException("No more tokens");
			int start = m_pos;
			if (m_returnDelims && IsDelim(m_str[m_pos]))
			{
				m_pos++;
				return m_str.Substring(start, 1);
			}
			while (m_pos < m_str.Length && !IsDelim(m_str[m_pos])) m_pos++;
			return m_str.Substring(start, m_pos - start);
		}

		public virtual bool HasMoreElements() { return HasMoreTokens(); }
		public virtual string GetNextElement() { return GetNextToken(); }

		/// <summary>Tokens left from the current position.</summary>
		public virtual int GetTokenCount()
		{
			int count = 0, pos = m_pos;
			while (true)
			{
				pos = SkipDelims(pos);
				if (pos >= m_str.Length) break;
				if (m_returnDelims && IsDelim(m_str[pos])) pos++;
				else while (pos < m_str.Length && !IsDelim(m_str[pos])) pos++;
				count++;
			}
			return count;
		}
	}

	/// <summary>Conversions between the base types (numbers in the invariant culture).</summary>
	public sealed class XPConvert
	{
		private static readonly CultureInfo C = CultureInfo.InvariantCulture;

		public static string ToString(object o)
		{
			if (o == null) return null;
			if (o is string) return (string)o;
			if (o is bool) return ToString((bool)o);
			if (o is double) return ToString((double)o);
			if (o is float) return ToString((float)o);
			IFormattable f = o as IFormattable;
			if (f != null) return f.ToString(null, C);
			return o.ToString();
		}
		public static string ToString(string s) { return s; }
		public static string ToString(int i) { return i.ToString(C); }
		public static string ToString(long l) { return l.ToString(C); }
		public static string ToString(char c) { return c.ToString(); }
		public static string ToString(bool b) { return b ? "true" : "false"; }
		public static string ToString(double d) { return d.ToString("R", C); }
		public static string ToString(float f) { return f.ToString("R", C); }

		public static int ToInteger(string s)
		{
			try
			{
				return int.Parse(s.Trim(), NumberStyles.Integer, C);
			}
			catch (Exception e)
			{
				if (e is FormatException || e is OverflowException || e is NullReferenceException)
					throw new XPNumberFormatException("Not an integer: " + s, e);
				throw;
			}
		}
		public static int ToInteger(int i) { return i; }
		public static int ToInteger(long l) { return (int)l; }
		public static int ToInteger(bool b) { return b ? 1 : 0; }
		/// <summary>Floating-point values are truncated towards zero.</summary>
		public static int ToInteger(double d) { return (int)d; }
		public static int ToInteger(float f) { return (int)f; }
		public static int ToInteger(object o)
		{
			if (o == null) return 0;
			if (o is int) return (int)o;
			if (o is string) return ToInteger((string)o);
			if (o is bool) return ((bool)o) ? 1 : 0;
			if (o is char) return (char)o;
			if (o is double) return (int)(double)o;
			if (o is float) return (int)(float)o;
			if (o is decimal) return (int)(decimal)o;
			if (o is Enum) return System.Convert.ToInt32(o, C);
			return System.Convert.ToInt32(o, C);
		}

		public static long ToLong(string s)
		{
			try
			{
				return long.Parse(s.Trim(), NumberStyles.Integer, C);
			}
			catch (Exception e)
			{
				if (e is FormatException || e is OverflowException || e is NullReferenceException)
					throw new XPNumberFormatException("Not a long: " + s, e);
				throw;
			}
		}
		public static long ToLong(float f) { return (long)f; }
		public static long ToLong(object o)
		{
			if (o == null) return 0;
			if (o is long) return (long)o;
			if (o is string) return ToLong((string)o);
			if (o is bool) return ((bool)o) ? 1 : 0;
			if (o is double) return (long)(double)o;
			if (o is float) return (long)(float)o;
			if (o is XPDateTime) return ((XPDateTime)o).GetTimeInMilliSeconds();
			return System.Convert.ToInt64(o, C);
		}

		public static double ToDouble(string s)
		{
			try
			{
				return double.Parse(s.Trim(), NumberStyles.Float | NumberStyles.AllowThousands, C);
			}
			catch (Exception e)
			{
				if (e is FormatException || e is OverflowException || e is NullReferenceException)
					throw new XPNumberFormatException("Not a number: " + s, e);
				throw;
			}
		}
		public static double ToDouble(object o)
		{
			if (o == null) return 0;
			if (o is string) return ToDouble((string)o);
			if (o is bool) return ((bool)o) ? 1 : 0;
			return System.Convert.ToDouble(o, C);
		}

		public static float ToFloat(string s) { return (float)ToDouble(s); }
		public static float ToFloat(long l) { return l; }
		public static float ToFloat(double d) { return (float)d; }
		public static float ToFloat(float f) { return f; }
		public static float ToFloat(object o)
		{
			if (o == null) return 0;
			if (o is string) return ToFloat((string)o);
			if (o is bool) return ((bool)o) ? 1 : 0;
			return System.Convert.ToSingle(o, C);
		}

		/// <summary>"true"/"false" in any case, or a number (non-zero is true).</summary>
		public static bool ToBoolean(string s)
		{
			if (s == null) return false;
			string t = s.Trim();
			if (string.Equals(t, "true", StringComparison.OrdinalIgnoreCase)) return true;
			if (string.Equals(t, "false", StringComparison.OrdinalIgnoreCase) || t.Length == 0) return false;
			double d;
			if (double.TryParse(t, NumberStyles.Float, C, out d)) return d != 0;
			throw new XPFormatException("Not a boolean: " + s);
		}
		public static bool ToBoolean(int i) { return i != 0; }
		public static bool ToBoolean(bool b) { return b; }
		public static bool ToBoolean(object o)
		{
			if (o == null) return false;
			if (o is bool) return (bool)o;
			if (o is string) return ToBoolean((string)o);
			return System.Convert.ToDouble(o, C) != 0;
		}

		public static byte ToByte(char c) { return (byte)c; }
		public static byte ToByte(object o) { return System.Convert.ToByte(o, C); }

		public static char ToChar(int i) { return (char)i; }

		/// <summary>Lower-case hexadecimal digits of the value (two's complement for negatives).</summary>
		public static string ToHexString(int i) { return i.ToString("x", C); }
		public static string ToHexString(char c) { return ((int)c).ToString("x", C); }
	}

	public sealed class XPFormat
	{
		/// <summary>Composite formatting ("{0}" markers), as String.Format.</summary>
		public static string Format(string format, params object[] args)
		{
			return string.Format(CultureInfo.InvariantCulture, format, args ?? new object[] { null });
		}
	}

	public sealed class XPEncoding
	{
		public static Encoding GetEncoding(string name)
		{
			try
			{
				if (name == null || string.Equals(name, "UTF-8", StringComparison.OrdinalIgnoreCase) || string.Equals(name, "UTF8", StringComparison.OrdinalIgnoreCase))
					return new UTF8Encoding(false);
				return Encoding.GetEncoding(name);
			}
			catch (ArgumentException e)
			{
				throw new XPUnsupportedEncodingException("Unsupported encoding: " + name, e);
			}
		}

		public static byte[] GetBytes(string s, string encoding) { return GetEncoding(encoding).GetBytes(s); }
		public static string GetString(byte[] b, string encoding) { return GetEncoding(encoding).GetString(b); }
	}

	public class XPCharacterUtility
	{
		public static bool IsLetterOrDigit(char c) { return char.IsLetterOrDigit(c); }
	}
}
