/*
 * Exposes metadata parsed from an HTML file on the local file system as name/value fields for the
 * directory server's accessor framework. AttachToDocument stores the document's URL and content
 * type from the location property bag and then defers to the base class. CheckDocumentValidity
 * reads the whole file and runs it through TurboParser, filling the parallel name and value arrays
 * and appending a fixed document-format entry. The field queries (GetFields, DocumentSummary,
 * GetSuggestedCardName, GetDocumentImageUUID) lock on the instance, require the attached flag, and
 * read those arrays. Every public override logs failures as warnings and rethrows them wrapped in
 * an XPException.
 */
namespace com.dalrilia.server.impl.directory.accessors
{
    using System;
    using com.dalrilia.openfoundation.io;
    using com.dalrilia.openfoundation.util;
    using com.dalrilia.openkernel.log;
    using com.dalrilia.openlog;
    using com.dalrilia.server.impl.core;
    using com.dalrilia.server.impl.portlet.transformers;

    using ExceptionUtil = com.dalrilia.server.impl.core.Global;

    /// <summary>
    /// Builds on PTFileAccessorBase, which supplies m_sFullFileName, m_bAttached, ThrowException
    /// and the filename-based card name used as a fallback here.
    /// </summary>
    public class PTHTMLAccessor : PTFileAccessorBase, IPTAccessor
    {
        /// <summary>
        /// Returned by GetAccessorCLSID, and through it by GetImageUUID, without any attach check.
        /// </summary>
        public const string PTHTMLACCESSOR_CLSID = "{D2E2D5E0-84C9-11D2-A0C5-0060979C42D8}";
        /// <summary>
        /// Returned by GetDocumentImageUUID, but only after HTMLCheckAttached passes.
        /// </summary>
        public const string HTMLDOCIMAGEID = "{52A5A5A0-84C9-11d2-A0C5-0060979C42D8}";

        private static readonly com.dalrilia.openlog.OpenLogger logger;

        private const char C_LT = '<';
        private const char C_H = 'H';
        private const char C_B = 'B';

        /// <summary>
        /// Two parallel rows built in the static constructor: row 0 holds field names and row 1
        /// holds their descriptions, matched by column index.
        /// </summary>
        private static readonly object[][] commonFields;
        /// <summary>
        /// Two parallel rows matched by column: 1000 pairs with "*.htm*" and 1001 pairs with
        /// "text/html".
        /// </summary>
        private static readonly object[][] HTMLDocTypeMapEntries;

        /// <summary>
        /// Parallel with m_saFieldValues: index i of each array forms one field, and both are
        /// reassigned together only in RetrieveData, with the format entry in the last slot.
        /// </summary>
        private string[] m_saFieldNames;
        private string[] m_saFieldValues;
        /// <summary>
        /// Set in AttachToDocument only when a property bag is supplied, then passed to TurboParser
        /// and written to the debug logs.
        /// </summary>
        private string m_sURL;
        private string m_sContentType;

        public PTHTMLAccessor()
        {
            //nothing here
        }

        //see parent class for comments on this method
        public override object[][] GetFields()
        {
            try
            {
                object[][] retVal;
                lock (this)
                {
                    // Runs inside the try, so a not-attached error is caught below and rethrown
                    // wrapped like any other failure.
                    HTMLCheckAttached();
                    int size = m_saFieldNames.Length;
                    retVal = new object[size][];
                    // Allocates every pair before filling it, so the result has exactly one [name,
                    // value] row per stored field.
                    for(int j=0; j < size; j++)
                    {
                        retVal[j] = new object[2];
                    }

                    for (int i = 0; i < size; i++)
                    {

                        // Copies only the references into a new outer array, so callers never hold
                        // the accessor's own field arrays.
                        retVal[i][0] = m_saFieldNames[i];
                        retVal[i][1] = m_saFieldValues[i];
                        
                    }
                }
                return retVal;
            }
            catch (Exception ex)
            {
                // DescribeFuncForError builds the message from the exception and the method name;
                // the same message is logged and used for the wrapping XPException.
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor.GetFields");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        //see parent class for comments on this method
        public override String GetDocumentImageUUID()
        {
            try
            {
                lock (this)
                {
                    HTMLCheckAttached();
                    return (PTHTMLAccessor.HTMLDOCIMAGEID);
                }
            }
            catch (Exception ex)
            {
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor.GetDocumentImageUUID");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        //see parent class for comments on this method
        public override String DocumentSummary() 
        {
            try
            {
                lock (this)
                {
                    HTMLCheckAttached();
                    // Fields are visited in the order RetrieveData stored them, which is the
                    // parser map's key order.
                    int fieldCount = m_saFieldNames.Length;
                    String theSummary = null;
                    for (int i = 0; i < fieldCount; i++)
                    {
                        String thisFieldName = m_saFieldNames[i];
                        // Values are trimmed again here, and empty or null ones are skipped, so a
                        // blank "Anchor Section" never ends the search.
                        String thisFieldValue = XPStringUtility.Trim(m_saFieldValues[i]);
                        if (thisFieldValue != null && thisFieldValue.Length != 0)
                        {
                            // Priority is Anchor Section, then Description, then Summary. With
                            // Summary "B" and Description "A" in either order, the result is "A",
                            // because Description always overwrites and Summary only fills an
                            // empty slot.
                            if (0 == XPStringUtility.CompareIgnoreCase("Anchor Section", thisFieldName)) // this is the TurboParser's name for the anchor
                            {
                                theSummary = thisFieldValue;
                                break; // automatically exit as we have found the most accurate value
                            }
                            else if (0 == XPStringUtility.CompareIgnoreCase("Description", thisFieldName))
                            {
                                theSummary = thisFieldValue;
                            }
                            else if (0 == XPStringUtility.CompareIgnoreCase("Summary", thisFieldName)) 
                            {
                                // we only overwrite the theSummary if it is null or of length 0
                                if((theSummary == null) || (theSummary.Length == 0))
                                {
                                    theSummary = thisFieldValue;
                                }
                            }
                        }
                    }
                    // Runs even when no field matched, so FancyTrimString can receive null; the
                    // 255 is passed as its length argument.
                    theSummary = ExceptionUtil.FancyTrimString(theSummary, 255);
                    return theSummary;
                }
            }
            catch (Exception ex)
            {
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor.DocumentSummary");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }


        //see parent class for comments on this method
        public override String GetSuggestedCardName()
        {
            try
            {
                lock (this)
                {
                    HTMLCheckAttached();
                    int fieldCount = m_saFieldNames.Length;
                    String suggestedCardName = "";
                    String metaTagTitle = "Title";
                    // The name match ignores case and stops at the first "Title" field, so any
                    // later Title entry is never used.
                    for (int i = 0; i < fieldCount; ++i)
                    {
                        String thisFieldName = m_saFieldNames[i];
                        if (0 == XPStringUtility.CompareIgnoreCase(metaTagTitle, thisFieldName))
                        {
                            // this is the corresponding (probably <title> or similar) tag to extract as our the HTML document name
                            suggestedCardName = m_saFieldValues[i];
                            logger.Debug(
                                "PTHTMLAccessor::GetSuggestedCardName - using Title field '{0}' as suggested name, '{1}'",
                                metaTagTitle, suggestedCardName);
                            break;
                        }
                    }
                    // An empty Title value, or no Title field at all, falls back to the base
                    // class's suggestion, which the log message describes as the filename.
                    if (XPStringUtility.Compare(suggestedCardName, "") == 0)
                    {
                        suggestedCardName = base.GetSuggestedCardName();
                        logger.Debug(
                            "PTHTMLAccessor::GetSuggestedCardName - using filename as suggested name, '{0}'",
                            suggestedCardName);
                    }
                    // Both the Title value and the base suggestion are trimmed before being
                    // returned.
                    return (XPStringUtility.Trim(suggestedCardName));
                }
            }
            catch (Exception ex)
            {
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor.GetSuggestedCardName");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public override String GetName()
        {
            try
            {
                return "HTML Accessor";
            }
            catch (Exception ex)
            {
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor.GetName");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public override String GetDescription()
        {
            try
            {
                return "The HTML accessor is used to extract metadata from HTML files on the local file system.";
            }
            catch (Exception ex)
            {
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor.GetDescription");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public override String GetAccessorCLSID()
        {
            try
            {
                return PTHTMLAccessor.PTHTMLACCESSOR_CLSID;
            }
            catch (Exception ex)
            {
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor.GetAccessorCLSID");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public override object[][] GetCommonFields()
        {
            try
            {
                // Returns the shared static array itself, so every instance and caller sees the
                // same object.
                return commonFields;
            }
            catch (Exception ex)
            {
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor.GetCommonFields");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public override String GetImageUUID()
        {
            try
            {
                // The image UUID is the accessor CLSID itself, not HTMLDOCIMAGEID.
                return GetAccessorCLSID();
            }
            catch (Exception ex)
            {
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor.GetImageUUID");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public override object[][] GetSuggestedDocumentTypeMapEntries()
        {
            try
            {
                // Returns the shared static array itself, as GetCommonFields does.
                return HTMLDocTypeMapEntries;
            }
            catch (Exception ex)
            {
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor.GetSuggestedDocumentTypeMapEntries");
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public override void AttachToDocument(IXPPropertyBag pBagDocumentLocation, IPTSession pSession)
        {
            try
            {
                // With a null bag the URL and content type keep whatever values they held before,
                // yet the base attach still receives the null bag.
                if (pBagDocumentLocation != null)
                {
                    m_sURL = pBagDocumentLocation.ReadAsString("PTC_WEB_URL");
                    m_sContentType = pBagDocumentLocation.ReadAsString("PTC_WEB_CT");
                    logger.Info(
                        "PTHTMLAccessor::AttachToDocument - attaching to document at URL {0} with Content-Type {1}",
                        this.m_sURL, this.m_sContentType);
                }
                // Called after the two fields are set, so any validity check made during the base
                // attach already sees the new URL and content type.
                base.AttachToDocument(pBagDocumentLocation, pSession);
            }
            catch (Exception ex)
            {
                // The bag and the session are passed as named arguments so they appear in the
                // logged error message.
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor.AttachToDocument",
                    "pBagDocumentLocation", pBagDocumentLocation, "pSession", pSession);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        public override int QueryCapability(int capability)
        {
            try
            {
                // Only IDs 0 to 2 are accepted; any other value throws with error code
                // -2147205114, which the catch below wraps again in an XPException.
                if ((capability < 0) ||
                    (capability >= 3))
                {
                    throw ThrowException(
                        "Error in PTHTMLAccessor.QueryCapability, invalid capability ID " + capability, -2147205114);
                }
                int retVal = 0;
                // All three accepted capability IDs report 1.
                switch (capability)
                {
                    case 0:
                        retVal = 1;
                        break;
                    case 1:
                        retVal = 1;
                        break;
                    case 2:
                        retVal = 1;
                        break;
                    default:
                        retVal = 0;
                        break;
                }
                return retVal;
            }
            catch (Exception ex)
            {
                String msg = ExceptionUtil.DescribeFuncForError(ex, "PTHTMLAccessor", "capability", capability);
                logger.Warn(ex, msg);
                throw XPException.GetInstance(msg, ex);
            }
        }

        // have to override this routine to cause us to retrieve data if we're attached
        protected override bool CheckDocumentValidity()
        {

            // Parsing happens here, and this is the only caller of RetrieveData, so the field
            // arrays exist only after this check has run.
            RetrieveData(this.m_sURL, this.m_sContentType);
            logger.Debug("PTHTMLAccessor::CheckDocumentValidity - Document at url {0} is valid.", this.m_sURL);
            return true;
        }

        private void HTMLCheckAttached()
        {
            // The attached flag comes from the base class; failure throws with error code
            // -2147205117 after an error-level log entry.
            if (!m_bAttached)
            {
                logger.Error("PTHTMLAccessor::HTMLCheckAttached - not currently attached to a document");
                throw ThrowException("PTHTMLAccessor is not attached to a document", -2147205117);
            }
            logger.Debug("PTHTMLAccessor is attached to document URL: {0}", this.m_sURL);
        }

        private void RetrieveData(string sURL, string sContentType)
        {

            // Reads the local file at m_sFullFileName, not the URL; the URL and content type serve
            // only as parser inputs and log text.
            XPFile file = new XPFile(m_sFullFileName);
            int nFileSize = XPConvert.ToInteger(file.GetFileSize());
            XPFileInputStream fis = new XPFileInputStream(m_sFullFileName);

            // The buffer is sized from the reported file size and filled with a single Read call
            // before the stream is closed.
            byte[] pBytes = new byte[nFileSize];
            fis.Read(pBytes, 0, nFileSize);
            fis.Close();

            logger.Debug("PTHTMLAccessor::RetrieveData processing url {0} of size {1} bytes", sURL,
                XPConvert.ToString(nFileSize));

            IXPDictionary pMap = null;
            try
            {
                // The content type goes to the parser, which throws XPUnsupportedEncodingException
                // when the charset it names cannot be decoded.
                pMap = TurboParser.GetPropValues(pBytes, sURL, sContentType);
            }
            catch (XPUnsupportedEncodingException)
            {
                logger.Warn("PTHTMLAccessor::RetrieveData, charset '{0}' unsupported, using default charset '{1}'",
                    sContentType, XPStringUtility.DEFAULT_ENCODING);
                // The retry passes the default encoding in place of the content type, and any
                // failure on this second call propagates to the caller.
                pMap = TurboParser.GetPropValues(pBytes, sURL, XPStringUtility.DEFAULT_ENCODING);
            }

            // The arrays get one slot more than the parsed map holds, so the fixed "Dalrilia
            // Document Format" entry always fits after the loop. Dropping the +1 makes the final
            // write overflow the array.
            int count = pMap.GetSize() + 1;

            m_saFieldNames = new String[count];
            m_saFieldValues = new String[count];

            logger.Debug("PTHTMLAccessor::RetrieveData found {0} total properties and values",
                XPConvert.ToString(count));

            // Write cursor shared by the loop and the final format entry; after the loop it equals
            // the map size, which is the spare last slot.
            int j = 0;

            IXPEnumerator enumerator = pMap.GetKeys();
            while (enumerator.MoveNext())
            {
                // Keys are cast to string, so a non-string key raises an InvalidCastException that
                // propagates to the caller.
                string sName = (string) enumerator.GetCurrent();
                string sValue = XPConvert.ToString(pMap.GetElement(sName));
                m_saFieldNames[j] = sName;
                // Values are converted to strings and trimmed as they are stored, so readers
                // receive trimmed values.
                m_saFieldValues[j] = XPStringUtility.Trim(sValue);
                j++;

            }

            // Dalrilia Document Format property - we've attempted to crack the file as an HTML document
            m_saFieldNames[j] = "Dalrilia Document Format";
            // Appended on every successful parse, so even a page with no metadata yields one
            // field, and it matches the last name in commonFields.
            m_saFieldValues[j] = "HTML";

        }

        #region static

        static PTHTMLAccessor()
        {
            // Runs once per type, before any instance method can log.
            logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTHTMLAccessor));
            // Row 0 holds eight names, covering the "Anchor Section", "Description" and "Title"
            // names that DocumentSummary and GetSuggestedCardName look for; row 1 holds one
            // description per name, in the same order.
            commonFields = new[]
			{
				new object[]
				{
					"Anchor Section",
					"Author",
					"Copyright",
					"Description",
					"Keywords",
					"Subject",
					"Title",
					"Dalrilia Document Format"
				}
				,
				new object[]
				{
					"The text between the anchor tag identified in the fragment portion of the URL and the subsequent anchor tag.",
					"The name of the author of the document.",
					"Indicates the copyright holder and date.",
					"A brief description of the document, often used when search engines display results.",
					"Keywords supplied by the author of the document.",
					"The subject of the document.",
					"The title of the document.",
					"The Dalrilia Document Format represents the format of the source document (e.g. Microsoft Word or Lotus Notes)"
				}
			};
            // The numeric row and the pattern row must stay the same length, because entries are
            // paired by column index.
            HTMLDocTypeMapEntries = new[]
				{
					new object[]
					{
						1000,
						1001
					}
					,
					new object[]
					{
						"*.htm*",
						"text/html"
					}
				};
        }

        #endregion
    }
}
