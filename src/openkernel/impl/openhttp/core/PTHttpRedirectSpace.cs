namespace com.dalrilia.openkernel.impl.openhttp.core
{
	using System;
	using com.dalrilia.openkernel.http;
	using com.dalrilia.openfoundation.util;

	/// <summary>
	/// This class implements a URL space in which we want to redirect all HTTP Requests (including redirects)
	/// There are two types of URLs in a RedirectSpace - Exact URLs and prefix matches.
	/// 
	/// Please note that all exact URL additions will completely ignore the query string as long as the URL protocol://domain:port/path are identical.
	/// So as an optimization, this class will strip away the query string when an URL object is passed in the AddExact() API.
	/// There is no such optimization that takes place for the prefix based URLs.
	/// </summary>

	public class PTHttpRedirectSpace : PTOpenHttpBaseObject, IOKRedirectSpace
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="PTHttpRedirectSpace"/> class.
		/// </summary>
		/// <param name="service">The service.</param>

		public PTHttpRedirectSpace(PTOpenHttpService service) : base(service)
		{
			m_hashExactUrls = new XPHashtable();		//stores the exact URLs in a hash, the hash key and value are same.
			m_arrlistPrefixUrls = new XPArrayList();	//stores the prefix URLs as strings.
		}

		#region IOKRedirectSpace Members

		/// <summary>
		/// Adds an exact URL (excluding the query string) to the redirect space.
		/// </summary>
		/// <param name="url">Url object</param>
		public virtual void AddExact(IOKUrl url)
		{
			// Exact entries are keyed by canonical form, so two URLs that differ only in how the
			// caller spelled them still land on the same key.
			string strCanonicalUrl = url.GetCanonicalForm();
			int nQueryStartPos = XPStringUtility.IndexOf(strCanonicalUrl, '?');

			if (nQueryStartPos > -1)
			{
				//Cut off the query string.
				strCanonicalUrl = XPStringUtility.Substring(strCanonicalUrl, 0, nQueryStartPos);
			}

			// Key and value are the same string, so adding a URL twice just overwrites the entry
			// and never grows the table.
			m_hashExactUrls.PutElement(strCanonicalUrl, strCanonicalUrl);

			Logger.Info("Added exact URL {0} to redirect space.", url);
		}

		public virtual void AddPrefix(IOKUrl urlPrefix)
		{
			string strCanonicalUrl = urlPrefix.GetCanonicalForm();
			// Prefixes keep their query string and are not de-duplicated; adding one twice lists
			// it twice, which costs an extra check but does not change any result.
			m_arrlistPrefixUrls.Add(strCanonicalUrl);

			Logger.Info("Added URL prefix {0} to redirect space.", urlPrefix);
		}

		public virtual bool IsEmpty()
		{
			if (m_hashExactUrls.IsEmpty() && m_arrlistPrefixUrls.IsEmpty())
				return true;

			return false;
		}

		/// <summary>
		/// Matches the specified URL against the redirect space.
		/// </summary>
		/// <param name="url">The URL.</param>
		/// <returns></returns>
		public virtual bool Match(IOKUrl url)
		{
			// An empty space matches nothing rather than everything, so a request given an empty
			// space follows no address.
			if (IsEmpty())
			{
				Logger.Debug("Redirect object is empty. Returning false.");
				return false;
			}

			string strCanonicalUrl = url.GetCanonicalForm();
			// Two forms are kept because exact lookup uses the URL without its query while prefix
			// lookup uses the full canonical URL.
			string strRelaxedCanonicalUrl = strCanonicalUrl;
			int nQueryStartPos = XPStringUtility.IndexOf(strRelaxedCanonicalUrl, '?');

			if (nQueryStartPos > -1)
			{
				//Cut off the query string.
				strRelaxedCanonicalUrl = XPStringUtility.Substring(strRelaxedCanonicalUrl, 0, nQueryStartPos);
			}

			// Exact entries are checked first since a hash lookup is cheaper than scanning the
			// prefix list.
			if (LookupInExactMatches(strRelaxedCanonicalUrl))
			{
				Logger.Debug("{0} matches an exact URL in the redirect space.", url);
				return true;
			}

			// The full URL including its query is passed here, so a prefix that itself contains a
			// '?' can still match.
			if (LookupInPrefixMatches(strCanonicalUrl))
			{
				Logger.Debug("{0} matches an URL prefix in the redirect space.", url);
				return true;
			}

			Logger.Debug("{0} did not match anything in the redirect space.", url);
			return false;
		}

		#endregion

		/// <summary>
		/// Looks up the supplied URL in the exact match data structure.
		/// </summary>
		/// <param name="strCanonicalUrl">The STR canonical URL.</param>
		/// <returns></returns>
		private bool LookupInExactMatches(string strCanonicalUrl)
		{
			if (m_hashExactUrls.GetElement(strCanonicalUrl) != null) return true;
			return false;
		}

		/// <summary>
		/// Looks up the supplied URL in the prefix match url list.
		/// </summary>
		/// <param name="strCanonicalUrl">The str canonical URL.</param>
		/// <returns></returns>
		private bool LookupInPrefixMatches(string strCanonicalUrl)
		{
			// This is a linear scan in insertion order that returns on the first hit, so the cost
			// grows with the number of prefixes.
			IXPEnumerator it = m_arrlistPrefixUrls.GetEnumerator();

			while (it.MoveNext())
			{
				string strUrlPrefix = (string) it.GetCurrent();

				if (XPStringUtility.StartsWith(strCanonicalUrl, strUrlPrefix))
				{
					return true;
				}

				Logger.Debug("[{0}] did not match prefix [{1}], moving to the next entry.",
					strUrlPrefix, strCanonicalUrl);
			}

			return false;
		}

		/// <summary>
		/// Returns a human readable string representation of this object.
		/// </summary>
		/// <returns></returns>
		public virtual string ToString()
		{
			XPStringBuilder xpsb = new XPStringBuilder();
			IXPEnumerator it = m_arrlistPrefixUrls.GetEnumerator();
			xpsb.Append("Prefixes [\r\n");

			while(it.MoveNext())
			{
				string strUrlPrefix = (string)it.GetCurrent();
				xpsb.Append(strUrlPrefix);
				xpsb.Append("\r\n");
			}

			xpsb.Append("]\r\n");
			// This cast relies on the hashtable enumerator also implementing the dictionary
			// enumerator interface.
			IXPDictionaryEnumerator dictEnumExact = (IXPDictionaryEnumerator) m_hashExactUrls.GetEnumerator();
			xpsb.Append("Exact matches [\r\n");

			while (dictEnumExact.MoveNext())
			{
				IXPDictionaryEntry dictEntry = dictEnumExact.GetCurrentDictionaryEntry();
				// Only keys are printed, because each value repeats its key.
				xpsb.Append((string)dictEntry.GetKey());
				xpsb.Append("\r\n");
			}
			
			xpsb.Append("]\r\n");
			return xpsb.ToString();
		}

		internal XPHashtable m_hashExactUrls;
		internal XPArrayList m_arrlistPrefixUrls;
	}
}
