// Stand-in for the native search client library: documents and document sets as the client builds them and as query results bring them back.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Xml.Linq;

namespace com.dalrilia.openkernel
{
	/// <summary>
	/// One field of a document. Kind: t tokens, p phrase, x external file, i int32, f float, r marked for removal
	/// on the server. Values added are separate (either matches); appended text joins the last value.
	/// </summary>
	public class IRFField
	{
		public string Name;
		public string Kind;
		public string Lang;
		public string Path;
		public int MaxBytes;
		public bool MMap;
		public double Number;
		public string Summary;
		public readonly List<string> Values = new List<string>();

		public bool IsNumeric { get { return Kind == "i" || Kind == "f"; } }

		public string Text { get { return IsNumeric ? Number.ToString("R", CultureInfo.InvariantCulture) : string.Join(" ", Values); } }

		public XElement ToXml()
		{
			XElement e = new XElement("f", new XAttribute("name", Name), new XAttribute("kind", Kind));
			if (Lang != null) e.SetAttributeValue("lang", Lang);
			if (Path != null) e.SetAttributeValue("path", Path);
			if (MaxBytes > 0) e.SetAttributeValue("max", MaxBytes);
			if (Summary != null) e.SetAttributeValue("summary", IRFWire.Clean(Summary));
			if (IsNumeric)
				e.SetAttributeValue("num", Number.ToString("R", CultureInfo.InvariantCulture));
			if (MMap) e.SetAttributeValue("mmap", 1);
			foreach (string v in Values)
				e.Add(new XElement("v", IRFWire.Clean(v)));
			return e;
		}

		public static IRFField FromXml(XElement e)
		{
			IRFField f = new IRFField
			{
				Name = (string)e.Attribute("name"), Kind = (string)e.Attribute("kind"), Lang = (string)e.Attribute("lang"),
				Path = (string)e.Attribute("path"), MaxBytes = (int?)e.Attribute("max") ?? 0, Summary = (string)e.Attribute("summary")
			};
			string num = (string)e.Attribute("num");
			if (num != null)
				f.Number = double.Parse(num, CultureInfo.InvariantCulture);
			f.MMap = (string)e.Attribute("mmap") == "1";
			foreach (XElement v in e.Elements("v"))
				f.Values.Add(v.Value);
			return f;
		}
	}

	public class IRFDoc
	{
		private readonly string _id;
		private readonly string _type;
		protected readonly List<IRFField> _fields = new List<IRFField>();
		private readonly List<string> _tags = new List<string>();
		private float _score = -1;
		private string _node;

		public IRFDoc(string id, string type)
		{
			_id = id;
			_type = type;
		}

		public string GetId() { return _id; }
		public new string GetType() { return _type; }
		public float GetScore() { return _score; }
		public string GetNodeName() { return _node; }
		public string[] GetTags() { return _tags.ToArray(); }

		public IRFField Find(string name)
		{
			foreach (IRFField f in _fields)
				if (f.Name == name && f.Kind != "r")
					return f;
			return null;
		}

		public string[] GetFieldNames()
		{
			List<string> names = new List<string>();
			foreach (IRFField f in _fields)
				if (f.Kind != "r")
					names.Add(f.Name);
			return names.ToArray();
		}

		/// <summary>The field's text; "@id", "@type" and "@fields" are the document's own.</summary>
		public string GetField(string name)
		{
			if (name == "@id") return _id;
			if (name == "@type") return _type;
			if (name == "@fields") return string.Join(" ", GetFieldNames());
			IRFField f = Find(name);
			return f == null ? null : f.Text;
		}

		public void RemoveField(string name)
		{
			_fields.RemoveAll(f => f.Name == name);
		}

		/// <summary>Marks the field to be removed from the stored document on the next update.</summary>
		public void RemoveFieldFromServer(string name)
		{
			RemoveField(name);
			_fields.Add(new IRFField { Name = name, Kind = "r" });
		}

		private IRFField Get(string name, string kind, string lang)
		{
			IRFField f = Find(name);
			if (f == null || f.Kind != kind)
			{
				RemoveField(name);
				f = new IRFField { Name = name, Kind = kind };
				_fields.Add(f);
			}
			if (lang != null)
				f.Lang = lang;
			return f;
		}

		public void AddTokens(string name, string text, string lang)
		{
			IRFField f = Find(name);
			Get(name, f != null && f.Kind == "p" ? "p" : "t", lang).Values.Add(text ?? "");
		}

		public void AppendTokens(string name, string text)
		{
			IRFField f = Find(name);
			Append(f != null && f.Kind == "p" ? f : Get(name, "t", null), text);
		}

		public void AddPhrase(string name, string text, string lang)
		{
			Get(name, "p", lang).Values.Add(text ?? "");
		}

		public void AppendPhrase(string name, string text)
		{
			Append(Get(name, "p", null), text);
		}

		private static void Append(IRFField f, string text)
		{
			if (f.Values.Count == 0)
				f.Values.Add(text ?? "");
			else
				f.Values[f.Values.Count - 1] = f.Values[f.Values.Count - 1] + " " + text;
		}

		public void SetLanguage(string name, string lang)
		{
			IRFField f = Find(name);
			if (f == null)
				throw new ERFAPIException(ERFAPIException.GENERAL, "no field " + name);
			f.Lang = lang;
		}

		/// <summary>The server reads the file when it indexes the document; at most MaxExternalFieldBytes of it.</summary>
		public void AddExternalTokens(string name, string path, string lang)
		{
			IRFField f = Get(name, "x", lang);
			f.Path = path;
			f.MaxBytes = IRFGlobals.MaxExternalFieldBytes;
			f.Values.Clear();
		}

		public string GetExternalFilePath(string name)
		{
			IRFField f = Find(name);
			return f == null ? null : f.Path;
		}

		/// <summary>
		/// Takes the first maxLen words of the source field (reading its file for an external field), keeps them
		/// as the source field's summary and adds them as tokens of the destination field.
		/// </summary>
		public void Summarize(string destName, string sourceName, int maxLen)
		{
			IRFField src = Find(sourceName);
			if (src == null)
				throw new ERFAPIException(ERFAPIException.TOKENIZER, "no field " + sourceName + " to summarize");
			string text = src.Text;
			if (src.Kind == "x" && src.Values.Count == 0)
			{
				try
				{
					text = IRFText.FileToText(src.Path, src.MaxBytes);
				}
				catch (Exception e)
				{
					throw new ERFAPIException(ERFAPIException.TOKENIZER, "cannot read " + src.Path + ": " + e.Message, e);
				}
				if (text == null)
					throw new ERFAPIException(ERFAPIException.TOKENIZER, "cannot convert " + src.Path + " to text");
			}
			string[] words = text.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
			src.Summary = string.Join(" ", words, 0, Math.Min(Math.Max(maxLen, 0), words.Length));
			AddTokens(destName, src.Summary, src.Lang);
		}

		public string GetSummary(string name)
		{
			IRFField f = Find(name);
			return f == null ? null : (f.Summary ?? "");
		}

		public void SetNumericField(string name, double value, bool int32, bool mmap)
		{
			IRFField f = Get(name, int32 ? "i" : "f", null);
			f.Number = value;
			f.MMap = mmap;
		}

		public double GetNumericField(string name)
		{
			IRFField f = Find(name);
			if (f == null || !f.IsNumeric)
				throw new ERFAPIException(ERFAPIException.UNKNOWN_TYPE, "field " + name + " is not a numeric field of this document");
			return f.Number;
		}

		public virtual XElement ToXml()
		{
			XElement e = new XElement("doc", new XAttribute("id", IRFWire.Clean(_id)), new XAttribute("type", IRFWire.Clean(_type)));
			foreach (IRFField f in _fields)
				e.Add(f.ToXml());
			return e;
		}

		/// <summary>Reads a document as the server returns it (fields, score, tags, node).</summary>
		public void Load(XElement e)
		{
			_score = (float?)e.Attribute("score") ?? -1;
			_node = (string)e.Attribute("node");
			foreach (XElement f in e.Elements("f"))
				_fields.Add(IRFField.FromXml(f));
			foreach (XElement t in e.Elements("tag"))
				_tags.Add(t.Value);
		}
	}

	/// <summary>Documents keyed by id and type, in the order they were first added.</summary>
	public class IRFDocSet
	{
		protected readonly List<IRFDoc> _docs = new List<IRFDoc>();

		public int IndexOf(string id, string type)
		{
			for (int i = 0; i < _docs.Count; i++)
				if (_docs[i].GetId() == id && _docs[i].GetType() == type)
					return i;
			return -1;
		}

		/// <summary>Adds a new document, replacing one with the same id and type.</summary>
		public IRFDoc Add(IRFDoc doc)
		{
			int i = IndexOf(doc.GetId(), doc.GetType());
			if (i >= 0)
				_docs[i] = doc;
			else
				_docs.Add(doc);
			return doc;
		}

		public IRFDoc Add(string id, string type) { return Add(new IRFDoc(id, type)); }

		public bool Remove(string id, string type)
		{
			int i = IndexOf(id, type);
			if (i >= 0)
				_docs.RemoveAt(i);
			return i >= 0;
		}

		public bool Remove(IRFDoc doc) { return _docs.Remove(doc); }

		public void Clear() { _docs.Clear(); }
		public int Size() { return _docs.Count; }
		public IRFDoc Get(int i) { return _docs[i]; }

		public IRFDoc Get(string id, string type)
		{
			int i = IndexOf(id, type);
			return i < 0 ? null : _docs[i];
		}

		public XElement ToXml(string name)
		{
			XElement e = new XElement(name);
			foreach (IRFDoc d in _docs)
				e.Add(d.ToXml());
			return e;
		}
	}

	/// <summary>
	/// A mapping document: a best bet, alias, related or parameter entry, keyed by its input and namespace. Its
	/// targets are documents (best bets) or other inputs (aliases, related inputs), each with a weight.
	/// </summary>
	public class IRFMappingDoc : IRFDoc
	{
		public readonly string Mapping;
		public readonly string Input;
		public readonly string NameSpace;
		public readonly string Language;
		public readonly List<XElement> Targets = new List<XElement>();
		public long Value, DefaultValue, HardMin, HardMax;
		public string Description;

		public IRFMappingDoc(string mapping, string input, string nameSpace, string language) : base(input, mapping)
		{
			Mapping = mapping;
			Input = input;
			NameSpace = nameSpace;
			Language = language;
		}

		public void AddTarget(string input, float weight)
		{
			Targets.Add(new XElement("t", new XAttribute("input", IRFWire.Clean(input)), new XAttribute("weight", weight)));
		}

		public void AddBestBetTarget(string id, string type, float weight)
		{
			Targets.Add(new XElement("t", new XAttribute("id", IRFWire.Clean(id)), new XAttribute("type", IRFWire.Clean(type)), new XAttribute("weight", weight)));
		}

		public void SetValue(long value)
		{
			if (value < HardMin || value > HardMax)
				throw new ERFAPIException(ERFAPIException.REQUEST, "value " + value + " of " + Input + " is outside " + HardMin + ".." + HardMax);
			Value = value;
		}

		public override XElement ToXml()
		{
			XElement e = new XElement("map", new XAttribute("mapping", Mapping), new XAttribute("input", IRFWire.Clean(Input)));
			if (NameSpace != null) e.SetAttributeValue("ns", NameSpace);
			if (Language != null) e.SetAttributeValue("lang", Language);
			if (Mapping == "parameter") e.SetAttributeValue("value", Value);
			foreach (XElement t in Targets)
				e.Add(new XElement(t));
			return e;
		}

		public static IRFMappingDoc FromXml(XElement e)
		{
			IRFMappingDoc d = new IRFMappingDoc((string)e.Attribute("mapping"), (string)e.Attribute("input"), (string)e.Attribute("ns"), (string)e.Attribute("lang"));
			foreach (XElement t in e.Elements("t"))
				d.Targets.Add(new XElement(t));
			d.Value = (long?)e.Attribute("value") ?? 0;
			d.DefaultValue = (long?)e.Attribute("default") ?? 0;
			d.HardMin = (long?)e.Attribute("min") ?? 0;
			d.HardMax = (long?)e.Attribute("max") ?? 0;
			d.Description = (string)e.Attribute("description");
			return d;
		}
	}

	public class IRFMappingDocSet : IRFDocSet
	{
		public int IndexOf(string mapping, string input, string nameSpace)
		{
			for (int i = 0; i < _docs.Count; i++)
			{
				IRFMappingDoc m = _docs[i] as IRFMappingDoc;
				if (m != null && m.Mapping == mapping && m.Input == input && m.NameSpace == nameSpace)
					return i;
			}
			return -1;
		}

		public IRFMappingDoc AddMapping(string mapping, string input, string nameSpace, string language)
		{
			IRFMappingDoc d = new IRFMappingDoc(mapping, input, nameSpace, language);
			int i = IndexOf(mapping, input, nameSpace);
			if (i >= 0)
				_docs[i] = d;
			else
				_docs.Add(d);
			return d;
		}

		public IRFMappingDoc Add(IRFMappingDoc d)
		{
			int i = IndexOf(d.Mapping, d.Input, d.NameSpace);
			if (i >= 0)
				_docs[i] = d;
			else
				_docs.Add(d);
			return d;
		}
	}
}
