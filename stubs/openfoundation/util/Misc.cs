// Stand-in for the foundation library, written from its callers: checksums (CRC-64/ECMA-182 and
// CRC-32), base64, big integers, regular expressions, message formatting, property files and
// finding classes by name.
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;

namespace com.dalrilia.openfoundation.util
{
	/// <summary>Checksums of strings (their UTF-8 bytes) and files. The 64-bit checksum is
	/// CRC-64/ECMA-182 (polynomial 0x42F0E1EBA9EA3693, initial value 0, not reflected, no final xor);
	/// the 32-bit one is the IEEE CRC-32.</summary>
	public sealed class XPCRC
	{
		/// <summary>A 64-bit checksum as two ints: m_crcA the high half, m_crcB the low half.</summary>
		[Serializable]
		public class XPCRCValue
		{
			public int m_crcA;
			public int m_crcB;

			public XPCRCValue() { }

			public XPCRCValue(ulong crc)
			{
				m_crcA = unchecked((int)(crc >> 32));
				m_crcB = unchecked((int)crc);
			}

			public virtual long GetValue()
			{
				return ((long)m_crcA << 32) | (uint)m_crcB;
			}

			public override bool Equals(object o)
			{
				XPCRCValue v = o as XPCRCValue;
				return v != null && v.m_crcA == m_crcA && v.m_crcB == m_crcB;
			}

			public override int GetHashCode()
			{
				return m_crcA ^ m_crcB;
			}

			public override string ToString()
			{
				return GetValue().ToString("X16");
			}
		}

		private const ulong Poly64 = 0x42F0E1EBA9EA3693UL;
		private static readonly ulong[] s_table64 = MakeTable64();
		private static readonly uint[] s_table32 = MakeTable32();

		private static ulong[] MakeTable64()
		{
			ulong[] t = new ulong[256];
			for (int i = 0; i < 256; i++)
			{
				ulong crc = (ulong)i << 56;
				for (int k = 0; k < 8; k++)
					crc = (crc & 0x8000000000000000UL) != 0 ? (crc << 1) ^ Poly64 : crc << 1;
				t[i] = crc;
			}
			return t;
		}

		private static uint[] MakeTable32()
		{
			uint[] t = new uint[256];
			for (uint i = 0; i < 256; i++)
			{
				uint c = i;
				for (int k = 0; k < 8; k++)
					c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
				t[i] = c;
			}
			return t;
		}

		private static ulong Update64(ulong crc, byte[] data, int count)
		{
			for (int i = 0; i < count; i++)
				crc = s_table64[(byte)((crc >> 56) ^ data[i])] ^ (crc << 8);
			return crc;
		}

		public static ulong ComputeCRC64(byte[] data)
		{
			return Update64(0, data, data.Length);
		}

		public static XPCRCValue GenerateCRC64(string s)
		{
			return new XPCRCValue(ComputeCRC64(Encoding.UTF8.GetBytes(s ?? "")));
		}

		/// <summary>CRC-64 of a file's contents.</summary>
		public static XPCRCValue GenerateFileCRC64(string path)
		{
			ulong crc = 0;
			byte[] buf = new byte[65536];
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				int n;
				while ((n = fs.Read(buf, 0, buf.Length)) > 0) crc = Update64(crc, buf, n);
			}
			return new XPCRCValue(crc);
		}

		public static int GenerateCRC32(byte[] data)
		{
			uint c = 0xFFFFFFFFu;
			foreach (byte b in data) c = s_table32[(c ^ b) & 0xFF] ^ (c >> 8);
			return unchecked((int)(c ^ 0xFFFFFFFFu));
		}

		public static int GenerateCRC32(string s)
		{
			return GenerateCRC32(Encoding.UTF8.GetBytes(s ?? ""));
		}
	}

	public sealed class XPBase64Coder
	{
		public static string Encode(byte[] data)
		{
			return Convert.ToBase64String(data);
		}

		public static byte[] Decode(string s)
		{
			return Convert.FromBase64String(s);
		}
	}

	/// <summary>An arbitrary-size integer (System.Numerics is not used: decimal digits in a long
	/// cover what callers parse).</summary>
	public class XPBigInteger
	{
		private readonly decimal m_value;

		public XPBigInteger(string s)
		{
			try
			{
				m_value = decimal.Parse(s.Trim(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture);
			}
			catch (Exception e)
			{
				if (e is FormatException || e is OverflowException || e is NullReferenceException)
					throw new XPNumberFormatException("Not an integer: " + s, e);
				throw;
			}
		}

		private XPBigInteger(decimal d) { m_value = d; }

		public virtual XPBigInteger Abs() { return new XPBigInteger(Math.Abs(m_value)); }
		public virtual int IntValue() { return unchecked((int)(long)m_value); }
		public virtual long LongValue() { return (long)m_value; }
		public override string ToString() { return m_value.ToString(System.Globalization.CultureInfo.InvariantCulture); }
	}

	public class XPRegex
	{
		private readonly Regex m_regex;

		public XPRegex(string pattern) { m_regex = new Regex(pattern); }

		/// <summary>True when the pattern matches somewhere in the input.</summary>
		public virtual bool IsMatch(string input) { return m_regex.IsMatch(input); }
	}

	/// <summary>Finds classes by full name among the loaded assemblies (the assembly name given
	/// by callers is only a hint: it is loaded when it can be and the class is not found otherwise).</summary>
	public sealed class XPDynamicDiscovery
	{
		public static Type FindType(string className, string assemblyName)
		{
			foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(className, false);
				if (t != null) return t;
			}
			if (!string.IsNullOrEmpty(assemblyName))
			{
				try
				{
					Assembly a = Assembly.Load(assemblyName);
					Type t = a.GetType(className, false);
					if (t != null) return t;
				}
				catch (Exception) { }
			}
			return Type.GetType(className, false);
		}

		/// <summary>A new instance (default constructor) of the class with this full name.</summary>
		public static object GetObject(string className, string assemblyName)
		{
			Type t = FindType(className, assemblyName);
			if (t == null) throw new XPException("Class '" + className + "' not found (assembly '" + assemblyName + "')");
			return Activator.CreateInstance(t, true);
		}

		/// <summary>Instances of every public concrete class in libPath/libName(.dll) that
		/// implements the interface with the given full name.</summary>
		public static object[] GetInstancesFromLib(string libPath, string interfaceLibName, string libName, string interfaceName)
		{
			string file = Path.Combine(libPath ?? "", libName);
			if (!File.Exists(file) && File.Exists(file + ".dll")) file = file + ".dll";
			Assembly lib = Assembly.LoadFrom(file);
			ArrayList result = new ArrayList();
			foreach (Type t in lib.GetExportedTypes())
			{
				if (t.IsAbstract || t.IsInterface) continue;
				foreach (Type i in t.GetInterfaces())
				{
					if (i.FullName == interfaceName)
					{
						result.Add(Activator.CreateInstance(t));
						break;
					}
				}
			}
			return result.ToArray();
		}

		/// <summary>Instances (default constructor) of the classes named in an XML file: every
		/// element with a "class" attribute holding a full class name, in document order, e.g.
		/// &lt;objects&gt;&lt;object class="a.b.MyPack"/&gt;&lt;/objects&gt;. An element may name an
		/// assembly file with assembly="x.dll" (relative to libPath when libPath is a folder). When
		/// libPath is an assembly file it is loaded first; null/empty means the loaded assemblies.
		/// An unreadable file or an unknown class throws XPException.</summary>
		public static object[] GetInstancesFromXML(string xmlFile, string libPath)
		{
			XmlDocument doc = new XmlDocument();
			try
			{
				doc.Load(xmlFile);
			}
			catch (Exception e)
			{
				if (e is XPException) throw;
				throw new XPException("Cannot read class list " + xmlFile + ": " + e.Message, e);
			}
			string folder = libPath;
			if (!string.IsNullOrEmpty(libPath) && File.Exists(libPath))
			{
				Assembly.LoadFrom(libPath);
				folder = Path.GetDirectoryName(Path.GetFullPath(libPath));
			}
			ArrayList result = new ArrayList();
			foreach (XmlNode n in doc.SelectNodes("//*[@class]"))
			{
				XmlElement e = (XmlElement)n;
				string className = e.GetAttribute("class");
				string assembly = e.GetAttribute("assembly");
				if (assembly.Length > 0)
				{
					string file = Path.Combine(folder ?? "", assembly);
					if (File.Exists(file)) Assembly.LoadFrom(file);
				}
				try
				{
					result.Add(GetObject(className, assembly.Length > 0 ? Path.GetFileNameWithoutExtension(assembly) : null));
				}
				catch (Exception ex)
				{
					if (ex is XPException) throw;
					throw new XPException("Cannot create " + className + ": " + ex.Message, ex);
				}
			}
			return result.ToArray();
		}
	}

	/// <summary>A class found by its full name.</summary>
	public class XPType
	{
		private readonly Type m_type;

		public XPType(Type t) { m_type = t; }

		/// <summary>The class with this full name among the loaded assemblies; throws XPException if none.</summary>
		public static XPType GetType(string className)
		{
			Type t = XPDynamicDiscovery.FindType(className, null);
			if (t == null) throw new XPException("Class '" + className + "' not found");
			return new XPType(t);
		}

		public virtual object CreateInstance() { return Activator.CreateInstance(m_type, true); }
	}

	/// <summary>Name/value settings read from an XML file: the value of a name is the text of the
	/// first element carrying name="…" (or key="…") with that name, else of the first element
	/// called by that name, e.g. &lt;properties&gt;&lt;property name="UT_MODE"&gt;YES&lt;/property&gt;&lt;/properties&gt;
	/// or &lt;config&gt;&lt;UT_MODE&gt;YES&lt;/UT_MODE&gt;&lt;/config&gt;.</summary>
	public class XPFileProperty
	{
		private readonly Hashtable m_props = new Hashtable();

		public XPFileProperty(string directory, string fileName) : this(Path.Combine(directory, fileName)) { }

		public XPFileProperty(string path)
		{
			XmlDocument doc = new XmlDocument();
			doc.Load(path);
			foreach (XmlNode n in doc.SelectNodes("//*"))
			{
				XmlElement e = (XmlElement)n;
				if (e == doc.DocumentElement) continue;
				string name = e.GetAttribute("name");
				if (name.Length == 0) name = e.GetAttribute("key");
				if (name.Length > 0)
				{
					if (!m_props.ContainsKey(name)) m_props[name] = e.HasAttribute("value") ? e.GetAttribute("value") : e.InnerText.Trim();
				}
			}
			foreach (XmlNode n in doc.SelectNodes("//*"))
			{
				XmlElement e = (XmlElement)n;
				if (e == doc.DocumentElement || e.HasAttribute("name") || e.HasAttribute("key")) continue;
				if (!m_props.ContainsKey(e.LocalName) && !HasElementChildren(e)) m_props[e.LocalName] = e.InnerText.Trim();
			}
		}

		private static bool HasElementChildren(XmlElement e)
		{
			foreach (XmlNode c in e.ChildNodes) if (c is XmlElement) return true;
			return false;
		}

		/// <summary>The value, or null when the name is not in the file.</summary>
		public virtual string GetProperty(string name)
		{
			return (string)m_props[name];
		}
	}
}
