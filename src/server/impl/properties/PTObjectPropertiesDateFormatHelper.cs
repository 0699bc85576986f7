/*
 * Builds date formatters from a small set of integer type codes. CreateDateFormat turns each code
 * into a library date-time formatter. It either replaces that formatter's pattern with a fixed
 * month/day/year layout or, for the long type, keeps the library's own layout. Any other code
 * throws.
 */
namespace com.dalrilia.server.impl.properties
{
    using com.dalrilia.openfoundation.util;

    public class PTObjectPropertiesDateFormatHelper
    {
        /// <summary>
        /// Type codes accepted by CreateDateFormat; each value equals one of its case labels.
        /// </summary>
        public const int CUSTOM_DATE_FORMAT = 1;
        public const int CUSTOM_DATE_FORMAT_2 = 2;
        public const int LONG_DATE_FORMAT = 3;
        public const int CUSTOM_DATE_ONLY_FORMAT = 4;
        public const int CUSTOM_DATE_ONLY_FORMAT_2 = 5;
        /// <summary>
        /// The same pattern strings that CreateDateFormat applies as literals for codes 1, 2, 4 and
        /// 5, in that order.
        /// </summary>
        private const string g_formatPatternEODDate = "MM/dd/yyyy hh:mm:ss a";
        private const string g_formatPatternEODDate2 = "M/d/yyyy h:m:s a";
        private const string g_formatPatternEODDateOnly = "MM/dd/yyyy";
        private const string g_formatPatternEODDateOnly2 = "M/d/yyyy";

        /// <summary>
        /// Codes 1 and 4 zero-pad month and day, while 2 and 5 use unpadded fields, so month seven
        /// prints as 07 under code 1 and as 7 under code 2. Codes 4 and 5 drop the time part, and
        /// code 3 applies no pattern at all.
        /// </summary>
        public static XPDateFormat CreateDateFormat(int _nFormatType)
        {
            XPDateFormat format;
            switch (_nFormatType)
            {
                case 1:
                    format = XPDateFormat.GetDateTimeInstance(3, 3);
                    format.ApplyPattern("MM/dd/yyyy hh:mm:ss a");
                    break;

                case 2:
                    format = XPDateFormat.GetDateTimeInstance(3, 3);
                    format.ApplyPattern("M/d/yyyy h:m:s a");
                    break;

                case 3:
                    format = XPDateFormat.GetDateTimeInstance(1, 1);
                    break;

                case 4:
                    format = XPDateFormat.GetDateTimeInstance(3, 3);
                    format.ApplyPattern("MM/dd/yyyy");
                    break;

                case 5:
                    format = XPDateFormat.GetDateTimeInstance(3, 3);
                    format.ApplyPattern("M/d/yyyy");
                    break;

                default:
                    throw new XPException("Attempted to create unknown date format " + _nFormatType);
            }
            return format;
        }
    }
}
