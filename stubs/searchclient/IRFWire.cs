// Stand-in for the native search client library: message framing and file-to-text conversion, shared by the client and the stand-in search server.
// The conversion reads text and markup files itself, the words of PDF files through PdfPig, and the text of the
// Office Open XML formats (.docx, .xlsx, .pptx: zip files) from their document, shared strings and slide parts.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using UglyToad.PdfPig;

namespace com.dalrilia.openkernel
{
	/// <summary>One message is a 4-byte big-endian length followed by that many bytes of UTF-8 XML.</summary>
	public static class IRFWire
	{
		public static void Write(Stream s, XElement e)
		{
			byte[] b = Encoding.UTF8.GetBytes(e.ToString(SaveOptions.DisableFormatting));
			byte[] n = { (byte)(b.Length >> 24), (byte)(b.Length >> 16), (byte)(b.Length >> 8), (byte)b.Length };
			s.Write(n, 0, 4);
			s.Write(b, 0, b.Length);
			s.Flush();
		}

		/// <summary>Returns null when the other side closed the stream before a new message.</summary>
		public static XElement Read(Stream s)
		{
			byte[] n = ReadFully(s, 4, true);
			if (n == null)
				return null;
			int len = (n[0] << 24) | (n[1] << 16) | (n[2] << 8) | n[3];
			if (len < 0 || len > 256 * 1024 * 1024)
				throw new IOException("bad message length " + len);
			return XElement.Parse(Encoding.UTF8.GetString(ReadFully(s, len, false)));
		}

		private static byte[] ReadFully(Stream s, int len, bool eofOk)
		{
			byte[] b = new byte[len];
			int got = 0;
			while (got < len)
			{
				int r = s.Read(b, got, len - got);
				if (r <= 0)
				{
					if (got == 0 && eofOk)
						return null;
					throw new EndOfStreamException("connection closed in the middle of a message");
				}
				got += r;
			}
			return b;
		}

		/// <summary>Drops the characters XML cannot carry.</summary>
		public static string Clean(string s)
		{
			if (s == null)
				return null;
			StringBuilder sb = null;
			for (int i = 0; i < s.Length; i++)
			{
				char c = s[i];
				bool ok = c == '\t' || c == '\n' || c == '\r' || (c >= 0x20 && c <= 0xD7FF) || (c >= 0xE000 && c <= 0xFFFD)
					|| (char.IsHighSurrogate(c) && i + 1 < s.Length && char.IsLowSurrogate(s[i + 1]))
					|| (char.IsLowSurrogate(c) && i > 0 && char.IsHighSurrogate(s[i - 1]));
				if (!ok && sb == null)
					sb = new StringBuilder(s, 0, i, s.Length);
				if (sb != null)
					sb.Append(ok ? c : ' ');
			}
			return sb == null ? s : sb.ToString();
		}
	}

	/// <summary>Turns a document file into the text that gets tokenized.</summary>
	public static class IRFText
	{
		/// <summary>
		/// Reads at most maxBytes (0 or less: no limit) of the file. Markup files lose their tags; PDF and Office
		/// Open XML files give their words (at most maxBytes characters of them); any other file with NUL bytes is
		/// taken as a binary format this converter cannot read and gives null.
		/// </summary>
		public static string FileToText(string path, int maxBytes)
		{
			string words = DocumentText(path);
			if (words != null)
				return IRFWire.Clean(maxBytes > 0 && words.Length > maxBytes ? words.Substring(0, maxBytes) : words);
			byte[] data;
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
			{
				long len = fs.Length;
				if (maxBytes > 0 && len > maxBytes)
					len = maxBytes;
				data = new byte[len];
				int got = 0;
				while (got < len)
				{
					int r = fs.Read(data, got, (int)len - got);
					if (r <= 0)
						break;
					got += r;
				}
			}
			if (Array.IndexOf(data, (byte)0) >= 0)
				return null;
			string text = Encoding.UTF8.GetString(data);
			string ext = Path.GetExtension(path).ToLowerInvariant();
			if (ext == ".htm" || ext == ".html" || ext == ".xml" || ext == ".xhtml" || text.TrimStart().StartsWith("<"))
				text = StripMarkup(text);
			return IRFWire.Clean(text);
		}

		/// <summary>The words of a PDF or of an Office Open XML file, in the order of its pages; null for other files.</summary>
		private static string DocumentText(string path)
		{
			byte[] magic = new byte[4];
			using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				if (fs.Read(magic, 0, 4) < 4)
					return null;
			if (Encoding.ASCII.GetString(magic) == "%PDF")
				using (PdfDocument pdf = PdfDocument.Open(path))
					return string.Join(" ", pdf.GetPages().Select(p => string.Join(" ", p.GetWords().Select(w => w.Text))));
			if (Encoding.ASCII.GetString(magic) != "PK\u0003\u0004")
				return null;
			StringBuilder sb = null;
			using (ZipArchive zip = new ZipArchive(new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
				foreach (ZipArchiveEntry part in zip.Entries.Where(e => Regex.IsMatch(e.FullName, @"^(word/document|xl/sharedStrings|ppt/slides/slide\d+)\.xml$"))
					.OrderBy(e => e.FullName.Length).ThenBy(e => e.FullName))
				using (XmlReader r = XmlReader.Create(part.Open()))
				{
					// the text runs (w:t, a:t, t) of a paragraph or shared string join; paragraphs, tabs and breaks part words
					sb = sb ?? new StringBuilder();
					bool inText = false;
					while (r.Read())
						if (r.NodeType == XmlNodeType.Element)
						{
							inText = r.LocalName == "t" && !r.IsEmptyElement;
							if (r.LocalName == "tab" || r.LocalName == "br")
								sb.Append(' ');
						}
						else if (r.NodeType == XmlNodeType.EndElement)
						{
							inText = false;
							if (r.LocalName == "p" || r.LocalName == "si")
								sb.Append(' ');
						}
						else if (inText)
							sb.Append(r.Value);
				}
			return sb == null ? null : Regex.Replace(sb.ToString(), @"\s+", " ").Trim();
		}

		public static string StripMarkup(string html)
		{
			string s = Regex.Replace(html, @"<(script|style)\b.*?</\1\s*>", " ", RegexOptions.Singleline | RegexOptions.IgnoreCase);
			s = Regex.Replace(s, @"<!--.*?-->", " ", RegexOptions.Singleline);
			s = Regex.Replace(s, @"<[^>]*>", " ");
			s = System.Net.WebUtility.HtmlDecode(s);
			return Regex.Replace(s, @"\s+", " ").Trim();
		}
	}
}
