/*
 * Edits best bets over a displayed, searchable, paged list. Adds, updates and deletes are tracked
 * with counts and per-item flags, then committed by ApplyChanges or dropped by CancelChanges. The
 * display is driven by a search string, a start count, a result count and a show-all switch, and
 * RefreshDisplayList rebuilds it.
 */
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.search.admin
{
    public interface IPTSearchBestBetMaintenance : IPTUnknown
    {
        bool CanAddBestBet(string oldTrigger, string newTrigger, bool bIsNewlyAdded);
        void DeleteFromDisplayedList(int[] ids);
        void DeleteByTriggerString(string[] triggers);
        void DeleteAll();
        void AddBestBet(string strTrigger, string strSetupString, IXPList arrTargets);
        void UpdateBestBet(string strOldTrigger, bool bIsFromDB, string strTrigger, string strSetupString, IXPList arrTargets);
        void ApplyChanges();
        void CancelChanges();
        void RefreshDisplayList();
        int GetAddedCount();
        int GetDeletedCount();
        int GetDisplayedCount();
        int GetTotalCount();
        bool GetShowingAll();
        /// <summary>
        /// Displayed items are addressed by index i into the current display list, unlike
        /// HasBestBetBeenDeleted, which takes a trigger.
        /// </summary>
        string GetDisplayedItemSetupString(int i);
        string GetDisplayedItemTrigger(int i);
        IXPList GetDisplayedItemTargets(int i);
        bool HasDisplayedItemBeenDeleted(int i);
        bool HasDisplayedItemBeenNewlyAdded(int i);
        bool HasBestBetBeenDeleted(string trigger);
        void SetSearchString(string strSearch);
        void SetStartCount(int nStartCount);
        void SetNumResultsAskedFor(int nResults);
        void SetShowingAll(bool bShowAllBBs);
        IXPList FindTriggersContainingTarget(string id, string type);
        IXPList FindTriggersWithFirstTarget(string id, string type);
        IPTSResult FindFirstTargetForTrigger(string trigger, IPTSField[] arrFieldsToReturn);
    }
}
