/*
 * Reads document properties from Office files through a property extractor and exposes them as a
 * two-column name/value table, plus fixed descriptive data about the accessor.
 * ReadOfficeFieldsFromDoc builds that table when CheckDocumentValidity runs: row 0 holds a
 * document format inferred from the file extension, and each later row holds one extracted
 * property whose name comes from mapPropertyKey and whose value comes from assignPropertyValue.
 * GetFields and GetDocumentImageUUID read the table afterwards, and GetSuggestedCardName uses the
 * Title value captured during that pass. So the extraction must run before those readers, and they
 * refuse to work unless m_bAttached is set. Every public getter wraps its body in the same catch,
 * which logs a warning and rethrows through XPException.GetInstance.
 */
using System;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.search;
using com.dalrilia.openlog;

using com.dalrilia.server.impl;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.directory.accessors;


namespace com.dalrilia.server.impl.directory.accessors
{
    /// <summary>
    /// PTOfficeAccessor accesses values in the Microsoft Office Summary Information.
    /// </summary>
    public class PTOfficeAccessor : PTFileAccessorBase, IPTAccessor
    {
        /// <summary>
        /// Hides the inherited member of the same name with new and gives it the same value as
        /// CLSID_UNKNOWN_IMAGE. A static readonly field may read a const declared further down,
        /// because the const value is fixed at compile time.
        /// </summary>
        public static readonly new string CLSID_UNKNOWN_STORAGE = CLSID_UNKNOWN_IMAGE;
        /// <summary>
        /// Identifies the accessor itself, and GetAccessorCLSID and GetImageUUID both return it.
        /// The four image ids below are instead chosen per document by GetDocumentImageUUID.
        /// </summary>
        public const string PTOFFICEACCESSOR_CLSID = "{4A013C03-6394-11D2-88C2-006008168DE5}";
        public const string CLSID_WORD_IMAGE = "{0C35DD71-6453-11D2-88C3-006008168DE5}";
        public const string CLSID_EXCEL_IMAGE = "{0C35DD72-6453-11D2-88C3-006008168DE5}";
        public const string CLSID_PPT_IMAGE = "{0C35DD73-6453-11D2-88C3-006008168DE5}";
        public const string CLSID_UNKNOWN_IMAGE = "{0C35DD74-6453-11D2-88C3-006008168DE5}";

        /// <summary>
        /// Shared by all instances and tagged with the Directory log component, so every debug
        /// trace and wrapped error from this class goes to one logger.
        /// </summary>
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTOfficeAccessor));
        /// <summary>
        /// Row 0 holds the field names and row 1 holds their descriptions, matched by position, so
        /// both rows must keep the same length and order. The names must match the strings produced
        /// by ReadOfficeFieldsFromDoc and mapPropertyKey exactly, including "Dalrilia Document
        /// Format" at index 0.
        /// </summary>
        protected static readonly object[][] OFFICE_COMMON_FIELDS = 
        {
            new object[] { "Dalrilia Document Format", "Title", "Subject", "Author", "Keywords", "Comments", "Last Author", "Revision Number",
            "Edit Time", "Last Printed", "Created Date", "Last Saved", "Pages", "Words", "Characters", "Application Name", "Document Security", 
			"Category", "Presentation Target", "Bytes", "Lines", "Paragraphs", "Slides", "Notes", "Hidden Slides", "MMClips", "Scale Crop", 
            "Heading Pairs", "Titles Of Parts", "Manager", "Company", "Links Up To Date", "Characters (with spaces)" 
            },
            new object[] { "The Dalrilia Document Format represents the format of the source document (e.g. Microsoft Word or Lotus Notes)",
             "The title of the document.  This is often based on the first few lines of the document.",
             "The subject of the document.",
             "The author of the document.  This is often set automatically by Office.",
             "Keywords for the document, as defined by the author.",
             "All comments that have been added to the document.",
             "The name of the last person who modified the document.",
             "The revision number of the document.",
             "The total time that users have spent editing the document, expressed in minutes.",
             "The date and time at which the document was last printed.",
             "The date and time at which the document was created.",
             "The date and time at which the document was last saved to disk.",
             "The number of pages in the document",
             "The number of words in the document.",
             "The number of characters in the document, excluding spaces.",
             "The name of the application used to create the document, e.g. 'Microsoft Word 8.0.'",
             "The security attributes of the document.",
             "The category of the document, as defined by the author.",
             "The presentation target of the document, e.g. 'On-screen Show.'",
             "The number of bytes occupied by the file.",
             "The number of lines in the document",
             "The number of paragraphs in the document",
             "The number of slides in the document",
             "The number of notes in the document",
             "The number of hidden slides  in the document",
             "The number of multimedia clips in the document",
             "A true/false value indicating if scale crop is in effect for this document.",
             "A delimited list of heading types and counts for this document, e.g. 'Fonts Used; 5; Design Template; 1; Embedded OLE Servers; 1; Slide Titles; 7.'",
             "A delimited list of the names of the items listed in Heading Pairs, e.g. 'Times New Roman; DINEngschrift Alternate; MrsEavesRoman; DINEngschrift; Arial'",
             "The manager of the author of the document.",
             "The company for which the author of the document works.",
             "A true/false value indicating if the links in this document are up to date.",
             "The number of characters in the document, including spaces." 
            }
        };
        /// <summary>
        /// Column k of row 0 pairs with column k of row 1, and both rows hold 28 entries. The first
        /// 25 columns pair type 1000 with a file-name pattern ("*.doc" to "*.ppsm"), and the last 3
        /// pair type 1001 with a mime string. Adding a pattern means adding one value to each row
        /// at the same position.
        /// </summary>
        protected static readonly object[][] OFFICE_DTM_ENTRIES =
        {
            // row 0 = type (number)
            // row 1 = endsWithInfo or mime (string)
            new object[] { 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 
                1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1000, 1001, 1001, 1001},
            new object[] { "*.doc", "*.xls", "*.ppt", "*.pps", "*.dot", "*.pot", "*.xlt", "*.obd", "*.docx", "*.docm", "*.dotx", "*.dotm", 
                "*.xlsx", "*.xlsm", "*.xltx", "*.xltm", "*.xlsb", "*.xlam", "*.pptx", "*.pptm", "*.potx", "*.potm", "*.ppam", "*.ppsx", "*.ppsm", 
                "application/msword", "application/vnd.ms-excel", "application/vnd.ms-powerpoint" }
	        };

        /// <summary>
        /// Set only by assignPropertyValue when a property keyed exactly "Title" has a non-null
        /// value. If several such properties appear, the last one wins. Null means
        /// GetSuggestedCardName falls back to the base class.
        /// </summary>
        private string m_sSuggestedCardName = null;
        /// <summary>
        /// Jagged table of rows of two cells, name at [0] and value at [1], built by
        /// ReadOfficeFieldsFromDoc. Row 0 is always the document format, and rows 1..n mirror the
        /// extracted properties in order.
        /// </summary>
        private object[][] m_arrFieldValues = null;

        /// <summary>
        /// Validity here means property extraction produced a table. Failure always arrives as an
        /// exception: ReadOfficeFieldsFromDoc throws when the extractor returns null, and otherwise
        /// returns true.
        /// </summary>
        protected override bool CheckDocumentValidity()
        {
            if (!ReadOfficeFieldsFromDoc())
            {
                throw ThrowException("Error in PTOfficeAccessor.AttachToDocument, field values could not be retrieved.", unchecked((int)0x80004005));
            }

            return true;
        }

        /// <summary>
        /// Returns the accessor's own array, not a copy, so a caller that edits a row changes what
        /// later calls and GetDocumentImageUUID see.
        /// </summary>
        public override object[][] GetFields()
        {
            try
            {
                // The not-attached exception is raised inside the try, so the catch below also
                // logs it and rewraps it, like any other failure.
                if (!m_bAttached)
                {
                    throw ThrowException("PTOfficeAccessor is not attached to a document", unchecked((int)0x80044003));
                }
                return m_arrFieldValues;
            }
            catch (Exception error)
            {
                String errMsg = Global.DescribeFuncForError(error, "PTOfficeAccessor.GetFields");
                logger.Warn(error, errMsg);
                throw XPException.GetInstance(errMsg, error);
            }
        }

        /// <summary>
        /// Maps the format string in row 0, column 1 to one of four image ids by exact,
        /// case-sensitive comparison. For example, "Microsoft Excel" gives CLSID_EXCEL_IMAGE. The
        /// "Microsoft Office" fallback set for unrecognised extensions matches none of the three
        /// names and falls through to CLSID_UNKNOWN_IMAGE.
        /// </summary>
        public override string GetDocumentImageUUID()
        {
            try
            {
                if (!m_bAttached)
                {
                    throw ThrowException("PTOfficeAccessor is not attached to a document", unchecked((int)0x80044003));
                }
                String strDocumentFormat = (String)m_arrFieldValues[0][1];
                // Null gets the same answer as an unrecognised format, so a missing value never
                // reaches Equals.
                if (strDocumentFormat == null)
                {
                    return CLSID_UNKNOWN_IMAGE;
                }
                if (strDocumentFormat.Equals("Microsoft Word"))
                {
                    return CLSID_WORD_IMAGE;
                }
                if (strDocumentFormat.Equals("Microsoft Excel"))
                {
                    return CLSID_EXCEL_IMAGE;
                }
                if (strDocumentFormat.Equals("Microsoft PowerPoint"))
                {
                    return CLSID_PPT_IMAGE;
                }
                return CLSID_UNKNOWN_IMAGE;
            }
            catch (Exception error)
            {
                String errMsg = Global.DescribeFuncForError(error, "PTOfficeAccessor.GetDocumentImageUUID");
                logger.Warn(error, errMsg);
                throw XPException.GetInstance(errMsg, error);
            }
        }
        
        /// <summary>
        /// Returns fixed text. The try/catch only keeps the same logging-and-wrapping pattern as
        /// the other getters.
        /// </summary>
        public override String GetName()
        {
            try
            {
                return "Microsoft Office Accessor";
            }
            catch (Exception error)
            {
                String errMsg = Global.DescribeFuncForError(error, "PTOfficeAccessor.GetName");
                logger.Warn(error, errMsg);
                throw XPException.GetInstance(errMsg, error);
            }
        }
        
        public override string GetDescription()
        {
            try
            {
                // User-facing description string, returned unchanged on every call and independent
                // of any attached document.
                return "The Microsoft Office Accessor is used to retrieve information from files created using the Microsoft Office productivity suite.  It enables Dalrilia to access properties (such as Author and Title) from Word, Excel, and PowerPoint files.";
            }
            catch (Exception error)
            {
                String errMsg = Global.DescribeFuncForError(error, "PTOfficeAccessor.GetDescription");
                logger.Warn(error, errMsg);
                throw XPException.GetInstance(errMsg, error);
            }
        }
        
        public override string GetAccessorCLSID()
        {
            try
            {
                return PTOFFICEACCESSOR_CLSID;
            }
            catch (Exception error)
            {
                String errMsg = Global.DescribeFuncForError(error, "PTOfficeAccessor.GetAccessorCLSID");
                logger.Warn(error, errMsg);
                throw XPException.GetInstance(errMsg, error);
            }
        }
        
        /// <summary>
        /// Returns the shared static table itself. A caller that changes it changes it for every
        /// instance, since the array is static.
        /// </summary>
        public override object[][] GetCommonFields()
        {
            try
            {
                return OFFICE_COMMON_FIELDS;
            }
            catch (Exception error)
            {
                String errMsg = Global.DescribeFuncForError(error, "PTOfficeAccessor.GetCommonFields");
                logger.Warn(error, errMsg);
                throw XPException.GetInstance(errMsg, error);
            }
        }
        
        /// <summary>
        /// Returns the accessor id, not a per-document image id. GetDocumentImageUUID is the method
        /// that varies with the attached file.
        /// </summary>
        public override string GetImageUUID()
        {
            try
            {
                return PTOFFICEACCESSOR_CLSID;
            }
            catch (Exception error)
            {
                String errMsg = Global.DescribeFuncForError(error, "PTOfficeAccessor.GetImageUUID");
                logger.Warn(error, errMsg);
                throw XPException.GetInstance(errMsg, error);
            }
        }
        
        /// <summary>
        /// Prefers the Title captured from the document over the base class suggestion. For
        /// example, a file whose Title property is "Budget" yields "Budget" here.
        /// </summary>
        public override string GetSuggestedCardName()
        {
            try
            {
                if (null == m_sSuggestedCardName)
                {
                    return base.GetSuggestedCardName();
                }
                else
                {
                    logger.Debug("Returning suggested card name '{0}' based on extracted document property. ",m_sSuggestedCardName);
                    return m_sSuggestedCardName;
                }
            }
            catch (Exception error)
            {
                String errMsg = Global.DescribeFuncForError(error, "PTOfficeAccessor.GetSuggestedCardName");
                logger.Warn(error, errMsg);
                throw XPException.GetInstance(errMsg, error);
            }
        }
        
        /// <summary>
        /// Returns the static OFFICE_DTM_ENTRIES table directly, with its 28 paired type and
        /// pattern columns.
        /// </summary>
        public override object[][] GetSuggestedDocumentTypeMapEntries()
        {
            try
            {
                return OFFICE_DTM_ENTRIES;
            }
            catch (Exception error)
            {
                String errMsg = Global.DescribeFuncForError(error, "PTOfficeAccessor.GetSuggestedDocumentTypeMapEntries");
                logger.Warn(error, errMsg);
                throw XPException.GetInstance(errMsg, error);
            }
        }

        /// <summary>
        /// Builds m_arrFieldValues in three steps: it sizes the table from the property count,
        /// fills row 0 from the file extension, then maps and assigns each property in extractor
        /// order. Its only normal exit returns true.
        /// </summary>
        private bool ReadOfficeFieldsFromDoc()
        {
            // Cleared before extraction, so if the extractor call throws, no table from an earlier
            // document is left behind.
            m_arrFieldValues = null;
            logger.Debug("Extracting properties from file {0}.", m_sFullFileName);

            
            OpenSearchFileProperty[] props = _extractor.GetProperties();

            // Only null is a failure. An empty array still succeeds and yields a one-row table
            // holding just the format.
            if (props == null)
            {
                throw ThrowException("PropertyExtractor unable to extract document metadata.", unchecked((int)0x80049001));
                
            }

            // For example, 3 extracted properties give 4 rows: row 0 holds the format and rows 1
            // to 3 hold props[0] to props[2].
            logger.Debug("{0} properties extracted from file.", props.Length);
            
            // one row for each property plus an extra for file type (from extension)
            m_arrFieldValues = new object[props.Length + 1][];

            for (int i = 0; i < props.Length + 1; ++i)
            {
                // two columns - name and value
                m_arrFieldValues[i] = new object[2];
            }

            // This name must equal the first entry of OFFICE_COMMON_FIELDS, so that the format row
            // lines up with its description.
            m_arrFieldValues[0][0] = "Dalrilia Document Format";

            XPFile xpFile = new XPFile(m_sFullFileName);
            String sShortName = xpFile.GetName();
            String sExtension = null;
            // Uses the last dot, so "q1.report.xlsx" yields "xlsx".
            int iDot = XPStringUtility.LastIndexOf(sShortName, '.');
            
            // Requiring iDot > 0 means a name whose only dot is its first character, such as
            // ".doc", counts as having no extension and gets "Microsoft Office". A trailing dot
            // gives an empty extension, which matches no list and also ends as "Microsoft Office".
            if (iDot > 0)
            {
                sExtension = XPStringUtility.Substring(sShortName, iDot + 1);
            }

            if (sExtension == null)
            {   // Can't determine extension. Assume Office format.
                logger.Debug("File {0} does not have an extesion.  Assuming Office document format.", m_sFullFileName);
                m_arrFieldValues[0][1] = "Microsoft Office";
            }
            else
            {
                // Comparisons ignore case, so "Report.DOCX" is classed as Word. Each extension
                // list here should stay in step with the patterns in OFFICE_DTM_ENTRIES. "obd"
                // appears there but in none of these lists, so it lands in the Office fallback.
                if (XPStringUtility.CompareIgnoreCase(sExtension, "doc") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "dot") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "docx") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "docm") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "dotx") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "dotm") == 0
                    )
                {   // Word file.
                    // The exact strings "Microsoft Word", "Microsoft Excel" and "Microsoft
                    // PowerPoint" are what GetDocumentImageUUID compares against, so renaming them
                    // here breaks the image id choice.
                    m_arrFieldValues[0][1] = "Microsoft Word";
                }
            else if (
                    XPStringUtility.CompareIgnoreCase(sExtension, "xls") == 0 || 
                    XPStringUtility.CompareIgnoreCase(sExtension, "xlt") == 0 || 
                    XPStringUtility.CompareIgnoreCase(sExtension, "xlsx") == 0 || 
                    XPStringUtility.CompareIgnoreCase(sExtension, "xlsm") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "xltx") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "xltm") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "xlsb") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "xlam") == 0
                    )
                {   // Excel file.
                    // Includes add-in and binary workbook extensions such as "xlam" and "xlsb",
                    // which all share the Excel format string.
                    m_arrFieldValues[0][1] = "Microsoft Excel";
                }
                else if (XPStringUtility.CompareIgnoreCase(sExtension, "ppt") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "pps") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "pot") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "pptx") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "pptm") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "potx") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "potm") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "ppam") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "ppsx") == 0 ||
                    XPStringUtility.CompareIgnoreCase(sExtension, "ppsm") == 0
                    )
                {   // PowerPoint file
                    // Slide shows, templates and add-ins ("pps", "pot", "ppam" and the rest) are
                    // all reported as PowerPoint.
                    m_arrFieldValues[0][1] = "Microsoft PowerPoint";
                }
                else
                {   // Probably written by Office using extended format that we don't understand.
                    // Any other extension, for example "rtf", reaches this branch and keeps the
                    // generic format, which GetDocumentImageUUID turns into CLSID_UNKNOWN_IMAGE.
                    m_arrFieldValues[0][1] = "Microsoft Office";
                }
                logger.Debug("Document format set to {0} based on file extension '{1}'", m_arrFieldValues[0][1], sExtension);
            }

            // Table rows are offset by one from the property array because row 0 is taken by the
            // format. Row index therefore reads props[index - 1], and the loop runs through index
            // == props.Length inclusive.
            for (int index = 1; index <= props.Length; index++)
            {
                OpenSearchFileProperty property = props[index - 1];

                // The name has to be written before assignPropertyValue runs, because that method
                // reads the name back to detect "Title".
                mapPropertyKey(index, property);
                logger.Debug("Mapped property extractor key '{0}' / '{1}' to property '{2}'.", XPConvert.ToString(property.propId), property.propName, m_arrFieldValues[index][0]);
                
                assignPropertyValue(index, m_arrFieldValues[index][0], property);
                
                logger.Debug("Assigned value '{0}' for key '{1}'", m_arrFieldValues[index][1], m_arrFieldValues[index][0]);
            }

            return true;
        }

        /// <summary>
        /// An extractor-supplied name always wins, even if it differs from the names in
        /// OFFICE_COMMON_FIELDS. Only when propName is null is the numeric id translated through
        /// the switch.
        /// </summary>
        private void mapPropertyKey(int row, OpenSearchFileProperty prop)
        {
            if (prop.propName != null)
            {
                m_arrFieldValues[row][0] = prop.propName;
            }
            else
            {
                switch (prop.propId)
                {
                    case 0x0004: //PIDSI_AUTHOR
                        m_arrFieldValues[row][0] = "Author";
                        break;
                    case 0x0017: //PIDSI_CREATE_DTM
                        m_arrFieldValues[row][0] = "Created Date";
                        break;
                    case 0x003E: //PIDSI_LASTSAVE_DTM
                        m_arrFieldValues[row][0] = "Last Saved";
                        break;
                    case 0x0006: //PIDSI_TITLE
                        m_arrFieldValues[row][0] = "Title";
                        break;
                    case 0x0005: //PIDSI_SUBJECT
                        m_arrFieldValues[row][0] = "Subject";
                        break;
                    case 0x0002: //PIDSI_KEYWORDS
                        m_arrFieldValues[row][0] = "Keywords";
                        break;
                    case 0x0001: //PIDSI_COMMENTS
                        m_arrFieldValues[row][0] = "Comments";
                        break;
                    case 0x0003: //PIDSI_LASTAUTHOR
                        m_arrFieldValues[row][0] = "Last Author";
                        break;
                    case 0x0030: //PIDSI_REVNUMBER
                        m_arrFieldValues[row][0] = "Revision Number";
                        break;
                    case 0x001C: //PIDSI_EDITTIME       
                        m_arrFieldValues[row][0] = "Edit Time";
                        break;
                    case 0x0021: //PIDSI_LASTPRINTED
                        m_arrFieldValues[row][0] = "Last Printed";
                        break;
                    case 0x0015: //PIDSI_PAGECOUNT      
                        m_arrFieldValues[row][0] = "Pages";
                        break;
                    case 0x0016: //PIDSI_WORDCOUNT      
                        m_arrFieldValues[row][0] = "Words";
                        break;
                    case 0x0014: //PIDSI_CHARCOUNT      
                        m_arrFieldValues[row][0] = "Characters";
                        break;
                    case 0x0033: //PIDSI_DOC_SECURITY   
                        m_arrFieldValues[row][0] = "Document Security";
                        break;
                    case 0x0034: //PIDSI_APPNAME
                        m_arrFieldValues[row][0] = "Application Name";
                        break;
                    case 0x0010: //PIDSI_CATEGORY       
                        m_arrFieldValues[row][0] = "Category";
                        break;
                    case 0x003C: //PIDSI_MANAGER,
                        m_arrFieldValues[row][0] = "Manager";
                        break;
                    case 0x003D: //PIDSI_COMPANY,
                        m_arrFieldValues[row][0] = "Company";
                        break;
                    case 0x003F: //PIDSI_PRESFORMAT,
                        m_arrFieldValues[row][0] = "Presentation Target";
                        break;
                    case 0x0040: //PIDSI_BYTECOUNT,
                        m_arrFieldValues[row][0] = "Bytes";
                        break;
                    case 0x0041: //PIDSI_LINECOUNT,
                        m_arrFieldValues[row][0] = "Lines";
                        break;
                    case 0x0042: //PIDSI_PARCOUNT,
                        m_arrFieldValues[row][0] = "Paragraphs";
                        break;
                    case 0x0043: //PIDSI_SLIDECOUNT,     
                        m_arrFieldValues[row][0] = "Slides";
                        break;
                    case 0x0045: //PIDSI_NOTECOUNT,
                        m_arrFieldValues[row][0] = "Notes";
                        break;
                    case 0x0044: //PIDSI_HIDDENCOUNT,
                        m_arrFieldValues[row][0] = "Hidden Slides";
                        break;
                    case 0x0046: //PIDSI_MMCLIPCOUNT,
                        m_arrFieldValues[row][0] = "MMClips";
                        break;
                    case 0x0048: //PIDSI_SCALE,
                        m_arrFieldValues[row][0] = "Scale Crop";
                        break;
                    case 0x004B: //PIDSI_HEADINGPAIR,
                        m_arrFieldValues[row][0] = "Heading Pairs";
                        break;
                    case 0x004A: //PIDSI_DOCPARTS,
                        m_arrFieldValues[row][0] = "Titles Of Parts";
                        break;
                    case 0x0049: //PIDSI_LINKSDIRTY
                        m_arrFieldValues[row][0] = "Links Up To Date";
                        break;
                    case 0x0047: //PIDSI_CCHWITHSPACES
                        m_arrFieldValues[row][0] = "Characters (with spaces)";
                        break;
                    default:
                        // Ids not listed above are named by their number as converted by
                        // XPConvert.ToString. Such rows still appear in GetFields, but with a name
                        // absent from OFFICE_COMMON_FIELDS.
                        m_arrFieldValues[row][0] = XPConvert.ToString(prop.propId);
                        break;
                }
            }
        }

        /// <summary>
        /// Copies the property value into column 1 of the given row and, as a side effect, captures
        /// the suggested card name. The key argument is the name already placed in column 0 by
        /// mapPropertyKey.
        /// </summary>
        private void assignPropertyValue(int iRow, object key, OpenSearchFileProperty prop)
        {
            // The Equals check below needs a non-null string. It relies on column 0 having been
            // set, which mapPropertyKey does in every branch.
            String sKey = XPConvert.ToString(key);
            object val = prop.propValue;

            // A null value is only logged. It is still stored in the row below, so the property
            // name remains listed with an empty value.
            if (null == val)
            {
                logger.Debug("Got null value for key '{0}'.", sKey);
            }
            else if (sKey.Equals("Title"))
            {
                logger.Debug("Found title property, setting suggested card name to '{0}'.", prop.propValue);
                m_sSuggestedCardName = prop.propValue;
            }


            // Runs for null and non-null values alike, so every row from 1 to n ends with its
            // value column assigned.
            m_arrFieldValues[iRow][1] = val;
        }
    }
}
