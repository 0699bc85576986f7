using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.http;
using com.dalrilia.openkernel.impl.openhttp.core;
using com.dalrilia.openkernel.impl.openhttp.util;

namespace com.dalrilia.openkernel.impl.openhttp.processors
{
	/// <summary>
	/// Sends settings collections (preferences) as request headers and takes back the settings
	/// the response changes. Each collection goes out as one header named after the collection,
	/// "name=value,name=value"; the response updates a collection through the collection's
	/// mutator header and its own header. The CRC of all the settings sent is attached to the
	/// request as RequestCSPPreferencesCRC, so the cache keeps responses for different settings
	/// apart.
	/// </summary>
	public class PTPreferencesProcessor : PTBaseProcessor
	{
		private XPHashtable m_htCollections = new XPHashtable();
		private XPArrayList m_listCollectionNames = new XPArrayList();

		public PTPreferencesProcessor(PTOpenHttpService service) : base(service)
		{
		}

		public override string GetName()
		{
			return "PTPreferencesProcessor";
		}

		/// <summary>
		/// Adds a collection, or replaces the one of the same name.
		/// </summary>
		public virtual void AddSettingsCollection(string strCollectionName, string strMutatorHeaderName, IXPDictionary dictNameValuePairs)
		{
			if (null == m_htCollections.GetElement(strCollectionName))
			{
				m_listCollectionNames.Add(strCollectionName);
			}
			m_htCollections.PutElement(strCollectionName, new PTSettingsCollection(GetParentService(), strCollectionName, strMutatorHeaderName, dictNameValuePairs));
		}

		/// <summary>
		/// The settings of the collection the response changed, or null when it changed none.
		/// </summary>
		public virtual IXPDictionary GetUpdatedNameValuePairs(string strCollectionName)
		{
			PTSettingsCollection collection = (PTSettingsCollection)m_htCollections.GetElement(strCollectionName);
			if (null == collection)
			{
				return null;
			}
			return collection.GetUpdatedNameValuePairs();
		}

		public override bool OnRequestSubmitted(PTRequest req)
		{
			if (m_listCollectionNames.GetSize() == 0 || req.IsSettingUpTunnel())
			{
				return true;
			}
			XPStringBuilder sbAllSettings = new XPStringBuilder();
			for (int i = 0; i < m_listCollectionNames.GetSize(); i++)
			{
				string strName = (string)m_listCollectionNames.GetElement(i);
				PTSettingsCollection collection = (PTSettingsCollection)m_htCollections.GetElement(strName);
				string strValue = collection.GetHeaderValueRepresentation();
				sbAllSettings.Append(strName);
				sbAllSettings.Append(":");
				sbAllSettings.Append(strValue);
				sbAllSettings.Append("\n");
				if (strValue.Length > 0)
				{
					req.GetRequestHeaders().RemoveHeader(strName);
					req.GetRequestHeaders().SetHeader(strName, strValue);
				}
			}
			string strCRC = XPConvert.ToString(XPCRC.GenerateCRC32(sbAllSettings.ToString()));
			Logger.Debug("OnRequestSubmitted() - settings CRC for URL [{0}] is [{1}].", req.GetRequestURL(), strCRC);
			req.SetAttachment(PTRequest.REQUEST_CSP_PREFERENCES_CRC, strCRC);
			return true;
		}

		public override bool OnResponseHeadersReceived(PTRequest req, IOKHttpHeaders responseHeaders)
		{
			for (int i = 0; i < m_listCollectionNames.GetSize(); i++)
			{
				PTSettingsCollection collection = (PTSettingsCollection)m_htCollections.GetElement(m_listCollectionNames.GetElement(i));
				int nUpdated = collection.UpdateNameValuePairs(responseHeaders);
				if (nUpdated > 0)
				{
					Logger.Debug("OnResponseHeadersReceived() - {0} settings of [{1}] updated.", (long)nUpdated, collection.GetCollectionName());
				}
			}
			return true;
		}
	}
}
