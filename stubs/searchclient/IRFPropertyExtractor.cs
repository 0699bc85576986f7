// Stand-in for the native search client library: reads the properties a file itself carries (size, dates, and the title, author and the like of HTML and PDF files).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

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
		private const int KEYWORD = 2, PRIMARYAUTHOR = 4, SUBJECT = 5, TITLE = 6, CREATIONDATE = 23,
			OWNER = 38, PUBLISHER = 40, REVISIONDATE = 46, COUNTBYTES = 64;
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
				Pdf(props, Encoding.GetEncoding(28591).GetString(head));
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

		/// <summary>The document information entries of a PDF whose info dictionary is not compressed.</summary>
		private static void Pdf(List<IRFDocProperty> props, string pdf)
		{
			string[] keys = { "Title", "Author", "Subject", "Keywords", "Creator", "Producer", "CreationDate", "ModDate" };
			int[] ids = { TITLE, PRIMARYAUTHOR, SUBJECT, KEYWORD, OWNER, PUBLISHER, CREATIONDATE, REVISIONDATE };
			for (int i = 0; i < keys.Length; i++)
			{
				Match m = Regex.Match(pdf, @"/" + keys[i] + @"\s*\(((?:\\.|[^\\)])*)\)");
				if (!m.Success)
					continue;
				string v = Regex.Replace(m.Groups[1].Value, @"\\(.)", "$1");
				props.RemoveAll(p => p.Id == ids[i]);
				Add(props, ids[i], v);
			}
		}

		private static void Add(List<IRFDocProperty> props, int id, string value)
		{
			if (!string.IsNullOrEmpty(value))
				props.Add(new IRFDocProperty { Id = id, Value = value });
		}
	}
}
