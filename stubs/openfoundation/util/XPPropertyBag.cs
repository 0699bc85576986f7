// Stand-in for the foundation library, written from its callers: the property bag (named, typed
// values, nested bags and arrays) and its XML form.
//
// XML form (the one the tree's own seed rows use):
//   <?xml version="1.0"?><PTBAG V="1.1" xml:space="preserve"> entries </PTBAG>
// Each entry is an element whose name gives the type and whose N attribute gives the name:
//   S string, I int, L long, F float, R double, B bool (1/0), D date ("M/d/yyyy H:mm:ss", local
//   time), N null, O nested bag (its entries inside), A array.
// An array holds <I N="DIMS">1|2</I> and <I N="MAX0">highest index</I> (-1 when empty) and its
// elements named by index ("0", "1", …); elements not present are null. A two-dimensional array
// (object[][]) has DIMS 2 and its rows as one-dimensional arrays named by row index.
using System;
using System.Collections;
using System.Globalization;
using System.IO;
using System.Text;
using System.Xml;

namespace com.dalrilia.openfoundation.util
{
	public interface IXPPropertyBag
	{
		void Write(string name, object value);
		object ReadAsObject(string name);
		string ReadAsString(string name);
		int ReadAsInt(string name);
		XPDateTime ReadAsXPDateTime(string name);
		IXPPropertyBag ReadAsIXPPropertyBag(string name);
		object[] ReadAsObject1DArray(string name);
		object[][] ReadAsObject2DArray(string name);
		bool Contains(string name);
		void Remove(string name);
		void RemoveAll();
		int GetCount();
		IXPEnumerator GetEnumerator();
		IXPPropertyBag Clone();
		void LoadFromXML(string xml);
		string SaveToXML(int format);
		void LoadFromFile(string path);
		void SaveToFile(string path);
	}

	/// <summary>Named values in the order they were first written. Names compare without case (the
	/// code writes "NAME" and reads "Name"). Reading a missing name gives null (0 for the number
	/// readers).</summary>
	[Serializable]
	public class XPPropertyBag : IXPPropertyBag
	{
		private const string DateFormat = "M/d/yyyy H:mm:ss";
		private static readonly CultureInfo C = CultureInfo.InvariantCulture;

		private readonly ArrayList m_names = new ArrayList();
		private readonly Hashtable m_values = new Hashtable(StringComparer.OrdinalIgnoreCase);

		public XPPropertyBag() { }

		public virtual void Write(string name, object value)
		{
			if (name == null) throw new XPIllegalArgumentException("Property name must not be null");
			if (value is DateTime) value = new XPDateTime((DateTime)value);
			if (!m_values.ContainsKey(name)) m_names.Add(name);
			m_values[name] = value;
		}

		public virtual object ReadAsObject(string name)
		{
			return name == null ? null : m_values[name];
		}

		public virtual bool Contains(string name)
		{
			return name != null && m_values.ContainsKey(name);
		}

		public virtual string ReadAsString(string name)
		{
			object o = ReadAsObject(name);
			if (o == null) return null;
			if (o is XPDateTime) return ((XPDateTime)o).GetUnderlyingObject().ToString(DateFormat, C);
			if (o is IXPPropertyBag || o is Array) throw new XPException("Property '" + name + "' is not a simple value");
			return XPConvert.ToString(o);
		}

		public virtual int ReadAsInt(string name)
		{
			object o = ReadAsObject(name);
			if (o == null) return 0;
			if (o is string) return XPConvert.ToInteger((string)o);
			if (o is IXPPropertyBag || o is Array || o is XPDateTime) throw new XPException("Property '" + name + "' is not a number");
			return XPConvert.ToInteger(o);
		}

		public virtual XPDateTime ReadAsXPDateTime(string name)
		{
			object o = ReadAsObject(name);
			if (o == null) return null;
			if (o is XPDateTime) return (XPDateTime)o;
			if (o is string) return ParseDate((string)o);
			throw new XPException("Property '" + name + "' is not a date");
		}

		public virtual IXPPropertyBag ReadAsIXPPropertyBag(string name)
		{
			object o = ReadAsObject(name);
			if (o == null) return null;
			IXPPropertyBag b = o as IXPPropertyBag;
			if (b == null) throw new XPException("Property '" + name + "' is not a property bag");
			return b;
		}

		public virtual object[] ReadAsObject1DArray(string name)
		{
			object o = ReadAsObject(name);
			if (o == null) return null;
			if (o is object[]) return (object[])o;
			Array a = o as Array;
			if (a == null) throw new XPException("Property '" + name + "' is not an array");
			object[] r = new object[a.Length];
			int i = 0;
			foreach (object e in a) r[i++] = e;
			return r;
		}

		public virtual object[][] ReadAsObject2DArray(string name)
		{
			object o = ReadAsObject(name);
			if (o == null) return null;
			if (o is object[][]) return (object[][])o;
			Array a = o as Array;
			if (a == null) throw new XPException("Property '" + name + "' is not an array");
			if (a.Rank == 2)
			{
				object[][] r = new object[a.GetLength(0)][];
				for (int i = 0; i < r.Length; i++)
				{
					r[i] = new object[a.GetLength(1)];
					for (int j = 0; j < r[i].Length; j++) r[i][j] = a.GetValue(i, j);
				}
				return r;
			}
			object[][] rows = new object[a.Length][];
			int k = 0;
			foreach (object e in a) rows[k++] = e == null ? null : (e as object[] ?? ToObjects(e as Array));
			return rows;
		}

		private static object[] ToObjects(Array a)
		{
			if (a == null) return null;
			object[] r = new object[a.Length];
			int i = 0;
			foreach (object e in a) r[i++] = e;
			return r;
		}

		public virtual void Remove(string name)
		{
			if (name == null || !m_values.ContainsKey(name)) return;
			m_values.Remove(name);
			for (int i = 0; i < m_names.Count; i++)
				if (string.Equals((string)m_names[i], name, StringComparison.OrdinalIgnoreCase)) { m_names.RemoveAt(i); break; }
		}

		public virtual void RemoveAll()
		{
			m_values.Clear();
			m_names.Clear();
		}

		public virtual int GetCount()
		{
			return m_names.Count;
		}

		/// <summary>Enumerates the names.</summary>
		public virtual IXPEnumerator GetEnumerator()
		{
			return new XPEnumerator(new ArrayList(m_names));
		}

		/// <summary>A deep copy: nested bags and arrays are copied too.</summary>
		public virtual IXPPropertyBag Clone()
		{
			XPPropertyBag copy = new XPPropertyBag();
			foreach (string n in m_names) copy.Write(n, CloneValue(m_values[n]));
			return copy;
		}

		private static object CloneValue(object v)
		{
			if (v is IXPPropertyBag) return ((IXPPropertyBag)v).Clone();
			Array a = v as Array;
			if (a != null)
			{
				Array c = (Array)a.Clone();
				if (a.Rank == 1) for (int i = 0; i < c.Length; i++) c.SetValue(CloneValue(c.GetValue(i)), i);
				return c;
			}
			return v;
		}

		public override bool Equals(object o)
		{
			XPPropertyBag b = o as XPPropertyBag;
			if (b == null) return false;
			return ReferenceEquals(b, this) || b.SaveToXML(0) == SaveToXML(0);
		}

		public override int GetHashCode()
		{
			return m_names.Count;
		}

		// ---- XML ----

		public virtual string SaveToXML(int format)
		{
			StringBuilder sb = new StringBuilder("<?xml version=\"1.0\"?><PTBAG V=\"1.1\" xml:space=\"preserve\">");
			WriteEntries(sb, this);
			sb.Append("</PTBAG>");
			return sb.ToString();
		}

		/// <summary>Replaces the contents with the bag in the XML.</summary>
		public virtual void LoadFromXML(string xml)
		{
			if (xml == null) throw new XPIllegalArgumentException("XML must not be null");
			string text = xml.Trim();
			if (text.StartsWith("<?xml", StringComparison.Ordinal))
			{
				int end = text.IndexOf("?>", StringComparison.Ordinal);
				if (end > 0) text = text.Substring(end + 2);
			}
			XmlDocument doc = new XmlDocument();
			doc.PreserveWhitespace = true;
			try
			{
				doc.LoadXml(text);
			}
			catch (XmlException e)
			{
				throw new XPXMLParseException("Property bag XML could not be parsed: " + e.Message, e);
			}
			RemoveAll();
			ReadEntries(doc.DocumentElement, this);
		}

		public virtual void LoadFromFile(string path)
		{
			LoadFromXML(File.ReadAllText(path));
		}

		public virtual void SaveToFile(string path)
		{
			File.WriteAllText(path, SaveToXML(0), new UTF8Encoding(false));
		}

		private static void WriteEntries(StringBuilder sb, IXPPropertyBag bag)
		{
			IXPEnumerator e = bag.GetEnumerator();
			while (e.MoveNext())
			{
				string name = (string)e.GetCurrent();
				WriteValue(sb, name, bag.ReadAsObject(name));
			}
		}

		private static void WriteValue(StringBuilder sb, string name, object v)
		{
			string n = Escape(name);
			if (v == null) { sb.Append("<N N=\"").Append(n).Append("\"/>"); return; }
			if (v is IXPPropertyBag)
			{
				sb.Append("<O N=\"").Append(n).Append("\">");
				WriteEntries(sb, (IXPPropertyBag)v);
				sb.Append("</O>");
				return;
			}
			Array a = v as Array;
			if (a != null && !(v is byte[]) && !(v is char[]))
			{
				sb.Append("<A N=\"").Append(n).Append("\">");
				if (a.Rank == 2)
				{
					object[][] rows = new object[a.GetLength(0)][];
					for (int i = 0; i < rows.Length; i++)
					{
						rows[i] = new object[a.GetLength(1)];
						for (int j = 0; j < rows[i].Length; j++) rows[i][j] = a.GetValue(i, j);
					}
					a = rows;
				}
				bool twoD = a.Length > 0 && a is object[][];
				sb.Append("<I N=\"DIMS\">").Append(twoD ? 2 : 1).Append("</I>");
				sb.Append("<I N=\"MAX0\">").Append(a.Length - 1).Append("</I>");
				for (int i = 0; i < a.Length; i++)
				{
					object el = a.GetValue(i);
					if (el != null) WriteValue(sb, i.ToString(C), el);
				}
				sb.Append("</A>");
				return;
			}
			string tag, text;
			if (v is string) { tag = "S"; text = (string)v; }
			else if (v is int || v is short || v is byte || v is sbyte || v is ushort || v is Enum) { tag = "I"; text = Convert.ToInt32(v, C).ToString(C); }
			else if (v is long || v is uint || v is ulong) { tag = "L"; text = Convert.ToInt64(v, C).ToString(C); }
			else if (v is float) { tag = "F"; text = ((float)v).ToString("R", C); }
			else if (v is double || v is decimal) { tag = "R"; text = Convert.ToDouble(v, C).ToString("R", C); }
			else if (v is bool) { tag = "B"; text = (bool)v ? "1" : "0"; }
			else if (v is char) { tag = "S"; text = v.ToString(); }
			else if (v is XPDateTime) { tag = "D"; text = ((XPDateTime)v).GetUnderlyingObject().ToString(DateFormat, C); }
			else if (v is byte[]) { tag = "S"; text = Convert.ToBase64String((byte[])v); }
			else if (v is char[]) { tag = "S"; text = new string((char[])v); }
			else { tag = "S"; text = v.ToString(); }
			sb.Append('<').Append(tag).Append(" N=\"").Append(n).Append("\">").Append(Escape(text)).Append("</").Append(tag).Append('>');
		}

		private static string Escape(string s)
		{
			StringBuilder sb = new StringBuilder(s.Length);
			foreach (char c in s)
			{
				switch (c)
				{
					case '<': sb.Append("&lt;"); break;
					case '>': sb.Append("&gt;"); break;
					case '&': sb.Append("&amp;"); break;
					case '"': sb.Append("&quot;"); break;
					case '\r': sb.Append("&#13;"); break;
					default:
						if (c < 0x20 && c != '\t' && c != '\n') sb.Append("&#").Append((int)c).Append(';');
						else sb.Append(c);
						break;
				}
			}
			return sb.ToString();
		}

		private static void ReadEntries(XmlElement parent, IXPPropertyBag bag)
		{
			foreach (XmlNode node in parent.ChildNodes)
			{
				XmlElement e = node as XmlElement;
				if (e == null) continue;
				bag.Write(e.GetAttribute("N"), ReadValue(e));
			}
		}

		private static object ReadValue(XmlElement e)
		{
			string text = e.InnerText;
			switch (e.LocalName)
			{
				case "S": return text;
				case "I": return XPConvert.ToInteger(text);
				case "L": return XPConvert.ToLong(text);
				case "F": return XPConvert.ToFloat(text);
				case "R": return XPConvert.ToDouble(text);
				case "B": return XPConvert.ToBoolean(text);
				case "D": return ParseDate(text);
				case "N": return null;
				case "O":
					{
						XPPropertyBag child = new XPPropertyBag();
						ReadEntries(e, child);
						return child;
					}
				case "A":
					{
						int dims = 1, max = -1;
						Hashtable items = new Hashtable();
						foreach (XmlNode node in e.ChildNodes)
						{
							XmlElement c = node as XmlElement;
							if (c == null) continue;
							string n = c.GetAttribute("N");
							if (n == "DIMS") dims = XPConvert.ToInteger(c.InnerText);
							else if (n.StartsWith("MAX", StringComparison.Ordinal)) { if (n == "MAX0") max = XPConvert.ToInteger(c.InnerText); }
							else items[n] = ReadValue(c);
						}
						if (dims == 2)
						{
							object[][] rows = new object[max + 1][];
							for (int i = 0; i <= max; i++)
							{
								object row = items[i.ToString(C)];
								rows[i] = row as object[] ?? new object[0];
							}
							return rows;
						}
						object[] arr = new object[max + 1];
						for (int i = 0; i <= max; i++) arr[i] = items[i.ToString(C)];
						return arr;
					}
				default:
					throw new XPXMLParseException("Unknown property bag element <" + e.LocalName + ">");
			}
		}

		private static XPDateTime ParseDate(string text)
		{
			DateTime d;
			if (DateTime.TryParseExact(text.Trim(), new string[] { DateFormat, "M/d/yyyy h:mm:ss tt", "M/d/yyyy" }, C, DateTimeStyles.AssumeLocal, out d)
				|| DateTime.TryParse(text, C, DateTimeStyles.AssumeLocal, out d))
				return new XPDateTime(d);
			throw new XPFormatException("Not a date: " + text);
		}
	}
}
