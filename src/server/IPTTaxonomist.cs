/*
 * A taxonomist that keeps lists of source and destination folders and its settings, and is
 * initialized with a session. It returns IDs for a single card, and it also collects cards into a
 * bulk profile that is committed in one call.
 */
using System ;
using com.dalrilia.openfoundation.util ;
namespace com.dalrilia.server
{
	public interface IPTTaxonomist : IPTObject
	{
		Object[] GetDestinationFolders();
		void SetDestinationFolders(Object[] Value);
		void AddDestinationFolder(int lFolderID);
		void RemoveDestinationFolder(int lFolderID);
		int GetSettings();
		void SetSettings(int Value);
		Object[] GetSourceFolders();
		void SetSourceFolders(Object[] Value);
		void AddSourceFolder(int lFolderID);
		void RemoveSourceFolder(int lFolderID);
		void Initialize(IPTSession pSession);
		int[] TaxonomizeCard(IPTCard pCard);
		void AddToBulkProfile(IPTCard pCard, string bstrProvCLSID);
		Object[][] CommitBulkProfile(int pm);
		int GetUnclassifiedSubFolderID();
		int GetFilterCount();
		String GetFallBackLocale();
		void SetFallBackLocale(String Value);
	}
}
