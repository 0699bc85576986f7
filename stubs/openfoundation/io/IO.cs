// Stand-in for the foundation library, written from its callers: files, directories and streams
// (over System.IO).
using System;
using System.IO;
using System.Text;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.openfoundation.io
{
	[Serializable]
	public class XPFileNotFoundException : XPIOException
	{
		public XPFileNotFoundException(string message, Exception e) : base(message, e) { }
	}

	/// <summary>A file or directory by path.</summary>
	public abstract class XPFileSystemObject
	{
		protected readonly string m_path;

		protected XPFileSystemObject(string path)
		{
			if (path == null) throw new XPIllegalArgumentException("Path must not be null");
			m_path = path;
		}

		/// <summary>The directory separator ("/" or "\").</summary>
		public static string GetPathSeparator()
		{
			return Path.DirectorySeparatorChar.ToString();
		}

		public abstract bool Exists();
		public abstract void Delete();

		public virtual bool IsDirectory()
		{
			return Directory.Exists(m_path);
		}

		public virtual string GetFullPath()
		{
			return Path.GetFullPath(m_path);
		}

		public virtual string GetPath()
		{
			return m_path;
		}

		/// <summary>The last part of the path.</summary>
		public virtual string GetName()
		{
			return Path.GetFileName(m_path.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
		}

		/// <summary>The directory holding this object.</summary>
		public virtual XPDirectory GetParent()
		{
			string parent = Path.GetDirectoryName(Path.GetFullPath(m_path).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
			return parent == null ? null : new XPDirectory(parent);
		}

		public virtual XPDateTime GetLastModifiedTime()
		{
			return new XPDateTime(IsDirectory() ? Directory.GetLastWriteTimeUtc(m_path) : File.GetLastWriteTimeUtc(m_path));
		}

		public override string ToString()
		{
			return m_path;
		}
	}

	public class XPFile : XPFileSystemObject
	{
		public XPFile(string path) : base(path) { }

		public override bool Exists()
		{
			return File.Exists(m_path);
		}

		public override bool IsDirectory()
		{
			return false;
		}

		public override void Delete()
		{
			File.Delete(m_path);
		}

		public virtual long GetFileSize()
		{
			return new FileInfo(m_path).Length;
		}

		/// <summary>Creates (or empties) the file and opens it for writing text in UTF-8.</summary>
		public virtual XPFileWriter CreateText()
		{
			return new XPFileWriter(m_path, false);
		}
	}

	public class XPDirectory : XPFileSystemObject
	{
		public XPDirectory(string path) : base(path) { }

		public override bool Exists()
		{
			return Directory.Exists(m_path);
		}

		public override bool IsDirectory()
		{
			return Directory.Exists(m_path);
		}

		/// <summary>Creates the directory and any missing parents.</summary>
		public virtual void Create()
		{
			Directory.CreateDirectory(m_path);
		}

		/// <summary>Deletes the directory (it must be empty).</summary>
		public override void Delete()
		{
			Directory.Delete(m_path, false);
		}

		/// <summary>Subdirectories (as XPDirectory) and files (as XPFile), sorted by name.</summary>
		public virtual XPFileSystemObject[] GetChildren()
		{
			string[] dirs = Directory.GetDirectories(m_path);
			string[] files = Directory.GetFiles(m_path);
			Array.Sort(dirs, StringComparer.Ordinal);
			Array.Sort(files, StringComparer.Ordinal);
			XPFileSystemObject[] r = new XPFileSystemObject[dirs.Length + files.Length];
			int i = 0;
			foreach (string d in dirs) r[i++] = new XPDirectory(d);
			foreach (string f in files) r[i++] = new XPFile(f);
			return r;
		}
	}

	/// <summary>A byte output stream over a .NET Stream.</summary>
	public class XPOutputStream
	{
		protected Stream m_stream;

		public XPOutputStream(Stream stream)
		{
			m_stream = stream;
		}

		protected XPOutputStream() { }

		public virtual void Write(byte[] data)
		{
			m_stream.Write(data, 0, data.Length);
		}

		public virtual void Write(byte[] data, int offset, int count)
		{
			m_stream.Write(data, offset, count);
		}

		public virtual void Flush()
		{
			m_stream.Flush();
		}

		public virtual void Close()
		{
			m_stream.Close();
		}

		public virtual Stream GetUnderlyingObject()
		{
			return m_stream;
		}
	}

	public class XPFileOutputStream : XPOutputStream
	{
		public XPFileOutputStream(string path) : this(path, false) { }

		public XPFileOutputStream(string path, bool append)
		{
			try
			{
				m_stream = new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read);
			}
			catch (FileNotFoundException e)
			{
				throw new XPFileNotFoundException(path, e);
			}
			catch (DirectoryNotFoundException e)
			{
				throw new XPFileNotFoundException(path, e);
			}
		}
	}

	/// <summary>A byte input stream over a .NET Stream.</summary>
	public class XPInputStream
	{
		protected Stream m_stream;

		protected XPInputStream() { }

		/// <summary>Reads up to buffer.Length bytes; gives the count read, or -1 at the end.</summary>
		public virtual int Read(byte[] buffer)
		{
			return Read(buffer, 0, buffer.Length);
		}

		/// <summary>Reads up to count bytes; gives the count read, or -1 at the end.</summary>
		public virtual int Read(byte[] buffer, int offset, int count)
		{
			if (count == 0) return 0;
			int n = m_stream.Read(buffer, offset, count);
			return n == 0 ? -1 : n;
		}

		/// <summary>Bytes left to read.</summary>
		public virtual int GetAvailableBytes()
		{
			return m_stream.CanSeek ? (int)Math.Min(int.MaxValue, m_stream.Length - m_stream.Position) : 0;
		}

		public virtual void Close()
		{
			m_stream.Close();
		}
	}

	public class XPFileInputStream : XPInputStream
	{
		public XPFileInputStream(string path)
		{
			try
			{
				m_stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
			}
			catch (FileNotFoundException e)
			{
				throw new XPFileNotFoundException(path, e);
			}
			catch (DirectoryNotFoundException e)
			{
				throw new XPFileNotFoundException(path, e);
			}
		}
	}

	/// <summary>Writes text to a byte stream (UTF-8 unless told otherwise, no byte-order mark).</summary>
	public class XPOutputStreamWriter
	{
		protected TextWriter m_writer;

		public XPOutputStreamWriter(XPOutputStream stream) : this(stream.GetUnderlyingObject(), "UTF-8") { }
		public XPOutputStreamWriter(Stream stream, string encoding)
		{
			m_writer = new StreamWriter(stream, XPEncoding.GetEncoding(encoding));
		}
		public XPOutputStreamWriter(TextWriter writer)
		{
			m_writer = writer;
		}

		public virtual void Write(string s) { m_writer.Write(s); }
		public virtual void Write(char c) { m_writer.Write(c); }
		public virtual void Write(char[] c) { m_writer.Write(c); }
		public virtual void WriteLine() { m_writer.WriteLine(); }
		public virtual void WriteLine(string s) { m_writer.WriteLine(s); }
		public virtual void Flush() { m_writer.Flush(); }
		public virtual void Close() { m_writer.Close(); }

		public virtual TextWriter GetUnderlyingObject()
		{
			return m_writer;
		}
	}

	/// <summary>Writes text to a file.</summary>
	public class XPFileWriter : XPOutputStreamWriter
	{
		public XPFileWriter(TextWriter writer) : base(writer) { }
		public XPFileWriter(string path, bool append)
			: base(new StreamWriter(new FileStream(path, append ? FileMode.Append : FileMode.Create, FileAccess.Write, FileShare.Read), new UTF8Encoding(false))) { }
	}
}
