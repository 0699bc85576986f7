namespace com.dalrilia.server.impl.search
{
	using System;
	using OpenFoundation_Util = com.dalrilia.openfoundation.util;
	using OpenKernelSearch = com.dalrilia.openkernel.search;
	using PTAdmin = com.dalrilia.server.impl.admin;
	using OpenAPI_Util = com.dalrilia.server.impl.core;
	using OpenServerAPI = com.dalrilia.server.search;
	using OpenKernel_DB = com.dalrilia.openkernel.db;
	using OpenKernel_Log = com.dalrilia.openkernel.log;
	using OpenLog_API = com.dalrilia.openlog;
	using PTSrchAdmin = com.dalrilia.server.search.admin;
	using OpenServer_ApplicationFields = com.dalrilia.server.search.ptapps;

	public class BestBetMaintenance : OpenAPI_Util.PTBase, PTSrchAdmin.IPTSearchBestBetMaintenance
	{
		/// <summary>
		/// Static, so every instance and the static helpers further down log through the same
		/// logger.
		/// </summary>
		private static readonly OpenLog_API.OpenLogger logger = OpenLog_API.OpenLogService.GetLogger(OpenAPI_Util.PortalLogComponents.Search, typeof(BestBetMaintenance));

		/// <summary>
		/// Values of the cached admin check in m_nIsAdminUserFlag; the field starts at 0, which
		/// equals UNKNOWN_USER_TYPE, so the first check always probes.
		/// </summary>
		private const int UNKNOWN_USER_TYPE = 0;
		private const int ADMIN_USER_TYPE = 1;
		private const int NON_ADMIN_USER_TYPE = 2;

		/// <summary>
		/// Namespace sent with every best-bet mapping document and mapping lookup on the search
		/// server.
		/// </summary>
		public static string BEST_BET_NAMESPACE = "english";
		public static string BEST_BET_MAPPING_TYPE = "bestbet";
		/// <summary>
		/// Selectors for _GetSearchServerConnection: the query server may fall back to a failover
		/// host, the index server has no fallback.
		/// </summary>
		public static int USE_QUERY_SERVER = 0;
		public static int USE_INDEX_SERVER = 1;

		/// <summary>
		/// Used to build every search request; if null, _GetSearchServerConnection throws before
		/// any request is made.
		/// </summary>
		private OpenKernelSearch.ISearchService _search;
		private OpenAPI_Util.InternalSession m_session;
		/// <summary>
		/// One-based position of the first item on the page; _GetAddedBestBets subtracts 1 to get
		/// the number of items to skip, so start 11 skips 10.
		/// </summary>
		private int m_nBBStartCount = 1;
		/// <summary>
		/// Page size; the constructor sets it to 10 and DeleteAll temporarily raises it to the
		/// total count.
		/// </summary>
		private int m_nNumBBsAskedFor;
		/// <summary>
		/// Stays -1 until the first RefreshDisplayList, then holds the matching database count plus
		/// the matching staged additions.
		/// </summary>
		private int m_nTotalNumBBs = -1;
		/// <summary>
		/// Normalized filter from _ProcessSearchString; only used while m_bNoSearchRestriction is
		/// false.
		/// </summary>
		private string m_searchString;
		/// <summary>
		/// True means list everything; SetSearchString sets it back to true on a blank filter but
		/// never to false, so SetShowingAll(false) is needed for a filter to apply.
		/// </summary>
		private bool m_bNoSearchRestriction = true;
		/// <summary>
		/// Set as a side effect of _ProcessSearchString when the filter ends in a wildcard, and
		/// read by RefreshDisplayList to choose the prefix queries.
		/// </summary>
		private bool m_bStartsWithSearch = false;
		/// <summary>
		/// Current page of BestBet objects; the index arguments of the GetDisplayedItem methods and
		/// DeleteFromDisplayedList are positions in this list, which RefreshDisplayList rebuilds.
		/// </summary>
		private OpenFoundation_Util.XPArrayList m_arrListBestBetsDisplayed;
		/// <summary>
		/// Staged deletions of database triggers, keyed by trigger with the trigger itself as
		/// value; an edited database trigger sits both here and in m_hashAddedBestBets.
		/// </summary>
		private OpenFoundation_Util.XPHashtable m_hashDeletedBestBets;
		/// <summary>
		/// Staged additions keyed by trigger, each value a BestBet holding the new setup text and
		/// targets; edits of existing triggers are staged here too.
		/// </summary>
		private OpenFoundation_Util.XPHashtable m_hashAddedBestBets;
		private int m_nIsAdminUserFlag;

		/// <summary>
		/// One trigger with its setup text and ordered targets; isFromDB separates database rows
		/// from staged additions, and isDeleted marks a database row that is shown but staged for
		/// deletion.
		/// </summary>
		private class BestBet
		{
			internal string query;
			internal string setupQuery;
			internal OpenFoundation_Util.IXPList arrListTargets;
			/// <summary>
			/// Set to the row's position in the database result for fetched items and to 0 for
			/// staged ones.
			/// </summary>
			internal int key;
			internal bool isFromDB;
			internal bool isDeleted;
			/// <summary>
			/// isDeleted is set explicitly; isFromDB and key keep their defaults of false and 0
			/// until the creator fills them in.
			/// </summary>
			public BestBet()
			{
				isDeleted = false;
			}
		}

		/// <summary>
		/// Does not check admin rights or touch the database; the list stays empty and the total
		/// stays -1 until RefreshDisplayList runs.
		/// </summary>
		public BestBetMaintenance(OpenAPI_Util.InternalSession session, OpenKernelSearch.ISearchService searchService) : base()
		{
			m_session = session;
			_search = searchService;
			m_arrListBestBetsDisplayed = new OpenFoundation_Util.XPArrayList();
			m_hashDeletedBestBets = new OpenFoundation_Util.XPHashtable();
			m_hashAddedBestBets = new OpenFoundation_Util.XPHashtable();
			m_nNumBBsAskedFor = 10;
		}

		/// <summary>
		/// Size of the current page, not the total; valid indexes for the GetDisplayedItem methods
		/// run from 0 to this value minus 1.
		/// </summary>
		public virtual int GetDisplayedCount()
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs;
			try
			{
				return m_arrListBestBetsDisplayed.GetSize();
			}
                catch (Exception origException_4)
                {
                    // Every public method follows this pattern: log a warning with the method name
                    // and arguments, then rethrow as an XPException wrapping the original, so
                    // callers see one exception type.
                    origException = origException_4;

                    strParamErrs = new Object[] { "BestBetMaintenance.GetDisplayedCount" };
                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
			    BestBetMaintenance.logger.Warn(origException_4, strErrMsg);
			    throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_4);
			}
		}

		/// <summary>
		/// Returns -1 before the first refresh; DeleteAll relies on a refresh having set it.
		/// </summary>
		public virtual int GetTotalCount()
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs;
			try
			{
				return m_nTotalNumBBs;
			}
                catch (Exception origException_5)
                {
                    origException = origException_5;

                    strParamErrs = new Object[] { "BestBetMaintenance.GetTotalCount" };
                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
			    BestBetMaintenance.logger.Warn(origException_5, strErrMsg);
			    throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_5);
			}
		}

		/// <summary>
		/// Counts staged deletions, including database triggers that were edited and so also appear
		/// among the additions.
		/// </summary>
		public virtual int GetDeletedCount()
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs;
			try
			{
				return m_hashDeletedBestBets.GetSize();
			}
                catch (Exception origException_6)
                {
                    origException = origException_6;

                    strParamErrs = new Object[] { "BestBetMaintenance.GetDeletedCount" };
                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
			    BestBetMaintenance.logger.Warn(origException_6, strErrMsg);
			    throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_6);
			}
		}

		/// <summary>
		/// Counts staged additions, which include edited versions of database triggers as well as
		/// brand new ones.
		/// </summary>
		public virtual int GetAddedCount()
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs;
			try
			{
				return m_hashAddedBestBets.GetSize();
			}
                catch (Exception origException_7)
                {
                    origException = origException_7;

                    strParamErrs = new Object[] { "BestBetMaintenance.GetAddedCount" };
                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
			    BestBetMaintenance.logger.Warn(origException_7, strErrMsg);
			    throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_7);
			}
		}

		/// <summary>
		/// The index is zero-based into the current page; an index out of range surfaces as a
		/// wrapped exception from the list.
		/// </summary>
		public virtual String GetDisplayedItemTrigger(int i)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.GetDisplayedItemTrigger", "i", i};
			try
			{
				BestBet item = (BestBet)m_arrListBestBetsDisplayed.GetElement(i);
				return item.query;
			}
                catch (Exception origException_8)
                {
                    origException = origException_8;

                    strParamErrs = new Object[]{"BestBetMaintenance.GetDisplayedItemTrigger", "i", i};
                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				BestBetMaintenance.logger.Warn(origException_8, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_8);
			}
		}

		public virtual String GetDisplayedItemSetupString(int i)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.GetDisplayedItemSetupString", "i", i};
			try
			{
				BestBet item = (BestBet)m_arrListBestBetsDisplayed.GetElement(i);
				return item.setupQuery;
			}
                catch (Exception origException_9)
                {
                    origException = origException_9;

                    strParamErrs = new Object[]{"BestBetMaintenance.GetDisplayedItemSetupString", "i", i};
                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				BestBetMaintenance.logger.Warn(origException_9, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_9);
			}
		}

		/// <summary>
		/// Returns the list object held by the BestBet itself, so changes made by the caller alter
		/// the staged or fetched entry in place.
		/// </summary>
		public virtual OpenFoundation_Util.IXPList GetDisplayedItemTargets(int i)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.GetDisplayedItemTargets", "i", i};
			try
			{
				BestBet item = (BestBet)m_arrListBestBetsDisplayed.GetElement(i);
				return item.arrListTargets;
			}
                catch (Exception origException_10)
                {
                    origException = origException_10;

                    strParamErrs = new Object[]{"BestBetMaintenance.GetDisplayedItemTargets", "i", i};
                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				BestBetMaintenance.logger.Warn(origException_10, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_10);
			}
		}

		/// <summary>
		/// True when the fetch found the trigger among staged deletions, or when the target check
		/// found that none of its targets still exist on the index server.
		/// </summary>
		public virtual bool HasDisplayedItemBeenDeleted(int i)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.HasDisplayedItemBeenDeleted", "i", i};
			try
			{
				BestBet item = (BestBet)m_arrListBestBetsDisplayed.GetElement(i);
				return item.isDeleted;
			}
                catch (Exception origException_11)
                {
                    origException = origException_11;

                    strParamErrs = new Object[]{"BestBetMaintenance.HasDisplayedItemBeenDeleted", "i", i};
                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				BestBetMaintenance.logger.Warn(origException_11, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_11);
			}
		}

		/// <summary>
		/// Staged additions, including edited database triggers, report true because UpdateBestBet
		/// always creates them with isFromDB false.
		/// </summary>
		public virtual bool HasDisplayedItemBeenNewlyAdded(int i)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.HasDisplayedItemBeenNewlyAdded", "i", i};
			try
			{
				BestBet item = (BestBet)m_arrListBestBetsDisplayed.GetElement(i);
				return !item.isFromDB;
			}
                catch (Exception origException_12)
                {
                    origException = origException_12;

                    strParamErrs = new Object[]{"BestBetMaintenance.HasDisplayedItemBeenNewlyAdded", "i", i};
                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				BestBetMaintenance.logger.Warn(origException_12, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_12);
			}
		}

		/// <summary>
		/// Looks only at staged deletions, not at the database; a null or empty trigger returns
		/// false without a lookup.
		/// </summary>
		public virtual bool HasBestBetBeenDeleted(String trigger)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.HasBestBetBeenDeleted", "trigger", trigger};
			try
			{
				if (trigger != null && trigger.Length > 0)
				{
					return m_hashDeletedBestBets.ContainsKey(trigger);
				}
				else
				{
					return false;
				}
			}
                catch (Exception origException_13)
                {
                    origException = origException_13;

                    strParamErrs = new Object[]{"BestBetMaintenance.HasBestBetBeenDeleted", "trigger", trigger};
                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				BestBetMaintenance.logger.Warn(origException_13, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_13);
			}
		}

		/// <summary>
		/// Delegates with a null original trigger, so nothing is marked deleted and the new item is
		/// simply staged under its trigger.
		/// </summary>
		public virtual void AddBestBet(String strTrigger, String setup, OpenFoundation_Util.IXPList arrTargets)
		{
			// The lock is re-entrant for the same thread, so the lock taken again inside
			// UpdateBestBet does not block.
			lock (this)
			{
				String strErrMsg;
				try
				{
					UpdateBestBet(null, false, strTrigger, setup, arrTargets);
				}
                    catch (Exception origException_14)
                    {
                        Exception origException = origException_14;

                        Object[] strParamErrs = new Object[]{"BestBetMaintenance.AddBestBet", "strTrigger", strTrigger, "setup", setup, "arrTargets", arrTargets};
                        strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				    BestBetMaintenance.logger.Warn(origException_14, strErrMsg);
				    throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_14);
				}
			}
		}

		/// <summary>
		/// Stages a new or edited best bet: with an original trigger it first retires the old
		/// version, then always stages a fresh BestBet keyed by strTrigger.
		/// </summary>
		public virtual void UpdateBestBet(String originalTrigger, bool bModifiedBBWasFromDB, String strTrigger, String setup, OpenFoundation_Util.IXPList arrTargets)
		{
			lock (this)
			{
				Exception origException;
				String strErrMsg;
				Object[] strParamErrs;
				try
				{
					_CheckIfAdminUser();

					// A null original trigger means a brand new best bet, so the retire step is
					// skipped.
					if (originalTrigger != null)
					{
						// if user only changed the search targets, then performance enhancement
						if (originalTrigger.Equals(strTrigger))
						{
							// The shortcut runs only for a database trigger whose text is
							// unchanged, by fetching it again and comparing; if nothing differs it
							// returns without staging anything.
							if (bModifiedBBWasFromDB)
							{
								OpenFoundation_Util.XPArrayList arrListBestBetsDisplayed = new OpenFoundation_Util.XPArrayList();
								// Because the staged hashtables are passed, element 0 is the
								// staged addition for this trigger when one exists, otherwise the
								// database row, so the comparison is against the latest version.
								_GetSearchQueryResults(strTrigger, false, arrListBestBetsDisplayed, 10, 1, m_hashDeletedBestBets, m_hashAddedBestBets);
								if (arrListBestBetsDisplayed.GetSize() > 0)
								{
									BestBet item = (BestBet)arrListBestBetsDisplayed.GetElement(0);
									// An item staged for deletion falls through and is staged
									// again as an addition.
									if (!item.isDeleted)
									{

										int nFirstSize = 0;
										if (item.arrListTargets != null)
										{
											nFirstSize = item.arrListTargets.GetSize();
										}
										// A null target list or a different target count skips the
										// comparison and counts as a change.
										if (arrTargets != null && arrTargets.GetSize() == nFirstSize)
										{
											bool bTargetsChanged = false;
											// Targets are compared by position, so the same
											// targets in a new order count as a change, as rank
											// comes from position when saved.
											for (int i = 0; !bTargetsChanged && i < nFirstSize; i++)
											{
												PTSrchAdmin.IPTBestBetTarget target1 = (PTSrchAdmin.IPTBestBetTarget)item.arrListTargets.GetElement(i);
												PTSrchAdmin.IPTBestBetTarget target2 = (PTSrchAdmin.IPTBestBetTarget)arrTargets.GetElement(i);
												// A null target on either side is treated as a
												// change rather than compared.
												if (target1 == null || target2 == null)
												{
													bTargetsChanged = true;
												}
												else
												{
													if (! target1.getId().Equals(target2.getId()))
													{
														bTargetsChanged = true;
													}
													else
													{
														if (!target1.getType().Equals(target2.getType()))
														{
															bTargetsChanged = true;
														}
														else
														{
															if (!target1.getName().Equals(target2.getName()))
															{
																bTargetsChanged = true;
															}
														}
													}
												}
											}

											// The static String.Equals treats two null setup
											// strings as equal, so a missing setup on both sides
											// does not force a change.
											if (!bTargetsChanged && String.Equals(item.setupQuery, setup))
											{
												return;
											}
										}
									}
								}
							}
						}

						// A database trigger is recorded for deletion so ApplyChanges deletes its
						// old rows before inserting the new version in the same transaction.
						if (bModifiedBBWasFromDB)
						{
							m_hashDeletedBestBets.PutElement(originalTrigger, originalTrigger);
						}
						else
						{
							// remove original trigger
							m_hashAddedBestBets.RemoveElement(originalTrigger);
						}
					}

					// insert new trigger (even if there was no original one to delete)
					BestBet newItem = new BestBet();
					// The replacement is always a staged addition with key 0, so the page shows it
					// as newly added even when it replaces a database trigger.
					newItem.key = 0;
					newItem.isFromDB = false;
					newItem.query = strTrigger;
					newItem.setupQuery = setup;
					newItem.arrListTargets = arrTargets;
					m_hashAddedBestBets.PutElement(strTrigger, newItem);
				}
					catch (Exception origException_15)
					{
						origException = origException_15;

						strParamErrs = new Object[]{"BestBetMaintenance.UpdateBestBet", "originalTrigger", originalTrigger, "bModifiedBBWasFromDB", bModifiedBBWasFromDB, "strTrigger", strTrigger, "setup", setup, "arrTargets", arrTargets};
						strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
					BestBetMaintenance.logger.Warn(origException_15, strErrMsg);
					throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_15);
				}
			}
		}

		/// <summary>
		/// Returns false when a non-deleted best bet with strTrigger already exists; when editing a
		/// trigger without changing its text the lookup is skipped and the result is true.
		/// </summary>
		public virtual bool CanAddBestBet(String originalTrigger, String strTrigger, bool bIsNewlyAdded)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.CanAddBestBet", "originalTrigger", originalTrigger, "strTrigger", strTrigger, "bIsNewlyAdded", bIsNewlyAdded};
			try
			{
				_CheckIfAdminUser();

				bool bAlreadyExistsNonDeletedTrigger = false;
				bool bOriginalTriggerDeleted = false;
				// Both a new trigger and a renamed one need the duplicate lookup; for example
				// renaming "help" to "faq" looks up "faq".
				if (originalTrigger == null)
				{
					bOriginalTriggerDeleted = true;
				}
				if (originalTrigger != null && (! originalTrigger.Equals(strTrigger)))
				{
					bOriginalTriggerDeleted = true;
				}
				if (bOriginalTriggerDeleted)
				{
					OpenFoundation_Util.XPArrayList arrListBestBetsDisplayed = new OpenFoundation_Util.XPArrayList();
					// The lookup includes staged state: a database "faq" staged for deletion shows
					// as deleted and allows the add, while a staged addition of "faq" blocks it.
					_GetSearchQueryResults(strTrigger, false, arrListBestBetsDisplayed, 10, 1, m_hashDeletedBestBets, m_hashAddedBestBets);
					if (arrListBestBetsDisplayed.GetSize() > 0)
					{
						for (int i = 0; !bAlreadyExistsNonDeletedTrigger && i < arrListBestBetsDisplayed.GetSize(); i++)
						{
							BestBet item = (BestBet)arrListBestBetsDisplayed.GetElement(i);
							if (!item.isDeleted)
							{
								bAlreadyExistsNonDeletedTrigger = true;
							}
						}
					}
				}
				return !bAlreadyExistsNonDeletedTrigger;
			}
				catch (Exception origException_16)
				{
					origException = origException_16;

					strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				BestBetMaintenance.logger.Warn(origException_16, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_16);
			}
		}

		/// <summary>
		/// Deletes every best bet by listing them all on one page and marking each index, then
		/// restores the previous page size and filter; the start count is left at 1.
		/// </summary>
		public virtual void DeleteAll()
		{
			lock (this)
			{
				Exception origException;
				String strErrMsg;
				Object[] strParamErrs = new Object[]{"BestBetMaintenance.DeleteAll"};
				try
				{
					_CheckIfAdminUser();

					// Only page size, filter text and show-all flag are saved; m_bStartsWithSearch
					// is not changed by the calls below, so it needs no backup.
					int nBBSizeBackup = m_nNumBBsAskedFor;
					String strSearchStringBackup = m_searchString;
					bool bNoSearchRestrictionBackup = m_bNoSearchRestriction;
					SetShowingAll(true);
					SetStartCount(1);
					// The first refresh only learns the total; for example 3 database rows plus 2
					// staged additions give 5.
					RefreshDisplayList(); // get updated count for item
					int nItems = GetTotalCount();
					// Raising the page size to the total makes the second refresh place every item
					// on one page, so indexes 0 to total minus 1 cover them all.
					SetNumResultsAskedFor(nItems);
					RefreshDisplayList();
					nItems = GetDisplayedCount();
					int[] indexes = new int[nItems];
					for (int i = 0; i < nItems; i++)
					{
						indexes[i] = i;
					}
					// Database rows become staged deletions and staged additions are dropped, so
					// nothing is written until ApplyChanges.
					DeleteFromDisplayedList(indexes);
					m_bNoSearchRestriction = bNoSearchRestrictionBackup;
					m_searchString = strSearchStringBackup;
					m_nNumBBsAskedFor = nBBSizeBackup;

					// Refreshing with the restored settings shows the database rows as deleted and
					// the staged additions gone.
					RefreshDisplayList();
				}
					catch (Exception origException_17)
					{
						origException = origException_17;

						strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
					BestBetMaintenance.logger.Warn(origException_17, strErrMsg);
					throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_17);
				}
			}
		}

		/// <summary>
		/// The ids are positions in the current page; out-of-range ids are ignored, and the page
		/// itself is not changed, so every id refers to the same item until the next refresh.
		/// </summary>
		public virtual void DeleteFromDisplayedList(int[] ids)
		{
			lock (this)
			{
				try
				{
					_CheckIfAdminUser();

					if (ids == null)
					{
						return;
					}
					// Read once before the loop, which is valid because nothing in the loop alters
					// the displayed list.
					int nDisplayed = m_arrListBestBetsDisplayed.GetSize();
					for (int i = ids.Length - 1; i >= 0; i--)
					{
						if (ids[i] < nDisplayed && ids[i] >= 0)
						{
							BestBet item = (BestBet)m_arrListBestBetsDisplayed.GetElement(ids[i]);
							// A database row becomes a staged deletion, while a staged addition is
							// simply dropped since it was never written.
							if (item.isFromDB)
							{
								m_hashDeletedBestBets.PutElement(item.query, item.query);
							}
							else
							{
								m_hashAddedBestBets.RemoveElement(item.query);
							}
						}
					}
				}
					catch (Exception origException)
					{
						 String strErrMsg;
					Object[] strParamErrs = new Object[]{"BestBetMaintenance.DeleteFromDisplayedList"};
						strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
					BestBetMaintenance.logger.Warn(origException, strErrMsg);
					throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException);
				}
			}
		}

		/// <summary>
		/// Deletes by trigger text instead of page position; triggers found neither among staged
		/// additions nor in the database are ignored.
		/// </summary>
		public virtual void DeleteByTriggerString(String[] triggers)
		{
			lock (this)
			{
				Exception origException;
				String strErrMsg;
				Object[] strParamErrs = new Object[]{"BestBetMaintenance.DeleteByTriggerString"};
				try
				{
					_CheckIfAdminUser();

					if (triggers == null)
					{
						return;
					}

					for (int i = 0; i < triggers.Length; i++)
					{
						String trigger = triggers[i];
						// look to see if in added list
						if (m_hashAddedBestBets.ContainsKey(trigger))
						{
							m_hashAddedBestBets.RemoveElement(trigger);
							// look to see if in the db
						}
						else
						{
							OpenFoundation_Util.XPArrayList arrListTemp = new OpenFoundation_Util.XPArrayList();
							// Null hashtables make the lookup see only the database, so the count
							// reflects whether the trigger is stored there regardless of staged
							// state.
							_GetSearchQueryResults(trigger, false, arrListTemp, 10, 1, null, null);
							if (arrListTemp.GetSize() > 0)
							{
								m_hashDeletedBestBets.PutElement(trigger, trigger);
							}
						}
					}
				}
					catch (Exception origException_18)
					{
						origException = origException_18;

						strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
					BestBetMaintenance.logger.Warn(origException_18, strErrMsg);
					throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_18);
				}
			}
		}

		/// <summary>
		/// Rebuilds the current page from the database and staged hashtables, then checks database
		/// entries against the index server and rebuilds again if that staged any target changes.
		/// </summary>
		public virtual void RefreshDisplayList()
		{
			lock (this)
			{
				try
				{
					_CheckIfAdminUser();
					
					// Cleared first because the fetch appends, and because the fetch treats the
					// list size as the number of staged items placed.
					m_arrListBestBetsDisplayed.Clear();
					if (m_bNoSearchRestriction)
					{
						m_nTotalNumBBs = _GetAllQueryResults(m_arrListBestBetsDisplayed, m_nNumBBsAskedFor, m_nBBStartCount, m_hashDeletedBestBets, m_hashAddedBestBets);
					}
					else
					{
						m_nTotalNumBBs = _GetSearchQueryResults(m_searchString, m_bStartsWithSearch, m_arrListBestBetsDisplayed, m_nNumBBsAskedFor, m_nBBStartCount, m_hashDeletedBestBets, m_hashAddedBestBets);
					}

					// if targets have changed, then flush out list, and re-query
					if (_CheckForTargetChangesInDisplayedList(m_arrListBestBetsDisplayed, m_hashDeletedBestBets))
					{
						m_arrListBestBetsDisplayed.Clear();
						if (m_bNoSearchRestriction)
						{
							m_nTotalNumBBs = _GetAllQueryResults(m_arrListBestBetsDisplayed, m_nNumBBsAskedFor, m_nBBStartCount, m_hashDeletedBestBets, m_hashAddedBestBets);
						}
						else
						{
							m_nTotalNumBBs = _GetSearchQueryResults(m_searchString, m_bStartsWithSearch, m_arrListBestBetsDisplayed, m_nNumBBsAskedFor, m_nBBStartCount, m_hashDeletedBestBets, m_hashAddedBestBets);
						}
					}
				}
				catch (Exception origException)
				{
					 String strErrMsg;
					Object[] strParamErrs = new Object[]{"BestBetMaintenance.RefreshDisplayList"};
					strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
					BestBetMaintenance.logger.Warn(origException, strErrMsg);
					throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException);
				}
			}
		}

		/// <summary>
		/// Not validated; 0 makes the fetch place nothing and only compute totals.
		/// </summary>
		public virtual void SetNumResultsAskedFor(int n)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.SetNumResultsAskedFor", "n", n};
			try
			{
				m_nNumBBsAskedFor = n;
			}
                catch (Exception origException_19)
                {
                    origException = origException_19;

                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				BestBetMaintenance.logger.Warn(origException_19, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_19);
			}
		}

		/// <summary>
		/// One-based; takes effect on the next RefreshDisplayList.
		/// </summary>
		public virtual void SetStartCount(int n)
		{
			Exception strParamErrs;
			String strErrMsg;
			Object[] origException = new Object[]{"BestBetMaintenance.SetStartCount", "n", n};
			try
			{
				m_nBBStartCount = n;
			}
                catch (Exception origException_20)
                {
                    strParamErrs = origException_20;

                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(strParamErrs, origException);
				BestBetMaintenance.logger.Warn(origException_20, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_20);
			}
		}

		/// <summary>
		/// Writes all staged changes to the database and then to the search server, clears them and
		/// returns to the first page.
		/// </summary>
		public virtual void ApplyChanges()
		{
			lock (this)
			{
				Exception origException;
				String strErrMsg;
				Object[] strParamErrs = new Object[]{"BestBetMaintenance.ApplyChanges"};
				try
				{
					_CheckIfAdminUser();

					// The same language is stored on each database row and sent with each search
					// server document.
					String strLanguage = _GetLanguage(m_session);

					// run deletes & adds against the database
					bool bDBChanged = _RunDeleteAndAddBestBetsDBQuery(m_hashDeletedBestBets, m_hashAddedBestBets, strLanguage);

					// only delete/add if something has changed
					if (bDBChanged)
					{
						// delete, add and get targets from searchserver.
						_RunDeleteAndAddBestBetsSearchServerQuery(m_hashDeletedBestBets, m_hashAddedBestBets, strLanguage);
						// Staged changes are cleared only after both writes have run, so a failure
						// in either leaves them staged.
						m_hashAddedBestBets.Clear();
						m_hashDeletedBestBets.Clear();
					}

					// Returning to the first page keeps the start count valid after the total may
					// have shrunk.
					SetStartCount(1);
					RefreshDisplayList();
				}
					catch (Exception origException_21)
					{
						origException = origException_21;

						strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
					BestBetMaintenance.logger.Warn(origException_21, strErrMsg);
					throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_21);
				}
			}
		}

		/// <summary>
		/// Clearing happens without an admin check; the refresh that follows does check, so a
		/// non-admin caller gets an exception after the staged changes are already gone.
		/// </summary>
		public virtual void CancelChanges()
		{
			lock (this)
			{
				Exception origException;
				String strErrMsg;
				Object[] strParamErrs = new Object[]{"BestBetMaintenance.CancelChanges"};
				try
				{
					m_hashAddedBestBets.Clear();
					m_hashDeletedBestBets.Clear();
					SetStartCount(1);
					RefreshDisplayList();
				}
					catch (Exception origException_22)
					{
						origException = origException_22;

						strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
					BestBetMaintenance.logger.Warn(origException_22, strErrMsg);
					throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_22);
				}
			}
		}

		/// <summary>
		/// Takes effect on the next refresh; the search string is kept, so switching back to
		/// filtered mode reuses it.
		/// </summary>
		public virtual void SetShowingAll(bool b)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.SetShowingAll", "b", b};
			try
			{
				m_bNoSearchRestriction = b;
			}
                catch (Exception origException_23)
                {
                    origException = origException_23;

                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				BestBetMaintenance.logger.Warn(origException_23, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_23);
			}
		}

		/// <summary>
		/// Normalizes and stores the filter; for example " Help* " becomes the prefix "help", while
		/// "*foo" or a blank string leaves an empty filter and switches to showing all.
		/// </summary>
		public virtual void SetSearchString(String str)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.SetSearchString", "str", str};
			try
			{
				m_searchString = _ProcessSearchString(str);

				// if user blanked out search
				if (m_searchString == null || m_searchString.Length == 0)
				{
					m_searchString = "";
					m_bNoSearchRestriction = true;
				}
			}
                catch (Exception origException_24)
                {
                    origException = origException_24;

                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				BestBetMaintenance.logger.Warn(origException_24, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_24);
			}
		}

		public virtual bool GetShowingAll()
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs;
			try
			{
				return m_bNoSearchRestriction;
			}
                catch (Exception origException_25)
                {
                    origException = origException_25;

                    strParamErrs = new Object[] { "BestBetMaintenance.GetShowingAll" };
                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
			    BestBetMaintenance.logger.Warn(origException_25, strErrMsg);
			    throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_25);
			}
		}

		/// <summary>
		/// Asks the query server which triggers list the given target and returns them in result
		/// order, or null when none do; staged edits and the database are not consulted.
		/// </summary>
		public virtual OpenFoundation_Util.IXPList FindTriggersContainingTarget(String id, String type)
		{
			lock (this)
			{
				Exception origException;
				String strErrMsg;
				Object[] strParamErrs = new Object[]{"BestBetMaintenance.FindTriggersContainingTarget", "id", id, "type", type};
				try
				{
					OpenKernelSearch.ISearchConnection searchConnection = _GetSearchServerConnection(m_session, _search, USE_QUERY_SERVER);

					OpenKernelSearch.ISearchMappingQueryRequest sReq = _search.CreateMappingQueryRequest(searchConnection);
					OpenKernelSearch.ISearchQueryResponse sRes = sReq.ListBestBetMappingsByTarget(id, type, BEST_BET_NAMESPACE);
					OpenKernelSearch.ISearchMappingDocSet docSet = (OpenKernelSearch.ISearchMappingDocSet)sRes.GetDocSet();
					// With no matches the method returns null instead of an empty list, so callers
					// must check for null.
					if (docSet.Size() > 0)
					{
						OpenFoundation_Util.XPArrayList arrListToReturn = new OpenFoundation_Util.XPArrayList();
						OpenFoundation_Util.IXPEnumerator docEnum = docSet.GetEnumerator();
						while (docEnum.MoveNext())
						{
							OpenKernelSearch.ISearchBestBetDoc date = (OpenKernelSearch.ISearchBestBetDoc)docEnum.GetCurrent();
							String query = date.GetKeyField();
							if (query != null && query.Length > 0)
							{
								arrListToReturn.Add(query);
							}
						}

						// The request and connection are released on both normal returns, before
						// the list or null is handed back.
						sReq.Free();
						searchConnection.Close();
						return arrListToReturn;
					}

					sReq.Free();
					searchConnection.Close();
					return null;
				}
					catch (Exception origException_26)
					{
						origException = origException_26;

						strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
					BestBetMaintenance.logger.Warn(origException_26, strErrMsg);
					throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_26);
				}
			}
		}


		/// <summary>
		/// Reads committed database rows whose target matches id and type, binding 1 as the third
		/// parameter, the rank this class gives each trigger's first target; returns null when no
		/// rows match.
		/// </summary>
		public virtual OpenFoundation_Util.IXPList FindTriggersWithFirstTarget(String id, String type)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.FindTriggersWithFirstTarget", "id", id, "type", type};
			OpenKernel_DB.IOKDBCursor dbcursor;
			OpenKernel_DB.IOKDBResultSet dbrs;
			int nRows;
			try
			{
				dbcursor = m_session.CreateCursor(SearchPkgSQL.GetQuery("QUERY_FIND_BBTRIGGER_BY_TARGET"));
				dbcursor.SetString(0, id);
				dbcursor.SetString(1, type);
				dbcursor.SetInt(2, 1);
				dbrs = dbcursor.Open(-1);
				nRows = dbrs.GetNumRows();

				if (nRows > 0)
				{
					OpenFoundation_Util.XPArrayList arrListToReturn = new OpenFoundation_Util.XPArrayList();
					for (int i = 0; i < nRows; i++)
					{
						OpenKernel_DB.IOKDBRow dbrow = dbrs.GetRow(i);
						String query = dbrow.GetString("searchstring");
						// Rows with an empty search string are skipped, so a non-null result may
						// still be empty.
						if (query != null && 0 < query.Length)
						{
							arrListToReturn.Add(query);
						}
					}
					return arrListToReturn;
				}
				else
				{
					return null;
				}
			}
                catch (Exception origException_27)
                {
                    origException = origException_27;

                    strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
                BestBetMaintenance.logger.Warn(origException_27, strErrMsg);
                throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_27);
            }
		}

		/// <summary>
		/// Runs the best-bet target query for the trigger while impersonating user 1, then checks
		/// the first result against the calling user's own ACLs and returns it only if access is
		/// granted, otherwise null.
		/// </summary>
		public virtual OpenServerAPI.IPTSResult FindFirstTargetForTrigger(String trigger, OpenServerAPI.IPTSField[] arrExtraFieldsToReturn)
		{
			Exception origException;
			String strErrMsg;
			Object[] strParamErrs = new Object[]{"BestBetMaintenance.FindFirstTargetForTrigger", "trigger", trigger};
			try
			{
				// Session info is taken from the caller's session before impersonating, so the ACL
				// check below uses the real user and groups.
				IPTSessionInfo sessionInfo = m_session.GetSession().GetSessionInfo();
				IPTSession impersonatedSession = m_session.ImpersonateUser(1);
				OpenServerAPI.IPTSearchFactory searchFactory = impersonatedSession.GetSearchFactory();
				OpenServerAPI.IPTSQuery countQuery = searchFactory.createBestBetTargetQuery(trigger);
				OpenServerAPI.IPTSQueryRequest countRequest = searchFactory.createQueryRequest();
				countRequest.setQuery(countQuery);

				// Five fixed fields follow any extra fields; for example 2 extras give an array of
				// 7 with extras at 0 and 1 and the application field at 2.
				int nNumFields = 5;
				if (arrExtraFieldsToReturn != null)
				{
					nNumFields += arrExtraFieldsToReturn.Length;
				}
				OpenServerAPI.IPTSField[] fieldsToReturn = new OpenServerAPI.IPTSField[nNumFields];

				// k ends at the number of extras, so the fixed fields are appended right after
				// them.
				int k = 0;
				if (arrExtraFieldsToReturn != null)
				{
					for (k = 0; k < arrExtraFieldsToReturn.Length; k++)
					{
						fieldsToReturn[k] = arrExtraFieldsToReturn[k];
					}
				}
				fieldsToReturn[k++] = searchFactory.PortalCollection().Application();
				fieldsToReturn[k++] = searchFactory.PortalCollection().FolderACL();
				fieldsToReturn[k++] = searchFactory.PortalCollection().ReadACL();
				fieldsToReturn[k++] = searchFactory.ContentCollection().ACL();
				fieldsToReturn[k++] = searchFactory.CollabCollection().ACL();

				countRequest.setFieldsToReturn(fieldsToReturn);

				OpenServerAPI.IPTSQueryResponse countQueryResponse = countRequest.execute();
				OpenFoundation_Util.IXPEnumerator enumFirstReturnedResult = countQueryResponse.getResults();

				// Only the first result is examined; if the user cannot see it the method returns
				// null rather than trying the next one.
				if (enumFirstReturnedResult.MoveNext())
				{
					OpenServerAPI.IPTSResult result = (OpenServerAPI.IPTSResult)enumFirstReturnedResult.GetCurrent();

					String strPrefix = result.getFieldAsString(searchFactory.PortalCollection().Application());
					// Portal items need the user to match both the read ACL and the folder ACL.
					if (strPrefix.Equals(OpenServer_ApplicationFields.PTSConstants.PORTAL_PREFIX))
					{
						String strFolderAcl = result.getFieldAsString(searchFactory.PortalCollection().FolderACL());
						String strReadAcl = result.getFieldAsString(searchFactory.PortalCollection().ReadACL());
						// Padding with spaces lets a token at the start or end of the ACL string
						// match the space-delimited search in _UserHasAccessToDoc.
						strFolderAcl = " " + strFolderAcl + " ";
						strReadAcl = " " + strReadAcl + " ";
						if (!_UserHasAccessToDoc(sessionInfo, strReadAcl, strFolderAcl))
						{
							return null;
						}
					}
					else
					{
						// Content and collaboration items carry one ACL; passing null as the
						// second ACL makes that side count as satisfied.
						OpenServerAPI.IPTSField fieldAcl = null;
						if (strPrefix.Equals(OpenServer_ApplicationFields.PTSConstants.CONTENT_PREFIX))
						{
							fieldAcl = searchFactory.ContentCollection().ACL();
						}
						else if (strPrefix.Equals(OpenServer_ApplicationFields.PTSConstants.COLLAB_PREFIX))
						{
							fieldAcl = searchFactory.CollabCollection().ACL();
						}
						else
						{
							// Results from any other application prefix are never returned.
							return null;
						}
						String strAcl = result.getFieldAsString(fieldAcl);
						strAcl = " " + strAcl + " ";
						if (!_UserHasAccessToDoc(sessionInfo, strAcl, null))
						{
							return null;
						}
					}
					return result;
				}
				else
				{
					return null;
				}
			}
				catch (Exception origException_28)
				{
					origException = origException_28;

					strErrMsg = OpenAPI_Util.Global.DescribeFuncForError(origException, strParamErrs);
				BestBetMaintenance.logger.Warn(origException_28, strErrMsg);
				throw OpenFoundation_Util.XPException.GetInstance(strErrMsg, origException_28);
			}
		}

		/// <summary>
		/// Both ACL strings must contain the user as " u&lt;id&gt; " or one of the user's groups as
		/// " &lt;id&gt; "; a null ACL counts as matched. For example ACLs " u7 12 " and " 3 9 "
		/// with user 7 in group 3 both match.
		/// </summary>
		private bool _UserHasAccessToDoc(IPTSessionInfo sessionInfo, String itemAcl1, String itemAcl2)
		{
			bool b1 = false;
			bool b2 = false;
			if (itemAcl1 == null)
			{
				b1 = true;
			}
			if (itemAcl2 == null)
			{
				b2 = true;
			}
			int nUserID = sessionInfo.GetCurrentUserID();
			// The surrounding spaces match whole tokens only, so user 7 searches for " u7 " and
			// does not match " u70 ".
			String strUserID = " u" + OpenFoundation_Util.XPConvert.ToString(nUserID) + " ";
			if ((!b1) && (OpenFoundation_Util.XPStringUtility.IndexOf(itemAcl1, strUserID) >= 0))
			{
				b1 = true;
			}
			if ((!b2) && (OpenFoundation_Util.XPStringUtility.IndexOf(itemAcl2, strUserID) >= 0))
			{
				b2 = true;
			}

			//get the user groups from the session info
			Object[] groupIDsArray = (Object[])sessionInfo.GetCurrentUserGroupIDs();
			if (groupIDsArray != null)
			{
				// Stops as soon as both ACLs are satisfied, so later groups are not examined.
				for (int i = 0; (!b1 || !b2) && i < groupIDsArray.Length; i++)
				{
					int nGroupID = (int)groupIDsArray[i];
					strUserID = " " + OpenFoundation_Util.XPConvert.ToString(nGroupID) + " ";
					if ((!b1) && (OpenFoundation_Util.XPStringUtility.IndexOf(itemAcl1, strUserID) >= 0))
					{
						b1 = true;
					}
					if ((!b2) && (OpenFoundation_Util.XPStringUtility.IndexOf(itemAcl2, strUserID) >= 0))
					{
						b2 = true;
					}
				}
			}
			if (!b1)
			{
				return false;
			}

			return b2;
		}

		private void _CheckIfAdminUser()
		{
			// The admin check is cached per instance. The first call probes by trying to
			// impersonate the user with ID 1 through the session's access check, and a thrown
			// XPException marks the caller as non-admin.
			if (m_nIsAdminUserFlag == UNKNOWN_USER_TYPE)
			{
				try
				{
					m_session.GetSession().ImpersonateUser(1);
					m_nIsAdminUserFlag = ADMIN_USER_TYPE;
				}
					catch (OpenFoundation_Util.XPException)
					{
						m_nIsAdminUserFlag = NON_ADMIN_USER_TYPE;
					}
			}
			// Once the flag is non-admin every later call throws without probing again; an
			// exception other than XPException during the probe propagates and leaves the flag
			// unknown, so the next call probes again.
			if (m_nIsAdminUserFlag == NON_ADMIN_USER_TYPE)
			{
				throw new OpenFoundation_Util.XPException("Only an admin user can call this method.");
			}
		}

		/// <summary>
		/// For each shown database entry not staged for deletion, looks up its targets on the index
		/// server; if none remain it marks the entry deleted in place, and if any differ it stages
		/// an update with the server's targets.
		/// </summary>
		private bool _CheckForTargetChangesInDisplayedList(OpenFoundation_Util.XPArrayList listBestBetsDisplayed, OpenFoundation_Util.XPHashtable deletedBestBets)
		{
			bool bTargetsChanged = false;
			// One index server connection is shared by all the per-entry queries in the loop.
			OpenKernelSearch.ISearchConnection searchConnection = _GetSearchServerConnection(m_session, _search, USE_INDEX_SERVER);

			// get info and determine if w.s. targets have changed
			if (listBestBetsDisplayed.GetSize() > 0)
			{
				for (int i = 0; i < listBestBetsDisplayed.GetSize(); i++)
				{
					BestBet bb = (BestBet)listBestBetsDisplayed.GetElement(i);

					// don't integrity check deleted bb or newly added bb
					if ((! bb.isDeleted) && (bb.isFromDB))
					{
						OpenFoundation_Util.IXPList targetsFromDB = bb.arrListTargets;
						int numTargetsFromDB = targetsFromDB.GetSize();

						// get the targets from ws
						OpenKernelSearch.ISearchTaggedOrQuery tagQuery = _search.CreateTaggedOrQuery();
						for (int j = 0; j < numTargetsFromDB; j++)
						{
							PTBestBetTarget target = (PTBestBetTarget)targetsFromDB.GetElement(j);
							// The key query uses "en" here, independent of the session language
							// used elsewhere.
							OpenKernelSearch.ISearchQuery query = _search.CreateKeyQuery(target.getId(), target.getType(), "en");
							tagQuery.AddClause(query, "bb" + OpenFoundation_Util.XPConvert.ToString(j));
						}
						OpenKernelSearch.ISearchQueryRequest request = _search.CreateQueryRequest(searchConnection, tagQuery);
						// Results are bounded to at most as many documents as targets stored in
						// the database.
						request.SetResultLowerBound(1);
						request.SetResultUpperBound(numTargetsFromDB);
						request.SetFieldAlias("ptsearch");
						request.AddResultField("PT1");
						OpenKernelSearch.ISearchQueryResponse response = request.Execute();
						OpenKernelSearch.ISearchDocSet setOfBestBetTargets = response.GetDocSet();
						int numReturned = setOfBestBetTargets.Size();

						// this BB has been deleted from W.S.
						if (numReturned == 0)
						{
							// Marking the item in place and staging its deletion does not set
							// bTargetsChanged, since the current page already shows the deletion
							// and needs no fetch.
							bb.isDeleted = true;
							deletedBestBets.PutElement(bb.query, bb.query);
						}
						else
						{

							// check if any target has changed
							bool bFirstTargetChanged = false;
							// A different count flags a change before any comparison; the loop
							// still builds the new target list from all returned documents.
							if (!(numTargetsFromDB == numReturned))
							{
								bFirstTargetChanged = true;
							}
							OpenFoundation_Util.XPArrayList newArrTargets = new OpenFoundation_Util.XPArrayList();
							OpenFoundation_Util.IXPEnumerator enumTargets = setOfBestBetTargets.GetEnumerator();
							int i2 = 0;
							while (enumTargets.MoveNext())
							{
								OpenKernelSearch.ISearchDoc targetFromWS = (OpenKernelSearch.ISearchDoc)enumTargets.GetCurrent();
								String targetId = targetFromWS.GetField("@id");
								String targetType = targetFromWS.GetType();
								// The "PT1" field, requested above, supplies the target name
								// stored in the new target.
								String targetName = targetFromWS.GetField("PT1");
								PTBestBetTarget newTarget = new PTBestBetTarget(targetId, targetType, targetName);
								// Returned documents are compared with database targets in order,
								// so a reordering counts as a change just like a new id, type or
								// name.
								if (!bFirstTargetChanged)
								{
									if (i2 < numTargetsFromDB)
									{
										PTBestBetTarget tempTarget = (PTBestBetTarget)targetsFromDB.GetElement(i2++);

										if (!newTarget.getId().Equals(tempTarget.getId()))
										{
											bFirstTargetChanged = true;
										}
										if (!newTarget.getType().Equals(tempTarget.getType()))
										{
											bFirstTargetChanged = true;
										}
										if (!newTarget.getName().Equals(tempTarget.getName()))
										{
											bFirstTargetChanged = true;
										}
									}
								}

								newArrTargets.Add(newTarget);
							}

							// if a target has changed, change the targets for this
							// bestbet
							if (bFirstTargetChanged)
							{
								// With the same trigger and isFromDB true, UpdateBestBet takes its
								// comparison path, finds the targets differ and stages a deletion
								// plus an addition carrying the server's targets.
								UpdateBestBet(bb.query, bb.isFromDB, bb.query, bb.setupQuery, newArrTargets);
								bTargetsChanged = true;
							}
						}
						request.Free();
					}
				}
			}
			searchConnection.Close();

			return bTargetsChanged;
		}

		/// <summary>
		/// Chooses the prefix or exact query pair; index 0 of the array holds the page query and
		/// index 1 the count query.
		/// </summary>
		private int _GetSearchQueryResults(String strSearch, bool bStartsWithSearch, OpenFoundation_Util.IXPList listToAddTo, int nNumToAdd, int startCount, OpenFoundation_Util.XPHashtable hashDeletedBBsNotToAdd, OpenFoundation_Util.XPHashtable hashAddedBestBets)
		{
			String[] queries = new String[2];
			if (bStartsWithSearch)
			{
				queries[0] = SearchPkgSQL.GetQuery("QUERY_SEARCH_LIKE_BEST_BET_LIST");
				queries[1] = SearchPkgSQL.GetQuery("QUERY_SEARCH_LIKE_BEST_BET_LIST_COUNT");
			}
			else
			{
				queries[0] = SearchPkgSQL.GetQuery("QUERY_SEARCH_BEST_BET_LIST");
				queries[1] = SearchPkgSQL.GetQuery("QUERY_SEARCH_BEST_BET_LIST_COUNT");
			}
			return _RunFetchBestBetDBQuery(queries, strSearch, bStartsWithSearch, listToAddTo, nNumToAdd, startCount, hashDeletedBBsNotToAdd, hashAddedBestBets);
		}

		/// <summary>
		/// The all-items queries take no parameter, so a null search string is passed and every
		/// staged addition counts.
		/// </summary>
		private int _GetAllQueryResults(OpenFoundation_Util.XPArrayList listToAddTo, int nNumToAdd, int startCount, OpenFoundation_Util.XPHashtable hashDeletedBBsNotToAdd, OpenFoundation_Util.XPHashtable hashAddedBestBets)
		{
			String[] queries = new String[2];
			queries[0] = SearchPkgSQL.GetQuery("QUERY_ALL_BEST_BET_LIST");
			queries[1] = SearchPkgSQL.GetQuery("QUERY_ALL_BEST_BET_LIST_COUNT");
			return _RunFetchBestBetDBQuery(queries, null, false, listToAddTo, nNumToAdd, startCount, hashDeletedBBsNotToAdd, hashAddedBestBets);
		}

		/// <summary>
		/// Places staged additions, sorted by trigger, ahead of database rows in one combined
		/// order; adds those that fall on the page and returns how many database rows to skip, or a
		/// negative value when staged items fill the page.
		/// </summary>
		private int _GetAddedBestBets(String searchString, bool bStartsWithSearch, OpenFoundation_Util.IXPList listBestBetsDisplayed, int numBBsAskedFor, int startCount, OpenFoundation_Util.XPHashtable hashAddedBestBets, int[] arrNumTotalItems)
		{
			// With no staged hashtable the page starts in the database at the plain skip count.
			if (hashAddedBestBets == null)
			{
				arrNumTotalItems[0] = 0;
				return startCount - 1;
			}

			Object[] arrAllBestBetTriggers = null;
			int nTotalItemsFromHash = 0;

			if (searchString != null)
			{
				if (!bStartsWithSearch)
				{
					// An exact filter matches at most one staged addition, the one keyed by the
					// filter itself.
					if (hashAddedBestBets.ContainsKey(searchString))
					{
						arrAllBestBetTriggers = new Object[1];
						arrAllBestBetTriggers[0] = searchString;
						nTotalItemsFromHash = 1;
					}
				}
				else
				{
					// The array elements are used as trigger strings below; sorting gives staged
					// additions a stable order across pages.
					arrAllBestBetTriggers = hashAddedBestBets.GetArray(0);
					OpenFoundation_Util.XPArray.Sort(arrAllBestBetTriggers);
					OpenFoundation_Util.XPArrayList arrTempList = new OpenFoundation_Util.XPArrayList();
					nTotalItemsFromHash = 0;
					for (int i = 0; i < arrAllBestBetTriggers.Length; i++)
					{
						String item = (String)arrAllBestBetTriggers[i];
						if (OpenFoundation_Util.XPStringUtility.StartsWith(item, searchString))
						{
							arrTempList.Add(item);
							nTotalItemsFromHash++;
						}
					}
					arrAllBestBetTriggers = arrTempList.ToArray();
				}
			}
			else
			{
				// Without a filter every staged addition counts and is sorted.
				nTotalItemsFromHash = hashAddedBestBets.GetSize();
				arrAllBestBetTriggers = hashAddedBestBets.GetArray(0);
				OpenFoundation_Util.XPArray.Sort(arrAllBestBetTriggers);
			}

			int numAvailableFromHashTable = nTotalItemsFromHash;
			// The staged count is returned through the one-element array so the caller can add it
			// to the database total.
			arrNumTotalItems[0] = numAvailableFromHashTable;

			int nNumFromHash = startCount - 1;
			// For example 3 staged items and start count 11 give 10 minus 3, so the page begins at
			// database row 7 and no staged item is shown.
			int listSize = nNumFromHash - numAvailableFromHashTable;
			if (listSize >= 0)
			{
				return listSize;
			}

			int nCount = 0;
			// For example 3 staged items, start count 2 and page size 10 start at index 1 and add
			// items 1 and 2, stopping at the end of the staged list.
			for (int iListStart = numAvailableFromHashTable + listSize; iListStart < numAvailableFromHashTable && iListStart < nNumFromHash + numBBsAskedFor; iListStart++)
			{
				String strTrigger = (String)arrAllBestBetTriggers[iListStart];
				BestBet bb = (BestBet)hashAddedBestBets.GetElement(strTrigger);
				listBestBetsDisplayed.Add(bb);
				nCount++;
			}
			// In that example the result is -2 plus 2, so the database is read from offset 0; with
			// 15 staged items on a page of 10 it stays -5 and the caller skips the database.
			listSize += nCount;
			return listSize;
		}

		/// <summary>
		/// Pushes staged changes to the index server: one Delete request for deleted triggers that
		/// were not re-added, then one Define request carrying every staged addition and its
		/// weighted targets.
		/// </summary>
		private void _RunDeleteAndAddBestBetsSearchServerQuery(OpenFoundation_Util.XPHashtable hashDeletedBBs, OpenFoundation_Util.XPHashtable hashAddedBBs, String strLanguage)
		{
			lock (this)
			{
				// get index search connection
				OpenKernelSearch.ISearchConnection searchConnection = _GetSearchServerConnection(m_session, _search, USE_INDEX_SERVER);

				// run deletes against search server
				if (hashDeletedBBs.GetSize() > 0)
				{
					int nNumDeletedToQuery = 0;
					OpenKernelSearch.ISearchMappingDocSet bbDocSet = _search.CreateMappingDocSet();
					OpenFoundation_Util.IXPDictionaryEnumerator enumDeletedBB = hashDeletedBBs.GetEnumerator();
					while (enumDeletedBB.MoveNext())
					{
						OpenFoundation_Util.IXPDictionaryEntry dictEntry = enumDeletedBB.GetCurrentDictionaryEntry();
						String trigger = (String)dictEntry.GetKey();

						// only delete from ws if you did not re-add it
						if (!hashAddedBBs.ContainsKey(trigger))
						{
							OpenKernelSearch.ISearchBestBetDoc bbWSDoc = bbDocSet.AddBestBetDoc(trigger, BEST_BET_NAMESPACE, strLanguage);
							nNumDeletedToQuery++;
						}
					}

					// No Delete request is sent when every deleted trigger was re-added.
					if (nNumDeletedToQuery > 0)
					{
						OpenKernelSearch.ISearchMappingIndexRequest request = _search.CreateMappingIndexRequest(searchConnection);
						OpenKernelSearch.ISearchIndexResponse response = request.Delete(bbDocSet);
					}
				}

				// run adds against search server
				if (hashAddedBBs.GetSize() > 0)
				{
					OpenFoundation_Util.IXPDictionaryEnumerator enumAddedBB = hashAddedBBs.GetEnumerator();
					OpenKernelSearch.ISearchMappingDocSet bbDocSet = _search.CreateMappingDocSet();
					while (enumAddedBB.MoveNext())
					{
						OpenFoundation_Util.IXPDictionaryEntry dictEntry = enumAddedBB.GetCurrentDictionaryEntry();
						String trigger = (String)dictEntry.GetKey();
						BestBet newItem = (BestBet)dictEntry.GetValue();

						OpenKernelSearch.ISearchBestBetDoc bbWSDoc = bbDocSet.AddBestBetDoc(trigger, BEST_BET_NAMESPACE, strLanguage);
						OpenFoundation_Util.IXPEnumerator enumSearchTargets = newItem.arrListTargets.GetEnumerator();
						// Weights count down from the number of targets, so with 3 targets the
						// first gets 3 and the last gets 1.
						int numSearchTargets = newItem.arrListTargets.GetSize();
						while (enumSearchTargets.MoveNext())
						{
							PTBestBetTarget target = (PTBestBetTarget)enumSearchTargets.GetCurrent();
							bbWSDoc.AddBestBetTarget(target.getId(), target.getType(), numSearchTargets--);
						}
					}
					OpenKernelSearch.ISearchMappingIndexRequest request = _search.CreateMappingIndexRequest(searchConnection);
					OpenKernelSearch.ISearchIndexResponse response = request.Define(bbDocSet);
				}

				searchConnection.Close();
			}
		}

		/// <summary>
		/// Applies all staged deletions and then all staged additions in one transaction; an edited
		/// database trigger is thus deleted and inserted again in the same transaction.
		/// </summary>
		private bool _RunDeleteAndAddBestBetsDBQuery(OpenFoundation_Util.XPHashtable hashDeletedBBs, OpenFoundation_Util.XPHashtable hashAddedBBs, String strLanguage)
		{
			lock (this)
			{
				OpenKernel_DB.IOKDBTransaction trans = null;
				try
				{
					trans = m_session.BeginTrans();

					// run deletes against database
					if (hashDeletedBBs.GetSize() > 0)
					{
						OpenFoundation_Util.IXPDictionaryEnumerator enumDeletedBB = hashDeletedBBs.GetEnumerator();
						while (enumDeletedBB.MoveNext())
						{
							OpenFoundation_Util.IXPDictionaryEntry dictEntry = enumDeletedBB.GetCurrentDictionaryEntry();
							String trigger = (String)dictEntry.GetKey();

							OpenKernel_DB.IOKDBCommand sqlToDeleteTargets = m_session.CreateCommand(SearchPkgSQL.GetQuery("DELETE_BEST_BET_TARGETS"));
							sqlToDeleteTargets.SetString(0, trigger);
							// Target rows are deleted before the trigger row they belong to.
							sqlToDeleteTargets.Execute(trans);
							OpenKernel_DB.IOKDBCommand sqlToDeleteTrigger = m_session.CreateCommand(SearchPkgSQL.GetQuery("DELETE_BEST_BETS"));
							sqlToDeleteTrigger.SetString(0, trigger);
							sqlToDeleteTrigger.Execute(trans);
						}
					}

					// run adds against database
					if (hashAddedBBs.GetSize() > 0)
					{
						OpenFoundation_Util.IXPDictionaryEnumerator enumAddedBB = hashAddedBBs.GetEnumerator();
						while (enumAddedBB.MoveNext())
						{
							OpenFoundation_Util.IXPDictionaryEntry dictEntry = enumAddedBB.GetCurrentDictionaryEntry();
							String trigger = (String)dictEntry.GetKey();
							BestBet newItem = (BestBet)dictEntry.GetValue();

							OpenKernel_DB.IOKDBCommand sqlToInsertOrUpdateTrigger = m_session.CreateCommand(SearchPkgSQL.GetQuery("INSERT_BEST_BET"));
							sqlToInsertOrUpdateTrigger.SetDate(0, new OpenFoundation_Util.XPDateTime());
							sqlToInsertOrUpdateTrigger.SetString(1, newItem.query);
							sqlToInsertOrUpdateTrigger.SetString(2, newItem.setupQuery);
							sqlToInsertOrUpdateTrigger.SetString(3, strLanguage);
							int nRowsAffected = sqlToInsertOrUpdateTrigger.Execute(trans);
							// Any row count other than exactly one, zero included, is treated as
							// an error and leads to the rollback below.
							if (nRowsAffected != 1)
							{
								ThrowException("The SQL to insert or update a single Best Bet affected more than one row of table PTBESTBETS.  Database and UI error checks should prevent this situation from occurring, so please report this as a bug.", OpenFoundation_Util.XPErrorCodes.E_FAIL);
							}

							OpenFoundation_Util.IXPEnumerator enumTargets = newItem.arrListTargets.GetEnumerator();
							// Ranks start at 1 and follow list order, the same order compared by
							// the target checks.
							int nRank = 1;
							while (enumTargets.MoveNext())
							{
								PTBestBetTarget target = (PTBestBetTarget)enumTargets.GetCurrent();
								OpenKernel_DB.IOKDBCommand sqlToInserOrUpdateTargets = m_session.CreateCommand(SearchPkgSQL.GetQuery("INSERT_BEST_BET_TARGET"));
								sqlToInserOrUpdateTargets.SetString(0, trigger);
								sqlToInserOrUpdateTargets.SetString(1, target.getId());
								sqlToInserOrUpdateTargets.SetString(2, target.getType());
								sqlToInserOrUpdateTargets.SetString(3, target.getName());
								sqlToInserOrUpdateTargets.SetInt(4, nRank);
								nRank++;
								int nResult = sqlToInserOrUpdateTargets.Execute(trans);
								if (nResult != 1)
								{
									ThrowException("The SQL to insert or update a single Best Bet Target affected more than one row of table PTBESTBETTARGETS.  Database and UI error checks should prevent this situation from occurring, so please report this as a bug.", OpenFoundation_Util.XPErrorCodes.E_FAIL);
								}
							}
						}
					}
				}
					catch (Exception)
					{
						// Any failure rolls back the whole transaction and is reported with a
						// generic message; the original exception is not passed on.
						m_session.RollbackTrans(trans);
						ThrowException("Unable to update the Best Bets table.", OpenFoundation_Util.XPErrorCodes.E_FAIL);
					}
				// The commit sits outside the try block and is reached only when no exception
				// occurred.
				m_session.CommitTrans(trans);

				return true;
			}
		}

		/// <summary>
		/// Runs the count query, merges staged additions through _GetAddedBestBets, then fetches
		/// the remaining page rows from the database and loads each row's targets; returns the
		/// database count plus matching staged additions.
		/// </summary>
		private int _RunFetchBestBetDBQuery(String[] strQueries, String param1, bool bStartsWithSearch, OpenFoundation_Util.IXPList listToAddTo, int nNumToAdd, int startCount, OpenFoundation_Util.XPHashtable hashDeletedBBsNotToAdd, OpenFoundation_Util.XPHashtable hashAddedBestBets)
		{
			lock (this)
			{
				int totalAvailable = 0;

				// get total avalable count
				OpenKernel_DB.IOKDBCursor dbCursor1 = m_session.CreateCursor(strQueries[1]);

				// set parameter if query has one
				if (param1 != null)
				{
					String strParam = param1;
					if (bStartsWithSearch)
					{
						// A prefix search appends a SQL wildcard, so "help" is bound as "help%".
						strParam += "%";
					}
					dbCursor1.SetString(0, strParam);
				}
				OpenKernel_DB.IOKDBResultSet dbResultSet1 = dbCursor1.Open(-1);
				int nResultRows = dbResultSet1.GetNumRows();

				if (nResultRows > 0)
				{
					OpenKernel_DB.IOKDBRow dbRow1 = dbResultSet1.GetRow(0);
					// The total comes from the first column of the first row; with no rows it
					// stays 0.
					int nCountItems = dbRow1.GetInt(0);
					totalAvailable = nCountItems;
				}

				// check the newly added bbs and add if necessary.
				int[] arrNumTotalItems = new int[1];
				int resultStart = _GetAddedBestBets(param1, bStartsWithSearch, listToAddTo, nNumToAdd, startCount, hashAddedBestBets, arrNumTotalItems);
				totalAvailable += arrNumTotalItems[0];

				// Callers pass an empty list, so its size after the merge equals the number of
				// staged items placed, and what is left is the room for database rows.
				nNumToAdd -= listToAddTo.GetSize();

				// A full page or a negative offset means staged items already cover the page, so
				// the database page query is skipped.
				if (nNumToAdd == 0 || resultStart < 0)
				{
					return totalAvailable;
				}

				OpenKernel_DB.IOKDBCursor dbCursor2 = m_session.CreateCursor(strQueries[0]);

				if (param1 != null)
				{
					String strParam = param1;
					if (bStartsWithSearch)
					{
						strParam += "%";
					}
					dbCursor2.SetString(0, strParam);
				}

				// The remaining page room and the database offset from _GetAddedBestBets are
				// passed to Open.
				OpenKernel_DB.IOKDBResultSet dbResultSet2 = dbCursor2.Open(nNumToAdd, resultStart);
				nResultRows = dbResultSet2.GetNumRows();

				for (int i = 0; i < nResultRows; i++)
				{

					OpenKernel_DB.IOKDBRow dbRow2 = dbResultSet2.GetRow(i);
					String strData = dbRow2.GetString("searchstring");
					// Rows with an empty trigger are skipped, so the page can hold fewer items
					// than requested.
					if (strData == null || 0 == strData.Length)
					{
						continue;
					}
					String setup = dbRow2.GetString("setupsearchtext");

					BestBet item = new BestBet();
					item.isFromDB = true;
					item.key = resultStart + i;
					item.query = strData;
					item.setupQuery = setup;
					// A staged deletion is still listed, flagged as deleted rather than hidden, so
					// it keeps its slot and stays in the total.
					if (hashDeletedBBsNotToAdd != null && hashDeletedBBsNotToAdd.Contains(strData))
					{
						item.isDeleted = true;
					}

					// get targets
					item.arrListTargets = new OpenFoundation_Util.XPArrayList();

					// One target query runs per fetched trigger, and targets are appended in
					// result order, which is the order later comparisons use.
					OpenKernel_DB.IOKDBCursor dbCursor3 = m_session.CreateCursor(SearchPkgSQL.GetQuery("QUERY_BEST_BET_TARGETS"));
					dbCursor3.SetString(0, strData);
					OpenKernel_DB.IOKDBResultSet dbResultSet3 = dbCursor3.Open(-1);
					int nResultRows3 = dbResultSet3.GetNumRows();
					for (int j = 0; j < nResultRows3; j++)
					{
						OpenKernel_DB.IOKDBRow dbRow3 = dbResultSet3.GetRow(j);
						String strId = dbRow3.GetString("id");
						String strType = dbRow3.GetString("type");
						String strName = dbRow3.GetString("name");
						int nRank = dbRow3.GetInt("rank");
						PTBestBetTarget target = new PTBestBetTarget(strId, strType, strName);
						item.arrListTargets.Add(target);
					}
					listToAddTo.Add(item);
				}

				return totalAvailable;
			}
		}

		/// <summary>
		/// Resets m_bStartsWithSearch, trims and lowercases the text; a leading "*" yields null,
		/// and a later "*" keeps only the text before it as a prefix, so "Help*desk" becomes the
		/// prefix "help".
		/// </summary>
		private String _ProcessSearchString(String str)
		{
			m_bStartsWithSearch = false;
			if (str == null)
			{
				return str;
			}

			str = OpenFoundation_Util.XPStringUtility.Trim(str);
			str = OpenFoundation_Util.XPStringUtility.ToLowerCase(str);
			if (str.Length == 0)
			{
				return str;
			}

			int nIndex = OpenFoundation_Util.XPStringUtility.IndexOf(str, "*");

			if (nIndex != -1)
			{
				if (nIndex == 0)
				{
					return null;
				}
				else
				{
					m_bStartsWithSearch = true;
					str = OpenFoundation_Util.XPStringUtility.Substring(str, 0, nIndex);
				}
			}
			return str;
		}

		/// <summary>
		/// Public and static so other code can reuse it; tries the primary host and, for the query
		/// server only, a configured failover; throws through intSession when settings are missing
		/// or no connection is obtained. Callers must close the connection.
		/// </summary>
		public static OpenKernelSearch.ISearchConnection _GetSearchServerConnection(OpenAPI_Util.InternalSession intSession, OpenKernelSearch.ISearchService searchService, int searchServerToUse)
		{
			if (searchService == null)
			{
				intSession.ThrowException("Cant get OpenKernelSearch connection. OpenKernelSearch service not initialized.", -2147204351);
			}

			OpenKernelSearch.ISearchConnection searchConnection = null;
			String strHostName;
			String strHostName2 = null;
			int nPort;
			int nPort2 = 0;

			// The index server must have a host and non-zero port; no failover host is read for
			// it.
			if (searchServerToUse == USE_INDEX_SERVER)
			{
				// get server info
				strHostName = (String)intSession.GetServerConfigParameter(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_HOST_NAME);
				nPort = PTSearchHelper.GetServerConfigParameterAsInt(intSession, PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_INDEXING_PORT_NUMBER, 0);

				// throw error if server info not known
				if (strHostName == null || strHostName.Length == 0 || nPort == 0)
				{
					intSession.ThrowException("Cant get OpenKernelSearch connection. Indexing search server host and/or port not set-up.", -2147204351);
				}
			}
			else
			{
				// get server info
				strHostName = (String)intSession.GetServerConfigParameter(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_HOST_NAME);
				strHostName2 = (String)intSession.GetServerConfigParameter(PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_HOST_NAME);
				nPort = PTSearchHelper.GetServerConfigParameterAsInt(intSession, PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_QUERY_PORT_NUMBER, 0);
				nPort2 = PTSearchHelper.GetServerConfigParameterAsInt(intSession, PT_SERVER_CONFIG_SETTINGNAME.PT_SEARCH_FAILOVER_QUERY_PORT_NUMBER, 0);
				// throw error if server info not known
				if (strHostName == null || strHostName.Length == 0 || nPort == 0)
				{
					intSession.ThrowException("Cant get OpenKernelSearch connection. Query search server host and/or port not set-up.", -2147204351);
				}
			}

			// first try primary
			bool bPrimary = true;
			OpenKernelSearch.ISearchConnectionFactory connectionFactory = searchService.GetSingleHostConFactory(strHostName, nPort);
			if (connectionFactory != null)
			{
				searchConnection = connectionFactory.GetConnection();
				if (searchConnection != null)
				{
					bPrimary = false;
				}
			}

			if (bPrimary)
			{
				// The failover host is tried only when it has a non-empty name and a positive
				// port.
				if (strHostName2 != null && strHostName2.Length > 0 && nPort2 > 0)
				{
					connectionFactory = searchService.GetSingleHostConFactory(strHostName2, nPort2);
					if (connectionFactory != null)
					{
						searchConnection = connectionFactory.GetConnection();
					}
				}
			}

			if (searchConnection == null)
			{
				intSession.ThrowException("Cant get OpenKernelSearch connection.", -2147204351);
			}

			return searchConnection;
		}

		/// <summary>
		/// Falls back to a server configuration value when the session language is missing or
		/// shorter than two characters, then trims the result with Global.TrimLanguage.
		/// </summary>
		public static String _GetLanguage(OpenAPI_Util.InternalSession intSession)
		{
			String strLanguage = intSession.GetIntlLanguage();
			if (strLanguage == null || strLanguage.Length < 2)
			{
				BestBetMaintenance.logger.Info("User's session language looks invalid; using portalwide default instead.");
				strLanguage = (String)(intSession.GetServerConfigParameter(39));
			}
			String strLookupLanguage = OpenAPI_Util.Global.TrimLanguage(strLanguage);
			return strLookupLanguage;
		}

		/// <summary>
		/// Converts best bets stored in the old single-row format, with up to three targets per
		/// row, into one trigger row plus ranked target rows; runs only when the version being
		/// upgraded from is at or below the threshold in the code.
		/// </summary>
		public static void PerformUpgrade(PTAdmin.PTUpgradeManager pUpgradeManager)
		{
			if (pUpgradeManager.GetVersionUpgradingFrom() <= 5.14)
			{
				OpenAPI_Util.InternalSession intSession = pUpgradeManager.GetInternalSession();

				try
				{
					BestBetMaintenance.logger.Info("Started Best Bets upgrade.  Getting existing list of Best Bets.");

					// select all bestbets, and aggregate targets
					OpenFoundation_Util.XPHashtable hashTriggerToTargetsMapping = new OpenFoundation_Util.XPHashtable();
					OpenKernel_DB.IOKDBCursor dbCursorExisting = intSession.CreateCursor(SearchPkgSQL.GetQuery("UPGRADE_SELECT_EXISTING_BESTBETS"), 7200);
					OpenKernel_DB.IOKDBResultSet dbResultSetExisting = dbCursorExisting.Open(-1);
					int nUpgradeRows = dbResultSetExisting.GetNumRows();
					for (int i = 0; i < nUpgradeRows; i++)
					{
						OpenKernel_DB.IOKDBRow dbRow = dbResultSetExisting.GetRow(i);
						String query = dbRow.GetString("SEARCHSTRING");
						String id1 = dbRow.GetString("ID1");
						String type1 = dbRow.GetString("TYPE1");
						String name1 = dbRow.GetString("NAME1");
						String id2 = dbRow.GetString("ID2");
						String type2 = dbRow.GetString("TYPE2");
						String name2 = dbRow.GetString("NAME2");
						String id3 = dbRow.GetString("ID3");
						String type3 = dbRow.GetString("TYPE3");
						String name3 = dbRow.GetString("NAME3");

						// Triggers are grouped by their lowercased text, so rows differing only in
						// case merge into one trigger with their targets combined.
						String queryLC = OpenFoundation_Util.XPStringUtility.ToLowerCase(query);
						OpenFoundation_Util.XPArrayList arrListTargets = null;
						if (hashTriggerToTargetsMapping.ContainsKey(queryLC))
						{
							arrListTargets = (OpenFoundation_Util.XPArrayList)hashTriggerToTargetsMapping.GetElement(queryLC);
						}
						else
						{
							arrListTargets = new OpenFoundation_Util.XPArrayList();
							hashTriggerToTargetsMapping.PutElement(queryLC, arrListTargets);
						}

						// A target needs a non-empty id and type; the name may be null, and a
						// target already collected for this trigger keeps its first name.
						if (id1 != null && id1.Length > 0 && type1 != null && type1.Length > 0 && (!_BestBetTypeAndIdAreInTargetList(arrListTargets, id1, type1)))
						{
							PTBestBetTarget target1 = new PTBestBetTarget(id1, type1, name1);
							arrListTargets.Add(target1);
						}
						if (id2 != null && id2.Length > 0 && type2 != null && type2.Length > 0 && (!_BestBetTypeAndIdAreInTargetList(arrListTargets, id2, type2)))
						{
							PTBestBetTarget target2 = new PTBestBetTarget(id2, type2, name2);
							arrListTargets.Add(target2);
						}
						if (id3 != null && id3.Length > 0 && type3 != null && type3.Length > 0 && (!_BestBetTypeAndIdAreInTargetList(arrListTargets, id3, type3)))
						{
							PTBestBetTarget target3 = new PTBestBetTarget(id3, type3, name3);
							arrListTargets.Add(target3);
						}

						// arrListTargets is a reference to newly created array list stored in the hashtable. so 
						// we need not set the hash element again.
					}
					// The count of distinct lowercased triggers, not of old rows, is what gets
					// logged and reinserted.
					int nBestBetTriggers = hashTriggerToTargetsMapping.GetSize();
					logger.Info("Found " + OpenFoundation_Util.XPConvert.ToString(nBestBetTriggers) + " Best Bets that need to be upgraded.");

					OpenKernel_DB.IOKDBCommand dbCommand2 = intSession.CreateCommand(SearchPkgSQL.GetQuery("DELETE_ALL_BEST_BETS"));
					dbCommand2.Execute();
					logger.Info("Cleared out all Best Bets stored in old format.");

					if (nBestBetTriggers > 0)
					{
						OpenFoundation_Util.IXPDictionaryEnumerator enumer = hashTriggerToTargetsMapping.GetEnumerator();
						while (enumer.MoveNext())
						{
							OpenFoundation_Util.IXPDictionaryEntry dictEntry = enumer.GetCurrentDictionaryEntry();
							String strTrigger = (String)dictEntry.GetKey();
							OpenFoundation_Util.XPArrayList arrListTargets = (OpenFoundation_Util.XPArrayList)dictEntry.GetValue();

							// insert new bestbet
							OpenKernel_DB.IOKDBCommand dbCommandInsBestBet = intSession.CreateCommand(SearchPkgSQL.GetQuery("INSERT_BEST_BET_UPGRADE"));
							dbCommandInsBestBet.SetDate(0, new OpenFoundation_Util.XPDateTime());
							dbCommandInsBestBet.SetString(1, strTrigger);
							// The setup text is set to the trigger itself, since the old rows
							// supply no separate setup text here.
							dbCommandInsBestBet.SetString(2, strTrigger);
							String strLanguage = "en";
							dbCommandInsBestBet.SetString(3, strLanguage);
							dbCommandInsBestBet.Execute();

							// insert targets
							OpenFoundation_Util.IXPEnumerator enumTargets = arrListTargets.GetEnumerator();
							// Ranks follow the collection order: the first row's three slots in
							// order, then targets first seen in later rows.
							int nRank = 1;
							while (enumTargets.MoveNext())
							{
								PTBestBetTarget target = (PTBestBetTarget)enumTargets.GetCurrent();
								OpenKernel_DB.IOKDBCommand dbCommandInsBB = intSession.CreateCommand(SearchPkgSQL.GetQuery("INSERT_BEST_BET_TARGET"));
								dbCommandInsBB.SetString(0, strTrigger);
								dbCommandInsBB.SetString(1, target.getId());
								dbCommandInsBB.SetString(2, target.getType());
								dbCommandInsBB.SetString(3, target.getName());
								dbCommandInsBB.SetInt(4, nRank);
								nRank++;
								dbCommandInsBB.Execute();
							}
						}
						logger.Info("Finished transferring Best Bets to new tables.");
					}
				}
					catch (OpenFoundation_Util.XPException e)
					{
						pUpgradeManager.RecordErrorAndContinue(e, "Error: Unable to upgrade the Best Bets table from 5.1.4 to 6.0");
					}

				// Logged whether or not an error was recorded above.
				logger.Info("Completed Best Bets upgrade.");
			}
		}

		/// <summary>
		/// Matches on id and type only, ignoring the name; null entries in the list are skipped.
		/// </summary>
		private static bool _BestBetTypeAndIdAreInTargetList(OpenFoundation_Util.XPArrayList arrListTargets, String strId, String strType)
		{
			if (arrListTargets == null || arrListTargets.GetSize() == 0)
			{
				return false;
			}
			else
			{
				for (int i = 0; i < arrListTargets.GetSize(); i++)
				{
					PTBestBetTarget target = (PTBestBetTarget)arrListTargets.GetElement(i);
					if (target != null)
					{
						if (strId.Equals(target.getId()) && strType.Equals(target.getType()))
						{
							return true;
						}
					}
				}
				return false;
			}
		}
	} //end of the class

} //end of the namespace
