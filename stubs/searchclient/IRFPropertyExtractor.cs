// Stand-in for the native search client library: reads the properties a file itself carries (size, dates, and the
// title, author and the like of HTML files, of PDF files through PdfPig, of the Office Open XML formats from their
// docProps/core.xml, and of the older Office formats from the SummaryInformation stream of the compound file, opened
// with OpenMcdf).
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using OpenMcdf;
using UglyToad.PdfPig;
using UglyToad.PdfPig.Content;
using UglyToad.PdfPig.Core;

namespace com.dalrilia.openkernel
{
	public class IRFDocProperty
	{
		public int Id;
		public string Name;
		public string Value;
	}

	public static class IRFPropertyExtractor
	{
		// property ids, as the server numbers them
		private const int DOCCOMMENT = 1, KEYWORD = 2, LASTSAVEDBY = 3, PRIMARYAUTHOR = 4, SUBJECT = 5, TITLE = 6, CATEGORY = 16,
			CREATIONDATE = 23, EDITMINUTES = 28, LASTPRINTDATE = 33, OWNER = 38, PUBLISHER = 40, REVISIONDATE = 46,
			REVISIONNUMBER = 48, LASTSAVEDATE = 62, COUNTBYTES = 64;
		// the server's ids of the summary information properties, by their PIDSI ids (0: not handed on)
		private static readonly int[] SUMMARYINFORMATION = { 0, 0, TITLE, SUBJECT, PRIMARYAUTHOR, KEYWORD, DOCCOMMENT, 0, LASTSAVEDBY,
			REVISIONNUMBER, EDITMINUTES, LASTPRINTDATE, CREATIONDATE, LASTSAVEDATE, 21, 22, 20, 0, 52, 51 };
		private const int HEAD_BYTES = 256 * 1024;

		/// <summary>Raises an IO error when the file cannot be read.</summary>
		public static List<IRFDocProperty> ExtractProperties(string path)
		{
			List<IRFDocProperty> props = new List<IRFDocProperty>();
			FileInfo fi;
			byte[] head;
			try
			{
				fi = new FileInfo(path);
				using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				{
					head = new byte[Math.Min(fs.Length, HEAD_BYTES)];
					int got = 0, r;
					while (got < head.Length && (r = fs.Read(head, got, head.Length - got)) > 0)
						got += r;
				}
			}
			catch (Exception e)
			{
				throw new ERFAPIException(ERFAPIException.IO, "cannot read properties of " + path + ": " + e.Message, e);
			}
			Add(props, COUNTBYTES, fi.Length.ToString());
			Add(props, CREATIONDATE, fi.CreationTime.ToString("yyyyMMddHHmmss"));
			Add(props, REVISIONDATE, fi.LastWriteTime.ToString("yyyyMMddHHmmss"));
			string text = Encoding.UTF8.GetString(head);
			if (text.StartsWith("%PDF"))
				Pdf(props, path, Encoding.GetEncoding(28591).GetString(head));
			else if (text.StartsWith("PK\u0003\u0004"))
				OfficeOpenXml(props, path);
			else if (head.Length >= 8 && BitConverter.ToUInt64(head, 0) == 0xE11AB1A1E011CFD0)
				CompoundFile(props, path);
			else if (Regex.IsMatch(text, @"<\s*(html|head|title)\b", RegexOptions.IgnoreCase))
				Html(props, text);
			return props;
		}

		private static void Html(List<IRFDocProperty> props, string html)
		{
			Match t = Regex.Match(html, @"<title[^>]*>(.*?)</title\s*>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (t.Success)
				Add(props, TITLE, IRFText.StripMarkup(t.Groups[1].Value));
			foreach (Match m in Regex.Matches(html, @"<meta\b[^>]*>", RegexOptions.IgnoreCase))
			{
				string name = Attr(m.Value, "name"), content = Attr(m.Value, "content");
				if (name == null || content == null)
					continue;
				content = System.Net.WebUtility.HtmlDecode(content);
				switch (name.ToLowerInvariant())
				{
					case "author": Add(props, PRIMARYAUTHOR, content); break;
					case "keywords": Add(props, KEYWORD, content); break;
					case "description": Add(props, SUBJECT, content); break;
					case "generator": Add(props, OWNER, content); break;
					default: props.Add(new IRFDocProperty { Id = 77, Name = name, Value = content }); break;
				}
			}
		}

		private static string Attr(string tag, string name)
		{
			Match m = Regex.Match(tag, @"\b" + name + @"\s*=\s*(""([^""]*)""|'([^']*)'|([^\s>]+))", RegexOptions.IgnoreCase);
			return !m.Success ? null : m.Groups[2].Success ? m.Groups[2].Value : m.Groups[3].Success ? m.Groups[3].Value : m.Groups[4].Value;
		}

		/// <summary>
		/// The document information entries of a PDF, as PdfPig reads them; of a file PdfPig cannot take as a PDF,
		/// those of an info dictionary that is not compressed.
		/// </summary>
		private static void Pdf(List<IRFDocProperty> props, string path, string pdf)
		{
			string[] keys = { "Title", "Author", "Subject", "Keywords", "Creator", "Producer", "CreationDate", "ModDate" };
			int[] ids = { TITLE, PRIMARYAUTHOR, SUBJECT, KEYWORD, OWNER, PUBLISHER, CREATIONDATE, REVISIONDATE };
			string[] values = new string[keys.Length];
			try
			{
				using (PdfDocument doc = PdfDocument.Open(path))
				{
					DocumentInformation info = doc.Information;
					values = new[] { info.Title, info.Author, info.Subject, info.Keywords, info.Creator, info.Producer, info.CreationDate, info.ModifiedDate };
				}
			}
			catch (PdfDocumentFormatException)
			{
				for (int i = 0; i < keys.Length; i++)
				{
					Match m = Regex.Match(pdf, @"/" + keys[i] + @"\s*\(((?:\\.|[^\\)])*)\)");
					if (m.Success)
						values[i] = Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1");
				}
			}
			for (int i = 0; i < keys.Length; i++)
				Replace(props, ids[i], values[i]);
		}

		/// <summary>The summary properties of an Office Open XML file (.docx, .xlsx, .pptx), from its docProps/core.xml.</summary>
		private static void OfficeOpenXml(List<IRFDocProperty> props, string path)
		{
			string[] names = { "title", "subject", "creator", "keywords", "description", "lastModifiedBy", "revision", "category", "created", "modified", "lastPrinted" };
			int[] ids = { TITLE, SUBJECT, PRIMARYAUTHOR, KEYWORD, DOCCOMMENT, LASTSAVEDBY, REVISIONNUMBER, CATEGORY, CREATIONDATE, LASTSAVEDATE, LASTPRINTDATE };
			XDocument core;
			using (ZipArchive zip = new ZipArchive(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
			{
				ZipArchiveEntry part = zip.GetEntry("docProps/core.xml");
				if (part == null)
					return;
				using (Stream s = part.Open())
					core = XDocument.Load(s);
			}
			foreach (XElement e in core.Root.Elements())
			{
				int i = Array.IndexOf(names, e.Name.LocalName);
				if (i >= 0) // the last three are W3C dates
					Replace(props, ids[i], i < 8 ? e.Value : XmlConvert.ToDateTime(e.Value, XmlDateTimeSerializationMode.Local).ToString("yyyyMMddHHmmss"));
			}
		}

		/// <summary>
		/// The summary information of an older Office file (.doc, .xls, .ppt): the property set in the
		/// SummaryInformation stream of its compound file, laid out as [MS-OLEPS] says.
		/// </summary>
		private static void CompoundFile(List<IRFDocProperty> props, string path)
		{
			byte[] s;
			using (RootStorage root = RootStorage.OpenRead(path, StorageModeFlags.None))
			{
				CfbStream stream;
				if (!root.TryOpenStream("\u0005SummaryInformation", out stream))
					return;
				using (stream)
				{
					s = new byte[stream.Length];
					int got = 0, r;
					while (got < s.Length && (r = stream.Read(s, got, s.Length - got)) > 0)
						got += r;
				}
			}
			// header of 28 bytes, then the first set's format id and offset; the set: size, count, (id, offset) pairs
			int set = BitConverter.ToInt32(s, 44), count = BitConverter.ToInt32(s, set + 4);
			Encoding codepage = Encoding.GetEncoding(1252);
			for (int i = 0; i < count; i++)
			{
				int pid = BitConverter.ToInt32(s, set + 8 + i * 8), at = set + BitConverter.ToInt32(s, set + 12 + i * 8);
				int type = BitConverter.ToUInt16(s, at);
				string v = null;
				if (pid == 1 && type == 2)
					codepage = Encoding.GetEncoding(BitConverter.ToUInt16(s, at + 4));
				else if (type == 0x1E) // VT_LPSTR, in the set's code page
					v = codepage.GetString(s, at + 8, BitConverter.ToInt32(s, at + 4)).TrimEnd('\0');
				else if (type == 0x1F) // VT_LPWSTR
					v = Encoding.Unicode.GetString(s, at + 8, BitConverter.ToInt32(s, at + 4) * 2).TrimEnd('\0');
				else if (type == 3) // VT_I4
					v = BitConverter.ToInt32(s, at + 4).ToString();
				else if (type == 0x40 && BitConverter.ToInt64(s, at + 4) != 0) // VT_FILETIME: a time, or the edit time's span
					v = pid == 10 ? (BitConverter.ToInt64(s, at + 4) / TimeSpan.TicksPerMinute).ToString()
						: DateTime.FromFileTime(BitConverter.ToInt64(s, at + 4)).ToString("yyyyMMddHHmmss");
				if (pid > 0 && pid < SUMMARYINFORMATION.Length && SUMMARYINFORMATION[pid] != 0)
					Replace(props, SUMMARYINFORMATION[pid], v);
			}
		}

		/// <summary>A value the document itself gives takes the place of the one taken from the file system.</summary>
		private static void Replace(List<IRFDocProperty> props, int id, string value)
		{
			if (string.IsNullOrEmpty(value))
				return;
			props.RemoveAll(p => p.Id == id);
			Add(props, id, value);
		}

		private static void Add(List<IRFDocProperty> props, int id, string value)
		{
			if (!string.IsNullOrEmpty(value))
				props.Add(new IRFDocProperty { Id = id, Value = value });
		}
	}
}
