/*
 * Declares a card with property values, data source and crawler IDs, document location, URL, type
 * and signature, an index file, settings keyed by an int ID, content language, crawler tag and
 * user-assigned metadata. Refresh takes summarize and force flags.
 */
using System;

namespace com.dalrilia.server
{
	
	public interface IPTCard : IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
	{
		IPTCardPropertyValues GetPropertyValues();
		
		int GetDataSourceID();
		
		void  SetDataSourceID(int Value);
		
		int GetCrawlerID();
		
		void  SetCrawlerID(int Value);
		
		com.dalrilia.openfoundation.util.IXPPropertyBag GetDocumentLocation();
		
		/// <summary>
		/// Document location is set from a string or a property bag and is always read back as a
		/// property bag.
		/// </summary>
		void  SetDocumentLocation(System.String Value);
		
		void  SetDocumentLocation(com.dalrilia.openfoundation.util.IXPPropertyBag Value);
		
		System.String GetDocumentURL();
		
		void  SetDocumentURL(System.String Value);
		
		int GetDocumentTypeID();
		
		void  SetDocumentTypeID(int Value);
		
		void  Refresh(bool bSummarize, bool bForceRefresh);
		
		System.String GetDocumentSignature();
		
		void  SetDocumentSignature(System.String Value);
		
		IPTTempfile GetIndexFile();
		
		/// <summary>
		/// Each setting ID can be read as an int, a string, a one-dimensional object array or an
		/// object. The caller picks the getter that matches the setting's stored type.
		/// </summary>
		int GetCardSettingsAsInt(int lSettingID);
		
		System.String GetCardSettingsAsString(int lSettingID);
		
		System.Object[] GetCardSettingsAsObject1DArray(int lSettingID);
		
		System.Object GetCardSettingsAsObject(int lSettingID);
		
		/// <summary>
		/// In the SetCardSettings overloads the first int, named Value, is the setting ID and
		/// pvValue carries the value as an int, a string or an int array.
		/// </summary>
		void  SetCardSettings(int Value, int pvValue);
		
		void  SetCardSettings(int Value, System.String pvValue);
		
		void  SetCardSettings(int Value, int[] pvValue);
		
		System.String GetContentLanguage();
		
		void  SetContentLanguage(System.String Value);
		
		System.String GetCrawlerTag();
		
		void  SetCrawlerTag(System.String Value);
		
		/// <summary>
		/// These two members use lower-case get and set, unlike the rest of the interface, so
		/// callers must match that casing.
		/// </summary>
		com.dalrilia.openfoundation.util.XPHashtable getUserAssignedMetadata();
		
		void  setUserAssignedMetadata(com.dalrilia.openfoundation.util.XPHashtable value);
	}
}
