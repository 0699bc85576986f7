namespace com.dalrilia.server.impl.webservice {

	/// <summary>
	/// XUIContentWrapper represent a type of content chunk.  For XUI,
	/// we need to know what type of content to indicat whether it is
	/// a piece that must go through transformation.
	/// </summary>
	internal class XUIContentWrapper {

		/// <summary>
		/// A markup chunk still needs the transformer passes before display.
		/// </summary>
		internal const int CONTENT_TYPE_MARKUP = 0;

		/// <summary>
		/// An SCI chunk is already transformed and is inserted as is.
		/// </summary>
		internal const int CONTENT_TYPE_SCI = 1;

		internal string m_sContent = null;

		/// <summary>
		/// The value -1 matches neither type, so a chunk left unset is dropped by
		/// GetMarkupFragment.
		/// </summary>
		internal int m_nContentType = -1;

		/// <summary>
		/// Default Constructor
		/// </summary>
		private XUIContentWrapper() {
		}

		/// <summary>
		/// Constructs an XUIContentWrapper with just standard markup
		/// </summary>
		/// <param name="sContent"> </param>
		internal XUIContentWrapper(string sContent, int nContentType) {
			m_sContent = sContent;
			m_nContentType = nContentType;
		}

		/// <summary>
		/// Extracts a piece of content from the underlying storage
		/// </summary>
		/// <returns> String </returns>
		internal virtual string GetContent() {
			return m_sContent;
		}

		/// <summary>
		/// Extracts the content type (e.g., markup, SCI) from the
		/// underlying storage.
		/// </summary>
		/// <returns> int the content tyep </returns>
		internal virtual int GetContentType() {
			return m_nContentType;
		}
	}
}
