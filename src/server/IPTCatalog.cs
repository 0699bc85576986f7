/*
 * Declares the catalog of folders and cards. It covers the root and unclassified folders, opening
 * folders and cards by ID or path, the approval workflow, creating, copying, moving and deleting
 * folders and cards, card ranks within folders, paged card queries, statistics, status reports and
 * name-to-ID lookups. Many operations come as overload pairs in which an ID argument is a single
 * int or an int array and the ordering argument is an int or an object.
 */
using System;

namespace com.dalrilia.server
{
	using IXPPropertyBag = com.dalrilia.openfoundation.util.IXPPropertyBag;
	
	public interface IPTCatalog : IPTUnknown
	{
		IPTFolder GetRootFolder();
		
		IPTFolder GetUnclassifiedCardsFolder();
		
		IPTCatalogStatistics GetStatistics();
		
		/// <summary>
		/// Catalog settings are keyed by an int. SetSettings takes the ID first and the value as an
		/// object, and GetSettings returns an object that the caller must cast.
		/// </summary>
		void  SetSettings(int Value, System.Object pvValue);
		
		System.Object GetSettings(int lSettings);
		
		/// <summary>
		/// bLockOnOpen is taken by OpenFolder, OpenFolderByPath and OpenCard alike, and each opens
		/// one item.
		/// </summary>
		IPTFolder OpenFolder(int lFolderID, bool bLockOnOpen);
		
		IPTFolder OpenFolderByPath(System.String bstrFolderPath, bool bLockOnOpen);
		
		IPTCard OpenCard(int lCardID, bool bLockOnOpen);
		
		/// <summary>
		/// The Count methods return a plain int. The matching Query methods return an
		/// IPTQueryResult shaped by a property ID mask, an order-by, skip and max row counts and a
		/// jagged filter array.
		/// </summary>
		int QueryUnapprovedCardsCountGlobal(bool bShowAll);
		
		int QueryUnapprovedCardsCountByBranch(int lFolderID, bool bShowAll);
		
		IPTQueryResult QueryUnapprovedCardsByBranch(int lFolderID, bool bShowAll, int lPropIDMask, int vOrderBy, int lSkipRows, int lMaxRows, System.Object[][] vQueryFilter);
		
		IPTQueryResult QueryUnapprovedCardsByBranch(int lFolderID, bool bShowAll, int lPropIDMask, System.Object vOrderBy, int lSkipRows, int lMaxRows, System.Object[][] vQueryFilter);
		
		/// <summary>
		/// Unapproved cards can be counted or queried relative to any object named by class ID and
		/// object ID, not only a folder branch.
		/// </summary>
		int QueryUnapprovedCardsCount(int nQueryByClassID, int lQueryByObjectID, bool bShowAll);
		
		IPTQueryResult QueryUnapprovedCards(int nQueryByClassID, int lQueryByObjectID, bool bShowAll, int lPropIDMask, int vOrderBy, int lSkipRows, int lMaxRows, System.Object[][] vQueryFilter);
		
		IPTQueryResult QueryUnapprovedCards(int nQueryByClassID, int lQueryByObjectID, bool bShowAll, int lPropIDMask, System.Object vOrderBy, int lSkipRows, int lMaxRows, System.Object[][] vQueryFilter);
		
		/// <summary>
		/// Pairs like this let a caller pass one ID as an int, or several as an int array, without
		/// wrapping a single ID in an array.
		/// </summary>
		IPTQueryResult QueryCardPaths(int vsaCardIDs, bool bShowUnapproved, bool bShowAllUnapproved);
		
		IPTQueryResult QueryCardPaths(int[] vsaCardIDs, bool bShowUnapproved, bool bShowAllUnapproved);
		
		IPTQueryResult QueryFolderPaths(int vsaFolderIDs);
		
		IPTQueryResult QueryFolderPaths(int[] vsaFolderIDs);
		
		bool QueryCardIsVisible(int nCardID);
		
		int QueryCardAccess(int nCardID);
		
		void  ApproveCardWhereUnapproved(int lCardID);
		
		void  DiscardCardWhereUnapproved(int lCardID);
		
		/// <summary>
		/// Both approval setters return an object array. Their third argument is typed object, so
		/// it can carry a single value or an array.
		/// </summary>
		System.Object[] SetApprovalStateByCard(int lCardID, int nApprovalState, System.Object vsaFoldersToSetIn);
		
		System.Object[] SetApprovalStateByFolder(int lFolderID, int nApprovalState, System.Object vsaCards);
		
		IPTFolder CreateFolder(int lParentFolderID);
		
		void  MoveFolder(int lFolderID, int lTargetFolderID);
		
		/// <summary>
		/// bRecursive and bCopyCards are independent flags, so all four combinations of subfolder
		/// and card copying can be requested.
		/// </summary>
		void  CopyFolder(int lFolderID, int lTargetFolderID, bool bRecursive, bool bCopyCards);
		
		void  DeleteFolder(int lFolderID, bool bRecursive);
		
		IPTCard CreateCard();
		
		/// <summary>
		/// The add, move, remove and delete operations return an object array rather than void.
		/// Those that add take a requested approval state and a flag limiting the add to that
		/// state.
		/// </summary>
		System.Object[] AddMultipleCardsToFolder(int[] vsaCardIDs, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] AddMultipleCardsToFolder(int vsaCardIDs, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] AddCardToMultipleFolders(int lCardID, int[] vsaTargetFolderIDs, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] AddCardToMultipleFolders(int lCardID, int vsaTargetFolderIDs, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] MoveCards(int lFromFolderID, int[] vsaCardIDs, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] MoveCards(int lFromFolderID, int vsaCardIDs, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] RemoveCards(int lFromFolderID, int[] vsaCardIDs);
		
		System.Object[] RemoveCards(int lFromFolderID, int vsaCardIDs);
		
		System.Object[] DeleteCards(int[] vsaCardIDs);
		
		System.Object[] DeleteCards(int vsaCardIDs);
		
		/// <summary>
		/// These four overloads cover every mix of int and int array for card IDs and ranks.
		/// </summary>
		System.Object[] AddMultipleCardsToFolderWithRank(int[] vsaCardIDs, int[] vsaRankForEachCard, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] AddMultipleCardsToFolderWithRank(int vsaCardIDs, int vsaRankForEachCard, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] AddMultipleCardsToFolderWithRank(int vsaCardIDs, int[] vsaRankForEachCard, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] AddMultipleCardsToFolderWithRank(int[] vsaCardIDs, int vsaRankForEachCard, int lTargetFolderID, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		/// <summary>
		/// The same four-way mix is offered for target folder IDs and ranks when one card goes to
		/// several folders.
		/// </summary>
		System.Object[] AddCardToMultipleFoldersWithRank(int lCardID, int[] vsaTargetFolderIDs, int[] vsaRankInEachFolder, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] AddCardToMultipleFoldersWithRank(int lCardID, int vsaTargetFolderIDs, int vsaRankInEachFolder, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] AddCardToMultipleFoldersWithRank(int lCardID, int vsaTargetFolderIDs, int[] vsaRankInEachFolder, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		System.Object[] AddCardToMultipleFoldersWithRank(int lCardID, int[] vsaTargetFolderIDs, int vsaRankInEachFolder, int lRequestedApprovalState, bool bAddOnlyAtSpecifiedApprovalState);
		
		/// <summary>
		/// Rank is addressed by card and folder together, so one card can have a different rank in
		/// each folder. ClearRankFromAllCardsInFolder works on a whole folder at once.
		/// </summary>
		int GetCardRank(int lCardID, int lFolderID);
		
		void  SetCardRank(int lCardID, int lFolderID, int lRank);
		
		void  ClearRankFromAllCardsInFolder(int lFolderID);
		
		/// <summary>
		/// Cards are selected relative to the object given by nQueryByClassID and lQueryByObjectID.
		/// The two bools for unapproved cards match those of QueryCardPaths.
		/// </summary>
		IPTQueryResult QueryCards(int nQueryByClassID, int lQueryByObjectID, bool bShowUnapproved, bool bShowAllUnapproved, int lPropIDMask, int vOrderBy, int lSkipRows, int lMaxRows, System.Object[][] vQueryFilter);
		
		IPTQueryResult QueryCards(int nQueryByClassID, int lQueryByObjectID, bool bShowUnapproved, bool bShowAllUnapproved, int lPropIDMask, System.Object vOrderBy, int lSkipRows, int lMaxRows, System.Object[][] vQueryFilter);
		
		IPTQueryResult QueryFoldersByFilter(int nFilterID);
		
		IPTQueryResult QueryParentFolderIDs(int nFolderID);
		
		IXPPropertyBag GetSearchServerStatus();
		
		IXPPropertyBag GenerateCardStatusReport();
		
		IPTQueryResult GetOrderByProperties();
		
		bool IsCatalogObjectAccessible(int lClassID, int lObjectID, int lMinAccessLevel);
		
		IPTQueryResult GetCardSubmitDataSources(int lCardSubmitType);
		
		/// <summary>
		/// A name lookup returns an int array, so one name can match several IDs or none. The
		/// reverse lookup returns a single string, and the flush method takes no arguments, so it
		/// acts on the whole lookup rather than one object.
		/// </summary>
		int[] LookupObjectIdFromName(System.String objectName, int nClassId);
		
		System.String LookupNameFromObjectId(int nObjectId, int nClassId);
		
		void  FlushNameFromObjectIdLookupCache();
	}
}
