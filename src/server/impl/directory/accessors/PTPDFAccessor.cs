using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.search;
using com.dalrilia.server.impl.core;
using com.dalrilia.openfoundation.internationalization;
using com.dalrilia.openlog;
using com.dalrilia.openkernel.log;
using com.dalrilia.server.impl.directory.providers;
using com.dalrilia.openfoundation;

namespace com.dalrilia.server.impl.directory.accessors
{
    /// <summary>Access PDF files.</summary>
    public class PTPDFAccessor : PTFileAccessorBase,IPTAccessor
    {
        /// <summary>"The CLSID of the PTPDFAccessor." </summary>
        public const string PTPDFACCESSOR_CLSID = "{64FED895-D031-11D2-8909-006008168DE5}";

        /// <summary>The UUID of the PDF image.</summary>
        public const string CLSID_PDF_IMAGE = "{DAA2F4D1-D037-11D2-8909-006008168DE5}";
        /// <summary>
        /// Declared but not read in this class.
        /// </summary>
        private const int INT_AS_STR_MAX_LEN = 32;
        /// <summary>
        /// Three-character prefix that marks a year written as "19" followed by a three-digit
        /// number, such as "19105" for 2005.
        /// </summary>
        private const string DATE_Y2K_LEADER = "191";
        private readonly static OpenLogger logger;
        /// <summary>
        /// Row 0 holds the field names and row 1 their descriptions, matched by index. Keep both
        /// rows the same length and order.
        /// </summary>
        protected static readonly object[][] PDF_COMMON_FIELDS;
        /// <summary>
        /// Row 0 holds identifier type numbers and row 1 the matching MIME type and file pattern,
        /// paired by index. 1000 and 1001 have the same values as PT_DOC_IDENTIFIER_TYPE_FILE and
        /// PT_DOC_IDENTIFIER_TYPE_MIME.
        /// </summary>
        protected static readonly object[][] PDF_DTM_ENTRIES;
        /// <summary>
        /// Set from the extracted "Title" property. Null means GetSuggestedCardName falls back to
        /// the base class.
        /// </summary>
        private string m_sSuggestedCardName = null;
        /// <summary>
        /// Row 0 is always the fixed document format entry. Row i holds the property at index i - 1
        /// from the extractor.
        /// </summary>
        private object[][] m_arrFieldValues = null;

        static PTPDFAccessor()
        {
            logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTPDFAccessor));

            // The first name must match the key written to row 0 in ReadPDFFieldsFromDoc. The
            // other names match the keys produced by mapPropertyKey.
            PDF_COMMON_FIELDS = new object[][]{new object[]{"Dalrilia Document Format", "Version", "Author", "Creator", "Producer", "Creation Date", "Modified Date", "Title", "Subject", "Keywords"}, new object[]{"The Dalrilia Document Format represents the format of the source document (e.g. Microsoft Word or Lotus Notes)", "The version of PDF in which this document is encoded", "The author of the document", "The name of the software used to create the document, e.g. PageMaker 6.0", "The name of the software used to produce the file, e.g. Acrobat Distiller 3.0 for Macintosh", "The date on which the document was created", "The date on which the document was last modified", "The title of the document", "The subject of the document", "The keywords stored with the document"}};

            PDF_DTM_ENTRIES = new object[][]{new object[]{1000, 1001}, new object[]{"application/pdf", "*.pdf"}};
        }

		/// <summary> Check to make sure that document attached satisfies all the necessary requirements for this accessor.  (Description copied from base class.)</summary>
        /// <returns> Boolean true if CheckDocumentValidity is successful, throw an exception otherwise.</returns>
        protected override bool CheckDocumentValidity()
		{
			// A false result is turned into an exception here, so callers only ever see true or a
			// throw.
			if (!ReadPDFFieldsFromDoc())
				throw ThrowException("Error in PTPDFAccessor.AttachToDocument, field values could not be retrieved.", unchecked((int) 0x80004005));
            return true;
        }

		/// <summary>Gets the document properties.</summary>
		/// <returns> The name-value pairs of the properties extracted from the document.</returns>
		/// <seealso cref="IPTAccessor.GetFields">
		/// </seealso>
		public override object[][] GetFields()
		{
			const string _method = "PTPDFAccessor.GetFields";
			try
			{
				// Field values exist only after a document has been attached and read.
				if (!m_bAttached)
                    throw ThrowException("PTPDFAccessor is not attached to a document", unchecked((int)0x80044003));
				// Returns the stored array itself, so a caller that changes it also changes this
				// accessor's state.
				return m_arrFieldValues;
			}
			catch (Exception _ex)
			{
				string msg = Global.DescribeFuncForError(_ex, _method);
				logger.Warn(_ex, msg);
				throw XPException.GetInstance(msg, _ex);
			}
		}

		/// <summary>Get the image UUID for the current document.</summary>
		/// <returns> The UUID of the PDF image</returns>
		public override string GetDocumentImageUUID()
		{
			const string _method = "PTPDFAccessor.GetDocumentImageUUID";
			try
			{
				if (!m_bAttached)
                    throw ThrowException("PTPDFAccessor is not attached to a document", unchecked((int)0x80044003));
                return CLSID_PDF_IMAGE;
			}
			catch (Exception _ex)
			{
				string msg = Global.DescribeFuncForError(_ex, _method);
				logger.Warn(_ex, msg);
				throw XPException.GetInstance(msg, _ex);
			}
		}

		/// <summary>Gets a suggested name for the card for this document based on Whichever attribute the DirectoryProvider considers to be the best indicator of the name of the document. This attribute could be, for instance, the contents of the HTML TITLE tag.</summary>
		/// <returns> A suggested card name</returns>
		public override string GetSuggestedCardName()
		{
			const string _method = "PTPDFAccessor.GetSuggestedCardName";
			
			try
			{
				// With no title in the metadata, the name comes from the base class.
				if (null == m_sSuggestedCardName)
				{
					return base.GetSuggestedCardName();
				}
				logger.Debug("Returning suggested card name '{0}' based on extracted document property. ", m_sSuggestedCardName);
				return m_sSuggestedCardName;
			}
			catch (Exception _ex)
			{
				string msg = Global.DescribeFuncForError(_ex, _method);
				logger.Warn(_ex, msg);
				throw XPException.GetInstance(msg, _ex);
			}
		}

		/// <summary>Get the display name from the extended class.</summary>
		/// <returns> String representing the display name</returns>
		/// <seealso cref="IPTAccessor.GetName">
		/// </seealso>
		public override string GetName()
		{
			const string _method = "PTPDFAccessor.GetName";
			try
			{
                return "Adobe PDF Accessor";
			}
			catch (Exception _ex)
			{
				string msg = Global.DescribeFuncForError(_ex, _method);
				logger.Warn(_ex, msg);
				throw XPException.GetInstance(msg, _ex);
			}
		}

		/// <summary>Gets a long description of the accessor from the extended class, suitable for display to end users.</summary>
		/// <returns> A string description</returns>
		public override string GetDescription()
		{
			const string _method = "PTPDFAccessor.GetDescription";
			try
			{
                return "The Adobe PDF Accessor enables Dalrilia to incorporate information stored in files stored in the PDF format.";
			}
			catch (Exception _ex)
			{
				string msg = Global.DescribeFuncForError(_ex, _method);
				logger.Warn(_ex, msg);
				throw XPException.GetInstance(msg, _ex);
			}
		}

		/// <summary>Get the CLSID of this accessor</summary>
		/// <returns> The CLSID of the object</returns>
		public override string GetAccessorCLSID()
		{
			const string _method = "PTPDFAccessor.GetAccessorCLSID";
			try
			{
				return PTPDFACCESSOR_CLSID;
			}
			catch (Exception _ex)
			{
				string msg = Global.DescribeFuncForError(_ex, _method);
				logger.Warn(_ex, msg);
				throw XPException.GetInstance(msg, _ex);
			}
		}

		/// <summary>
		/// Get the common document property fields.
        /// This is an array of Object.  Each item in the array has 2 more parts:
		/// The 0th object will be the string identifier
		/// The 1st object will be a string-format document name
		/// </summary>
		/// <returns> The array of common document properties</returns>
		public override object[][] GetCommonFields()
		{
			const string _method = "PTPDFAccessor.GetCommonFields";
			try
			{
				return PDF_COMMON_FIELDS;
			}
			catch (Exception _ex)
			{
				string msg = Global.DescribeFuncForError(_ex, _method);
				logger.Warn(_ex, msg);
				throw XPException.GetInstance(msg, _ex);
			}
		}

		/// <summary>
		/// Get the UUID of the image to use to represent all document created by this accessor.
		/// </summary>
		/// <returns> The UUID of the image to use to represent all documents created by this accessor.</returns>
		public override string GetImageUUID()
		{
			const string _method = "PTPDFAccessor.GetImageUUID";
			try
			{
				// Returns the accessor CLSID, not CLSID_PDF_IMAGE as GetDocumentImageUUID does.
				return PTPDFACCESSOR_CLSID;
			}
			catch (Exception _ex)
			{
				string msg = Global.DescribeFuncForError(_ex, _method);
				logger.Warn(_ex, msg);
				throw XPException.GetInstance(msg, _ex);
			}
		}

		/// <summary> Get all DTM entries provided or edited by the accessor. This can be the same as GetDefaultDocumentTypeMapEntries().</summary>
        /// <returns>
		/// Array of object[2][] Map of DTM IDs.  The keys of this map are the doc_type IDs.
        /// The values of this map are the DTM entries.
		/// 
		/// Each DTM entry is an array of object[2][].  Each object[2] is:
		/// The 0th object will be the string identifier.
        /// The 1st object will be a string-format document name.
		/// The structure of a DTM entry is defined in PTDocTypeMapHelper.getDocumentTypeMapArgs().
        /// </returns>
		public override object[][] GetSuggestedDocumentTypeMapEntries()
		{
			const string _method = "PTPDFAccessor.GetSuggestedDocumentTypeMapEntries";
			
			try
			{
				return PDF_DTM_ENTRIES;
			}
			catch (Exception _ex)
			{
				string msg = Global.DescribeFuncForError(_ex, _method);
				logger.Warn(_ex, msg);
				throw XPException.GetInstance(msg, _ex);
			}
		}

		/// <summary> Reads all the PDF fields in from the attached document.
        /// 
        /// This function will extract the fields from the document, build the name-value 
        /// pairs for all these fields, allocate the m_arrFieldValues array (2-dimensional array),
        /// and fill in this field array with the name-value pairs extracted from the file.
        /// 
        /// Warning!  PDF standard requires dates to be in form YYYYMMDDHHMMSS.  But, we've seen dates like 
        /// 191970210192323.  This seems to be this "Y2K" bug our Adobe source code.  So, we detect if numbers
        /// before YYYY are like "191"; if so, we insert a "19" before.</summary>
		/// <returns> Boolean true if ReadPDFFieldsFromDoc() is successful, throw an exception otherwise.</returns>
		private bool ReadPDFFieldsFromDoc()
		{
			// Cleared first so a failed extraction leaves no values from an earlier document.
			m_arrFieldValues = null;
			logger.Debug("Extracting properties from file {0}.", m_sFullFileName);
			OpenSearchFileProperty[] propertyList = _extractor.GetProperties();
			if (propertyList == null)
			{
				ThrowException("PropertyExtractor unable to extract document metadata.", unchecked((int) 0x80044301));
			}
			logger.Debug("{0} properties extracted from file.", propertyList.Length);
			// One extra row goes in front for the document format. For example, 9 extracted
			// properties give 10 rows.
			m_arrFieldValues = new object[propertyList.Length + 1][];
			for (int idx = 0; idx < propertyList.Length + 1 ; idx++)
			{
				m_arrFieldValues[idx] = new object[2];
			}
			// Add the Document Format
			logger.Debug("Setting document format type to PDF.");
			m_arrFieldValues[0][0] = "Dalrilia Document Format"; // Fixed key should be Dalrilia Document format
			m_arrFieldValues[0][1] = "Adobe PDF file";
			// The key must be mapped before the value is assigned, because assignPropertyValue
			// chooses date or title handling from the key.
			for (int i = 1; i <= propertyList.Length; i++)
			{
				OpenSearchFileProperty prop = propertyList[i - 1];
				mapPropertyKey(i, prop);
				logger.Debug("Mapped property extractor key '{0}' / '{1}' to property '{2}'.", XPConvert.ToString(prop.propId), prop.propName, m_arrFieldValues[i][0]);
				assignPropertyValue(i, m_arrFieldValues[i][0], prop);
				logger.Debug("Assigned value '{0}' for key '{1}'", m_arrFieldValues[i][1], m_arrFieldValues[i][0] );
			}

			return true;
		}

		/// <summary>
		/// An explicit property name takes priority. Otherwise known numeric ids become the common
		/// field names, and unknown ids become their number as text.
		/// </summary>
		private void mapPropertyKey(int row, OpenSearchFileProperty prop)
		{
			if (null != prop.propName)
				m_arrFieldValues[row][0] = prop.propName;
			else
			{
				switch (prop.propId)
				{
					case 4:
						m_arrFieldValues[row][0] = "Author";
						break;
					case 23:
						m_arrFieldValues[row][0] = "Creation Date";
						break;
					case 6:
						m_arrFieldValues[row][0] = "Title";
						break;
					case 5:
						m_arrFieldValues[row][0] = "Subject";
						break;
					case 2:
						m_arrFieldValues[row][0] = "Keywords";
						break;
					case 58:
						m_arrFieldValues[row][0] = "Version";
						break;
					case 38:
						m_arrFieldValues[row][0] = "Creator";
						break;
					case 40:
						m_arrFieldValues[row][0] = "Producer";
						break;
					case 46:
						m_arrFieldValues[row][0] = "Modified Date";
						break;
					default:
						// An unknown id, for example 99, becomes the key "99".
						m_arrFieldValues[row][0] = XPConvert.ToString(prop.propId);
						break;
				}
			}
		}

		/// <summary>
		/// Null values are stored unchanged. Title also sets the suggested card name. Date keys,
		/// and every other key too, are tried as dates first and kept as the original string if
		/// parsing fails.
		/// </summary>
		private void assignPropertyValue(int iRow, object key, OpenSearchFileProperty prop)
		{
			string skey = XPConvert.ToString(key);
			object value = prop.propValue;
			if (value == null)
			{
				logger.Debug("Got null value for key '{0}'.", skey);
				m_arrFieldValues[iRow][1] = value;
				return;
			}

			if (skey.Equals("Title"))
			{
				logger.Debug("Found title property, setting suggested card name to '{0}'.", prop.propValue);
				// If there are several Title properties, the last one wins.
				m_sSuggestedCardName = prop.propValue;
			}
			else if (skey.Equals("Creation Date") || skey.Equals("Modified Date"))
			{
				logger.Debug("Processing extracted string '{0}' as a date for {1} property.", prop.propValue, skey);
				
				// Creation and modification dates are expected to be PDF date strings.
				value = convertStringToDate(prop.propValue);
				// Ignore if the call gave an invalid date
				if (null == value)
				{
					logger.Warn("Unable to parse date.  Defaulting property value to extracted string {0}.", prop.propValue);
					value = prop.propValue;
				}
			}
			else
			{
				// If the string parses to a date use it, otherwise assume the value is a string
				// This handles the case where the author set a date in the metadata as a string

				value = convertStringToDate(prop.propValue);
				// Any property that happens to parse as a date is stored as a date, not as text.
				if (null == value)
				{
					// Value was not passed as a proper date type
					// ignore if the call gave an invalid date
					value = prop.propValue;
					logger.Debug("Treating extracted string '{0}' as a String property for key '{1}.", prop.propValue, skey);
				}
				else
					logger.Debug("Converted extracted string '{0}' to date '{1}' for key '{2}'.", prop.propValue, value, skey);
			}
			m_arrFieldValues[iRow][1] = value;
		}

		/// <summary>Convert date string to a sensible date.</summary>
		/// <param name="val">PDF standard requires dates to be in form YYYYMMDDHHMMSS.
		/// But, we've seen dates like 191970210192323. This seems to be this "Y2K" bug our
		/// Adobe source code. So, we detect if numbers before YYYY are like "191"; if so,
		/// we insert a "19" before.</param>
		/// <returns>Convert date string value, or null if string cannot be parsed.</returns>
		private XPDateTime convertStringToDate(string val)
		{
			// Anything shorter than 4 characters cannot hold a year, so it is rejected as a date.
			if (val.Length < 4)
				return null;

			string sPDFDate = val;

            logger.Debug("In PTPDFAccessor::convertStringToDate, sPDFDate is '" + sPDFDate + "'");

			// convert the string date into a number-formatted string
			bool bValidLength = true;

			// See pdf reference manual 2nd edition section 4.4.1 info dictionary
			//    Date forat is D:YYYYMMDDHHmmSSOHH'mm'

			sPDFDate = XPStringUtility.Trim(sPDFDate);
			// Strips the optional "D:" prefix that PDF date strings carry.
			if (2 <= sPDFDate.Length && sPDFDate[0] == 'D' && sPDFDate[1] == ':')
			{
				sPDFDate = XPStringUtility.Substring(sPDFDate, 2);
			}

			// Rewrites a year stored as "19" plus a three-digit count from 1900. For example,
			// "19105..." becomes "20" + "05..." = "2005...".
			if (5 <= sPDFDate.Length && XPStringUtility.Substring(sPDFDate, 0, 3).Equals(DATE_Y2K_LEADER) && isDigit(sPDFDate[3]) && isDigit(sPDFDate[4]))
			{
				int iDate = 0;
				iDate = XPConvert.ToInteger(XPStringUtility.Substring(sPDFDate, 0, 3));
				// The substring already equals "191", so only the value 191 reaches this check,
				// and subtracting 171 always gives "20".
				if (191 <= iDate && 291 >= iDate)	// 1900-1999; "191" -- "299"
				{
					iDate -= 171;	// "19" in the beginning.
					string temp = XPConvert.ToString(iDate);
					sPDFDate = temp + XPStringUtility.Substring(sPDFDate, 3);
				}
			}

			int nDigits = 0;
			int len = XPStringUtility.Length(sPDFDate);
			// Counts leading digits, up to the 14 of YYYYMMDDHHmmSS.
			while (nDigits < 14 && nDigits < len)
			{
				if (!isDigit(sPDFDate[nDigits]))
					break;
				nDigits++;
			}
			// Only whole components are accepted: 4 (year), 6, 8, 10, 12 or 14 (through seconds)
			// digits.
			if (4 != nDigits && 6 != nDigits && 8 != nDigits && 10 != nDigits && 12 != nDigits && 14 != nDigits)
			{
				bValidLength = false;
			}

            // A string of 14 characters or fewer must be all digits. For example, "2005x" fails
            // and goes to the general date parser.
            if (14 >= len && nDigits != len)
            {
                // Chomped until end of number-part of the string buffer (pre time-zone symbol)
                // but the # of chomped digits is not excatly 14.
                bValidLength = false;
            }
			

			int iZoneMin = 0;
			int iZoneSec = 0;
			// Characters after the 14 digits are a time zone in the form Z, +HH'mm' or -HH'mm'.
			if (bValidLength && 15 < len)
			{
				// Have to take into account time-zone.
				bool bPositive = true;
				// bNegative is cleared for 'Z' and means "an offset is present". bPositive is
				// cleared for '-' and sets the sign.
				bool bNegative = true;
				char c = sPDFDate[14];
				if (c == 'Z')
				{
					bNegative = false;
				}
				else if (c == '-')
				{
					bPositive = false;
				}
				else if (c == '+')
				{
					;
				}
				else
				{
					bValidLength = false;
				}

				// Allowed total lengths are 18 (sign, HH') or 21 (sign, HH'mm').
				if (bValidLength && !bNegative && 15 != len && 18 != len && 21 != len)
				{
					bValidLength = false;
				}
				else if (bValidLength && bNegative != false && 18 != len && 21 != len)
				{
					bValidLength = false;
				}

                if (bValidLength && 18 <= len)
				{
                    if (!isDigit(sPDFDate[15]) || !isDigit(sPDFDate[16]) || ('\'' != sPDFDate[17]))
                    {
                        bValidLength = false;
                    }

                    if (bValidLength && bNegative)
                    {
                        // Reads the two hour digits of the offset, even though the variable says
                        // minutes.
                        String st = XPStringUtility.Substring(sPDFDate, 15, 17);
                        iZoneMin = XPConvert.ToInteger( st );
                        if (!bPositive)
                        {
                            iZoneMin = -iZoneMin;
                        }
                    }
				}

                if (bValidLength && 21 == len)
				{
                    if (!isDigit(sPDFDate[18]) || ! isDigit(sPDFDate[19]) || ('\'' != sPDFDate[20]))
                    {
                        bValidLength = false;
                    }

                    if (bValidLength && bNegative)
                    {
                        // Reads the two minute digits of the offset, even though the variable says
                        // seconds.
                        String st = XPStringUtility.Substring(sPDFDate, 18, 20);

                        iZoneSec = XPConvert.ToInteger( st );
                        if (!bPositive)
                        {
                            iZoneSec = -iZoneSec;
                        }
                    }
				}
			}

			XPDateTime _ret = null;
			
			if (bValidLength)
			{
				// split up the numbers and instantiate a calendar
				int year = 0;
				// Components missing from a short date stay 0. For example, "2005" passes year
				// 2005, month 0 and day 0 to the calendar.
				if (!(nDigits < 4))
				{
					year = XPConvert.ToInteger(XPStringUtility.Substring(sPDFDate, 0, 4));
				}
				int month = 0;
				if (!(nDigits < 6))
				{
					month = XPConvert.ToInteger(XPStringUtility.Substring(sPDFDate, 4, 6));
				}
				int day = 0;
				if (!(nDigits < 8))
				{
					day = XPConvert.ToInteger(XPStringUtility.Substring(sPDFDate, 6, 8));
				}
				int hour = 0;
				if (!(nDigits < 10))
				{
					hour = XPConvert.ToInteger(XPStringUtility.Substring(sPDFDate, 8, 10));
				}
				int minute = 0;
				if (!(nDigits < 12))
				{
					minute = XPConvert.ToInteger(XPStringUtility.Substring(sPDFDate, 10, 12));
				}
				int seconds = 0;
				if (!(nDigits < 14))
				{
					seconds = XPConvert.ToInteger(XPStringUtility.Substring(sPDFDate, 12, 14));
				}
				XPCalendar c = null;
                logger.Debug("In PTPDFAccessor::convertStringToDate, calling XPCalendar.GetInstance with arguments: " + year + ", " + month + ", " + day + ", " + hour + ", " + minute + ", " + seconds);
                try
                {
                    c = XPCalendar.GetInstance(year, month, day, hour, minute, seconds);
                }
                catch (XPIllegalArgumentException)
                {
                    // A calendar that rejects the components, such as month 13, makes the whole
                    // string "not a date".
                    return null;
                }

				// Zero offsets and 'Z' leave the calendar's default zone unchanged.
				if (iZoneMin != 0 || iZoneSec != 0)
				{
                    // Note that time zone is an offset in ms from GMT
                    long lTZMillis = (iZoneMin * 60 + iZoneSec) * 60 * 1000;
                    // Several zone names can share one offset. The first one is taken, and its
                    // daylight rules come with it.
                    string[] availableTZids = XPTimeZone.GetAvailableTimeZoneNames(lTZMillis);
                    XPTimeZone xpTZ = null;
                    if (availableTZids.Length > 0)
                    {
                        String tzid = availableTZids[0];	// use the first one
						xpTZ = XPTimeZone.GetTimeZone(tzid);
					}
					c.SetTimeZone(xpTZ);
				}

				_ret = c.GetTime();
			}
			else
			{
				// Okay, format isn't obviously a PDF Date
                XPDateFormat dateFormat = XPDateFormat.GetDateInstance(0);
                try
                {
                    _ret = dateFormat.Parse(sPDFDate);
                }
                catch (XPException)
                {
                    return null;
                }
            }
			return _ret;
		}

        /// <summary>
        /// ASCII digits only, not other Unicode digits.
        /// </summary>
        private bool isDigit(char num)
        {
            return (('0' <= num) && (num <= '9'));
        }
	}
}
