using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.directory
{
	/// <summary>
	/// Sorts cards into folders (class 42, also held by every crawler). A card goes into each
	/// destination folder whose own filters it passes, and with PT_TAXONOMIST_TAXONOMIZE_FOLDER_BRANCH
	/// on down the folder tree: into every subfolder whose filters it passes; where it passes none,
	/// into the folder's default subfolder, or the folder itself. A folder's filters are joined by
	/// its classification flags: PASS_NO_CARDS ANDs them and PASS_ALL_CARDS ORs them; a folder
	/// without filters passes a card only with PASS_ALL_CARDS. Filters are answered by the
	/// profiler: cards are queued with AddToBulkProfile, CommitBulkProfile profiles them against the
	/// filters of the destination branches, and TaxonomizeCard then reads the matches.
	/// </summary>
	public class PTTaxonomist : PTBaseObject, IPTTaxonomist
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTTaxonomist));

		private const string TAX_SETTINGS = "TAXONOMIST_SETTINGS";
		private const string TAX_DESTFOLDERS = "TAXONOMIST_DESTFOLDERS";
		private const string TAX_SOURCEFOLDERS = "TAXONOMIST_SOURCEFOLDERS";
		private const string TAX_FALLBACKLOCALE = "TAXONOMIST_FALLBACKLOCALE";
		private const string ELEMENT_PTTAXONOMIST = "PTTAXONOMIST";

		/// <summary>
		/// What the folder cache knows of one folder: its subfolders, its classification flags,
		/// its default subfolder and its own classification filter IDs.
		/// </summary>
		public class FolderInfo
		{
			public XPArrayList SubFolders = new XPArrayList();
			public int Classification = 0;
			public int DefaultSubFolderID = 0;
			public XPArrayList listChildFilters = new XPArrayList();
		}

		internal XPArrayList m_listDestinationFolderIDs = new XPArrayList();
		internal XPArrayList m_listSourceFolderIDs = new XPArrayList();
		internal PTTaxBulkFolderCache m_FolderFilterCache = null;
		private PTTaxonomistProfilingEngine m_ProfilingEngine = null;
		private IPTIndexer m_spProfiler = null;
		private int m_nSettings = 0;
		private string m_strFallBackLocale = "";
		private bool m_bFoldersLoaded = false;

		public PTTaxonomist(IInternalManagedObjectServerContext serverContext, InternalSession session) : base(serverContext, session)
		{
			SetName("New Taxonomist");
			SetDescription("");
		}

		public override int GetClassID()
		{
			return PT_CLASSIDS.PT_TAXONOMIST_ID;
		}

		/// <summary>
		/// Writes or reads the base values and the taxonomist's own values. A crawler keeps them in
		/// its own bag and serializes its base values after them, so its own base values win.
		/// </summary>
		public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			lock (GetSynchronizeLock())
			{
				base.Serialize(spBag, bStoring);
				if (bStoring)
				{
					PXINT_SAVE(spBag, TAX_SETTINGS, m_nSettings);
					PXARRAY1D_SAVE(spBag, TAX_DESTFOLDERS, m_listDestinationFolderIDs.ToArray());
					PXARRAY1D_SAVE(spBag, TAX_SOURCEFOLDERS, m_listSourceFolderIDs.ToArray());
					PXSTRING_SAVE(spBag, TAX_FALLBACKLOCALE, m_strFallBackLocale);
				}
				else
				{
					m_nSettings = PXINT_LOAD(spBag, TAX_SETTINGS, m_nSettings);
					SetFolderList(m_listDestinationFolderIDs, PXARRAY1D_LOAD(spBag, TAX_DESTFOLDERS, null));
					SetFolderList(m_listSourceFolderIDs, PXARRAY1D_LOAD(spBag, TAX_SOURCEFOLDERS, null));
					m_strFallBackLocale = PXSTRING_LOAD(spBag, TAX_FALLBACKLOCALE, m_strFallBackLocale);
					ResetSorting();
				}
			}
		}

		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			try
			{
				IPTMigrationElement me = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
				lock (GetSynchronizeLock())
				{
					ExportBasic(me, pMigrationConfigBag);
					me.BeginComplexElement(ELEMENT_PTTAXONOMIST, true);
					MigrationHelpers.PXINT_SAVE(me, TAX_SETTINGS, m_nSettings);
					MigrationHelpers.PXSTRING_SAVE(me, TAX_FALLBACKLOCALE, m_strFallBackLocale);
					ExportFolders(me, TAX_DESTFOLDERS, m_listDestinationFolderIDs);
					ExportFolders(me, TAX_SOURCEFOLDERS, m_listSourceFolderIDs);
					me.EndComplexElement(ELEMENT_PTTAXONOMIST);
				}
				return me;
			}
			catch (Exception e)
			{
				String str = Global.DescribeFuncForError(e, "PTTaxonomist.Export", "pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn(e, str);
				throw XPException.GetInstance(str, e);
			}
		}

		public override void Import(IPTMigrationElement pMigrationElement, IXPPropertyBag pMigrationConfigBag)
		{
			try
			{
				lock (GetSynchronizeLock())
				{
					ImportBasic(pMigrationElement, pMigrationConfigBag);
					pMigrationElement.BeginComplexElement(ELEMENT_PTTAXONOMIST, false);
					m_nSettings = MigrationHelpers.PXINT_LOAD(pMigrationElement, TAX_SETTINGS, m_nSettings);
					m_strFallBackLocale = MigrationHelpers.PXSTRING_LOAD(pMigrationElement, TAX_FALLBACKLOCALE, m_strFallBackLocale);
					ImportFolders(pMigrationElement, TAX_DESTFOLDERS, m_listDestinationFolderIDs);
					ImportFolders(pMigrationElement, TAX_SOURCEFOLDERS, m_listSourceFolderIDs);
					pMigrationElement.EndComplexElement(ELEMENT_PTTAXONOMIST);
					ResetSorting();
				}
			}
			catch (Exception e)
			{
				String str = Global.DescribeFuncForError(e, "PTTaxonomist.Import", "pMigrationConfigBag", pMigrationConfigBag);
				logger.Warn(e, str);
				throw XPException.GetInstance(str, e);
			}
		}

		private static void ExportFolders(IPTMigrationElement me, string strName, XPArrayList listFolderIDs)
		{
			if (listFolderIDs.GetSize() > 0)
			{
				MigrationReference[] refs = new MigrationReference[listFolderIDs.GetSize()];
				for (int i = 0; i < refs.Length; i++)
				{
					refs[i] = new MigrationReference(PT_OBJECT_DEPENDENCY_TYPES.PT_OBJECT_DEPENDENCY_BY_UUID, PT_CLASSIDS.PT_CATALOGFOLDER_ID, XPConvert.ToInteger(listFolderIDs.GetElement(i)));
				}
				MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(me, strName, refs);
			}
		}

		private static void ImportFolders(IPTMigrationElement me, string strName, XPArrayList listFolderIDs)
		{
			MigrationReference[] refs = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(me, strName);
			if (null != refs)
			{
				listFolderIDs.Clear();
				for (int i = 0; i < refs.Length; i++)
				{
					listFolderIDs.Add(refs[i].GetObjectID());
				}
			}
		}

		private static void SetFolderList(XPArrayList list, Object[] folderIDs)
		{
			list.Clear();
			if (null != folderIDs)
			{
				for (int i = 0; i < folderIDs.Length; i++)
				{
					int nFolderID = XPConvert.ToInteger(folderIDs[i]);
					if (!list.Contains(nFolderID))
					{
						list.Add(nFolderID);
					}
				}
			}
		}

		/// <summary>Drops the loaded folder tree and filter profile after a folder or setting change.</summary>
		private void ResetSorting()
		{
			m_bFoldersLoaded = false;
			if (null != m_FolderFilterCache)
			{
				m_FolderFilterCache.Clear();
			}
			if (null != m_ProfilingEngine && null != m_ProfilingEngine.m_spMasterProfiler)
			{
				m_ProfilingEngine.Clear();
			}
			m_spProfiler = null;
		}

		public virtual Object[] GetDestinationFolders()
		{
			lock (GetSynchronizeLock())
			{
				return m_listDestinationFolderIDs.ToArray();
			}
		}

		public virtual void SetDestinationFolders(Object[] Value)
		{
			lock (GetSynchronizeLock())
			{
				SetFolderList(m_listDestinationFolderIDs, Value);
				ResetSorting();
				SetDirty(true);
			}
		}

		public virtual void AddDestinationFolder(int lFolderID)
		{
			lock (GetSynchronizeLock())
			{
				if (!m_listDestinationFolderIDs.Contains(lFolderID))
				{
					m_listDestinationFolderIDs.Add(lFolderID);
					ResetSorting();
					SetDirty(true);
				}
			}
		}

		public virtual void RemoveDestinationFolder(int lFolderID)
		{
			lock (GetSynchronizeLock())
			{
				if (m_listDestinationFolderIDs.Contains(lFolderID))
				{
					m_listDestinationFolderIDs.Remove(lFolderID);
					ResetSorting();
					SetDirty(true);
				}
			}
		}

		public virtual Object[] GetSourceFolders()
		{
			lock (GetSynchronizeLock())
			{
				return m_listSourceFolderIDs.ToArray();
			}
		}

		public virtual void SetSourceFolders(Object[] Value)
		{
			lock (GetSynchronizeLock())
			{
				SetFolderList(m_listSourceFolderIDs, Value);
				SetDirty(true);
			}
		}

		public virtual void AddSourceFolder(int lFolderID)
		{
			lock (GetSynchronizeLock())
			{
				if (!m_listSourceFolderIDs.Contains(lFolderID))
				{
					m_listSourceFolderIDs.Add(lFolderID);
					SetDirty(true);
				}
			}
		}

		public virtual void RemoveSourceFolder(int lFolderID)
		{
			lock (GetSynchronizeLock())
			{
				if (m_listSourceFolderIDs.Contains(lFolderID))
				{
					m_listSourceFolderIDs.Remove(lFolderID);
					SetDirty(true);
				}
			}
		}

		public virtual int GetSettings()
		{
			return m_nSettings;
		}

		public virtual void SetSettings(int Value)
		{
			lock (GetSynchronizeLock())
			{
				m_nSettings = Value;
				SetDirty(true);
			}
		}

		public virtual String GetFallBackLocale()
		{
			return m_strFallBackLocale;
		}

		public virtual void SetFallBackLocale(String Value)
		{
			lock (GetSynchronizeLock())
			{
				m_strFallBackLocale = (null == Value) ? "" : Value;
				SetDirty(true);
			}
		}

		/// <summary>
		/// Sets up the folder cache and the profiling engine for the session's user. The sorting
		/// calls do this themselves when it has not been done.
		/// </summary>
		public virtual void Initialize(IPTSession pSession)
		{
			lock (GetSynchronizeLock())
			{
				m_FolderFilterCache = new PTTaxBulkFolderCache();
				m_FolderFilterCache.Initialize(GetInternalSession(), GetServerContext());
				m_ProfilingEngine = new PTTaxonomistProfilingEngine();
				m_ProfilingEngine.Initialize(this);
				m_ProfilingEngine.m_spMasterProfiler = pSession.GetSearchFactory().createIndexer();
				m_bFoldersLoaded = false;
				m_spProfiler = null;
			}
		}

		/// <summary>Loads the destination folder trees with their classification data once.</summary>
		private void EnsureFoldersLoaded()
		{
			if (null == m_FolderFilterCache)
			{
				Initialize(GetInternalSession().GetSession());
			}
			if (!m_bFoldersLoaded)
			{
				for (int i = 0; i < m_listDestinationFolderIDs.GetSize(); i++)
				{
					m_FolderFilterCache.BulkLoadRecursiveFolderData(XPConvert.ToInteger(m_listDestinationFolderIDs.GetElement(i)));
				}
				m_bFoldersLoaded = true;
			}
		}

		/// <summary>
		/// Number of distinct classification filters in the destination folders and, when whole
		/// branches are sorted, their subfolders.
		/// </summary>
		public virtual int GetFilterCount()
		{
			lock (GetSynchronizeLock())
			{
				EnsureFoldersLoaded();
				XPArrayList listFilters = new XPArrayList();
				XPArrayList listVisited = new XPArrayList();
				for (int i = 0; i < m_listDestinationFolderIDs.GetSize(); i++)
				{
					CollectFilters(XPConvert.ToInteger(m_listDestinationFolderIDs.GetElement(i)), listFilters, listVisited);
				}
				return listFilters.GetSize();
			}
		}

		private void CollectFilters(int nFolderID, XPArrayList listFilters, XPArrayList listVisited)
		{
			if (listVisited.Contains(nFolderID))
			{
				return;
			}
			listVisited.Add(nFolderID);
			FolderInfo info = m_FolderFilterCache.GetFolderInfo(nFolderID);
			if (null == info)
			{
				return;
			}
			for (int i = 0; i < info.listChildFilters.GetSize(); i++)
			{
				int nFilterID = XPConvert.ToInteger(info.listChildFilters.GetElement(i));
				if (0 != nFilterID && !listFilters.Contains(nFilterID))
				{
					listFilters.Add(nFilterID);
				}
			}
			if (0 != (m_nSettings & PT_TAXONOMIST_SETTINGS.PT_TAXONOMIST_TAXONOMIZE_FOLDER_BRANCH))
			{
				for (int i = 0; i < info.SubFolders.GetSize(); i++)
				{
					CollectFilters(XPConvert.ToInteger(info.SubFolders.GetElement(i)), listFilters, listVisited);
				}
			}
		}

		/// <summary>
		/// Queues the card in this thread's profiler, built from the filters of the destination
		/// branches on first use.
		/// </summary>
		public virtual void AddToBulkProfile(IPTCard pCard, string bstrProvCLSID)
		{
			lock (GetSynchronizeLock())
			{
				EnsureFoldersLoaded();
				m_ProfilingEngine.BuildProfile();
				m_spProfiler = m_ProfilingEngine.GetProfilerForThread();
				string strFilePath = "";
				Object indexFile = pCard.GetIndexFile();
				if (indexFile is IPTTempfile)
				{
					strFilePath = ((IPTTempfile) indexFile).GetFullPath();
				}
				m_spProfiler.IndexCard(((IPTServerContext) pCard).GetObjectID(), pCard.GetPropertyValues(), null, null, null, strFilePath, bstrProvCLSID, false);
			}
		}

		/// <summary>
		/// Profiles the queued cards in the given profiler mode and returns the profiler's result
		/// rows; TaxonomizeCard reads the matches afterwards.
		/// </summary>
		public virtual Object[][] CommitBulkProfile(int pm)
		{
			lock (GetSynchronizeLock())
			{
				if (null == m_spProfiler)
				{
					return new Object[0][];
				}
				return (Object[][]) m_spProfiler.CommitAsProfiled(pm);
			}
		}

		public virtual int GetUnclassifiedSubFolderID()
		{
			return PT_INTRINSICS.PT_FOLDER_UNCLASSIFIEDCARDS;
		}

		/// <summary>
		/// The folders the card belongs in, or null when it belongs in none of them.
		/// </summary>
		public virtual int[] TaxonomizeCard(IPTCard pCard)
		{
			lock (GetSynchronizeLock())
			{
				EnsureFoldersLoaded();
				int nCardID = ((IPTServerContext) pCard).GetObjectID();
				bool bBranch = 0 != (m_nSettings & PT_TAXONOMIST_SETTINGS.PT_TAXONOMIST_TAXONOMIZE_FOLDER_BRANCH);
				bool bOwnFilters = 0 == (m_nSettings & PT_TAXONOMIST_SETTINGS.PT_TAXONOMIST_ONLY_APPLY_SUBFOLDER_FILTERS);
				XPArrayList listResult = new XPArrayList();
				for (int i = 0; i < m_listDestinationFolderIDs.GetSize(); i++)
				{
					int nFolderID = XPConvert.ToInteger(m_listDestinationFolderIDs.GetElement(i));
					FolderInfo info = m_FolderFilterCache.GetFolderInfo(nFolderID);
					if (bOwnFilters && null != info && !PassesFilters(nCardID, info))
					{
						continue;
					}
					if (bBranch)
					{
						PlaceInBranch(nCardID, nFolderID, listResult, new XPArrayList());
					}
					else
					{
						AddFolder(listResult, nFolderID);
					}
				}
				if (0 == listResult.GetSize())
				{
					logger.Info("PTTaxonomist.TaxonomizeCard: card {0} passes none of the destination folders.", XPConvert.ToString(nCardID));
					return null;
				}
				int[] result = new int[listResult.GetSize()];
				for (int i = 0; i < result.Length; i++)
				{
					result[i] = XPConvert.ToInteger(listResult.GetElement(i));
				}
				return result;
			}
		}

		private static void AddFolder(XPArrayList listResult, int nFolderID)
		{
			if (!listResult.Contains(nFolderID))
			{
				listResult.Add(nFolderID);
			}
		}

		/// <summary>
		/// Puts the card into every subfolder of nFolderID whose filters it passes, descending
		/// further from there; with none passed, into the default subfolder or nFolderID itself.
		/// </summary>
		private void PlaceInBranch(int nCardID, int nFolderID, XPArrayList listResult, XPArrayList listVisited)
		{
			if (listVisited.Contains(nFolderID))
			{
				return;
			}
			listVisited.Add(nFolderID);
			FolderInfo info = m_FolderFilterCache.GetFolderInfo(nFolderID);
			bool bPlacedBelow = false;
			if (null != info)
			{
				for (int i = 0; i < info.SubFolders.GetSize(); i++)
				{
					int nSubFolderID = XPConvert.ToInteger(info.SubFolders.GetElement(i));
					FolderInfo subInfo = m_FolderFilterCache.GetFolderInfo(nSubFolderID);
					if (null != subInfo && PassesFilters(nCardID, subInfo))
					{
						PlaceInBranch(nCardID, nSubFolderID, listResult, listVisited);
						bPlacedBelow = true;
					}
				}
			}
			if (!bPlacedBelow)
			{
				if (null != info && 0 != info.DefaultSubFolderID && 0 != (info.Classification & PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_DEFAULT_SUBFOLDERID))
				{
					AddFolder(listResult, info.DefaultSubFolderID);
				}
				else
				{
					AddFolder(listResult, nFolderID);
				}
			}
		}

		/// <summary>
		/// Whether the card passes the folder's classification filters, joined as the folder's
		/// PASS_NO_CARDS (AND) or PASS_ALL_CARDS (OR) flag says.
		/// </summary>
		private bool PassesFilters(int nCardID, FolderInfo info)
		{
			bool bAnd = 0 != (info.Classification & PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_NO_CARDS);
			int nFilters = 0;
			bool bAll = true;
			bool bAny = false;
			for (int i = 0; i < info.listChildFilters.GetSize(); i++)
			{
				int nFilterID = XPConvert.ToInteger(info.listChildFilters.GetElement(i));
				if (0 == nFilterID)
				{
					continue;
				}
				nFilters++;
				bool bMatched = MatchesFilter(nCardID, nFilterID);
				bAll = bAll && bMatched;
				bAny = bAny || bMatched;
			}
			if (0 == nFilters)
			{
				return 0 != (info.Classification & PT_FOLDER_SETTINGS.PT_FOLDER_CLASSFN_PASS_ALL_CARDS);
			}
			return bAnd ? bAll : bAny;
		}

		private bool MatchesFilter(int nCardID, int nFilterID)
		{
			if (null == m_spProfiler || null == m_ProfilingEngine || !m_ProfilingEngine.m_mapFilterIDToQueryIDMap.ContainsKey(nFilterID))
			{
				throw ThrowException("PTTaxonomist: filter " + nFilterID + " has not been profiled; queue the cards with AddToBulkProfile and call CommitBulkProfile first.", PT_RESULTCODES.PT_E_NOTINITIALIZED);
			}
			int nQueryID = XPConvert.ToInteger(m_ProfilingEngine.m_mapFilterIDToQueryIDMap.GetElement(nFilterID));
			return m_spProfiler.Matched(nCardID, nQueryID);
		}
	}
}
