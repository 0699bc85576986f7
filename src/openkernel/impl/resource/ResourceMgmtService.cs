/*
 * Keeps an index of temporary files under a "tmp" folder in the configured temp path, where each
 * file's name carries its absolute expiry time in milliseconds after a "~~~" separator, as in
 * "report~~~5000.pdf". init builds the folder path, indexes what is already on disk and starts a
 * background thread that rescans the folder every hour. Each rescan deletes expired files and
 * replaces index entries for the rest. Entries are keyed by name and extension only, so the expiry
 * part can change without a new key. TempFile objects call back into the service so the index
 * follows their deletes and renames.
 */
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.counters;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.resource;

namespace com.dalrilia.openkernel.impl.resource
{
	public class ResourceMgmtService : IOKResourceMgmtService, IXPRunnable
	{
		/// <summary>
		/// The separator splits the name from the expiry, so names that contain it are refused. The
		/// scan splits at its first occurrence and skips exactly its three characters, which
		/// matches this literal's length.
		/// </summary>
		private const string tempFileSeparator = "~~~";

		public const long DEFAULT_TEMP_FILE_EXPIRATION_PERIOD = 86400000;

        /// <summary>
        /// Static, so every instance shares one logger, and each call to init replaces it.
        /// </summary>
        private static IOKLogger m_logger = null;

        private bool m_DaemonIsRunning;
		private IOKCounterSystem m_counters;
		internal XPRandom m_rand = new XPRandom();
		internal int m_iCounter = 0;
		private string m_TempFileHome = null;
		/// <summary>
		/// Maps "name.ext" keys to TempFile objects. It is read and written both by API callers and
		/// by the cleanup thread.
		/// </summary>
		private XPSynchronizedHashtable m_TempFilesInfo = new XPSynchronizedHashtable();
        private XPThread m_thrDaemon = null;
        private int m_DaemonUpdateInterval = (60 * 60 * 1000); // Default is 1 hr

        public ResourceMgmtService() { }

		/// <summary>
		/// Order matters here: the logger must exist before the scan logs, and m_TempFileHome must
		/// be set first or the scan finds nothing. The thread starts only after the first scan has
		/// filled the index.
		/// </summary>
		public virtual void init(IOKComponent configComponent, IOKLogService loggerSvc, IOKCounterSystem counterInstance)
		{
			try
			{
				IOKLogComponent tempFileLog = loggerSvc.GetComponent("OpenTempFile");

				// The logger will tell Foundation which log file to log to
				m_logger = loggerSvc.GetLogger(tempFileLog, this.GetType());

				m_counters = counterInstance;

				IOKSetting tempFileNameSetting = configComponent.getSetting("tempfile:temp-file-path");
				string sPath = tempFileNameSetting.getStringValue();

				// Either branch gives one separator before "tmp": "/data/" and "/data" both become
				// "/data/tmp".
				if(XPStringUtility.EndsWith(sPath, XPFileSystemObject.GetPathSeparator()))
				{
					m_TempFileHome = sPath + "tmp";
				}
				else
				{
					m_TempFileHome = sPath + XPFileSystemObject.GetPathSeparator() + "tmp";
				}

				XPDirectory dir = new XPDirectory(m_TempFileHome);

				if(dir.Exists() == false)
				{
					dir.Create();
					m_logger.Info("Created new tempfile directory: '" + m_TempFileHome + "'");
				}

				// Look for temp files
				ScanTempfileRepository();

                // Start Daemon thread
                m_thrDaemon = new XPThread((IXPRunnable)this);
                m_thrDaemon.SetName("Tempfile Cleanup Daemon");
                m_thrDaemon.SetBackground(true);
                // The flag is set before Start so that run's loop does not exit on its first
                // check.
                m_DaemonIsRunning = true;
                m_thrDaemon.Start();
            }
			catch (System.Exception e)
			{
				throw XPException.GetInstance(e);
			}
		}

		public virtual void Startup() { }
        /// <summary>
        /// Clearing the flag before Interrupt means that, once the sleep is broken, the loop
        /// condition fails and run returns. Calling this before init throws, because the thread
        /// reference is still null.
        /// </summary>
        public virtual void Shutdown()
        {
            try
            {
                m_DaemonIsRunning = false;
                m_thrDaemon.Interrupt();
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

		/// <summary>
		/// Passes null name and extension, so the file gets a generated UUID name and the "tmp"
		/// extension.
		/// </summary>
		public virtual IOKTempFile CreateTempFile(long expirationTime)
		{
			try
			{
				return CreateTempFile(null, null, expirationTime);
			}
			catch (System.Exception e)
			{
				throw XPException.GetInstance(e);
			}
		}

        // This is public so that it can be used by tool and it would be known
        // how to create the unique file
        public virtual string CreatePhysicalTempFileName(string fileName, string fileExtention, long expirationTime)
        {
            // Example: name "report", extension "pdf" and expiry 5000 give
            // "<home>/report~~~5000.pdf". The scan parses this form back into its three parts, so
            // the two must stay in step.
            return (m_TempFileHome + XPFileSystemObject.GetPathSeparator() + fileName +
                tempFileSeparator + expirationTime + "." + fileExtention);
        }

        // This is public so that the temp file key can be gotten on a particular temp file
        public virtual string CreateTempFileKey(string fileName, string fileExtention)
        {
            // The key leaves out the expiry, so "report~~~5000.pdf" and "report~~~9000.pdf" both
            // map to "report.pdf".
            return (fileName + "." + fileExtention);
        }

        // To be used by the publisher
        public virtual IOKTempFile CreateTempFile(string tempFileName, string tempFileExtension, long expirationTime)
		{
			// The lock on this keeps the check for an existing key and the insert from
			// interleaving between concurrent creators.
			lock (this)
			{
				try
				{
					if (tempFileName == null)
					{
						// If null, create one.
						tempFileName = XPUUID.GenerateUUID();
					}
					if (tempFileExtension == null)
					{
						// If null, create one.
						tempFileExtension = "tmp";
					}

					// Make sure the temp file name doesn't contain the temp file separator.
					if (XPStringUtility.IndexOf(tempFileName, tempFileSeparator) != -1)
					{
						string sMsg = "'" + tempFileSeparator + "' is not allowed as a substring for a temp file name.";
						m_logger.Error(sMsg);
						throw new com.dalrilia.openkernel.exceptions.OKException(sMsg);
					}

					string physicalTempFileName = CreatePhysicalTempFileName(tempFileName, tempFileExtension, expirationTime);
					string tempFileKey = CreateTempFileKey(tempFileName, tempFileExtension);

					XPFile tempFile = new XPFile(physicalTempFileName);

					// Only a key that is both indexed and present on disk is refused; an indexed
					// key whose file is gone is silently replaced. The indexed file is the one
					// checked, as its name may carry another expiry than the new one.
					if (m_TempFilesInfo.Contains(tempFileKey) == true)
					{
						// If the temp file already exists, throw an exception.
						if (((TempFile)m_TempFilesInfo.GetElement(tempFileKey)).GetFile().Exists() == true)
						{
							string sMsg = "Temp file " + tempFileKey + " already exists.";
							m_logger.Error(sMsg);
							throw new com.dalrilia.openkernel.exceptions.OKException(sMsg);
						}
					}

					// An index entry whose file is gone is overwritten here by the new TempFile.
					TempFile temp = new TempFile(this, tempFileName, tempFileExtension, expirationTime, tempFile);
					AddTempFileInfo(tempFileKey, temp);

					return temp;
				}
				catch (System.Exception e)
				{
					throw XPException.GetInstance(e);
				}
			}
		}

        public virtual void AddTempFileInfo(string tempFileKey, TempFile tempFile)
        {
            try
            {
                m_TempFilesInfo.PutElement(tempFileKey, tempFile);
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        /// <summary>
        /// The extension must be the one used at creation; no "tmp" default is filled in on this
        /// path.
        /// </summary>
        public virtual IOKTempFile GetTempFile(string tempFileName, string tempFileExtension)
		{
			try
			{
				string tempFileKey = CreateTempFileKey(tempFileName, tempFileExtension);
				TempFile temp = (TempFile)m_TempFilesInfo.GetElement(tempFileKey);
				return temp;
			}
			catch (System.Exception e)
			{
				throw XPException.GetInstance(e);
			}
		}

		// Only to be used by tools
		public virtual IOKTempFile ImportTempFile(string importFileName, string tempFileName, string tempFileExtension, long expirationTime)
		{
			// This repeats CreateTempFile's defaulting and name checks, but takes no lock and does
			// not check for an existing key. An entry with the same key is replaced, even if its
			// file still exists.
			try
			{
				if (tempFileName == null)
				{
					// If null, create one.
					tempFileName = XPUUID.GenerateUUID();
				}
				if (tempFileExtension == null)
				{
					// If null, create one.
					tempFileExtension = "tmp";
				}

				// Make sure the temp file name doesn't contain the temp file separator.
				if (XPStringUtility.IndexOf(tempFileName, tempFileSeparator) != -1)
				{
					string sMsg = "'" + tempFileSeparator + "' is not allowed as a substring for a temp file name.";
					m_logger.Error(sMsg);
					throw new com.dalrilia.openkernel.exceptions.OKException(sMsg);
				}

				string physicalTempFileName = CreatePhysicalTempFileName(tempFileName, tempFileExtension, expirationTime);
				string tempFileKey = CreateTempFileKey(tempFileName, tempFileExtension);

				// Copy the file over
				try
				{
					// A false result (no such source file, or a directory) is reported as a failed
					// import like any other copy error, and nothing is indexed.
					if (Copy(importFileName, physicalTempFileName) == false)
					{
						throw new XPIOException("Cannot copy '" + importFileName + "'");
					}
				}
				catch (XPException ex)
				{
					string sMsg = "Failed to import temp file";
					m_logger.Error(ex, sMsg);
					throw new com.dalrilia.openkernel.exceptions.OKException(sMsg, ex);
				}

				// The index entry is added only after the copy has succeeded, so a failed import
				// leaves the index unchanged.
				XPFile tempFile = new XPFile(physicalTempFileName);
				TempFile temp = new TempFile(this, tempFileName, tempFileExtension, expirationTime, tempFile);
				m_TempFilesInfo.PutElement(tempFileKey, temp);

				return temp;
			}
			catch (System.Exception e)
			{
				throw XPException.GetInstance(e);
			}
		}

        // Scans temp directory for temp file instances.  This is done so that when the publisher comes
        // back up, it can re-obtain the handles to the temp files stored in its directory.
        public virtual void ScanTempfileRepository()
        {
            try
            {
                m_logger.Debug("Scanning temp file repository.");

                if (m_TempFileHome != null)
                {
                    // Look for all files in the temp file home directory that match our temp files signature,
                    // then add all of them to our temp file pool.

                    XPDirectory dir = new XPDirectory(m_TempFileHome);

                    if (dir.Exists() == false)
                    {
                        return;
                    }

                    if (dir.IsDirectory() == false)
                    {
                        return;
                    }

                    // We only look at the files in this directory. We do not look at the
                    // subdirectories.
                    XPFileSystemObject[] fsoList = dir.GetChildren();
                    int iFsoListSize = fsoList.Length;

                    for (int i = 0; i < iFsoListSize; i++)
                    {
                        XPFileSystemObject fso = fsoList[i];

                        // Directories inside the folder are skipped; only plain files are parsed.
                        if (fso.IsDirectory() == false)
                        {
                            XPFile file = (XPFile)fso;
                            string fileName = file.GetName();
                            int pos = XPStringUtility.IndexOf(fileName, tempFileSeparator);

                            if (pos == -1)
                            {
                                continue;
                            }

                            // With "report~~~5000.pdf", pos is 6, so the root is "report" and the
                            // remainder starts after the three-character separator.
                            string strFileRoot = XPStringUtility.Substring(fileName, 0, pos);
                            string strExtension = "";

                            fileName = XPStringUtility.Substring(fileName, pos + 3);
                            // Only the first dot after the separator counts. For "a~~~5000.tar.gz"
                            // the extension is "tar.gz" and the expiry text is "5000".
                            pos = XPStringUtility.IndexOf(fileName, ".");

                            if (pos != -1)
                            {
                                strExtension = XPStringUtility.Substring(fileName, pos + 1);
                            }

                            long iExpiration = (-1);
                            // A name with no '.' after the separator is not one of ours and is
                            // skipped like a name without the separator.
                            if (pos == -1)
                            {
                                continue;
                            }
                            fileName = XPStringUtility.Substring(fileName, 0, pos);

                            try
                            {
                                // An expiry part that is not numeric, such as "abc", makes the
                                // conversion throw, and the file is left alone.
                                iExpiration = XPConvert.ToLong(fileName);
                            }
                            catch (XPException)
                            {
                                continue;
                            }

                            // If the temp file has expired, delete it.
                            string tempFileKey = CreateTempFileKey(strFileRoot, strExtension);
                            // The expiry is an absolute time in milliseconds, compared with the
                            // current clock. A file exactly at its expiry time is kept until the
                            // next pass.
                            if (iExpiration < XPSystem.GetCurrentTimeMilliSec())
                            {
                                if (m_logger.IsDebugEnabled())
                                {
                                    m_logger.Debug("Temp file has expired and will be deleted: " +
                                        file.GetFullPath());
                                }

                                file.Delete();
                                m_TempFilesInfo.RemoveElement(tempFileKey);
                            }
                            else
                            {
                                // The path is rebuilt from the file found on disk, so the entry
                                // carries the expiry parsed from its name.
                                XPFile physicalFile = new XPFile(file.GetFullPath());
                                TempFile temp = new TempFile(this, strFileRoot, strExtension, iExpiration, physicalFile);
                                m_TempFilesInfo.PutElement(tempFileKey, temp);
                            }
                        }
                    }
                }

                if (m_logger.IsDebugEnabled())
                {
                    m_logger.Debug("Finshed scanning temp file repository.  Found " + m_TempFilesInfo.GetSize() +
                        " file(s).");
                }
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        /// <summary>
        /// Returns false without throwing when the source is missing, is a directory, or has no
        /// usable target folder. Errors during the copy itself still propagate.
        /// </summary>
        private static bool Copy(string fromName, string toName)
        {
            XPFile fromFile = new XPFile(fromName);
            XPFile toFile = new XPFile(toName);

            if (fromFile.Exists() == false)
            {
                return false;
            }

            if (fromFile.IsDirectory() == true)
            {
                return false;
            }

            XPDirectory toDir = new XPDirectory(toName);

            // If the target names an existing directory, the copy goes inside it under the
            // source's own file name.
            if (toDir.Exists() == true)
            {
                toFile = new XPFile(toName + XPFileSystemObject.GetPathSeparator() + fromFile.GetName());
            }
            else
            {
                toFile = new XPFile(toName);
            }

            XPDirectory parentDir = toFile.GetParent();

            // When the target's parent folder is missing, the current directory is checked
            // instead. The stream is still opened on toFile's path.
            if (parentDir.Exists() == false)
            {
                parentDir = new XPDirectory(XPSystem.GetCurrentDirectory());
            }

            if (parentDir.Exists() == false)
            {
                return false;
            }

            XPFileInputStream fis = null;
            XPFileOutputStream fos = null;
            try
            {
                fis = new XPFileInputStream(fromFile.GetFullPath());
                fos = new XPFileOutputStream(toFile.GetFullPath());

                // Copies in 4096-byte chunks until Read returns -1. Only bytesRead bytes are
                // written, so a short final chunk is not padded.
                byte[] bit = new byte[4096];
                int bytesRead;
                while ((bytesRead = fis.Read(bit)) != -1)
                    fos.Write(bit, 0, bytesRead);
            }

            finally
            {
                // Close errors are caught and kept in a local, so a failing close cannot replace
                // an exception thrown by the copy loop.
                XPException ex;

                // We must do this so that we can ensure that clean up
                // does not wipe out any valid exception
                if (fis != null)
                    try { fis.Close(); }
                    catch (XPException ignore) { ex = ignore; }
                if (fos != null)
                    try { fos.Close(); }
                    catch (XPException ignore) { ex = ignore; }
            }

            return true;
        }

        /// <summary>
        /// Enumerates keys in "name.ext" form, not TempFile objects or disk paths.
        /// </summary>
        public virtual IXPEnumerator GetTempFiles()
		{
			try
			{
				return (m_TempFilesInfo.GetKeys());
			}
			catch (System.Exception e)
			{
				throw XPException.GetInstance(e);
			}
		}

		public virtual int GetNumberOfTempFiles()
		{
			try
			{
				return (m_TempFilesInfo.GetSize());
			}
			catch (System.Exception e)
			{
				throw XPException.GetInstance(e);
			}
		}

        /// <summary>
        /// Called by TempFile when the file is deleted or renamed, so the index drops the old key.
        /// </summary>
        public virtual void RemoveTempFileInfo(string tempFileKey)
        {
            m_TempFilesInfo.RemoveElement(tempFileKey);
        }

		public virtual IOKTempFile CreateTempFile()
		{
			try
			{
				// DEFAULT_TEMP_FILE_EXPIRATION_PERIOD is 86400000 ms (24 hours) from now; the name
				// takes the absolute expiry time.
				return CreateTempFile(XPSystem.GetCurrentTimeMilliSec() + DEFAULT_TEMP_FILE_EXPIRATION_PERIOD);
			}
			catch (System.Exception e)
			{
				throw XPException.GetInstance(e);
			}
		}

        ///////////////////////////////////////////////////////////////////////
        // Daemon thread to reparse the file system to look for new temp files
        ///////////////////////////////////////////////////////////////////////
        public virtual void run()
        {
            // Each pass scans first and then sleeps for m_DaemonUpdateInterval (3600000 ms).
            // Interrupt from Shutdown ends the sleep early, and its exception is swallowed so the
            // loop condition is checked again.
            while (m_DaemonIsRunning == true)
            {
                // The scan both deletes expired files and re-indexes live ones; a failed scan is
                // logged and the next pass tries again.
                try
                {
                    ScanTempfileRepository();
                }
                catch (XPException e)
                {
                    m_logger.Error(e, "Failed to scan temp file repository");
                }
                try
                {
                    XPThread.Sleep(m_DaemonUpdateInterval);
                }
                catch (XPException) { }
            }
        }

    }

    /// <summary>
    /// Holds a temp file's name, extension, expiry and disk path, and tells its service about
    /// changes that affect the key.
    /// </summary>
    public class TempFile : IOKTempFile
    {
        internal string m_FileName = null;
        internal string m_FileExt = null;
        internal long m_ExpirationTime = -1;
        internal XPFile m_File = null;
        internal ResourceMgmtService m_Service = null;

        public TempFile(ResourceMgmtService service, string fileName, string fileExt, long expirationTime, XPFile file)
        {
            m_FileName = fileName;
            m_FileExt = fileExt;
            m_ExpirationTime = expirationTime;
            m_File = file;
            m_Service = service;
        }

        /// <summary>
        /// The file is deleted before the key is removed. If the delete throws, the entry stays
        /// indexed.
        /// </summary>
        public virtual void Delete()
        {
            try
            {
                m_File.Delete();
                m_Service.RemoveTempFileInfo(GetTempFileKey());
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        /// <summary>
        /// Only the file name changes here, for example "report~~~5000.pdf" to "report~~~9000.pdf".
        /// The key "report.pdf" stays the same, so the index needs no update. On a failed rename,
        /// false is returned and the old expiry is kept.
        /// </summary>
        public virtual bool SetExpirationTime(long expirationTime)
        {
            try
            {
                XPFile file = GetFile();
                if (file == null)
                {
                    return false;
                }

                string newPath = m_Service.CreatePhysicalTempFileName(m_FileName, m_FileExt, expirationTime);

                if (TempFileUtilities.RenameFile(file.GetFullPath(), newPath) == false)
                {
                    return false;
                }

                m_File = new XPFile(newPath);
                m_ExpirationTime = expirationTime;

                return true;
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        public virtual long GetExpirationTime()
        {
            return m_ExpirationTime;
        }

        public virtual XPFile GetFile()
        {
            return m_File;
        }

        public virtual string GetFileName()
        {
            return m_FileName;
        }

        public virtual string GetFileExtension()
        {
            return m_FileExt;
        }

        /// <summary>
        /// Returns -1 when no file is attached; otherwise the size comes from the file on disk.
        /// </summary>
        public virtual long GetSize()
        {
            try
            {
                if (m_File == null)
                {
                    return (-1);
                }
                return (m_File.GetFileSize());
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        /// <summary>
        /// The file on disk is moved first; the index and fields change only if the move succeeds.
        /// The old key is removed before the fields change, because GetTempFileKey reads them.
        /// </summary>
        public virtual bool Rename(string fileName, string fileExtension)
        {
            try
            {
                XPFile file = GetFile();
                if (file == null)
                {
                    return false;
                }

                string newPath = m_Service.CreatePhysicalTempFileName(fileName, fileExtension, m_ExpirationTime);

                if (TempFileUtilities.RenameFile(file.GetFullPath(), newPath) == false)
                {
                    return false;
                }

                m_Service.RemoveTempFileInfo(GetTempFileKey());

                m_FileName = fileName;
                m_FileExt = fileExtension;
                // This rebuilds the same path as newPath, now from the updated fields.
                string physicalName = m_Service.CreatePhysicalTempFileName(m_FileName, m_FileExt, m_ExpirationTime);
                m_File = new XPFile(physicalName);
                // Re-added under the new key, so lookups by the new name find this same object.
                m_Service.AddTempFileInfo(GetTempFileKey(), this);

                return true;
            }
            catch (System.Exception e)
            {
                throw XPException.GetInstance(e);
            }
        }

        private string GetTempFileKey()
        {
            return m_Service.CreateTempFileKey(m_FileName, m_FileExt);
        }
    }

	/// <summary>
	/// Wraps FileInfo.MoveTo so that any failure becomes a false result instead of an exception.
	/// </summary>
	public class TempFileUtilities
	{
		public static bool RenameFile(string sOldName, string sNewName)
		{
			try
			{
				System.IO.FileInfo fi = new System.IO.FileInfo(sOldName);
				// MoveTo without an overwrite flag fails when the destination already exists.
				// Renaming onto an existing temp file therefore returns false and leaves both
				// files as they were.
				fi.MoveTo(sNewName);
				return true;
			}
			catch (System.Exception)
			{
				return false;
			}
		}
	}
}
