/*
 * Wraps a resource-managed temp file behind the portal temp file interface and forwards size,
 * name, expiration, rename and delete calls to the wrapped IOKTempFile. The default constructor
 * and Create ask the session's resource management service for a new file and write it as empty
 * text so that it exists on disk. The other constructor takes an existing file as it is. The
 * temp-directory and delete-when-done accessors throw. Delete(bool) marks the wrapper so that a
 * later Create allocates a fresh file.
 */
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.resource;
using com.dalrilia.server.impl.core;

namespace com.dalrilia.server.impl.directory
{
	public class PTTempfile : PTBase, IPTTempfile, IPTUnknown, IOKTempFile
	{
		private IOKTempFile m_tempFile;
		private bool m_deleted = false;
		private XPFile m_File;

		public PTTempfile()
		{
			string uniqueFileName = XPUUID.GenerateUUID();
			// The file expires one hour from now: 3,600,000 ms = 60 × 60 × 1000.
			long newExpirationTime = XPSystem.GetCurrentTimeMilliSec() + 3600000;
			m_tempFile = InternalSession.GetResourceMgmtService()
			.CreateTempFile(uniqueFileName, "tmp", newExpirationTime);
			// m_File is assigned only here and in Create; the forwarding methods call
			// m_tempFile.GetFile() instead.
			m_File = m_tempFile.GetFile();
			// create a file.
			XPFileWriter writer = m_File.CreateText();
			
			// Closing the writer straight away leaves an empty file on disk.
			writer.Close();
			m_deleted = false;
		}

		public PTTempfile(IOKTempFile tempFile)
		{
			m_tempFile = tempFile;
			m_deleted = false;
		}

		public virtual void Create()
		{
			// A new file is allocated only after Delete(bool) or when no file is wrapped;
			// otherwise Create does nothing.
			if (m_deleted || m_tempFile == null)
			{
				m_tempFile = InternalSession.GetResourceMgmtService()
				.CreateTempFile();
				m_File = m_tempFile.GetFile();
				// create a file.
				XPFileWriter writer = m_File.CreateText();
				
				writer.Close();
				m_deleted = false;
			}
			else
			{
			}
		}

		/// <summary>
		/// Deletes through the wrapped file and then flags the wrapper so that Create makes a new
		/// one. The argument is never read.
		/// </summary>
		public virtual void Delete(bool bIgnoreDeleteErrors_UNUSED)
		{
			this.Delete();
			m_deleted = true;
		}

		public virtual string GetFullPath()
		{
			return GetFile().GetFullPath();
		}

		public virtual void SetFileExtension(string value)
		{
			// Keeps the current name and changes only the extension; Rename's result is discarded.
			// SetFileName does the reverse.
			string tmpFileName = GetFileName();
			Rename(tmpFileName, value);
		}

		public virtual void SetFileName(string value)
		{
			string tmpFileExtension = GetFileExtension();
			Rename(value, tmpFileExtension);
		}

		public virtual string GetTempDirectory()
		{
			ThrowException(
				"PTTempfile.GetTempDirectory is not supported",
				PT_RESULTCODES.PT_E_NOTIMPL
			);
			return null;
		}

		public virtual void SetTempDirectory(string Value)
		{
			ThrowException(
				"PTTempfile.SetTempDirectory is not supported",
				PT_RESULTCODES.PT_E_NOTIMPL
			);
		}

		public virtual bool GetDeleteWhenDone()
		{
			ThrowException(
				"PTTempfile.GetDeleteWhenDone is not supported",
				PT_RESULTCODES.PT_E_NOTIMPL
			);
			return false;
		}

		public virtual void SetDeleteWhenDone(bool Value)
		{
			ThrowException(
				"PTTempfile.SetDeleteWhenDone is not supported",
				PT_RESULTCODES.PT_E_NOTIMPL
			);
		}

		public virtual int GetFileSize()
		{
			// For compatibility with the Kernel temp file, this returns the size of the file as an integer.
			return (int) this.GetSize();
		}

		public virtual string GetFileName()
		{
			return m_tempFile.GetFileName();
		}

		public virtual string GetFileExtension()
		{
			return m_tempFile.GetFileExtension();
		}


		public virtual void Delete()
		{
			m_tempFile.Delete();
		}


		public virtual bool SetExpirationTime(long expirationTime)
		{
			return m_tempFile.SetExpirationTime(expirationTime);
		}


		public virtual long GetExpirationTime()
		{
			return m_tempFile.GetExpirationTime();
		}


		public virtual XPFile GetFile()
		{
			return m_tempFile.GetFile();
		}


		public virtual long GetSize()
		{
			return m_tempFile.GetSize();
		}


		public virtual bool Rename(string fileName, string fileExtension)
		{
			return m_tempFile.Rename(fileName, fileExtension);
		}

	}
}
