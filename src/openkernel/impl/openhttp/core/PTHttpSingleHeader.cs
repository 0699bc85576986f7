/*
 * Holds one HTTP header: its name, its raw value, a table of parsed attributes and a flag for
 * keeping it on redirects. All of these are set in the constructor and are then only read.
 */
namespace com.dalrilia.openkernel.impl.openhttp.core
{
	using com.dalrilia.openfoundation.util;

	public class PTHttpSingleHeader
	{
		internal PTHttpSingleHeader(PTOpenHttpService service, string strName, string strValue, XPHashtable htAttributes, bool bPreserveOnRedirects)
		{
			m_strName = strName;
			m_strValue = strValue;
			// The attribute table is stored as passed, without a copy.
			m_htParsedHeader = htAttributes;
			m_bPreserveOnRedirects = bPreserveOnRedirects;
		}

        internal virtual string Name()
        {
            return m_strName;
        }

        internal virtual string Value()
        {
            return m_strValue;
        }

        internal virtual XPHashtable ParsedAttributes()
        {
            return m_htParsedHeader;
        }

        internal virtual bool PreserveOnRedirects()
        {
            return m_bPreserveOnRedirects;
        }


		private string m_strName;
		private string m_strValue;
		private XPHashtable m_htParsedHeader;
		private bool m_bPreserveOnRedirects;
	}
}
