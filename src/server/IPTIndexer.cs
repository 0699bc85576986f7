/*
 * Declares the indexing contract. Cards and folders are indexed by ID together with property data,
 * IPTAccessList browse lists and an ancestors value passed as a plain object. Cards and folders
 * are unindexed through an untyped ID list. Admin objects are indexed by class and object ID. A
 * query group loads a filter, matches a card ID against a query ID, and runs profiles from a file
 * path.
 */
using System.Security;

using xp = com.dalrilia.openfoundation.util;
using openfoundation = com.dalrilia.openfoundation.util;
namespace com.dalrilia.server
{
	public interface IPTIndexer
	{
		/// <summary>
		/// Only IndexCard takes a document path, a provider identifier string and a summarize flag;
		/// UpdateCard takes the same card data without them.
		/// </summary>
		void IndexCard(int nCardID, IPTCardPropertyValues pPropertyValues, IPTAccessList pCardBrowseACL, IPTAccessList pFolderBrowseACL, object vsaAncestors, string bstrDocumentPath, string bstrProvCLSID, bool bSummarize);
		void UpdateCard(int nCardID, IPTCardPropertyValues pPropertyValues, IPTAccessList pCardBrowseACL, IPTAccessList pFolderBrowseACL, object vsaAncestors);
		void IndexFolder(int nFolderID, xp.IXPPropertyBag pFolderPropBag, IPTAccessList pBrowseACL, object vsaAncestors);
		void UnindexCards(object vsaObjectIDs);
		void UnindexFolders(object vsaObjectIDs);
		void IndexAdminObject(int nClassID, int nObjectID);
		void RemoveAdminObjects(int ClassID, object vsaObjectIDs);
		object CommitAll(int timeiout);
		object CommitAll();
		object GetSettings(int lSettingID);
		void SetSettings(int lSettingID, object pvValue);
		xp.IXPPropertyBag RetrieveStatus();
		IPTIndexer Clone();
		int LoadQuery(object vSearchFilter);
		object CommitAsProfiled(int profileMode);
		bool Matched(int lCardID, int lQueryID);
		void ClearProfile();
		string SummarizeDocument(string bstrPath);
		string waitForAllIndexRequestsToComplete(int timeout);
		object RunProfile(string bstrFilePath);
		bool RunSingleQueryProfile(string bstrQuery, string bstrFilePath);
	}
}
