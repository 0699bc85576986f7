/*
 * Keeps a fixed set of built-in document accessors, each known by a CLSID string, and adds custom
 * accessors loaded at runtime from libraries listed in an accessors.xml file under the
 * configuration home. LoadExternalAccessors fills two static tables once, under a shared lock. One
 * table holds usable accessor prototypes keyed by lower-cased GUID. The other holds an error
 * message for each GUID that was rejected. CreateAccessor turns a CLSID into a new accessor
 * instance, and the query methods report field lists and accessor details as column arrays. The
 * instance query methods read the external table without loading it, so they depend on the
 * constructor having run LoadExternalAccessors first.
 */
namespace com.dalrilia.server.impl.directory.accessors {
	using System;
	using XPException = com.dalrilia.openfoundation.util.XPException;
	using XPNotImplementedException = com.dalrilia.openfoundation.util.XPNotImplementedException;
	using IXPDictionary = com.dalrilia.openfoundation.util.IXPDictionary;
	using XPHashtable = com.dalrilia.openfoundation.util.XPHashtable;
	using XPStringUtility = com.dalrilia.openfoundation.util.XPStringUtility;
	using XPDynamicDiscovery = com.dalrilia.openfoundation.util.XPDynamicDiscovery;
	using XPConvert = com.dalrilia.openfoundation.util.XPConvert;
	using IXPEnumerator = com.dalrilia.openfoundation.util.IXPEnumerator;
	using ConfigPathResolver = com.dalrilia.xpshared.config.ConfigPathResolver;
	using XPDocument = com.dalrilia.openfoundation.xml.dom.XPDocument;
	using XPNode = com.dalrilia.openfoundation.xml.dom.XPNode;
	using XPNodeList = com.dalrilia.openfoundation.xml.dom.XPNodeList;
	using XPElement = com.dalrilia.openfoundation.xml.dom.XPElement;
	using XPBuilder = com.dalrilia.openfoundation.xml.dom.XPBuilder;
	using XPFileNotFoundException = com.dalrilia.openfoundation.io.XPFileNotFoundException;
	using XPFileSystemObject = com.dalrilia.openfoundation.io.XPFileSystemObject;
	using XPStringBuilder = com.dalrilia.openfoundation.util.XPStringBuilder;
	using InternalSession = com.dalrilia.server.impl.core.InternalSession;
	using PTQueryResult = com.dalrilia.server.impl.core.PTQueryResult;
	using PortalLogComponents = com.dalrilia.server.impl.core.PortalLogComponents;
	using OpenLogger = com.dalrilia.openlog.OpenLogger;
	using OpenLogService = com.dalrilia.openlog.OpenLogService;

	public class PTAccessorRegistry : IPTAccessorRegistry {
		/// <summary>
		/// One logger shared by all instances and static methods, filed under the directory
		/// component.
		/// </summary>
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTAccessorRegistry));
		/// <summary>
		/// Guards both static tables: they are loaded, reset and read only inside a lock on this
		/// object.
		/// </summary>
		private static object _externalAccessorLock = new object();
		/// <summary>
		/// Maps a lower-cased GUID to the prototype accessor that was discovered for it. Null means
		/// the load has not run yet; once loaded the table is never null again, even when it stays
		/// empty.
		/// </summary>
		private static IXPDictionary _externalAccessors = null;
		/// <summary>
		/// Maps a lower-cased GUID to the reason it was rejected. Any GUID in this table is refused
		/// by CreateAccessor, even if a valid accessor with the same GUID was also found.
		/// </summary>
		private static IXPDictionary _badAccessors = null;
		/// <summary>
		/// Built-in accessor CLSIDs, which are always compared case-insensitively against callers'
		/// strings.
		/// </summary>
		public static readonly String CLSID_ACCESSOR_MSOFFICE = "{4A013C03-6394-11D2-88C2-006008168DE5}";
		public static readonly String CLSID_ACCESSOR_PDF = "{64FED895-D031-11D2-8909-006008168DE5}";
		public const String CLSID_ACCESSOR_NOTES = "{CB604E64-80A6-11D2-88D2-006008168DE5}";
		public static readonly String CLSID_ACCESSOR_HTML = "{D2E2D5E0-84C9-11D2-A0C5-0060979C42D8}";
		public static readonly String CLSID_ACCESSOR_FILE = "{F8F6B82F-53C6-11D2-88B7-006008168DE5}";
		public const String CLSID_ACCESSOR_EXCHANGE = "{66CEEB68-78C5-11D2-84EC-00609778ECE5}";
		/// <summary>
		/// Interface name that dynamic discovery uses to pick out accessor classes inside each
		/// listed library.
		/// </summary>
		private const String EXTERNAL_ACCESSOR_INTERFACE_NAME = "com.dalrilia.server.IPTCustomFileAccessor";
		/// <summary>
		/// Passed to dynamic discovery together with the library path and name so the interface
		/// definition can be located.
		/// </summary>
		private const String INTERFACE_JARFILE_NAME = "dalriliaserver";

		/// <summary>
		/// Runs only once per process: the first call creates both tables and every later call
		/// returns at the null check. The tables are created before the config directory and file
		/// are checked. So a missing home directory or a missing accessors.xml leaves them empty
		/// for good, and no retry happens until ReloadExternalAccessorsForTest. If loading a
		/// library throws, the exception leaves the method with the tables already non-null and
		/// partly filled, so later calls do not try again either.
		/// </summary>
		private static void LoadExternalAccessors() {
			lock (_externalAccessorLock) {
				if (null != _externalAccessors) {
					return;
				}
				_externalAccessors = new XPHashtable();
				_badAccessors = new XPHashtable();

				String productHomeDir = ConfigPathResolver.GetOpenConfigPath();

				// An empty or missing configuration home stops loading with a warning and leaves
				// both tables empty.
				if (null == productHomeDir || 0 == productHomeDir.Length) {
					logger.Warn("Could not retrieve product home directory from OpenKernel; not loading external accessors.");
					return;
				}
				String pathSeparator = XPFileSystemObject.GetPathSeparator();

				String portalConfigDir = productHomeDir + pathSeparator + "portal";
				XPStringBuilder path = new XPStringBuilder(portalConfigDir);
				path.Append(XPFileSystemObject.GetPathSeparator());
				path.Append("accessors.xml");
				XPDocument accessorList = null;
				try {
					// A missing accessors.xml is not an error: the catch turns it into null and
					// the method returns with no external accessors.
					accessorList = XPBuilder.LoadDocument(path.ToString());
				} catch (XPFileNotFoundException) {
					accessorList = null;
				}
				if (null == accessorList) {
					return;
				}
				// Each accessorlib element names one library through its name and path attributes.
				XPNodeList accessorNodes = accessorList.GetElementsByTagName("accessorlib");
				if (null != accessorNodes) {
					for (int i = 0; i < accessorNodes.GetLength(); i++) {
						String name = ((XPNode) ((XPElement)accessorNodes.Item(i)).GetAttributeNode("name")).GetNodeValue();
						String accessorLibPath = ((XPNode) ((XPElement)accessorNodes.Item(i)).GetAttributeNode("path")).GetNodeValue();
						// Entries with an empty name or path are logged and skipped; the remaining
						// entries are still processed.
						if (null == name || name.Length == 0 || null == accessorLibPath || accessorLibPath.Length == 0) {
							logger.Error("Invalid entry accessors.xml.  Each <accessorlib> tag must contain a name and path attribute.  Skipping this entry.");
							continue;
						}
						// A path counts as absolute when it starts with the separator, or when its
						// second character is a colon and it is longer than two characters, as in
						// "C:\libs". A bare "C:" is treated as relative. For example, with a home
						// of "/opt/app", a separator of "/" and a path of "accessors", the result
						// is "/opt/app/accessors".
						if (!accessorLibPath.StartsWith(XPFileSystemObject.GetPathSeparator())
							&& (2 >= accessorLibPath.Length || ':' != accessorLibPath[1])) {

							if (productHomeDir.EndsWith(XPFileSystemObject.GetPathSeparator())) {
								accessorLibPath = productHomeDir + accessorLibPath;
							} else {
								accessorLibPath = productHomeDir + XPFileSystemObject.GetPathSeparator() + accessorLibPath;
							}
						}
						// A trailing separator is ensured because later log and error messages
						// join the directory and the library name directly. For example,
						// "/opt/app/accessors" becomes "/opt/app/accessors/".
						if (!accessorLibPath.EndsWith(XPFileSystemObject.GetPathSeparator())) {
							accessorLibPath = accessorLibPath + XPFileSystemObject.GetPathSeparator();
						}
						logger.Info("Loading external accessors from library " + accessorLibPath + name + ".");
						Object[] accessors = null;
						// Any failure to load one library aborts the whole load with an
						// XPException, so libraries listed later in the file are not read.
						try {
							accessors = XPDynamicDiscovery.GetInstancesFromLib(
								accessorLibPath,
								PTAccessorRegistry.INTERFACE_JARFILE_NAME,
								name,
								PTAccessorRegistry.EXTERNAL_ACCESSOR_INTERFACE_NAME);
						} catch (Exception t) {
							throw new com.dalrilia.openfoundation.util.XPException("Unable to load external accessors in library " + name + 
							    ".  Check that this JAR or DLL is installed in " + accessorLibPath + ".  Underlying error: " + XPException.ExceptionToString(t));
						}
						// An empty result only produces a warning; the entry is treated as loaded
						// and the loop moves on.
						if (null == accessors || 0 == accessors.Length) {
							logger.Warn("Found no external accessors in library " + accessorLibPath + name
									+ ", which is listed in accessors.xml.  Check that this is the correct library.");
						}
						if (null != accessors) {
							for (int t = 0; t < accessors.Length; t++) {
								if (null == accessors[t]) {
									logger.Error("PTAccessorRegistry.LoadExternalAccessors: Got a null accessor returned by Dynamic Discovery.  This is an internal error; please report it to Dalrilia.  However, the portal will still function.");
									continue;
								}
								if (!(accessors[t] is IPTCustomFileAccessor)) {
									logger.Error("PTAccessorRegistry.LoadExternalAccessors: Got an object of the wrong type returned by Dynamic Discovery.  This is an internal error; please report it to Dalrilia.  However, the portal will still function.");
									continue;
								}
								IPTCustomFileAccessor accessor = (IPTCustomFileAccessor) accessors[t];
								String guid = null;
								String accessorName = null;
								//try to get the CLSID
								try{
									guid = accessor.GetAccessorGUID();
									PTCustomFileAccessorWrapper.CheckGUID(guid);
								}
								catch(XPException e) {
									//we can't use an accessor that doesn't have a valid GUID
									logger.Error("PTAccessorRegistry.LoadExternalAccessors: Ignoring an external accessor that had this error: " + XPException.ExceptionToString(e));
									continue;
								}
								// Lower-casing the key makes GUID matching case-insensitive, to
								// agree with the lower-cased lookups in CreateAccessor and
								// InternalGetAccessorInfo.
								String guidLower = XPStringUtility.ToLowerCase(guid);
								
								// Handling duplicates: the second accessor with a GUID removes the
								// first one from the usable table and marks the GUID as bad. A
								// third or later one is caught by the bad-table branch below. As a
								// result, no accessor with a duplicated GUID stays usable.
								if (null != _externalAccessors.GetElement(guidLower)) {
									logger.Error("PTAccessorRegistry.LoadExternalAccessors: Found more than one accessor with GUID " + guidLower + ".  Ignoring ALL accessors with this GUID!");
									_externalAccessors.RemoveElement(guidLower);
									_badAccessors.PutElement(guidLower, "Found more than one accessor with this GUID.");
									continue;
								} else if (null != _badAccessors.GetElement(guidLower)) {
									logger.Error("PTAccessorRegistry.LoadExternalAccessors: Found more than one accessor with GUID " + guidLower + ".  Ignoring ALL accessors with this GUID!");
									continue;
								}
								
								// This check comes after the duplicate test, so an accessor that
								// fails here still marks its GUID as bad. That blocks any later
								// accessor with the same GUID.
								try {
									PTCustomFileAccessorWrapper.CheckCustomAccessor(accessor);
									//try to get the custom accessor's name
									accessorName = (String) accessor.GetAccessorName();
								}
								catch(XPException e) {
									String exceptionStr = XPException.ExceptionToString(e);
									logger.Error("PTAccessorRegistry.LoadExternalAccessors: Ignoring an external accessor with GUID " + guidLower + " because of this error: " + exceptionStr);
									_badAccessors.PutElement(guidLower, exceptionStr);
									continue;
								}
									
								// Only accessors that passed the GUID, duplicate and
								// custom-accessor checks reach this point. The stored object is a
								// prototype: CreateAccessor calls Create on it for each new
								// instance.
								_externalAccessors.PutElement(guidLower, accessor);
								logger.Info("Loaded an external accessor with GUID " + guidLower + " and name " + accessorName);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Clears both tables and loads them again from accessors.xml. Calling
		/// LoadExternalAccessors while this lock is held is allowed because C# locks are re-entrant
		/// for the same thread. Instances that were already created through CreateAccessor are not
		/// affected.
		/// </summary>
		public static void ReloadExternalAccessorsForTest() {
			lock (_externalAccessorLock) {
				_externalAccessors = null;
				_badAccessors = null;
				LoadExternalAccessors();
			}
		}

		/// <summary>
		/// Building any registry instance triggers the one-time external load. The instance query
		/// methods rely on this because they never load the tables themselves.
		/// </summary>
		public PTAccessorRegistry(InternalSession internalSession) {
			//builds list of external accessors the first time it is run
			LoadExternalAccessors();
		}

		/// <summary>
		/// The registry is read-only, so both Register and UnRegister always throw
		/// XPNotImplementedException.
		/// </summary>
		public virtual void Register(IPTAccessor pAccessor) {
			throw new XPNotImplementedException("PTAccessorRegistry is read-only, new accessors cannot be registered.");
		}

		public virtual void UnRegister(String sAccessorCLSID) {
			throw new XPNotImplementedException("PTAccessorRegistry is read-only, new accessors cannot be unregistered.");
		}

		/// <summary>
		/// Matches the CLSID case-insensitively against the built-in constants first and only then
		/// tries the external tables. The Notes and Exchange CLSIDs always throw, so external
		/// accessors can never be reached through those two GUIDs. A null argument throws straight
		/// away. A CLSID that matches nothing ends in the unknown-CLSID exception at the bottom.
		/// </summary>
		public static IPTAccessor CreateAccessor(String strCLSID) {
			if (null == strCLSID) {
				throw new XPException("in PTAccessorRegistry.CreateAccessor, strCLSID is null");
			}
			IPTAccessor iPTAccessor = null;

			if (XPStringUtility.EqualsIgnoreCase(strCLSID, CLSID_ACCESSOR_MSOFFICE)) {
				logger.Debug("Creating a Office accessor");
				iPTAccessor = new PTOfficeAccessor();
			} else if (XPStringUtility.EqualsIgnoreCase(strCLSID, CLSID_ACCESSOR_PDF)) {
				logger.Debug("Creating a PDF accessor");
				iPTAccessor = new PTPDFAccessor();
			} else if (XPStringUtility.EqualsIgnoreCase(strCLSID, CLSID_ACCESSOR_NOTES)) {
				//changed to external accessor - do not attempt to recreate
				throw new XPException("Tried to create a Notes accessor, but this is no longer implemented as its own accessor.  Contact Dalrilia for resolution of this problem.");
			} else if (XPStringUtility.EqualsIgnoreCase(strCLSID, CLSID_ACCESSOR_HTML)) {
				logger.Debug("Creating an HTML accessor");
				iPTAccessor = new PTHTMLAccessor();
			} else if (XPStringUtility.EqualsIgnoreCase(strCLSID, CLSID_ACCESSOR_FILE)) {
				logger.Debug("Creating a File accessor");
				iPTAccessor = new PTFileAccessor();
			} else if (XPStringUtility.EqualsIgnoreCase(strCLSID, CLSID_ACCESSOR_EXCHANGE)) {
				//changed to external accessor - do not attempt to recreate
				throw new XPException("Tried to create a Exchange accessor, but this is no longer implemented as its own accessor.  Contact Dalrilia for resolution of this problem.");
			} else {
				// assume we're supposed to create an external accessor.
				String clsidLower = XPStringUtility.ToLowerCase(strCLSID);
				Object externalAccessor = null;
				Object badAccessor = null;
				// The lock is held only long enough to make sure the tables are loaded and to read
				// both entries. The slower Create call on the prototype runs after the lock is
				// released.
				lock (_externalAccessorLock) {
					LoadExternalAccessors();
					if (null != _externalAccessors) {
						logger.Debug("Looking for an external accessor with GUID " + strCLSID);
						badAccessor = _badAccessors.GetElement(clsidLower);
						externalAccessor = _externalAccessors.GetElement(clsidLower);
					}
				}
				// The bad table is checked first, so a GUID that appears there is refused with its
				// recorded load error rather than reported as unknown.
				if (null != badAccessor) {
					String badAccessorEx = "PTAccessorRegistry.CreateAccessor refusing to create accessor with GUID " + strCLSID + ".  This accessor failed to load with the following error: " + XPConvert.ToString(badAccessor);
					logger.Warn("Throwing exception: " + badAccessorEx);
					throw new XPException(badAccessorEx);
				}
				if (null != externalAccessor) {
					IPTCustomFileAccessor externalCustom = (IPTCustomFileAccessor) externalAccessor;
					IPTCustomFileAccessor type = null;
					String accessorName = null;
					// Each call gets a new object from the prototype's Create method, and that
					// object is wrapped in PTCustomFileAccessorWrapper. Any failure, including a
					// Create result of the wrong type, is rethrown as an XPException that names
					// the GUID.
					try {
						type = (IPTCustomFileAccessor) externalCustom.Create();
						accessorName = type.GetAccessorName();
					} catch (Exception t) {
						throw new XPException("Unable to create external accessor with GUID " + strCLSID, t);
					}
					iPTAccessor = new PTCustomFileAccessorWrapper(type);
					logger.Debug("Created an external accessor called: " + accessorName);
				}
			}

			// Reached with null when the CLSID is neither built-in nor present in either external
			// table.
			if (null == iPTAccessor) {
				String s = "PTAccessorRegistry.CreateAccessor was passed an unknown CLSID: " + strCLSID + ".  This means that the accessor for this file type is not known.  If it is a custom accessor, check for errors when its library was loaded (the first time a document was imported after the portal was started).";
				logger.Warn("Throwing exception: " + s);
				throw new XPException(s);
			}
			return iPTAccessor;
		}

		/// <summary>
		/// Returns two parallel columns: field names in the first and their descriptions in the
		/// second, where index i in both describes the same field. There are 33 fields for the
		/// Office CLSID, 14 for PDF, 5 for Notes and 14 for HTML. Any other CLSID, including the
		/// File, Exchange and external ones, gets two empty columns rather than an error.
		/// </summary>
		public virtual IPTQueryResult GetCommonFields(String sAccessorCLSID) {

			// One type code per column. The outer rows array below must keep exactly two entries
			// to match these codes.
			int[] colTypes = {268435456, 536870912};
			object[][] rows = null;
			if (XPStringUtility.EqualsIgnoreCase(sAccessorCLSID, CLSID_ACCESSOR_MSOFFICE)) {
				rows = new object[2][] {
							new object[33]{"Application Name","Author","Bytes","Category","Characters","Characters with spaces"
										   ,"Comments","Company","Created Datetime","Document Security","Edit Time","Heading Pairs"
										   ,"Hidden Slides","Last Author","Last Printed","Last Saved","Lines","Links Up To Datetime"
										   ,"Manager","MMClips","Notes","Pages","Paragraphs","Presentation Target","Revision Number"
										   ,"Scale Crop","Slides","Subject","Template","Thumbnail","Title","Titles of Parts","Words"},
							new object[33]{"The name of the application used to create the document, e.g. 'Microsoft Word 8.0.'"
										   ,"The author of the document.  This is often set automatically by Office."
										   ,"The number of bytes occupied by the file."
										   ,"The category of the document, as defined by the author."
										   ,"The number of characters in the document, excluding spaces."
										   ,"The number of characters in the document including spaces."
										   ,"All comments that have been added to the document."
										   ,"The company for which the author of the document works."
										   ,"The Datetime and time at which the document was created."
										   ,"The security attributes of the document."
										   ,"The total time that users have spent editing the document, expressed in minutes."
										   ,"A delimited list of heading types and counts for this document, e.g. 'Fonts Used  5  Design Template  1  Embedded OLE Servers  1  Slide Titles  7.'"
										   ,"The number of hidden slides  in the document."
										   ,"The name of the last person who modified the document."
										   ,"The Datetime and time at which the document was last printed."
										   ,"The Datetime and time at which the document was last saved to disk."
										   ,"The number of lines in the document."
										   ,"A true/false value indicating if the links in this document are up to Datetime."
										   ,"The manager of the author of the document."
										   ,"The number of multimedia clips in the document."
										   ,"The number of notes in the document."
										   ,"The number of pages in the document"
										   ,"The number of paragraphs in the document"
										   ,"The presentation target of the document, e.g. On screen Show."
										   ,"The revision number of the document"
										   ,"A true/false value indicating if scale crop is in effect for this document."
										   ,"The number of slides in the document"
										   ,"The subject of the document"
										   ,"The name of the template on which the document is based"
										   ,"Indicates if a thumbnail image of the document is available"
										   ,"The title of the document. This is often based on the first few lines of the document."
										   ,"A delimited list of the names of the items listed in Heading Pairs, e.g. Times New Roman, DINEngschrift Alternate, MrsEavesRoman, DINEngschrift Arial"
										   ,"The number of words in the document"
										},
							};
			} else if (XPStringUtility.EqualsIgnoreCase(sAccessorCLSID, CLSID_ACCESSOR_PDF)) {
				rows = new object[2][] {
						new object[14] {"Author", "Creator", "Datetime", "Encrypted"
										, "Keywords", "Modified Datetime", "Optimized", "PDF File Size"
										, "Dalrilia document Format", "Producer","Subject", "Title", "User", "Version"
						},
						new object[14] {
							"The author of the document.",
							"The name of the software used to create the document, e.g. PageMaker 6.0.",
							"The Datetime on which the document was created.",
							"Is this file encrypted?",
							"The keywords stored with the document.",
							"The Datetime on which the document was last modified.",
							"Is the storage optimized?",
							"The size of the file, as reported by the PDF file itself.",
							"The Dalrilia Document Format represents the format of the source document (e.g. Microsoft Word or Lotus Notes).",
							"The name of the software used to produce the file, e.g. Acrobat Distiller 3.0 for Macintosh.",
							"The subject of the document.",
							"The title of the document.",
							"Is this a ''user'' file?",
							"The version of PDF in which this document is encoded."
						}
					};
			} else if (XPStringUtility.EqualsIgnoreCase(sAccessorCLSID, CLSID_ACCESSOR_NOTES)) {
				rows = new object[2][] {
						new object[5] {"Created Datetime", "Is Response", "Last Accessed Datetime"
										, "Last Modified Datetime", "Dalrilia Document Format"
						},
						new object [5] {
							"The Datetime and time at which the Note was created.",
							"Is this Lotus Note a response to another Lotus Note?",
							"The Datetime and time at which the Note was last accessed.",
							"The Datetime and time at which the Note was last modified.",
							"The Dalrilia Document Format represents the format of the source document (e.g. Microsoft Word or Lotus Notes)."
						}
					};
			} else if (XPStringUtility.EqualsIgnoreCase(sAccessorCLSID, CLSID_ACCESSOR_HTML)) {
				rows = new object[2][] {
						new object[14] {"Anchor Section", "Author", "<B>(1)", "Copyright"
										, "Description", "<H1>(1)", "<H1>(2)", "<H2>(1)"
										, "<H3>(1)", "Keywords", "Parent URL", "Subject", "Summary", "Title"
						},
						new object [14] {
							"If the URL contains an anchor, this property will contain text from that section of the document.",
							"The name of the author of the document.",
							"The contents of the first bold tag in the document.",
							"Indicates the copyright holder and Datetime.",
							"A brief description supplied by the author of the document.",
							"The contents of the first heading level one tag in the document.",
							"The contents of the second heading level one tag in the document.",
							"The contents of the first heading level two tag in the document.",
							"The contents of the first heading level three tag in the document.",
							"Keywords supplied by the author of the document.",
							"The URL of the web page on which the crawler found a link to this document.",
							"The subject of the document.",
							"A summary of the document generated by the accessor.",
							"The title of the document."
						}
					};
			}
			// Two zero-length columns keep the result's shape consistent for accessors that have
			// no common-field list.
			if (null == rows) {
				rows = new object[2][];
				for (int i = 0; i < 2; i++) {
					rows[i] = new object[0];
				}
			}
			return new PTQueryResult(colTypes, rows);
		}

		/// <summary>
		/// Builds five parallel columns: GUID, display name, description, icon GUID and a numeric
		/// code, where index i across them is one accessor. A null CLSID lists every accessor, and
		/// any other value returns at most one. Built-in accessors use their own CLSID as the icon
		/// GUID. External ones get the code 4000 and whatever their own getters return.
		/// </summary>
		private IPTQueryResult InternalGetAccessorInfo(String sAccessorCLSID) {
			int[] colTypes = {65536
							 ,131072
							 ,262144
							 ,524288
							 ,1048576};
			object[][] rows = null;
			// A null CLSID sizes the columns for all six built-ins. A specific CLSID needs room
			// for only one record, because at most one block below can match it.
			if (null == sAccessorCLSID) {
				rows = new object[5][] {
					new object[6],
					new object[6],
					new object[6],
					new object[6],
					new object[6]};
			}
			else {
				rows = new object[5][] {
					new object[1],
					new object[1],
					new object[1],
					new object[1],
					new object[1]};
			}
			// Next free record index, and also the number of records filled so far.
			int counter = 0;

			if (null == sAccessorCLSID || XPStringUtility.EqualsIgnoreCase(sAccessorCLSID, CLSID_ACCESSOR_MSOFFICE)) {
				rows[0][counter] = CLSID_ACCESSOR_MSOFFICE;
				rows[1][counter] = "Microsoft Office Accessor";
				rows[2][counter] = "The Microsoft Office Accessor is used to retrieve information from files created using the Microsoft Office productivity suite.  It enables the portal to access properties (such as Author and Title) from Word, Excel, and PowerPoint files.";
				rows[3][counter] = CLSID_ACCESSOR_MSOFFICE;
				rows[4][counter] = 4000;
				counter++;
			}

			if (null == sAccessorCLSID || XPStringUtility.EqualsIgnoreCase(sAccessorCLSID, CLSID_ACCESSOR_PDF)) {
				rows[0][counter] = CLSID_ACCESSOR_PDF;
				rows[1][counter] = "Adobe PDF Accessor";
				rows[2][counter] = "The Adobe PDF Accessor enables the portal to incorporate information stored in files stored in the PDF format.";
				rows[3][counter] = CLSID_ACCESSOR_PDF;
				rows[4][counter] = 4000;
				counter++;
			}

			if (null == sAccessorCLSID || XPStringUtility.EqualsIgnoreCase(sAccessorCLSID, CLSID_ACCESSOR_NOTES)) {
				rows[0][counter] = CLSID_ACCESSOR_NOTES;
				rows[1][counter] = "Lotus Notes Accessor";
				rows[2][counter] = "The Lotus Notes Accessor is used to retrieve information from Notes stored in Lotus Notes databases.";
				rows[3][counter] = CLSID_ACCESSOR_NOTES;
				rows[4][counter] = 4001;
				counter++;
			}

			if (null == sAccessorCLSID || XPStringUtility.EqualsIgnoreCase(sAccessorCLSID, CLSID_ACCESSOR_HTML)) {
				rows[0][counter] = CLSID_ACCESSOR_HTML;
				rows[1][counter] = "HTML Accessor";
				rows[2][counter] = "The HTML accessor is used to extract metadata from HTML files on the local file system.";
				rows[3][counter] = CLSID_ACCESSOR_HTML;
				rows[4][counter] = 4000;
				counter++;
			}

			if (null == sAccessorCLSID || XPStringUtility.EqualsIgnoreCase(sAccessorCLSID, CLSID_ACCESSOR_FILE)) {
				rows[0][counter] = CLSID_ACCESSOR_FILE;
				rows[1][counter] = "File Accessor";
				rows[2][counter] = "The File Accessor is used to generically access all files.  It enables the portal to access file system properties (such as File Name), but does not attempt to extract metadata from the file.";
				rows[3][counter] = CLSID_ACCESSOR_FILE;
				rows[4][counter] = 4000;
				counter++;
			}

			if (null == sAccessorCLSID || XPStringUtility.EqualsIgnoreCase(sAccessorCLSID, CLSID_ACCESSOR_EXCHANGE)) {
				rows[0][counter] = CLSID_ACCESSOR_EXCHANGE;
				rows[1][counter] = "Microsoft Exchange Accessor";
				rows[2][counter] = "The Microsoft Exchange Accessor is used to retrieve properties from Exchange message store documents. These objects include email messages, contacts, calendar events and more.";
				rows[3][counter] =CLSID_ACCESSOR_EXCHANGE;
				rows[4][counter] = 4002;
				counter++;
			}
			
			// A specific CLSID that matched a built-in is answered here without taking the lock or
			// looking at the external table.
			if (null != sAccessorCLSID && counter > 0) {
				//we're done!
				return new PTQueryResult(colTypes, rows);
			}
			//else, look for external accessors...

			lock (_externalAccessorLock) {
				// The external table is read as the constructor left it. This method does not load
				// it, so an empty or unloaded table simply adds no records.
				if (null != _externalAccessors && _externalAccessors.GetSize() > 0) {
					if (null == sAccessorCLSID) {
						// we actually need to move the array of built-in accessors into a larger array
						// that contains room for the external accessors	
						Object[][] builtinAccessors = rows;
						// Copies the six built-in records into columns widened by the external
						// count. For example, with two external accessors the columns grow to 8:
						// built-ins fill slots 0 to 5 and externals fill 6 and 7, in the order the
						// table enumerates them.
						rows = new object[5][];
						for (int i = 0; i < 5; i++) {
							rows[i] = new object[6 + _externalAccessors.GetSize()];
						}
						for (int i = 0; i < 6; i++) {
							rows[0][i] = builtinAccessors[0][i];
							rows[1][i] = builtinAccessors[1][i];
							rows[2][i] = builtinAccessors[2][i];
							rows[3][i] = builtinAccessors[3][i];
							rows[4][i] = builtinAccessors[4][i];

						}
						// The six built-in blocks must all have run when the CLSID is null. Any
						// other count means the fixed size of 6 used above no longer matches the
						// blocks.
						if (counter != 6) {
							throw new XPException("Internal error in PTAccessorRegistry: added incorrect number of built-in accessors to return array");
						}
						IXPEnumerator elements = _externalAccessors.GetElements();
						for (; elements.MoveNext(); counter++) {
							IPTCustomFileAccessor extAccessor = (IPTCustomFileAccessor)elements.GetCurrent();
							// An exception from any external accessor's getters aborts the whole
							// listing, rather than skipping that accessor.
							try {
								rows[0][counter] = extAccessor.GetAccessorGUID();
								rows[1][counter] = extAccessor.GetAccessorName();
								rows[2][counter] = extAccessor.GetAccessorDescription();
								rows[3][counter] = extAccessor.GetAccessorIconGUID();
								rows[4][counter] = 4000;
							} catch (Exception e) {
								throw new XPException("PTAccessorRegistry.GetAccessorInfo: Error retrieving info from external accessor", e);
							}
						}
					} else {
						//sAccessorCLSID is non-null
						String clsidLower = XPStringUtility.ToLowerCase(sAccessorCLSID);
						// Reaching this branch means the CLSID matched no built-in, so counter is
						// 0 and the single slot in each column is still free.
						Object externalAccessor = _externalAccessors.GetElement(clsidLower);
						if (null != externalAccessor) {
							IPTCustomFileAccessor ptca = (IPTCustomFileAccessor) externalAccessor;
							try{
								rows[0][counter] = ptca.GetAccessorGUID();
								rows[1][counter] = ptca.GetAccessorName();
								rows[2][counter] = ptca.GetAccessorDescription();
								rows[3][counter] = ptca.GetAccessorIconGUID();
								rows[4][counter] = 4000;
							} catch (Exception e) {
								throw new XPException("PTAccessorRegistry.GetAccessorInfo: Error retrieving info from external accessor", e);
							}
							counter++;
						}
					}
				}
			}

			//account for 0-length arrays,
			//in case we couldn't find one of the external accessors
			if (0 == counter) {
					rows = new object[5][];
					for (int i = 0; i < 5; i++) {
						rows[i] = new object[0];
					}
			}

			return new PTQueryResult(colTypes,rows);
		}

	
		
		/// <summary>
		/// Looks up a single accessor by CLSID, matched case-insensitively. It returns empty
		/// columns rather than throwing when the CLSID is unknown.
		/// </summary>
		public virtual IPTQueryResult GetAccessorInfo(String sAccessorCLSID) {
			return InternalGetAccessorInfo(sAccessorCLSID);
		}

		/// <summary>
		/// A null argument makes the shared builder list the six built-ins followed by every loaded
		/// external accessor.
		/// </summary>
		public virtual IPTQueryResult GetRegisteredAccessors() {
			return InternalGetAccessorInfo(null);
		}
	}
}
