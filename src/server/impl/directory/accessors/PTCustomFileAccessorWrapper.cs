/*
 * Wraps an external IPTCustomFileAccessor so the indexer can drive it through IPTAccessor.
 * AttachToDocument reads a file path from a property bag and hands the file to the accessor. If
 * the accessor extracts text, it also gets a tempfile to write into. The outcome is kept in
 * fields: the attached path, the tempfile, or the accessor's failure text. The per-document
 * methods check that state first, then delegate to the accessor, turning most accessor errors into
 * empty results. The static CheckCustomAccessor and CheckGUID validate an accessor's descriptive
 * data, and every public method logs failures and rethrows them wrapped in XPException.
 */
namespace com.dalrilia.server.impl.directory.accessors
{
	using System;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;
	using XPFile = com.dalrilia.openfoundation.io.XPFile;
	using XPException = com.dalrilia.openfoundation.util.XPException;
	using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;
	using XPHashtable = com.dalrilia.openfoundation.util.XPHashtable;
	using IXPEnumerator = com.dalrilia.openfoundation.util.IXPEnumerator;
	using IXPDictionary = com.dalrilia.openfoundation.util.IXPDictionary;
	using IXPDictionaryEntry = com.dalrilia.openfoundation.util.IXPDictionaryEntry;
	using IXPDictionaryEnumerator = com.dalrilia.openfoundation.util.IXPDictionaryEnumerator;
	using XPStringUtility = com.dalrilia.openfoundation.util.XPStringUtility;
	using IOKLogger = com.dalrilia.openkernel.log.IOKLogger;

    using IPTSession = com.dalrilia.server.IPTSession;
	using Global = com.dalrilia.server.impl.core.Global;
	using PTBase = com.dalrilia.server.impl.core.PTBase;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
	using IPTTempfile = com.dalrilia.server.IPTTempfile;
	using ProviderUtilities = com.dalrilia.server.impl.directory.providers.ProviderUtilities;

    /// <summary> 
    /// This class is used by PTDefaultAccessorTask to wrap external custom accessors.
    /// It implements the same interfaces as PTWordAccessor, PTHTMLAccessor, etc.
    /// when PTDefaultAccessorTask is running index actions using those accessors.
    /// 
    /// Instances of this class are not thread-safe: Calling methods on a given
    /// instance from different threads concurrently may produce unknown results.
    /// Also, this class is stateful: it remembers the last document accessed through
    /// the AttachToFile() call, which should be called first after creating an
    /// instance or calling Cleanup().  Running methods on a given document should
    /// then make further calls to AttachToFile to reinitialize their state before
    /// running another method on the document.
    /// 
    /// </summary>
    internal class PTCustomFileAccessorWrapper : PTBase, IPTAccessor
	{
		/// <summary>
		/// Attempt count passed to ProviderUtilities.CopyFile on both copy paths of
		/// WriteIndexingFile.
		/// </summary>
		private const int MAX_COPY_ATTEMPTS = 20;

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTCustomFileAccessorWrapper));

		/// <summary>
		/// Set once by the constructor, which rejects null, so the methods below call it without a
		/// null check.
		/// </summary>
		private IPTCustomFileAccessor _accessor = null;
		/// <summary>
		/// Path from the last successful AttachToDocument; null before the first attach or after a
		/// failed one, which makes the per-document methods refuse to run.
		/// </summary>
		private string _currentFile = null;

		/// <summary>
		/// Tempfile the accessor writes extracted text into; WriteIndexingFile copies it out and
		/// then clears this field, so a second write for the same attach is refused.
		/// </summary>
		private IPTTempfile _extractedText = null; // Only used when accessor extracts text content		

		/// <summary>
		/// Text of the exception thrown by the accessor's AttachToFile; while set, every
		/// per-document method throws it back instead of calling the accessor.
		/// </summary>
		private string _parseException = null;

		/// <summary>
		/// Shared result of GetCommonFields and GetSuggestedDocumentTypeMapEntries: two rows, each
		/// an empty array.
		/// </summary>
		private static readonly object[][] EMPTY_2D_OBJECT_ARRAY = new object[][]{new object[0], new object[0]};

		/// <summary>
		/// Starts unattached; AttachToDocument must succeed before the per-document methods work.
		/// </summary>
		public PTCustomFileAccessorWrapper(IPTCustomFileAccessor accessor)
		{
			if (null == accessor)
			{
				throw ThrowException("Error in PTCustomFileAccessorWrapper constructor: provided IPTCustomFileAccessor is null", XPException.E_INVALIDARG);
			}
			_accessor = accessor;
			_currentFile = null;
			_extractedText = null;
			_parseException = null;
		}

		/// <summary>
		/// Validates an accessor by exercising its descriptive methods on a fresh copy from
		/// Create(): both GUIDs must pass CheckGUID, the name must be non-empty, and the
		/// description and three capability queries must not throw. Accessor exceptions are
		/// converted with XPException.GetInstance and rethrown; success returns nothing.
		/// </summary>
		public static void CheckCustomAccessor(IPTCustomFileAccessor accessor)
		{
			if (null == accessor)
			{
				throw (new XPException("Error in PTCustomFileAccessorWrapper.CheckCustomAccessor: Accessor is null."));
			}
			// create a copy in case you live in IIS
			IPTCustomFileAccessor tempAccessor = null;
			try
			{
				tempAccessor = accessor.Create();
			}
			catch (Exception t)
			{
				XPException ex = XPException.GetInstance(t);
				throw ex;
			}
			if (null == tempAccessor)
			{
				throw (new XPException("Error in PTCustomFileAccessorWrapper.CheckCustomAccessor: Accessor's Create() method returned null."));
			}
			// All later checks run against the copy, not the caller's instance.
			accessor = tempAccessor;

			String cid = null;
			String icid = null;
			String name = null;
			String desc = null;

			try
			{
				// check the class clsid
				cid = accessor.GetAccessorGUID();
			}
			catch(Exception t)
			{
				XPException ex = XPException.GetInstance(t);
				throw ex;
			}
			CheckGUID(cid);

			// check the class image
			try
			{
				icid = accessor.GetAccessorIconGUID();
				CheckGUID(icid);
			}
			catch(Exception t)
			{
				XPException ex = XPException.GetInstance(t);
				throw ex;
			}
			CheckGUID(icid);

			// check the accessor name
			try
			{
				name = accessor.GetAccessorName();
			}
			catch(Exception t)
			{
				XPException ex = XPException.GetInstance(t);
				throw ex;
			}
			// Only the name is checked for content; a null or empty description is accepted.
			if(name == null || 0 == name.Length)
			{
				throw (new XPException("External accessor had a name that was null or an empty string."));
			}

			// check the accessor description
			try
			{
				desc = accessor.GetAccessorDescription();
			}
			catch(Exception t)
			{
				XPException ex = XPException.GetInstance(t);
				throw ex;
			}

			// check the indexing capabilities
			try
			{
				// Results are discarded; only that the calls return without throwing is checked.
				accessor.CanSuggestCardName();
				accessor.CanSummarizeDocument();
				accessor.CanExtractTextContent();
			}
			catch(Exception t)
			{
				XPException ex = XPException.GetInstance(t);
				throw ex;
			}
		}

		public virtual void AttachToDocument(IXPPropertyBag pBagDocumentLocation, IPTSession pSession)
		{
			// This implementation saves the parameters in member variables, then
			// lets the document be accessed using the member variables in the other methods.
			// Note that the pSession parameter is not used for anything here.

			try
			{
				// State is cleared first, including deleting any tempfile from an earlier attach,
				// so a failure at any later step leaves the wrapper unattached rather than still
				// pointing at the previous document.
				_currentFile = null;
				_parseException = null;
				if(null != _extractedText)
				{
					_extractedText.Delete(true);
					_extractedText = null;
				}

				if (null == pBagDocumentLocation)
				{
					throw ThrowException("PropertyBag with document location is null", XPException.E_INVALIDARG);					
				}
				// The bag must carry format 4000, the value GetDocumentLocationFormatID reports,
				// plus a non-blank PTC_FILE path naming an existing file. These checks throw
				// before _parseException is set, so later calls report "not attached" rather than
				// a parse failure.
				int format = pBagDocumentLocation.ReadAsInt("PTC_PBAGFORMAT");
				if (4000 != format)
				{
					throw ThrowException("Error in PTCustomFileAccessorWrapper.AttachToDocument: the PropertyBag is not in the File format.", -2147205114);					
				}
				
				String sFile = pBagDocumentLocation.ReadAsString("PTC_FILE");
				if (null == sFile || 0 == XPStringUtility.Trim(sFile).Length)
				{
					throw ThrowException("Error in PTCustomFileAccessorWrapper.AttachToDocument: the file name was not supplied.", -2147205114);
				}

				XPFile fInputFile = new XPFile(sFile);
				if (!fInputFile.Exists())
				{
					throw ThrowException("Error in PTCustomFileAccessorWrapper.AttachToDocument: input file " + sFile + " does not exist.", -2147205114);
				}

				IPTTempfile extractedText = null;
				XPFile fOutputFile = null;
				
				// if the accessor extracts text, we need to give it an output location
				// for the text
				try
				{
					// Only text-extracting accessors get an output file; otherwise AttachToFile
					// receives null for it and WriteIndexingFile later copies the original file
					// instead.
					if (_accessor.CanExtractTextContent())
					{
						extractedText = PortalObjectsFactory.CreateTempfile();
						if (null == extractedText)
						{
							throw ThrowException("Error in PTCustomFileAccessorWrapper.AttachToDocument: unable to create tempfile for extracted text.", Global.E_FAIL);
						}
						fOutputFile = new XPFile(extractedText.GetFullPath());
					}

					if (null != extractedText)
					{
						logger.Debug("Calling AttachToFile() on external accessor: " +_accessor.GetAccessorName() + ", input file: " + sFile + ", output file: " + extractedText.GetFullPath());
					}
					else
					{
						logger.Debug("Calling AttachToFile() on external accessor: " +_accessor.GetAccessorName() + ", input file: " + sFile + ", no output file");
					}
					_accessor.AttachToFile(fInputFile, fOutputFile);
					logger.Debug("AttachToFile() returned");
                
				} 
				catch (Exception fse)
				{
					XPException ptEx = XPException.GetInstance(fse);
					// Recording the text makes the per-document methods throw it back until the
					// next attach; the partial output file is removed before rethrowing.
					_parseException = XPException.ExceptionToString(ptEx);

					if (fOutputFile != null && fOutputFile.Exists())
					{
						fOutputFile.Delete();
					}
					logger.Warn("External accessor " + _accessor.GetAccessorName() + ", parsing file: " + sFile + " threw the following exception in AttachToFile(): " + XPException.ExceptionToString(fse)); 
					throw ptEx;
                    
				}            
				// Reached only after AttachToFile returns normally, so the path and the tempfile
				// are committed together.
				_currentFile = sFile;
				_extractedText = extractedText;

			}
			catch(Exception t)
			{
				// Every failure, including the validation errors above, is logged and rewrapped
				// with a description of the call and its arguments.
				logger.Warn(t, Global.DescribeFuncForError(t, ".AttachToDocument", 
					"pBagDocumentLocation", pBagDocumentLocation, "pSession", pSession));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".AttachToDocument", 
					"pBagDocumentLocation", pBagDocumentLocation, "pSession", pSession), t);
			}
		}

		/// <summary>
		/// Returns rows of [name, value] pairs. Row 0 pairs a fixed document-format label with the
		/// accessor name, then one row follows per entry of the accessor's field dictionary; e.g. a
		/// dictionary of two entries gives three rows. If GetDocumentFields throws, an empty table
		/// stands in, so the caller gets row 0 alone.
		/// </summary>
		public virtual object[][] GetFields()
		{
			try
			{
				// The same two guards open every per-document method, and a recorded AttachToFile
				// failure is reported before the not-attached check.
				if (null != _parseException)
				{
					throw ThrowException("Previous call to AttachToFile failed with this exception: " + _parseException, XPException.E_FAIL);
				}
				if (null == _currentFile)
				{
					throw ThrowException("Accessor is not attached to a document", -2147205117);					
				}

				IXPDictionary metaKeyValueMap = null;
				try
				{
					logger.Debug("Calling GetDocumentFields() on external accessor: " + _accessor.GetAccessorName() + ", input file: " + _currentFile);
					metaKeyValueMap = _accessor.GetDocumentFields();
					logger.Debug("GetDocumentFields() returned");
				}
				catch (Exception t)
				{
					logger.Warn("External accessor " + _accessor.GetAccessorName() + ", parsing input file: " + _currentFile + " threw the following exception in GetDocumentFields(): " + XPException.ExceptionToString(t)); 
					metaKeyValueMap = new XPHashtable();
				}

				// Starts at one to leave room for the format row at index 0.
				int numMeta = 1;
				if(null != metaKeyValueMap)
				{
					numMeta += metaKeyValueMap.GetSize();
				}
				object[][] fieldMap = new object[numMeta][];
				for(int i = 0; i < numMeta; i++){
					fieldMap[i] = new object[2];
				}
				fieldMap[0][0] = "Dalrilia Document Format";
				fieldMap[0][1] = _accessor.GetAccessorName();
				if(null != metaKeyValueMap)
				{
					IXPDictionaryEnumerator keyEnum = metaKeyValueMap.GetEnumerator();

					int index = 1;
					while (keyEnum.MoveNext())
					{
					
						IXPDictionaryEntry keyValuePair = keyEnum.GetCurrentDictionaryEntry();
						Object key = keyValuePair.GetKey();
						Object val = keyValuePair.GetValue();

						// Each entry needs a non-empty string key and a non-null value; one bad
						// entry fails the whole call through the catch below instead of being
						// skipped.
						if (null == key)
						{
							throw ThrowException("External accessor returned null as an attribute key.", XPException.E_FAIL);
						}
						if (!(key is String))
						{
							throw ThrowException("External accessor returned an attribute key that was not a String.  Keys must be Strings.", XPException.E_FAIL);
						}
						String sKey = (String) key;
						if (0 == sKey.Length)
						{
							throw ThrowException("External accessor returned a zero-length attribute key.", XPException.E_FAIL);					
						}
						if (null == val)
						{
							throw ThrowException("External accessor returned null as an attribute value.", XPException.E_FAIL);					
						}
						
						fieldMap[index][0] = sKey;
						fieldMap[index][1] = val;
						index++;
					}									
				}

				return fieldMap;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetFields"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetFields"), t);
			}		
		}

		/// <summary>
		/// An icon GUID that fails CheckGUID is thrown rather than returned.
		/// </summary>
		public virtual String GetDocumentImageUUID()
		{
			try
			{
				String guid = _accessor.GetAccessorIconGUID();
				CheckGUID(guid);
				return guid;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetDocumentImageUUID"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetDocumentImageUUID"), t);
			}		
		}

		/// <summary>
		/// Returns an empty string; no URL information is derived.
		/// </summary>
		public virtual String GetURLInfo()
		{
			try
			{
				return "";
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetURLInfo"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetURLInfo"), t);
			}		
		}

		public virtual String GetFileExtension()
		{
			try
			{
				if (null != _parseException)
				{
					throw ThrowException("Previous call to AttachToFile failed with this exception: " + _parseException, XPException.E_FAIL);
				}
				if (null == _currentFile)
				{
					throw ThrowException("Accessor is not attached to a document", -2147205117);					
				}

				// The extension comes from the attached path, not from the accessor, and a null
				// result becomes an empty string.
				String ext = ProviderUtilities.GetExtension(_currentFile);
				if (null == ext)
				{
					ext = "";
				}
				return ext;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetFileExtension"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetFileExtension"), t);
			}		
		}

		/// <summary>
		/// Writes the file the indexer reads to sFullFilePath. Without text extraction the original
		/// document is copied, and this can be repeated. With extraction, WriteTextContent fills
		/// the tempfile given at attach time, which is copied out and deleted, or an empty text
		/// file is created if nothing was written. Either way _extractedText is cleared, so a
		/// second call needs a new AttachToDocument.
		/// </summary>
		public virtual void WriteIndexingFile(String sFullFilePath)
		{
			try
			{
				if (null != _parseException)
				{
					throw ThrowException("Previous call to AttachToFile failed with this exception: " + _parseException, XPException.E_FAIL);
				}
				if (null == _currentFile)
				{
					throw ThrowException("Accessor is not attached to a document", -2147205117);					
				}

				if (!_accessor.CanExtractTextContent())
				{
					logger.Debug("External accessor does not extract text content, so copying original file: " + _currentFile + " to provider's requested location: " + sFullFilePath);
					ProviderUtilities.CopyFile(_currentFile, sFullFilePath, MAX_COPY_ATTEMPTS);
				}
				else
				{
					if (null != _extractedText)
					{
						XPFile fOutputFile = new XPFile(_extractedText.GetFullPath());

						try
						{
							logger.Debug("Calling WriteTextContent() on external accessor: " + _accessor.GetAccessorName() + ", input file: " + _currentFile);
							_accessor.WriteTextContent();
							logger.Debug("WriteTextContent() returned");
						}
						catch (Exception t)
						{
							// A failing WriteTextContent is logged, not rethrown; its output is
							// deleted as far as possible, and with the file gone the code takes
							// the empty-file branch below.
							try
							{
								fOutputFile.Delete();
							}
							catch (Exception)
							{
								// no-op
							}
							_extractedText = null;
							logger.Warn("External accessor " + _accessor.GetAccessorName() + ", parsing input file: " + _currentFile + " threw the following exception in WriteTextContent(): " + XPException.ExceptionToString(t));
						}
					
						if (fOutputFile.Exists())
						{
							logger.Debug("Copying external accessor's output file: " + _extractedText.GetFullPath() + " to provider's requested location: " + sFullFilePath);
							ProviderUtilities.CopyFile(_extractedText.GetFullPath(), sFullFilePath, MAX_COPY_ATTEMPTS);
							_extractedText.Delete(true);
						}
						else
						{
							logger.Debug("External accessor extracted no text content.  Creating an empty file at provider's requested location: " + sFullFilePath);
							XPFile fTarget = new XPFile(sFullFilePath);
							fTarget.CreateText();
						}
						_extractedText = null;
					}			
					else
					{
						// Reached on a repeat call for the same attach, after the tempfile was
						// consumed above.
						throw ThrowException("Error in PTCustomFileAccessorWrapper.WriteIndexingFile: indexing file corresponding to " + _currentFile + " has already been written; it may not be written again.", Global.E_FAIL);						
					}
				}
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".WriteIndexingFile", 
					"sFullFilePath", sFullFilePath));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".WriteIndexingFile", 
					"sFullFilePath", sFullFilePath), t);
			}		
		}	

		/// <summary>
		/// Returns an empty string when the accessor cannot summarize, returns null or throws;
		/// accessor errors are logged instead of propagated, while the attach guards still throw.
		/// </summary>
		public virtual String DocumentSummary()
		{
			try
			{
				if (null != _parseException)
				{
					throw ThrowException("Previous call to AttachToFile failed with this exception: " + _parseException, XPException.E_FAIL);
				}
				if (null == _currentFile)
				{
					throw ThrowException("Accessor is not attached to a document", -2147205117);					
				}

				if (_accessor.CanSummarizeDocument())
				{
					String summary = null;

					try
					{
						logger.Debug("Calling GetDocumentSummary() on external accessor: " + _accessor.GetAccessorName() + ", input file: " + _currentFile);
						summary = _accessor.GetDocumentSummary();
						logger.Debug("GetDocumentSummary() returned");
					}
					catch (Exception t)
					{
						logger.Warn("External accessor " + _accessor.GetAccessorName() + ", parsing input file: " + _currentFile + " threw the following exception in GetDocumentSummary(): " + XPException.ExceptionToString(t)); 
						summary = "";
					}

					if (null == summary)
					{
						summary = "";
					}
					return summary;
				}
				else
				{
					return "";
				}
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".DocumentSummary"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".DocumentSummary"), t);
			}		
		}

		/// <summary>
		/// Follows DocumentSummary: an empty string covers a missing capability, a null result and
		/// an accessor exception.
		/// </summary>
		public virtual String GetSuggestedCardName()
		{
			try
			{
				if (null != _parseException)
				{
					throw ThrowException("Previous call to AttachToFile failed with this exception: " + _parseException, XPException.E_FAIL);
				}
				if (null == _currentFile)
				{
					throw ThrowException("Accessor is not attached to a document", -2147205117);					
				}            

				String suggestedName = "";
				if (_accessor.CanSuggestCardName())
				{
					try
					{
						logger.Debug("Calling GetSuggestedCardName() on external accessor: " + _accessor.GetAccessorName() + ", input file: " + _currentFile);
						suggestedName = _accessor.GetSuggestedCardName();
						logger.Debug("GetSuggestedCardName() returned");
					}
					catch (Exception t)
					{
						logger.Warn("External accessor " + _accessor.GetAccessorName() + ", parsing input file: " + _currentFile + " threw the following exception in GetSuggestedCardName(): " + XPException.ExceptionToString(t)); 
						suggestedName = "";
					}

					if (null == suggestedName)
					{
						suggestedName = "";
					}
				}
				return suggestedName;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetSuggestedCardName"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetSuggestedCardName"), t);
			}				
		}	

		/// <summary>
		/// Null becomes an empty string here; unlike CheckCustomAccessor, an empty name is not
		/// rejected.
		/// </summary>
		public virtual String GetName()
		{
			try
			{
				String name = _accessor.GetAccessorName();
				if (null == name)
				{
					name = "";
				}
				return name;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetName"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetName"), t);
			}					
		}

		public virtual String GetDescription()
		{
			try
			{
				String desc = _accessor.GetAccessorDescription();
				if (null == desc)
				{
					desc = "";
				}
				return desc;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetDescription"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetDescription"), t);
			}							
		}

		/// <summary>
		/// The CLSID is the accessor's own GUID, validated by CheckGUID on every call.
		/// </summary>
		public virtual String GetAccessorCLSID()
		{
			try
			{
				String guid = _accessor.GetAccessorGUID();
				CheckGUID(guid);
				return guid;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetAccessorCLSID"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetAccessorCLSID"), t);
			}						
		}

		/// <summary>
		/// Maps IDs 0, 1 and 2 to summarizing, text extraction and card-name suggestion, returning
		/// 1 if the accessor supports it and 0 if not; e.g. 1 with a text-extracting accessor gives
		/// 1. Other IDs throw. Unlike the per-document methods, no attach is needed.
		/// </summary>
		public virtual int QueryCapability(int capability)
		{
			try
			{
				if (0 > capability || 3 <= capability)
				{
					throw ThrowException("Error in PTCustomFileAccessorWrapper.QueryCapability: invalid capability ID " + capability, -2147205114);
				}
				int result = 0;
				switch (capability)
				{
					case 0:
						if (_accessor.CanSummarizeDocument())
						{
							result = 1;
						}
						break;
					case 1:
						if (_accessor.CanExtractTextContent())
						{
							result = 1;
						}
						break;
					case 2:
						if (_accessor.CanSuggestCardName())
						{
							result = 1;
						}
						break;
					default:
						result = 0;
						break;
				}
				return result;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".QueryCapability", 
					"capability", capability));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".QueryCapability", 
					"capability", capability), t);
			}					
		}

		public virtual object[][] GetCommonFields()
		{
			try
			{
				return EMPTY_2D_OBJECT_ARRAY;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetCommonFields"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetCommonFields"), t);
			}			
		}

		public virtual String GetImageUUID()
		{
			try
			{
				String guid = _accessor.GetAccessorIconGUID();
				CheckGUID(guid);
				return guid;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetImageUUID"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetImageUUID"), t);
			}				
		}

		/// <summary>
		/// Matches the format value AttachToDocument requires in the property bag.
		/// </summary>
		public virtual int GetDocumentLocationFormatID()
		{
			try
			{
				return 4000;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetDocumentLocationFormatID"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetDocumentLocationFormatID"), t);
			}				
		}

		public virtual object[][] GetSuggestedDocumentTypeMapEntries()
		{
			try
			{
				return EMPTY_2D_OBJECT_ARRAY;
			}
			catch(Exception t)
			{
				logger.Warn(t, Global.DescribeFuncForError(t, ".GetSuggestedDocumentTypeMapEntries"));
				throw XPException.GetInstance(Global.DescribeFuncForError(t, ".GetSuggestedDocumentTypeMapEntries"), t);
			}			
		}

		/// <summary>
		/// Accepts only a 38-character braced GUID: braces at 0 and 37, dashes at 9, 14, 19 and 24,
		/// hex digits at the other 32 positions. E.g. 1 + 8 + 1 + 4 + 1 + 4 + 1 + 4 + 1 + 12 + 1 =
		/// 38 characters. Returns nothing on success.
		/// </summary>
		public static void CheckGUID(String guid)
		{  
			try
			{
				if (null == guid)
					throw (new XPException("External accessor returned a null GUID.  GUIDs must be of the form {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}, where each X represents a hexadecimal digit, 0-9 or A-F."));    
        
				if (38 != guid.Length)
					throw (new XPException("External accessor returned an invalid GUID.  GUIDs must be of the form {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}, where each X represents a hexadecimal digit, 0-9 or A-F."));
        
				if ('{' != XPStringUtility.CharAt(guid, 0) || '}' != XPStringUtility.CharAt(guid, 37))
					throw (new XPException("External accessor returned an invalid GUID.  GUIDs must be of the form {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}, where each X represents a hexadecimal digit, 0-9 or A-F."));

				for (int i = 1; i <= 36; i++) 
				{
					char ch = XPStringUtility.CharAt(guid, i);
					if (9 == i || 14 == i || 19 == i || 24 == i)
					{
						if ('-' != ch)
							throw (new XPException("External accessor returned an invalid GUID.  GUIDs must be of the form {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}, where each X represents a hexadecimal digit, 0-9 or A-F."));
					}
					else
					{
						// The empty branches accept digits and hex letters of either case;
						// anything else throws.
						if ((ch >= '0' && ch <= '9'))
						{
						}
						else if ((ch >= 'A' && ch <= 'F'))
						{
						}
						else if ((ch >= 'a' && ch <= 'f'))
						{
						}
						else
							throw (new XPException("External accessor returned an invalid GUID.  GUIDs must be of the form {XXXXXXXX-XXXX-XXXX-XXXX-XXXXXXXXXXXX}, where each X represents a hexadecimal digit, 0-9 or A-F."));
					}
				}
			}
			catch(Exception t)
			{
				// Any exception, including the XPExceptions above, is passed through GetInstance
				// before leaving.
				throw XPException.GetInstance(t);
			}			
		}
	}	
}
